/*
 * Shows the signed-in user's profile: the user's name, host, ID card and initial, a list of
 * permission tiles built from the user's flags, and an edition label. Refresh reads Settings.User
 * once when the page is built. OnAppearing runs Refresh again only while
 * Settings.UserHasDoLogoutProfile is set, then clears that flag. OnAppearing also awaits
 * Main.ShowMainView, and OnDisappearing hides Main again.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.Views.HomePages;

public partial class ProfilePage : BasePageNoVm
{
    public ProfilePage()
    {
        InitializeComponent();
        Refresh();
    }
    async void NavigateToSignPage(object sender, EventArgs e)
    {
        // IsLoading stays true while the push is awaited, so a second tap during navigation
        // returns here.
        if(IsLoading)
            return;
        IsLoading = true;
        await Navigation.PushAsync(new SignPage());
        IsLoading = false;
    }
    void Refresh()
    {
        var user = Settings.User;
        // With no stored user, the labels and tiles keep their previous contents.
        if (user == null)
            return;
        NameLabel.Text = user.Name;
        HostLabel.Text = user.Host;
        IdCardLabel.Text = user.IdCard;
        // Only the first character is used, so "Ana" gives "A". A null or empty name gives an
        // empty string rather than failing on the index.
        NameInitialsLabel.Text = string.IsNullOrEmpty(user.Name) ? string.Empty : user.Name[0].ToString();
        SetUserPermission(user);
        VersionLabel.Text = Settings.IsSEVersion ? "netTime one SE" : "netTime one";
        SignButton.IsVisible = !Settings.IsSEVersion;
    }
    void SetUserPermission(UserModel user)
    {
        List<IconValueModel> collection = new List<IconValueModel>();
        if (user.MustClockWhitBiometics)
            collection.Add(new IconValueModel("\uF577", HomeText.Profile_Permissions_Biometric, "#A4EBC3"));
        if (!user.CannotSeeCalendar)
            collection.Add(new IconValueModel("\uF073", HomeText.Profile_Permissions_Calendar, "#FDD6E5"));
        if (user.CanChangePassword)
            collection.Add(new IconValueModel("\uF023", HomeText.Profile_Permissions_ChangePassword, "#B4EBEE"));
        if (!user.CannotClock)
            collection.Add(new IconValueModel("\uF017", HomeText.Profile_Permissions_Clocks, "#FFD5E0"));
        if (!user.CannotSeeClocks)
            collection.Add(new IconValueModel("\uF03A", HomeText.Profile_Permissions_ViewClocks, "#FBE5B9"));
        if (user.CanMarkWhitVirtualCard)
            collection.Add(new IconValueModel("\uF09D", HomeText.Profile_Permissions_VirtualCard, "#B8DDFD"));
        if (user.HasInOut)
            collection.Add(new IconValueModel("⇄", "In / Out", "#DFDEEC"));
        if (user.HasGeofences)
            collection.Add(new IconValueModel("\uF7A2", HomeText.Profile_PermissionGeofencing, "#FFEF99"));
        // One location tile is always added. "Always" takes precedence over "if possible", and
        // "never" is the fallback.
        if (user.HasGeoAlways)
            collection.Add(new IconValueModel("\uF3C5", HomeText.Profile_Permissions_GeoAlways, "#9DEECD"));
        else if (user.HasGeoIfPossible)
            collection.Add(new IconValueModel("\uF3C5", HomeText.Profile_Permissions_GeoIfPossible, "#9DEECD"));
        else
            collection.Add(new IconValueModel("\uF3C5", HomeText.Profile_Permissions_GeoNever, "#9DEECD"));
        // The connectivity tile is also always added, so the list holds at least two tiles even
        // when every other flag is off.
        if (user.HasOffline)
            collection.Add(new IconValueModel("\uF0AC", HomeText.Profile_Permissions_Offline, "#E9BCEC"));
        else
            collection.Add(new IconValueModel("\uF0AC", HomeText.Profile_Permissions_Online, "#E9BCEC"));
        BindableLayout.SetItemsSource(PermissionsStack, collection);
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        (Shell.Current as ITabBarView).SetTabBarVisibility(true);
        if (Settings.UserHasDoLogoutProfile)
        {
            this.Refresh();
            // The flag is cleared only after the refresh, so later appearances skip the reload
            // until it is set again.
            Settings.UserHasDoLogoutProfile = false;
        }
        await Main.ShowMainView();
    }
    
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Main is reset to hidden and transparent, so it starts from that state the next time the
        // page appears.
        Main.IsVisible = false;
        Main.Opacity = 0;
    }
    protected override bool OnBackButtonPressed()
    {
        (Shell.Current as ITabBarView).NavigateToHomePage();
        // Returning true marks the back press as handled, so the default back handling does not
        // run.
        return true;
    }
}
