/*
 * Holds portfolio report output: survey instances, module contents and user groups. All three
 * lists stay null until assigned.
 */
using TelviVo.DataModel.Entities;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class PortfolioReportResultDTO
    {
        public List<SurveyInstanceHydrateDTO> SurveyInstances { get; set; }

        public List<ModuleContentHydratedDTO> ModuleContents { get; set; }

        public List<UserGroup> UserGroups { get; set; }

    }
}
