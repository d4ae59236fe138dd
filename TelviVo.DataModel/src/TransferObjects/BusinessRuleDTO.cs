/*
 * Transfer object for a business rule with its filter and actions. The entity constructor copies
 * the scalar fields and turns each action into an ActionDTO, which in turn converts that action's
 * children. It also wraps the entity's filter in a FilterDTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class BusinessRuleDTO
    {
        /// <summary>
        /// Filter stays null here; only the entity constructor sets it.
        /// </summary>
        public BusinessRuleDTO()
        {
            this.Actions = new List<ActionDTO>();
        }

        /// <summary>
        /// Replaces the empty Actions list with one built from br.Actions in the same order; a null
        /// br or br.Actions throws.
        /// </summary>
        public BusinessRuleDTO(BusinessRule br)
        {
            this.BusinessRuleId = br.BusinessRuleId;
            this.ModuleId = br.ModuleId;
            this.FilterId = br.FilterId;
            this.Name = br.Name;
            this.Description = br.Description;
            this.IsActive = br.IsActive;
            this.Created = br.Created;
            this.Modified = br.Modified;
            this.CreatedByUserId = br.CreatedByUserId;
            this.LastModifiedByUserId = br.LastModifiedByUserId;
            this.Actions = br.Actions.Select(t => new ActionDTO(t)).ToList();
            this.Filter = new FilterDTO(br.Filter);
        }

        public int BusinessRuleId { get; set; }
        public int? ModuleId { get; set; }
        public int FilterId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public FilterDTO Filter { get; set; }
        public List<ActionDTO> Actions { get; set; }
    }
}
