/*
 * Sorted composite pairs spanning a range of bar ids and times, with a per-side maximum of level 1
 * cumulative initial accepted depth.
 */
using System;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;

namespace Com.CalriNo.MarketData
{
    internal interface ISortedOfCompositePairs
        : ISortedPrices<IOfCompositePair>
    {
        int StartBarId { get; }
        int EndBarId { get; }

        DateTime StartTime { get; }
        DateTime EndTime { get; }

        double MaxLevel1CumInitialAcceptedDepth(bool ask);
    }
}
