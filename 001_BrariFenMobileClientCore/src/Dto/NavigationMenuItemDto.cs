/*
 * Menu node holding a list of child nodes.
 */
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Dto
{
	public class NavigationMenuItemDto
	{
        public NavigationMenuItemDto()
        {
            Items = new List<NavigationMenuItemDto>();
        }
        public string Key { get; set; }
		public string Title { get; set; }
		public string Action { get; set; }
		public string Target { get; set; }
		public string Type { get; set; }
		public IList<NavigationMenuItemDto> Items { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// Appends a child whose key falls back to its title, so Add("Home") yields Title and Key
        /// both "Home".
        /// </summary>
        public void Add(string name, string key = null)
        {
            var item = new NavigationMenuItemDto();
            item.Title = name;
            item.Key = key ?? name;
            Items.Add(item);
        }

        /// <summary>
        /// False when Items is null as well as when empty, since a null count is not greater than
        /// zero.
        /// </summary>
        public bool HasChilds => Items?.Count > 0;
    }
}
