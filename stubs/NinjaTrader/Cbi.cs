// Stand-in for NinjaTrader 8, the host that loads the adapter: it only holds values and calls back.
using System;

namespace NinjaTrader.Cbi {
    /// <summary>
    /// Has no members in this stub, unlike NinjaTrader's Provider enum, which names its providers.
    /// </summary>
    public enum Provider {
    }

    public enum ConnectionStatus {
        Connecting,
        Connected,
        ConnectionLost,
        Disconnecting,
        Disconnected,
    }

    /// <summary>
    /// Holds only four codes in this stub, while NinjaTrader's ErrorCode has many more.
    /// </summary>
    public enum ErrorCode {
        NoError,
        LogOnFailed,
        UnknownInstrument,
        Panic,
    }

    public enum Exchange {
        CBOT,
        CBOE,
        CME,
        Eurex,
        Globex,
        HKFE,
        ICER,
        ICEU,
        IdealFX,
        KRX,
        NYBOT,
        NYMEX,
        SGX,
        SIMEX,
        TOCOM,
        TOCOM_Nrml,
        Tradition,
        Treasury_Direct,
    }

    public enum InstrumentType {
        Bond,
        Currency,
        Custom,
        CustomSeries,
        Future,
        FuturesSpread,
        Index,
        Stock,
    }

    public abstract class CustomConnectOptions {
        public abstract Type AdapterClassType { get; }
        public Provider Provider { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class MasterInstrument {
        public string Name { get; set; }
        public InstrumentType InstrumentType { get; set; }
    }

    public class Instrument {
        public string FullName { get; set; }
        public Exchange Exchange { get; set; }
        public MasterInstrument MasterInstrument { get; set; }
    }

    /// <summary>
    /// The host's side of one connection: it hands the adapter its options and passes status
    /// changes and log lines on to whoever listens.
    /// </summary>
    public class Connection {
        public Connection(CustomConnectOptions options) {
            Options = options;
        }
        public CustomConnectOptions Options { get; private set; }
        public event Action<ConnectionStatus, ErrorCode, string> StatusChanged;
        public event Action<string> Logged;
        public void ChangeStatus(ConnectionStatus status, ErrorCode error, string message) {
            StatusChanged?.Invoke(status, error, message);
        }
        public void Log(string text) {
            Logged?.Invoke(text);
        }
    }

    /// <summary>
    /// What the host calls on the adapter that the options name.
    /// </summary>
    public interface IAdapter {
        void Connect(Connection connection);
        void Disconnect();
        void ResolveInstrument(Instrument instrument, Action<string, ErrorCode, string> callback);
        void RequestBars(Data.Bars bars, Action<Data.Bars, ErrorCode, string> callback);
        void SubscribeMarketData(Instrument instrument, Action<Data.MarketDataType, double, long, DateTime> callback);
        void UnsubscribeMarketData(Instrument instrument);
        void SubscribeMarketDepth(Instrument instrument, Action<int, Data.MarketDataType, double, long, DateTime> callback);
        void UnsubscribeMarketDepth(Instrument instrument);
        void SubscribeNews(Action<int, Data.NewsProvider, string, string, DateTime> callback);
        void UnsubscribeNews();
        void SubscribeFundamentalData(Instrument instrument);
        void UnsubscribeFundamentalData(Instrument instrument);
        void SubscribeHotlist(string name);
        void UnsubscribeHotlist(string name);
    }
}
