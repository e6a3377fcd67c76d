namespace Com.AuctionDashboard.NinjaScript
{
    using System.Diagnostics.CodeAnalysis;
    using Com.CalriNo.TickUpDownVolume;
    using Com.CalriNo.Util;

    /// <summary>
    /// Implements <see cref="IAdAverageVolumes"/> with data access synchronization.
    /// </summary>
    internal class AdAverageVolumes : AbstractAdComponent, IAdAverageVolumes
    {
        #region Auto-Property Accessors

        /// <summary>
        /// Gets the synchronization lock.
        /// </summary>
        protected object MarketDataTreeLock
        {
            get
            {
                // Read through Ad.AdMarketData on every access rather than cached. Every component
                // that uses this property locks the same object.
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
                return Ad.AdMarketData.SessionData;
            }
        }

        #endregion Auto-Property Accessors

        #region Constructors and Initializers

        /// <summary>
        /// Initializes a new instance of the <see cref="AdAverageVolumes"/> class.
        /// </summary>
        /// <param name="ad">The <see cref="NinjaTrader.Indicator.AuctionDashboard"/> indicator
        /// reference of the associated <see cref="Ad"/> instance.</param>
        internal AdAverageVolumes(NinjaTrader.Indicator.AuctionDashboard ad)
            : base(ad)
        {
        }

        #endregion Constructors and Initializers

        #region Interface Implementations

        /// <summary>
        /// Gets the raw, session based, all time, average price volume.
        /// </summary>
        public long Apv
        {
            get
            {
                long apv, aad, abv;
                // The three averages are computed together, and each property discards the other
                // two. Reading Apv and then Aad takes the lock twice, so the two values can come
                // from different data states.
                lock (MarketDataTreeLock)
                {
                    // All three out parameters must be declared, even though this getter returns
                    // only one of them.
                    SessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out apv, out aad, out abv);
                    return apv;
                }
            }
        }

        /// <summary>
        /// Gets the raw, session based, all time, average auction delta.
        /// </summary>
        public long Aad
        {
            get
            {
                long apv, aad, abv;
                lock (MarketDataTreeLock)
                {
                    SessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out apv, out aad, out abv);
                    return aad;
                }
            }
        }

        /// <summary>
        /// Gets the raw, session based, all time, average bar volume.
        /// </summary>
        public long Abv
        {
            get
            {
                long apv, aad, abv;
                lock (MarketDataTreeLock)
                {
                    SessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out apv, out aad, out abv);
                    return abv;
                }
            }
        }

        #endregion Interface Implementations
    }
}
