/*
 * Maps MessengerRequest to the RequestList table, storing raw request bytes and save time.
 */
using SQLite;
using System;

namespace BrariFen.Mobile.Client.Core.Dto
{
  [Table("RequestList")]
  public partial class MessengerRequest
  {
    [Column("Request")]
    public byte[] Request { get; set; }
    [Column("SaveTime")]
    public DateTime SaveTime { get; set; }
  }
}
