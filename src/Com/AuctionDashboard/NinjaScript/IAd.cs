using System;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

namespace Com.AuctionDashboard.NinjaScript {
    /// <summary>
    /// Check IsAlive before touching any other member. Once it is false, every other property and
    /// method here is off limits.
    /// </summary>
    public interface IAd {

        /// <summary>
        /// Use to avoid calling methods after the indicator has been Terminated.
        /// If this is false then none of the other methods or properties may be called.
        /// </summary>
        bool IsAlive { get; }

        /// <summary>
        /// Gets the Ninja Trader auction dashboard indicator instance that owns this IAd instance.
        /// </summary>
        NinjaTrader.Indicator.AuctionDashboard IndicatorInstance { get; }

        /// <summary>
        /// Gets the external settings object that controls the indicator appearance and behavior.
        /// </summary>
        AdSettings Settings { get; }

        /// <summary>
        /// Gets the IAdBars object that provides access to source software bars and provides the source software visual elements.
        /// </summary>
        IAdBars Bars { get; }

        /// <summary>
        /// Gets the object that controls session profile visual elements.
        /// </summary>
        IAdSessionProfiles SessionProfiles { get; }

        /// <summary>
        /// Gets the object that controls cumulative delta visual elements.
        /// </summary>
        IAdCumDeltas CumDeltas { get; }

        /// <summary>
        /// Gets the object that controls volume profile visual elements.
        /// </summary>
        IAdInsideAuction InsideAuction { get; }

        /// <summary>
        /// Gets the object that controls LevelII visual elements (under development).
        /// </summary>
        IAdLevelII LevelII { get; }

        /// <summary>
        /// Gets the object that controls Average Volume visual elements (welcome suggestions).
        /// </summary>
        IAdAverageVolumes AverageVolumes { get; }

        /// <summary>
        /// Gets the interface that can be used to enable/disable dashboard alerts.
        /// </summary>
        IAdAlerts Alerts { get; }

        /// <summary>
        /// Gets the interface that controls the reconstruction of prior session data (welcome suggestions).
        /// </summary>
        IAdBackFill BackFill { get; }

        /// <summary>
        /// Gets the interface that allows custom price zones on the bar series chart (welcome suggestions).
        /// </summary>
        IAdPriceZones PriceZones { get; }

        /// <summary>
        /// Called when the source software instance of the indicator updates so that the
        /// dashboard can also update. This indicator update method will throttle the maximum
        /// update rate to control processing loads. Use object the source indicator object
        /// state changes to determine whether an update is required. An immediate update is not
        /// usually required.
        /// </summary>
        bool Update();
    }   // End of interface IAd


    /// <summary>
    /// Chooses the kind of reconstruction that StartBackFill performs.
    /// </summary>
    public enum BackFillType {
        BidAsk,
        TPO
    }

    /// <summary>
    /// The spelling is used as it stands, because IAdTransitionZone names its property the same
    /// way. Each value says why the current transition zone was created.
    /// </summary>
    public enum NewTranzitionZonePredicate {		//Declared here to reduce compile dependencies

		NoPriorZone,
		UserAddedZone,
		CumDeltaZeroCross,
		PriorZoneCovered
	}
    /// <summary>
    /// Subscribe to BackFillComplete before calling StartBackFill. Completion is reported only
    /// through that event, and a fast backfill could finish before a late subscriber attaches.
    /// </summary>
    public interface IAdBackFill {
        /// <summary>
        /// Used to start reconstruction of previous session tape data in the cumulative
        /// delta window and related data points independent of the normal play data collection.
        /// </summary>
        /// <param name="backFillType"></param>
        /// <param name="priorSessionsToReconstruct"></param>
        /// <returns></returns>
        bool StartBackFill(BackFillType backFillType, int priorSessionsToReconstruct);

        /// <summary>
        /// Called when background activity of reconstructing market data for a prior session has completed
        /// </summary>
        event EventHandler<AdBackFillCompleteEventArgs> BackFillComplete;
    }

    /// <summary>
    /// HighPrice, MidPrice and LowPrice are zero when there is no current zone. Test for zero
    /// before treating them as price levels, or a chart line could be drawn at price zero.
    /// </summary>
    public interface IAdTransitionZone {
        /// <summary>
        /// Gets the start x-axis bar index for the transition zone
        /// </summary>
        int StartBarId { get; }

        /// <summary>
        /// Gets the high price of the current transition zone; otherwise returns zero;
        /// </summary>
        double HighPrice { get; }

        /// <summary>
        /// Gets the mid price of the current transition zone; otherwise returns zero;
        /// </summary>
        double MidPrice { get; }

        /// <summary>
        /// Gets the low price of the current transition zone; otherwise returns zero;
        /// </summary>
        double LowPrice { get; }

        /// <summary>
        /// The reason for the current transition zone
        /// </summary>
        NewTranzitionZonePredicate NewTranzitionZonePredicate { get; }

    }

