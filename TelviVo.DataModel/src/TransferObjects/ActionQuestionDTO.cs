/*
 * Flat transfer object for a link between an action and a question. The empty constructor leaves
 * every field at its default; the entity constructor copies the ids, timestamps and audit user
 * ids, and ActionDTO calls it for each child.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ActionQuestionDTO
    {
        public ActionQuestionDTO()
        {
        }

        /// <summary>
        /// Reads every field from acq, so acq must not be null.
        /// </summary>
        public ActionQuestionDTO(ActionQuestion acq)
        {
            ActionId = acq.ActionId;
            ActionQuestionId = acq.ActionQuestionId;
            Created = acq.Created;
            CreatedByUserId = acq.CreatedByUserId;
            LastModifiedByUserId = acq.LastModifiedByUserId;
            Modified = acq.Modified;
            QuestionId = acq.QuestionId;
        }

        public int ActionQuestionId { get; set; }
        public int ActionId { get; set; }
        public int QuestionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
