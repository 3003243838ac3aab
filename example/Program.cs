/*
 * Reads commands from standard input, one a line, drives the adapter that LPOpenConnectOptions
 * names through IAdapter, and prints status changes, log lines and every callback result to the
 * console. The options object is shared: Connection keeps it, and the connect command writes the
 * user name and password into it before calling Connect, so the adapter reads them at login. Each
 * line is split into words. The first word, or the first two for subscribe and unsubscribe, picks
 * the command, and Instrument and Time turn the remaining words into host types. Output can also
 * come from the adapter's watchdog timer, so lines may appear while the loop waits for input or
 * sleeps.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.Adapters;

namespace Example {
    /// <summary>
    /// Does the host's part: creates the options, the adapter and a connection, then reads one
    /// command a line and prints all that the adapter hands back.
    /// </summary>
    internal static class Program {
        private static void Main() {
            var options = new LPOpenConnectOptions();
            // Activator needs a public parameterless constructor on the type that the options
            // name, and the cast throws InvalidCastException if that type does not implement
            // IAdapter.
            var adapter = (IAdapter)Activator.CreateInstance(options.AdapterClassType);
            var connection = new Connection(options);
            // An error text is added only when the code is not NoError, giving for example "status
            // Disconnected LogOnFailed: Login failed: ...".
            connection.StatusChanged += (status, error, message) => Console.WriteLine("status " + status + (error == ErrorCode.NoError ? "" : " " + error + ": " + message));
            connection.Logged += text => Console.WriteLine("log " + text);
            Console.WriteLine("provider " + (int)options.Provider + ", adapter " + options.AdapterClassType.Name);
            string line;
            // The loop ends when ReadLine returns null at end of input.
            while ((line = Console.ReadLine()) != null) {
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) {
                    continue;
                }
                // "unsubscribe depth Future CME ES 03-25" gives the key "unsubscribe depth" and
                // leaves the instrument starting at word 2, while "connect USER PASS" keeps just
                // "connect". A lone "subscribe" has no second word and falls to default.
                switch (w[0] + (w[0].EndsWith("subscribe") && w.Length > 1 ? " " + w[1] : "")) {
                    case "connect":
                        // Too few words throw IndexOutOfRangeException, which nothing here
                        // catches, so the program ends.
                        options.UserName = w[1];
                        options.Password = w[2];
                        adapter.Connect(connection);
                        break;
                    case "disconnect":
                        adapter.Disconnect();
                        break;
                    case "wait":
                        // Blocks the command loop for whole seconds ("wait 5" sleeps 5000 ms),
                        // which gives the adapter's callbacks time to print.
                        Thread.Sleep(int.Parse(w[1]) * 1000);
                        break;
                    case "resolve":
                        adapter.ResolveInstrument(Instrument(w, 1), (symbol, error, message) => Console.WriteLine(error == ErrorCode.NoError ? "symbol " + symbol : error + ": " + message));
                        break;
                    case "bars":
                        // The words are period type, price type, from and to, then the instrument
                        // from word 5. Enum names must match exactly, and times use Time's format.
                        // PeriodValue is fixed at 1, so Minute asks for one-minute bars.
                        var bars = new Bars { PeriodType = (BarsPeriodType)Enum.Parse(typeof(BarsPeriodType), w[1]), PeriodValue = 1, PriceType = (MarketDataType)Enum.Parse(typeof(MarketDataType), w[2]), From = Time(w[3]), To = Time(w[4]), Instrument = Instrument(w, 5) };
                        adapter.RequestBars(bars, (result, error, message) => {
                            foreach (Bar bar in result.Items) {
                                Console.WriteLine("bar {0:yyyy-MM-dd HH:mm:ss} O {1} H {2} L {3} C {4} V {5}", bar.Time, bar.Open, bar.High, bar.Low, bar.Close, bar.Volume);
                            }
                            // Bars added before a failure are still printed, and then the error
                            // takes the place of the count line.
                            Console.WriteLine(error == ErrorCode.NoError ? result.Items.Count + " bars" : error + ": " + message);
                        });
                        break;
                    case "mappings":
                        // GetLPMapping is not part of IAdapter, so this cast ties the command to
                        // LPOpenConnect, and any other adapter type throws InvalidCastException.
                        foreach (TPRAccess.TPRNinjaTraderSymbol mapping in ((LPOpenConnect)adapter).GetLPMapping()) {
                            Console.WriteLine("mapping {0} type {1} exchange {2} symbol {3} since {4:yyyy-MM-dd}", mapping.NinjaTraderName, mapping.InstrumentType, mapping.Exchange, mapping.SymbolNo, mapping.Date);
                        }
                        break;
                    case "subscribe marketdata":
                        adapter.SubscribeMarketData(Instrument(w, 2), (type, price, volume, time) => Console.WriteLine("{0} {1} {2} {3:yyyy-MM-dd HH:mm:ss}", type, price, volume, time));
                        break;
                    case "unsubscribe marketdata":
                        adapter.UnsubscribeMarketData(Instrument(w, 2));
                        break;
                    case "subscribe depth":
                        adapter.SubscribeMarketDepth(Instrument(w, 2), (position, type, price, volume, time) => Console.WriteLine("depth {0} {1} {2} {3} {4:yyyy-MM-dd HH:mm:ss}", position, type, price, volume, time));
                        break;
                    case "unsubscribe depth":
                        adapter.UnsubscribeMarketDepth(Instrument(w, 2));
                        break;
                    case "subscribe news":
                        // The callback prints the time before the headline and the body.
                        adapter.SubscribeNews((number, provider, headline, body, time) => Console.WriteLine("news {0} {1} {2:yyyy-MM-dd HH:mm} {3}: {4}", number, provider, time, headline, body));
                        break;
                    case "unsubscribe news":
                        adapter.UnsubscribeNews();
                        break;
                    case "subscribe fundamental":
                        adapter.SubscribeFundamentalData(Instrument(w, 2));
                        break;
                    case "unsubscribe fundamental":
                        adapter.UnsubscribeFundamentalData(Instrument(w, 2));
                        break;
                    case "subscribe hotlist":
                        // Only word 2 is taken as the hotlist name, and any further words are
                        // ignored.
                        adapter.SubscribeHotlist(w[2]);
                        break;
                    case "unsubscribe hotlist":
                        adapter.UnsubscribeHotlist(w[2]);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
        }
        /// <summary>
        /// TYPE EXCHANGE NAME from word i on: the name is the rest of the line, its first word the master name.
        /// </summary>
        private static Instrument Instrument(string[] w, int i) {
            // For "subscribe marketdata Future CME ES 03-25" with i = 2, the type is Future, the
            // exchange CME, FullName "ES 03-25" and the master name "ES". Enum.Parse is
            // case-sensitive here and throws ArgumentException on an unknown name.
            return new Instrument { Exchange = (Exchange)Enum.Parse(typeof(Exchange), w[i + 1]), FullName = string.Join(" ", w.Skip(i + 2)), MasterInstrument = new MasterInstrument { Name = w[i + 2], InstrumentType = (InstrumentType)Enum.Parse(typeof(InstrumentType), w[i]) } };
        }
        private static DateTime Time(string text) {
            // Needs exactly yyyy-MM-ddTHH:mm with a literal T, read the same in every culture.
            // Seconds or any other layout throw FormatException.
            return DateTime.ParseExact(text, "yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture);
        }
    }
}
