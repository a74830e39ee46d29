using CommunityToolkit.Mvvm.ComponentModel;
using ZalteDor.Pages.Views.Base;

namespace ZalteDor.Pages.ViewModels.Base;

/// <summary>
/// Base of every page view model: BasePage sets Page and Navigation, then forwards its lifecycle.
/// </summary>
public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty] bool isBusy;
    [ObservableProperty] bool isError;

    public BaseContentPage Page { get; set; }
    public INavigation Navigation { get; set; }

    public virtual void OnNavigatedTo(object parameters) { }
    public virtual void OnAppearing() { }
    public virtual void OnDisappearing() { }
}
