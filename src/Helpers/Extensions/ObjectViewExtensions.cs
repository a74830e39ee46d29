/*
 * Short UI feedback animations: a background flash, a scale press and opacity fades. Each awaits
 * small delays, so callers can await the whole effect.
 */
namespace ZalteDor.Helpers.Extensions
{
    public static class ObjectViewExtensions
    {
        public static async Task TapEffect(this object objectView, string color, bool transparent = false)
        {
            // Senders that are not a View are ignored. After 65 ms the background goes to White or
            // Transparent, not back to its previous color.
            if (objectView is not View view) return;
            view.BackgroundColor = Color.FromArgb(color);
            await Task.Delay(65);
            view.BackgroundColor = transparent ? Colors.Transparent : Colors.White;
            await Task.Delay(20);
        }
        public static async Task ClickEffect(this object objectView, double strong = 0.975)
        {
            if (objectView is not View view) return;
            view.Scale = strong;
            await Task.Delay(40);
            view.Scale = 1;
            await Task.Delay(10);
        }

        public static async Task FadeView(this View view, bool visible = true)
        {
            await Task.Delay(10);
            // Fades in over 300 ms or out over 100 ms. IsVisible is not changed, so a faded-out
            // view keeps its place in the layout.
            await view.FadeTo(visible ? 1 : 0, (uint)(visible ? 300 : 100));
            await Task.Delay(10);
        }

        public static async Task ShowMainView(this View view)
        {
            // The view is made visible first so the fade can be seen; it should start below
            // opacity 1.
            view.IsVisible = true;
            await Task.Delay(10);
            await view.FadeTo(1, 250);
        }
    }
}
