/*
 * Grades buy volume against sell volume at price levels into marker flags. The constructor derives
 * three ratio thresholds from one maximum multiplier. UpdateMarkersFor chooses what to compare by
 * DeltaType: buy and sell at one price, buy here against sell one tick below, sell here against
 * buy one tick above, or a true auction delta against its balance. doUpdateMarkers clears the
 * affected sides, then flags the larger side Multiple, HighPositive or Positive and the other
 * Negative, by the highest ratio reached.
 */
using System;
using System.Collections.Concurrent;

using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Data;

using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard;
using Com.AuctionDashboard.Resources;



namespace Com.AuctionDashboard.Strategies
{
	class DeltaStrengthPriceMarkerStrategy : MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType>
	{
		/// <summary>
		/// Effective Multiple threshold; halved when DeltaType is TrueAuctionDeltas.
		/// </summary>
		private double max;
		/// <summary>
		/// Effective HighPositive threshold; for a multiplier of 3.0 this is 2.236, or 1.618 with
		/// TrueAuctionDeltas.
		/// </summary>
		private double high;

		internal double MaximumStrengthMultiplier	{ get; private set; }
		internal double HighPositiveMultiplier		{ get; private set; }
		internal double PositiveMultiplier			{ get; private set; }

		internal enum MeasuredDelta
		{
			AtPriceDeltas		= 0,
			AuctionDeltas		= 1,
			TrueAuctionDeltas	= 2
		}


		internal MeasuredDelta					DeltaType				{ get; private set; }
		internal AbsorbedVolumePolicy	AbsorbedVolumePolicy	{ get; private set; }


		internal DeltaStrengthPriceMarkerStrategy(double maximumStrengthMultiplier,
			MeasuredDelta deltaType, AbsorbedVolumePolicy absorbedVolumePolicy)
			: base (PriceMarkerStrategyType.DeltaStrength)
		{
			// At 1.0 or below, the HighPositive threshold would sit at or under 1.0.
			if (maximumStrengthMultiplier <= 1.0)
				throw new ArgumentOutOfRangeException("maximumStrengthMultiplier", maximumStrengthMultiplier, "DeltaStrengthPriceMarkerStrategy(): Multiplier must be > 1.0.");

			MaximumStrengthMultiplier	= maximumStrengthMultiplier;
			// Places HighPositive 61.8% of the way from 1.0 to the maximum, e.g. 3.0 gives
			// 2*0.618+1 = 2.236.
			HighPositiveMultiplier		= (maximumStrengthMultiplier - 1.0) * 0.618 + 1.0;
			PositiveMultiplier			= 1.118;

			DeltaType = deltaType;
			AbsorbedVolumePolicy = absorbedVolumePolicy;

			// For 3.0 with TrueAuctionDeltas, max = 1.5 and high = 2*0.5*0.618+1 = 1.618.
			max		=	deltaType == MeasuredDelta.TrueAuctionDeltas
						? MaximumStrengthMultiplier * 0.5
						: MaximumStrengthMultiplier;

			high	=	deltaType == MeasuredDelta.TrueAuctionDeltas
						? (maximumStrengthMultiplier - 1.0) * 0.5 * 0.618 + 1.0
						: HighPositiveMultiplier;
		}


		/// <summary>
		/// Acts only on levels whose parent bar exists with BarId &gt;= 0; other levels keep their
		/// flags.
		/// </summary>
		internal override void UpdateMarkersFor(PriceData target, TickType tickType)
		{
			if (target.Parent != null && target.Parent.BarId >= 0)
			{
				UpdateMarkersFor<BarData, PriceData>(target, tickType);
				return;
			}
		}

