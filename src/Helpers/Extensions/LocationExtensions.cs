/*
 * Formats a Location as "latitude,longitude" with invariant digits, so 40.5 and -3.7 give
 * "40.5,-3.7", the form ToLocation parses back. A null location, or exactly (0, 0), gives an empty
 * string.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Globalization;

namespace ZalteDor.Helpers.Extensions
{
    public static class LocationExtensions
    {
        public static string GetCoordinates(this Location location)
        {
            if (location is null || (location.Latitude == 0 && location.Longitude == 0)) return "";

            var lat = location.Latitude.ToString(CultureInfo.InvariantCulture).Replace(",", ".");
            var lgtd = location.Longitude.ToString(CultureInfo.InvariantCulture).Replace(",", ".");
            return lat + "," + lgtd;
        }
    }
}
