/*
 * Draws progress with one ProgressBarDrawable kept for the control's whole life. Each bindable
 * property's change handler writes the new value into that drawable and invalidates the view.
 * Progress goes through MoveTo instead, which sets the drawable's End either at once or through a
 * short animation. The drawable is assigned once in the constructor, so the handlers only ever
 * change that same instance.
 */
namespace ZalteDor.Pages.ContentViews.UI;

/// <summary>
/// A ring filled clockwise up to Progress (0..1); with Smooth each change is animated.
/// </summary>
public class CircularProgressBar : GraphicsView
{
    private readonly ProgressBarDrawable bar = new();

    public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(CircularProgressBar), 0d,
        propertyChanged: (b, o, n) => ((CircularProgressBar)b).MoveTo((double)o, (double)n));
    public static readonly BindableProperty SmoothProperty = BindableProperty.Create(nameof(Smooth), typeof(bool), typeof(CircularProgressBar), false);
    public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(float), typeof(CircularProgressBar), 4f,
        propertyChanged: (b, _, n) => ((CircularProgressBar)b).Redraw(d => d.Thickness = (float)n));
    public static readonly BindableProperty StrokeLineCapProperty = BindableProperty.Create(nameof(StrokeLineCap), typeof(LineCap), typeof(CircularProgressBar), LineCap.Butt,
        propertyChanged: (b, _, n) => ((CircularProgressBar)b).Redraw(d => d.StrokeLineCap = (LineCap)n));
    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CircularProgressBar), Colors.Black,
        propertyChanged: (b, _, n) => ((CircularProgressBar)b).Redraw(d => d.Color = (Color)n));

    public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
    public bool Smooth { get => (bool)GetValue(SmoothProperty); set => SetValue(SmoothProperty, value); }
    public float Thickness { get => (float)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }
    public LineCap StrokeLineCap { get => (LineCap)GetValue(StrokeLineCapProperty); set => SetValue(StrokeLineCapProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

    public CircularProgressBar()
    {
        Drawable = bar;
    }

    /// <summary>
    /// Every property change goes through here so the drawable is changed and the view repainted in
    /// one step. Without Invalidate the new value would not be drawn until something else repaints
    /// the view.
    /// </summary>
    private void Redraw(Action<ProgressBarDrawable> change)
    {
        change(bar);
        Invalidate();
    }

    private void MoveTo(double from, double to)
    {
        // Any running animation is stopped first, so a fast series of changes cannot leave an
        // older animation writing End after the newer value has been set.
        this.AbortAnimation(nameof(Progress));
        // Only increases are animated. With Smooth, 0.2 to 0.5 steps End through the values
        // between over 100 ms. Going from 0.5 to 0.2, or any change without Smooth, sets End
        // straight to 0.2.
        if (Smooth && from < to)
            this.Animate(nameof(Progress), v => Redraw(d => d.End = v), from, to, length: 100);
        else
            Redraw(d => d.End = to);
    }
}
