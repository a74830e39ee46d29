/*
 * A named action with an image source string and a MAUI Command to run.
 */
using Microsoft.Maui.Controls;

namespace ZalteDor.Models.UIModels
{
    public class ActionModel
    {
        public string Name { get; set; }

        public string ImageSource { get; set; }

        public Command Action { get; set; }

        public ActionModel()
        {
        }
    }
}
