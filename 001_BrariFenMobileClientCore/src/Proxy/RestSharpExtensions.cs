/*
 * Extensions that judge a RestSharp response and turn a failed one into a ProxyException.
 */
using BrariFen.Mobile.Client.Core.Dto;
using RestSharp;
using System.Net;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public static class RestSharpExtensions
    {
        public static bool IsScuccessStatusCode(this HttpStatusCode responseCode)
        {
            var statusCode = (int)responseCode;
            // Codes 200 to 399 pass, so a 302 counts as success and a 404 does not.
            return statusCode >= 200
                && statusCode < 400;
        }

        public static bool IsSuccessful(this IRestResponse response)
        {
            // Also requires a completed transfer, so a network error fails whatever the status.
            return response.StatusCode.IsScuccessStatusCode() &&
                response.ResponseStatus == ResponseStatus.Completed;
        }

        public static void EnsureResponseWasSuccessful(this IRestClient client, IRestRequest request, IRestResponse response)
        {
            if (response.IsSuccessful())
                return;
            // The full request URI is built for the exception.
            var uri = client.BuildUri(request);
            throw ProxyException.CreateException(uri, response);
        }
    }
}
