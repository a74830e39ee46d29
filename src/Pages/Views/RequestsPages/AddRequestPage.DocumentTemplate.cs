/*
 * Builds the item template that shows each document as a tappable 58x58 icon. The icon source is
 * converted from the document's name, and taps go to the page view model's command with the tapped
 * document as parameter. Resource lookup checks the page first, then the application.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZalteDor.Models;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Pages.Views.Base;

namespace ZalteDor.Pages.Views.RequestsPages;

public partial class AddRequestPage : BasePage<AddRequestViewModel>
{
	private DataTemplate CreateDocumentTemplate()
	{
		return new DataTemplate(() =>
		{
			var tapGesture = new TapGestureRecognizer();
			var image = new Image
			{
				HeightRequest = 58,
				WidthRequest = 58,
				Aspect = Aspect.AspectFit
			};

			// If the key is absent or not a converter, this is null and the raw name is bound.
			var converter = FindResource("DocumentTypeToImagIcon") as IValueConverter;
			image.SetBinding(Image.SourceProperty, new Binding(nameof(DocumentModel.Name), converter: converter));

			// The item's binding context is the document, so the command is taken from the nearest
			// ancestor whose context is the view model.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
				"DocumentTappedCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AddRequestViewModel))));
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

			image.GestureRecognizers.Add(tapGesture);
			return image;
		});
	}

	private object FindResource(string key)
	{
		// Page resources override application ones; null means neither holds the key.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;

		return null;
	}
}
