/*
 * Base class for strategies that add the AuctionDashboard indicator and reach its components
 * through that indicator's AdNinjaScriptInterface. A lifetime counter, checked and advanced under
 * ThreadLock, makes each of AdInitialize, AdOnStartUp and AdOnTermination run at most once. This
 * holds even though NinjaTrader callbacks and the interface can both trigger them. Exceptions from
 * these hooks are logged and reported through handleExceptionAsync. A failed start sets
 * adStartFailed, which stops OnBarUpdate and makes AdIsAlive false.
 */
#region using statements

using Com.AuctionDashboard.Resources;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using System;
using System.Diagnostics;
using System.Windows.Forms;

#endregion

#pragma warning disable 1591

namespace Com.AuctionDashboard.NinjaScript
{
    public abstract partial class AdStrategy : NinjaTrader.Strategy.Strategy
    {
        /// <summary>
        /// The one required hook. OnBarUpdate calls it unless the strategy has terminated, failed
        /// to start, or the bar is historical and historical processing is off.
        /// </summary>
        protected abstract void AdOnBarUpdate();
        
        private object ThreadLock = new object();
        /// <summary>
        /// Stages: 0 new, 1 in Initialize, 2 AdInitialize done, 3 in OnStartUp, 4 registered with
        /// the indicator, 5 in AdOnStartUp, 6 AdOnStartUp done, 7 terminated.
        /// </summary>
        private byte lifetime;
        private bool adStartFailed; // AdInitialize or AdOnStartUp threw.

        // AdNinjaScriptInterface exchange with the Ninjascript indicator.
        private AdNinjaScriptInterface AdNsi { get { return AdIndicatorInstance.AdNinjaScriptInterface; } }

        /// <summary>
        /// With TryFlush, live bar updates first flush the market data pump through the latest
        /// last-price bar event.
        /// </summary>
        protected AdSynchronizationPolicy AdSynchronizationPolicy { get; set; }
        /// <summary>
        /// When false, historical bars never reach AdOnBarUpdate.
        /// </summary>
        protected bool AdInvokeAdOnBarUpdateWhileHistorical { get; set; }

        protected NinjaTrader.Indicator.AuctionDashboard AdIndicatorInstance { get; private set; }

        /// <summary>
        /// Returns whether the strategy is active: the strategy instance has been created,
        /// the strategy hasn't terminated and the indicator component is initialized.
        /// </summary>
        protected bool AdIsAlive { get { lock (ThreadLock) { return (lifetime < 7 && !adStartFailed && AdIndicatorInstance != null && AdIndicatorInstance.AdIsInitialized); } } }
        /// <summary>
        /// These accessors read through AdIndicatorInstance, so they are usable only after
        /// Initialize has set it.
        /// </summary>
        protected AdSettings AdSettings { get { return AdNsi.AdSettings; } }
        protected IAdBars AdBars { get { return AdNsi.AdBars; } }
        protected IAdSessionProfiles AdSessionProfiles { get { return AdNsi.AdSessionProfiles; } }
        protected IAdInsideAuction AdInsideAuction { get { return AdNsi.AdInsideAuction; } }
        protected IAdLevelII AdLevelII { get { return AdNsi.AdLevelII; } }
        protected IAdCumDeltas AdCumDeltas { get { return AdNsi.AdCumDeltas; } }
        protected IAdAverageVolumes AdAverageVolumes { get { return AdNsi.AdAverageVolumes; } }
        protected IAdAlerts AdAlerts { get { return AdNsi.AdAlerts; } }

        #region Methods.

        protected IAdBar AdGetBar(int barIndex)
        {
            return AdBars.GetBar(barIndex);
        }

