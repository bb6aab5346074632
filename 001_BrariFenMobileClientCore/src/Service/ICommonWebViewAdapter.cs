/*
 * Web view contract that extends IWebViewAdapter with one event listener, script execution and
 * calls, close, init, refresh, clear and reading the view's cookies.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface ICommonWebViewAdapter : IWebViewAdapter
  {
    void AttachEventListener(Action<EventData> act);

    void RemoveEventListener();

    Task<string> Execute(string what, object data);

    void CallJavaScript(string script);

    void Close();

    void InitializeView();

    void Refresh();

    void Clear();

    CookieCollection GetCookie();
  }
}
