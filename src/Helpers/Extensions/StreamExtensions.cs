/*
 * Copies a stream from its current position to the end into a new byte array; the source stream is
 * not disposed.
 */
namespace ZalteDor.Helpers.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ToByteArray(this Stream value)
        {
            using MemoryStream memoryStream = new();
            value.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }
    }
}
