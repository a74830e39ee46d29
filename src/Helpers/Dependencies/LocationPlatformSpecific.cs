/*
 * Asks the Android LocationManager whether the GPS provider is enabled. Nothing is caught here, so
 * any failure while getting the service or querying it reaches the caller.
 */
using Android.Content;
using Android.Locations;
using AndroidX.Core.Content;

#pragma warning disable CA1416

namespace ZalteDor.Helpers.Dependencies
{
    public static class LocationPlatformSpecific
    {
        public static bool IsGpsOn()
        {
            LocationManager locationManager = (LocationManager)global::Android.App.Application.Context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }
    }
}
