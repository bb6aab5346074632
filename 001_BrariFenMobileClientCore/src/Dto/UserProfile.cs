/*
 * A player's stored profile: id, nickname, accounts, bonuses, consent and subscriptions.
 */
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Dto
{
  public class UserProfile
  {
    public UserProfile(string secureid)
    {
      this.SecureId = secureid;
    }
    
    public bool IsSubscribed { get; set; }

    /// <summary>
    /// True whenever the list exists, even if it is empty.
    /// </summary>
    public bool HasSubscription => Subscriptions != null;

    public string SecureId { get; set; }

    public string NickName { get; set; }

    public AccountDetailItemDto PrimaryAccount { get; set; }

    public List<AccountGroup> Accounts { get; set; }

    public IList<Bonus> Bonuses { get; set; }

    public IList<Subscription> Subscriptions { get; set; }

    public bool IsMarketingConsent { get; set; }
  }
}
