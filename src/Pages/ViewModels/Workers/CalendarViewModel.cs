/*
 * Shows one month of the calendar, either for the signed-in worker or, when given a worker id, for
 * that worker. OnNavigatedTo reads the parameter, stores the id in Settings.CurrentUserId and runs
 * Refresh. Refresh closes the page's open views, loads the month through ICalendarService on the
 * UI dispatcher, applies the Shift and Input filters to the days and rebuilds the selector list.
 * After the first load, changing Month or Year reloads, while changing a filter only re-evaluates
 * which days are enabled. Commands also print a monthly PDF report and switch to the year view,
 * with IsBusy keeping these operations from overlapping.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZalteDor.Pages.ViewModels.Workers;

public partial class CalendarViewModel : BaseViewModel
{
    /// <summary>
    /// Month and year start at the current date until a DateTime parameter or the user changes
    /// them.
    /// </summary>
    int month = DateTime.Now.Month;
    int year = DateTime.Now.Year;
    /// <summary>
    /// Stays false until the first OnNavigatedTo refresh is done, so Month and Year set during that
    /// setup do not start a reload of their own.
    /// </summary>
    bool loaded = false;
    bool isSpeechSession;
    private readonly ICalendarService calendarService;
    DayModel selectedDay;
    [ObservableProperty] MonthModel currentMonth;
    [ObservableProperty] bool monthLoaded;
    [ObservableProperty] List<SelectorModel> selectors = new();
    [ObservableProperty] bool selectorsLoaded;

    public int Month
    {
        get { return month; }
        set
        {
            month = value;
            OnPropertyChanged(nameof(Month));
            // The Refresh task is not awaited; if another operation holds IsBusy it returns
            // without loading.
            if (loaded) Refresh();
        }
    }

    public int Year
    {
        get { return year; }
        set
        {
            year = value;
            OnPropertyChanged(nameof(Year));
            if (loaded) Refresh();
        }
    }

    public DayModel SelectedDay
    {
        get { return selectedDay; }
        set
        {
            // Only days that belong to this month and are enabled can be selected; anything else
            // is ignored, keeps the previous selection and raises no notification.
            if (value is null || value.IsDayOfThisMonth is false || value.IsEnabled is false) return;
            selectedDay = value;
            OnPropertyChanged(nameof(SelectedDay));          
        }
    }

    public ZalteDor.Models.Http.Response.Input Input
    {
        get { return input; }
        set
        {
            input = value; OnPropertyChanged(nameof(Input));
            // A filter change re-runs ApplyFiltersToDays on the loaded month without fetching it
            // again.
            ApplyFiltersToDays();
        }
    }
    public ZalteDor.Models.Http.Response.Shift Shift
    {
        get { return shift; }
        set
        {
            shift = value; OnPropertyChanged(nameof(Shift));
            ApplyFiltersToDays();
        }
    }

    private ZalteDor.Models.Http.Response.Input input = null;
    private ZalteDor.Models.Http.Response.Shift shift = null;

    private bool isRefreshing = false;
    /// <summary>
    /// Zero means the user's own calendar; the value is passed to the month request and to the PDF
    /// report.
    /// </summary>
    private int userId;
    /// <summary>
    /// Becomes true once the month cached in Settings has been used, so every later load asks the
    /// service.
    /// </summary>
    private bool viewModelLoaded;

    public bool IsRefreshing
    {
        get { return isRefreshing; }
        set
        {
            isRefreshing = false;
            OnPropertyChanged("IsRefreshing");
        }
    }

    public ICommand RefreshCommand { get; set; }
    public ICommand PrintPdfCommand { get; set; }
    public ICommand ChangeViewCommand { get; set; }

    public CalendarViewModel(ICalendarService calendarService)
    {
        this.calendarService = calendarService;

        RefreshCommand = new Command(async () => await Refresh());
        PrintPdfCommand = new Command(async () => await Print());
        ChangeViewCommand = new Command(async () => await ChangeView());
    }

    private async Task Print()
    {
        try
        {
            if (IsBusy) return;
            IsBusy = true;

            // Storage write permission is asked only on Android below API 30; if it is refused the
            // method returns and finally still resets IsBusy.
            if(OperatingSystem.IsAndroid() && !OperatingSystem.IsAndroidVersionAtLeast(30))
            {
                var permission = await PermissionsHelper.RequestPermission<Permissions.StorageWrite>(PermissionReasons.Pdf);

                if (!permission) return;
            }

            // Page must be a CalendarPage: with any other page the cast gives null, the call
            // throws and the message is shown by the catch.
            await (Page as Views.WorkerPages.CalendarPage).CloseViews();
            Page.StartLoading(Resources.Texts.Pages.ClocksCalendarText.Calendar_LoadingPDFMonth);

            await PdfService.CreateMonthReport(Year, Month, userId);
        }
        catch(Exception ex) 
        {
            BaseContentPage.ShowMessage(ex.Message);
        }
        finally
        {
            IsBusy = false;
            Page.StopLoading();
        }
    }

    public async Task Refresh()
    {
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            await (Page as Views.WorkerPages.CalendarPage).CloseViews();
            Page.StartLoading(Resources.Texts.Pages.ClocksCalendarText.Calendar_LoadingMonth);

            await RefreshMonths();
            RefreshSelectors();
            IsError = false;
        }
        catch
        {
            // The exception is swallowed; only IsError tells the page that loading failed.
            IsError = true;
        }
        finally
        {
            IsBusy = false;
            Page.StopLoading();
        }
    }

    private async Task RefreshMonths()
    {
        MonthLoaded = false;
        // Loading and assigning CurrentMonth and applying the filters all run on the UI thread;
        // MonthLoaded is false during the load and true after it.
        await Microsoft.Maui.Controls.Application.Current.Dispatcher.DispatchAsync(async () =>
        {
            // On the first load a worker uses the month kept in Settings instead of loading it
            // again, when that is the month asked for.
            if(!viewModelLoaded && Settings.CurrentMonthCalendar != null && !Settings.IsManager && Settings.CurrentMonthCalendar.DateTime == new DateTime(Year, Month, 1)) 
            {
                CurrentMonth = Settings.CurrentMonthCalendar;
                viewModelLoaded = true;
            }
            else
            {
                // Every load except that first cached one requests the month for userId from the
                // service.
                CurrentMonth = await calendarService.GetMonth(Year, Month, true, true, false, userId);
            }
            ApplyFiltersToDays();
        });


        MonthLoaded = true;
    }

    private void RefreshSelectors()
    {
        // Without a loaded month the previous selector list is kept.
        if (CurrentMonth != null)
            Selectors = calendarService.GetSelectors(CurrentMonth);
    }

    /// <summary>
    /// A day is enabled only if it is in this month and matches both filters.
    /// </summary>
    private void ApplyFiltersToDays()
    {
        // Example: with Shift id 3 and Input id 7, a day of this month on shift 3 with a clocking
        // whose inputs.incidencia is 7 stays enabled, the same day without such a clocking is
        // disabled, and days from neighbouring months are always disabled. If CurrentMonth is
        // still null, for instance when a filter is set before any month has loaded, the exception
        // is shown as a message.
        try
        {
            foreach (var day in CurrentMonth.Days)
            {
                day.IsEnabled = day.IsDayOfThisMonth;

                if (day.IsDayOfThisMonth)
                {
                    if (Shift != null)
                    {
                        day.IsEnabled = day.Shift.id == Shift.id;
                    }

                    if (Input != null)
                    {
                        bool thereIsClocking = false;

                        foreach (var clock in day.Clockings)
                        {
                            if (clock.inputs.incidencia == Input.id)
                            {
                                thereIsClocking = true;
                            }
                        }

                        day.IsEnabled &= thereIsClocking;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            BaseContentPage.ShowMessage(ex.Message);
        }
        finally
        {
            // The loading overlay is closed here too, so a filter change alone also stops it.
            Page.StopLoading();
        }
    }

    private async Task ChangeView()
    {
        if (IsBusy) return;
        IsBusy = true;

        // A manager gets a year page for the chosen worker pushed onto the stack, while a worker
        // switches to the shell's CalendarPageYear route.
        if (Settings.IsManager)
        {
            await Shell.Current.Navigation.PushAsync(new CalendarPageYear(userId));
        }
        else
        {
            await Shell.Current.GoToAsync("//CalendarPageYear", false);
        }

        IsBusy = false;
    }

    public override async void OnNavigatedTo(object parameters)
    {
        // An int is the id of the worker to show; a DateTime opens that month. The view model is
        // shared, so a page opened without an id shows the user's own calendar.
        userId = 0;
        if (parameters != null)
        {
            if(parameters is int)
            {
                userId = (int)parameters;
            } else if(parameters is DateTime)
            {
                var date = (DateTime)parameters;
                Year = date.Year;
                Month = date.Month;

                this.isSpeechSession = true;
            }
        }

        // The chosen id is shared through Settings before the month is loaded.
        Settings.CurrentUserId = userId;
        await Refresh();
        loaded = true;
    }

    public override async void OnAppearing()
    {
        base.OnAppearing();

        // After a logout the calendar reloads when it reappears, and the flag is cleared only once
        // that reload has finished.
        if(Settings.UserHasDoLogoutCalendar)
        {
            await Refresh();
            Settings.UserHasDoLogoutCalendar = false;
        }
    }
}
