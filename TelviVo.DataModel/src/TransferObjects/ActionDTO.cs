/*
 * Transfer object for an Action entity together with its questions, module attributes and panel
 * actions. The parameterless constructor leaves the three child lists empty. The entity
 * constructor copies the scalar fields, then turns each child entity into its DTO through that
 * DTO's own entity constructor. Both constructors create the lists first, so callers can add to
 * them without a null check.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ActionDTO
    {
        public ActionDTO()
        {
            ActionQuestions = new List<ActionQuestionDTO>();
            ActionModuleAttributes = new List<ActionModuleAttributeDTO>();
            PanelActions = new List<PanelActionDTO>();
        }

        /// <summary>
        /// act and its three child collections must not be null: a null act throws on the first
        /// field read, and a null collection throws when the foreach enumerates it.
        /// </summary>
        public ActionDTO(Entities.Action act)
        {
            // The lists must exist before the loops below add to them; the child DTOs keep the
            // order in which the entity enumerates its children.
            ActionQuestions = new List<ActionQuestionDTO>();
            ActionModuleAttributes = new List<ActionModuleAttributeDTO>();
            PanelActions = new List<PanelActionDTO>();

            ActionId = act.ActionId;
            ActionTypeId = act.ActionTypeId;
            BusinessRuleId = act.BusinessRuleId;
            SurveyId = act.SurveyId;
            Name = act.Name;
            Description = act.Description;
            IsActive = act.IsActive;
            Created = act.Created;
            Modified = act.Modified;
            CreatedByUserId = act.CreatedByUserId;
            LastModifiedByUserId = act.LastModifiedByUserId;

            foreach (ActionQuestion e in act.ActionQuestions)
            {
                ActionQuestions.Add(new ActionQuestionDTO(e));
            }
            foreach (ActionModuleAttribute t in act.ActionModuleAttributes)
            {
                ActionModuleAttributes.Add(new ActionModuleAttributeDTO(t));
            }
            foreach (PanelAction br in act.PanelActions)
            {
                PanelActions.Add(new PanelActionDTO(br));
            }
        }

        public int ActionId { get; set; }
        public int ActionTypeId { get; set; }
        public int? BusinessRuleId { get; set; }
        public int? SurveyId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        /// <summary>
        /// ActionQuestions is typed as IList, while the other two child lists are concrete List, so
        /// code that assigns them must match these types.
        /// </summary>
        public IList<ActionQuestionDTO> ActionQuestions { get; set; }
        public List<ActionModuleAttributeDTO> ActionModuleAttributes { get; set; }
        public List<PanelActionDTO> PanelActions { get; set; }
    }
}
