/*
 * Messenger payload with no data beyond its sender, acting purely as a signal.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core
{
    public class FullScreenStopMessage : MvxMessage
    {
        public FullScreenStopMessage(object sender) : base(sender) { }

    }
}
