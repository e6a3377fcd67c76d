namespace Com.AuctionDashboard.NinjaScript
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Com.CalriNo.MarketData;
    using Com.CalriNo.TickUpDownVolume;
    using Com.CalriNo.Util;

    /// <summary>
    /// Implements <see cref="IAdInsideAuction"/> with data access synchronization.
    /// </summary>
    /// <remarks>
    /// <para>For information on use, override <see cref="AbstractAdComponent.OnInitialize"/>
    /// and <see cref="AbstractAdComponent.OnDispose"/>.</para>
    /// </remarks>
    internal class AdInsideAuction : AbstractAdComponent, IAdInsideAuction
    {
        #region Fields
        /// <summary>
        /// The NinjaScript interface collaborator reference.
        /// </summary>
        private AdNinjaScriptInterface adNinjaScriptInterface;
        #endregion Fields

        #region Auto-Property Backing Fields

        /// <summary>
        /// Backing store for <see cref="AskBidConsumed"/>.
        /// </summary>
        private EventHandler<AdAskBidConsumedEventArgs> askBidConsumed;

        /// <summary>
        /// Backing store for <see cref="AskBidPulled"/>.
        /// </summary>
        private EventHandler<AdAskBidPulledEventArgs> askBidPulled;

        /// <summary>
        /// Backing store for <see cref="AskBidLiftLower"/>.
        /// </summary>
        private EventHandler<AdAskBidLiftLowerEventArgs> askBidLiftLower;

        /// <summary>
        /// Backing store for <see cref="TrappedChanged"/>.
        /// </summary>
        private EventHandler<AdTrappedChangedEventArgs> trappedChanged;

        #endregion Auto-Property Backing Fields

        #region Auto-Property Accessors

        /// <summary>
        /// Gets the synchronization lock.
        /// </summary>
        protected object MarketDataTreeLock
        {
            get
            {
                // The same lock object as the other Ad components. Holding it across several reads
                // keeps them consistent with each other.
                return Ad.AdMarketData.MarketDataTreeLock;
            }
        }

        /// <summary>
        /// Gets the <see cref="MarketDataManager"/>.
        /// </summary>
        protected MarketDataManager MarketDataManager
        {
            get
            {
                return Ad.AdMarketData.MarketDataManager;
            }
        }
        #endregion Auto-Property Accessors

        #region Constructors and Initializers
        /// <summary>
        /// Initializes a new instance of the <see cref="AdInsideAuction"/> class.
        /// </summary>
        /// <param name="ad">The <see cref="NinjaTrader.Indicator.AuctionDashboard"/> indicator
        /// reference of the associated <see cref="Ad"/> instance.</param>
        /// <param name="adNinjaScriptInterface">The NinjaScript interface collaborator reference.</param>
        internal AdInsideAuction(NinjaTrader.Indicator.AuctionDashboard ad, AdNinjaScriptInterface adNinjaScriptInterface)
            : base(ad)
        {
            this.adNinjaScriptInterface = adNinjaScriptInterface;
        }

        #endregion Constructors and Initializers

        #region Interface Implementations

        /// <summary>
        /// Gets the current ask price inside auction.
        /// </summary>
        public IAdInsideAuctionRow CurrentAsk
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    // CurrentAsk is read twice. Both reads stay inside the lock so the null check
                    // and the wrapped value refer to the same state. The row copies its values, so
                    // it stays readable after the lock is released.
                    return this.MarketDataManager.CurrentAsk == null ? null : new AdInsideAuctionRow(this.MarketDataManager.CurrentAsk, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy);
                }
            }
        }

        /// <summary>
        /// Gets the current bid price inside auction.
        /// </summary>
        public IAdInsideAuctionRow CurrentBid
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    // Same pattern as CurrentAsk: null when there is no current bid, otherwise a
                    // copied row.
                    return this.MarketDataManager.CurrentBid == null ? null : new AdInsideAuctionRow(this.MarketDataManager.CurrentBid, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy);
                }
            }
        }

        /// <summary>
        /// Gets the current last price inside auction.
        /// </summary>
        public IAdInsideAuctionRow CurrentLast
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    // Same pattern as CurrentAsk: null when there is no current last, otherwise a
                    // copied row.
                    return this.MarketDataManager.CurrentLast == null ? null : new AdInsideAuctionRow(this.MarketDataManager.CurrentLast, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy);
                }
            }
        }

        /// <summary>
        /// Gets the inside auction row at <paramref name="price"/>.
        /// </summary>
        /// <param name="price">The price of the inside auction row.</param>
        /// <returns>
        /// The <see cref="IAdInsideAuctionRow"/> interface for the inside auction row at
        /// <paramref name="price"/>.
        /// </returns>
        public IAdInsideAuctionRow this[double price]
        {
            get
            {
                MarketDataManager.IaRow iaRow;
                lock (this.MarketDataTreeLock)
                {
                    // Returns null when no inside auction row exists at this exact price.
                    return this.MarketDataManager.TryGetIaPrice(price, out iaRow) ? new AdInsideAuctionRow(iaRow, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy) : null;
                }
            }
        }

        /// <summary>
        /// Gets the cumulative sell volume and buy volume totals.
        /// </summary>
        /// <param name="filtered">The value indicating which set to examine, <see langword="true"/> for the sticky set (filtered for high throughput symbols); otherwise, <see langword="false"/> for the sticky set (unfiltered).</param>
        /// <param name="cumulativeSellVolume">The cumulative sell volume total value.</param>
        /// <param name="cumulativeBuyVolume">The cumulative buy volume total value.</param>
        public void GetCumulativeVolumeTotals(bool filtered, out long cumulativeSellVolume, out long cumulativeBuyVolume)
        {
            lock (MarketDataTreeLock)
            {
                // Both totals are taken under one lock, so the sell and buy values come from the
                // same state.
                this.MarketDataManager.GetCumVolumeTotals(filtered, out cumulativeSellVolume, out cumulativeBuyVolume);
            }
        }

        /// <summary>
        /// Gets the index range minimum and maximum values.
        /// </summary>
        /// <param name="min">The range minimum value.</param>
        /// <param name="max">The range maximum value.</param>
        public void GetIaRangeMinMax(out double min, out double max)
        {
            lock (MarketDataTreeLock)
            {
                // min and max are read together under the lock, so the pair cannot mix two
                // different range updates.
                this.MarketDataManager.GetIaRangeMinMax(out min, out max);
            }
        }

        /// <summary>
        /// Clears inside auction values.
        /// </summary>
        public void ResetAllInsideRows()
        {
            lock (this.MarketDataTreeLock)
            {
                // Both sides are reset under one lock hold. Readers never see the ask/buy side
                // cleared while the bid/sell side is not.
                this.MarketDataManager.ResetIaAskBuy(false);
                this.MarketDataManager.ResetIaBidSell(false);
            }
        }

        /// <summary>
        /// Clears cumulative volume values.
        /// </summary>
        public void ResetAllCumulativeVolumes()
        {
            lock (this.MarketDataTreeLock)
            {
                // Runs under the lock so a concurrent enumeration or row read never sees a partly
                // reset set.
                this.MarketDataManager.ResetIaCumVolumes();
            }
        }

        /// <summary>
        /// Gets the enumerator for the collection of <see cref="IAdInsideAuctionRow"/>, which represent inside auction values.
        /// </summary>
        /// <returns>The enumerator for the collection of <see cref="IAdInsideAuctionRow"/>, which represent inside auction values.</returns>
        public IEnumerator<IAdInsideAuctionRow> GetEnumerator()
        {
            // Both GetEnumerator overloads share one implementation so they return the same
            // snapshot behavior.
            return this.GetEnumeratorImpl();
        }

        /// <summary>
        /// Invoked by language features, returns the enumerator for the collection of <see cref="IAdInsideAuctionRow"/>, which represent inside auction values.
        /// </summary>
        /// <returns>The enumerator for the collection of <see cref="IAdInsideAuctionRow"/>, which represent inside auction values.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorImpl();
        }

        /// <summary>
        /// Implements the enumerator for the collection of <see cref="IAdInsideAuctionRow"/>, which represent inside auction values.
        /// </summary>
        /// <remarks>
        /// The rows are copied while the <see cref="MarketDataTreeLock"/> is locked; the returned
        /// enumerator iterates that snapshot.
        /// </remarks>
        /// <returns>The enumerator for the collection of <see cref="IAdInsideAuctionRow"/>, which represent inside auction values.</returns>
        private IEnumerator<IAdInsideAuctionRow> GetEnumeratorImpl()
        {
            // This is not an iterator method, so the lock is taken and released when GetEnumerator
            // is called, not during MoveNext. Callers never hold the lock while looping.
            lock (MarketDataTreeLock)
            {
                // Preset to the current count, since the loop adds exactly one entry per row while
                // the lock is held.
                List<IAdInsideAuctionRow> list = new List<IAdInsideAuctionRow>(MarketDataManager.UnlimitedIa.Count);
                foreach (MarketDataManager.IaRow row in MarketDataManager.UnlimitedIa)
                {
                    // Each entry is a copied row, so later market data updates do not change the
                    // snapshot.
                    list.Add(new AdInsideAuctionRow(row, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy));
                }

                // The enumerator walks the private list. Changes to UnlimitedIa after this point
                // are not seen by it.
                return list.GetEnumerator();
            }
        }

        #endregion Interface Implementations

        #region Interface Event Implementations

        /// <summary>
        /// Indicates data has been updated due to a consumed condition.
        /// </summary>
        public event EventHandler<AdAskBidConsumedEventArgs> AskBidConsumed
        {
            // Synchronized locks this instance so concurrent subscriptions are not lost while the
            // delegate is recombined.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.askBidConsumed += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.askBidConsumed -= value;
            }
        }

        /// <summary>
        /// Indicates data has been updated due to a pulled condition.
        /// </summary>
        public event EventHandler<AdAskBidPulledEventArgs> AskBidPulled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.askBidPulled += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.askBidPulled -= value;
            }
        }

        /// <summary>
        /// Indicates data has been updated due to a lift lower condition.
        /// </summary>
        public event EventHandler<AdAskBidLiftLowerEventArgs> AskBidLiftLower
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.askBidLiftLower += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.askBidLiftLower -= value;
            }
        }

        /// <summary>
        /// Indicates data has been updated due to a high delta condition.
        /// </summary>
        public event EventHandler<AdTrappedChangedEventArgs> TrappedChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.trappedChanged += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.trappedChanged -= value;
            }
        }
        #endregion Interface Event Implementations

        #region Event Handlers

        /// <summary>
        /// Handles <see cref="MarketDataManager.AskBidConsumedPost">MarketDataManager.AskBidConsumedPost</see>, forwarding to <see cref="AskBidConsumed"/>.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void handleAskBidConsumedPost(object sender, MarketDataManager.AskBidConsumedEventArgs e)
        {
            // Copy to a local so a concurrent unsubscribe cannot null the field between the check
            // and the use.
            EventHandler<AdAskBidConsumedEventArgs> handler = this.askBidConsumed;
            if (handler != null)
            {
                // The arguments are converted now, while e is current. Invocation is deferred to
                // the NinjaScript event queue.
                this.adNinjaScriptInterface.ProcessEvent(EventInvoker.Create<AdAskBidConsumedEventArgs>(this, new AdAskBidConsumedEventArgs(e), handler).InvokeEvent);
            }
        }

        /// <summary>
        /// Handles <see cref="MarketDataManager.AskBidPulledPost">MarketDataManager.AskBidPulledPost</see>, forwarding to <see cref="AskBidPulled"/>.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void handleAskBidPulledPost(object sender, MarketDataManager.AskBidPulledEventArgs e)
        {
            EventHandler<AdAskBidPulledEventArgs> handler = this.askBidPulled;
            if (handler != null)
            {
                // Same deferred forwarding as AskBidConsumed; nothing is queued when there are no
                // subscribers.
                this.adNinjaScriptInterface.ProcessEvent(EventInvoker.Create<AdAskBidPulledEventArgs>(this, new AdAskBidPulledEventArgs(e), handler).InvokeEvent);
            }
        }

        /// <summary>
        /// Handles <see cref="MarketDataManager.AskBidLiftLowerPost">MarketDataManager.AskBidLiftLowerPost</see>, forwarding to <see cref="AskBidLiftLower"/>.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void handleAskBidLiftLowerPost(object sender, MarketDataManager.AskBidLiftLowerEventArgs e)
        {
            EventHandler<AdAskBidLiftLowerEventArgs> handler = this.askBidLiftLower;
            if (handler != null)
            {
                // Same deferred forwarding as AskBidConsumed; nothing is queued when there are no
                // subscribers.
                this.adNinjaScriptInterface.ProcessEvent(EventInvoker.Create<AdAskBidLiftLowerEventArgs>(this, new AdAskBidLiftLowerEventArgs(e), handler).InvokeEvent);
            }
        }

        /// <summary>
        /// Handles <see cref="MarketDataManager.TrappedChangedPost">MarketDataManager.TrappedChangedPost</see>, forwarding to <see cref="TrappedChanged"/>.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void handleTrappedChangedPost(object sender, MarketDataManager.TrappedChangedEventArgs e)
        {
            EventHandler<AdTrappedChangedEventArgs> handler = this.trappedChanged;
            if (handler != null)
            {
                // Same deferred forwarding as AskBidConsumed; nothing is queued when there are no
                // subscribers.
                this.adNinjaScriptInterface.ProcessEvent(EventInvoker.Create<AdTrappedChangedEventArgs>(this, new AdTrappedChangedEventArgs(e), handler).InvokeEvent);
            }
        }

        #endregion Event Handlers

        #region Internal Methods

        /// <summary>
        /// Initialize the component.
        /// </summary>
        protected override void OnInitialize()
        {
            // Subscribing here, not in the constructor, means no events are forwarded before the
            // component is initialized. The handlers must match the removals in OnDispose one for
            // one.
            MarketDataManager.AskBidConsumedPost += this.handleAskBidConsumedPost;
            MarketDataManager.AskBidPulledPost += this.handleAskBidPulledPost;
            MarketDataManager.AskBidLiftLowerPost += this.handleAskBidLiftLowerPost;
            MarketDataManager.TrappedChangedPost += this.handleTrappedChangedPost;
        }

        /// <summary>
        /// Dispose the component.
        /// </summary>
        /// <remarks>
        /// Can be executed repeatedly.
        /// </remarks>
        protected override void OnDispose()
        {
            // Removing a handler that is not subscribed does nothing, so repeated dispose is
            // harmless. Each removal must mirror a subscription in OnInitialize, or the manager
            // keeps a reference to this instance.
            MarketDataManager.AskBidConsumedPost -= this.handleAskBidConsumedPost;
            MarketDataManager.AskBidPulledPost -= this.handleAskBidPulledPost;
            MarketDataManager.AskBidLiftLowerPost -= this.handleAskBidLiftLowerPost;
            MarketDataManager.TrappedChangedPost -= this.handleTrappedChangedPost;
        }

        #endregion Internal Methods
    }
}
