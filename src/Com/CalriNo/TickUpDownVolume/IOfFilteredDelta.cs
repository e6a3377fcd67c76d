/*
 * Joins filtered, aggregating and absorption-aware delta under one policy of its own. It reaches
 * the price directly above or below, and its auction delta overloads can also return the total
 * auction delta volume.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IOfFilteredDelta : IFilteredDelta, IAggregatingFilteredDelta, IAbsorption, IOfDelta
    {
        AbsorbedVolumePolicy AbsorbedVolumePolicy { get; }

        IOfFilteredDelta GetPriceDirectlyAboveOrBelow(bool above);

        long AuctionDelta(MarketData.TickType tickType, bool filtered);
        long AuctionDelta(MarketData.TickType tickType, bool filtered, out long totalAutionDeltaVolume);
        long OfAuctionDelta(MarketData.TickType tickType, AbsorbedVolumePolicy absorbedVolumePolicy);
    }
}
