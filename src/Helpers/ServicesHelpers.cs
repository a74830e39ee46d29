using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Handlers.Items;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.IO;
using Debug = System.Diagnostics.Debug;
using Path = System.IO.Path;
using Preferences = Microsoft.Maui.Storage.Preferences;

namespace ZalteDor.Helpers
{
    public static class ServicesHelpers
    {
        public static TService GetService<TService>() => Current.GetService<TService>();

        public static IServiceProvider Current
        {
            get
            {
#if WINDOWS10_0_17763_0_OR_GREATER
                return MauiWinUIApplication.Current.Services;
#elif ANDROID
                return Microsoft.Maui.IPlatformApplication.Current.Services;
#elif IOS || MACCATALYST
                return MauiUIApplicationDelegate.Current.Services;
#endif
            }
        }
    }
}
