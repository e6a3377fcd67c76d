/*
 * Moves NinjaTrader trades, quotes and depth changes onto a dedicated event-pump thread and
 * applies them to shared market-data structures under MarketDataTreeLock. The main instance
 * receives raw callbacks through OnMarketData and OnMarketDepth. A secondary instance is fed only
 * through PostLastEvent and PostAskBidEvent, and it shares the lock, session data and ladder it
 * was constructed with. CanHandleEvent decides how many queued events form each batch, holding
 * trades back until they carry a bar id from OnBarUpdate or a bar lookup, and marking them for
 * elision after too long a wait. HandleEvent applies the batch, raises Last for each trade and
 * feeds a merger that coalesces trades into LastAggregated.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Com.CalriNo.Util;
using NinjaTrader.Data;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;

namespace Com.AuctionDashboard
{
    internal class AdMarketDataPump : EventPump<AdMarketDataPump.NtDataEvent>
    {
        /// <summary>
        /// True only for the instance built by the single-argument constructor; it decides which
        /// entry points accept data and whether chart refreshes, NewBar notifications and status
        /// messages are issued.
        /// </summary>
        private bool isMainInstance;
        /// <summary>
        /// Random number used only to make a secondary instance's thread name distinct; it stays 0
        /// on the main instance.
        /// </summary>
        private int guid;
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        private object MarketDataTreeLock;
        private SessionData SessionData;
        private MarketDataManager MarketDataManager;
        private AggregatingTick AggregatingTick;
        private LiiPriceLadder LiiPriceLadder;

        private MarketDataLastEventArgs marketDataLastEventArgs;

        /// <summary>
        /// Set by the first OnBarUpdate on the main instance; from then on an unstamped Last at the
        /// head of the queue gets its bar id from a bar lookup instead of waiting.
        /// </summary>
        private bool obuHasRun;
        /// <summary>
        /// Counts CanHandleEvent calls that found an unstamped Last at the head while OnBarUpdate
        /// had not yet run; 20 is the elision threshold.
        /// </summary>
        private int waitingEvents;
        /// <summary>
        /// Scratch counter written by the FindFirst predicates, which are method groups and cannot
        /// return a count themselves; only meaningful during one CanHandleEvent call on the pump
        /// thread.
        /// </summary>
        private int canHandleEventFindEventsCount;

        /// <summary>
        /// Created on the pump thread at start with 110 for both delay and merge count, and
        /// disposed when the thread aborts or exits.
        /// </summary>
        private EventMerger lastAggregatedEventMerger;

        internal static ThreadPriority DefaultThreadPriority
        {
            get { return ThreadPriority.Normal; }
        }

        internal static ThreadPriority ElevatedThreadPriority
        {
            get { return ThreadPriority.AboveNormal; }
        }

        private ManagedLogger PerformanceLogger
        {
            get { return Ad.AdClientDebugger.PerformanceLogger; }
        }

        /// <summary>
        /// Main instance: takes the lock, session data, manager and ladder from Ad.AdMarketData but
        /// owns a fresh AggregatingTick, which marketDataLastEventArgs wraps for every Last
        /// notification.
        /// </summary>
        internal AdMarketDataPump(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;
            MarketDataTreeLock = Ad.AdMarketData.MarketDataTreeLock;
            SessionData = Ad.AdMarketData.SessionData;
            MarketDataManager = Ad.AdMarketData.MarketDataManager;
            LiiPriceLadder = Ad.AdMarketData.LiiPriceLadder;

            AggregatingTick = new AggregatingTick();
            marketDataLastEventArgs = new MarketDataLastEventArgs(AggregatingTick);

            ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            isMainInstance = true;
        }

        /// <summary>
        /// Secondary instance: every shared structure, including the AggregatingTick, is supplied
        /// by the caller, so its updates land in the caller's data and are guarded by the caller's
        /// lock object.
        /// </summary>
        internal AdMarketDataPump(NinjaTrader.Indicator.AuctionDashboard ad,
                                  object marketDataTreeLock, SessionData sessionData,
                                  MarketDataManager marketDataManager, AggregatingTick aggregatingTick, LiiPriceLadder liiPriceLadder)
        {
            Ad = ad;
            MarketDataTreeLock = marketDataTreeLock;
            SessionData = sessionData;
            MarketDataManager = marketDataManager;

            AggregatingTick = aggregatingTick;
            LiiPriceLadder = liiPriceLadder;

            marketDataLastEventArgs = new MarketDataLastEventArgs(AggregatingTick);

            isMainInstance = false;
            guid = NinjaTrader.Indicator.AuctionDashboard.AdRandom.Next();
            ExchangeManagedLogger(AdClientDebugger.CreateNewLoggerFromTemplate(Ad.AdClientDebugger.MarketDataLogger, "AdMarketDataPump"));
        }

        /// <summary>
        /// Starts the pump thread; a secondary instance's name adds its random number so two pumps
        /// for one dashboard can be told apart.
        /// </summary>
        internal void Initialize()
        {
            if (isMainInstance)
            {
                StartPump("Auction Dashboard[" + Ad.AdGUID + "] AdMarketDataPump Thread.", DefaultThreadPriority);
            }
            else
            {
                StartPump("Auction Dashboard[" + Ad.AdGUID + "]---" + guid + " AdMarketDataPump Thread.", DefaultThreadPriority);
            }
        }

        protected override void OnEventPumpThreadStart()
        {
            lastAggregatedEventMerger = new EventMerger(110, 110, handleLastAggregatedEventMerger);
            Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdMarketDataPump.OnEventPumpThreadStart: isMainInstance=", isMainInstance);
        }

        protected override void OnEventPumpThreadAbort()
        {
            lastAggregatedEventMerger.Dispose();
            Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdMarketDataPump.OnEventPumpThreadAbort: isMainInstance=", isMainInstance);
        }

        protected override void OnEventPumpThreadExit()
        {
            lastAggregatedEventMerger.Dispose();
            Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdMarketDataPump.OnEventPumpThreadExit: isMainInstance=", isMainInstance);
        }

        internal void ElevatePriority()
        {
            SetThreadPriority(ElevatedThreadPriority);
        }

        internal void RestoreDefaultPriority()
        {
            SetThreadPriority(DefaultThreadPriority);
        }

        /// <summary>
        /// Runs Flush at raised priority, then restores normal priority; the result is whatever
        /// Flush returned for the timeout.
        /// </summary>
        internal bool FlushElevated(int millisecondsTimeout)
        {
            ElevatePriority();
            bool flushed = Flush(millisecondsTimeout);
            RestoreDefaultPriority();
            return flushed;
        }

        /// <summary>
        /// Copies time, price and volume out of the NinjaTrader args into a queued event; any type
        /// other than Ask, Bid or Last is dropped. Lasts queued here start with ObuBarId -1 and
        /// must wait for a bar id.
        /// </summary>
        private void TryEnqueue(MarketDataEventArgs marketDataEvent)
        {
            if (marketDataEvent.MarketDataType == MarketDataType.Ask)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsAsk = true;
                ntDataEvent.Time = marketDataEvent.Time;
                ntDataEvent.Price = marketDataEvent.Price;
                ntDataEvent.Volume = marketDataEvent.Volume;
                EnqueueEvent(ntDataEvent);
            }
            else if (marketDataEvent.MarketDataType == MarketDataType.Bid)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsBid = true;
                ntDataEvent.Time = marketDataEvent.Time;
                ntDataEvent.Price = marketDataEvent.Price;
                ntDataEvent.Volume = marketDataEvent.Volume;
                EnqueueEvent(ntDataEvent);
            }
            else if (marketDataEvent.MarketDataType == MarketDataType.Last)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsLast = true;
                ntDataEvent.Time = marketDataEvent.Time;
                ntDataEvent.Price = marketDataEvent.Price;
                ntDataEvent.Volume = marketDataEvent.Volume;
                EnqueueEvent(ntDataEvent);
            }
        }

        /// <summary>
        /// Depth events keep a reference to the original args instead of copying fields; a non-null
        /// DepthEvent is what routes them to the ladder in HandleEvent. Other operations are
        /// dropped.
        /// </summary>
        private void TryEnqueue(MarketDepthEventArgs depthEvent)
        {
            if (depthEvent.Operation == NinjaTrader.Cbi.Operation.Insert)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsDepthInsert = true;
                ntDataEvent.DepthEvent = depthEvent;
                EnqueueEvent(ntDataEvent);
            }
            else if (depthEvent.Operation == NinjaTrader.Cbi.Operation.Remove)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsDepthRemove = true;
                ntDataEvent.DepthEvent = depthEvent;
                EnqueueEvent(ntDataEvent);
            }
            else if (depthEvent.Operation == NinjaTrader.Cbi.Operation.Update)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsDepthUpdate = true;
                ntDataEvent.DepthEvent = depthEvent;
                EnqueueEvent(ntDataEvent);
            }
        }

        /// <summary>
        /// Only a secondary instance accepts these, and only with a bar id already known, so such
        /// events pass the first check in CanHandleEvent at once; negative ids are ignored.
        /// </summary>
        internal void PostLastEvent(DateTime time, double price, long volume, int barId)
        {
            if (!isMainInstance && barId >= 0)
            {
                NtDataEvent ntDataEvent = new NtDataEvent();
                ntDataEvent.IsLast = true;
                ntDataEvent.Time = time;
                ntDataEvent.Price = price;
                ntDataEvent.Volume = volume;
                ntDataEvent.ObuBarId = barId;
                EnqueueEvent(ntDataEvent);
            }
        }

        /// <summary>
        /// Secondary-only quote; IsAsk and IsBid are set as opposites, so exactly one of them is
        /// true.
        /// </summary>
        internal void PostAskBidEvent(bool isAsk, DateTime time, double price, long volume)
        {
            if (isMainInstance)
            {
                return;
            }
            NtDataEvent ntDataEvent = new NtDataEvent();
            ntDataEvent.IsAsk = isAsk;
            ntDataEvent.IsBid = !isAsk;
            ntDataEvent.Time = time;
            ntDataEvent.Price = price;
            ntDataEvent.Volume = volume;
            EnqueueEvent(ntDataEvent);
        }

        /// <summary>
        /// CanHandleEvent builds batches of Lasts only or of non-Lasts only, so the head event
        /// tells which loop to run.
        /// </summary>
        protected override void HandleEvent(QueueWithIndex<NtDataEvent> evts)
        {
            bool refreshChart = false;
            NtDataEvent ntDataEvent;

            if (evts.Peek().IsLast)
            {
                while (evts.Count > 0)
                {
                    bool newBar = false;
                    // The lock is taken per trade and released before onLast, so Last handlers and
                    // other lock users can interleave with a long run of trades.
                    lock (MarketDataTreeLock)
                    {
                        ntDataEvent = evts.Dequeue();
                        try
                        {
                            // BeginEndUpdate(true) and the false in finally bracket each trade's
                            // aggregation even if UpdateLast throws.
                            AggregatingTick.BeginEndUpdate(true);
                            MarketDataManager.UpdateLast(ntDataEvent.Time, ntDataEvent.Price, ntDataEvent.Volume, AggregatingTick);
                            // Only trades with a real bar id reach SessionData; elided events (-2)
                            // still update MarketDataManager and the aggregating tick but stay out
                            // of the bar data. AddTick returning true flags a new bar.
                            if (ntDataEvent.ObuBarId >= 0 &&
                                SessionData.AddTick(ntDataEvent.ObuBarId, AggregatingTick))
                            {
                                newBar = true;
                            }
                        }
                        finally
                        {
                            AggregatingTick.BeginEndUpdate(false);
                        }
                    }
                    onLast(ntDataEvent.ObuBarId, newBar);
                    if (newBar && isMainInstance)
                    {
                        // NewBar is raised through BeginInvokeEvent, and only by the main
                        // instance.
                        Ad.AdEvents.BeginInvokeEvent(this,
                            new AdMarketDataEventArgs(AdMarketDataEventArgsState.NewBar, ntDataEvent.ObuBarId));
                    }
                }
                refreshChart = true;   
            }
            else
            {
                // Quotes and depth changes are applied under one lock for the whole batch.
                lock (MarketDataTreeLock)
                {
                    // Display mode 2 suppresses the refresh for quote and depth batches; Last
                    // batches always request one.
                    if (Ad.AdProps.Chart.DisplayMode != 2 && evts.Count > 0)
                    {
                        refreshChart = true;
                    }

                    while (evts.Count > 0)
                    {
                        ntDataEvent = evts.Dequeue();
                        // Ask and bid events carry no DepthEvent; such an event with neither flag
                        // set matches no branch and is ignored.
                        if (ntDataEvent.DepthEvent == null)
                        {
                            if (ntDataEvent.IsAsk)
                            {
                                MarketDataManager.UpdateAsk(ntDataEvent.Price, ntDataEvent.Volume);
                                AggregatingTick.CaptureAggregation();
                            }
                            else if (ntDataEvent.IsBid)
                            {
                                MarketDataManager.UpdateBid(ntDataEvent.Price, ntDataEvent.Volume);
                                AggregatingTick.CaptureAggregation();
                            }
                        }
                        else if (ntDataEvent.IsDepthUpdate)
                        {
                            LiiPriceLadder.Update(ntDataEvent.DepthEvent);
                        }
                        else if (ntDataEvent.IsDepthInsert)
                        {
                            LiiPriceLadder.Insert(ntDataEvent.DepthEvent);
                        }
                        else if (ntDataEvent.IsDepthRemove)
                        {
                            LiiPriceLadder.Remove(ntDataEvent.DepthEvent);
                        }
                    }
                }
            }

            // A refresh is requested only by the main instance and only when the dashboard is not
            // headless.
            if (!Ad.AdIsHeadlessInstance && refreshChart && isMainInstance)
            {
                Ad.AdChart.RefreshAsync();
            }
        }

        /// <summary>
        /// Returns true for every exception raised while handling.
        /// </summary>
        protected override bool OnEventPumpUnhandledException(Exception ex, bool invokingAction,
            QueueWithIndex<NtDataEvent> evts)
        {
            return true;
        }

        /// <summary>
        /// FindFirst predicate: counts leading Lasts that already have a bar id and returns true at
        /// the first event that is not one, which stops the scan.
        /// </summary>
        private bool canHandleEventCountLasts(NtDataEvent evt, int index)
        {
            if (evt.IsLast && evt.ObuBarId >= 0)
            {
                ++canHandleEventFindEventsCount;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts leading non-Lasts and stops at the first Last, so a quote batch never contains a
        /// trade.
        /// </summary>
        private bool canHandleEventCountNotLasts(NtDataEvent evt, int index)
        {
            if (!evt.IsLast)
            {
                ++canHandleEventFindEventsCount;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses how many head events the next HandleEvent may take; returning false with count 0
        /// leaves the queue waiting. A head Last with ObuBarId -1 waits for OnBarUpdate to stamp
        /// it, or, once OnBarUpdate has run, gets a bar by time lookup; otherwise after 20 tries
        /// the Lasts are marked -2 for elision.
        /// </summary>
        protected override bool CanHandleEvent(QueueWithIndex<NtDataEvent> events, out int handleEventsCount)
        {
            if (!Ad.AdIsInitialized)
            {
                handleEventsCount = 0;
                return false;
            }

            if (events.Peek().IsLast)
            {
                canHandleEventFindEventsCount = 0;
                events.FindFirst(canHandleEventCountLasts);
                if (canHandleEventFindEventsCount > 0)
                {
                    // accept the leading last events that already carry a bar id
                    handleEventsCount = canHandleEventFindEventsCount;
                    return true;
                }

                // ObuBarId here is -1 (not yet assigned) or -2 (elided); -2 falls through to the
                // batch at the end.
                if (events.Peek().ObuBarId == -1)
                {
                    // With one event queued the head Last is held back whatever obuHasRun is; it
                    // is only looked up or elided once another event is behind it.
                    if (events.Count == 1)
                    {
                        //only one last event pending
                        handleEventsCount = 0;
                        return false;
                    }
                    if (obuHasRun)
                    {
                        // Looks up the bar for a time one 100-nanosecond tick after the trade and
                        // handles that single event.
                        events.Peek().ObuBarId = Ad.AdBars.GetBar(events.Peek().Time.AddTicks(1));
                        handleEventsCount = 1;
                        return true;
                    }
                    // While OnBarUpdate has not run, calls 1 to 19 wait, call 20 marks the queue
                    // and still waits, and from call 21 on each new unstamped head is elided at
                    // once.
                    ++waitingEvents;
                    if (waitingEvents < 20)
                    {
                        handleEventsCount = 0;
                        return false;
                    }
                    // Marks the head and the Lasts right behind it as -2, stopping at a stamped
                    // Last, a non-Last, or the final queued event, which stays unmarked. Example:
                    // Last(-1), Last(-1), Last(5) gives count 2 with the first two marked -2.
                    if (waitingEvents > 20)
                    {
                        events.Peek().ObuBarId = -2;    // this marks the event to be elided
                        handleEventsCount = 1;
                        NtDataEvent evt = events.PeekAt(handleEventsCount);
                        while (evt.IsLast)
                        {
                            if (evt.ObuBarId >= 0 || handleEventsCount == events.Count - 1)
                            {
                                break;
                            }
                            evt.ObuBarId = -2;  // this marks the event to be elided
                            ++handleEventsCount;
                            evt = events.PeekAt(handleEventsCount);
                        }
                        return true;
                    }
                    if (obuHasRun)
                    {
                        // reset the waiting events counter
                        waitingEvents = 0;
                    }
                    // find all the lasts and mark them as to be elided
                    events.FindFirst((evt, index) =>
                    {
                        if (index == events.Count - 1)
                        {
                            // do not elide the final event in the queue
                            return true;
                        }
                        if (evt.IsLast)
                        {
                            evt.ObuBarId = -2;    // this marks the event to be elided
                        }
                        return false;
                    });
                    if (isMainInstance)
                    {
                        Logger.LogAndPrint(ManagedLogger.LogLevel.Information, "AdMarketDataPump.CanHandleEvent: ",
                            Resources.AdResources.AdMarketDataPump_WillElideLasts_StatusMessage);
                        // The status message is tied to a timer whose callback removes it, started
                        // with 60000 ms.
                        var statusMessage = Ad.AdTypedStateTimers
                            .CreateOnUi<object>(null, s =>
                            {
                                Ad.AdStatusMessages.RemoveStatusMessage(s);
                            });
                        Ad.AdStatusMessages.EnqueueStatusMessage(statusMessage, Resources.AdResources.AdMarketDataPump_WillElideLasts_StatusMessage);
                        statusMessage.Start(60000, -1);
                    }
                    handleEventsCount = 0;
                    return false;
                }

                // accept the first last event and the following lasts that are marked to be elided
                handleEventsCount = 1;
                while (handleEventsCount < events.Count)
                {
                    NtDataEvent evt = events.PeekAt(handleEventsCount);
                    if (!evt.IsLast || evt.ObuBarId != -2)
                    {
                        break;
                    }
                    ++handleEventsCount;
                }
                return true;
            }

            // Head is not a Last: take the run of non-Lasts up to the first Last.
            canHandleEventFindEventsCount = 0;
            events.FindFirst(canHandleEventCountNotLasts);
            handleEventsCount = canHandleEventFindEventsCount;
            return true;
        }

        /// <summary>
        /// Actions are held off until the dashboard is initialized, matching the first check in
        /// CanHandleEvent.
        /// </summary>
        protected override bool CanInvokeAction()
        {
            return Ad.AdIsInitialized;
        }

        /// <summary>
        /// Main instance only: stamps Ad.CurrentBar onto a queued Last found by FindLast and
        /// records that OnBarUpdate has run, which changes how CanHandleEvent treats unstamped
        /// trades.
        /// </summary>
        internal void OnBarUpdate()
        {
            if (!isMainInstance)
            {
                return;
            }
            obuHasRun = true;
            FindLast(setLastObuBarId);
        }

        /// <summary>
        /// Returns true at the first Last it reaches, so one event is stamped per call; it
        /// overwrites any existing id, including -2.
        /// </summary>
        private bool setLastObuBarId(NtDataEvent evt, int index)
        {
            if (evt.IsLast)
            {
                evt.ObuBarId = Ad.CurrentBar;
                return true;
            }
            return false;
        }

        internal void OnMarketData(MarketDataEventArgs evt)
        {
            if (!isMainInstance)
            {
                return;
            }
            TryEnqueue(evt);
        }

        internal void OnMarketDepth(MarketDepthEventArgs evt)
        {
            if (!isMainInstance)
            {
                return;
            }
            TryEnqueue(evt);
        }

        /// <summary>
        /// Access goes through ThreadLock because the merger lives on the pump thread, and it
        /// exists only once that thread has started. Values are clamped to 1..10000 and the merge
        /// count follows the delay: 0 becomes 1, 50000 becomes 10000.
        /// </summary>
        internal int LastAggregatedWindowMsecs
        {
            get
            {
                int maxDelayMsecs;
                lock (ThreadLock)
                {
                    maxDelayMsecs = lastAggregatedEventMerger.MaxDelayMsecs;
                }
                return maxDelayMsecs;
            }
            set
            {
                lock (ThreadLock)
                {
                    lastAggregatedEventMerger.MaxDelayMsecs = Math.Max(1, Math.Min(10000, value));
                    lastAggregatedEventMerger.MaxMergeCount = lastAggregatedEventMerger.MaxDelayMsecs;
                }
            }
        }

        /// <summary>
        /// Raised on the pump thread once per processed trade, after the lock is released.
        /// </summary>
        internal event EventHandler<MarketDataLastEventArgs> Last;

        /// <summary>
        /// One args instance is reused and overwritten for every trade, so handlers must read
        /// BarId, IsNewBar and the AggregatingTick during the call and not keep the args.
        /// </summary>
        private void onLast(int barId, bool isNewBar)
        {
            lastAggregatedEventMerger.Update();
            marketDataLastEventArgs.SetProperties(barId, isNewBar);
            
            EventHandler<MarketDataLastEventArgs> handler = Last;
            if (handler != null)
            {
                handler(this, marketDataLastEventArgs);
            }
        }

        internal class MarketDataLastEventArgs : EventArgs
        {
            internal MarketDataLastEventArgs(AggregatingTick aggregatingTick)
            {
                AggregatingTick = aggregatingTick;
            }

            internal void SetProperties(int barId, bool isNewBar)
            {
                BarId = barId;
                IsNewBar = isNewBar;
            }

            internal AggregatingTick AggregatingTick { get; private set; }

            internal int BarId { get; private set; }

            internal bool IsNewBar { get; private set; }
        }

        /// <summary>
        /// Queued unit of work. ObuBarId is -1 until a bar is assigned, a bar index once stamped,
        /// and -2 for a trade to be left out of SessionData.
        /// </summary>
        internal class NtDataEvent
        {
            internal NtDataEvent()
            {
                ObuBarId = -1;
            }

            internal int ObuBarId { get; set; }

            internal bool IsLast { get; set; }

            internal bool IsAsk { get; set; }

            internal bool IsBid { get; set; }

            internal DateTime Time { get; set; }

            internal double Price { get; set; }

            internal long Volume { get; set; }

            internal bool IsDepthInsert { get; set; }

            internal bool IsDepthRemove { get; set; }

            internal bool IsDepthUpdate { get; set; }

            internal MarketDepthEventArgs DepthEvent { get; set; }

            /// <summary>
            /// The label follows the flag order Last, Ask, Bid, Insert, Remove, with Update as the
            /// fallback; depth events print the depth args' own fields.
            /// </summary>
            public override string ToString()
            {
                return "NtDataEvent[" +
                       (IsLast
                            ? "Last"
                            : (IsAsk
                                   ? "Ask"
                                   : (IsBid
                                          ? "Bid"
                                          : (IsDepthInsert
                                                 ? "Depth Insert"
                                                 : (IsDepthRemove ? "Depth Remove" : "Depth Update"))))) +
                       (DepthEvent == null
                            ? ", ObuBarId=" + ObuBarId + ", Time=" + Time + ", Price=" + Price + ", Volume=" + Volume
                            : ", Time=" + DepthEvent.Time + ", Price=" + DepthEvent.Price + ", Volume=" +
                              DepthEvent.Volume);
            }
        }

        internal event EventHandler<EventArgs> LastAggregated;

        /// <summary>
        /// Merger callback that raises LastAggregated, skipped until the dashboard is initialized.
        /// </summary>
        private void handleLastAggregatedEventMerger()
        {
            if (!Ad.AdIsInitialized)
            {
                return;
            }
            EventHandler<EventArgs> handler = LastAggregated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
