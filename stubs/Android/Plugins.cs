// Android stand-in (plain replacement for Plugin.Fingerprint and the device part of Xamarin.Essentials, which can't be had here): the fingerprint sensor is the stand-in device's; the main thread is the caller's.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAuthenticationResultStatus { Unknown, Succeeded, FallbackRequested, Failed, Canceled, TooManyAttempts, UnknownError, NotAvailable, Denied }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason) { Title = title; Reason = reason; }
        public string Title { get; }
        public string Reason { get; }
        public string CancelTitle { get; set; }
        public string FallbackTitle { get; set; }
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        static Func<Activity> _activityResolver;
        public static IFingerprint Current { get; set; } = new DeviceFingerprint();
        public static void SetCurrentActivityResolver(Func<Activity> activityResolver) => _activityResolver = activityResolver;
        public static Activity CurrentActivity => _activityResolver?.Invoke();
    }

    // The stand-in device's sensor. AuthenticateAsync shows a prompt (Prompt) that stays until the host puts a finger on the sensor (Touch) or presses the prompt's cancel (Cancel).
    public sealed class DeviceFingerprint : IFingerprint
    {
        static TaskCompletionSource<FingerprintAuthenticationResult> _pending;
        public static bool Available { get; set; } = true;
        // The prompt showing, or null.
        public static AuthenticationRequestConfiguration Prompt { get; private set; }

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(Available);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            if (!Available) return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable });
            var tcs = new TaskCompletionSource<FingerprintAuthenticationResult>();
            var old = Interlocked.Exchange(ref _pending, tcs);
            old?.TrySetResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Canceled });
            Prompt = authRequestConfig;
            cancellationToken.Register(() => Complete(tcs, FingerprintAuthenticationResultStatus.Canceled));
            return tcs.Task;
        }

        static bool Complete(TaskCompletionSource<FingerprintAuthenticationResult> only, FingerprintAuthenticationResultStatus status)
        {
            var p = only == null ? Interlocked.Exchange(ref _pending, null) : Interlocked.CompareExchange(ref _pending, null, only) == only ? only : null;
            if (p == null) return false;
            Prompt = null;
            p.TrySetResult(new FingerprintAuthenticationResult { Status = status });
            return true;
        }

        // A finger on the sensor: the prompt showing ends, recognized or not. False if no prompt is showing.
        public static bool Touch(bool recognized) => Complete(null, recognized ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Failed);

        // The prompt's cancel button. False if no prompt is showing.
        public static bool Cancel() => Complete(null, FingerprintAuthenticationResultStatus.Canceled);
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Set by Init, and to each activity as it is created and resumed.
        public static Activity CurrentActivity { get; internal set; }
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
    }

    public static class MainThread
    {
        // Runs the action on the app's main thread (Application.MainThreadRunner).
        public static void BeginInvokeOnMainThread(Action action) => Android.App.Application.MainThreadRunner(action);
    }
}
