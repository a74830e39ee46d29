/*
 * Draws five concentric blue rings on a Skia canvas that grow and fade over a repeating 2500 ms
 * cycle, and fades the whole canvas in or out as IsActive changes. A dispatcher timer, started on
 * each Loaded, recomputes a phase value from a stopwatch about 30 times per second and invalidates
 * the surface. The paint handler reads that phase to size, thicken and colour each ring.
 * ProgressBarDrawable draws a circular progress ring: a faint full track plus an arc, or one solid
 * circle once End reaches 1.
 */
using System.Diagnostics;
using CommunityToolkit.Maui.Alerts;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;

// ReSharper disable All

namespace ZalteDor.Pages.ContentViews.UI;

public partial class BluetoothCirclesView
{
    private readonly Stopwatch stopWatch;
    /// <summary>
    /// Fraction of the current 2500 ms cycle, written by the timer and read by the paint handler.
    /// </summary>
    private float phase;
    private readonly SKPaint paint;

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
        propertyName: nameof(IsActive),
        returnType: typeof(bool),
        declaringType: typeof(BluetoothCirclesView),
        defaultValue: false,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnIsActiveChanged);

    private static void OnIsActiveChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only the canvas opacity changes over 300 ms; the redraw timer keeps running whatever
        // IsActive is.
        if (bindable is BluetoothCirclesView ctrl)
            if ((bool)newValue)
                ctrl.CanvasView.FadeTo(1,300);
            else
                ctrl.CanvasView.FadeTo(0,300);

    }

    public BluetoothCirclesView()
    {
        InitializeComponent();
        
        // Screens shorter than 580 units get a smaller canvas, a smaller title and a different row
        // split.
        if (App.ScreenHeight < 580)
        {
            CanvasView.HeightRequest = 200;
            TitleLabel.FontSize = 16;
            MainGrid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }, 
                new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
        }

        stopWatch = new Stopwatch();

        paint = new SKPaint
        {
            Style = SKPaintStyle.Stroke
        };
        CanvasView.PaintSurface += OnCanvasViewPaintSurface;

        stopWatch.Start();
        // The redraw timer runs while the view is loaded: it starts at each Loaded and stops at the
        // first tick after Unloaded, so a view that has left the screen is neither redrawn nor kept.
        Loaded += (_, _) => Dispatcher.StartTimer(TimeSpan.FromMilliseconds(1000 / 30), () =>
        {
            // At 0.99 or more, one tick resets phase to 0.5 without redrawing; the next tick
            // recomputes it from the stopwatch, so one frame is skipped near the end of each
            // cycle.
            if (phase < 0.99)
            {
                // For example, 3750 ms elapsed gives 1250 / 2500 = 0.5.
                phase = (float)(stopWatch.Elapsed.TotalMilliseconds % 2500 / 2500);
                CanvasView.InvalidateSurface();
            }
            else
            {
                phase = 0.5f;
            }

            return IsLoaded;
        });
    }
 
    private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {
        SKImageInfo info = args.Info;
        SKCanvas canvas = args.Surface.Canvas;

        canvas.Clear();
        var center = new SKPoint(info.Width / 2, info.Height / 2);
         const int numHalos = 5;
        // Integer division: a 300 by 450 surface gives 300 / 15 = 20.
        float radius = Math.Min(info.Width, info.Height) / 15;

        for (var i = 0; i < numHalos; i++)
        {
            // Ring i sits at radius times (i + phase), so every ring moves out by one radius step
            // each cycle; with radius 20 and phase 0.5, ring 2 is at 50.
            var lowerRadius = radius * (i + phase);
            // Only the last ring (i = 4) changes its stroke width with phase; the others use
            // radius / 4.
            paint.StrokeWidth = radius / 2 * (i > numHalos-2 ? phase : 0.5f);
            var transparency = i switch
            {
                0 or 1 => (255),
                2 or 3 => (205 + 50 * (phase)),
                _ => (205 + 50 * phase)
            };
            // Rings 0 and 1 end up with alpha 0; the others get 50 - 50 * phase, which is 25 at
            // phase 0.5.
            paint.Color = new SKColor(30, 144, 255, (byte)(255 - transparency));
            canvas.DrawCircle(center.X, center.Y, lowerRadius, paint);
        }
    }

}

public class ProgressBarDrawable : IndeterminateBarDrawable, IDrawable
{
    public ProgressBarDrawable()
    {
        Start = 0.25;
    }

    public override void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.StrokeLineCap = StrokeLineCap;

        var width = dirtyRect.Width - Thickness;
        var height = dirtyRect.Height - Thickness;
        var left = Thickness / 2;
        var top = left;

        // Clamps End into the range 0 to 1 before drawing.
        End = End < 0 ? 0 : End > 1 ? 1 : End;

        if (End < 1)
        {
            // Draw the "leftover" portion of the circle
            canvas.StrokeColor = Color.WithAlpha(0.2f);
            // The track is drawn at 20% alpha and 90% thickness underneath the arc.
            canvas.StrokeSize = Thickness * 0.90f;
            canvas.DrawEllipse(left, top, width, height);
                
            // Draw the "in-progress" portion of the circle
            canvas.StrokeColor = Color;
            canvas.StrokeSize = Thickness;
            // The arc starts at Start * 360 degrees, which is 90 for the default 0.25.
            canvas.DrawArc(left, top, width, height, (float)Start * 360, (float)GetAngle(), true, false);
        }
        else
        {
            // Side-step the "leftover" portion; we're done!
            canvas.StrokeColor = Color;
            canvas.StrokeSize = Thickness;
            canvas.DrawEllipse(left, top, width, height);
        }
    }

    float GetAngle()
    {
        // Wraps a negative sweep into the positive range: Start 0.25 and End 0.5 give -90, which
        // becomes 270.
        var rv = (float)(Start - End) * 360;

        if (rv < 0)
        {
            rv = 360 + rv;
        }

        return rv;
    }
}
