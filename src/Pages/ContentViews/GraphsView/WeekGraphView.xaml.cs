/*
 * Displays a seven-day chart from a bound list of series, with a row of per-day totals under it
 * and a legend that taps toggle. Setting ItemsSource pushes the series and the current XAxis and
 * YAxis arrays into the WeekView chart, sums the first four series per day and rebuilds the totals
 * row. Setting MaxValue builds a fresh hidden Y axis and hands it to the chart at once. The totals
 * row and the legend are built in code and added to MainView. Any failure while applying a source
 * hides the whole view.
 */
using LiveChartsCore;
using LiveChartsCore.Kernel.Drawing;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Maui;
using LiveChartsCore.SkiaSharpView.Painting;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Resources.Texts.Pages;
using SkiaSharp;

namespace ZalteDor.Pages.ContentViews.GraphsView;

public partial class WeekGraphView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
        nameof(ItemsSource),
        typeof(List<ISeries>),
        typeof(WeekGraphView),
        defaultValue: null,
        BindingMode.OneWay,
        propertyChanged: OnItemsSourceChanged);

    public List<ISeries> ItemsSource
    {
        get => (List<ISeries>)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// A null or non-list value is ignored, which leaves the previous chart, totals and visibility
    /// as they were.
    /// </summary>
    static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is WeekGraphView view)
        {
            if (newValue is List<ISeries> seriesList)
            {
                // Any exception here hides the whole view instead of propagating. Examples are
                // fewer than four series, a values list shorter than seven, or a missing style
                // resource.
                try
                {
                    view.WeekView.Series = seriesList;
                    // The axes are read from the properties at this moment; a MaxValue set later
                    // applies its own axis.
                    view.WeekView.XAxes = view.XAxis;
                    view.WeekView.YAxes = view.YAxis;

                    // One running total per day column, matching the seven grid columns below.
                    var sums = new List<int> { 0, 0, 0, 0, 0, 0, 0 };
                    // Only the first four series count toward the totals, and a series whose
                    // Values is not a List<int> adds nothing. Example: values 60, 30, 0 and 15 for
                    // day k give 105 in sums[k].
                    for (var j = 0; j < 4; j++)
                    {
                        if (seriesList[j].Values is List<int> valuesList)
                        {
                            for (var k = 0; k < 7; k++)
                            {
                                sums[k] = sums[k] + valuesList[k];
                            }
                        }
                    }

                    // Drops the totals row left by an earlier source so that repeated changes
                    // don't stack rows. On the first call valuesGrid is still null and is not
                    // found.
                    if (view.MainView.Children.Contains(view.valuesGrid))
                    {
                        view.MainView.Children.Remove(view.valuesGrid);
                    }
                    
                    // Seven equal star columns line the labels up under the day columns, and the
                    // negative top margin pulls the row 20 units up toward the chart.
                    var grid = new Grid
                    {
                        ColumnDefinitions =
                        [
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(GridLength.Star),
                        ],
                        Margin = new Thickness(0, -20, 0, 0),
                    };

                    view.valuesGrid = grid;
                    
                    for (var i = 0; i < 7; i++)
                    {
                        // A zero sum shows "00:00" directly, and any other sum is formatted by
                        // ToMinutesToHHMM.
                        var label = new Label
                        {
                            FontSize = 9,
                            HorizontalOptions = LayoutOptions.Center,
                            Style = (Style)Application.Current.Resources["Label_VerySmall"],
                            Text = sums[i] != 0 ? sums[i].ToMinutesToHHMM() : "00:00",
                        };

                        view.valuesGrid.Children.Add(label);

                        Grid.SetColumn(label, i);
                    }
                    
                    view.MainView.Children.Add(view.valuesGrid);
                    // A valid source shows the card again after an earlier one hid it.
                    view.IsVisible = true;
                }
                catch
                {
                    view.IsVisible = false;
                }
            }
        }
    }

    public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(
        nameof(MaxValue),
        typeof(int),
        typeof(WeekGraphView),
        defaultValue: null,
        BindingMode.OneWay,
        propertyChanged: OnMaxValueChanged);

    public int MaxValue
    {
        get => (int)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    /// <summary>
    /// Each change replaces YAxis with a new single axis that has no labels, and MaxLimit adds 60
    /// above the value. Example: a MaxValue of 480 gives a top limit of 540.
    /// </summary>
    static void OnMaxValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is WeekGraphView view)
        {
            // The chart takes the new axis at once; an ItemsSource change assigns YAxes again.
            view.WeekView.YAxes = view.YAxis =
            [
                new Axis
                {
                    IsVisible = false,
                    TextSize = 0,
                    LabelsRotation = 0,
                    MinStep = 0,
                    MaxLimit = (int)newValue + 60,
                }
            ];
        }
    }

    public WeekGraphView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Read only when an ItemsSource change is applied; YAxis is also rewritten by each MaxValue
    /// change.
    /// </summary>
    public Axis[] XAxis { get; set; }
    public Axis[] YAxis { get; set; }

    /// <summary>
    /// True while the legend is shown or fading in, and flipped on each tap before the fade starts.
    /// </summary>
    bool isLegendaVisible;
    /// <summary>
    /// The totals row currently in MainView, kept so that the next ItemsSource change can remove
    /// it.
    /// </summary>
    Grid valuesGrid;
    /// <summary>
    /// Null until the first tap builds it, then reused for every later toggle.
    /// </summary>
    Grid legendaGrid;

    /// <summary>
    /// Each tap toggles the legend. The first tap builds it lazily, and after that it fades between
    /// opacity 0 and 1 over 250 ms.
    /// </summary>
    async void WeekGraphTapped(object sender, TappedEventArgs e)
    {
        if (legendaGrid is null)
        {
            legendaGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0,
                IsVisible = false,
                RowSpacing = 8,
                ColumnSpacing = 20,
                RowDefinitions =
                [
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                ],
                ColumnDefinitions =
                [
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                ],
                Margin = new Thickness(15)
            };

            // texts and colors pair by index, one legend row per entry. Both hold five items to
            // match the loop bound below.
            var texts = new List<string>
            {
                HomeText.Graph_WorkedIn,
                HomeText.Graph_WorkedOut,
                HomeText.Graph_NoProductive,
                HomeText.Graph_Justify,
                HomeText.Graph_NoJustify
            };

            var colors = new List<string>
            {
                "#B5EECD",
                "#ADD6FF",
                "#FFF5B3",
                "#F0C3A2",
                "#F8C1BA"
            };

            for (var i = 0; i < 5; i++)
            {
                var label = new Label
                {
                    Text = texts[i],
                    Style = (Style)Application.Current.Resources["Label_Small_Bold"],
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // Color.FromArgb parses each hex string, and a CornerRadius of 50 on a 10 by 10
                // box draws a round dot.
                var boxColor = new BoxView
                {
                    Color = Color.FromArgb(colors[i]),
                    Background = Colors.Transparent,
                    CornerRadius = 50,
                    HeightRequest = 10,
                    WidthRequest = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // The label goes in the star column and the dot in the auto column of the same
                // row.
                Grid.SetRow(label, i);
                Grid.SetRow(boxColor, i);

                Grid.SetColumn(label, 0);
                Grid.SetColumn(boxColor, 1);

                legendaGrid.Children.Add(label);
                legendaGrid.Children.Add(boxColor);
            }

            MainView.Add(legendaGrid);
        }

        isLegendaVisible = !isLegendaVisible;

        // The legend is made visible before fading in so that the fade can be seen. It is hidden
        // only after fading out, so once transparent it drops out of layout and input.
        if (isLegendaVisible) legendaGrid.IsVisible = true;

        await legendaGrid.FadeTo(isLegendaVisible ? 1 : 0, 250);

        if (!isLegendaVisible) legendaGrid.IsVisible = false;
    }

    /// <summary>
    /// Returns the localized weekday name for a column counted from six days before today: offset 0
    /// is that day and offset 6 is today. Example: on a Wednesday, offset 0 gives Thursday and
    /// offset 6 gives Wednesday.
    /// </summary>
    static string GetDayText(int offset)
    {
        var firstDay = DateTime.Today.AddDays(-6);
        var dayOfWeek = firstDay.AddDays(offset).DayOfWeek;

        // Sunday maps to Day0, in line with DayOfWeek.Sunday being 0, while Monday to Saturday map
        // to Day1 to Day6.
        return dayOfWeek switch
        {
            DayOfWeek.Monday => CalendarText.Day1,
            DayOfWeek.Tuesday => CalendarText.Day2,
            DayOfWeek.Wednesday => CalendarText.Day3,
            DayOfWeek.Thursday => CalendarText.Day4,
            DayOfWeek.Friday => CalendarText.Day5,
            DayOfWeek.Saturday => CalendarText.Day6,
            DayOfWeek.Sunday => CalendarText.Day0,
            _ => string.Empty
        };
    }
}
