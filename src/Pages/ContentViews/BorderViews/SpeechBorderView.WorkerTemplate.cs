/*
 * Builds, in code, the visual row used as a data template for a worker item: a three-column grid
 * showing the bound Name and Shift, plus a trailing arrow glyph. Tapping the row calls root's
 * WorkerSelected handler. Label styles are looked up by key, first in root's resources and then in
 * the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace ZalteDor.Pages.ContentViews.BorderViews;

[XamlFilePath("Pages\\ContentViews\\BorderViews\\SpeechBorderView.xaml")]
public partial class SpeechBorderView : ContentView
{
    private sealed partial class WorkerRowBuilder
    {
        /// <summary>
        /// Creates new controls on every call, so each templated item gets its own grid whose
        /// bindings resolve against that item's binding context.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // The two star columns split the leftover width equally between name and shift, while
            // the auto column takes only the arrow's width.
            var workerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                Padding = new Thickness(0, 16)
            };

            var workerTap = new TapGestureRecognizer();
            workerTap.Tapped += root.WorkerSelected;
            // The path "." binds the parameter to the whole binding context, meaning the worker
            // item itself rather than one of its properties.
            workerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            workerGrid.GestureRecognizers.Add(workerTap);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = FindResource("Label_VerySmall") as Style
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // No column is set, so this label stays in column 0.
            workerGrid.Children.Add(nameLabel);

            var shiftLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = FindResource("Label_VerySmall") as Style
            };
            shiftLabel.SetBinding(Label.TextProperty, "Shift");
            Grid.SetColumn(shiftLabel, 1);
            workerGrid.Children.Add(shiftLabel);

            var arrowLabel = new Label
            {
                Style = FindResource("Label_Icon") as Style,
                Text = "〉",
                Margin = new Thickness(0, 0),
                FontSize = 13.0,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Colors.LightGray
            };
            Grid.SetColumn(arrowLabel, 2);
            workerGrid.Children.Add(arrowLabel);

            return workerGrid;
        }

        private object FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to application-wide resources. A missing key yields null, and the "as
            // Style" casts then leave the label's Style null.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
