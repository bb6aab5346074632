/*
 * Describes a failed REST call: a message naming the address, the status code the response held,
 * and whether RestSharp reported a time-out.
 */
using RestSharp;
using System;
using System.Net;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    /// <summary>
    /// A failed call: the HTTP status the server answered, or a time-out.
    /// </summary>
    public class ProxyException : Exception
    {
        public ProxyException()
        {
        }

        public ProxyException(string message) : base(message)
        {
        }

        public bool IsTimeOut { get; set; }

        public HttpStatusCode HttpStatusCode { get; set; }

        public static ProxyException CreateException(Uri uri, IRestResponse response)
        {
            // The status is cast to its number in the message; for example, a 404 with an empty
            // error message reads "Request <uri> failed: 404 ".
            return new ProxyException($"Request {uri} failed: {(int)response.StatusCode} {response.ErrorMessage}")
            {
                HttpStatusCode = response.StatusCode,
                IsTimeOut = response.ResponseStatus == ResponseStatus.TimedOut
            };
        }
    }
}
