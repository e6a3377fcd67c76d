namespace Com.AuctionDashboard.NinjaScript
{
    using System.Collections.Concurrent;
    using System.Diagnostics.CodeAnalysis;
    using Com.CalriNo.MarketData;
    using Com.CalriNo.TickUpDownVolume;
    using Com.CalriNo.Util;

    /// <summary>
    /// Implements <see cref="IAdInsideAuctionRow"/>, providing data access to a price range of auction values.
    /// </summary>
    internal class AdInsideAuctionRow : IAdInsideAuctionRow
    {
        #region Fields

        /// <summary>
        /// Backing store for <see cref="CumulativeSellVolume(bool)"/> with an unfiltered set.
        /// </summary>
        private long sellVolumeSticky;

        /// <summary>
        /// Backing store for <see cref="CumulativeSellVolume(bool)"/> with a filtered set.
        /// </summary>
        private long sellVolumeStickyFiltered;

        /// <summary>
        /// Backing store for <see cref="CumulativeBuyVolume(bool)"/> with an unfiltered set.
        /// </summary>
        private long buyVolumeSticky;

        /// <summary>
        /// Backing store for <see cref="CumulativeBuyVolume(bool)"/> with a filtered set.
        /// </summary>
        private long buyVolumeStickyFiltered;

        #endregion Fields

        #region Auto-Property Accessors

        /// <summary>
        /// Gets the inside auction price.
        /// </summary>
        public double Price { get; private set; }

        /// <summary>
        /// Gets the bid side auction volume for this row.
        /// </summary>
        public long BidVolume { get; private set; }

        /// <summary>
        /// Gets the ask side auction volume for this row.
        /// </summary>
        public long AskVolume { get; private set; }

        /// <summary>
        /// Gets the initial bid depth inside auction volume.
        /// </summary>
        public long InitialBidDepth { get; private set; }

        /// <summary>
        /// Gets the initial ask depth inside auction volume.
        /// </summary>
        public long InitialAskDepth { get; private set; }

        /// <summary>
        /// Gets the initial bid accepted price delta depth inside auction volume.
        /// </summary>
        public long InitialBidAcceptedDepth { get; private set; }

        /// <summary>
        /// Gets the initial ask accepted price delta depth inside auction volume.
        /// </summary>
        public long InitialAskAcceptedDepth { get; private set; }

        /// <summary>
        /// Gets the bid side auction delta for this row.
        /// </summary>
        public long BidDelta { get; private set; }

        /// <summary>
        /// Gets the ask side auction delta for the row.
        /// </summary>
        public long AskDelta { get; private set; }

        /// <summary>
        /// Gets the buy side auction absorption volume.
        /// </summary>
        public long BuyAbsorption { get; private set; }

        /// <summary>
        /// Gets the sell side auction absorption volume.
        /// </summary>
        public long SellAbsorption { get; private set; }

        /// <summary>
        /// Gets the bid side all-time accepted delta flow volume.
        /// </summary>
        public long AllTimeBidDelta { get; private set; }

        /// <summary>
        /// Gets the ask side all-time accepted delta flow volume.
        /// </summary>
        public long AllTimeAskDelta { get; private set; }

        /// <summary>
        /// Gets the sell volume interval/inside type total volume.
        /// </summary>
        /// <returns>The sell volume interval/inside type total volume.</returns>
        public long SellVolume { get; private set; }

        /// <summary>
        /// Gets the buy volume interval/inside type total volume.
        /// </summary>
        /// <returns>The buy volume interval/inside type total volume.</returns>
        public long BuyVolume { get; private set; }

        /// <summary>
        /// Gets the filtered or unfiltered sell volume cumulative type total volume for this row.
        /// </summary>
        /// <param name="filtered">The value indicating which set to examine, <see langword="true"/> for the sticky set (filtered for high throughput symbols); otherwise, <see langword="false"/> for the sticky set (unfiltered).</param>
        /// <returns>The sell volume cumulative type total volume.</returns>
        public long CumulativeSellVolume(bool filtered)
        {
            // A fixed copy taken at construction. Calling it again does not re-read market data.
            return filtered ? this.sellVolumeStickyFiltered : this.sellVolumeSticky;
        }

        /// <summary>
        /// Gets the filtered or unfiltered buy volume cumulative type total volume for this row.
        /// </summary>
        /// <param name="filtered">The value indicating which set to examine, <see langword="true"/> for the sticky set (filtered for high throughput symbols); otherwise, <see langword="false"/> for the sticky set (unfiltered).</param>
        /// <returns>The buy volume cumulative type total volume.</returns>
        public long CumulativeBuyVolume(bool filtered)
        {
            return filtered ? this.buyVolumeStickyFiltered : this.buyVolumeSticky;
        }

        /// <summary>
        /// Gets the cumulative sell volume total volume with an <see cref="AbsorbedVolumePolicy"/> of <see cref="AbsorbedVolumePolicy.None"/>.
        /// </summary>
        /// <returns>The cumulative sell volume total.</returns>
        public long RawCumulativeSellVolume { get; private set; }

        /// <summary>
        /// Gets the cumulative buy volume total volume with an <see cref="AbsorbedVolumePolicy"/> of <see cref="AbsorbedVolumePolicy.None"/>.
        /// </summary>
        /// <returns>The cumulative buy volume total.</returns>
        public long RawCumulativeBuyVolume { get; private set; }

        /// <summary>
        /// Gets the cumulative sell volume total volume with the user-preferred <see cref="AbsorbedVolumePolicy"/>.
        /// </summary>
        /// <returns>The cumulative sell volume total.</returns>
        public long TabCumulativeSellVolume { get; private set; }

        /// <summary>
        /// Gets the cumulative buy volume total volume with the user-preferred <see cref="AbsorbedVolumePolicy"/>.
        /// </summary>
        /// <returns>The cumulative buy volume total.</returns>
        public long TabCumulativeBuyVolume { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this row is swept for bids.
        /// </summary>
        /// <returns><see langword="true"/> if this row is swept for bids; otherwise, <see langword="false"/>.</returns>
        public bool IsSweptBid { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this row is swept for asks.
        /// </summary>
        /// <returns><see langword="true"/> if this row is swept for asks; otherwise, <see langword="false"/>.</returns>
        public bool IsSweptAsk { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this row is pulled for bids.
        /// </summary>
        /// <returns><see langword="true"/> if this row is pulled for bids; otherwise, <see langword="false"/>.</returns>
        public bool IsPulledBid { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this row is pulled for asks.
        /// </summary>
        /// <returns><see langword="true"/> if this row is pulled for asks; otherwise, <see langword="false"/>.</returns>
        public bool IsPulledAsk { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this row is considered high delta for buys.
        /// </summary>
        /// <returns><see langword="true"/> if this row is considered high delta for buys; otherwise, <see langword="false"/>.</returns>
        public bool IsHighDeltaBuy { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this row is considered high delta for sells.
        /// </summary>
        /// <returns><see langword="true"/> if this row is considered high delta for sells; otherwise, <see langword="false"/>.</returns>
        public bool IsHighDeltaSell { get; private set; }

        #endregion Auto-Property Accessors

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdInsideAuctionRow"/> class.
        /// </summary>
        /// <param name="row">The inside auction row.</param>
        /// <param name="absorbedVolumePolicy">The user's strategy for handling volume agreement between bid/ask with cum. volume totals.</param>
        internal AdInsideAuctionRow(MarketDataManager.IaRow row, AbsorbedVolumePolicy absorbedVolumePolicy)
        {
            // Every value is copied once here, so the row is a fixed snapshot with no link back to
            // the IaRow. Throughout, the argument true selects the ask/buy side and false the
            // bid/sell side.
            this.Price = row.Price;
            this.BidVolume = row.Volume(false);
            this.AskVolume = row.Volume(true);
            this.InitialBidDepth = row.InitialDepth(false);
            this.InitialAskDepth = row.InitialDepth(true);
            this.InitialBidAcceptedDepth = row.AcceptedDeltaInitialDepth(false);
            this.InitialAskAcceptedDepth = row.AcceptedDeltaInitialDepth(true);
            this.BidDelta = row.Delta(false);
            this.AskDelta = row.Delta(true);
            // Absorption is named by trade direction: true maps to BuyAbsorption and false to
            // SellAbsorption.
            this.BuyAbsorption = row.Absorption(true);
            this.SellAbsorption = row.Absorption(false);
            this.AllTimeBidDelta = row.AllTimeDelta(false);
            this.AllTimeAskDelta = row.AllTimeDelta(true);
            // TickType.Down feeds the sell totals and TickType.Up feeds the buy totals, both here
            // and for the cumulative values below.
            this.SellVolume = row.InsideVolume.Volume(TickType.Down);
            this.BuyVolume = row.InsideVolume.Volume(TickType.Up);
            this.sellVolumeSticky = row.CumVolume.Volume(TickType.Down);
            // The extra true argument selects the filtered set. The single-argument call above
            // reads the unfiltered set.
            this.sellVolumeStickyFiltered = row.CumVolume.Volume(TickType.Down, true);
            this.buyVolumeSticky = row.CumVolume.Volume(TickType.Up);
            this.buyVolumeStickyFiltered = row.CumVolume.Volume(TickType.Up, true);
            // Raw totals always use AbsorbedVolumePolicy.None, whatever the user chose. The Tab
            // totals below use the supplied policy, so the two pairs match only when that policy
            // is None.
            this.RawCumulativeSellVolume = row.CumVolume.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None);
            this.RawCumulativeBuyVolume = row.CumVolume.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None);
            this.TabCumulativeSellVolume = row.CumVolume.GetOfVolume(TickType.Down, absorbedVolumePolicy);
            this.TabCumulativeBuyVolume = row.CumVolume.GetOfVolume(TickType.Up, absorbedVolumePolicy);
            // Swept values come from IsConsumed, not from a property named for sweeping.
            this.IsSweptBid = row.IsConsumed(false);
            this.IsSweptAsk = row.IsConsumed(true);
            this.IsPulledBid = row.IsPulled(false);
            this.IsPulledAsk = row.IsPulled(true);
            // High delta values come from IsTrapped: true maps to the buy flag and false to the
            // sell flag.
            this.IsHighDeltaBuy = row.IsTrapped(true);
            this.IsHighDeltaSell = row.IsTrapped(false);
        }

        #endregion Constructors
    }
}
