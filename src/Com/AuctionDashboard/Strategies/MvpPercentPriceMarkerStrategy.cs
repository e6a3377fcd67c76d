/*
 * Marks price levels whose total volume reaches a set fraction of the session's maximum price
 * volume, which is the volume at the max-volume price of the session's max price volume bar.
 * Marking starts only once 15 minutes have passed since the first tick of the session's first
 * non-TPO bar. Per-session state lives in a SessionCache tagged on SessionData when the strategy
 * is added to a provider, and is dropped when it is removed; event handlers keep the threshold
 * current as the max bar or its max-volume price changes. UpdateMarkersFor handles live updates
 * and raises MvpMarkerAdded for each new mark. UpdateMarkersOnAllTargets rebuilds the marks by
 * replaying bars with a running maximum, restores the live threshold, then raises MvpMarkersReset.
 */
#region Using declarations
using System;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using NinjaTrader.Data;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;
#endregion
namespace Com.AuctionDashboard.Strategies
{
	/// <since>1.6</since>
	internal class MvpPercentPriceMarkerStrategy
	: MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType>
	{
		/// <summary>
		/// Carries the price whose MvpPercent marker was just set by a live update.
		/// </summary>
		internal class MvpMarkerAddedEventArgs : EventArgs
		{
			internal MvpMarkerAddedEventArgs(PriceData priceData)
			{
				PriceData = priceData;
			}
			internal PriceData PriceData { get; private set; }
		}
		
		/// <summary>
		/// Carries the session whose marks were rebuilt or cleared as a whole.
		/// </summary>
		internal class MvpMarkersResetEventArgs : EventArgs
		{
			internal MvpMarkersResetEventArgs(SessionData sessionData)
			{
				SessionData = sessionData;
			}
			internal SessionData SessionData { get; private set; }
		}
		
		/// <summary>
		/// Tag key for the per-session cache, the same for every instance of this strategy.
		/// </summary>
		private static string SessionCacheKey = "MvpPercentPriceMarkerStrategy.SessionCacheKey";
		
		/// <summary>
		/// Mpvb is the bar whose MaxVolumePriceChanged this strategy is subscribed to, CanMark
		/// latches true once the delay has passed, and MvpPercentVolume of -1 means no threshold,
		/// so updateMarkersForImpl marks nothing.
		/// </summary>
		private class SessionCache
		{
			internal BarData Mpvb;
			internal bool CanMark;
			internal long MvpPercentVolume = -1;
		}
		
		internal double PercentOfMvp { get; private set; }
		/// <summary>
		/// Minutes after the first tick of the session's first non-TPO bar before any price may be
		/// marked.
		/// </summary>
		private int minMinutesBeforeMark = 15;
	
		internal MvpPercentPriceMarkerStrategy(double percentOfMvp)
		: base(PriceMarkerStrategyType.MvpPercent)
		{
			// Both ends are excluded, so 0.5 is accepted while 0 and 1 throw.
			if (percentOfMvp <= 0 || percentOfMvp >= 1)
			{
				throw new ArgumentOutOfRangeException("percentOfMvp", percentOfMvp,
				"MvpPercentPriceMarkerStrategy() percentOfMvp must be > 0 && < 1.");
			}
			PercentOfMvp = percentOfMvp;
		}
		
		public override void Dispose()
		{
			base.Dispose();
			// Drops all subscribers so a disposed strategy holds no references to them.
			MvpMarkerAdded = null;
		}
		
		/// <summary>
		/// Threshold is the max-volume price's total volume times PercentOfMvp, rounded; for
		/// example 1200 × 0.25 gives 300. Returns -1 when the session has no max bar or that bar
		/// has no max-volume price.
		/// </summary>
		private long getMvpPercentVolumeImpl(SessionData sessionData)
		{
			if (sessionData.MaxPriceVolumeBar != null && sessionData.MaxPriceVolumeBar.MaxVolumePrice != null)
			{
				return (long)Math.Round(sessionData.MaxPriceVolumeBar.MaxVolumePrice.Volume(TickType.Total)
				* PercentOfMvp);
			}
			return -1;
		}
		
		protected override void OnAddedToProvider(IMarkerStrategyProvider<PriceMarkers, PriceData, IPriceMarkerStrategyType> provider)
		{
			if (!(provider is SessionData))
			{
				return;
			}
			SessionData sessionData = (SessionData)provider;
			// Only the first attach to a session builds the cache and subscribes, so the handlers
			// are not added twice.
			if (sessionData.Tag(SessionCacheKey) == null)
			{
				SessionCache sessionCache = new SessionCache();
				sessionData.Tag(SessionCacheKey, sessionCache);
				sessionCache.MvpPercentVolume = getMvpPercentVolumeImpl(sessionData);
				sessionCache.Mpvb = sessionData.MaxPriceVolumeBar;
				if (sessionData.LastBarOfSession != null)
				{
					// An existing session may already be past the delay, so CanMark is set now
					// rather than on the next update.
					updateAndGetCanMark(sessionData.LastBarOfSession, sessionCache);
				}
				sessionData.MaxPriceVolumeBarChanged += handleMaxPriceVolumeBarChanged;
				if (sessionCache.Mpvb != null)
				{
					sessionCache.Mpvb.MaxVolumePriceChanged += handleMaxVolumePriceChanged;
				}
			}
		}
		
		protected override void OnRemovedFromProvider(IMarkerStrategyProvider<PriceMarkers, PriceData, IPriceMarkerStrategyType> provider)
		{
			if (!(provider is SessionData))
			{
				return;
			}
			SessionData sessionData = (SessionData)provider;
			// Unsubscribes before the cache check, so the session handler is removed even when no
			// cache is found.
			sessionData.MaxPriceVolumeBarChanged -= handleMaxPriceVolumeBarChanged;
			SessionCache sessionCache = sessionData.Tag(SessionCacheKey) as SessionCache;
			if (sessionCache != null)
			{
				// Clearing the tag makes any handler still in flight return early.
				sessionData.Tag(SessionCacheKey, null);
				if (sessionCache.Mpvb != null)
				{
					sessionCache.Mpvb.MaxVolumePriceChanged -= handleMaxVolumePriceChanged;
				}
			}
		}
		
		/// <summary>
		/// Moves the price-change subscription from the old max bar to the new one, then recomputes
		/// the threshold.
		/// </summary>
		private void handleMaxPriceVolumeBarChanged(object sender, EventArgs e)
		{
			SessionData sessionData = (SessionData)sender;
			SessionCache sessionCache = sessionData.Tag(SessionCacheKey) as SessionCache;
			if (sessionCache == null)
			{
				return;
			}
			if (sessionCache.Mpvb != null)
			{
				sessionCache.Mpvb.MaxVolumePriceChanged -= handleMaxVolumePriceChanged;
			}
			sessionCache.Mpvb = sessionData.MaxPriceVolumeBar;
			if (sessionCache.Mpvb != null)
			{
				sessionCache.Mpvb.MaxVolumePriceChanged += handleMaxVolumePriceChanged;
			}
			sessionCache.MvpPercentVolume = getMvpPercentVolumeImpl(sessionData);
		}
		
		private void handleMaxVolumePriceChanged(object sender, EventArgs e)
		{
			// The sender is the bar, and its Parent is the session that holds the cache.
			SessionData sessionData = ((BarData)sender).Parent;
			SessionCache sessionCache = sessionData.Tag(SessionCacheKey) as SessionCache;
			if (sessionCache == null)
			{
				return;
			}
			sessionCache.MvpPercentVolume = getMvpPercentVolumeImpl(sessionData);
		}
		
		internal override bool UpdateMarkersOnAllTargets(IMarkerStrategyProvider<PriceMarkers, PriceData, IPriceMarkerStrategyType> provider)
		{
			if (!(provider is SessionData))
			{
				return false;
			}
			SessionData sessionData = (SessionData)provider;
			// An empty session has nothing to mark, so this counts as success.
			if (sessionData.FirstBarOfSession == null)
			{
				return true;
			}
			SessionCache sessionCache = sessionData.Tag(SessionCacheKey) as SessionCache;
			if (sessionCache == null)
			{
				return false;
			}
			// Detaches and resets the tracked bar and the latch so the replay starts from nothing.
			if (sessionCache.Mpvb != null)
			{
				sessionCache.Mpvb.MaxVolumePriceChanged -= handleMaxVolumePriceChanged;
			}
			sessionCache.Mpvb = null;
			sessionCache.CanMark = false;
			// The last bar decides whether the session ever passed the delay. If it did, the latch
			// is reset so each replayed bar is judged again in order.
			if (updateAndGetCanMark(sessionData.LastBarOfSession, sessionCache))
			{
				sessionCache.CanMark = false;
				sessionCache.MvpPercentVolume = 0;
				foreach (BarData bar in sessionData.BarDataByBar.Values)
				{
					// A bar feeds the running maximum unless it is appended data, which counts
					// only if TPO backfill is included or the session itself is appended data.
					if (bar.DataType < DataType.Append
					|| sessionData.IncludeTpoBackFillInMaxPriceVolumeBars || sessionData.DataType >= DataType.Append) {
						if (bar.MaxVolumePrice != null)
						{
							// The threshold at each bar reflects only bars seen so far, as it did
							// live. With maxima of 100 then 200 and a fraction of 0.5, prices in
							// the first bar are held to 50 and those in the second to 100. Because
							// of >=, a later equal bar takes over.
							if (sessionCache.Mpvb == null || bar.MaxVolumePrice.Volume(TickType.Total)
							>= sessionCache.Mpvb.MaxVolumePrice.Volume(TickType.Total))
							{
								sessionCache.Mpvb = bar;
								sessionCache.MvpPercentVolume = (long)Math.Round(bar.MaxVolumePrice.Volume(TickType.Total)
								* PercentOfMvp);
							}
						}
					}
					// Replay sets flags without raising MvpMarkerAdded; a single MvpMarkersReset
					// follows at the end.
					if (updateAndGetCanMark(bar, sessionCache))
					{
						foreach (PriceData minDelta in bar.Prices)
						{
							updateMarkersForImpl(minDelta, sessionCache.MvpPercentVolume);
						}
					}
				}
			}
			// Restores the live threshold and subscription from the session's current max bar
			// after the replay's running values.
			sessionCache.MvpPercentVolume = getMvpPercentVolumeImpl(sessionData);
			sessionCache.Mpvb = sessionData.MaxPriceVolumeBar;
			if (sessionCache.Mpvb != null) {
				sessionCache.Mpvb.MaxVolumePriceChanged += handleMaxVolumePriceChanged;
			}
			OnMvpMarkersReset(sessionData);
			return true;
		}
		
		private bool updateAndGetCanMark(BarData bar, SessionCache sessionCache)
		{
			if (sessionCache.CanMark)
			{
				return true;
			}
			// Example: the first tick is at 9:30, so a bar ending at 9:44 gives false and one
			// ending at 9:45 gives true. Once true, it stays true until a rebuild resets it.
			sessionCache.CanMark = bar.Parent.FirstNonTpoBar != null
			&& bar.Parent.FirstNonTpoBar.FirstTick.Time.AddMinutes(minMinutesBeforeMark).CompareTo(bar.LastTick.Time) <= 0;
			return sessionCache.CanMark;
		}
		
		internal override void UpdateMarkersFor(PriceData target, TickType tickType)
		{
			// Only prices that belong to a bar with a non-negative BarId are considered; the bar's
			// Parent is the session holding the cache.
			if (target.Parent != null && target.Parent.BarId >= 0)
			{
				SessionCache sessionCache = target.Parent.Parent.Tag(SessionCacheKey) as SessionCache;
				if (sessionCache != null && updateAndGetCanMark(target.Parent, sessionCache))
				{
					if (updateMarkersForImpl(target, sessionCache.MvpPercentVolume))
					{
						OnMvpMarkerAdded(target);
					}
				}
			}
		}
		
		private bool updateMarkersForImpl(PriceData target, long mvpPercentVolume)
		{
			// Sets the flag at most once per price and returns true only when it was newly added,
			// which prevents duplicate events.
			if (mvpPercentVolume >= 0 && target.Volume(TickType.Total) >= mvpPercentVolume
			&& !target.Markers.HasAllFlags(PriceMarker.MvpPercent))
			{
				target.Markers.AddAllFlags(PriceMarker.MvpPercent);
				return true;
			}
			return false;
		}
		
		internal override bool ClearMarkersOnAllTargets(IMarkerStrategyProvider<PriceMarkers, PriceData, IPriceMarkerStrategyType> provider)
		{
			if (!(provider is SessionData))
			{
				return false;
			}
			// Removes the flag from every price of every bar, then announces the reset.
			foreach (BarData barData in ((SessionData)provider).BarDataByBar.Values)
			{
				foreach (PriceData target in barData)
				{
					ClearMarkersFor(target);
				}
			}
			OnMvpMarkersReset((SessionData)provider);
			return true;
		}
		
		internal override void ClearMarkersFor(PriceData target)
		{
			target.Markers.RemoveAllFlags(PriceMarker.MvpPercent);
		}
		
		internal event EventHandler<MvpMarkerAddedEventArgs> MvpMarkerAdded;
		
		protected void OnMvpMarkerAdded(PriceData priceData)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot make it null.
			EventHandler<MvpMarkerAddedEventArgs> handler = MvpMarkerAdded;
			if (handler != null)
			{
				handler(this, new MvpMarkerAddedEventArgs(priceData));
			}
		}
		
		internal event EventHandler<MvpMarkersResetEventArgs> MvpMarkersReset;
		
		protected void OnMvpMarkersReset(SessionData sessionData)
		{
			EventHandler<MvpMarkersResetEventArgs> handler = MvpMarkersReset;
			if (handler != null)
			{
				handler(this, new MvpMarkersResetEventArgs(sessionData));
			}
		}
	}
}
