/*
 * Base web view contract: forward a named JS event, stop, leave full screen.
 */
namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IWebViewAdapter
  {
    void JsEventFired(string name, string msg);

    void Stop();

    void StopFullScreen();
  }
}
