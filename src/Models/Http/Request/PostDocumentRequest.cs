/*
 * Request body for posting a document, with id, tipo, adjunto and fichero, all as strings.
 */
namespace ZalteDor.Models.Http.Request
{
    public class PostDocumentRequest
    {
        public string id { get; set; }
        public string tipo { get; set; }
        public string adjunto { get; set; }
        public string fichero { get; set; }

        public PostDocumentRequest()
        {
        }
    }
}
