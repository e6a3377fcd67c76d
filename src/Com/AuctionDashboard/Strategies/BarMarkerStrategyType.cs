/*
 * Fixed set of bar marker strategy kinds; the private constructor allows no others, so kinds are
 * told apart by reference.
 */
using Com.CalriNo.TickUpDownVolume;


namespace Com.AuctionDashboard.Strategies
{
	class BarMarkerStrategyType : IBarMarkerStrategyType
	{
		private BarMarkerStrategyType() {}
	
		internal static readonly BarMarkerStrategyType LiftedLoweredAuction = new BarMarkerStrategyType();
		internal static readonly BarMarkerStrategyType AboveAv = new BarMarkerStrategyType();
		internal static readonly BarMarkerStrategyType TrueAuctionDelta = new BarMarkerStrategyType();
	}
}
