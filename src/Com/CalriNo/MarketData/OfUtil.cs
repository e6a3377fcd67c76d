using System;
using Com.CalriNo.TickUpDownVolume;

namespace Com.CalriNo.MarketData {
	internal static class OfUtil {
		/// <summary>
		/// Determines the percent of buying or selling ask vs. updated over total updated at next tick vs. prior tick.
		/// </summary>
		internal static double GetTrueAuctionAskUpdateCountPct<TPrice>(IOfPriceData iOfPriceData, double price, ISortedPrices<TPrice> parent) where TPrice : IOfPriceDataPair {
			IOfPriceDataPair next = parent.NextTick(price);
			IOfPriceDataPair prior = parent.PriorTick(price);
			long totalUpdates = iOfPriceData.UpdateCount(true) + iOfPriceData.UpdateCount(false);
			long floatingPositionBias; // how many more ask updates are there at the ask? bid updates at the bid?
			// Anything that is not ILevel1OfPriceData reads its neighbours' Level2 counts.
			if (iOfPriceData is ILevel1OfPriceData) {
				if (next == null) {
					floatingPositionBias = -iOfPriceData.UpdateCount(false);
				}
				else {
					floatingPositionBias = (next.Level1.UpdateCount(true) - iOfPriceData.UpdateCount(false));
					totalUpdates += next.Level1.UpdateCount(true);
				}
				if (prior == null) {
					floatingPositionBias += iOfPriceData.UpdateCount(true);
				}
				else {
					floatingPositionBias += (iOfPriceData.UpdateCount(true) - prior.Level1.UpdateCount(false));
					totalUpdates += prior.Level1.UpdateCount(false);
				}
			}
			else {
				if (next == null) {
					floatingPositionBias = -iOfPriceData.UpdateCount(false);
				}
				else {
					floatingPositionBias = (next.Level2.UpdateCount(true) - iOfPriceData.UpdateCount(false));
					totalUpdates += next.Level2.UpdateCount(true);
				}
				if (prior == null) {
					floatingPositionBias += iOfPriceData.UpdateCount(true);
				}
				else {
					floatingPositionBias += (iOfPriceData.UpdateCount(true) - prior.Level2.UpdateCount(false));
					totalUpdates += prior.Level2.UpdateCount(false);
				}
			}
			return VolumeUtil.GetDeltaBuySellPercent(floatingPositionBias, totalUpdates);
		}

		/// <summary>
		/// Get the optimistic value of the initial accepted depth (the max of ask or bid).
		/// OF skews this value due to the one-sided nature of auction. 
		/// </summary>
		internal static long GetUnsatisfiedCumInitialAcceptedDepth(ILevel1OfPriceData iLevel1OfPriceData, PriceData priceData, bool ask) {
			// With no priceData, the raw depth is returned. With no Level1 data, the result is 0.
			if (priceData == null) {
				if (iLevel1OfPriceData == null) return 0;
				return iLevel1OfPriceData.CumInitialAcceptedDepth(ask);
			}
			if (iLevel1OfPriceData == null) return 0;
			// Ask depth is reduced by up volume, and bid depth by down volume. Depth 10 against
			// volume 14 gives 0, not −4.
			if (ask) {
				// I don't understand why this needs a max 0, why it would ever be negative. Because the max tick volume used on bid-ask
				// is not either (a) the max tick volume seen on spread or (b) the correct pair of tick volumes. Because of this, under extreme
				// conditions, e.g. when the actual limits for ask-bid are only tick-sized, a single volume can be subtracted on the top up to
				// ask-bid -1 ticks, OR, (c) the maximum tick volume seen on up or down at the price level. (a) or (b) are the only two viable options
				// and are obviously preferable. An options to cull this would be to add a maximum tick volume seen for a pair at price to PriceData
				// in addition to DownMaxTickVolume and UpMaxTickVolume. A smaller improvement would be to check that the maximum tick volume seen at 
				// price wasn't overwritten on ask or bid by subsequent up or down pairs (e.g. take the minimum of 2 tick up volumes or bid, down.)
				// The little performance improvement this would provide, however, and the conceptual complexity it introduces for now (all my concept invovled),
				// suggests this may wait until another day.
				return Math.Max(0, iLevel1OfPriceData.CumInitialAcceptedDepth(true) - priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice));
			}
			return Math.Max(0, iLevel1OfPriceData.CumInitialAcceptedDepth(false) - priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice));
		}
	}
}
