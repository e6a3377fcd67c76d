namespace Com.AuctionDashboard.NinjaScript
{
    using System.Diagnostics.CodeAnalysis;
    using Com.CalriNo.MarketData;
    using Com.CalriNo.Util;
    using NinjaTrader.Cbi;

    /// <summary>
    /// Implements <see cref="IAdLiiPrice"/>, providing data access to a Level II price range of values.
    /// </summary>
    internal class AdLiiPrice : IAdLiiPrice
    {
        #region Fields
        /// <summary>
        /// Backing store for <see cref="Volume(bool)"/> with an unfiltered set.
        /// </summary>
        private long volume;

        /// <summary>
        /// Backing store for <see cref="Volume(bool)"/> with a filtered set.
        /// </summary>
        private long volumeFiltered;
        #endregion Fields

        #region Auto-Property Accessors

        /// <summary>
        /// Gets the Level II price.
        /// </summary>
        public double Price { get; private set; }

        /// <summary>
        /// Gets the filtered or unfiltered volume for the Level II price.
        /// </summary>
        /// <param name="filtered">The value indicating which set to examine, <see langword="true"/> for the sticky set (filtered for high throughput symbols); otherwise, <see langword="false"/> for the sticky set (unfiltered).</param>
        public long Volume(bool filtered) { return filtered ? this.volumeFiltered : this.volume; }

        /// <summary>
        /// Gets the max volume at the current price, including historical Level II data volume.
        /// </summary>
        public long MaxVolumeAtPrice { get; private set; }

        /// <summary>
        /// Gets the max volume change since the last lift/lower occurrence, including historical Level II data volume.
        /// </summary>
        public long MaxVolumeSinceLiftLower { get; private set; }

        /// <summary>
        /// Gets the max volume recorded at the current price for all time, including historical Level II data volume.
        /// </summary>
        public long MaxVolumeAtPriceAllTime { get; private set; }

        /// <summary>
        /// Gets the max volume change recorded at the current price for all time, including historical Level II data volume.
        /// </summary>
        public long MaxVolumeChangeAllTime { get; private set; }

        /// <summary>
        /// Gets the value indicating whether this Level II price has a positive, non-zero value for volume at the high throughput filtered indexed cache.
        /// </summary>
        public bool HasFilteredVolume { get; private set; }
        #endregion Auto-Property Accessors

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdLiiPrice"/> class.
        /// </summary>
        /// <remarks>
        /// Shallow copy.
        /// </remarks>
        /// <param name="liiPriceData">The LII data.</param>
        internal AdLiiPrice(LiiPriceLadder.LiiPriceData liiPriceData)
        {
            // Shallow copy of scalar values. Later changes to the ladder entry are not reflected
            // in this instance.
            this.Price = liiPriceData.Price;
            // Volume(false) reads the unfiltered set and Volume(true) the filtered set; the Volume
            // accessor maps them back the same way.
            this.volume = liiPriceData.Volume(false);
            this.volumeFiltered = liiPriceData.Volume(true);
            this.MaxVolumeAtPrice = liiPriceData.MaxVolumeAtPrice;
            this.MaxVolumeSinceLiftLower = liiPriceData.MaxVolumeSinceLiftLower;
            this.MaxVolumeAtPriceAllTime = liiPriceData.MaxVolumeAtPriceAllTime;
            this.MaxVolumeChangeAllTime = liiPriceData.MaxVolumeChangeAllTime;
            // Copied as a flag at construction, so it may disagree with the live entry later.
            this.HasFilteredVolume = liiPriceData.HasFilteredVolume;
        }

        #endregion Constructors
    }
}
