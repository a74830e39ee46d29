/*
 * Holds the app's process-wide state as static members: the logged-in user, the input, shift,
 * counter and geofence lists, calendar data, Preferences key names and flags that pages read and
 * write. Its static constructor builds the home-screen cards. Each card has a command that plays a
 * click effect and then navigates through Shell, some only after login, permission, connectivity
 * or GPS checks. A single isBusy flag is shared by all these commands, so only one runs at a time.
 * GetButtons filters the cards by the user's rights and orders them by a saved digit string. The
 * other Get methods filter or sort the input and shift lists.
 */
using ZalteDor.Constants;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using ZalteDor.Helpers.Dependencies;
using ZalteDor.Helpers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Debug = System.Diagnostics.Debug;

namespace ZalteDor.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Shared guard for every card command. While one command runs, taps on any card return
        /// without doing anything, and each command clears the flag when its work completes.
        /// </summary>
        private static bool isBusy;
        /// <summary>
        /// The page Shell is showing now, or null when that page does not implement IBasePage. It
        /// is read on each access, so it follows navigation.
        /// </summary>
        public static IBasePage BasePage => Shell.Current.CurrentPage as IBasePage;
        /// <summary>
        /// The card commands and GetButtons read this user's rights and fields, such as
        /// CannotClock, HasGeoNever and IdCard, at the moment of each tap.
        /// </summary>
        public static UserModel User = new UserModel();
        public static List<Input> InputsList = new List<Input>();
        public static List<Shift> ShiftsList = new List<Shift>();
        public static List<Counter> CountersList = new List<Counter>();
        public static List<GeofenceModel> GeofencesList { get; set; } = new List<GeofenceModel>();
        public static ValueResponse Init_FirstDayValue;
        public static List<DayModel>? CurrentDaysWeek;
        public static MonthModel? CurrentMonthCalendar;

        public static List<Planification> All_Planifications;

        /// <summary>
        /// True while the app acts as a manager. SetManager and the team card set it, and SetUser
        /// clears it.
        /// </summary>
        public static bool IsManager = false;
        public static int CurrentUserId = 0;



        public const string IS_SE_VERSION = "IsSEVersion";
        public static bool IsSEVersion;

        /// <summary>
        /// IsAutoLogin, BiometricsEnabled, FastClockEnabled and VoiceAssistanceEnabled are constant
        /// key strings, not boolean settings.
        /// </summary>
        public const string IsAutoLogin = "Saved";
        public static bool AutoLoginIsNotValidated;
        public static bool IsChangeFrameOrder;
        public const string BiometricsEnabled = "BiometricsEnabled";
        public const string FastClockEnabled = "FastClockEnabled";
        public const string VoiceAssistanceEnabled = "VoiceAssistanceEnabled";

        /// <summary>
        /// The virtual card command reads the Preference stored under this key to choose between
        /// the QR code page and the virtual card page.
        /// </summary>
        public const string IS_QRPAGE_DEFAULT = "is_qrpage_default";
        public const string IS_APP_SLEEP = "is_app_sleep";

        public static bool UserHasDoClock = false;
        public static bool UserHasDoLogoutLogin = false;
        public static bool UserHasDoLogoutHome = false;
        public static bool UserHasDoLogoutProfile = false;
        public static bool UserHasDoLogoutClocks = false;
        public static bool UserHasDoLogoutCalendar = false;
        public static bool UserHasDoLogoutCalendarYear = false;
        public static bool UserHasDoLogoutPlanifications = false;
        public static bool PlanificationsNeedRefresh = false;
        public static bool DocumentsNeedRefresh = false;

        /// <summary>
        /// The full, unfiltered set of home cards, built once in the static constructor. GetButtons
        /// works on a copy of it and returns this list itself on error.
        /// </summary>
        public static List<CardBorderModel> Buttons;

        /// <summary>
        /// Runs once, before Settings is first used. The commands it creates read static members
        /// when they run, so they see the User and flags current at each tap.
        /// </summary>
        static Settings()
        {
            Buttons = new List<CardBorderModel>
            {
                new CardBorderModel
                {
                    // Team card: logs in with the stored manager account, runs a sync and moves to
                    // the team home route.
                    Id = (int)CardId.TEAM,
                    Text = "myTeam",
                    BorderColor = "#FCD558",
                    Icon = "\uF500",
                    ClickCommand = new Command<View>( async (view) =>
                    {
                        // isBusy is tested before the click effect here, so a second tap during
                        // the animation is ignored.
                        if (isBusy) return;
                        isBusy = true;
                        try
                        {
                            await view.ClickEffect();

                            // The loading overlay started here is stopped in finally, so it closes
                            // on every exit path, including the early returns below.
                            BasePage.StartLoading(LoginText.LoadingText_Login);

                            var loginService = ServicesHelpers.Current.GetService<ILoginService>();
                            // The team login uses the manager credentials kept in Preferences (the
                            // password in SecureStorage), not those of the current user.
                            var manager = new UserModel
                            {
                                Host = Preferences.Get("manager_host", string.Empty),
                                User = Preferences.Get("manager_user", string.Empty),
                                Pass = await SecureStorage.GetAsync("manager_pass") ?? string.Empty,
                            };

                            // A false result ends the command without any message from this code,
                            // and finally still releases isBusy and the overlay.
                            var loginResult = await loginService.LoginManager(manager);
                            if (!loginResult)
                            {
                                return;
                            }

                            // If the current user's Pass equals the fixed string compared here, or
                            // MustChangePassword is set, the user gets a message and no navigation
                            // happens, even though the manager login above succeeded.
                            if (User.Pass.Equals("****") || User.MustChangePassword)
                            {
                                BaseContentPage.ShowMessage(LoginText.MyTeamAccess_UserNeedChangePass);
                                return;
                            }
                            // Manager mode is set only once the password check lets navigation go on.
                            IsManager = true;

                            BasePage.UpdateLoadingText(LoginText.LoadingText_Sync);

                            // The worker sync is started without waiting for it. The general Sync
                            // with isLogin true is awaited before navigation.
                            _ = Task.Run(SyncService.SyncWorkers);
                            await SyncService.Sync(isLogin: true);

                            SettingsManager.IsManagerSimpleAccess = true;
                            await Shell.Current.GoToAsync("//MyTeamHomePage", false);
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the steps above is shown as a message instead of
                            // leaving the command.
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            isBusy = false;
                            BasePage.StopLoading();
                        }
                    })
                },
                new CardBorderModel
                {
                    Id = (int)CardId.CLOCK,
                    Text = HomeText.ButtonClock_Title,
                    BorderColor = "#80d5e4",
                    Icon = "\uF017",
                    ClickCommand = new Command<View>( async ( view) =>
                    {
                        // Clock card: unless the user has HasGeoNever, it checks location
                        // permission, internet access and GPS, in that order, before opening
                        // ClockInPage.
                        if (isBusy) return;

                        isBusy = true;
                        try {
                            ClockInPage? page = null;
                            // Builds ClockInPage on a thread-pool thread while the click effect
                            // and the checks run. page is assigned inside the lambda, so it can be
                            // used once the task completes.
                            Task<ClockInPage> initTask = Task.Run(delegate
                            {
                                return page = new ClockInPage();
                            });

                            await view.ClickEffect();

                            // With HasGeoNever, a new page is pushed directly and none of the
                            // location checks apply.
                            if (User.HasGeoNever)
                            {
                                await Shell.Current.Navigation.PushAsync(new ClockInPage(), false);
                            }
                            else
                            {
                                var auth = await PermissionsHelper.RequestPermission<Permissions.LocationWhenInUse>(Helpers.Enums.PermissionReasons.Location);
                                if (!auth) return;

                                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                                {
                                    BaseContentPage.ShowMessage(ZalteDor.Resources.Texts.Errors.ErrorText.Geolocation_ConnectionRequested);
                                    return;
                                }

                                if (!LocationPlatformSpecific.IsGpsOn())
                                {
                                    BaseContentPage.ShowMessage(ZalteDor.Resources.Texts.Errors.ErrorText.Navigation_ClockIn_NoGps);
                                    return;
                                }

                                // Waits for the background construction. If it threw, the
                                // exception reaches the catch below and is shown as a message.
                                await initTask;

                                await Shell.Current.Navigation.PushAsync(page ?? new ClockInPage(), false);
                            }
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            isBusy = false;
                        }
                    })
                },
                new CardBorderModel
                {
                    Id = (int)CardId.CLOCKS,
                    Text = HomeText.ButtonListClock_Title,
                    BorderColor = "#a2ddaa",
                    Icon = "\uF03A",
                    ClickCommand = new Command<View>(async(view) =>
                    {
                        // The navigation-only cards play the click effect before checking isBusy,
                        // so the animation runs even while another command is busy. They hold
                        // isBusy only around GoToAsync.
                        await view.ClickEffect();
                        if (isBusy) return;

                        isBusy = true;
                        await Shell.Current.GoToAsync("//ClocksPage", false);
                        isBusy = false;
                    })
                },
                new CardBorderModel
                {
                    Id = (int)CardId.CALENDAR,
                    Text = HomeText.ButtonCalendar_Title,
                    BorderColor = "#f68461",
                    Icon = "\uF133",
                    ClickCommand = new Command<View>(async(view) =>
                    {
                        await view.ClickEffect();
                        if (isBusy) return;

                        isBusy = true;
                        await Shell.Current.GoToAsync("//CalendarPage", false);
                        isBusy = false;
                    })
                },
                new CardBorderModel
                {
                    Id = (int)CardId.VIRTUAL_CARD,
                    Text = HomeText.ButtonVirtualCard_Title,
                    BorderColor = "#fcd558",
                    Icon = "\uF09D",
                    ClickCommand = new Command<View>(async(view) =>
                    {
                        if (isBusy) return;
                        isBusy = true;
                        try
                        {
                            await view.ClickEffect();
                            // A missing or empty IdCard stops the command with a message before
                            // any permission is requested.
                            if (string.IsNullOrEmpty(User.IdCard))
                            {
                                BaseContentPage.ShowMessage(ZalteDor.Resources.Texts.Errors.ErrorText.Navigation_IdCardNotValid);
                                return;
                            }

                            // Bluetooth permission is needed on every platform. A refusal ends the
                            // command after PermissionsHelper has shown its alert.
                            var auth = await PermissionsHelper.RequestPermission<Permissions.Bluetooth>(Helpers.Enums.PermissionReasons.Bluetooth);
                            if (!auth) return;

                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                // On Android versions below 12, this path also needs location
                                // permission and GPS turned on, so both are checked before going
                                // on.
                                if (DeviceInfo.Version.Major < 12)
                                {
                                    var locationAuth = await PermissionsHelper.RequestPermission<Permissions.LocationWhenInUse>(Helpers.Enums.PermissionReasons.LocationBluetooth);
                                    if (!locationAuth) return;

                                    if (!LocationPlatformSpecific.IsGpsOn())
                                    {
                                        BaseContentPage.ShowMessage(ZalteDor.Resources.Texts.Errors.ErrorText.Navigation_GPSOff_Bluetooth);
                                        return;
                                    }
                                }

                                // Requested on Android for every version. The call gives no
                                // outcome back, so navigation continues either way.
                                PermissionsHelper.RequestNfcPermissions();
                            }


                            // The stored preference, false by default, selects the QR code page
                            // instead of the virtual card page.
                            if (Preferences.Get(IS_QRPAGE_DEFAULT, false))
                                await Shell.Current.GoToAsync("//QrCodeCardPage", false);
                            else
                                await Shell.Current.GoToAsync("//VirtualCardPage", false);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            isBusy = false;
                        }                        
                    })
                },
                new CardBorderModel
                {
                    Id = (int)CardId.PLANIFICATIONS,
                    Text = HomeText.ButtonPlanifications_Title,
                    BorderColor = "#f24a61",
                    Icon = "\uF27A",
                    ClickCommand = new Command<View>(async(view) =>
                    {
                        await view.ClickEffect();
                        if (isBusy)
                            return;
                        isBusy = true;
                        await Shell.Current.GoToAsync("//RequestsPage", false);
                        isBusy = false;


                    })
                },
                new CardBorderModel
                {
                    Id = (int)CardId.DOCUMENTS,
                    Text = HomeText.ButtonDocuments_Title,
                    BorderColor = "#f68461",
                    Icon = "\uF07B",
                    ClickCommand = new Command<View>(async(view) =>
                    {
                        await view.ClickEffect();
                        if (isBusy)
                            return;
                            
                        isBusy = true;
                        await Shell.Current.GoToAsync("//DocumentsPage", false);
                        isBusy = false;
                    })
                }
            };
        }

        /// <summary>
        /// Records in Preferences that a manager has logged in and that the last login was as
        /// manager, then turns on manager mode.
        /// </summary>
        public static void SetManager()
        {
            Preferences.Set("HasManagerDoLogin", true);
            Preferences.Set("IsManagerLastLogin", true);
            IsManager = true; 
        }

        /// <summary>
        /// Marks the last login as a normal user and leaves HasManagerDoLogin as it was.
        /// </summary>
        public static void SetUser()
        {
            Preferences.Set("IsManagerLastLogin", false);
            IsManager = false;
        }

        /// <summary>
        /// Returns the cards the current user may see, in the saved order. For example, with
        /// OrderFrames "21" and all cards allowed, the card with Id 2 comes first, then Id 1, then
        /// every other card in Buttons order. Any exception returns the full, unfiltered Buttons
        /// list.
        /// </summary>
        public static List<CardBorderModel> GetButtons()
        {
            try
            {
                // Orden de los botones
                var strOrder = Preferences.Get("OrderFrames", "0123456");
                // Each digit becomes one card Id and any other character is skipped. Because each
                // character is read alone, an Id above 9 cannot be placed by the order string.
                var intOrder = strOrder.Where(char.IsDigit).Select(c => int.Parse(c.ToString())).ToList();

                var isManagerUser = Preferences.Get("user_myteam_enable", false);
                var managerUser = Preferences.Get("manager_vinculated_user", string.Empty);
                // The team card is shown only when the team option is enabled and the logged-in
                // user name equals the linked manager user, both read from Preferences.
                var myTeamEnable = isManagerUser && User.User == managerUser;

                // Creamos copia para trabajar
                var tempList = Buttons.ToList();
                var finalList = new List<CardBorderModel>();

                // Each clause is true for every card except the one it guards, so a card is
                // dropped only when the user lacks its own right.
                var cardList = tempList
                    .Where(frame =>
                        ((myTeamEnable || frame.Id != (int)CardId.TEAM) &&
                        ((!User.CannotClock || frame.Id != (int)CardId.CLOCK)
                        && (!User.CannotSeeClocks || frame.Id != (int)CardId.CLOCKS)
                        && (!User.CannotSeeCalendar || frame.Id != (int)CardId.CALENDAR)
                        && (User.CanMarkWhitVirtualCard || frame.Id != (int)CardId.VIRTUAL_CARD)
                        && (!User.CannotSeePlanifications || frame.Id != (int)CardId.PLANIFICATIONS)
                        && (!User.CannotSeeDocuments || frame.Id != (int)CardId.DOCUMENTS))))
                    .ToList();

                // Recorremos orden
                foreach (var cardId in intOrder)
                {
                    // Busca el botón con el ID que corresponde
                    var item = cardList.Find(x => x.Id == cardId);

                    // Found cards are removed from cardList, so a repeated digit finds nothing the
                    // second time and each card appears once. Digits with no allowed card are
                    // skipped.
                    if (item != null)
                    {
                        // Lo añadimos a la lista final
                        finalList.Add(item);
                        // Eliminamos de la lista del buscador
                        cardList.Remove(item);
                    }
                }
                // Cards whose Id is not in the order string are appended at the end, in Buttons
                // order.
                foreach (var card in cardList)
                    finalList.Add(card);

                return finalList;
            }
            catch
            {
                return Buttons;
            }
        }

        /// <summary>
        /// Returns the inputs usable at this terminal and allowed for the user, with the one whose
        /// id is "0" first and the rest sorted by texto. For example, ids "7" (texto B), "0" (texto
        /// Z) and "5" (texto A) give "0", "5", "7".
        /// </summary>
        public static List<Input> GetAndOrderInputs()
        {
            try
            {
                var finalList = InputsList
                    .Where(x => !x.noTerminal && x.isAllowed)
                    .ToList();

                var orderedList = new List<Input>();

                var inWork= finalList.Find(x => x.id == "0");
                if (inWork != null)
                {
                    orderedList.Add(inWork);
                    finalList.Remove(inWork);
                }
                foreach (var input in finalList.OrderBy(x => x.texto).ToList())
                {
                    orderedList.Add(input);
                }

                return orderedList;
            }
            catch
            {
                // On an exception, this list keeps only the noTerminal filter, with no isAllowed
                // filter and no ordering.
                return InputsList
                    .Where(x => !x.noTerminal)
                    .ToList();
            }
        }

        /// <summary>
        /// Filters by isAllowed only, keeping inputs marked noTerminal and the original order.
        /// </summary>
        public static List<Input> GetManagerAllowedInputs()
        {
            return InputsList
                .Where(x => x.isAllowed)
                .ToList();
        }

        /// <summary>
        /// Returns a new list of shifts sorted by texto, or an unsorted copy if sorting throws.
        /// </summary>
        public static List<Shift> GetAndOrderShifts()
        {
            try
            {

                return ShiftsList.OrderBy(x => x.texto).ToList();
            }
            catch
            {
                return ShiftsList.ToList();
            }
        }
    }
}
