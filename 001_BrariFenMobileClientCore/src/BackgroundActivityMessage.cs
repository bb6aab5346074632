/*
 * Messenger payload for a background activity: active and network flags, optional text, display
 * style (Progress and Clear by default), an AfterAction callback, and a new Guid per instance.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace BrariFen.Mobile.Client.Core
{
    public class BackgroundActivityMessage : MvxMessage
    {
        public Guid Identifier { get; set; } = Guid.NewGuid();

        public BackgroundActivityMessage(object sender)
        : base(sender)
        {
        }

        public bool IsActive { get; set; }
        public bool IsNetwork { get; set; }
        public string Message { get; set; }
        public MessageType MessageType { get; set; } = MessageType.Progress;
        public MaskType MaskType { get; set; } = MaskType.Clear;

        public Action AfterAction { get; set; }
    }
}
