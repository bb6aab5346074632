/*
 * MvvmCross messenger message with no payload beyond its sender; subscribers react to its type
 * alone.
 */
using MvvmCross.Plugin.Messenger;


namespace BrariFen.Mobile.Client.Core.Service
{
    public class ToggleNotificationMessage : MvxMessage
    {
        public ToggleNotificationMessage(object sender)
            : base(sender)
        {
        }
    }
}
