/*
 * Starts the app and decides, from stored preferences, whether to log in automatically with the
 * credentials saved in SQLite. If so, it starts that login on a background task before the shell
 * is built, and records whether it succeeded in canContinue. Other code can await loginTask and
 * then read that flag. It also exposes device-size values, starts service and settings
 * initialization in the background when InitValues is called, and reacts to start, resume and
 * sleep.
 */
using CommunityToolkit.Maui.Core.Handlers;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Services.Statics;
using ZalteDor.Helpers.Resolvers;
using ZalteDor.Models;
using PdfSharpCore.Fonts;
using Microsoft.Maui.Storage;
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Helpers.Enums;
using ZalteDor.Services;
using ZalteDor.Helpers;
using ZalteDor.Services.Interfaces;
using ZalteDor.Pages.ViewModels.Workers;

namespace ZalteDor
{
    public partial class App : Application
    {
        public static readonly bool IsPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
        /// <summary>
        /// Converts pixels to device-independent units; for example, 1080 px at density 3 gives
        /// 360.
        /// </summary>
        public static readonly double ScreenWith = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        public static readonly double ScreenHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        public static bool IsAutoLogin;
        /// <summary>
        /// Assigned only when IsAutoLogin is true, so it stays null otherwise.
        /// </summary>
        public static Task loginTask;
        public static bool NeedSincronize;
        public static bool CanIOSNavigate;
        public static bool IsInitialized;
        /// <summary>
        /// Result of InitLogin: true only when a stored user logged in and offline sync finished
        /// without throwing.
        /// </summary>
        public static bool canContinue;

        public App()
        {

            // Must run before the IsAutoLogin check, because it is the only place that sets that
            // flag.
            InitializeValues();
            if (IsAutoLogin)
            {
                // Login runs in parallel with XAML initialization and shell creation rather than
                // blocking the constructor.
                loginTask = Task.Run(InitLogin);
            }
            InitializeComponent();
            Application.Current.UserAppTheme = AppTheme.Light;
            MainPage = new AppShell();
        }

        /// <summary>
        /// Auto-login happens only when no manager login flag is set, credentials are saved and
        /// biometrics are off. Each early return leaves all four static flags at their default
        /// false.
        /// </summary>
        private static void InitializeValues()
        {
            #region Check login && inicialitzacio
            if (Preferences.Get("HasManagerDoLogin", false))
            {
                return;
            }
            bool isSaved = Preferences.Get("Saved", false);
            if (!isSaved)
            {
                return;
            }
            bool hasBiometrics = Preferences.Get("BiometricsEnabled", false);
            if (hasBiometrics)
            {
                return;
            }

            IsAutoLogin = true;
            IsInitialized = true;
            CanIOSNavigate = true;
            NeedSincronize = true;
            #endregion
        }

        public async static Task InitLogin()
        {
            var loginService = ServicesHelpers.Current.GetService<ILoginService>();
            try
            {
                #region Obtenir dades del sqlite i fer el login
                // Uses only the first stored user row; with no row the login is skipped.
                UserModel user = await SqliteService.GetFirstOrDefaultAsync<UserModel>();
                if (user == null)
                {
                    canContinue = false;
                    return;
                }
                
                // Sends a fresh model holding only user, host and password from the stored row.
                if (!await loginService.LoginUser(new UserModel() { User = user.User, Host = user.Host, Pass = user.Pass }, false))
                {
                    canContinue = false;
                    return;
                }
                #endregion
                #region Sincronitzar informació offline quan es desincronitzi
                // Reached only after a successful login, so offline data is never synced without a
                // session.
                await SyncService.SyncOffline();
                #endregion
                canContinue = true;
            }
            catch
            {
                // Any exception from SQLite, login or sync ends here with the same false result as
                // a failed login.
                canContinue = false;
                return;
            }
        }

        /// <summary>
        /// Fires independent tasks without awaiting them, so the Settings values are filled later
        /// in no fixed order and callers cannot tell when they are ready.
        /// </summary>
        public static void InitValues()
        {
            Task.Run(async () =>
            {
                Settings.Init_FirstDayValue = await ServicesHelpers.Current.GetService<INetworkService>().Get<ValueResponse, ValueRequest>(new ValueRequest(DateTime.Now, true), Endpoints.values, false);
            });
            Task.Run(async () =>
            {
                // Loads planifications starting 30 days before now.
                Settings.All_Planifications = await ServicesHelpers.Current.GetService<IPlanificationService>().GetPlanifications(DateTime.Now.AddDays(-30), PlanFilterRequest.All, PlanType.All, PlanUserType.Employee, 2);
            });
            Task.Run(async () =>
            {
                var calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
                Settings.CurrentDaysWeek = await calendarService.GetWeek(DateTime.Now, true);
                // Runs after the week load inside the same task, so these two are sequential.
                Settings.CurrentMonthCalendar = await calendarService.GetMonth(DateTime.Now.Year, DateTime.Now.Month, true, true);
            });
            Task.Run(() =>
            {
                LocationService.Init();
                BiometricService.Init();
                CryptService.Init();
                CurrentTimeService.Init();
                FastClockInService.Init();
                PdfService.Init();

                #region FileService Init
                FileService.Init();
                #endregion

                #region CalendarViewModel Init
                // Resolving the view model forces its construction now; the returned instance is
                // not kept here.
                ServicesHelpers.Current.GetService<CalendarViewModel>();
                #endregion

                #region DocumentViewModel Init
                ServicesHelpers.Current.GetService<DocumentsViewModel>();
                #endregion

            });
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Sets the PdfSharpCore font resolver when the app starts.
            GlobalFontSettings.FontResolver = new GenericFontResolver();
        }
        protected override void OnResume()
        {
            base.OnResume();
            // On resume, refreshes the QR only if that card page is the one currently shown.
            if (Shell.Current?.CurrentPage is QrCodeCardPage page)
            {
                page.ResetQr();
            }
        }
        protected override void OnSleep()
        {
            base.OnSleep();
            // Records that the app went to sleep; nothing in this class clears the flag.
            Preferences.Set("is_app_sleep", true);
        }
    }
}
