/*
 * Backs a folder-style document browser. It downloads the whole document list once, then shows one
 * folder at a time by filtering that list in memory against a stack of folder ids. Tapping a
 * folder pushes onto that stack and tapping a file downloads it. An unsigned PDF that has an
 * element or employee id is kept in docResponse and docContent while an action sheet offers Open
 * or Sign, and those actions use the pair and then clear it. IsBusy keeps the actions and Refresh
 * from overlapping.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.UIModels;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Pages.ViewModels.Base;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;

namespace ZalteDor.Pages.ViewModels.Workers;

public partial class DocumentsViewModel : BaseViewModel
{
    /// <summary>
    /// RefreshView replaces this collection as a whole rather than editing it, so the setter's
    /// change notification is what makes the bound list show the new folder.
    /// </summary>
    public ObservableCollection<DocumentContent> CurrentList
    {
        get => currentList;
        set
        {
            currentList = value;
            OnPropertyChanged();
        }
    }

    public bool IsRefreshing
    {
        get => isRefreshing;
        set
        {
            isRefreshing = false;
            OnPropertyChanged();
        }
    }

    public List<ActionModel> Actions { get; set; }
    public ICommand NavigateCommand { get; set; }
    public ICommand FlipCommand { get; set; }

    [ObservableProperty] string buttonImageSource;
    [ObservableProperty] string navigationPath = "Documents";

    /// <summary>
    /// Read from the "DocumentsViewType" preference at startup and flipped by FlipCommand;
    /// RefreshView copies it into each item's IsGrid.
    /// </summary>
    bool isGridView;

    /// <summary>
    /// These two lists grow and shrink together as a stack of folders. Entry 0 is the root, and its
    /// id "-1" is the Parent value that top-level items are matched against.
    /// </summary>
    readonly List<string> parentsId = ["-1"];
    readonly List<string> parentsName = ["Documents"];

    /// <summary>
    /// Holds every document from the last fetch, so moving between folders needs no network call.
    /// </summary>
    List<DocumentContent> completeList = new();
    ObservableCollection<DocumentContent> currentList = new();

    bool isRefreshing;

    /// <summary>
    /// Set by Navigate only while the Open/Sign sheet is showing for a PDF, and cleared in each
    /// action's finally block.
    /// </summary>
    DocumentContent docContent;
    DocumentResponse docResponse;
    /// <summary>
    /// Stops a second back press from running while the first is still being handled.
    /// </summary>
    bool isNavigatedBack;

    readonly INetworkService networkService;

    public DocumentsViewModel(INetworkService networkService)
    {
        this.networkService = networkService;
        
        isGridView = Preferences.Get("DocumentsViewType", false);
        ButtonImageSource = isGridView ? "\uF03A" : "\uF07B";
        // The tapped View is passed in, and its BindingContext supplies the document.
        NavigateCommand = new Command<View>(async layout => await Navigate(layout));
        FlipCommand = new Command(async () =>
        {
            isGridView = !isGridView;
            Preferences.Set("DocumentsViewType", isGridView);
            ButtonImageSource = isGridView ? "\uF03A" : "\uF07B";
            await (Page as DocumentsPage)!.FlipViews(isGridView);
        });

        Actions = new()
        {
            new ActionModel
            {
                Name = Documents.Actions_Open,
                ImageSource = "openfile_icon.png",
                Action = new Command<View>(async view =>
                {
                    // A tap that arrives while another action or a refresh is running is dropped.
                    if (IsBusy)
                        return;

                    IsBusy = true;
                    try
                    {
                        await view.ClickEffect(0.975);
                        await (Page as DocumentsPage)!.CloseViews();
                        Page.StartLoading(Documents.Loading_OpeningFile);
                        
                        // Reuses the file Navigate already downloaded instead of fetching it
                        // again.
                        await FileService.OpenShare(docResponse, docContent.Metadata, FileAction.Open);
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    finally
                    {
                        IsBusy = false;
                        // Cleared so a later action cannot act on a document left over from this
                        // one.
                        docResponse = null;
                        docContent = null;
                        Page.StopLoading();
                    }
                })
            },
            new ActionModel
            {
                Name = Documents.Actions_Sign,
                ImageSource = "sign_icon.png",
                Action = new Command<View>(async view =>
                {
                    if (IsBusy)
                        return;

                    IsBusy = true;
                    try
                    {
                        await view.ClickEffect(0.975);
                        await (Page as DocumentsPage)!.CloseViews();
                        Page.StartLoading(Documents.Loading_SigningFile);

                        var result = await FileService.SignFile(docContent);
                        // A null result ends the action with no message, but the finally block
                        // still stops the loading indicator.
                        if (result == null)
                            return;

                        if (!result.resultado)
                        {
                            BaseContentPage.ShowMessage(Documents.Error_GenericError);
                            return;
                        }

                        // Refresh returns at once while IsBusy is true, so the flag has to be
                        // reset here or the list would not reload after signing.
                        IsBusy = false;
                        BaseContentPage.ShowMessage(Documents.Succes_SignDone);
                        await Refresh();
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    finally
                    {
                        IsBusy = false;
                        Page.StopLoading();
                        docContent = null;
                        docResponse = null;
                    }
                })
            },
        };
    }

    [RelayCommand]
    async Task Refresh()
    {
        if (IsBusy)
            return;

        IsBusy = true;
        try
        {
            Page.StartLoading(Documents.Loading_Generic);

            // Only the list is replaced; the folder stack stays, so RefreshView shows the same
            // folder with the new data.
            completeList = await FileService.GetDocuments();
            RefreshView();

            // IsError is cleared only after both the fetch and the view update have succeeded.
            IsError = false;
        }
        catch (Exception ex)
        {
            IsError = true;
            BaseContentPage.ShowMessage(ex.Message);
        }
        finally
        {
            IsBusy = false;
            Page.StopLoading();
        }
    }

    public void RefreshView()
    {
        foreach (var item in completeList)
        {
            item.IsGrid = isGridView;
        }
        
        // With parentsId ["-1", "12"], only items whose Metadata.Parent is "12" are shown.
        CurrentList = completeList.Where(x => x.Metadata.Parent == parentsId.LastOrDefault()).ToList().ToObservableCollection();
        // Each pushed name starts with " > ", so one level down the path reads like "Documents >
        // Contracts".
        NavigationPath = string.Join("", parentsName);
        (Page as DocumentsPage)!.ShowEmptyView(!CurrentList.Any());
    }

    async Task Navigate(View view)
    {
        await view.TapEffect("#F0F0F0", false);
        
        try
        {
            var doc = view.BindingContext as DocumentContent;
            if (doc.Metadata.IsFolder)
            {
                parentsId.Add(doc.IdDocument);
                parentsName.Add(" > " + doc.Metadata.Name);
                RefreshView();
            }
            else
            {
                var docResult = await FileService.GetFile(doc,"E", Settings.User.Id_User.ToInt());
                // A null response or missing binary ends the tap with no message.
                if (docResult == null || docResult.bin == null)
                    return;
                
                if (doc.Metadata.MimeType == "application/pdf")
                {
                    // A PDF with both ids zero opens directly, just like a signed one. Any other
                    // PDF opens the action views so the user can choose Open or Sign.
                    var exclude = doc.Metadata.IdElement == 0 && doc.Metadata.IdEmployee == 0;
                    if (doc.Metadata.IsSigned | exclude)
                        await FileService.OpenShare(docResult, doc.Metadata, FileAction.Open);
                    else
                    {
                        docResponse = docResult;
                        docContent = doc;
                        await (Page as DocumentsPage)!.OpenViews();
                    }

                }
                else
                    await FileService.OpenShare(docResult, doc.Metadata, FileAction.Open);
            }
        }catch(Exception ex)
        {
            BaseContentPage.ShowMessage(ex.Message);
        }
    }

    public async Task NavigateBack()
    {
        if (isNavigatedBack)
            return;
        
        isNavigatedBack = true;
        
        // Every pushed name adds " > ", so the path equals "Documents" only at the root, and a
        // back press there leaves for the home page.
        if (NavigationPath == "Documents")
        {
            await Shell.Current.GoToAsync("//HomePage", false);
            isNavigatedBack = false;
        }
        else
        {
            // Pops the current folder from both stacks and shows its parent folder again.
            var lastParent = parentsId.LastOrDefault();
            if (!string.IsNullOrEmpty(lastParent))
                parentsId.Remove(lastParent);

            var lastName = parentsName.LastOrDefault();
            if (!string.IsNullOrEmpty(lastName))
                parentsName.Remove(lastName);
            
            RefreshView();

            // The guard stays set for 50 ms, which soaks up a quick double back press.
            await Task.Delay(50);
            
            isNavigatedBack = false;
        }
    }

    public override async void OnNavigatedTo(object parameters)
    {
        base.OnNavigatedTo(parameters);
        // The list is reloaded every time the page is navigated to.
        await Refresh();
    }

    public override async void OnAppearing()
    {
        base.OnAppearing();
        if (Settings.DocumentsNeedRefresh)
        {
            // Another user may have logged in: start again from the root folder.
            parentsId.RemoveRange(1, parentsId.Count - 1);
            // The name stack is cut back to its root entry as well, so it stays the same length as
            // the id stack.
            parentsName.RemoveRange(1, parentsName.Count - 1);
            await Refresh();
            // The flag is cleared only after the reload attempt, so the reset happens a single
            // time.
            Settings.DocumentsNeedRefresh = false;
        }
    }
}
