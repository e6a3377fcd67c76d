using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    /// <summary>
    /// Volume(Buy) and Volume(Up) are the same call, since the enum values match.
    /// </summary>
    internal interface IDelta
    {
        /// <summary>
        /// The amount of volume conducted via methods of the given TickType.
        /// </summary>
        long Volume(TickType tickType);

        /// <summary>
        /// The total delta value for all volume.
        /// </summary>
        long Delta();
    }
}
