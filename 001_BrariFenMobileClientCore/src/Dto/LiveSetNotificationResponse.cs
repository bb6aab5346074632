/*
 * Reply to a live notification update: the request context under ctx and a success flag under
 * returnValue.isOk.
 */
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class LiveSetNotificationResponse
	{
        /// <summary>
        /// Builds a success reply that echoes the context and sets IsOK to true; nothing in this
        /// type builds a failure reply.
        /// </summary>
        public static LiveSetNotificationResponse Ok(string ctx)
        {
            return new LiveSetNotificationResponse() { Context = ctx, ReturnValue = new LiveSetNotificationResponseValue() { IsOK = true } };
        }
        [JsonProperty("ctx")]
        public string Context { get; set; }
        [JsonProperty("returnValue")]
        public LiveSetNotificationResponseValue ReturnValue { get; set; }
    }

    public class LiveSetNotificationResponseValue
    {
        [JsonProperty("isOk")]
        public bool IsOK { get; set; }
    }
}
