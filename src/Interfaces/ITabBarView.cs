/*
 * Controls the tab bar: its visibility, moves to the profile, home and settings pages, switching
 * between manager and user layouts, and a fade overlay.
 */
namespace ZalteDor.Interfaces;

public interface ITabBarView
{
    bool IsTabBarVisible { get; }

    void SetTabBarVisibility(bool visible);

    void NavigateToProfilePage();

    void NavigateToHomePage();

    void NavigateToSettingsPage();

    void SetManagerView();

    void SetUserView();

    void HideFadeGrid();

    void ShowFadeGrid();
}
