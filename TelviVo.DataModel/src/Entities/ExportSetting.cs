/*
 * Holds the export options for one master survey: scoring and image inclusion types, an optional
 * coversheet with an image question, three optional header logo ids, location information,
 * page-number alignment and gallery display. Id maps to ExportSettingId for IEntity, equality is
 * delegated to Compare.IsEqual, and the hash covers every option column.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class ExportSetting : IEntity
    {
        public int ExportSettingId { get; set; }
        public int MasterSurveyId { get; set; }
        public int ScoringIncludeTypeId { get; set; }
        public int ImageIncludeTypeId { get; set; }
        /// <summary>
        /// IncludeCoversheet and IncludeLocationInformation each have three states; in the hash,
        /// null and false both contribute 0.
        /// </summary>
        public Nullable<bool> IncludeCoversheet { get; set; }
        public Nullable<int> CoversheetImageQuestionId { get; set; }
        public Nullable<int> HeaderLeftLogoId { get; set; }
        public Nullable<int> HeaderCenterLogoId { get; set; }
        public Nullable<int> HeaderRightLogoId { get; set; }
        public Nullable<bool> IncludeLocationInformation { get; set; }
        public Nullable<int> PageNumberHorizontalAlignmentTypeId { get; set; }
        public bool DisplayImagesAsGallery { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
    
        public virtual Logo Logo { get; set; }
        public virtual Logo Logo1 { get; set; }
        public virtual Question Question { get; set; }
        public virtual Logo Logo2 { get; set; }
        public virtual Survey Survey { get; set; }
        public int Id
        {
            get { return ExportSettingId; }
        }
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Folds the ten option columns in declaration order as h = (h ^ value) * 9967, then
            // XORs DisplayImagesAsGallery in last; ExportSettingId and the audit columns are
            // excluded. Example: MasterSurveyId 1 and ScoringIncludeTypeId 2 give 9967, then
            // 99321155. A null logo id adds 0, the same as an id of 0.
            return 
                ((((((((((unchecked(0 * 9967)
                                ^ MasterSurveyId.GetHashCode()) * 9967
                                ^ ScoringIncludeTypeId.GetHashCode()) * 9967
                                ^ ImageIncludeTypeId.GetHashCode()) * 9967
                                ^ IncludeCoversheet.GetHashCode()) * 9967
                                ^ CoversheetImageQuestionId.GetHashCode()) * 9967
                                ^ HeaderLeftLogoId.GetHashCode()) * 9967
                                ^ HeaderCenterLogoId.GetHashCode()) * 9967
                                ^ HeaderRightLogoId.GetHashCode()) * 9967
                                ^ IncludeLocationInformation.GetHashCode()) * 9967
                                ^ PageNumberHorizontalAlignmentTypeId.GetHashCode()) * 9967
                                ^ DisplayImagesAsGallery.GetHashCode();
        }
    }
}
