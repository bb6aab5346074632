/*
 * Messenger payload carrying an error text and a per-instance Guid Identifier;
 * LocalSettingsViewModel publishes it when a notification update fails.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace BrariFen.Mobile.Client.Core
{
    public class ErrorMessage : MvxMessage
    {
        public Guid Identifier { get; set; } = Guid.NewGuid();

        public ErrorMessage(object sender, string msg) : base(sender)
        {
            Message = msg;
        }

        public string Message { get; set; }
    }
}
