/*
 * Keeps per-bar snapshots of the session's raw average price volume, average auction delta,
 * average bar volume and VWAP, each computed up to that bar and stored on the BarData through a
 * tag. Just before a bar is added, the new bar gets a snapshot and the prior bar's snapshot is
 * refreshed. A backfill or an APV settings change recomputes every bar of the current and prior
 * sessions. Static accessors read a bar's snapshot, creating it on first use and refreshing it
 * while the bar is still the session's last bar.
 */
#region Using declarations
using System.Collections.Concurrent;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
#endregion

// This namespace holds Strategy classes
namespace Com.AuctionDashboard.Strategies
{
	/// <summary>
	/// Caches APV, AAD, ABV, and VWAP for the prior bar, and current bar (if in progress).
	/// </summary>
	/// <since>1.0.6.4</since>
	internal class SessionAverageCache : AbstractAdComponent
	{
		/// <summary>
		/// Returns Raw-APV and Raw-ABV including minterminated volume in RawApv.
		/// RawAad does not include future data.
		/// </summary>
		/// <since>1.0.6.4</since>
		internal static void GetRawAveragesAtBar(BarData barData, out long apv, out long aad, out long abv)
		{
			// Creates the snapshot if missing, and refreshes it if this is the in-progress last
			// bar.
			BarDataCache cache = BarDataCache.GetBarDataCacheForExistingBar(barData);
			apv = cache.RawApv;
			aad = cache.RawAad;
			abv = cache.RawAbv;
		}		
		
		/// <summary>
		/// Returns Raw-APV including minterminated volume in RawApv.
		/// </summary>
		/// <since>1.0.6.4</since>
		internal static long GetRawApvAtBar(BarData barData)
		{
			return BarDataCache.GetBarDataCacheForExistingBar(barData).RawApv;
		}
		
		internal static double GetRawVwapAtBar(BarData barData)
		{
			return BarDataCache.GetBarDataCacheForExistingBar(barData).RawVwap;
		}

		internal static void IsBarAboveAverages(BarData barData, out bool isAboveApv, out bool isAboveAad, out bool isAboveAbv)
		{
			BarDataCache cache = BarDataCache.GetBarDataCacheForExistingBar(barData);
			long apv, aad;
			// Compares the bar's own averages with the session averages up to this bar.
			barData.GetPriceVolumeAndAuctionDeltaAverages(out apv, out aad);
			isAboveApv = apv > cache.RawApv;
			isAboveAad = aad > cache.RawAad;
			isAboveAbv = barData.RawVolume(TickType.Total) > cache.RawAbv;
		}
		
		internal static double GetPctOfRawApv(PriceData priceData)
		{
			if (priceData.Parent != null) {
				// This lookup never creates a snapshot, and the result is 0 when none exists or
				// RawApv is 0, which avoids dividing by zero. For example, a price volume of 150
				// against a RawApv of 300 gives 0.5.
				BarDataCache cache = BarDataCache.TryGetBarDataCacheForExistingBar(priceData.Parent);
				if (cache != null && cache.RawApv > 0)
				{
					return priceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) / (double)cache.RawApv;
				}
			}
			return 0;
		}
		
		internal static long ComputeRawAvPlusAad(SessionData sessionData)
		{
			long apv, aad, abv;
			sessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out apv, out aad, out abv);
			// Half of APV, truncated, plus AAD; with an APV of 301 and an AAD of 40 the result is
			// 150 + 40 = 190.
			return (long)(apv / 2d) + aad;
		}
		
		private SessionData SessionData { get { return Ad.AdMarketData.SessionData; } }
		private object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }
		
		internal SessionAverageCache(NinjaTrader.Indicator.AuctionDashboard ad)
		: base(ad)
		{
		}
		
		protected override void OnInitialize()
		{
			SessionData.BeforeNewBar += handleBeforeNewBar;
			SessionData.BackFilled += handleBackFilled;
			AdEvents.StrategiesEvent += handleStrategiesEvent;
		}
		
		protected override void OnDispose()
		{
			SessionData.BeforeNewBar -= handleBeforeNewBar;
			SessionData.BackFilled -= handleBackFilled;
			AdEvents.StrategiesEvent -= handleStrategiesEvent;
		}
		
		private void handleBeforeNewBar(object sender, SessionData.BeforeNewBarEventArgs e)
		{
			// The constructor stores itself on the bar's tag, so no reference needs keeping here.
			new BarDataCache(e.NewBar);
			BarData priorBar;
			// The prior bar is now complete, so its snapshot gets final values.
			if (SessionData.TryGetPriorBar(e.NewBar.BarId, out priorBar)) {
				BarDataCache.UpdateAllAtBar(priorBar);
			}
		}
		
		private void handleBackFilled(object sender, SessionData.BackFilledEventArgs e)
		{
			resetAll();
		}
		
		private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
		{
			if (e.State == AdStrategiesEventArgsState.ApvSettingsChanged) {
				// The market data tree lock is held for the whole rebuild on this path.
				lock(MarketDataTreeLock) {
					resetAll();
				}
			}
		}
		
		private void resetAll()
		{
			// Prior sessions are recomputed before the current session.
			foreach(SessionData priorSession in SessionData.PriorSessions) {
				foreach (BarData barData in priorSession.BarDataByBar.Values) {
					BarDataCache.UpdateAllAtBar(barData);
				}
			}
			foreach (BarData barData in SessionData.BarDataByBar.Values) {
				BarDataCache.UpdateAllAtBar(barData);
			}
		}

		private class BarDataCache
		{
			private static readonly string BarDataCacheKey = "SessionAverageCache.BarDataCache";

			internal static void UpdateAllAtBar(BarData bar)
			{
				BarDataCache cache = bar.Tag(BarDataCacheKey) as BarDataCache;
				if (cache == null)
				{
					new BarDataCache(bar);
				}
				else
				{
					cache.Update(bar);
				}
			}
			
			internal static BarDataCache GetBarDataCacheForExistingBar(BarData bar)
			{
				BarDataCache cache = bar.Tag(BarDataCacheKey) as BarDataCache;
				if (cache == null) {
					cache = new BarDataCache(bar);
				} else if (bar.Parent != null && bar == bar.Parent.LastBarOfSession) {
					cache.Update(bar);
				}
				return cache;
			}
			
			internal static BarDataCache TryGetBarDataCacheForExistingBar(BarData bar)
			{
				return bar.Tag(BarDataCacheKey) as BarDataCache;
			}

			internal BarDataCache(BarData thisBar)
			{
				// Tags the bar before computing, so later lookups find this instance.
				thisBar.Tag(BarDataCacheKey, this);
				Update(thisBar);
			}

			internal void Update(BarData bar)
			{
				if (bar.Parent != null)
				{
					// The out parameters write straight into the backing fields. VWAP is
					// recomputed when the averages call returns true or when VWAP is still unset
					// at 0.
					if (bar.Parent.GetRawPriceVolumeAndAuctionDeltaAveragesFromEndBarId(
					bar.BarId, out rawApv, out rawAad, out rawAbv) || RawVwap == 0)
					{
						RawVwap = bar.Parent.GetVwapAtBarId(bar.BarId, AbsorbedVolumePolicy.None);
					}
				}
			}
			

			internal long RawApv { get { return rawApv; } }
			internal long RawAad { get { return rawAad; } }
			internal long RawAbv { get { return rawAbv; } }
			internal double RawVwap { get; private set; }
			
			private long rawApv;
			private long rawAad;
			private long rawAbv;
		}
		
	}
}
