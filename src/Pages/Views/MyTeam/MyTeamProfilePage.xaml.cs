/*
 * Shows the signed-in user's name, host and first letter, filled at construction and refilled on
 * appearing only when the logout flag in Settings is set. Disappearing hides Main and zeroes its
 * opacity, so each appearance reveals it again.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;

namespace ZalteDor.Pages.Views.MyTeam;

public partial class MyTeamProfilePage
{
    public MyTeamProfilePage()
    {
        InitializeComponent();
        // When Settings.User is null, the labels keep their values from the markup.
        Refresh();
    }
    #region Methods

    private void Refresh()
    {
        var user = Settings.User;
        if (user is null)
            return;

        this.Name.Text = user.Name;
        this.HostLabel.Text = user.Host;
        // An empty name leaves the initial empty.
        this.NameInitial.Text = string.IsNullOrEmpty(user.Name) ? string.Empty : user.Name[0].ToString();
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (Settings.UserHasDoLogoutProfile)
        {
	        Refresh();
	        // The flag is cleared after refreshing, so later appearances skip the reload until it
	        // is set again.
	        Settings.UserHasDoLogoutProfile = false;
	    }
            
	    await Main.ShowMainView();

    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Main.IsVisible = false;
        Main.Opacity = 0;
    }
    // Back button always goes to the home page
    protected override bool OnBackButtonPressed()
    {
        ((ITabBarView)Shell.Current).NavigateToHomePage();

        // Returning true marks the press as handled, so the default back navigation does not also
        // run.
        return true;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // For example, a height of 650 skips this branch and only sets the row spacing to 5, while
        // 800 returns with no change.
        if (App.ScreenHeight < 580.0)
        {
            NameInitial.FontSize = 16.0;
            DetailTitle.Margin = new Thickness(0, 4.0, 0.0, 7.0);
            DetailsGrid.RowSpacing = 5.0;
        }
        else
        {
            if (!(App.ScreenHeight < 700.0))
                return;

            DetailsGrid.RowSpacing = 5.0;
        }
    }
    #endregion
}
