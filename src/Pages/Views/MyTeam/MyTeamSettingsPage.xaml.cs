/*
 * Code-behind for a settings tab page whose tap handlers each play a tap effect first, then
 * navigate, open a browser, rate the app, toggle biometrics or log out. Logout resets cached
 * manager data and refresh flags on SettingsManager before routing to the login page. The
 * biometrics switch is persisted in Preferences under "BiometricsEnabled" and re-read on every
 * appearance. Appearing and disappearing hide and reveal MainGrid.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Pages.ContentViews.Dialogs;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services;
using Plugin.Maui.AppRating;

namespace ZalteDor.Pages.Views.MyTeam;

public partial class MyTeamSettingsPage : BasePageNoVm
{
    public MyTeamSettingsPage()
    {
        InitializeComponent();
        // Shows the installed app version, read from MAUI's VersionTracking.
        VersionLabel.Text = "App v. " + VersionTracking.CurrentVersion;
    }

    async void GoToProfile(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");
        ((ITabBarView)Shell.Current).NavigateToProfilePage();
    }

    async void ChangePassword(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");

        // Permission check happens after the tap effect, so a denied user still sees the press
        // feedback before the message.
        if (!Settings.User.CanChangePassword)
        {
            ShowMessage(ErrorText.Permissions_ChangePasswordDenied);
            return;
        }

        await Navigation.PushAsync(new ChangePasswordPage(), false);
    }

    async void Logout(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");


        ((ITabBarView)Shell.Current).NavigateToHomePage();
        // Switches to the home tab first, then shows a short loading overlay, then clears state,
        // and only then leaves for the login route.
        await Task.Delay(50);
        StartLoading(HomeText.Settings_Disconectiong);
        await Task.Delay(500);
        StopLoading();

        // Clears cached inputs, counters, shifts and workers and raises both refresh flags, so the
        // next login reloads these lists.
        SettingsManager.UserHasDoLogoutManager = true;
        SettingsManager.ManagerInputs.Clear();
        SettingsManager.ManagerCounters.Clear();
        SettingsManager.ManagerShifts.Clear();
        SettingsManager.Workers.Clear();
        SettingsManager.NeedRefreshRequests = true;
        SettingsManager.NeedRefreshWorkers = true;

        // The absolute "//" route replaces the shell stack with the login page.
        await Shell.Current.GoToAsync("//LoginPage");
    }

    async void SetBiometrics(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");

        try
        {
            var result = await BiometricService.AuthenticateAsync();
            // The switch flips only after a successful authentication; a false result leaves both
            // the toggle and the stored preference unchanged.
            if (!result) return;

            UseBiometry.IsToggled = !UseBiometry.IsToggled;
            Preferences.Set("BiometricsEnabled", UseBiometry.IsToggled);
        }
        catch
        {
        }
    }

    async void Help(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");

        try
        {
            UpdateLoadingText("");
            await Browser.Default.OpenAsync("https://www.company.example/es/politica-de-privacidad");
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

    async void About(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");

        try
        {
            UpdateLoadingText("");
            await Browser.Default.OpenAsync("https://www.company.example/es/empresa");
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

    async void RateApp(object sender, TappedEventArgs e)
    {
        try
        { 
            await sender.TapEffect("#ECECEC");
            var rateService = ServicesHelpers.GetService<IAppRating>();
            // Passing false to PerformInAppRateAsync is the plugin's own flag; any thrown error is
            // shown to the user as its message.
            await rateService.PerformInAppRateAsync(false);
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
    }

    async void ShowNews(object sender, TappedEventArgs e)
    {
        await sender.TapEffect("#ECECEC");

        // Scrolls to the top before adding the dialog, so the overlay appears over the start of
        // the page.
        await Main.ScrollToAsync(0, 0, true);
        await Task.Delay(50);

        var view = new WhatsNewDialog();
        MainGrid.Children.Add(view);
        // The dialog is added to MainGrid and faded in to full opacity over 500 ms.
        await view.FadeTo(1d, 500);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        (Shell.Current as ITabBarView).SetTabBarVisibility(true);
        // Defaults to false, so biometrics show as off until the user enables them.
        UseBiometry.IsToggled = Preferences.Get("BiometricsEnabled", false);
        await MainGrid.ShowMainView();

    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Resets MainGrid to hidden and transparent so the next OnAppearing can reveal it again
        // through ShowMainView.
        MainGrid.IsVisible = false;
        MainGrid.Opacity = 0;
    }

    protected override bool OnBackButtonPressed()
    {
        ((ITabBarView)Shell.Current).NavigateToHomePage();
        // Returning true consumes the back press, so the page is not popped and the user goes to
        // the home tab instead.
        return true;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Runs on every size change; above 430 width the three card shadows get radius 4 and
        // offset (4,4), while at 390 they keep their XAML values.
        if (App.ScreenWith > 430)
        {
            AccountBorder.Shadow.Radius = 4;
            PrivacyBorder.Shadow.Radius = 4;
            SupportBorder.Shadow.Radius = 4;

            AccountBorder.Shadow.Offset = new Point(4, 4);
            PrivacyBorder.Shadow.Offset = new Point(4, 4);
            SupportBorder.Shadow.Offset = new Point(4, 4);
        }
    }
}
