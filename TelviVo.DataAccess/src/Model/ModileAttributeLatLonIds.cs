namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Mobile Module Attribute Lat Lon Ids object.
    /// </summary>
    public class ModileAttributeLatLonIds
    {
        /// <summary>
        /// Primary Module Attribute Identifier.
        /// </summary>
        public int PrimaryModuleAttributeId { get; set; }

        /// <summary>
        /// Module Attribute Latitude Identifier.
        /// </summary>
        public int LatModuleAttributeId { get; set; }

        /// <summary>
        /// Module Attribute Longitude Identifier.
        /// </summary>
        public int LonModuleAttributeId { get; set; }
    }
}
