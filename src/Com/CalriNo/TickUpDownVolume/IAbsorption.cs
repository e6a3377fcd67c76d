/*
 * Exposes the counts of absorbed bids and absorbed offers as longs.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IAbsorption
    {
        long AbsorbedBids { get; }
        long AbsorbedOffers { get; }
    }
}
