/*
 * Guard strategy that, for a signed-in session, asks ResponsibleGamingProxy for the remaining
 * login time and waits it out. If the same session is still active afterwards, it publishes a
 * UserSignOutRequestedMessage carrying localised text. Every path returns true, and failures are
 * logged rather than thrown.
 */
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Resources;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service.Guard
{
    public class TimeGuardStrategy : IGuardStrategy
    {
        /// <summary>
        /// Takes no parameters, as AppGuard's Activator.CreateInstance requires. Services come from
        /// the MvvmCross IoC container, which must therefore be set up before the first check.
        /// </summary>
        public TimeGuardStrategy() {
            TextSource = new MvxLanguageBinder("", "");
            this.Proxy = Mvx.IoCProvider.Resolve<ResponsibleGamingProxy>();
            Messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            Log = Mvx.IoCProvider.Resolve<IMvxLog>();
        }

        public IMvxLog Log { get; set; }
        public MvxLanguageBinder TextSource { get; set; }
        public IMvxMessenger Messenger { get; set; }
        public ResponsibleGamingProxy Proxy { get; set; }

        public async Task<bool> Check(Context context)
         {
            try
            {
                if (AppSession.IsAuthenticated)
                {
                    var res = await Proxy.ResponsibleGamingEvent(context.Token, context.SecureId, "cz");
                    if (res.IsResultOk)
                    {
                        // A zero or negative remaining time skips both the wait and the sign-out
                        // request.
                        if (res.RemainingTimeLogin > 0)
                        {
                            // The guard loop stays blocked for this whole wait, unless the check is
                            // scheduled again. Task.Delay reads the int as milliseconds, so 60000
                            // means one minute. Sign-out is asked only while the same session lasts.
                            await Task.Delay(res.RemainingTimeLogin, context.Cancellation);
                            if (AppSession.IsAuthenticated && context.Token == AppSession.Data?.Token)
                                Messenger.Publish(new UserSignOutRequestedMessage(this, TextSource.GetText("Msg_AutoSingOut")));
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Also catches the TaskCanceledException raised when a reschedule cancels the
                // wait, so that case is logged as an error too.
                Log.ErrorException("Check failed", ex);
            }
            return true;
        }
    }
}
