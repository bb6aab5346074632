/*
 * One node of the notification settings tree: a group holds its nodes in Childs, and a leaf
 * carries a topic, an optional page Url and a checked state. Each set of IsChecked raises a
 * change, which the settings screen turns into subscribe or unsubscribe calls.
 */
using System.Collections;
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Core.ViewModels.Settings
{
    /// <summary>
    /// A notification setting: a group with its items (what it enumerates), or an item with its
    /// topic, checked when subscribed.
    /// </summary>
    public class SettingsItemViewModel : MvxNotifyPropertyChanged, IEnumerable<SettingsItemViewModel>
    {
        bool _isChecked;

        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Topic { get; set; }
        public string Url { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; RaisePropertyChanged(nameof(IsChecked)); }
        }

        public IList<SettingsItemViewModel> Childs { get; } = new List<SettingsItemViewModel>();

        public bool HasChilds => Childs.Count > 0;

        public static SettingsItemViewModel Create(string title, string description, string icon, string topic, string url)
        {
            return new SettingsItemViewModel() { Title = title, Description = description, Icon = icon, Topic = topic, Url = url };
        }

        /// <summary>
        /// Goes through IsChecked, so marking an item during loading also raises the change any
        /// attached listener would react to.
        /// </summary>
        public void SetChecked()
        {
            IsChecked = true;
        }

        public IEnumerator<SettingsItemViewModel> GetEnumerator() => Childs.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
