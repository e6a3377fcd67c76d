/*
 * A sorted price collection that also exposes its open and close entries and an integer
 * PriceOCUpDown.
 */
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface ISortedOhlcPrices<TPrice>
        : ISortedPrices<TPrice>
    {
        TPrice OpenPrice { get; }
        TPrice ClosePrice { get; }

        int PriceOCUpDown { get; }
    }
}
