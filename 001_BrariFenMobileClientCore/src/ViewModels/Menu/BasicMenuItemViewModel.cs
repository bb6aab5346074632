/*
 * Turns a navigation menu DTO into a bindable menu item by mapping its string fields onto enums.
 * Create copies the title and action, then SetAction, SetTarget and SetType parse the raw strings.
 * Unrecognised target and type strings fall back to Authorized and Item. The action decides
 * whether the item opens a URL or triggers an in-app command.
 */
using System;
using System.ComponentModel;
using BrariFen.Mobile.Client.Core.Dto;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    public class BasicMenuItemViewModel : INotifyPropertyChanged
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public MenuTarget Target { get; set; }
        public MenuType Type { get; private set; }
        /// <summary>
        /// Defaults to BrowserNavigate, but Create always overwrites it through SetAction.
        /// </summary>
        public MenuActionType MenuActionType {get; set;} = MenuActionType.BrowserNavigate;
        public int Order {get; set;} = 0;
        /// <summary>
        /// The property setters here don't raise this; it fires only through OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Url starts as the raw action, so app-scheme items keep their command URI in Url as well.
        /// </summary>
        public static BasicMenuItemViewModel Create(NavigationMenuItemDto dto)
        {
            BasicMenuItemViewModel vm = new BasicMenuItemViewModel()
            {
                Title = dto.Title,
                Url = dto.Action
            };

            vm.SetAction(dto.Action);
            vm.SetTarget(dto.Target);
            vm.SetType(dto.Type);

            return vm;
        }
        /// <summary>
        /// Matching ignores case, and null or any other value, such as "Anonymous", maps to
        /// Authorized.
        /// </summary>
        protected void SetTarget(string target)
        {
            if ("NotAuthorized".Equals(target, StringComparison.InvariantCultureIgnoreCase))
                Target = MenuTarget.NotAuthorized;
            else if ("Both".Equals(target, StringComparison.InvariantCultureIgnoreCase))
                Target = MenuTarget.Both;
            else
                Target = MenuTarget.Authorized;
        }
        /// <summary>
        /// "Item" and any unknown or null value both give Item; only "Separator" changes the
        /// result.
        /// </summary>
        protected void SetType(string type)
        {
            if ("Item".Equals(type, StringComparison.InvariantCultureIgnoreCase))
                Type = MenuType.Item;
            else if ("Separator".Equals(type, StringComparison.InvariantCultureIgnoreCase))
                Type = MenuType.Separator;
            else
                Type = MenuType.Item;
        }
        
        /// <summary>
        /// A null or empty action gives Unknown instead of reaching the Uri constructor.
        /// </summary>
        protected void SetAction(string action)
        {
            if (string.IsNullOrEmpty(action))
                 MenuActionType = MenuActionType.Unknown;
            else {
                // This needs an absolute URI; a relative path or malformed text throws
                // UriFormatException out of Create.
                Uri uri = new Uri(action);
                string scheme = uri.Scheme.ToLowerInvariant ();

                if ("app".Equals(scheme))
                {
                    string host = uri.Host.ToLowerInvariant();
                    if ("signin".Equals(host))
                    {
                        MenuActionType = MenuActionType.SignIn;
                    }
                    else if ("signout".Equals(host))
                    {
                        MenuActionType = MenuActionType.SignOut;
                    }
                    else if ("messages".Equals(host))
                    {
                        MenuActionType = MenuActionType.Messages;
                    }
                    else if ("infophone".Equals(host))
                    {
                        MenuActionType = MenuActionType.InfoPhone;
                    }
                    else if ("infoemail".Equals(host))
                    {
                        MenuActionType = MenuActionType.InfoEmail;
                    }
                    else if ("settings".Equals(host))
                    {
                        MenuActionType = MenuActionType.Settings;
                    }
                    else if ("diagnostic".Equals(host))
                    {
                        MenuActionType = MenuActionType.Diagnostic;
                    }
                    else if ("appsettings".Equals(host))
                    {
                        MenuActionType = MenuActionType.AppSettings;
                    }
                    else
                        MenuActionType = MenuActionType.Unknown;
                }
                else
                {
                    // Any non-app scheme, such as http or mailto, is treated as a link to open.
                    MenuActionType = MenuActionType.BrowserNavigate;
                    Url = action;
                }
            }
            
        }
        
        /// <summary>
        /// Checks for subscribers before invoking, so the call does nothing when no one is
        /// listening.
        /// </summary>
        protected void OnPropertyChanged(
        System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, propertyChangedEventArgs);
        }
    
    }
}
