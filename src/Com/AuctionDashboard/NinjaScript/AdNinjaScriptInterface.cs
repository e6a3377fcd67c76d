/*
 * Builds and owns the dashboard's data components (settings, bars, session profiles, inside
 * auction, Level II, cumulative deltas, average volumes, alerts), keeps the registered indicators
 * and strategies, and routes event callbacks to one of three threads. OnInitialize creates the
 * components. OnIsInitialized then applies the stored event-thread policy, which creates the
 * dedicated pump when that policy is chosen. ProcessEvent sends each action to the main thread,
 * the dedicated pump or the market data pump thread, depending on that policy. EventLock guards
 * the policy, the pump and both registration lists. OnDispose stops the pump and runs termination
 * for every registered indicator and strategy.
 */
#region using statements
using NinjaTrader.Data;
using NinjaTrader.MarketAnalyzer;
using Sd = System.Drawing;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using Com.CalriNo.MarketData;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Tools;
using NinjaTrader.Gui.Chart;
using System.Linq;

#endregion

#pragma warning disable 1591

namespace Com.AuctionDashboard.NinjaScript
{
    #region AdNinasScriptInterface class

    /// <summary>
    /// A class that represents the NinjaScript connection.
    /// </summary>
    internal class AdNinjaScriptInterface : AbstractAdComponent
    {
        /// <summary>
        /// Exists only while the policy is the dedicated thread and the component is initialized;
        /// it is created in SetEventThreadPolicy and disposed there on a policy change or in
        /// OnDispose.
        /// </summary>
        private AdNinjaScriptInterfaceEventPump eventPump;

        private bool dedicatedThreadAboveNormalPriority;

        private object EventLock = new object();
        /// <summary>
        /// -1 means no policy has been chosen yet, and OnIsInitialized turns it into 0 (main
        /// thread); while it is -1, ProcessEvent matches no branch and dispatches nothing.
        /// </summary>
        private int eventThreadPolicy = -1;
        /// <summary>
        /// Shared with the market data tree, so reads here are serialized with its updates.
        /// </summary>
        object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }
        private SessionData SessionData { get { return Ad.AdMarketData.SessionData; } }

        private List<AdIndicator> adIndicators = new List<AdIndicator>(1);
        private List<AdStrategy> adStrategies = new List<AdStrategy>(1);



        /// <summary>
        /// The logger is cloned from the market data logger template under this component's name.
        /// </summary>
        internal AdNinjaScriptInterface(NinjaTrader.Indicator.AuctionDashboard ad)
            : base(ad) { ExchangeManagedLogger(AdClientDebugger.CreateNewLoggerFromTemplate(ad.AdClientDebugger.MarketDataLogger, "AdNinjaScriptInterface")); }

        /// <summary>
        /// AdSettings is not registered with AddChild; the other components are, and the inside
        /// auction, Level II and alerts components also receive this interface.
        /// </summary>
        protected override void OnInitialize()
        {
            AdSettings = new AdSettings(Ad);
            
            AdBars = new AdBars(Ad); AddChild((AbstractAdComponent)AdBars); 
            AdSessionProfiles = new AdSessionProfiles(Ad); AddChild((AbstractAdComponent)AdSessionProfiles); 
            AdInsideAuction = new AdInsideAuction(Ad, this); AddChild((AbstractAdComponent)AdInsideAuction); 
            AdLevelII = new AdLevelII(Ad, this); AddChild((AbstractAdComponent)AdLevelII); 
            AdCumDeltas = new AdCumDeltas(Ad); AddChild((AbstractAdComponent)AdCumDeltas); 
            AdAverageVolumes = new AdAverageVolumes(Ad); AddChild((AbstractAdComponent)AdAverageVolumes);
            AdAlerts = new AdAlerts(Ad, this); AddChild((AbstractAdComponent)AdAlerts);
        }

        protected override void OnIsInitialized()
        {
            lock (EventLock)
            {
                // A policy set through SetEventThreadPolicy before initialization is kept;
                // otherwise the main thread is the default.
                if (eventThreadPolicy == -1) { eventThreadPolicy = 0; }
                // IsInitialized is already true here, so the setter goes past its early return and
                // creates the pump if the policy is the dedicated thread.
                SetEventThreadPolicy(eventThreadPolicy, dedicatedThreadAboveNormalPriority); // Start event thread after the Ad.AdMarketData.AdMarketDataPump has started.
            }
        }

