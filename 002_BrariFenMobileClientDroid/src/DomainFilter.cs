/*
 * Decides from the configured app domains whether a url should leave the app, opens such urls in a
 * browser tab, and rewrites pdf links through a configured viewer. Both settings are read from the
 * property reader on first use and cached afterwards. CheckDomain matches the url's host against
 * the domain list. It returns true for urls outside the list, or inside it but marked with
 * exturl=1. OpenInBrowser tries a Custom Tab first and falls back to a plain view intent.
 */
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System;
using System.Linq;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.Messenger;
using AndroidX.Browser.CustomTabs;
using Android.Content;
using Android.OS;
using Java.Net;
using Java.Security;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Service;
using Java.Util;
using MvvmCross.Base;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Droid
{
    public class DomainFilter: IDomainFilter
    {
        private List<string> _domains = null;
        /// <summary>
        /// Read once from app-domains and split on semicolons. A missing or empty property caches
        /// an empty list, so the property is not read again.
        /// </summary>
        private List<string> Domains
        {
            get
            {
                if (_domains == null)
                {
                    var domains = _reader.GetProperty("app-domains");                    
                    if (string.IsNullOrEmpty(domains))
                    {
                        _domains = new List<string>();
                    }
                    else
                    {
                        _domains = domains.Split(";").ToList<string>();                        
                    }
                }
                return _domains;
            }
        }

        private string _pdfViewer = null;
        /// <summary>
        /// An empty string is cached when app-pdfviewer is missing, which makes ModifyUrl change
        /// nothing without rereading the property.
        /// </summary>
        private string PdfViewer
        {
            get
            {
                if (_pdfViewer == null)
                {
                    var viewer = _reader.GetProperty("app-pdfviewer");
                    if (string.IsNullOrEmpty(viewer))
                    {
                        _pdfViewer = string.Empty;
                    }
                    else
                    {
                        _pdfViewer = viewer;
                    }
                }
                return _pdfViewer;
            }
        }

        private IPropertyReader _reader;
        private IMvxAndroidCurrentTopActivity _activity;
        private IMvxMessenger _messenger;
        private IMvxMainThreadAsyncDispatcher _dispatcher;
        private ILogService _logservice;

        public DomainFilter(IPropertyReader reader, IMvxAndroidCurrentTopActivity activity, IMvxMessenger messenger, IMvxMainThreadAsyncDispatcher dispatcher, ILogService logService)
        {
            _reader = reader;
            _activity = activity;
            _messenger = messenger;
            _dispatcher = dispatcher;
            _logservice = logService;
        }

        public bool CheckDomain(string url = null)
        {
            // With no url or no domains configured, the answer is false, which is the opposite of
            // what an unlisted host gets below.
            if (string.IsNullOrEmpty(url) || Domains == null || Domains.Count == 0)
            {
                return false;
            }
            // A url that is not absolute makes the Uri constructor throw to the caller.
            var currenturl = new Uri(url);
            var uhost = currenturl.Host;
            var ret = Domains.Any(x => HostMatchesDomain(uhost, x));
            // Uri.Query keeps its leading question mark, so a first parameter matches ?exturl=1
            // and a later one matches &exturl=1, ignoring case.
            if (ret && !string.IsNullOrEmpty(currenturl.Query))
            {                
                var exturl = "exturl=1";
                ret = !currenturl.Query.ToLower().Contains("?" + exturl) && !currenturl.Query.ToLower().Contains("&" + exturl);
            }

            // Logging failures are swallowed so they cannot change the result.
            try
            {
                if (!string.IsNullOrEmpty(uhost))
                {
                    _logservice.LogEvent(uhost, new Dictionary<string, string> { { "Url", url } });
                }
            }
            catch { }

            return !ret;
        }

        private static bool HostMatchesDomain(string host, string domain)
        {
            // This also rejects empty entries, such as the one a trailing semicolon leaves in the
            // list.
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(domain))
            {
                return false;
            }
            // A leading dot matches subdomains only, so .b.com accepts a.b.com but not b.com.
            // Without the dot, b.com accepts b.com and a.b.com but not ab.com.
            if (domain.StartsWith("."))
            {
                return host.EndsWith(domain, StringComparison.InvariantCultureIgnoreCase);
            }
            return host.Equals(domain, StringComparison.InvariantCultureIgnoreCase) ||
                   host.EndsWith("." + domain, StringComparison.InvariantCultureIgnoreCase);
        }

        public async Task OpenInBrowserAsync(string url)
        {
            // Runs OpenInBrowser on the main thread and completes once it has run there.
            await _dispatcher.ExecuteOnMainThreadAsync(() => OpenInBrowser(url), false);
        }

        public void OpenInBrowser(string url)
        {
            // A null url throws here, before either attempt is made.
            url = url.Trim();
            try
            {
                // Set before launching, and left set even if both attempts fail.
                StaticVariables.CustomTabsOpened = true;
                var intent = new CustomTabsIntent.Builder(new CustomTabsActivityManager(_activity.Activity).Session)
                    .Build();
                intent.LaunchUrl(_activity.Activity, Android.Net.Uri.Parse(url));
            } catch (Exception)
            {
                try
                {
                    // Used when the Custom Tab cannot be launched: a view intent goes to whatever
                    // app handles the url. If that also fails, the url is not opened and no error
                    // is reported.
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    intent.SetFlags(ActivityFlags.ClearTop);
                    _activity.Activity.StartActivity(intent);
                } catch { }
            }           
        }

        /// <summary>
        /// Links ending in .pdf are rewritten through the configured viewer format, where {0} takes
        /// the original url escaped for a query. Example: a format of v?u={0} and a.pdf give v?u=a.pdf.
        /// </summary>
        public bool ModifyUrl(string url, out string newUrl)
        {
            bool ret = false;
            newUrl = url;
            // The check ignores case and needs .pdf at the very end, so a.pdf?x=1 is left
            // unchanged.
            if (!string.IsNullOrEmpty(newUrl) &&
                !string.IsNullOrEmpty(PdfViewer) &&
                newUrl.ToLower().EndsWith(".pdf"))
            {
                newUrl = string.Format(PdfViewer, Uri.EscapeDataString(url));
                ret = true;
            }
            return ret;
        }

    }
}
