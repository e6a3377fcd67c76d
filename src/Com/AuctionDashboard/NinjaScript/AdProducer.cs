/*
 * Connects a consumer (indicator or strategy) to a shared AuctionDashboard indicator instance.
 * Initialize binds the instance once, takes a copy of the data series, registers auto-updated
 * child indicators and raises AdIsInitialized a single time. Update is called on each consumer
 * bar: on historical bars it fills series with their default values near the end of the history,
 * and in live mode it catches the indicator up, flushes the market-data pump and updates
 * auto-update series. ThreadLock guards the instance, the series array and the init handlers, and
 * the series array is replaced rather than changed so Update can read it without the lock.
 */
#region Using declarations
using System;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;
using NinjaTrader.Strategy;
using NinjaTrader.Indicator;
using Com.AuctionDashboard.CalriNo.Util;
using Com.AuctionDashboard.Strategies;
using Com.AuctionDashboard.Strategies.MarketSetup;
using Com.AuctionDashboard.UI;
using System.ComponentModel.Design;
using Com.AuctionDashboard.MarketData;
using Com.AuctionDashboard.NinjaScript.Countdown;
using Com.CalriNo.MarketData.MarketDataManager;
using System.Runtime.CompilerServices;
#endregion
namespace Com.AuctionDashboard.NinjaScript
{
	/// <summary>
	/// The part of Auction Dashboard that's sealed into the NinjaTrader indicator class, which talks to the core Auction Dashboard class library.
	/// </summary>
	internal class AdProducer : IDisposable, IAd
	{
		private IAdConsumer iAdConsumer;
		/// <summary>
		/// Once published, an array is never changed; Initialize, AddAdDataSeries and Dispose
		/// replace the reference under ThreadLock.
		/// </summary>
		private AdDataSeries[] adDataSeries;
		/// <summary>
		/// One-shot: Initialize takes the handlers and clears this field, so handlers added
		/// afterwards are never raised by this class.
		/// </summary>
		private EventHandler adIsInitialized;
		private object ThreadLock = new object();

		internal AdProducer(IAdConsumer iAdConsumer)
		{
			this.iAdConsumer = iAdConsumer;
		}

		/// <summary>
		/// Throws InvalidOperationException on a second call, since IndicatorInstance is never
		/// cleared, Dispose included.
		/// </summary>
		internal void Initialize(NinjaTrader.Indicator.AuctionDashboard indicatorInstance, AdDataSeries[] adDataSeries)
		{
			EventHandler zAdIsInitialized;
			lock (ThreadLock)
			{
				// possibility of the following race is ignored: 'bool Initialized' could have transitioned true->false->true since when this method was called
				if (IndicatorInstance != null)
					throw new InvalidOperationException("AdProducer.Initialize: IndicatorInstance is already set.");

				IndicatorInstance = indicatorInstance;

				if (adDataSeries != null && adDataSeries.Length > 0)
				{
					// copy for thread-safety with dispose method
					var adDataSeriesLocation = new AdDataSeries[adDataSeries.Length];
					Array.Copy(adDataSeries, adDataSeriesLocation, adDataSeries.Length);
					this.adDataSeries = adDataSeriesLocation;
				}
				else
				{
					this.adDataSeries = null;
				}

				// Handlers are detached under the lock and raised after it is released, so they
				// run without holding ThreadLock.
				zAdIsInitialized = adIsInitialized;
				adIsInitialized = null;
				// Monitor locks are re-entrant, so this call can take ThreadLock again while it is
				// held here.
				OnAutoUpdateChildIndicatorsChanged();				// do before raising event, b/c maybe a strategy alert listener may need to subscribe
			}

			// The loop uses the parameter, which hides the field, and runs outside the lock; each
			// series is handed the indicator before the handlers are raised.
			if (adDataSeries != null && adDataSeries.Length > 0)
			{
				for (int i = 0; i < adDataSeries.Length; i++)
					adDataSeries[i].Initialize(IndicatorInstance);
			}

			if (zAdIsInitialized != null)
				zAdIsInitialized(this, EventArgs.Empty);
		}
		/// <summary>
		/// True once Initialize has set the instance and stays true after Dispose; IsAlive also
		/// needs the indicator's own initialized flag.
		/// </summary>
		internal bool IsInitialized
		{
			get
			{
				lock (ThreadLock)
				{
					return IndicatorInstance != null;
				}
			}
		}

		/// <summary>
		/// The field is swapped to null before the series are disposed, so a concurrent Update
		/// either sees the old array or none.
		/// </summary>
		public void Dispose()
		{
			lock (ThreadLock)
			{
				var zAdDataSeries = adDataSeries;
				adDataSeries = null;

				if (zAdDataSeries != null)
				{
					for (int i = 0; i < zAdDataSeries.Length; i++)
						zAdDataSeries[i].Dispose();
				}

				adIsInitialized = null;
			}
		}

		/// <summary>
		/// Applies only to a live, indicator-type consumer that has no chart; the static
		/// AutoUpdateChildIndicators flag decides whether it is added to or removed from the child
		/// update list.
		/// </summary>
		internal void OnAutoUpdateChildIndicatorsChanged()
		{
			lock (ThreadLock)
			{
				if (IsAlive &&
					iAdConsumer.IsIndicator &&
					iAdConsumer.ChartControl == null) 				// chart-based indicators will simply be notified of changes during our OnBarUpdate call, no need for this internal impl
				{
					if (AdConsumer.AutoUpdateChildIndicators)
						IndicatorInstance.AdNinjaScriptInterface.AddAdConsumerIndicatorUpdateChild(iAdConsumer as AdConsumer.AdConsumerIndicator);
					else
						IndicatorInstance.AdNinjaScriptInterface.RemoveAdConsumerIndicatorUpdateChild(iAdConsumer as AdConsumer.AdConsumerIndicator);
				}
			}
		}

