/*
 * Builds the view for one hour row of the add-request form: a three-column grid holding start and
 * end time pickers and an incidents picker. The row's binding context is its HourElement, so the
 * times and the chosen input bind to that item, while the list of choices comes from the page's
 * AddRequestViewModel.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.Base;

namespace ZalteDor.Pages.Views.RequestsPages;

public partial class AddRequestPage : BasePage<AddRequestViewModel> {
    private sealed partial class HourElementTemplate {
        internal object LoadDataTemplate() {
            // Star weights 0.2, 0.2 and 1 split the width left after spacing in the ratio 1:1:5,
            // so 140 units give 20, 20 and 100.
            var grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition(new GridLength(0.2, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0.2, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star)
                },
                ColumnSpacing = 5,
                Padding = new Thickness(0, 5, 5, 5)
            };

            var startPicker = new TimePicker {
                VerticalOptions = LayoutOptions.Center,
                Format = "HH:mm",
                Style = (Style)Application.Current.Resources["Label_VerySmall"]
            };
            startPicker.SetBinding(TimePicker.TimeProperty, nameof(HourElement.Start));
            grid.Children.Add(startPicker);

            var endPicker = new TimePicker {
                Format = "HH:mm",
                Style = (Style)Application.Current.Resources["Label_VerySmall"]
            };
            Grid.SetColumn(endPicker, 1);
            endPicker.SetBinding(TimePicker.TimeProperty, nameof(HourElement.End));
            grid.Children.Add(endPicker);

            var incidentsPicker = new Picker {
                StyleId = "IncidenciasPicker",
                FontSize = 15,
                TextColor = (Color)Application.Current.Resources["Color_Light"]
            };
            Grid.SetColumn(incidentsPicker, 2);
            incidentsPicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(HourElement.Input), BindingMode.TwoWay));
            // Inputs is looked up on the nearest ancestor binding context of type
            // AddRequestViewModel, so every row shows the same list.
            incidentsPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Inputs",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AddRequestViewModel))));
            // Each option is shown by its texto property.
            incidentsPicker.ItemDisplayBinding = new Binding("texto");
            grid.Children.Add(incidentsPicker);

            return grid;
        }
    }
}
