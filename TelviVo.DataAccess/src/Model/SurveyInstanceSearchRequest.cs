using System.Collections.Generic;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.Interfaces;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Survey Instance Search Request Object
    /// </summary>
    public class SurveyInstanceSearchRequest : ISurveySearchRequest
    {
        /// <summary>
        /// Filter options.
        /// </summary>
        public FilterDTO Filter { get; set; }

        /// <summary>
        /// Page number to be returned.
        /// </summary>
        public int? Page { get; set; }

        /// <summary>
        /// Page Size of results.
        /// </summary>
        public int? PageSize { get; set; }

        /// <summary>
        /// Sort direction.
        /// </summary>
        public bool? SortDescending { get; set; }

        /// <summary>
        /// String value of latitude.
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// String value of longitude.
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// List of Report Display Questions to return.
        /// </summary>
        public IEnumerable<ReportDisplayQuestionDTO> DisplayFields { get; set; }

        /// <summary>
        /// UTC offset.
        /// </summary>
        public int? UtcOffset { get; set; }

        /// <summary>
        /// Sort Survey Question Field.
        /// </summary>
        public SortSurveyQuestionField SortSurveyQuestionField { get; set; }

        /// <summary>
        /// Sort Field.
        /// </summary>
        public QuestionType? SortFieldType { get; set; }
    }
}
