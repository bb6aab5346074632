/*
 * MvvmCross messenger message carrying a text. TimeGuardStrategy publishes it with localised text
 * once the remaining login time has passed.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class UserSignOutRequestedMessage : MvxMessage
    {
        public UserSignOutRequestedMessage(object sender, string message)
            : base(sender)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
