/*
 * Describes a report: its type, filter, optional module or survey scope, flags and audit stamps,
 * plus collections of display fields, display questions and permissions and the filter object.
 * There is no constructor, so every collection and Filter start null and must be assigned before
 * anyone iterates them.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class ReportDTO {

        public int ReportId { get; set; }
        public int ReportTypeId { get; set; }
        public int FilterId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool ShowAvailableGroup { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsAggregate { get; set; }
        /// <summary>
        /// ModuleId and SurveyId are both nullable, so a report may carry either, both or neither;
        /// this class does not enforce a choice.
        /// </summary>
        public int? ModuleId { get; set; }
        public int? SurveyId { get; set; }
        public Guid ReportGuid { get; set; }

        public ICollection<DisplayFieldDTO> DisplayFields { get; set; } //from 1..* DisplayField
        public ICollection<ReportDisplayQuestionDTO> ReportDisplayQuestions { get; set; } //from 1..* ReportDisplayQuestion
        public ICollection<ReportPermissionDTO> ReportPermissions { get; set; } //from 1..* ReportPermission
        public FilterDTO Filter { get; set; } //from 1 To 1..* Filter

    }
}
