/*
 * Shows a month calendar where the user picks a day and sends a clock-in planification, either a
 * new one or an edit of an existing one. The constructors set the title and month label, route the
 * expander's send command to SendPlanification and resolve the calendar service. OnAppearing fills
 * the calendar and, in edit mode, opens the expander on the edited day. Month changes, calendar
 * loads and sends all check and set the shared IsLoading flag before working, so a second one is
 * dropped while another runs. A send validates the input, posts the request, uploads any documents
 * against the returned id, flags planifications for refresh and shows a confirmation dialog.
 */
namespace ZalteDor.Pages.Views.RequestsPages;
using Base;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Interfaces;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using Texts = ZalteDor.Resources.Texts;
using ZalteDor.Services.Interfaces;
using Pages.ContentElements;
using Pages.ContentViews.Dialogs;

public partial class AddClockInPage : BasePageNoVm
{
    /// <summary>
    /// Set only by the second constructor; it chooses action "M" over "C", adds the same-day check
    /// in CanSendRequest and picks the edit dialog title.
    /// </summary>
    bool isEditMode = false;
    /// <summary>
    /// Null in new mode and read only when isEditMode is true.
    /// </summary>
    Planification editPlanification;

    /// <summary>
    /// Month shown by the calendar; only its year and month reach the service. AddMonths clamps the
    /// day, so stepping forward from the 31st lands on the last day of a shorter month.
    /// </summary>
    DateTime currentDate = DateTime.Now;

    readonly ICalendarService calendarService;

    #region Constructor (s) 

    /// <summary>
    /// Constructor for AddClockInPage
    /// </summary>
    public AddClockInPage()
    {
        InitializeComponent();

        (Shell.Current as ITabBarView).SetTabBarVisibility(false);

        PageTitle = Texts.Pages.AddClockIn.PageTitle_New;

        LabelDate.Text = $"{currentDate.ToMonthName()} {currentDate.Year}";

        // The expander runs this with a container that holds the chosen hour, incidence, comment
        // and documents.
        Expander.SendCommand = new Command<PlanificationRequestContainer>(async (request) => await SendPlanification(request));

        calendarService = ServicesHelpers.GetService<ICalendarService>();
    }

    /// <summary>
    /// Constructor for EditClockInPage
    /// </summary>
    public AddClockInPage(Planification currentPlanification)
    {
        InitializeComponent();

        PageTitle = Texts.Pages.AddClockIn.PageTitle_Edit;

        isEditMode = true;

        editPlanification = currentPlanification;
        // Starting from the edited planification's day makes the first load open on its month.
        currentDate = editPlanification.ToDayDate();

        LabelDate.Text = $"{currentDate.ToMonthName()} {currentDate.Year}";

        Expander.SendCommand = new Command<PlanificationRequestContainer>(async (request) => await SendPlanification(request));

        calendarService = ServicesHelpers.GetService<ICalendarService>();
    }

    #endregion

    #region Events

    async void GoPreviusMonth(object sender, TappedEventArgs e)
    {
        // The expander is closed before the loading check, so a tap during a load still closes it.
        await CloseExpander();
        // A tap while a load or a send runs is dropped, so currentDate keeps to the month shown.
        if (IsLoading)
            return;

        currentDate = currentDate.AddMonths(-1);
        FillCalendar();
    }

    async void GoNextMonth(object sender, TappedEventArgs e)
    {
        await CloseExpander();
        if (IsLoading)
            return;

        currentDate = currentDate.AddMonths(1);
        FillCalendar();
    }

    void DaySelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selected = (sender as CollectionView).SelectedItem as DayModel;


        // Days whose IsDayOfThisMonth is false are ignored, so a tap on one leaves the expander's
        // day unchanged.
        if (selected == null || !selected.IsDayOfThisMonth)
            return;

