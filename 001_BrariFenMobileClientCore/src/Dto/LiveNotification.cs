/*
 * Shapes live notification JSON: a notification keyed by context and two keys with a tag, a
 * selection flag, a data string and an optional ttl, plus a collection of tag and data items read
 * from a values array.
 */
using System;
using System.Collections.Generic;
using BrariFen.Mobile.Client.Core.ViewModels;
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class LiveNotification
	{
        [JsonProperty("ctx")]
        public string Context { get; set; }
        [JsonProperty("key1")]
        public string Key1 { get; set; }
        [JsonProperty("key2")]
        public string Key2 { get; set; }
        [JsonProperty("tagValue")]
        public string TagValue { get; set; }
        [JsonProperty("selected")]
        public bool Selected { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }
        /// <summary>
        /// Nullable, so a missing or null ttl leaves TTL null.
        /// </summary>
        [JsonProperty("ttl")]
        public DateTime? TTL { get; set; }
	}

	public class LiveNotificationItemCollection
	{
		/// <summary>
		/// Starts Items as an empty list so code can add to a new collection without a null check.
		/// </summary>
		public LiveNotificationItemCollection()
		{
			Items = new List<LiveNotificationItem>();
		}
		[JsonProperty("values")]
		public IList<LiveNotificationItem> Items { get; set; }
	}

	public class LiveNotificationItem
    {
        [JsonProperty("tagValue")]
        public string Tag { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
