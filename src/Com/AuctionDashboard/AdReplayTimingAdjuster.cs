/*
 * Scales the IaAutoResetTimeoutMsecs and EventLingerMsecs settings to the playback speed when the
 * bars come from a replay provider. On the first real-time plot it checks once for replay, then
 * listens for settings changes and last-trade events. While adjusting, each last trade compares
 * wall-clock time with market time since the previous sample. When the adjusted timeout strays
 * more than 15 percent from the scaled target, it stores new values and raises an AdjustedValues
 * property change. All state is guarded by one lock, and notifications are raised outside it.
 */
using System;
using NinjaTrader.Data;
using ManagedLogger = Com.CalriNo.Util.ManagedLogger;

namespace Com.AuctionDashboard
{
    internal class AdReplayTimingAdjuster : AbstractAdComponent
    {
        private bool enabled;
        private bool isAdjusting;

		/// <summary>
		/// Configured values from the settings; the adjusted values are what the properties hand
		/// out.
		/// </summary>
		private long iaAutoResetTimeoutMsecs;
		private long eventLingerMsecs;
		/// <summary>
		/// Lower range limits from the settings, used as floors for adjusted values.
		/// </summary>
		private long minIaAutoResetTimeoutMsecs;
		private long minEventLingerMsecs;
	    /// <summary>
	    /// Market-time and wall-clock ticks at the last sample; a priorEvtTime of zero means no
	    /// sample has been taken yet.
	    /// </summary>
	    private long priorEvtTime;
		private long priorRealTime;
		private long now;
		/// <summary>
		/// Both clocks must advance at least 1.5 seconds before a new sample is taken.
		/// </summary>
		private long minUpdateTimeSpanTicks = TimeSpan.FromSeconds(1.5).Ticks;
		private double diffPct;
		private long targetIaAutoResetTimeoutMsecs;
		/// <summary>
		/// An adjusted timeout within 85 to 115 percent of the target is left unchanged.
		/// </summary>
		private double tolerancePctUp = 1.15;
		private double tolerancePctDown = 0.85;
		private long adjustedIaAutoResetTimeoutMsecs;
		private long adjustedEventLingerMsecs;

		//When the lock must be held multiple times through processing events.
		private object ThreadLock = new object();