        protected override void OnDispose()
        {
            // The lists are copied and cleared under the lock, but termination runs outside it, so
            // subclass code does not hold EventLock. The RemoveAdStrategy call that termination
            // makes then finds nothing to remove.
            AdIndicator[] adIndicators; AdStrategy[] adStrategies;
            lock (EventLock)
            {
                if (eventPump != null) { eventPump.Dispose(); eventPump = null; }

                adIndicators = this.adIndicators.ToArray(); this.adIndicators.Clear();
                adStrategies = this.adStrategies.ToArray(); this.adStrategies.Clear();
            }

            foreach (AdIndicator adIndicator in adIndicators) { adIndicator.InvokeAdOnTermination(); }
            foreach (AdStrategy adStrategy in adStrategies) { adStrategy.InvokeAdOnTermination(); }
        }

        /// <summary>
        /// Holding EventLock keeps the policy and the pump consistent while an action is being
        /// dispatched, for example during a policy switch.
        /// </summary>
        internal void ProcessEvent(Action eventInvoker)
        {
            lock (EventLock)
            {
                if (eventThreadPolicy == EventPolicyMainThread) { Ad.AdEvents.BeginInvokeOnMainThread(eventInvoker); }
                else if (eventThreadPolicy == EventPolicyDedicatedThread) { eventPump.EnqueueEvent(eventInvoker); }
                else if (eventThreadPolicy == EventPolicyMarketDataPumpThread) { Ad.AdMarketData.AdMarketDataPump.BeginInvoke(eventInvoker); }
            }
        }

        /// <summary>
        /// Sets the thread that processes events: the main thread, a dedicated thread or the market data pump thread.
        /// </summary>
        public void SetEventThreadPolicy(int policy, bool dedicatedThreadAboveNormalPriority)
        {
            lock (EventLock)
            {
                // Clamps the policy to the range 0..2, so 5 becomes 2 (market data pump) and -3
                // becomes 0 (main thread).
                eventThreadPolicy = Math.Min(Math.Max(policy, EventPolicyMainThread), EventPolicyMarketDataPumpThread);
                this.dedicatedThreadAboveNormalPriority = dedicatedThreadAboveNormalPriority;

                // Before initialization the values are only stored.
                if (!IsInitialized) { return; } // Will start from OnIsInitialized().

                if (eventPump != null)
                {
                    // The policy stays dedicated, so the existing pump is kept and only its
                    // priority changes.
                    if (eventThreadPolicy == EventPolicyDedicatedThread) { eventPump.SetEventPumpThreadPriority(this.dedicatedThreadAboveNormalPriority); return; }
                    else
                    {
                        // Re-dispatch pending events.
                        Action[] evts, acts; acts = eventPump.DisposeAndRetrieve(out evts); eventPump = null;
                        // Here the policy is no longer dedicated and eventPump is null, so the
                        // queued events and then the queued actions are re-sent to the new target
                        // through ProcessEvent.
                        foreach (Action evt in evts) { ProcessEvent(evt); }
                        foreach (Action act in acts) { ProcessEvent(act); }
                    }
                }

                // Reached at initialization or when switching into the dedicated policy from
                // another one.
                if (eventThreadPolicy == EventPolicyDedicatedThread) { eventPump = new AdNinjaScriptInterfaceEventPump(Ad, Logger, this.dedicatedThreadAboveNormalPriority ? ThreadPriority.AboveNormal : ThreadPriority.Normal); }
            }
        }
        /// <summary>
        /// The clamp relies on these values running 0, 1, 2 in this order.
        /// </summary>
        private const int EventPolicyMainThread = 0;
        private const int EventPolicyDedicatedThread = 1;
        private const int EventPolicyMarketDataPumpThread = 2;



        internal AdSettings AdSettings { get; private set; }

        /// <summary>
        /// The Auction Dashboard bar series.
        /// </summary>
        internal IAdBars AdBars { get; private set; }

        /// <summary>
        /// The Session Profiles.
        /// </summary>
        internal IAdSessionProfiles AdSessionProfiles { get; private set; }

        /// <summary>
        /// The Inside Market Auction.
        /// </summary>
        internal IAdInsideAuction AdInsideAuction { get; private set; }

        /// <summary>
        /// The Level II data.
        /// </summary>
        internal IAdLevelII AdLevelII { get; private set; }

        /// <summary>
        /// A cumulative delta series.
        /// </summary>
        internal IAdCumDeltas AdCumDeltas { get; private set; }

        /// <summary>
        /// An average total, up, down and neutral volume calculation.
        /// </summary>
        internal IAdAverageVolumes AdAverageVolumes { get; private set; }

