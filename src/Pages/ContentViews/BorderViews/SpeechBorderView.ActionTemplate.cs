/*
 * Builds a data template that shows each action item as a centered icon above a small name label,
 * where tapping the stack runs the item's bound Action command.
 */
using ZalteDor.Models.UIModels;

namespace ZalteDor.Pages.ContentViews.BorderViews;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SpeechBorderView : ContentView
{
	private static DataTemplate CreateActionTemplate()
	{
		// The factory runs once for each item the template realizes, so every item gets its own
		// image, label and gesture.
		return new DataTemplate(() =>
		{
			var imageIcon = new Image
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			imageIcon.SetBinding(Image.SourceProperty, nameof(ActionModel.ImageSource));

			var nameLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center
			};
			nameLabel.SetBinding(Label.TextProperty, nameof(ActionModel.Name));
			nameLabel.SetDynamicResource(VisualElement.StyleProperty, "Label_VerySmall");

			// The command receives the icon view itself, not the model.
			var tapGesture = new TapGestureRecognizer
			{
				CommandParameter = imageIcon
			};
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ActionModel.Action));

			var layout = new VerticalStackLayout
			{
				Margin = new Thickness(0, 15),
				Spacing = 7,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			// The gesture sits on the stack, so tapping the icon or the label fires it.
			layout.GestureRecognizers.Add(tapGesture);
			layout.Children.Add(imageIcon);
			layout.Children.Add(nameLabel);

			return layout;
		});
	}
}
