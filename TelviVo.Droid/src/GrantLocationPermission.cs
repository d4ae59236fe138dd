/*
 * Answers whether location permission is granted, blocking the calling thread until the shared
 * permission check completes.
 */
using Android.Content;
using Plugin.Permissions.Abstractions;
using TelviVo.DataAccess.Interfaces;
using TelviVo.Droid.Utils;

namespace TelviVo.Droid
{
    public class GrantLocationPermission : IGrantLocationPermission
    {
        public bool HasLocationPermission()
        {
            return Utilities.HasPermissions(Permission.Location).Result;
        }
    }
}
