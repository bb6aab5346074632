/*
 * Keeps MessengerRequest rows in a SQLite file named MessengerDatabase.db3 in the app's local data
 * folder, using sqlite-net's async connection. The constructor blocks until the table exists, so
 * every later method can query it directly.
 */
using BrariFen.Mobile.Client.Core.Dto;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Data
{
  public class MessengerDatabase : IMessengerDatabase
  {
    readonly SQLiteAsyncConnection database;

    public MessengerDatabase()
    {
      string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      string path = Path.Combine(folderpath, "MessengerDatabase.db3");
      database = new SQLiteAsyncConnection(path);
      // Wait() blocks the constructing thread until the table is created if absent.
      database.CreateTableAsync<MessengerRequest>().Wait();
    }

    public Task<List<MessengerRequest>> GetRequestsAsync()
    {
      return database.Table<MessengerRequest>().ToListAsync();
    }

    public Task<MessengerRequest> GetRequestAsync(int id)
    {
      // Resolves to null when no row has that id.
      return database.Table<MessengerRequest>().Where(i => i.Id == id).FirstOrDefaultAsync();
    }

    public Task<int> SaveRequestAsync(MessengerRequest req)
    {
      // An Id of 0 marks an unsaved request, so it is inserted. Any other Id updates the existing
      // row. Both return the affected row count.
      if (req.Id != 0)
      {
        return database.UpdateAsync(req);
      }
      else
      {
        return database.InsertAsync(req);
      }
    }

    public Task<int> DeleteRequestAsync(MessengerRequest req)
    {
      return database.DeleteAsync(req);
    }
  }
}
