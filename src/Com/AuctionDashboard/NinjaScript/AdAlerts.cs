namespace Com.AuctionDashboard.NinjaScript
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Com.CalriNo.Util;

    /// <summary>
    /// Implements <see cref="IAdAlerts"/> and adds a <see cref="AlertFired"/> event.
    /// </summary>
    internal class AdAlerts : AbstractAdComponent, IAdAlerts
    {
        #region Fields
        /// <summary>
        /// The NinjaScript interface collaborator reference.
        /// </summary>
        private AdNinjaScriptInterface AdNinjaScriptInterface;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdAlerts"/> class.
        /// </summary>
        /// <param name="ad">The <see cref="NinjaTrader.Indicator.AuctionDashboard"/> indicator
        /// reference of the associated <see cref="Ad"/> instance.</param>
        /// <param name="adNinjaScriptInterface">The NinjaScript interface collaborator reference.</param>
        internal AdAlerts(NinjaTrader.Indicator.AuctionDashboard ad, AdNinjaScriptInterface adNinjaScriptInterface)
            : base(ad)
        {
            this.AdNinjaScriptInterface = adNinjaScriptInterface;
        }

        #endregion Constructors

        #region Auto-Property Backing Options

        /// <summary>
        /// Backing store for <see cref="AlertFired"/>.
        /// </summary>
        private System.EventHandler<AdAlertFiredEventArgs> alertFired;

        #endregion Auto-Property Backing Options

        #region Events

        /// <summary>
        /// Called when an alert state has transitioned to <see cref="AdAlertState.Fire"/>.
        /// </summary>
        public event System.EventHandler<AdAlertFiredEventArgs> AlertFired
        {
            // Synchronized instance accessors lock on this instance, so concurrent add and remove
            // calls are serialized. Without it, two simultaneous += could each combine from the
            // same old delegate and one subscription would be lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.alertFired += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.alertFired -= value; }
        }
        #endregion Events

        #region Internal Methods

        /// <summary>
        /// Invokes the <see cref="AlertFired"/> event, if hooked.
        /// </summary>
        /// <param name="id">The event Identifier.</param>
        /// <remarks>
        /// Asynchronous, will be placed on the NinjaScript event queue.
        /// </remarks>
        internal void BeginInvokeAlertFired(string id)
        {
            // Copy the field to a local once. A concurrent remove or OnDispose can then null the
            // field after the check without causing a null dereference here.
            System.EventHandler<AdAlertFiredEventArgs> handler = this.alertFired;
            // With no subscribers nothing is queued, so no event arguments are allocated.
            if (handler == null)
            {
                return;
            }

            // The handler runs later, from the NinjaScript event queue, not on this thread. The
            // subscriber list is captured now, so a handler removed after this call still receives
            // this alert.
            this.AdNinjaScriptInterface.ProcessEvent(EventInvoker.Create<AdAlertFiredEventArgs>(this, new AdAlertFiredEventArgs(id), handler).InvokeEvent);
        }

        /// <summary>
        /// Dispose the component.
        /// </summary>
        /// <remarks>
        /// Can be executed repeatedly.
        /// </remarks>
        protected override void OnDispose()
        {
            // Drops every subscriber at once. Setting null again on a repeated dispose has no
            // effect, which is what makes repeated calls harmless.
            this.alertFired = null;
        }
        #endregion Internal Methods
    }
}
