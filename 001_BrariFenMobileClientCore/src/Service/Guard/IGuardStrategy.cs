/*
 * One async check that passes or fails for a given Context.
 */
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service.Guard
{
  public interface IGuardStrategy
  {
    Task<bool> Check(Context context);
  }
}