		/// <summary>
		/// Ignored until IsAlive is true. A series already present, found by Array.IndexOf, leaves
		/// the array as is; a new one is appended to a copy one longer, e.g. 2 series become a new
		/// array of 3.
		/// </summary>
		internal void AddAdDataSeries(AdDataSeries adDataSeries)
		{
			AdDataSeries[] zAdDataSeries;
			lock (ThreadLock)
			{
				if (!IsAlive)
					return;

				zAdDataSeries = this.adDataSeries;
				if (zAdDataSeries == null)
				{
					this.adDataSeries = new[] { adDataSeries };
				}
				else
				{
					if (Array.IndexOf(zAdDataSeries, adDataSeries) < 0)
					{
						var newSeries = new AdDataSeries[zAdDataSeries.Length + 1];
						Array.Copy(zAdDataSeries, newSeries, zAdDataSeries.Length);
						newSeries[newSeries.Length - 1] = adDataSeries;
						this.adDataSeries = newSeries;
					}
				}
			}

			// Runs outside the lock, and also for a series that was already in the array.
			adDataSeries.Initialize(IndicatorInstance);
		}

		internal event EventHandler AdIsInitialized
		{
			add
			{
				lock (ThreadLock)
					adIsInitialized += value;
			}
			remove
			{
				lock (ThreadLock)
					adIsInitialized -= value;
			}
		}
		/// <summary>
		/// Returns whether the consumer may use dashboard data for this bar: IsAlive on historical
		/// bars, true in live mode when alive, otherwise false.
		/// </summary>
		public bool Update()
		{
			// Read once so the whole call works on the same array even if Dispose or
			// AddAdDataSeries replace it meanwhile.
			var zAdDataSeries = adDataSeries;

			if (iAdConsumer.Historical)
			{
				// Only the last BarsRequired bars of the indicator's history qualify; e.g. with
				// 500 bars and BarsRequired 20, consumer bars 480 onward.
				if (zAdDataSeries != null && iAdConsumer.CurrentBar >= (IndicatorInstance.AdBars.Count - iAdConsumer.BarsRequired))
				{
					for (int i = 0; i < zAdDataSeries.Length; i++)
					{
						var adSeries = zAdDataSeries[i];

						// NegativeInfinity resets the series, PositiveInfinity leaves it
						// untouched, and any other value is written as the bar's value.
						if (adSeries.DefaultBarsRequiredValue == Double.NegativeInfinity)
							adSeries.Reset();
						else if (adSeries.DefaultBarsRequiredValue != Double.PositiveInfinity)
							adSeries.Set(adSeries.DefaultBarsRequiredValue);
					}
				}

				return IsAlive;
			}

			if (IsAlive) 				// live mode
			{
				// Catches the indicator up only when its bar differs from the consumer's, so
				// repeated calls on the same bar skip the update.
				if (IndicatorInstance.CurrentBar != iAdConsumer.CurrentBar)
				{
					IndicatorInstance.Update();
				}

				// this is for strategies that don't call NT(7) GetCurrentBid / GetCurrentAsk in OnMarketData
				// for example, the Settlement strategy
				int i_ = 0;
				// The predicate returns true for an event flagged IsLast and stores that event's
				// index in i_, which also starts at 0 and is passed by ref.
				IndicatorInstance.AdMarketData.AdMarketDataPump.FlushThrough((evt, index) =>
				{
					if (evt.IsLast)
					{
						i_ = index;
						return true;
					}
					return false;
				}, false, 0, ref i_);

				if (zAdDataSeries != null)
				{
					for (int i = 0; i < zAdDataSeries.Length; i++)
					{
						if (zAdDataSeries[i].AutoUpdate)
							zAdDataSeries[i].Update();
					}
				}
				return true;
			}
			return false;
		}


		public override string ToString()
		{
			return "AdProducer[IAdConsumer = " + iAdConsumer + ", AdDataSeries = " + adDataSeries + ", IsInitialized = " + IsInitialized + (IsInitialized ? IndicatorInstance.OverridesToString() : "") + "]";
		}

		/// <summary>
		/// Not locked, unlike IsInitialized; it also depends on the indicator's AdIsInitialized
		/// flag, which this class does not set.
		/// </summary>
		public bool IsAlive
		{
			get { return IndicatorInstance != null && IndicatorInstance.AdIsInitialized; }
		}
		public NinjaTrader.Indicator.AuctionDashboard IndicatorInstance { get; private set; }
		/// <summary>
		/// This and the accessors below forward to AdNinjaScriptInterface; before Initialize,
		/// IndicatorInstance is null and they throw NullReferenceException.
		/// </summary>
		public AdSettings Settings
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdSettings; }
		}

		public IAdBars Bars
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdBars; }
		}

		public IAdSessionProfiles SessionProfiles
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdSessionProfiles; }
		}

		public IAdCumDeltas CumDeltas
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdCumDeltas; }
		}

		public IAdInsideAuction InsideAuction
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdInsideAuction; }
		}

		public IAdLevelII LevelII
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdLevelII; }
		}

		public IAdAverageVolumes AverageVolumes
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdAverageVolumes; }
		}

		public IAdAlerts Alerts
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdAlerts; }
		}

		public IAdBackFill BackFill
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdBackFill; }
		}
		public IAdPriceZones PriceZones
		{
			get { return IndicatorInstance.AdNinjaScriptInterface.AdPriceZones; }
		}
	}
}
