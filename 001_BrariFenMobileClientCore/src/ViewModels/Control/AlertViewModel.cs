/*
 * Holds an alert dialog's state: title, text, button labels, the commands for its OK and Cancel
 * buttons, a dismissed flag that starts false, and a user name and password.
 */
using System;
using MvvmCross.Commands;

namespace BrariFen.Mobile.Client.Core.ViewModels.Control
{
    public class AlertViewModel
    {
        public bool Dissmissed { get; set; } = false;
        public bool OKOnly { get; set; }
        public String Title { get; set; }
        public String Text { get; set; }
        public IMvxCommand Ok { get; set; }
        public IMvxCommand Cancel { get; set; }
        public String OkLabel { get; set; }
        public String CancelLabel { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
