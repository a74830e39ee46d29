/*
 * Code-behind for a page that lists workers for the current team filter and shows the tapped
 * worker in an expander. OnAppearing reads the filter from SettingsManager, sets the title and
 * decides whether to reload. Refresh either fetches workers from the employees endpoint or reuses
 * SettingsManager.Workers, storing them in fullWorkersList. FilterWorkers then narrows that list
 * by the name typed in the search entry.
 */
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using Newtonsoft.Json;

namespace ZalteDor.Pages.Views.MyTeam;

public partial class WorkersPage
{
    /// <summary>
    /// Empty sequence used to blank the list while a different filter is being loaded.
    /// </summary>
    readonly IEnumerable<WorkerModel> workerModels = [];

    readonly INetworkService? networkService;

    string filterWorker = null!;
    /// <summary>
    /// Filter seen on the previous appearance; OnAppearing compares it with the current one to
    /// detect a change.
    /// </summary>
    string oldFilterWorker;

    string workerName = string.Empty;

    List<WorkerModel> fullWorkersList = [];

    #region Constructors

    public WorkersPage()
    {
        InitializeComponent();

        WorkerExpander.SetInstance(this);

        networkService = ServicesHelpers.Current.GetService<INetworkService>();
        oldFilterWorker = SettingsManager.CurrentWorkerFilter;
    }

    #endregion Constructors

    #region Events

    /// <summary>
    /// Clears the pull-to-refresh spinner at once, because Refresh shows its own loading indicator.
    /// </summary>
    void RefreshView_Refreshing(object sender, EventArgs e)
    {
        (sender as RefreshView).IsRefreshing = false;
        Refresh();
    }

    void WorkersFilterEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        workerName = e.NewTextValue;
        FilterWorkers();
    }

    void SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (WorkersCollection.SelectedItem is WorkerModel selectedWorker)
        {
            WorkerExpander.SetWorker(selectedWorker);
        }
    }

    #endregion Events

    #region Methods

    async void Refresh()
    {
        // Skips overlapping reloads from pull-to-refresh and OnAppearing.
        if (IsLoading) return;

        IsLoading = true;

        try
        {
            await WorkerExpander.Close(false);

            StartLoading(MyTeamTexts.Loading_Workers);

            // The cached workers are reused only for the "All" filter and only when the cache is
            // not empty; any other filter goes to the server.
            if (SettingsManager.Workers.Count == 0 || filterWorker != "All")
            {
                // At most one flag is true, e.g. "Remote" sets only remoteWorking; "All" sets
                // none.
                WorkerResponse response = await networkService!.Get<WorkerResponse, WorkerRequest>(new()
                {
                    id_user = Settings.User.Id_User.ToInt(),
                    filter = new()
                    {
                        working = filterWorker.Equals("Working"),
                        presential = filterWorker.Equals("Presentials"),
                        remoteWorking = filterWorker.Equals("Remote"),
						justifiedAbsence = filterWorker.Equals("JustifiedAbsence"),
						noJustifiedAbsence = filterWorker.Equals("NoJustifiedAbsence"),
                        futureAbsences = filterWorker.Equals("FutureAbsences")
					}
                }, Endpoints.employees);

                List<object>? workers = response.resultado!.ToList();

                fullWorkersList.Clear();

                foreach (var item in workers)
                {
                    // Each result item is turned back into JSON text and deserialized into a
                    // WorkerModel.
                    fullWorkersList.Add(JsonConvert.DeserializeObject<WorkerModel>(item.ToString()!)!);
                }
            }
            else
                fullWorkersList = SettingsManager.Workers.ToList();

            FilterWorkers();
        }
        catch (Exception ex)
        {
            BaseContentPage.ShowMessage(ex.Message);
        }
        finally
        {
            IsLoading = false;
            StopLoading();
        }
    }

    public void FilterWorkers()
    {
        // Case-insensitive substring match on Name; an empty search text keeps every worker.
        WorkersCollection.ItemsSource = fullWorkersList.Where(x => x.Name.Contains(workerName, StringComparison.CurrentCultureIgnoreCase));
    }

    public void ResetWorker()
    {
        WorkersCollection.SelectedItem = null;
    }

    #endregion Methods

    #region Override

    protected override async void OnAppearing()
    {
        (Shell.Current as Interfaces.ITabBarView)!.SetTabBarVisibility(false);

        base.OnAppearing();

        filterWorker = SettingsManager.CurrentWorkerFilter;

        PageTitle = filterWorker switch
        {
            "Working" => MyTeamTexts.Home_WorkersWork,
            "Presentials" => MyTeamTexts.Home_WorkersCompany,
            "Remote" => MyTeamTexts.Home_WorkersHome,
            "JustifiedAbsence" => MyTeamTexts.Home_JustifiedWorkers,
            "NoJustifiedAbsence" => MyTeamTexts.Home_NoJustifyWorkers,
            "FutureAbsences" => MyTeamTexts.Home_NewAusentias,
            _ => MyTeamTexts.Workers_Title
        };

        // The first appearance always loads. Later ones reload only when the filter changed or
        // NeedRefreshWorkers was set.
        if (!isLoaded)
        {
            isLoaded = true;
            Refresh();
        }
        else if (oldFilterWorker != filterWorker)
        {
            WorkersCollection.ItemsSource = workerModels;
            WorkerExpander.Close(true);
            Refresh();
        }
        else if (SettingsManager.NeedRefreshWorkers)
        {
            WorkerExpander.Close(true);
            Refresh();
        }

        // Records the filter and clears the refresh flag so that returning to the page without
        // changes does not reload.
        oldFilterWorker = filterWorker;
        SettingsManager.NeedRefreshWorkers = false;

        await Main.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Hides the main view so that ShowMainView can reveal it again on the next appearance.
        Main.IsVisible = false;
        Main.Opacity = 0;
    }

    #endregion Override
}
