/*
 * Builds a device description from the device info plugin, adding a readable Android release name
 * derived from the version string. It returns null when the plugin is not supported on the device.
 */
using System;
using IDeviceInfo = TelviVo.DataAccess.Interfaces.IDeviceInfo;
using Android.OS;

using DeviceInformation = TelviVo.DataAccess.Model.DeviceInformation;

namespace TelviVo.Droid
{
    public class DeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Implemented explicitly, so it is reachable only through the interface type.
        /// </summary>
        DeviceInformation IDeviceInfo.GetInformation()
        {
            if (Plugin.DeviceInfo.CrossDeviceInfo.IsSupported)
            {
                return new DeviceInformation
                {
                    AppId = Plugin.DeviceInfo.CrossDeviceInfo.Current.GenerateAppId(),
                    Id = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                    Idiom = Plugin.DeviceInfo.CrossDeviceInfo.Current.Idiom.ToString(),
                    Model = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model,
                    Platform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform.ToString(),
                    Version = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version,
                    VersionName = VersionName(Plugin.DeviceInfo.CrossDeviceInfo.Current.Version)
                };
            }
            return null;
        }

        /// <summary>
        /// Picks the name from the major number and, for majors 4 and 2, the minor number. For
        /// example, "4.4.2" splits into 4, 4, 2 and gives KitKat, and "4.1" gives Jelly Bean. "2.2"
        /// gives Unknown, and a major not listed, such as "10", gives Android.
        /// </summary>
        string VersionName(string version)
        {
            var data = version.Split('.');

            switch (data[0])
            {
                case "9": return "Pie";
                case "8": return "Oreo";
                case "7": return "Nougat";
                case "6": return "Marshmallow";
                case "5": return "Lollipop";
                case "4":
                    switch (data[1])
                    {
                        case "4": return "KitKat";
                        case "0": return "Ice Cream Sandwitch";
                        default: return "Jelly Bean";
                    }
                case "3": return "Honeycomb";
                case "2":
                    if (data[1] == "3")
                        return "Gingerbread";
                    return "Unknown";
                default: return "Android";
            }
        }
    }
}
