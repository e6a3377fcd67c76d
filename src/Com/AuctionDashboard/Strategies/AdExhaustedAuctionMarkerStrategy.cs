/*
 * Flags a price as an exhausted auction when its total volume, net of absorbed contracts, is small
 * next to its first tick, and removes the flag once volume grows past that limit.
 */
using System.Windows.Forms;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;

namespace Com.AuctionDashboard.Strategies
{
    class AdExhaustedAuctionMarkerStrategy : MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType>
    {
        internal AdExhaustedAuctionMarkerStrategy()
            : base(PriceMarkerStrategyType.ExhaustedAuction) { }

        internal override void UpdateMarkersFor(PriceData iMarkableTarget, TickType tickType)
        {
            if (tickType == TickType.Total) return;

            // Prices with no parent bar, with a parent whose DataType is Append or later, or with
            // no grandparent are skipped, so any flag they already carry stays.
            if (iMarkableTarget.Parent == null) return;
            if (iMarkableTarget.Parent.DataType >= DataType.Append) return;
            if (iMarkableTarget.Parent.Parent == null) return;

            // The limit is twice the first tick's volume, or 2 when there is no first tick: a
            // first tick of 5 gives 10, so a total of 8 sets the flag and 11 clears it.
            if (iMarkableTarget.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice)
                <= (iMarkableTarget.FirstTick != null ? iMarkableTarget.FirstTick.Volume * 2 : 2))
            {
                if (!iMarkableTarget.Markers.HasAllFlags(PriceMarker.ExhaustedAuction))
                {
                    iMarkableTarget.Markers.AddAllFlags(PriceMarker.ExhaustedAuction);
                }
            }
            else
            {
                iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.ExhaustedAuction);
            }
        }

        /// <summary>
        /// This also drops ExhaustedAuctionCovered, which UpdateMarkersFor never sets or removes.
        /// </summary>
        internal override void ClearMarkersFor(PriceData iMarkableTarget)
        {
            iMarkableTarget.Markers.RemoveAllFlags(PriceMarker.ExhaustedAuction | PriceMarker.ExhaustedAuctionCovered);
        }
    }
}
