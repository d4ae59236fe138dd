/*
 * Gives most entity types a read-only Id that returns their own key column, a HasChildChanged
 * flag, and value-based equality. GetHashCode folds a chosen set of fields into one int by
 * repeating "previous * 9967, then XOR the next field's hash". Equals hands off to
 * Compare.IsEqual, which treats two objects of the same runtime type as equal when those hashes
 * match. The fields listed in each hash are therefore exactly what defines equality for that type,
 * and the two methods must change together. Five partial declarations here are empty and add
 * nothing to their types.
 */
using Newtonsoft.Json;

namespace TelviVo.DataModel.Entities
{
    public partial class ModuleContentModuleContent : IEntity
    {
        /// <summary>
        /// Exposes the row key ModuleContentModuleContentId under the shared name Id; there is no
        /// setter, so the key changes only through the underlying property.
        /// </summary>
        public int Id
        {
            get { return this.ModuleContentModuleContentId; }
        }

        /// <summary>
        /// Plain settable flag that neither Equals nor GetHashCode reads, so toggling it never
        /// changes equality.
        /// </summary>
        public bool HasChildChanged { get; set; }

        /// <summary>
        /// True only for another ModuleContentModuleContent whose GetHashCode result matches; any
        /// field left out of that hash is ignored here.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            // Because t is 0, the first term t * d ^ x reduces to x. Each later field is folded in
            // as previous * 9967 ^ fieldHash, and in C#'s default unchecked context the
            // multiplications wrap rather than throw.
            int t = 0;
            int d = 9967;
            // Uses the link's ModuleModuleId, both content ids and IsPrimary (a bool hashes to 1
            // or 0), but not ModuleContentModuleContentId, so two rows with the same links and
            // flag compare equal whatever their keys.
            return (((((t * d ^ this.ModuleModuleId.GetHashCode()) * d ^ this.LeftModuleContentId.GetHashCode()) * d ^ this.RightModuleContentId.GetHashCode()) * d ^ this.IsPrimary.GetHashCode() ));
        }