		internal void UpdateMarkersFor<TParent, TPrice>(PriceDataChild<TParent, TPrice> target, TickType tickType)
			where TParent: IAggregatingFilteredDeltaParent<TPrice>, ISortedPrices<TPrice>
			where TPrice: PriceDataChild<TParent, TPrice>
		{
			// None carries no side to grade, so nothing changes.
			if (tickType == TickType.None)
				return;

			// Delta and balance are graded on the same level's markers, with the delta treated as
			// the buy side.
			if (DeltaType == MeasuredDelta.TrueAuctionDeltas)
			{
				long trueAuctionDelta;
				long trueAuctionBalance;
				target.GetTrueAuctionDelta(AbsorbedVolumePolicy, out trueAuctionDelta, out trueAuctionBalance);
				doUpdateMarkers(trueAuctionDelta, target.Markers, TickType.Up, trueAuctionBalance, target.Markers);
				return;
			}	
			else if (DeltaType == MeasuredDelta.AuctionDeltas)
			{
				// Up grades buy here against sell at the prior tick; Down grades sell here against
				// buy at the next tick; Total runs both. Without a neighbouring level, only this
				// level's side is marked, Positive if it has volume.
				if (tickType == TickType.Up || tickType == TickType.Total)
				{
					TParent parent = target.Parent;
					TPrice priorTick = (TPrice)parent.PriorTick(target.Price);
					if (priorTick == null)
						doUpdateMarkers(target.GetOfVolume(TickType.Up, AbsorbedVolumePolicy), target.Markers, TickType.Up);
					else
						doUpdateMarkers(target.GetOfVolume(TickType.Up, AbsorbedVolumePolicy), target.Markers, TickType.Up, priorTick.GetOfVolume(TickType.Down, AbsorbedVolumePolicy), priorTick.Markers);
				}
					if (tickType == TickType.Down || tickType == TickType.Total)
					{
						TPrice nextTick = (TPrice)target.Parent.NextTick(target.Price);
						if (nextTick == null)
							doUpdateMarkers(target.GetOfVolume(TickType.Down, AbsorbedVolumePolicy), target.Markers, TickType.Down);
						else
							doUpdateMarkers(target.GetOfVolume(TickType.Down, AbsorbedVolumePolicy), target.Markers, TickType.Down, nextTick.GetOfVolume(TickType.Up, AbsorbedVolumePolicy), nextTick.Markers);
					}
				return;
			}
			else if (DeltaType == MeasuredDelta.AtPriceDeltas)
				doUpdateMarkers(target.GetOfVolume(TickType.Up, AbsorbedVolumePolicy), target.Markers, TickType.Up, target.GetOfVolume(TickType.Down, AbsorbedVolumePolicy), target.Markers);
		}

		/// <summary>
		/// Clears one side of one level and sets Positive on it if volume &gt; 0; no ratio is
		/// taken.
		/// </summary>
		private void doUpdateMarkers(long targetVolume, PriceMarkers targetMarkers, TickType tickType)
		{
			if (tickType == TickType.Down)
			{
				clearSellMarkers(targetMarkers);
				if (targetVolume > 0)
					targetMarkers.AddAllFlags(PriceMarker.PositiveSell);
			}
			else
			{
				clearBuyMarkers(targetMarkers);
				if (targetVolume > 0)
					targetMarkers.AddAllFlags(PriceMarker.PositiveBuy);
			}
		}

