/*
 * Deep-copies an object by a Json.NET round trip. Null gives default, and only the members
 * Json.NET serializes survive.
 */
using Newtonsoft.Json;

namespace ZalteDor.Helpers.Extensions
{
    public static class GenericExtensions
    {
        public static T New<T>(this T obj)
        {
            if (obj is null) return default;
            var objSerialized = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject<T>(objSerialized);
        }
    }
}
