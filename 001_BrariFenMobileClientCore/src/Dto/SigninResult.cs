/*
 * Sign-in DTOs. ResponsibleGamingQuery is serialized with camelCase JSON names. SignInResult
 * carries minimal player info, a message, a success flag, notification groups and an
 * AuthenticatePlayerResultType that tells success apart from failures, blocking,
 * responsible-gaming limits and two-factor steps. TwoFactorAuthMethod and
 * TwoFactorCodeExpiresInSecs describe a two-factor challenge.
 */
using BrariFen.Mobile.Client.Core.Service;
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Dto
{
  public class ResponsibleGamingQuery
    {
        [Newtonsoft.Json.JsonProperty("channel")]
        public int Channel { get; set; }
        [Newtonsoft.Json.JsonProperty("sourceServerId")]
        public string SourceServerId { get; set; }
        [Newtonsoft.Json.JsonProperty("customerId")]
        public string CustomerId { get; set; }
        [Newtonsoft.Json.JsonProperty("language")]
        public string Language { get; set; }
        [Newtonsoft.Json.JsonProperty("secureToken")]
        public string SecureToken { get; set; }
    }
    public class SignInResult
    {
        public SignInPlayerInfo PlayerInfo { get; set; }

        public string Message { get; set; }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// Alias for IsSuccess with no storage of its own.
        /// </summary>
        public bool IsSuccesfull => IsSuccess;

        public IList<NotificationGroup> Notifications { get; set; }

        public AuthenticatePlayerResultType ResultType { get; set; }

        public TwoFactorAuthenticationMethods TwoFactorAuthMethod { get; set; }

        /// <summary>
        /// Null when the response gives no expiry for the code.
        /// </summary>
        public int? TwoFactorCodeExpiresInSecs { get; set; }
    }

    public enum AuthenticatePlayerResultType
    {
        None = 0,
        Success = 1,
        LoginFailed = 2,
        /// <summary>
        /// Locked and PlayerBlocked share the value 3, so they compare equal and formatting 3
        /// yields one of the two names.
        /// </summary>
        Locked = 3,
        PlayerBlocked = 3,
        PlayerClosed = 4,
        Failed = 5,
        ResponsibleGamingLimitsReached = 6,
        RegistrationExpired = 7,
        IsExcludedByRVO = 8,
        TwoFactorAuthenticationRequired = 9,
        TwoFactorAuthenticationExpired = 10,
        TwoFactorAuthenticationUnknownPhoneNumber = 11,
        TwoFactorAuthenticationCodeNotMatch = 12,
        TwoFactorAuthenticationAlreadyVerified = 13,
        TwoFactorAuthenticationMaximumCheckCountReached = 14
    }

    public enum TwoFactorAuthenticationMethods
    {
        None = 0,
        SMS = 1
    }

    /// <summary>
    /// Minimal required player info from login response
    /// </summary>
    public class SignInPlayerInfo
    {
        public string NickName { get; set; }
        public string SecureId { get; set; }
        public string Token { get; set; }
        public bool IsSignedIn { get; set; }
    }
}
