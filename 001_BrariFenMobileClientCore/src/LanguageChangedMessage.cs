/*
 * Messenger payload carrying a language string, stored unchanged from the constructor, along with
 * its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core
{
    public class LanguageChangedMessage : MvxMessage
    {
        public LanguageChangedMessage(string language, object sender) : base(sender)
        {
            Language = language;
        }
        public string Language { get; set; }
    }
}
