/*
 * Joins IOfFilteredDelta and IAtPriceObject into one generic interface without adding members.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IOfFilteredDeltaAtPrice<TPrice> : IOfFilteredDelta, IAtPriceObject
    {
    }
}
