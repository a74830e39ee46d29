using CommunityToolkit.Maui.Core.Extensions;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Pages.Views.Base;
using ZalteDor.ViewModel.Requests;


namespace ZalteDor.Pages.Views.RequestsPages;

public partial class AddRequestPage : BasePage<AddRequestViewModel>
{
}
