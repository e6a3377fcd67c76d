/*
 * Builds a per-price collection of order-flow data for one bar, keyed by price and sharing the
 * source bars. It either copies a price range out of another collection as immutable entries, or
 * merges several bars so that prices found in more than one become one combined entry.
 */
namespace Com.AuctionDashboard.MarketData
{
    using Com.AuctionDashboard.Common;
    using Com.CalriNo.MarketData;
    using NinjaTrader.Data;

    /// <summary>
    /// Aggregate data for a specific bar within a range of bars.
    /// </summary>
    internal class AdBarOfData : SortedPrices<IOfPriceDataPair>
    {
        internal AdBarOfData(SortedPrices<OfPriceDataPair> ofDataCollection, double minRangePrice, double maxRangePrice) :
            base(ofDataCollection.Bars)
        {
            // NT7 ImmutableOfPriceDataPair needs IOfPriceDataPair interface
            ofDataCollection.CopyPriceRangeTo<IOfPriceDataPair>(this, minRangePrice, maxRangePrice,
                p => new OfPriceDataPair.ImmutableOfPriceDataPair(p), true);
        }

        internal AdBarOfData(Bars bars, bool accumulate, params AdBarOfData[] barsData) :
            base(bars)
        {
            // A null array leaves the collection empty; null or empty bars inside the array are
            // skipped.
            if (barsData == null)
                return;
            IOfPriceDataPair ofPriceData;
            foreach (AdBarOfData ofData in barsData)
                if (ofData != null && ofData.Count > 0)
                    foreach (IOfPriceDataPair priceData in ofData)
                        if (TryGetValue(priceData.Price, out ofPriceData))
                            this[priceData.Price] = new OfPriceDataPair.ImmutableOfPriceDataPair(new IOfPriceDataPair[] { ofPriceData, priceData }, priceData.Price, accumulate);
                        else
                            this[priceData.Price] = new OfPriceDataPair.ImmutableOfPriceDataPair(priceData);
        }

    }
}
