/*
 * Settings web view contract that extends IWebViewAdapter with get and set notification listeners,
 * script execution, close, init and refresh.
 */
using BrariFen.Mobile.Client.Core.Dto;
using System;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface ISettingsWebViewAdapter : IWebViewAdapter
  {
    void AttachEventListener(Action<LiveNotification> geth, Action<LiveNotification> seth);

    void RemoveEventListener();

    Task<string> Execute(string what, object data);

    void CallJavaScript(string script);

    void Close();

    void InitializeView();

    void Refresh();
  }
}
