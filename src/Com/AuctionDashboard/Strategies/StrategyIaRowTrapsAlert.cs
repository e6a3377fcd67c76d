using System;
using System.Windows.Forms;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using Com.CalriNo.MarketData;
using static Com.CalriNo.MarketData.MarketDataManager;
using Com.CalriNo.TickUpDownVolume;

namespace Com.AuctionDashboard.Strategies
{
	#region Strategy that alerts on IA row traps (high delta as compared to volume traded inside the row and volume traded at the row).

	internal class IaRowTrappedStrategy : IDisposable, ITrappedStrategy
	{
		private NinjaTrader.Indicator.AuctionDashboard Ad {get; set;}
		private Object MarketDataTreeLock {get {return Ad.AdMarketData.MarketDataTreeLock;}}
		private SessionData SessionData {get {return Ad.AdMarketData.SessionData;}}
		private AdSettings AdProps {get {return Ad.AdProps;}}

		// Strategy settings.
		// Cache the settings and update them only on certain events.
		private long minSessionVolumeForTraps;

		/// <summary>
		/// Latches true once session volume reaches the minimum, so later calls skip the volume
		/// test. Only the MinSessionVolumeForTraps setter clears it.
		/// </summary>
		private bool canMark;
		/// <summary>
		/// -1 is the "cannot mark" sentinel; IsTrapped treats any negative level as disabled.
		/// </summary>
		private long deltaAlertLevel = -1;		// -1 if can't mark, else value.
		private long insideVolumeAlertLevel = -1;		// -1 if can't mark, else value.

		private int strategiesIaHighDeltaDelta;
		private int strategiesIaHighDeltaSampleIterations;
		private int strategiesIaHighDeltaVolumeBase;
		private long strategiesIaHighDeltaVolumeFixedValue;
		private double strategiesIaHighDeltaVolumeScaler;
		private double strategiesIaHighDeltaInsideVolumeScaler;

		private double strategiesPriceAbsorptionPercent;
		private double strategiesPriceAbsorptionMarkerVolumePercent;
		private double strategiesIaCumVolumePriceAbsorptionMarkerPercent;

		/// <summary>
		/// This is the session volume threshold used until MinSessionVolumeForTraps is set.
		/// </summary>
		internal static readonly long DefaultMinSessionVolumeForTraps = 500;

		#region Basic methods.

		internal IaRowTrappedStrategy(NinjaTrader.Indicator.AuctionDashboard ad)
		{
			// Save the reference to the main class.
			Ad = ad;

			// Initialize various things.
			minSessionVolumeForTraps = DefaultMinSessionVolumeForTraps;
			cacheIaHighDeltaSettings();
			cacheStategiesSettings();

			Ad.AdEvents.StrategiesEvent += handleStrategiesEvent;
		}

		public void Dispose()
		{
			Ad.AdEvents.StrategiesEvent -= handleStrategiesEvent;
		}

		// Handles events.
		private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
		{
			// Only these two states recache settings; every other strategies event is ignored.
			if (e.State == AdStrategiesEventArgsState.IaHighDeltaSettingsChanged)
				cacheIaHighDeltaSettings();
			else if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
				cacheStategiesSettings();
		}

		// Cache the IA High Delta settings.
		private void cacheIaHighDeltaSettings()
		{
			// Settings are copied under the tree lock so code holding that lock sees one
			// consistent set.
			lock(Ad.AdMarketData.MarketDataTreeLock)
			{
				strategiesIaHighDeltaDelta = AdProps.Strategies.IaHighDeltaDelta;
				strategiesIaHighDeltaSampleIterations = AdProps.Strategies.IaHighDeltaSampleIterations;

				strategiesIaHighDeltaVolumeBase = AdProps.Strategies.IaHighDeltaVolumeBase;
				strategiesIaHighDeltaVolumeFixedValue = AdProps.Strategies.IaHighDeltaVolumeFixedValue;
				strategiesIaHighDeltaVolumeScaler = AdProps.Strategies.IaHighDeltaVolumeScaler;
				strategiesIaHighDeltaInsideVolumeScaler = AdProps.Strategies.IaHighDeltaInsideVolumeScaler;
			}
		}

		// Caches strategies setttings.
		private void cacheStategiesSettings()
		{
			lock (Ad.AdMarketData.MarketDataTreeLock)
			{
				// For the current session only.
				strategiesPriceAbsorptionPercent = AdProps.Strategies.PriceAbsorptionMarkerPercent;					// Percentage of absorption
				strategiesPriceAbsorptionMarkerVolumePercent = AdProps.Strategies.PriceAbsorptionMarkerVolumePercent;	// Percentage of volume to qualify

				// For the IA Row Absorption alert.
				strategiesIaCumVolumePriceAbsorptionMarkerPercent = AdProps.Strategies.IaCumVolumePriceAbsorptionMarkerPercent;
			}
		}

