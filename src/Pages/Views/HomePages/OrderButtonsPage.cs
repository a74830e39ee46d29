/*
 * Shows the cards in Settings.GetButtons order as a bindable list, each wrapped in a
 * CardBorderModelMovement whose IsBeingDragged marks the picked card. Tapped works in two steps.
 * With no picked card, the tapped one is picked. With one already picked, that card is moved to
 * the tapped card's index and the new order is written at once.
 */
using System.Collections.ObjectModel;
using ZalteDor.Helpers;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.Views.HomePages;

/// <summary>
/// Orders the home cards: tap a card to pick it up, then tap the card whose place it takes. The
/// order is saved at once in Preferences "OrderFrames", which Settings.GetButtons reads.
/// </summary>
public class OrderButtonsPage : BasePageNoVm
{
    private readonly ObservableCollection<CardBorderModelMovement> cards;

    public OrderButtonsPage()
    {
        PageTitle = HomeText.Settings_OrderFrames;
        HasBackButton = true;
        cards = new(Settings.GetButtons().Select(x => new CardBorderModelMovement(x)));

        var list = new VerticalStackLayout { Padding = new Thickness(25, 20), Spacing = 10 };
        // One template builds every row, so the tap handler reads its card from the row's
        // BindingContext instead of capturing it.
        BindableLayout.SetItemTemplate(list, new DataTemplate(CreateCard));
        BindableLayout.SetItemsSource(list, cards);
        ContentGrid.Add(new ScrollView { Content = list });
    }

    private View CreateCard()
    {
        var border = new Border { Padding = 15, StrokeThickness = 2, StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 } };
        border.SetBinding(Border.StrokeProperty, nameof(CardBorderModelMovement.BorderColor));
        // The picked card is drawn at half opacity until it is dropped.
        border.Triggers.Add(new DataTrigger(typeof(Border))
        {
            Binding = new Binding(nameof(CardBorderModelMovement.IsBeingDragged)),
            Value = true,
            Setters = { new Setter { Property = OpacityProperty, Value = 0.5 } }
        });
        var tap = new TapGestureRecognizer();
        tap.Tapped += (sender, _) => Tapped((CardBorderModelMovement)((View)sender).BindingContext);
        border.GestureRecognizers.Add(tap);

        var icon = new Label { FontFamily = "FontIcons", FontSize = 20, VerticalOptions = LayoutOptions.Center };
        icon.SetBinding(Label.TextProperty, nameof(CardBorderModelMovement.Icon));
        var text = new Label { VerticalOptions = LayoutOptions.Center };
        text.SetBinding(Label.TextProperty, nameof(CardBorderModelMovement.Text));
        border.Content = new HorizontalStackLayout { Spacing = 15, Children = { icon, text } };
        return border;
    }

    private void Tapped(CardBorderModelMovement card)
    {
        // At most one card is picked at a time, since a card is only picked when none is.
        var picked = cards.FirstOrDefault(x => x.IsBeingDragged);
        if (picked == null)
        {
            card.IsBeingDragged = true;
            return;
        }

        picked.IsBeingDragged = false;
        // Move takes the picked card out and inserts it at the target's index. With A B C D,
        // picking D and tapping B gives A D B C; picking B and tapping D gives A C D B. Tapping
        // the picked card itself only drops it.
        cards.Move(cards.IndexOf(picked), cards.IndexOf(card));
        // The Ids are joined with no separator, so ids 3, 0 and 1 give "301". The order is saved
        // after every second tap, even when nothing moved.
        Preferences.Set("OrderFrames", string.Concat(cards.Select(x => x.Id)));
        Settings.IsChangeFrameOrder = true;
    }
}
