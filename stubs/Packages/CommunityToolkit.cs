// Stands in for CommunityToolkit.Maui: builder hook, Toast, StatusBarBehavior, BackgroundColorTo, ToObservableCollection.
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder untouched; the toolkit's method registers its handlers and services.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }
    public enum StatusBarStyle { Default, LightContent, DarkContent }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }

    public class ExpandedChangedEventArgs(bool isExpanded) : EventArgs
    {
        public bool IsExpanded { get; } = isExpanded;
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new(items);
    }
}

namespace CommunityToolkit.Maui.Core.Handlers { internal class Placeholder; }
namespace CommunityToolkit.Maui.Animations { internal class Placeholder; }
namespace CommunityToolkit.Maui.ApplicationModel { internal class Placeholder; }

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        /// <summary>Device side: raised with the text each time a toast is shown.</summary>
        public static event Action<string> Shown;

        public string Text { get; init; }
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration, TextSize = textSize };

        /// <summary>
        /// Only raises Shown; the toolkit's toast shows a platform message on screen.
        /// </summary>
        public Task Show(CancellationToken token = default)
        {
            Shown?.Invoke(Text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Only stores the colour and style; the toolkit's behavior applies them to the device's status
    /// bar.
    /// </summary>
    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);
        public static readonly BindableProperty StatusBarStyleProperty =
            BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

        public Color StatusBarColor { get => (Color)GetValue(StatusBarColorProperty); set => SetValue(StatusBarColorProperty, value); }
        public StatusBarStyle StatusBarStyle { get => (StatusBarStyle)GetValue(StatusBarStyleProperty); set => SetValue(StatusBarStyleProperty, value); }
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>Animates the background colour; sets it at once where no animation can run (no handler).</summary>
        public static Task<bool> BackgroundColorTo(this VisualElement element, Color color, uint rate = 16, uint length = 250, Easing easing = null)
        {
            var from = element.BackgroundColor ?? Colors.Transparent;
            var done = new TaskCompletionSource<bool>();
            try
            {
                element.Animate(nameof(BackgroundColorTo), t => element.BackgroundColor = Color.FromRgba(
                        from.Red + (color.Red - from.Red) * t, from.Green + (color.Green - from.Green) * t,
                        from.Blue + (color.Blue - from.Blue) * t, from.Alpha + (color.Alpha - from.Alpha) * t),
                    rate, length, easing, (_, cancelled) => done.TrySetResult(!cancelled));
            }
            catch (Exception)
            {
                element.BackgroundColor = color;
                done.TrySetResult(true);
            }
            return done.Task;
        }
    }
}
