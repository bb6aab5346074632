/*
 * MvvmCross messenger message carrying its sender and a Visible flag. The flag is fixed at
 * construction because the property has no setter.
 */
using MvvmCross.Plugin.Messenger;


namespace BrariFen.Mobile.Client.Core.Service
{
    public class ToggleAccountVisibilityMessage : MvxMessage
    {
        public ToggleAccountVisibilityMessage(object sender, bool visible)
            : base(sender)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }
}
