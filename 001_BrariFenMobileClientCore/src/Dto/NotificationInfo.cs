/*
 * Notification groups, each a named list of entries with title, icon, description, topic, URL and
 * type.
 */
using System;
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class NotificationGroup
	{
		public string Name { get; set; }
		public IList<NotificationInfo> Items { get; set; }
	}

	public class NotificationInfo
	{
        public string Title { get; set; }
		public string Icon { get; set; }
        public string Description { get; set; }
		public string Topic { get; set; }
        public string Url { get; set; }
		public string Type { get; set; }

		/// <summary>
		/// Case-insensitive match of Type against "internal"; a null Type gives false.
		/// </summary>
		public bool IsInternal => "internal".Equals(Type, StringComparison.InvariantCultureIgnoreCase);
    }
}
