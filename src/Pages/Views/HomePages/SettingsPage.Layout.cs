/*
 * Builds the settings screen in code rather than markup. Account, privacy and support cards, each
 * a white rounded border with a shadow, are stacked in a scroll view and added to the base page's
 * ContentGrid. Every entry is a two-column row from CreateRow, with a glyph first and then text
 * plus a chevron or switch, followed by a divider. Styles and colors come through StaticResource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.Views.HomePages;

public partial class SettingsPage : BasePageNoVm
{
    private Grid MainGrid;
    private ScrollView Main;
    private VerticalStackLayout MainStack;
    private Border AccountBorder;
    private Border PrivacyBorder;
    private Switch UseBiometry;
    private Grid FastClockInOption;
    private Switch FastClockSwitch;
    private Border SupportBorder;
    private Label VersionLabel;

    /// <summary>
    /// The outer grid starts invisible and fully transparent, so nothing shows until both IsVisible
    /// and Opacity are changed.
    /// </summary>
    private void InitializeComponent()
    {
        SetValue(BaseContentPage.PageTitleProperty, HomeText.Page_Settings);

        MainGrid = new Grid
        {
            IsVisible = false,
            Opacity = 0.0,
            IgnoreSafeArea = true
        };
        Main = new ScrollView
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };
        MainStack = new VerticalStackLayout
        {
            Margin = new Thickness(10.0, 10.0, 10.0, 100.0),
            Spacing = 5.0
        };

        // Account
        var accountStack = new VerticalStackLayout();
        accountStack.Children.Add(CreateSectionTitle(HomeText.Settings_AccountTitle));
        accountStack.Children.Add(CreateRow(20.0, 12.0, GoToProfile, "\uF007",
            new Label { Text = HomeText.Settings_ProfileLabel }, CreateIconLabel("\u203A", LayoutOptions.End)));
        accountStack.Children.Add(CreateDivider());
        accountStack.Children.Add(CreateRow(20.0, 12.0, EnterMyTeam, "\uF500",
            new Label { Text = HomeText.Settings_MyTeamLogin }, CreateIconLabel("\u203A", LayoutOptions.End)));
        accountStack.Children.Add(CreateDivider());
        accountStack.Children.Add(CreateRow(20.0, 12.0, ChangePassword, "\uF084",
            new Label { Text = HomeText.Settings_ChangePassLabel }, CreateIconLabel("\u203A", LayoutOptions.End)));
        accountStack.Children.Add(CreateDivider());
        accountStack.Children.Add(CreateRow(20.0, 12.0, ChangeButtonsOrder, "\uF0C9",
            new Label { Text = HomeText.Settings_OrderFrames }, CreateIconLabel("\u203A", LayoutOptions.End)));
        accountStack.Children.Add(CreateDivider());
        accountStack.Children.Add(CreateRow(20.0, 12.0, Logout, "\uF2F5",
            new Label { Text = HomeText.Settings_SwitchAccountLabel }, CreateIconLabel("\u203A", LayoutOptions.End)));
        accountStack.Children.Add(CreateDivider());
        AccountBorder = CreateSectionBorder(accountStack);
        MainStack.Children.Add(AccountBorder);

        // Privacy
        var privacyStack = new VerticalStackLayout();
        privacyStack.Children.Add(CreateSectionTitle(HomeText.Settings_PrivacyTitle));
        privacyStack.Children.Add(CreateRow(20.0, 12.0, OpenInfoSettings, "\uF505",
            new Label { Text = HomeText.Settings_GeolocalizationLabel, VerticalOptions = LayoutOptions.Center },
            CreateIconLabel("\u203A", LayoutOptions.End)));
        privacyStack.Children.Add(CreateDivider());
        UseBiometry = CreateOptionSwitch();
        privacyStack.Children.Add(CreateRow(20.0, 0.0, SetBiometrics, "\uF577",
            new Label { Text = HomeText.Settings_BiometricsLabel, VerticalOptions = LayoutOptions.Center },
            UseBiometry));
        privacyStack.Children.Add(CreateDivider());
        FastClockSwitch = CreateOptionSwitch();
        FastClockInOption = CreateRow(20.0, 0.0, FastClock, "\uF1DA",
            new Label { Text = HomeText.Settings_FastCloskIn, VerticalOptions = LayoutOptions.Center },
            FastClockSwitch);
        privacyStack.Children.Add(FastClockInOption);
        privacyStack.Children.Add(CreateDivider());
        PrivacyBorder = CreateSectionBorder(privacyStack);
        MainStack.Children.Add(PrivacyBorder);

        // Support
        var supportStack = new VerticalStackLayout();
        supportStack.Children.Add(CreateSectionTitle(HomeText.Settings_SupportTitle));
        supportStack.Children.Add(CreateRow(20.0, 12.0, Help, "\uF059",
            new Label { Text = HomeText.Settings_HelpLabel }, CreateIconLabel("\u203A", LayoutOptions.End)));
        supportStack.Children.Add(CreateDivider());
        supportStack.Children.Add(CreateRow(20.0, 12.0, AboutUs, "\uF05A",
            new Label { Text = HomeText.Settings_AboutUsLabel }, CreateIconLabel("\u203A", LayoutOptions.End)));
        supportStack.Children.Add(CreateDivider());
        supportStack.Children.Add(CreateRow(20.0, 12.0, RateApp, "⭐",
            new Label { Text = HomeText.Settings_RateUs }, CreateIconLabel("\u203A", LayoutOptions.End)));
        supportStack.Children.Add(CreateDivider());
        supportStack.Children.Add(CreateRow(23.0, 12.0, ShowNews, "\uE4E3",
            new Label { Text = HomeText.Settings_LastNews }, CreateIconLabel("\u203A", LayoutOptions.End)));
        supportStack.Children.Add(CreateDivider());
        VersionLabel = new Label();
        supportStack.Children.Add(CreateRow(23.0, 12.0, null, "\uF3CD", VersionLabel));
        supportStack.Children.Add(CreateDivider());
        SupportBorder = CreateSectionBorder(supportStack);
        MainStack.Children.Add(SupportBorder);

        Main.Content = MainStack;
        MainGrid.Children.Add(Main);
        ContentGrid.Add(MainGrid);
    }

    /// <summary>
    /// Checks the page's own dictionary first and falls back to the application dictionary, so a
    /// page-level entry with the same key wins.
    /// </summary>
    private object StaticResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

    private Border CreateSectionBorder(VerticalStackLayout content)
    {
        return new Border
        {
            Margin = new Thickness(10.0),
            StrokeThickness = 0.0,
            BackgroundColor = Colors.White,
            StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius(15.0, 15.0, 15.0, 15.0)
            },
            Shadow = new Shadow
            {
                Brush = Brush.DimGray,
                Offset = new Point(0.0, 3.0),
                Radius = 4f,
                Opacity = 0.5f
            },
            Content = content
        };
    }

    private Label CreateSectionTitle(string title)
    {
        var titleLabel = new Label
        {
            Text = title,
            Padding = new Thickness(15.0),
            FontSize = 14.0,
            TextColor = Colors.White
        };
        titleLabel.SetValue(VisualElement.BackgroundColorProperty, StaticResource("PrimaryColor"));
        // Padding, FontSize and TextColor above are local values, which outrank style setters, so
        // this style only fills in properties not already set.
        titleLabel.SetValue(VisualElement.StyleProperty, StaticResource("Label_Small_Bold"));
        return titleLabel;
    }

    private Label CreateIconLabel(string glyph, LayoutOptions horizontalOptions)
    {
        var iconLabel = new Label
        {
            Text = glyph,
            HorizontalOptions = horizontalOptions
        };
        iconLabel.SetValue(VisualElement.StyleProperty, StaticResource("Label_Icon"));
        iconLabel.SetValue(Label.TextColorProperty, StaticResource("Color_VeryDark"));
        return iconLabel;
    }

    private Switch CreateOptionSwitch()
    {
        // InputTransparent passes taps through to the row's tap recognizer, so the row handler,
        // such as SetBiometrics, gets the tap instead of the switch toggling itself.
        var optionSwitch = new Switch
        {
            Margin = new Thickness(0.0),
            HorizontalOptions = LayoutOptions.End,
            OnColor = new Color(0.32941177f, 0.49411765f, 0.67058825f, 1f),
            InputTransparent = true
        };
        optionSwitch.SetValue(Switch.ThumbColorProperty, StaticResource("PrimaryColor"));
        return optionSwitch;
    }

    private Grid CreateRow(double horizontalPadding, double verticalPadding, EventHandler<TappedEventArgs> tapped, string icon, params View[] columnOneViews)
    {
        // Star widths of 1.1 and 9 give the icon column 1.1/10.1 of the width, about 11%. Padding
        // uses horizontalPadding for left and right and verticalPadding for top and bottom.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(1.1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(9.0, GridUnitType.Star))),
            Padding = new Thickness(horizontalPadding, verticalPadding)
        };
        // The version row passes null, so it gets no recognizer and ignores taps.
        if (tapped != null)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += tapped;
            row.GestureRecognizers.Add(tapGestureRecognizer);
        }
        row.Children.Add(CreateIconLabel(icon, LayoutOptions.Start));
        foreach (var view in columnOneViews)
        {
            Grid.SetColumn(view, 1);
            row.Children.Add(view);
        }
        return row;
    }

    private static BoxView CreateDivider()
    {
        return new BoxView
        {
            BackgroundColor = new Color(0.92941177f, 0.92941177f, 0.92941177f, 1f),
            HeightRequest = 1.0
        };
    }
}
