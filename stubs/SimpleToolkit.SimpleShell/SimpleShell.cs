// Stands in for SimpleToolkit.SimpleShell: a MAUI Shell whose own chrome is a custom Content view hosting the pages.
namespace SimpleToolkit.SimpleShell
{
    public class SimpleShell : Shell
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SimpleShell),
            propertyChanged: (b, o, n) =>
            {
                var shell = (SimpleShell)b;
                if (o is View old) shell.RemoveLogicalChild(old);
                if (n is View view) shell.AddLogicalChild(view);
            });

        /// <summary>The shell's chrome (tab bar, page host); a logical child of the shell.</summary>
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    /// <summary>Where the current page is shown inside SimpleShell.Content.</summary>
    public class SimpleNavigationHost : View;
}

namespace SimpleToolkit.SimpleShell.Native { internal class Placeholder; }
