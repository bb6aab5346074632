/*
 * Keeps the app's session state in a static AppSession holder around one AppSessionData instance,
 * which is written as JSON to two stores: an MvvmCross bundle and the settings store under
 * "__appsession__". PrimaryAccount, Accounts and Bonuses carry JsonIgnore, so after either restore
 * they stay null until refilled, for example from a UserProfile through CopyToSession. Login
 * credentials are kept apart in secure storage under two fixed keys. The file also defines small
 * carrier types: an app-start message, event data, a network check result and a URL interception
 * result.
 */
using System;
using System.Collections.Generic;
using Cheesebaron.MvxPlugins.Settings;
using MvvmCross.ViewModels;
using BrariFen.Mobile.Client.Core.Dto;
using Newtonsoft.Json;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Plugin.SecureStorage;
using System.Globalization;
using Newtonsoft.Json.Linq;
using MvvmCross.Plugin.Network;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class AppSession
    {
        /// <summary>
        /// Fixed secure-storage keys; the save, get and clear methods all use this same pair.
        /// </summary>
        private static readonly string _biometricUsr = "Biometric_Usr";
        private static readonly string _biometricPwd = "Biometric_Pwd";

        [JsonIgnore]
        public static bool IsAuthenticated { get; set; } = false;
        public static bool IsAccountVisible { get; set; } = true;

        /// <summary>
        /// Creates Data before any member is used, so HasSecureId and the fallback branch of Load
        /// can read Data without a null check.
        /// </summary>
        static AppSession()
        {
            Data = new AppSessionData();
        }
        public static AppSessionData Data { get; set; }

        public static bool ApiStarted { get; set; }

        public static bool IsRestored { get; set; }
        /// <summary>
        /// The getter returns null when Data is null; the setter writes straight through to Data.
        /// </summary>
        public static string SecureId { get => Data?.SecureId; set { Data.SecureId = value; } }
        public static bool HasSecureId { get =>  !string.IsNullOrEmpty(Data.SecureId); }
        public static NetworkServiceStatus ServiceStatus { get; set; }
        


        public static bool SubscribeLater { get; set; } = false;

        /// <summary>
        /// The bundle key "AppSession" must match the key read in ReloadFromBundle.
        /// </summary>
        public static void SaveStateToBundle(IMvxBundle bundle)
        {
            var jsonString = JsonConvert.SerializeObject(Data);
            bundle.Data["AppSession"] = jsonString;
        }

        /// <summary>
        /// A null deserialization result leaves the current Data in place instead of clearing it.
        /// </summary>
        public static void ReloadFromBundle(IMvxBundle state)
        {
            var jsonString = state.Data["AppSession"];
            var appSessionData = JsonConvert.DeserializeObject<AppSessionData>(jsonString);
            if (appSessionData != null)
            {
                Data = appSessionData;
            }
        }

        public static void Load(ISettings settings)
        {
            Load(settings, null, null);
        }
        
        /// <summary>
        /// With stored JSON whose Language is empty and defaultLanguage "en", the restored data
        /// gets Language "en" and IsRestored becomes true. With nothing stored, the defaults go
        /// onto the current Data and IsRestored is left as it was. AvailableLanguages is replaced
        /// only when it is null or empty.
        /// </summary>
        public static void Load(ISettings settings, string defaultLanguage, Dictionary<string, CultureInfo> availableLanguages)
        {
            var jsonString = settings.GetValue<string>("__appsession__", null);
            if (!string.IsNullOrEmpty(jsonString))
            {
                var appSessionData = JsonConvert.DeserializeObject<AppSessionData>(jsonString);
                if (appSessionData != null)
                {
                    if(!string.IsNullOrEmpty(defaultLanguage) && string.IsNullOrEmpty(appSessionData.Language))
                        appSessionData.Language = defaultLanguage;
                    if(availableLanguages != null && (appSessionData.AvailableLanguages == null || appSessionData.AvailableLanguages?.Count == 0))
                        appSessionData.AvailableLanguages = availableLanguages;
                    Data = appSessionData;
                    IsRestored = true;
                }
                else
                {
                    // Stored JSON that deserializes to null, such as the literal null, marks the
                    // session as not restored and keeps the existing Data.
                    IsRestored = false;
                }
            }
            else
            {
                if(!string.IsNullOrEmpty(defaultLanguage) && string.IsNullOrEmpty(Data.Language))
                    Data.Language = defaultLanguage;
                if(availableLanguages != null && (Data.AvailableLanguages == null || Data.AvailableLanguages?.Count == 0))
                    Data.AvailableLanguages = availableLanguages;
            }
        }

        /// <summary>
        /// Overwrites the same settings key that Load reads.
        /// </summary>
        public static void Save(ISettings settings)
        {
            var jsonString = JsonConvert.SerializeObject(Data);
            settings.AddOrUpdateValue("__appsession__", jsonString);
        }

        /// <summary>
        /// Returns false and writes nothing when either value is null or empty, so a half-saved
        /// pair is never stored by this method.
        /// </summary>
        public static bool SaveCredentialsSecure(string usr, string pwd)
        {
            var result = false;
            if (!string.IsNullOrEmpty(usr) && !string.IsNullOrEmpty(pwd))
            {
                CrossSecureStorage.Current.SetValue(_biometricUsr, usr);
                CrossSecureStorage.Current.SetValue(_biometricPwd, pwd);
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Checks HasKey first and returns null when no user name was saved.
        /// </summary>
        public static string GetUserNameSecure()
        {
        return CrossSecureStorage.Current.HasKey(_biometricUsr) ? CrossSecureStorage.Current.GetValue(_biometricUsr) : null;
        }
        public static string GetPasswordSecure()
        {
        return CrossSecureStorage.Current.HasKey(_biometricPwd) ? CrossSecureStorage.Current.GetValue(_biometricPwd) : null;
        }        
        /// <summary>
        /// Each key is deleted only if present, so calling this with nothing saved does nothing.
        /// </summary>
        public static void ClearCredentialsSecure()
        {
            if(CrossSecureStorage.Current.HasKey(_biometricUsr))
                CrossSecureStorage.Current.DeleteKey(_biometricUsr);
            if(CrossSecureStorage.Current.HasKey(_biometricPwd))
                CrossSecureStorage.Current.DeleteKey(_biometricPwd);
        }
    }

    /// <summary>
    /// Session fields that Save and SaveStateToBundle serialize, apart from the JsonIgnore members.
    /// </summary>
    public class AppSessionData
    {
        private IList<NavigationMenuItemDto> _navigationMenuItems;
        
        
        public string Token { get; set; }
        public string HubUrl { get; set; }

        public IList<NavigationMenuItemDto> MenuDefinition { get => _navigationMenuItems; set => _navigationMenuItems = value; }
        public IList<NavigationMenuItemDto> HeaderDefinition { get; set; }
        public IList<NavigationMenuItemDto> FooterDefinition { get; set; }

        public Urls Urls { get; set; }


        public string NickName { get; set; }

        /// <summary>
        /// Not persisted; ClearSession resets this together with Accounts and Bonuses.
        /// </summary>
        [JsonIgnore]
        public AccountDetailItemDto PrimaryAccount { get; set; }

        [JsonIgnore]
        public List<AccountGroup> Accounts { get; set; }

        [JsonIgnore]
        public IList<Bonus> Bonuses { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, which Load's Count == 0 test treats as missing, so the
        /// supplied languages are filled in.
        /// </summary>
        public Dictionary<string, CultureInfo> AvailableLanguages { get; set; } = new Dictionary<string, CultureInfo>();

        public DateTime? SignOnTime { get; set; }

        public string SecureId { get; set; }

        /// <summary>
        /// Permanentlogin is the value a fresh object has before JSON or code sets another method.
        /// </summary>
        LoginMethod _loginMethod = LoginMethod.Permanentlogin;

        public LoginMethod LoginMethod { get => _loginMethod; set => _loginMethod = value; }

        public int NotificationCount { get; set; }
        
        public bool IsNotificationAvailable { get; set; }

        public IList<NotificationGroup> Notifications { get; set; }

        public IList<NavigationMenuItemDto> PlayerMenuDefinition { get; set; }

        public HubFeed HubFeed { get; set; }

        public bool IsMarketingConsent { get; set; } = false;

        public string Language { get; set; }
        /// <summary>
        /// Builds a new CultureInfo on each call, so Language must hold a culture name; Load fills
        /// it from defaultLanguage when one is given.
        /// </summary>
        public CultureInfo GetCulture()
        {
            return new CultureInfo(Language);
        }

        public bool EnableLanguages { get; set; } = false;
        public bool EnableBiometrics { get; set; } = false;
        /// <summary>
        /// Clears only the account data that is never persisted; token, URLs, menus and language
        /// stay.
        /// </summary>
        public void ClearSession()
        {
            PrimaryAccount = null;
            Accounts = null;
            Bonuses = null;
        }

        /// <summary>
        /// Copies only when the SecureIds match ignoring case, so "ABC" and "abc" count as the same
        /// user. NickName and IsMarketingConsent are always copied; the three account fields only
        /// when set, so a session restored without them does not wipe the profile's values.
        /// </summary>
        public void CopyToUserProfile(UserProfile p)
        {
            if (string.Equals(p.SecureId, SecureId, StringComparison.InvariantCultureIgnoreCase))
            {
                p.NickName = NickName;

                if (PrimaryAccount != null)
                    p.PrimaryAccount = PrimaryAccount;
                
                if(Accounts != null)
                    p.Accounts = Accounts;
                
                if(Bonuses != null)
                    p.Bonuses = Bonuses;
                p.IsMarketingConsent = IsMarketingConsent;
            }
        }

        /// <summary>
        /// Mirror of CopyToUserProfile, but NickName is not copied back; null profile fields leave
        /// the session's values in place.
        /// </summary>
        public void CopyToSession(UserProfile p)
        {   
            if (string.Equals(p.SecureId, SecureId, StringComparison.InvariantCultureIgnoreCase))
            {
                if (p.PrimaryAccount != null)
                    PrimaryAccount = p.PrimaryAccount;
                
                if(p.Accounts != null)
                    Accounts = p.Accounts;

                if(p.Bonuses != null)
                    Bonuses = p.Bonuses;
                IsMarketingConsent = p.IsMarketingConsent;
            }
        }
    }

    /// <summary>
    /// Carries an AppStartResult through the MvvmCross messenger; the result can only be set in the
    /// constructor.
    /// </summary>
    public class AppStartedMessage : MvvmCross.Plugin.Messenger.MvxMessage
    {
        public AppStartedMessage(object sender, AppStartResult appStartResult)
            : base(sender)
        {
            AppStartResult = appStartResult;
        }

        public AppStartResult AppStartResult { get; private set; }
    }

    public class EventData
    {
        public string Name {get;set;}
        public JObject Data { get; set; }
        public string JsonData { get; set; }
    }

    public class NetworkCheckResult
    {
        public NetworkServiceStatus Status { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Action defaults to Continue, so both Contiue() and a bare instance mean the URL is not
    /// intercepted; only NavigateTo sets Url.
    /// </summary>
    public class ShouldInterceptResult
    {
        public string Url { get; set; }
        public ResultAction Action { get; set; } = ResultAction.Continue;
        public static ShouldInterceptResult NavigateTo(string url) => new ShouldInterceptResult() { Action = ResultAction.NavigateToNewUrl, Url = url };
        public static ShouldInterceptResult Handled() => new ShouldInterceptResult() { Action = ResultAction.Handled };
        public static ShouldInterceptResult Contiue() => new ShouldInterceptResult();   

        public enum ResultAction
        {
            Continue,
            Handled,
            NavigateToNewUrl,
        }
    }
}
