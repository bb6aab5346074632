/*
 * Messenger payload carrying a keyboard height and SoftKeyboardState; private setters fix both
 * once the message is constructed.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core
{
    public class SoftKeyboardMessage : MvxMessage
    {
        public SoftKeyboardMessage(int height, SoftKeyboardState state, object sender) : base(sender)
        {
            Height = height;
            State = state;
        }
        public int Height { get; private set; }
        public SoftKeyboardState State { get; private set; }
    }
}