        /// <summary>
        /// Alerts.
        /// </summary>
        internal IAdAlerts AdAlerts { get; private set; }



        /// <summary>
        /// Each startup callback runs while EventLock is held. A failing strategy calls
        /// RemoveAdStrategy from inside that callback, which re-enters the lock on the same thread.
        /// </summary>
        internal void AddAdIndicators(params AdIndicator[] adIndicators)
        {
            lock (EventLock)
            {
                this.adIndicators.AddRange(adIndicators);
                foreach (AdIndicator adIndicator in adIndicators) { adIndicator.InvokeAdOnStartUp(); }
            }
        }

        /// <summary>
        /// List.Remove takes out the first match and does nothing if the item is absent.
        /// </summary>
        internal void RemoveAdIndicator(AdIndicator adIndicator)
        {
            lock (EventLock) { adIndicators.Remove(adIndicator); }
        }

        internal void AddAdStrategies(params AdStrategy[] adStrategies)
        {
            lock (EventLock)
            {
                this.adStrategies.AddRange(adStrategies);
                foreach (AdStrategy adStrategy in adStrategies) { adStrategy.InvokeAdOnStartUp(); }
            }
        }

        internal void RemoveAdStrategy(AdStrategy adStrategy)
        {
            lock (EventLock) { adStrategies.Remove(adStrategy); }
        }

        #region Public indicators interface

        /// <summary>
        /// Returns false before initialization. Otherwise it looks up the bar's cumulative delta
        /// under the tree lock and wraps it in a new AdCumDelta.
        /// </summary>
        internal bool TryGetCumDelta(int barIndex, out IAdCumDelta adCumDelta)
        {

            if (!IsInitialized) { adCumDelta = null; return false; }

            SessionData.CumDelta cumDelta;
            lock (MarketDataTreeLock)
            {

                if (SessionData.TryGetCumDelta(barIndex, out cumDelta)) { adCumDelta = new AdCumDelta(Ad, cumDelta); return true; }
                else { adCumDelta = null; return false; }
            }
        }
        
        #endregion // Public indicators interface.

        #region Implementation

        #region Queued event processing

        /// <summary>
        /// Runs queued actions on its own named thread, but only once the indicator reports it is
        /// initialized.
        /// </summary>
        private sealed class AdNinjaScriptInterfaceEventPump : EventPump<Action>
        {
            NinjaTrader.Indicator.AuctionDashboard ad;
            /// <summary>
            /// Remembered so the error handler can name the event that threw.
            /// </summary>
            Action lastEvent = null;

            internal AdNinjaScriptInterfaceEventPump(NinjaTrader.Indicator.AuctionDashboard ad, ManagedLogger logger, ThreadPriority threadPriority) : base()
            {
                this.ad = ad;
                ExchangeManagedLogger(logger);

                StartPump("AdNinjaScriptInterface[" + ad.AdGUID + "] EventPump Thread.", threadPriority);
            }

            internal void SetEventPumpThreadPriority(bool aboveNormal) { SetThreadPriority(aboveNormal ? ThreadPriority.AboveNormal : ThreadPriority.Normal); }

            protected override void HandleEvent(QueueWithIndex<Action> evts)
            {
                // Drains the whole queue in one call, invoking the events in FIFO order.
                while (evts.Count > 0)
                {
                    lastEvent = evts.Dequeue();
                    lastEvent.Invoke();
                }
            }

            protected override bool OnEventPumpUnhandledException(Exception ex, bool invokingAction, QueueWithIndex<Action> evts)
            {
                // The message text differs for an Action and for a queued event; in both cases the
                // failed item is not run again.
                Logger.LogAndPrint(ManagedLogger.LogLevel.Error, ex, "AdNinjaScriptInterface: caught exception while invoking ", invokingAction ? "Action. The Action will not be re-attempted." : "Event: " + lastEvent + ". The event will not be re-attmpted.");
                return true;
            }

            /// <summary>
            /// Takes every queued event at once, but only after the indicator is initialized; until
            /// then the events remain queued.
            /// </summary>
            protected override bool CanHandleEvent(QueueWithIndex<Action> events, out int handleEventsCount) { handleEventsCount = events.Count; return ad.AdIsInitialized; }

            protected override bool CanInvokeAction() { return ad.AdIsInitialized; }
        }

        #endregion // Queued event processing.

        #endregion // Implementation.
    }

    #endregion // AdNinjaScriptInterface class
}
