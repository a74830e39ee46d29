/*
 * Holds icon, value and color strings, all set by the constructor; the setters stay public for
 * later changes.
 */
namespace ZalteDor.Models.UIModels
{
    public class IconValueModel
    {
        public string Icon { get; set; }

        public string Value { get; set; }

        public string Color { get; set; }

        public IconValueModel(string icon, string value, string color)
        {
            Icon = icon;
            Value = value;
            Color = color;
        }
    }
}
