using Newtonsoft.Json;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// JSON text to objects and back, on Newtonsoft.Json, so [JsonProperty] names are honoured.
    /// </summary>
    public class JsonHelper
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
