/*
 * Keeps the worker's planifications for the chosen period in fullList and shows one of two
 * filtered views of it, chosen by the two tabs. On the first visit the list comes from the cache
 * kept at login; otherwise Refresh refetches it from the server for the picked number of days.
 * Picking a row opens a details sheet and stores that plan in selected, which the document, edit
 * and delete buttons then act on. IsLoading is shared by every server action, so only one runs at
 * a time, and CloseViews hides the "+" menu and the sheet before each one.
 */
using CommunityToolkit.Maui.Extensions;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;

namespace ZalteDor.Pages.Views.RequestsPages;

/// <summary>
/// The worker's own requests: plannings (days, hours) and requests (clockings, day changes), their details and the "+" menu.
/// </summary>
public partial class RequestsPage : BasePageNoVm
{
    readonly IPlanificationService planificationService;
    /// <summary>
    /// Unfiltered result of the last load; it is null until the first load, which Filter checks
    /// for.
    /// </summary>
    List<Planification> fullList;
    /// <summary>
    /// Set by ShowDetails and read afterwards by the document, edit and delete handlers.
    /// </summary>
    Planification selected;
    bool isSolicitation;
    /// <summary>
    /// Matches the picker's starting item, 30.
    /// </summary>
    int days = 30;

    public RequestsPage()
    {
        InitializeComponent();

        planificationService = ServicesHelpers.GetService<IPlanificationService>();
        PeriodPicker.ItemsSource = new List<KeyValueModel>
        {
            new(RequestsText.Last7Days, "7"),
            new(RequestsText.Last30Days, "30"),
            new(RequestsText.Last60Days, "60"),
            new(RequestsText.Last180Days, "180"),
            new(RequestsText.Last365Days, "365")
        };
        // The cached list covers the last 30 days, so the picker starts there.
        PeriodPicker.SelectedIndex = 1;
        // Subscribed after SelectedIndex is set, so building the page does not trigger a load.
        PeriodPicker.SelectedIndexChanged += async (s, e) =>
        {
            // Item values are day counts held as text, so picking "180" fetches from 180 days
            // before now.
            days = (PeriodPicker.SelectedItem as KeyValueModel).Value.ToInt();
            await Refresh();
        };

        // Any open details sheet is closed before the menu opens.
        FirstButtonCommand = new Command(async () => { await CloseViews(); await ActionsMenu.Open(); });
        ActionsMenu.Actions =
        [
            new ActionModel { Name = RequestsText.NewPlanification, Action = new Command(async () => await OpenPage(() => new AddRequestPage())) },
            new ActionModel { Name = RequestsText.AddClocking, Action = new Command(async () =>
            {
                // Without this permission the menu closes and a message is shown instead of the
                // page.
                if (!Settings.User.CannotChangeClocks) { await OpenPage(() => new AddClockInPage()); return; }
                await ActionsMenu.Close();
                ShowMessage(RequestsText.PermissionDenied_EditClocks);
            }) },
            new ActionModel { Name = RequestsText.ChangeOfDay, Action = new Command(async () => await OpenPage(() => new ChangeTypeOfDayPage())) }
        ];
        // The plannings tab is the one selected at start.
        SetTab(false);
    }

    /// <summary>
    /// The page is created only after the menu has closed.
    /// </summary>
    async Task OpenPage(Func<Page> page)
    {
        await ActionsMenu.Close();
        await Navigation.PushAsync(page());
    }

    void Tab_Clicked(object sender, EventArgs e)
    {
        // Only the requests tab selects requests; any other sender selects plannings.
        SetTab(sender == RequestsTab);
        Filter();
    }

    void SetTab(bool solicitation)
    {
        isSolicitation = solicitation;
        var primary = (Color)Application.Current.Resources["PrimaryColor"];
        PlanificationsTab.BackgroundColor = solicitation ? Colors.White : primary;
        PlanificationsTab.TextColor = solicitation ? Colors.DimGray : Colors.White;
        RequestsTab.BackgroundColor = solicitation ? primary : Colors.White;
        RequestsTab.TextColor = solicitation ? Colors.White : Colors.DimGray;
    }

    void Filter()
    {
        // Tab taps before the first load do nothing.
        if (fullList is null) return;

        // Semicolons separate the lines of a stored comment.
        foreach (var plan in fullList)
            plan.ComentarioModified ??= plan.comentario?.Replace(";", "\n");

        // ComentarioModified is set above only while still null, so a stored "a;b" becomes two
        // lines once per plan and repeated filtering keeps it. The requests tab keeps clockings
        // and day changes; the plannings tab keeps days and hours.
        RequestsCollection.ItemsSource = planificationService.FilterPlanificationByType(fullList,
            isSolicitation ? PlanType.Clocks | PlanType.DayChange : PlanType.Days | PlanType.Hours);
    }

