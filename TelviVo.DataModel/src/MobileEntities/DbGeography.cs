/*
 * Reads latitude and longitude out of a well-known-text point string.
 */
using System.Globalization;

namespace TelviVo.DataModel.MobileEntities
{
    public class Geography
    {
        public int CoordinateSystemId { get; set; }
        public string WellKnownText { get; set; }
    }

    public class DbGeography
    {
        public Geography Geography { get; set; }

        public double Latitude
        {
            get
            {
                // Strips the 7-character "POINT (" prefix and the closing parenthesis, splits on
                // the space and parses with the invariant culture. WKT lists longitude first, so
                // "POINT (-122.3 47.6)" gives latitude 47.6.
                return double.Parse(Geography.WellKnownText.Substring(7, Geography.WellKnownText.Length - 8).Split(new[] {' '})[1], CultureInfo.InvariantCulture);
            }
        }

        public double Longitude
        {
            get
            {
                return double.Parse(Geography.WellKnownText.Substring(7, Geography.WellKnownText.Length - 8).Split(new[] { ' ' })[0], CultureInfo.InvariantCulture);
            }
        }
    }
}
