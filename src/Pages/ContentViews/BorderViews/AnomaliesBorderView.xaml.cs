/*
 * Shows a list of anomaly messages as warning rows in a view that fades in and out. Setting
 * Anomalies runs OnAnomaliesChanged, which adds one icon-and-text row per string to the
 * AnomaliesStack from the XAML and then fades the view in. Tapping the close control fades the
 * view out and hides it.
 */
namespace ZalteDor.Pages.ContentViews.BorderViews;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Layouts;

public partial class AnomaliesBorderView : ContentView
{
    /// <summary>
    /// The default value is null. A null value or one that is not a List&lt;string&gt; adds
    /// nothing.
    /// </summary>
    public static readonly BindableProperty AnomaliesProperty =
         BindableProperty.Create(nameof(Anomalies), typeof(List<string>), typeof(AnomaliesBorderView), null, BindingMode.OneTime, propertyChanged: OnAnomaliesChanged);

    public List<string> Anomalies
    {
        get => (List<string>)GetValue(AnomaliesProperty);
        set => SetValue(AnomaliesProperty, value);
    }

    /// <summary>
    /// Show is awaited after each row is added, so the fade-in starts once the first row exists. An
    /// empty list adds no rows and never shows the view.
    /// </summary>
    private static async void OnAnomaliesChanged(BindableObject bindable, object oldValue, object newValue)
    {
       if (newValue is List<string> anomaliesList)
       {
            var content = bindable as AnomaliesBorderView;
            if (content is not null)
            {
                foreach (string anomaly in anomaliesList)
                {
                    var stackLayout = new HorizontalStackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        Spacing = 15,
                        Margin = new Thickness(0, 5)
                    };

                    var icon = new Label
                    {
                        Text = "⚠",
                        FontSize = 12,
                        TextColor = Colors.White,
                        Style = (Style)Application.Current.Resources["Label_Icon"]
                    };

                    var label = new Label
                    {
                        Text = anomaly,
                        FontSize = 12,
                        TextColor = Colors.White,
                        Style = (Style)Application.Current.Resources["Label_VerySmall"]
                    };

                    stackLayout.Children.Add(icon);
                    stackLayout.Children.Add(label);

                    // New rows are added after any rows already in the stack rather than replacing
                    // them.
                    content.AnomaliesStack.Children.Add(stackLayout);

                    await content.Show();
                }

            }
        }
    }

    public AnomaliesBorderView()
    {
        InitializeComponent();
    }

    private async Task Show()
    {
        // The view is made visible before the fade, so the change in opacity can be seen.
        IsVisible = true;
        await this.FadeTo(1, 400);
    }

    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        // The view fades to transparent first and is hidden only after a 10 ms pause. Show
        // reverses these steps.
        await this.FadeTo(0, 250);
        await Task.Delay(10);
        IsVisible = false;
    }
}
