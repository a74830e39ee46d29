/*
 * Lets a worker record a clock mark from a MAUI page that shows the date and hour, an optional map
 * with the current position, an input picker and, for some users, an In/Out/Auto picker. On
 * appearing it starts a 30-second repeating timer whose ticks run Refresh on the main thread,
 * which reads the position when geo is in use, fetches the zone time for it and enables the send
 * button by the user's geo rules. Send builds a ClockRequest from the chosen input, action,
 * position and zone time, then posts it or stores it in SQLite. Leaving the page stops and
 * disposes the timer.
 */
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Networking;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.ContentViews.Dialogs;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace ZalteDor.Pages.Views.WorkerPages;

public partial class ClockInPage : BasePageNoVm
{
    #region Fields

    /// <summary>
    /// InitFields preselects the input with id "0", which leaves this null if none matches; Send
    /// refuses to go on while it is null.
    /// </summary>
    private Input? input;
    /// <summary>
    /// Starts as "Auto"; only users with HasInOut see the picker that can change it.
    /// </summary>
    private string? action;
    /// <summary>
    /// False when the user's geo setting is "never"; then no position is read and CheckCanCLock
    /// allows clocking.
    /// </summary>
    private bool hasUserGeo;
    /// <summary>
    /// Stays null while geo is off or before a fix; Send passes it to GetCoordinates as it is.
    /// </summary>
    private Location? position;
    /// <summary>
    /// Holds default(DateTime) until the first SetCurrentTime finishes; it becomes the mark's hora
    /// and the label text.
    /// </summary>
    private DateTime zoneTime;

    private System.Timers.Timer? _timer;

    #endregion

    #region Ctors
    
    public ClockInPage()
    {
        InitializeComponent();

        InitFields();
        InitMap();
    }

    #endregion

    #region Methods

    /// <summary>
    /// IsLoading blocks a second tap while a send runs; the finally block clears it on every path,
    /// including the early returns.
    /// </summary>
    private async void Send(object sender, EventArgs e)
    {
        if (IsLoading)
            return;

        IsLoading = true;

        try
        {
            StartLoading(ClockText.Loading_SendClock);

            if (input == null)
            {
                ShowMessage("Need select an Input for ClockIn");
                return;
            }

            // Runs after the input check, so a missing input never triggers a biometric prompt.
            if (!await CheckBiometrics())
                return;

            // hora is the zone time as fourteen digits, year through seconds, with no separators.
            var mark = new ClockRequest
            {
                sentido = action!,
                geo = position.GetCoordinates(),
                inputs = new ClockInput(input.id),
                hora = zoneTime.ToString("yyyyMMddHHmmss")
            };

            // Only full internet access counts as online; limited access takes the offline path.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                await SendOnline(mark);
            else
                await SendOffline(mark);

            // Set after either path, even when SendOnline returned early on an empty response.
            Settings.UserHasDoLogoutClocks = true;
            Settings.UserHasDoLogoutCalendar = true;
        }
        catch (Exception exception)
        {
            // Any failure, network or SQLite, only shows its message; the mark is not retried.
            ShowMessage(exception.Message);
        }
        finally
        {
            StopLoading();
            IsLoading = false;
        }
    }

    /// <summary>
    /// Runs on a System.Timers thread pool thread, not the UI thread, so Refresh is handed to the
    /// main thread every 30 seconds.
    /// </summary>
    private void TimerElapsed(object? sender, ElapsedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(Refresh);
    }

    private void InputSelected(object? sender, EventArgs e)
    {
        input = (Input)InputPicker.SelectedItem;
    }

    private void ActionSelected(object? sender, EventArgs e)
    {
        action = (string)ActionsPicker.SelectedItem;
    }

    #region Init UI

    private void InitFields()
    {
        var inputs = Settings.GetAndOrderInputs();

        InputPicker.ItemsSource = inputs;
        input = inputs.Find(x => x.id == "0");

        action = "Auto";
        if (Settings.User.HasInOut)
        {
            ActionsPicker.ItemsSource = new List<string> { "In", "Out", "Auto" };
            ActionsPicker.IsVisible   = true;
            ActionsLabel.IsVisible    = true;
        }

        // Device local time shown until SetCurrentTime replaces it with the zone time.
        DayLabel.Text = DateTime.Now.ToString("dd/MM/yyyy");
        HourLabel.Text = DateTime.Now.ToString("HH:mm");

        hasUserGeo = !Settings.User.HasGeoNever;

        sendButton.Text = ClockText.Button_Text;
    }

