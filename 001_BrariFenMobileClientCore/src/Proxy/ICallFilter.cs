/*
 * Hooks around REST calls: run before and after a request, decide on retry, reset state.
 */
using RestSharp;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Proxy
{
  public interface ICallFilter
  {
    Task BeforeRequest(IRestRequest restRequest);

    Task AfterRequest(IRestResponse restResponse, IRestRequest restRequest);

    bool ShouldRetry<T>(IRestResponse<T> response, IRestRequest request);

    void Reset();
  }
}
