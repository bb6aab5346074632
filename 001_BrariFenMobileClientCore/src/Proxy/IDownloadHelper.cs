/*
 * Starts downloads identified by a Guid, with callbacks for success, error, progress and cancel.
 */
using System;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Proxy
{
  public interface IDownloadHelper
  {
    Task CreateDownloadTask(Guid id, string url, string downloadPath, Action success, Action<Exception> error, Action<int> progress, Action cancel);

    void CancelTask(Guid id);
  }
}
