/*
 * List row for one survey instance, holding its ids, source data and the bindable state shown in
 * the list.
 */
using System;
using TelviVo.DataModel.TransferObjects;
using TelviVo.ViewModel;

namespace TelviVo.Model
{
    public class SurveyInstanceListItem : ViewModelBase
    {
        /// <summary>
        /// Nullable, unlike SurveyInstanceId. Both ids are public fields rather than properties, so
        /// bindings cannot target them.
        /// </summary>
        public int? LocalSurveyInstanceId;

        public int ModuleContentId { get; set; }
        public int SurveyInstanceId;

        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set { _isActive = value; NotifyPropertyChanged(nameof(IsActive)); }
        }

        public SurveyInstanceHydrateDTO SurveyInstance { get; set; }

        /// <summary>
        /// Modified raises no change. The displayed text lives separately in ModifiedDate, which
        /// must be set on its own.
        /// </summary>
        public DateTimeOffset Modified { get; set; }

        private string _modifiedDate;
        public string ModifiedDate
        {
            get => _modifiedDate;
            set { _modifiedDate = value; NotifyPropertyChanged(nameof(ModifiedDate)); }
        }

        private string _modifidedBy;
        public string ModifiedBy
        {
            get => _modifidedBy;
            set { _modifidedBy = value; NotifyPropertyChanged(nameof(ModifiedBy)); }
        }
    }
}
