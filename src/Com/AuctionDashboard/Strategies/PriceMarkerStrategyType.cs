/*
 * Fixed set of price marker strategy kinds as singletons; the private constructor allows no
 * others, so each kind is its instance's reference.
 */
using Com.CalriNo.TickUpDownVolume;


namespace Com.AuctionDashboard.Strategies
{
	class PriceMarkerStrategyType : IPriceMarkerStrategyType
	{
		private PriceMarkerStrategyType() {}
	
		internal static readonly PriceMarkerStrategyType DeltaStrength		= new PriceMarkerStrategyType();
		internal static readonly PriceMarkerStrategyType AboveAvPlusD	= new PriceMarkerStrategyType();
		internal static readonly PriceMarkerStrategyType MvpPercent			= new PriceMarkerStrategyType();
		internal static readonly PriceMarkerStrategyType ExhaustedAuction	= new PriceMarkerStrategyType();
	}
}
