/*
 * Flags a price level as momentum up, momentum down or exhausted. UpdateMarkersFor calls
 * CheckMomentumDelta, which first screens the level's total volume against the bar's average tick
 * volume and then compares its signed auction delta ratio with ImbalanceThreshold. The result sets
 * or clears the two momentum flags, and a separate volume test sets the exhausted flag.
 */
using System;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;

namespace Com.AuctionDashboard.Strategies {
	
	////////////////////////////////////////////////////////////////////////////////
	internal class AdMomentumDeltaStrategy : MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType> {
		////////////////////////////////////////////////////////////////////////////////
		internal AdMomentumDeltaStrategy(AbsorbedVolumePolicy volumePolicy, double imbalanceThreshold, double volumeThreshold) : base(PriceMarkerStrategyType.MomentumDelta) {
			// The signed ratio is tested against plus and minus this threshold, so it must lie
			// strictly between one half and one.
			if (imbalanceThreshold < .5001 || imbalanceThreshold > .9999) {
				throw new ArgumentOutOfRangeException("imbalanceThreshold", imbalanceThreshold, "ImbalanceThreshold must be >= .5001 <= .9999.");
			}
			// VolumeThreshold is a multiple of the bar's average tick volume, from 0 to 10 times
			// that average; at 0 no positive ratio is below it, so the screen never stops a
			// signal.
			if (volumeThreshold < 0 || volumeThreshold > 10) {
				throw new ArgumentOutOfRangeException("volumeThreshold", volumeThreshold, "VolumeThreshold must be >= 0 <= 10.");
			}
			this.VolumePolicy = volumePolicy;
			this.ImbalanceThreshold = imbalanceThreshold;
			this.VolumeThreshold = volumeThreshold;
		}
		internal AbsorbedVolumePolicy VolumePolicy { get; private set; }
		internal double ImbalanceThreshold { get; private set; }
		internal double VolumeThreshold { get; private set; }
		////////////////////////////////////////////////////////////////////////////////
		internal void CheckMomentumDelta(PriceData priceData, out bool isDeltaUp, out bool isDeltaDown) {
			// Averages are looked up through the bar's owner, so without a bar and its owner
			// neither direction is reported.
			if (priceData.Parent != null && priceData.Parent.Parent != null) {
				////////////////////////////////////////////////////////////////////////////////
				//
				// VolThreshold
				// if an average is provided, see if the volume of the bar is greather than or equal to the best volume measure's average volume, times the threshold

				long averageTickVolumeTotal = 0;
				long averageTradeVolumeTotal;
				long averageTradeUpDownVolumeTotal;
				priceData.Parent.Parent.GetRawAveragesAtBar(priceData.Parent, out averageTickVolumeTotal, out averageTradeVolumeTotal, out averageTradeUpDownVolumeTotal);
				// Example: a total of 400 against an average of 1000 gives 0.4, and with
				// VolumeThreshold 0.5 no signal is reported. A zero average yields 0.
				double atBarVolAvgPct = averageTickVolumeTotal > 0
					? (double)priceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) / averageTickVolumeTotal
					: 0
					;
				// A ratio of exactly 0, from a zero average or zero volume, skips the screen
				// instead of suppressing the signal.
				if (atBarVolAvgPct > 0 && atBarVolAvgPct < this.VolumeThreshold) {
					isDeltaUp = false;
					isDeltaDown = false;
					return;
				}
				// else, do not test the threshold

				long sumUp;
				long sumDown;
				// The auction delta call also fills sumUp and sumDown under VolumePolicy, and
				// their total is the denominator.
				double deltaOverSum = VolumeUtil.GetDeltaBuySellPercent(priceData.GetTrueAuctionDelta(this.VolumePolicy, out sumUp, out sumDown), sumUp + sumDown);
				// Both flags can never be true at once, because the threshold is above 0.5.
				isDeltaUp = deltaOverSum >= this.ImbalanceThreshold;
				isDeltaDown = deltaOverSum <= -this.ImbalanceThreshold;
			}
			else {
				isDeltaUp = false;
				isDeltaDown = false;
			}
		}
		/// <summary>
		/// A tickType of None, a missing bar or owner, or a bar DataType that compares above Trade
		/// leaves the markers untouched.
		/// </summary>
		internal override void UpdateMarkersFor(PriceData iMarkableTarget, TickType tickType) {
			////////////////////////////////////////////////////////////////////////////////
			//
			// update the markers

			if (tickType != TickType.None) {
				////////////////////////////////////////////////////////////////////////////////
				//
				// if we don't have any markers, we don't have anything to update
				if (iMarkableTarget.Parent != null && iMarkableTarget.Parent.DataType <= TickType.Trade && iMarkableTarget.Parent.Parent != null) {
					////////////////////////////////////////////////////////////////////////////////
					//
					// delta
					////////////////////////////////////////////////////////////////////////////////
					////////////////////////////////////////////////////////////////////////////////

					bool isDeltaUp;
					bool isDeltaDown;
					this.CheckMomentumDelta(iMarkableTarget, out isDeltaUp, out isDeltaDown);

					// Setting one momentum flag removes the other, and both are cleared when no
					// direction is reported.
					if (isDeltaUp) {
						if (!iMarkableTarget.Markers.HasAllFlags(PriceMarker.MomentumDeltaUp)) {
							iMarkableTarget.Markers.AddAllFlags(PriceMarker.MomentumDeltaUp);
						}
						iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.MomentumDeltaDown);
					}
					else {
						iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.MomentumDeltaUp);
						if (isDeltaDown) {
							if (!iMarkableTarget.Markers.HasAllFlags(PriceMarker.MomentumDeltaDown)) {
								iMarkableTarget.Markers.AddAllFlags(PriceMarker.MomentumDeltaDown);
							}
						}
						else {
							iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.MomentumDeltaDown);
						}
					}
					// The level is exhausted when its volume net of absorbed contracts is at most
					// twice the first tick's volume, or at most 2 without a first tick. Example:
					// with a first tick of 5, a net volume of 10 marks it and 11 clears it.
					if (iMarkableTarget.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice) <= (iMarkableTarget.FirstTick == null ? 2 : iMarkableTarget.FirstTick.Volume * 2)) {
						if (!iMarkableTarget.Markers.HasAllFlags(PriceMarker.ExhaustedAuction)) {
							iMarkableTarget.Markers.AddAllFlags(PriceMarker.ExhaustedAuction);
						}
						// else, all of the flags have already been added
					}
					else {
						iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.ExhaustedAuction);
					}
				}
				// else, no markers
			}
			// else, no update notice
		}
		internal override void ClearMarkersFor(PriceData iMarkableTarget) {
			iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.MomentumDeltaUp | PriceMarker.MomentumDeltaDown | PriceMarker.ExhaustedAuction);
		}
	}
}
