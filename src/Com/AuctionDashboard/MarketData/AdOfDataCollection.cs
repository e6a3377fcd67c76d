/*
 * Keeps an order-flow snapshot for each bar as a tag on the bar object, plus an optional
 * cumulative record chained from bar to bar within a session. When the session announces a new
 * bar, the bar that just finished is tagged with a snapshot of the current prices and price range,
 * the cumulative record is extended, and the base collection is reset. Backfill events are queued
 * and handled in batches through an event merger, which rebuilds or drops cumulative tags per
 * session; a settings change does the same for prior sessions.
 */
using System;
using System.Collections.Generic;
using Com.CalriNo;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;
using Com.CalriNo.Util.EventMergers;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Indicator;

namespace Com.AuctionDashboard.MarketData
{
	internal class AdOfDataCollection : OfDataCollection
	{
		/// <summary>
		/// These are the tag keys under which snapshots and cumulative records are attached to each
		/// BarData. Every TryGet method depends on these exact keys.
		/// </summary>
		private static String AdBarOfDataTag = "AdOfDataCollection.AdBarOfDataTag";
		private static String AdCumOfDataTag = "AdOfDataCollection.AdCumOfDataTag";
		
		private IEventMerger backFilledEventMerger;
		private List<SessionData.BackFilledEventArgs> backFilledEvents;
		
		private NinjaTrader.Indicator.AuctionDashboard Ad;
		
		private SessionData SessionData;
		private object MarketDataTreeLock;
		
		internal AdOfDataCollection(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad.AdBars)
		{
			Ad = ad;
		}
		
		/// <summary>
		/// Full setup: creates the backfill merger and subscribes to the backfill, new-bar and
		/// strategy events, which Dispose later removes.
		/// </summary>
		internal void Initialize()
		{
			this.SessionData = Ad.AdMarketData.SessionData;
			this.MarketDataTreeLock = Ad.AdMarketData.MarketDataTreeLock;	
			this.backFilledEvents = new List<SessionData.BackFilledEventArgs>(5);
			this.backFilledEventMerger = Ad.AdEvents.EventMergers.Create(3000, 3000, new Action(this.handleBackFillEventMerger));
			Ad.AdEvents.StrategiesEvent += new EventHandler<AdStrategiesEventArgs>(this.handleAdStrategiesEvent);
			this.SessionData.BackFilled += new EventHandler<SessionData.BackFilledEventArgs>(this.handleBackFilled);
			this.SessionData.BeforeNewBar += new EventHandler<SessionData.BeforeNewBarEventArgs>(this.handleBeforeNewBar);
		}
		
		/// <summary>
		/// Lighter setup with an external session and lock. No merger is created and BackFilled is
		/// not subscribed, so backfill handling returns early and handleBeforeNewBar never builds
		/// cumulative records.
		/// </summary>
		internal void Initialize(SessionData sessionData, object marketDataTreeLock)
		{
			this.SessionData = sessionData;
			this.MarketDataTreeLock = marketDataTreeLock;	
			this.backFilledEvents = new List<SessionData.BackFilledEventArgs>(0);
			Ad.AdEvents.StrategiesEvent += new EventHandler<AdStrategiesEventArgs>(this.handleAdStrategiesEvent);
			this.SessionData.BeforeNewBar += new EventHandler<SessionData.BeforeNewBarEventArgs>(this.handleBeforeNewBar);
		}
		
		public override void Dispose()
		{
			base.Dispose();			
			if(this.backFilledEventMerger != null)
			{
				this.backFilledEventMerger.Dispose();
			}
			Ad.AdEvents.StrategiesEvent -= new EventHandler<AdStrategiesEventArgs>(this.handleAdStrategiesEvent);
			this.SessionData.BackFilled -= new EventHandler<SessionData.BackFilledEventArgs>(this.handleBackFilled);
			this.SessionData.BeforeNewBar -= new EventHandler<SessionData.BeforeNewBarEventArgs>(this.handleBeforeNewBar);
		}
		
