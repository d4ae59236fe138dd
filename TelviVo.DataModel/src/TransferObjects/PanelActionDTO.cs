/*
 * Copies a panel-action link out of the entity layer field by field.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class PanelActionDTO
    {
        public PanelActionDTO()
        { 
        }

        /// <summary>
        /// Copies all seven properties of the PanelAction entity.
        /// </summary>
        public PanelActionDTO(PanelAction panel)
        {
            ActionId = panel.ActionId;
            Created = panel.Created;
            CreatedByUserId = panel.CreatedByUserId;
            LastModifiedByUserId = panel.LastModifiedByUserId;
            Modified = panel.Modified;
            PanelActionId = panel.PanelActionId;
            PanelId = panel.PanelId;
        }

        public int PanelActionId
        { get; set; }

        public int ActionId
        { get; set; }

        public int PanelId
        { get; set; }

        public DateTimeOffset Created
        { get; set; }

        public DateTimeOffset Modified
        { get; set; }

        public int CreatedByUserId
        { get; set; }

        public int LastModifiedByUserId
        { get; set; }
    }
}
