namespace TelviVo.DataModel.Enum
{
    /// <summary>
    /// Exportable report kinds, 1 to 7; explicit numbers keep each value fixed if members move.
    /// </summary>
    public enum ExportReportType
    {
        SurveyInstanceReport = 1,
        PortfolioReport = 2,
        AssessmentInstanceReport = 3,
        SurveyInstanceSearchReport = 4,
        InspectionReport = 5,
        ModuleContentReport = 6,
        ModuleContentSearchReport =7
    }
}
