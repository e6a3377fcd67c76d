/*
 * Declares the public interfaces through which NinjaScript code reads the dashboard's data. Most
 * per-price, per-bar and per-session views derive from IAdFilteredDelta, so they share the same
 * volume, delta and trade-size members. IAdOhlcPrices adds the notable prices of a bar or session
 * as IAdPrice views. IAdBars, IAdSessionProfiles and IAdCumDeltas hand out these views by bar
 * index or by session. The inside-auction, level II and alert interfaces also publish changes
 * through events.
 */
namespace Com.AuctionDashboard.NinjaScript
{
    using System;
    using System.Collections.Generic;

    // The NinjaScript interfaces of the dashboard components (implemented in AdComponentsImpl.cs and AdEngine).

    #region Bars and prices

    public interface IAdFilteredDelta
    {
        /// <summary>
        /// The filtered argument picks between two counts of the same figure. The Raw and Tab
        /// properties further down give other variants that have no such switch.
        /// </summary>
        long Volume(bool filtered);
        long NeutralVolume(bool filtered);
        long BuyVolume(bool filtered);
        long SellVolume(bool filtered);
        long Delta(bool filtered);

        bool HasFilteredVolume { get; }
        bool HasFilteredBuyVolume { get; }
        bool HasFilteredSellVolume { get; }

        long MaxTradeSize { get; }
        long MaxBuyTradeSize { get; }
        long MaxSellTradeSize { get; }
        long AverageBuyTradeSize { get; }
        long AverageSellTradeSize { get; }
        long WeightedAverageBuyTradeSize { get; }
        long WeightedAverageSellTradeSize { get; }

        long RawVolume { get; }
        long RawBuyVolume { get; }
        long RawSellVolume { get; }
        long RawDelta { get; }
        long TabVolume { get; }
        long TabBuyVolume { get; }
        long TabSellVolume { get; }
        long TabDelta { get; }
        long AbsorbedOffers { get; }
        long AbsorbedBids { get; }
    }

    /// <summary>
    /// Adds the price level and flags for it on top of the shared volume members, so one IAdPrice
    /// can be read both as a price row and as an IAdFilteredDelta.
    /// </summary>
    public interface IAdPrice : IAdFilteredDelta
    {
        double Price { get; }
        long AtPriceDelta(bool filtered);
        long AuctionBuyDelta(bool filtered);
        long AuctionSellDelta(bool filtered);

        bool IsNegativeBuy { get; }
        bool IsNegativeSell { get; }
        bool IsPositiveBuy { get; }
        bool IsPositiveSell { get; }
        bool IsHighPositiveBuy { get; }
        bool IsHighPositiveSell { get; }
        bool IsMultipleBuy { get; }
        bool IsMultipleSell { get; }
        bool IsMvp { get; }

        bool IsTrappedBuy { get; }
        bool IsTrappedSell { get; }
    }

    public interface IAdOhlcPrices
    {
        IAdPrice Poc { get; }
        IAdPrice Open { get; }
        IAdPrice High { get; }
        IAdPrice Low { get; }
        IAdPrice Close { get; }
    }

    /// <summary>
    /// Combines the volume members with the OHLC price views, so a bar exposes its Poc, Open, High,
    /// Low and Close as IAdPrice objects.
    /// </summary>
    public interface IAdBar : IAdFilteredDelta, IAdOhlcPrices
    {
        long TotalDeltaVolume(bool filtered);
        long RawTotalDeltaVolume { get; }
        long TabTotalDeltaVolume { get; }
        long TotalAuctionDeltaVolume(bool filtered);
        long RawTotalAuctionDeltaVolume { get; }
        long TabTotalAuctionDeltaVolume { get; }

        bool IsLiftedAuction { get; }
        bool IsLoweredAuction { get; }

        long Apv { get; }
        long Aad { get; }
        bool IsAboveApv { get; }
        bool IsAboveAad { get; }
        bool IsAboveAbv { get; }

        List<IAdPrice> Prices { get; }
        List<IAdPrice> MvpPrices { get; }
        List<IAdPrice> BuyTraps { get; }
        List<IAdPrice> SellTraps { get; }

        IAdSessionProfile ParentSessionProfile { get; }
        /// <summary>
        /// Uses the Try pattern: it returns a bool together with the two out IAdPrice values.
        /// </summary>
        bool TryGetValueArea(out IAdPrice vaHigh, out IAdPrice vaLow);
        /// <summary>
        /// Takes another IAdBar and returns an IAdBar, so overlays can be chained.
        /// IAdSessionProfile.Overlay has the same shape for session profiles.
        /// </summary>
        IAdBar Overlay(IAdBar adBar);
    }

    public interface IAdSessionProfile : IAdFilteredDelta, IAdOhlcPrices
    {
        IAdSessionProfile Overlay(IAdSessionProfile adSessionProfile);
    }

    public interface IAdBars
    {
        /// <summary>
        /// Bars are looked up by an int bar index, and GetPriorPrintedBar takes the same form of
        /// index.
        /// </summary>
        IAdBar GetBar(int barIndex);
        IAdBar GetPriorPrintedBar(int barIndex);
        IAdBar FirstBarOfCurrentSession { get; }
        IAdBar LastBarOfCurrentSession { get; }
        int BarsInCurrentSession { get; }
    }

