/*
 * Legend view whose bindable IsPlanification flag switches the first grid column and its name
 * label between a planification layout and a collapsed one.
 */
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.ContentElements;

public partial class PlanificationManagerLegenda : ContentView
{
    /// <summary>
    /// The change callback does not run for the default true, so the initial layout is whatever
    /// InitializeComponent builds.
    /// </summary>
    public static readonly BindableProperty IsPlanificationProperty =
        BindableProperty.Create(
            nameof(IsPlanification),
            typeof(bool),
            typeof(PlanificationManagerLegenda),
            defaultValue: true,
            propertyChanged: OnIsPlanificationChanged
        );

    public bool IsPlanification
    {
        get => (bool)GetValue(IsPlanificationProperty);
        set => SetValue(IsPlanificationProperty, value);
    }

    private static void OnIsPlanificationChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PlanificationManagerLegenda control)
        {
            if ((bool)newValue)
            {
                control.PlanificationName.Text = MyTeamTexts.Planifications_NamePlanification;
                // The column definition is replaced at index 0 rather than edited, giving it a
                // 0.45 star share of the width.
                control.Grid.ColumnDefinitions[0] = new ColumnDefinition(new GridLength(0.45, GridUnitType.Star));
            }
            else
            {
                control.PlanificationName.Text = string.Empty;
                // Auto sizes the column to its content, so clearing the label lets it shrink.
                control.Grid.ColumnDefinitions[0] = new ColumnDefinition(GridLength.Auto);
            }
        }
    }

    public PlanificationManagerLegenda()
    {
        InitializeComponent();
    }
}
