/*
 * Shared identifiers for the app's notification channel and the notification it posts.
 */
namespace BrariFen.Mobile.Client.Droid
{
    public static class Constants
    {
        public static readonly string CHANNEL_ID = "notification_channel";
        public static readonly int NOTIFICATION_ID = 100;
    }
}
