/*
 * Launches the app behind a splash theme. Each time the activity starts, it registers Android
 * implementations of shared service interfaces with the Forms DependencyService and then starts
 * MainActivity; NoHistory keeps the splash out of the back stack. SQLiteAndroid supplies the
 * database connection. As a side effect, it points the image repository at the public Pictures
 * directory.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using TelviVo.Droid;
using TelviVo.DataAccess.Interfaces;
using Xamarin.Forms;
using TelviVo.SQLiteAccess.Interface;
using SQLite;
using TelviVo.DataAccess.Repository;
using TelviVo.Droid.PhoneSpecific;
using TelviVo.Services.Interfaces;
using E = System.Environment;
using I = System.IO;

namespace TelviVo.Droid
{
    /// <summary>
    /// MainLauncher makes this the entry activity, and the splash theme shows while it starts.
    /// </summary>
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnStart()
        {
            base.OnStart();
            // Registration comes before StartActivity, so code in MainActivity that resolves these
            // interfaces finds them.
            Xamarin.Forms.DependencyService.Register<IDialogService, DialogService>();
            Xamarin.Forms.DependencyService.Register<INetworkConnection, Connectivity>();
            Xamarin.Forms.DependencyService.Register<ICurrentPosition, CurrentPosition>();
            Xamarin.Forms.DependencyService.Register<ISQLite, SQLiteAndroid>();
            Xamarin.Forms.DependencyService.Register<IUserContactsService, UserContactsService>();
            Xamarin.Forms.DependencyService.Register<IImageUtilities, ImageUtilities>();
            Xamarin.Forms.DependencyService.Register<IDeviceOrientation, DeviceOrientation>();
            Xamarin.Forms.DependencyService.Register<IDeviceInfo, DeviceInfo>();
            Xamarin.Forms.DependencyService.Register<IDoApplicationUpgrade, DoApplicationUpgrade>();
            Xamarin.Forms.DependencyService.Register<ICloseApplication, CloseApplication>();
            Xamarin.Forms.DependencyService.Register<IGrantLocationPermission, GrantLocationPermission>();
            Xamarin.Forms.DependencyService.Register<IDateTimeLocalization, DateTimeLocalization>();
            Xamarin.Forms.DependencyService.Register<IForceKeyboardDismissalService, AndroidForceKeyboardDismissalService>();

            StartActivity(new Android.Content.Intent(Android.App.Application.Context, typeof(MainActivity)));
        }
    }

    /// <summary>
    /// Used to configure the database for the SQLite-net library.
    /// </summary>
    public class SQLiteAndroid : ISQLite
    {
        /// <summary>
        /// Gets the SQLite database connection
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            // Each GetConnection call also resets ImageRepository.ImagePath, so that path is set
            // only once a connection is requested. ReadWrite with Create opens the database file,
            // creating it if absent. SharedCache turns on SQLite's shared cache mode.
            ImageRepository.ImagePath =
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryPictures).ToString();
            // Create connection with the database.
            return new SQLiteConnection(I.Path.Combine(E.GetFolderPath(E.SpecialFolder.Personal),
                "SiteTools.db"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
        }
    }
}
