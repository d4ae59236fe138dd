/*
 * Holds three integer ID lists for a portfolio report result; none is created here, so each stays
 * null until set.
 */
using TelviVo.DataModel.Entities;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class PortfolioReportPartialResultDTO {

        #region Public Properties

        public List<int> surveyInstanceIds { get; set; }
        public List<int> moduleContentIds { get; set; }
        public List<int> userGroupIds { get; set; }

        #endregion
    }
}
