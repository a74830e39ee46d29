/*
 * Shows a dialog whose title, description, incidence name, color and time come from four bindable
 * properties. Each property's change callback copies the new value straight into a named element
 * from the XAML layout, so the view keeps no state of its own beyond those properties. The back
 * button leaves the dialog by returning the shell's navigation stack to its root page.
 */
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;

namespace ZalteDor.Pages.ContentViews.Dialogs;

public partial class ClockDialog : ContentView {

    // Title Dependency Property
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        propertyName: nameof(Title),
        returnType: typeof(string),
        declaringType: typeof(ClockDialog),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.OneTime,
        propertyChanged: OnTitleChanged
    );
    public string Title {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    /// <summary>
    /// The callback runs only when the stored value changes, so assigning an empty string to a
    /// fresh dialog does not fire it, because the default is already empty, and the label keeps its
    /// XAML text.
    /// </summary>
    private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue) {
        if (bindable is ClockDialog clockDialog) {
            clockDialog.TitleLabel.Text = (string)newValue;
        }
    }

    // Description Dependency Property
    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
        propertyName: nameof(Description),
        returnType: typeof(string),
        declaringType: typeof(ClockDialog),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.OneTime,
        propertyChanged: OnDescriptionChanged
    );
    public string Description {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
    /// <summary>
    /// Follows the same pattern as the title: it fires only on a real change of value and writes
    /// the raw string to the label.
    /// </summary>
    private static void OnDescriptionChanged(BindableObject bindable, object oldValue, object newValue) {
        if (bindable is ClockDialog clockDialog) {
            clockDialog.DescriptionLabel.Text = (string)newValue;
        }
    }

    // Input Dependency Property
    public static readonly BindableProperty InputProperty = BindableProperty.Create(
        propertyName: nameof(Input),
        returnType: typeof(Input),
        declaringType: typeof(ClockDialog),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneTime,
        propertyChanged: OnInputChanged
    );
    public Input Input {
        get => (Input)GetValue(InputProperty);
        set => SetValue(InputProperty, value);
    }
    /// <summary>
    /// A null value fails the type check and is ignored, so clearing Input leaves the previous name
    /// and color on screen; the color comes from input.id through ToInputColor.
    /// </summary>
    private static void OnInputChanged(BindableObject bindable, object oldValue, object newValue) {
        if (newValue is Input input) {
            if (bindable is ClockDialog clockDialog) {
                clockDialog.IncidenceName.Text = input.texto;
                clockDialog.IncidenceColor.TextColor = input.id.ToInputColor();
            }
        }
    }

    // InputTime Dependency Property
    public static readonly BindableProperty InputTimeProperty = BindableProperty.Create(
        propertyName: nameof(InputTime),
        returnType: typeof(string),
        declaringType: typeof(ClockDialog),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.OneTime,
        propertyChanged: OnInputTimeChanged
    );
    public string InputTime {
        get => (string)GetValue(InputTimeProperty);
        set => SetValue(InputTimeProperty, value);
    }
    /// <summary>
    /// Copies the time string as given, with no formatting or parsing.
    /// </summary>
    private static void OnInputTimeChanged(BindableObject bindable, object oldValue, object newValue) {
        if (bindable is ClockDialog clockDialog) {
            clockDialog.IncidenceTime.Text = (string)newValue;
        }
    }



    // Principal
    public ClockDialog() {
        // Creates the named labels that every change callback writes to, so it must run before any
        // property is set.
        InitializeComponent();
    }


    // Botón para ir atrás
    private async void GoBackButton_Clicked(object sender, EventArgs e) {
        // Pops every page above the root without animation, so the user leaves the whole stack,
        // not only the previous page.
        await Shell.Current.Navigation.PopToRootAsync(animated: false);
    }

}
