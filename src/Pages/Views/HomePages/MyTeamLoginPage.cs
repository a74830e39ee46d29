/*
 * Collects a manager's host, user and password through entries bound to one UserModel, then checks
 * them with the login service in Verify. Only on success does it restore the worker's session and
 * save the manager's details, with the password in SecureStorage and the rest in Preferences,
 * before closing the page. The IsLoading flag keeps a second tap from starting another check while
 * one is running.
 */
using ZalteDor.Helpers;
using ZalteDor.Models;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.Views.HomePages;

/// <summary>
/// Links a manager account to the logged-in worker: once the server accepts it, its credentials
/// are kept in Preferences and the team card shows on Home.
/// </summary>
public class MyTeamLoginPage : BasePageNoVm
{
    /// <summary>
    /// This is the binding context of the form, so the entries write straight into it and Verify
    /// sends it as typed.
    /// </summary>
    private readonly UserModel manager = new();

    public MyTeamLoginPage()
    {
        PageTitle = HomeText.Settings_MyTeamLogin;
        HasBackButton = true;
        // The host starts as the worker's own and can be edited.
        manager.Host = Settings.User.Host;

        var button = new Button { Text = LoginText.MyTeamAccess_Button, Background = Color.FromArgb("#127AEB"), HeightRequest = 45 };
        button.Clicked += async (_, _) => await Verify();

        ContentGrid.Add(new VerticalStackLayout
        {
            Padding = new Thickness(25, 20),
            Spacing = 15,
            BindingContext = manager,
            Children =
            {
                new Label { Text = LoginText.MyTeamAccess_Description, Style = (Style)Application.Current.Resources["Label_VerySmall"] },
                Field("Host", nameof(UserModel.Host), false),
                Field("User", nameof(UserModel.User), false),
                Field("Password", nameof(UserModel.Pass), true),
                button
            }
        });
    }

    private static Entry Field(string placeholder, string path, bool isPassword)
    {
        var entry = new Entry { Placeholder = placeholder, IsPassword = isPassword };
        entry.SetBinding(Entry.TextProperty, path);
        return entry;
    }

    private async Task Verify()
    {
        // A second tap while a check is running does nothing.
        if (IsLoading) return;
        IsLoading = true;
        try
        {
            StartLoading(LoginText.MyTeamAccess_Loading);
            // Trailing spaces typed after the host are removed before it is sent or saved.
            manager.Host = manager.Host?.TrimEnd();
            if (!await ServicesHelpers.GetService<ILoginService>().ValidateManager(manager))
            {
                ShowMessage(LoginText.MyTeamAccess_VerifyDenied);
                // The finally block still stops the loading indicator and clears IsLoading on this
                // early return.
                return;
            }
            // The check logged in as the manager; the worker's session is restored.
            await ServicesHelpers.GetService<INetworkService>().TryLogin();

            // Nothing is saved until the server has accepted the account and the worker's login
            // has been tried again.
            Preferences.Set(SettingsManager.MANAGER_HOST, manager.Host);
            Preferences.Set(SettingsManager.MANAGER_USER, manager.User);
            await SecureStorage.SetAsync(SettingsManager.MANAGER_PASS, manager.Pass);
            // The worker's own user is stored next to the manager's account, tying the link to the
            // worker who made it.
            Preferences.Set(SettingsManager.MANAGER_VINCULATED_USER, Settings.User.User);
            Preferences.Set(SettingsManager.HAVEUSER_MYTEAM_ENABLE, true);
            // This is the same flag OrderButtonsPage raises after a reorder, set here because the
            // team card now joins the home cards.
            Settings.IsChangeFrameOrder = true;

            ShowMessage(LoginText.MyTeamAccess_VerifySuccess);
            await Navigation.PopAsync(false);
        }
        finally
        {
            StopLoading();
            IsLoading = false;
        }
    }
}
