/*
 * A notification topic subscription with optional keys, data and expiry. Topic may hold several
 * topics separated by semicolons. Equality and hashing use Topic only, so two subscriptions with
 * the same Topic but different keys, data or TTL count as the same item in Contains, Remove or
 * hash sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariFen.Mobile.Client.Core.Dto
{
  public class Subscription
  {
    public string Topic { get; set; } = string.Empty;

    public Subscription() { }
    public Subscription(string topic)
    {
      Topic = topic;
    }

    #region other fields
    public string Key1 { get; set; }
    public string Key2 { get; set; }

    public string Data { get; set; }

    public DateTime? TTL { get; set; }

    /// <summary>
    /// True when the topic string holds at least one semicolon.
    /// </summary>
    public bool IsMultiTopic => Topic.Contains(";");

    public IList<string> GetTopics()
    {
      // For example, "a;b" gives ["a","b"], and "a;b;" gives three items, the last one empty.
      return Topic.Split(';').ToList();
    }

    #endregion other fields

    #region Equals/GetHashCode
    public override bool Equals(object obj)
    {
      Subscription item = obj as Subscription;
      if (item == null)
        return (false);
      else
        return (String.Equals(Topic, item.Topic));
    }
    public override int GetHashCode()
    {
      // Uses the topic hash to match Equals. A null topic falls back to the object's own hash.
      if (Topic != null)
        return (Topic.GetHashCode());
      else
        return (base.GetHashCode());
    }
    #endregion
  }

}
