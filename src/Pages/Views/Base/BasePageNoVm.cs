/*
 * Base page for pages without a view model, mapping the back button to a Shell route chosen by
 * page type and manager role, or popping the stack when no route applies.
 */
using SimpleToolkit.SimpleShell.Native;
using ZalteDor.Helpers;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Pages.Views.MyTeam;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.RequestsPages;

namespace ZalteDor.Pages.Views.Base;

public class BasePageNoVm : BaseContentPage
{
    protected bool isLoaded;
    public bool IsLoading { get; set; }
    public BasePageNoVm()
    {
    }

    protected override bool OnBackButtonPressed()
    {
        if (this is VirtualCardPage || this is QrCodeCardPage || this is RequestsPage)
        {
            Shell.Current.GoToAsync("//HomePage", false);
        }
        else if (this is CalendarPageYear && !Settings.IsManager)
        {
            Shell.Current.GoToAsync("//CalendarPage", false);
        }
        else if (this is WorkersRequestsPage && !SettingsManager.IsPendingRequestManager || this is WorkersPage)
        {
            Shell.Current.GoToAsync("//MyTeamHomePage", false);
        }
        else if (this is ClocksPage && !Settings.IsManager)
        {
            Shell.Current.GoToAsync("//HomePage", false);
        }
        else
        {
            Navigation.PopAsync(true);
        }

        // Every branch reports the press as handled.
        return true;
    }
}
