/*
 * Typed client for the remote API. Each public method packs its arguments into a payload, either
 * an anonymous object or a request DTO, and awaits the inherited CallAsync with the expected
 * result type. Transport, headers, authentication and call filtering are therefore handled by
 * BaseProxy and the services passed to it. The methods share no state of their own and can be
 * called in any order.
 */
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using MvvmCross.Logging;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class ApiProxy : BaseProxy
    {
        /// <summary>
        /// Every dependency is passed unchanged to BaseProxy, together with the fixed values "api"
        /// and "BaseUrl".
        /// </summary>
        public ApiProxy(
                   IMvxLog log,
                   IPropertyReader propertyReader,
                   IAuthenticator authenticator,
                   IHeaderProvider headerProviders,
                   IRestClientFactory restClientFactory,
                   ICallFilter callFilter)
                   : base(log, propertyReader, "api", authenticator, headerProviders, restClientFactory, callFilter, "BaseUrl")
        {
        }
        /// <summary>
        /// Anonymous-object member names come from the parameter names, so renaming appver, token
        /// or lang changes the payload that CallAsync receives. This is the only method here that
        /// passes a cancellation token on.
        /// </summary>
        public async Task<AppStartResult> Start(string appver, string token, string lang, System.Threading.CancellationToken cancellationToken = default)
        {
            return await CallAsync<AppStartResult>(new { appver, token, lang }, cancellationToken);
        }

        public async Task<SignInResult> SignIn(string username, string password, LoginMethod method)
        {
            return await CallAsync<SignInResult>(new { username, password, method });
        }

        public async Task<SignInResult> Verify(string username, string password)
        {
            return await CallAsync<SignInResult>(new { username, password });
        }

        public async Task<SignInResult> SendAuthenticateCode(string code)
        {
            return await CallAsync<SignInResult>(new { code });
        }

        public async Task<ResendTwoFactorCodeResult> ResendTwoFactorCode(string username, string password)
        {
            return await CallAsync<ResendTwoFactorCodeResult>(new { username, password });
        }

        public async Task<PlayerAuditResult> PlayerAudit(string token, AuditCode code, string message = null)
        {
            // Built from Xamarin.Essentials DeviceInfo in the form "<platform> <OS version>,
            // <manufacturer> <model>".
            string deviceInfo = $"{DeviceInfo.Platform} {DeviceInfo.VersionString}, {DeviceInfo.Manufacturer} {DeviceInfo.Model}";
        
            return await CallAsync<PlayerAuditResult>(new PlayerAuditRequest { PlayerToken = token, Code = code, Message = message, DeviceInfo = deviceInfo});
        }

        public async Task<GetFeedResult> GetFeed()
        {
            return await CallAsync<GetFeedResult>();
        }

        public async Task<SignOutResult> SignOut(string token)
        {
            return await CallAsync<SignOutResult>(new SignOutRequest { PlayerToken = token });
        }

        public async Task<SignInResult> ReSignIn(string token)
        {
            return await CallAsync<SignInResult>(new { token });
        }
    }
}
