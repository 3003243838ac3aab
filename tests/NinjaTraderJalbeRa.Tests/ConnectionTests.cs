/*
 * Tests the connection lifecycle through the shared Host: connecting emits status and server-info
 * events, starts the push feed and marks the request online. A repeated Connect keeps the same
 * feed loader, and Disconnect sets the request offline. A wrong password ends disconnected with no
 * feed, yet Disconnect still reports Disconnected.
 */
using System.Linq;
using Xunit;

namespace NinjaTraderJalbeRa.Tests {
    public class ConnectionTests {
        [Fact]
        public void ConnectLogsClientInfoOnOneLineStartsTheFeedAndDisconnectLogsOut() {
            using (var host = new Host()) {
                Assert.Equal(1010, (int)host.Options.Provider);
                host.Connect();
                // The two lines of info.txt arrive as one log event, joined by a space, between
                // the Connecting and Connected statuses.
                Assert.Equal(new[] { "status Connecting", "log JalbeRa test server second line", "status Connected" }, host.Events);
                var feed = host.Adapter.m_jalbeRaApi.m_tprPushFeedLoader;
                var request = host.Adapter.m_jalbeRaApi.m_tprRequest;
                Assert.NotNull(feed);
                Assert.Equal(TPRAccess.TPRPushFeedOnlineStatusTypes.TPROnline, request.OnlineStatus);

                // A second Connect on a live connection must reuse the running feed loader, which
                // the Assert.Same below checks by reference.
                host.Connect();
                Assert.Same(feed, host.Adapter.m_jalbeRaApi.m_tprPushFeedLoader);

                host.Adapter.Disconnect();
                // Skip(6) passes over every event raised before Disconnect, so only the two
                // disconnect statuses are compared.
                Assert.Equal(new[] { "status Disconnecting", "status Disconnected" }, host.Events.Skip(6));
                Assert.Equal(TPRAccess.TPRPushFeedOnlineStatusTypes.Offline, request.OnlineStatus);
            }
        }

        [Fact]
        public void WrongPasswordEndsDisconnectedWithTheMessageAndDisconnectNeedsNoFeed() {
            using (var host = new Host()) {
                host.Connect("wrong");
                // The failure is reported through the status event with its error code and
                // message, and only the start is matched.
                Assert.StartsWith("status Disconnected LogOnFailed Login failed", host.Events.Last());
                Assert.Null(host.Adapter.m_jalbeRaApi.m_tprPushFeedLoader);
                host.Adapter.Disconnect();
                Assert.Equal("status Disconnected", host.Events.Last());
            }
        }
    }
}
