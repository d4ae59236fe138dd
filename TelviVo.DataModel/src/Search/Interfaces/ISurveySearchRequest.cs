/*
 * Extends the base search request for surveys with question display fields, a question field to
 * sort on with its nullable question type, and a nullable UtcOffset.
 */
using System.Collections.Generic;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.Search.Interfaces
{
    public interface ISurveySearchRequest : ISearchRequest
    {
        IEnumerable<ReportDisplayQuestionDTO> DisplayFields { get; set; }
        SortSurveyQuestionField SortSurveyQuestionField { get; set; }
        QuestionType? SortFieldType { get; set; }
        int? UtcOffset { get; set; }
    }
}
