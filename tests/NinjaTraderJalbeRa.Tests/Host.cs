using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.NinjaScript.Adapters;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NinjaTraderJalbeRa.Tests {
    /// <summary>
    /// Joins the adapter as the host does, on a server data folder that the test writes.
    /// </summary>
    internal class Host : IDisposable {
        /// <summary>
        /// A fresh random folder per Host keeps each test's server files separate.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "tpr-" + Path.GetRandomFileName());
        public readonly LPOpenConnectOptions Options = new LPOpenConnectOptions();
        public readonly LPOpenConnect Adapter;
        public readonly Connection Connection;
        private readonly List<string> m_events = new List<string>();

        public Host() {
            Directory.CreateDirectory(Folder);
            // The adapter reads its server data from the folder named by this variable. The
            // variable belongs to the whole process, which is why parallel test runs are turned
            // off for the assembly.
            Environment.SetEnvironmentVariable("TPR_SERVER_DATA", Folder);
            // The single user line holds the name and password that Connect sends by default.
            Write("users.txt", "demo-user;its-password");
            Write("info.txt", "JalbeRa test server", "second line");
            Adapter = (LPOpenConnect)Activator.CreateInstance(Options.AdapterClassType);
            Connection = new Connection(Options);
            // Each status becomes an event string, and its error code and message are appended
            // only when the error is not NoError.
            Connection.StatusChanged += (status, error, message) => Add("status " + status + (error == ErrorCode.NoError ? "" : " " + error + " " + message));
            Connection.Logged += text => Add("log " + text);
        }
        /// <summary>
        /// Callbacks may add events from other threads, so the list is copied under the lock and
        /// callers get a snapshot.
        /// </summary>
        public List<string> Events {
            get {
                lock (m_events) {
                    return m_events.ToList();
                }
            }
        }
        public void Add(string text) {
            lock (m_events) {
                m_events.Add(text);
            }
        }
        /// <summary>
        /// Overwrites the whole file and returns the Host so that writes can be chained.
        /// </summary>
        public Host Write(string file, params string[] lines) {
            File.WriteAllLines(Path.Combine(Folder, file), lines);
            return this;
        }
        public void Append(string file, params string[] lines) {
            File.AppendAllLines(Path.Combine(Folder, file), lines);
        }
        public void Connect(string password = "its-password") {
            Options.UserName = "demo-user";
            Options.Password = password;
            Adapter.Connect(Connection);
        }
        public static Instrument Instrument(InstrumentType type, Exchange exchange, string name) {
            // The master instrument takes the first word of the name, so "FDAX DEC26" gets master
            // name "FDAX".
            return new Instrument { FullName = name, Exchange = exchange, MasterInstrument = new MasterInstrument { Name = name.Split(' ')[0], InstrumentType = type } };
        }
        /// <summary>
        /// Polls every 50 ms until the condition holds or the time runs out, then returns one last
        /// check so that a late success still counts.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 10) {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end) {
                Thread.Sleep(50);
            }
            return condition();
        }
        /// <summary>
        /// Disconnects before deleting the folder; the folder may have been moved away by a test.
        /// </summary>
        public void Dispose() {
            Adapter.Disconnect();
            if (Directory.Exists(Folder)) {
                Directory.Delete(Folder, true);
            }
        }
    }
}
