/*
 * Marks delta strength on the CumVolume of each IA row by delegating to an inner
 * DeltaStrengthPriceMarkerStrategy built from the current settings. On a relevant strategies,
 * deltas or IA settings change it rebuilds that strategy under MarketDataTreeLock. It clears every
 * row with the old strategy before marking them all again with the new one. Dispose detaches the
 * three handlers and drops the inner strategy and the indicator.
 */
using System.Collections.Concurrent;

using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Data;

using Com.CalriNo.MarketData;
using Com.AuctionDashboard;
using Com.AuctionDashboard.Strategies;
using Com.CalriNo.TickUpDownVolume;


namespace Com.AuctionDashboard.Strategies
{
	class IaRowStrengthMarkerStrategy : MarkerStrategy<PriceMarkers, MarketDataManager.IaRow, IPriceMarkerStrategyType>
	{
		/// <summary>
		/// Replaced on every rebuild; null only after Dispose.
		/// </summary>
		private DeltaStrengthPriceMarkerStrategy stickyStrategy;
		private NinjaTrader.Indicator.AuctionDashboard Ad;

		/// <summary>
		/// Read through Ad on every access, so these throw once Dispose has set Ad to null.
		/// </summary>
		private MarketDataManager	MarketDataManager { get { return Ad.AdMarketData.MarketDataManager; } }
		private AdSettings			AdProps { get { return Ad.AdProps; } }

		internal IaRowStrengthMarkerStrategy(NinjaTrader.Indicator.AuctionDashboard ad)
			: base (PriceMarkerStrategyType.DeltaStrength)
		{
			Ad = ad;
			changeDelegateStrategies();
			Ad.AdEvents.StrategiesEvent += handleStrategiesEvent;
			Ad.AdEvents.DeltasEvent += handleDeltasEvent;
			Ad.AdEvents.AvEvent += handleAvEvent;
		}

		public override void Dispose()
		{
			base.Dispose();
			Ad.AdEvents.StrategiesEvent -= handleStrategiesEvent;
			Ad.AdEvents.DeltasEvent -= handleDeltasEvent;
			Ad.AdEvents.AvEvent -= handleAvEvent;
			if (stickyStrategy != null)
			{
				stickyStrategy.Dispose();
				stickyStrategy = null;
			}
			Ad = null;
		}

		private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
		{
			if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
				changeDelegateStrategies();
		}

		private void handleDeltasEvent(object sender, AdDeltasEventArgs e)
		{
			if (e.State == AdDeltasEventArgsState.DeltasSettingsChanged || e.State == AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged)
				changeDelegateStrategies();
		}

		private void handleAvEvent(object sender, AdAvEventArgs e)
		{
			if (e.State == AdAvEventArgsState.IaSettingsChanged)
				changeDelegateStrategies();
		}
		
		/// <summary>
		/// The lock keeps the row set still while the old grades are cleared and new ones applied;
		/// rows are cleared only when an earlier strategy exists.
		/// </summary>
		private void changeDelegateStrategies()
		{
			lock (Ad.AdMarketData.MarketDataTreeLock)
			{
				if (stickyStrategy != null)
				{
					foreach (var child in MarketDataManager.UnlimitedIa)
						ClearMarkersFor(child);
				}

				// WeightDeltaScale takes precedence and selects TrueAuctionDeltas; otherwise
				// UseAuctionDeltas picks AuctionDeltas, else AtPriceDeltas. A DeltaScale of 1.0 or
				// below makes the constructor throw.
				this.stickyStrategy =
					new DeltaStrengthPriceMarkerStrategy
							(AdProps.Deltas.DeltaScale,
							(AdProps.Deltas.WeightDeltaScale ? DeltaStrengthPriceMarkerStrategy.MeasuredDelta.TrueAuctionDeltas :
								AdProps.Deltas.UseAuctionDeltas ? DeltaStrengthPriceMarkerStrategy.MeasuredDelta.AuctionDeltas :
								DeltaStrengthPriceMarkerStrategy.MeasuredDelta.AtPriceDeltas),
							AdProps.Deltas.WeightDeltaScale ? AdProps.Deltas.TrueAuctionDeltaVolumePolicy :
								AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy :
									AbsorbedVolumePolicy.None);
	
				// Total grades both directions for every row.
				foreach (var child in MarketDataManager.UnlimitedIa)
					UpdateMarkersFor(child, TickType.Total);
			}
		}

		internal override void UpdateMarkersFor(MarketDataManager.IaRow target, TickType tickType)
		{
			stickyStrategy.UpdateMarkersFor(target.CumVolume, tickType);
		}

		internal override void ClearMarkersFor(MarketDataManager.IaRow target)
		{
			stickyStrategy.ClearMarkers(target.CumVolume);
		}
	}
}
