using ZalteDor.Helpers;
using ZalteDor.Models;

namespace ZalteDor.Services.Statics;

/// <summary>
/// The phone's position for a mark and the geofence check against it.
/// </summary>
public static class LocationService
{
    /// <summary>
    /// Restores the geofences saved at the last online login (an offline login does not load them).
    /// </summary>
    public static async void Init()
    {
        try
        {
            if (Settings.GeofencesList is not { Count: > 0 })
                Settings.GeofencesList = await SqliteService.GetAllAsync<GeofenceModel>();
        }
        catch
        {
            // Without stored geofences the user's own list is used.
        }
    }

    /// <summary>
    /// A fresh fix, else the last known one; null when there is none or no permission.
    /// </summary>
    public static async Task<Location> GetLocation()
    {
        try
        {
            return await Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10)))
                   ?? await Geolocation.Default.GetLastKnownLocationAsync();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// True without geofences; otherwise the position must lie within KmRadius kilometres of one
    /// of them. An empty geofence list (the SE version turns geofencing on with none) restricts nothing.
    /// </summary>
    public static bool IsInsideRadius(Location position)
    {
        var geofences = Settings.GeofencesList is { Count: > 0 } saved ? saved : Settings.User.Geofences;
        if (!Settings.User.HasGeofences || geofences is not { Count: > 0 })
            return true;

        return position != null && geofences.Exists(x =>
            Location.CalculateDistance(position, x.Lat, x.Lon, DistanceUnits.Kilometers) <= x.KmRadius);
    }
}