        public class ModuleContentModuleContentAnnotations
        {
			public int IsPrimary { get; set; }
        }
    }
	public partial class ModuleContentPermission : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleContentPermissionId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // Covers the content, the user group, the four permission flags and SyntheticKey; the
            // row id and the lazily created ModuleContentPermissionGuid are left out.
            return (((((((t * d ^ this.ModuleContentId.GetHashCode()) * d ^ this.UserGroupId.GetHashCode()) * d ^ this.Create.GetHashCode()) * d ^ this.Read.GetHashCode()) * d ^ this.Update.GetHashCode()) * d ^ this.Delete.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }

        public class ModuleContentPermissionAnnotations
        {
			public bool Create { get; set; }
			public bool Delete { get; set; }
			public int ModuleContentId { get; set; }
			public int ModuleContentPermissionId { get; set; }
			public bool Read { get; set; }
			public bool Update { get; set; }
			public int UserGroupId { get; set; }
        }
    }
	public partial class ModuleLayout : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleLayoutId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // A null Name or Description contributes 0 rather than calling GetHashCode on null.
            return (((((t * d ^ this.ModuleId.GetHashCode()) * d ^ (this.Name == null ? 0 : this.Name.GetHashCode())) * d ^ (this.Description == null ? 0 : this.Description.GetHashCode())) * d ^ this.SyntheticKey.GetHashCode()) );
        }

        public class ModuleLayoutAnnotations
        {
        }
    }
	public partial class ModuleModule : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleModuleId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // Unlike every other hash in this file, this one includes the type's own key
            // ModuleModuleId, alongside both module ids, the link type and SyntheticKey. Name,
            // DisplayOrder, the aliases and IsDeleted take no part.
            return (((((t * d ^ this.ModuleModuleId.GetHashCode()) * d ^ this.LeftModuleId.GetHashCode()) * d ^ this.RightModuleId.GetHashCode()) * d ^ this.ModuleModuleTypeId.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }

        public class ModuleModuleAnnotations
        {
			
        }
    }
    public partial class ModuleModuleAssessment : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleModuleAssessmentId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // The parent link, Generation and ModuleModuleId stay out of the hash. Assessments at
            // different places in a tree but with the same module, assessment and SyntheticKey
            // therefore compare equal.
            return (((t * d ^ this.ModuleId.GetHashCode()) * d ^ this.AssessmentId.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }


        public class ModuleAssessmentAnnotations
        {
			public int ModuleModuleAssessmentId { get; set; }
			public int ModuleId { get; set; }
			public int AssessmentId { get; set; }
        }
    }
    public partial class ModuleModuleAssessmentSurvey : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleModuleAssessmentSurveyId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // ModuleModuleAssessmentId is an int? on this type; a null value hashes to 0, the same
            // as an id of 0.
            return (((( t * d ^ this.ModuleModuleAssessmentId.GetHashCode()) * d ^ this.SurveyId.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) );
        }

        public class AssessmentSurveyAnnotations
        {
			public int ModuleModuleAssessmentSurveyId { get; set; }
			public int ModuleModuleAssessmentId { get; set; }
			public int SurveyId { get; set; }
        }
    }
	public partial class ModulePermission : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModulePermissionId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // The flags are folded in the order Read, Update, Create, Delete. Field order affects
            // the result, since earlier terms are multiplied by 9967 more times.
            return (((((((t * d ^ this.ModuleId.GetHashCode()) * d ^ this.UserGroupId.GetHashCode()) * d ^ this.Read.GetHashCode()) * d ^ this.Update.GetHashCode()) * d ^ this.Create.GetHashCode()) * d ^ this.Delete.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }

        public class ModulePermissionAnnotations
        {
			
        }
    }
	public partial class ModuleSurvey : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleSurveyId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // Example with ModuleId 2 and SurveyId 3: 0 ^ 2 = 2, then 2 * 9967 = 19934 and 19934 ^
            // 3 = 19933, then 19933 * 9967 = 198672211 is XORed with the SyntheticKey's hash.
            return (((t * d ^ this.ModuleId.GetHashCode()) * d ^ this.SurveyId.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }

        public class ModuleSurveyAnnotations
        {
        }
    }
	public partial class ModuleValueList : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.ModuleValueListId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            return (((t * d ^ this.ModuleId.GetHashCode()) * d ^ this.ValueListId.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }

        public class ModuleValueListAnnotations
        {
        }
    }
	public partial class NavigationNode
    {
    }
	public partial class NavigationNodePermission
    {
    }
	public partial class Panel : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.PanelId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // TabId, CanCreateNew and CanReferenceExisting are nullable, so an unset one hashes to
            // 0. PanelSizeId, LandingPageId and ModuleId are not included, so panels differing
            // only in those compare equal.
            return (((( ((((((t * d ^ this.TabId.GetHashCode()) * d ^ this.PanelTypeId.GetHashCode()) * d ^ (this.Name == null ? 0 : this.Name.GetHashCode())) * d ^ (this.Description == null ? 0 : this.Description.GetHashCode())) * d ^ this.VerticalDisplayOrder.GetHashCode()) * d ^ this.HorizontalDisplayOrder.GetHashCode()) * d ^ this.CanCreateNew.GetHashCode()) * d ^ this.CanReferenceExisting.GetHashCode()) * d ^ this.IsDeleted.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ;
        }

        public class PanelAnnotations
        {
			public int HorizontalDisplayOrder { get; set; }

			public bool IsDeleted { get; set; }

			public string Name { get; set; }

			public int PanelId { get; set; }

			public int VerticalDisplayOrder { get; set; }
        }
    }
	public partial class PanelAction
    {
    }
	public partial class PanelModuleAttribute : IEntity, IMetaGuid
    {
        public int Id
        {
            get { return this.PanelModuleAttributeId; }
        }

        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            int t = 0;
            int d = 9967;
            // A null Name or Description contributes 0, the same guard used for Panel and
            // ModuleLayout.
            return (((( ((((t * d ^ this.PanelId.GetHashCode()) * d ^ this.ModuleAttributeId.GetHashCode()) * d ^ (this.Name == null ? 0 : this.Name.GetHashCode())) * d ^ (this.Description == null ? 0 : this.Description.GetHashCode())) * d ^ this.DisplayOrder.GetHashCode()) * d ^ this.SyntheticKey.GetHashCode()) ));
        }

        public class PanelModuleAttributeAnnotations
        {
			public int DisplayOrder { get; set; }

			public int ModuleAttributeId { get; set; }

			public int PanelId { get; set; }

			public int PanelModuleAttributeId { get; set; }
        }
    }
	public partial class PanelReport
    {
    }
	public partial class PanelReportDisplayStyle
    {
    }
}
