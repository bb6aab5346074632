/*
 * MvvmCross messenger message whose only content is its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class UserSignOutMessage : MvxMessage
    {
        public UserSignOutMessage(object sender)
            : base(sender)
        {
        }
    }
}
