/*
 * Decides, per request URL, whether and how a request is intercepted.
 */
namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IRequestInterceptor
  {
    ShouldInterceptResult ShouldIntercept(string requesturl = null);
  }
}
