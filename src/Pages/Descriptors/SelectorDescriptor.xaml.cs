/*
 * Shows a selector's name beside a colour label in a Grid, filling both from a SelectorModel in
 * the bindable property's change callback. Year selectors get the same colour drawn partly
 * transparent.
 */
using ZalteDor.Models.UIModels;
using ZalteDor.Helpers.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalteDor.Pages.Descriptors;

public partial class SelectorDescriptor : Grid
{
    public static readonly BindableProperty SelectorProperty = BindableProperty.Create( nameof( Selector ), typeof( SelectorModel ), typeof( SelectorDescriptor ), default, BindingMode.OneTime, null, OnSelectorChanged );

    public SelectorModel Selector
    {
        get => (SelectorModel) GetValue( SelectorProperty );
        set => SetValue( SelectorProperty, value );
    }

    public SelectorDescriptor()
    {
        InitializeComponent();
    }

    private static void OnSelectorChanged( BindableObject bindable, object oldValue, object newValue )
    {
        // A null or non-SelectorModel value leaves the labels unchanged.
        if ( newValue is SelectorModel selector && bindable is SelectorDescriptor descriptor )
        {
            descriptor.LabelText.Text = selector.Name;
            var labelColor = selector.Color.ToIntColor();
            if ( selector.IsYear )
            {
                // Puts alpha 60 hex (96 of 255, about 38% opacity) in front of the hex digits, so
                // a ToHex result of #FF8800 becomes #60FF8800.
                var colorText = $"#60{labelColor.ToHex().Replace( "#", "" )}";
                descriptor.LabelColor.TextColor = Color.FromArgb( colorText );
                // Returning here keeps the opaque colour below from overwriting the translucent
                // one.
                return;
            }
            descriptor.LabelColor.TextColor = labelColor;
        }
    }
}
