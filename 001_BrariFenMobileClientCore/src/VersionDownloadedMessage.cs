/*
 * Messenger payload carrying the Url string of a downloaded version, together with its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core
{
    public class VersionDownloadedMessage : MvxMessage
    {
        public VersionDownloadedMessage(string url, object sender) : base(sender)
        {
            Url = url;
        }
        public string Url { get; set; }
    }
}
