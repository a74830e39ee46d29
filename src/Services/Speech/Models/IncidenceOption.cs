using ZalteDor.Models.Http.Response;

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
