/*
 * Holds the Forms activity and the Android application class. The activity sets its layout
 * resources and the current activity before base creation, then initializes Forms and the plugins.
 * It records the screen size in density-independent units, registers the connectivity receiver,
 * loads the shared App and adjusts the status bar. The application class installs process-wide
 * exception handlers that write to the log store, and keeps the current-activity plugin pointed at
 * the most recent activity. Finishing the activity or terminating the application kills the
 * process.
 */
using System;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;

using Android.Util;
using Java.Util;
using Java.Text;
using Plugin.CurrentActivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using IDeviceOrientation = TelviVo.DataAccess.Interfaces.IDeviceOrientation;
using Plugin.Permissions;
using Xamarin.Forms;
using Application = Android.App.Application;
using Xamarin.Forms.Platform.Android;
using TelviVo.DataAccess.UoW;
using TelviVo.Extensions;

namespace TelviVo.Droid
{
    [Activity(Label = "GeoSpatial Inspection InSite™", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Icon = "@drawable/geospatial_icon_512", Theme = "@style/MainTheme", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MainActivity : FormsAppCompatActivity
    {
        const int SiteToolsRequestCode = 101;

        protected override void OnCreate(Bundle bundle)
        {
            // Set ahead of base.OnCreate so the base activity finds them when it sets up its
            // layout.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            CrossCurrentActivity.Current.Activity = this;

            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            //Initializations for the Plugins
            Xamarin.Essentials.Platform.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            TelviVo.Droid.Renderers.MaterialIconControls.Init();

            InitThaiCalendar();

            OverrideAnimationDurationAsNeeded();

            // Marks each unhandled Android exception as handled and ends the process. The logging
            // handler registered by MainApplication runs before this one, since the application is
            // created before the activity.
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, ex) =>
            {
                ex.Handled = true;
                Process.KillProcess(Process.MyPid());
            };

            // Width and height are swapped in landscape so these hold portrait dimensions.
            // Dividing by density gives units; for example, 1080 pixels at density 2.625 gives
            // 411.
            App.ScreenHeight = new DeviceOrientation().GetOrientation() == TelviVo.DataAccess.Enums.DeviceOrientations.Portrait ? (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density) : (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            App.ScreenWidth = new DeviceOrientation().GetOrientation() == TelviVo.DataAccess.Enums.DeviceOrientations.Portrait ? (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density) : (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);

            // Each creation of the activity registers a new receiver instance.
            RegisterReceiver(new Connectivity(), new IntentFilter(ConnectivityManager.ConnectivityAction));

            LoadApplication(new App());

            // Reads Application.Current, which exists once the App has been created.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(global::Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // API level 21 is the first with Window.SetStatusBarColor.
            if ((int)Build.VERSION.SdkInt >= 21)
			{
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;

                // Zeroes the base class's private status bar height through reflection. If the
                // field is not found, field is null and nothing is set.
                var field = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                field?.SetValue(this, 0);

                // Opaque black: red, green and blue 0 with alpha 255.
                Window.SetStatusBarColor(new Android.Graphics.Color(0, 0, 0, 255));
            }
        }

        /// <summary>
        /// The 0f default applies when the setting is absent. A scale above zero leaves everything
        /// as is. At zero, the scale is forced to 1 through a JNI call to ValueAnimator and the
        /// Forms ticker is replaced, and any failure is written to the log store instead of being
        /// thrown.
        /// </summary>
        public void OverrideAnimationDurationAsNeeded()
        {
            var resolver = Android.App.Application.Context.ContentResolver;
            var animationDurationScale = Settings.Global.GetFloat(resolver, Settings.Global.AnimatorDurationScale, 0f);
            if (animationDurationScale > 0f)
            {
                return;
            }

            try
            {
                var valueAnimatorClass = JNIEnv.FindClass("android/animation/ValueAnimator");
                var setDurationScaleMethod = JNIEnv.GetStaticMethodID(valueAnimatorClass, "setDurationScale", "(F)V");

                JNIEnv.CallStaticVoidMethod(valueAnimatorClass, setDurationScaleMethod, new JValue(1f));
                Xamarin.Forms.Internals.Ticker.SetDefault(Device.PlatformServices.CreateTicker());
            }
            catch (Exception ex)
            {
                var logs = new UoW();

                logs.Logs.LogMessage(new TelviVo.DataModel.TransferObjects.LogDTO
                {
                    Message = ex.Message,
                    Ex = ex
                });
            }
        }


        public static void InitThaiCalendar()
        {
            var current = System.Globalization.CultureInfo.CurrentCulture;
            if (current.Name == "th-TH")
            {
                new System.Globalization.ThaiBuddhistCalendar();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only request codes that IntentHelper recognizes are passed on, with the returned
            // data.
            if (IntentHelper.IsMobileIntent(requestCode))
            {
                IntentHelper.ActivityResult(requestCode, data);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
            try
            {
                // Forwards the result to the permissions plugin and then to the barcode scanner's
                // handler. An exception from either is swallowed, and one from the first means the
                // second is not called.
                PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            catch
            {
            }
		}

		public override void OnBackPressed()
		{
            base.OnBackPressed();
		}

        public override void Finish()
        {
            base.Finish();
            // Kills the process right after the base finish, so this process runs no further code.
            Process.KillProcess(Process.MyPid());
        }
    }

    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
	{
		/// <summary>
		/// Constructor taking a JNI handle and ownership, which Xamarin.Android uses to create the
		/// managed peer of the application object.
		/// </summary>
		public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer) : base(handle, transer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);

            // Each handler builds a new unit of work and logs the message of the exception
            // returned by GetFistException.
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                args.Handled = true;

                var log = new UoW();
                log.Logs.LogMessage(new DataModel.TransferObjects.LogDTO
                {
                    Message = "Android Global Exception Handler: " + args.Exception.GetFistException().Message
                });
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                var log = new UoW();

                var ex = (Exception)args.ExceptionObject;
                log.Logs.LogMessage(new DataModel.TransferObjects.LogDTO
                {
                    Message = "Xamarin Global Exception Handler: " + ex.GetFistException().Message
                });
            };

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, args) => {
                var log = new UoW();
                log.Logs.LogMessage(new DataModel.TransferObjects.LogDTO
                {
                    Message = "Unhandle Thread Exception Handler: " + args.Exception.GetFistException().Message
                });
            };

            // Raised for every thrown exception, including ones later caught.
            AppDomain.CurrentDomain.FirstChanceException += (sender, args) => {
                var log = new UoW();

                log.Logs.LogMessage(new DataModel.TransferObjects.LogDTO
                {
                    Message = "Android Global Exception Handler: " + args.Exception.GetFistException().Message
                });
            };
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
            Process.KillProcess(Process.MyPid());
        }

        #region ActivityLifecycle methods

		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
            // The created, started and resumed callbacks all point the plugin at the activity, so
            // it tracks the most recent one.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
		{
            // Finish is skipped while the activity is only being recreated for a configuration
            // change.
            if (!activity.IsChangingConfigurations)
                activity.Finish();
        }

        public void OnActivityPaused(Activity activity)
		{
		}

		public void OnActivityResumed(Activity activity)
		{
            CrossCurrentActivity.Current.Activity = activity;
        }

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
		}

		public void OnActivityStarted(Activity activity)
		{
            CrossCurrentActivity.Current.Activity = activity;
        }

		public void OnActivityStopped(Activity activity)
		{
		}

		#endregion
	}

}
