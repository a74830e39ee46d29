/*
 * Loads team planifications for a manager through IPlanificationService and shows them filtered by
 * kind and worker name. The parameterless constructor builds the managed view, with a date-range
 * picker starting seven days back. The constructor taking a bool always builds the pending view,
 * reaching one year back with the picker hidden. Refresh fetches into fullList, then Filter
 * derives the shown list from fullList, the isSolicitation tab and workerName without fetching
 * again. Selecting an item hands it to DetailsMenu, whose action command runs ExecuteAction on
 * selectedPlanification, updates shared counters in SettingsManager and shows Dialog, whose button
 * reloads the list.
 */
using Microsoft.Extensions.DependencyInjection;

using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.Views.MyTeam;

public partial class WorkersRequestsPage : BasePageNoVm
{
    IPlanificationService planificationService;
    readonly bool isPendingPage;
    /// <summary>
    /// Starts false, so the page opens on the planification tab (Days and Hours).
    /// </summary>
    bool isSolicitation;
    /// <summary>
    /// Start of the fetch window passed to GetPlanifications; the picker moves it back by the
    /// chosen number of days.
    /// </summary>
    DateTime currentDate;
    Planification selectedPlanification;
    /// <summary>
    /// Null until the first Refresh succeeds; a failed Refresh leaves the previous list in place.
    /// </summary>
    List<Planification> fullList;
    /// <summary>
    /// Empty means no name filtering in Filter.
    /// </summary>
    string workerName = string.Empty;

    public WorkersRequestsPage()
    {
        InitializeComponent();

        planificationService = ServicesHelpers.Current.GetService<IPlanificationService>();
        isPendingPage = false;
        currentDate = DateTime.Now.AddDays(-7);

        PageTitle = MyTeamTexts.Planifications_Title;
        DatePicker.IsVisible = true;

        // Each Value is a day count that DatePicker_SelectedIndexChanged parses with ToInt.
        DatePicker.ItemsSource = new List<KeyValueModel>
        {
            new KeyValueModel(MyTeamTexts.Last7Days, "7"),
            new KeyValueModel(MyTeamTexts.Last30Days, "30"),
            new KeyValueModel(MyTeamTexts.Last60Days, "60"),
            new KeyValueModel(MyTeamTexts.Last180Days, "180"),
            new KeyValueModel(MyTeamTexts.Last365Days, "365")
        };

        DetailsMenu.SetPageInstance(this);
        // After an action the dialog's button reloads, so handled requests drop out of the list.
        Dialog.ButtonCommand = new Command(Refresh);
        DetailsMenu.ActionCommand = new Command<string>(async (value) => await ExecuteAction(value));
    }

    public WorkersRequestsPage(bool isPending)
    {
        InitializeComponent();

        planificationService = ServicesHelpers.Current.GetService<IPlanificationService>();
        isPendingPage = true;
        currentDate = DateTime.Now.AddYears(-1);

        DatePicker.IsVisible = false;

        PageTitle = MyTeamTexts.PendingPlanification_Title;

        DetailsMenu.SetPageInstance(this);
        Dialog.ButtonCommand = new Command(Refresh);
        DetailsMenu.ActionCommand = new Command<string>(async (value) => await ExecuteAction(value));
    }

    void RefreshView_Refreshing(object sender, EventArgs e)
    {
        (sender as RefreshView).IsRefreshing = false;
        // The pull indicator is cleared at once because Refresh shows its own loading overlay, and
        // Refresh returns early if a load is already running.
        Refresh();
    }

