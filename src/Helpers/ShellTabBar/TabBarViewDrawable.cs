/*
 * Draws a tab bar background: a filled band whose top edge lies at y = innerRadius, with a rounded
 * notch dipping around CircleCenter. A filled circle of innerRadius is drawn at that center.
 * CircleCenter is set from outside and places every notch point.
 */
namespace ZalteDor.Helpers.ShellTabBar
{
    public class TabBarViewDrawable : IDrawable
    {
        private readonly float innerRadius;
        private readonly float outerRadius;
        private readonly Color color;

        public PointF CircleCenter { get; set; }

        public TabBarViewDrawable(float innerRadius, float outerRadius, Color color)
        {
            this.innerRadius = innerRadius;
            this.outerRadius = outerRadius;
            this.color = color;
        }

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            PathF path = CreatePath(dirtyRect);

            canvas.FillColor = color;
            canvas.FillPath(path);

            canvas.FillColor = color;
            canvas.FillCircle(CircleCenter.X, CircleCenter.Y, innerRadius);
        }

        private PathF CreatePath(RectF dirtyRect)
        {
            PathF path = new();

            PointF A, B, C, D, E, F = new PointF(CircleCenter.X, CircleCenter.Y + outerRadius);
            PointF G, H, I, J, K;

            float y = F.Y * 0.8f;
            // D and H are where the line y = 0.8·F.Y crosses the outerRadius circle around the
            // center, found by solving (x−cx)² + (y−cy)² = r². With inner 20, outer 30 and center
            // (100, 20): F = (100, 50), y = 40, discriminant 2000, D = (77.64, 40), H = (122.36,
            // 40). If the line misses the circle, the discriminant is negative and the points are
            // NaN.
            float x2_x1 = (float)(Math.Pow(CircleCenter.X, 2) + Math.Pow(CircleCenter.Y, 2) - Math.Pow(outerRadius, 2));

            float discriminant = (float)(Math.Pow(2 * CircleCenter.X, 2) - 4 * (Math.Pow(y, 2) - 2 * CircleCenter.Y * y + x2_x1));
            float x_1 = CircleCenter.X - (float)(Math.Sqrt(discriminant) / 2.0);
            float x_2 = CircleCenter.X + (float)(Math.Sqrt(discriminant) / 2.0);

            D = new PointF(Math.Min(x_1, x_2), y);
            H = new PointF(Math.Max(x_1, x_2), y);

            // Equals (D.Y−cy)²/(cx−D.X). In the example, 400/22.36 ≈ 17.89, so B = (59.75, 20) and
            // J = (140.25, 20), and A and K sit 10 further out.
            float tanTheta = (float)Math.Tan((float)(Math.PI / 2 - Math.Atan((CircleCenter.X - D.X) / (D.Y - CircleCenter.Y)))) * (D.Y - CircleCenter.Y);

            B = new PointF(D.X - tanTheta, innerRadius);
            J = new PointF(H.X + tanTheta, innerRadius);

            A = new PointF(B.X - (outerRadius - innerRadius), B.Y);
            K = new PointF(J.X + (outerRadius - innerRadius), J.Y);

            var shoulderScale = (float)((outerRadius - innerRadius) / Math.Sqrt(Math.Pow((D.X - B.X), 2) + Math.Pow((D.Y - B.Y), 2)));
            var shoulderDx = (D.X - B.X) * shoulderScale;
            var shoulderDy = (D.Y - B.Y) * shoulderScale;

            C = new PointF(B.X + shoulderDx, B.Y + shoulderDy);
            I = new PointF(J.X - shoulderDx, J.Y + shoulderDy);

            // E is where line C→D, extended, reaches F's height. G mirrors E about F.X, and
            // together they shape the dip to F and back up to H.
            float lineFactor = (F.Y - C.Y) / (D.Y - C.Y);
            float crossingX = C.X + lineFactor * (D.X - C.X);

            E = new PointF(crossingX, F.Y);
            G = new PointF(F.X + (F.X - crossingX), F.Y);

            path.MoveTo(0, innerRadius)
                .LineTo(A.X, A.Y)
                .QuadTo(B.X, B.Y, C.X, C.Y)
                .LineTo(D.X, D.Y)
                .QuadTo(E.X, E.Y, F.X, F.Y)
                .QuadTo(G.X, G.Y, H.X, H.Y)
                .LineTo(I.X, I.Y)
                .QuadTo(J.X, J.Y, K.X, K.Y)
                .LineTo(dirtyRect.Width, innerRadius)
                .LineTo(dirtyRect.Width, dirtyRect.Height)
                .LineTo(0, dirtyRect.Height)
                .Close();

            return path;
        }
    }
}
