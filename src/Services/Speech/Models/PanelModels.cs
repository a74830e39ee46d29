using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Speech;

namespace ZalteDor.Models.UIModels
{
    /// <summary>A tile of the voice panel.</summary>
    public class SpeechAction : ActionModel
    {
        public SpeechActionsEnum Type { get; set; }
    }
}

namespace ZalteDor.Services.Speech.Models
{
    /// <summary>An incidence the voice panel's picker offers for a mark.</summary>
    public class IncidenceOption : Input
    {
        public IncidenceOption(Input input)
        {
            id = input.id;
            texto = input.texto;
            color = input.color;
        }
    }
}
