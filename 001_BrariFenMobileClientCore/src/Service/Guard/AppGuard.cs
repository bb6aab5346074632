/*
 * Runs a periodic guard loop. ScheduleCheck cancels any earlier loop and starts a new long-running
 * one. Do repeatedly builds a Context from the current AppSession data, awaits the configured
 * strategy's Check, then waits the interval in minutes. The strategy type is read once from the
 * "Guard" property and cached per instance, but the loop's task and cancellation source are static
 * and so shared by every AppGuard.
 */
using BrariFen.Mobile.Client.Core.Configuration;
using MvvmCross;
using MvvmCross.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service.Guard
{
    public class AppGuard
    {
        private IGuardStrategy _strategy = null;

        private readonly IMvxLog _log;
        private IPropertyReader PropertyReader { get; set; }

        static Task _schedule;
        static CancellationTokenSource _cancelationToken;

        public AppGuard(IMvxLog log, IPropertyReader propertyReader)
        {
            _log = log;
            PropertyReader = propertyReader;
        }

        /// <summary>
        /// Falls back to NoGuardStrategy when the property is missing, empty or unreadable. The
        /// type needs a parameterless constructor, and a name that Type.GetType cannot resolve
        /// leaves type null, so CreateInstance throws.
        /// </summary>
        protected IGuardStrategy GetStrategy()
        {
            if (_strategy == null)
            {
                string strategyName = null;
                try
                {
                    strategyName = PropertyReader.GetProperty("Guard");
                }
                catch (Exception ex)
                {
                    _log.Warn("Guard strategy is missing.");
                }
                if (string.IsNullOrEmpty(strategyName))
                    strategyName = typeof(NoGuardStrategy).FullName;

                var type = Type.GetType(strategyName);
                _strategy = (IGuardStrategy)Activator.CreateInstance(type);
            }

            return _strategy;
        }

        public void ScheduleCheck(int interval = 3)
        {
            // _schedule only signals that a loop was started before. Its source is cancelled, so
            // the old loop stops at its next cancellation-aware wait or loop test.
            if (_schedule != null)
            {
                _cancelationToken.Cancel(false);
               
            }
            _cancelationToken = new CancellationTokenSource();
            var token = _cancelationToken.Token;

            _schedule = Task.Factory.StartNew(async () =>
            {
                await Do(interval, token);
            }, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public async Task Do(int interval, CancellationToken token = default)
        {
            while (!token.IsCancellationRequested)
            { 
                var strategy = GetStrategy();
                try
                {
                    var ctx = new Context();
                    ctx.SecureId = AppSession.Data?.SecureId;
                    ctx.Token = AppSession.Data?.Token;
                    ctx.Interval = interval;
                    ctx.Cancellation = token;

                    await strategy.Check(ctx);
                    // Each pause starts after Check finishes, so with interval 3 the spacing is
                    // the check's duration plus three minutes. Zero means no pause, and a negative
                    // interval makes Task.Delay throw.
                    await Task.Delay(TimeSpan.FromMinutes(interval), token);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }
    }
}
