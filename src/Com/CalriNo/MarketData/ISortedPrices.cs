/*
 * An enumerable price collection with lookup by price, highest and lowest entries, the
 * neighbouring tick either side, and enumeration over a min-to-max range.
 */
using System.Collections.Generic;

namespace Com.CalriNo.MarketData
{
    internal interface ISortedPrices<TPrice> : IEnumerable<TPrice>
    {
        int Count { get; }
        bool TryGetValue(double price, out TPrice value);
        TPrice Highest { get; }
        TPrice Lowest { get; }

        TPrice NextTick(double price);
        TPrice PriorTick(double price);
        IEnumerator<TPrice> GetRangeEnumerator(double min, double max);
    }
}
