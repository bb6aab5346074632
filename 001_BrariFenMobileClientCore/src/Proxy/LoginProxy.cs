/*
 * Checks a username and password against the User controller through the blocking Call path.
 */
using MvvmCross.Logging;
using RestSharp.Authenticators;
using BrariFen.Mobile.Client.Core.Configuration;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class LoginProxy : BaseProxy
    {
        public LoginProxy(IMvxLog log, IPropertyReader propertyReader, IAuthenticator authenticator, IHeaderProvider headerProviders, IRestClientFactory restClientFactory, ICallFilter callFilter)
            : base(log, propertyReader, "User", authenticator, headerProviders, restClientFactory, callFilter)
        {
        }

        public bool Login(string username, string password)
        {
            // Call takes Login as the action name from this method; the credentials go as a JSON
            // body, and a failed response throws instead of returning false.
            return Call<bool>(new { Username = username, Password = password });
        }
    }
}
