/*
 * A modal shown for an expired session; accepting logs the user out and returns to the login page.
 * AcceptModal does nothing unless UoW.Admins.Logout returns true. After a successful logout, it
 * runs the rest on the main thread: it removes the stored login and refresh times, completes the
 * modal task, pops to root and sets a new login root.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    public class SessionTimeOutPageVM : ModalViewModelBase<string>
    { 
        public SessionTimeOutPageVM()
        {
            AcceptModalButtonText = "SIGN IN";
            CancelModalButtonText = "Cancel";
        }

        public override void AcceptModal()
        {

            // Call logout command
            if (UoW.Admins.Logout())
            {
                // Ensure this runs on the main thread
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Remove last login time and last refresh time
                    Application.Current.Properties.Remove("LastLoginTime");
                    Application.Current.Properties.Remove("LastRefreshTime");

                    // The modal's task completes with "SIGN IN" before navigation starts, so the
                    // awaiting code resumes while the stack is still being reset.
                    if (_taskCompletionSource != null)
                    {
                        ModalClosedCleanly = true;
                        _taskCompletionSource.SetResult("SIGN IN");
                        _taskCompletionSource = null;
                    }

                    await Task.Delay(100);
                    
                    // Pop to root, ensuring its animated!
                    await NavigationService.PopToRootAsync(true);

                    // Set root page!
                    NavigationService.SetRoot(new LoginPageViewModel(), true, null);
                });
            }
        }
    }
}
