/*
 * Messenger payload announcing a new version: its Url, whether the update is mandatory, release
 * notes and a dictionary of extra string parameters. The constructor stores each argument as
 * given, keeping a reference to the caller's dictionary.
 */
using MvvmCross.Plugin.Messenger;
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core
{
    public class NewVersionMessage : MvxMessage
    {
        public NewVersionMessage(string url, bool isMandatoryUpdate, string releaseNotes, Dictionary<string, string> parameters, object sender) : base(sender)
        {
            Url = url;
            IsMandatoryUpdate = isMandatoryUpdate;
            ReleaseNotes = releaseNotes;
            Parameters = parameters;
        }

        public string Url { get; set; }

        public bool IsMandatoryUpdate { get; set; }

        public string ReleaseNotes { get; set; }

        public Dictionary<string, string> Parameters { get; set; }
    }
}
