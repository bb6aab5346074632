using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Core.ViewModels
{
    /// <summary>
    /// The init object of a page CustomEvent: the payload goes under "detail".
    /// </summary>
    public class Event<T>
    {
        public Event(T detail)
        {
            Detail = detail;
        }

        [JsonProperty("detail")]
        public T Detail { get; }
    }
}
