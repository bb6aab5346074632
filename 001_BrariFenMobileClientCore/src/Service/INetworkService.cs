/*
 * Network status values and checks of general and web connectivity returning NetworkCheckResult.
 */
using BrariFen.Mobile.Client.Core.Proxy;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public enum NetworkServiceStatus
  {
    Online = 0,
    Offline = 1,
    Outage = 2,
    Error = 3
  }

  public interface INetworkService
  {
    Task<NetworkCheckResult> Check();

    Task<NetworkCheckResult> CheckWeb();
  }
}
