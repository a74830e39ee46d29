/*
 * Request body naming a document through id, id_user, tipo and doc.
 */
namespace ZalteDor.Models.Http.Request
{
    public class DocumentsRequest
    {
        public string id { get; set; }
        public int id_user { get; set; }
        public string tipo { get; set; }

        public string doc { get; set; }

        public DocumentsRequest() { }
    }
}
