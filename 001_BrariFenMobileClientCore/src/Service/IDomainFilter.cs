/*
 * Checks URLs against domains, opens them in a browser, or rewrites them via an out value.
 */
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IDomainFilter
  {
    bool CheckDomain(string url = null);

    void OpenInBrowser(string url);

    Task OpenInBrowserAsync(string url);

    bool ModifyUrl(string url, out string newUrl);
  }
}
