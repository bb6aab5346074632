/*
 * Payload-free MvvmCross messenger message; only the sender travels with it.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class UserAccountUpdatedMessage : MvxMessage
    {
        public UserAccountUpdatedMessage(object sender)
            : base(sender)
        {
        }
    }
}
