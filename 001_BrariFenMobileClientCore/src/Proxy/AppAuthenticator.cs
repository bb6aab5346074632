/*
 * Implements RestSharp's IAuthenticator with an empty Authenticate, so requests pass through it
 * unchanged.
 */
using RestSharp;
using RestSharp.Authenticators;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class AppAuthenticator : IAuthenticator
    {
        public void Authenticate(IRestClient client, IRestRequest request)
        {
        }
    }
}
