/*
 * MvvmCross messenger message carrying its sender and a token string, which only the constructor
 * can set.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class UserSignInMessage : MvxMessage
    {
        public UserSignInMessage(object sender, string token)
            : base(sender)
        {
            Token = token;
        }

        public string Token { get; private set; }

    }
}
