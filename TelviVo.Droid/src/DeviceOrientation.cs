/*
 * Reports landscape when the default display, read through the window manager service, is rotated
 * 90 or 270 degrees from its natural orientation, and portrait otherwise.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Enums;
using Xamarin.Forms;

namespace TelviVo.Droid
{
    public class DeviceOrientation : IDeviceOrientation
    {
        /// <summary>
        /// Has an empty body and does nothing when called.
        /// </summary>
        public static void Init() { }
        public DeviceOrientations GetOrientation()
        {
            var rotation = Android.Runtime.Extensions.JavaCast<IWindowManager>(Android.App.Application.Context.GetSystemService(Context.WindowService)).DefaultDisplay.Rotation;

            if (rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270)
            {
                return DeviceOrientations.Landscape;
			}
			else
			{
                return DeviceOrientations.Portrait;
			}   
        }
    }
}
