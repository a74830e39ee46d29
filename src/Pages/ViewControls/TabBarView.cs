/*
 * Keeps the bar's state in one place: the current page set (worker or manager), the selected slot
 * and a GraphicsView whose drawable marks that slot with a circle. The three buttons sit in a
 * three-column grid layered over the GraphicsView. Every selection goes through Select, whether
 * tapped or asked for through the Navigate methods; Select moves the circle and raises the event
 * with the page of that slot. Switching views swaps the page set and the drawable but keeps the
 * selected slot.
 */
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.ShellTabBar;
using ZalteDor.Interfaces;

namespace ZalteDor.Pages.ViewControls;

/// <summary>
/// The shell's bottom bar: profile, home and settings tabs of the worker or of the manager's team,
/// drawn with TabBarViewDrawable; a tab raises CurrentPageSelectionChanged with its page.
/// </summary>
public class TabBarView : ContentView, ITabBarView
{
    /// <summary>
    /// Both arrays are read by slot index, so positions 0, 1 and 2 must stay profile, home and
    /// settings in each, in step with Icons.
    /// </summary>
    private static readonly PageType[] UserPages = { PageType.ProfilePage, PageType.HomePage, PageType.SettingsPage };
    private static readonly PageType[] ManagerPages = { PageType.MyTeamProfilePage, PageType.MyTeamHomePage, PageType.MyTeamSettingsPage };
    private static readonly string[] Icons = { "\uF007", "\uF015", "\uF013" };

    private readonly GraphicsView graphicsView = new();
    private readonly Grid fadeGrid = new() { ColumnDefinitions = new ColumnDefinitionCollection(new(GridLength.Star), new(GridLength.Star), new(GridLength.Star)) };
    private readonly Button[] tabs = new Button[3];
    private PageType[] pages = UserPages;
    /// <summary>
    /// Slot 1, home, is the selected slot at start.
    /// </summary>
    private int selected = 1;

    public event EventHandler<TabBarEventArgs> CurrentPageSelectionChanged;

    public bool IsTabBarVisible => IsVisible;

    public TabBarView()
    {
        HeightRequest = 70;
        for (int i = 0; i < tabs.Length; i++)
        {
            // A copy is made per iteration. A lambda capturing i directly would see its final
            // value, 3, and index past the arrays.
            int index = i;
            tabs[i] = new Button { Text = Icons[i], FontFamily = "FontIcons", FontSize = 21, BackgroundColor = Colors.Transparent, TextColor = Colors.White };
            tabs[i].Clicked += (_, _) => Select(index);
            fadeGrid.Add(tabs[i], i);
        }
        SetPages(UserPages, "#127AEB");
        // The width is only known after layout and changes with it, so the circle is placed again
        // on every size change.
        graphicsView.SizeChanged += (_, _) => MoveCircle();
        Content = new Grid { Children = { graphicsView, fadeGrid } };
    }

    private void SetPages(PageType[] pageTypes, string color)
    {
        pages = pageTypes;
        for (int i = 0; i < tabs.Length; i++)
        {
            SemanticProperties.SetDescription(tabs[i], pages[i].ToString());
        }
        // A new drawable replaces the old one, so the circle position is set on it again right
        // after.
        graphicsView.Drawable = new TabBarViewDrawable(20, 32, Color.FromArgb(color));
        MoveCircle();
    }

    /// <summary>
    /// The circle sits in the middle of the selected third. With a width of 360 and slot 1, x is
    /// 360 × 3 / 6 = 180; slot 0 gives 60 and slot 2 gives 300.
    /// </summary>
    private void MoveCircle()
    {
        ((TabBarViewDrawable)graphicsView.Drawable).CircleCenter = new PointF((float)(graphicsView.Width * (2 * selected + 1) / 6), 20);
        graphicsView.Invalidate();
    }

    private void Select(int index)
    {
        selected = index;
        MoveCircle();
        // The event fires even when the slot was already the selected one.
        CurrentPageSelectionChanged?.Invoke(this, new TabBarEventArgs(pages[index]));
    }

    public void SetTabBarVisibility(bool visible) => IsVisible = visible;

    public void NavigateToProfilePage() => Select(0);

    public void NavigateToHomePage() => Select(1);

    public void NavigateToSettingsPage() => Select(2);

    public void SetManagerView() => SetPages(ManagerPages, "#FCD558");

    public void SetUserView() => SetPages(UserPages, "#127AEB");

    /// <summary>
    /// While a page loads the tabs fade out and take no taps.
    /// </summary>
    public void HideFadeGrid()
    {
        // Input is blocked at the start of the fade, not only once the grid is invisible.
        fadeGrid.InputTransparent = true;
        fadeGrid.FadeTo(0, 100);
    }

    public void ShowFadeGrid()
    {
        fadeGrid.InputTransparent = false;
        fadeGrid.FadeTo(1, 100);
    }
}
