/*
 * Lets the user draw a signature, stores it as a Base64 string in the local SQLite store, and
 * shows or deletes a signature that is already stored. OnAppearing loads any stored signature and,
 * if one exists, switches the page to edit mode, where the main button deletes it instead of
 * saving. Otherwise each completed stroke is collected, and tapping the button renders those
 * strokes into an image and saves it. The existSign flag is the state shared between these paths.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using System.Threading.Tasks;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Interfaces;

namespace ZalteDor.Pages.Views;


public partial class SignPage : BasePageNoVm
{
    /// <summary>
    /// True while a stored signature is shown, which makes SaveButton_Tapped delete rather than
    /// save. It is set in OnAppearing and reset by ShowDrawMode.
    /// </summary>
    bool existSign = false;

    public SignPage()
	{
		InitializeComponent();        
    }

    /// <summary>
    /// Strokes collected from the drawing view; these, not the drawing view itself, are what get
    /// rendered on save.
    /// </summary>
    List<IDrawingLine> lines = [];

    private void Sign_DrawingLineCompleted(object sender, DrawingLineCompletedEventArgs e)
    {
        lines.Add(e.LastDrawingLine);
        CleanButton.IsEnabled = true;
        CleanButton.IsVisible = true;
    }

    private void CleanButton_Tapped(object sender, EventArgs e)
    {
        // The canvas and the stroke list are cleared together, so the saved image matches what the
        // user sees.
        DrawingContext.Clear();
        lines = [];
        CleanButton.IsVisible = false;
        CleanButton.IsEnabled = false;
    }

    private async void SaveButton_Tapped(object sender, EventArgs e)
    {
        if (existSign)
        {
            // Declining the confirmation leaves the stored signature untouched.
            if (!await DisplayAlert(HomeText.SignPageDeleteTitle, HomeText.SignPageDeleteMessage, HomeText.SignPageDeleteOk, "No"))
            {
                return;
            }

            await DeleteCurrentSign();
            ShowDrawMode();

            await BaseContentPage.ShowMessageAsync(HomeText.SignDeleteSuccefully);
            return;
        }

        


        // Ignores repeated taps while a save is running; the finally block resets the flag.
        if(IsLoading) 
        { 
            return; 
        }

        IsLoading = true;
        try
        {
            await sender.ClickEffect(0.975);
            StartLoading(HomeText.SignPageLoading);

            var sign = await DrawingView.GetImageStream(lines, new Microsoft.Maui.Graphics.Size(300, 300), Colors.White);

            await SaveSignatureAsync(sign);

            // The page closes only after the save succeeds; on failure the catch shows a message
            // and the user stays on the page.
            await Navigation.PopAsync(false);


        }
        catch 
        {
            BaseContentPage.ShowMessage(HomeText.SignPageFailure);
        }
        finally
        {
            StopLoading();
            IsLoading = false;
        }

    }


    private void ShowDrawMode()
    {
        CurrentSignImage.IsVisible = false;
        CurrentSignImage.IsEnabled = false;

        DrawingContext.IsEnabled = true;
        DrawingContext.IsVisible = true;


        Button.Text = HomeText.SignPageButton;
        Button.BackgroundColor = Color.FromArgb("#127AEB");

        DescriptionSignLabel.Text = HomeText.SignPageDescription;

        SignatureFrame.Padding = 0;

        existSign = false;

    }

    private void ShowEditMode(Stream sign)
    {
        CurrentSignImage.Source = ImageSource.FromStream(()=> sign);
        CurrentSignImage.IsVisible = true;
        CurrentSignImage.IsEnabled = true;

        DrawingContext.IsVisible = false;
        DrawingContext.IsEnabled = false;

        Button.Text = HomeText.SignPageDeleteTitle;
        Button.BackgroundColor = Color.FromArgb("#F94D4D");

        DescriptionSignLabel.Text = HomeText.SignPageDescriptionEdit;

        SignatureFrame.Padding = 20;

    }


    public async Task SaveSignatureAsync(Stream sign)
    {
        byte[] data = new byte[sign.Length];
        await sign.ReadAsync(data);

        string signatureBase64 = Convert.ToBase64String(data);

        SignatureModel signModel = new()
        {
            signature = signatureBase64
        };

        // Clearing before inserting keeps a single signature row, so the first-row read in
        // GetExistSignatureAsync returns the latest one.
        await SqliteService.ClearAllAsync<SignatureModel>();

        await SqliteService.InsertAsync(signModel);

    }

    public async Task<Stream?> GetExistSignatureAsync()
    {
        // Any failure, including a missing row or an invalid Base64 string, yields null, which
        // OnAppearing treats as no stored signature.
        try
        {
            var signModel = await SqliteService.GetFirstOrDefaultAsync<SignatureModel>();

            string sign = signModel.signature;

            byte[] imageBytes = Convert.FromBase64String(sign);

            return new MemoryStream(imageBytes);
        }
        catch
        {
            return null;
        }
    }

    public async Task DeleteCurrentSign()
    {
        await SqliteService.ClearAllAsync<SignatureModel>();
    }






    protected async override void OnAppearing()
    {
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);


        base.OnAppearing();

        var sign = await GetExistSignatureAsync();

        existSign = sign != null;

        if(existSign)
        {
            ShowEditMode(sign);
        }

        await Main.ShowMainView();
    }


    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // On screens shorter than 580 units the button gets a horizontal margin of 30 and no
        // vertical margin.
        if (App.ScreenHeight < 580)
        {
            Button.Margin = new Thickness(30, 0);
        }
    }
}
