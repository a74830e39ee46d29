/*
 * Reply to a document upload, with both a bool result and an int resultado, plus doc and message
 * strings.
 */
namespace ZalteDor.Models.Http.Response
{
    public class PostDocumentResponse
    {
        public bool result { get; set; }

        public string doc { get; set; }

        public int resultado { get; set; }

        public string message { get; set; }

        public PostDocumentResponse()
        {
        }
    }
}
