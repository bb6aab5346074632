/*
 * Adds or updates headers on an outgoing RestSharp request.
 */
using RestSharp;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Proxy
{
  public interface IHeaderProvider
  {
    Task UpdateHeaderAsync(IRestRequest request);
  }
}
