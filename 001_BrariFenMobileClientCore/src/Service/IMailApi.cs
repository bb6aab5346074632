/*
 * Sends an email with recipient, subject and body.
 */
using BrariFen.Mobile.Client.Core.Converters;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IMailApi
  {
    void Send(string to, string subject, string body);
  }
}
