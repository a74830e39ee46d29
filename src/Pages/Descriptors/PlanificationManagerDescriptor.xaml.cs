/*
 * Shows one planification as a row with worker, type, status and an optional name, and makes the
 * row tappable. Both bindable properties are one-time, and their change callbacks do all the work.
 * Setting Planification fills every label and resizes the first column. Setting TappedCommand
 * attaches a tap recognizer whose parameter is the current Planification, so the two may be set in
 * either order.
 */
using ZalteDor.Models.Http.Response;
using Microsoft.Maui.Controls.Shapes;
using ZalteDor.Helpers.Extensions.ClassExtensions;

namespace ZalteDor.Pages.Descriptors;
public partial class PlanificationManagerDescriptor : Grid
{
    public static readonly BindableProperty PlanificationProperty =
    BindableProperty.Create(
        nameof(Planification),
        typeof(Planification),
        typeof(PlanificationManagerDescriptor),
        default(string),
        BindingMode.OneTime,
        propertyChanged: OnPlanificationChanged
    );
    public Planification Planification
    {
        get => (Planification)GetValue(PlanificationProperty);
        set => SetValue(PlanificationProperty, value);
    }
    /// <summary>
    /// Does nothing unless the new value is a Planification and the target is this view, so setting
    /// the property to null leaves the previous text in place.
    /// </summary>
    private static void OnPlanificationChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (newValue is Planification planification)
        {
            if (bindable is PlanificationManagerDescriptor view)
            {
                // For types "M" and "J" the name is blanked and column 0 becomes Auto, so the
                // empty label collapses it; other types give the name 0.45 of the star space.
                if (planification.tipo == "M" || planification.tipo == "J")
                {
                    // Index 0 is replaced in place, which requires the XAML to declare at least
                    // one column.
                    view.ColumnDefinitions[0] = new ColumnDefinition(GridLength.Auto);
                    view.PlanificationName.Text = string.Empty;
                }
                else
                {
                    view.ColumnDefinitions[0] = new ColumnDefinition(new GridLength(0.45, GridUnitType.Star));
                    view.PlanificationName.Text = planification.name;
                }

                // These four values are filled for every type, after the column choice.
                view.WorkerName.Text = planification.ToWorkerName();
                view.PlanificationType.Text = planification.ToTypeName();
                view.PlanificationStatus.Text = planification.ToStatusIcon();
                view.PlanificationStatus.TextColor = planification.ToStatusColor();
            }
        }
    }
    public static readonly BindableProperty TappedCommandProperty =
        BindableProperty.Create(
            nameof(TappedCommand),
            typeof(Command),
            typeof(PlanificationManagerDescriptor),
            default(string),
            BindingMode.OneTime,
            propertyChanged: OnTappedCommandChanged);
    public Command TappedCommand
    {
        get => (Command)GetValue(TappedCommandProperty);
        set => SetValue(TappedCommandProperty, value);
    }
    private static void OnTappedCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PlanificationManagerDescriptor view)
        {
            // The tap parameter is bound to Planification, so a tap passes the row's current
            // planification whichever is set first. Every change adds another recognizer and never
            // removes the old one.
            var tap = new TapGestureRecognizer() { Command = (Command)newValue };
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(Planification), source: view));
            view.GestureRecognizers.Add(tap);
        }
    }
    /// <summary>
    /// Named elements are created here, before any property callback can reach them.
    /// </summary>
    public PlanificationManagerDescriptor()
    {
        InitializeComponent();
    }
}
