/*
 * Holds filter inputs for a portfolio report: one survey, optional completion state, a date range,
 * and module and attribute id lists.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class PortfolioReportDTO
    {
        public PortfolioReportDTO()
        {
            // ModuleIds starts empty, but ModuleAttributeIds is not created and stays null until
            // assigned.
            ModuleIds = new List<int>();
        }

        public int SurveyId { get; set; }

        /// <summary>
        /// Nullable, so the value can be left unset as well as true or false.
        /// </summary>
        public Boolean? SurveyInstanceComplete { get; set; }

        public DateTimeOffset StartDate { get; set; }

        public DateTimeOffset EndDate { get; set; }

        public List<int> ModuleIds { get; set; }

        public List<int> ModuleAttributeIds { get; set; }

    }
}
