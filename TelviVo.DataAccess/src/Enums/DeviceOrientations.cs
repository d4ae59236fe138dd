namespace TelviVo.DataAccess.Enums
{
    /// <summary>
    /// Enumeration of device orientations
    /// </summary>
    public enum DeviceOrientations
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined,
        /// <summary>
        /// Landscape view
        /// </summary>
        Landscape,
        /// <summary>
        /// Portrait view
        /// </summary>
        Portrait
    }
}
