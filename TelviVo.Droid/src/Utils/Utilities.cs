/*
 * Checks a runtime permission through Plugin.Permissions, requests it if it is not yet granted,
 * and reports whether it ended up granted.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace TelviVo.Droid.Utils
{
    public class Utilities
    {
        // Method to detemine if Android has required permissions.
        public static async Task<bool> HasPermissions (Plugin.Permissions.Abstractions.Permission permission)
        {
            // Marshmallow+ requester permission manager
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                // From API 23 permissions are granted at run time; below that they are granted at
                // install, hence the plain true below.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (status != PermissionStatus.Granted)
                {
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
                    // If the result lacks this permission, the earlier non-granted status stays
                    // and the method returns false.
                    if(result.ContainsKey(permission))
                        status = result[permission];
                }
 
                return status == PermissionStatus.Granted;
            }
 
            //All good
            return true;
        }
    }
}
