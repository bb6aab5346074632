/*
 * Acts as a REST call filter that mirrors each response's cookies into the Android WebView cookie
 * store, so web pages opened later share the session the HTTP client received. After every
 * request, CopyCookies reduces the response host to its last two labels. It then stores each
 * cookie from the Set-Cookie headers under that host and adds the "ChannelType=1" flag for the
 * same domain. The filter does nothing before a request and never asks for a retry. Reset clears
 * the whole WebView store.
 */
using Android.Webkit;
using BrariFen.Mobile.Client.Core.Proxy;
using Newtonsoft.Json;
using Polly;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    /// <summary>
    /// Cookie filter sing android webkit
    /// </summary>
    public class CopyCookieCallFilter : ICallFilter
    {
        /// <summary>
        /// This is the process-wide WebView cookie store, and it is the one CookieHelper writes to
        /// as well.
        /// </summary>
        protected CookieManager _cookieManager = CookieManager.Instance;

        /// <summary>
        /// Uses ResponseUri, the final address after any redirects, so cookies are scoped to the
        /// host that actually answered.
        /// </summary>
        public async Task AfterRequest(IRestResponse restResponse, IRestRequest restRequest)
        {
            //sync cookies
            CopyCookies(restResponse, restResponse.ResponseUri);
        }

        public async Task BeforeRequest(IRestRequest restRequest)
        {
        }

        /// <summary>
        /// Returning false means a failed response is never retried on account of this filter.
        /// </summary>
        public bool ShouldRetry<T>(IRestResponse<T> response, IRestRequest request)
        {
            return false;
        }

        //CopyCookies 
        private void CopyCookies(IRestResponse result, Uri uri)
        {
            // A response with no URI copies nothing, not even the channel flag.
            if (uri != null)
            {
                var hostgroup = uri.Host.Split('.');
                var host = uri.Host;
                if (hostgroup.Length >= 2)
                {
                    host = hostgroup[hostgroup.Length - 2] + "." + hostgroup[hostgroup.Length - 1];
                }

                foreach (var header in result.Headers)
                {
                    // The header name is compared in lower case because HTTP header names are
                    // case-insensitive.
                    if (header.Name.ToLower() == "set-cookie")
                    {
                        // A header value holding several cookies is split on the commas that start
                        // a next cookie (name=), not on the comma inside an Expires date.
                        foreach (var cookie in Regex.Split(header.Value.ToString(), @",(?=\s*[^;,=\s]+=)"))
                        {
                            // Each piece keeps its attributes, such as Path and Expires. A piece
                            // after the first may start with a space left over from the split.
                            _cookieManager.SetCookie(host, cookie);
                        }
                    }
                }
                // The channel flag is added after the server's cookies, so it is present even when
                // the response set none.
                if (!string.IsNullOrEmpty(host))
                {
                    _cookieManager.SetCookie(host, CookieHelper.ChannelCookieName + "=1;Domain=." + host);
                }
            }
        }

        /// <summary>
        /// Gets all cookies.
        /// from https://stackoverflow.com/questions/28535359/get-all-cookies-from-one-cookiecontainer
        /// </summary>
        /// <returns>The cookies.</returns>
        /// <param name="cookieContainer">Cookie container.</param>
        private IEnumerable<Cookie> GetAllCookies(CookieContainer cookieContainer)
        {
            var domains = (Hashtable)cookieContainer.GetType()
                .GetField("m_domainTable", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(cookieContainer);
            IList<Cookie> allCookies = new List<Cookie>();

            var policy = Polly.Policy
                .Handle<System.InvalidOperationException>()
                .WaitAndRetry(new[] {
                     TimeSpan.FromSeconds(1),
                     TimeSpan.FromSeconds(1),
                     TimeSpan.FromSeconds(1)
                 });

            return policy.Execute<IList<Cookie>>(() =>
            {
                // A retried pass starts over, so no cookie is listed twice.
                allCookies.Clear();
                foreach (DictionaryEntry domainEntry in domains)
                {
                    var pathList = (SortedList)domainEntry.Value.GetType()
                        .GetField("m_list",
                            BindingFlags.NonPublic | BindingFlags.Instance)
                        .GetValue(domainEntry.Value);

                    foreach (DictionaryEntry pathEntry in pathList)
                    {
                        var cookies = (CookieCollection)pathEntry.Value;

                        foreach (Cookie cookie in cookies)
                        {
                            allCookies.Add(cookie);
                        }
                    }
                }

                return allCookies;
            });
        }

        /// <summary>
        /// Clears every WebView cookie, not just those copied by this filter.
        /// </summary>
        public void Reset()
        {
            _cookieManager.RemoveAllCookie();
        }
    }
}
