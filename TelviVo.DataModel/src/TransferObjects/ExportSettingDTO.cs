/*
 * Holds the export options for a survey. Every member is nullable, so an option that was not given
 * can be told apart from zero or false.
 */
namespace TelviVo.DataModel.TransferObjects
{
	public class ExportSettingDTO
	{
		/// <summary>
		/// Null for a setting that has not been stored yet.
		/// </summary>
		public int? ExportSettingId { get; set; }

		public int? MasterSurveyId { get; set; }

		public int? ScoringIncludeTypeId { get; set; }

		public int? ImageIncludeTypeId { get; set; }

		public int? ConditionCalculationIncludeTypeId { get; set; }

		/// <summary>
		/// Question whose image goes on the cover sheet, if any.
		/// </summary>
		public int? CoversheetImageQuestionId { get; set; }

		/// <summary>
		/// The left, center and right header logos are set independently.
		/// </summary>
		public int? HeaderLeftLogoId { get; set; }

		public int? HeaderCenterLogoId { get; set; }

		public int? HeaderRightLogoId { get; set; }

		public int? PageNumberHorizontalAlignmentTypeId { get; set; }

		public bool? IncludeLocationInformation { get; set; }
		public bool? IncludeCoversheet { get; set; }
		public bool? DisplayImagesAsGallery { get; set; }

	}
}
