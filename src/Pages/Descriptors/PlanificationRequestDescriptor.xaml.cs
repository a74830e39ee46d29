/*
 * Shows one planification request as a row of labels (type, status icon in its status colour, and
 * comment) inside a Grid. Only the bindable property's change callback fills the labels, by
 * reading the new Planification through extension methods and writing the named labels of the
 * instance that raised it.
 */
using ZalteDor.Models.Http.Response;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using Microsoft.Maui.Controls;

namespace ZalteDor.Pages.Descriptors;

public partial class PlanificationRequestDescriptor : Grid
{
    /// <summary>
    /// Default binding mode is OneTime, and the callback is passed last so it runs whenever the
    /// stored value changes.
    /// </summary>
    public static readonly BindableProperty PlanificationProperty = BindableProperty.Create( nameof( Planification ), typeof( Planification ), typeof( PlanificationRequestDescriptor ), default, BindingMode.OneTime, null, OnPlanificationChanged );
    public Planification Planification
    {
        get => (Planification) GetValue( PlanificationProperty );
        set => SetValue( PlanificationProperty, value );
    }

    public PlanificationRequestDescriptor()
    {
        InitializeComponent();
    }

    private static void OnPlanificationChanged( BindableObject bindable, object oldValue, object newValue )
    {
        // A null value or any other type leaves every label as it was.
        if ( newValue is Planification planification && bindable is PlanificationRequestDescriptor descriptor )
        {
            descriptor.PlanificationTypeLabel.Text = planification.ToTypeName();
            descriptor.PlanificationStatusLabel.Text = planification.ToStatusIcon();
            descriptor.PlanificationStatusLabel.TextColor = planification.ToStatusColor();
            // An empty or null comment clears the comment label, so a reused row shows no earlier
            // comment.
            if ( string.IsNullOrEmpty( planification.ComentarioModified ) ) { descriptor.PlanificationCommentLabel.Text = string.Empty; return; }
            // Line breaks become spaces so the comment reads as one line, for example
            // "late\nshift" shows as "late shift".
            descriptor.PlanificationCommentLabel.Text = planification.ComentarioModified.Replace( "\n", " " );
        }
    }
}