		/// <summary>
		/// Clears the target's graded side and the opposite side on the opposing level first, so no
		/// earlier grade survives a new one. In AtPriceDeltas both markers are the same object, so
		/// this clears both sides of one level.
		/// </summary>
		private void doUpdateMarkers(long targetVolume, PriceMarkers targetMarkers, TickType tickType,
			long opposingVolume, PriceMarkers opposingMarkers)
		{
			if (tickType == TickType.Down)
			{
				clearSellMarkers(targetMarkers);
				clearBuyMarkers(opposingMarkers);
			}
			else
			{
				clearBuyMarkers(targetMarkers);
				clearSellMarkers(opposingMarkers);
			}

			// With no volume on either side, both stay cleared.
			if (targetVolume == 0 && opposingVolume == 0)
				return;

			// With max 3, high 2.236, positive 1.118 and opposing 100: target 300 is Multiple, 250
			// HighPositive, 120 Positive, 110 falls through. A zero opposing volume makes any
			// positive target Multiple.
			if (targetVolume >= max * opposingVolume)
			{
				if (tickType == TickType.Down)
				{
					targetMarkers.AddAllFlags(PriceMarker.MultipleSell);
					opposingMarkers.AddAllFlags(PriceMarker.NegativeBuy);
				}
				else
				{
					targetMarkers.AddAllFlags(PriceMarker.MultipleBuy);
					opposingMarkers.AddAllFlags(PriceMarker.NegativeSell);
				}
			}
			else if (targetVolume >= high * opposingVolume)
			{
				if (tickType == TickType.Down)
				{
					targetMarkers.AddAllFlags(PriceMarker.HighPositiveSell);
					opposingMarkers.AddAllFlags(PriceMarker.NegativeBuy);
				}
				else
				{
					targetMarkers.AddAllFlags(PriceMarker.HighPositiveBuy);
					opposingMarkers.AddAllFlags(PriceMarker.NegativeSell);
				}
			}
			else if (targetVolume >= PositiveMultiplier * opposingVolume)
			{
				if (tickType == TickType.Down)
				{
					targetMarkers.AddAllFlags(PriceMarker.PositiveSell);
					opposingMarkers.AddAllFlags(PriceMarker.NegativeBuy);
				}
				else
				{
					targetMarkers.AddAllFlags(PriceMarker.PositiveBuy);
					opposingMarkers.AddAllFlags(PriceMarker.NegativeSell);
				}
			}
			else if (opposingVolume >= max * targetVolume)
			{
				if (tickType == TickType.Down)
				{
					targetMarkers.AddAllFlags(PriceMarker.NegativeSell);
					opposingMarkers.AddAllFlags(PriceMarker.MultipleBuy);
				}
				else
				{
					targetMarkers.AddAllFlags(PriceMarker.NegativeBuy);
					opposingMarkers.AddAllFlags(PriceMarker.MultipleSell);
				}
			}
			else if (opposingVolume >= high * targetVolume)
			{
				if (tickType == TickType.Down)
				{
					targetMarkers.AddAllFlags(PriceMarker.NegativeSell);
					opposingMarkers.AddAllFlags(PriceMarker.HighPositiveBuy);
				}
				else
				{
					targetMarkers.AddAllFlags(PriceMarker.NegativeBuy);
					opposingMarkers.AddAllFlags(PriceMarker.HighPositiveSell);
				}
			}
			else if (opposingVolume >= PositiveMultiplier * targetVolume)
			{
				if (tickType == TickType.Down)
				{
					targetMarkers.AddAllFlags(PriceMarker.NegativeSell);
					opposingMarkers.AddAllFlags(PriceMarker.PositiveBuy);
				}
				else
				{
					targetMarkers.AddAllFlags(PriceMarker.NegativeBuy);
					opposingMarkers.AddAllFlags(PriceMarker.PositiveSell);
				}
			}
			else
			{
				// Within 1.118x either way, each side with volume gets Positive and neither gets
				// Negative.
				if (tickType == TickType.Down)
				{
					if (targetVolume > 0)
						targetMarkers.AddAllFlags(PriceMarker.PositiveSell);
					if (opposingVolume > 0)
						opposingMarkers.AddAllFlags(PriceMarker.PositiveBuy);
				}
				else
				{
					if (targetVolume > 0)
						targetMarkers.AddAllFlags(PriceMarker.PositiveBuy);
					if (opposingVolume > 0)
						opposingMarkers.AddAllFlags(PriceMarker.PositiveSell);
				}
			}
		}


		/// <summary>
		/// Removes all eight buy and sell grades; flags outside those sets are kept.
		/// </summary>
		internal override void ClearMarkersFor(PriceData target)
		{
			clearSellMarkers(target.Markers);
			clearBuyMarkers(target.Markers);
		}


		/// <summary>
		/// Takes PriceDataBase, so callers holding values other than PriceData, such as an IA row's
		/// CumVolume, can clear them.
		/// </summary>
		internal void ClearMarkers(PriceDataBase target)
		{
			clearSellMarkers(target.Markers);
			clearBuyMarkers(target.Markers);
		}

		private void clearSellMarkers(PriceMarkers markers)
		{
			markers.RemoveAllFlags(PriceMarker.NegativeSell		|
									PriceMarker.PositiveSell	|
									PriceMarker.HighPositiveSell|
									PriceMarker.MultipleSell);
		}

		private void clearBuyMarkers(PriceMarkers markers)
		{
			markers.RemoveAllFlags(PriceMarker.NegativeBuy		|
									PriceMarker.PositiveBuy		|
									PriceMarker.HighPositiveBuy	|
									PriceMarker.MultipleBuy);
		}
	}
}
