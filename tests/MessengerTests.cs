/*
 * Checks that MobilePushDelivered reports a delivery to the messenger backend while it is
 * reachable, and that when the messenger is down the request goes into the local messenger
 * database instead. With no one signed in, the reported delivery carries no secure id, and the
 * queued request keeps isAnonymous set.
 */
using System.Linq;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Data;
using BrariFen.Mobile.Client.Core.Proxy;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class MessengerTests
    {
        [Fact]
        public async Task DeliveryIsReportedOrKeptInTheQueue()
        {
            using var app = new AppHarness();
            var proxy = app.Resolve<MessengerProxy>();

            await proxy.MobilePushDelivered("req-1", false, true);
            app.Backend.MessengerDown = true;
            await proxy.MobilePushDelivered("req-2", true, true);

            var delivered = Assert.Single(app.Backend.Deliveries);
            Assert.Equal("req-1", delivered.RequestId);
            Assert.Null(delivered.SecureId);
            var queued = Assert.Single(await app.Resolve<IMessengerDatabase>().GetRequestsAsync());
            Assert.Equal("req-2", queued.RequestId);
            Assert.True(queued.isAnonymous);
        }
    }
}
