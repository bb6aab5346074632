/*
 * Base for REST proxies that send one request to a controller on a configured base URL and return
 * the deserialized body. The constructor reads the base URL from a named property and sets up a
 * client with an authenticator and a 20-second timeout. A call builds the resource from controller
 * and action, lets the header provider add headers, attaches data as JSON, sends it and throws a
 * ProxyException if the last response failed. Only CallAsync runs the call filter around each
 * send; Call blocks.
 */
using MvvmCross.Logging;
using Newtonsoft.Json;
using Polly;
using RestSharp;
using RestSharp.Authenticators;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Proxy
{
	public abstract class BaseProxy
	{
		private readonly IMvxLog _log;
		private readonly IPropertyReader _propertyReader;
		private readonly string _baseUrl;
		private readonly string _controller;
		private readonly IHeaderProvider _headerProviders;
		private readonly IRestClient _restClient;
		private readonly ICallFilter _callFilter;

		protected string _baseUrlProperty;
        /// <summary>
        /// Attempts stop once their count exceeds this, so at 0 each call makes one attempt.
        /// </summary>
        public int RetryCount { get; private set; } = 0;

        protected BaseProxy(IMvxLog log,
            IPropertyReader propertyReader,
            string controller,
            IAuthenticator authenticator,
            IHeaderProvider headerProviders,
            IRestClientFactory restClientFactory,
            ICallFilter callFilter,
            string urlPropertyName = "BaseUrl")
        {
            _log = log;
            _propertyReader = propertyReader;
            _controller = controller;
            _headerProviders = headerProviders;
            // urlPropertyName selects the property holding the base URL; derived proxies pass
            // their own, such as OutageUrl.
            _baseUrl = propertyReader.GetProperty(urlPropertyName);
            _restClient = restClientFactory.Get(_baseUrl);
            _restClient.Authenticator = authenticator;
            _restClient.Timeout = 20000;
            _callFilter = callFilter;
        }

		/// <summary>
		/// action defaults to the caller's method name and is appended after a slash; an empty
		/// action targets the controller alone, and post false sends GET.
		/// </summary>
		protected async Task<T> CallAsync<T>(object data = null, CancellationToken cancellationToken = default, bool post = true, [System.Runtime.CompilerServices.CallerMemberName] string action = "")
		{
            if (action == null) throw new ArgumentException("action");

            // The caller's token is checked only here; the send runs under its own timeout token.
            cancellationToken.ThrowIfCancellationRequested();
            RestRequest restRequest;
            if (string.IsNullOrEmpty(action))
            {
                restRequest = new RestRequest(_controller, post ? Method.POST : Method.GET);
            }
            else
                restRequest = new RestRequest($"{_controller}/{action}", post ? Method.POST : Method.GET);


            _log.Info($"Request: {_baseUrl}{restRequest.Resource}");

            // Headers and body are set once, before the loop, and every attempt reuses that
            // request.
            await _headerProviders.UpdateHeaderAsync(restRequest);

            if (data != null)
                restRequest.AddJsonBody(data);

            var counter = 0;
            IRestResponse<T> response = null;
            while (true)
            {
                try
                {
                    await _callFilter.BeforeRequest(restRequest);
                    using (var timeoutSource = new CancellationTokenSource())
                    {
                        // A fresh 20-second limit per attempt; its expiry raises
                        // OperationCanceledException.
                        timeoutSource.CancelAfter(20000);
                        response = await _restClient.ExecuteAsync<T>(restRequest, timeoutSource.Token);
                        await _callFilter.AfterRequest(response, restRequest);
                        counter++;
                        if (!response.IsSuccessful)
                        {
                            _log.Warn("Request failed with code {0}.\nMessage: {1}", response.StatusCode, response.ErrorMessage);
                        }
                        if (response.IsSuccessful || counter > RetryCount)
                            break;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // Any cancellation in the attempt, including one from the call filter, becomes
                    // a timeout with status 408.
                    throw new ProxyException() { IsTimeOut = true, HttpStatusCode = HttpStatusCode.RequestTimeout };
                }
            }

            _restClient.EnsureResponseWasSuccessful(restRequest, response);
            return response.Data;
        }

        protected T Call<T>(object data = null,
            bool post = true,
            [System.Runtime.CompilerServices.CallerMemberName] string action = "")
            where T : new()
        {
            // Here an empty action is rejected, and controller and action are joined without a
            // slash.
            if (string.IsNullOrEmpty(action))
            {
                throw new ArgumentException("action");
            }
            var restRequest = new RestRequest(_controller + action, post ? Method.POST : Method.GET);
            // 30 seconds for this request, apart from the client's 20.
            restRequest.Timeout = 30000;
            _log.Info($"Request: {_baseUrl}{restRequest.Resource}");

            // Blocks on the header update; the call filter is never used in this path.
            _headerProviders.UpdateHeaderAsync(restRequest).Wait();

            if (data != null)
                restRequest.AddJsonBody(data);
            var counter = 0;
            IRestResponse<T> restResponse;
            while (true)
            {
                restResponse = _restClient.Execute<T>(restRequest);
                counter++;
                if (!restResponse.IsSuccessful)
                {
                    _log.Warn("Request failed with code {0}.\nMessage: {1}", restResponse.StatusCode, restResponse.ErrorMessage);
                }

                if (counter > RetryCount)
                    break;
            }

            _restClient.EnsureResponseWasSuccessful(restRequest, restResponse);

            return restResponse.Data;
        }

  

        public void Reset()
        {
            _callFilter.Reset();
        }
    }
}