    /// <summary>
    /// A zone keeps its y-axis height even when host chart settings change. Zones covered by later
    /// bars float at the top bar instead of disappearing.
    /// </summary>
    public interface IAdPriceZones {
        /// <summary>
        /// Adds a zone to the chart at the specified price with the other parameters defining
        /// the appearance of the zone.  Zone retains the same y access height even if chart properties
        /// get changed in the Ninja Trader host.
        /// 
        /// Zones that become obscured by later bars will be moved to floating status at the top bar of the chart X-axis.
        /// </summary>
        IAdPriceZone TryAddPriceZone(double price, int startBarIndex, int endBarIndex, System.Drawing.Color color, PriceZoneStyle priceZoneStyle);

        /// <summary>
        /// This method may produce an error message if called within OnRightClickContextMenuInitializeEvent;
        /// however, it works fine outside of that callback.  
        /// </summary>
        /// <returns></returns>
        IAdTransitionZone GetCurrentTransitionZone();
    }

    /// <summary>
    /// Each member's attribute gives its default value. Price-type sources (open, high, low, close,
    /// POC, value-area edges) default to PositiveInfinity, so a missing price cannot pass for a
    /// real price. Counts, volumes, deltas and trade sizes default to 0. A new member needs the
    /// attribute too.
    /// </summary>
    public enum AdDataSeriesSource {
        /// <summary>
        /// AdDataSeriesSourceDefaultValueAttribute and AdDataSeriesSourceDefaultValue name the same
        /// attribute, because C# lets the Attribute suffix be dropped.
        /// </summary>
        [AdDataSeriesSourceDefaultValueAttribute(double.PositiveInfinity)]
        Custom,
        [AdDataSeriesSourceDefaultValue(0)]
        BarCount,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarOpen,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarHigh,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarLow,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarClose,
        [AdDataSeriesSourceDefaultValue(0)]
        BarVolume,
        [AdDataSeriesSourceDefaultValue(0)]
        BarBuyVolume,
        [AdDataSeriesSourceDefaultValue(0)]
        BarSellVolume,
        [AdDataSeriesSourceDefaultValue(0)]
        BarDelta,
        [AdDataSeriesSourceDefaultValue(0)]
        BarAbsorbedBids,
        [AdDataSeriesSourceDefaultValue(0)]
        BarAbsorbedOffers,
        [AdDataSeriesSourceDefaultValue(0)]
        BarAbsorptionDelta,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarPoc,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarVaHigh,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarVaLow,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarTavPoc,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarTavVaHigh,
        [AdDataSeriesSourceDefaultValue(double.PositiveInfinity)]
        BarTavVaLow,
        [AdDataSeriesSourceDefaultValue(0)]
        BarMaxTradeSize,
        [AdDataSeriesSourceDefaultValue(0)]
        BarMaxBuyTradeSize,
        [AdDataSeriesSourceDefaultValue(0)]
        BarMaxSellTradeSize,
        [AdDataSeriesSourceDefaultValue(0)]
        BarWeightedAverageTradeSize,
        [AdDataSeriesSourceDefaultValue(0)]
        BarWeightedAverageBuyTradeSize,
        [AdDataSeriesSourceDefaultValue(0)]
        BarWeightedAverageSellTradeSize,
    }

    /// <summary>
    /// Implementations only relay NinjaTrader host state such as bar counts, the historical flag
    /// and the chart control. Every getter must stay free of AdApi calls.
    /// </summary>
    internal interface IAdConsumer {
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        object NtConsumerObject { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        bool IsIndicator { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        LifeTimeStatus LifeTime { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        IDataSeries Input { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        ChartControl ChartControl { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        int BarsRequired { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        bool Historical { get; }
        /// <summary>
        /// Note: Do not use any of the AdApi classes or methods within this class.
        /// </summary>
        int CurrentBar { get; }
    }   // End of interface IAdConsumer

    /// <summary>
    /// The StartBarIndex and EndBarIndex setters may store a different value when the request is
    /// out of range. Read them back after setting instead of assuming the requested index. After
    /// DeleteThisZone, discard the reference.
    /// </summary>
    public interface IAdPriceZone {
        /// <summary>
        /// Gets the price of the zone
        /// </summary>
        double Price { get; }

        /// <summary>
        /// Use to set the starting bar for the zone.  Will return a result that may differ from an input value if the
        /// requested value is out of range.
        /// </summary>
        int StartBarIndex { get; set; }

        /// <summary>
        /// Use to set the ending bar for the zone.  Will return a result that may differ from an input value if the
        /// requested value is out of range.
        /// </summary>
        int EndBarIndex { get; set; }

        /// <summary>
        /// Use to set the color of the zone
        /// </summary>
        System.Drawing.Color Color { get; set; }

        /// <summary>
        /// Use to set the style of the zone.
        /// </summary>
        PriceZoneStyle PriceZoneStyle { get; set; }

        /// <summary>
        /// Tells the add-in to delete the zone - Zone may not be referenced after calling this method.
        /// </summary>
        void DeleteThisZone();
    }
}   // End of nameSpace Com.AuctionDashboard.NinjaScript