		private void handleAdStrategiesEvent(Object sender, AdStrategiesEventArgs e)
		{
			if(e.State == AdStrategiesEventArgsState.TrueAuctionHistorySettingsChanged)
			{
				// The backFilledEvents lock is held while the tree lock is taken. The
				// prior-session list is copied once under the tree lock, then each session is
				// processed under its own short hold of that lock.
				lock(this.backFilledEvents)
				{
					if(Ad.AdProps.Strategies.ProjectTrueAuctionHistoryInPriors)
					{
						if(this.backFilledEventMerger != null)
						{
							SessionData[] priorSessionDatas;
							lock(this.MarketDataTreeLock)
							{
								priorSessionDatas = new SessionData[this.SessionData.PriorSessions.Count];
								this.SessionData.PriorSessions.CopyTo(priorSessionDatas, 0);
							}
							foreach(SessionData priorSessionData in priorSessionDatas)
							{
								lock(this.MarketDataTreeLock)
								{
									this.createSessionCumData(priorSessionData);
								}
							}
							AdPlatformHub.RequestGC();
						}
					}
					else
					{
						SessionData[] priorSessionDatas;
						lock(this.MarketDataTreeLock)
						{
							priorSessionDatas = new SessionData[this.SessionData.PriorSessions.Count];
							this.SessionData.PriorSessions.CopyTo(priorSessionDatas, 0);
						}
						foreach(SessionData priorSessionData in priorSessionDatas)
						{
							lock(this.MarketDataTreeLock)
							{
								this.removeSessionCumData(priorSessionData);
							}
						}
						AdPlatformHub.RequestGC();
					}
				}
			}
		}
		
		private void handleBackFilled(Object sender, SessionData.BackFilledEventArgs e)
		{
			if(this.backFilledEventMerger == null)
			{
				return;
			}
			lock(this.backFilledEvents)
			{
				// Events are only queued here. The merger's callback, handleBackFillEventMerger,
				// processes the whole batch.
				this.backFilledEvents.Add(e);
				this.backFilledEventMerger.Update();
			}
		}
		
		private void handleBeforeNewBar(Object sender, SessionData.BeforeNewBarEventArgs e)
		{
			lock(this.backFilledEvents)
			{
				BarData priorBar;
				// The snapshot goes on the bar before the new one, which is the bar that just
				// finished. It reads the collection's current Prices before Reset runs at the end
				// of this handler.
				if(this.SessionData.TryGetPriorBar(e.NewBar.BarId, out priorBar))
				{
					Double regionMinMax;
					Double regionPriceMax;
					this.currentView.TryGetCurrentPriceRange(out regionMinMax, out regionPriceMax);					
					AdBarOfData adBarOfData = new AdBarOfData(this.Prices, regionMinMax, regionPriceMax);
					priorBar.Tag(AdBarOfDataTag, adBarOfData);

					if(this.backFilledEventMerger != null)
					{
						// Cumulative records are built for current-session bars, and for
						// prior-session bars only when projection into priors is on.
						if((!priorBar.Parent.IsPriorSession) || this.Ad.AdProps.Strategies.ProjectTrueAuctionHistoryInPriors)
						{
							BarData prevPriorBar;
							AdCumOfData prevAdCumOfData = null;
							// The chain links only to a previous bar from the same session, so
							// each session's cumulative record starts again from null.
							if(this.SessionData.TryGetPriorBar(priorBar.BarId, out prevPriorBar) && (priorBar.Parent == prevPriorBar.Parent))
							{
								prevAdCumOfData = prevPriorBar.Tag(AdCumOfDataTag) as AdCumOfData;
							}
							priorBar.Tag(AdCumOfDataTag, new AdCumOfData(this.Ad.AdBars, adBarOfData, priorBar, prevAdCumOfData));						
						}
					}
				}
			}
			this.Reset();
		}
		
