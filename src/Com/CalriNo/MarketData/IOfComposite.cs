/*
 * A composite exposing its parent pair, per-side update counts and an ask update percentage.
 */
namespace Com.CalriNo.MarketData
{
    internal interface IOfComposite
    {
        IOfCompositePair Parent { get; }
        int UpdateCount(bool ask);
        double TrueAuctionAskUpdateCountPct { get; }
    }
}
