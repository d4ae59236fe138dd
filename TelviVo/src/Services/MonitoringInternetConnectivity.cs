/*
 * Starts a background upload through the Synchronizes repository whenever the device reports that
 * it is connected. SetupConnectionListeners subscribes to both Plugin.Connectivity events, but
 * only when running on iOS. Either handler calls ConnectionRestored in a connected state, which
 * starts a Task.Run that creates its own UoW and calls UploadDataAsync(false). Exceptions caught
 * in these methods are logged through the static _UoW field rather than rethrown.
 */
using System;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using Xamarin.Forms;

namespace TelviVo.Services
{
    public static class MonitoringInternetConnectivity
    {
        private static UoW _UoW = new UoW();
        
        public static void CurrentOnConnectivityTypeChanged(object sender,
            ConnectivityTypeChangedEventArgs connectivityTypeChangedEventArgs)
        {
            try {
                // A disconnected state returns early, so only a type change that leaves the device
                // connected leads to an upload.
                if (connectivityTypeChangedEventArgs.IsConnected == false)
                {
                    return;
                }

                ConnectionRestored();
            }
            catch(Exception ex)
            {
                _UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CurrentOnConnectivityTypeChanged Method", Ex = ex });
            }
        }

        public static void CurrentOnConnectivityChanged(object sender,
            ConnectivityChangedEventArgs connectivityChangedEventArgs)
        {
            try
            {
                if (connectivityChangedEventArgs.IsConnected)
                {
                    ConnectionRestored();
                }
            }
            catch(Exception ex)
            {
                _UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CurrentOnConnectivityChanged Method", Ex = ex });
            }
        }

        /// <summary>
        /// Each call adds the handlers again, so calling it twice makes every connectivity change
        /// start two uploads.
        /// </summary>
        public static void SetupConnectionListeners()
        {
            try
            {
                var platform = Device.RuntimePlatform;
                // On any other platform nothing is subscribed, and these handlers are not attached
                // by this method.
                if (platform == "iOS")
                {
                    CrossConnectivity.Current.ConnectivityChanged += CurrentOnConnectivityChanged;

                    CrossConnectivity.Current.ConnectivityTypeChanged += CurrentOnConnectivityTypeChanged;
                }
            }
            catch (Exception ex)
            {
                _UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SetupConnectionListeners Method", Ex = ex });
            }
        }

        public static void ConnectionRestored()
        {
            try
            {
                // The task is not awaited, so the caller returns at once while the upload runs on
                // a thread-pool thread.
                Task.Run(() =>
                {
                    UoW uoW = new UoW();
                    uoW.Synchronizes.UploadDataAsync(false);
                });
            }
            catch (Exception ex)
            {
                _UoW.Logs.LogMessage(new LogDTO { Message = "Exception in ConnectionRestored Method", Ex = ex });
            }
        }
    }
}
