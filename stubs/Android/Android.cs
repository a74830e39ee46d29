// Stands in for the Android platform API of Mono.Android that the app names: application and activity, context,
// intents and bundles, settings, location manager, manifest permissions, AndroidX compat. State comes from AndroidHost.Phone.
using AndroidHost;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) => Context = this;
        public static Context Context { get; private set; }
        public virtual void OnCreate() { }
    }

    /// <summary>Lifecycle callbacks are called by AndroidHost.Phone in Android's order.</summary>
    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }
        public virtual void OnBackPressed() => Finish();
        /// <summary>
        /// Only marks the activity finishing; unlike Android, no OnPause, OnStop or OnDestroy
        /// follows.
        /// </summary>
        public void Finish() => IsFinishing = true;
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public ContentResolver ContentResolver { get; } = new();
        public string PackageName => Microsoft.Maui.ApplicationModel.AppInfo.PackageName;
        /// <summary>
        /// Any name but location gives null, while Android returns the service registered under
        /// that name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == LocationService ? new Android.Locations.LocationManager() : null;
    }

    public sealed class ContentResolver : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action) => Action = action;
        public string Action { get; set; }
        public Dictionary<string, object> Extras { get; } = new();
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        Intent Put(string name, object value) { Extras[name] = value; return this; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000
    }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value;
        public IList<string> GetStringArrayList(string key) => values.GetValueOrDefault(key) as IList<string>;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Any setting but android_id reads as null, unlike Android, which returns its stored
            /// value.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? Phone.AndroidId : null;
        }
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        /// <summary>
        /// Any provider other than gps reports enabled; Android reports each provider's own state.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider != GpsProvider || Phone.Gps;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Nfc = "android.permission.NFC";
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Only records the names with the phone; requestCode is ignored and, unlike Android, no
        /// permission-result callback reaches the activity.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => Phone.Request(permissions);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat { }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant { }
}
