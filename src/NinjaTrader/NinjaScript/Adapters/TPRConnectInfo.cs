/*
 * Holds mutable connection state: a status enum, an error code, the status a user requested, the
 * last ping time and a few tuning values.
 */
using System;

namespace NinjaTrader.NinjaScript.Adapters
{
    internal class TPRConnectInfo
    {
		#region Eumeratoren
		public enum TPRConnectionStatus
		{
			Disconnected,
			Disconnecting,
			ConnectionLost,
			Connected,
			Connecting,
			ConnectedOnBackup,
		}

		public enum TPRError
		{
			NoError,
			SymbolsToPushFeedError,
		}
		#endregion

		#region Properties
		public TPRError nError { get; set; }
		public TPRConnectionStatus nConnectionStatus { get; set; }
		/// <summary>
		/// Uses the same enum as nConnectionStatus, but is a separate property, so the two can hold
		/// different states.
		/// </summary>
		public TPRConnectionStatus ConnectionStatusBenutzerAktion { get; set; }
		public DateTime LastTPRPingTime { get; set; }
        public int ConnectCounter = 0;
		/// <summary>
		/// The default is 15000, and SecDiff below evaluates to 180.
		/// </summary>
		public int CheckInterval = 15000;
		public int SecDiff = 3 * 60;
		#endregion
	}
}