        Expander.Day = selected;
    }

    #endregion

    #region Private Methods

    private async void FillCalendar()
    {
        if (IsLoading)
            return;

        IsLoading = true;

        try
        {
            StartLoading(Texts.Pages.AddClockIn.Loading_LoadingCalendar);

            // Awaiting here yields before the synchronous GetMonthSimple call, giving the loading
            // indicator a chance to appear.
            await Task.Delay(200);

            var monthInfo = calendarService.GetMonthSimple(currentDate.Year, currentDate.Month, true);

            // The whole day list is replaced on each load, which also drops the collection's
            // current selection source.
            CalendarDays.ItemsSource = monthInfo.Days;

            LabelDate.Text = $"{currentDate.ToMonthName()} {currentDate.Year}";
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
        finally
        {
            // Runs on success and on failure, so a failed load never leaves IsLoading set and
            // block later month changes.
            StopLoading();
            IsLoading = false;
        }
    }

    /// <summary>
    /// Método para nueva planificación o editar existente
    /// </summary>
    async Task SendPlanification(PlanificationRequestContainer container)
    {
        // Prevenimos múltiples clicks
        if (IsLoading) return;
        IsLoading = true;

        try
        {
            // Cerramos el expander
            await CloseExpander();

            // Informamos al usuario que se esta enviando
            StartLoading(Texts.Pages.AddClockIn.Loading_SendingPlanifications);

            #region Validaciones

            // On a failed check the message comes from CanSendRequest, and the finally block still
            // clears IsLoading.
            if (!CanSendRequest(container))
                return;

            #endregion

            #region Montamos Request

            AddPlanificationRequest request;

            if (!isEditMode)
            {
                // The day is formatted as a four-digit year, two-digit month and two-digit day
                // with no separators.
                request = new AddPlanificationRequest()
                {
                    accion = "C",
                    content = new PlanificationContent
                    {
                        tipo = "M",
                        dia = Expander.Day.DateTime.ToString("yyyyMMdd"),
                        hora = container.HourSelected.ToHHmmString(),
                        incidencia = container.Input.id,
                        comentario = container.Comment,
                    }
                };
            }
            else
            {
                // Same fields as the new request, plus the id of the planification being replaced.
                request = new AddPlanificationRequest()
                {
                    accion = "M",
                    content = new PlanificationContent
                    {
                        id = this.editPlanification.id,
                        tipo = "M",
                        dia = Expander.Day.DateTime.ToString("yyyyMMdd"),
                        hora = container.HourSelected.ToHHmmString(),
                        incidencia = container.Input.id,
                        comentario = container.Comment,
                    }
                };
            }



            #endregion

            var planificationService = ServicesHelpers.GetService<IPlanificationService>();

            #region Enviamos Request

            var response = await planificationService.CreatePlanification(request);
            // A false result ends the send with no document upload, refresh flag or dialog.
            if (!response.result)
                return;

            #endregion

            #region Enviar Documentos

            if (container.Documents.Any())
            {
                UpdateLoadingText(Texts.Pages.AddClockIn.Loading_SendingDocuments);

                // Documents are attached using the id returned by the create call, so they need a
                // successful create first.
                await planificationService.AddPlanificationDocuments(request,response.id, container.Documents.ToList());
            }

            #endregion

            // Delay para experiencia de carga visual con el "Enviando..."
            await Task.Delay(100);

            // Se recarga la página normal
            Settings.PlanificationsNeedRefresh = true;

            #region Mostramos Dialog de confirmación

            // Reached only after the create call succeeded.
            await ShowDialogUser(request,isEditMode);

            #endregion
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

    /// <summary>
    /// An incidence is always required; in edit mode the day must also equal the original one, so
    /// an edit can change the hour, incidence or comment but not the day.
    /// </summary>
    private bool CanSendRequest(PlanificationRequestContainer request)
    {
        if (request.Input == null)
        {
            ShowMessage(Texts.Pages.AddClockIn.Error_NoSelectedIncidence);
            return false;
        }

        if (isEditMode)
        {
            // Only the date part is compared, so a changed hour on the same day passes.
            if (request.CurrentDay.Date != editPlanification.ToDayDate())
            {
                ShowMessage(Texts.Pages.AddClockIn.Error_EditPlanificationNotSameDateTime);
                return false;
            }
        }

        return true;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Method to close expander from controls
    /// </summary>
    public async Task CloseExpander()
    {
        await Expander.Close();
    }

    /// <summary>
    /// Method to show Dialog
    /// </summary>
    public async Task ShowDialogUser(AddPlanificationRequest request, bool isEditMode)
    {
        Dialog.Title = isEditMode ? Texts.Pages.AddClockIn.DialogUser_EditTitle : Texts.Pages.AddClockIn.DialogUser_Title;
        Dialog.ButtonText = Texts.Pages.AddClockIn.DialogUser_ButtonText;
        Dialog.Description = Texts.Pages.AddClockIn.DialogUser_Description;
        Dialog.PlanificationRequest = request;

        Dialog.IsEnabled = true;
        Dialog.IsVisible = true;

        // The dialog is made visible and enabled first so the 400 ms fade to full opacity can be
        // seen and tapped.
        await Dialog.FadeTo(1, 400);
    }
    #endregion

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // FillCalendar is async void and not awaited, so ShowMainView runs while the month is
        // still loading.
        FillCalendar();

        await Main.ShowMainView();

        if (isEditMode)
        {
            // The wait lets the page and calendar settle before the expander opens on the edited
            // day.
            await Task.Delay(400); 

            // Only DateTime is set on this DayModel, the edited request's day even when the user
            // has changed month meanwhile. IsDayOfThisMonth keeps its default, so this path does
            // not go through the check in DaySelectionChanged.
            Expander.Day = new DayModel()
            {
                DateTime = editPlanification.ToDayDate()
            };

        }

    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Only on screens shorter than 700 is the XAML row layout replaced, giving the first row a
        // 1.2 to 1 share; this runs on every size change.
        if(App.ScreenHeight < 700)
        {
            Main.RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition(){Height = new GridLength(1.2, GridUnitType.Star)},
                new RowDefinition(){Height = new GridLength(1, GridUnitType.Star)}
            };
        }
    }
}
