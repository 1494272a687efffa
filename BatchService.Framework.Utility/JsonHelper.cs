/*
 * Thin wrappers over Json.NET's default settings; malformed JSON throws to the caller.
 */
using Newtonsoft.Json;

namespace BatchService.Framework.Utility
{
    public static class JsonHelper
    {
        public static string JsonSerializer(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