    void WorkersFilterEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        workerName = e.NewTextValue;
        Filter();
    }

    void DatePicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Choosing "30" sets currentDate to now minus 30 days, then reloads from that date.
        currentDate = DateTime.Now.AddDays(-((sender as Picker).SelectedItem as KeyValueModel).Value.ToInt());
        Refresh();
    }

    void SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Also fires when the selection is reset to null below; the pattern check returns early
        // then, and the reset lets the same item be tapped again.
        if ((sender as CollectionView).SelectedItem is not Planification planification)
            return;

        selectedPlanification = planification;
        DetailsMenu.SetPlanification(planification);
        (sender as CollectionView).SelectedItem = null;
    }

    void SwitchRequests_Tapped(object sender, TappedEventArgs e)
    {
        // The labels are set for the tab being switched to, before the flag flips; for example,
        // while on solicitations (true) this shows the planification texts and the flag becomes
        // false.
        if (isSolicitation)
        {
            TypePlanificationLabel.Text = MyTeamTexts.Planifications_TabbedPlanifications;
            SwitchFrame.HorizontalOptions = LayoutOptions.Start;
            LegendaView.IsPlanification = true;
        }
        else
        {
            TypePlanificationLabel.Text = MyTeamTexts.Planifications_TabbedSolicitations;
            SwitchFrame.HorizontalOptions = LayoutOptions.End;
            LegendaView.IsPlanification = false;
        }

        isSolicitation = !isSolicitation;

        Filter();
    }

    async void Refresh()
    {
        // IsLoading is shared with ExecuteAction, so a reload and an action never overlap.
        if(IsLoading)
            return;

        IsLoading = true;

        try
        {
            StartLoading(MyTeamTexts.Loading_Requests);

            var filter = isPendingPage ? PlanFilterRequest.Pending : PlanFilterRequest.Managed;
            var planType = PlanType.All;
            var userType = PlanUserType.Manager;
            // The window runs from currentDate forward: one year on the pending page, two on the
            // managed page.
            var futureYears = isPendingPage ? 1 : 2;

            fullList = await planificationService.GetPlanifications(currentDate, filter, planType,
                                                                    userType, futureYears);
            
            Filter();
        }
        catch (Exception e)
        {
            ShowMessage(e.Message);
        }
        finally
        {
            IsLoading = false;
            StopLoading();
        }
    }

    public void Filter()
    {
        // Solicitations are Clocks or DayChange entries; planifications are Days or Hours entries.
        var list = isSolicitation ? planificationService.FilterPlanificationByType(fullList, PlanType.Clocks | PlanType.DayChange) :
                                    planificationService.FilterPlanificationByType(fullList, PlanType.Days | PlanType.Hours);

        // Case-insensitive substring match on the worker name, using the current culture.
        RequestsCollection.ItemsSource = !string.IsNullOrEmpty(workerName) ? 
                                                list.Where(x => x.ToWorkerName().Contains(workerName, StringComparison.CurrentCultureIgnoreCase)) :
                                                list;
    }

    async Task ExecuteAction(string action)
    {
        if(IsLoading)
            return;

        IsLoading = true;

        try
        {
            // The details menu is closed before the loading overlay and the result dialog appear.
            await CloseViews();
            StartLoading(MyTeamTexts.Loadings_SendingAction);

            // Built from selectedPlanification, which SelectionChanged set before DetailsMenu
            // offered the action.
            var request = new AddPlanificationRequest
            {
                id_user = selectedPlanification.idEmp,
                session_user = Settings.User.Id_User.ToInt(),
                accion = action,
                content = new PlanificationContent
                {
                    dia = selectedPlanification.dia,
                    hora = selectedPlanification.hora,
                    id = selectedPlanification.id,
                    tipo = selectedPlanification.tipo
                }
            };

            var result = await planificationService.CreatePlanification(request);
            // On a false result nothing is shown and the counters stay unchanged; finally still
            // clears the loading state.
            if(!result.result)
                return;

            // One fewer pending item, and a flag telling other views to reload their pending data.
            SettingsManager.PendingPlanifications--;
            SettingsManager.NeedRefreshPendingPlanification = true;

            await ShowDialogUser(selectedPlanification, selectedPlanification.tipo, action);
        }
        catch(Exception e)
        {
            ShowMessage(e.Message);
        }
        finally
        {
            IsLoading = false;
            StopLoading();
        }
    }

    public async Task CloseViews()
    {
        await DetailsMenu.Close();
    }

    public async Task ShowDialogUser(Planification planification, string type, string action)
    {
        // Types "D" and "H" are titled as planifications and any other type as a solicitation;
        // only "A" counts as accepted, and every other action reads as rejected.
        string title = (type == "D" || type == "H") ? MyTeamTexts.Dialog_Planification : MyTeamTexts.Dialog_Solicitation;
        string subtitle = action == "A" ? MyTeamTexts.Dialog_Accepted : MyTeamTexts.Dialog_Rejected;

        Dialog.Title = title + " " + subtitle;
        Dialog.ButtonText = MyTeamTexts.Dialog_Button;
        Dialog.Description = AddRequest.DialogUser_Description;
        Dialog.Planification = planification;

        Dialog.IsEnabled = true;
        Dialog.IsVisible = true;

        // The dialog becomes visible first and then fades in to full opacity over 400 ms.
        await Dialog.FadeTo(1, 400);
    }

    protected override async void OnAppearing()
    {
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);
        base.OnAppearing();

        // Set on every appearance, so shared settings reflect which mode is currently on screen.
        SettingsManager.IsPendingRequestManager = isPendingPage;

        // The first appearance always loads; later appearances reload only when
        // NeedRefreshRequests was set, and the flag is cleared before loading.
        if (!isLoaded)
        {
            SettingsManager.NeedRefreshRequests = false;
            isLoaded = true;

            Refresh();
        }
        else if(SettingsManager.NeedRefreshRequests)
        {
            SettingsManager.NeedRefreshRequests = false;
            Refresh();
        }

        await MainGrid.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Hidden and transparent on leaving, so ShowMainView in OnAppearing reveals it again on
        // return.
        MainGrid.IsVisible = false;
        MainGrid.Opacity = 0;
    }
}
