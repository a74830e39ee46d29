/*
 * Builds the row template that shows each KeyValueModel as a name and value pair, and looks up the
 * row's label styles in the application resources. Tapping only writes a debug line.
 */
using System.Diagnostics;
using ZalteDor.Models;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class WorkerExpander : ContentView
{
    /// <summary>
    /// Mirrors BindingContext, so it is null until a context is set.
    /// </summary>
    object DataLoader => BindingContext;

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Debug.WriteLine($"WorkerExpander: {DataLoader != null}");
    }

    private static DataTemplate CreateKeyValueTemplate()
    {
        // The factory runs once per item, so every row gets its own grid and labels.
        return new DataTemplate(() =>
        {
            // Star weights 1 and 0.35 give the value column 0.35/1.35, about 26% of the width.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(0.35, GridUnitType.Star))
                },
                Margin = new Thickness(0, 5)
            };

            var nameLabel = new Label
            {
                Style = FindStyle("Label_VerySmall")
            };
            // The nameof paths follow renames of the KeyValueModel properties.
            nameLabel.SetBinding(Label.TextProperty, nameof(KeyValueModel.Name));
            Grid.SetColumn(nameLabel, 0);
            grid.Children.Add(nameLabel);

            var valueLabel = new Label
            {
                Style = FindStyle("Label_Small_Bold"),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            valueLabel.SetBinding(Label.TextProperty, nameof(KeyValueModel.Value));
            Grid.SetColumn(valueLabel, 1);
            grid.Children.Add(valueLabel);

            return grid;
        });
    }

    private static Style FindStyle(string key)
    {
        // Yields null when there is no application, the key is missing or the entry isn't a Style.
        if (Application.Current?.Resources != null
            && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return value as Style;
        }

        return null;
    }
}
