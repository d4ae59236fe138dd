/*
 * Reads the device location. It returns latitude and longitude of 0.0 when location permission is
 * missing, when geolocation is unsupported, unavailable or turned off, when the lookup returns
 * null, or when any exception is thrown.
 */
using System;
using System.Threading.Tasks;
using TelviVo.DataAccess.Model;
using TelviVo.Droid.Utils;

namespace TelviVo.Droid
{
    public class CurrentPosition : TelviVo.DataAccess.Interfaces.ICurrentPosition
    {
        public Position GetPosition()
        {
            // Blocks the caller until the async lookup finishes, which includes the permission
            // check and a position request with a 15 second timeout.
            return Task.Run(() => GetCurrentPositionAsync()).Result;
        }

        public async Task<Position> GetCurrentPositionAsync()
        {
            Position result = new Position
            {
                Latitude = 0.0,
                Longitude = 0.0
            };
            try
            {
                if (Utilities.HasPermissions(Plugin.Permissions.Abstractions.Permission.Location).Result)
                {
                    var locator = Plugin.Geolocator.CrossGeolocator.Current;
                    // Set on the shared plugin instance, so it also applies to any other user of
                    // that instance.
                    locator.DesiredAccuracy = 20;

                    if (Plugin.Geolocator.CrossGeolocator.IsSupported)
                        if (locator.IsGeolocationAvailable)
                            if (locator.IsGeolocationEnabled)
                            {
                                var position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(15000));

                                if (position != null)
                                {
                                    result.Latitude = position.Latitude;
                                    result.Longitude = position.Longitude;
                                }
                            }
                }
            }
            catch (Exception )
            {
            }

            return result;
        }
    }
}
