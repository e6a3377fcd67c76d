/*
 * Gives the first and last TickInfo overall, and the first and last of a given TickType.
 */
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface ITickInfo
    {
        TickInfo FirstTick { get; }
        TickInfo LastTick { get; }

        TickInfo FirstTickOfType(MarketData.TickType tickType);
        TickInfo LastTickOfType(MarketData.TickType tickType);
    }
}