    private void InitMap()
    {
        if (Settings.User.HasGeoNever)
        {
            // With geo never, the grid collapses to one star row so the hidden map takes no space.
            Main.RowDefinitions = new RowDefinitionCollection { new() { Height = GridLength.Star } };
            MapView.IsVisible = false;
        }
        else
        {
            // Fixed starting view with a 10 km radius until MoveToPosition zooms to the real
            // position.
            Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(41.38879, 2.15899), Distance.FromKilometers(10)));
            MapView.FadeTo(1, 600, Easing.Linear);
        }

        Map.HeightRequest = 1500;
    }

    #endregion

    #region Clocks

    /// <summary>
    /// async void because it is called from the timer via BeginInvokeOnMainThread, so exceptions
    /// must be caught here. The time lookup uses the position just found, and the button state uses
    /// both.
    /// </summary>
    private async void Refresh()
    {
        try
        {
            await FindPosition();
            await SetCurrentTime();

            sendButton.IsEnabled = CheckCanCLock();
        }
        catch (Exception e)
        {
            ShowMessage(e.Message);
        }
    }

    public async Task FindPosition()
    {
        if (!hasUserGeo)
            return;

        position = await LocationService.GetLocation();
            
        MoveToPosition();
    }

    public async Task SetCurrentTime()
    {
        // position may be null here when geo is off or no fix was found.
        zoneTime = await CurrentTimeService.GetTimeZoneOnlineAsync(position);

        DayLabel.Text = zoneTime.ToString("dd/MM/yyyy");
        HourLabel.Text = zoneTime.ToString("HH:mm");
    }

    private async Task SendOnline(ClockRequest mark)
    {
        // Emergency mode stores the mark locally even with internet, flagged offline = false
        // unlike SendOffline.
        if (LocalService.IsEmergencyMode)
        {
            await SendEmergencyMode(mark);
            return;
        }

        var response = await ServicesHelpers.Current.GetService<INetworkService>()!
            .Get<string, ClockRequest>(mark, Endpoints.mark, true);

        // A null or empty response ends with no dialog and without setting UserHasDoClock.
        if (string.IsNullOrEmpty(response))
            return;

        ShowDialogUser(true, response);
        Settings.UserHasDoClock = true;
    }

    private async Task SendOffline(ClockRequest request)
    {
        // Without offline permission the mark is not stored anywhere.
        if (!Settings.User.HasOffline)
        {
            ShowMessage(ErrorText.Clock_OfflinePermissions);
            return;
        }

        await SqliteService.InsertAsync(new ClockRequestOffline(request));
        
        ShowDialogUser(false);
    }

    private async Task SendEmergencyMode(ClockRequest request)
    {
        await SqliteService.InsertAsync(new ClockRequestOffline(request)
        {
            offline = false
        });
        
        ShowDialogUser(false);
    }

    /// <summary>
    /// Geo off allows; no position allows under the "if possible" setting and blocks under
    /// "always"; otherwise the position must be inside the radius. The button text is updated as a
    /// side effect.
    /// </summary>
    public bool CheckCanCLock()
    {
        if (!hasUserGeo)
            return true;

        if (position == null && Settings.User.HasGeoIfPossible)
            return true;

        if (position == null && Settings.User.HasGeoAlways)
            return false;
        
        if (!LocationService.IsInsideRadius(position!))
        {
            sendButton.Text = ClockText.PositionNotValid;
            return false;
        }

        sendButton.Text = ClockText.Button_Text;
        return true;
    }
    
    private static async Task<bool> CheckBiometrics()
    {
        if (!Settings.User.MustClockWhitBiometics)
            return true;
        
        return await BiometricService.AuthenticateAsync();
    }

    #endregion

    #region Timer

    /// <summary>
    /// A new timer is made on each appearance; StopTimer unsubscribes and disposes it so ticks do
    /// not pile up across visits.
    /// </summary>
    private void StartTimer()
    {
        _timer = new System.Timers.Timer(TimeSpan.FromSeconds(30)) { AutoReset = true };
        _timer.Elapsed += TimerElapsed;
        _timer.Start();
    }

    private void StopTimer()
    {
        if (_timer == null)
            return;

        _timer.Stop();
        _timer.Elapsed -= TimerElapsed;
        _timer.Dispose();
    }

    #endregion
    
    #region Extra Methods

    public void MoveToPosition()
    {
        if (position == null)
            return;

        // Clearing first keeps a single pin; the span of 0.01 degrees each way zooms close around
        // the position.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Map.Pins.Clear();
            Map.Pins.Add(new Pin { Label = ClockText.Pin_CurrentPosition, Location = position, Type = PinType.Place });
            Map.MoveToRegion(new MapSpan(position, 0.01, 0.01));
        });
    }

    public void ShowDialogUser(bool isOnline, string text = "")
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // The button stays disabled after a mark until the next Refresh re-evaluates
            // CheckCanCLock.
            sendButton.IsEnabled = false;

            Dialog.Title = isOnline ? ClockText.ClockDialog_TitleOnline : ClockText.ClockDialog_TitleOffline;
            Dialog.Description = isOnline ? text : ClockText.ClockDialog_DescriptionOffline;
            // Shows the zone time from the last refresh, not the moment of sending.
            Dialog.InputTime = HourLabel.Text;
            Dialog.Input = input;

            Dialog.IsEnabled = true;
            Dialog.IsVisible = true;
            Dialog.FadeTo(1, 200);
        });
    }
    #endregion
    #endregion

    #region Life Cycle

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        (Shell.Current as ITabBarView)!.SetTabBarVisibility(false);
        
        SyncService.CheckConnection();
        StartTimer();
        // Called once at once so the first position and time do not wait 30 seconds; it is not
        // awaited, so ShowMainView runs alongside it.
        Refresh();
        
        await Main.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        StopTimer();
    }

    #endregion
}
