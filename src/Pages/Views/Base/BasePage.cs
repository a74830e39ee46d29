/*
 * Generic base page that, on its first appearance, resolves its view model from the service
 * container, binds it, gives it the page and the Shell navigation, and passes it the constructor
 * parameter through OnNavigatedTo. Later appearances call the view model's OnAppearing instead,
 * and disappearing is forwarded too. The back button is always consumed, sending some top-level
 * pages to the home route and popping the stack otherwise.
 */
using CommunityToolkit.Mvvm.Messaging;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ViewModels;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.Views;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Pages.Views.RequestsPages;

namespace ZalteDor.Pages.Views.Base;

public class BasePage<TViewModel> : BaseContentPage where TViewModel : BaseViewModel
{
    protected bool isLoaded;
    protected TViewModel ViewModel { get; set; }
    protected object ViewModelParameters { get; set; }

    public BasePage()
    {

    }

    public BasePage(object initParameters)
    { 
        this.ViewModelParameters = initParameters;
    }

    public async void CloseApp()
    {
        // On iOS nothing happens; elsewhere the app quits only after the user confirms.
        if (DeviceInfo.Platform == DevicePlatform.iOS) return;

        if (await DisplayAlert("Close", ZalteDor.Resources.Texts.Pages.LoginText.Exit, "Ok", "Cancel"))
        {
            Application.Current?.Quit();
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The wiring happens once per page instance; until then ViewModel is null, which is why
        // OnDisappearing uses a null check.
        if (!isLoaded)
        {
            isLoaded = true;
            ViewModel = ServicesHelpers.GetService<TViewModel>();
            BindingContext = ViewModel;
            ViewModel.Page = this;
            ViewModel.Navigation = Shell.Current.Navigation;
            ViewModel.OnNavigatedTo(this.ViewModelParameters);
        }
        else
        {
            ViewModel.OnAppearing();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        ViewModel?.OnDisappearing();
    }
    protected override bool OnBackButtonPressed()
    {
        // Since && binds tighter than ||, CalendarPage and ClocksPage go home only for
        // non-managers, while RequestsPage and VirtualCardPage always do.
        if (!Settings.IsManager && this is CalendarPage || !Settings.IsManager && this is ClocksPage  || this is RequestsPage || this is VirtualCardPage)
        {
            Shell.Current.GoToAsync("//HomePage", false);
        }
        
        else
        {
            Navigation.PopAsync(true);
        }
        
        // Returning true stops the platform's default back handling.
        return true;
    }
}
