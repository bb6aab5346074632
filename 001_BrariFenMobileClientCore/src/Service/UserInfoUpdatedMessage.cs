/*
 * MvvmCross messenger message holding nothing but its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class UserInfoUpdatedMessage : MvxMessage
    {
        public UserInfoUpdatedMessage(object sender)
            : base(sender)
        {
        }
    }
}
