/*
 * Buffers ask, bid, last and market-depth updates as NtDataEvent items and replays them on a
 * dedicated pump thread into the market-data tree. Lasts go into MarketDataManager,
 * AggregatingTick and SessionData, quotes go into MarketDataManager, and depth changes go into
 * LiiPriceLadder. CanHandleEvent sizes each batch so lasts and non-lasts are never mixed, and it
 * holds lasts back until their bar id is known, either from OnBarUpdate or from the timestamp.
 * HandleEvent applies a batch under MarketDataTreeLock, raises Last for each tick and a merged
 * LastAggregated, then requests a chart refresh. Initialize has to run first, because it starts
 * the pump thread, and that thread creates the merger.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using NinjaTrader.Gui.Chart;
using Com.CalriNo.Util;
using Com.CalriNo.Util.EventMergers;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard.MarketData
{
    internal class AdMarketDataPump :
        EventPump<AdMarketDataPump.NtDataEvent>, IAdIsThreadSafe
    {
        // Consructors for main and virtual instances....

        internal AdMarketDataPump(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            // The main instance takes its lock, session data, manager and ladder from
            // Ad.AdMarketData. It builds its own AggregatingTick, which MarketDataLastEventArgs
            // then wraps.
            Ad = ad;
            MarketDataTreeLock = Ad.AdMarketData.MarketDataTreeLock;
            SessionData = Ad.AdMarketData.SessionData;
            MarketDataManager = Ad.AdMarketData.MarketDataManager;
            LiiPriceLadder = Ad.AdMarketData.LiiPriceLadder;
            AggregatingTick = new AggregatingTick();
            marketDataLastEventArgs = new MarketDataLastEventArgs(AggregatingTick);
            ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            IsMainInstance = true;
        }

        /// <summary>
        /// A secondary instance gets the tree lock and data objects passed in, so it can share them
        /// with another instance. Post methods only enqueue on this kind of instance.
        /// </summary>
        internal AdMarketDataPump(NinjaTrader.Indicator.AuctionDashboard ad,
            object marketDataTreeLock, SessionData sessionData,
            MarketDataManager marketDataManager, AggregatingTick aggregatingTick,
            LiiPriceLadder liiPriceLadder)
        {
            Ad = ad;
            MarketDataTreeLock = marketDataTreeLock;
            SessionData = sessionData;
            MarketDataManager = marketDataManager;
            AggregatingTick = aggregatingTick;
            LiiPriceLadder = liiPriceLadder;
            marketDataLastEventArgs = new MarketDataLastEventArgs(AggregatingTick);
            IsMainInstance = false;
            // This random number only tells this instance's pump thread name apart from the main
            // one's.
            guid = NinjaTrader.Indicator.AuctionDashboard.AdRandom.Next();
            ExchangeManagedLogger(AdClientDebugger.CreateNewLoggerFromTemplate(
                Ad.AdClientDebugger.MarketDataLogger, "AdMarketDataPump"));
        }


        // Event Handlers.....

        private void handleChartEvent(object sender, AdChartEventArgs e)
        {
            // Recomputes the same condition Initialize uses. The result is true only for a main,
            // non-headless instance whose display mode is not Default, and it controls the chart
            // refresh after quote and depth batches.
            if (AdChartEventArgsState.DisplayModeChanged == e.State)
                isAvVisible = IsMainInstance && !Ad.AdIsHeadlessInstance &&
                             !(DirectOutputDisplayMode.Default == Ad.AdProps.Chart.DisplayMode);
        }

        internal event EventHandler<MarketDataLastEventArgs> Last
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventLast += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventLast -= value; }
        }

        private void onLast(int barId, bool isNewBar)
        {
            // Each tick counts toward the merged LastAggregated event, even when no Last handler
            // is attached.
            lastAggregatedEventMerger.Update();
            // Copies the delegate to a local so a concurrent unsubscribe between the null check
            // and the call cannot cause a null invoke.
            EventHandler<MarketDataLastEventArgs> el = eventLast;
            if (null != el)
            {
                // One args object is reused for every tick, so handlers see BarId and IsNewBar
                // change on the next call and should not keep it.
                marketDataLastEventArgs.SetProperties(barId, isNewBar);
                el(this, marketDataLastEventArgs);
            }
        }

        internal event EventHandler<EventArgs> LastAggregated
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventLastAggregated += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventLastAggregated -= value; }
        }


        // Properties.....

        internal bool IsMainInstance { get; private set; }


        // Constants....

        internal static ThreadPriority DefaultThreadPriority  { get { return ThreadPriority.Normal; } }
        internal static ThreadPriority ElevatedThreadPriority { get { return ThreadPriority.AboveNormal; } }


        // Methods.....

        internal int LastAggregatedWindowMsecs
        {
            get
            {
                int result;
                lock (ThreadLock) { result = lastAggregatedEventMerger.MaxDelayMsecs; }
                return result;
            }
            set
            {
                // Clamps the window to 20 to 1000 ms. For example, 5 becomes 20 and 5000 becomes
                // 1000. The merger is created on pump thread start, so this needs the thread to be
                // running.
                lock (ThreadLock) { lastAggregatedEventMerger.MaxDelayMsecs = Math.Max(20, Math.Min(1000, value)); }
            }
        }

        internal void Initialize()
        {
            // If the instance is not registered as thread safe, no pump thread is started and
            // queued events are never handled.
            if (!Ad.AdNotifyIsThreadSafe(this))
                return;
            if (IsMainInstance)
            {
                isAvVisible = IsMainInstance && !Ad.AdIsHeadlessInstance &&
                             !(DirectOutputDisplayMode.Default == Ad.AdProps.Chart.DisplayMode);
                Ad.AdEvents.ChartEvent += handleChartEvent;
                // Only the main instance listens for display-mode changes; it unsubscribes again
                // in OnEventPumpThreadExit.
                StartPump("Auction Dashboard[" + Ad.AdGUID + "] AdMarketDataPump Thread.",
                    DefaultThreadPriority);
                return;
            }
            StartPump("Auction Dashboard[" + Ad.AdGUID + "]---" + guid + " AdMarketDataPump Thread.",
                DefaultThreadPriority);
        }

        // Event pump thread .....

        protected override void OnEventPumpThreadStart()
        {
            // The merger is created on the pump thread itself, and its callback raises
            // LastAggregated with the usual local-copy null check.
            lastAggregatedEventMerger = Ad.AdEvents.EventMergers.Create(5000/* 5s */, 200/* 1/5s */,
                delegate() { EventHandler<EventArgs> e = eventLastAggregated; if (null != e) e(this, EventArgs.Empty); });
            Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdMarketDataPump.OnEventPumpThreadStart: isMainInstance=",
                IsMainInstance);
            Ad.AdEvents.NotifyThreadStart(AdEventManager.ThreadType.BackgroundThread);
        }

        public void AdIsThreadSafe(bool adIsThreadSafe)
        {
            // Called back through IAdIsThreadSafe; a false value shuts the pump down.
            if (!adIsThreadSafe)
                Dispose();
        }

        protected override void OnEventPumpThreadAbort()
        {
            try
            {
                Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdMarketDataPump.OnEventPumpThreadAbort: isMainInstance=",
                    IsMainInstance);
                // Exceptions from logging or disposal are caught and logged as warnings so the
                // abort path finishes.
                lastAggregatedEventMerger.Dispose();
            }
            catch (Exception e)
            {
                Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, e, "AdMarketDataPump.OnEventPumpThreadExit: catching exception: ",
                    e.Message);
            }
        }

        protected override void OnEventPumpThreadExit()
        {
            try
            {
                Ad.AdEvents.NotifyThreadExit(AdEventManager.ThreadType.BackgroundThread);
                Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdMarketDataPump.OnEventPumpThreadExit: isMainInstance=",
                    IsMainInstance);
                lastAggregatedEventMerger.Dispose();
            }
            catch (Exception e)
            {
                Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, e, "AdMarketDataPump.OnEventPumpThreadExit: catching exception: ",
                    e.Message);
            }
            // Runs outside the try, so the handler is removed even if notification or disposal
            // threw.
            if (IsMainInstance)
                Ad.AdEvents.ChartEvent -= handleChartEvent;
        }

        internal void ElevatePriority() { TrySetThreadPriority(ElevatedThreadPriority); }
        internal void RestoreDefaultPriority() { TrySetThreadPriority(DefaultThreadPriority); }

        internal bool FlushElevated(int millisecondsTimeout)
        {
            ElevatePriority();
            // Priority is raised only for the length of the flush, and the Flush result is passed
            // through unchanged.
            bool oldActive = Flush(millisecondsTimeout);
            RestoreDefaultPriority();
            return oldActive;
        }

        internal void PostLastEvent(DateTime time, double price, long volume, int barId)
        {
            // Only secondary instances accept posted lasts, and only with a known bar id, so these
            // events skip the bar-id wait in CanHandleEvent.
            if (!IsMainInstance && 0 <= barId)
                EnqueueEvent(NtDataEvent.Last(time, price, volume, barId));
        }

        internal void PostAskBidEvent(bool isAsk, DateTime time, double price, long volume)
        {
            if (IsMainInstance)
                return;
            if (isAsk)
                EnqueueEvent(NtDataEvent.Ask(time, price, volume));
            else
                EnqueueEvent(NtDataEvent.Bid(time, price, volume));
        }

        protected override void HandleEvent(QueueWithIndex<NtDataEvent> evts)
        {
            // CanHandleEvent never mixes lasts and non-lasts in one batch, so the head's kind is
            // the kind of the whole batch.
            if (evts.Peek().IsLast)   // The real-time LAST records should already be CBI.Operation.Last...
            {
                while (0 < evts.Count)
                {
                    bool isNewBar = false;
                    NtDataEvent evt = evts.Dequeue();
                    // Each last takes the lock separately, so readers of the tree can get in
                    // between ticks of a long batch.
                    lock (MarketDataTreeLock)
                    {
                        try
                        {
                            // BeginEndUpdate brackets the update; the finally makes sure the end
                            // call happens even if UpdateLast or AddTick throws.
                            AggregatingTick.BeginEndUpdate(true);
                            MarketDataManager.UpdateLast(evt.Time, evt.Price, evt.Volume, AggregatingTick);
                            // Elided lasts carry -2, and they still update prices and raise Last,
                            // but they add no tick to any bar. AddTick returning true marks the
                            // start of a new bar.
                            if (0 <= evt.ObuBarId && SessionData.AddTick(evt.ObuBarId, AggregatingTick))
                                isNewBar = true;
                        }
                        finally
                        {
                            AggregatingTick.BeginEndUpdate(false);
                        }
                    }
                    // Raised outside the lock so handlers can take their time without blocking
                    // writers of the tree.
                    onLast(evt.ObuBarId, isNewBar);
                    if (isNewBar && IsMainInstance)
                        Ad.AdEvents.BeginInvokeEvent(this, new AdMarketDataEventArgs(AdMarketDataEventArgsState.NewBar, evt.ObuBarId));
                }
                // A headless main instance refreshes once per batch of lasts, not once per tick.
                if (Ad.AdIsHeadlessInstance && IsMainInstance)
                    Ad.AdChart.RefreshAsync();
            }
            else
            {
                // The whole quote and depth batch is applied under a single lock. Depth flags are
                // tested before IsAsk because depth events also set IsAsk.
                lock (MarketDataTreeLock)
                {
                    while (0 < evts.Count)
                    {
                        NtDataEvent evt = evts.Dequeue();
                        if (evt.IsDepthUpdate)
                            LiiPriceLadder.Update(evt.IsAsk, evt.Price, evt.Volume);
                        else if (evt.IsDepthInsert)
                            LiiPriceLadder.Insert(evt.IsAsk, evt.Price, evt.Volume);
                        else if (evt.IsDepthRemove)
                            LiiPriceLadder.Remove(evt.IsAsk, evt.Price);
                        else if (evt.IsAsk)
                        {
                            MarketDataManager.UpdateAsk(evt.Price, evt.Volume);
                            // Quote changes also refresh the aggregated tick's captured state.
                            AggregatingTick.CaptureAggregation();
                        }
                        else if (evt.IsBid)
                        {
                            MarketDataManager.UpdateBid(evt.Price, evt.Volume);
                            AggregatingTick.CaptureAggregation();
                        }
                    }
                }
                // Refreshes only when isAvVisible is set, which is never the case for a secondary
                // or headless instance.
                if (isAvVisible)
                    Ad.AdChart.RefreshAsync();
            }
        }

        protected override bool OnEventPumpUnhandledException(Exception ex,
            bool invokingAction, QueueWithIndex<NtDataEvent> evts)
        {
            // Returning true makes any exception non-fatal to the pump loop.
            return true;    // Keep pumping events...
        }

        private bool canHandleEventCountLasts(NtDataEvent evt, int index)
        {
            // Counts a leading run of lasts with known bar ids; returning true at the first other
            // event ends the FindFirst walk.
            if (evt.IsLast && evt.ObuBarId >= 0)
            {
                canHandleEventFindEventsCount++;
                return false;
            }
            return true;
        }

        private bool canHandleEventCountNotLasts(NtDataEvent evt, int index)
        {
            // Counts a leading run of non-last events, so the batch stops at the first last.
            if (!evt.IsLast)
            {
                canHandleEventFindEventsCount++;
                return false;
            }
            return true;
        }

        // CanHandle can be called when there's nothing on the event list. Also,
        // it's split because there are three distinct cases, lasts-unknown, lasts, and non-lasts.
        protected override bool CanHandleEvent(QueueWithIndex<NtDataEvent> events, out int handleEventsCount)
        {
            // Bar ids follow a convention: -1 means not yet known, -2 means elided, and 0 or more
            // means a known bar.
            if (events.Peek().IsLast)
            {
                // Get count of known contiquous events....
                canHandleEventFindEventsCount = 0;
                // For example, a queue of [Last 7, Last 7, Last -1] gives a count of 2, and those
                // two are sent at once.
                events.FindFirst(canHandleEventCountLasts);
                if (0 < canHandleEventFindEventsCount)
                {
                    handleEventsCount = canHandleEventFindEventsCount;
                    return true;    // Have some known events, send these to worker thread ASAP.
                }

                // Now handle unknown case.....
                if (events.Peek().ObuBarId == -1)
                {
                    // With only one unknown last queued, it stays there until more events arrive
                    // or OnBarUpdate sets its bar id.
                    if (1 == events.Count)
                    {
                        handleEventsCount = 0;
                        return false;    // Fell behind, no one around to update chart,
                        // so ignore most recent one and wait for next.
                    }

                    // Since this is a headless bar, we don't ever expect OBU to include it, therefore,
                    // we can calculate the bar id manually since we have the time stamp.
                    if (obuHasRun)
                    {
                        // Once OnBarUpdate has run, the bar is looked up from the timestamp plus
                        // one tick.
                        events.Peek().ObuBarId = Ad.AdBars.GetBar(events.Peek().Time.AddTicks(1));
                        handleEventsCount = 1;
                        return true;    // We know this one.
                    }

                    // Need to wait....
                    waitingEvents++;
                    // waitingEvents only grows before the first OnBarUpdate and is not reset
                    // elsewhere, so the first 19 calls with an unknown head simply wait.
                    if (waitingEvents < 20)
                    {
                        // @NOTE: for .01 sec charts, one observed case is a minute-long wait.....
                        handleEventsCount = 0;
                        return false;    // Wait for result until limit reached...
                    }
                    // From the 21st call onward, the head and the unknown lasts after it are
                    // marked -2 and sent at once.
                    if (waitingEvents > 20)
                    {
                        // spew status message, and forget about them lasts...
                        events.Peek().ObuBarId = -2;
                        handleEventsCount = 1;
                        // Example with [L-1, L-1, L-1, Ask]: the head is marked, then indexes 1
                        // and 2 are marked, the Ask stops the walk, and 3 is returned. With [L-1,
                        // L-1, L-1], index 2 is the final item, so 2 is returned and that item
                        // keeps -1.
                        NtDataEvent ee = events.PeekAt(handleEventsCount);
                        while (ee.IsLast)
                        {
                            if (ee.ObuBarId >= 0 || handleEventsCount == events.Count - 1)
                                break;
                            ee.ObuBarId = -2;
                            handleEventsCount++;
                            ee = events.PeekAt(handleEventsCount);
                        }
                        return true;    // return contiquous known ids first.
                    }
                    // Something is seriously wrong. Nothing has run yet, we're falling
                    // behind dramatically.....  Elide all N-1 of these unknown bar ids, the N'th
                    // one goes out for worker to deal with...
                    if (obuHasRun)
                        waitingEvents = 0;
                    // Reached only on the 20th call: every last except the final queued event is
                    // marked -2. Returning false here leaves them for the next call, where the -2
                    // branch sends them.
                    events.FindFirst(delegate(NtDataEvent evt, int index) 
                    {
                        // Leave last one in the queue for next time, just in case...
                        if (index == events.Count - 1)
                            return true;
                        if (evt.IsLast)
                            evt.ObuBarId = -2;
                        return false;
                    });
                    if (IsMainInstance)
                    {
                        Logger.LogAndPrint(ManagedLogger.LogLevel.Information, "AdMarketDataPump.CanHandleEvent: ",
                         AdResources.AdMarketDataPump_WillElideLasts_StatusMessage);
                        if (!Ad.AdIsHeadlessInstance)
                        {
                            // Delete pump requests status message after a minute....
                            TypedStateTimers timers = Ad.AdEvents.TypedStateTimers;
                            // The timer's callback removes the status message that it keys.
                            TypedStateTimers.StateRef<object> m_Request = timers.Create<object>(null,
                                delegate(TypedStateTimers.StateRef<object> r) { Ad.AdStatusMessages.RemoveStatusMessage(r); });
                            Ad.AdStatusMessages.EnqueueStatusMessage(m_Request,
                                AdResources.AdMarketDataPump_WillElideLasts_StatusMessage);
                            // Fires once after 60000 ms; Timeout.Infinite turns off repeating.
                            m_Request.Start(60000, Timeout.Infinite);
                        }
                    }
                    // Nothing is sent on this call; the next call picks up the lasts now marked
                    // -2.
                    handleEventsCount = 0;
                    return false;
                }

                // Return all of the lasts up to the next unknown id, which will be -2...
                handleEventsCount = 1;
                // Here the head is a last with a negative id other than -1, which in practice is
                // -2.
                while (handleEventsCount < events.Count)
                {
                    NtDataEvent evt = events.PeekAt(handleEventsCount);
                    // Extends the batch over following lasts still marked -2; the first known,
                    // unknown or non-last event ends it.
                    if (!evt.IsLast || evt.ObuBarId != -2)
                        break;
                    handleEventsCount++;
                }
                return true;
            }

            //
            // Handle a sequence of depth inserts, removes, and updates....
            //
            canHandleEventFindEventsCount = 0;
            // Zero is returned as the count only if the head is a last, which this branch already
            // excludes, so at least one event is taken.
            events.FindFirst(canHandleEventCountNotLasts);
            handleEventsCount = canHandleEventFindEventsCount;
            return true;
        }

        /// <summary>
        /// Batches are processed only after the indicator is initialized.
        /// </summary>
        protected override bool CanInvokeAction() { return Ad.AdIsInitialized; }

        internal void OnBarUpdate()
        {
            // From now on, unknown bar ids at the queue head are computed from the timestamp
            // instead of waited for.
            obuHasRun = true;
            // Last bar event is by definition the minimal amount of work we must do,
            // so set that correctly....
            FindLast(setLastObuBarId);
        }

        private bool setLastObuBarId(AdMarketDataPump.NtDataEvent evt, int index)
        {
            if (evt.IsLast)
            {
                // FindLast stops at the newest queued last and gives it the current bar; older
                // unknown lasts are later resolved by timestamp in CanHandleEvent.
                evt.ObuBarId = Ad.CurrentBar;
                return true;
            }
            return false;
        }

        internal void OnMarketData(MarketDataEventArgs evt)
        {
            // Live quotes and lasts enter with bar id -1. Market data types other than Ask, Bid
            // and Last are dropped.
            switch (evt.MarketDataType)
            {
                case MarketDataType.Ask:
                    EnqueueEvent(NtDataEvent.Ask(evt.Time, evt.Price, evt.Volume));
                    break;

                case MarketDataType.Bid:
                    EnqueueEvent(NtDataEvent.Bid(evt.Time, evt.Price, evt.Volume));
                    break;

                case MarketDataType.Last:
                    EnqueueEvent(NtDataEvent.Last(evt.Time, evt.Price, evt.Volume));
                    break;
            }
        }

        internal void OnMarketDepth(MarketDepthEventArgs evt)
        {
            switch (evt.Operation)
            {
                case Operation.Insert:
                    // The side is ask only for MarketDataType.Ask and bid for everything else.
                    // Depth events carry no time.
                    EnqueueEvent(NtDataEvent.Insert(MarketDataType.Ask == evt.MarketDataType,
                                evt.Price, evt.Volume));
                    break;
                case Operation.Update:
                    EnqueueEvent(NtDataEvent.Update(MarketDataType.Ask == evt.MarketDataType,
                                evt.Price, evt.Volume));
                    break;
                case Operation.Remove:
                    EnqueueEvent(NtDataEvent.Remove(MarketDataType.Ask == evt.MarketDataType,
                                evt.Price));
                    break;
            }
        }

        /// <summary>
        /// One queued update. Exactly one kind flag is set by each factory, and ObuBarId is
        /// meaningful only for lasts.
        /// </summary>
        internal class NtDataEvent
        {
            internal static NtDataEvent Ask(DateTime time, double price, long volume)
            {
                return new NtDataEvent() { IsAsk = true, Time = time, Price = price, Volume = volume };
            }

            internal static NtDataEvent Bid(DateTime time, double price, long volume)
            {
                return new NtDataEvent() { IsBid = true, Time = time, Price = price, Volume = volume };
            }

            internal static NtDataEvent Last(DateTime time, double price, long volume)
            {
                return new NtDataEvent() { IsLast = true, Time = time, Price = price, Volume = volume };
            }

            internal static NtDataEvent Last(DateTime time, double price, long volume, int barId)
            {
                return new NtDataEvent() { IsLast = true, Time = time, Price = price, Volume = volume, ObuBarId = barId };
            }

            internal static NtDataEvent Insert(bool isAsk, double price, long volume)
            {
                return new NtDataEvent() { IsDepthInsert = true, IsAsk = isAsk, Price = price, Volume = volume };
            }

            internal static NtDataEvent Update(bool isAsk, double price, long volume)
            {
                return new NtDataEvent() { IsDepthUpdate = true, IsAsk = isAsk, Price = price, Volume = volume };
            }

            internal static NtDataEvent Remove(bool isAsk, double price)
            {
                return new NtDataEvent() { IsDepthRemove = true, IsAsk = isAsk, Price = price };
            }

            /// <summary>
            /// Every event starts with bar id -1 (unknown) unless a factory supplies one.
            /// </summary>
            private NtDataEvent() { ObuBarId = -1; }

            internal int ObuBarId { get; set; }
            internal bool IsLast { get; set; }
            internal bool IsDepthInsert { get; set; }
            internal bool IsDepthRemove { get; set; }
            internal bool IsDepthUpdate { get; set; }
            internal bool IsAsk { get; set; }
            internal bool IsBid { get; set; }
            internal DateTime Time { get; set; }
            internal double Price { get; set; }
            internal long Volume { get; set; }

            public override string ToString()
            {
                if (IsLast) return "NtDataEvent[Last, Time=" + Time + ", Price=" + Price + ", Volume=" + Volume + ", ObuBarId=" + ObuBarId;
                if (IsDepthUpdate) return "NtDataEvent[Depth Update, " + (IsAsk ? "Ask" : "Bid") + ", Price=" + Price + ", Volume=" + Volume;
                if (IsDepthInsert) return "NtDataEvent[Depth Insert, " + (IsAsk ? "Ask" : "Bid") + ", Price=" + Price + ", Volume=" + Volume;
                if (IsDepthRemove) return "NtDataEvent[Depth Remove, " + (IsAsk ? "Ask" : "Bid") + ", Price=" + Price;
                return "NtDataEvent[" + (IsAsk ? "Ask" : "Bid") + Time + ", Price=" + Price + ", Volume=" + Volume;
            }
        }

        internal class MarketDataLastEventArgs : EventArgs
        {
            /// <summary>
            /// Wraps the instance's AggregatingTick, so handlers read the tick state as of the
            /// latest update.
            /// </summary>
            internal MarketDataLastEventArgs(AggregatingTick aggregatingTick) { AggregatingTick = aggregatingTick; }

            internal void SetProperties(int barId, bool isNewBar) { BarId = barId; IsNewBar = isNewBar; }

            internal AggregatingTick AggregatingTick { get; private set; }
            internal int BarId { get; private set; }
            internal bool IsNewBar { get; private set; }
        }

        private int guid;
        private NinjaTrader.Indicator.AuctionDashboard Ad;
        /// <summary>
        /// Guards MarketDataManager, SessionData, AggregatingTick and LiiPriceLadder; anyone
        /// reading them from another thread takes the same lock.
        /// </summary>
        internal object MarketDataTreeLock;
        internal SessionData SessionData;
        internal MarketDataManager MarketDataManager;
        internal AggregatingTick AggregatingTick;
        internal LiiPriceLadder LiiPriceLadder;

        // For event real-time "last" event....
        private MarketDataLastEventArgs marketDataLastEventArgs;
        /// <summary>
        /// Set by the first OnBarUpdate and never cleared in this class.
        /// </summary>
        private bool obuHasRun;
        /// <summary>
        /// Counts how many times CanHandleEvent has waited on an unknown head before any
        /// OnBarUpdate; the thresholds are at 20.
        /// </summary>
        private int waitingEvents;
        // Count of contiquous known ids, so we'll know when we can handle sequential last and non-last events....
        private int canHandleEventFindEventsCount;

        // Event throttler/merger for LastAggregated event...
        private IEventMerger lastAggregatedEventMerger;

        // Control which instance does updates...
        private bool isAvVisible;

        /// <summary>
        /// Backing delegates for the synchronized add and remove accessors.
        /// </summary>
        private EventHandler<MarketDataLastEventArgs> eventLast;
        private EventHandler<EventArgs> eventLastAggregated;

        private ManagedLogger PerformanceLogger { get { return Ad.AdClientDebugger.PerformanceLogger; } }
    }
}
