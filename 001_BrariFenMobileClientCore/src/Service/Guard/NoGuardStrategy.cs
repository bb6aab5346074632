/*
 * Default guard strategy used when no "Guard" property is set; Check does nothing and reports
 * true.
 */
using BrariFen.Mobile.Client.Core.Configuration;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service.Guard
{
    public class NoGuardStrategy : IGuardStrategy
    {
        public async Task<bool> Check(Context context)
        {
            return true;
        }
    }
}
