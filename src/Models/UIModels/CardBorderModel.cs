/*
 * Card data with an integer id, text, border color and icon strings, and a Command for taps;
 * CardBorderModelMovement copies all of these except the command.
 */
using Microsoft.Maui.Controls;

namespace ZalteDor.Models.UIModels
{
    public class CardBorderModel
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public string BorderColor { get; set; }

        public string Icon { get; set; }

        public Command ClickCommand { get; set; }

        public CardBorderModel()
        {
        }
    }
}
