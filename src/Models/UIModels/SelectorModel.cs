/*
 * Selectable entry with a name, an integer color and a year flag that defaults to false.
 * ShiftColor converts the integer through NumberExtensions.ToIntColor on every read.
 */
using Microsoft.Maui.Graphics;
using ZalteDor.Helpers.Extensions;

namespace ZalteDor.Models.UIModels
{
    public class SelectorModel
    {
        public string Name { get; set; }

        public int Color { get; set; }

        public bool IsYear { get; set; }

        public Color ShiftColor { get { return NumberExtensions.ToIntColor(Color); } }

        public SelectorModel(string name, int color, bool isYear = false)
        {
            Name = name;
            Color = color;
            IsYear = isYear;
        }
    }
}
