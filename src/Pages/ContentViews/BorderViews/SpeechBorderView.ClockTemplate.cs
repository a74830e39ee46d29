/*
 * Builds a data template that creates a ClockDescriptor for each item, binds its clock to the item
 * itself and aligns it to the start horizontally.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Descriptors;

namespace ZalteDor.Pages.ContentViews.BorderViews;

public partial class SpeechBorderView : ContentView
{
	private static DataTemplate CreateClockTemplate()
	{
		return new DataTemplate(() =>
		{
			var clock = new ClockDescriptor();
			// SelfPath binds ClockProperty to the whole BindingContext item, not to one of its
			// properties.
			clock.SetBinding(ClockDescriptor.ClockProperty, new Binding(Binding.SelfPath));
			clock.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
			return clock;
		});
	}
}
