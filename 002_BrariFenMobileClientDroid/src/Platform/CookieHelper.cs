/*
 * Keeps a flag cookie in step between the Android WebView cookie store and the HTTP client's
 * cookie container. EnsureChannel writes the channel flag into the WebView store, scoped to the
 * page host's last two labels. The two Sync2Http overloads copy one named cookie into the
 * container that the IRestClientFactory resolved from MvvmCross hands out, reading from either the
 * WebView store or a given CookieCollection. GetDomain supplies the domain for the copy.
 */
using Android.Webkit;
using BrariFen.Mobile.Client.Core.Proxy;
using MvvmCross;
using System;
using System.Net;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    /// <summary>
    /// Cookie Helper 
    /// </summary>
    public class CookieHelper : ICookieHelper
    {
        //adv cookie name
        public static readonly string ChannelCookieName = "ChannelType";

        /// <summary>
        /// Writes "ChannelType=1" into the WebView store for the URL's parent domain. For example,
        /// "m.x.y" becomes "x.y", and the cookie is set with Domain=.x.y so every subdomain sees
        /// it. A malformed URL throws from the Uri constructor.
        /// </summary>
        public void EnsureChannel(string urls)
        {
            //Mobilechannel
            CookieManager cookieManager = CookieManager.Instance;
            Uri uri = new Uri(urls);
            var hostgroup = uri.Host.Split('.');
            var host = uri.Host;
            // A single-label host is left whole.
            if (hostgroup.Length >= 2)
            {
                host = hostgroup[hostgroup.Length - 2] + "." + hostgroup[hostgroup.Length - 1];
            }
            cookieManager.SetCookie(host, ChannelCookieName + "=1;Domain=." + host);
        }

        /// <summary>
        /// Keeps the last two labels of the host only when it has more than two, so "m.x.y" gives
        /// "x.y" and "x.y" is returned unchanged.
        /// </summary>
        public string GetDomain(string url)
        {
            var host = new Uri(url).Host;
            var slices = host.Split('.');
            if (slices.Length > 2)
            {
                return slices[slices.Length - 2] + "." + slices[slices.Length - 1];
            }

            // A host without a parent domain (such as localhost) is its own domain.
            return host;
        }

        public void Sync2Http(string url, string cookiename)
        {
            CookieManager cookieManager = CookieManager.Instance;

            var httpCookieContainer = Mvx.IoCProvider.Resolve<BrariFen.Mobile.Client.Core.Proxy.IRestClientFactory>().GetCookieContainer();

            var cookieString = cookieManager.GetCookie(url);
            if (string.IsNullOrEmpty(cookieString)) return;

            // The items keep the space that follows each ";", so the name and value are trimmed
            // below.
            foreach (var item in cookieString.Split(";", StringSplitOptions.None))
            {
                if (item.Contains(cookiename, StringComparison.OrdinalIgnoreCase))
                {
                    // Split at the first "=" only, so a value holding "=" (base64 padding) stays
                    // whole; an item without "=" ends the search without copying anything.
                    var nameValue = item.Split("=", 2, StringSplitOptions.None);
                    if (nameValue.Length != 2) break;
                    var name = nameValue[0]?.Trim();
                    var value = nameValue[1]?.Trim();
                    var domain = GetDomain(url);
                    // A domain cookie needs a dotted domain; a single-label host gets a host cookie.
                    var cookieDomain = domain.Contains(".") ? "." + domain : domain;
                    if (string.IsNullOrWhiteSpace(name)) break;
                    httpCookieContainer.Add(new Cookie(name, value, null, cookieDomain));
                    // Only the first match is copied.
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the first cookie in the collection whose name contains cookiename
        /// (case-insensitive) to the shared container as is, with its own domain and path.
        /// </summary>
        public void Sync2Http(CookieCollection cookies, string cookiename)
        {
            var httpCookieContainer = Mvx.IoCProvider.Resolve<BrariFen.Mobile.Client.Core.Proxy.IRestClientFactory>().GetCookieContainer();

            var cookieManager = CookieManager.Instance;

            foreach (Cookie item in cookies)
            {
                if (item.Name.Contains(cookiename, StringComparison.OrdinalIgnoreCase))
                {
                    httpCookieContainer.Add(item);
                    return;
                }
            }
        }
    }
}
