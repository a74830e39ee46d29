/*
 * Describes a circular geofence as a latitude/longitude centre with a radius in kilometres.
 */
namespace ZalteDor.Models;

public class GeofenceModel
{
    public double Lat { get; set; }
    public double Lon { get; set; }
    public float KmRadius { get; set; }
}
