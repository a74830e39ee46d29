using ZalteDor.Services.Speech;

namespace ZalteDor.Models.UIModels
{
    /// <summary>A tile of the voice panel.</summary>
    public class SpeechAction : ActionModel
    {
        public SpeechActionsEnum Type { get; set; }
    }
}
