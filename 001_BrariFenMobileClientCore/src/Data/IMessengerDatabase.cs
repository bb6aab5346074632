/*
 * Async contract for listing, fetching by id, saving and deleting stored MessengerRequest rows.
 */
using BrariFen.Mobile.Client.Core.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Data
{
  public interface IMessengerDatabase
  {
    Task<List<MessengerRequest>> GetRequestsAsync();

    Task<MessengerRequest> GetRequestAsync(int id);

    Task<int> SaveRequestAsync(MessengerRequest req);

    Task<int> DeleteRequestAsync(MessengerRequest req);
  }
}
