/*
 * Builds a data template that shows each bound item as a start-aligned clock descriptor.
 */
using Microsoft.Maui.Controls;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Descriptors;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class WorkerExpander
{
    private bool firstScrollExecuted;

    //* DATA TEMPLATE
    private static DataTemplate CreateClockTemplate() {
        return new DataTemplate(() => {
            var descriptor = new ClockDescriptor();
            // The "." path binds the whole binding context, so each templated item becomes the
            // descriptor's clock value.
            descriptor.SetBinding(ClockDescriptor.ClockProperty, new Binding(".", source: null));
            descriptor.HorizontalOptions = LayoutOptions.Start;
            return descriptor;
        });
    }
}
