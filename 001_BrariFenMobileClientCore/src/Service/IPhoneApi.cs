/*
 * Places a phone call to the given number.
 */
using BrariFen.Mobile.Client.Core.Converters;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IPhoneApi
  {
    void Call(string supportPhone);
  }
}
