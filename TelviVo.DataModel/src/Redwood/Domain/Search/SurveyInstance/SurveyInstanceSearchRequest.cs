/*
 * Describes a search over survey instances: a filter, optional paging and sort direction, a
 * location given as latitude and longitude strings, the report questions to display, an optional
 * UTC offset, and a survey-question sort field. Page, PageSize, SortDescending, UtcOffset and
 * SortFieldType are nullable, so a request can leave them unset.
 */
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.Interfaces;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace Redwood.Domain.Search.SurveyInstance
{
    public class SurveyInstanceSearchRequest : ISurveySearchRequest
    {
        public FilterDTO Filter { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public bool? SortDescending { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public IEnumerable<ReportDisplayQuestionDTO> DisplayFields { get; set; }
        public int? UtcOffset { get; set; }
        public SortSurveyQuestionField SortSurveyQuestionField { get; set; }
        public QuestionType? SortFieldType { get; set; }
    }
}
