namespace BrariFen.Mobile.Client.Core.Dto
{
  /// <summary>
  /// Push notification tracking events.
  /// </summary>
  public enum TrackType
  {
    PushDelivered,
    PushRead
  }
}
