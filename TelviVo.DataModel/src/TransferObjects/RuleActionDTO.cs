/*
 * Links one rule to one action by id, with audit stamps; RuleDTO holds these in its RuleActions
 * list.
 */
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class RuleActionDTO {
        public int RuleActionId { get; set; }
        public int RuleId { get; set; }
        public int ActionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
