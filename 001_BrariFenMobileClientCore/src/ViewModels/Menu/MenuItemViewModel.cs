/*
 * Builds a menu group from a definition. The definition's Action fills both Url and the action;
 * target and type are set through base-class helpers, and each child definition becomes a basic
 * item. The group enumerates its children for an expandable list, and HasChilds tells the view
 * whether to draw it as a group.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrariFen.Mobile.Client.Core.Dto;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    /// <summary>
    /// A menu group: an item of its own with its child items, shown as a group of an expandable list.
    /// </summary>
    public class MenuItemViewModel : BasicMenuItemViewModel, IEnumerable<BasicMenuItemViewModel>
    {
        bool _expanded;

        public string Icon { get; set; }

        public IList<BasicMenuItemViewModel> Items { get; } = new List<BasicMenuItemViewModel>();

        public bool HasChilds => Items.Count > 0;

        public bool Expanded
        {
            get => _expanded;
            set { _expanded = value; OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Expanded))); }
        }

        /// <summary>
        /// A null definition gives null, which CreateMenu skips; a definition with null Items gives
        /// a group with no children.
        /// </summary>
        public static new MenuItemViewModel Create(NavigationMenuItemDto dto)
        {
            if (dto == null)
                return null;
            var vm = new MenuItemViewModel()
            {
                Title = dto.Title,
                Url = dto.Action,
                Icon = dto.Icon
            };
            vm.SetAction(dto.Action);
            vm.SetTarget(dto.Target);
            vm.SetType(dto.Type);
            foreach (var child in dto.Items ?? Enumerable.Empty<NavigationMenuItemDto>())
                vm.Items.Add(BasicMenuItemViewModel.Create(child));
            return vm;
        }

        public IEnumerator<BasicMenuItemViewModel> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
