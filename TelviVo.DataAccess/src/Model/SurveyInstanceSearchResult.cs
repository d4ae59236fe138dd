using System.Collections.Generic;
using TelviVo.DataModel.Search.Interfaces;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Recent or Bookmark search result.
    /// </summary>
    public class SurveyInstanceSearchResult : ISearchResult
    {
        /// <summary>
        /// Current requested page.
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Max results available.
        /// </summary>
        public int MaxResults { get; set; }

        /// <summary>
        /// List of SurveyInstanceHydrateDTO.
        /// </summary>
        public ICollection<SurveyInstanceHydrateDTO> SearchResultsCollection { get; set; }

        /// <summary>
        /// Hash of Dictionary(ValueListValueDTO id, ValueListValueDTO).
        /// </summary>
        public ICollection<ValueListValueDTO> ValueListHash { get; set; }
    }
}
