/*
 * Turns the host's IAdapter calls into JalbeRaApi calls. Connect logs in with the credentials in
 * the connection's options, attaches OnPushData to the API's push feed loader and starts a
 * watchdog timer, which logs in again after the feed goes silent and renews the live
 * subscriptions. GetSymbol turns instruments into service symbols and caches them by FullName in
 * m_symbols; the market data and depth callbacks are kept per cached symbol, and OnPushData routes
 * each pushed quote to them. History requests fill the host's Bars and answer through its
 * callback, while subscription requests go through Request, which logs refusals and exceptions on
 * the connection. Connect must run before the other calls, because status and log output go
 * through m_connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTraderJalbeRa;

namespace NinjaTrader.NinjaScript.Adapters {
    /// <summary>
    /// The adapter that the host creates from LPOpenConnectOptions: it turns the host's requests
    /// into JalbeRaApi calls and hands the results back.
    /// </summary>
    public class LPOpenConnect : IAdapter {
        internal JalbeRaApi m_jalbeRaApi = new JalbeRaApi();
        /// <summary>
        /// Holds the shared connection state: ConnectionStatusBenutzerAktion is the state the host
        /// asked for, nConnectionStatus the last one reported and LastTPRPingTime the last sign of
        /// life. The object is also the lock that keeps Disconnect and a watchdog check from
        /// running at the same time.
        /// </summary>
        internal TPRConnectInfo m_tprConnectInfo = new TPRConnectInfo();
        private Connection m_connection;
        private Timer m_watchdog;
        // Guarded by locking m_symbols; keyed by the instrument's FullName.
        private readonly Dictionary<string, TPRSymbolWithKurs> m_symbols = new Dictionary<string, TPRSymbolWithKurs>();
        /// <summary>
        /// Keyed by the cached symbol object, so it matches only entries that GetSymbol handed out
        /// from m_symbols, and it is guarded by the m_symbols lock.
        /// </summary>
        private readonly Dictionary<TPRSymbolWithKurs, Action<MarketDataType, double, long, DateTime>> m_marketData = new Dictionary<TPRSymbolWithKurs, Action<MarketDataType, double, long, DateTime>>();
        /// <summary>
        /// Uses the same keys and lock as m_marketData, and its keys are also the depth
        /// subscriptions that CheckConnection renews.
        /// </summary>
        private readonly Dictionary<TPRSymbolWithKurs, Action<int, MarketDataType, double, long, DateTime>> m_marketDepth = new Dictionary<TPRSymbolWithKurs, Action<int, MarketDataType, double, long, DateTime>>();

        public void Connect(Connection connection) {
            m_connection = connection;
            // Recorded as wanted before logging in and set back to Disconnected on failure, so the
            // watchdog acts only on connections the host still wants.
            m_tprConnectInfo.ConnectionStatusBenutzerAktion = TPRConnectInfo.TPRConnectionStatus.Connected;
            SetStatus(TPRConnectInfo.TPRConnectionStatus.Connecting, ErrorCode.NoError, "");
            var connectionClientInfo = new TPRAccess.TPRConnectionClientInfo();
            // PreLogin's info text is logged only when PreLogin returns true, and the login is
            // tried either way.
            if (m_jalbeRaApi.PreLogin(ref connectionClientInfo)) {
                m_connection.Log(connectionClientInfo.InfoText);
            }
            if (Login()) {
                SetStatus(TPRConnectInfo.TPRConnectionStatus.Connected, ErrorCode.NoError, "");
                // The ?? keeps an existing timer when Connect runs again, so one watchdog at most
                // runs, with CheckInterval as both its first delay and its period.
                m_watchdog = m_watchdog ?? new Timer(state => CheckConnection(), null, m_tprConnectInfo.CheckInterval, m_tprConnectInfo.CheckInterval);
            } else {
                m_tprConnectInfo.ConnectionStatusBenutzerAktion = TPRConnectInfo.TPRConnectionStatus.Disconnected;
                SetStatus(TPRConnectInfo.TPRConnectionStatus.Disconnected, ErrorCode.LogOnFailed, "Login failed: wrong user name or password, or the service cannot be reached.");
            }
        }
        public void Disconnect() {
            // Holding the lock that CheckConnection takes lets a check already in progress finish
            // first. The wanted state set next then makes any later check return at once,
            // including a timer callback that was blocked on this lock.
            lock (m_tprConnectInfo) {
                m_tprConnectInfo.ConnectionStatusBenutzerAktion = TPRConnectInfo.TPRConnectionStatus.Disconnected;
                m_watchdog?.Dispose();
                m_watchdog = null;
                SetStatus(TPRConnectInfo.TPRConnectionStatus.Disconnecting, ErrorCode.NoError, "");
                m_jalbeRaApi.Dispose();
                SetStatus(TPRConnectInfo.TPRConnectionStatus.Disconnected, ErrorCode.NoError, "");
            }
        }
        /// <summary>
        /// Logs in with the options' user and password, and on success listens to the new push feed.
        /// </summary>
        private bool Login() {
            if (!m_jalbeRaApi.Connect(m_connection.Options.UserName, m_connection.Options.Password)) {
                return false;
            }
            // Starts the silence that CheckConnection measures at this login, so a fresh login is
            // not judged lost at once.
            m_tprConnectInfo.LastTPRPingTime = DateTime.Now;
            // Removing the handler first keeps OnPushData attached once when Login runs again on
            // the same loader, so a tick is not handled twice.
            m_jalbeRaApi.m_tprPushFeedLoader.PushDataReceived -= OnPushData;
            m_jalbeRaApi.m_tprPushFeedLoader.PushDataReceived += OnPushData;
            return true;
        }
        /// <summary>
        /// The watchdog: a feed silent for longer than SecDiff seconds is lost, and each check then
        /// tries one reconnect until it succeeds and the live subscriptions are made again.
        /// </summary>
        private void CheckConnection() {
            lock (m_tprConnectInfo) {
                // Returns unless the host wants a connection and the feed has been silent for more
                // than SecDiff seconds. With SecDiff at 30, 30 s of silence returns and 31 s goes
                // on.
                if (m_tprConnectInfo.ConnectionStatusBenutzerAktion != TPRConnectInfo.TPRConnectionStatus.Connected || (DateTime.Now - m_tprConnectInfo.LastTPRPingTime).TotalSeconds <= m_tprConnectInfo.SecDiff) {
                    return;
                }
                // ConnectionLost is reported only at the first failed check of an outage, and
                // later checks retry without reporting it again.
                if (m_tprConnectInfo.nConnectionStatus != TPRConnectInfo.TPRConnectionStatus.ConnectionLost) {
                    SetStatus(TPRConnectInfo.TPRConnectionStatus.ConnectionLost, ErrorCode.NoError, "");
                }
                m_tprConnectInfo.ConnectCounter++;
                m_jalbeRaApi.Disconnect();
                // After a failed login the status stays ConnectionLost and the next tick tries
                // again.
                if (Login()) {
                    SetStatus(TPRConnectInfo.TPRConnectionStatus.Connected, ErrorCode.NoError, "");
                    // The locks are taken m_tprConnectInfo first and m_symbols second, and no
                    // method in this file takes them in the other order.
                    lock (m_symbols) {
                        // Market data is renewed only for symbols still marked as used, and depth
                        // for every symbol that has a depth callback.
                        foreach (TPRSymbolWithKurs symbol in m_symbols.Values.Where(s => s.bUsed)) {
                            m_jalbeRaApi.SubscribeMarketData(symbol.Symbol.SymbolNo, false);
                        }
                        foreach (TPRSymbolWithKurs symbol in m_marketDepth.Keys) {
                            m_jalbeRaApi.SubscribeMarketDepth(symbol.Symbol.SymbolNo);
                        }
                    }
                }
            }
        }
        private void SetStatus(TPRConnectInfo.TPRConnectionStatus status, ErrorCode error, string message) {
            m_tprConnectInfo.nConnectionStatus = status;
            // Maps the service status to the host's by member name, so each status passed in needs
            // a ConnectionStatus member of the same name or Enum.Parse throws ArgumentException.
            // nConnectionStatus is updated before the host hears of the change.
            m_connection.ChangeStatus((ConnectionStatus)Enum.Parse(typeof(ConnectionStatus), status.ToString()), error, message);
        }
        /// <summary>
        /// Every event of the feed is a sign of life; a pushed quote goes to the symbol's tick list
        /// and callback while the symbol is used, and an ask or bid to its depth callback.
        /// </summary>
        private void OnPushData(object sender, TPRAccess.TPRPushData data) {
            // Keep-alives only refresh this time.
            m_tprConnectInfo.LastTPRPingTime = DateTime.Now;
            if (data.KeepAlive) {
                return;
            }
            var tick = new TPRTick { KursArt = data.PriceType, Kurs = data.Tick.Quote, Volume = data.Tick.Volume, TimeStamp = data.Tick.Time };
            // Brief maps to Ask, Geld to Bid, and any other type, Bezahlt among them, to Last.
            MarketDataType priceType = tick.KursArt == Constants.Brief ? MarketDataType.Ask : tick.KursArt == Constants.Geld ? MarketDataType.Bid : MarketDataType.Last;
            lock (m_symbols) {
                // Several FullNames can map to one SymbolNo, and each cached entry gets the tick.
                // Host callbacks run inside this lock, so a slow callback holds up GetSymbol and
                // the subscribe calls.
                foreach (TPRSymbolWithKurs symbol in m_symbols.Values.Where(s => s.Symbol.SymbolNo == data.SymbolNo)) {
                    Action<MarketDataType, double, long, DateTime> marketData;
                    // Ticks are recorded and passed on only while market data is subscribed, and
                    // each side's list is created at its first tick.
                    if (symbol.bUsed) {
                        if (tick.KursArt == Constants.Brief) {
                            (symbol.recordsAsk = symbol.recordsAsk ?? new TPRAccess.TPRQuoteTickList()).Add(data.Tick);
                        } else if (tick.KursArt == Constants.Geld) {
                            (symbol.recordsBid = symbol.recordsBid ?? new TPRAccess.TPRQuoteTickList()).Add(data.Tick);
                        } else {
                            (symbol.recordsTrade = symbol.recordsTrade ?? new TPRAccess.TPRQuoteTickList()).Add(data.Tick);
                        }
                        if (m_marketData.TryGetValue(symbol, out marketData)) {
                            marketData(priceType, tick.Kurs, tick.Volume, tick.TimeStamp);
                        }
                    }
                    Action<int, MarketDataType, double, long, DateTime> marketDepth;
                    // Depth gets every tick that is not Bezahlt while a depth callback exists,
                    // whether or not market data is subscribed, and always at position 0.
                    if (tick.KursArt != Constants.Bezahlt && m_marketDepth.TryGetValue(symbol, out marketDepth)) {
                        marketDepth(0, priceType, tick.Kurs, tick.Volume, tick.TimeStamp);
                    }
                }
            }
        }
        /// <summary>
        /// The instrument's symbol, looked up once through ToProviderName and kept; null when the
        /// service knows none.
        /// </summary>
        private TPRSymbolWithKurs GetSymbol(Instrument instrument) {
            lock (m_symbols) {
                TPRSymbolWithKurs symbol;
                // A lookup that finds nothing is not cached, so the next call for that instrument
                // asks the service again.
                if (!m_symbols.TryGetValue(instrument.FullName, out symbol)) {
                    // The service gets the instrument together with its master name, such as "ES"
                    // for FullName "ES 03-25".
                    TPRAccess.TPRSymbol tprSymbol = m_jalbeRaApi.ToProviderName(instrument, instrument.MasterInstrument.Name);
                    if (tprSymbol == null) {
                        return null;
                    }
                    symbol = new TPRSymbolWithKurs { Symbol = tprSymbol };
                    m_symbols[instrument.FullName] = symbol;
                }
                return symbol;
            }
        }
        private static string UnknownInstrument(Instrument instrument) {
            return "Unknown instrument: " + instrument.FullName;
        }
        public void ResolveInstrument(Instrument instrument, Action<string, ErrorCode, string> callback) {
            try {
                TPRSymbolWithKurs symbol = GetSymbol(instrument);
                if (symbol == null) {
                    callback(null, ErrorCode.UnknownInstrument, UnknownInstrument(instrument));
                    return;
                }
                callback(symbol.Symbol.SymbolString, ErrorCode.NoError, "");
            } catch (Exception ex) {
                // Any exception from the lookup becomes Panic, with the FullName and the
                // exception's message formatted into the resource string.
                callback(null, ErrorCode.Panic, string.Format(Resource.SampleOpenConnectResolveInstrumentException, instrument.FullName, ex.Message));
            }
        }
        public void RequestBars(Bars bars, Action<Bars, ErrorCode, string> callback) {
            try {
                // Every path answers with the Bars object passed in, and new bars are appended
                // after whatever Items already holds.
                TPRSymbolWithKurs symbol = GetSymbol(bars.Instrument);
                if (symbol == null) {
                    callback(bars, ErrorCode.UnknownInstrument, UnknownInstrument(bars.Instrument));
                    return;
                }
                int SymbolNo = symbol.Symbol.SymbolNo;
                if (bars.PeriodType == BarsPeriodType.Tick) {
                    TPRAccess.TPRQuoteTickList ticks;
                    if (bars.PriceType == MarketDataType.Ask) {
                        m_jalbeRaApi.RequestTicksAsk(SymbolNo, bars.From, bars.To, out ticks);
                    } else if (bars.PriceType == MarketDataType.Bid) {
                        m_jalbeRaApi.RequestTicksBid(SymbolNo, bars.From, bars.To, out ticks);
                    } else {
                        m_jalbeRaApi.RequestTicks(SymbolNo, bars.From, bars.To, out ticks);
                    }
                    // A null list counts as no ticks. Each tick becomes one bar with open, high,
                    // low and close all set to its quote, so quote 101.5 with volume 3 gives
                    // O=H=L=C=101.5 and V 3.
                    foreach (TPRAccess.TPRQuoteTick tick in ticks ?? new TPRAccess.TPRQuoteTickList()) {
                        bars.Add(tick.Quote, tick.Quote, tick.Quote, tick.Quote, tick.Time, tick.Volume);
                    }
                } else {
                    List<TPRAccess.TPRCandle> candles;
                    // Daily bars ignore PriceType and PeriodValue. For other periods Ask and Bid
                    // pass PeriodValue, and Last calls GetPeriodenChart without it.
                    if (bars.PeriodType == BarsPeriodType.Day) {
                        candles = m_jalbeRaApi.RequestDailyBars(SymbolNo, bars.From, bars.To);
                    } else if (bars.PriceType == MarketDataType.Ask) {
                        candles = m_jalbeRaApi.GetPeriodenChartAsk(SymbolNo, bars.From, bars.To, bars.PeriodValue);
                    } else if (bars.PriceType == MarketDataType.Bid) {
                        candles = m_jalbeRaApi.GetPeriodenChartBid(SymbolNo, bars.From, bars.To, bars.PeriodValue);
                    } else {
                        candles = m_jalbeRaApi.GetPeriodenChart(SymbolNo, bars.From, bars.To);
                    }
                    // A null candle list gives an empty result with NoError.
                    foreach (TPRAccess.TPRCandle candle in candles ?? new List<TPRAccess.TPRCandle>()) {
                        bars.Add(candle.Open, candle.High, candle.Low, candle.Close, candle.Time, candle.Volume);
                    }
                }
                callback(bars, ErrorCode.NoError, "");
            } catch (Exception ex) {
                callback(bars, ErrorCode.Panic, string.Format(Resource.SampleOpenConnectRequestBarsException, bars.Instrument.FullName, ex.Message));
            }
        }
        /// <summary>
        /// Runs one subscription request: a refusal goes to the host's log with the cannot string,
        /// an exception with the error string, the name as {0} and the exception's message as {1}.
        /// </summary>
        private void Request(string name, Func<bool> request, string cannot, string error) {
            try {
                // A null cannot string makes refusals silent, and the unsubscribe methods pass
                // null. The request's result is not returned, so callers cannot tell success from
                // failure.
                if (!request() && cannot != null) {
                    m_connection.Log(string.Format(cannot, name));
                }
            } catch (Exception ex) {
                m_connection.Log(string.Format(error, name, ex.Message));
            }
        }
        public void SubscribeMarketData(Instrument instrument, Action<MarketDataType, double, long, DateTime> callback) {
            Request(instrument.FullName, () => {
                TPRSymbolWithKurs symbol = GetSymbol(instrument);
                // An unknown instrument and a refusal by the service are handled alike: nError is
                // set and Request logs the cannot string.
                if (symbol == null || !m_jalbeRaApi.SubscribeMarketData(symbol.Symbol.SymbolNo, false)) {
                    m_tprConnectInfo.nError = TPRConnectInfo.TPRError.SymbolsToPushFeedError;
                    return false;
                }
                lock (m_symbols) {
                    // The symbol is marked as used and its callback stored only after the service
                    // has accepted, and a second subscribe for the same symbol replaces the
                    // callback.
                    symbol.bUsed = true;
                    m_marketData[symbol] = callback;
                }
                return true;
            }, Resource.SampleOpenConnectCannotSubscribeMarketData, Resource.SampleOpenConnectErrorSubcribeMarketData);
        }
        public void UnsubscribeMarketData(Instrument instrument) {
            Request(instrument.FullName, () => {
                // GetSymbol returns null for an instrument the service does not know, and Request
                // catches the NullReferenceException that follows and logs it with the error
                // string.
                TPRSymbolWithKurs symbol = GetSymbol(instrument);
                lock (m_symbols) {
                    // Local delivery stops before the service is told, so pushed ticks are dropped
                    // from here on even if the service call fails.
                    symbol.bUsed = false;
                    m_marketData.Remove(symbol);
                }
                return m_jalbeRaApi.UnsubscribeMarketData(symbol.Symbol.SymbolNo);
            }, null, Resource.SampleOpenConnectErrorUnsubcribeMarketData);
        }
        public void SubscribeMarketDepth(Instrument instrument, Action<int, MarketDataType, double, long, DateTime> callback) {
            Request(instrument.FullName, () => {
                TPRSymbolWithKurs symbol = GetSymbol(instrument);
                if (symbol == null || !m_jalbeRaApi.SubscribeMarketDepth(symbol.Symbol.SymbolNo)) {
                    return false;
                }
                lock (m_symbols) {
                    m_marketDepth[symbol] = callback;
                }
                return true;
            }, Resource.SampleOpenConnectCannotSubscribeMarketDepth, Resource.SampleOpenConnectErrorSubcribeMarketDepth);
        }
        public void UnsubscribeMarketDepth(Instrument instrument) {
            Request(instrument.FullName, () => {
                lock (m_symbols) {
                    // GetSymbol takes the m_symbols lock again inside this one, which Monitor
                    // allows on the same thread. A null symbol makes Remove throw
                    // ArgumentNullException, which Request catches and logs. The service is told
                    // by FullName, not by SymbolNo.
                    m_marketDepth.Remove(GetSymbol(instrument));
                }
                return m_jalbeRaApi.UnsubscribeMarketDepth(instrument.FullName);
            }, null, Resource.SampleOpenConnectErrorUnsubcribeMarketDepth);
        }
        /// <summary>
        /// Hands the host today's headlines (Friday's on, at a weekend), each with its body.
        /// </summary>
        public void SubscribeNews(Action<int, NewsProvider, string, string, DateTime> callback) {
            // The empty name fills {0} in the resource strings.
            Request("", () => {
                if (!m_jalbeRaApi.SubscribeNews()) {
                    return false;
                }
                // The headlines are handed over at once, inside the subscribe call, and each one
                // costs a further service call for its body.
                foreach (TPRAccess.TPRNews tprNews in m_jalbeRaApi.GetNewsList()) {
                    var news = new NTNews { NewsNr = (int)tprNews.Id4NT, NewsProvider = (int)tprNews.ProviderId, Headline = tprNews.Headline, Body = m_jalbeRaApi.GetNewsBody(tprNews.Id), TimeStamp = tprNews.Time };
                    callback(news.NewsNr, m_jalbeRaApi.GetNinjaTraderNewsProvider(new List<long> { news.NewsProvider }), news.Headline, news.Body, news.TimeStamp);
                }
                return true;
            }, Resource.SampleOpenConnectCannotSubscribeNews, Resource.SampleOpenConnectErrorSubcribeNews);
        }
        public void UnsubscribeNews() {
            Request("", m_jalbeRaApi.UnsubscribeNews, null, Resource.SampleOpenConnectErrorUnsubcribeNews);
        }
        /// <summary>
        /// The service serves no fundamental data and no hotlists: these only ask whether it accepts them.
        /// </summary>
        public void SubscribeFundamentalData(Instrument instrument) {
            Request(instrument.FullName, () => {
                TPRSymbolWithKurs symbol = GetSymbol(instrument);
                // An unknown instrument counts as a refusal.
                return symbol != null && m_jalbeRaApi.SubscribeFundamentalData(symbol.Symbol.SymbolNo);
            }, Resource.SampleOpenConnectCannotSubscribeFundamentalData, Resource.SampleOpenConnectErrorSubscribeFundamentalData);
        }
        public void UnsubscribeFundamentalData(Instrument instrument) {
            // Unsubscribes by FullName without looking up a symbol.
            Request(instrument.FullName, () => m_jalbeRaApi.UnsubscribeFundamentalData(instrument.FullName), null, Resource.SampleOpenConnectErrorUnsubcribeFundamentalData);
        }
        public void SubscribeHotlist(string name) {
            Request(name, () => m_jalbeRaApi.SubscribeHotlist(name), Resource.SampleOpenConnectCannotSubscribeHotlist, Resource.SampleOpenConnectErrorSubscribeHotlist);
        }
        public void UnsubscribeHotlist(string name) {
            Request(name, () => m_jalbeRaApi.UnsubscribeHotlist(name), null, Resource.SampleOpenConnectErrorUnsubcribeHotlist);
        }
        /// <summary>
        /// The service's NinjaTrader symbol mappings current now.
        /// </summary>
        public List<TPRAccess.TPRNinjaTraderSymbol> GetLPMapping() {
            // Not part of IAdapter, so Program reaches it by casting to LPOpenConnect.
            return m_jalbeRaApi.GetLPMapping();
        }
    }
}
