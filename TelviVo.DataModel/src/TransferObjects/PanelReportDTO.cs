/*
 * Configures how one report appears on a panel: display style, whether show-more and create are
 * allowed, result size limit, and context limiting.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class PanelReportDTO
    {
        public int PanelReportId { get; set; }

        public int PanelId { get; set; }

        public int ReportId { get; set; }

        public bool AllowShowMore { get; set; }

        public bool AllowCreate { get; set; }

        /// <summary>
        /// Held as a string, not a number. Nothing here parses or checks it.
        /// </summary>
        public string LimitResultSize { get; set; }

        public int PanelReportDisplayStyleId { get; set; }

        public bool SimpleContentCreation { get; set; }

        public bool LimitContext { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }
    }
}