		// Sets the minimum session volume before traps.
		// Resets canMark so that we will recheck traps once session volume increases.
		internal long MinSessionVolumeForTraps
		{
			set
			{
				lock (Ad.AdMarketData.MarketDataTreeLock)
				{
					minSessionVolumeForTraps = value;
					// Clearing canMark makes the next threshold computation apply the new minimum
					// volume again.
					canMark = false;
				}
			}
		}

		#endregion

		#region Computational methods.

		// Returns true if this row was trapped.
		// If true, then deltaAlertLevel contains the value that serves as an alert level.
		public bool IsTrapped(IaRow row, bool ask,
			out long deltaAlertLevel, out long deltaVolume,
			out long insideVolumeAlertLevel, out long insideVolume)
		{
			// Try to compute thresholds.
			setCurrentTrapMinVolumeLevels();

			// Can't mark?
			if (this.deltaAlertLevel < 0)
			{
				// While thresholds are disabled, all four outputs are -1 and no row is trapped.
				deltaAlertLevel = -1;
				deltaVolume = -1;
				insideVolumeAlertLevel = -1;
				insideVolume = -1;
				return false;
			}

			// Good to check.
			deltaAlertLevel = this.deltaAlertLevel;
			insideVolumeAlertLevel = this.insideVolumeAlertLevel;

			// Obtain delta and inside volume
			deltaVolume = getTrapsDelta(row, ask);
			insideVolume = getTrapsVolume(row, ask);

			// Compare deltas first.  Then compare volumes.
			return deltaVolume >= deltaAlertLevel && insideVolume >= insideVolumeAlertLevel;
		}

		// Returns the volume to check for traps.
		internal long getTrapsDelta(IaRow row, bool ask)
		{
			// A Delta setting of 1 selects accepted delta, 2 strict delta, and any other value
			// plain delta. With SampleIterations 1 only the current row counts; any other value
			// adds the cached sample.
			if (strategiesIaHighDeltaDelta == 1)
				return strategiesIaHighDeltaSampleIterations == 1 ?
					row.AcceptedDelta(ask) :
					row.AcceptedDelta(ask) + row.AcceptedDeltaCached(ask).Delta;
			else if (strategiesIaHighDeltaDelta == 2)
				return strategiesIaHighDeltaSampleIterations == 1 ?
					row.StrictDelta(ask) :
					row.StrictDelta(ask) + row.StrictDeltaCached(ask).Delta;
			else
				return strategiesIaHighDeltaSampleIterations == 1 ?
					row.Delta(ask) :
					row.Delta(ask) + row.DeltaCached(ask).Delta;
		}

		// Returns the volume to check for traps.
		internal long getTrapsVolume(IaRow row, bool ask)
		{
			// Uses the opposite side's inside volume (ask uses down ticks, bid uses up ticks). The
			// cached volume comes from the same delta kind as getTrapsDelta, so delta and volume
			// describe the same sample.
			if (strategiesIaHighDeltaDelta == 1)
				return strategiesIaHighDeltaSampleIterations == 1 ?
					row.InsideVolume.GetOfVolume(ask ? TickType.Down : TickType.Up, AbsorbedVolumePolicy.None) :
					row.InsideVolume.GetOfVolume(ask ? TickType.Down : TickType.Up, AbsorbedVolumePolicy.None) + row.AcceptedDeltaCached(ask).Volume;
			else if (strategiesIaHighDeltaDelta == 2)
				return strategiesIaHighDeltaSampleIterations == 1 ?
					row.InsideVolume.GetOfVolume(ask ? TickType.Down : TickType.Up, AbsorbedVolumePolicy.None) :
					row.InsideVolume.GetOfVolume(ask ? TickType.Down : TickType.Up, AbsorbedVolumePolicy.None) + row.StrictDeltaCached(ask).Volume;
			else
				return strategiesIaHighDeltaSampleIterations == 1 ?
					row.InsideVolume.GetOfVolume(ask ? TickType.Down : TickType.Up, AbsorbedVolumePolicy.None) :
					row.InsideVolume.GetOfVolume(ask ? TickType.Down : TickType.Up, AbsorbedVolumePolicy.None) + row.DeltaCached(ask).Volume;
		}

		// Returns current trap threshold for given parameters.
		internal long GetCurrentTrapMinVolumeLevels(out long insideVolumeAlertLevel)
		{
			// Both levels are read under the lock so the returned pair comes from one computation.
			lock (Ad.AdMarketData.MarketDataTreeLock)
			{
				insideVolumeAlertLevel = this.insideVolumeAlertLevel;
				return deltaAlertLevel;
			}
		}

