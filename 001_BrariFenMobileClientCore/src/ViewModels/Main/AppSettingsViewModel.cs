/*
 * Backs the app settings screen and turns its commands into calls on the app management service.
 * CreateActivityCommand rebuilds the language flags from the session and raises MessageInteraction
 * so the view can show them, and ChooseLanguageCommand hands the chosen language to the service.
 * ChooseLoginMethodCommand can verify the two strings it is given, then switches the login method,
 * clearing or saving the secure credentials in the session. It leaves the outcome in
 * LoginMethodSetUpResult. Errors while handling languages are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{
    public class AppSettingsViewModel : BaseViewModel {
        IManageAppService _manageAppService;
        IMvxNavigationService _navigationService;
        IMvxMessenger _mvxMessenger;
        ILogService _logService;
        IUserProfileService _userProfileService;
        /// <summary>
        /// Raised at the end of every CreateActivityCommand run, after AvailableLanguages is
        /// filled, even if filling it threw.
        /// </summary>
        public IMvxInteraction MessageInteraction => _messageInteraction;
        MvxInteraction _messageInteraction = new MvxInteraction();

        /// <summary>
        /// Raised only by the biometric branch of ChooseLoginMethodCommand, whether or not that
        /// setup succeeded; the other login methods raise nothing.
        /// </summary>
        public IMvxInteraction MessageLoginMethodInteraction => _messageLoginMethodInteraction;

        MvxInteraction _messageLoginMethodInteraction = new MvxInteraction();

        public MvxAsyncCommand CreateActivityCommand { get; }
        public MvxAsyncCommand<string> ChooseLanguageCommand { get; }
        /// <summary>
        /// The tuple holds the login method, the two strings passed to Verify (and, for biometric
        /// login, to SaveCredentialsSecure), and a flag saying whether permanent and require-login
        /// must verify first.
        /// </summary>
        public MvxAsyncCommand<Tuple<LoginMethod, string, string, bool>> ChooseLoginMethodCommand { get; }
        /// <summary>
        /// Maps each language key from the session to true for the current language and false for
        /// the others.
        /// </summary>
        public Dictionary<string, bool> AvailableLanguages { get; set; } = new Dictionary<string, bool>();
        /// <summary>
        /// Outcome of the last ChooseLoginMethodCommand run; a login method the switch doesn't
        /// handle leaves the previous value.
        /// </summary>
        public bool LoginMethodSetUpResult { get; set; }

        public AppSettingsViewModel(IManageAppService manageAppService, IMvxTextProvider mvxText, IMvxNavigationService navigationService, IMvxMessenger mvxMessenger, ILogService logservice, IUserProfileService userProfileService)
        {
            _manageAppService = manageAppService;
            _navigationService = navigationService;
            _mvxMessenger = mvxMessenger;
            _logService = logservice;
            _userProfileService = userProfileService;

            CreateActivityCommand = new MvxAsyncCommand(OnCreateActivityCommand);
            ChooseLanguageCommand = new MvxAsyncCommand<string>(OnChooseLanguageCommand);
            ChooseLoginMethodCommand = new MvxAsyncCommand<Tuple<LoginMethod, string, string, bool>>(OnChooseLoginMethodCommand);
        }


        private async Task OnCreateActivityCommand()
        {
            try
            {
                // Sets each entry of the existing dictionary, so running the command again refreshes
                // the flags; an exception is logged and the interaction is still raised.
                foreach (var lang in AppSession.Data.AvailableLanguages)
                {
                    AvailableLanguages[lang.Key] = lang.Key == AppSession.Data.Language;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex);
            }
            _messageInteraction.Raise();           
        }

        /// <summary>
        /// Any exception from SetLanguage is logged and not rethrown.
        /// </summary>
        private async Task OnChooseLanguageCommand(string lang)
        {
            try
            {
                _manageAppService.SetLanguage(lang);
            }
            catch (Exception ex)
            {
                _logService.Error(ex);
            }

        }
        /// <summary>
        /// Exceptions from Verify are not caught here, so they end the command before any login
        /// state changes.
        /// </summary>
        private async Task OnChooseLoginMethodCommand(Tuple<LoginMethod, string, string, bool> param)
        {
            
            switch (param.Item1)
            {
                case LoginMethod.Permanentlogin:
                    // With Item4 false the switch is accepted without calling Verify.
                    if (param.Item4)
                    {
                        LoginMethodSetUpResult = await _manageAppService.Verify(param.Item2, param.Item3);
                    }
                    else
                        LoginMethodSetUpResult = true;


                    if (LoginMethodSetUpResult)
                    {
                        // Stored secure credentials are cleared before the method is switched; a
                        // failed verification changes nothing.
                        AppSession.ClearCredentialsSecure();
                        _manageAppService.SetLoginMethod(LoginMethod.Permanentlogin);
                    }
                        
                    break;
                case LoginMethod.Requirelogin:
                    if (param.Item4)
                    {
                        LoginMethodSetUpResult = await _manageAppService.Verify(param.Item2, param.Item3);
                    }
                    else
                        LoginMethodSetUpResult = true;
                    
                    // Same rule as permanent login: clear the stored credentials, then switch.
                    if (LoginMethodSetUpResult)
                    {
                        AppSession.ClearCredentialsSecure();
                        _manageAppService.SetLoginMethod(LoginMethod.Requirelogin);
                    }
                    break;
                case LoginMethod.Biometriclogin:
                    // Biometric login ignores Item4. The strings are always verified and then
                    // saved with SaveCredentialsSecure, and the method changes only if both
                    // succeed; a failed save leaves LoginMethodSetUpResult false.
                    LoginMethodSetUpResult = await _manageAppService.Verify(param.Item2, param.Item3);
                    if(LoginMethodSetUpResult)
                    {
                        LoginMethodSetUpResult = AppSession.SaveCredentialsSecure(param.Item2, param.Item3);
                        if(LoginMethodSetUpResult)
                        _manageAppService.SetLoginMethod(LoginMethod.Biometriclogin);
                    }
                    _messageLoginMethodInteraction.Raise();
                    break;
            }



        }
        public override void ViewAppeared()
        {
            base.ViewAppeared();

        }
    }
}
