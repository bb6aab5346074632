/*
 * JSON shapes for player data, read with Newtonsoft. A wrapper holds playerData, which carries the
 * nickname, account groups, notification count and availability, primary account, logged time,
 * marketing consent, id and bonuses. Each account group pairs one main account with its
 * sub-accounts. AccountDetailItemDto (title, value, currency) is reused for the primary account,
 * for group accounts and for sub-accounts.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace BrariFen.Mobile.Client.Core.Dto
{
  public class PlayerInfoWrapper
  {
    [JsonProperty("playerData")]
    public PlayerInfo playerData { get; set; }
  }


  public class AccountGroup
  {
    [JsonProperty("account")]
    public AccountDetailItemDto Account { get; set; }
    [JsonProperty("subAccounts")]
    public List<AccountDetailItemDto> SubAccounts { get; set; }
  }

  public class PlayerInfo
  {
    public PlayerInfo()
    {
      // Starts with an empty list, so Accounts is non-null unless JSON explicitly sets it to null.
      Accounts = new List<AccountGroup>();
    }
    [JsonProperty("nickname")]
    public string NickName { get; set; }

    [JsonProperty("accounts")]
    public List<AccountGroup> Accounts { get; set; }

    [JsonProperty("notificationCount")]
    public int NotificationCount { get; set; }

    [JsonProperty("isNotificationAvailable")]
    public bool IsNotificationAvailable { get; set; }

    [JsonProperty("primaryAccount")]
    public AccountDetailItemDto PrimaryAccount { get; set; }

    [JsonProperty("loggedTimeSec")]
    public int LoggedTimeSec { get; set; }

    [JsonProperty("isMarketingConsent")]
    public bool IsMarketingConsent { get; set; }

    [JsonProperty("secureId")]
    public string SecureId { get; set; }

    /// <summary>
    /// Shares storage with SecureId, so both JSON keys write the same value. When both are present,
    /// whichever is read last wins. Serializing writes the id under both keys.
    /// </summary>
    [JsonProperty("playerId")]
    public string PlayerId { get => SecureId; set => SecureId = value; }

    [JsonProperty("bonuses")]
    public IList<Bonus> Bonuses { get; set; }

    /// <summary>
    /// Null when Bonuses is null or empty; otherwise the first bonus in list order.
    /// </summary>
    public Bonus Bonus => Bonuses?.FirstOrDefault();

    /// <summary>
    /// A single shared instance with an empty nickname and no accounts. Its fields are settable, so
    /// changing it affects every user of Empty.
    /// </summary>
    public static PlayerInfo Empty = new PlayerInfo { NickName = string.Empty };
  }

  public class Bonus
  {
    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("progressBarPercent")]
    public decimal ProgressBarPercent { get; set; }

    [JsonProperty("valuePercent")]
    public decimal ValuePercent { get; set; }

    [JsonProperty("valueText")]
    public string ValueText { get; set; }

    [JsonProperty("maxValueText")]
    public string MaxValueText { get; set; }

    [JsonProperty("remainingText")]
    public string RemainingText { get; set; }

    [JsonProperty("rewardText")]
    public string RewardText { get; set; }
  }

  public class AccountDetailItemDto
  {
    public AccountDetailItemDto()
    {

    }
    /// <summary>
    /// Builds a display row locally. Important defaults to false.
    /// </summary>
    public AccountDetailItemDto(string desc, decimal amount, bool important = false)
    {
      Title = desc;
      Value = amount;
      Important = important;
    }

    /// <summary>
    /// Has no JsonProperty name, so Newtonsoft uses the member name Important for it.
    /// </summary>
    public bool Important { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("value")]
    public decimal Value { get; set; }

    [JsonProperty("currency")]
    public string Currency { get; set; }
  }
}
