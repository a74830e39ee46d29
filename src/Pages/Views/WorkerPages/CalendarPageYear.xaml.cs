/*
 * Shows a whole year of calendar for either the signed-in user (parameterless constructor, empId
 * stays 0) or a given employee when a manager opens the page. Refresh is the single load path. It
 * asks ICalendarService for the year's months, derives the selectors from them and renames the
 * page. Refresh runs on first appearance, after the logout flag is set, and on each year pick. A
 * handler attached on first appearance turns IsYearLoaded and IsError changes into view
 * transitions, and Print reuses the loaded Months and Selectors to build a PDF.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ContentElements;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using System.Windows.Input;

namespace ZalteDor.Pages.Views.WorkerPages;

public partial class CalendarPageYear : BasePageNoVm
{
    #region Variables and objects

    /// <summary>
    /// Guards first-appearance work, so the PropertyChanged handler is attached once and later
    /// appearances only reload when the logout flag is set.
    /// </summary>
    private bool loaded;
    private readonly int empId;
    private int currentYear = DateTime.Now.Year;
    private readonly ICalendarService calendarService;

    private List<SelectorModel> selectors = [];
    public List<SelectorModel> Selectors
    {
        get => selectors;
        set
        {
            selectors = value;
            OnPropertyChanged();
        }
    }

    private List<Models.TimeModels.MonthModel> months = [];
    public List<Models.TimeModels.MonthModel> Months
    {
        get => months;
        set
        {
            months = value;
            OnPropertyChanged();
        }
    }

    private bool isYearLoaded;
    public bool IsYearLoaded
    {
        get => isYearLoaded;
        set
        {
            isYearLoaded = value;
            OnPropertyChanged();
        }
    }

    private bool isRefreshing;
    public bool IsRefreshing
    {
        get => isRefreshing;
        set
        {
            isRefreshing = false;
            OnPropertyChanged();
        }
    }

    private bool isError;
    public bool IsError
    {
        get => isError;
        set
        {
            isError = value;
            OnPropertyChanged();
        }
    }

    public ICommand RefreshCommand { get; set; }

    public ICommand PrintPdfCommand { get; set; }

    #endregion Variables and objects

    #region Constructors

    public CalendarPageYear()
    {
        InitializeComponent();

        calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
        currentYear = DateTime.Now.Year;
        PageTitle = ClocksCalendarText.Calendar_Title + " " + currentYear.ToString();
        // Offers the ten previous years, the current year and the next one: for a current year Y
        // the items run from Y-10 to Y+1.
        YearsPicker.ItemsSource = Enumerable.Range(currentYear - 10, 12).ToList();
        RefreshCommand = new Command(async () => await Refresh());
        PrintPdfCommand = new Command(async () => await Print());
        BindingContext = this;
    }

    public CalendarPageYear(int empId)
    {
        InitializeComponent();

        IsManager = true;
        calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
        this.empId = empId;
        currentYear = DateTime.Now.Year;
        PageTitle = ClocksCalendarText.Calendar_Title + " " + currentYear.ToString();
        YearsPicker.ItemsSource = Enumerable.Range(currentYear - 10, 12).ToList();
        RefreshCommand = new Command(async () => await Refresh());
        PrintPdfCommand = new Command(async () => await Print());
        BindingContext = this;
    }

    #endregion Constructors

    #region Comunes

    //Al hacer visible este objeto
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (!loaded)
        {
            loaded = true;

            // Attached here instead of in the constructor, and protected by loaded, so it is added
            // once; a second subscription would run each fade or error transition twice.
            PropertyChanged += async (s, e) => { await PropertyChangedHandler(e.PropertyName); };

            await Refresh();
        }
        else if (Settings.UserHasDoLogoutCalendarYear)
        {
            // Reloads after a logout, then clears the flag so the next appearance does not reload
            // again.
            await Refresh();
            Settings.UserHasDoLogoutCalendarYear = false;
        }

        // Brings Main back on every appearance, since OnDisappearing hides it by clearing
        // visibility and opacity.
        await Main.ShowMainView();
    }

    //Al ocultar el objeto lo hago no visible
    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        Main.IsVisible = false;
        Main.Opacity = 0;
    }

    #endregion Comunes

    #region Overrides

    /// <summary>
    /// Handler de los cambios de variables observables
    /// </summary>
    /// <param name="propertyName">Nombre de la propiedad modificada</param>
    /// <returns></returns>
    private async Task PropertyChangedHandler(string propertyName)
    {
        // Maps the changed property to its view transition; any other property yields no task and
        // nothing is awaited.
        Task? task = propertyName switch
        {
            nameof(IsYearLoaded) => YearView.FadeView(IsYearLoaded),
            nameof(IsError) => SetErrorView(IsError, ClocksCalendarText.Calendar_ErrorMonthData, Main),
            _ => null,
        };

        if (task is not null) await task;
    }

    #endregion Overrides

    #region Methods

    /// <summary>
    /// Evento que se dispara al seleccionar un año en el picker de años
    /// </summary>
    private async void YearsPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        var yearsPicker = sender as Picker;
        yearsPicker!.IsEnabled = false;
        yearsPicker.IsEnabled = true;

        // The picker items are the ints set in the constructor, so the cast holds, and the chosen
        // year drives the next Refresh and the page title.
        currentYear = (int)yearsPicker.SelectedItem;

        await Refresh();
    }

    /// <summary>
    /// Refresca la vista, actualiza los datos de las clases y muestra la info ya completa
    /// </summary>
    /// <returns>Task</returns>
    public async Task Refresh()
    {
        try
        {
            StartLoading(ClocksCalendarText.Calendar_LoadingYear);

            // Months is assigned before Selectors because the selectors are computed from the
            // freshly loaded months.
            Months = await calendarService.GetYearMonths(currentYear, false, empId);
            Selectors = calendarService.GetSelectors(Months);

            PageTitle = ClocksCalendarText.Calendar_Title + " " + currentYear.ToString();
        }
        catch (Exception ex)
        {
            // Any failure from the service is shown as a message, and the finally block still
            // stops the loading indicator.
            ShowMessage(ex.Message);
        }
        finally
        {
            StopLoading();
        }
    }

    /// <summary>
    /// Genera un pdf del calendario mostrando todos los meses del año en lugar de las semanas de un mes.
    /// </summary>
    /// <returns></returns>
    private async Task Print()
    {
        try
        {
            // Returns early while IsLoading is set, so repeated taps on the print command do not
            // start overlapping reports.
            if (IsLoading) return;

            IsLoading = true;

            // Only Android below API 30 asks for storage write permission here; if it is refused,
            // the return still passes through finally, which resets IsLoading.
            if (OperatingSystem.IsAndroid() && !OperatingSystem.IsAndroidVersionAtLeast(30))
            {
                if (!await PermissionsHelper.RequestPermission<Permissions.StorageWrite>(PermissionReasons.Pdf))
                    return;
            }

            StartLoading(ClocksCalendarText.Calendar_LoadingPDFYear);

            // Each month builds its weeks list before the report is created, since the PDF lays
            // out the whole year from these months.
            foreach (var month in Months)
                month.GenerateWeeksList();

            // Passes a new array built from Selectors rather than the bound list itself.
            await PdfService.CreateYearReport(Months, currentYear, [.. Selectors]);
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
        finally
        {
            IsLoading = false;
            StopLoading();
        }
    }

    #endregion Methods
}
