/*
 * Backs one editable row of a search-condition form and mirrors what the user enters into the
 * ConditionDTO it wraps. The constructor loads an optional value list, normalises the condition's
 * value and attribute lists, and replays any stored values into the UI properties. Property
 * setters and commands then write changes back, mostly into the first ConditionValueDTO. Geo
 * distance edits are also saved to the user's stored configuration. Date, time and list edits also
 * update their display text properties.
 */
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Extensions;
using TelviVo.Model;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Most change handlers write only to Condition.ConditionValues.FirstOrDefault(). The
    /// constructor that takes a condition makes sure that list holds at least one element; only the
    /// list modal can later empty it.
    /// </summary>
    public class SearchConditionListItemBase : ViewModelBase
    {
        public ConditionDTO Condition { get; set; }

        private ConditionValueType _conditionValueType;
        /// <summary>
        /// Chosen from the condition's ConditionValueTypeId in the constructor. ValuesSelected
        /// reads it to decide whether list values count as selected.
        /// </summary>
        public ConditionValueType ConditionValueType
        {
            get
            {
                return _conditionValueType;
            }
            set
            {
                _conditionValueType = value;
                NotifyPropertyChanged(nameof(ConditionValueType));
            }
        }
        private FieldType _fieldType;
        public FieldType FieldType
        {
            get
            {
                return _fieldType;
            }
            set
            {
                _fieldType = value;
                NotifyPropertyChanged(nameof(FieldType));
            }
        }

        public bool DisplayInputLabel { get; set; }
        private string _placeholderText;
        public string PlaceholderText
        {
            get
            {
                return _placeholderText;
            }
            set
            {
                _placeholderText = value;
                NotifyPropertyChanged(nameof(PlaceholderText));
            }
        }

        public string ModuleAttributeName { get; set; }

        private string _textValue;
        /// <summary>
        /// A null assignment skips TextValueChanged, so the DTO keeps its previous string. Any
        /// non-null value, including an empty one, is written through.
        /// </summary>
        public string TextValue
        {
            get
            {
                return _textValue;
            }
            set
            {
                _textValue = value;
                if (value != null)
                {
                    TextValueChanged();
                }
                NotifyPropertyChanged(nameof(TextValue));
            }
        }

        public ICommand DeleteSingletonTextCommand { get; protected set; }

        private string _numericTextValue;
        /// <summary>
        /// Non-null text is pushed into the first condition value as Int or Decimal, depending on
        /// FieldType, by NumericTextValueChanged.
        /// </summary>
        public string NumericTextValue
        {
            get
            {
                return _numericTextValue;
            }
            set
            {
                _numericTextValue = value;
                if (value != null)
                {
                    NumericTextValueChanged();
                }
                NotifyPropertyChanged(nameof(NumericTextValue));
            }
        }

        private bool _dateTimePickerToggle;
        public bool DateTimePickerToggle
        {
            get
            {
                return _dateTimePickerToggle;
            }
            set
            {
                _dateTimePickerToggle = value;
                NotifyPropertyChanged(nameof(DateTimePickerToggle));
            }
        }
        public ICommand ShowDateTimePickerCommand { get; protected set; }

        private DateTime _dateValue;
        /// <summary>
        /// An unset DateTime equals DateTime.MinValue, so a row with no stored date shows the
        /// current time in the picker instead of year 1.
        /// </summary>
        public DateTime DateValue
        {
            get
            {
                if (_dateValue != DateTime.MinValue)
                {
                    return _dateValue;
                }
                else
                {
                    return DateTime.Now.ToLocalTime();
                }
            }
            set
            {
                _dateValue = value;
                NotifyPropertyChanged(nameof(DateValue));
            }
        }
        /// <summary>
        /// Write-only. It exists so a picker binding or the constructor can hand over a date, which
        /// SelectedDateChanged stores in the DTO and formats.
        /// </summary>
        public DateTime SelectedDate
        {
            set
            {
                SelectedDateChanged(value);
            }
        }
        private string _dateValueText;
        /// <summary>
        /// An empty or whitespace backing value makes the getter return the prompt. Clearing this
        /// text therefore brings the prompt back.
        /// </summary>
        public string DateValueText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_dateValueText))
                {
                    return _dateValueText;
                }
                else
                {
                    return "Select a Date";
                }
            }
            set
            {
                _dateValueText = value;
                NotifyPropertyChanged(nameof(DateValueText));
            }
        }
        public ICommand DeleteSelectedDateCommand { get; protected set; }

        private TimeSpan _timeValue;
        /// <summary>
        /// The stored value is returned unless it equals TimeSpan.MinValue. In that case the local
        /// time of day is returned.
        /// </summary>
        public TimeSpan TimeValue
        {
            get
            {
                if (_timeValue != TimeSpan.MinValue)
                {
                    return _timeValue;
                }
                else
                {
                    var date = DateTime.Now;
                    date = date.ToLocalTime();
                    return date.TimeOfDay;
                }
            }
            // Every assignment also rewrites the DTO's DateTimeOffset through SelectedTimeChanged,
            // including the one made while replaying a stored value.
            set
            {
                _timeValue = value;
                SelectedTimeChanged(value);
                NotifyPropertyChanged(nameof(TimeValue));
            }
        }
        private string _timeValueText;
        public string TimeValueText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_timeValueText))
                {
                    return _timeValueText;
                }
                else
                {
                    return "Select a Time";
                }
            }
            set
            {
                _timeValueText = value;
                NotifyPropertyChanged(nameof(TimeValueText));
            }
        }
        public ICommand DeleteTimeValueCommand { get; protected set; }

        private bool _yesNoValue;
        public bool YesNoValue
        {
            get
            {
                return _yesNoValue;
            }
            set
            {
                _yesNoValue = value;
                NotifyPropertyChanged(nameof(YesNoValue));
            }
        }
        public ICommand SetYesNoValueCommand { get; private set; }

        private ValueListDTO _valueList;
        public ValueListDTO ValueList
        {
            get
            {
                return _valueList;
            }
            set
            {
                _valueList = value;
                NotifyPropertyChanged(nameof(ValueList));
            }
        }
        private string _valueListText;
        /// <summary>
        /// When no names are set, a prompt built from ModuleAttributeName is returned. It tells the
        /// user to tap "+" to choose entries.
        /// </summary>
        public string ValueListText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_valueListText))
                {
                    return _valueListText;
                }
                else
                {
                    return "No " + ModuleAttributeName + " selected. Tap the \"+\" button to select a " + ModuleAttributeName + " to search for.";
                }
            }
            set
            {
                _valueListText = value;
                NotifyPropertyChanged(nameof(ValueListText));
            }
        }
        /// <summary>
        /// True only for Value-type conditions with at least one positive Value. Because &amp;&amp;
        /// short-circuits, Condition is read only for that type. ShowValueListModal raises change
        /// notification for it by hand, since nothing else does.
        /// </summary>
        public bool ValuesSelected
        {
            get
            {
                var hasConditionValuesPopulated = ConditionValueType == ConditionValueType.Value && 
                    Condition.ConditionValues.Any(x => (x.Value != null && x.Value > 0));
                return hasConditionValuesPopulated;
            }
        }
        public ICommand ShowValueListModalCommand { get; private set; }
        public ICommand DeleteSelectedValuesCommand { get; protected set; }

        private string _distanceTextValue;
        /// <summary>
        /// Every assignment, null included, runs DistanceTextValueChanged. That handler parses the
        /// text into the geo distance and persists it.
        /// </summary>
        public string DistanceTextValue
        {
            get
            {
                return _distanceTextValue;
            }
            set
            {
                _distanceTextValue = value;
                DistanceTextValueChanged();
                NotifyPropertyChanged(nameof(DistanceTextValue));
            }
        }
        public ICommand DeleteDistanceTextCommand { get; protected set; }

        private UnitDistanceListItem _selectedUnitOfDistance;
        /// <summary>
        /// The setter converts the current distance into the new unit before notifying. Assigning
        /// the unit the geo value already has does nothing beyond notification.
        /// </summary>
        public UnitDistanceListItem SelectedUnitOfDistance 
        {
            get
            {
                return _selectedUnitOfDistance;
            }
            set
            {
                _selectedUnitOfDistance = value;
                SelectedUnitOfDistanceChanged();
                NotifyPropertyChanged(nameof(SelectedUnitOfDistance));
            }
        }
        public List<UnitDistanceListItem> UnitsOfDistance { get; set; }

        public SearchConditionListItemBase()
        {
            // One entry per unit offered in the picker. The display name comes from the enum
            // member name through the SplitCamelCase extension.
            UnitsOfDistance = new List<UnitDistanceListItem>()
            {
                new UnitDistanceListItem()
                {
                    DisplayName = Enum.GetName(typeof(UnitDistance), UnitDistance.Miles).SplitCamelCase(),
                    UnitOfDistance = UnitDistance.Miles
                },
                new UnitDistanceListItem()
                {
                    DisplayName = Enum.GetName(typeof(UnitDistance), UnitDistance.Kilometers).SplitCamelCase(),
                    UnitOfDistance = UnitDistance.Kilometers
                },
                new UnitDistanceListItem()
                {
                    DisplayName = Enum.GetName(typeof(UnitDistance), UnitDistance.NauticalMiles).SplitCamelCase(),
                    UnitOfDistance = UnitDistance.NauticalMiles
                },
                new UnitDistanceListItem()
                {
                    DisplayName = Enum.GetName(typeof(UnitDistance), UnitDistance.Yards).SplitCamelCase(),
                    UnitOfDistance = UnitDistance.Yards
                },
            };
            ShowDateTimePickerCommand = new Command(ShowDateTimePicker);
            // This command needs a bool parameter, which becomes the yes/no value.
            SetYesNoValueCommand = new Command<bool>(YesNoValueChanged);
            ShowValueListModalCommand = new Command(ShowValueListModal);
            DeleteSingletonTextCommand = new Command(DeleteSingletonText);
            DeleteTimeValueCommand = new Command(DeleteTimeValue);
            DeleteSelectedDateCommand = new Command(DeleteDateValue);
            DeleteSelectedValuesCommand = new Command(DeleteSelectedValues);
            DeleteDistanceTextCommand = new Command(DeleteDistanceText);
        }

        /// <summary>
        /// Order matters: the value list is loaded before stored values are replayed, so the Value
        /// case in SetValueForExistingConditionValue can resolve display names.
        /// </summary>
        public SearchConditionListItemBase(ConditionDTO condition, int? valueListId = null) : this()
        {
            Condition = condition;

            if (valueListId != null)
            {
                LoadValueList((int)valueListId, true);
            }

            if (condition.ConditionValueTypeId != null)
            {
                ConditionValueType = (ConditionValueType)condition.ConditionValueTypeId;
            }
            // A missing or empty list gets one blank ConditionValueDTO, so the handlers'
            // FirstOrDefault() calls find an element to write into.
            if (Condition.ConditionValues == null || Condition.ConditionValues.Count == 0)
            {
                Condition.ConditionValues = new List<ConditionValueDTO>
                {
                    new ConditionValueDTO()
                };
            }
            else
            {
                // Only values that SearchRequestService reports as holding data are replayed. The
                // cast requires ConditionValueTypeId to be set whenever stored values exist, or
                // enumerating throws.
                foreach (var conditionValue in Condition.ConditionValues.Where(x => SearchRequestService.ConditionHasValue(x, (ConditionValueType)Condition.ConditionValueTypeId)))
                {
                    SetValueForExistingConditionValue(conditionValue);
                }
            }
            // A blank attribute condition is added when the list is null, or when it is empty and
            // the condition is not Geo. An empty list on a Geo condition stays empty.
            if (Condition.ModuleAttributeConditions == null || (Condition.ModuleAttributeConditions.Count == 0 && 
                condition.ConditionValueTypeId != (int)ConditionValueType.Geo))
            {
                Condition.ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>
                {
                    new ModuleAttributeConditionDTO()
                };
            }
        }

        void TextValueChanged()
        {
            // Unlike the numeric, date and time handlers, this one tolerates a missing or empty
            // value list and simply returns.
            if (Condition.ConditionValues?.FirstOrDefault() == null)
            {
                return;
            }
            Condition.ConditionValues.FirstOrDefault().String = TextValue;
        }

        void NumericTextValueChanged()
        {
            decimal numericTextValueAsDecimal;
            // Unparseable or blank text counts as 0. Parsing uses decimal.TryParse with the
            // current culture.
            if (string.IsNullOrWhiteSpace(NumericTextValue) || !decimal.TryParse(NumericTextValue, out numericTextValueAsDecimal))
            {
                numericTextValueAsDecimal = 0;
            }
            if (FieldType == FieldType.WholeNumber)
            {
                // The cast truncates toward zero: "12.7" stores 12 and "-3.9" stores -3.
                Condition.ConditionValues.FirstOrDefault().Int = (int)numericTextValueAsDecimal;
            }
            else
            {
                // The parsed decimal is stored as text and keeps its scale, so "1.50" is stored as
                // "1.50".
                Condition.ConditionValues.FirstOrDefault().Decimal = numericTextValueAsDecimal.ToString();
            }
        }

        void DistanceTextValueChanged()
        {
            // Only conditions that already carry a geo value are updated.
            if (Condition.ConditionValues?.FirstOrDefault()?.ConditionValueGeo == null)
            {
                return;
            }
            // int.TryParse rejects fractions, so "2.5" is stored as distance 0.
            if (string.IsNullOrWhiteSpace(DistanceTextValue) || !int.TryParse(DistanceTextValue, out int distanceTextValueAsInt))
            {
                distanceTextValueAsInt = 0;
            }
            Condition.ConditionValues.FirstOrDefault().ConditionValueGeo.Distance = distanceTextValueAsInt;
            UpdateConfig();
        }

        void SelectedUnitOfDistanceChanged()
        {
            var conditionValueGeo = Condition?.ConditionValues?.FirstOrDefault()?.ConditionValueGeo;
            // Returns when no unit is chosen, there is no geo value, or the unit is unchanged. The
            // last case stops the constructor's replay from converting a distance that is already
            // in its stored unit.
            if (SelectedUnitOfDistance == null
                || conditionValueGeo == null
                || conditionValueGeo.UnitOfDistance == (int)SelectedUnitOfDistance.UnitOfDistance)
            {
                return;
            }
            var startingUnitDistance = conditionValueGeo.UnitOfDistance;
            if (string.IsNullOrWhiteSpace(DistanceTextValue) || !int.TryParse(DistanceTextValue, out int distanceTextValueAsInt))
            {
                distanceTextValueAsInt = 0;
            }
            // The converted result is truncated by the int cast; a service result of 16.09 is
            // stored as 16.
            var newDistance = (int)DistanceConversionService.ConvertDistances((UnitDistance)startingUnitDistance, SelectedUnitOfDistance.UnitOfDistance, distanceTextValueAsInt);

            // The unit is written before DistanceTextValue is assigned. That assignment runs
            // DistanceTextValueChanged, which saves the configuration again, so the new unit must
            // already be in place to be saved with the new distance.
            conditionValueGeo.UnitOfDistance = (int)SelectedUnitOfDistance.UnitOfDistance;
            conditionValueGeo.Distance = newDistance;
            DistanceTextValue = newDistance.ToString();
            UpdateConfig();
        }

        /// <summary>
        /// Copies the first condition value's geo unit and distance into the user's configuration
        /// row and saves it. Each distance or unit change is therefore saved to the user's
        /// configuration.
        /// </summary>
        private void UpdateConfig()
        {
            var conditionValueGeo = Condition?.ConditionValues?.FirstOrDefault()?.ConditionValueGeo;
            if (conditionValueGeo != null)
            {
                var configuration = SqlUoW.Configurations.GetConfigurationForUser();
                configuration.PlacesNearMeUnitOfDistance = conditionValueGeo.UnitOfDistance;
                configuration.PlacesNearMeDistance = conditionValueGeo.Distance;
                SqlUoW.Configurations.Update<Configuration>(configuration);
            }
        }

        void SelectedDateChanged(DateTime date)
        {
            // new DateTimeOffset(date) takes its offset from date.Kind: UTC dates get a zero
            // offset, local and unspecified ones get the local offset.
            Condition.ConditionValues.FirstOrDefault().DateTimeOffset = new DateTimeOffset(date);
            DateValue = date;
            // In this custom format "/" is replaced by the current culture's date separator.
            DateValueText = date.ToString("MM/dd/yyyy");
        }
        void SelectedTimeChanged(TimeSpan time)
        {
            // The time is attached to today's date and converted to UTC before storing. The date
            // part of the stored value is therefore today, not any date the user chose.
            Condition.ConditionValues.FirstOrDefault().DateTimeOffset = new DateTimeOffset(DateTime.Today.Add(time).ToUniversalTime());
            var date = (DateTimeOffset)Condition.ConditionValues.FirstOrDefault().DateTimeOffset;
            date = date.ToLocalTime();
            // Shown in local 12-hour form, so 14:30 is formatted as "02:30 PM" under cultures
            // whose designators are AM and PM.
            TimeValueText = date.ToString("hh:mm tt");
        }

        void YesNoValueChanged(bool value)
        {
            YesNoValue = value;
            Condition.ConditionValues.FirstOrDefault().Bit = value;
        }

        private void SelectedListValueChanged(int valueListValueId)
        {
            Condition.ConditionValues.FirstOrDefault().Value = valueListValueId;
        }

        void ShowDateTimePicker()
        {
            // Flips the flag rather than setting it, so the same command both opens and closes the
            // picker.
            DateTimePickerToggle = !DateTimePickerToggle;
        }

        /// <summary>
        /// Guards against a second tap opening another modal while the first awaits. The finally
        /// block resets it on success, cancel and error.
        /// </summary>
        private bool _valueListModalIsOpen;
        async void ShowValueListModal()
        {
            if (_valueListModalIsOpen)
            {
                return;
            }
            try
            {
                _valueListModalIsOpen = true;
                // Multi-select is offered only for Equals and NotEquals operators. Module list
                // fields are always single-select.
                var singleSelect = FieldType == FieldType.ModuleListFieldType
                                   || (Condition.OperatorId != (int)Operator.Equals
                                   && Condition.OperatorId != (int)Operator.NotEquals);
                // Current selections are passed in so the modal opens with them preselected.
                var existingValueListValueIds = new List<int>(Condition.ConditionValues.Where(cv => cv.Value != null).Select(cv => (int)cv.Value));
                var selectedValueListValues = await ModalService.GetSelectedValueListValuesFromModal(ValueList.ValueListValues.ToList(), nameof(ValueListValueDTO.Value), nameof(ValueListValueDTO.ValueListValueId), existingValueListValueIds, singleSelect, true, 0, ModuleAttributeName + " List", "Select options from the list to search by.");
                // A null result, such as a dismissed modal, leaves the condition and text
                // unchanged.
                if (selectedValueListValues != null)
                {
                    // All existing condition values are replaced, one per selected entry. An empty
                    // selection leaves the list empty and ValueListText empty, so the prompt shows
                    // again.
                    Condition.ConditionValues.Clear();
                    var selectedValueList = new List<string>();
                    foreach (var valueListValueDTO in selectedValueListValues)
                    {
                        Condition.ConditionValues.Add(new ConditionValueDTO
                        {
                            Value = valueListValueDTO.ValueListValueId
                        });
                        selectedValueList.Add(valueListValueDTO.Value);
                    }
                    ValueListText = selectedValueList.Count > 0 ? string.Join(", ", selectedValueList) : "";
                    NotifyPropertyChanged(nameof(ValuesSelected));
                }
            }
            catch (Exception ex)
            {
                // Failures, including a ValueList that was never loaded, are sent to App Center,
                // written to the local log and shown to the user. Failures are not rethrown.
                var attributes = new Dictionary<string, string>();
                attributes.Add("Analytics Message", "Exception in AttributeSearchListItemBase:ShowValueListModal.");
                Crashes.TrackError(ex, attributes);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Ex = ex,
                    Message = "Exception in AttributeSearchListItemBase:ShowValueListModal."
                });
                NotificationService.DialogService.PresentOKAlert("Error", "An error occurred while opening the list, please try again.", "Ok");
            }
            finally
            {
                _valueListModalIsOpen = false;
            }
        }

        /// <summary>
        /// Only fetches the list by id; setDefaultValue has no effect here.
        /// </summary>
        public void LoadValueList(int valueListId, bool setDefaultValue = false)
        {
            ValueList = UoW.ValueLists.GetValueListById(valueListId);
        }

        void SetValueForExistingConditionValue(ConditionValueDTO conditionValue)
        {
            // Maps one stored value back onto the UI property for the condition's type. Several of
            // those setters write back into the first condition value as a side effect.
            switch (Condition.ConditionValueTypeId)
            {
                case (int)DataModel.Enum.ConditionValueType.Bit:
                    YesNoValue = (bool)conditionValue.Bit;
                    break;
                case (int)DataModel.Enum.ConditionValueType.DateTime:
                    if (FieldType == DataModel.Enum.FieldType.Time)
                    {
                        // Time fields show the stored instant as local time of day. Assigning
                        // TimeValue re-stores it with today's date.
                        var timeValue = (DateTimeOffset)conditionValue.DateTimeOffset;
                        timeValue = timeValue.ToLocalTime();
                        TimeValue = timeValue.TimeOfDay;
                    }
                    else
                    {
                        // DateTime drops the offset and keeps the clock time as recorded.
                        // SelectedDate writes it back into the first condition value and sets
                        // DateValueText.
                        DateValue = ((DateTimeOffset)conditionValue.DateTimeOffset).DateTime;
                        SelectedDate = ((DateTimeOffset)conditionValue.DateTimeOffset).DateTime;
                    }
                    break;
                case (int)DataModel.Enum.ConditionValueType.Decimal:
                    NumericTextValue = conditionValue.Decimal.ToString();
                    break;
                case (int)DataModel.Enum.ConditionValueType.Int:
                    NumericTextValue = conditionValue.Int.ToString();
                    break;
                case (int)DataModel.Enum.ConditionValueType.String:
                    TextValue = conditionValue.String;
                    break;
                case (int)DataModel.Enum.ConditionValueType.Value:
                    // The backing field is appended directly, without notification, so several
                    // stored ids build a comma-separated list of names. An id missing from
                    // ValueList appends nothing after the separator.
                    _valueListText += (string.IsNullOrWhiteSpace(_valueListText) ? "" : ", ") + ValueList?.ValueListValues?.FirstOrDefault(x => x.ValueListValueId == conditionValue.Value)?.Value;
                    break;
                case (int)DataModel.Enum.ConditionValueType.Geo:
                    // The distance is set before the unit. When the unit setter runs, the geo unit
                    // already matches, so no conversion happens; the distance setter has already
                    // saved the configuration.
                    DistanceTextValue = conditionValue?.ConditionValueGeo?.Distance.ToString() ?? "0";
                    // A geo value without a unit is treated as enum value 1.
                    var unitDistance = (UnitDistance)(conditionValue?.ConditionValueGeo?.UnitOfDistance ?? 1);
                    SelectedUnitOfDistance = UnitsOfDistance.Where(x => x.UnitOfDistance == unitDistance).FirstOrDefault();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Nulls every typed slot listed below on each condition value. The elements stay in the
        /// list, so its count is unchanged and later handlers still find a first element.
        /// </summary>
        public void ClearConditionValues()
        {
            foreach (var conditionValue in Condition.ConditionValues)
            {
                conditionValue.Bit = null;
                conditionValue.DateTimeOffset = null;
                conditionValue.Decimal = null;
                conditionValue.Int = null;
                conditionValue.String = null;
                conditionValue.UserGroup = null;
                conditionValue.Value = null;
            }
        }

        public void DeleteSingletonText()
        {
            TextValue = string.Empty;
        }

        public void DeleteDistanceText()
        {
        }

        /// <summary>
        /// Clears only the display text, so the getter falls back to its prompt; the condition
        /// value is left as it is.
        /// </summary>
        void DeleteTimeValue()
        {
            TimeValueText = string.Empty;
        }

        /// <summary>
        /// As with the time value, only the display text is cleared and the prompt returns.
        /// </summary>
        void DeleteDateValue()
        {
            DateValueText = string.Empty;
        }

        /// <summary>
        /// Clears both the names shown and every typed slot of each condition value. The now-empty
        /// Value slots make ValuesSelected false.
        /// </summary>
        void DeleteSelectedValues()
        {
            ValueListText = string.Empty;
            ClearConditionValues();
        }
    }
}
