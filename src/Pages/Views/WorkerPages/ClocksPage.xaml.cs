/*
 * Shows one week of day entries and moves it a week at a time, for the signed-in user or for an
 * employee passed in by a manager. Each load goes through Refresh, which the IsLoading flag keeps
 * to one at a time: it fades the list out, fills it, then fades it back in or shows the error
 * view. The first load may reuse the week cached in Settings, while later loads call
 * calendarService.GetWeek. A map expander is added to the Main grid on first use and reused
 * afterwards.
 */
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.ContentViews.BorderViews;
using ZalteDor.Pages.ContentViews.Expanders;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.Views.WorkerPages;

public partial class ClocksPage : BasePageNoVm
{
    /// <summary>
    /// Once true, every Refresh fetches through GetWeek instead of reusing the cached Settings
    /// week.
    /// </summary>
    private bool loaded = false;
    /// <summary>
    /// Zero means the signed-in user's own week; any other value is passed to GetWeek and copied to
    /// Settings.CurrentUserId on appearing.
    /// </summary>
    private int userId = 0;
    private MapExpander MapExpander;
    /// <summary>
    /// Mirrors whether the error view is shown, so SetError calls SetErrorView only when the state
    /// changes.
    /// </summary>
    private bool isError = false;
    private readonly ICalendarService calendarService;
    /// <summary>
    /// Any day inside the shown week; the week buttons shift it by exactly seven days.
    /// </summary>
    private DateTime CurrentDate = DateTime.Now;

    public ClocksPage()
	{
		InitializeComponent();

        calendarService = ServicesHelpers.Current.GetService<ICalendarService>();

        GetNameDaysWeek();
    }

    public ClocksPage(DateTime dateTime)
    {
        InitializeComponent();

        CurrentDate = dateTime;
        // The week cached at start-up is the current one, not this one.
        loaded = true;

        calendarService = ServicesHelpers.Current.GetService<ICalendarService>();

        GetNameDaysWeek();
    }

    public ClocksPage(int empId)
    {
        InitializeComponent();

        calendarService = ServicesHelpers.Current.GetService<ICalendarService>();

        IsManager = true;
        // A nonzero id sends every load to GetWeek for this employee, because it never matches the
        // cache branch, which requires Settings.IsManager to be false.
        userId = empId;

        GetNameDaysWeek();
    }

    private void RefreshView_Refreshing(object sender, EventArgs e)
    {
        (sender as RefreshView).IsRefreshing = false;

        // The pull spinner is stopped at once; StartLoading inside Refresh shows the page's own
        // loading state instead.
        Refresh();
    }

    private void GoPreviuosWeek(object sender, TappedEventArgs e)
    {
        // A tap while a week is loading is dropped like the refresh it would ask for, so the date
        // keeps to the week shown.
        if (IsLoading)
            return;

        CurrentDate = CurrentDate.AddDays(-7);

        Refresh();
    }

    private void GoNextWeek(object sender, TappedEventArgs e)
    {
        if (IsLoading)
            return;

        CurrentDate = CurrentDate.AddDays(7);

        Refresh();
    }

    private void GetNameDaysWeek()
    {
        // Moves back to the Monday of CurrentDate's week, as CalendarService.GetWeek does: for
        // Wednesday 2 days back, for Sunday 6.
        var dateStart = CurrentDate.AddDays(-(((int)CurrentDate.DayOfWeek + 6) % 7));
        // Monday plus six days gives the Sunday, so the label always spans Monday to Sunday.
        var dateEnd = dateStart.AddDays(6);

        var dateStartString = dateStart.ToString("dd MMM", CultureInfo.CurrentCulture);
        var dateEndString = dateEnd.ToString("dd MMM", CultureInfo.CurrentCulture);

        WeekNameLabel.Text = $"{dateStartString} - {dateEndString}";
    }

    public async void Refresh()
    {
        // This guard drops overlapping refreshes. A pull and OnAppearing can both call Refresh
        // before the previous await finishes; a week tap meanwhile is dropped before it.
        if (IsLoading)
        {
            return;
        }

        IsLoading = true;

        try
        {
            GetNameDaysWeek();

            await CloseMap();
            await ShowDays(false);
            StartLoading(ClocksCalendarText.LoadingText);

            var days = new List<DayModel>();

            // The cache is used at most once, and only for a non-manager who has one; setting
            // loaded makes the next week tap or pull fetch.
            if (!loaded && Settings.CurrentDaysWeek != null && !Settings.IsManager)
            {
                days = Settings.CurrentDaysWeek;
                loaded = true;
            }
            else
            {
                days = await calendarService.GetWeek(CurrentDate, true, false, userId);
            }

            DayList.ItemsSource = days;

            // Clears an error view left by an earlier failed load before the list fades back in.
            await SetError(false);
            await ShowDays(true);
        }
        catch
        {
            // Any exception ends here, and the list stays faded out because ShowDays(true) was
            // skipped.
            await SetError(true);
        }
        finally
        {
            StopLoading();
            // Reset in finally so a failure does not block later refreshes and week taps.
            IsLoading = false;
        }
    }

    public async Task ShowDays(bool loaded) => await DayList.FadeView(loaded);
    private async Task SetError(bool error)
    {
        if (isError == error) return;

        isError = error;
        await SetErrorView(error, ClocksCalendarText.Calendar_ErrorMonthData, DayList, null);
    }

    public async Task CheckIfListIsEmpty(MonthModel month, bool needControl)
    {
        if (!needControl)
            return;

        // A month with no days, or with none enabled, shows the empty-list view.
        var hasActiveDays = month.Days.Exists(x => x.IsEnabled);

        await SetErrorView(!hasActiveDays, ClocksCalendarText.ListIsEmpty, DayList, "\uF1C3");
    }

    public void OpenMap(Clocking clock)
    {
        if (MapExpander == null)
        {
            // It starts below the screen and hidden; later calls only replace Clock on the same
            // instance.
            MapExpander = new MapExpander() { TranslationY = 1200, IsVisible = false };
            Main.Children.Add(MapExpander);
            // Spans both grid rows so the map can cover the header as well as the list.
            Grid.SetRowSpan(MapExpander, 2);
        }

        MapExpander.Clock = clock;
    }

    public async Task CloseMap()
    {
        if (MapExpander == null)
            return;

        await MapExpander?.Close();
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        (Shell.Current as ITabBarView).SetTabBarVisibility(false);
        // A manager's view of a worker: the day details read the worker's values.
        if (userId != 0)
            Settings.CurrentUserId = userId;

        // After a clock or a logout the week cached at start-up is stale.
        loaded |= Settings.UserHasDoLogoutClocks;

        // If the flag below is also set, its second Refresh is dropped by the IsLoading guard,
        // because the first call sets IsLoading before its first await.
        if (!isLoaded)
        {
            isLoaded = true;
            Refresh();
        }

        if (Settings.UserHasDoLogoutClocks)
        {
            Refresh();
            Settings.UserHasDoLogoutClocks = false;
        }

        await Main.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Hidden on leaving, so ShowMainView can reveal the grid again on the next appearance.
        Main.IsVisible = false;
        Main.Opacity = 0;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // On short screens the header row gets 0.75 of 9.05 stars, about 8% of the height; taller
        // screens keep the rows from the XAML.
        if (App.ScreenHeight < 700)
        {
            Main.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition()
                {
                    Height = new GridLength(0.75, GridUnitType.Star)
                },
                new RowDefinition()
                {
                    Height = new GridLength(8.3, GridUnitType.Star)
                }
            };
        }
    }
}
