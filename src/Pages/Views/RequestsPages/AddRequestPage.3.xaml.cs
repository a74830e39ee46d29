using CommunityToolkit.Mvvm.Messaging;
using ZalteDor.Interfaces.Navigation;
using ZalteDor.Models.NavigationQueries;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Pages.Interfaces;
using ZalteDor.Pages.NavigationQueries;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Pages.Views.Base;
using ZalteDor.ViewModels;

namespace ZalteDor.Pages.Views.RequestsPages;

public partial class AddRequestPage : BasePage<AddRequestViewModel>
{
	public AddRequestPage(IViewModelWithNavigation viewModel, INavigationService navigationService) : base(viewModel, navigationService)
	{
		// Builds the controls declared in the XAML; without this call the page is empty and
		// StatusStack stays null.
		InitializeComponent();
	}
}
