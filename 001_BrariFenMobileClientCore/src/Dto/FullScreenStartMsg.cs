/*
 * Carries one flag, read from the JSON key canStopOnUrlChange into StopOnUrlChange.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class FullScreenStartMsg
	{
		[JsonProperty("canStopOnUrlChange")]
		public bool StopOnUrlChange { get; set; }
	}
}
