/*
 * Turns one attribute's stored content in a module record into display text in Value, or a
 * GeoValue for geography fields, choosing the format first by field type and then by data type.
 * The main constructor stores the three DTOs and loads the attribute's ordered value list when it
 * has one. It then fills Value, except that Latitude and Longitude fields take the first
 * coordinate found among any attribute of the whole record rather than their own content. GetValue
 * reads the first entry of the list matching the data type only after HasValue has checked that
 * list. LinkTapCommand opens the attribute's configured URL for hyperlink fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class ModuleAttributeContentVM : ViewModelBase
    {
        public int ModuleContentId { get; set; }
        public string Name { get; set; }
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }
        public DbGeography GeoValue { get; set; }
        public FieldType FieldType { get; set; }
        public DataType DataType { get; set; }
        public ModuleAttributeContentDTO ModuleAttributeContentDto { get; set; }
        public ModuleAttributeDTO ModuleAttributeDto { get; set; }
        public ModuleContentHydratedDTO ModuleContentHydratedDto { get; set; }
        private ValueListDTO _valueList;
        public ValueListDTO ValueList
        {
            get { return _valueList; }
            set
            {
                _valueList = value;
                NotifyPropertyChanged("ValueList");
            }
        }
        private ObservableCollection<ValueListValueVM> _displayListValues;
        public ObservableCollection<ValueListValueVM> DisplayListValues
        {
            get { return _displayListValues; }
            set
            {
                _displayListValues = value;
                NotifyPropertyChanged("DisplayListValues");
            }
        }
        /// <summary>
        /// Recomputed from the current field type, data type and content lists on every read.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return ModuleContentHasValue();
            }
        }
        /// <summary>
        /// A new Command is built on each read of the property; executing it runs OpenUri.
        /// </summary>
        public ICommand LinkTapCommand
        {
            get { return new Command(OpenUri); }
        }

        /// <summary>
        /// Only the two attribute DTOs are null-checked, and an early return leaves every property
        /// at its default; moduleContentHydratedDto is read straight away, so callers must pass
        /// one.
        /// </summary>
        public ModuleAttributeContentVM(ModuleContentHydratedDTO moduleContentHydratedDto, ModuleAttributeContentDTO moduleAttributeContentDto, ModuleAttributeDTO moduleAttributeDto)
        {
            if (moduleAttributeContentDto == null || moduleAttributeDto == null)
                return;

            ModuleContentId = moduleContentHydratedDto.ModuleContentId;
            ModuleAttributeDto = moduleAttributeDto;
            ModuleAttributeContentDto = moduleAttributeContentDto;
            ModuleContentHydratedDto = moduleContentHydratedDto;
            Name = moduleAttributeDto.Name;
            // Both ids are cast by numeric value, so an id with no named enum member still casts
            // and ends in the default branches, where GetValue returns "".
            FieldType = (FieldType)moduleAttributeDto.FieldTypeId;
            DataType = (DataType)moduleAttributeContentDto.DataTypeId;

            // The value list must be loaded before Value is computed, because
            // GetValueListValueString looks the names up in ValueList.
            if (moduleAttributeDto.ValueListId != null)
            {
                GetValueList();
            }

            if (FieldType == FieldType.Latitude)
            {
                // Scans every attribute of the record, takes the first geography entry of each,
                // keeps those with a value, and shows the first latitude; with a point at 51.5,
                // -0.1 on any attribute the field shows "51.5". If there is no such point it falls
                // back to GetValue, and the return skips the final GetValue.
                var values = moduleContentHydratedDto.ModuleAttributeContents.Where(x => x.ModuleAttributeContentGeographies.Any()).Select(x => x.ModuleAttributeContentGeographies.FirstOrDefault()).Where(x => x?.Value != null).Select(x => x.Value.Latitude).ToList();
                Value = values.Count > 0 ? values[0].ToString() : GetValue();
                return;
            }

            if (FieldType == FieldType.Longitude)
            {
                var values = moduleContentHydratedDto.ModuleAttributeContents.Where(x => x.ModuleAttributeContentGeographies.Any()).Select(x => x.ModuleAttributeContentGeographies.FirstOrDefault()).Where(x => x?.Value != null).Select(x => x.Value.Longitude).ToList();
                Value = values.Count > 0 ? values[0].ToString() : GetValue();
                return;
            }

            // Geography fields with stored entries set only GeoValue and leave Value null; with no
            // entries they fall through to GetValue.
            if (FieldType == FieldType.Geography && ModuleAttributeContentDto.ModuleAttributeContentGeographies != null && ModuleAttributeContentDto.ModuleAttributeContentGeographies.Count > 0)
            {
                GeoValue = ModuleAttributeContentDto.ModuleAttributeContentGeographies[0].Value;
                return;
            }

            Value = GetValue();
        }

        /// <summary>
        /// Carries only a fixed display string; no DTOs are set.
        /// </summary>
        public ModuleAttributeContentVM(string displayValue)
        {
            Value = displayValue;
        }

        private void GetValueList()
        {
            // Called only when ValueListId has a value. The values are then sorted ascending by
            // their OrderBy field and mirrored into DisplayListValues, each wrapped with false.
            ValueList = UoW.ValueLists.GetValueListById(ModuleAttributeDto.ValueListId.Value);
            ValueList.ValueListValues = _valueList.ValueListValues.OrderBy(vlv => vlv.OrderBy).ToList();
            DisplayListValues = new ObservableCollection<ValueListValueVM>();
            foreach(var value in ValueList.ValueListValues)
            {
                DisplayListValues.Add(new ValueListValueVM(value, false));
            }
        }

        public bool ModuleContentHasValue()
        {
            // These fields take their text from the record or the attribute definition, not from
            // the content lists, so they always count as having a value.
            if (FieldType == FieldType.SystemId || FieldType == FieldType.SystemCreated || FieldType == FieldType.SystemModified || FieldType == FieldType.Hyperlink)
                return true;

            switch (DataType)
            {
                case DataType.Varchar:
                case DataType.Text:
                    // Text needs a first entry that is not empty or whitespace; Int, Decimal,
                    // DateTimeOffset and Bit only need an entry to exist.
                    return ModuleAttributeContentDto.ModuleAttributeContentVarchars.Count > 0 && !string.IsNullOrWhiteSpace(ModuleAttributeContentDto.ModuleAttributeContentVarchars[0].Value);
                case DataType.Int:
                    return ModuleAttributeContentDto.ModuleAttributeContentInts.Count > 0;
                case DataType.Decimal:
                    return ModuleAttributeContentDto.ModuleAttributeContentDecimals.Count > 0;
                case DataType.DateTimeOffset:
                    if (ModuleAttributeContentDto.ModuleAttributeContentDateTimeOffsets.Count > 0)
                    {
                        return true;
                    }
                    return false;
                case DataType.Bit:
                    return ModuleAttributeContentDto.ModuleAttributeContentBits.Count > 0;
                case DataType.Value:
                    if (ModuleAttributeContentDto.ModuleAttributeContentValues.Count > 0)
                    {
                        // Ids of zero count as unset: ids [0, 0] give false, and [0, 7] give true.
                        return ModuleAttributeContentDto.ModuleAttributeContentValues.Any(v => v.Value > 0);
                    }
                    return false;
                case DataType.UserGroup:
                    if (ModuleAttributeContentDto.ModuleAttributeContentUserGroups.Count > 0)
                    {
                        return ModuleAttributeContentDto.ModuleAttributeContentUserGroups.Any(v => v.Value > 0);
                    }
                    return false;
                case DataType.Geography:
                    if (ModuleAttributeContentDto.ModuleAttributeContentGeographies.Count > 0)
                    {
                        return ModuleAttributeContentDto.ModuleAttributeContentGeographies.Any(v => v.Value != null);
                    }
                    return false;
                default:
                    return false;
            }
        }

        public string GetValue()
        {
            // A field with no content shows as an empty string.
            if (!HasValue)
                return "";

            switch (FieldType)
            {
                case FieldType.Hyperlink:
                    // Uses the attribute's URL label, falling back to "Link"; the URL itself is
                    // used only by OpenUri.
                    return ModuleAttributeDto?.UrlLabel ?? "Link";
                case FieldType.SystemId:
                    var moduleContentId = ModuleContentId;
                    return moduleContentId.ToString();
                case FieldType.SystemCreated:
                    var createdDate = ModuleContentHydratedDto.Created;
                    return createdDate.ToString(DateTimeConverter.DateFormatConversion());
                case FieldType.SystemModified:
                    var modifiedDate = ModuleContentHydratedDto.Modified;
                    return modifiedDate.ToString(DateTimeConverter.DateFormatConversion());
            }
            switch (DataType)
            {
                case DataType.Varchar:
                case DataType.Text:
                    return ModuleAttributeContentDto.ModuleAttributeContentVarchars[0].Value;
                case DataType.Int:
                    var moduleContentIntValue = ModuleAttributeContentDto.ModuleAttributeContentInts[0].Value;
                    // "N0" adds group separators and drops decimals under the current culture,
                    // e.g. 1234567 becomes "1,234,567" in en-US; otherwise it prints "1234567".
                    return moduleContentIntValue.ToString(ModuleAttributeDto.IsCommaFormatted ? "N0" : "");
                case DataType.Decimal:
                    // "G29" removes trailing zeros, so 12.500m prints as "12.5".
                    return ModuleAttributeContentDto.ModuleAttributeContentDecimals[0].Value.ToString("G29");
                case DataType.DateTimeOffset:
                    // Time fields are converted from UTC through the platform localization service
                    // and shown in the time format; other date fields format the stored offset
                    // value as it is.
                    if (ModuleAttributeDto?.FieldTypeId == (int)FieldType.Time)
                    {
                        var dateTimeService = DependencyService.Get<DataAccess.Interfaces.IDateTimeLocalization>();
                        var dateTimeValue = ModuleAttributeContentDto.ModuleAttributeContentDateTimeOffsets[0].Value;
                        return dateTimeService.GetLocalizedDateTime(dateTimeValue.UtcDateTime).ToString(DateTimeConverter.TimeFormatConversion());
                    }
                    var date1 = ModuleAttributeContentDto.ModuleAttributeContentDateTimeOffsets[0].Value;
                    return date1.ToString(DateTimeConverter.DateFormatConversion());
                case DataType.Bit:
                    var booleanValue = ModuleAttributeContentDto.ModuleAttributeContentBits[0].Value;
                    if (!booleanValue) return "No";
                    return "Yes";
                case DataType.Value:
                    // Every selected value of a multi-value field is shown, not only the first.
                    return GetValueListValueString(ModuleAttributeContentDto);
                case DataType.UserGroup:
                    // Only the first user group id is looked up; an unknown id shows as "".
                    var user = SqlUoW.Users.GetByUserGroupId(ModuleAttributeContentDto.ModuleAttributeContentUserGroups[0].Value);
                    return user?.Name ?? "";
                case DataType.Geography:
                    return ModuleAttributeContentDto.ModuleAttributeContentGeographies[0].Value.Geography.WellKnownText;
                default:
                    return "";
            }
        }

        public string GetValueListValueString(ModuleAttributeContentDTO attributeContent)
        {
            // Example: ids [3, 9] where the list has 3 = "Red" but no 9 give "Red"; with no
            // ValueList loaded every lookup is null and the result is "".
            if (attributeContent.ModuleAttributeContentValues.Count <= 0) return "";
            string value;
            var valuesList = new List<string>();
            foreach(var content in attributeContent.ModuleAttributeContentValues)
            {
                // Ids with no matching entry or a blank name are skipped; output order follows the
                // content order, not the list's OrderBy.
                value = ValueList?.ValueListValues?.FirstOrDefault(vlv => vlv.ValueListValueId == content.Value)?.Value;
                if (!string.IsNullOrWhiteSpace(value)) valuesList.Add(value);
            }
            return string.Join(", ", valuesList);
        }

        private void OpenUri()
        {
            // The command does nothing for non-hyperlink fields.
            if (FieldType != FieldType.Hyperlink)
                return;

            var url = ModuleAttributeDto?.UrlLink;
            System.Uri uri;
            // Only absolute URIs pass, so a relative path such as "docs/page" brings up the alert
            // instead of opening.
            if (string.IsNullOrWhiteSpace(url) || !System.Uri.TryCreate(url, System.UriKind.Absolute, out uri))
            {
                NotificationService.DialogService.PresentOKAlert("Open Hyperlink", "Unable to open the selected link, no valid URL found.","Ok");
                return;
            }

            Device.OpenUri(uri);
        }
    }
}