        /// <summary>
        /// Builds the message in one of three ways: the exception text (with any extra message
        /// after " --- "), the message alone, or "[no message].". It logs the result, then plays a
        /// sound and, when forms are open, shows a message box queued with BeginInvoke so the
        /// caller is not blocked.
        /// </summary>
        private void handleExceptionAsync(string methodName, Exception ex, string message)
        {
            if (ex != null)
            {
                message = string.Format(AdResources.AdStrategy_Exception_AdMethodErrorMessage, GetType().Name, methodName, ex.Message + (message == null ? "" : " --- " + message));
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, ex, message);
            }
            else if (message != null)
            {
                message = string.Format(AdResources.AdStrategy_Exception_AdMethodErrorMessage, GetType().Name, methodName, message);
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, message);
            }
            else
            {
                message = string.Format(AdResources.AdStrategy_Exception_AdMethodErrorMessage, GetType().Name, methodName, "[no message].");
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, message);
            }

            // Fire a sound and display a messagebox only if we are running in the Control Center.
            if (Application.OpenForms.Count > 0)
            {
                // Prefers the form named ControlCenterForm and falls back to the first open form.
                Form form = Application.OpenForms[0]; foreach (Form f in Application.OpenForms) { if (f.Name.Equals("ControlCenterForm")) { form = f; break; } }
                form.BeginInvoke(new MethodInvoker(() =>
                {
                    System.Media.SystemSounds.Exclamation.Play();
                    MessageBox.Show(message, AdResources.AdStrategy_Exception_DialogCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }));
            }
            else
            {
                System.Media.SystemSounds.Exclamation.Play();
            }
        }
        
        #endregion // Methods.

        #region Strategy event handlers.

        protected sealed override void Initialize()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".Initialize().");

            // Only the first call goes on. It creates the indicator and adds it before running
            // AdInitialize.
            lock (ThreadLock) { if (lifetime != 0) { return; } else { lifetime = 1; }
                AdIndicatorInstance = AuctionDashboard();
                Add(AdIndicatorInstance);
            }

            try
            {
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, GetType().Name, ".AdInitialize().");
                AdInitialize();
                lock (ThreadLock) { lifetime = 2; } // Initialize complete.
            }
            catch (Exception ex)
            {
                // lifetime stays at 1, so OnStartUp later returns without registering.
                lock (ThreadLock) { adStartFailed = true; } // Initialize failed.
                handleExceptionAsync("AdInitialize", ex, null);
            }
        }
        
        protected sealed override void OnStartUp()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".OnStartUp().");

            // Goes on only if AdInitialize succeeded (stage 2).
            lock (ThreadLock) { if (lifetime != 2) { return; } else { lifetime = 3; }
            }

            base.OnStartUp();

            lock (ThreadLock) {
                AdIndicatorInstance.AddAdStrategy(this);
                lifetime = 4; // We are added to the AdNinjaScriptInterface, from now on we may only terminate from OnTermination().
            }

            // If the indicator is not yet initialized, lifetime stays at 4 until the interface's
            // AddAdStrategies calls InvokeAdOnStartUp.
            if (AdIndicatorInstance.AdIsInitialized) { InvokeAdOnStartUp(); }
        }

        internal void InvokeAdOnStartUp()
        {
            // The guard at stage 4 makes AdOnStartUp run once, even when both OnStartUp and the
            // interface call this method.
            lock (ThreadLock) { if (lifetime != 4) { return; } else { lifetime = 5; }
            }

            try
            {
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, GetType().Name + ".AdOnStartUp().");
                AdOnStartUp();
            }
            catch (Exception ex)
            {
                // The strategy is unregistered, but lifetime stays at 5, so termination still runs
                // later.
                AdNinjaScriptInterface adNsi; lock (ThreadLock) { adNsi = AdNsi; adStartFailed = true; } // AdOnStartUp failed.
                if (adNsi != null) { adNsi.RemoveAdStrategy(this); }

                handleExceptionAsync("AdOnStartUp", ex, null);
                return;
            }
            


            lock (ThreadLock) { lifetime = 6; // AdOnStartUp complete.
            }
        }
        
        protected sealed override void OnTermination()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".OnTermination().");

            base.OnTermination();

            InvokeAdOnTermination();
        }
        
        internal void InvokeAdOnTermination()
        {
            try
            {
                // Stages 1 through 6 terminate. Stage 0 and a second call (already at 7, for
                // example OnTermination followed by OnLifeTimeStatus) return early, yet the
                // finally block still runs the removal.
                lock (ThreadLock) { if (lifetime == 0 || lifetime > 6) { return; } else { lifetime = 7; // Lifetime is complete now.
                } }

                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, GetType().Name + ".AdOnTermination().");
                AdOnTermination();
            }
            catch (Exception ex)
            {
                handleExceptionAsync("AdOnTermination", ex, null);
            }
            finally
            {
                AdNinjaScriptInterface adNsi; lock(ThreadLock) { adNsi = AdNsi; }
                // Leaving the list is harmless when the interface has already cleared it during
                // dispose.
                if (adNsi != null) { adNsi.RemoveAdStrategy(this); } // Can throw
            }
        }

        protected sealed override void OnLifeTimeStatus()
        {
            AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".OnLifeTimeStatus(): LifeTime=", LifeTime, ".");
            base.OnLifeTimeStatus();

            if (LifeTime == NinjaTrader.Cbi.LifeTimeStatus.Terminated)
            {
                AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Debug, "OnLifeTimeStatus: Will Terminate.");
                InvokeAdOnTermination();
            }
        }

        protected sealed override void OnBarUpdate()
        {
            // Stops bar processing after termination or after a failed start.
            lock (ThreadLock) { if (lifetime > 6 || adStartFailed) { return; } }
            if (Historical)
            {
                if (!AdInvokeAdOnBarUpdateWhileHistorical) { return; }
            }
            else
            {
                // The indicator is updated before the optional flush, so live bars see its latest
                // state.
                AdIndicatorInstance.Update();

                // AdStrategy thread may only process bar after market data has been processed:
                if (AdSynchronizationPolicy == AdSynchronizationPolicy.TryFlush) { AdIndicatorInstance.AdMarketData.AdMarketDataPump.FlushThrough(flushThroughLastLast, false, 1, ref flushThroughLastLastIndex); } // May throw
            }

            AdOnBarUpdate(); // May throw
        }
        private int flushThroughLastLastIndex;
        /// <summary>
        /// Selects last-price events that carry a bar id of 0 or more, and stores the index in the
        /// same field that FlushThrough receives by ref.
        /// </summary>
        private bool flushThroughLastLast(AdMarketDataPump.NtDataEvent evt, int index)
        {
            if (evt.IsLast && evt.ObuBarId >= 0) { flushThroughLastLastIndex = index; return true; }
            else { return false; }
        }

        #endregion // Strategy event handlers.

        #region Virtual interface implementation.

        /// <summary>
        /// All three are optional and do nothing by default.
        /// </summary>
        protected virtual void AdInitialize() { } // Optional virtual implementation.
        protected virtual void AdOnStartUp() { } // Optional virtual implementation.
        protected virtual void AdOnTermination() { } // Optional virtual implementation.

        #endregion // Virtual interface implementation.
    }
}
