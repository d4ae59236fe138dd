namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Position Object.  Encapsulates Latitude and Longitude.
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Position Latitude decimal value.
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Position Longitude decimal value.
        /// </summary>
        public double Longitude { get; set; }      
    }
}
