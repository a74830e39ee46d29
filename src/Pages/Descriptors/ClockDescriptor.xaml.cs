/*
 * Shows one clocking record as a grid row. Setting the bindable Clock fills a map pin, a direction
 * icon and its colour, the HH:mm time and an incidence label, while the constructor picks column
 * widths from the screen width. Tapping the row passes the same record to the hosting ClocksPage
 * or CalendarPage to open a map, but only when geo holds a usable value.
 */
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Views.WorkerPages;
using System.Globalization;

namespace ZalteDor.Pages.Descriptors;

public partial class ClockDescriptor : Grid
{
    public Clocking Clock { get => (Clocking)GetValue(ClockProperty); set => SetValue(ClockProperty, value); }
    /// <summary>
    /// Each change runs OnClockingChanged, so the labels refresh whenever Clock is set or rebound,
    /// not only at construction.
    /// </summary>
    public static readonly BindableProperty ClockProperty = BindableProperty.Create(
         nameof(Clock), typeof(Clocking), typeof(ClockDescriptor), propertyChanged: OnClockingChanged);

    private static void OnClockingChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (newValue is Models.Http.Response.Clocking clocking)
        {
            if (bindable is ClockDescriptor clockDescriptor)
            {
                // The pin shows only when geo is non-empty and not one of the literal strings "0",
                // "0.0,0.0", "-1,-1" or "0,0"; ClockTapped repeats this test, so both must be kept
                // in step.
                clockDescriptor.LastClockPin.IsVisible = !string.IsNullOrEmpty(clocking.geo)
                        && !clocking.geo.Equals("0")
                        && !clocking.geo.Equals("0.0,0.0")
                        && !clocking.geo.Equals("-1,-1")
                        && !clocking.geo.Equals("0,0");

                // Only an exact, case-sensitive "e" gets the first colour and glyph; any other
                // value gets the second.
                clockDescriptor.DirectionIcon.TextColor = clocking.sentido.Equals("e") ? Color.FromRgba("#B5E1BE") : Color.FromRgba("#E88989");
                clockDescriptor.DirectionIcon.Text = clocking.sentido.Equals("e") ? "\uF090" : "\uF08B";

                // hora must match yyyyMMddHHmmss exactly or ParseExact throws; a value ending in
                // 083005 displays as 08:30.
                var date = DateTime.ParseExact(clocking.hora, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                clockDescriptor.LastClockDate.Text = date.ToString("HH:mm");

                clockDescriptor.LastClockIncidenceColor.TextColor = clocking.inputs.incidencia.ToInputColor();

                clockDescriptor.LastClockIncidenceText.Text = clocking.inputs.incidencia.ToInputName();
            }
        }
    }
    public ClockDescriptor()
    {
        InitializeComponent();

        // CLOCK DATE
        if (App.ScreenWith < 350)
        {
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(){ Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(){ Width = new GridLength(4.5, GridUnitType.Star) }
            };
            LastClockDate.VerticalOptions = LayoutOptions.Center;       
        }
        else if (App.ScreenWith < 380)
        {
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition(){ Width = new GridLength(1.1, GridUnitType.Star) },
                new ColumnDefinition(){ Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition(){ Width = new GridLength(4.5, GridUnitType.Star) }
            };
        }
       
    }

    void ClockTapped(object sender, TappedEventArgs e)
    {
        var currentPage = Shell.Current.CurrentPage;
        var hasPosition = !string.IsNullOrEmpty(Clock.geo)
                                    && !Clock.geo.Equals("0")
                                    && !Clock.geo.Equals("0.0,0.0")
                                    && !Clock.geo.Equals("-1,-1")
                                    && !Clock.geo.Equals("0,0");
        // Tapping a record without a usable position does nothing.
        if (!hasPosition)
            return;

        // Any other hosting page type ignores the tap.
        if (currentPage is ClocksPage clocksPage)
        {
            clocksPage?.OpenMap(Clock);
        }
        else if (currentPage is CalendarPage calendarPage)
        {
            calendarPage.OpenMap(Clock);
        }
    }
}
