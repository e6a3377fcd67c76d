/*
 * Wraps market-data events from the CalriNo market data manager and price ladder into dashboard
 * event argument classes that share one timestamp base. Each constructor passes the source event's
 * creation time to the base, copies price and volume fields, and reduces the source market data
 * type to a WasBid flag. Setters are private except for NextPriceSpread, so values are fixed once
 * built, and internal constructors keep creation inside this assembly.
 */
#region using statements
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using System;
#endregion

#pragma warning disable 1591

namespace Com.AuctionDashboard.NinjaScript
{
    /// <summary>
    /// Common base that holds the creation time; its internal constructor means only types in this
    /// assembly can create instances.
    /// </summary>
    public abstract class AuctionDashboardEventArgs : EventArgs
    {
        public DateTime CreatedAt { get; private set; }

        internal AuctionDashboardEventArgs(DateTime createdAt) { CreatedAt = createdAt; }
    }

    #region EventArgs Classes

    public class AdAskBidConsumedEventArgs : AuctionDashboardEventArgs
    {
        public Double Price { get; private set; }
        public Boolean WasBid { get; private set; }

        internal AdAskBidConsumedEventArgs(Com.CalriNo.MarketData.MarketDataManager.AskBidConsumedEventArgs evt)
            : base(evt.CreatedAt)
        {
            Price = evt.Price;
            // WasBid is true only for the Bid type; Ask or any other market data type gives false.
            WasBid = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Bid;
        }
    }

    public class AdAskBidPulledEventArgs : AuctionDashboardEventArgs
    {
        public Double Price { get; private set; }
        public Boolean WasBid { get; private set; }
        public Int64 Volume { get; private set; }
        /// <summary>
        /// Unlike the other properties, this setter is public, so a subscriber can overwrite the
        /// copied value after construction.
        /// </summary>
        public Boolean NextPriceSpread { get; set; }

        internal AdAskBidPulledEventArgs(Com.CalriNo.MarketData.MarketDataManager.AskBidPulledEventArgs evt)
            : base(evt.CreatedAt)
        {
            Price = evt.Price;
            WasBid = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Bid;
            Volume = evt.Volume;
            NextPriceSpread = evt.NextPriceSpread;
        }
    }

    public class AdAskBidLiftLowerEventArgs : AuctionDashboardEventArgs
    {
        public Double Price { get; private set; }
        public Boolean WasBid { get; private set; }
        /// <summary>
        /// Internal, so consumers outside this assembly see the price and side but not whether the
        /// level was lifted.
        /// </summary>
        internal Boolean Lifted { get; private set; }

        internal AdAskBidLiftLowerEventArgs(Com.CalriNo.MarketData.MarketDataManager.AskBidLiftLowerEventArgs evt)
            : base(evt.CreatedAt)
        {
            Price = evt.Price;
            WasBid = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Bid;
            Lifted = evt.Lifted;
        }
    }

    public class AdTrappedChangedEventArgs : AuctionDashboardEventArgs
    {
        public double Price { get; private set; }
        public bool WasBid { get; private set; }
        public bool IsTrapped { get; private set; }

        internal AdTrappedChangedEventArgs(Com.CalriNo.MarketData.MarketDataManager.TrappedChangedEventArgs evt)
            : base(evt.CreatedAt)
        {
            Price = evt.Price;
            WasBid = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Bid;
            // The source's IsTrapped is called with true when the side is Ask and with false
            // otherwise, so a Bid event passes false.
            IsTrapped = evt.IsTrapped(evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask);
        }
    }

    public class AdLiiHighVolumeChangeEventArgs : AuctionDashboardEventArgs
    {
        public Double Price { get; private set; }
        public Boolean WasBid { get; private set; }
        public Int64 Volume { get; private set; }
        public Int64 FilteredVolume { get; private set; }
        public Int64 LastVolumeChange { get; private set; }
        public Int64 MaxVolumeSinceLiftLower { get; private set; }

        internal AdLiiHighVolumeChangeEventArgs(Com.CalriNo.MarketData.LiiPriceLadder.HighVolumeChangeEventArgs evt)
            : base(evt.CreatedAt)
        {
            Price = evt.Price;
            WasBid = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Bid;
            // Volume comes from the source's Volume(false) and FilteredVolume from Volume(true);
            // both are read once, here.
            Volume = evt.Volume(false);
            FilteredVolume = evt.Volume(true);
            LastVolumeChange = evt.LastVolumeChange;
            MaxVolumeSinceLiftLower = evt.MaxVolumeSinceLiftLower;
        }
    }

    public class AdAlertFiredEventArgs : AuctionDashboardEventArgs
    {
        public string ID { get; private set; }

        /// <summary>
        /// There is no source event, so the timestamp is the local clock at construction rather
        /// than a copied CreatedAt.
        /// </summary>
        internal AdAlertFiredEventArgs(String id) : base(DateTime.Now) { ID = id; }
    }

    #endregion
}
