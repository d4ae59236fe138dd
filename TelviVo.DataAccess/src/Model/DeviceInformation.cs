namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Class that defines device information for the current installed application.  ie:  Xamarin.Essentials VersionTracker and Xamarin.Essentials Device;
    /// </summary>
    public class DeviceInformation
    {
        /// <summary>
        /// The current installed application unique identifier string.
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// The current installed device unique identifier string.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The type of device the application is running on.
        /// </summary>
        public string Idiom { get; set; }

        /// <summary>
        /// String value that represents the current device's model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// String value represents the operating system of the running device.  (Device.Platform)
        /// </summary>
        public string Platform { get; set; }

        /// <summary>
        /// Current Version String value of the installed application.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Current VersionName String value of the installed application.
        /// </summary>
        public string VersionName { get; set; }
    }
}
