/*
 * Cookie operations: ensure a channel for URLs, sync cookies into HTTP by name, get a domain.
 */
using System.Net;

namespace BrariFen.Mobile.Client.Core.Proxy
{
  public interface ICookieHelper
  {
    void EnsureChannel(string urls);

    void Sync2Http(string url, string cookiename);

    void Sync2Http(CookieCollection cookies, string cookiename);

    string GetDomain(string url);
  }
}
