/*
 * Builds the app's page shell in code, with one ShellContent per route added to Items, and mirrors
 * the custom tab bar's API. App.IsAutoLogin decides whether the home page or the login page is
 * created right away and placed first, while every other page is built from a DataTemplate only
 * when its route is first visited. On the page container's first size change, the safe-area insets
 * become margins for both the page container and the tab bar. A tab-bar page change is turned into
 * absolute Shell navigation using the route strings registered here.
 */
using ZalteDor.Helpers.Extensions;
using ZalteDor.Pages.ViewControls;
using ZalteDor.Pages.Views;
using ZalteDor.Pages.Views.HomePages;
using ZalteDor.Interfaces;
using SimpleToolkit.SimpleShell;
using ZalteDor.Pages.Views.MyTeam;
using ZalteDor.Pages.Views.RequestsPages;
using ZalteDor.Pages.Views.WorkerPages;
using Microsoft.Maui.Controls.PlatformConfiguration;
using ZalteDor.Helpers.ShellTabBar;

namespace ZalteDor
{

    public partial class AppShell : SimpleShell, ITabBarView
    {
        public bool IsTabBarVisible => tabBarView.IsVisible;

        /// <summary>
        /// Set on the first SizeChanged, so the inset margins are computed only once per shell
        /// instance.
        /// </summary>
        private bool oneTime;
        public AppShell()
        {
            InitializeComponent();
            
            ShellContent loginPage = new ShellContent() { Route = "LoginPage" };
            ShellContent homePage = new ShellContent() { Route = "HomePage" };

            // The page that will be shown first gets a live instance, and the other one is only a
            // template, built if the user navigates to it.
            if (App.IsAutoLogin)
            {
                homePage.Content = new HomePage();
                loginPage.ContentTemplate = new DataTemplate(typeof(LoginPage));
            }
            else
            {
                loginPage.Content = new LoginPage();
                homePage.ContentTemplate = new DataTemplate(typeof(HomePage));
            }

            // Each Route string must equal e.CurrentPage.ToString() for the matching tab-bar page,
            // because TabBarViewCurrentPageChanged navigates by that string.
            ShellContent profilePage = new ShellContent() { Route = "ProfilePage", ContentTemplate = new DataTemplate(typeof(ProfilePage)) };
            ShellContent settingsPage = new ShellContent() { Route = "SettingsPage", ContentTemplate = new DataTemplate(typeof(SettingsPage)) };
            ShellContent clocksPage = new ShellContent() { Route = "ClocksPage", ContentTemplate = new DataTemplate(typeof(ClocksPage)) };
            ShellContent calendarPage = new ShellContent() { Route = "CalendarPage", ContentTemplate = new DataTemplate(typeof(CalendarPage)) };
            ShellContent calendarYearPage = new ShellContent() { Route = "CalendarPageYear", ContentTemplate = new DataTemplate(typeof(CalendarPageYear)) };
            ShellContent virtualCardPage = new ShellContent() { Route = "VirtualCardPage", ContentTemplate = new DataTemplate(typeof(VirtualCardPage)) };
            ShellContent qrCodeCardPage = new ShellContent() { Route = "QrCodeCardPage", ContentTemplate = new DataTemplate(typeof(QrCodeCardPage)) };
            ShellContent requestsPage = new ShellContent() { Route = "RequestsPage", ContentTemplate = new DataTemplate(typeof(RequestsPage)) };
            ShellContent documentsPage = new ShellContent() { Route = "DocumentsPage", ContentTemplate = new DataTemplate(typeof(DocumentsPage)) };

            ShellContent myTeamPage = new ShellContent() { Route = "MyTeamHomePage", ContentTemplate = new DataTemplate(typeof(MyTeamHomePage)) };
            ShellContent myTeamProfilePage = new ShellContent() { Route = "MyTeamProfilePage", ContentTemplate = new DataTemplate(typeof(MyTeamProfilePage)) };
            ShellContent myTeamSettingsPage = new ShellContent() { Route = "MyTeamSettingsPage", ContentTemplate = new DataTemplate(typeof(MyTeamSettingsPage)) };
            ShellContent workersRequestsPage = new ShellContent() { Route = "WorkersRequestsPage", ContentTemplate = new DataTemplate(typeof(WorkersRequestsPage)) };
            ShellContent workersPage = new ShellContent() { Route = "WorkersPage", ContentTemplate = new DataTemplate(typeof(WorkersPage)) };

            // Order matters here: Shell shows its first item at startup, so the eagerly created
            // page must be added first.
            if (App.IsAutoLogin)
            {
                Items.Add(homePage);
                Items.Add(loginPage);
            }
            else
            {
                Items.Add(loginPage);
                Items.Add(homePage);
            }
            Items.Add(profilePage);
            Items.Add(settingsPage);
            Items.Add(clocksPage);
            Items.Add(calendarPage);
            Items.Add(calendarYearPage);
            Items.Add(virtualCardPage);
            Items.Add(qrCodeCardPage);
            Items.Add(requestsPage);
            Items.Add(documentsPage);

            Items.Add(myTeamPage);
            Items.Add(myTeamProfilePage);
            Items.Add(myTeamSettingsPage);
            Items.Add(workersRequestsPage);
            Items.Add(workersPage);

            // Margins depend on Window and the insets it reports, so they are applied on a size
            // change rather than in the constructor.
            pageContainer.SizeChanged += PageContainerSizeChanged;
        }

        private void PageContainerSizeChanged(object sender, EventArgs e)
        {
            // Later resizes return here without recomputing, so the margins stay at their first
            // values.
            if(oneTime) { return; }
            oneTime = true;

            var insets = Window.GetSafeAreaInsets();
            // Keeps 90% of the top inset, so a top inset of 40 gives 40 - 4 = 36.
            double safeAreaHeight = insets.Top - (insets.Top / 100) * 10;
            // Bottom is zeroed so neither view is pushed up from the bottom edge, while the left
            // and right insets are kept as reported.
            insets.Bottom = 0;
            insets.Top = safeAreaHeight;
            pageContainer.Margin = insets;

            // The tab bar gets the same thickness as the page container, so the two stay aligned.
            tabBarView.Margin = insets;
        }

        /// <summary>
        /// These navigation and mode calls go to the tab bar on the caller's thread, unlike the
        /// visibility and fade methods below, which are dispatched to the main thread.
        /// </summary>
        public void NavigateToProfilePage()
        {
            tabBarView.NavigateToProfilePage();
        }
        public void NavigateToHomePage()
        {
            tabBarView.NavigateToHomePage();
        }
        public void NavigateToSettingsPage()
        {
            tabBarView.NavigateToSettingsPage();
        }
        public void SetManagerView()
        {
            tabBarView.SetManagerView();
        }
        public void SetUserView()
        {
            tabBarView.SetUserView();
        }
        public void SetTabBarVisibility(bool visible)
        {
            // Called from a background thread, the change is only queued, so IsTabBarVisible can
            // still return the old value right after this method returns.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                tabBarView.IsVisible = visible;
            });
        }
        public void HideFadeGrid()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                tabBarView.HideFadeGrid();
            });
        }
        public void ShowFadeGrid()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                tabBarView.ShowFadeGrid();
            });
        }
        private async void TabBarViewCurrentPageChanged(object sender, TabBarEventArgs e)
        {
            // The "///" prefix makes the route absolute, so Shell switches to that root item
            // instead of pushing a page onto the stack.
            await Shell.Current.GoToAsync("///" + e.CurrentPage.ToString());
        }
    }
}
