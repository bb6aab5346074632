/*
 * Checks for an outage by sending a GET with no body to the URL in the OutageUrl property.
 */
using MvvmCross.Logging;
using RestSharp.Authenticators;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class OutageProxy : BaseProxy
    {
        public OutageProxy(IMvxLog log, IPropertyReader propertyReader, IAuthenticator authenticator, IHeaderProvider headerProviders, IRestClientFactory restClientFactory, ICallFilter callFilter) : base(log, propertyReader, null, authenticator, headerProviders, restClientFactory, callFilter, "OutageUrl")
        {
        }


        public async Task<OutageResult> Check(CancellationToken cancellationToken = default)
        {
            // A null controller and empty action leave the resource empty, so the request goes to
            // that base URL itself.
            return await CallAsync<OutageResult>(null, cancellationToken, false, "");
        }
    }
}
