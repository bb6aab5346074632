/*
 * Drives the app's IManageAppService against the backend replacement that AppHarness starts, and
 * checks both the results it returns and the session state left in AppSession afterwards. The
 * tests cover sign-in with a wrong and a right password, the two-factor path through a wrong, a
 * resent and an expired code, sign-out on both the client and the backend, and the guard's
 * automatic sign-out message. Each test builds its own harness in a using declaration, so the host
 * and the backend are disposed when the test method ends.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task SignInChecksThePassword()
        {
            using var app = new AppHarness();
            var service = app.Resolve<IManageAppService>();

            var wrong = await service.SignIn("alice", "nope");
            Assert.False(wrong.IsSuccesfull);
            Assert.Equal("Wrong user name or password.", wrong.Message);
            Assert.False(AppSession.IsAuthenticated);

            var right = await service.SignIn("alice", "alice-pass1");
            Assert.True(right.IsSuccesfull);
            Assert.True(AppSession.IsAuthenticated);
            Assert.Equal("Alice", AppSession.Data.NickName);
            Assert.Equal("10001", AppSession.SecureId);
        }

        [Fact]
        public async Task TwoFactorCodeWrongThenResentThenRight()
        {
            using var app = new AppHarness();
            var service = app.Resolve<IManageAppService>();

            var first = await service.SignIn("bob", "bob-pass2");
            // bob's account needs a second factor, so a correct password alone does not
            // authenticate.
            Assert.Equal(AuthenticatePlayerResultType.TwoFactorAuthenticationRequired, first.ResultType);
            var wrong = await service.SendAuthenticateCode("000000");
            Assert.Equal(AuthenticatePlayerResultType.TwoFactorAuthenticationCodeNotMatch, wrong.ResultType);
            Assert.False(AppSession.IsAuthenticated);
            // The first code is kept so the check below can tell that the resend issued a new one.
            var code = app.Backend.LastCode;
            Assert.True((await service.ResendTwoFactorCode(null, null)).IsSuccess);
            Assert.NotEqual(code, app.Backend.LastCode);

            var right = await service.SendAuthenticateCode(app.Backend.LastCode);

            Assert.True(right.IsSuccesfull);
            Assert.True(AppSession.IsAuthenticated);
            Assert.Equal("10002", AppSession.SecureId);
        }

        [Fact]
        public async Task ExpiredTwoFactorCodeIsRefused()
        {
            using var app = new AppHarness();
            var service = app.Resolve<IManageAppService>();
            // With a one-second code lifetime, the 1.5-second sleep below puts the send past
            // expiry.
            app.Backend.CodeLifetimeSecs = 1;
            await service.SignIn("bob", "bob-pass2");
            Thread.Sleep(1500);

            var late = await service.SendAuthenticateCode(app.Backend.LastCode);

            Assert.Equal(AuthenticatePlayerResultType.TwoFactorAuthenticationExpired, late.ResultType);
            Assert.False(AppSession.IsAuthenticated);
        }

        [Fact]
        public async Task SignOutEndsTheSession()
        {
            using var app = new AppHarness();
            var service = app.Resolve<IManageAppService>();
            await service.SignIn("alice", "alice-pass1");

            var result = await service.SignOut();

            Assert.True(result.IsSuccess);
            Assert.False(AppSession.IsAuthenticated);
            Assert.Null(AppSession.Data.Token);
            // Reads the backend's own state, so this checks that the backend dropped the session
            // as well, not only the client.
            Assert.Contains("\"sessions\":0", await new System.Net.Http.HttpClient().GetStringAsync(app.Backend.BaseUrl + "_backend/state"));
        }

        [Fact]
        public async Task GuardAsksToSignOutWhenTheLoginTimeIsOver()
        {
            using var app = new AppHarness();
            UserSignOutRequestedMessage request = null;
            // Subscribed before sign-in so that a sign-out request raised at any time after it is
            // caught.
            var token = app.Resolve<IMvxMessenger>().Subscribe<UserSignOutRequestedMessage>(m => request = m);

            await app.Resolve<IManageAppService>().SignIn("carol", "carol-pass3");

            // Polls every 50 ms for up to 20 seconds.
            Assert.True(AppHarness.WaitFor(() => request != null, 20000));
            Assert.Equal("Automatic logout", request.Message);
        }
    }
}
