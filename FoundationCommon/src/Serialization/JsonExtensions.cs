using Newtonsoft.Json;

namespace Foundation.Common.Serialization
{
    public static class ObjectJsonExtensions
    {
        /// <summary>
        /// The value as JSON text, for requests and logs.
        /// </summary>
        public static string ToJson<T>(this T value, bool indented = false)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }
    }
}
