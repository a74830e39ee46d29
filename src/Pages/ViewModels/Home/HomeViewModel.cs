/*
 * Drives the home screen: it fetches the day's counters, clockings, the active plan and seven days
 * of totals, and turns them into chart series, lists and visibility flags bound by the page.
 * Refresh and Load both run SetCurrentPlanification and LoadDayView at the same time, then
 * CreateWeekValues, and set AllDataLoaded back to true when they finish. LoadDayView hands its
 * response to three background tasks that each set their own properties and visibility flag, and
 * catch their own errors. OnNavigatedTo and OnAppearing read and reset flags on Settings,
 * SettingsManager and App to decide when to reload, refresh or re-login.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Platform;
using MigraDocCore.DocumentObjectModel;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.Views;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.HomePages;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using ZalteDor.Interfaces;
using SimpleToolkit.SimpleShell;
using System.Windows.Input;
using Microsoft.Maui.Storage;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using ZalteDor.Helpers.Extensions;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using ZalteDor.Helpers;
using ZalteDor.Services.Statics;
using ZalteDor.Helpers.Converters;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices;
using ZalteDor.Services.Speech;
namespace ZalteDor.Pages.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        private bool isRefresh;

        /// <summary>
        /// Any assignment stores false and raises a change notification, so a bound pull-to-refresh
        /// indicator is switched off whatever value the view writes.
        /// </summary>
        public bool IsRefresh
        {
            get => isRefresh; set
            {
                isRefresh = false;
                OnPropertyChanged(nameof(IsRefresh));
            }
        }

        [ObservableProperty]
        private List<CardBorderModel> buttons;

        [ObservableProperty]
        private List<ISeries> values;

        [ObservableProperty]
        private string percentuage;

        [ObservableProperty]
        private Clocking lastClock;

        [ObservableProperty]
        private Planification planification;

        [ObservableProperty]
        private List<KeyValueModel> dayKeyValues;

        [ObservableProperty]
        private List<ISeries> weekValues;

        [ObservableProperty]
        private int maxWeekValue;

        [ObservableProperty]
        private string lastRefreshTime;

        [ObservableProperty]
        private bool isDayGraphVisible;

        [ObservableProperty]
        private bool isLastClockVisible;

        [ObservableProperty]
        private bool isPlanificationVisible;

        [ObservableProperty]
        private bool isValuesVisible;

        [ObservableProperty]
        private bool isWeekVisible;

        [ObservableProperty]
        private bool allDataLoaded;

        [ObservableProperty]
        private bool hasAnomalies;

        /// <summary>
        /// Supplies the accepted day and hour plans that SetCurrentPlanification narrows to the one
        /// active now.
        /// </summary>
        private readonly IPlanificationService planificationService;
        /// <summary>
        /// Used for every values request and for the re-login in Refresh.
        /// </summary>
        private readonly INetworkService networkService;

        public ICommand FastClockInCommand { get; set; }

        public ICommand VoiceAssistanceCommand { get; set; }

        public HomeViewModel(INetworkService networkService, IPlanificationService planificationService)
        {
            this.networkService = networkService;

            this.planificationService = planificationService;
            FastClockInCommand = new Command(FastClockIn);

            VoiceAssistanceCommand = new Command(StartListen);
        }
        #region >>>>>>>>>>>>> REFRESH MANAGEMENT <<<<<<<<<<<<<<<<<

        [RelayCommand]
        public async Task Refresh()
        {
            try
            {
                // Cleared at the start and set again in finally, so it reads false only while this
                // method runs, whether it succeeds or throws.
                AllDataLoaded = false;
                Page.StartLoading(HomeText.Loading_Generic);
                LoadButtons();
                // A stored sleep flag makes one refresh log in again before fetching; the flag is
                // cleared first, so later refreshes skip the login until it is set again.
                if (Preferences.Get("is_app_sleep", false))
                {
                    Preferences.Set("is_app_sleep", false);
                    await networkService.TryLogin();
                    await Task.Delay(100);
                }
                // Plan and day view run in parallel; the week chart waits for both, and it makes
                // seven requests of its own.
                await Task.WhenAll(
                      SetCurrentPlanification(),
                      LoadDayView()
                  );
                // Any exception from these awaits reaches the catch, but most of the callees catch
                // their own errors and only hide their section.
                await CreateWeekValues();
            }
            catch (Exception ex)
            {
                BaseContentPage.ShowMessage(ex.Message);
            }
            finally
            {
                Page.StopLoading();
                AllDataLoaded = true;
            }
        }

        /// <summary>
        /// Same loading sequence as Refresh but without the loading overlay, the button reload or
        /// the sleep re-login; it also shows the home stack once the plan and day view are done,
        /// and checks for pending sync at the end.
        /// </summary>
        public async Task Load()
        {
            try
            {
                AllDataLoaded = false;
                await Task.WhenAll(
                    SetCurrentPlanification(),
                    LoadDayView()
                );
                ((HomePage)Page).ShowHomeStack();
                await CreateWeekValues();
                await SyncService.NeedSync();
            }
            catch (Exception ex)
            {
                BaseContentPage.ShowMessage(ex.Message);
            }
            finally
            {
                AllDataLoaded = true;
            }
        }


        private void LoadButtons()
        {
            // Shows the refresh moment as 24-hour time, for example 14:05.
            LastRefreshTime = $"{HomeText.LastRefreshLabel} {DateTime.Now.ToString("HH:mm")}";
            Buttons = Settings.GetButtons();
        }

        /// <summary>
        /// Uses a response cached in Settings.Init_FirstDayValue once, clearing it so the next call
        /// goes to the network with clockings included.
        /// </summary>
        private async Task LoadDayView()
        {
            ValueResponse response = null;
            if (Settings.Init_FirstDayValue is not null)
            {
                response = Settings.Init_FirstDayValue;
                Settings.Init_FirstDayValue = null;
            }
            else
            {
                response = await GetDayValues(DateTime.Now, true);
            }

            // A null response leaves both lists null; the setters below then throw inside their
            // own try blocks and hide their sections.
            var values = response?.valores;
            var clocks = response?.movimientos;


            // These tasks are not awaited, so LoadDayView and the callers' AllDataLoaded = true
            // can finish before the graph, last clocking and counters are set.
            _ = Task.Run(() => SetGraph(values));
            _ = Task.Run(() => SetLastClock(clocks));
            _ = Task.Run(() => SetDayValues(values));
            Settings.Init_FirstDayValue = null;
        }

        /// <summary>
        /// Builds the day donut from six minute counters read from the values list; a missing
        /// counter counts as 0 minutes.
        /// </summary>
        private void SetGraph(List<Value> values)
        {
            try
            {
                int theoreticalDay = values.Find(x => x.id == "S.Min.Jornada_teorica")?.valor.ToMinutes() ?? 0;
                int productivesIn = values.Find(x => x.id == "S.Min.Productivas_en_el_centro")?.valor.ToMinutes() ?? 0;
                int productivesOut = values.Find(x => x.id == "S.Min.Productivas_fuera_del_centro")?.valor.ToMinutes() ?? 0;
                int noProductives = values.Find(x => x.id == "S.Min.No_productivas")?.valor.ToMinutes() ?? 0;
                int justified = values.Find(x => x.id == "S.Min.Ausencias_justificadas")?.valor.ToMinutes() ?? 0;
                int noJustified = values.Find(x => x.id == "S.Min.Ausencias_no_justificadas")?.valor.ToMinutes() ?? 0;
                // The centre label adds productive in and out, non-productive and justified
                // minutes; unjustified absences are drawn but not counted here.
                TimeSpan total = TimeSpan.FromMinutes(productivesIn) + TimeSpan.FromMinutes(productivesOut) + TimeSpan.FromMinutes(noProductives) + TimeSpan.FromMinutes(justified);

                // With every counter at 0 there is nothing to draw, so the graph is hidden rather
                // than shown empty.
                if (theoreticalDay == 0 && productivesIn == 0 && justified == 0 && noJustified == 0 && productivesOut == 0 && noProductives == 0)
                {
                    IsDayGraphVisible = false;
                    return;
                }

                var pieValues = new List<ISeries>
                {
                    new PieSeries<double>{Values = new List<double> {productivesIn}, InnerRadius=62, Fill = new SolidColorPaint(SKColor.Parse("#B5EECD")) },
                    new PieSeries<double>{Values = new List<double> {justified}, InnerRadius=62, Fill = new SolidColorPaint(SKColor.Parse("#F0C3A2")) },
                    new PieSeries<double>{Values = new List<double> {noProductives}, InnerRadius=62, Fill = new SolidColorPaint(SKColor.Parse("#FFF5B3")) },
                    new PieSeries<double>{Values = new List<double> {productivesOut}, InnerRadius=62, Fill = new SolidColorPaint(SKColor.Parse("#ADD6FF")) },
                    new PieSeries<double>{Values = new List<double>{noJustified}, InnerRadius=62, Fill = new SolidColorPaint(SKColor.Parse("#F8C1BA")) }
                };

                // Unused theoretical time becomes a grey slice. Example: theoretical 480,
                // productive in 300, justified 60, the rest 0 gives 480 - 360 = 120 minutes in
                // grey and a label of 06:00.
                if ((theoreticalDay - productivesIn - justified - noJustified - productivesOut - noProductives) > 0)
                {
                    pieValues.Add(new PieSeries<double> { Values = new List<double> { theoreticalDay - productivesIn - justified - noJustified - productivesOut - noProductives }, InnerRadius = 62, Fill = new SolidColorPaint(SKColor.Parse("#D2D8D8")) });
                }

                // The hh format shows only the hours part of a TimeSpan, so a total of 24 hours or
                // more would not show its full hours.
                Percentuage = total.ToString(@"hh\:mm");
                Values = pieValues;

                IsDayGraphVisible = true;
                return;

            }
            catch
            {
                IsDayGraphVisible = false;
            }
        }

        /// <summary>
        /// Picks the clocking with the latest time; an empty list gives null and hides the card,
        /// and a null list throws and is hidden by the catch.
        /// </summary>
        private void SetLastClock(List<Clocking> clocks)
        {
            try
            {
                Clocking lastClockingItem = clocks.OrderBy(x => x.hora.ToDateTime()).LastOrDefault();

                if (lastClockingItem is null)
                {
                    IsLastClockVisible = false;
                    return;
                }

                LastClock = lastClockingItem;
                IsLastClockVisible = true;
                return;
            }
            catch
            {
                IsLastClockVisible = false;
            }
        }

        private async Task SetCurrentPlanification()
        {
            try
            {
                // Asks for accepted day and hour plans of the employee for today; the service then
                // picks the one active now.
                var planificationDay = await planificationService.GetPlanifications(DateTime.Now, Helpers.Enums.PlanFilterRequest.Accepted,
                    Helpers.Enums.PlanType.Days | Helpers.Enums.PlanType.Hours, Helpers.Enums.PlanUserType.Employee, 2, 0);

                var activePlanification = planificationService.GetCurrentActivePlanification(planificationDay);

                if (activePlanification is null)
                {
                    IsPlanificationVisible = false;
                    return;
                }

                Planification = activePlanification;
                IsPlanificationVisible = true;
                return;
            }
            catch
            {
                IsPlanificationVisible = false;
            }
        }

        /// <summary>
        /// Pairs each configured counter that appears in the day's values with its value, in the
        /// order of Settings.CountersList; with duplicate ids the first value wins.
        /// </summary>
        public void SetDayValues(List<Value> values)
        {
            try
            {
                var keyValues = Helpers.Settings.CountersList?
                    .Where(x => values.Exists(value => x.id == value.id))
                    .Select(counter => new KeyValueModel(counter.texto, values.First(valueModel => valueModel.id == counter.id).valor))
                    .ToList();

                // If CountersList is null, keyValues is null and this line throws, which the catch
                // turns into a hidden section.
                if (keyValues.Count <= 0)
                {
                    IsValuesVisible = false;
                    return;
                }

                DayKeyValues = keyValues;
                IsValuesVisible = true;
            }
            catch
            {
                IsValuesVisible = false;
            }
        }

        /// <summary>
        /// Builds a stacked column chart for the last seven days, oldest first, with one request
        /// per day made one after another.
        /// </summary>
        public async Task CreateWeekValues()
        {
            try
            {
                // Example: run on a Friday this gives Saturday of last week through today, with
                // today last.
                var dates = Enumerable.Range(0, 7).Select(i => DateTime.Today.AddDays(-i)).Reverse().ToList();
                var responses = new List<ValueResponse>();
                foreach (var date in dates)
                {
                    var response = await GetDayValues(date, false);
                    responses.Add(response);
                }

                // Runs before the chart is built, so the anomaly flag is updated even when the
                // chart returns early below.
                CheckYesterdayAnomalies(responses);

                int maxValue = 0;
                var productivesIn = new List<int>();
                var productivesOut = new List<int>();
                var noProductives = new List<int>();
                var justified = new List<int>();
                var noJustified = new List<int>();

                // A null day response throws on valores here and the catch hides the chart.
                foreach (var response in responses)
                {
                    productivesIn.Add(response.valores.Find(x => x.id == "S.Min.Productivas_en_el_centro")?.valor.ToMinutes() ?? 0);
                    productivesOut.Add(response.valores.Find(x => x.id == "S.Min.Productivas_fuera_del_centro")?.valor.ToMinutes() ?? 0);
                    noProductives.Add(response.valores.Find(x => x.id == "S.Min.No_productivas")?.valor.ToMinutes() ?? 0);
                    justified.Add(response.valores.Find(x => x.id == "S.Min.Ausencias_justificadas")?.valor.ToMinutes() ?? 0);
                    noJustified.Add(response.valores.Find(x => x.id == "S.Min.Ausencias_no_justificadas")?.valor.ToMinutes() ?? 0);

                    var theoreticalDay = response.valores.Find(x => x.id == "S.Min.Jornada_teorica")?.valor.ToMinutes() ?? 0;
                    if (theoreticalDay > maxValue) maxValue = theoreticalDay;
                }

                // The axis maximum is the larger of the biggest theoretical day and the biggest
                // stacked day. Example: theoretical days up to 480 and one day stacking 300 + 60 +
                // 200 = 560 give 560.
                var total = Enumerable.Range(0, 7).Select(i => productivesIn[i] + productivesOut[i] + noProductives[i] + justified[i] + noJustified[i]).Max();
                if (total > maxValue) maxValue = total;

                // If every day is all zeros the method returns without changing WeekValues or
                // IsWeekVisible, so a chart from an earlier run stays as it was.
                if (productivesIn.All(x => x == 0) &&
                  productivesOut.All(x => x == 0) &&
                  noProductives.All(x => x == 0) &&
                  justified.All(x => x == 0) &&
                  noJustified.All(x => x == 0))
                {
                    return;
                }

                var series = new List<ISeries>
                {
                    new StackedColumnSeries<int> { Values = productivesIn, Stroke = new SolidColorPaint(SKColor.Parse("#B5EECD")), Fill = new SolidColorPaint(SKColor.Parse("#B5EECD"))},
                    new StackedColumnSeries<int> { Values = productivesOut, Stroke = new SolidColorPaint(SKColor.Parse("#ADD6FF")), Fill = new SolidColorPaint(SKColor.Parse("#ADD6FF"))},
                    new StackedColumnSeries<int> { Values = noProductives, Stroke = new SolidColorPaint(SKColor.Parse("#FFF5B3")), Fill = new SolidColorPaint(SKColor.Parse("#FFF5B3")) },
                    new StackedColumnSeries<int> { Values = justified, Stroke = new SolidColorPaint(SKColor.Parse("#F0C3A2")), Fill = new SolidColorPaint(SKColor.Parse("#F0C3A2"))},
                    new StackedColumnSeries<int> { Values = noJustified, Stroke = new SolidColorPaint(SKColor.Parse("#F8C1BA")), Fill = new SolidColorPaint(SKColor.Parse("#F8C1BA"))},
                };

                MaxWeekValue = maxValue;
                WeekValues = series;
                IsWeekVisible = true;
            }
            catch
            {
                IsWeekVisible = false;
            }
        }

        /// <summary>
        /// Makes one retry after 50 ms when the first request returns null; the second result is
        /// returned even if it is null as well.
        /// </summary>
        private async Task<ValueResponse> GetDayValues(DateTime dateTime, bool clocksToo)
        {
            ValueRequest request = new ValueRequest(dateTime, clocksToo);
            var response = await networkService.Get<Models.Http.Response.ValueResponse, ValueRequest>(request, Helpers.Enums.Endpoints.values, false);

            if (response is not null) return response;

            await Task.Delay(50);
            response = await networkService.Get<Models.Http.Response.ValueResponse, ValueRequest>(request, Helpers.Enums.Endpoints.values, false);
            return response;
        }

        /// <summary>
        /// Filled only by CheckYesterdayAnomalies and read through the public field, so changes to
        /// it raise no change notification.
        /// </summary>
        public List<string> YesterdayAnomalies = new();

        private void CheckYesterdayAnomalies(List<ValueResponse> valueResponses)
        {
            // Each refresh starts over, so anomalies are not appended again and the flag follows
            // the latest answer. Matching on day of month alone is enough here: the seven
            // requested dates are consecutive, so no two share a day number.
            YesterdayAnomalies.Clear();
            HasAnomalies = false;
            // Find returns the first response whose date falls on yesterday's day number, or null
            // when none does.
            var yesterday = valueResponses.Find(x => x.fecha.ToDate().Day == DateTime.Today.AddDays(-1).Day);
            if (yesterday is not null && yesterday.anomalias is not null && yesterday.anomalias.Count > 0)
            {
                foreach (var anomaly in yesterday.anomalias)
                {
                    YesterdayAnomalies.Add(anomaly);
                }
                HasAnomalies = true;
            }
        }

        #endregion

        #region >>>>>>>>>>>>> FUNCTIONS <<<<<<<<<<<<<<<<<
        /// <summary>
        /// Runs from FastClockInCommand; IsBusy stops a second tap from starting another clock-in
        /// while one is running.
        /// </summary>
        private async void FastClockIn()
        {
            if (IsBusy) return;
            IsBusy = true;

            Page.StartLoading(HomeText.Loading_SendingClockIn);
            try
            {
                // On a false result the method returns early, and finally still clears IsBusy and
                // the overlay.
                if (!await FastClockInService.FastClockIn("0")) return;
                // These flags are left set for other pages to read, and the home data is reloaded
                // so the new clocking shows.
                Settings.UserHasDoLogoutClocks = true;
                Settings.UserHasDoLogoutCalendar = true;
                // Refresh opens and closes the loading overlay itself, so it closes before the
                // finally below calls StopLoading again.
                await Refresh();
            }
            catch (Exception ex)
            {
                BaseContentPage.ShowMessage(ex.Message);
            }
            finally
            {
                IsBusy = false;
                Page.StopLoading();
            }
        }

        /// <summary>
        /// Set when the auto-login check in OnNavigatedTo fails, so the next OnAppearing reloads
        /// the buttons and clears it.
        /// </summary>
        private bool errorInit;

        /// <summary>
        /// On iOS each tap toggles listening using the static isListening flag; on Android each tap
        /// starts a new listen.
        /// </summary>
        private async void StartListen()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                if (!isListening)
                {
                    isListening = true;
                    // The flag stays true after this await returns, so the next tap goes to the
                    // stop branch.
                    await SpeechService.ListeniOSAsync();
                }
                else
                {
                    isListening = false;
                    SpeechService.StopListeniOS();
                }
            }
            else
            {
                await SpeechService.ListenAndroidAsync();
            }

        }
        #endregion

        /// <summary>
        /// With auto-login, waits for the shared login task if it is still running before reading
        /// its outcome.
        /// </summary>
        public override async void OnNavigatedTo(object parameters)
        {
            if (App.IsAutoLogin)
            {
                if(!App.loginTask.IsCompleted) await App.loginTask;

                // A failed login or a required password change sends the user to the login page
                // and sets AutoLoginIsNotValidated, so OnAppearing runs Load on return.
                if (!App.canContinue || Settings.User.MustChangePassword)
                {
                    errorInit = true;
                    ((HomePage)Page).NavigateToLogin();
                    Settings.AutoLoginIsNotValidated = true;
                    return;
                }
                else
                {
                    // Runs only after a login that passed these checks, before the buttons and
                    // data load below.
                    App.InitValues();
                }
            }

            LoadButtons();
            await Load();
        }

        /// <summary>
        /// Checks each flag in turn and clears it, so each reload it triggers runs once per setting
        /// of its flag.
        /// </summary>
        public override async void OnAppearing()
        {
            if (errorInit)
            {
                errorInit = false;
                LoadButtons();
            }

            if (Settings.AutoLoginIsNotValidated)
            {
                Settings.AutoLoginIsNotValidated = false;
                await Load();
            }
            // Reloads the button list after its order has been changed elsewhere.
            if (Settings.IsChangeFrameOrder)
            {
                Buttons = Settings.GetButtons();
                Settings.IsChangeFrameOrder = false;
            }
            
            // The flags are cleared only after Refresh completes, so they stay set while it runs.
            if (Settings.UserHasDoClock || Settings.UserHasDoLogoutHome)
            {
                await Refresh();
                Settings.UserHasDoClock = false;
                Settings.UserHasDoLogoutHome = false;
            }
            
            // Leaving manager simple access turns off manager mode, hides the tab bar's fade grid,
            // logs in again and reloads the home data.
            if (SettingsManager.IsManagerSimpleAccess)
            {
                SettingsManager.IsManagerSimpleAccess = false;
                Settings.IsManager = false;
                ((ITabBarView)Shell.Current).HideFadeGrid();

                await App.InitLogin();
                await Refresh();
            }
        }

        /// <summary>
        /// Static, so the listening state is shared by every instance of this view model.
        /// </summary>
        public static bool isListening;
    }
}
