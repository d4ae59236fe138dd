/*
 * Wraps one value-list DTO with a bindable selection flag. Setting either the value or the flag
 * raises a change notification.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.ViewModel
{
    public class ValueListValueVM : ViewModelBase
    {
        private TelviVo.DataModel.TransferObjects.ValueListValueDTO _valueListValue;
        private bool _isSelected;

        public ValueListValueDTO ValueListValue
        {
            get => _valueListValue;
            set
            {
                _valueListValue = value;
                NotifyPropertyChanged(nameof(ValueListValue));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Assigns through the properties, so notifications fire during construction. Items start
        /// unselected unless isSelected is passed as true.
        /// </summary>
        public ValueListValueVM(ValueListValueDTO valueListValue, bool isSelected = false)
        {
            ValueListValue = valueListValue;
            IsSelected = isSelected;

        }
    }
}
