/*
 * A modal list of available instances that closes as soon as one is tapped, with no separate
 * confirm step. The tap command passes the tapped item to CompanySelected, which assigns the
 * private Company property. That setter stores the item and calls AcceptModal, which completes the
 * pending task with the stored item and clears the task source.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.Services.Interfaces;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class SelectCompanyVM : ModalViewModelBase<AvailableInstance>
    {
        private AvailableInstance _company;
        private List<AvailableInstance> _companies;

        private AvailableInstance Company
        {
            get { return _company; }
            set
            {
                _company = value;
                AcceptModal();
            }
        }

        public List<AvailableInstance> Companies
        {
            get { return _companies; }
            set
            {
                _companies = value;
                NotifyPropertyChanged(nameof(Companies));
            }
        }

        public ICommand CompanyTappedCommand { get; private set; }

        public SelectCompanyVM(List<AvailableInstance> companies)
        {
            // The list goes straight to the backing field, so no change notification is raised
            // during construction.
            _companies = companies;
            AcceptModalButtonText = "Submit";
            CancelModalButtonText = "Cancel";
            CompanyTappedCommand = new Command<AvailableInstance>(CompanySelected);
        }

        /// <summary>
        /// If this runs before any tap, the result is null. After the first completion, later taps
        /// only overwrite _company.
        /// </summary>
        public override void AcceptModal()
        {
            if (_taskCompletionSource != null)
            {
                ModalClosedCleanly = true;
                _taskCompletionSource.SetResult(_company);
                _taskCompletionSource = null;
            }
        }

        private void CompanySelected(AvailableInstance company)
        {
            Company = company;
        }
    }
}
