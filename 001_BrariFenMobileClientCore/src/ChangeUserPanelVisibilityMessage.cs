/*
 * Messenger payload holding an IsVisible flag for the user panel, plus a fresh Guid Identifier per
 * instance.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace BrariFen.Mobile.Client.Core
{
    public class ChangeUserPanelVisibilityMessage : MvxMessage
    {
        public Guid Identifier { get; set; } = Guid.NewGuid();
        public ChangeUserPanelVisibilityMessage(object sender) : base(sender) { }

        public bool IsVisible { get; set; }
    }
}
