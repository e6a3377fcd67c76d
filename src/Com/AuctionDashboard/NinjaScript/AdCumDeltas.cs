namespace Com.AuctionDashboard.NinjaScript
{
    using System.Diagnostics.CodeAnalysis;
    using Com.CalriNo.TickUpDownVolume;
    using Com.CalriNo.Util;
    using NinjaTrader.Indicator;

    /// <summary>
    /// Implements <see cref="IAdCumDeltas"/> with data access synchronization.
    /// </summary>
    internal class AdCumDeltas : AbstractAdComponent, IAdCumDeltas
    {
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
        /// Gets the <see cref="SessionData"/>.
        /// </summary>
        protected SessionData SessionData
        {
            get
            {
                // Resolved on each access. Only touch it while MarketDataTreeLock is held, as the
                // methods below do.
                return Ad.AdMarketData.SessionData;
            }
        }

        #endregion Auto-Property Accessors

        #region Constructors and Initializers

        /// <summary>
        /// Initializes a new instance of the <see cref="AdCumDeltas"/> class.
        /// </summary>
        /// <param name="ad">The <see cref="AuctionDashboard"/> indicator
        /// reference of the associated <see cref="Ad"/> instance.</param>
        internal AdCumDeltas(AuctionDashboard ad)
            : base(ad)
        {
        }

        #endregion Constructors and Initializers

        #region Interface Implementations

        /// <summary>
        /// Gets the cum delta data at the given bar index.
        /// </summary>
        /// <param name="barIndex">The index of the bar to get the data for.</param>
        /// <returns>Null if no session data is available, otherwise, the cum. delta data.</returns>
        public IAdCumDelta GetCumDeltaAtBar(int barIndex)
        {
            SessionData.CumDelta cumDelta;
            lock (MarketDataTreeLock)
            {
                // The wrapper is built inside the lock so it reads cumDelta while the tree cannot
                // change. Returns null when no cum delta exists at barIndex.
                return SessionData.TryGetCumDelta(barIndex, out cumDelta) ? new AdCumDelta(Ad, cumDelta) : null;
            }
        }

        /// <summary>
        /// Gets the prior, left bar, cum. delta data, at the given bar index.
        /// </summary>
        /// <param name="barIndex">The index of the bar to get the data for.</param>
        /// <returns>Null if no session data is available, otherwise, the prior cum. delta data.</returns>
        public IAdCumDelta GetPriorCumDelta(int barIndex)
        {
            SessionData.CumDelta cumDelta;
            lock (MarketDataTreeLock)
            {
                // Short-circuits: the prior lookup runs only if the bar lookup succeeded, and it
                // reuses cumDelta as its out target. Returns null when either lookup fails.
                return !SessionData.TryGetCumDelta(barIndex, out cumDelta) || !cumDelta.Parent.TryGetPriorCumDelta(barIndex, out cumDelta) ? null : new AdCumDelta(Ad, cumDelta);
            }
        }

        #endregion Interface Implementations
    }
}
