/*
 * Builds RestSharp clients per URL and caches them, each set to deserialize JSON with
 * JsonDeserializer, to log in through JsonAuthenticator before requests, and to send app-id and
 * uid cookies and a browser-like user agent. Static helpers create POST requests carrying fixed
 * identification headers, and JsonAuthenticator uses the Ajax variant for its login call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;

using RestSharp;
using RestSharp.Deserializers;
using Newtonsoft.Json.Linq;
using RestSharp.Authenticators;
using System.Net;
using Xamarin.Essentials;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class RestClientHandler
    {
        /// <summary>
        /// Cache keyed by the exact URL string. Nothing here removes entries, so each distinct URL
        /// keeps its client; callers racing on a new URL all get the first client stored.
        /// </summary>
        protected static ConcurrentDictionary<string, RestClient> _clientDb = new ConcurrentDictionary<string, RestClient>();

        public static RestClient GetRestClient(string url)
        {
            RestClient restClient = null;


            // A cache hit returns the stored client as is, with no settings reapplied.
            if (!_clientDb.TryGetValue(url, out restClient))
            {
                restClient = new RestClient(url);
                restClient.RemoveHandler("application/json");
                restClient.AddHandler("application/json", new JsonDeserializer());
                restClient.Authenticator = new JsonAuthenticator();
                restClient.CookieContainer = new CookieContainer();
                var uri = new Uri(url);
                // Cookies are scoped to scheme, host and port only, so for a URL with path /api/x
                // they still apply to every path on that server; new Uri throws for a relative or
                // malformed URL.
                var baseUrl = uri.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
                restClient.CookieContainer.Add(new Uri(baseUrl), new Cookie() { Name = "app-id", Value = "LandingSite" });
                restClient.CookieContainer.Add(new Uri(baseUrl), new Cookie() { Name = "uid", Value = Environment.MachineName });
                // Built from Xamarin.Essentials device info, so it names the actual platform, OS
                // version, maker and model.
                restClient.UserAgent = $"Mozilla/5.0 ({DeviceInfo.Platform} {DeviceInfo.VersionString}; {DeviceInfo.Manufacturer} {DeviceInfo.Model}) AppleWebKit/537.36 (KHTML, like Gecko) BrariFen.Mobile.Client Chrome/92.0.4515.166 Mobile Safari/537.36";
                restClient = _clientDb.GetOrAdd(url, restClient);
            }
            return restClient;
        }

        public static RestRequest CreateAjaxPostRequest(string action)
        {
            var request = new RestRequest(action, Method.POST);
            // Same headers as CreatePostRequest plus X-Requested-With: XMLHttpRequest; os is the
            // name of the runtime platform enum, while platform is always Win.
            request.AddHeader("X-Requested-With", "XMLHttpRequest");
            request.AddHeader("os", Environment.OSVersion.Platform.ToString());
            request.AddHeader("platform", "Win");
            request.AddHeader("uid", Environment.MachineName);
            request.AddHeader("app-id", "LandingSite");
            request.AddHeader("app-version", "1");
            return request;
        }

        public static RestRequest CreatePostRequest(string action)
        {
            var request = new RestRequest(action, Method.POST);
            request.AddHeader("os", Environment.OSVersion.Platform.ToString());
            request.AddHeader("platform", "Win");
            request.AddHeader("uid", Environment.MachineName);
            request.AddHeader("app-id", "LandingSite");
            request.AddHeader("app-version", "1");
            return request;
        }
    }


    public class JsonAuthenticator : IAuthenticator
    {
        public void Authenticate(IRestClient client, IRestRequest request)
        {
            // The login request goes through the same client and this authenticator, so skipping
            // any resource containing account/log, in any case, keeps it from starting another
            // login.
            if (request.Resource.IndexOf("account/log", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                var req = RestClientHandler.CreateAjaxPostRequest("Account/Log");
                var body = new { username = "sampleuser", password = "<PASSWORD>", returnUrl = "false", systemInfo = new Dictionary<string, string>() { { "os", Environment.OSVersion.ServicePack }, { "platform", "Win" }, { "uid", Environment.MachineName }, { "app-id", "LandingSite" }, { "app-version", "1" } } };
                req.AddJsonBody(body);
                // A login is sent before every other request; if it fails,
                // UnauthorizedAccessException stops the original request from being sent.
                var resp = client.Execute(req);
                if (!resp.IsSuccessful)
                    throw new UnauthorizedAccessException();
            }            
        }
    }
}
