/*
 * Drives a page where the user picks days on a month calendar, chooses either one all-day input or
 * a list of hour slots, attaches files, and sends it all as one planification request. Refresh
 * loads a month, from the cached calendar on the first load for non-managers and from the calendar
 * service otherwise, then re-marks the days already picked. DayTapped pairs taps into a start and
 * an end and fills the days between; picks live in actualDays across month changes. At send time
 * SplitDays groups the picks into runs of consecutive dates. Refresh, AddDocument,
 * SendPlanification and the month buttons all check the shared IsBusy flag and return early while
 * another of them runs.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.RequestsPages;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using Page = Microsoft.Maui.Controls.Page;

namespace ZalteDor.Pages.ViewModels.Requests;

public partial class AddRequestViewModel : BaseViewModel
{
    /// <summary>
    /// Flips on each tap that selects a day: true means the tap set firstDay and a second tap is
    /// awaited to close the range.
    /// </summary>
    private bool isStartingSelection;
    private DayModel firstDay;
    private DayModel lastDay;
    private DateTime currentDate = DateTime.Now;

    /// <summary>
    /// Every picked day, which may come from several loaded months; SetSelectedDays and DeselectDay
    /// match entries by date, not by reference.
    /// </summary>
    private List<DayModel> actualDays;
    /// <summary>
    /// Set once the cached calendar has been used, so the cache serves only the first load.
    /// </summary>
    private bool viewModelLoaded;
    
    private readonly ICalendarService calendarService;
    private readonly IPlanificationService planificationService;
    private DayModel currentDay;

    public DayModel CurrentDay
    {
        get => currentDay;
        set 
        {
            currentDay = value;
            OnPropertyChanged(nameof(CurrentDay));
            // Assigning the property acts as a tap, so setting an already selected day deselects
            // it.
            DayTapped(currentDay);
        }
    }

    [ObservableProperty]
    private bool isAllDay = true;

    private List<DayModel> days = new List<DayModel>();
    public List<DayModel> Days 
    { 
        get => days;
        set
        {
            days = value;
            OnPropertyChanged(nameof(Days));
        }
    }
    
    [ObservableProperty]
    private Input selectedInput;
    public ObservableCollection<HourElement> Hours { get; set; } = new ObservableCollection<HourElement>();

    public ObservableCollection<DocumentModel> Documents { get; set; } = new ObservableCollection<DocumentModel>();

    [ObservableProperty]
    private string description;
    
    [ObservableProperty]
    private string dateString;

    [ObservableProperty]
    private MonthModel month;

    [ObservableProperty]
    private bool monthLoaded;

    public List<Input> Inputs { get; set; }

    [ObservableProperty]
    private bool isLegendaVisible;

    [ObservableProperty]
    private List<SelectorModel> selectors;

    public ICommand DayTappedCommand { get; set; }
    public ICommand SendPlanificationCommand { get; set; }


    public AddRequestViewModel(ICalendarService calendarService, IPlanificationService planificationService)
    {
        this.calendarService = calendarService;
        this.planificationService = planificationService;

        // The input whose id is "0" is left out of the choices.
        Inputs = Settings.GetAndOrderInputs().Where(x => x.id != "0").ToList();
        
        DayTappedCommand = new Command<DayModel>(DayTapped);
        // The command receives the tapped View so the click effect can run on it.
        SendPlanificationCommand = new Command<View>(async x => await SendPlanification(x));
        
        actualDays = new List<DayModel>();
    }

    [RelayCommand]
    private void AddHour()
    {
        Hours.Add(new HourElement());
    }

    [RelayCommand]
    private void RemoveHour()
    {
        // Removes the most recently added slot; with no slots nothing happens.
        if (Hours.Any())
        {
            Hours.Remove(Hours.Last());
        }
    }

    [RelayCommand]
    private void CalendarInfoTapped() => IsLegendaVisible = !IsLegendaVisible;

    [RelayCommand]
    private async Task GoPreviousMonth()
    {
        // A tap while a load or a send runs is dropped, as Refresh would drop it, so currentDate
        // keeps to the month shown.
        if (IsBusy)
            return;

        currentDate = currentDate.AddMonths(-1);
        await Refresh();
    }

    [RelayCommand]
    private async Task GoNextMonth()
    {
        if (IsBusy)
            return;

        currentDate = currentDate.AddMonths(1);
        await Refresh();
    }

    [RelayCommand]
    private async Task AddDocument(View view)
    {
        if (IsBusy)
            return;

        IsBusy = true;
        try
        {
            await view.ClickEffect();

            // OperatingSystem.IsAndroidVersionAtLeast is false off Android, so every platform
            // except Android API 33 and later asks for storage read; a refusal returns, and
            // finally still clears IsBusy.
            if (!OperatingSystem.IsAndroidVersionAtLeast(33))
            {
                var hasPermission = await PermissionsHelper.RequestPermission<Permissions.StorageRead>(PermissionReasons.OpenFiles);
                if (!hasPermission)
                    return;
            }

            var documents = await FilePicker.PickMultipleAsync();
            if (documents == null)
                return;

            foreach (var document in documents)
            {
                using var stream = await document.OpenReadAsync();
                // Each file is read fully into memory; if one fails, the files added before it
                // stay and the catch shows the error.
                var doc = new DocumentModel(document.FileName, stream.ToByteArray());
                Documents.Add(doc);
            }
        }
        catch (Exception e)
        {
            BaseContentPage.ShowMessage(e.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    [RelayCommand]
    private async Task DocumentTapped(DocumentModel doc)
    {
        // The cast requires Page to be an AddRequestPage; the document is removed only when the
        // user confirms.
        if (await ((AddRequestPage)Page).DisplayAlert(AddRequest.PopupTitle, AddRequest.PopupDescription, "Ok", "Cancel") == false)
            return;
        
        Documents.Remove(doc);
    }

    private async Task SendPlanification(View button)
    {
        await button.ClickEffect();
        
        // Guards against a second tap starting a second send while one is running; it stays
        // outside the try so that the second tap's return does not clear the first one's state.
        if (IsBusy)
            return;
        
        IsBusy = true;
        
        try
        {
            // A failed check returns inside the try, so finally still clears IsBusy and calls
            // StopLoading even though loading never started.
            if (!CanSendPlanification())
                return;

            Page.StartLoading(AddRequest.Loading_SendingPlanifications);

            var request = CreatePlanificationRequest();
            var planificationResponse = await planificationService.CreatePlanification(request);
            // A false result ends the send here, with no document upload and no dialog.
            if (!planificationResponse.result)
                return;
            
            if (Documents.Any())
            {
                Page.UpdateLoadingText(AddRequest.Loading_SendingDocuments);
                // Documents are attached in a second call that uses the id returned by the
                // creation call, with a snapshot of the collection.
                await planificationService.AddPlanificationDocuments(request, planificationResponse.id, Documents.ToList());
            }

            await Task.Delay(100);
            // Marks planifications as needing a reload in the shared Settings before the
            // confirmation dialog is shown.
            Settings.PlanificationsNeedRefresh = true;
            await ((AddRequestPage)Page).ShowDialogUser(request);
        }
        catch (Exception e)
        {
            BaseContentPage.ShowMessage(e.Message);
        }
        finally
        {
            IsBusy = false;
            Page.StopLoading();
        }
    }

    public async Task Refresh()
    {
        if (IsBusy)
            return;

        IsBusy = true;
        
        try
        {
            Page.StartLoading(AddRequest.Loading_LoadingCalendar);
            MonthLoaded = false;
            
            // The month name comes from the installed UI culture and is title-cased, so in an
            // English culture month 3 shows as "March" followed by the year.
            string monthName = CultureInfo.InstalledUICulture.DateTimeFormat.GetMonthName(currentDate.Month);
            var textInfo = CultureInfo.InstalledUICulture.TextInfo;
            monthName = textInfo.ToTitleCase(monthName);
            DateString = $"{monthName} {currentDate.Year}";
            
            // The cached calendar is used only when it exists, the user is not a manager and no
            // earlier load has used it.
            if (!viewModelLoaded && Settings.CurrentMonthCalendar != null && !Settings.IsManager)
            {
                Month = Settings.CurrentMonthCalendar;
                viewModelLoaded = true;
            }
            else
            {
                Month = await calendarService.GetMonth(currentDate.Year, currentDate.Month, true, true);
            }
            Selectors = calendarService.GetSelectors(Month);
            
            // Month.Days are new objects after each load, so the picks held in actualDays have to
            // be marked on them again.
            await SetSelectedDays();

            MonthLoaded = true;
        }
        catch (Exception e)
        {
            BaseContentPage.ShowMessage(e.Message);
        }
        finally
        {
            IsBusy = false;
            Page.StopLoading();
        }
    }

    public void DayTapped(DayModel dayModel)
    {
        // Tapping a picked day unpicks it and resets the range state, so the next tap starts a new
        // range.
        if (dayModel.IsSelected)
        {
            DeselectDay(ref dayModel);
            return;
        }
        
        // Trace: a tap on day 5 sets isStartingSelection true, makes 5 firstDay and clears
        // lastDay; a tap on day 9 sets it false, makes 9 lastDay, and FillInternalDays adds 6 to
        // 8. If the second tap is earlier, for example 9 then 5, no date lies after the first and
        // before the last, so only the two tapped days are picked.
        isStartingSelection = !isStartingSelection;

        dayModel.IsSelected = true;
        actualDays.Add(dayModel);
        
        if (isStartingSelection)
        {
            firstDay = dayModel;
            lastDay = null;
        }
        else
        {
            lastDay = dayModel;
        }
        
        FillInternalDays();
    }

    private async Task SetSelectedDays()
    {
        // Compares every pick with every day of the shown month by date; picks from other months
        // find no match and are left alone.
        foreach (var selectedDay in actualDays)
        {
            foreach (var monthDay in Month.Days)
            {
                if (monthDay.DateTime.Date == selectedDay.DateTime.Date)
                {
                    monthDay.IsSelected = true;
                }
            }
        }
        
        await Task.Delay(50);
    }

    /// <summary>
    /// Removes every entry with that date from actualDays by building a new list; other picks stay
    /// selected, but the open range is dropped.
    /// </summary>
    private void DeselectDay(ref DayModel selectedDay)
    {
        
        selectedDay.IsSelected = false;
        firstDay = null;
        lastDay = null;
        isStartingSelection = false;

        DateTime date = selectedDay.DateTime.Date;
        var actualDaysAux = new List<DayModel>();
        
        foreach (var day in actualDays)
        {
            if (day.DateTime.Date != date)
            {
                actualDaysAux.Add(day);
            }
        }
        actualDays = actualDaysAux;
    }

    /// <summary>
    /// Sorts the picks by date and cuts them into consecutive runs: picks on the 1st, 2nd, 3rd and
    /// 7th give two DayRequests, 1st to 3rd and 7th to 7th, each written as yyyyMMdd. With no picks
    /// the list is empty.
    /// </summary>
    public List<DayRequest> SplitDays()
    {
        List<DayModel> daysOrderByDay = actualDays.OrderBy(x => x.DateTime).ToList();

        bool first = true;
        DateTime lastDate = new DateTime();

        DayRequest dayRequest = new DayRequest();
        var splitedDays = new List<DayRequest>();
        
        foreach (var day in daysOrderByDay)
        {
            if (first)
            {
                first = false;
                dayRequest.inicio = $"{day.DateTime:yyyyMMdd}";
            }
            else
            {
                // A pick that is not the day after the previous pick closes the current run at the
                // previous pick's date and opens a new one.
                var lastDateMinus1 = day.DateTime.AddDays(-1);
                if (lastDateMinus1.Date != lastDate.Date)
                {
                    dayRequest.fin = $"{lastDate:yyyyMMdd}";
                    splitedDays.Add(dayRequest);
                    dayRequest = new DayRequest
                    {
                        inicio = $"{day.DateTime:yyyyMMdd}"
                    };
                }
            }

            lastDate = day.DateTime;
        }

        // This local hides the lastDay field; it is null only when nothing is picked, and then no
        // run is open to close.
        var lastDay = daysOrderByDay.LastOrDefault();
        if (lastDay == null)
            return splitedDays;
        
        dayRequest.fin = $"{lastDay.DateTime:yyyyMMdd}";
        splitedDays.Add(dayRequest);

        return splitedDays;
    }

    private void FillInternalDays()
    {
        // Nothing is filled until a second tap has closed the range.
        if (lastDay == null)
            return;
        
        foreach (var day in Month.Days)
        {
            // Only days strictly between the ends and in the loaded month are filled, so a range
            // whose start was tapped in another month fills only this month's part.
            if (day.DateTime.Date > firstDay.DateTime.Date && day.DateTime.Date < lastDay.DateTime.Date)
            {
                // The check keeps a day that is already picked from entering actualDays twice.
                if (!day.IsSelected)
                {
                    actualDays.Add(day);
                }
                day.IsSelected = true;
            }
        }
    }

    private bool CanSendPlanification()
    {
        // Checks run in order and the first failure shows its message: all-day mode needs an
        // input, hour mode needs at least one slot and an input on every slot, and both need
        // picked days.
        if (IsAllDay && SelectedInput == null)
        {
            BaseContentPage.ShowMessage(AddRequest.Error_AllDayNoInputSelected);
            return false;
        }
        
        if(!IsAllDay && Hours.Count == 0)
        {
            BaseContentPage.ShowMessage(AddRequest.Error_NoHours);
            return false;
        }
        
        if(!IsAllDay)
        {
            if (Hours.Any(hour => hour.Input == null))
            {
                BaseContentPage.ShowMessage(AddRequest.Error_NoHoursIncidense); 
                return false;
            }
        }
        
        if (actualDays.Count == 0)
        {
            BaseContentPage.ShowMessage(AddRequest.Error_NoSelectedDays);
            return false;
        }
        return true;
    }
    
    private AddPlanificationRequest CreatePlanificationRequest()
    {
        // Type "D" carries the single input and no hours; type "H" carries each slot's start, end
        // and input and no top-level input. SelectedInput is non-null here because
        // CanSendPlanification has passed.
        var content = new PlanificationContent
        {
            comentario = Description,
            dias = SplitDays(),
            tipo = IsAllDay ? "D" : "H",
            incidencia = IsAllDay ? SelectedInput.id : null,
            horas = IsAllDay ? null : Hours.Select(i => new HourRequest
            {
                inicio = i.Start.ToHHmmString(),
                fin = i.End.ToHHmmString(),
                incidencia = i.Input.id
            }).ToList()
        };

        return new AddPlanificationRequest
        {
            accion = "C",
            content = content
        };
    }

    /// <summary>
    /// Errors inside Refresh are caught there, so this async void handler does not let them escape.
    /// </summary>
    public override async void OnNavigatedTo(object parameters)
    {
        base.OnNavigatedTo(parameters);
        
        await Refresh();
    }

    public override void OnDisappearing()
    {
        base.OnDisappearing();

        try
        {
            // Clears the selection flags on the cached month so the next page that shows it from
            // cache starts unmarked; any exception, including a missing cache, is swallowed.
            // actualDays is not cleared here.
            foreach (var day in Settings.CurrentMonthCalendar.Days)
            {
                day.IsSelected = false;
            }
        }
        catch
        {
            // ignored
        }
    }
}
