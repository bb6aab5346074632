/*
 * Wraps one account group for an expandable list: the account is the group row, and its
 * sub-accounts are what the view enumerates as children. Setting Expanded raises PropertyChanged
 * on every set, so the view can open or close the group.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using BrariFen.Mobile.Client.Core.Dto;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    /// <summary>
    /// An account of the user panel: its main line with its sub-accounts as children.
    /// </summary>
    public class AccountViewModel : INotifyPropertyChanged, IEnumerable<AccountDetailItemDto>
    {
        bool _expanded;

        public event PropertyChangedEventHandler PropertyChanged;

        public AccountDetailItemDto Account { get; private set; }

        public string Title => Account.Title ?? string.Empty;

        public IList<AccountDetailItemDto> SubAccounts { get; private set; }

        public bool Expanded
        {
            get => _expanded;
            set { _expanded = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Expanded))); }
        }

        /// <summary>
        /// A group without sub-accounts gets an empty list, so enumeration never meets null; a null
        /// account title shows as an empty string.
        /// </summary>
        public static AccountViewModel Create(AccountGroup group)
        {
            return new AccountViewModel()
            {
                Account = group.Account,
                SubAccounts = group.SubAccounts ?? new List<AccountDetailItemDto>()
            };
        }

        public IEnumerator<AccountDetailItemDto> GetEnumerator() => SubAccounts.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
