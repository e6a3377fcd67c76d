/*
 * Bit flags that mark notable conditions at a price, each tagged with the TickType side it
 * concerns. Every flag is a distinct power of two, so flags combine freely; for example,
 * NegativeSell | BuyImbalance is 0x201.
 */
using System;
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    [Flags]
    internal enum PriceMarker
    {
        None = 0x0000,
        /// <summary>
        /// Flags from here run in sell (Down) then buy (Up) pairs, so each sell bit is half its buy
        /// partner's: 0x1 and 0x2, then 0x4 and 0x8.
        /// </summary>
        [MarkerVolumeApplicability(TickType.Down)]
        NegativeSell = 0x0001,
        [MarkerVolumeApplicability(TickType.Up)]
        NegativeBuy = 0x0002,
        [MarkerVolumeApplicability(TickType.Down)]
        PositiveSell = 0x0004,
        [MarkerVolumeApplicability(TickType.Up)]
        PositiveBuy = 0x0008,
        [MarkerVolumeApplicability(TickType.Down)]
        HighPositiveSell = 0x0010,
        [MarkerVolumeApplicability(TickType.Up)]
        HighPositiveBuy = 0x0020,
        [MarkerVolumeApplicability(TickType.Down)]
        MultipleSell = 0x0040,
        [MarkerVolumeApplicability(TickType.Up)]
        MultipleBuy = 0x0080,
        [MarkerVolumeApplicability(TickType.Down)]
        SellImbalance = 0x0100,
        [MarkerVolumeApplicability(TickType.Up)]
        BuyImbalance = 0x0200,

        /// <summary>
        /// These three flags concern total volume rather than one side, so they carry
        /// TickType.Total.
        /// </summary>
        [MarkerVolumeApplicability(TickType.Total)]
        MvpPercent = 0x0400,
        [MarkerVolumeApplicability(TickType.Total)]
        ExhaustedAuction = 0x0800,
        [MarkerVolumeApplicability(TickType.Total)]
        ExhaustedAuctionCovered = 0x1000,
        /// <summary>
        /// Sell and buy pairs resume here, and the values pass 16 bits; BuyHighVolume is 0x40000.
        /// </summary>
        [MarkerVolumeApplicability(TickType.Down)]
        SellAuction = 0x2000,
        [MarkerVolumeApplicability(TickType.Up)]
        BuyAuction = 0x4000,
        [MarkerVolumeApplicability(TickType.Down)]
        SellDeltaImbalance = 0x8000,
        [MarkerVolumeApplicability(TickType.Up)]
        BuyDeltaImbalance = 0x10000,
        [MarkerVolumeApplicability(TickType.Down)]
        SellHighVolume = 0x20000,
        [MarkerVolumeApplicability(TickType.Up)]
        BuyHighVolume = 0x40000,
    }
}
