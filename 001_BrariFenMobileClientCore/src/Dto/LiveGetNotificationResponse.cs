/*
 * Reply to a live notification read, with the request context under ctx and the items under
 * returnValue.
 */
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class LiveGetNotificationResponse
	{
        /// <summary>
        /// Builds an empty success reply: the context is echoed and Notifications is an empty
        /// collection rather than null.
        /// </summary>
        public static LiveGetNotificationResponse Ok(string ctx)
        {
            return new LiveGetNotificationResponse() { Context = ctx, Notifications = new LiveNotificationItemCollection() };
        }
        [JsonProperty("ctx")]
        public string Context { get; set; }
        [JsonProperty("returnValue")]
        public LiveNotificationItemCollection Notifications { get; set; }
    }
}
