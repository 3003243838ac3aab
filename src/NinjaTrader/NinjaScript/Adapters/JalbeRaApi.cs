/*
 * Wraps a TPRAccess server connection for a NinjaTrader adapter: it logs in, opens a push feed for
 * live quotes, and fetches candles, ticks, news and symbol lookups on request. The connection in
 * m_tprRequest is created lazily by PreLogin or Connect. Every request, news and search method
 * dereferences it unchecked, so one of those two must run first. The push feed is created by
 * StartPushFeed after a successful login, and the subscribe and unsubscribe calls go through it.
 * Teardown always runs in one order: unsubscribe all symbols, cancel the token source, disconnect
 * the feed, then log out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NinjaTrader.NinjaScript.Adapters {
    /// <summary>
    /// All state lives in the public fields below, and every method reads and replaces them
    /// directly.
    /// </summary>
    internal class JalbeRaApi {
        public List<TPRAccess.TPRNewsSubscription> m_tprnewsSubscriptions;
        /// <summary>
        /// Null until StartPushFeed runs, which happens only after a login that reaches an online
        /// status; AddTPRStream and UnsubscribeMarketData need it set.
        /// </summary>
        public TPRAccess.TPRPushFeed m_tprPushFeedLoader;
        /// <summary>
        /// A new source is created by each StartPushFeed call; EndPushFeed and InitTPRRequest
        /// cancel it, and it is dropped only by Dispose.
        /// </summary>
        public CancellationTokenSource m_tprCancellationTokenSource;
        /// <summary>
        /// Null until PreLogin or Connect creates it, and set back to null only by Dispose, so
        /// Disconnect leaves the same connection ready for another Login.
        /// </summary>
        public TPRAccess.TPRServerConnection m_tprRequest;
        /// <summary>
        /// Filled from GetUserInfo only when Connect sees an online status after Login.
        /// </summary>
        public TPRAccess.TPRUserInfo m_tprUserI;
        /// <summary>
        /// Asks the server for client info before any login, creating the connection first if
        /// needed. The ref argument is filled by the server call, and the return value is that
        /// call's own result.
        /// </summary>
        internal bool PreLogin(ref TPRAccess.TPRConnectionClientInfo connectionClientInfo) {
            if (m_tprRequest == null) {
                // m_tprRequest is null here, so InitTPRRequest skips Logout, but any feed left
                // from an earlier session is still unsubscribed and disconnected before the new
                // connection replaces it.
                InitTPRRequest();
                m_tprRequest = new TPRAccess.TPRServerConnection("");
            }
            bool ret = m_tprRequest.GetConnectionClientInfo(ref connectionClientInfo);
            if (connectionClientInfo.InfoText != null) {
                // Flattens multi-line text so it shows on one line, e.g. "line1\nline2" becomes
                // "line1 line2"; a null InfoText is left as it is.
                connectionClientInfo.InfoText = connectionClientInfo.InfoText.Replace("\n", " ");
            }
            return ret;
        }
        /// <summary>
        /// Logs in only when the connection reports Offline. After Login, either TPROnline or
        /// TPROnlineShared counts as success: user info is read and the push feed is started before
        /// returning true. Any other status after Login returns false.
        /// </summary>
        internal bool Connect(string user, string password) {
            if (m_tprRequest == null) {
                InitTPRRequest();
                m_tprRequest = new TPRAccess.TPRServerConnection("");
            }
            // Any status other than Offline, including states that are not online, takes the else
            // branch and returns true without using the credentials.
            if (m_tprRequest.OnlineStatus == TPRAccess.TPRPushFeedOnlineStatusTypes.Offline) {
                m_tprRequest.Login(user, password);
                if (m_tprRequest.OnlineStatus == TPRAccess.TPRPushFeedOnlineStatusTypes.TPROnline || m_tprRequest.OnlineStatus == TPRAccess.TPRPushFeedOnlineStatusTypes.TPROnlineShared) {
                    m_tprUserI = m_tprRequest.GetUserInfo();
                    StartPushFeed();
                    return true;
                }
            } else {
                return true;
            }
            return false;
        }
        /// <summary>
        /// EndPushFeed and then InitTPRRequest, so the feed is unsubscribed, cancelled and
        /// disconnected twice before Logout. The connection object is kept, so a later Connect logs
        /// in again on it. Always returns true.
        /// </summary>
        internal bool Disconnect() {
            EndPushFeed();
            InitTPRRequest();
            return true;
        }
        /// <summary>
        /// Disconnect must come first so Logout still reaches the live connection. After the
        /// references are cleared, PreLogin or Connect builds a new connection.
        /// </summary>
        public void Dispose() {
            Disconnect();
            m_tprnewsSubscriptions = null;
            m_tprPushFeedLoader = null;
            m_tprCancellationTokenSource = null;
            m_tprRequest = null;
            m_tprUserI = null;
        }
        /// <summary>
        /// The feed object is fetched regardless of LoginResult, but ConnectFeed runs only when
        /// LoginResult is positive.
        /// </summary>
        public void StartPushFeed() {
            m_tprCancellationTokenSource = new CancellationTokenSource();
            m_tprPushFeedLoader = m_tprRequest.GetPushFeed();
            if (m_tprRequest.LoginResult > 0) {
                m_tprPushFeedLoader.ConnectFeed();
            }
        }
        /// <summary>
        /// Symbols are unsubscribed before the feed disconnects. Both fields are null-guarded, so
        /// this method can run before StartPushFeed.
        /// </summary>
        public void EndPushFeed() {
            m_tprPushFeedLoader?.UnsubscribeAllSymbols();
            m_tprCancellationTokenSource?.Cancel();
            m_tprPushFeedLoader?.DisconnectFeed();
        }
        /// <summary>
        /// Subscribes on the push feed. A null m_tprPushFeedLoader (StartPushFeed not yet run)
        /// throws here.
        /// </summary>
        private void AddTPRStream(int SymbolNo, bool BisAsk = false) {
            m_tprPushFeedLoader.SubscribeSymbol(SymbolNo);
        }
        /// <summary>
        /// Returns the session to a logged-out state using the same teardown order as EndPushFeed,
        /// followed by Logout. Each step is null-guarded, so it can run before any connection
        /// exists. The fields themselves are not cleared.
        /// </summary>
        private void InitTPRRequest() {
            if (m_tprPushFeedLoader != null) {
                m_tprPushFeedLoader.UnsubscribeAllSymbols();
                m_tprPushFeedLoader.DisconnectFeed();
            }
            m_tprCancellationTokenSource?.Cancel();
            m_tprRequest?.Logout();
        }
        internal string GetSymbolInfo(int SymbolNo) {
            return "";
        }
        /// <summary>
        /// Fetches candles from start and cleans them in place. A candle whose Close is not
        /// positive is removed. In a kept candle, a non-positive High, Low or Open is replaced by
        /// Close; e.g. Close 10, High 0, Low 9, Open -1 becomes High 10, Low 9, Open 10. The symbol
        /// is then subscribed on the push feed, even when the candle list is null.
        /// </summary>
        internal List<TPRAccess.TPRCandle> RequestDailyBars(int SymbolNo, DateTime start, DateTime end) {
            var candles = m_tprRequest.GetCandleChart(SymbolNo, start);
            if (candles != null) {
                // Count() is read on every pass, so the bound shrinks as candles are removed.
                for (int i = 0; i < candles.Count(); ++i) {
                    TPRAccess.TPRCandle tPRCandle = candles[i];
                    if (0.0 < tPRCandle.Close) {
                        if (0.0 >= tPRCandle.High) {
                            tPRCandle.High = tPRCandle.Close;
                        }
                        if (0.0 >= tPRCandle.Low) {
                            tPRCandle.Low = tPRCandle.Close;
                        }
                        if (0.0 >= tPRCandle.Open) {
                            tPRCandle.Open = tPRCandle.Close;
                        }
                    } else {
                        candles.RemoveAt(i);
                        // RemoveAt slides the next candle into index i, so stepping i back keeps
                        // it from being skipped. Example: removing index 1 of four makes i 0, and
                        // the ++ then visits the new index 1, which held the old index 2.
                        --i;
                    }
                }
            }
            AddTPRStream(SymbolNo);
            return candles;
        }
        /// <summary>
        /// Trade ticks between two dates. Returns true whatever the server hands back; callers must
        /// check the out list themselves.
        /// </summary>
        internal bool RequestTicks(int SymbolNo, DateTime startDatum, DateTime endDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataLast) {
            tprTradeQuoteDataLast = m_tprRequest.GetIntradayChart(SymbolNo, startDatum, endDatum, -1);
            return true;
        }
        /// <summary>
        /// Same as above but open-ended from startDatum.
        /// </summary>
        internal bool RequestTicks(int SymbolNo, DateTime startDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataLast) {
            tprTradeQuoteDataLast = m_tprRequest.GetIntradayChart(SymbolNo, startDatum, -1);
            return true;
        }
        /// <summary>
        /// The server call fills three lists. Only the second is kept here; the five-argument
        /// RequestTicks overload names the three last, ask and bid, in that order.
        /// </summary>
        internal bool RequestTicksAsk(int SymbolNo, DateTime startDatum, DateTime endDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataAsk) {
            m_tprRequest.GetIntradayChart(SymbolNo, startDatum, endDatum, out _, out tprTradeQuoteDataAsk, out _);
            return true;
        }
        /// <summary>
        /// Keeps only the third of the three lists, which that five-argument overload names bid.
        /// </summary>
        internal bool RequestTicksBid(int SymbolNo, DateTime startDatum, DateTime endDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataBid) {
            m_tprRequest.GetIntradayChart(SymbolNo, startDatum, endDatum, out _, out _, out tprTradeQuoteDataBid);
            return true;
        }
        /// <summary>
        /// Open-ended form of the ask request; only the second list is kept.
        /// </summary>
        internal bool RequestTicksAsk(int SymbolNo, DateTime startDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataAsk) {
            m_tprRequest.GetIntradayChart(SymbolNo, startDatum, out _, out tprTradeQuoteDataAsk, out _);
            return true;
        }
        /// <summary>
        /// Open-ended form of the bid request; only the third list is kept.
        /// </summary>
        internal bool RequestTicksBid(int SymbolNo, DateTime startDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataBid) {
            m_tprRequest.GetIntradayChart(SymbolNo, startDatum, out _, out _, out tprTradeQuoteDataBid);
            return true;
        }
        /// <summary>
        /// Fills all three lists in one server call. Unlike the other tick overloads, it returns
        /// the server's result instead of a fixed true.
        /// </summary>
        internal bool RequestTicks(int SymbolNo, DateTime startDatum, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataLast, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataAsk, out TPRAccess.TPRQuoteTickList tprTradeQuoteDataBid) {
            return m_tprRequest.GetIntradayChart(SymbolNo, startDatum, out tprTradeQuoteDataLast, out tprTradeQuoteDataAsk, out tprTradeQuoteDataBid, 1);
        }
        /// <summary>
        /// Returns the trade tick list directly rather than through an out parameter.
        /// </summary>
        internal TPRAccess.TPRQuoteTickList RequestTicks(int SymbolNo, DateTime startDatum) {
            return m_tprRequest.GetIntradayChart(SymbolNo, startDatum, -1);
        }
        /// <summary>
        /// Requests candles with period argument 1 from startDate. Each returned candle's Time is
        /// moved forward one minute in place, e.g. 09:30:00 becomes 09:31:00. A null result is
        /// passed through.
        /// </summary>
        internal List<TPRAccess.TPRCandle> GetPeriodenChart(int SymbolNo, DateTime startDate, DateTime endDate) {
            var candles = m_tprRequest.GetCandleChart(SymbolNo, 1, startDate);
            if (candles != null) {
                foreach (TPRAccess.TPRCandle item in candles) {
                    item.Time = item.Time.AddMinutes(1.0);
                }
            }
            return candles;
        }
        /// <summary>
        /// Seconds since midnight, e.g. (9, 30, 15) gives 32400 + 1800 + 15 = 34215. Components
        /// taken from a DateTime keep the result within 0 to 86399.
        /// </summary>
        private long HourMinuteSecond(int wHour, int wMinute, int wSecond) {
            return wHour * 3600 + wMinute * 60 + wSecond;
        }
        /// <summary>
        /// Builds 60-second candles from ask ticks. A bar opens at its first tick's quote. High and
        /// Low track the extremes, Close is the latest quote and Volume is summed. A tick at or
        /// past the bar's end second, or on another calendar date, closes the bar and opens a new
        /// one. Minutes with no ticks produce no candle.
        /// </summary>
        internal List<TPRAccess.TPRCandle> GetPeriodenChartAsk(int SymbolNo, DateTime startDate, DateTime endDate, int BaseBarsPeriodValue) {
            // Bar length in seconds; every floor and step below uses it.
            int dwStep = 60;
            TPRAccess.TPRCandleList teilPeriode = new TPRAccess.TPRCandleList();
            TPRAccess.TPRQuoteTickList recordsAsk = null;
            long currentStepSecond = 0L;
            int j;
            RequestTicksAsk(SymbolNo, startDate, endDate, out recordsAsk);
            if (recordsAsk != null) {
                if (recordsAsk.Count <= 0) {
                    // An empty tick list yields null, while a null tick list falls through and
                    // yields an empty candle list, so callers see two different "no data" results.
                    return null;
                }
                var teilPeriode2 = new TPRAccess.TPRCandle();
                TPRAccess.TPRQuoteTick anf = recordsAsk.ElementAt(0);
                // Integer division floors to the start of the minute: a first tick at 09:30:42 is
                // second 34242, and 34242 / 60 * 60 = 34200, which is 09:30:00.
                currentStepSecond = HourMinuteSecond(anf.Time.Hour, anf.Time.Minute, anf.Time.Second) / dwStep * dwStep;
                teilPeriode2.Close = anf.Quote;
                teilPeriode2.Open = anf.Quote;
                teilPeriode2.High = anf.Quote;
                teilPeriode2.Low = anf.Quote;
                teilPeriode2.Volume = anf.Volume;
                teilPeriode2.Time = anf.Time;
                // currentStepSecond is at most 86340 here, because it is floored from at most
                // 86399, so this branch runs for every tick. It stamps the bar with the floored
                // minute on the tick's own date; e.g. 34200 becomes 09:30:00.
                if (currentStepSecond >= 0 && currentStepSecond <= 86400) {
                    teilPeriode2.Time = new DateTime(anf.Time.Year, anf.Time.Month, anf.Time.Day, (int)currentStepSecond / 3600 % 24, ((int)currentStepSecond % 3600) / 60, (int)currentStepSecond % 60);
                }
                // From here on, currentStepSecond holds the exclusive end of the open bar, so a
                // tick at or past it starts a new bar.
                currentStepSecond += dwStep;
                for (j = 1; j < recordsAsk.Count(); j++) {
                    anf = recordsAsk.ElementAt(j);
                    // The date test catches midnight. A bar at 23:59:00 ends at second 86400. A
                    // next-day tick at 00:00:10 is second 10, which is below 86400, so only the
                    // date mismatch starts its new bar.
                    if (HourMinuteSecond(anf.Time.Hour, anf.Time.Minute, anf.Time.Second) >= currentStepSecond || anf.Time.Date != teilPeriode2.Time.Date) {
                        // The finished candle is stored and a fresh object is built, so later
                        // ticks cannot change a stored bar.
                        teilPeriode.Add(teilPeriode2);
                        teilPeriode2 = new TPRAccess.TPRCandle();
                        // Re-floors from this tick rather than adding one step, so the new bar
                        // starts at this tick's own minute even after a gap. E.g. after the 09:30
                        // bar, a tick at 09:34:05 opens a 09:34:00 bar.
                        currentStepSecond = HourMinuteSecond(anf.Time.Hour, anf.Time.Minute, anf.Time.Second) / dwStep * dwStep;
                        teilPeriode2.Close = anf.Quote;
                        teilPeriode2.Open = anf.Quote;
                        teilPeriode2.High = anf.Quote;
                        teilPeriode2.Low = anf.Quote;
                        teilPeriode2.Volume = anf.Volume;
                        teilPeriode2.Time = anf.Time;
                        if (currentStepSecond >= 0 && currentStepSecond <= 86400) {
                            teilPeriode2.Time = new DateTime(anf.Time.Year, anf.Time.Month, anf.Time.Day, (int)currentStepSecond / 3600 % 24, ((int)currentStepSecond % 3600) / 60, (int)currentStepSecond % 60);
                        }
                        currentStepSecond += dwStep;
                        continue;
                    }
                    if (teilPeriode2.High < anf.Quote) {
                        teilPeriode2.High = anf.Quote;
                    }
                    if (teilPeriode2.Low > anf.Quote) {
                        teilPeriode2.Low = anf.Quote;
                    }
                    // Close and Volume are updated on every tick within the bar; High and Low
                    // change only when the quote is a new extreme.
                    teilPeriode2.Close = anf.Quote;
                    teilPeriode2.Volume += anf.Volume;
                }
                // The bar still open when the loop ends is appended here; without this line the
                // last minute would be lost.
                teilPeriode.Add(teilPeriode2);
            }
            return teilPeriode;
        }
        /// <summary>
        /// Runs the same minute-bar aggregation as GetPeriodenChartAsk, but on the bid list from
        /// RequestTicksBid, with the same null and empty results.
        /// </summary>
        internal List<TPRAccess.TPRCandle> GetPeriodenChartBid(int SymbolNo, DateTime startDate, DateTime endDate, int BaseBarsPeriodValue) {
            int dwStep = 60;
            TPRAccess.TPRCandleList teilPeriode = new TPRAccess.TPRCandleList();
            TPRAccess.TPRQuoteTickList recordsBid = null;
            RequestTicksBid(SymbolNo, startDate, endDate, out recordsBid);
            long currentStepSecond = 0L;
            int j;
            if (recordsBid != null) {
                if (recordsBid.Count <= 0) {
                    return null;
                }
                var teilPeriode2 = new TPRAccess.TPRCandle();
                TPRAccess.TPRQuoteTick anf = recordsBid.ElementAt(0);
                currentStepSecond = HourMinuteSecond(anf.Time.Hour, anf.Time.Minute, anf.Time.Second) / dwStep * dwStep;
                teilPeriode2.Close = anf.Quote;
                teilPeriode2.Open = anf.Quote;
                teilPeriode2.High = anf.Quote;
                teilPeriode2.Low = anf.Quote;
                teilPeriode2.Volume = anf.Volume;
                teilPeriode2.Time = anf.Time;
                if (currentStepSecond >= 0 && currentStepSecond <= 86400) {
                    teilPeriode2.Time = new DateTime(anf.Time.Year, anf.Time.Month, anf.Time.Day, (int)currentStepSecond / 3600 % 24, ((int)currentStepSecond % 3600) / 60, (int)currentStepSecond % 60);
                }
                currentStepSecond += dwStep;
                for (j = 1; j < recordsBid.Count(); j++) {
                    anf = recordsBid.ElementAt(j);
                    // Starts a new bar at the end second or at a date change, as in the ask
                    // version.
                    if (HourMinuteSecond(anf.Time.Hour, anf.Time.Minute, anf.Time.Second) >= currentStepSecond || anf.Time.Date != teilPeriode2.Time.Date) {
                        teilPeriode.Add(teilPeriode2);
                        teilPeriode2 = new TPRAccess.TPRCandle();
                        currentStepSecond = HourMinuteSecond(anf.Time.Hour, anf.Time.Minute, anf.Time.Second) / dwStep * dwStep;
                        teilPeriode2.Close = anf.Quote;
                        teilPeriode2.Open = anf.Quote;
                        teilPeriode2.High = anf.Quote;
                        teilPeriode2.Low = anf.Quote;
                        teilPeriode2.Volume = anf.Volume;
                        teilPeriode2.Time = anf.Time;
                        if (currentStepSecond >= 0 && currentStepSecond <= 86400) {
                            teilPeriode2.Time = new DateTime(anf.Time.Year, anf.Time.Month, anf.Time.Day, (int)currentStepSecond / 3600 % 24, ((int)currentStepSecond % 3600) / 60, (int)currentStepSecond % 60);
                        }
                        currentStepSecond += dwStep;
                        continue;
                    }
                    if (teilPeriode2.High < anf.Quote) {
                        teilPeriode2.High = anf.Quote;
                    }
                    if (teilPeriode2.Low > anf.Quote) {
                        teilPeriode2.Low = anf.Quote;
                    }
                    teilPeriode2.Close = anf.Quote;
                    teilPeriode2.Volume += anf.Volume;
                }
                // Appends the bar still open when the loop ends.
                teilPeriode.Add(teilPeriode2);
            }
            return teilPeriode;
        }
        internal bool SubscribeFundamentalData(int SymbolNo) {
            return true;
        }
        internal bool SubscribeHotlist(string name) {
            return true;
        }
        /// <summary>
        /// Any exception from subscribing is swallowed and reported as false, including the one
        /// thrown when the push feed has not been started.
        /// </summary>
        internal bool SubscribeMarketData(int SymbolNo, bool BisAsk) {
            try {
                AddTPRStream(SymbolNo, BisAsk);
                return true;
            } catch (Exception) {
            }
            return false;
        }
        /// <summary>
        /// Unlike SubscribeMarketData, this has no try block, so a subscription failure propagates
        /// to the caller.
        /// </summary>
        internal bool SubscribeMarketDepth(int SymbolNo) {
            AddTPRStream(SymbolNo, true);
            return true;
        }
        /// <summary>
        /// Fetches headlines from today, or from Friday when today falls on a weekend. The
        /// headlines are numbered with Id4NT as 1, 2, 3, ... in list order, starting again at 1 on
        /// each call.
        /// </summary>
        internal List<TPRAccess.TPRNews> GetNewsList() {
            DateTime firstDateOfRequest = DateTime.Today;
            if (firstDateOfRequest.DayOfWeek == DayOfWeek.Sunday) {
                // Sunday steps back to Saturday, and the next check then moves Saturday to Friday.
                // Reversing the two checks would leave a Sunday request on Saturday.
                firstDateOfRequest = firstDateOfRequest.AddDays(-1.0);
            }
            if (firstDateOfRequest.DayOfWeek == DayOfWeek.Saturday) {
                firstDateOfRequest = firstDateOfRequest.AddDays(-1.0);
            }
            long newsNrForNT = 1L;
            List<TPRAccess.TPRNews> newsHLList = m_tprRequest.GetHeadlines(firstDateOfRequest);
            foreach (TPRAccess.TPRNews tprNews in newsHLList) {
                tprNews.Id4NT = newsNrForNT;
                newsNrForNT++;
            }
            return newsHLList;
        }
        public string GetNewsBody(long id) {
            return m_tprRequest.GetNewsBody(id);
        }
        internal bool SubscribeNews() {
            return true;
        }
        /// <summary>
        /// Every id overwrites the result, so the last id in the list decides. The listed constants
        /// give Tradejournal, and any other id gives Dow_Jones. An empty list also gives Dow_Jones.
        /// E.g. [NewsIdDJSport, an unmatched id] gives Dow_Jones, and the reverse order gives
        /// Tradejournal.
        /// </summary>
        public NinjaTrader.Data.NewsProvider GetNinjaTraderNewsProvider(List<long> NewsSubscriptions) {
            NinjaTrader.Data.NewsProvider ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Dow_Jones;
            foreach (long LPNewProviderID in NewsSubscriptions) {
                switch (LPNewProviderID) {
                    case Constants.NewsIdDowJonesTecDax:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDowJonesTrade:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDowJonesGerman:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDowJonesGermanCompact:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJDax30:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJEurex:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJFondsNews:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJCommodities:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJAnleihen:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDowJonesGlobal:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJAustria:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJEasternEurope:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJFlashes:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJSport:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    case Constants.NewsIdDJFXTrade:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Tradejournal;
                        break;
                    default:
                        ninjaTraderNewsProvider = NinjaTrader.Data.NewsProvider.Dow_Jones;
                        break;
                }
            }
            return ninjaTraderNewsProvider;
        }
        /// <summary>
        /// Any exception from the search yields null instead of propagating.
        /// </summary>
        internal List<TPRAccess.TPRNinjaTraderSymbol> GetLPMapping() {
            try {
                uint iSearchCriteriaUp = 0u;
                uint iSearchCriteriaDown = 0u;
                string ntSearchString = DateTime.Now.ToString();
                return m_tprRequest.SearchNT(TPRAccess.TPRSearchTypes.NinjaTraderProviderName, ntSearchString, iSearchCriteriaDown, iSearchCriteriaUp);
            } catch (Exception) {
            }
            return null;
        }
        /// <summary>
        /// Tries a chain of searches and returns the first accepted hit. First, an exact symbol
        /// match when strSymbol is non-empty. Second, a provider-name search on the instrument's
        /// FullName with the raw NinjaTrader type and exchange values. Third, for futures, the same
        /// search with month names rewritten. Fourth, a name search with the provider's own type
        /// and exchange codes. Fifth, a double-space name search for three exchange codes. No
        /// match, or any exception, returns null.
        /// </summary>
        internal TPRAccess.TPRSymbol ToProviderName(NinjaTrader.Cbi.Instrument instrument, string strSymbol) {
            try {
                if (strSymbol != "") {
                    var suchErgebnis = m_tprRequest.Search(TPRAccess.TPRSearchTypes.Symbol, strSymbol);
                    // Only the first result is checked, and it must match strSymbol exactly; a
                    // looser first hit falls through to the next search.
                    if (suchErgebnis.Count > 0 && suchErgebnis[0].SymbolString == strSymbol) {
                        return suchErgebnis[0];
                    }
                }
                bool bMapped = false;
                // These are the NinjaTrader enum values cast directly, not the provider codes from
                // GetLPBoerse and GetLPWPArt, which are used only in the later name search.
                ushort wNinjaTraderBoerse = (ushort)instrument.Exchange;
                ushort wInstrumentType = (ushort)instrument.MasterInstrument.InstrumentType;
                string ntSearchString = instrument.FullName;
                var suchErgebnis2 = m_tprRequest.Search(TPRAccess.TPRSearchTypes.NinjaTraderProviderName, ntSearchString, wInstrumentType, wNinjaTraderBoerse);
                if (suchErgebnis2.Count > 0) {
                    return suchErgebnis2[0];
                }
                // GetLPWPArt returns WPArtFutures only for InstrumentType.Future.
                if (GetLPWPArt(instrument.MasterInstrument.InstrumentType) == Constants.WPArtFutures) {
                    // Rewrites month abbreviations to numbers plus a dash, e.g. a name containing
                    // "DEC" gets "12-" in its place, then searches again.
                    ntSearchString = ntSearchString.Replace("MAR", "03-");
                    ntSearchString = ntSearchString.Replace("JUN", "06-");
                    ntSearchString = ntSearchString.Replace("SEP", "09-");
                    ntSearchString = ntSearchString.Replace("DEC", "12-");
                    suchErgebnis2 = m_tprRequest.Search(TPRAccess.TPRSearchTypes.NinjaTraderProviderName, ntSearchString, wInstrumentType, wNinjaTraderBoerse);
                    if (suchErgebnis2.Count > 0) {
                        return suchErgebnis2[0];
                    }
                }
                if (!bMapped) {
                    wNinjaTraderBoerse = GetLPBoerse(instrument.Exchange);
                    wInstrumentType = GetLPWPArt(instrument.MasterInstrument.InstrumentType);
                    // Per GetLPWPArt, WPArtDevisen comes from InstrumentType.Index. That case
                    // overrides the mapped exchange with BoerseDukascopy.
                    if (Constants.WPArtDevisen == wInstrumentType) {
                        wNinjaTraderBoerse = Constants.BoerseDukascopy;
                    }
                    var nameSuchErgebnis = m_tprRequest.Search(TPRAccess.TPRSearchTypes.SearchInSymbolNameKomASingleSpace, instrument.FullName, wInstrumentType, wNinjaTraderBoerse);
                    if (nameSuchErgebnis.Count > 0) {
                        var result = nameSuchErgebnis[0];
                        // A name hit is accepted only when its Name equals the instrument's
                        // FullName exactly.
                        if (result.Name == instrument.FullName) {
                            return result;
                        }
                    }
                    // Checks the remapped exchange code, or BoerseDukascopy after the override
                    // above, not the raw NinjaTrader exchange.
                    if (wNinjaTraderBoerse == Constants.BoerseNasdaq || wNinjaTraderBoerse == Constants.BoerseNyse || wNinjaTraderBoerse == Constants.BoerseNyseMKT) {
                        nameSuchErgebnis = m_tprRequest.Search(TPRAccess.TPRSearchTypes.SearchInSymbolNameKomADoubleSpace, instrument.FullName, wInstrumentType, wNinjaTraderBoerse);
                        if (nameSuchErgebnis.Count > 0) {
                            var result = nameSuchErgebnis[0];
                            if (result.Name == instrument.FullName) {
                                return result;
                            }
                        }
                    }
                }
            } catch (Exception) {
            }
            return null;
        }
        /// <summary>
        /// Converts a NinjaTrader exchange to the provider's exchange code. CBOT and every unlisted
        /// exchange give BoerseAlle. IdealFX and Treasury_Direct share one code, as do TOCOM and
        /// TOCOM_Nrml.
        /// </summary>
        private ushort GetLPBoerse(NinjaTrader.Cbi.Exchange boerse) {
            ushort mappedBoerse = 0;
            switch (boerse) {
                case NinjaTrader.Cbi.Exchange.CBOT:
                    mappedBoerse = Constants.BoerseAlle;
                    break;
                case NinjaTrader.Cbi.Exchange.CBOE:
                    mappedBoerse = Constants.BoerseEurex;
                    break;
                case NinjaTrader.Cbi.Exchange.CME:
                    mappedBoerse = Constants.BoerseNyseMKT;
                    break;
                case NinjaTrader.Cbi.Exchange.Eurex:
                    mappedBoerse = Constants.BoerseCME;
                    break;
                case NinjaTrader.Cbi.Exchange.ICER:
                    mappedBoerse = Constants.BoerseNymex;
                    break;
                case NinjaTrader.Cbi.Exchange.ICEU:
                    mappedBoerse = Constants.BoerseNyse;
                    break;
                case NinjaTrader.Cbi.Exchange.KRX:
                    mappedBoerse = Constants.BoerseOTCBB;
                    break;
                case NinjaTrader.Cbi.Exchange.SGX:
                    mappedBoerse = Constants.BoerseXetra;
                    break;
                case NinjaTrader.Cbi.Exchange.NYBOT:
                    mappedBoerse = Constants.BoerseNasdaq;
                    break;
                case NinjaTrader.Cbi.Exchange.TOCOM:
                    mappedBoerse = Constants.BoerseCE_ICE_US;
                    break;
                case NinjaTrader.Cbi.Exchange.Tradition:
                    mappedBoerse = Constants.BoerseSaoPaulo;
                    break;
                case NinjaTrader.Cbi.Exchange.Globex:
                    mappedBoerse = Constants.BoerseLondon;
                    break;
                case NinjaTrader.Cbi.Exchange.TOCOM_Nrml:
                    mappedBoerse = Constants.BoerseCE_ICE_US;
                    break;
                case NinjaTrader.Cbi.Exchange.IdealFX:
                case NinjaTrader.Cbi.Exchange.Treasury_Direct:
                    mappedBoerse = Constants.BoerseSwissExchange;
                    break;
                case NinjaTrader.Cbi.Exchange.NYMEX:
                    mappedBoerse = Constants.BoerseTokio;
                    break;
                case NinjaTrader.Cbi.Exchange.SIMEX:
                    mappedBoerse = Constants.BoerseCanadianVentureExchange;
                    break;
                case NinjaTrader.Cbi.Exchange.HKFE:
                    mappedBoerse = Constants.BoerseToronto;
                    break;
                case (NinjaTrader.Cbi.Exchange)74:
                    mappedBoerse = Constants.BoerseEuronextFutures;
                    break;
                default:
                    mappedBoerse = Constants.BoerseAlle;
                    break;
            }
            return mappedBoerse;
        }
        /// <summary>
        /// Converts a NinjaTrader instrument type to the provider's code. FuturesSpread, Currency,
        /// Custom and any unlisted type all give WPArtUnknown.
        /// </summary>
        private ushort GetLPWPArt(NinjaTrader.Cbi.InstrumentType NTWPart) {
            ushort mappedWPart = 0;
            switch (NTWPart) {
                case NinjaTrader.Cbi.InstrumentType.Future:
                    mappedWPart = Constants.WPArtFutures;
                    break;
                case NinjaTrader.Cbi.InstrumentType.CustomSeries:
                    mappedWPart = Constants.WPArtAktien;
                    break;
                case NinjaTrader.Cbi.InstrumentType.Stock:
                    mappedWPart = Constants.WPArtIndizes;
                    break;
                case NinjaTrader.Cbi.InstrumentType.Bond:
                    mappedWPart = Constants.WPArtOptionen;
                    break;
                case NinjaTrader.Cbi.InstrumentType.Index:
                    mappedWPart = Constants.WPArtDevisen;
                    break;
                case NinjaTrader.Cbi.InstrumentType.FuturesSpread:
                    mappedWPart = Constants.WPArtUnknown;
                    break;
                case NinjaTrader.Cbi.InstrumentType.Currency:
                    mappedWPart = Constants.WPArtUnknown;
                    break;
                case NinjaTrader.Cbi.InstrumentType.Custom:
                    mappedWPart = Constants.WPArtUnknown;
                    break;
                default:
                    mappedWPart = Constants.WPArtUnknown;
                    break;
            }
            return mappedWPart;
        }
        internal bool UnsubscribeFundamentalData(string symbol) {
            return true;
        }
        internal bool UnsubscribeHotlist(string name) {
            return true;
        }
        /// <summary>
        /// Has no null guard or try block, so it throws when the push feed was never started;
        /// otherwise it always returns true.
        /// </summary>
        internal bool UnsubscribeMarketData(int SymbolNo) {
            m_tprPushFeedLoader.UnsubscribeSymbol(SymbolNo);
            return true;
        }
        internal bool UnsubscribeMarketDepth(string symbol) {
            return true;
        }
        internal bool UnsubscribeNews() {
            return true;
        }
    }
}
