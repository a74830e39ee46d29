// Stands in for LiveChartsCore.SkiaSharpView.Maui: PieChart and CartesianChart views holding LiveChartsCore series and axes.
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;

namespace LiveChartsCore.SkiaSharpView.Maui;

/// <summary>
/// Holds the series and settings as bindable properties but draws nothing, unlike the LiveCharts
/// views, which render the chart with SkiaSharp.
/// </summary>
public abstract class ChartView : View
{
    public static readonly BindableProperty SeriesProperty = BindableProperty.Create(nameof(Series), typeof(IEnumerable<ISeries>), typeof(ChartView));
    public static readonly BindableProperty TooltipPositionProperty = BindableProperty.Create(nameof(TooltipPosition), typeof(TooltipPosition), typeof(ChartView), TooltipPosition.Auto);
    public static readonly BindableProperty LegendPositionProperty = BindableProperty.Create(nameof(LegendPosition), typeof(LegendPosition), typeof(ChartView), LegendPosition.Hidden);
    public static readonly BindableProperty AnimationsSpeedProperty = BindableProperty.Create(nameof(AnimationsSpeed), typeof(TimeSpan), typeof(ChartView), TimeSpan.FromMilliseconds(800));

    public IEnumerable<ISeries> Series { get => (IEnumerable<ISeries>)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
    public TooltipPosition TooltipPosition { get => (TooltipPosition)GetValue(TooltipPositionProperty); set => SetValue(TooltipPositionProperty, value); }
    public LegendPosition LegendPosition { get => (LegendPosition)GetValue(LegendPositionProperty); set => SetValue(LegendPositionProperty, value); }
    public TimeSpan AnimationsSpeed { get => (TimeSpan)GetValue(AnimationsSpeedProperty); set => SetValue(AnimationsSpeedProperty, value); }
}

public class PieChart : ChartView;

public class CartesianChart : ChartView
{
    public static readonly BindableProperty XAxesProperty = BindableProperty.Create(nameof(XAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart));
    public static readonly BindableProperty YAxesProperty = BindableProperty.Create(nameof(YAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart));

    public IEnumerable<ICartesianAxis> XAxes { get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty); set => SetValue(XAxesProperty, value); }
    public IEnumerable<ICartesianAxis> YAxes { get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty); set => SetValue(YAxesProperty, value); }
}
