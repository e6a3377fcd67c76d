/*
 * Joins ISortedPrices<TPrice> and ITickInfo into one interface without adding members.
 */
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface ITickInfoSortedPrices<TPrice>
        : ISortedPrices<TPrice>, ITickInfo
    {
    }
}
