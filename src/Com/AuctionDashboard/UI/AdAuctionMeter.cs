/*
 * Tracks the meter's display settings and reports level-2 bid-side imbalance readings. Each
 * display flag sits behind ThreadLock and raises a property change only when its value actually
 * changes. The imbalance readings read LiiPriceLadder under the shared MarketDataTreeLock. They
 * compare the result against strategiesLiiImbalanceRatio, which is cached from the strategies
 * settings. OnInitialize loads that threshold and subscribes to StrategiesEvent so later settings
 * changes refresh it. Until then the threshold is 0.
 */
using Com.CalriNo;
using Com.CalriNo.MarketData;

namespace Com.AuctionDashboard.UI
{
    #region AdAuctionMeter
    /// <summary />
    class AdAuctionMeter : AbstractAdComponent
    {
        #region AdMarketData
        /// <summary>
        /// These resolve through Ad.AdMarketData on every access, so they always reflect the
        /// current market data objects; MarketDataTreeLock is the lock the getters below take
        /// around ladder reads.
        /// </summary>
        private object MarketDataTreeLock => Ad.AdMarketData.MarketDataTreeLock;
        private LiiPriceLadder LiiPriceLadder => Ad.AdMarketData.LiiPriceLadder;
        private MarketDataManager MarketDataManager => Ad.AdMarketData.MarketDataManager;
        #endregion

        /// <summary>
        /// Guards only the display-setting fields, which is separate from MarketDataTreeLock, so
        /// toggling a flag never waits on market data readers.
        /// </summary>
        private object ThreadLock = new object();
        #region bars
        private int bars;
        #endregion

        #region showLevel2
        private bool showLevel2;
        #endregion
        #region showInitialDepth
        private bool showInitialDepth;
        #endregion
        #region showAcceptedDepth
        private bool showAcceptedDepth;
        #endregion
        #region showMarketVolume
        private bool showMarketVolume;
        #endregion
        #region showAbsorbedVolume
        private bool showAbsorbedVolume;
        #endregion
        #region showTradeSizes
        private bool showTradeSizes;
        #endregion

        #region construct
        /// <summary />
        internal AdAuctionMeter(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
        {
            // Bars starts at 2, while every show flag starts false.
            bars = 2;
        }
        #endregion

        /// <summary />
        protected override void OnInitialize()
        {
            // Cached so the imbalance getters need not read settings on each call; if a getter
            // runs before this, the threshold is 0 and any non-negative imbalance yields 1.
            strategiesLiiImbalanceRatio = AdProps.Strategies.LiiImbalanceRatio;

            AdEvents.StrategiesEvent += handleStrategiesEvent;
        }

        /// <summary />
        protected override void OnDispose()
        {
            AdEvents.StrategiesEvent -= handleStrategiesEvent;
        }
        #region handle AdEvents
        private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
        {
            // Other strategy event states leave the cached threshold untouched.
            if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
                strategiesLiiImbalanceRatio = AdProps.Strategies.LiiImbalanceRatio;
        }
        #endregion

        private double strategiesLiiImbalanceRatio;
        #region Get
        internal double Level2BidSideImbalance
        {
            get
            {
                // The ladder is read under the same lock the market data code uses, so the ratio
                // comes from one consistent ladder state.
                lock (MarketDataTreeLock)
                    return LiiPriceLadder.GetBidSideImbalance();
            }
        }
        internal int Level2Imbalance
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    double imbalance = LiiPriceLadder.GetBidSideImbalance();
                    // Returns 1 for bid dominance, -1 when the inverse ratio reaches the
                    // threshold, else 0; with threshold 1.5, imbalance 2 gives 1, 0.5 gives 1/0.5
                    // = 2 so -1, and 0.8 gives 1.25 so 0; an imbalance of 0 divides to positive
                    // infinity in double and gives -1.
                    return imbalance >= strategiesLiiImbalanceRatio ? 1 : 1 / imbalance >= strategiesLiiImbalanceRatio ? -1 : 0;
                }
            }
        }
        internal double InitialDepth
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    double imbalance = LiiPriceLadder.GetBidSideImbalance();
                    return imbalance >= strategiesLiiImbalanceRatio ? 1 : 1 / imbalance >= strategiesLiiImbalanceRatio ? -1 : 0;
                }
            }
        }
        #endregion
        #region Is Get/Set
        internal int Bars
        {
            get { lock (ThreadLock) return bars; }
            // Compare and assign happen under ThreadLock, but OnPropertyChanged runs after the
            // lock is released so handlers never execute while holding it; assigning the current
            // value returns early and raises nothing.
            set { lock (ThreadLock) { if (bars == value) return; bars = value; } OnPropertyChanged(nameof(Bars)); }
        }
        internal bool ShowLevel2
        {
            get { lock (ThreadLock) return showLevel2; }
            set { lock (ThreadLock) { if (showLevel2 == value) return; showLevel2 = value; } OnPropertyChanged(nameof(ShowLevel2)); }
        }
        internal bool ShowInitialDepth
        {
            get { lock (ThreadLock) return showInitialDepth; }
            set { lock (ThreadLock) { if (showInitialDepth == value) return; showInitialDepth = value; } OnPropertyChanged(nameof(ShowInitialDepth)); }
        }
        internal bool ShowAcceptedDepth
        {
            get { lock (ThreadLock) return showAcceptedDepth; }
            set { lock (ThreadLock) { if (showAcceptedDepth == value) return; showAcceptedDepth = value; } OnPropertyChanged(nameof(ShowAcceptedDepth)); }
        }
        internal bool ShowMarketVolume
        {
            get { lock (ThreadLock) return showMarketVolume; }
            set { lock (ThreadLock) { if (showMarketVolume == value) return; showMarketVolume = value; } OnPropertyChanged(nameof(ShowMarketVolume)); }
        }
        internal bool ShowAbsorbedVolume
        {
            get { lock (ThreadLock) return showAbsorbedVolume; }
            set { lock (ThreadLock) { if (showAbsorbedVolume == value) return; showAbsorbedVolume = value; } OnPropertyChanged(nameof(ShowAbsorbedVolume)); }
        }
        internal bool ShowTradeSizes
        {
            get { lock (ThreadLock) return showTradeSizes; }
            set { lock (ThreadLock) { if (showTradeSizes == value) return; showTradeSizes = value; } OnPropertyChanged(nameof(ShowTradeSizes)); }
        }
        #endregion
    }
    #endregion
}
