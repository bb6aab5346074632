/*
 * Messenger payload carrying a single Landscape flag set in the constructor, plus its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core
{
    public class OrientationChangedMessage : MvxMessage
    {
        public OrientationChangedMessage(bool landscape, object sender) : base(sender)
        {
            Landscape = landscape;
        }
        public bool Landscape { get; set; }
    }
}
