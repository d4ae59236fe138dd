/*
 * Offers a static Init method that reads the current local time into a local variable and returns,
 * with no other effect.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using System;
using Plugin.CurrentActivity;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TelviVo.Droid.Renderers
{
    public static class MaterialIconControls
    {
        public static void Init()
        {
            var now = DateTime.Now;
        }
    }
}
