using SQLite;
using System;

namespace BrariFen.Mobile.Client.Core.Dto
{
  /// <summary>
  /// Rows live in the "RequestList" table; renaming it orphans rows already stored.
  /// </summary>
  [Table("RequestList")]
  public class MessengerRequest
  {
    /// <summary>
    /// Zero means not yet stored; SQLite assigns the id on insert.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    [Column("Request")]
    public byte[] Request { get; set; }
    [Column("SaveTime")]
    public DateTime SaveTime { get; set; }
  }
}
