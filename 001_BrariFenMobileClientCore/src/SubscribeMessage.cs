/*
 * Messenger payload with no data except its sender and a freshly generated Guid Identifier.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace BrariFen.Mobile.Client.Core
{
    public class SubscribeMessage : MvxMessage
    {
        public SubscribeMessage(object sender) : base(sender) { }
        public Guid Identifier { get; set; } = Guid.NewGuid();
    }
}
