/*
 * Android application class that only hands MAUI the app built by MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;

namespace ZalteDor
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
