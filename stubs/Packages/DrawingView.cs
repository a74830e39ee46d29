// Stands in for CommunityToolkit.Maui's DrawingView: collects finger lines and renders them to PNG with SkiaSharp.
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;
using SkiaSharp;

namespace CommunityToolkit.Maui.Core
{
    /// <summary>
    /// The toolkit's IDrawingLine also has Granularity, ShouldSmoothPathWhenDrawn and its own
    /// GetImageStream. This stub keeps only the points, colour and width that the static
    /// GetImageStream below reads.
    /// </summary>
    public interface IDrawingLine
    {
        ObservableCollection<PointF> Points { get; }
        Color LineColor { get; }
        float LineWidth { get; }
    }

    public class DrawingLineCompletedEventArgs(IDrawingLine lastDrawingLine) : EventArgs
    {
        public IDrawingLine LastDrawingLine { get; } = lastDrawingLine;
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class DrawingLine : IDrawingLine
    {
        public ObservableCollection<PointF> Points { get; init; } = [];
        public Color LineColor { get; init; } = Colors.Black;
        public float LineWidth { get; init; } = 5;
    }

    public class DrawingView : View
    {
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(DrawingView), Colors.Black);
        public static readonly BindableProperty LineWidthProperty = BindableProperty.Create(nameof(LineWidth), typeof(float), typeof(DrawingView), 5f);
        public static readonly BindableProperty IsMultiLineModeEnabledProperty = BindableProperty.Create(nameof(IsMultiLineModeEnabled), typeof(bool), typeof(DrawingView), false);
        public static readonly BindableProperty ShouldClearOnFinishProperty = BindableProperty.Create(nameof(ShouldClearOnFinish), typeof(bool), typeof(DrawingView), false);

        public Color LineColor { get => (Color)GetValue(LineColorProperty); set => SetValue(LineColorProperty, value); }
        public float LineWidth { get => (float)GetValue(LineWidthProperty); set => SetValue(LineWidthProperty, value); }
        public bool IsMultiLineModeEnabled { get => (bool)GetValue(IsMultiLineModeEnabledProperty); set => SetValue(IsMultiLineModeEnabledProperty, value); }
        public bool ShouldClearOnFinish { get => (bool)GetValue(ShouldClearOnFinishProperty); set => SetValue(ShouldClearOnFinishProperty, value); }

        public ObservableCollection<IDrawingLine> Lines { get; } = [];

        public event EventHandler<DrawingLineCompletedEventArgs> DrawingLineCompleted;

        public void Clear() => Lines.Clear();

        /// <summary>Device side: a finger draws a line through these points (ignored while disabled).</summary>
        public void DrawLine(IEnumerable<PointF> points)
        {
            if (!IsEnabled) return;
            var line = new DrawingLine { Points = [.. points], LineColor = LineColor, LineWidth = LineWidth };
            if (!IsMultiLineModeEnabled) Lines.Clear();
            Lines.Add(line);
            DrawingLineCompleted?.Invoke(this, new DrawingLineCompletedEventArgs(line));
            if (ShouldClearOnFinish) Lines.Clear();
        }

        /// <summary>Renders the lines, scaled to fit, onto a PNG of the given size.</summary>
        public static ValueTask<Stream> GetImageStream(IEnumerable<IDrawingLine> lines, Size imageSize, Color background, CancellationToken token = default)
        {
            var list = lines.Where(l => l.Points.Count > 0).ToList();
            int w = Math.Max(1, (int)imageSize.Width), h = Math.Max(1, (int)imageSize.Height);
            using var surface = SKSurface.Create(new SKImageInfo(w, h));
            var canvas = surface.Canvas;
            canvas.Clear(Sk(background ?? Colors.Transparent));
            if (list.Count > 0)
            {
                var points = list.SelectMany(l => l.Points).ToList();
                float pad = list.Max(l => l.LineWidth), minX = points.Min(p => p.X) - pad, minY = points.Min(p => p.Y) - pad;
                float bw = points.Max(p => p.X) + pad - minX, bh = points.Max(p => p.Y) + pad - minY, scale = Math.Min(w / bw, h / bh);
                canvas.Translate((w - bw * scale) / 2, (h - bh * scale) / 2);
                canvas.Scale(scale);
                canvas.Translate(-minX, -minY);
                foreach (var line in list)
                {
                    using var paint = new SKPaint { Color = Sk(line.LineColor), StrokeWidth = line.LineWidth, Style = SKPaintStyle.Stroke,
                        IsAntialias = true, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round };
                    using var path = new SKPath();
                    path.MoveTo(line.Points[0].X, line.Points[0].Y);
                    foreach (var p in line.Points) path.LineTo(p.X, p.Y);
                    canvas.DrawPath(path, paint);
                }
            }
            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            var stream = new MemoryStream();
            data.SaveTo(stream);
            stream.Position = 0;
            return ValueTask.FromResult<Stream>(stream);
        }

        static SKColor Sk(Color c) => new((byte)(c.Red * 255), (byte)(c.Green * 255), (byte)(c.Blue * 255), (byte)(c.Alpha * 255));
    }
}
