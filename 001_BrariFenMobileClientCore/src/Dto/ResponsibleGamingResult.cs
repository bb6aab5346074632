/*
 * Responsible-gaming response read from JSON. Result, RemainingTimeLogin, IsSetLimit and
 * IsResultOk default to zero or false when their keys are absent. Error message and code stay null
 * unless sent.
 */
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Core.Dto
{
  public class ResponsibleGamingResult
  {
    [JsonProperty("result")]
    public int Result { get; set; } = 0;
    [JsonProperty("remainingTimeLogin")]
    public int RemainingTimeLogin { get; set; } = 0;
    [JsonProperty("isSetLimit")]
    public bool IsSetLimit { get; set; } = false;
    [JsonProperty("resultOk")]
    public bool IsResultOk { get; set; } = false;
    [JsonProperty("errorMessage")]
    public string ErrorMessage { get; set; }
    [JsonProperty("errorCode")]
    public string ErrorCode { get; set; }
  }
}
