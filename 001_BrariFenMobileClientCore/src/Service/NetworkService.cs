/*
 * Classifies connectivity as Online, Outage or Offline. Check consults Xamarin.Essentials
 * connectivity first and asks OutageProxy for the service state only when there is full Internet
 * access; CheckWeb asks OutageProxy directly. A state of "running" in any letter case means
 * Online, and any other state means Outage with the reported URL. Any exception from the call
 * means Offline.
 */
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Proxy;
using MvvmCross.Plugin.Network.Reachability;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class NetworkService : INetworkService
    {
        public NetworkService(OutageProxy outageProxy, IMvxReachability reachability)
        {
            OutageProxy = outageProxy;
            Reachability = reachability;
        }

        public IMvxReachability Reachability { get; set; }

        public OutageProxy OutageProxy { get; set; }

        public async Task<NetworkCheckResult> Check()
        {
            // Only NetworkAccess.Internet reaches the outage check; ConstrainedInternet, Local,
            // None and Unknown all count as Offline.
            switch (Connectivity.NetworkAccess)
            {
                case NetworkAccess.Internet:
                    {
                        try
                        {
                            var outageResult = await OutageProxy.Check();
                            // A null State fails this comparison and yields Outage, while a null
                            // result throws inside the try and yields Offline.
                            if ("running".Equals(outageResult.State, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return Ok();
                            }
                            else
                            {
                                return Outage(outageResult.StateUrl);
                            }
                        }
                        catch (Exception ex)
                        {
                            return Offline();
                        }
                    }
                default:
                    {
                        return Offline();
                    }
            }
        }

        /// <summary>
        /// Same mapping as the Internet branch of Check, but without the device connectivity test.
        /// </summary>
        public async Task<NetworkCheckResult> CheckWeb()
        {
            try
            {
                var outageResult = await OutageProxy.Check();
                if ("running".Equals(outageResult.State, StringComparison.InvariantCultureIgnoreCase))
                {
                    return Ok();
                }
                else
                {
                    return Outage(outageResult.StateUrl);
                }
            }
            catch (Exception ex)
            {
                return Offline();
            }
        }

        private NetworkCheckResult Offline()
        {
            return new NetworkCheckResult { Status = NetworkServiceStatus.Offline };
        }

        /// <summary>
        /// Only the Outage result carries a Url; Online and Offline leave it unset.
        /// </summary>
        private NetworkCheckResult Outage(string url)
        {
            return new NetworkCheckResult { Status = NetworkServiceStatus.Outage, Url = url };
        }

        private NetworkCheckResult Ok()
        {
            return new NetworkCheckResult { Status = NetworkServiceStatus.Online };
        }
    }
}
