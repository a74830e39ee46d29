using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Models.Http.Request;

namespace ZalteDor.Pages.Views.RequestsPages;

/// <summary>
/// This is the page where a Employeed is able to add a new request.
/// </summary>
public partial class AddRequestPage : BasePage<AddRequestViewModel>{
    private bool loaded;

    /// <summary>
    /// Initialize the page.
    /// </summary>
    public AddRequestPage(){
        InitializeComponent();
        ((ITabBarView)Shell.Current).SetTabBarVisibility(false);
        BindableLayout.SetItemTemplate(HoursList, new DataTemplate(() => new HourElementTemplate().LoadDataTemplate()));
        DocumentsView.ItemTemplate = CreateDocumentTemplate();
    }

    /// <summary>
    /// Method to show the dialog to the user.
    /// </summary>
    /// <param name="request"> The request to confirm </param>
    /// <returns>Nothing</returns>
    public async Task ShowDialogUser(AddPlanificationRequest request){
        // Scrolls to the top first, because the confirmation dialog sits at the top of the page
        // and would otherwise fade in out of view.
        await MainScroll.ScrollToAsync(0, 0, true);
        // Disabled while the dialog is open so the request cannot be sent a second time; this
        // method never re-enables it.
        Button.IsEnabled = false;
        Dialog.Title = ZalteDor.Resources.Texts.Pages.AddRequest.DialogUser_Title;
        Dialog.ButtonText = ZalteDor.Resources.Texts.Pages.AddRequest.DialogUser_ButtonText;
        Dialog.Description = ZalteDor.Resources.Texts.Pages.AddRequest.DialogUser_Description;
        Dialog.PlanificationRequest = request;
        Dialog.IsEnabled = true;
        Dialog.IsVisible = true;
        await Dialog.FadeTo(1, 400);
    }

    /// <summary>
    /// Every time the page appears, we show the main view.
    /// </summary>
    protected override async void OnAppearing(){
        base.OnAppearing();

        // OnAppearing runs on every return to the page, so the flag keeps the PropertyChanged
        // handler from being attached more than once.
        if (!loaded){
            loaded = true;

            ViewModel.PropertyChanged += 
                async (sender, e) =>
                {
                    // Only MonthLoaded changes drive the calendar fade; other property changes are
                    // ignored.
                    if (e.PropertyName == nameof(ViewModel.MonthLoaded)){
                        await CalendarDays.FadeView(ViewModel.MonthLoaded);
                    }
                };
        }

        await Main.ShowMainView();
    }
}
