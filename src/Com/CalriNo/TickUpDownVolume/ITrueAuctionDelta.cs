/*
 * Computes true auction delta under an AbsorbedVolumePolicy, giving through out parameters the
 * total volume, the up and down volumes, or a buy/sell percentage.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface ITrueAuctionDelta : IAbsorption
    {
        long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out long totalTrueAuctionDeltaVolume);
        long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out long upVolume, out long downVolume);
        long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out double deltaBuySellPercent);
    }
}
