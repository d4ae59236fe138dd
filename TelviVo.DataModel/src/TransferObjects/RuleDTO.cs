/*
 * Describes a rule with its type, optional module or survey scope, filter id, active flag and
 * audit stamps, plus its linked actions and filter object.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class RuleDTO {
        #region Constructors
        /// <summary>
        /// Only RuleActions is created, as an empty list. Filter stays null until assigned, and
        /// until then FilterId alone carries the filter's key.
        /// </summary>
        public RuleDTO() {
            this.RuleActions = new List<RuleActionDTO>();
        }
        #endregion

        public int RuleId { get; set; }
        public int RuleTypeId { get; set; }
        public int? ModuleId { get; set; }
        public int? SurveyId { get; set; }
        public int FilterId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public IList<RuleActionDTO> RuleActions { get; set; }
        public FilterDTO Filter { get; set; }
    }
}
