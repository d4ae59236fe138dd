/*
 * Declares the stored columns and navigation properties of the same entity types, plus Origin.
 * Constructors seed each collection navigation with an empty HashSet, so callers can add children
 * without a null check. Types with their own ...Guid column and a Guid accessor return the stored
 * value from that accessor or, while it is Guid.Empty, create, store and return a new one; SetGuid
 * overwrites it directly. SyntheticKey is a separate settable Guid, and it, not the Guid column,
 * is what the equality hashes read.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public partial class ModuleContentModuleContent
    {
        /// <summary>
        /// Row key that the annotation partial returns as Id but leaves out of GetHashCode, so it
        /// has no effect on equality.
        /// </summary>
        public int ModuleContentModuleContentId { get; set; }
        public bool IsPrimary { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public int ModuleModuleId { get; set; }
        public int LeftModuleContentId { get; set; }
        /// <summary>
        /// Both content ids and ModuleModuleId enter the hash. Changing any of them after the
        /// object is put in a HashSet or used as a dictionary key leaves it filed under its old
        /// hash.
        /// </summary>
        public int RightModuleContentId { get; set; }

        public virtual ModuleContent ParentModuleContent { get; set; }
        public virtual ModuleContent ChildModuleContent { get; set; }
        public virtual ModuleModule ModuleModule { get; set; }
    }

    public partial class ModuleContentPermission
    {
        public int ModuleContentPermissionId { get; set; }
        public int ModuleContentId { get; set; }
        public int UserGroupId { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        /// <summary>
        /// Holds Guid.Empty on a new object until the Guid getter or SetGuid fills it.
        /// </summary>
        public Guid ModuleContentPermissionGuid { get; set; }

        public virtual ModuleContent ModuleContent { get; set; }

        public Guid Guid
        {
            // Assigns lazily: the first read on an object whose column is Guid.Empty stores a
            // fresh Guid.NewGuid(). Even a read therefore changes the entity, and later reads
            // return the same value.
            get
            {
                if (this.ModuleContentPermissionGuid != Guid.Empty)
                    return this.ModuleContentPermissionGuid;
                // The assignment expression both stores the new value and yields it as the result.
                return this.ModuleContentPermissionGuid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Writes the value as given, including Guid.Empty, which makes the next Guid read generate
        /// a new one.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            this.ModuleContentPermissionGuid = guid;
        }

        /// <summary>
        /// Independent of ModuleContentPermissionGuid and defaults to Guid.Empty. Objects never
        /// given a key all share that value's hash, so their equality rests on the other hashed
        /// fields alone.
        /// </summary>
        public Guid SyntheticKey { get; set; }
    }

    public partial class ModuleLayout
    {
        public ModuleLayout()
        {
            // A HashSet with the default comparer uses the element type's Equals and GetHashCode
            // to reject duplicates.
            this.Tabs = new HashSet<Tab>();
        }

        public int ModuleLayoutId { get; set; }
        public int ModuleId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleLayoutGuid { get; set; }

        public virtual Module Module { get; set; }
        public virtual ICollection<Tab> Tabs { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.ModuleLayoutGuid != Guid.Empty)
                    return this.ModuleLayoutGuid;
                return this.ModuleLayoutGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModuleLayoutGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class ModuleModule
    {
        public ModuleModule()
        {
            // Because ModuleContentModuleContent defines equality through its hash, adding two
            // links with the same ModuleModuleId, content ids and IsPrimary to this set keeps only
            // the first.
            this.ModuleContentModuleContents = new HashSet<ModuleContentModuleContent>();
            this.RelatedModuleContentConditions = new HashSet<RelatedModuleContentCondition>();
            this.FilterModuleModules = new HashSet<FilterModuleModule>();
            this.ReportDisplayGroupLinks = new HashSet<ReportDisplayGroupLink>();
        }

        public int ModuleModuleId { get; set; }
        public int LeftModuleId { get; set; }
        public int RightModuleId { get; set; }
        public int ModuleModuleTypeId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleModuleGuid { get; set; }
        public string LeftModuleAlias { get; set; }
        public string RightModuleAlias { get; set; }
        public bool IsDeleted { get; set; }

        public virtual Module ModuleLeft { get; set; }
        public virtual Module ModuleRight { get; set; }
        public virtual ICollection<ModuleContentModuleContent> ModuleContentModuleContents { get; set; }
        public virtual ICollection<RelatedModuleContentCondition> RelatedModuleContentConditions { get; set; }
        public virtual ICollection<FilterModuleModule> FilterModuleModules { get; set; }
        public virtual ICollection<ReportDisplayGroupLink> ReportDisplayGroupLinks { get; set; }

        /// <summary>
        /// Same lazy get-or-create pattern as the other Guid accessors, backed by ModuleModuleGuid.
        /// </summary>
        public Guid Guid
        {
            get
            {
                if (this.ModuleModuleGuid != Guid.Empty)
                    return this.ModuleModuleGuid;
                return this.ModuleModuleGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModuleModuleGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class ModuleModuleAssessment
    {
        public ModuleModuleAssessment()
        {
            this.ModuleModuleAssessmentSurveys = new HashSet<ModuleModuleAssessmentSurvey>();
            // Children are of the same type and form a tree through
            // ParentModuleModuleAssessmentId. Because the hash ignores the parent link, two
            // children sharing module, assessment and SyntheticKey collapse to one entry here.
            this.ModuleModuleAssessmentChildren = new HashSet<ModuleModuleAssessment>();
        }

        public int ModuleModuleAssessmentId { get; set; }
        public int ModuleId { get; set; }
        public int AssessmentId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        /// <summary>
        /// Nullable, so an assessment row can exist without a ModuleModule link or a parent.
        /// </summary>
        public int? ModuleModuleId { get; set; }
        public int? ParentModuleModuleAssessmentId { get; set; }
        public int Generation { get; set; }
        public Guid ModuleModuleAssessmentGuid { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual Module Module { get; set; }
        public virtual ICollection<ModuleModuleAssessmentSurvey> ModuleModuleAssessmentSurveys { get; set; }
        public virtual ModuleModuleAssessment ParentModuleModuleAssessment { get; set; }
        public virtual ICollection<ModuleModuleAssessment> ModuleModuleAssessmentChildren { get; set; }
        public virtual ModuleModule ModuleModule { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.ModuleModuleAssessmentGuid != Guid.Empty)
                    return this.ModuleModuleAssessmentGuid;
                return this.ModuleModuleAssessmentGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModuleModuleAssessmentGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class ModuleModuleAssessmentSurvey
    {
        public int ModuleModuleAssessmentSurveyId { get; set; }
        public int SurveyId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public int? ModuleModuleAssessmentId { get; set; }
        public Guid ModuleModuleAssessmentSurveyGuid { get; set; }

        public virtual Survey Survey { get; set; }
        public virtual ModuleModuleAssessment ModuleModuleAssessment { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.ModuleModuleAssessmentSurveyGuid != Guid.Empty)
                    return this.ModuleModuleAssessmentSurveyGuid;
                return this.ModuleModuleAssessmentSurveyGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModuleModuleAssessmentSurveyGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class ModulePermission
    {
        public int ModulePermissionId { get; set; }
        public int ModuleId { get; set; }
        public int UserGroupId { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModulePermissionGuid { get; set; }

        public virtual Module Module { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.ModulePermissionGuid != Guid.Empty)
                    return this.ModulePermissionGuid;
                return this.ModulePermissionGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModulePermissionGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class ModuleSurvey
    {
        public int ModuleSurveyId { get; set; }
        public int ModuleId { get; set; }
        public int SurveyId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleSurveyGuid { get; set; }

        public virtual Module Module { get; set; }
        public virtual Survey Survey { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.ModuleSurveyGuid != Guid.Empty)
                    return this.ModuleSurveyGuid;
                return this.ModuleSurveyGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModuleSurveyGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class ModuleValueList
    {
        public int ModuleValueListId { get; set; }
        public int ModuleId { get; set; }
        public int ValueListId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleValueListGuid { get; set; }

        public virtual Module Module { get; set; }
        public virtual ValueList ValueList { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.ModuleValueListGuid != Guid.Empty)
                    return this.ModuleValueListGuid;
                return this.ModuleValueListGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.ModuleValueListGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class NavigationNode
    {
        public NavigationNode()
        {
            // Neither NavigationNode nor NavigationNodePermission overrides Equals. These sets
            // compare by reference and never merge two distinct objects with identical fields.
            this.NavigationNodeChildren = new HashSet<NavigationNode>();
            this.NavigationNodePermissions = new HashSet<NavigationNodePermission>();
        }

        public int NavigationNodeId { get; set; }
        /// <summary>
        /// Plain column with no lazy accessor, so it stays Guid.Empty unless something sets it.
        /// </summary>
        public Guid NavigationNodeGuid { get; set; }
        public int SidebarId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a node may have no parent.
        /// </summary>
        public int? ParentNodeId { get; set; }
        public bool IsDisplayed { get; set; }
        public int? DisplayOrder { get; set; }
        public string NodeRoute { get; set; }
        public bool IsExternalRoute { get; set; }
        public string Icon { get; set; }
        public bool IsSystem { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual ICollection<NavigationNode> NavigationNodeChildren { get; set; }
        public virtual NavigationNode NavigationNodeParent { get; set; }
        public virtual Sidebar Sidebar { get; set; }
        public virtual ICollection<NavigationNodePermission> NavigationNodePermissions { get; set; }
    }

    public partial class NavigationNodePermission
    {
        public int NavigationNodePermissionId { get; set; }
        public Guid NavigationNodePermissionGuid { get; set; }
        public int NavigationNodeId { get; set; }
        public int UserGroupId { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual NavigationNode NavigationNode { get; set; }
    }

    /// <summary>
    /// Not partial and with no equality override, so Origin compares by reference; its constructor
    /// seeds all three collections empty.
    /// </summary>
    public class Origin
    {
        public Origin()
        {
            this.ModuleContents = new HashSet<ModuleContent>();
            this.Modules = new HashSet<Module>();
            this.ModuleAttributes = new HashSet<ModuleAttribute>();
        }

        public int OriginId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual ICollection<ModuleContent> ModuleContents { get; set; }
        public virtual ICollection<Module> Modules { get; set; }
        public virtual ICollection<ModuleAttribute> ModuleAttributes { get; set; }
    }

    public partial class Panel
    {
        public Panel()
        {
            // PanelModuleAttribute uses hash-based equality, so two attributes with matching
            // PanelId, ModuleAttributeId, Name, Description, DisplayOrder and SyntheticKey are
            // kept once. PanelReports and PanelActions compare by reference.
            this.PanelModuleAttributes = new HashSet<PanelModuleAttribute>();
            this.PanelReports = new HashSet<PanelReport>();
            this.PanelActions = new HashSet<PanelAction>();
        }

        public int PanelId { get; set; }
        public Guid PanelGuid { get; set; }
        /// <summary>
        /// Nullable like PanelSizeId, LandingPageId and ModuleId, so a panel can exist without a
        /// tab.
        /// </summary>
        public int? TabId { get; set; }
        public int PanelTypeId { get; set; }
        public int? PanelSizeId { get; set; }
        public int? LandingPageId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? ModuleId { get; set; }
        public int VerticalDisplayOrder { get; set; }
        public int HorizontalDisplayOrder { get; set; }
        /// <summary>
        /// Three-state: true, false or unset. An unset value contributes 0 to the hash, the same as
        /// false, so the two cannot be told apart by equality.
        /// </summary>
        public bool? CanCreateNew { get; set; }
        public bool? CanReferenceExisting { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        /// <summary>
        /// Not part of the hash, so hiding or showing a panel leaves its equality unchanged.
        /// </summary>
        public bool IsVisible { get; set; }

        public virtual LandingPage LandingPage { get; set; }
        public virtual Tab Tab { get; set; }
        public virtual ICollection<PanelModuleAttribute> PanelModuleAttributes { get; set; }
        public virtual ICollection<PanelReport> PanelReports { get; set; }
        public virtual ICollection<PanelAction> PanelActions { get; set; }

        public Guid Guid
        {
            get
            {
                if (this.PanelGuid != Guid.Empty)
                    return this.PanelGuid;
                return this.PanelGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.PanelGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class PanelAction
    {
        public int PanelActionId { get; set; }
        public int ActionId { get; set; }
        public int PanelId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual Action Action { get; set; }
        public virtual Panel Panel { get; set; }
    }

    public partial class PanelModuleAttribute
    {
        public int PanelModuleAttributeId { get; set; }
        public int PanelId { get; set; }
        public int ModuleAttributeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid PanelModuleAttributeGuid { get; set; }

        public virtual Panel Panel { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }

        public Guid Guid
        {
            // Reading Guid may set PanelModuleAttributeGuid but does not move the object within a
            // set, since the hash reads SyntheticKey rather than this column.
            get
            {
                if (this.PanelModuleAttributeGuid != Guid.Empty)
                    return this.PanelModuleAttributeGuid;
                return this.PanelModuleAttributeGuid = Guid.NewGuid();
            }
        }

        public void SetGuid(Guid guid)
        {
            this.PanelModuleAttributeGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
    }

    public partial class PanelReport
    {
        public int PanelReportId { get; set; }
        public Guid PanelReportGuid { get; set; }
        public int PanelId { get; set; }
        public int ReportId { get; set; }
        public bool LimitContext { get; set; }
        public bool AllowShowMore { get; set; }
        public string LimitResultSize { get; set; }
        public int PanelReportDisplayStyleId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public int CreateFormat { get; set; }
        public int EditFormat { get; set; }
        public bool? SimpleContentCreation { get; set; }

        public virtual PanelReportDisplayStyle PanelReportDisplayStyle { get; set; }
        public virtual Report Report { get; set; }
        public virtual Panel Panel { get; set; }
    }

    public partial class PanelReportDisplayStyle
    {
        public PanelReportDisplayStyle()
        {
            // PanelReport has no Equals override, so this set distinguishes reports by reference.
            this.PanelReports = new HashSet<PanelReport>();
        }

        public int PanelReportDisplayStyleId { get; set; }
        public string Name { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual ICollection<PanelReport> PanelReports { get; set; }
    }
}
