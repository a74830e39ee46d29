/*
 * Renders one day as a bordered, expandable row showing the day number, weekday name, shift colour
 * and shift text, plus a warning icon when the day has anomalies. Setting DayModel fills these
 * controls through OnDayModelChanged. The expander's detail view is created only on the first
 * expansion, from the expander's BindingContext. Later expansions and collapses reuse it through
 * ShowContent and HideContent, and the arrow rotation follows the expanded state.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.ContentViews.Expanders;

namespace ZalteDor.Pages.ContentViews.BorderViews;

public partial class DayExpandibleBorderView : ContentView
{
    /// <summary>
    /// OneTime mode means the view is filled from the first bound value, and the change callback
    /// does the filling.
    /// </summary>
    public static readonly BindableProperty DayModelProperty =
        BindableProperty.Create(nameof(DayModel), typeof(DayModel), typeof(DayExpandibleBorderView),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnDayModelChanged);

    public DayModel DayModel
    {
        get => (DayModel)GetValue(DayModelProperty);
        set => SetValue(DayModelProperty, value);
    }

    private static void OnDayModelChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-DayModel value leaves the controls as they are.
        if (newValue is not DayModel dayModel) return;
        if (bindable is not DayExpandibleBorderView view) return;

        view.DayNumber.Text = dayModel.DateTime.Day.ToString();
        // A day with no shift (its id not among the loaded shifts) shows no colour and no day type.
        view.DayNumberBorder.BackgroundColor = dayModel.Shift?.color.ToIntColor() ?? Colors.Transparent;
        // "dddd" gives the full weekday name in the current culture, for example "Monday" in
        // English.
        view.DataLabel.Text = dayModel.DateTime.ToString("dddd", System.Globalization.CultureInfo.CurrentCulture);
        view.DayTypeLabel.Text = dayModel.Shift?.texto;

        if (dayModel.HasAnomalies)
        {
            var warningLabel = new Label
            {
                Text = "⚠",
                Style = (Style)Application.Current!.Resources["Label_Icon"],
                FontSize = 15,
                Margin = 5,
                TextColor = Color.FromArgb("#EC604A"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            // Spanning two columns with End alignment puts the icon at the far right of the row.
            Grid.SetColumnSpan(warningLabel, 2);
            view.MainGrid.Children.Add(warningLabel);
        }
    }

    public DayExpandibleBorderView()
    {
        InitializeComponent();
    }

    private void ExpanderTapped(object sender, ExpandedChangedEventArgs e)
    {
        // IsExpanded already holds the new state when this handler runs.
        if (Expander.IsExpanded)
        {
            Animate(true);
            if (Expander.Content is not null)
            {
                ((DayBorderExpander)Expander.Content).ShowContent();
                return;
            }

            Expander.Content = new DayBorderExpander((Expander.BindingContext as DayModel)!);
        }
        else
        {
            ((DayBorderExpander)Expander.Content).HideContent();
            Animate(false);
        }
    }

    private void Animate(bool open)
    {
        // The arrow points one way at 270 degrees when open and the other way at 90 degrees when
        // closed.
        ArrowLabel.Rotation = open ? 270 : 90;
    }
}