		private void handleBackFillEventMerger()
		{
			if(this.backFilledEventMerger == null)
			{
				return;
			}
			SessionData.BackFilledEventArgs[] localBackFilledEvents;
			lock(this.backFilledEvents)
			{
				// The queue is copied and cleared under its lock, so new backfill events can be
				// queued while this batch is processed.
				localBackFilledEvents = this.backFilledEvents.ToArray();
				this.backFilledEvents.Clear();
			}
			foreach(SessionData.BackFilledEventArgs e in localBackFilledEvents)
			{
				foreach(SessionData backFilledSession in e.BackFilledSessions)
				{
					lock(this.MarketDataTreeLock)
					{
						if(backFilledSession.IsDisposed)
						{
							continue;	
						}
						// When the backfill merged a source bar into a target bar of this session,
						// the target gets a new snapshot built from both bars' snapshots.
						if((e.TargetMergedBar != null) && (e.TargetMergedBar.Parent == backFilledSession))
						{
							e.TargetMergedBar.Tag(AdBarOfDataTag, new AdBarOfData(this.Ad.AdBars, true, new AdBarOfData[] {e.SourceMergedBar.Tag(AdBarOfDataTag) as AdBarOfData, e.TargetMergedBar.Tag(AdBarOfDataTag) as AdBarOfData}));
						}
						// The whole session's chain is rebuilt or removed, because each record
						// depends on the one before it.
						if(backFilledSession.IsPriorSession && !this.Ad.AdProps.Strategies.ProjectTrueAuctionHistoryInPriors)
						{
							this.removeSessionCumData(backFilledSession);
						}
						else
						{
							this.createSessionCumData(backFilledSession);
						}
					}
				}
			}
			AdPlatformHub.RequestGC();
		}
		
		private void removeSessionCumData(SessionData session)
		{
			foreach(BarData barData in session.BarDataByBar.Values)
			{
				barData.Tag(AdCumOfDataTag, null);
			}
		}
		
		private void createSessionCumData(SessionData session)
		{
			// Walks bars in BarDataByBar's enumeration order and chains each record to the
			// previous one. A bar without a snapshot still gets a record, built with a null
			// snapshot.
			AdCumOfData prevAdCumOfData = null;
			foreach(BarData barData in session.BarDataByBar.Values)
			{
				AdBarOfData adBarOfData = barData.Tag(AdBarOfDataTag) as AdBarOfData;
				AdCumOfData adCumOfData = new AdCumOfData(this.Ad.AdBars, adBarOfData, barData, prevAdCumOfData);
				barData.Tag(AdCumOfDataTag, adCumOfData);
				prevAdCumOfData = adCumOfData;
			}
		}		
		
		internal Boolean TryGetOfDataForBar(BarData barData, out AdBarOfData adBarOfData)
		{
			// Returns true only when the tag exists and is an AdBarOfData. A missing tag, or one
			// of another type, yields false and a null output.
			return (adBarOfData = barData.Tag(AdBarOfDataTag) as AdBarOfData) != null;
		}
		
		internal Boolean TryGetOfDataForBar(Int32 barId, out AdBarOfData adBarOfData)
		{
			BarData barData;
			if(this.SessionData.TryGetBar(barId, out barData))
			{
				return this.TryGetOfDataForBar(barData, out adBarOfData);
			}
			adBarOfData = null;
			return false;
		}
		
		internal Boolean TryGetOfDataForParentBar(PriceData priceData, out AdBarOfData adBarOfData)
		{
			// Looks up the snapshot of the bar that owns this price level. A price with no parent
			// bar yields false.
			if(priceData.Parent == null)
			{
				adBarOfData = null;
				return false;
			}
			return (adBarOfData = priceData.Parent.Tag(AdBarOfDataTag) as AdBarOfData) != null;
		}		
		
		internal Boolean TryGetCumOfDataAtBar(BarData barData, out AdCumOfData adCumOfData)
		{
			return (adCumOfData = barData.Tag(AdCumOfDataTag) as AdCumOfData) != null;
		}
		
		internal Boolean TryGetCumOfDataAtBar(Int32 barId, out AdCumOfData adCumOfData)
		{
			BarData barData;
			if(this.SessionData.TryGetBar(barId, out barData))
			{
				return this.TryGetCumOfDataAtBar(barData, out adCumOfData);
			}
			adCumOfData = null;
			return false;
		}
	}
}
