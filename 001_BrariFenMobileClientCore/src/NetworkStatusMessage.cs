/*
 * Messenger payload reporting a NetworkServiceStatus and, optionally, a Url; Url stays null when
 * the constructor's last argument is omitted. Each instance gets a new Guid Identifier.
 */
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Plugin.Messenger;
using System;

namespace BrariFen.Mobile.Client.Core
{
    public class NetworkStatusMessage : MvxMessage
    {
        public Guid Identifier { get; set; } = Guid.NewGuid();

        public NetworkStatusMessage(object sender, NetworkServiceStatus status,string url = null) 
            : base(sender)
        {
            Status = status; Url = url;
        }

        public string Url { get; set; }

        public NetworkServiceStatus Status { get; set; }
    }
}
