/*
 * Lets the signed-in user change their password. Three TextChanged handlers copy the typed text
 * into fields. Either the last entry's Completed event or the button runs ChangePasswordAsync.
 * That method checks the input locally against the stored password and sends the new one to the
 * chpwd endpoint. If no server message comes back, it stores the new password, clears
 * MustChangePassword, saves the user and pops the page. The back button goes to the login route
 * instead while MustChangePassword is still set.
 */
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;

namespace ZalteDor.Pages.Views;

public partial class ChangePasswordPage : BasePageNoVm
{
    /// <summary>
    /// Filled only by the TextChanged handlers, so each stays null until its entry is typed in;
    /// CanChangePassword treats null as empty.
    /// </summary>
    string oldPassword, newPassword, newPasswordRepeat;

    public ChangePasswordPage()
    {
        InitializeComponent();

        // For managers, IsManager is set and the send button gets its own colours.
        if (Settings.User.IsManager)
        {
            IsManager = true;
            SendButton.BackgroundColor = Color.FromRgba("#FCD558");
            SendButton.TextColor = Colors.DimGray;
        }
    }

    async Task ChangePasswordAsync()
    {
        // Guards against a second run while a request is still pending, since both the button and
        // the Completed event call this. Because the flag is set before the try, the finally block
        // always clears it.
        if (IsLoading) return;
        IsLoading = true;

        try
        {
            StartLoading(ChangePassText.Loading_Generic);

            // Returning here still passes through finally, so the loading indicator is stopped.
            if (!CanChangePassword()) return;

            var networkService = ServicesHelpers.Current.GetService<INetworkService>()!;
            var dic = new Dictionary<string, string>()
            {
                {"clave", newPassword },
            };
            // For manager users the request also carries asUser=True.
            if (Settings.User.IsManager) dic.Add("asUser", "True");

            var response = await networkService.Get<ChangePasswordResponse, Dictionary<string, string>>(dic, Endpoints.chpwd, false);

            // Any non-empty msg counts as a failure and is shown. A null response or an empty msg
            // is treated as success.
            if (!string.IsNullOrEmpty(response?.msg))
            {
                ShowMessage(response.msg);
                return;
            }

            // The stored password is replaced only after the server has accepted the change, so
            // later checks compare against the new one.
            Settings.User.Pass = newPassword;
            Settings.User.MustChangePassword = false;
            await SaveService.SaveUserAsync(Settings.User);
            await ShowMessageAsync(ChangePassText.ChangedPassword);

            await Navigation.PopAsync(false);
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

    bool CanChangePassword()
    {
        // Checks run in order: connectivity, empty fields, old password match, new differs from
        // old, repeat matches. Only the first failing check shows its message.
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            ShowMessage(ChangePassText.Error_DeviceOffline);
            return false;
        }

        if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword) || string.IsNullOrEmpty(newPasswordRepeat))
        {
            ShowMessage(ChangePassText.Error_AllFieldsNotFilled);
            return false;
        }

        // The comparison is ordinal and case-sensitive, against the password kept in Settings
        // rather than on the server.
        if (!Settings.User.Pass.Equals(oldPassword))
        {
            ShowMessage(ChangePassText.Error_OldPasswordNotCorrect);
            return false;
        }

        // For example, with a stored password "abc", a new password "abc" is rejected here even if
        // the repeat matches.
        if (Settings.User.Pass.Equals(newPassword))
        {
            ShowMessage(ChangePassText.Error_SameOldAndNew);
            return false;
        }

        if (!newPassword.Equals(newPasswordRepeat))
        {
            ShowMessage(ChangePassText.Error_NewAndRepeatAreDifferent);
            return false;
        }
        return true;
    }

    void UnfocusEntries(object sender, TappedEventArgs e)
    {
        //unfocus and refocus
        CurrentPassEntry.IsEnabled = false;
        NewPasswordEntry.IsEnabled = false;
        RepeatNewPassEntry.IsEnabled = false;
        CurrentPassEntry.IsEnabled = true;
        NewPasswordEntry.IsEnabled = true;
        RepeatNewPassEntry.IsEnabled = true;
    }

    void CurrentPassEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        oldPassword = e.NewTextValue;
        // The show/hide icon appears only while the entry has text.
        ShowCurrentPassIcon.IsVisible = !string.IsNullOrEmpty(oldPassword);
    }

    void NewPasswordEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        newPassword = e.NewTextValue;
        ShowNewPassIcon.IsVisible = !string.IsNullOrEmpty(newPassword);
    }

    void RepeatNewPassEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        newPasswordRepeat = e.NewTextValue;
        ShowRepeatnewPassIcon.IsVisible = !string.IsNullOrEmpty(newPasswordRepeat);
    }

    void ShowCurrentPassword_Tapped(object sender, TappedEventArgs e)
    {
        // Flips masking, and the icon glyph follows the new state.
        CurrentPassEntry.IsPassword = !CurrentPassEntry.IsPassword;
        ShowCurrentPassIcon.Text = CurrentPassEntry.IsPassword ? "\uf06e" : "\uf070";
    }

    void ShowNewPassword_Tapped(object sender, TappedEventArgs e)
    {
        NewPasswordEntry.IsPassword = !NewPasswordEntry.IsPassword;
        ShowNewPassIcon.Text = NewPasswordEntry.IsPassword ? "\uf06e" : "\uf070";
    }

    void ShowRepeatNewPassword_Tapped(object sender, TappedEventArgs e)
    {
        RepeatNewPassEntry.IsPassword = !RepeatNewPassEntry.IsPassword;
        ShowRepeatnewPassIcon.Text = RepeatNewPassEntry.IsPassword ? "\uf06e" : "\uf070";
    }

    /// <summary>
    /// Completed moves focus along the entries; the last one submits.
    /// </summary>
    void CurrentPassEntry_Completed(object sender, EventArgs e)
    {
        NewPasswordEntry.Focus();
    }

    void NewPasswordEntry_Completed(object sender, EventArgs e)
    {
        RepeatNewPassEntry.Focus();
    }

    /// <summary>
    /// This is async void because it is an event handler; ChangePasswordAsync catches and shows its
    /// own exceptions.
    /// </summary>
    async void RepeatNewPassEntry_Completed(object sender, EventArgs e)
    {
        await ChangePasswordAsync();
    }

    async void ChangePasswordButton_Clicked(object sender, EventArgs e)
    {
        await ChangePasswordAsync();
    }

    /// <summary>
    /// Hides the tab bar through the shell, then runs the base logic and Main.ShowMainView.
    /// </summary>
    protected override async void OnAppearing()
    {
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);
        base.OnAppearing();
        await Main.ShowMainView();
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true suppresses default back handling in both branches.
        if (Settings.User.MustChangePassword)
            Shell.Current.GoToAsync("//LoginPage", false);
        else
            Navigation.PopAsync(false);
        return true;
    }
}