    async Task Refresh()
    {
        // A load already running makes this call return without fetching.
        if (IsLoading) return;
        IsLoading = true;

        try
        {
            await CloseViews();
            StartLoading(RequestsText.Requests_Loading);

            // The flag is cleared only after a successful fetch, so a failure leaves it set for
            // the next visit. The new list is then filtered for the current tab.
            fullList = await planificationService.GetPlanifications(DateTime.Now.AddDays(-days), PlanFilterRequest.All, PlanType.All, PlanUserType.Employee, 2);
            Settings.PlanificationsNeedRefresh = false;
            Filter();
        }
        catch (Exception e)
        {
            // On failure fullList keeps its previous content.
            ShowMessage(e.Message);
        }
        finally
        {
            IsLoading = false;
            StopLoading();
        }
    }

    async void RequestsCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Clearing the selection below raises this event again; the null item then stops here.
        if (RequestsCollection.SelectedItem is not Planification plan) return;

        // Cleared so that tapping the same request again opens it again.
        RequestsCollection.SelectedItem = null;
        await ShowDetails(plan);
    }

    async Task ShowDetails(Planification plan)
    {
        // Closes the menu and any sheet still open before the sheet is filled again.
        await CloseViews();
        selected = plan;

        DetailType.Text = plan.ToTypeName();
        DetailStatus.Text = plan.ToStatusIcon();
        DetailStatus.TextColor = plan.ToStatusColor();

        bool oneDay = plan.NumberDays == PlanDayDuration.OneDay;
        DetailDaysTitle.Text = oneDay ? RequestsText.Day : RequestsText.Days;
        // A multi-day plan lists one line per range. A range that starts and ends on the same day
        // shows one date; any other shows "From" start "-" "To" end. No ranges give an empty text.
        DetailDays.Text = oneDay ? $"{plan.ToDayDate():dd/MM/yyyy}" : string.Join("\n", (plan.dias ?? []).Select(d => d.IsStartEqualsEnd()
            ? $"{d.ToStartDate():dd/MM/yyyy}"
            : $"{RequestsText.From} {d.ToStartDate():dd/MM/yyyy} - {RequestsText.To} {d.ToEndDate():dd/MM/yyyy}"));

        // A day change shows the requested day type; any other all-day request its incidence.
        bool allDay = plan.DayType == PlanDayType.AllDay, isDayChange = plan.tipo == "J";
        // Incidence rows and hour rows exclude each other, chosen by whether the plan covers the
        // whole day.
        DetailIncidenceTitle.IsVisible = DetailIncidence.IsVisible = allDay;
        DetailIncidenceTitle.Text = isDayChange ? RequestsText.Expander_TypeOfDay : RequestsText.Incidence;
        DetailIncidenceName.Text = isDayChange ? plan.ToShiftName() : plan.ToInputName();
        DetailIncidenceColor.TextColor = isDayChange ? plan.ToShiftColor() : plan.ToInputColor();

        DetailHoursTitle.IsVisible = DetailHours.IsVisible = !allDay;
        DetailHoursTitle.Text = plan.HourType == PlanHourType.OneHour ? RequestsText.Hour : RequestsText.Hours;
        DetailHours.Children.Clear();
        if (!allDay)
        {
            // A one-hour plan is shown from the plan itself, a longer one from each entry of
            // horas.
            if (plan.HourType == PlanHourType.OneHour)
                DetailHours.Children.Add(new HourDescriptor(plan));
            else
                foreach (var hour in plan.horas)
                    DetailHours.Children.Add(new HourDescriptor(hour));
        }

        // The comment rows are hidden when there is no comment, using the text Filter converted.
        DetailCommentTitle.IsVisible = DetailComment.IsVisible = !string.IsNullOrEmpty(plan.ComentarioModified);
        DetailComment.Text = plan.ComentarioModified;

        // Only pending requests can be changed; days and hours are deleted and asked again, not edited.
        DetailActions.IsVisible = plan.estado == "S";
        EditButton.IsVisible = plan.tipo is "M" or "J";

        // Documents of the plan shown before are cleared, so they never appear under this one
        // while its own list loads.
        DetailDocumentsTitle.IsVisible = false;
        BindableLayout.SetItemsSource(DetailDocuments, null);

        DetailsMenu.IsVisible = true;
        // The sheet slides back from the offset CloseViews left it at, and the dark backdrop fades
        // in. Both are awaited before documents are requested, so the sheet shows first.
        await DetailsMenu.TranslateTo(0, 0, 400);
        await DetailsMenu.BackgroundColorTo(Color.FromArgb("#70000000"), 16, 200);

        await LoadDocuments(plan);
    }

    async Task LoadDocuments(Planification plan)
    {
        // Day changes carry no attachments.
        if (plan.tipo == "J") return;

        try
        {
            var request = new DocumentsRequest { id = plan.id, id_user = plan.idEmp, tipo = plan.tipo };
            // A null response gives an empty list, which keeps the documents title hidden.
            var list = (await ServicesHelpers.GetService<INetworkService>().Get<DocumentResponse, DocumentsRequest>(request, Endpoints.requestDoc))?.list ?? [];

            DetailDocumentsTitle.IsVisible = list.Count > 0;
            BindableLayout.SetItemsSource(DetailDocuments, list);
        }
        catch (Exception e)
        {
            ShowMessage(e.Message);
        }
    }

    async void SeeButton_Clicked(object sender, EventArgs e) => await UseDocument(sender, FileService.OpenFile);

    async void ShareButton_Clicked(object sender, EventArgs e) => await UseDocument(sender, FileService.ShareFile);

    /// <summary>
    /// Each document row's button has a DocumentContent as its binding context. That document goes
    /// to the action together with the open plan's type and employee.
    /// </summary>
    async Task UseDocument(object sender, Func<DocumentContent, string, int, Task> action)
    {
        if (IsLoading) return;
        IsLoading = true;

        try
        {
            StartLoading(RequestsText.Expander_LoadingText);
            await action((sender as View).BindingContext as DocumentContent, selected.tipo, selected.idEmp);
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

    async void EditButton_Clicked(object sender, EventArgs e)
    {
        await CloseViews();
        // EditButton is shown only for "M" and "J", so any type other than "M" here opens the day
        // change page.
        await Navigation.PushAsync(selected.tipo == "M" ? new AddClockInPage(selected) : new ChangeTypeOfDayPage(selected));
    }

    async void DeleteButton_Clicked(object sender, EventArgs e)
    {
        // Nothing happens while another action is loading or when the worker cancels.
        if (IsLoading || !await DisplayAlert(RequestsText.Delete_PopupTitle, RequestsText.Delete_PopupDialog, "Ok", "Cancel"))
            return;

        bool deleted = false;
        IsLoading = true;

        try
        {
            await CloseViews();
            StartLoading(RequestsText.Delete_LoadingText);

            deleted = await planificationService.DeletePlanification(selected);
            if (deleted) ShowMessage(RequestsText.Delete_SuccessDelete);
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

        // Refresh runs only after the finally block has cleared IsLoading; called inside the try,
        // its own guard would stop it at once.
        if (deleted) await Refresh();
    }

    async void CloseDetails_Tapped(object sender, TappedEventArgs e) => await CloseViews();

    public async Task CloseViews()
    {
        await ActionsMenu.Close();

        // The sheet is animated out only when it is shown; the menu above is closed either way.
        if (!DetailsMenu.IsVisible) return;

        await DetailsMenu.BackgroundColorTo(Colors.Transparent, 16, 100);
        // Sliding 1200 down leaves the sheet off screen, the offset ShowDetails animates back
        // from.
        await DetailsMenu.TranslateTo(0, 1200, 200, Easing.SinInOut);
        DetailsMenu.IsVisible = false;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);

        // The first visit shows the list loaded at login; a logout or a request sent since then reloads it.
        if (!isLoaded && !Settings.UserHasDoLogoutPlanifications && !Settings.PlanificationsNeedRefresh && Settings.All_Planifications != null)
        {
            // First visit with a usable cache: the list is shown without a server call.
            fullList = Settings.All_Planifications;
            Filter();
        }
        else if (!isLoaded || Settings.UserHasDoLogoutPlanifications || Settings.PlanificationsNeedRefresh)
        {
            // The logout flag is cleared before loading, while Refresh clears the refresh flag
            // itself and only on success. Later visits with neither flag set keep the list as it
            // is.
            Settings.UserHasDoLogoutPlanifications = false;
            await Refresh();
        }
        isLoaded = true;

        await Main.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Hidden and transparent so the next OnAppearing can fade it in again.
        Main.IsVisible = false;
        Main.Opacity = 0;
    }
}
