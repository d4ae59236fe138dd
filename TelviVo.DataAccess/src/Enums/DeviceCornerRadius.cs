namespace TelviVo.DataAccess.Enums
{
    /// <summary>
    /// Defines the corner radius for the current device.
    /// </summary>
    public enum DeviceCornerRadius
    {
        /// <summary>
        /// Defines the corner radius for an android device.
        /// </summary>
        Android = 14,

        /// <summary>
        /// Defines the corner radius for an iOS device.
        /// </summary>
        iOS = 8,
    }
}
