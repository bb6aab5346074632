/*
 * Creates and caches one RestClient per base URL. Each client gets JSON deserializers, a 5-second
 * timeout, a certificate check, a custom user agent and two identifying cookies. Every client from
 * every factory instance writes into one static CookieContainer. GetAllCookies walks that
 * container through reflection, and CopyToCM pushes its cookies into the Android WebView cookie
 * store. CopyToCM only copies what the container already holds, so it is useful only after clients
 * have added or received cookies.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Android.Content;
using BrariFen.Mobile.Client.Core;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Proxy;
using MvvmCross.Logging;
using RestSharp;
using Xamarin.Essentials;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class DefaultRestClientFactory : IRestClientFactory
    {
        /// <summary>
        /// Static, so cookies set by responses on any client or factory instance are visible to all
        /// of them and to the static copy methods.
        /// </summary>
        private static CookieContainer _cookieContainer = new CookieContainer();

        /// <summary>
        /// Keyed by the exact URL string, so two spellings of one host give separate clients that
        /// still share the cookie jar. Concurrent, because the first lookup runs outside the lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, RestClient> _clientDb = new ConcurrentDictionary<string, RestClient>();

        private readonly IMvxLog _log;

        /// <summary>
        /// Seconds; Get multiplies this by 1000 because RestClient.Timeout is in milliseconds,
        /// giving 5000.
        /// </summary>
        private readonly int _timeout = 5;

        private IPropertyReader _propertyReader;

        public DefaultRestClientFactory(IMvxLog log, IPropertyReader propertyReader)
        {
            _log = log;
            _propertyReader = propertyReader;
        }

        public CookieContainer GetCookieContainer()
        {
            return _cookieContainer;
        }

        public IRestClient Get(string url)
        {
            // Fast path without locking; a hit returns the cached client directly.
            if (!_clientDb.TryGetValue(url, out var client))
            {
                lock (_clientDb)
                {
                    // Checked again under the lock so a client added meanwhile is reused.
                    if (!_clientDb.TryGetValue(url, out client))
                    {
                        client = new RestClient(url);
                        // The default JSON handler is replaced, and the same deserializer is also
                        // mapped to text/json and text/javascript responses.
                        client.RemoveHandler("application/json");
                        client.AddHandler("application/json", () => new JsonDeserializer());
                        client.AddHandler("text/json", () => new JsonDeserializer());
                        client.AddHandler("text/javascript", () => new JsonDeserializer());
                        // Accepts a server certificate only when the platform reported no SSL
                        // policy errors; any chain, name or availability error rejects the
                        // connection.
                        client.RemoteCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
                        {
                            return errors == SslPolicyErrors.None;
                        };
                        client.CookieContainer = _cookieContainer;
                        client.Timeout = _timeout * 1000;
                        Uri uri = new Uri(url);
                        string uriString = uri.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
                        client.CookieContainer.Add(new Uri(uriString), new Cookie
                        {
                            Name = "app-id",
                            Value = "Fabrikam"
                        });
                        // The uid cookie carries the value of Environment.MachineName.
                        client.CookieContainer.Add(new Uri(uriString), new Cookie
                        {
                            Name = "uid",
                            Value = Environment.MachineName
                        });
                        client.UserAgent = $"Mozilla/5.0 ({DeviceInfo.Platform} {DeviceInfo.VersionString}; {DeviceInfo.Manufacturer} {DeviceInfo.Model}) AppleWebKit/537.36 (KHTML, like Gecko) BrariFen.Mobile.Client/{_propertyReader.GetAppVersion()} Chrome/92.0.4515.166 Mobile Safari/537.36";
                        // Added while the lock is still held, so another thread asking for the
                        // same URL finds it on its re-check.
                        _clientDb.TryAdd(url, client);
                    }
                }
            }
            return client;
        }

        public static void CopyToCM()
        {
            Android.Webkit.CookieManager cookieManager = Android.Webkit.CookieManager.Instance;
            // host starts at a default and is overwritten with each cookie's domain. The channel
            // cookie below therefore lands on the last enumerated cookie's domain, or on the
            // default when the jar is empty.
            string host = "contoso.example";
            foreach (System.Net.Cookie cookie in GetAllCookies())
            {
                string value = cookie.Value;
                string domain = cookie.Domain;
                string name = cookie.Name;
                host = domain;
                // Only name=value is copied; the path, expiry and secure flags of the .NET cookie
                // are not passed to the WebView store.
                cookieManager.SetCookie(domain, name + "=" + value);
            }
            cookieManager.SetCookie(host, BrariFen.Mobile.Client.Droid.Platform.CookieHelper.ChannelCookieName + "=1;Domain=." + host);
        }

        /// <summary>
        /// Reads the non-public m_domainTable and per-domain m_list fields by name, so it depends
        /// on CookieContainer having that internal layout. If a field is missing, GetField yields
        /// null and GetValue throws. Being an iterator, none of this runs until enumeration starts.
        /// </summary>
        public static IEnumerable<System.Net.Cookie> GetAllCookies()
        {
            CookieContainer cc = _cookieContainer;
            Hashtable table = (Hashtable)cc.GetType().GetField("m_domainTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cc);
            foreach (DictionaryEntry pair in table)
            {
                SortedList cookies = (SortedList)pair.Value.GetType().GetField("m_list", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pair.Value);
                foreach (DictionaryEntry pathEntry in cookies)
                {
                    CookieCollection cookiesCol = (CookieCollection)pathEntry.Value;
                    foreach (System.Net.Cookie c in cookiesCol)
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
