/*
 * Drives the login screen for both a regular user and a manager. OnNavigatedTo reads a bool
 * parameter to pick the mode, loads stored credentials (from SQLite for a user, from SaveService
 * for a manager) and may log in automatically. Login guards with IsBusy, shows a loading overlay
 * on Page, can require a biometric check, trims the host and then hands off to LoginUser or
 * LoginManager. Each of those calls the login service, stops on failure or when the password must
 * change, syncs data, records the role in Settings and navigates to its home route.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalteDor.Helpers;
using ZalteDor.Models;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.Views;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;
using System;
using System.Threading.Tasks;
using ZalteDor.Services;
using System.ComponentModel.DataAnnotations;

namespace ZalteDor.Pages.ViewModels;

public partial class LoginViewModel : BaseViewModel
{
    private readonly INetworkService networkService;
    private readonly ILoginService loginService;

    /// <summary>
    /// Bound to the entries; it is replaced by a new instance rather than edited, so assigning it
    /// raises a change notification for the whole form.
    /// </summary>
    [ObservableProperty] UserModel user;
    /// <summary>
    /// Mirrors the "Saved" preference: when true the stored name and password are filled in and
    /// OnNavigatedTo may log in by itself.
    /// </summary>
    [ObservableProperty] bool saved;
    [ObservableProperty] string biometricColour;
    [ObservableProperty] bool isBiometricsEnabled;

    /// <summary>
    /// Set from the navigation parameter in OnNavigatedTo; it chooses the service call, the kind of
    /// sync and the home route used by Login.
    /// </summary>
    public bool IsManager { get; set; }

    public LoginViewModel(INetworkService networkService, ILoginService loginService)
    {
        this.networkService = networkService;
        this.loginService = loginService;
        User = new UserModel();
    }

    [RelayCommand]
    static void FocusNextEntry(Entry entry)
    {
        entry.Focus();
    }

    /// <summary>
    /// Turning biometrics on or off itself needs a successful biometric check; a failed or
    /// cancelled check leaves the setting and colour unchanged.
    /// </summary>
    [RelayCommand]
    private async Task SetBiometric()
    {
        var success = await BiometricService.AuthenticateAsync();
        if (!success) return;

        IsBiometricsEnabled = !IsBiometricsEnabled;
        BiometricColour = IsBiometricsEnabled ? "#008000" : "#656565";

        // Stored so that OnNavigatedTo and OnAppearing restore the same state and colour next
        // time.
        Preferences.Set("BiometricsEnabled", IsBiometricsEnabled);
    }

    [RelayCommand]
    private async Task Login()
    {
        // A second tap while a login is running returns at once; the finally block clears the flag
        // however the attempt ends.
        if (IsBusy) return;
        IsBusy = true;

        try
        {
            Page.StartLoading(Resources.Texts.Pages.LoginText.LoadingText_Login);

            if (IsBiometricsEnabled)
            {
                Page.UpdateLoadingText(Resources.Texts.Pages.LoginText.LoadingText_Biometrics);
                var success = await BiometricService.AuthenticateAsync();
                // Returning here still runs finally, so the overlay closes and IsBusy is reset,
                // with no message shown.
                if (!success) return;
            }

            // Only trailing whitespace is removed; a null host stays null.
            User.Host = User.Host?.TrimEnd();

            if (IsManager)
            {
                await LoginManager();
            }
            else
            {
                await LoginUser();
            }
        }
        catch (Exception ex)
        {
            // Any exception from the service, sync or navigation ends up here as a message, and
            // the user stays on this page.
            BasePage<BaseViewModel>.ShowMessage(ex.Message);
        }
        finally
        {
            Page.StopLoading();
            IsBusy = false;
        }
    }

    private async Task LoginUser()
    {
        // A false result ends the flow quietly; the loading overlay is closed by Login's finally
        // block.
        if (!await loginService.LoginUser(User, true)) return;
        // The check reads Settings.User right after the login call; when a change is required the
        // sync and home navigation are skipped.
        if (await NeedNewPassword()) return;

        Page.UpdateLoadingText(Resources.Texts.Pages.LoginText.LoadingText_Sync);
        await SyncService.Sync();

        // The role is recorded only after the sync has finished and before the home route is
        // opened.
        Settings.SetUser();

        await Shell.Current.GoToAsync("//HomePage", false);
        App.CanIOSNavigate = true;
    }

    private async Task LoginManager()
    {
        if (!await loginService.LoginManager(User)) return;
        if (await NeedNewPassword()) return;

        Page.UpdateLoadingText(Resources.Texts.Pages.LoginText.LoadingText_Sync);
        // The workers' sync is started on the thread pool without being awaited, so it runs
        // alongside the manager's own Sync(true) and can still be running after navigation.
        Task.Run(SyncService.SyncWorkers);
        await SyncService.Sync(true);

        Settings.SetManager();
        await Shell.Current.GoToAsync("//MyTeamHomePage", false);
        App.CanIOSNavigate = true;
    }

    private async Task<bool> NeedNewPassword()
    {
        if (!Settings.User.MustChangePassword) return false;

        await Navigation.PushAsync(new ChangePasswordPage(), false);
        return true;
    }

    public async Task LoadUser()
    {
        // The first stored UserModel is treated as the last logged-in user; with none the form is
        // reset to a blank model.
        var userLogged = await SqliteService.GetFirstOrDefaultAsync<UserModel>();

        if (userLogged == null)
        {
            User = new();
            return;
        }

        // The host is always restored, while name and password are filled in only when the
        // preference is true and otherwise set to empty strings.
        var saved = Preferences.Get("Saved", false);

        User = new UserModel()
        {
            Host = userLogged.Host,
            User = saved ? userLogged.User : string.Empty,
            Pass = saved ? userLogged.Pass : string.Empty
        };
        Saved = saved;
    }

    public void LoadManager()
    {
        var manager = SaveService.GetManager();

        // With no stored manager, User and Saved keep their current values.
        if (manager == null) return;

        var saved = Preferences.Get("Saved", false);

        User = new UserModel()
        {
            Host = manager.Host,
            User = saved ? manager.User : string.Empty,
            Pass = saved ? manager.Pass : string.Empty
        };
        Saved = saved;
    }

    public override async void OnNavigatedTo(object parameters)
    {
        base.OnNavigatedTo(parameters);

        IsBiometricsEnabled = Preferences.Get("BiometricsEnabled", false);
        BiometricColour = IsBiometricsEnabled ? "#008000" : "#656565";

        // Unboxing requires a bool; a null or other type of parameter throws here.
        IsManager = (bool)parameters;
        if (IsManager)
        {
            LoadManager();
        }
        else
        {
            await LoadUser();
        }

        // Automatic login happens only when the manager-login flag is not set, credentials are
        // saved and the app has not finished initializing.
        if (Preferences.Get("HasManagerDoLogin", false) is false && Saved && App.IsInitialized is false) await Login();
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        IsBiometricsEnabled = Preferences.Get("BiometricsEnabled", false);
        BiometricColour = IsBiometricsEnabled ? "#008000" : "#656565";

        // After a logout, User is swapped for a copy with the same values so the bound entries are
        // notified and show them again.
        if (Settings.UserHasDoLogoutLogin || SettingsManager.UserHasDoLogoutManager)
        {
            User = new UserModel
            {
                Host = User.Host,
                Pass = User.Pass,
                User = User.User
            };
        }
    }
}
