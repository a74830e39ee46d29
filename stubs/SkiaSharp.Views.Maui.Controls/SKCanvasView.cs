// Stands in for SkiaSharp.Views.Maui.Controls' SKCanvasView: a view the app paints on a real SKSurface.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        SKSurface surface;
        SKImageInfo info;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Raises PaintSurface on a surface of the view's size (its requested size before layout, else 100).</summary>
        public void InvalidateSurface()
        {
            int w = Pixels(Width, WidthRequest), h = Pixels(Height, HeightRequest);
            if (surface == null || info.Width != w || info.Height != h)
            {
                surface?.Dispose();
                info = new SKImageInfo(w, h);
                surface = SKSurface.Create(info);
            }
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }

        static int Pixels(double size, double request) => (int)(size > 0 ? size : request > 0 ? request : 100);
    }
}
