namespace ZalteDor.Pages.ContentElements;

/// <summary>
/// Represents a content view that displays a legend for a calendar.
/// </summary>
public partial class CalendarLegenda : ContentView
{


    /// <summary>
    /// Gets or sets a value indicating whether the legend is in a small state.
    /// </summary>
    public bool IsSmall
    {
        get => (bool)GetValue(IsSmallProperty);
        set => SetValue(IsSmallProperty, value);
    }

    /// <summary>
    /// The backing store for the <see cref="IsSmall"/> bindable property.
    /// </summary>
    public static readonly BindableProperty IsSmallProperty = BindableProperty.Create(nameof(IsSmall), typeof(bool), typeof(CalendarLegenda), null, BindingMode.OneTime, propertyChanged: OnIsSmallChanged);

    /// <summary>
    /// Called when the <see cref="IsSmall"/> property changes.
    /// </summary>
    /// <param name="bindable">The object on which the property changed.</param>
    /// <param name="oldValue">The old value of the property.</param>
    /// <param name="newValue">The new value of the property.</param>
    private static void OnIsSmallChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CalendarLegenda control)
        {
            // Every child of the grid is visited, but only Labels are restyled, so all seven
            // weekday headings change together.
            foreach (IView item in control.MainGrid)
            {
                if (item is Label label)
                {
                    // A FontSize set directly on the label takes precedence over any FontSize
                    // setter in the style assigned next, so these headings render at 12 whatever
                    // Label_VerySmall specifies.
                    label.FontSize = 12;
                    // The resource indexer throws if the key is missing, so Label_VerySmall must
                    // be defined in the application-level resources.
                    label.Style = (Style)Application.Current.Resources["Label_VerySmall"];
                }
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalendarLegenda"/> class.
    /// </summary>
    public CalendarLegenda()
    {
        InitializeComponent();
    }
}
