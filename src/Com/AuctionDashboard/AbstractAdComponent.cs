/*
 * Base class for dashboard components that form a parent/child tree around one shared dashboard
 * object. Initialize runs the subclass hook and then initializes the children, while Dispose tears
 * down the children last-added-first, runs its own hook and detaches from its parent. Each of
 * these raises a property-changed notification through the dashboard's event manager once it
 * finishes. Subclasses reach the dashboard's bars, settings, events and timers through
 * pass-through properties, and log through a swappable logger.
 */
namespace Com.AuctionDashboard {
    using System;
    using System.Collections.Generic;

    internal abstract class AbstractAdComponent : IDisposable, Com.CalriNo.Util.ManagedLogger.Source {
        /// <summary>
        /// Volatile because ExchangeManagedLogger may replace it while other threads are logging;
        /// each call uses whichever logger is current at that moment.
        /// </summary>
        volatile Com.CalriNo.Util.ManagedLogger logger;
        private AbstractAdComponent parent = null;
        private List<AbstractAdComponent> children = new List<AbstractAdComponent>();
        /// <summary>
        /// The in-progress flags make Initialize and Dispose ignore re-entrant calls. The done
        /// flags make repeat calls do nothing, and a disposed component is never initialized.
        /// </summary>
        private bool isInitialized = false;
        private bool initializing = false;
        private bool isDisposed = false;
        private bool disposing = false;

        protected AbstractAdComponent(NinjaTrader.Indicator.AuctionDashboard ad) {
            this.Ad = ad;
            this.logger = ad.AdClientDebugger.Logger;
        }

        internal void Initialize() {
            if (this.isInitialized || this.initializing || this.isDisposed) { return; }
            this.initializing = true;
            this.LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel.Debug, this.GetType().Name, ".Initialize()");
            this.OnInitialize();
            // The snapshot is taken after OnInitialize, so children that the hook adds are
            // initialized too. Children added after Initialize has finished are not initialized by
            // it.
            AbstractAdComponent[] children = this.children.ToArray();
            foreach(AbstractAdComponent child in children) { child.Initialize(); }
            this.initializing = false;
            // Both flags are set before OnIsInitialized, so that hook and the Initialized
            // listeners already see IsInitialized as true.
            this.isInitialized = true;
            this.OnIsInitialized();
            this.OnPropertyChanged("Initialized");
        }

        internal bool Initializing { get { return this.initializing; } }

        protected virtual void OnInitialize() { }

        internal bool IsInitialized { get { return this.isInitialized; } }

        protected virtual void OnIsInitialized() { }

