/*
 * Header provider that leaves every request unchanged and completes at once.
 */
using System.Threading.Tasks;
using RestSharp;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class EmptyHeaderProvider : IHeaderProvider
    {
        public async Task UpdateHeaderAsync(IRestRequest request)
        {
        }
    }
}