		internal AdReplayTimingAdjuster(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
	    {
			lock (ThreadLock)
	        {
				enabled = false;
			}
		}

	    protected override void OnInitialize()
	    {
		    lock (ThreadLock)
		    {
				RangeLimitAttribute rl = AdProps.Av.GetRangeLimit("IaAutoResetTimeoutMsecs");
				minIaAutoResetTimeoutMsecs = (long)rl.Min;
				rl = AdProps.Av.GetRangeLimit("EventLingerMsecs");
				minEventLingerMsecs = (long)rl.Min;
				iaAutoResetTimeoutMsecs = AdProps.Av.IaAutoResetTimeoutMsecs;
				eventLingerMsecs = AdProps.Av.EventLingerMsecs;
				adjustedIaAutoResetTimeoutMsecs = iaAutoResetTimeoutMsecs;
				adjustedEventLingerMsecs = eventLingerMsecs;
				// Replay detection waits for the first real-time plot.
				AdEvents.AdEvent += new EventHandler<AdEventArgs>(handleFirstRealtimePlot);
			}
		}

		private void handleFirstRealtimePlot(Object sender, AdEventArgs e)
	    {
		    if (e.State != AdEventArgsState.FirstRealTimePlot)
				return;
             
			lock (ThreadLock)
			{
				// A new delegate for the same method on this instance compares equal, so this
				// removes the handler added in OnInitialize and it runs once.
				AdEvents.AdEvent -= new EventHandler<AdEventArgs>(handleFirstRealtimePlot);
				try
				{
					// If the check throws, enabled stays false and nothing more is subscribed.
					enabled = Com.CalriNo.MarketData.BarsUtil.IsProviderReplay(Ad.AdBars);
				}
				catch (Exception e1)
				{
					LogAndPrint(ManagedLogger.LogLevel.Debug, e1, "AdReplayTimingAdjuster.Initialize: could not get connection to test for Replay.");
				}
				if (!enabled)
					return;
				AdEvents.AvEvent += new EventHandler<AdAvEventArgs>(handleAvEvent);
				Ad.AdMarketData.AdMarketDataPump.Last += new EventHandler<AdMarketDataPump.MarketDataLastEventArgs>(handleLast);
			}
			// setIsAdjusting takes the lock itself and raises its notification after releasing it.
			if (AdProps.Av.AutoAdjustTimingsOnReplay)
				setIsAdjusting(true);
		}

		protected override void OnDispose()
	    {
		    AdEvents.AvEvent -= new EventHandler<AdAvEventArgs>(handleAvEvent);
			Ad.AdMarketData.AdMarketDataPump.Last -= new EventHandler<AdMarketDataPump.MarketDataLastEventArgs>(handleLast);
		}

		/// <summary>
		/// Each getter reads under the same lock the handlers use when writing the value.
		/// </summary>
		internal bool Enabled
	    {
		    get
		    {
				bool retValue;
				lock (ThreadLock)
				{
					retValue = enabled;
			    }
				return retValue;
			}
		}

	    internal bool IsAdjusting
	    {
		    get
		    {
				bool retValue;
				lock (ThreadLock)
				{
					retValue = isAdjusting;
				}
			    return retValue;
		    }
	    }

	    internal long AdjustedIaAutoResetTimeoutMsecs
	    {
		    get
		    {
				long retValue;
				lock (ThreadLock)
				{
					retValue = adjustedIaAutoResetTimeoutMsecs;
		        }
				return retValue;
		    }
	    }

	    internal long AdjustedEventLingerMsecs
	    {
		    get
		    {
				long retValue;
				lock (ThreadLock)
				{
					retValue = adjustedEventLingerMsecs;
			    }
				return retValue;
		    }
	    }

		/// <summary>
		/// A new configured value is copied to the adjusted value only while not adjusting; while
		/// adjusting, it takes effect at the next sample that triggers an adjustment.
		/// </summary>
		private void handleAvEvent(Object sender, AdAvEventArgs e)
		{
			if (e.State == AdAvEventArgsState.AutoAdjustTimingsOnReplayChanged)
			{
				setIsAdjusting(AdProps.Av.AutoAdjustTimingsOnReplay);
			}
			else if (e.State == AdAvEventArgsState.IaPolicyChanged)
			{
				lock (ThreadLock)
				{
					iaAutoResetTimeoutMsecs = AdProps.Av.IaAutoResetTimeoutMsecs;
					if (!isAdjusting)
						adjustedIaAutoResetTimeoutMsecs = iaAutoResetTimeoutMsecs;
		        }
			}
			else if (e.State == AdAvEventArgsState.EventLingerChanged)
			{
				lock (ThreadLock)
				{
					eventLingerMsecs = AdProps.Av.EventLingerMsecs;
					if (!isAdjusting)
						adjustedEventLingerMsecs = eventLingerMsecs;
                }
			}
		}

		/// <summary>
		/// Switching mode clears the sample baseline and restores the configured values, so scaling
		/// starts fresh from later samples.
		/// </summary>
		private void setIsAdjusting(bool value)
		{
			bool raiseEvent = false;
			lock (ThreadLock)
			{
				if (value != isAdjusting)
				{
					priorEvtTime = 0;
					priorRealTime = 0;
					isAdjusting = value;
					adjustedIaAutoResetTimeoutMsecs = iaAutoResetTimeoutMsecs;
					adjustedEventLingerMsecs = eventLingerMsecs;
					raiseEvent = true;
				}
			}
			if (raiseEvent)
				OnPropertyChanged("IsAdjusting");
		}

		private void handleLast(Object sender, AdMarketDataPump.MarketDataLastEventArgs e)
		{
			bool raiseEvent;
			lock (ThreadLock)
			{
				if (!isAdjusting)
					return;
				now = DateTime.UtcNow.Ticks;
				// The first event after a reset only records the baseline.
				if (priorEvtTime == 0)
				{
					priorEvtTime = e.AggregatingTick.Time.Ticks;
					priorRealTime = now;
					return;
				}

				// Samples closer than 1.5 seconds on either clock are ignored and the baseline is
				// kept.
				if (now - priorRealTime >= minUpdateTimeSpanTicks
					&& (e.AggregatingTick.Time.Ticks - priorEvtTime >= minUpdateTimeSpanTicks))
				{
					// diffPct is real time over market time, capped at 1, so only
					// faster-than-real-time playback shortens values. Example: 1.5 s of wall clock
					// covering 6 s of market time gives 0.25, turning a 2000 ms timeout into a 500
					// ms target, never below the range minimum.
					diffPct = Math.Min(1.0, (double)(now - priorRealTime) / (e.AggregatingTick.Time.Ticks - priorEvtTime));
					targetIaAutoResetTimeoutMsecs = (long)Math.Max(minIaAutoResetTimeoutMsecs, iaAutoResetTimeoutMsecs * diffPct);
					//No need to adjust values because they are close to the target.
					if (adjustedIaAutoResetTimeoutMsecs <= (long)(targetIaAutoResetTimeoutMsecs * tolerancePctUp)
						&& adjustedIaAutoResetTimeoutMsecs >= (long)(targetIaAutoResetTimeoutMsecs * tolerancePctDown))
					{
						raiseEvent = false;
					}
					else
					{
						// Linger is rescaled by the same ratio, but only when the timeout leaves
						// the band.
						adjustedIaAutoResetTimeoutMsecs = targetIaAutoResetTimeoutMsecs;
						adjustedEventLingerMsecs = (long)Math.Max(minEventLingerMsecs, eventLingerMsecs * diffPct);
						raiseEvent = true;
					}
					// The baseline moves on every accepted sample, whether or not the values
					// changed.
					priorEvtTime = e.AggregatingTick.Time.Ticks;
					priorRealTime = now;
				}
				else
					return;
            }
			// Logging and notification happen after the lock is released.
			if (raiseEvent)
			{
				if (Logger.IsDebugVerbose)
					LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "AdReplayTimingAdjuster.AdjustForMarketDataEvent: adjusted for perceived rate: ", diffPct,
						" IaActivityTimeoutMsecs=", adjustedIaAutoResetTimeoutMsecs, " EventLingerMsecs=", adjustedEventLingerMsecs, ".");
				OnPropertyChanged("AdjustedValues");
			}
		}
	}
}
