/*
 * Builds the view for one anomaly row: a horizontal stack holding a red warning glyph and a small
 * text label that shows the bound item. Styles are looked up by key, first on the given elements,
 * then on parentValues, then in the application's resources.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class WorkerExpander : ContentView
{
    private sealed partial class AnomalyRowBuilder
    {
        readonly object[] parentValues = [];

        internal object LoadDataTemplate()
        {
            var parentView = new HorizontalStackLayout();
            parentView.Spacing = 15D;

            var iconLabel = new Label();
            iconLabel.Text = "⚠";
            iconLabel.SetValue(VisualElement.StyleProperty, FindResource("Label_Icon", iconLabel, parentView));
            iconLabel.TextColor = Colors.Red;
            iconLabel.FontSize = 14D;
            parentView.Children.Add(iconLabel);

            var textLabel = new Label();
            textLabel.VerticalOptions = LayoutOptions.Center;
            textLabel.SetValue(VisualElement.StyleProperty, FindResource("Label_VerySmall", textLabel, parentView));
            // Path "." binds Text to the whole BindingContext, so each item's own value is shown
            // as the text.
            textLabel.SetBinding(Label.TextProperty, new Binding("."));
            parentView.Children.Add(textLabel);

            return parentView;
        }

        private object FindResource(string key, params object[] elements)
        {
            // The first element whose own Resources holds the key wins, in argument order.
            foreach (var element in elements.Concat(parentValues ?? Array.Empty<object>()))
            {
                if (element is VisualElement provider && provider.Resources.TryGetValue(key, out var value))
                    return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            // With no match anywhere, the label's Style is set to null.
            return null;
        }
    }
}
