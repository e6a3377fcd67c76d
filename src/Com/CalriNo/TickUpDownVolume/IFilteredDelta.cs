/*
 * Adds a settable size filter to delta, so volume and delta can be read filtered or unfiltered,
 * along with per-type maximum tick size and plain or weighted average tick sizes per side.
 */
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IFilteredDelta : IDelta
    {
        long FilterSize { get; set; }
        long Volume(TickType tickType, bool filtered);
        long Delta(bool filtered);
        bool HasFilteredVolume(TickType tickType);
        long MaxTickSize(TickType tickType);
        void GetAverageTickSize(out long upAts, out long downAts);
        void GetWeightedAverageTickSize(out long upAts, out long downAts);
    }
}
