/*
 * Opens the app's store listing through a chooser, using a market scheme link first. If starting
 * that intent throws ActivityNotFoundException, it falls back to the web address of the same
 * listing.
 */
using Android.Content;
using Android.Net;
using Xamarin.Forms;
using TelviVo.DataAccess.Interfaces;

namespace TelviVo.Droid
{
    public class DoApplicationUpgrade : IDoApplicationUpgrade
    {
        public void Upgrade()
        {
            try
            {
                var intent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=com.geospatial.sitetools4"));
                Forms.Context.StartActivity(Intent.CreateChooser(intent, "Upgrade"));
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                var intent = new Intent(Intent.ActionView, Uri.Parse("https://play.google.com/store/apps/details?id=com.geospatial.sitetools4"));
                Forms.Context.StartActivity(Intent.CreateChooser(intent, "Upgrade"));
            }
        }
    }
}
