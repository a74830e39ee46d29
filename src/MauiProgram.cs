/*
 * Builds the MAUI app. It sets App as the root, adds the Community Toolkit, and maps font files to
 * aliases. It then registers services and view models in the dependency-injection container and
 * builds the app.
 */
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using ZalteDor.Pages.ViewModels;
using CommunityToolkit.Maui;

using Plugin.Maui.AppRating;
using ZalteDor.Pages.ViewModels.Home;
using ZalteDor.Interfaces;

using ZalteDor.Platforms.Android.Classes;
using Microsoft.Maui.Controls.Hosting;
using LiveChartsCore.SkiaSharpView.Maui;
using ZalteDor.Pages.ViewModels.Workers;
using ZalteDor.Pages.ViewModels.Requests;

namespace ZalteDor
{
    public static class MauiProgram
    {
        private static void RegisterAppServices(IServiceCollection services)
        {
            // The existing AppRating.Default instance is registered, so each resolve returns that
            // same object.
            services.AddSingleton<IAppRating>(AppRating.Default);
            services.AddSingleton<INetworkService, NetworkService>();
            services.AddSingleton<ILoginService, LoginService>();
            services.AddSingleton<IPlanificationService, PlanificationService>();
            services.AddSingleton<ICalendarService, CalendarService>();
            services.AddSingleton<IBleService, BleService>();
            // Singleton view models keep their state for the app's lifetime across page visits,
            // while AddRequestViewModel is transient, so each resolve gets a fresh instance.
            services.AddSingleton<LoginViewModel>();
            services.AddSingleton<HomeViewModel>();
            services.AddSingleton<CalendarViewModel>();
            services.AddSingleton<DocumentsViewModel>();
            services.AddTransient<AddRequestViewModel>();
            services.AddSingleton<ISpeechToText, SpeechToTextImplementation>();
        }
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that FontFamily uses, and it can differ
                    // from the file name, so ABC-Regular.otf is referenced as "Medium".
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("ABC-Light.otf", "Light");
                    fonts.AddFont("ABC-Regular.otf", "Medium");
                    fonts.AddFont("ABC-Medium.otf", "SemiBold");
                    fonts.AddFont("fa-icons.ttf", "FontIcons");
                });

            // Registration must happen before Build, because the container is created from this
            // collection at that point.
            RegisterAppServices(builder.Services);

            return builder.Build();
        }
    }
}
