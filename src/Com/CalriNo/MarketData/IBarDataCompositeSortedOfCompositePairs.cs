/*
 * Extends ICompositeSortedOfCompositePairs with the low and high of market delta and of absorption
 * delta, plus one composite BarData.
 */
using Com.CalriNo.TickUpDownVolume;

namespace Com.CalriNo.MarketData
{
    internal interface IBarDataCompositeSortedOfCompositePairs : ICompositeSortedOfCompositePairs
    {
        double MinMarketDelta { get; }
        double MaxMarketDelta { get; }
        double MinAbsorptionDelta { get; }
        double MaxAbsorptionDelta { get; }

        BarData CompositeBarData { get; }
    }
}
