/*
 * A view-model row for one advanced search condition. Picking an attribute retargets the
 * underlying condition to that attribute, resets its values and value type, rebuilds the operator
 * list and selects the first operator. Selecting that operator writes its id into the same
 * condition. One constructor offers a list of attributes to pick from. The other binds straight to
 * a known attribute without running that reset, so stored values survive.
 */
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviVo.ViewModel
{
    public class AdvancedSearchConditionListItem : SearchConditionListItemBase
    {
        private ModuleAttributeDTO _selectedModuleAttribute;
        private ObservableCollection<ModuleAttributeDTO> _moduleAttributes;
        private ObservableCollection<OperatorListItem> _operators;
        private OperatorListItem _selectedOperator;

        /// <summary>
        /// The change logic runs only for a non-null attribute while a non-empty attribute list
        /// exists. Assigning null just stores and notifies.
        /// </summary>
        public ModuleAttributeDTO SelectedModuleAttribute
        {
            get => _selectedModuleAttribute;
            set
            {
                _selectedModuleAttribute = value;
                if (value != null && ModuleAttributes != null && ModuleAttributes.Count > 0)
                {
                    SelectedModuleAttributeChanged();
                }
                NotifyPropertyChanged(nameof(SelectedModuleAttribute));
            }
        }


        public ObservableCollection<ModuleAttributeDTO> ModuleAttributes
        {
            get => _moduleAttributes;
            set
            {
                _moduleAttributes = value;
                NotifyPropertyChanged(nameof(ModuleAttributes));
            }
        }
        public ObservableCollection<OperatorListItem> Operators
        {
            get => _operators;
            set
            {
                _operators = value;
                NotifyPropertyChanged(nameof(Operators));
            }
        }
        public OperatorListItem SelectedOperator
        {
            get => _selectedOperator;
            set
            {
                _selectedOperator = value;
                if (value != null)
                {
                    SelectedOperatorChanged();
                }
                NotifyPropertyChanged(nameof(SelectedOperator));
            }
        }
        /// <summary>
        /// The picker is enabled only when there are two or more choices. With exactly one,
        /// SelectedModuleAttributeChanged has already selected it.
        /// </summary>
        public bool EnableOperatorList => Operators != null && Operators.Count > 1;
        public bool DisplayValueTemplate => SelectedModuleAttribute != null;

        

        /// <summary>
        /// moduleAttributes must not be null, because the ObservableCollection constructor throws
        /// on a null sequence.
        /// </summary>
        public AdvancedSearchConditionListItem(ConditionDTO condition, List<ModuleAttributeDTO> moduleAttributes, bool displayInputLabel = false) : base(condition)
        {
            ModuleAttributes = new ObservableCollection<ModuleAttributeDTO>(moduleAttributes);
            DisplayInputLabel  = displayInputLabel;
        }

        /// <summary>
        /// A saved condition shown again for its own attribute: the stored values are kept, and
        /// the value list, when the attribute has one, supplies their display names.
        /// </summary>
        public AdvancedSearchConditionListItem(ConditionDTO condition, ModuleAttributeDTO moduleAttribute, bool displayInputLabel = false) : base(condition, moduleAttribute?.ValueListId)
        {
            DisplayInputLabel = displayInputLabel;
            if (moduleAttribute != null)
            {
                // The backing field is written rather than the property, so
                // SelectedModuleAttributeChanged does not run. Values are not cleared and
                // Operators stays unset, which leaves EnableOperatorList false.
                _selectedModuleAttribute = moduleAttribute;
                ModuleAttributeName = moduleAttribute.Name;
                FieldType = (FieldType)moduleAttribute.FieldTypeId;
            }
        }


        /// <summary>
        /// The steps run in order: bind the name and field type, retarget the first module
        /// attribute condition, drop the old values, then derive the value type and operators from
        /// the new field type.
        /// </summary>
        private void SelectedModuleAttributeChanged()
        {
            ModuleAttributeName = SelectedModuleAttribute.Name;
            FieldType = (FieldType)SelectedModuleAttribute.FieldTypeId;
            Condition.ModuleAttributeConditions.FirstOrDefault().ModuleAttributeId = SelectedModuleAttribute.ModuleAttributeId;
            // Values entered for the previous attribute are cleared before the value type is
            // switched, so none of them carry over to an attribute of another field type.
            ClearConditionValues();
            ConditionValueType = SearchRequestService.ConditionValueTypeMap[FieldType];
            Condition.ConditionValueTypeId = (int)ConditionValueType;
            Operators = new ObservableCollection<OperatorListItem>(SearchRequestService.SearchOperatorsMap[FieldType]);
            // Assigning through the property runs SelectedOperatorChanged, so the condition's
            // OperatorId is filled in immediately.
            SelectedOperator = Operators != null && Operators.Count > 0 ? Operators[0] : null;
            PlaceholderText = SetPlaceholderMessage();
            // Only select-type fields that have a value list load one. Other field types keep an
            // empty value set.
            if (FieldType == FieldType.Select || FieldType == FieldType.MultiSelect)
            {
                if (SelectedModuleAttribute.ValueListId.HasValue)
                {
                    LoadValueList(SelectedModuleAttribute.ValueListId.Value, true);
                }
            }
            // Both properties are computed and have no setters, so their changes have to be
            // announced here.
            NotifyPropertyChanged(nameof(EnableOperatorList));
            NotifyPropertyChanged(nameof(DisplayValueTemplate));
        }

        private void SelectedOperatorChanged()
        {
            Condition.OperatorId = (int)SelectedOperator.Operator;
            
        }

        /// <summary>
        /// For an attribute named City this gives "Enter a City".
        /// </summary>
        private string SetPlaceholderMessage() => $"Enter a {SelectedModuleAttribute.Name}";

    }
}
