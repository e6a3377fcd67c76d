/*
 * Wraps one FilteredUpDownVolume node and exposes its total, neutral, buy and sell volumes, its
 * delta, its filtered-volume flags and its trade-size statistics. Every read takes the shared
 * market data tree lock, so it is serialized with other code holding that lock. Buy maps to
 * TickType.Up, sell to TickType.Down and total to TickType.Total, and the filtered flag is passed
 * through unchanged.
 */
#region Using Statements

using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using System;

#endregion

namespace Com.AuctionDashboard.NinjaScript
{
    // Is a interface implementation artifact.
    internal class FilteredUpDownVolumeImpl<D> where D : FilteredUpDownVolume
    {
        protected D Data { get; private set; }
        protected NinjaTrader.Indicator.AuctionDashboard Ad { get; private set; }
        protected Com.AuctionDashboard.AdSettings AdProps { get { return Ad.AdProps; } }
        protected Object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }

        internal FilteredUpDownVolumeImpl(NinjaTrader.Indicator.AuctionDashboard ad, D data) { Ad = ad; Data = data; }

        #region Public interface.

        /// <summary>
        /// Each method copies Data into a local under the lock and asks for one tick type, with or
        /// without filtering.
        /// </summary>
        public long Volume(bool filtered) { lock (MarketDataTreeLock) { var data = Data; return data.Volume(TickType.Total, filtered); } }
        public long NeutralVolume(bool filtered) { lock (MarketDataTreeLock) { var data = Data; return data.Volume(TickType.Neutral, filtered); } }
        public long BuyVolume(bool filtered) { lock (MarketDataTreeLock) { var data = Data; return data.Volume(TickType.Up, filtered); } }
        public long SellVolume(bool filtered) { lock (MarketDataTreeLock) { var data = Data; return data.Volume(TickType.Down, filtered); } }
        public long Delta(bool filtered) { lock (MarketDataTreeLock) { var data = Data; return data.Delta(filtered); } }

        /// <summary>
        /// Only total, buy and sell have flag variants; there is no neutral one.
        /// </summary>
        public bool HasFilteredVolume { get { lock (MarketDataTreeLock) { var data = Data; return data.HasFilteredVolume(TickType.Total); } } }
        public bool HasFilteredBuyVolume { get { lock (MarketDataTreeLock) { var data = Data; return data.HasFilteredVolume(TickType.Up); } } }
        public bool HasFilteredSellVolume { get { lock (MarketDataTreeLock) { var data = Data; return data.HasFilteredVolume(TickType.Down); } } }

        public long MaxTradeSize { get { lock (MarketDataTreeLock) { var data = Data; return data.MaxTickSize(TickType.Total); } } }
        public long MaxBuyTradeSize { get { lock (MarketDataTreeLock) { var data = Data; return data.MaxTickSize(TickType.Up); } } }
        public long MaxSellTradeSize { get { lock (MarketDataTreeLock) { var data = Data; return data.MaxTickSize(TickType.Down); } } }

        /// <summary>
        /// GetAverageTickSize returns two values. The first is reported as the buy size and the
        /// second as the sell size, and each property discards the value it does not use.
        /// </summary>
        public long AverageBuyTradeSize { get { long t, b; lock (MarketDataTreeLock) { var data = Data; data.GetAverageTickSize(out t, out b); return t; } } }
        public long AverageSellTradeSize { get { long t, b; lock (MarketDataTreeLock) { var data = Data; data.GetAverageTickSize(out t, out b); return b; } } }

        /// <summary>
        /// The same split as above, applied to the weighted averages.
        /// </summary>
        public long WeightedAverageBuyTradeSize { get { long t, b; lock (MarketDataTreeLock) { var data = Data; data.GetWeightedAverageTickSize(out t, out b); return t; } } }
        public long WeightedAverageSellTradeSize { get { long t, b; lock (MarketDataTreeLock) { var data = Data; data.GetWeightedAverageTickSize(out t, out b); return b; } } }

        #endregion
    }
}
