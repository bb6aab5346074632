/*
 * An MvvmCross messenger message carrying only its sender; being received is the whole signal.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class NotificationCountChangedMessage : MvxMessage
    {
        public NotificationCountChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
