/*
 * Posts a responsible gaming event for a customer and returns the service's result.
 */
using MvvmCross.Logging;
using RestSharp.Authenticators;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    /// <summary>
    /// Proxy for the "ResponsibleGaming" controller. Its base URL comes from the "BrariFen"
    /// property, not "BaseUrl".
    /// </summary>
    public class ResponsibleGamingProxy : BaseProxy
    {
        public ResponsibleGamingProxy(IMvxLog log, IPropertyReader propertyReader, IAuthenticator authenticator, IHeaderProvider headerProviders, IRestClientFactory restClientFactory, ICallFilter callFilter) : base(log, propertyReader, "ResponsibleGaming", authenticator, headerProviders, restClientFactory, callFilter, "BrariFen")
        {
        }

        public async Task<ResponsibleGamingResult> ResponsibleGamingEvent(string token,string secureid,string lng, CancellationToken cancellationToken = default)
        {
            // Maps the arguments onto the query: secureid becomes CustomerId, token SecureToken
            // and lng Language; Channel is fixed at 2.
            var req = new ResponsibleGamingQuery()
            {
                Channel = 2,
                Language = lng,
                CustomerId = secureid,
                SecureToken = token
            };
            // No action is passed, so the caller's name routes this to
            // ResponsibleGaming/ResponsibleGamingEvent; a failure or timeout throws
            // ProxyException.
            return await CallAsync<ResponsibleGamingResult>(req, cancellationToken, true);
        }
    }
}
