/*
 * Bottom-sheet panel: the view sets a title and fills a two-column grid of tappable icon-and-label
 * tiles from an action list, and Open and Close slide it in and out while fading a dark backdrop.
 * Open makes it visible before animating, and Close animates before hiding it, so the motion shows
 * both ways.
 */
using CommunityToolkit.Maui.Extensions;
using ZalteDor.Models.UIModels;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class ActionsExpander : ContentView
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title),
        typeof(string),
        typeof(ActionsExpander),
        string.Empty,
        BindingMode.OneTime,
        propertyChanged: OnTitleChanged);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Copies the new value straight into the label. With a one-time binding this normally runs
    /// once.
    /// </summary>
    private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ActionsExpander view)
            view.TitleLabel.Text = (string)newValue;
    }

    public static readonly BindableProperty ActionsProperty = BindableProperty.Create(
        nameof(Actions),
        typeof(List<ActionModel>),
        typeof(ActionsExpander),
        null,
        BindingMode.OneTime,
        propertyChanged: OnActionsChanged);

    public List<ActionModel> Actions
    {
        get => (List<ActionModel>)GetValue(ActionsProperty);
        set => SetValue(ActionsProperty, value);
    }

    private static void OnActionsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (newValue is List<ActionModel> value)
        {
            if (bindable is ActionsExpander view)
            {
                // This is the number of rows rounded up for two per row. For example, 5 actions
                // give 2 + 1 = 3 rows and 4 give 2.
                int rows = (value.Count / 2) + (value.Count % 2);

                for (int i = 0; i < rows; i++)
                    view.BodyGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                // Tiles start at row 1, not row 0, and then fill column 0 and then column 1. For
                // example, 3 actions land at (1,0), (1,1) and (2,0).
                int currentRow = 1;
                int currentCol = 0;
                foreach (var action in value)
                {
                    var image = new Image
                    {
                        Source = action.ImageSource,
                        Aspect = Aspect.AspectFit,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    var container = new VerticalStackLayout
                    {
                        Margin = new Thickness(0, 15),
                        Spacing = 7,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Children =
                        {
                            image,
                            new Label
                            {
                                Text = action.Name,
                                HorizontalOptions = LayoutOptions.Center,
                                Style = (Style)Application.Current.Resources["Label_VerySmall"]
                            }
                        },
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer
                            {
                                Command = action.Action,
                                CommandParameter = image
                            }
                        }
                    };
                    view.BodyGrid.Children.Add(container);
                    Grid.SetColumn(container, currentCol);
                    Grid.SetRow(container, currentRow);

                    currentCol++;
                    // With only two columns, the third tile wraps back to column 0 on the next
                    // row.
                    if (currentCol > 1)
                    {
                        currentCol = 0;
                        currentRow++;
                    }
                }
            }
        }
    }

    public ActionsExpander()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The handler is async void because event handlers must return void.
    /// </summary>
    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        await Close();
    }

    public async Task Open()
    {
        IsVisible = true;
        // This slides the view up to its resting position over 250 ms. The backdrop darkens only
        // after the slide ends.
        await this.TranslateTo(0, 0, 250);

        await Task.Delay(5);
        await this.BackgroundColorTo(Color.FromArgb("#70000000"), length: 125);
    }

    public async Task Close()
    {
        // A Y translation of 1200 is the off-screen position Close moves to, so a second Close
        // does nothing.
        if (TranslationY == 1200)
            return;

        // The backdrop fades out first, and the panel then slides down. It is hidden only once it
        // is off screen.
        await this.BackgroundColorTo(Colors.Transparent, length: 100);
        await Task.Delay(25);
        await this.TranslateTo(0, 1200, 200, Easing.SinInOut);
        IsVisible = false;
    }
}
