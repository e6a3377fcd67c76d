/*
 * Base class for indicators that attach to exactly one AuctionDashboard indicator and reach its
 * data through it. The platform's Initialize, OnStartUp, OnBarUpdate, OnTermination and
 * OnLifeTimeStatus overrides are sealed here; each one moves the byte lifetime forward under
 * ThreadLock and then calls the matching protected Ad* hook. OnStartUp finds the dashboard in the
 * indicator's own Indicators, its Strategy or its ChartControl and registers with it. AdOnStartUp
 * runs at once if the dashboard is already initialized; otherwise it waits for a call to the
 * internal InvokeAdOnStartUp. Each stage returns early unless lifetime holds the expected earlier
 * value, so repeated or out-of-order platform calls do nothing. Failures are logged and reported
 * in a non-blocking message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Com.CalriNo.Util;
using Com.AuctionDashboard;
using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard.NinjaScript
{
    public abstract class AdIndicator : NinjaTrader.Indicator.Indicator
    {
        /// <summary>
        /// Guards lifetime, adStartFailed and AdIndicatorInstance, which platform callbacks read
        /// and write from more than one thread.
        /// </summary>
        private Object ThreadLock = new Object();
        private bool adStartFailed; // AdOnStartUp threw
        /// <summary>
        /// Each transition checks the previous value under ThreadLock, so every stage runs at most
        /// once.
        /// </summary>
        private byte lifetime; // 0 = invalid, 1 = Initializing, 2 = Initialized, 3 = StartingUp, 4 = StartedUp, 5 = AdStartingUp, 6= AdStartedUp, 7 = Terminated
        /// <summary>
        /// Passed by ref to FlushThrough on each realtime bar update; flushThroughLastLast also
        /// writes it when it matches an event.
        /// </summary>
        private int flushThroughLastLastIndex;

        // abstract method
        protected abstract void AdOnBarUpdate();

        /// <summary>
        /// Dereferences AdIndicatorInstance, so it throws NullReferenceException while no dashboard
        /// is attached, for example before OnStartUp or after a failed lookup.
        /// </summary>
        private AdNinjaScriptInterface AdNsi
        {
            get { return AdIndicatorInstance.AdNinjaScriptInterface; }
        }

        /// <summary>
        /// Read on realtime bars only: TryFlush makes OnBarUpdate flush pending market data through
        /// the last Last event that carries a bar id.
        /// </summary>
        protected AdSynchronizationPolicy AdSynchronizationPolicy { get; set; }
        /// <summary>
        /// When false, historical bars return before AdOnBarUpdate.
        /// </summary>
        protected bool AdInvokeAdOnBarUpdateWhileHistorical { get; set; }

        protected NinjaTrader.Indicator.AuctionDashboard AdIndicatorInstance { get; private set; }
        /// <summary>
        /// Because lifetime &lt; 7 also holds for values 0 to 6, this does not require AdOnStartUp
        /// to have finished; it only excludes termination, a failed start and a missing or
        /// uninitialized dashboard.
        /// </summary>
        protected bool AdIsAlive 
        { 
            get 
            { 
                lock (ThreadLock)
                    return lifetime < 7 && !adStartFailed && AdIndicatorInstance != null && AdIndicatorInstance.AdIsInitialized;
            } 
        }

        /// <summary>
        /// These accessors all go through AdNsi, so they need an attached dashboard.
        /// </summary>
        protected AdSettings AdSettings { get { return AdNsi.AdSettings; } }
        protected IAdBars AdBars { get { return AdNsi.AdBars; } }
        protected IAdSessionProfiles AdSessionProfiles { get { return AdNsi.AdSessionProfiles; } }
        protected IAdInsideAuction AdInsideAuction { get { return AdNsi.AdInsideAuction; } }
        protected IAdLevelII AdLevelII { get { return AdNsi.AdLevelII; } }
        protected IAdCumDeltas AdCumDeltas { get { return AdNsi.AdCumDeltas; } }
        protected IAdAverageVolumes AdAverageVolumes { get { return AdNsi.AdAverageVolumes; } }
        protected IAdAlerts AdAlerts { get { return AdNsi.AdAlerts; } }
        protected IAdBar AdGetBar(int barIndex) { return AdBars.GetBar(barIndex); }

        /// <summary>
        /// Formats one message from the type name, method name and text, logs it, then plays a
        /// sound and queues a message box on the UI thread. With no open forms, only the sound
        /// plays.
        /// </summary>
        private void handleExceptionAsync(string methodName, Exception ex, string message)
        {
            // this method can be both called by and run on the Order's thread, which is different from the UI thread
            // which is why this operation is carried out asynchronously
            var resultMessage = "";
            if (ex != null)
            {
                // Any extra message is appended after " --- " to the exception text.
                resultMessage = string.Format(AdResources.AdIndicator_Exception_AdMethodErrorMessage, GetType().Name, methodName, (ex.Message + (message == null ? "" : " --- " + message)));
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, ex, resultMessage);
            }
            else if (message != null)
            {
                resultMessage = string.Format(AdResources.AdIndicator_Exception_AdMethodErrorMessage, GetType().Name, methodName, message);
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, resultMessage);
            }
            else
            {
                resultMessage = string.Format(AdResources.AdIndicator_Exception_AdMethodErrorMessage, GetType().Name, methodName, "[no message].");
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, resultMessage);
            }

            // BeginInvoke needs a form that owns a UI thread, which is why at least one open form
            // is required.
            if (Application.OpenForms.Count > 0)
            {
                // Don't show modal dialog because NinjaTrader will freeze if the Order's thread is blocked.
                var form = Application.OpenForms[0];
                // Prefers the Control Center window and falls back to the first open form.
                foreach (Form form1 in Application.OpenForms)
                {
                    if (form1.Name.Equals("ControlCenterForm"))
                    {
                        form = form1;
                        break;
                    }
                }

                // BeginInvoke queues the dialog and returns, so the calling thread is never
                // blocked waiting for the user.
                form.BeginInvoke(new MethodInvoker(() =>
                {
                    System.Media.SystemSounds.Exclamation.Play();
                    MessageBox.Show(resultMessage, AdResources.AdIndicator_Exception_DialogCaption, MessageBoxButtons.OK, MessageBoxIcon.Error); // play sound before showing dialog
                }));
            }
            else System.Media.SystemSounds.Exclamation.Play();
        }

        /// <summary>
        /// Collects every AuctionDashboard in ienum; ad ends up as the last one found. Returns
        /// true, after reporting the names, only when there are two or more; with zero or one it
        /// returns false and ad is null or that single instance.
        /// </summary>
        private bool failIfMoreThan1AdIn(System.Collections.IEnumerable ienum, string methodName, string ienumSource, out NinjaTrader.Indicator.AuctionDashboard ad)
        {
            ad = null;
            var list = new List<NinjaTrader.Indicator.AuctionDashboard>();
            foreach (var o in ienum)
            {
                if (o is NinjaTrader.Indicator.AuctionDashboard)
                {
                    list.Add((NinjaTrader.Indicator.AuctionDashboard)o);
                    ad = (NinjaTrader.Indicator.AuctionDashboard)o;
                }
            }

            if (list.Count > 1)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("More than one AuctionDashboard was found in ").Append(ienumSource).Append(": ");
                foreach (var ad1 in list) sb.Append("[").Append(ad1.GetToString).Append("] ");
                sb.Append("Aborting ").Append(methodName).Append(".");
                handleExceptionAsync(methodName, null, sb.ToString());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Succeeds only when every location that holds a dashboard holds the same one. Example:
        /// Indicators has A and ChartControl has A gives A; Indicators has A and ChartControl has B
        /// fails and lists both.
        /// </summary>
        private bool trySetAdIndicatorInstance(string methodName)
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".tryAddAdIndicatorInstance (", methodName, ").");

            // Cleared first so that a failed lookup leaves no dashboard attached, which
            // OnBarUpdate and AdIsAlive then treat as not running.
            AdIndicatorInstance = null;

            // Check for an instance directly under Indicators
            NinjaTrader.Indicator.AuctionDashboard AdIndicatorInstance1;
            if (failIfMoreThan1AdIn(Indicators, methodName, "Indicators", out AdIndicatorInstance1)) return false;

            // Check for an instance within a Strategy
            NinjaTrader.Indicator.AuctionDashboard AdIndicatorInstance2 = null;
            // Strategy and ChartControl can be null, and those sources are then skipped.
            if (Strategy != null && failIfMoreThan1AdIn(Strategy.Indicators, methodName, "Strategy", out AdIndicatorInstance2)) return false;

            // Check for an instance within a ChartControl
            NinjaTrader.Indicator.AuctionDashboard AdIndicatorInstance3 = null;
            if (ChartControl != null && failIfMoreThan1AdIn(ChartControl.Indicators, methodName, "ChartControl", out AdIndicatorInstance3)) return false;
            
            // Only one instance must be found
            if (AdIndicatorInstance1 != null)
            {
                if ((AdIndicatorInstance2 == null || AdIndicatorInstance1 == AdIndicatorInstance2) && 
                    (AdIndicatorInstance3 == null || AdIndicatorInstance1 == AdIndicatorInstance3))
                {
                    this.AdIndicatorInstance = AdIndicatorInstance1;
                }
            }
            else if (AdIndicatorInstance2 != null)
            {
                if (AdIndicatorInstance3 == null || AdIndicatorInstance2 == AdIndicatorInstance3)
                {
                    this.AdIndicatorInstance = AdIndicatorInstance2;
                }
            }
            else if (AdIndicatorInstance3 != null) this.AdIndicatorInstance = AdIndicatorInstance3;

            // Still null here either because nothing was found or because the sources held
            // different instances.
            if (this.AdIndicatorInstance == null)
            {
                if (AdIndicatorInstance1 == null && AdIndicatorInstance2 == null && AdIndicatorInstance3 == null)
                {
                    handleExceptionAsync(methodName, null, "No AuctionDashboard instance found.");
                }
                else
                {
                    var sb = new System.Text.StringBuilder();
                    sb.Append("Found more than one AuctionDashboard: [").Append(AdIndicatorInstance1 == null ? "" : AdIndicatorInstance1.GetToString)
                      .Append("] [").Append(AdIndicatorInstance2 == null ? "": AdIndicatorInstance2.GetToString)
                      .Append("] [").Append(AdIndicatorInstance3 == null ? "" : AdIndicatorInstance3.GetToString)
                      .Append("]. Aborting ").Append(methodName).Append(".");

                    handleExceptionAsync(methodName, null, sb.ToString());
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs AdInitialize once, moving lifetime from 0 to 1 to 2. If it throws, lifetime stays
        /// at 1, so OnStartUp returns early and the indicator never starts.
        /// </summary>
        protected sealed override void Initialize()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".Initialize().");
            lock (ThreadLock)
                if (lifetime != 0) return;
                else lifetime = 1;

            try
            {
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, GetType().Name, ".AdInitialize().");

                AdInitialize();

                lock (ThreadLock)
                    lifetime = 2;
            }
            catch (Exception ex)
            {
                handleExceptionAsync("AdInitialize", ex, null);
            }
        }

        /// <summary>
        /// Proceeds only from lifetime 2. A failed lookup leaves lifetime at 3, so AdOnStartUp
        /// never runs. Lookup and registration happen under one lock so lifetime reaches 4 only
        /// together with a registered instance.
        /// </summary>
        protected sealed override void OnStartUp()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".OnStartUp().");

            lock (ThreadLock)
                if (lifetime != 2) return;
                else lifetime = 3;

            base.OnStartUp();

            lock (ThreadLock)
            {
                if (!trySetAdIndicatorInstance("OnStartUp")) return;

                AdIndicatorInstance.AddAdIndicator(this); 
                lifetime = 4;
            }

            // Outside the lock; if the dashboard is not initialized yet, lifetime stays 4 until
            // InvokeAdOnStartUp is called again.
            if (AdIndicatorInstance.AdIsInitialized) InvokeAdOnStartUp();
        }

        /// <summary>
        /// Moves lifetime from 4 to 5 and, on success, to 6. If AdOnStartUp throws, lifetime stays
        /// 5, adStartFailed is set and the indicator unregisters, which stops OnBarUpdate.
        /// </summary>
        internal void InvokeAdOnStartUp()
        {
            lock (ThreadLock)
                if (lifetime != 4) return;
                else lifetime = 5;

            try
            {
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, GetType().Name + ".AdOnStartUp().");

                AdOnStartUp();
            }
            catch (Exception ex)
            {
                // failure, remove AdIndicator from NsiIndicators
                AdNinjaScriptInterface ad;
                // AdNsi is safe to read here because lifetime 4 was reached only after
                // AdIndicatorInstance was set.
                lock (ThreadLock) { ad = AdNsi; adStartFailed = true; }

                if (ad != null) ad.RemoveAdIndicator(this);

                handleExceptionAsync("AdOnStartUp", ex, null);
                return;
            }

            lock (ThreadLock)
                lifetime = 6;
        }

        /// <summary>
        /// Both this and OnLifeTimeStatus lead to InvokeAdOnTermination, whose lifetime check lets
        /// AdOnTermination run at most once.
        /// </summary>
        protected sealed override void OnTermination()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".OnTermination().");
            // don't lock anything

            base.OnTermination();

            InvokeAdOnTermination();
        }

        internal void InvokeAdOnTermination()
        {
            try
            {
                lock (ThreadLock)
                {
                    // 0 means Initialize never ran. Values 1 to 6 all proceed, so a start that
                    // failed part-way still gets AdOnTermination.
                    if (lifetime == 0 || lifetime > 6) return; // an OnLifeTimeStatus notice might have already set lifetime = 7
                    lifetime = 7;
                }

                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, GetType().Name + ".AdOnTermination().");
                AdOnTermination();
            }
            catch (Exception ex)
            {
                handleExceptionAsync("AdOnTermination", ex, null);
            }
            finally
            {
                // The finally block also runs after the early return above, so unregistering is
                // attempted on every call, including repeats.
                AdNinjaScriptInterface ad;
                // AdIndicatorInstance is checked first because AdNsi would throw on null.
                lock (ThreadLock) ad = AdIndicatorInstance == null ? null : AdNsi;

                if (ad != null) ad.RemoveAdIndicator(this);
            }
        }

        protected sealed override void OnLifeTimeStatus()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".OnLifeTimeStatus(): LifeTime=", LifeTime, ".");
            // don't lock anything

            base.OnLifeTimeStatus();

            // A Terminates status starts termination before OnTermination arrives.
            if (LifeTime == NinjaTrader.Cbi.LifeTimeStatus.Terminates)
            {
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, "OnLifeTimeStatus: Will Terminate.");
                InvokeAdOnTermination();
            }
        }

        /// <summary>
        /// Returns at once when terminated, when start-up failed or when no dashboard is attached.
        /// On realtime bars the dashboard is updated and optionally flushed before the derived hook
        /// runs.
        /// </summary>
        protected sealed override void OnBarUpdate()
        {
            lock (ThreadLock)
                if (lifetime > 6 || adStartFailed || AdIndicatorInstance == null) return;

            if (Historical)
            {
                if (!AdInvokeAdOnBarUpdateWhileHistorical) return;
            }
            else
            {
                AdIndicatorInstance.Update();
                if (AdSynchronizationPolicy == AdSynchronizationPolicy.TryFlush) AdIndicatorInstance.AdMarketData.AdMarketDataPump.FlushThrough(flushThroughLastLast, false, AdMarketDataEventType.Last, ref flushThroughLastLastIndex);
            }

            AdOnBarUpdate();
        }

        /// <summary>
        /// Match predicate for FlushThrough: accepts a Last event with a non-negative ObuBarId and
        /// records its index.
        /// </summary>
        private bool flushThroughLastLast(AdMarketDataPump.NtDataEvent evt, int index)
        {
            if (evt.IsLast && evt.ObuBarId >= 0)
            {
                flushThroughLastLastIndex = index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Default hooks do nothing; derived classes override only the ones they need.
        /// </summary>
        protected virtual void AdInitialize() { }
        protected virtual void AdOnStartUp() { }
        protected virtual void AdOnTermination() { }
    }
}
