/*
 * Tests instrument resolution, historical bars and symbol mappings against text files written into
 * the server data folder. Connected writes the symbol table and NinjaTrader mappings before
 * connecting. Each test then writes candles or ticks and reads them back through RequestBars or
 * ResolveInstrument. Rows start with a symbol id, so SAP's data uses id 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;

namespace NinjaTraderJalbeRa.Tests {
    public class HistoryTests {
        private static Host Connected() {
            var host = new Host();
            // Each row has an id, a symbol, a long name and two further numbers, and
            // ResolveFollowsTheLookupChain resolves instruments by symbol or by long name.
            host.Write("symbols.txt", "1;SAP;SAP SE;6;9", "2;MSFT.O;MICROSOFT CORP;7;17", "3;FDAX1226;DAX FUTURE;3;24", "4;SIE;SIEMENS AG;6;24", "5;846900;DAX;10;12", "6;AAPL.H;APPLE HOSPITALITY;6;16", "7;AAPL;APPLE INC;6;16", "8;HOSP.E;APPLE HOSPITALITY;6;24", "9;AAPL.E;APPLE INC;6;24");
            // The fourth field points at a symbol id, so MSFT resolves to MSFT.O and FDAX 12-26 to
            // FDAX1226. The third row, dated T+30, is the one MappingsAreThoseDatedUpToNow expects
            // left out.
            host.Write("ntsymbols.txt", "MSFT;" + (int)InstrumentType.Stock + ";" + (int)Exchange.NYMEX + ";2;2026-01-01", "FDAX 12-26;" + (int)InstrumentType.Future + ";" + (int)Exchange.Eurex + ";3;2026-09-01", "FDAX 03-27;" + (int)InstrumentType.Future + ";" + (int)Exchange.Eurex + ";3;T+30");
            host.Connect();
            return host;
        }

        /// <summary>
        /// Requests one-period bars for SAP, which is symbol id 1. The result starts at Panic, so a
        /// callback that never fires fails the NoError assertion.
        /// </summary>
        private static List<Bar> Request(Host host, BarsPeriodType period, MarketDataType price, string from, string to) {
            var bars = new Bars { Instrument = Host.Instrument(InstrumentType.Stock, Exchange.CBOT, "SAP"), PeriodType = period, PeriodValue = 1, PriceType = price, From = DateTime.Parse(from), To = DateTime.Parse(to) };
            ErrorCode result = ErrorCode.Panic;
            host.Adapter.RequestBars(bars, (b, error, message) => result = error);
            Assert.Equal(ErrorCode.NoError, result);
            return bars.Items;
        }

        [Theory]
        [InlineData(InstrumentType.Stock, Exchange.CBOT, "SAP", "SAP")]
        [InlineData(InstrumentType.Stock, Exchange.NYMEX, "MSFT", "MSFT.O")]
        [InlineData(InstrumentType.Future, Exchange.Eurex, "FDAX DEC26", "FDAX1226")]
        [InlineData(InstrumentType.Stock, Exchange.Eurex, "SIEMENS AG", "SIE")]
        [InlineData(InstrumentType.Index, Exchange.CBOT, "DAX", "846900")]
        [InlineData(InstrumentType.Stock, Exchange.CME, "APPLE INC", "AAPL")]
        [InlineData(InstrumentType.Stock, Exchange.Eurex, "APPLE INC", null)]
        public void ResolveFollowsTheLookupChain(InstrumentType type, Exchange exchange, string name, string expected) {
            using (var host = Connected()) {
                string found = null;
                ErrorCode result = ErrorCode.Panic;
                host.Adapter.ResolveInstrument(Host.Instrument(type, exchange, name), (symbol, error, message) => { found = symbol; result = error; });
                Assert.Equal(expected, found);
                // A null expectation means the lookup must fail with UnknownInstrument; otherwise
                // it must succeed with NoError.
                Assert.Equal(expected == null ? ErrorCode.UnknownInstrument : ErrorCode.NoError, result);
            }
        }

        [Fact]
        public void DailyBarsDropCandlesWithoutCloseAndFillZeroPricesWithClose() {
            using (var host = Connected()) {
                // The second field selects the candle kind: the rows with 0 and a bare date are
                // daily candles, and the 1 row with a time is left out of daily bars.
                host.Write("candles.txt", "1;0;2026-12-09;10;12;9;11;100", "1;0;2026-12-10;12;13;11;0;300", "1;0;2026-12-11;0;0;-1;12;200", "1;1;2026-12-10 09:00;1;1;1;1;1");
                var bars = Request(host, BarsPeriodType.Day, MarketDataType.Last, "2026-12-01", "2026-12-12");
                // The 12-10 candle has close 0 and is dropped. The 12-11 candle has open 0, high 0
                // and low -1, and all three take its close of 12, giving "12 12 12 12 200".
                Assert.Equal(new[] { "10 12 9 11 100", "12 12 12 12 200" }, bars.Select(b => b.Open + " " + b.High + " " + b.Low + " " + b.Close + " " + b.Volume));
            }
        }

        [Fact]
        public void MinuteBarsStampLastWithTheClosingMinuteAndBuildAskAndBidInMinuteSteps() {
            using (var host = Connected()) {
                host.Write("candles.txt", "1;1;2026-12-10 09:30;10;12;9;11;100");
                // The second field is the price type; rows with 1 are asks, and the 0 row at 99 is
                // a last tick and never enters the ask bars.
                host.Write("ticks.txt", "1;1;2026-12-10 09:00:05;10;1", "1;1;2026-12-10 09:00:59;12;2", "1;1;2026-12-10 09:01:00;11;4", "1;1;2026-12-10 23:59:30;13;8", "1;1;2026-12-11 00:00:10;14;16", "1;0;2026-12-10 09:00:30;99;1");
                // The 09:30 candle is stamped 09:31, its closing minute.
                Assert.Equal(new DateTime(2026, 12, 10, 9, 31, 0), Request(host, BarsPeriodType.Minute, MarketDataType.Last, "2026-12-10", "2026-12-11").Single().Time);
                var ask = Request(host, BarsPeriodType.Minute, MarketDataType.Ask, "2026-12-10", "2026-12-12");
                // Ask ticks are grouped by the minute they fall in, and each bar is stamped with
                // that minute's start. The 09:00:05 tick at 10 and the 09:00:59 tick at 12 give
                // open 10, high 12, low 10, close 12 and volume 1+2=3. The 00:00:10 tick is on
                // 12-11, inside the range ending 12-12.
                Assert.Equal(new[] { "09:00 10 12 10 12 3", "09:01 11 11 11 11 4", "23:59 13 13 13 13 8", "00:00 14 14 14 14 16" }, ask.Select(b => b.Time.ToString("HH:mm") + " " + b.Open + " " + b.High + " " + b.Low + " " + b.Close + " " + b.Volume));
                // No tick has price type 2, so the bid request returns no bars.
                Assert.Empty(Request(host, BarsPeriodType.Minute, MarketDataType.Bid, "2026-12-10", "2026-12-12"));
            }
        }

        [Fact]
        public void TickBarsGiveOnlyTheirOwnPriceTypeInTheRange() {
            using (var host = Connected()) {
                // Types 0, 1 and 2 give last, ask and bid. The 12-11 tick is outside the range,
                // and the symbol 2 row is outside SAP, so each request gets exactly one tick.
                host.Write("ticks.txt", "1;0;2026-12-10 09:00:05;10;1", "1;1;2026-12-10 09:00:06;11;2", "1;2;2026-12-10 09:00:07;9;3", "1;0;2026-12-11 09:00:00;20;4", "2;0;2026-12-10 09:00:05;30;5");
                Assert.Equal(new[] { 10.0 }, Request(host, BarsPeriodType.Tick, MarketDataType.Last, "2026-12-10", "2026-12-10 23:59").Select(b => b.Close));
                Assert.Equal(new[] { 11.0 }, Request(host, BarsPeriodType.Tick, MarketDataType.Ask, "2026-12-10", "2026-12-10 23:59").Select(b => b.Close));
                Assert.Equal(new[] { 9.0 }, Request(host, BarsPeriodType.Tick, MarketDataType.Bid, "2026-12-10", "2026-12-10 23:59").Select(b => b.Close));
            }
        }

        [Fact]
        public void MappingsAreThoseDatedUpToNow() {
            using (var host = Connected()) {
                Assert.Equal(new[] { "MSFT", "FDAX 12-26" }, host.Adapter.GetLPMapping().Select(m => m.NinjaTraderName));
            }
        }
    }
}
