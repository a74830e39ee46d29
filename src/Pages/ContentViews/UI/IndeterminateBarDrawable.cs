namespace ZalteDor.Pages.ContentViews.UI;

/// <summary>
/// An arc of a ring from Start to End (fractions of a turn), Thickness wide.
/// </summary>
public class IndeterminateBarDrawable : IDrawable
{
    public double Start { get; set; }
    public double End { get; set; }
    public float Thickness { get; set; } = 4;
    public LineCap StrokeLineCap { get; set; }
    public Color Color { get; set; } = Colors.Black;

    public virtual void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.StrokeLineCap = StrokeLineCap;
        canvas.StrokeColor = Color;
        canvas.StrokeSize = Thickness;
        canvas.DrawArc(Thickness / 2, Thickness / 2, dirtyRect.Width - Thickness, dirtyRect.Height - Thickness, (float)Start * 360, (float)End * 360, true, false);
    }
}
