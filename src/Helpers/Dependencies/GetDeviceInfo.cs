/*
 * Reads the Android ID from the secure settings through the application context's content
 * resolver. Any exception is swallowed and yields an empty string, so callers must treat "" as no
 * ID.
 */
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;

#pragma warning disable CA1416

namespace ZalteDor.Helpers.Dependencies
{
    public static class GetDeviceInfo
    {
        public static string GetDeviceID()
        {
            try
            {
                var android_id = string.Empty;
                android_id = global::Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
                return android_id;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
