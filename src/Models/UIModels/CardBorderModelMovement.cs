/*
 * Draggable copy of a card. The constructor copies Id, Text, BorderColor and Icon from a
 * CardBorderModel but not its ClickCommand. The two drag flags are [ObservableProperty] fields,
 * for which the toolkit generates IsBeingDragged and IsBeingDraggedOver properties that raise
 * change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalteDor.Models.UIModels
{
    public partial class CardBorderModelMovement : ObservableObject
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public string BorderColor { get; set; }

        public string Icon { get; set; }

        [ObservableProperty]
        private bool _isBeingDragged;

        [ObservableProperty]
        private bool _isBeingDraggedOver;

        public CardBorderModelMovement()
        {
        }

        public CardBorderModelMovement(CardBorderModel model)
        {
            Id = model.Id;
            Text = model.Text;
            BorderColor = model.BorderColor;
            Icon = model.Icon;
        }
    }
}
