/*
 * Checks whether any network is connected or connecting, using every network the connectivity
 * manager lists. The IsConnected property and OnReceive share this check. As a receiver of
 * connectivity-change broadcasts, OnReceive tells listeners through the messaging center and
 * starts an upload whenever a network is present.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Runtime;

using Xamarin.Forms;

using TelviVo.DataAccess.Interfaces;
using UoW = TelviVo.DataAccess.UoW.UoW;
using System.Threading.Tasks;

namespace TelviVo.Droid
{
    [BroadcastReceiver]
    [IntentFilter(new[] { Android.Net.ConnectivityManager.ConnectivityAction })]
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Connectivity : BroadcastReceiver, INetworkConnection
    {
        ConnectivityManager _connectivityManager;
        // Fetched from the application context on first use, then cached for this instance.
        ConnectivityManager ConnectivityManager => _connectivityManager ??
                                                   (_connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService));

        public bool IsConnected => CheckNetworkConnection();

        bool CheckNetworkConnection() => ConnectivityManager.GetAllNetworks()
                                                            .Select(x => ConnectivityManager.GetNetworkInfo(x))
                                                            .Where(x => x.IsConnectedOrConnecting)
                                                            .Any();


        public override void OnReceive(Context context, Intent intent)
        {
            var isConnected = CheckNetworkConnection();

            // The flag sent is true when no network is connected or connecting.
            MessagingCenter.Send(new object(), "Connectivity:RefreshSearchCard", !isConnected);

            if (isConnected)
            {
                // Runs on a worker thread and is not awaited, so OnReceive returns before the
                // upload finishes.
                Task.Run(() => new TelviVo.DataAccess.UoW.UoW().Synchronizes.UploadDataAsync(false));
            }
        }
    }
}
