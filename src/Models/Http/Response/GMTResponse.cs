/*
 * Server time reply with an integer origen and an hora string.
 */
namespace ZalteDor.Models.Http.Response
{
    public class GMTResponse
    {
        public int origen { get; set; }

        public string hora { get; set; }

        public GMTResponse()
        {
        }
    }
}
