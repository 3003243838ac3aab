// Replacement for TPRAccess, the JalbeRa service's client library, and for its server: every answer
// is computed from a folder of text files, read afresh on each call. The folder is the one that the
// environment variable TPR_SERVER_DATA names, else data/ beside the program. Each file holds one
// record a line, its fields separated by ';' (formats in README.md). A time is written as
// yyyy-MM-dd, yyyy-MM-dd HH:mm or yyyy-MM-dd HH:mm:ss, or relative to today as T, T-8 or T+1 with
// an optional HH:mm after a space.
// Search criteria of 0 filter nothing; otherwise the first is the security or instrument type and
// the second the exchange. The name searches cut the text at its first single space
// (SearchInSymbolNameKomASingleSpace: the first word) or at its first double space
// (SearchInSymbolNameKomADoubleSpace: the words joined by single spaces, mostly the whole text)
// and return the symbols whose name starts with that part, in the file's order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace TPRAccess {
    public enum TPRPushFeedOnlineStatusTypes {
        Offline,
        TPROnline,
        TPROnlineShared,
    }

    public enum TPRSearchTypes {
        Symbol,
        NinjaTraderProviderName,
        SearchInSymbolNameKomASingleSpace,
        SearchInSymbolNameKomADoubleSpace,
    }

    public class TPRConnectionClientInfo {
        public string InfoText { get; set; }
    }

    public class TPRUserInfo {
        public string UserName { get; set; }
    }

    /// <summary>
    /// A news service that a user has subscribed; the server data holds none.
    /// </summary>
    public class TPRNewsSubscription {
    }

    public class TPRSymbol {
        public int SymbolNo { get; set; }
        public string SymbolString { get; set; }
        public string Name { get; set; }
        public int WPArt { get; set; }
        public int Boerse { get; set; }
    }

    public class TPRNinjaTraderSymbol {
        public string NinjaTraderName { get; set; }
        public int InstrumentType { get; set; }
        public int Exchange { get; set; }
        public int SymbolNo { get; set; }
        public DateTime Date { get; set; }
    }

    public class TPRCandle {
        public DateTime Time { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public long Volume { get; set; }
    }

    public class TPRCandleList : List<TPRCandle> {
    }

    public class TPRQuoteTick {
        public DateTime Time { get; set; }
        public double Quote { get; set; }
        public long Volume { get; set; }
    }

    public class TPRQuoteTickList : List<TPRQuoteTick> {
    }

    public class TPRNews {
        public long Id { get; set; }
        public long Id4NT { get; set; }
        public DateTime Time { get; set; }
        public long ProviderId { get; set; }
        public string Headline { get; set; }
    }

    /// <summary>
    /// One event of the push feed: a quote of a subscribed symbol, or a keep-alive.
    /// </summary>
    public class TPRPushData : EventArgs {
        public bool KeepAlive { get; set; }
        public int SymbolNo { get; set; }
        public int PriceType { get; set; }
        public TPRQuoteTick Tick { get; set; }
    }

    public class TPRServerConnection {
        private readonly string m_folder;
        private string m_user;
        // Per symbol, how many lines of the push file its feeds have read.
        private readonly Dictionary<int, int> m_linesPushed = new Dictionary<int, int>();
        public TPRPushFeedOnlineStatusTypes OnlineStatus { get; private set; }
        public int LoginResult { get; private set; }
        /// <summary>
        /// The server's address is not used; the server data folder takes its place.
        /// </summary>
        public TPRServerConnection(string server) {
            m_folder = Environment.GetEnvironmentVariable("TPR_SERVER_DATA");
            if (string.IsNullOrEmpty(m_folder)) {
                m_folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            }
        }
        public bool GetConnectionClientInfo(ref TPRConnectionClientInfo connectionClientInfo) {
            if (!Directory.Exists(m_folder)) {
                return false;
            }
            connectionClientInfo.InfoText = string.Join("\n", Lines("info.txt"));
            return true;
        }
        public void Login(string user, string password) {
            Logout();
            if (Directory.Exists(m_folder) && Records("users.txt").Any(r => r[0] == user && r[1] == password)) {
                m_user = user;
                LoginResult = 1;
                OnlineStatus = TPRPushFeedOnlineStatusTypes.TPROnline;
            }
        }
        public void Logout() {
            m_user = null;
            LoginResult = 0;
            OnlineStatus = TPRPushFeedOnlineStatusTypes.Offline;
        }
        public TPRUserInfo GetUserInfo() {
            return new TPRUserInfo { UserName = m_user };
        }
        public TPRPushFeed GetPushFeed() {
            return new TPRPushFeed(m_folder, m_linesPushed);
        }
        public TPRCandleList GetCandleChart(int SymbolNo, DateTime start) {
            return GetCandleChart(SymbolNo, 0, start);
        }
        /// <summary>
        /// Period 0 gives daily candles from start's date on, 1 one-minute candles from start on.
        /// </summary>
        public TPRCandleList GetCandleChart(int SymbolNo, int period, DateTime start) {
            var candles = new TPRCandleList();
            DateTime from = period == 0 ? start.Date : start;
            foreach (string[] r in Records("candles.txt")) {
                var candle = new TPRCandle { Time = Time(r[2]), Open = Number(r[3]), High = Number(r[4]), Low = Number(r[5]), Close = Number(r[6]), Volume = long.Parse(r[7]) };
                if (int.Parse(r[0]) == SymbolNo && int.Parse(r[1]) == period && candle.Time >= from) {
                    candles.Add(candle);
                }
            }
            return candles;
        }
        /// <summary>
        /// The single-list forms give the last ticks; the trailing number is not used.
        /// </summary>
        public TPRQuoteTickList GetIntradayChart(int SymbolNo, DateTime start, DateTime end, int count) {
            return Ticks(SymbolNo, 0, start, end);
        }
        public TPRQuoteTickList GetIntradayChart(int SymbolNo, DateTime start, int count) {
            return Ticks(SymbolNo, 0, start, DateTime.MaxValue);
        }
        public bool GetIntradayChart(int SymbolNo, DateTime start, DateTime end, out TPRQuoteTickList last, out TPRQuoteTickList ask, out TPRQuoteTickList bid) {
            last = Ticks(SymbolNo, 0, start, end);
            ask = Ticks(SymbolNo, 1, start, end);
            bid = Ticks(SymbolNo, 2, start, end);
            return true;
        }
        public bool GetIntradayChart(int SymbolNo, DateTime start, out TPRQuoteTickList last, out TPRQuoteTickList ask, out TPRQuoteTickList bid) {
            return GetIntradayChart(SymbolNo, start, DateTime.MaxValue, out last, out ask, out bid);
        }
        public bool GetIntradayChart(int SymbolNo, DateTime start, out TPRQuoteTickList last, out TPRQuoteTickList ask, out TPRQuoteTickList bid, int count) {
            return GetIntradayChart(SymbolNo, start, DateTime.MaxValue, out last, out ask, out bid);
        }
        public List<TPRNews> GetHeadlines(DateTime from) {
            return Records("news.txt").Select(r => new TPRNews { Id = long.Parse(r[0]), Time = Time(r[1]), ProviderId = long.Parse(r[2]), Headline = r[3] }).Where(n => n.Time >= from).ToList();
        }
        public string GetNewsBody(long id) {
            return Records("news.txt").Where(r => long.Parse(r[0]) == id).Select(r => r[4]).FirstOrDefault();
        }
        public List<TPRSymbol> Search(TPRSearchTypes searchType, string text) {
            return Search(searchType, text, 0, 0);
        }
        public List<TPRSymbol> Search(TPRSearchTypes searchType, string text, ushort criteria1, ushort criteria2) {
            var symbols = Records("symbols.txt").Select(r => new TPRSymbol { SymbolNo = int.Parse(r[0]), SymbolString = r[1], Name = r[2], WPArt = int.Parse(r[3]), Boerse = int.Parse(r[4]) });
            switch (searchType) {
                case TPRSearchTypes.Symbol:
                    return symbols.Where(s => s.SymbolString.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
                case TPRSearchTypes.NinjaTraderProviderName:
                    var numbers = Mappings(criteria1, criteria2).Where(m => m.NinjaTraderName == text).Select(m => m.SymbolNo).ToList();
                    return symbols.Where(s => numbers.Contains(s.SymbolNo)).ToList();
                default:
                    int cut = text.IndexOf(searchType == TPRSearchTypes.SearchInSymbolNameKomASingleSpace ? " " : "  ");
                    string part = cut < 0 ? text : text.Substring(0, cut);
                    return symbols.Where(s => s.Name.StartsWith(part) && Fits(s.WPArt, criteria1) && Fits(s.Boerse, criteria2)).ToList();
            }
        }
        /// <summary>
        /// The text is read as a time: the mappings dated up to it.
        /// </summary>
        public List<TPRNinjaTraderSymbol> SearchNT(TPRSearchTypes searchType, string text, uint criteria1, uint criteria2) {
            DateTime until = DateTime.Parse(text);
            return Mappings(criteria1, criteria2).Where(m => m.Date <= until).ToList();
        }
        private IEnumerable<TPRNinjaTraderSymbol> Mappings(uint criteria1, uint criteria2) {
            return Records("ntsymbols.txt").Select(r => new TPRNinjaTraderSymbol { NinjaTraderName = r[0], InstrumentType = int.Parse(r[1]), Exchange = int.Parse(r[2]), SymbolNo = int.Parse(r[3]), Date = Time(r[4]) }).Where(m => Fits(m.InstrumentType, criteria1) && Fits(m.Exchange, criteria2)).ToList();
        }
        private static bool Fits(int value, uint criteria) {
            return criteria == 0 || value == criteria;
        }
        private TPRQuoteTickList Ticks(int SymbolNo, int priceType, DateTime start, DateTime end) {
            var ticks = new TPRQuoteTickList();
            foreach (string[] r in Records("ticks.txt")) {
                TPRQuoteTick tick = Tick(r);
                if (int.Parse(r[0]) == SymbolNo && int.Parse(r[1]) == priceType && tick.Time >= start && tick.Time <= end) {
                    ticks.Add(tick);
                }
            }
            return ticks;
        }
        /// <summary>
        /// A missing file holds no records; a missing folder throws, as a server that cannot be
        /// reached would.
        /// </summary>
        private string[] Lines(string file) {
            string path = Path.Combine(m_folder, file);
            if (Directory.Exists(m_folder) && !File.Exists(path)) {
                return new string[0];
            }
            return File.ReadAllLines(path);
        }
        private List<string[]> Records(string file) {
            return Lines(file).Where(l => l.Trim() != "").Select(l => l.Split(';')).ToList();
        }
        /// <summary>
        /// A tick record: symbol number, price type (0 last, 1 ask, 2 bid), time, quote, volume.
        /// </summary>
        internal static TPRQuoteTick Tick(string[] r) {
            return new TPRQuoteTick { Time = Time(r[2]), Quote = Number(r[3]), Volume = long.Parse(r[4]) };
        }
        private static double Number(string text) {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
        private static DateTime Time(string text) {
            if (!text.StartsWith("T")) {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            string[] teile = text.Substring(1).Split(' ');
            DateTime tag = DateTime.Today.AddDays(teile[0] == "" ? 0 : int.Parse(teile[0]));
            return teile.Length > 1 ? tag.Add(TimeSpan.Parse(teile[1])) : tag;
        }
    }

    /// <summary>
    /// While connected, reads the push file about once a second: each quote line of a subscribed
    /// symbol is raised once for its server connection, the lines already there at the next read,
    /// later ones as they appear; each read of readable server data also raises a keep-alive.
    /// </summary>
    public class TPRPushFeed {
        private readonly string m_folder;
        private readonly Dictionary<int, int> m_linesRead;
        private readonly HashSet<int> m_symbols = new HashSet<int>();
        private Timer m_timer;
        public event EventHandler<TPRPushData> PushDataReceived;
        internal TPRPushFeed(string folder, Dictionary<int, int> linesRead) {
            m_folder = folder;
            m_linesRead = linesRead;
        }
        public void ConnectFeed() {
            m_timer = new Timer(state => Read(), null, 1000, 1000);
        }
        public void DisconnectFeed() {
            m_timer?.Dispose();
            m_timer = null;
        }
        public void SubscribeSymbol(int SymbolNo) {
            lock (m_linesRead) {
                m_symbols.Add(SymbolNo);
            }
        }
        public void UnsubscribeSymbol(int SymbolNo) {
            lock (m_linesRead) {
                m_symbols.Remove(SymbolNo);
            }
        }
        public void UnsubscribeAllSymbols() {
            lock (m_linesRead) {
                m_symbols.Clear();
            }
        }
        private void Read() {
            string path = Path.Combine(m_folder, "push.txt");
            string[] lines;
            try {
                if (!Directory.Exists(m_folder)) {
                    return;
                }
                lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            } catch (IOException) {
                return;
            }
            var pushed = new List<TPRPushData>();
            lock (m_linesRead) {
                foreach (int SymbolNo in m_symbols) {
                    int read;
                    m_linesRead.TryGetValue(SymbolNo, out read);
                    for (int i = read; i < lines.Length; i++) {
                        string[] r = lines[i].Split(';');
                        if (r.Length >= 5 && int.Parse(r[0]) == SymbolNo) {
                            pushed.Add(new TPRPushData { SymbolNo = SymbolNo, PriceType = int.Parse(r[1]), Tick = TPRServerConnection.Tick(r) });
                        }
                    }
                    m_linesRead[SymbolNo] = lines.Length;
                }
            }
            foreach (TPRPushData data in pushed) {
                PushDataReceived?.Invoke(this, data);
            }
            PushDataReceived?.Invoke(this, new TPRPushData { KeepAlive = true });
        }
    }
}
