/*
 * RestSharp deserializer that parses the body with Json.NET and converts it to the requested type.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Deserializers;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class JsonDeserializer : IDeserializer
    {
        public string RootElement { get; set; }
        public string Namespace { get; set; }
        /// <summary>
        /// Unused for JSON Serialization
        /// </summary>
        public string DateFormat { get; set; }

        public T Deserialize<T>(IRestResponse response)
        {
            // JObject.Parse needs a JSON object at the top level, so an array or an empty body
            // throws here.
            var json = JObject.Parse(response.Content);
            return json.ToObject<T>();
        }
    }
}
