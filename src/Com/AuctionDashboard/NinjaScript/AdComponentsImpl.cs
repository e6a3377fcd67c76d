/*
 * Wraps the market-data tree of bars, price levels, session profiles and cumulative delta in
 * read-only adapter objects that implement the IAd* interfaces. Each public member takes
 * MarketDataTreeLock before it reads the underlying data, and releases it on return, so two
 * separate reads can see different states of the tree. Volume figures come in two forms: "Raw"
 * values use AbsorbedVolumePolicy.None, and "Tab" values use the TrueAuctionBalanceVolumePolicy
 * from the indicator's settings, read again on every call. Navigation and collection members build
 * new wrapper objects on each call rather than caching them. The Overlay methods clone a bar, add
 * another bar's volume to the clone and rerun the marker strategies, which yields a separate
 * combined bar.
 */
using System;
using System.Collections.Generic;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.AuctionDashboard.Strategies;

using AdIndicator = NinjaTrader.Indicator.AuctionDashboard;

namespace Com.AuctionDashboard.NinjaScript
{
    #region AdFilteredUpDownVolume

    /// <summary>
    /// Shared volume view for any data type D derived from OfFilteredUpDownVolume, inherited by
    /// both the price-level and the bar wrappers below.
    /// </summary>
    internal class OfFilteredUpDownVolumeImpl<D>
        : FilteredUpDownVolumeImpl<D>
        where D : OfFilteredUpDownVolume
    {
        internal OfFilteredUpDownVolumeImpl(NinjaTrader.Indicator.AuctionDashboard ad, D data) : base(ad, data)
        { }

        /// <summary>
        /// The Raw* getters pass AbsorbedVolumePolicy.None, while the Tab* getters below pass the
        /// configured policy. Changing that setting therefore changes Tab results on existing
        /// wrappers without rebuilding them.
        /// </summary>
        public long RawVolume { get { lock (MarketDataTreeLock) return Data.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None); } }
        public long RawBuyVolume { get { lock (MarketDataTreeLock) return Data.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None); } }
        public long RawSellVolume { get { lock (MarketDataTreeLock) return Data.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None); } }
        public long RawDelta { get { lock (MarketDataTreeLock) return Data.GetOfDelta(AbsorbedVolumePolicy.None); } }
        public long TabVolume { get { lock (MarketDataTreeLock) return Data.GetOfVolume(TickType.Total, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy); } }
        public long TabBuyVolume { get { lock (MarketDataTreeLock) return Data.GetOfVolume(TickType.Up, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy); } }
        public long TabSellVolume { get { lock (MarketDataTreeLock) return Data.GetOfVolume(TickType.Down, Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy); } }
        public long TabDelta { get { lock (MarketDataTreeLock) return Data.GetOfDelta(Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy); } }
        /// <summary>
        /// Absorbed offer and bid counts are read directly and take no volume policy.
        /// </summary>
        public long AbsorbedOffers { get { lock (MarketDataTreeLock) return Data.AbsorbedOffers; } }
        public long AbsorbedBids { get { lock (MarketDataTreeLock) return Data.AbsorbedBids; } }
    }

    #endregion

    #region AdPriceData

    /// <summary>
    /// Per-price-level view, generic over the bar and price types so that PriceDataImpl can bind it
    /// to the concrete BarData and PriceData.
    /// </summary>
    internal class PriceDataChildImpl<TBar, TPrice>
        : OfFilteredUpDownVolumeImpl<TPrice>
        where TBar : BarDataBase<TBar, TPrice>
        where TPrice : PriceDataChild<TBar, TPrice>
    {
        internal PriceDataChildImpl(NinjaTrader.Indicator.AuctionDashboard ad, TPrice priceData) : base(ad, priceData)
        { }

        public double   Price                               { get { lock (MarketDataTreeLock) return Data.Price; } }
        /// <summary>
        /// Delta(bool) is called through a FilteredUpDownVolume cast of Data rather than on the
        /// generic TPrice type.
        /// </summary>
        public long     AtPriceDelta(Boolean filtered)      { lock (MarketDataTreeLock) return ((FilteredUpDownVolume)Data).Delta(filtered); }
        public long     AuctionBuyDelta(Boolean filtered)   { lock (MarketDataTreeLock) return Data.AuctionDelta(TickType.Up, filtered); }
        /// <summary>
        /// The down-tick auction delta is negated here, so a value of -120 from AuctionDelta is
        /// reported as 120.
        /// </summary>
        public long     AuctionSellDelta(Boolean filtered)  { lock (MarketDataTreeLock) return -Data.AuctionDelta(TickType.Down, filtered); }
        /// <summary>
        /// Each marker property tests a single PriceMarker flag. HasAllFlags with one flag is true
        /// exactly when that flag is set in Markers.
        /// </summary>
        public bool     IsNegativeBuy                       { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.NegativeBuy); } }
        public bool     IsNegativeSell                      { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.NegativeSell); } }
        public bool     IsPositiveBuy                       { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.PositiveBuy); } }
        public bool     IsPositiveSell                      { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.PositiveSell); } }
        public bool     IsHighPositiveBuy                   { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.HighPositiveBuy); } }
        public bool     IsHighPositiveSell                  { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.HighPositiveSell); } }
        public bool     IsMultipleBuy                       { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.MultipleBuy); } }
        public bool     IsMultipleSell                      { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.MultipleSell); } }
        /// <summary>
        /// BarDataImpl.MvpPrices filters price levels with this same MvpPercent test.
        /// </summary>
        public bool     IsMvp                               { get { lock (MarketDataTreeLock) return Data.Markers.HasAllFlags(PriceMarker.MvpPercent); } }
    }

    /// <summary>
    /// Concrete price-level wrapper that adds the trap checks to the generic marker and delta
    /// members.
    /// </summary>
    internal class PriceDataImpl : PriceDataChildImpl<BarData, PriceData>, IAdFilteredDelta, IAdPrice
    {
        #region T R A P P I N G

        // Returns true if the price is at an absorption level.
        public bool IsTrappedBuy { get { lock (MarketDataTreeLock) return Ad.AdMarketData.AskBidDeltaTrappedStrategy.CheckPriceDataAbsorptionLevel(Data, true, Data.Parent == null ? 0.0 : SessionAverageCache.GetRawApvAtBar(Data.Parent)); } }
        /// <summary>
        /// Mirrors IsTrappedBuy with the buy argument set to false. A price level with no parent
        /// bar is checked against an APV of 0.0, and otherwise against the raw APV the
        /// SessionAverageCache holds for that bar.
        /// </summary>
        public bool IsTrappedSell { get { lock (MarketDataTreeLock) return Ad.AdMarketData.AskBidDeltaTrappedStrategy.CheckPriceDataAbsorptionLevel(Data, false, Data.Parent == null ? 0.0 : SessionAverageCache.GetRawApvAtBar(Data.Parent)); } }

        #endregion

        internal PriceDataImpl(NinjaTrader.Indicator.AuctionDashboard ad, PriceData priceData) : base(ad, priceData)
        { }
    }

    #endregion

    #region AdBarData
    
    /// <summary>
    /// Bar-level totals and averages, shared by BarDataImpl and, through it, AdSessionProfile.
    /// </summary>
    internal class BarDataBaseImpl<TBar, TPrice>
        : OfFilteredUpDownVolumeImpl<TBar>
        where TBar : BarDataBase<TBar, TPrice>
        where TPrice : PriceDataChild<TBar, TPrice>
    {
        internal BarDataBaseImpl(NinjaTrader.Indicator.AuctionDashboard ad, TBar barData) : base(ad, barData)
        { }

        /// <summary>
        /// The bool overloads leave the filtering choice to the caller, while the Raw and Tab
        /// properties below pass an explicit AbsorbedVolumePolicy instead.
        /// </summary>
        public long TotalDeltaVolume(bool filtered) { lock (MarketDataTreeLock) return Data.TotalDeltaVolume(filtered); }
        public long RawTotalDeltaVolume { get { lock (MarketDataTreeLock) return Data.TotalDeltaVolume(AbsorbedVolumePolicy.None); } }
        public long TabTotalDeltaVolume { get { lock (MarketDataTreeLock) return Data.TotalDeltaVolume(Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy); } }

        public long TotalAuctionDeltaVolume(bool filtered) { lock (MarketDataTreeLock) return Data.TotalAuctionDeltaVolume(filtered); }
        public long RawTotalAuctionDeltaVolume { get { lock (MarketDataTreeLock) return Data.TotalAuctionDeltaVolume(AbsorbedVolumePolicy.None); } }
        public long TabTotalAuctionDeltaVolume { get { lock (MarketDataTreeLock) return Data.TotalAuctionDeltaVolume(Ad.AdProps.Strategies.TrueAuctionBalanceVolumePolicy); } }

        public bool IsLiftedAuction { get { lock (MarketDataTreeLock) return Data.IsLiftedAuction; } }
        public bool IsLoweredAuction { get { lock (MarketDataTreeLock) return Data.IsLoweredAuction; } }

        /// <summary>
        /// Apv and Aad each call GetPriceVolumeAndAuctionDeltaAverages, which yields both averages,
        /// and keep only one of them. Reading both properties takes two calls and two lock
        /// acquisitions.
        /// </summary>
        public long Apv { get { lock (MarketDataTreeLock) { long apv; long aad; Data.GetPriceVolumeAndAuctionDeltaAverages(out apv, out aad); return apv; } } }
        public long Aad { get { lock (MarketDataTreeLock) { long apv; long aad; Data.GetPriceVolumeAndAuctionDeltaAverages(out apv, out aad); return aad; } } }
    }

    /// <summary>
    /// Concrete bar wrapper, which also serves as the base class for AdSessionProfile.
    /// </summary>
    internal class BarDataImpl
        : BarDataBaseImpl<BarData, PriceData>
        , IAdFilteredDelta
        , IAdOhlcPrices
        , IAdBar
    {
        internal BarDataImpl(NinjaTrader.Indicator.AuctionDashboard ad, BarData barData)
            : base(ad, barData)
        { }

        /// <summary>
        /// A bar with no parent session reports false. Otherwise SessionAverageCache computes all
        /// three above-average flags and the property keeps one of them, so each of the three
        /// properties repeats that computation.
        /// </summary>
        public bool IsAboveApv { get { lock (MarketDataTreeLock) { if (Data.Parent == null) return false; SessionAverageCache.IsBarAboveAverages(Data, out bool isAboveApv, out bool _, out bool _); return isAboveApv; } } }
        public bool IsAboveAad { get { lock (MarketDataTreeLock) { if (Data.Parent == null) return false; SessionAverageCache.IsBarAboveAverages(Data, out bool _, out bool isAboveAad, out bool _); return isAboveAad; } } }
        public bool IsAboveAbv { get { lock (MarketDataTreeLock) { if (Data.Parent == null) return false; SessionAverageCache.IsBarAboveAverages(Data, out bool _, out bool _, out bool isAboveAbv); return isAboveAbv; } } }

        /// <summary>
        /// Poc and the OHLC properties return null when the underlying PriceData is missing. Each
        /// call returns a new PriceDataImpl, so two reads never give the same reference.
        /// </summary>
        public IAdPrice Poc { get { lock (MarketDataTreeLock) return Data.MaxVolumePrice == null ? null : new PriceDataImpl(Ad, Data.MaxVolumePrice); } }
        public IAdPrice Open { get { lock (MarketDataTreeLock) return Data.OpenPrice != null ? new PriceDataImpl(Ad, Data.OpenPrice) : null; } }
        public IAdPrice High { get { lock (MarketDataTreeLock) return Data.Highest != null ? new PriceDataImpl(Ad, Data.Highest) : null; } }
        public IAdPrice Low { get { lock (MarketDataTreeLock) return Data.Lowest != null ? new PriceDataImpl(Ad, Data.Lowest) : null; } }
        public IAdPrice Close { get { lock (MarketDataTreeLock) return Data.ClosePrice != null ? new PriceDataImpl(Ad, Data.ClosePrice) : null; } }
        /// <summary>
        /// The list is a new snapshot of the price levels taken under the lock. Each element is a
        /// wrapper that reads its PriceData again, under the lock, whenever one of its members is
        /// accessed.
        /// </summary>
        public List<IAdPrice> Prices
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    List<IAdPrice> pricesList = new List<IAdPrice>(Data.Prices.Count);
                    foreach (PriceData priceData in Data.Prices) pricesList.Add(new PriceDataImpl(Ad, priceData));
                    return pricesList;
                }
            }
        }
        /// <summary>
        /// Capacity is sized to all price levels, but only the levels carrying the MvpPercent
        /// marker are added.
        /// </summary>
        public List<IAdPrice> MvpPrices
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    List<IAdPrice> mvpList = new List<IAdPrice>(Data.Prices.Count);
                    foreach (PriceData priceData in Data.Prices)
                        if (priceData.Markers.HasAllFlags(PriceMarker.MvpPercent))
                            mvpList.Add(new PriceDataImpl(Ad, priceData));
                    return mvpList;
                }
            }
        }

        /// <summary>
        /// Applies the IsTrappedBuy test to every price level. The APV comes from this bar
        /// directly, so the null-parent fallback that PriceDataImpl uses is not needed here.
        /// </summary>
        public List<IAdPrice> BuyTraps
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    var trapsList = new List<IAdPrice>(Data.Prices.Count);
                    foreach (PriceData priceData in Data.Prices)
                        if (Ad.AdMarketData.AskBidDeltaTrappedStrategy.CheckPriceDataAbsorptionLevel(priceData, true, SessionAverageCache.GetRawApvAtBar(Data)))
                            trapsList.Add(new PriceDataImpl(Ad, priceData));
                    return trapsList;
                }
            }
        }

        /// <summary>
        /// Sell-side counterpart of BuyTraps, passing false as the buy argument.
        /// </summary>
        public List<IAdPrice> SellTraps
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    var trapsList = new List<IAdPrice>(Data.Prices.Count);
                    foreach (PriceData priceData in Data.Prices)
                        if (Ad.AdMarketData.AskBidDeltaTrappedStrategy.CheckPriceDataAbsorptionLevel(priceData, false, SessionAverageCache.GetRawApvAtBar(Data)))
                            trapsList.Add(new PriceDataImpl(Ad, priceData));
                    return trapsList;
                }
            }
        }

        /// <summary>
        /// Null when the bar has no parent session; otherwise the result wraps that session's
        /// SessionBar.
        /// </summary>
        public IAdSessionProfile ParentSessionProfile { get { lock (MarketDataTreeLock) return Data.Parent == null ? null : new AdSessionProfile(Ad, Data.Parent.SessionBar); } }
        /// <summary>
        /// Asks the bar for its value-area high and low with the fixed argument 70. It returns true
        /// only when both ends are found, but either out value can still be non-null when it
        /// returns false.
        /// </summary>
        public bool TryGetValueArea(out IAdPrice vaHigh, out IAdPrice vaLow)
        {
            lock (MarketDataTreeLock)
            {
                Data.GetValueAreaHighLow(70, out PriceData vaHighData, out PriceData vaLowData);
                vaHigh = vaHighData == null ? null : new PriceDataImpl(Ad, vaHighData);
                vaLow = vaLowData == null ? null : new PriceDataImpl(Ad, vaLowData);
                return vaHigh != null && vaLow != null;
            }
        }

        /// <summary>
        /// adBar must be a BarDataImpl, because any other IAdBar implementation makes the cast
        /// throw. The result wraps a clone, and its markers are recomputed after the other bar's
        /// volume is added, so they reflect the combined volume.
        /// </summary>
        public IAdBar Overlay(IAdBar adBar)
        {
            lock (MarketDataTreeLock)
            {
                BarData clone = Data.Clone(Data.Bars, true, true);
                clone.AddAllVolume(((BarDataImpl)adBar).Data);
                Ad.AdMarketData.SessionData.UpdateAllMarkerStrategiesOnBarData(clone);
                return new BarDataImpl(Ad, clone);
            }
        }
    }

    #endregion

    #region AdSessionProfile

    /// <summary>
    /// Session-wide profile, which is a BarDataImpl over a session's aggregate bar, so it offers
    /// every bar member plus its own Overlay.
    /// </summary>
    internal class AdSessionProfile
        : BarDataImpl
        , IAdFilteredDelta
        , IAdOhlcPrices
        , IAdSessionProfile
    {
        internal AdSessionProfile(NinjaTrader.Indicator.AuctionDashboard ad, BarData sessionBarData) : base(ad, sessionBarData)
        { }

        /// <summary>
        /// Same clone, add-volume and recompute-markers steps as BarDataImpl.Overlay. The argument
        /// must be an AdSessionProfile, or the cast throws.
        /// </summary>
        public IAdSessionProfile Overlay(IAdSessionProfile adSessionProfile)
        {
            lock (MarketDataTreeLock)
            {
                BarData clone = Data.Clone(Data.Bars, true, true);
                clone.AddAllVolume(((AdSessionProfile)adSessionProfile).Data);
                Ad.AdMarketData.SessionData.UpdateAllMarkerStrategiesOnBarData(clone);
                return new AdSessionProfile(Ad, clone);
            }
        }
    }

    #endregion

    #region AdCumDelta

    /// <summary>
    /// Adapter over a SessionData.CumDelta entry. Unlike the other wrappers it holds the CumDelta
    /// directly rather than deriving from the volume wrappers.
    /// </summary>
    internal class AdCumDelta : IAdCumDelta
    {
        protected SessionData.CumDelta  CumDelta { get; private set; }
        protected NinjaTrader.Indicator.AuctionDashboard           Ad { get; private set; }
        /// <summary>
        /// The lock is looked up through Ad on every access instead of being stored, so it follows
        /// the indicator's current AdMarketData.
        /// </summary>
        protected object                MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }
        protected Com.AuctionDashboard.AdSettings AdProps { get { return Ad.AdProps; } }

        internal AdCumDelta(NinjaTrader.Indicator.AuctionDashboard ad, SessionData.CumDelta cumDelta)
        {
            Ad = ad;
            CumDelta = cumDelta;
        }

        #region P R I M A R Y   P R O P E R T I E S

        public long Volume          { get { lock (MarketDataTreeLock) return CumDelta.Volume(TickType.Total); } }
        public long Delta           { get { lock (MarketDataTreeLock) return CumDelta.Delta(); } }
        /// <summary>
        /// Looks up the true-auction delta by the CumDelta's BarId and returns its cumulative
        /// value. When the strategy has no entry for that bar, it returns 0.
        /// </summary>
        public long TrueAuctionDelta
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    AdTrueAuctionDeltaStrategy.ITrueAuctionDelta trueAuctionDelta = Ad.AdMarketData.AdTrueAuctionDeltaStrategy.GetTrueAuctionDeltaForBar(CumDelta.BarId);
                    return trueAuctionDelta == null ? 0 : (long)trueAuctionDelta.CumTaDelta;
                }
            }
        }

        #endregion
    }
    #endregion

    #region AdBars

    /// <summary>
    /// Bar lookup by index within the current and prior sessions of the indicator's SessionData.
    /// </summary>
    internal class AdBars : AbstractAdComponent, IAdBars
    {
        protected object            MarketDataTreeLock  { get { return Ad.AdMarketData.MarketDataTreeLock; } }
        protected SessionData       SessionData         { get { return Ad.AdMarketData.SessionData; } }

        internal AdBars(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
        { }

        // Gets an IAdBar for the current session at the specified barIndex.
        public IAdBar GetBar(int barIndex)
        {
            // Returns null whenever TryGetBar reports no bar for the index.
            lock (MarketDataTreeLock) return SessionData.TryGetBar(barIndex, out BarData data) ? new BarDataImpl(Ad, data) : null;
        }

        // Gets an IAdBar for the prior session at the specified barIndex.
        public IAdBar GetPriorPrintedBar(int barIndex)
        {
            lock (MarketDataTreeLock) return SessionData.TryGetPriorBar(barIndex, out BarData data) ? new BarDataImpl(Ad, data) : null;
        }

        /// <summary>
        /// Each of these is null when SessionData has no first or last bar recorded.
        /// </summary>
        public IAdBar FirstBarOfCurrentSession { get { lock (MarketDataTreeLock) return SessionData.FirstBarOfSession == null ? null : new BarDataImpl(Ad, SessionData.FirstBarOfSession); } }
        public IAdBar LastBarOfCurrentSession { get { lock (MarketDataTreeLock) return SessionData.LastBarOfSession == null ? null : new BarDataImpl(Ad, SessionData.LastBarOfSession); } }
        /// <summary>
        /// Counts the entries in BarDataByBar.
        /// </summary>
        public int BarsInCurrentSession { get { lock (MarketDataTreeLock) return SessionData.BarDataByBar.Count; } }
    }

    #endregion
    #region AdSessionProfiles

    /// <summary>
    /// Access to the current session profile and to one profile per prior session.
    /// </summary>
    internal class AdSessionProfiles : AbstractAdComponent, IAdSessionProfiles
    {
        protected object        MarketDataTreeLock  { get { return Ad.AdMarketData.MarketDataTreeLock; } }
        protected SessionData   SessionData         { get { return Ad.AdMarketData.SessionData; } }

        internal AdSessionProfiles(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
        { }

        /// <summary>
        /// Read straight from SessionData under the lock, with no volume policy applied.
        /// </summary>
        public long DailyVolume { get { lock (MarketDataTreeLock) return SessionData.DailyVolume; } }

        // The profile for the session being printed.
        public IAdSessionProfile CurrentSessionProfile { get { lock (MarketDataTreeLock) return new AdSessionProfile(Ad, SessionData.SessionBar); } }

        public IAdSessionProfile[] PriorSessionProfiles
        {
            get
            {
                lock (MarketDataTreeLock)
                {
                    // With no prior sessions the result is an empty array rather than null.
                    if (SessionData.PriorSessions.Count == 0) return new IAdSessionProfile[0];

                    IAdSessionProfile[] adSessions = new IAdSessionProfile[SessionData.PriorSessions.Count];
                    int idx = 0;
                    // Profiles are placed in the order in which PriorSessions enumerates its
                    // sessions.
                    foreach (SessionData sessionData in SessionData.PriorSessions) adSessions[idx++] = new AdSessionProfile(Ad, sessionData.SessionBar);
                    return adSessions;
                }
            }
        }
    }
    #endregion
}
