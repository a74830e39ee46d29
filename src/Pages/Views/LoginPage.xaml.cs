/*
 * Code-behind for a login page that switches between a manager look and a regular user look. The
 * constructor reads stored preferences to hide the user-type switch when the SE flag is set, and
 * to restore the manager look when the last login was a manager; that flag also goes to
 * ViewModelParameters. Tapping the switch flips ViewModel.IsManager, repaints the page through
 * SetView, loads the matching data and tells the shell tab bar which view to show. OnSizeAllocated
 * compacts the layout on short screens.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using ZalteDor.Interfaces;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Helpers;
using ZalteDor.Pages.ViewModels;

namespace ZalteDor.Pages.Views;

public partial class LoginPage : BasePage<LoginViewModel>
{
    public LoginPage()
    {
        InitializeComponent();
        if (!App.IsAutoLogin)
        {
            Behaviors.Add(new StatusBarBehavior
            {
                StatusBarColor = Colors.White,
                StatusBarStyle = StatusBarStyle.DarkContent
            });
        }
        // Both checks touch named elements, so they must run after InitializeComponent has created
        // them.
        CheckSEVersion();
        CheckManager();
    }

    private void AutoLogin_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // The checkbox value is stored in the view model and persisted under "Saved", so it is
        // still there on the next launch.
        var check = e.Value;
        ViewModel.Saved = check;
        Preferences.Set("Saved", check);
    }

    private void UnfocusEntries(object sender, TappedEventArgs e)
    {
        // Turning every entry off and back on takes keyboard focus away from whichever one had it
        // when the background is tapped.
        HostEntry.IsEnabled = false;
        UserEntry.IsEnabled = false;
        PassEntry.IsEnabled = false;

        HostEntry.IsEnabled = true;
        UserEntry.IsEnabled = true;
        PassEntry.IsEnabled = true;
    }

    private void ShowPasswordIcon_Tapped(object? sender, TappedEventArgs e)
    {
        PassEntry.IsPassword = !PassEntry.IsPassword;
        // The glyph follows the new IsPassword value, so each tap swaps both the masking and the
        // icon.
        ShowPassIcon.Text = PassEntry.IsPassword ? "\uF06E" : "\uF070";
    }

    private async void LoginUserType_Tapped(object? sender, TappedEventArgs e)
    {
        ViewModel.IsManager = !ViewModel.IsManager;
        SetView(ViewModel.IsManager);

        if (ViewModel.IsManager)
        {
            SetView(true);
            // LoadManager runs synchronously, while LoadUser is awaited, so the user tab view is
            // set only after the user data has loaded.
            ViewModel.LoadManager();
            (Shell.Current as ITabBarView)!.SetManagerView();
        }
        else
        {
            SetView(false);
            await ViewModel.LoadUser();
            (Shell.Current as ITabBarView)!.SetUserView();
        }
    }

    private void PassEntry_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // The reveal icon shows only while the entry has text; null or empty text hides it.
        if (!string.IsNullOrEmpty(e.NewTextValue))
        {
            ShowPassIcon.IsVisible = true;
        }
        else
        {
            ShowPassIcon.IsVisible = false;
        }
    }

    private void CheckSEVersion()
    {
        // The flag is kept in Settings for the rest of the app; when it is true the switch
        // container is hidden, so the user type cannot be toggled.
        Settings.IsSEVersion = Preferences.Get("IsSEVersion", false);
        if (Settings.IsSEVersion)
        {
            SwitchFrameContainer.IsVisible = false;
        }
    }

    private void CheckManager()
    {
        var isManagerLastLogin = Preferences.Get("IsManagerLastLogin", false);

        if (Preferences.Get("HasManagerDoLogin", false))
        {
            AutoLoginLabel.Text = LoginText.AutoLoginText;
        }

        if (isManagerLastLogin)
        {
            SetView(true);
        }

        // This is set whether or not the manager view was restored, so false means the user mode.
        ViewModelParameters = isManagerLastLogin;
    }

    public void SetView(bool isManager)
    {
        // With true the page gets "myTeam", main colour #FCD558 and End alignment, which puts the
        // knob on the right; with false it gets "zalteDor", #127AEB and Start.
        var user = isManager ? "myTeam" : "zalteDor";
        var mainColour = isManager ? "#FCD558" : "#127AEB";
        var secondaryColour = isManager ? "#FEEAAC" : "#A9CBEE";
        var logo = isManager ? "logo_manager.png" : "logo_zaltedor.png";
        var alignment = isManager ? LayoutOptions.End : LayoutOptions.Start;

        TypeUserLabel.Text = user;
        SwitchFrameContainer.Background = Color.FromRgba(secondaryColour);
        SwitchFrame.Background = Color.FromRgba(mainColour);
        SwitchFrame.HorizontalOptions = alignment;
        CheckboxAutoLogin.Color = Color.FromRgba(mainColour);
        LogoImage.Source = logo;
        LongPath.Stroke = new SolidColorBrush(Color.FromArgb(mainColour));
        LongPath.Fill = new SolidColorBrush(Color.FromArgb(mainColour));
        LoginButton.Background = Color.FromRgba(mainColour);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        (Shell.Current as ITabBarView)!.SetTabBarVisibility(false);
        // The tab bar stays hidden on this page, but its manager view is reapplied from the stored
        // last-login flag each time the page appears.
        if (Preferences.Get("IsManagerLastLogin", false))
        {
            (Shell.Current as ITabBarView)!.SetManagerView();
        }
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the back press as handled after the app is closed.
        CloseApp();
        return true;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if (App.ScreenWith > 430)
        {
            LongPath.Shadow.Radius = 4;
            LongPath.Shadow.Offset = new Point(-10, 6);
        }

        // A height of 550 takes this branch and keeps the 40 logo; the return stops the under-700
        // branch from changing it to 60 with a 20 margin.
        if (App.ScreenHeight < 580)
        {
            MainGrid.RowDefinitions =
            [
                new RowDefinition { Height = new GridLength(0.35, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
            ];
            GridEntries.RowSpacing = 0;
            LoginTitleLabel.Margin = new Thickness(5, 0);
            BiometricsGrid.Margin = 0;
            LogoImage.HeightRequest = 40;
            LoginButton.HeightRequest = 35;
            SwitchFrameContainer.Margin = new Thickness(25, 5);
            return;
        }

        if (App.ScreenHeight < 700)
        {
            MainGrid.RowDefinitions =
            [
                new RowDefinition { Height = new GridLength(0.35, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
            ];
            GridEntries.RowSpacing = 0;
            LoginTitleLabel.Margin = new Thickness(5, 0);
            BiometricsGrid.Margin = 0;
            LogoImage.HeightRequest = 60;
            LoginButton.HeightRequest = 35;
            SwitchFrameContainer.Margin = new Thickness(25, 20);
        }
    }
}
