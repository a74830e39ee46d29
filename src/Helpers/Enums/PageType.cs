/*
 * Names the profile, settings and home pages, each in a plain and a MyTeam form.
 */
namespace ZalteDor.Helpers.Enums;

public enum PageType
{
    ProfilePage,
    SettingsPage,
    HomePage,
    MyTeamProfilePage,
    MyTeamSettingsPage,
    MyTeamHomePage
}