		// Sets the deltaAlertLevel to current threshold.
		private void setCurrentTrapMinVolumeLevels()
		{
			// Base 0 uses the session's ApvPlusAad, gated by minimum session volume. Base 1 uses
			// the ladder average, base 2 the fixed value, and any other base disables. A
			// non-positive base disables both levels. Bases 0 and 1 are scaled by the volume
			// scaler, while the fixed value is used as is. The inside level is the final delta
			// level times the inside scaler, e.g. 700 × 1.5 = 1050, then 1050 × 0.8 = 840.
			if (strategiesIaHighDeltaVolumeBase == 0)
			{
				// Let's not check as long as session volume is sufficiently high to trigger traps.
				if (!canMark && SessionData.SessionBar.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) < minSessionVolumeForTraps)
				{
					deltaAlertLevel = -1;
					insideVolumeAlertLevel = -1;
					return;
				}
				else
					canMark = true;

				// Compute raw volume.
				deltaAlertLevel = SessionAverageCache.ComputeRawAvPlusAad(SessionData);
			}
			else if (strategiesIaHighDeltaVolumeBase == 1)
				deltaAlertLevel = Ad.AdMarketData.LiiPriceLadder.GetAverageVolume(true, true);
			else if (strategiesIaHighDeltaVolumeBase == 2)
				deltaAlertLevel = strategiesIaHighDeltaVolumeFixedValue;
			else
				deltaAlertLevel = -1;		// Indicator error.

			// Sanity check.  Disable if -1 or 0.  Can be equal to 0 when no LII trader was selected.
			if (deltaAlertLevel <= 0)
			{
				deltaAlertLevel = -1;
				insideVolumeAlertLevel = -1;
				return;
			}

			// Compute deltaAlertLevel.
			if (strategiesIaHighDeltaVolumeBase != 2)
				deltaAlertLevel = (long) Math.Round(deltaAlertLevel * strategiesIaHighDeltaVolumeScaler);

			// Compute insideVolumeAlertLevel
			insideVolumeAlertLevel = (long) Math.Round(deltaAlertLevel * strategiesIaHighDeltaInsideVolumeScaler);
		}

		// Checks the passed priceData or row for absorption.
		// Either the ask or the bid price data should have been passed and checkAsk should be set accordingly.
		// To check against an IA Row, call CheckIaRowAbsorptionLevel, passing CumVolume for priceData.
		internal bool CheckPriceDataAbsorptionLevel(PriceData priceData, bool checkAsk, double apv)
		{
			// A null price data never counts as absorbed.
			if (priceData == null)
				return false;

			if (checkAsk)		// Setup check.
			{
				// With no up-tick volume, any absorbed offer counts, which also avoids a zero
				// divisor. Otherwise up-tick volume must reach apv × the volume percent and the
				// absorbed ratio the absorption percent. E.g. apv 1000 at 0.2 needs 200; 250
				// traded with 100 absorbed gives 0.4.
				return priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) == 0 ?
					priceData.AbsorbedOffers > 0 :
					priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) >= apv * strategiesPriceAbsorptionMarkerVolumePercent &&
						priceData.AbsorbedOffers / (double) priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) >= strategiesPriceAbsorptionPercent;
			}
			else
			{
				// This mirrors the ask check, using down-tick volume and absorbed bids.
				return priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) == 0 ?
					priceData.AbsorbedBids > 0 :
					priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) >= apv * strategiesPriceAbsorptionMarkerVolumePercent &&
						priceData.AbsorbedBids / (double) priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) >= strategiesPriceAbsorptionPercent;
			}
		}

		// Checks the passed row for absorption.
		// Either the ask or the bid price data should have been passed and checkAsk should be set accordingly.
		internal bool CheckIaRowAbsorptionLevel(IaRow.CumVolumeImpl cumVolume, bool checkAsk)
		{
			if (cumVolume == null)
				return false;

			if (checkAsk)		// Setup check.
			{
				// Unlike the price data check, there is no minimum volume; only the absorbed ratio
				// is compared. Zero volume falls back to "any absorbed".
				return cumVolume.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) == 0 ?
					cumVolume.AbsorbedOffers > 0 :
					cumVolume.AbsorbedOffers / (double) cumVolume.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) >= strategiesIaCumVolumePriceAbsorptionMarkerPercent;
			}
			else
			{
				return cumVolume.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) == 0 ?
					cumVolume.AbsorbedBids > 0 :
					cumVolume.AbsorbedBids / (double) cumVolume.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) >= strategiesIaCumVolumePriceAbsorptionMarkerPercent;
			}
		}

		#endregion
	}

	#endregion
}
