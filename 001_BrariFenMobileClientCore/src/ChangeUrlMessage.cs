/*
 * Messenger payload carrying a new Url string together with the publishing sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core
{
    public class ChangeUrlMessage : MvxMessage
    {
        public ChangeUrlMessage(string url, object sender) : base(sender)
        {
            Url = url;
        }
        public string Url { get; set; }
    }
}
