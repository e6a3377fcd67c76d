using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

namespace Com.AuctionDashboard {
	/// <summary>
	/// Used inside the AdHost only
	/// </summary>
    interface IAdIsThreadSafe {
		/// <summary>
		/// Implementers receive a single flag saying whether the dashboard is thread-safe.
		/// </summary>
		void AdIsThreadSafe(bool adIsThreadSafe);
    }   // End of interface IAdIsThreadSafe


}   // End of nameSpace Com.AuctionDashboard
