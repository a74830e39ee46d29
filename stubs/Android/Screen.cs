// Stands in for what MAUI's Android Shell renderer and navigation do with the screen: the Shell's current content page is
// created (ShellContent.GetOrCreateContent) whenever the current item changes; every page shown gets a handler and is laid out
// to the screen (392.7x850.9 units) when it appears.
using Microsoft.Maui.Platform;

namespace AndroidHost
{
    static class Screen
    {
        public static void Attach(Window window, IMauiContext context, UiThread ui)
        {
            var watched = new HashSet<Element>();
            void Realize()
            {
                if (window.Page is Shell { CurrentItem.CurrentItem.CurrentItem: IShellContentController content })
                    Watch(content.GetOrCreateContent());
            }
            void Watch(Element e)
            {
                if (!watched.Add(e)) return;
                if (e is Page { Handler: null } page)
                {
                    page.ToHandler(context);
                    page.Appearing += (_, _) => ui.Dispatch(() => Layout(page, new Rect(0, 0, 1080 / 2.75, 2340 / 2.75)));
                }
                if (e is Shell or ShellItem or ShellSection)
                    e.PropertyChanged += (_, a) => { if (a.PropertyName == nameof(Shell.CurrentItem)) { Realize(); ui.Dispatch(Realize); } };
                foreach (var child in (e as Shell)?.Items ?? (e as ShellItem)?.Items.Cast<Element>() ?? []) Watch(child);
            }
            window.DescendantAdded += (_, a) => Watch(a.Element);
            Watch(window.Page);
            Realize();
        }

        /// <summary>A layout pass as the platform views would run it: each view measured and arranged, then its children.</summary>
        static void Layout(IView view, Rect bounds)
        {
            view.Measure(bounds.Width, bounds.Height);
            view.Arrange(bounds);
            if (view is ICrossPlatformLayout layout)
            {
                layout.CrossPlatformMeasure(bounds.Width, bounds.Height);
                layout.CrossPlatformArrange(new Rect(Point.Zero, bounds.Size));
            }
            foreach (var child in (view as IVisualTreeElement)?.GetVisualChildren().OfType<IView>() ?? []) Layout(child, child.Frame);
        }
    }
}
