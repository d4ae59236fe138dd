/*
 * Abstracts alert dialogs with one, two or three buttons, and a loading indicator whose title and
 * message can be set.
 */
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IDialogService
    {
        void PresentOKAlert(string title, string content, string cancel = "Ok");
        /// <summary>
        /// Awaiting this alert yields a bool, while the three-button variant below yields an int.
        /// </summary>
        Task<bool> PresentOKCancelAlert(string title, string content, string cancel = "Cancel", string ok = "Ok");
        Task<int> Present3ButtonAlert(string title, string content, string cancel = "Cancel", string action = "Action", string action2 = "Action2");

        /// <summary>
        /// Every parameter is optional, and SetTitleAndMessage defaults both of its strings to
        /// empty.
        /// </summary>
        void ShowLoading(string title = "Loading...", string message = "Please Wait", bool showLoading = false);
        void HideLoading();
        void SetTitleAndMessage(string title = "", string message = "");
    }
}
