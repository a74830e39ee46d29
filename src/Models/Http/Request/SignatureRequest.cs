/*
 * SignatureRequest wraps a SignatureModel under sign, which holds a document's id, tipo and doc
 * plus the signature string.
 */
namespace ZalteDor.Models.Http.Request
{
    public class SignatureRequest
    {
        public SignatureModel sign { get; set; }

        public SignatureRequest(SignatureModel sign)
        {
            this.sign = sign;
        }
    }

    public class SignatureModel
    {
        public string id { get; set; }
        public string tipo { get; set; }
        public string doc { get; set; }
        public string signature { get; set; }

        public SignatureModel() { }
    }
}
