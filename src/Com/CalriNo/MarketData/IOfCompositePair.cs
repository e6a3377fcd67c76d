/*
 * A pair holds a level 1 and a level 2 composite at a single price and links back to its sorted
 * parent collection. The provider uses the Try pattern to find a pair for a PriceData, or the
 * sorted pairs for a BarData.
 */
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;

namespace Com.CalriNo.MarketData
{
    internal interface IOfCompositePair : IAtPriceObject
    {
        ISortedOfCompositePairs Parent { get; }
        ILevel1OfComposite Level1Composite { get; }
        ILevel2OfComposite Level2Composite { get; }
    }

    internal interface IOfCompositePairProvider
    {
        bool TryGetCompositesForPriceData(PriceData priceData, out IOfCompositePair ofCompositePair);
        bool TryGetSortedCompositePairsForBarData(BarData barData, out ISortedOfCompositePairs compositePairs);
    }
}
