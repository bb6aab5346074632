/*
 * SQLite row for a push tracking report kept to be sent again; the database assigns Id on insert.
 */
using System;
using SQLite;

namespace BrariFen.Mobile.Client.Core.Dto
{
    public partial class MessengerRequest
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }

        public TrackType TrackingType { get; set; }

        public string RequestId { get; set; }

        public string TargetId { get; set; }

        public bool isAnonymous { get; set; }

        public DateTime Date { get; set; }
    }
}
