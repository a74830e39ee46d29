using CommunityToolkit.Maui.Core.Extensions;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Pages.Views.Base;


namespace ZalteDor.Pages.Views.RequestsPages;

public partial class AddRequestPage : BasePage<AddRequestViewModel>
{
}
