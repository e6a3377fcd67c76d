/*
 * Lists the three styles a price zone can be drawn in.
 */
#pragma warning disable 1591

namespace Com.AuctionDashboard.NinjaScript {
    public enum PriceZoneStyle { Flat, Narrow, NarrowWithDashedOutline }
}
