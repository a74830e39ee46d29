/*
 * Wraps each derived page's content in a shared frame: a title bar with back button, title, date
 * label and up to two action buttons, plus a loading overlay, an error view, and a microphone
 * loading view and speech panel that are created on demand. Bindable properties set in XAML push
 * their values straight into named controls from their change callbacks. Because ContentGrid is
 * the content property, a derived page's XAML children end up inside PageContentGrid. The back
 * button picks a Shell route from the concrete page type and manager flags, and falls back to
 * popping the navigation stack.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using ZalteDor.Helpers;
using ZalteDor.Interfaces;
using ZalteDor.Pages.ContentViews.BorderViews;
using ZalteDor.Pages.ContentViews.Loading;
using ZalteDor.Pages.Views.MyTeam;
using ZalteDor.Pages.Views.RequestsPages;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Services.Speech.Enums;
using System.Globalization;

namespace ZalteDor.Pages.Views.Base;

[ContentProperty(nameof(ContentGrid))]
public partial class BaseContentPage : ContentPage, IBasePage
{
    /// <summary>
    /// Created on the first LoadingAsyncMic call and reused afterwards; UpdateLoadingTextMic and
    /// StopLoadingMic use this field directly, so they need that call to have happened first.
    /// </summary>
    private LoadingMicView LoadingMicView;
    /// <summary>
    /// Created by the first OpenSpeechView call and reused by later calls on the same page.
    /// </summary>
    private SpeechBorderView SpeechBorderView;

    #region Propierties 
    /// <summary>
    /// The default is true and a change callback only fires when the value differs, so the title
    /// bar is only touched when a page sets HasNavBar to false.
    /// </summary>
    public static readonly BindableProperty HasNavBarProperty = BindableProperty.Create(
        nameof(HasNavBar),
        typeof(bool),
        typeof(BaseContentPage),
        true,
        BindingMode.OneTime,
        null,
        OnHasNavBarChanged
    );

    public bool HasNavBar
    {
        get { return (bool)GetValue(HasNavBarProperty); }
        set { SetValue(HasNavBarProperty, value); }
    }

    /// <summary>
    /// When HasNavBar is set from a derived page's XAML, this runs after the base constructor, so
    /// it replaces whatever row 0 the small-screen layout chose.
    /// </summary>
    private static void OnHasNavBarChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;

            if (page is not null)
            {
                page.TitleFrame.IsVisible = (bool)newValue;
                // Row 0 is collapsed to zero height when the title bar is hidden and gets its XAML
                // star height back when it is shown again.
                page.BaseGrid.RowDefinitions[0] = new((bool)newValue ? GridLength.Star : new(0));
            }
        }
    }

    public static readonly BindableProperty PageTitleProperty = BindableProperty.Create(
        nameof(PageTitle),
        typeof(string),
        typeof(BaseContentPage),
        string.Empty,
        BindingMode.OneTime,
        null,
        OnPageTitleChanged
    );

    public string PageTitle
    {
        get { return (string)GetValue(PageTitleProperty); }
        set { SetValue(PageTitleProperty, value); }
    }

    private static void OnPageTitleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;

            if (page is not null)
                page.TitleLabel.Text = newValue.ToString();
        }
    }

    public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create(
        nameof(HasBackButton),
        typeof(bool),
        typeof(BaseContentPage),
        false,
        BindingMode.OneTime,
        null,
        OnHasBackButtonChanged
    );

    public bool HasBackButton
    {
        get { return (bool)GetValue(HasBackButtonProperty); }
        set { SetValue(HasBackButtonProperty, value); }
    }

    /// <summary>
    /// Visibility and enablement follow the same flag, so a hidden back button is also disabled.
    /// </summary>
    private static void OnHasBackButtonChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var page = bindable as BaseContentPage;

        if (page is not null)
        {
            page.backButton.IsVisible = (bool)newValue;
            page.backButton.IsEnabled = (bool)newValue;
        }
    }

    public static readonly BindableProperty HasFirstButtonProperty = BindableProperty.Create(
        nameof(HasFirstButton),
        typeof(bool),
        typeof(BaseContentPage),
        false,
        BindingMode.OneTime,
        null,
        OnHasFirstButtonChanged
    );

    public bool HasFirstButton
    {
        get { return (bool)GetValue(HasFirstButtonProperty); }
        set { SetValue(HasFirstButtonProperty, value); }
    }

    /// <summary>
    /// Inside the callback the property already holds the new value, so HasFirstButton reads it;
    /// for example, true with HasSecondButton false makes the stack visible.
    /// </summary>
    private static void OnHasFirstButtonChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;
            if (page is not null)
            {
                // ButtonStack stays visible while either of the two buttons is meant to show.
                page.ButtonStack.IsVisible = page.HasFirstButton || page.HasSecondButton;
                page.FirstButton.IsVisible = (bool)newValue;
                page.FirstButton.IsEnabled = (bool)newValue;
            }
        }
    }

    public static readonly BindableProperty FirstButtonImageSourceProperty = BindableProperty.Create(
        nameof(FirstButtonImageSource),
         typeof(string),
         typeof(BaseContentPage),
         string.Empty,
         BindingMode.OneTime,
         null,
         OnFirstButtonImageSourceChanged
    );

    public string FirstButtonImageSource
    {
        get { return (string)GetValue(FirstButtonImageSourceProperty); }
        set { SetValue(FirstButtonImageSourceProperty, value); }
    }

    /// <summary>
    /// The string is written to the button's Text, not to an image; null or empty leaves the
    /// current text unchanged.
    /// </summary>
    private static void OnFirstButtonImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;

            if (page is not null)
            {
                if (string.IsNullOrEmpty((string)newValue))
                    return;

                page.FirstButton.Text = (string)newValue;
            }
        }
    }


    public static readonly BindableProperty FirstButtonCommandProperty = BindableProperty.Create(
        nameof(FirstButtonCommand),
        typeof(Command),
        typeof(BaseContentPage),
        null,
        BindingMode.OneTime,
        null,
        OnFirstButtonCommandChanged
    );

    public Command FirstButtonCommand
    {
        get { return (Command)GetValue(FirstButtonCommandProperty); }
        set { SetValue(FirstButtonCommandProperty, value); }
    }

    /// <summary>
    /// The command is attached through a new TapGestureRecognizer; each non-null value adds another
    /// recognizer, and earlier ones stay attached.
    /// </summary>
    private static void OnFirstButtonCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;
            if (page is not null && newValue is not null)
                page.FirstButton.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (Command)newValue });

        }
    }

    public static readonly BindableProperty HasSecondButtonProperty = BindableProperty.Create(
        nameof(HasSecondButton),
        typeof(bool),
        typeof(BaseContentPage),
        false,
        BindingMode.OneTime,
        null,
        OnHasSecondButtonChanged
    );

    public bool HasSecondButton
    {
        get { return (bool)GetValue(HasSecondButtonProperty); }
        set { SetValue(HasSecondButtonProperty, value); }
    }

    private static void OnHasSecondButtonChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;

            if (page is not null)
            {
                page.ButtonStack.IsVisible = page.HasFirstButton || page.HasSecondButton;
                page.SecondButton.IsVisible = (bool)newValue;
                page.SecondButton.IsEnabled = (bool)newValue;
            }
        }
    }

    /// <summary>
    /// Unlike the other properties, the default binding mode here is OneWay, so a bound source can
    /// keep changing the second button's text.
    /// </summary>
    public static readonly BindableProperty SecondButtonImageSourceProperty = BindableProperty.Create(
        nameof(SecondButtonImageSource),
         typeof(string),
         typeof(BaseContentPage),
         string.Empty,
         BindingMode.OneWay,
         null,
         OnSecondButtonImageSourceChanged
    );

    public string SecondButtonImageSource
    {
        get { return (string)GetValue(SecondButtonImageSourceProperty); }
        set { SetValue(SecondButtonImageSourceProperty, value); }
    }

    private static void OnSecondButtonImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;

            if (page is not null)
            {
                if (string.IsNullOrEmpty((string)newValue))
                    return;

                page.SecondButton.Text = (string)newValue;
            }
        }
    }

    public static readonly BindableProperty SecondButtonCommandProperty = BindableProperty.Create(
        nameof(SecondButtonCommand),
        typeof(Command),
        typeof(BaseContentPage),
        null,
        BindingMode.OneTime,
        null,
        OnSecondButtonCommandChanged
    );

    public Command SecondButtonCommand
    {
        get { return (Command)GetValue(SecondButtonCommandProperty); }
        set { SetValue(SecondButtonCommandProperty, value); }
    }

    private static void OnSecondButtonCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;
            if (page is not null && newValue is not null)
                page.SecondButton.GestureRecognizers.Add(new TapGestureRecognizer() { Command = (Command)newValue });


        }
    }

    public static readonly BindableProperty IsManagerProperty = BindableProperty.Create(
        nameof(IsManager),
        typeof(bool),
        typeof(BaseContentPage),
        false,
        BindingMode.OneTime,
        null,
        OnIsManagerChanged
    );

    public bool IsManager
    {
        get { return (bool)GetValue(IsManagerProperty); }
        set { SetValue(IsManagerProperty, value); }
    }

    /// <summary>
    /// The new value itself is not inspected: any change applies the same recoloring of the title
    /// bar and its text.
    /// </summary>
    private static void OnIsManagerChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not null)
        {
            var page = bindable as BaseContentPage;

            if (page is not null && newValue is not null)
            {
                page.TitleFrame.BackgroundColor = Color.FromArgb("#FCD558");
                page.backButton.TextColor = Colors.DimGrey;
                page.TitleLabel.TextColor = Colors.DimGrey;
                page.DescriptionLabel.TextColor = Colors.DimGrey;
                page.FirstButton.TextColor = Colors.DimGrey;
                page.SecondButton.TextColor = Colors.DimGrey;
            }
        }
    }
    /// <summary>
    /// Serves as the XAML content property, so children declared on a derived page are added to
    /// PageContentGrid's children next to the lazily added mic and speech views.
    /// </summary>
    public IList<IView> ContentGrid
    {
        get => PageContentGrid.Children;
    }
    #endregion

    /// <summary>
    /// InitializeComponent must run first, because the small-screen branch overwrites the row
    /// definitions it creates.
    /// </summary>
    public BaseContentPage()
    {
        InitializeComponent();

        // Below a height of 750 the title row gets 1.2 of 8.7 stars, about 14% of the grid height,
        // and the content row gets the rest.
        if (App.ScreenHeight < 750)
        {
            BaseGrid.RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition(new GridLength(1.2,GridUnitType.Star)),
                new RowDefinition(new GridLength(7.5,GridUnitType.Star))
            };
        }
    }

    #region Events

    /// <summary>
    /// Branches are tested in order and the first match wins. Since &amp;&amp; binds tighter than
    /// ||, RequestsPage, VirtualCardPage and QrCodeCardPage always go home, whereas CalendarPage
    /// and ClocksPage go home only for non-managers.
    /// </summary>
    private async void backButton_Clicked(object sender, EventArgs e)
    {
        var documents = this as DocumentsPage;

        if (documents is not null)
        {
            // A documents page handles its own back navigation through GoBack instead of any Shell
            // route.
            await documents.GoBack();
        }
        else if (Settings.IsManager is false && this is CalendarPage || Settings.IsManager is false && this is ClocksPage
                || this is RequestsPage || this is VirtualCardPage || this is QrCodeCardPage)
        {
            // The "//" prefix navigates to an absolute Shell route, with animation off.
            await Shell.Current.GoToAsync($"//{nameof(HomePage)}", false);
        }
        else if (this is CalendarPageYear && Settings.IsManager is false)
        {
            await Shell.Current.GoToAsync($"//{nameof(CalendarPage)}", false);
        }
        else if (this is WorkersRequestsPage && SettingsManager.IsPendingRequestManager is false || this is WorkersPage)
        {
            await Shell.Current.GoToAsync($"//{nameof(MyTeamHomePage)}", false);
        }
        else if (this is MyTeamHomePage)
        {
            await Shell.Current.GoToAsync($"//{nameof(HomePage)}", false);
        }
        else
        {
            // Any page that no branch matches is popped from the navigation stack with animation.
            await Navigation.PopAsync(true);
        }
    }



    #endregion

    #region Metodos de carga
    /// <summary>
    /// Hides the Shell's fade grid through ITabBarView and shows a semi-transparent backdrop. The
    /// fade-in lasts 100 * 2 + 65 = 265 ms and is not awaited, so the method returns while the
    /// overlay is still fading in.
    /// </summary>
    public void StartLoading(string message)
    {
        (Shell.Current as ITabBarView).HideFadeGrid();
        LoadingView.BackgroundColor = Color.FromArgb("#60000000");
        LoadingLabel.Text = message;
        ActivityIndicator.IsRunning = true;
        LoadingView.IsVisible = true;
        LoadingView.FadeTo(1, 100 * 2 + 65);
    }
    public void UpdateLoadingText(string message)
    {
        LoadingLabel.Text = message;
    }
    /// <summary>
    /// The fade-out is started but not awaited, and IsVisible is set to false in the same call; the
    /// next StartLoading fades opacity back up to 1.
    /// </summary>
    public void StopLoading()
    {
        LoadingView.FadeTo(0, 100);
        LoadingView.BackgroundColor = Colors.Transparent;
        LoadingView.IsVisible = false;
        LoadingLabel.Text = string.Empty;
        ActivityIndicator.IsRunning = false;
        (Shell.Current as ITabBarView).ShowFadeGrid();
    }

    /// <summary>
    /// On first use, places the mic loading view in row 1 of PageContentGrid, then delegates the
    /// message and the animation to it.
    /// </summary>
    public async Task LoadingAsyncMic(string message)
    {
        if (LoadingMicView is null)
        {
            LoadingMicView = new LoadingMicView();
            LoadingMicView.SetValue(Grid.RowProperty, 1);

            PageContentGrid.Add(LoadingMicView);

        }

        await LoadingMicView.LoadingAsyncMic(message);

    }

    public void UpdateLoadingTextMic(string message)
    {
        LoadingMicView.UpdateLoadingTextMic(message);
    }

    public void StopLoadingMic()
    {
        LoadingMicView.StopLoadingMic();
    }
    #endregion

    #region SetErrorView
    /// <summary>
    /// A null view defaults to PageContentGrid and a null message to the generic error text.
    /// Showing fades the view out over 100 ms and then fades the error view in from opacity 0 over
    /// 500 ms; hiding runs the same steps in reverse.
    /// </summary>
    public virtual async Task SetErrorView(bool isError, string message = null, View view = null, string imageError = null)
    {

        //Si es nulo, le damos el valor del content grid
        view ??= PageContentGrid;

        message ??= ErrorText.GenericError;

        if (isError)
        {

            await view.FadeTo(0, 100);
            ErrorView.Opacity = 0.0;
            ErrorView.IsEnabled = true;
            ErrorView.IsVisible = true;
            TextError.Text = message;

            // A null or empty image value leaves the error icon text from the previous call in
            // place.
            if (!string.IsNullOrEmpty(imageError))
            {
                ErrorImage.Text = imageError;
            }

            await ErrorView.FadeTo(1, 500);

        }
        else
        {
            // ErrorView is disabled and hidden only after its fade-out completes, and the original
            // view fades back in last.
            await ErrorView.FadeTo(0, 100);
            ErrorView.IsEnabled = false;
            TextError.Text = string.Empty;
            ErrorView.IsVisible = false;
            await view.FadeTo(1, 100);
        }
    }
    #endregion

    #region DialogView
    /// <summary>
    /// Starts a long-duration toast with text size 13 without waiting for it; ShowMessageAsync
    /// awaits the same call.
    /// </summary>
    public static void ShowMessage(string message)
    {
        var dialog = Toast.Make(message, ToastDuration.Long, 13);
        dialog.Show();
    }

    public static async Task ShowMessageAsync(string message)
    {
        var dialog = Toast.Make(message, ToastDuration.Long, 13);
        await dialog.Show();

    }
    #endregion

    #region SpeechView info

    /// <summary>
    /// The speech panel is added to PageContentGrid without a row, so it sits in row 0. Its action
    /// is set first, then after a 25 ms pause the panel is shown.
    /// </summary>
    public async Task OpenSpeechView(SpeechAction action)
    {
        if (SpeechBorderView is null)
        {
            SpeechBorderView = new();

            PageContentGrid.Add(SpeechBorderView);
        }

        await SpeechBorderView.Set(action);

        await Task.Delay(25);

        await SpeechBorderView.Show();
    }

    #endregion

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Uses the device's installed UI culture rather than the thread culture, and title-cases
        // the result so that day and month names written in lower case by that culture start with
        // a capital.
        var cul = CultureInfo.InstalledUICulture;

        DescriptionLabel.Text = cul.TextInfo.ToTitleCase(DateTime.Now.ToString("dddd, dd MMMM, yyyy", cul));

        //Vuelve a poner el contentGrid a 1
        PageContentGrid.IsVisible = true;
        // Restores the opacity that OnDisappearing set to 0; whether the error view shows still
        // depends on its IsVisible, which SetErrorView controls.
        ErrorView.Opacity = 1.0;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        ErrorView.Opacity = 0.0;
        //Poe el contentGrid a 0 mientras la página se eliminar. Este método es anterior al onNavigatedFrom()
        PageContentGrid.IsVisible = false;
    }

    /// <summary>
    /// Runs on every size allocation and changes the Shadow object already set on TitleFrame,
    /// giving it radius 4 and offset (4, 4) on screens wider than 430.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if(App.ScreenWith > 430)
        {
            TitleFrame.Shadow.Radius = 4.0f;
            TitleFrame.Shadow.Offset = new(4, 4);
        }
    }
}
