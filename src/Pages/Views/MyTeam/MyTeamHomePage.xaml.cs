using System.Windows.Input;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.ContentViews.Expanders;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Speech;

namespace ZalteDor.Pages.Views.MyTeam;

public partial class MyTeamHomePage
{
    private bool isLoading, hasRefresh;

    public ICommand GetWhoIsInCommand { get; set; }
    public ICommand GoToWorkersCommand { get; set; }
    public ICommand GoToRequestsCommand { get; set; }
    public ICommand GoToAllWorkersCommand { get; set; }
    public DashboardResult Dashboard { get; private set; } = new();
    
    private WorkerExpander workerExpander;
    
    public MyTeamHomePage()
    {
        InitializeComponent();
        
        RefreshText.Text = $"{MyTeamTexts.Home_RefreshLabel} {DateTime.Now:HH:mm}";
        
        GetWhoIsInCommand = new Command<View>(async view =>
        {
            await view.ClickEffect(0.95);
            await GetWhoIsIn();
        });
        
        GoToWorkersCommand = new Command<string>(async value =>
        {
            if (isLoading)
                return;
            
            isLoading = true;
            await Task.Delay(50);
            
            SettingsManager.CurrentWorkerFilter = value;
            await Shell.Current.GoToAsync("//WorkersPage", false);
            
            isLoading = false;
        });
        
        GoToRequestsCommand = new Command<View>(async view =>
        {
            if (isLoading)
                return;
            
            isLoading = true;
            
            await view.ClickEffect(0.975);
            await Shell.Current.GoToAsync("//WorkersRequestsPage", false);
            
            isLoading = false;
        });
        
        GoToAllWorkersCommand = new Command<View>(async view =>
        {
            if (isLoading)
                return;
            
            isLoading = true;
            
            await view.ClickEffect(0.975);
            SettingsManager.CurrentWorkerFilter = "All";
            await Shell.Current.GoToAsync("//WorkersPage", false);
            
            isLoading = false;
        });
        
        BindingContext = this;
    }
    
    #region Methods
    
    /// <summary>
    /// Loads the team's counts from the dashboard and the number of requests waiting for an answer.
    /// </summary>
    private async Task GetWhoIsIn()
    {
        try
        {
            if (isLoading)
                return;
            
            isLoading = true;
            StartLoading(MyTeamTexts.Loading_WhoIsIn);
            var response = await ServicesHelpers.GetService<INetworkService>().Get<DashboardResponse, IdUserRequest>(
                new IdUserRequest(Settings.User.Id_User, true), Endpoints.dashboard);

            if (response != null)
            {
                Dashboard = response.resultado;
                OnPropertyChanged(nameof(Dashboard));
                RefreshText.Text = $"{MyTeamTexts.Home_RefreshLabel} {DateTime.Now:HH:mm}";
            }

            // The pending requests, as the pending page lists them.
            var pending = await ServicesHelpers.GetService<IPlanificationService>().GetPlanifications(DateTime.Now.AddYears(-1),
                PlanFilterRequest.Pending, PlanType.All, PlanUserType.Manager, 1);
            SettingsManager.PendingPlanifications = pending.Count;
            PendingPlanificationLabel.Text = $"{MyTeamTexts.Home_PendingNotifications}: {pending.Count}";
            PendingPlanificationBorder.IsVisible = pending.Count > 0;
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
        finally
        {
            isLoading = false;
            StopLoading();
        }
    }
    
    public async void CloseApp()
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
            return;
        
        if (await DisplayAlert("Close", LoginText.Exit, "Ok", "Cancel"))
            Application.Current?.Quit();
    }
    
    public void SetTextMethod(string text)
    {
        RefreshText.Text = text;
    }
    
    public async void ShowWorkerExpander(WorkerModel worker)
    {
        if (workerExpander == null)
        {
            workerExpander = new WorkerExpander
            {
                TranslationY = 1200,
                IsVisible = false
            };
            
            workerExpander.SetMargin();
            
            workerExpander.IsSpeechService = true;
            ContentGrid.Add(workerExpander);
        }
        
        #if IOS
        workerExpander.IsVisible = true;
        workerExpander.Opacity = 1;
        #endif
        
        await Task.Delay(50);
        workerExpander.SetWorker(worker);
    }
    
    #endregion
    
    #region Events

    private async void GoToPendingPlanifications(object sender, TappedEventArgs e)
    {
        if (isLoading)
            return;
        
        isLoading = true;

        await sender.ClickEffect(0.975);
        await Navigation.PushAsync(new WorkersRequestsPage(true), false);
        
        isLoading = false;
    }
    
    #endregion
    
    #region Overrides

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        ((ITabBarView)Shell.Current).SetTabBarVisibility(!SettingsManager.IsManagerSimpleAccess);
        SpeechService.Set(this);
        
        HasBackButton = SettingsManager.IsManagerSimpleAccess;
        
        if (SettingsManager.NeedRefreshPendingPlanification || SettingsManager.UserHasDoLogoutManager)
        {
            SettingsManager.NeedRefreshPendingPlanification = false;
            SettingsManager.UserHasDoLogoutManager = false;
            hasRefresh = false;
        }
        
        await MainGrid.ShowMainView();
        
        if (!hasRefresh)
        {
            hasRefresh = true;
            await GetWhoIsIn();
        }
        
        if (Settings.CountersList == null || Settings.CountersList.Count == 0)
            await DisplayAlert(MyTeamTexts.NoValuesAllert_Title, MyTeamTexts.NoValuesAller_Description, "Ok");
    }
    
    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        MainGrid.IsVisible = false;
        MainGrid.Opacity = 0;
    }

    protected override bool OnBackButtonPressed()
    {
        CloseApp();
        return true;
    }
    
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if (App.ScreenWith > 430)
        {
            PendingPlanificationBorder.Shadow.Radius = 7;
            PendingPlanificationBorder.Shadow.Offset = new(3, 3);
            PendingPlanificationBorder.Shadow.Opacity = 0.7f;
        }
    }
    
    #endregion

    /// <summary>
    /// The team's voice assistant: a worker's name opens that worker (SpeechService.Set(this) on appearing).
    /// </summary>
    private async void VoiceAssistant_Clicked(object sender, EventArgs e) => await SpeechService.ListenAndroidAsync();
}
