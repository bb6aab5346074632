/*
 * JSON shape of an outage response: a code, a state, a partner code and a state URL.
 */
using Newtonsoft.Json;
namespace BrariFen.Mobile.Client.Core.Dto
{
  public class OutageResult
  {

    [JsonProperty("code")]
    public string Code { get; set; }


    [JsonProperty("state")]
    public string State { get; set; }


    [JsonProperty("partner")]
    public OutagePartner Partner { get; set; }


    [JsonProperty("stateUrl")]
    public string StateUrl { get; set; }

  }

  public class OutagePartner
  {

    [JsonProperty("code")]
    public string Code { get; set; }

  }
}
