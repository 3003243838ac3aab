// Stand-in for NinjaTrader 8, the host that loads the adapter: it only holds values and calls back.
using System;
using System.Collections.Generic;

namespace NinjaTrader.Data {
    public enum NewsProvider {
        Dow_Jones,
        Tradejournal,
    }

    public enum MarketDataType {
        Last,
        Ask,
        Bid,
    }

    public enum BarsPeriodType {
        Day,
        Minute,
        Tick,
    }

    public class Bar {
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public DateTime Time { get; set; }
        public long Volume { get; set; }
    }

    /// <summary>
    /// One request for history: what is asked for, and the bars that the adapter hands back.
    /// </summary>
    public class Bars {
        public Cbi.Instrument Instrument { get; set; }
        public BarsPeriodType PeriodType { get; set; }
        public int PeriodValue { get; set; }
        public MarketDataType PriceType { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public List<Bar> Items { get; } = new List<Bar>();
        public void Add(double open, double high, double low, double close, DateTime time, long volume) {
            Items.Add(new Bar { Open = open, High = high, Low = low, Close = close, Time = time, Volume = volume });
        }
    }
}
