/*
 * View model for the sign-in screen. It runs a username/password sign-in, an optional two-factor
 * code step and a code resend, and opens the main view on success. Each command handler runs its
 * work inside Task.Run. The view learns of each state change through a payload-free interaction
 * signal and then reads LoginViewInteractType and Message. The forgotten-password and registration
 * commands open MainViewModel with a URL taken from AppSession.Data.
 */
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{


    public class LoginModel : BaseViewModel
    {
        /// <summary>
        /// The interaction carries no value, so the view can only read the current
        /// LoginViewInteractType and Message when it fires. That is why every handler assigns those
        /// properties before calling Raise.
        /// </summary>
        private MvxInteraction _messageInteraction = new MvxInteraction();

        private readonly IManageAppService _manageAppService;
        private readonly IMvxNavigationService _navigationService;        
        private readonly IMvxMessenger _mvxMessenger;
        private readonly ILogService _logService;

        public bool Remeber { get; set; } = true;
        public bool Error { get; set; } = true;


        public LoginModel(IManageAppService manageAppService, IMvxTextProvider mvxText,
            IMvxNavigationService navigationService, IMvxMessenger mvxMessenger, ILogService logservice)
        {
            // Each command wraps an async handler, and each handler pushes its work onto a
            // thread-pool task.
            LoginClickedCommand = new MvxAsyncCommand(OnLogin);
            ForgottenPasswordCommand = new MvxAsyncCommand(OnForgottenPassword);
            RegistrationCommand = new MvxAsyncCommand(OnRegistration);
            SendTwoFactorCodeClickedCommand = new MvxAsyncCommand(OnSendTwoFactorCode);
            ResendTwoFactorCodeClickedCommand = new MvxAsyncCommand(OnResendTwoFactorCode);


            _manageAppService = manageAppService;
            _navigationService = navigationService;
            _mvxMessenger = mvxMessenger;
            _logService = logservice;
        }
      
        [System.ComponentModel.DataAnnotations.Required]
        public string Password { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Username { get; set; }

        public string TwoFactorCode { get; set; }
        /// <summary>
        /// Copied from the sign-in result only when two-factor authentication is required, and
        /// otherwise left as it was.
        /// </summary>
        public int? TwoFactorCodeExpiresInSecs { get; set; }

        public MvxAsyncCommand ForgottenPasswordCommand { get; }
        public MvxAsyncCommand RegistrationCommand { get; }

        public MvxAsyncCommand LoginClickedCommand { get; }
        public MvxAsyncCommand SendTwoFactorCodeClickedCommand { get; }
        public MvxAsyncCommand ResendTwoFactorCodeClickedCommand { get; }

        public IMvxInteraction MessageInteraction => _messageInteraction;

        public string Message { get; set; }
        public LoginViewInteractType LoginViewInteractType { get; set; }


        /// <summary>
        /// The sign-in runs on a thread-pool task, so the raises and the navigation inside Login
        /// happen on that task's thread.
        /// </summary>
        async Task OnLogin()
        {
            await Task.Run(async () =>
            {
                await Login();
            });
        }
        async Task Login()
        {
            try
            {
                // The start-progress signal is raised before the service call, so the view can
                // show a busy state while the call is pending.
                LoginViewInteractType = LoginViewInteractType.StartLoginProgerss;
                _messageInteraction.Raise();

                var signInResult = await _manageAppService.SignIn(Username, Password);

                // ResultType is checked before IsSuccess, so a two-factor result is always treated
                // as waiting for a code. For example, a TwoFactorAuthenticationRequired result
                // sets WaitForTwoFactorCode, copies the expiry and does not navigate. The user
                // then submits the code through SendTwoFactorCodeClickedCommand.
                if (signInResult.ResultType == AuthenticatePlayerResultType.TwoFactorAuthenticationRequired)
                {
                    LoginViewInteractType = LoginViewInteractType.WaitForTwoFactorCode;
                    TwoFactorCodeExpiresInSecs = signInResult.TwoFactorCodeExpiresInSecs;
                    _messageInteraction.Raise();
                }
                else if (!signInResult.IsSuccess)
                {
                    LoginViewInteractType = LoginViewInteractType.LoginError;
                    Message = signInResult.Message;
                    _messageInteraction.Raise();
                }
                else
                {
                    // If PlayerInfo is null, the null-conditional chain passes a null SecureId
                    // along with the username.
                    _logService.SetUserId(signInResult?.PlayerInfo?.SecureId, Username);
                    await _navigationService.Navigate<MainViewModel>();
                }
            }
            catch (OfflineException ex)
            {
                await _navigationService.Navigate<MainViewModel>();
                _logService.Error(ex);
            }
            catch (Exception ex)
            {
                // Any other exception shows the localized "Error_Ooops" text through the base
                // class's error interaction and is then logged.
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logService.Error(ex);
            }
            finally
            {
                // This runs on every path, including after the two-factor wait and error raises,
                // so in those cases the view receives a second signal that ends the progress
                // state.
                LoginViewInteractType = LoginViewInteractType.StopLoginProgerss;
                _messageInteraction.Raise();
            }
        }

        async Task OnSendTwoFactorCode()
        {
            await Task.Run(async () =>
            {
                await SendTwoFactorCode();
            });
        }
        async Task SendTwoFactorCode()
        {
            try
            {
                LoginViewInteractType = LoginViewInteractType.StartSendCodeProgerss;
                _messageInteraction.Raise();

                // An empty or null code stops before any service call. The return still passes
                // through finally, so the stop-progress signal is raised anyway.
                if (string.IsNullOrEmpty(TwoFactorCode))
                {
                    LoginViewInteractType = LoginViewInteractType.LoginError;
                    Message = TextSource.GetText("LoginTwoFactor_EmptyCode");
                    _messageInteraction.Raise();
                    return;
                }

                var signInResult = await _manageAppService.SendAuthenticateCode(TwoFactorCode);
                // An expired code produces two signals in a row: first TwoFactorCodeExpired, then
                // LoginError carrying the service message.
                if (signInResult.ResultType == AuthenticatePlayerResultType.TwoFactorAuthenticationExpired)
                {
                    LoginViewInteractType = LoginViewInteractType.TwoFactorCodeExpired;
                    _messageInteraction.Raise();
                    LoginViewInteractType = LoginViewInteractType.LoginError;
                    Message = signInResult.Message;
                    _messageInteraction.Raise();
                }
                else if (!signInResult.IsSuccess)
                {
                    LoginViewInteractType = LoginViewInteractType.LoginError;
                    Message = signInResult.Message;
                    _messageInteraction.Raise();
                }
                else
                {
                    // This success path matches the one in Login: it records the user for logging,
                    // then opens the main view.
                    _logService.SetUserId(signInResult?.PlayerInfo?.SecureId, Username);
                    await _navigationService.Navigate<MainViewModel>();
                }
            }
            catch (OfflineException ex)
            {
                await _navigationService.Navigate<MainViewModel>();
                _logService.Error(ex);
            }
            catch (Exception ex)
            {
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logService.Error(ex);
            }
            finally
            {
                // This ends with the same StopLoginProgerss value that Login uses, even though the
                // step started with StartSendCodeProgerss.
                LoginViewInteractType = LoginViewInteractType.StopLoginProgerss;
                _messageInteraction.Raise();
            }
        }

        async Task OnResendTwoFactorCode()        
        {
            await Task.Run(async () =>
            {
                await ResendTwoFactorCode();
            });
        }
        async Task ResendTwoFactorCode()
        {
            // Both arguments are passed as null. This handler has no try block, so its only signal
            // is the single raise below.
            var resendResult = await _manageAppService.ResendTwoFactorCode(null, null);
            if(resendResult.IsSuccess)
                LoginViewInteractType = LoginViewInteractType.ResendTwoFactorCode;
            else
                LoginViewInteractType = LoginViewInteractType.LoginError;
            // The service message is shown whether the resend succeeded or failed.
            Message = resendResult.Message;
            _messageInteraction.Raise();
        }


        private async Task OnForgottenPassword()
        {
            // If there is no session data, url is null and nothing happens.
            string url = AppSession.Data?.Urls.RecoverPassword;
            if(url != null)
                await _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(new MainViewModelNavParam { Url = url });
        }

        async Task OnRegistration()
        {
            // The registration link is the Action of the first header item whose Icon equals
            // "header_register_icon", compared ignoring case. When no item matches or there is no
            // session data, nothing is opened.
            var registerItem = AppSession.Data?.HeaderDefinition.FirstOrDefault(x => "header_register_icon".Equals(x.Icon, StringComparison.InvariantCultureIgnoreCase));
            if (registerItem != null)
                await _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(new MainViewModelNavParam { Url = registerItem.Action });
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }
    }
    /// <summary>
    /// Plain parameter holder with settable properties and no behavior. The strings default to null
    /// and IsAnonymous defaults to false.
    /// </summary>
    public class MainContainerViewModelNavParam
    {
        public string Url { get; set; }
        public string MessageId { get; set; }
        public string MessageType { get; set; }
        public string Subject { get; set; }
        public string Icon { get; set; }
        public string RequestId { get; set; }
        public bool IsAnonymous { get; set; }
    }
}
