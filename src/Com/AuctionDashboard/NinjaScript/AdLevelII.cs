namespace Com.AuctionDashboard.NinjaScript
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Com.CalriNo.MarketData;
    using Com.CalriNo.TickUpDownVolume;
    using Com.CalriNo.Util;
    using NinjaTrader.Data;

    /// <summary>
    /// Implements <see cref="IAdLevelII"/> with data access synchronization.
    /// </summary>
    /// <remarks>
    /// <para>For information on use, override <see cref="AbstractAdComponent.OnInitialize"/>
    /// and <see cref="AbstractAdComponent.OnDispose"/>.</para>
    /// </remarks>
    internal class AdLevelII : AbstractAdComponent, IAdLevelII
    {
        #region Fields
        /// <summary>
        /// The NinjaScript interface collaborator reference.
        /// </summary>
        private AdNinjaScriptInterface adNinjaScriptInterface;
        #endregion Fields

        #region Auto-Property Backing Fields

        /// <summary>
        /// Backing store for <see cref="HighVolumeChange"/>.
        /// </summary>
        private EventHandler<AdLiiHighVolumeChangeEventArgs> highVolumeChange;

        #endregion Auto-Property Backing Fields

        #region Auto-Property Accessors

        /// <summary>
        /// Gets the synchronization lock.
        /// </summary>
        protected object MarketDataTreeLock
        {
            get
            {
                return Ad.AdMarketData.MarketDataTreeLock;
            }
        }

        /// <summary>
        /// Gets the <see cref="LiiPriceLadder"/>.
        /// </summary>
        protected LiiPriceLadder LiiPriceLadder
        {
            get
            {
                // Resolved through Ad.AdMarketData on each access. Read it only while
                // MarketDataTreeLock is held.
                return Ad.AdMarketData.LiiPriceLadder;
            }
        }
        #endregion Auto-Property Accessors

        #region Constructors and Initializers
        /// <summary>
        /// Initializes a new instance of the <see cref="AdLevelII"/> class.
        /// </summary>
        /// <param name="ad">The <see cref="NinjaTrader.Indicator.AuctionDashboard"/> indicator
        /// reference of the associated <see cref="Ad"/> instance.</param>
        /// <param name="adNinjaScriptInterface">The NinjaScript interface collaborator reference.</param>
        internal AdLevelII(NinjaTrader.Indicator.AuctionDashboard ad, AdNinjaScriptInterface adNinjaScriptInterface)
            : base(ad)
        {
            this.adNinjaScriptInterface = adNinjaScriptInterface;
        }

        #endregion Constructors and Initializers

        #region Interface Implementations
        /// <summary>
        /// Gets the current ask price LII.
        /// </summary>
        public IAdLiiPrice CurrentAsk
        {
            // Wrapped inside the lock. The returned AdLiiPrice copies its values, so callers read
            // it without holding the lock.
            get { lock (MarketDataTreeLock) { return new AdLiiPrice(this.LiiPriceLadder.AskPrice); } }
        }

        /// <summary>
        /// Gets the current bid price LII.
        /// </summary>
        public IAdLiiPrice CurrentBid
        {
            get { lock (MarketDataTreeLock) { return new AdLiiPrice(this.LiiPriceLadder.BidPrice); } }
        }

        /// <summary>
        /// Gets the ask side Level II price data.
        /// </summary>
        public IAdLiiPrice[] AskData
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    // An empty side returns a new zero-length array, never null, so callers can
                    // loop without a null check.
                    if (this.LiiPriceLadder.AskData.Count == 0)
                    {
                        return new IAdLiiPrice[0];
                    }

                    // The size and the loop both come from the same AskData under one lock hold,
                    // so index stays within the array. Element order follows AskData enumeration
                    // order.
                    IAdLiiPrice[] arr = new IAdLiiPrice[this.LiiPriceLadder.AskData.Count];
                    int index = 0;
                    foreach (LiiPriceLadder.LiiPriceData askPriceData in this.LiiPriceLadder.AskData)
                    {
                        arr[index++] = new AdLiiPrice(askPriceData);
                    }

                    return arr;
                }
            }
        }

        /// <summary>
        /// Gets the bid side Level II price data.
        /// </summary>
        public IAdLiiPrice[] BidData
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    if (this.LiiPriceLadder.BidData.Count == 0)
                    {
                        return new IAdLiiPrice[0];
                    }

                    // Sized from the same BidData that is enumerated below, under one lock hold.
                    IAdLiiPrice[] arr = new IAdLiiPrice[this.LiiPriceLadder.BidData.Count];
                    int index = 0;
                    foreach (LiiPriceLadder.LiiPriceData bidPriceData in this.LiiPriceLadder.BidData)
                    {
                        arr[index++] = new AdLiiPrice(bidPriceData);
                    }

                    return arr;
                }
            }
        }

        /// <summary>
        /// Gets the highest volume ask price other than the <see cref="CurrentAsk"/>.
        /// </summary>
        /// <remarks>
        /// May be null if it does not exist.
        /// </remarks>
        public IAdLiiPrice MaxAsk2
        {
            get
            {
                // Null when no second high-volume ask exists. The property is read twice, both
                // times under the lock.
                lock (MarketDataTreeLock) { return this.LiiPriceLadder.MaxAsk2 == null ? null : new AdLiiPrice(this.LiiPriceLadder.MaxAsk2); }
            }
        }

        /// <summary>
        /// Gets the highest volume bid price other than the <see cref="CurrentBid"/>.
        /// </summary>
        /// <remarks>
        /// May be null if it does not exist.
        /// </remarks>
        public IAdLiiPrice MaxBid2
        {
            get
            {
                // Null when no second high-volume bid exists.
                lock (MarketDataTreeLock) { return this.LiiPriceLadder.MaxBid2 == null ? null : new AdLiiPrice(this.LiiPriceLadder.MaxBid2); }
            }
        }

        /// <summary>
        /// Gets the highest ask book price.
        /// </summary>
        public IAdLiiPrice HighestAskPrice
        {
            get
            {
                // Null when the ask book has no highest price.
                lock (MarketDataTreeLock) { return this.LiiPriceLadder.HighestAskPrice == null ? null : new AdLiiPrice(this.LiiPriceLadder.HighestAskPrice); }
            }
        }

        /// <summary>
        /// Gets the lowest bid book price.
        /// </summary>
        public IAdLiiPrice LowestBidPrice
        {
            get
            {
                // Null when the bid book has no lowest price.
                lock (MarketDataTreeLock) { return this.LiiPriceLadder.LowestBidPrice == null ? null : new AdLiiPrice(this.LiiPriceLadder.LowestBidPrice); }
            }
        }

        /// <summary>
        /// Gets the total ask book volume.
        /// </summary>
        public long TotalAskBookVolume
        {
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.TotalAskBookVolume; } }
        }

        /// <summary>
        /// Gets the total bid book volume.
        /// </summary>
        public long TotalBidBookVolume
        {
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.TotalBidBookVolume; } }
        }

        /// <summary>
        /// Gets the average volume, of all "active" prices greater than zero volume, in a non-blended format.
        /// </summary>
        public long AveragePriceVolume
        {
            // The flag pair selects the sides: (true, true) averages both sides, (true, false) the
            // ask side only, and (false, true) the bid side only.
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.GetAverageVolume(true, true); } }
        }

        /// <summary>
        /// Gets the average volume, of all "active" prices greater than zero volume for the ask side, in a non-blended format.
        /// </summary>
        public long AverageAskPriceVolume
        {
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.GetAverageVolume(true, false); } }
        }

        /// <summary>
        /// Gets the average volume, of all "active" prices greater than zero volume for the bid side, in a non-blended format.
        /// </summary>
        public long AverageBidPriceVolume
        {
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.GetAverageVolume(false, true); } }
        }

        /// <summary>
        /// Gets the maximum volume at a price.
        /// </summary>
        public long MaxVolume
        {
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.MaxVolume; } }
        }

        /// <summary>
        /// Gets the LII spread width.
        /// </summary>
        public int Spread
        {
            get { lock (MarketDataTreeLock) { return this.LiiPriceLadder.Spread; } }
        }

        /// <summary>
        /// Gets the data for the LII price, as either the ask side or bid side, or null.
        /// </summary>
        /// <param name="price">The price to search for the LII price.</param>
        /// <param name="asAsk">True if requesting LII ask price data, otherwise false for LII bid price data.</param>
        public IAdLiiPrice GetLook(double price, bool asAsk)
        {
            lock (this.MarketDataTreeLock)
            {
                LiiPriceLadder.LiiPriceData priceData = this.LiiPriceLadder.GetLook(price, asAsk);
                // GetLook returns null when there is no data at that price on the requested side;
                // that null is passed through.
                return priceData == null ? null : new AdLiiPrice(priceData);
            }
        }

        #endregion Interface Implementations

        #region Interface Event Implementations

        /// <summary>
        /// Indicates a Level II high volume change.
        /// </summary>
        /// <remarks>
        /// Occurs when <see cref="MaxAsk2"/> and/or <see cref="MaxBid2"/> readjust price position.
        /// </remarks>
        public event EventHandler<AdLiiHighVolumeChangeEventArgs> HighVolumeChange
        {
            // Synchronized locks this instance so concurrent subscriptions are not lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.highVolumeChange += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.highVolumeChange -= value;
            }
        }
        #endregion Interface Event Implementations

        #region Event Handlers

        /// <summary>
        /// Handles <see cref="LiiPriceLadder.HighVolumeChangePost">LiiPriceLadder.HighVolumeChangePost</see>, forwarding to <see cref="HighVolumeChange"/>.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void handleHighVolumeChange(object sender, LiiPriceLadder.HighVolumeChangeEventArgs e)
        {
            // Copy to a local so a concurrent unsubscribe cannot null the field between the check
            // and the use.
            EventHandler<AdLiiHighVolumeChangeEventArgs> handler = this.highVolumeChange;
            if (handler != null)
            {
                // The arguments are built now and the handlers run later from the NinjaScript
                // event queue.
                this.adNinjaScriptInterface.ProcessEvent(EventInvoker.Create<AdLiiHighVolumeChangeEventArgs>(this, new AdLiiHighVolumeChangeEventArgs(e), handler).InvokeEvent);
            }
        }

        #endregion Event Handlers

        #region Internal Methods

        /// <summary>
        /// Initialize the component.
        /// </summary>
        protected override void OnInitialize()
        {
            // Must be paired with the removal in OnDispose, or the ladder keeps this instance
            // reachable.
            LiiPriceLadder.HighVolumeChangePost += this.handleHighVolumeChange;
        }

        /// <summary>
        /// Dispose the component.
        /// </summary>
        /// <remarks>
        /// Can be executed repeatedly.
        /// </remarks>
        protected override void OnDispose()
        {
            // Removing a handler that is absent does nothing, so repeated dispose is harmless.
            LiiPriceLadder.HighVolumeChangePost -= this.handleHighVolumeChange;
        }

        #endregion Internal Methods
    }
}
