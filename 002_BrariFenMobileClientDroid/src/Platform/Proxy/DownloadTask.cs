/*
 * Prepares a single file download. DownloadTask builds a WebClientWithCookie around the cookie
 * container from IRestClientFactory, reads the file size with a blocking request and then starts
 * WebClient's asynchronous file download. WebClientWithCookie attaches that container to every
 * HttpWebRequest it creates and copies each response's cookies back into it, for both synchronous
 * and asynchronous responses. Failures thrown before the download begins are reported through
 * FailEvent, while the download's own end is reported through the WebClient events that
 * DownloadHelper subscribes to.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Proxy;
using MvvmCross;
using MvvmCross.Base;

namespace BrariFen.Mobile.Client.Droid.Platform.Proxy
{
    public class WebClientWithCookie : WebClient
    {
        /// <summary>
        /// The constructor replaces this initial container with the one passed in.
        /// </summary>
        private CookieContainer container = new CookieContainer();
        public WebClientWithCookie(CookieContainer container)
        {
            this.container = container;
        }
        public CookieContainer CookieContainer
        {
            get { return container; }
            set { container = value; }
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest r = base.GetWebRequest(address);
            var request = r as HttpWebRequest;
            if (request != null)
            {
                // Non-HTTP requests are left without a container.
                request.CookieContainer = container;
            }
            return r;
        }

        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            WebResponse response = base.GetWebResponse(request, result);
            ReadCookies(response);
            return response;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = base.GetWebResponse(request);
            ReadCookies(response);
            return response;
        }

        private void ReadCookies(WebResponse r)
        {
            var response = r as HttpWebResponse;
            if (response != null)
            {
                CookieCollection cookies = response.Cookies;
                container.Add(cookies);
            }
        }
    }

    public class DownloadTask
    {
        public string DownloadPath { get; private set; }

        public string Url { get; private set; }

        /// <summary>
        /// A public delegate field, raised from outside by DownloadHelper.CancelTask for tasks
        /// cancelled while still queued.
        /// </summary>
        public EventHandler Cancel;

        public Guid Id { get; set; }

        public WebClient Client { get; set; }

        public EventHandler<MvxValueEventArgs<Exception>> FailEvent { get; set; }

        private IRestClientFactory _rest;
        public DownloadTask(Guid id, string url, string downloadPath)
        {
            Id = id;
            Url = url;
            DownloadPath = downloadPath;

            // Resolving through the MvvmCross IoC container requires IRestClientFactory to be
            // registered before any task is created.
            _rest = Mvx.IoCProvider.Resolve<IRestClientFactory>();
            Client = new WebClientWithCookie(_rest.GetCookieContainer());
        }

        public async Task Start()
        {
            try
            {
                // Makes a separate blocking request only to read Content-Length for progress.
                // filesize becomes -1 when the header is missing or cannot be converted.
                GetFileSize(Url);

                // The download's own end, failed or cancelled too, is reported by DownloadFileCompleted alone.
                Client.DownloadFileAsync(new Uri(Url), DownloadPath);
            }
            catch (Exception ex)
            {
                FailEvent(this, new MvxValueEventArgs<Exception>(ex));
            }
        }

        /// <summary>
        /// Byte count from Content-Length, or -1; DownloadHelper divides the received bytes by it
        /// to get the percentage.
        /// </summary>
        public int filesize { get; private set; }

        void GetFileSize(string uriPath)
        {
            // Only HTTP and HTTPS URLs pass this step: other schemes produce a WebRequest that the
            // HttpWebRequest cast rejects, and that exception reaches Start's catch and FailEvent.
            var req = WebRequest.Create(uriPath);
            Uri uri = new Uri(uriPath);
            _rest = Mvx.IoCProvider.Resolve<IRestClientFactory>();

            ((HttpWebRequest)req).CookieContainer = _rest.GetCookieContainer();

            // GetResponse throws on network errors and HTTP error statuses; these propagate to
            // Start and are reported through FailEvent before any download begins.
            using (WebResponse resp = req.GetResponse())
            {

                try
                {
                    // A missing header makes Get return null so int.Parse throws, and a size above
                    // int.MaxValue (2,147,483,647 bytes) overflows; both cases end up as -1.
                    this.filesize = int.Parse(resp.Headers.Get("Content-Length"));
                }
                catch (Exception)
                {
                    this.filesize = -1;
                }
            }
        }
    }
}
