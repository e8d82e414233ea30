// Stand-in for the outside library DotNet.Serialize (not in this tree, not served by a registry):
// only the members the tree calls (the rules keep lists and items as JSON text in the template
// cache); hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace DotNet.Serialize
{
    public class JsonSerializerHelper
    {
        public static JsonSerializerHelper Instance { get; } = new JsonSerializerHelper();

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
