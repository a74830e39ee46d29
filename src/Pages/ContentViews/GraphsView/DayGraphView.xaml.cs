/*
 * Shows a chart from a bound list of series and a label from a bound string, each copied into a
 * named child element by its property-changed callback. Tapping the chart toggles the legend: it
 * fades the legend out and stretches the chart and time-span layout across two grid columns, and
 * the next tap restores them. The named children come from the markup loaded by
 * InitializeComponent.
 */
using LiveChartsCore;

namespace ZalteDor.Pages.ContentViews.GraphsView;

public partial class DayGraphView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(List<ISeries>), typeof(DayGraphView), null, BindingMode.OneWay, propertyChanged: OnItemsSourceChanged);

    public List<ISeries> ItemsSource
    {
        get => (List<ISeries>)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a List<ISeries> is applied; null or any other type leaves the chart, rotation and
        // visibility unchanged. An empty list hides the view and a later non-empty one shows it.
        if (newValue is List<ISeries> series)
        {
            DayGraphView view = bindable as DayGraphView;
            if (view is not null)
            {
                if (series.Count > 0)
                {
                    view.DayGraph.Series = series;
                    view.IsVisible = true;
                    view.DayGraph.Rotation = 270;
                }
                else
                    view.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// The default empty string does not raise the callback, so the label keeps its markup text
    /// until a value is bound.
    /// </summary>
    public static readonly BindableProperty PercentuageProperty = BindableProperty.Create(nameof(Percentuage), typeof(string), typeof(DayGraphView), "", BindingMode.OneWay, propertyChanged: OnPercentuageChanged);

    public string Percentuage
    {
        get => (string)GetValue(PercentuageProperty);
        set => SetValue(PercentuageProperty, value);
    }

    private static void OnPercentuageChanged(BindableObject bindable, object oldValue, object newValue)
    {
        DayGraphView view = bindable as DayGraphView;
        if (view is not null)
            view.PercentuageLabel.Text = (string)newValue;
    }

    /// <summary>
    /// Starts false, so the legend is visible until the first tap.
    /// </summary>
    bool isLegendaHided;

    public DayGraphView()
    {
        InitializeComponent();
    }

    private void DayGraph_Tapped(object sender, TappedEventArgs e)
    {
        // First tap sets true, giving opacity 0 and span 2; a second tap returns to opacity 1 and
        // span 1.
        isLegendaHided = !isLegendaHided;

        double legendOpacity = isLegendaHided ? 0 : 1;
        int columnSpan = isLegendaHided ? 2 : 1;

        Grid.SetColumnSpan(DayGraph, columnSpan);
        Grid.SetColumnSpan(TimeSpanStackLayout, columnSpan);
        LegendGrid.Opacity = legendOpacity;
    }
}
