// Stands in for CommunityToolkit.Maui.Views.Expander: a header that toggles a content area on tap.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// Unlike the toolkit's Expander, this stub has no Direction, Command or CommandParameter. The body
/// always sits below the header, and a header tap only flips IsExpanded.
/// </summary>
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
        propertyChanged: (b, _, n) => ((Expander)b).header.Content = (View)n);
    public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
        propertyChanged: (b, _, n) => ((Expander)b).body.Content = (View)n);
    public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false,
        BindingMode.TwoWay, propertyChanged: (b, _, n) => ((Expander)b).OnExpandedChanged((bool)n));

    readonly ContentView header = new(), body = new() { IsVisible = false };

    public event EventHandler<ExpandedChangedEventArgs> ExpandedChanged;

    public Expander()
    {
        header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) });
        base.Content = new VerticalStackLayout { Children = { header, body } };
    }

    public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

    void OnExpandedChanged(bool expanded)
    {
        body.IsVisible = expanded;
        ExpandedChanged?.Invoke(this, new ExpandedChangedEventArgs(expanded));
    }
}
