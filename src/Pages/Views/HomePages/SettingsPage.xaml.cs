/*
 * Code-behind for the settings screen: each tappable row has its own handler that plays a tap
 * effect and then navigates, toggles a stored preference or opens an external page or dialog.
 * Several handlers share the inherited IsLoading flag so that a repeated tap is ignored while the
 * first is still running. The fast-clock switch is loaded once in the constructor, while the
 * biometrics switch and the fast-clock row's visibility are refreshed on every appearance. Logout
 * marks many shared Settings flags and clears cached lists before routing to the login page.
 */
using CommunityToolkit.Maui.ApplicationModel;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Pages.ContentViews.Dialogs;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services;
using Plugin.Maui.AppRating;

namespace ZalteDor.Pages.Views.HomePages;

public partial class SettingsPage : BasePageNoVm
{
    public SettingsPage()
    {
        InitializeComponent();
        // VersionTracking gives the installed app version, so the label always matches the running
        // build.
        VersionLabel.Text = $"App v. {VersionTracking.CurrentVersion}";
        // Read only at construction; the FastClock handler keeps the switch and the stored value
        // in step afterwards.
        FastClockSwitch.IsToggled = Preferences.Get("FastClockEnabled", false);
    }
    private async void GoToProfile(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC", false);
        ((ITabBarView)Shell.Current).NavigateToProfilePage();
    }

    private async void EnterMyTeam(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC", false);
        await Navigation.PushAsync(new MyTeamLoginPage(), false);
    }

    private async void ChangePassword(object sender, TappedEventArgs e)
    {
        // Ignores a second tap until the first one has finished navigating or showing its message.
        if (IsLoading)
        {
            return;
        }

        IsLoading = true;
        await sender.TapEffect("#ECECEC", false);
        // Users without the change-password permission get an error message instead of the page.
        if (Settings.User.CanChangePassword)
        {
            await Navigation.PushAsync(new ChangePasswordPage(), false);
        }
        else
        {
            ShowMessage(ZalteDor.Resources.Texts.Errors.ErrorText.Permissions_ChangePasswordDenied);
        }
        IsLoading = false;
    }

    private async void ChangeButtonsOrder(object sender, TappedEventArgs e)
    {
        if (IsLoading)
        {
            return;
        }

        IsLoading = true;
        await sender.TapEffect("#ECECEC", false);
        await Navigation.PushAsync(new OrderButtonsPage(), false);
        IsLoading = false;
    }

    private async void Logout(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC", false);
        ((ITabBarView)Shell.Current).NavigateToHomePage();
        // The short delays let the tab switch and the loading overlay render before the session
        // state is reset.
        await Task.Delay(50);
        StartLoading(ZalteDor.Resources.Texts.Pages.HomeText.Settings_Disconectiong);
        await Task.Delay(300);
        StopLoading();
        // Each flag marks one screen as needing a reset after logout.
        Settings.UserHasDoLogoutLogin = true;
        Settings.UserHasDoLogoutHome = true;
        Settings.UserHasDoLogoutProfile = true;
        Settings.UserHasDoLogoutClocks = true;
        Settings.UserHasDoLogoutCalendar = true;
        Settings.UserHasDoLogoutCalendarYear = true;
        Settings.UserHasDoLogoutPlanifications = true;
        Settings.DocumentsNeedRefresh = true;
        // Cached lists are emptied so the next user's data is loaded fresh.
        Settings.CountersList.Clear();
        Settings.InputsList.Clear();
        Settings.ShiftsList.Clear();
        Settings.GeofencesList.Clear();
        // The leading double slash makes this an absolute Shell route, replacing the current
        // navigation stack with the login page.
        await Shell.Current.GoToAsync("//LoginPage");
    }

    private async void OpenInfoSettings(object sender, TappedEventArgs e)
    {
        if (IsLoading)
        {
            return;
        }
        IsLoading = true;
        await sender.TapEffect("#ECECEC", false);

        AppInfo.ShowSettingsUI();
        IsLoading = false;
    }

    private async void SetBiometrics(object sender, TappedEventArgs e)
    {
        try
        {
            // The switch and the stored preference change only after a successful biometric check;
            // any exception is swallowed.
            if (!await BiometricService.AuthenticateAsync())
            {
                return;
            }

            UseBiometry.IsToggled = !UseBiometry.IsToggled;
            Preferences.Set("BiometricsEnabled", UseBiometry.IsToggled);
        }
        catch
        {
        }
    }

    private void FastClock(object sender, TappedEventArgs e)
    {
        // No authentication is needed here, unlike the biometrics toggle.
        FastClockSwitch.IsToggled = !FastClockSwitch.IsToggled;
        Preferences.Set("FastClockEnabled", FastClockSwitch.IsToggled);
    }

    private async void Help(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC", false);
        string url = "https://www.vendor.example/es/politica-de-privacidad";
        try
        {
            // The overlay is cleared in finally whether the browser opens or an error message is
            // shown.
            StartLoading("Loading..");
            await Browser.Default.OpenAsync(url);
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
        finally
        {
            StopLoading();
        }
    }

    private async void AboutUs(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC", false);
        string url = "https://www.vendor.example/es/empresa";
        try
        {
            StartLoading("Loading..");
            await Browser.Default.OpenAsync(url);
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
        finally
        {
            StopLoading();
        }
    }

    private async void RateApp(object sender, TappedEventArgs e)
    {
        try
        {
            await sender.TapEffect("#ECECEC", false);
            // The rating service is resolved from the service helper on each tap rather than kept
            // in a field.
            IAppRating appRating = ServicesHelpers.GetService<IAppRating>();
            await appRating.PerformInAppRateAsync(false);
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
    }

    private async void ShowNews(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC", false);
        // Scrolls to the top so the dialog added to MainGrid shows in view.
        await Main.ScrollToAsync(0, 0, true);
        WhatsNewDialog whatsNewDialog = new WhatsNewDialog();
        MainGrid.Children.Add(whatsNewDialog);
        // Fades the new dialog to full opacity over 300 ms.
        await whatsNewDialog.FadeTo(1, 300);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        (Shell.Current as ITabBarView).SetTabBarVisibility(true);
        // Re-read on each appearance because the toggle is not loaded in the constructor.
        UseBiometry.IsToggled = Preferences.Get("BiometricsEnabled", false);
        // Hides the fast-clock row for users flagged as unable to clock.
        FastClockInOption.IsVisible = !Settings.User.CannotClock;
        await MainGrid.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Resets the grid to hidden and transparent so that ShowMainView starts from the same
        // state on the next appearance.
        MainGrid.IsVisible = false;
        MainGrid.Opacity = 0;
    }

    protected override bool OnBackButtonPressed()
    {
        ((ITabBarView)Shell.Current).NavigateToHomePage();
        // Returning true consumes the back press, so Back goes to the home tab instead of leaving
        // the page.
        return true;
    }
}
