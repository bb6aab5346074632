/*
 * Wraps a feed response whose Definition holds the notification groups.
 */
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class GetFeedResult
	{
        public IList<NotificationGroup> Definition { get; set; }
    }
}
