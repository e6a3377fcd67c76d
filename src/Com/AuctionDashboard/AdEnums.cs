namespace Com.AuctionDashboard
{
    /// <summary>
    /// The int eventType of AdBackFillHub.AdLinearBackFiller.TryPostEvent.
    /// </summary>
    internal static class AdMarketDataType
    {
        internal const int Last = 1;
        internal const int Ask = 2;
        internal const int Bid = 3;
    }

    /// <summary>
    /// Passed as the int of AdMarketDataPump.FlushThrough (AdStrategy passes 1).
    /// </summary>
    internal static class AdMarketDataEventType
    {
        internal const int Last = AdMarketDataType.Last;
    }

    public enum AdSynchronizationPolicy
    {
        TryFlush
    }
}
