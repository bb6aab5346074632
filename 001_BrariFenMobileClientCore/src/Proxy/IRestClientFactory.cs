/*
 * Supplies RestSharp clients by key and the shared cookie container.
 */
using RestSharp;
using System.Net;

namespace BrariFen.Mobile.Client.Core.Proxy
{
  public interface IRestClientFactory
  {
    IRestClient Get(string key);

    CookieContainer GetCookieContainer();
  }
}
