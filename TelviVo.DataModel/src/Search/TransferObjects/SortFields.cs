/*
 * Defines sort field types built on display field and report question transfer objects. Each type
 * adds a nullable descending flag, and the module attribute variant can be built from an existing
 * display field.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.Search.TransferObjects
{
    public class SortModuleAttributeField : DisplayFieldDTO
    {
        public bool? SortDescending { get; set; }

        public SortModuleAttributeField()
        {
        }

        /// <summary>
        /// Copies each listed property from the given display field, including its sort order and
        /// descending flag, so one object holds both its display and its sort settings. A null
        /// argument throws NullReferenceException on the first read.
        /// </summary>
        public SortModuleAttributeField(DisplayFieldDTO displayField)
        {
            this.DisplayFieldId = displayField.DisplayFieldId;
            this.DisplayFieldGuid = displayField.DisplayFieldGuid;
            this.ReportId = displayField.ReportId;
            this.ModuleAttributeId = displayField.ModuleAttributeId;
            this.Created = displayField.Created;
            this.Modified = displayField.Modified;
            this.CreatedByUserId = displayField.CreatedByUserId;
            this.LastModifiedByUserId = displayField.LastModifiedByUserId;
            this.AggregateFunctionId = displayField.AggregateFunctionId;
            this.GenericFilterConditionPropertyTypeId = displayField.GenericFilterConditionPropertyTypeId;
            this.DisplayOrder = displayField.DisplayOrder;
            this.SortOrder = displayField.SortOrder;
            this.SortDescending = displayField.SortDescending;
        }
    }

    public class SortSurveyInstanceField : ReportDisplayQuestionDTO
    {
        private bool? SortDescending { get; set; }
    }

    public class SortSurveyQuestionField : ReportDisplayQuestionDTO
    {
        private bool? SortDescending { get; set; }
    }
}