    public interface IAdSessionProfiles
    {
        long DailyVolume { get; }
        IAdSessionProfile CurrentSessionProfile { get; }
        /// <summary>
        /// Prior session profiles come back as an array, while the current one is a single
        /// property.
        /// </summary>
        IAdSessionProfile[] PriorSessionProfiles { get; }
    }

    #endregion // Bars and prices

    #region Deltas and averages

    public interface IAdCumDelta
    {
        long Volume { get; }
        long Delta { get; }
        long TrueAuctionDelta { get; }
    }

    public interface IAdCumDeltas
    {
        /// <summary>
        /// Cumulative deltas are read by bar index, the same key that IAdBars uses.
        /// </summary>
        IAdCumDelta GetCumDeltaAtBar(int barIndex);
        IAdCumDelta GetPriorCumDelta(int barIndex);
    }

    public interface IAdAverageVolumes
    {
        long Apv { get; }
        long Aad { get; }
        long Abv { get; }
    }

    #endregion // Deltas and averages

    #region Inside auction and level II

    public interface IAdInsideAuctionRow
    {
        double Price { get; }
        long BidVolume { get; }
        long AskVolume { get; }
        long InitialBidDepth { get; }
        long InitialAskDepth { get; }
        long InitialBidAcceptedDepth { get; }
        long InitialAskAcceptedDepth { get; }
        long BidDelta { get; }
        long AskDelta { get; }
        long BuyAbsorption { get; }
        long SellAbsorption { get; }
        long AllTimeBidDelta { get; }
        long AllTimeAskDelta { get; }
        long SellVolume { get; }
        long BuyVolume { get; }
        long CumulativeSellVolume(bool filtered);
        long CumulativeBuyVolume(bool filtered);
        long RawCumulativeSellVolume { get; }
        long RawCumulativeBuyVolume { get; }
        long TabCumulativeSellVolume { get; }
        long TabCumulativeBuyVolume { get; }
        bool IsSweptBid { get; }
        bool IsSweptAsk { get; }
        bool IsPulledBid { get; }
        bool IsPulledAsk { get; }
        bool IsHighDeltaBuy { get; }
        bool IsHighDeltaSell { get; }
    }

    /// <summary>
    /// Because it is an IEnumerable of rows, the inside auction can be walked with foreach, and the
    /// price indexer looks up a single row by its double price.
    /// </summary>
    public interface IAdInsideAuction : IEnumerable<IAdInsideAuctionRow>
    {
        IAdInsideAuctionRow CurrentAsk { get; }
        IAdInsideAuctionRow CurrentBid { get; }
        IAdInsideAuctionRow CurrentLast { get; }
        IAdInsideAuctionRow this[double price] { get; }

        /// <summary>
        /// Returns the totals through two out longs and uses the same filtered switch as the volume
        /// members.
        /// </summary>
        void GetCumulativeVolumeTotals(bool filtered, out long cumulativeSellVolume, out long cumulativeBuyVolume);
        void GetIaRangeMinMax(out double min, out double max);
        void ResetAllInsideRows();
        void ResetAllCumulativeVolumes();

        event EventHandler<AdAskBidConsumedEventArgs> AskBidConsumed;
        event EventHandler<AdAskBidPulledEventArgs> AskBidPulled;
        event EventHandler<AdAskBidLiftLowerEventArgs> AskBidLiftLower;
        event EventHandler<AdTrappedChangedEventArgs> TrappedChanged;
    }

    public interface IAdLiiPrice
    {
        double Price { get; }
        long Volume(bool filtered);
        long MaxVolumeAtPrice { get; }
        long MaxVolumeSinceLiftLower { get; }
        long MaxVolumeAtPriceAllTime { get; }
        long MaxVolumeChangeAllTime { get; }
        bool HasFilteredVolume { get; }
    }

    public interface IAdLevelII
    {
        IAdLiiPrice CurrentAsk { get; }
        IAdLiiPrice CurrentBid { get; }
        IAdLiiPrice[] AskData { get; }
        IAdLiiPrice[] BidData { get; }
        IAdLiiPrice MaxAsk2 { get; }
        IAdLiiPrice MaxBid2 { get; }
        IAdLiiPrice HighestAskPrice { get; }
        IAdLiiPrice LowestBidPrice { get; }
        long TotalAskBookVolume { get; }
        long TotalBidBookVolume { get; }
        long AveragePriceVolume { get; }
        long AverageAskPriceVolume { get; }
        long AverageBidPriceVolume { get; }
        long MaxVolume { get; }
        int Spread { get; }
        /// <summary>
        /// The asAsk flag picks which side of the book the look at that price is taken from.
        /// </summary>
        IAdLiiPrice GetLook(double price, bool asAsk);

        /// <summary>
        /// Subscribers receive AdLiiHighVolumeChangeEventArgs through the standard
        /// EventHandler&lt;T&gt; signature of sender and args.
        /// </summary>
        event EventHandler<AdLiiHighVolumeChangeEventArgs> HighVolumeChange;
    }

    #endregion // Inside auction and level II

    /// <summary>
    /// The only member is the AlertFired event, so NinjaScript code learns of fired alerts only by
    /// subscribing to it.
    /// </summary>
    public interface IAdAlerts
    {
        event EventHandler<AdAlertFiredEventArgs> AlertFired;
    }
}
