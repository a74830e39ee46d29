using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Pages.ViewModels.Home;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services.Speech;

namespace ZalteDor.Pages.Views;

/// <summary>
/// The worker's dashboard: cards, today's ring, last clock, next planification, counters and the week.
/// </summary>
public partial class HomePage : BasePage<HomeViewModel>
{
    public HomePage()
    {
        InitializeComponent();
    }

    public async void ShowHomeStack() => await MainStack.ShowMainView();

    public async void NavigateToLogin() => await Shell.Current.GoToAsync("//LoginPage", false);

    /// <summary>
    /// Shows what the voice assistant heard.
    /// </summary>
    public void SetTextMethod(string text)
    {
        SpeechLabel.Text = text;
        SpeechLabel.IsVisible = !string.IsNullOrEmpty(text);
    }

    public void SetFastClock(bool enabled)
    {
        Preferences.Set(Settings.FastClockEnabled, enabled);
        FastClockButton.IsVisible = enabled && !Settings.User.CannotClock;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        ((ITabBarView)Shell.Current).SetTabBarVisibility(true);
        // Yesterday's anomalies go to the banner once the view model has found them.
        ViewModel.PropertyChanged -= ShowAnomalies;
        ViewModel.PropertyChanged += ShowAnomalies;
        ShowAnomalies(ViewModel, new(nameof(HomeViewModel.HasAnomalies)));
        SpeechService.Set(this);
        SetFastClock(Preferences.Get(Settings.FastClockEnabled, false));
    }

    void ShowAnomalies(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(HomeViewModel.HasAnomalies) && ViewModel.HasAnomalies)
            AnomaliesView.Anomalies = ViewModel.YesterdayAnomalies;
    }

    protected override bool OnBackButtonPressed()
    {
        CloseApp();
        return true;
    }
}
