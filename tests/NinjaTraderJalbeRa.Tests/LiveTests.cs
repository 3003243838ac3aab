/*
 * Tests live data over the push feed: quotes and depth go to subscribed symbols, news is numbered
 * with its provider, and the watchdog reconnects. Connected writes two symbols and one last, ask
 * and bid row for each into push.txt before connecting. Callbacks can arrive on other threads, so
 * the tests lock their lists and wait with Host.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;

namespace NinjaTraderJalbeRa.Tests {
    public class LiveTests {
        private static readonly Instrument Sap = Host.Instrument(InstrumentType.Stock, Exchange.CBOT, "SAP");
        private static readonly Instrument Sie = Host.Instrument(InstrumentType.Stock, Exchange.CBOT, "SIE");

        private static Host Connected() {
            var host = new Host();
            host.Write("symbols.txt", "1;SAP;SAP SE;6;9", "2;SIE;SIEMENS AG;6;9");
            // Symbol 1 is SAP and 2 is SIE; the second field 0, 1 or 2 gives last, ask or bid.
            host.Write("push.txt", "1;0;2026-12-11 09:00:01;10.5;100", "1;1;2026-12-11 09:00:01;10.6;200", "1;2;2026-12-11 09:00:01;10.4;300", "2;0;2026-12-11 09:00:01;50;1", "2;1;2026-12-11 09:00:01;51;2", "2;2;2026-12-11 09:00:01;49;3");
            host.Connect();
            return host;
        }

        [Fact]
        public void PushedQuotesReachOnlySubscribedSymbolsAsTheirPriceTypes() {
            using (var host = Connected()) {
                var quotes = new List<string>();
                host.Adapter.SubscribeMarketData(Sap, (type, price, volume, time) => { lock (quotes) quotes.Add(type + " " + price + " " + volume); });
                Assert.True(Host.WaitFor(() => quotes.Count >= 3));
                host.Adapter.UnsubscribeMarketData(Sap);
                host.Append("push.txt", "1;0;2026-12-11 09:00:02;10.7;100");
                // A line appended after unsubscribing must not arrive within three seconds, so the
                // count staying at 3 makes WaitFor return false.
                Assert.False(Host.WaitFor(() => quotes.Count > 3, 3));
                Assert.Equal(new[] { "Last 10.5 100", "Ask 10.6 200", "Bid 10.4 300" }, quotes);
            }
        }

        [Fact]
        public void PushedAskAndBidReachTheDepthCallback() {
            using (var host = Connected()) {
                var depth = new List<string>();
                host.Adapter.SubscribeMarketDepth(Sie, (position, type, price, volume, time) => { lock (depth) depth.Add(position + " " + type + " " + price); });
                Assert.True(Host.WaitFor(() => depth.Count >= 2));
                // Only SIE's ask and bid reach the depth callback, both at position 0; its last
                // price of 50 is left out.
                Assert.Equal(new[] { "0 Ask 51", "0 Bid 49" }, depth);
            }
        }

        [Fact]
        public void NewsAreNumberedWithBodiesAndProvidersAndOldOnesLeftOut() {
            using (var host = Connected()) {
                // Fields are an id, a time, a provider code, a headline and a body. The T-9 item
                // is the one the assertion leaves out as old.
                host.Write("news.txt", "7;T 00:01;4;First;Body one", "3;T 00:02;7;Second;Body two", "9;T-9 10:00;4;Old;Old body");
                var news = new List<string>();
                host.Adapter.SubscribeNews((number, provider, headline, body, time) => news.Add(number + " " + provider + " " + headline + " " + body));
                // Items are numbered 1 and 2 in delivery order, not by their ids 7 and 3. Provider
                // code 4 shows up as Tradejournal and 7 as Dow_Jones.
                Assert.Equal(new[] { "1 Tradejournal First Body one", "2 Dow_Jones Second Body two" }, news);
                Assert.Equal(NewsProvider.Tradejournal, host.Adapter.m_jalbeRaApi.GetNinjaTraderNewsProvider(new List<long> { 7, 4 }));
                // An empty provider list gives Dow_Jones.
                Assert.Equal(NewsProvider.Dow_Jones, host.Adapter.m_jalbeRaApi.GetNinjaTraderNewsProvider(new List<long>()));
            }
        }

        [Fact]
        public void WatchdogReportsALostFeedAndReconnectsWithTheSubscriptions() {
            using (var host = new Host()) {
                host.Write("symbols.txt", "1;SAP;SAP SE;6;9");
                // A short check interval and time difference are set before Connect, so the
                // watchdog notices the lost feed within the wait.
                host.Adapter.m_tprConnectInfo.CheckInterval = 200;
                host.Adapter.m_tprConnectInfo.SecDiff = 1;
                host.Connect();
                var prices = new List<double>();
                host.Adapter.SubscribeMarketData(Sap, (type, price, volume, time) => { lock (prices) prices.Add(price); });
                // Moving the data folder away makes the server data unreachable, and the watchdog
                // then reports the lost connection.
                Directory.Move(host.Folder, host.Folder + ".away");
                Assert.True(Host.WaitFor(() => host.Adapter.m_tprConnectInfo.ConnectCounter >= 2));
                Assert.Equal("status ConnectionLost", host.Events.Last());
                Directory.Move(host.Folder + ".away", host.Folder);
                Assert.True(Host.WaitFor(() => host.Events.Last() == "status Connected"));
                host.Write("push.txt", "1;0;2026-12-11 09:00:01;12.5;100");
                // A price written after the reconnect reaches the callback registered before the
                // loss, which shows the subscription was restored.
                Assert.True(Host.WaitFor(() => prices.Contains(12.5)));
            }
        }

        [Fact]
        public void FundamentalDataAndHotlistsAreAccepted() {
            using (var host = Connected()) {
                host.Adapter.SubscribeFundamentalData(Sap);
                host.Adapter.UnsubscribeFundamentalData(Sap);
                host.Adapter.SubscribeHotlist("TopGainers");
                host.Adapter.UnsubscribeHotlist("TopGainers");
                // The single log event is the server-info line from Connect, so these four calls
                // add no events of their own.
                Assert.Single(host.Events, e => e.StartsWith("log"));
            }
        }
    }
}
