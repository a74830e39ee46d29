// Stands in for MAUI's Android head (Microsoft.Maui.MauiApplication, MauiAppCompatActivity, Platform.CurrentActivity): the
// application builds the MauiApp and sets IPlatformApplication.Current; the activity creates the App's Window, gives it and its
// pages handlers and drives the Window's lifecycle (Created, Activated, Deactivated, Stopped, Resumed, Destroying).
using System.Reflection;
using Android.OS;
using AndroidHost;
using Microsoft.Maui.Platform;
using Activity = Android.App.Activity;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        protected abstract MauiApp CreateMauiApp();
        public static MauiApplication Current { get; private set; }
        public IServiceProvider Services { get; protected set; }
        public IApplication Application { get; protected set; }
        internal IMauiContext AppScope { get; private set; }

        public override void OnCreate()
        {
            Current = this;
            IPlatformApplication.Current = this;
            var mauiApp = CreateMauiApp();
            AppScope = (IMauiContext)Scopes.GetMethod("MakeApplicationScope").Invoke(null, [new MauiContext(mauiApp.Services), this]);
            Services = AppScope.Services;
            Application = Services.GetRequiredService<IApplication>();
            this.SetApplicationHandler(Application, AppScope);
            PhoneServices.UseTicker(AppScope.Services.GetRequiredService<Animations.IAnimationManager>().Ticker, Phone.Ui);
            base.OnCreate();
        }

        internal static readonly Type Scopes = typeof(MauiContext).Assembly.GetType("Microsoft.Maui.MauiContextExtensions");
    }

    public class MauiAppCompatActivity : Activity
    {
        internal IWindow Window { get; private set; }

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var app = MauiApplication.Current;
            var args = new object[] { app.AppScope, this, null };
            var context = (IMauiContext)MauiApplication.Scopes.GetMethod("MakeWindowScope").Invoke(null, args);
            Window = app.Application.CreateWindow(new ActivationState(context));
            this.SetWindowHandler(Window, context);
            PhoneServices.UseTicker(context.Services.GetRequiredService<Animations.IAnimationManager>().Ticker, Phone.Ui);
            Screen.Attach((Microsoft.Maui.Controls.Window)Window, context, Phone.Ui);
        }

        protected internal override void OnPostCreate(Bundle savedInstanceState) { base.OnPostCreate(savedInstanceState); Window.Created(); }
        protected internal override void OnResume() { base.OnResume(); Window.Activated(); }
        protected internal override void OnPause() { base.OnPause(); Window.Deactivated(); }
        protected internal override void OnStop() { base.OnStop(); Window.Stopped(); }
        protected internal override void OnRestart() { base.OnRestart(); Window.Resumed(); }
        protected internal override void OnDestroy() { Window.Destroying(); base.OnDestroy(); }
        public override void OnBackPressed() { if (!Window.BackButtonClicked()) base.OnBackPressed(); }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class AndroidPlatform
    {
        extension(Platform)
        {
            // Read from Phone.Activity, so it is null before Start and after Quit.
            public static Activity CurrentActivity => Phone.Activity;
        }
    }
}