        public void Dispose() {
            if (this.isDisposed || this.disposing) { return; }
            this.disposing = true;
            // Disposing a child makes it call RemoveChild on this parent, which shrinks the live
            // list, so the loop walks a snapshot. Children added as A, B, C are disposed C, B, A.
            AbstractAdComponent[] currentChildren = this.children.ToArray();
            for (int i = currentChildren.Length - 1;i >= 0;i--) { currentChildren[i].Dispose(); }
            this.LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel.Debug, this.GetType().Name, ".Dispose()");
            // A throwing hook is logged as a warning, and printed only in debug mode, so the
            // component still detaches and is marked disposed.
            try { this.OnDispose(); } catch(Exception e) { this.Logger.LogAndPrintIfDebug(Com.CalriNo.Util.ManagedLogger.LogLevel.Warning, e, this.GetType().Name, ".OnDispose: Caught exception."); }
            if (this.parent != null) { this.parent.RemoveChild(this); }
            this.disposing = false;
            this.isDisposed = true;
            this.OnPropertyChanged("Disposed");
            // Subscribers are dropped only after the Disposed notification has been dispatched.
            this.dg = null;
        }

        internal bool Disposing { get { return this.disposing; } }

        protected virtual void OnDispose() { }

        internal bool IsDisposed { get { return this.isDisposed; } }

        protected void AddChild(AbstractAdComponent child) {
            // A disposed child is refused with a debug message. A duplicate child, or a parent
            // that is disposing or disposed, is refused without a message.
            if (child.IsDisposed) { this.LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel.Debug, this.GetType().Name, ".AddChild: not adding Disposed child: ", child, "."); return; }
            if (this.children.Contains(child) || this.disposing || this.isDisposed) { return; }
            this.LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel.Debug, this.GetType().Name, ".AddChild: ", child, ".");
            // A child has at most one parent, so adding it here first detaches it from its old
            // parent, which runs that parent's removal hooks.
            if (child.parent != null) { child.parent.RemoveChild(child); }
            child.parent = this;
            this.children.Add(child);
            // Both hooks run after the child is in the list and points at this parent, with
            // AddingChild first.
            this.AddingChild(child);
            this.OnAddChild(child);
        }

        protected virtual void AddingChild(AbstractAdComponent child) { }

        protected virtual void OnAddChild(AbstractAdComponent child) {
        }

        protected void RemoveChild(AbstractAdComponent child) {
            // Removing something that is not a child does nothing, and no hooks run.
            if (!this.children.Remove(child)) { return; }
            this.LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel.Debug, this.GetType().Name, ".removeChild: ", child, ".");
            child.parent = null;
            this.RemovingChild(child);
            this.OnRemoveChild(child);
        }

        protected virtual void RemovingChild(AbstractAdComponent child) { }

        protected virtual void OnRemoveChild(AbstractAdComponent child) { }

        protected AbstractAdComponent Parent { get { return this.parent; } }

        protected NinjaTrader.Indicator.AuctionDashboard Ad { get; private set; }

        protected NinjaTrader.Data.Bars AdBars { get { return this.Ad.AdBars; } }

        protected AdSettings AdProps { get { return this.Ad.AdProps; } }

        protected AdEventManager AdEvents { get { return this.Ad.AdEvents; } }

        protected Com.CalriNo.Util.TypedStateTimers AdTypedStateTimers { get { return this.Ad.AdTypedStateTimers; } }

        protected Com.CalriNo.Util.ManagedLogger Logger { get { return this.logger; } }

        public void ExchangeManagedLogger(Com.CalriNo.Util.ManagedLogger managedLogger) {
            this.logger = managedLogger;
        }

        protected void Log(Com.CalriNo.Util.ManagedLogger.LogLevel logLevel, Exception ex, params object[] message) {
            this.Logger.Log(logLevel, ex, message);
        }

        protected void Log(Com.CalriNo.Util.ManagedLogger.LogLevel logLevel, params object[] message) {
            this.Logger.Log(logLevel, message);
        }

        protected void Print(Com.CalriNo.Util.ManagedLogger.LogLevel logLevel, Exception ex, params object[] message) {
            this.Logger.Print(logLevel, ex, message);
        }

        protected void Print(Com.CalriNo.Util.ManagedLogger.LogLevel logLevel, params object[] message) {
            this.Logger.Print(logLevel, message);
        }

        protected void LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel logLevel, Exception ex, params object[] message) {
            this.Logger.LogAndPrint(logLevel, ex, message);
        }

        protected void LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel logLevel, params object[] message) {
            this.Logger.LogAndPrint(logLevel, message);
        }

        /// <summary>
        /// Backs PropertyChanged. The add and remove accessors are synchronized on this instance.
        /// </summary>
        private EventHandler<AdPropertyChangedEventArgs> dg = null;
        internal event EventHandler<AdPropertyChangedEventArgs> PropertyChanged {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { dg += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { dg -= value; }
        }
        protected void OnPropertyChanged(String propertyName) {
            this.OnPropertyChanged(new AdPropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The two dispatch forms differ only in the final flag passed to DispatchEvent: false
        /// here, and true in BeginInvokePropertyChanged.
        /// </summary>
        protected void OnPropertyChanged(AdPropertyChangedEventArgs evt) {
            this.AdEvents.DispatchEvent(this, evt, dg, false);
        }

        protected void BeginInvokePropertyChanged(String propertyName) {
            this.BeginInvokePropertyChanged(new AdPropertyChangedEventArgs(propertyName));
        }
        protected void BeginInvokePropertyChanged(AdPropertyChangedEventArgs evt) {
            this.AdEvents.DispatchEvent(this, evt, dg, true);
        }
    }
}
