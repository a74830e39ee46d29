/*
 * Shows a documents collection either as a single-column list or as a three-column grid, starting
 * from the stored "DocumentsViewType" preference. FlipViews fades the collection out, calls the
 * view model's RefreshView, swaps the layout while the collection is hidden, then fades it back
 * in. OnAppearing hides the tab bar, subscribes once to IsError changes to set the error view, and
 * calls ShowMainView on MainGrid. OnDisappearing resets MainGrid to hidden.
 */
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Pages.ViewModels.Workers;
using ZalteDor.Pages.Views.Base;

namespace ZalteDor.Pages.Views.WorkerPages;

public partial class DocumentsPage : BasePage<DocumentsViewModel>
{
	/// <summary>
	/// Set on first appearance so that later appearances don't attach a second PropertyChanged
	/// handler.
	/// </summary>
	private bool loaded;
	public DocumentsPage()
	{
        InitializeComponent();

        // An unset preference gives false, which selects the list layout.
        bool isGrid = Preferences.Get("DocumentsViewType", false);
        DocumentsCollectionView.ItemsLayout = !isGrid
            ? new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 5
            }
            : new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                Span = 3,
                HorizontalItemSpacing = 10,
                VerticalItemSpacing = 10
            };
    }

	public async Task OpenViews() { await ActionsMenu.Open(); }
	public async Task CloseViews() { await ActionsMenu.Close(); }

	public async Task FlipViews(bool isGrid)
	{
		// Swapping the layout while the collection is faded out and invisible keeps the change out
		// of view.
		await DocumentsCollectionView.FadeTo(0, 200);
        await Task.Delay(20);

        DocumentsCollectionView.IsVisible = false;
		ViewModel.RefreshView();

        DocumentsCollectionView.ItemsLayout = !isGrid
        ? new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
        {
            ItemSpacing = 5
        }
        : new GridItemsLayout(ItemsLayoutOrientation.Vertical)
        {
            Span = 3,
            HorizontalItemSpacing = 10,
            VerticalItemSpacing = 10
        };

        DocumentsCollectionView.IsVisible = true;
        await Task.Delay(10);

        await DocumentsCollectionView.FadeTo(1, 200);
    }
    public void ShowEmptyView(bool show)
    {
        EmptyView.IsVisible = show;
        DocumentsCollectionView.IsVisible = !show;
    }
    public async Task GoBack()
	{
        await ViewModel.NavigateBack();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);

        if (!loaded)
        {
            loaded = true;
            ViewModel.PropertyChanged += async (sender, e) =>
            {
                if (e.PropertyName == nameof(ViewModel.IsError))
                    await SetErrorView(ViewModel.IsError, null, MainGrid);
            };
        }

        await MainGrid.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Leaves MainGrid hidden and transparent for the next OnAppearing.
        MainGrid.IsVisible = false;
        MainGrid.Opacity = 0;
    }
    protected override bool OnBackButtonPressed()
    {
        // Returning true stops the default back handling, and the navigation is started without
        // being awaited.
        _ = ViewModel.NavigateBack();
        return true;
    }
}
