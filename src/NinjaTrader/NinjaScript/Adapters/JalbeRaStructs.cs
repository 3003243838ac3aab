/*
 * Plain data holders for the adapter. One pairs a provider symbol with ask, bid and trade tick
 * lists and a used flag; another holds a single tick; the third holds a news item.
 */
using System;

namespace NinjaTrader.NinjaScript.Adapters {
    public class TPRSymbolWithKurs {
		public bool bUsed { get; set; }
		public TPRAccess.TPRSymbol Symbol { get; set; }
		public TPRAccess.TPRQuoteTickList recordsAsk { get; set; }
		public TPRAccess.TPRQuoteTickList recordsBid { get; set; }
		public TPRAccess.TPRQuoteTickList recordsTrade { get; set; }
		/// <summary>
		/// Starts unused, with an empty symbol object and all three tick lists null, so readers
		/// must null-check the lists.
		/// </summary>
		public TPRSymbolWithKurs() {
			bUsed = false;
			Symbol = new TPRAccess.TPRSymbol();
			recordsAsk = null;
			recordsBid = null;
			recordsTrade = null;
		}
    }

	internal class TPRTick {
		public int KursArt { get; set; }
		public double Kurs { get; set; }
		public long Volume { get; set; }
		public DateTime TimeStamp { get; set; }
        public TPRTick() { }
	}

    public class NTNews {
        public int NewsNr { get; set; }
        public int NewsProvider { get; set; }
        public string Headline { get; set; }
        public string Body { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
