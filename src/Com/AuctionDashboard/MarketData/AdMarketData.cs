/*
 * Builds and owns the dashboard's market-data tree: session data, a market data manager, a price
 * ladder that is given that manager, an order-flow collection, several child components and a pump
 * that drives them. Settings are read from the dashboard properties while the tree is built. They
 * are reapplied whenever the matching settings event fires, with each handler mapping an event
 * state to just the members it changes. Most reads and writes of session data, manager and ladder
 * happen under MarketDataTreeLock, which disposal also takes while tearing them down. Build order
 * matters: the pump is created after everything it uses, and events are bound only at the end.
 */
namespace Com.AuctionDashboard.MarketData
{
    using NinjaTrader.Indicator;
    using System;
    using Com.CalriNo.MarketData;
    using Com.CalriNo.TickUpDownVolume;
    using Com.AuctionDashboard.Strategies;
    using Com.AuctionDashboard.Common;
    using NinjaTrader.Data;

    /// <summary>
    /// Receives market data and passes it tick-by-tick to Market Data Manager so that it can be stored, accumulated and processed, handles replay timing issues
    /// and deals with offset issues between tick volumes and of volumes. Supports MarketDataManager and LiiPriceLadder.
    /// </summary>
    internal class AdMarketData : AbstractAdComponent
    {
        /// <summary>
        /// Creates an Auction Dashboard MarketData with the specified hosting indicator.
        /// </summary>
        /// <param name="ad">The AuctionDashboard anchor.</param>
        internal AdMarketData(AuctionDashboard ad)
            : base(ad)
        {
            // Points this component's logging at the market data logger; session data, manager and
            // ladder are later given the same logger.
            ExchangeManagedLogger(ad.AdClientDebugger.MarketDataLogger);

            // The backfill hub and price scale cache are created and added as children here in the
            // constructor, while the rest of the tree waits for OnInitialize.
            AdBackFillHub = new AdBackFillHub(ad);
            AddChild(AdBackFillHub);

            PriceScaleVolumeCache = new AdPriceScaleVolumeCache(ad);
            AddChild(PriceScaleVolumeCache);

            // Read once here and copied into the manager during OnInitialize; none of the handlers
            // below change it afterwards.
            UseUptickDowntick = AdPlatformHub.IsServiceOptionSet(UseUptickDowntick_ServiceOption, true);
        }

        /// <summary>
        /// Lock held while reading or changing the session data, market data manager and price ladder.
        /// </summary>
        internal readonly object MarketDataTreeLock = new object();

        /// <summary>
        /// Creates the tree in dependency order: order-flow collection, session data, manager, then
        /// the ladder that needs the manager, then the child components, and the pump last.
        /// </summary>
        protected override void OnInitialize()
        {
            AdOfDataCollection = new AdOfDataCollection(Ad);
            MvpPercentPriceMarkerStrategy = new MvpPercentPriceMarkerStrategy(AdProps.Strategies.MvpStrategyPercent);
            // The two absorbed-volume policies are for bars and for session profiles; each is None
            // unless that view's true-auction-balance flag is on, and the same mapping is repeated
            // in the bars, session-profiles and strategies handlers.
            SessionData = new SessionData(AdBars, AdProps.Filter.FilterSize, AdProps.Filter.UseAggregation,
                AdProps.Bars.UseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None,
                AdProps.SessionProfiles.UseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None,
                AdProps.Strategies.ApvPeriod, AdProps.Strategies.ApvsUseMinutes);
            SessionData.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            SessionData.ApvsCrossSessions = AdProps.Strategies.ApvsCrossSessions;
            SessionData.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, CreateDeltaStrengthPriceMarkerStrategy(AdProps.Bars.UseTrueAuctionBalance));
            SessionData.SetMarkerStrategy(PriceMarkerStrategyType.MvpPercent, MvpPercentPriceMarkerStrategy);
            SessionData.SetMarkerStrategy(PriceMarkerStrategyType.MomentumDelta,
                new AdMomentumDeltaStrategy(AdProps.Deltas.MomentumDeltaVolumePolicy, AdProps.Deltas.MomentumDeltaImbalanceThreshold, AdProps.Deltas.MomentumDeltaVolumeThreshold));
            SessionData.NewSession += handleNewSession;
            // The lambda reads the pump, manager and ladder through the instance when the event
            // fires, so it can use them even though they are assigned further down in this method.
            SessionData.BeforeNewSession += (sender, e) =>
                {
                    try
                    {
                        AdMarketDataPump.AggregatingTick.TrimToLast();    // fine to keep only the newest tick in the aggregator
                        MarketDataManager.ResetAllTimeDeltas();
                        LiiPriceLadder.ClearBook();                       // remove book because a new session implies a new book
                    }
                    catch (Exception) { }   // if munger is disposed before this gets there, whatever
                };

            // An unlimited range is passed as 0, the same mapping handleAvEvent uses on
            // IaRangeChanged; for example, unlimited gives 0, while a limited range of 8 gives 8.
            MarketDataManager = new MarketDataManager(Ad.AdBars, false, AdProps.Av.IaRangeUnlimited ? 0 : AdProps.Av.IaRange,
                AdProps.Filter.FilterSize, AdProps.Filter.UseAggregation,
                AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None, AdOfDataCollection);
            MarketDataManager.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            // Kept as a property as well as being handed to the manager, so other code can reach
            // the same instance.
            AskBidDeltaTrappedStrategy = new IaRowTrappedStrategy(Ad);
            MarketDataManager.TrappedStrategy = AskBidDeltaTrappedStrategy;
            MarketDataManager.IaAcceptedDeltasReadjustOnLiftsLowers = AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
            MarketDataManager.IaDeltasAwaitAcceptance = AdProps.Av.IaDeltasAwaitAcceptance;
            MarketDataManager.IaDeltasReadjustOnLiftsLowers = AdProps.Av.IaDeltasReadjustOnLiftsLowers;
            // When auto reset is switched off, the policy is forced to None whatever policy is
            // selected. These six assignments match the IaPolicyChanged branch of handleAvEvent,
            // so a new setting has to be added in both places.
            MarketDataManager.IaAutoResetPolicy = AdProps.Av.IaUseAutoReset ? AdProps.Av.IaAutoResetPolicy : IaAutoResetPolicy.None;
            MarketDataManager.IaAutoResetTimeoutMsecs = AdProps.Av.IaAutoResetTimeoutMsecs;
            MarketDataManager.IaAutoResetOnlyAfterConsumedOrPulled = AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled;
            MarketDataManager.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, new IaRowStrengthMarkerStrategy(Ad));
            MarketDataManager.UseUptickDowntick = UseUptickDowntick;

            // The ladder takes the manager as an argument, so it has to be created after it. It
            // uses its own Lii filter size, not the main filter size.
            LiiPriceLadder = new LiiPriceLadder(Ad.AdBars, false, MarketDataManager, AdProps.Filter.LiiFilterSize);
            LiiPriceLadder.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            LiiPriceLadder.HighVolumeChangePercent = AdProps.Strategies.LiiHighVolumeChangePercent;
            LiiPriceLadder.HighVolumeChangeFixedValue = AdProps.Strategies.LiiHighVolumeChangeFixedValue;
            LiiPriceLadder.HighVolumeChangeUsesPercent = AdProps.Strategies.LiiHighVolumeChangeMethod == LiiHighVolumeChangeMethod.Percent;
            // True only for the AggregatesOnly cumulative-update policy; every other policy leaves
            // the cumulative changes in place on sweeps and pulls.
            LiiPriceLadder.ResetCumVolumeChangesOnSweepsAndPulls = AdProps.Av.LiiUpdateCumPolicy == LiiUpdateCumPolicy.AggregatesOnly;

            // The replay timing adjuster is a child and is also watched through PropertyChanged,
            // which can override the manager's auto-reset timeout.
            AdReplayTimingAdjuster = new AdReplayTimingAdjuster(Ad);
            AddChild(AdReplayTimingAdjuster);
            
            TrueAuctionDeltaStrategy = new TrueAuctionDeltaStrategy(Ad);
            AddChild(TrueAuctionDeltaStrategy);

            MvpVolumeLevels = new MvpVolumeLevels(Ad);
            AddChild(MvpVolumeLevels);

            // important: create the pump LAST so that it is initialized last, as it depends on the others
            AdMarketDataPump = new AdMarketDataPump(Ad);

            // bind last so no exceptions are received until everything is setup
            AdOfDataCollection.Initialize();
            // The pump is not added as a child; it is initialized here and disposed explicitly in
            // OnDispose.
            AdMarketDataPump.Initialize();
            // Handlers are attached only after every member they touch exists, so a settings event
            // arriving during setup cannot find a null member; each one is detached in OnDispose.
            AdEvents.AvEvent += handleAvEvent;
            AdEvents.FilterEvent += handleFilterEvent;
            AdEvents.StrategiesEvent += handleStrategiesEvent;
            AdEvents.DeltasEvent += handleDeltasEvent;
            AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            AdEvents.BarsEvent += handleBarsEvent;
            AdReplayTimingAdjuster.PropertyChanged += handleReplayTimingAdjuster;
        }

        /// <summary>
        /// Disposes the pump first and detaches the settings handlers, then disposes the tree under
        /// the lock, so a locked handler update already in progress finishes before its targets are
        /// disposed.
        /// </summary>
        protected override void OnDispose()
        {
            if (AdMarketDataPump != null)
                AdMarketDataPump.Dispose();
            AdEvents.AvEvent -= handleAvEvent;
            AdEvents.FilterEvent -= handleFilterEvent;
            AdEvents.StrategiesEvent -= handleStrategiesEvent;
            AdEvents.DeltasEvent -= handleDeltasEvent;
            AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            AdEvents.BarsEvent -= handleBarsEvent;
            AdReplayTimingAdjuster.PropertyChanged -= handleReplayTimingAdjuster;

            lock (MarketDataTreeLock)
            {
                if (AdOfDataCollection != null)
                    AdOfDataCollection.Dispose();
                if (SessionData != null)
                    SessionData.Dispose();

                if (MarketDataManager != null)
                    MarketDataManager.Dispose();
                if (LiiPriceLadder != null)
                    LiiPriceLadder.Dispose();
            }
        }

        /// <summary>
        /// Re-raises session data's new-session event to dashboard listeners as a NewSession
        /// market-data event. It carries session data's last bar index, read at the time of the
        /// call, and the original arguments.
        /// </summary>
        private void handleNewSession(object sender, SessionData.NewSessionEventArgs e)
        {
            AdEvents.BeginInvokeEvent(this, new AdMarketDataEventArgs(AdMarketDataEventArgsState.NewSession, SessionData.LastBarIndex, e));
        }

        /// <summary>
        /// Each Av state updates only its own group of manager or ladder settings; states not
        /// listed here are ignored.
        /// </summary>
        private void handleAvEvent(object sender, AdAvEventArgs e)
        {
            if (e.State == AdAvEventArgsState.IaRangeChanged)
            {
                lock (MarketDataTreeLock)
                    if (AdProps.Av.IaRangeUnlimited)
                        MarketDataManager.IaRange = 0;
                    else
                        MarketDataManager.IaRange = AdProps.Av.IaRange;
            }
            else if (e.State == AdAvEventArgsState.IaPolicyChanged)
            {
                lock (MarketDataTreeLock)
                {
                    MarketDataManager.IaAcceptedDeltasReadjustOnLiftsLowers = AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
                    MarketDataManager.IaDeltasAwaitAcceptance = AdProps.Av.IaDeltasAwaitAcceptance;
                    MarketDataManager.IaDeltasReadjustOnLiftsLowers = AdProps.Av.IaDeltasReadjustOnLiftsLowers;
                    MarketDataManager.IaAutoResetPolicy = AdProps.Av.IaUseAutoReset ? AdProps.Av.IaAutoResetPolicy : IaAutoResetPolicy.None;
                    MarketDataManager.IaAutoResetTimeoutMsecs = AdProps.Av.IaAutoResetTimeoutMsecs;
                    MarketDataManager.IaAutoResetOnlyAfterConsumedOrPulled = AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled;
                }
            }
            else if (e.State == AdAvEventArgsState.IaSettingsChanged)
                lock (MarketDataTreeLock)
                    MarketDataManager.AbsorbedVolumePolicy = AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None;
            else if (e.State == AdAvEventArgsState.LiiSettingsChanged)
                LiiPriceLadder.ResetCumVolumeChangesOnSweepsAndPulls = AdProps.Av.LiiUpdateCumPolicy == LiiUpdateCumPolicy.AggregatesOnly;
        }

        /// <summary>
        /// The adjusted timeout replaces the configured one only while the adjuster is adjusting
        /// and reports "AdjustedValues". A later IaPolicyChanged event writes the configured
        /// timeout back into the manager.
        /// </summary>
        private void handleReplayTimingAdjuster(object sender, AdPropertyChangedEventArgs e)
        {
            if (AdReplayTimingAdjuster.IsAdjusting && e.State == "AdjustedValues")
                MarketDataManager.IaAutoResetTimeoutMsecs = AdReplayTimingAdjuster.AdjustedIaAutoResetTimeoutMsecs;
        }

        /// <summary>
        /// A main filter size change reaches session data and the manager but not the ladder, which
        /// follows LiiFilterSize. When the Lii on/off switch is set to follow the main filter, it
        /// is copied from the main switch on both on/off and Lii settings changes.
        /// </summary>
        private void handleFilterEvent(object sender, AdFilterEventArgs e)
        {
            if (e.State == AdFilterEventArgsState.SizeChanged)
            {
                lock (MarketDataTreeLock)
                {
                    SessionData.FilterSize = AdProps.Filter.FilterSize;
                    MarketDataManager.FilterSize = AdProps.Filter.FilterSize;
                }
            }
            else if (e.State == AdFilterEventArgsState.FilterOnChanged)
            {
                if (AdProps.Filter.LiiFilterOnOffFollowsMain)
                    AdProps.Filter.LiiFilterOn = AdProps.Filter.FilterOn;
            }
            else if (e.State == AdFilterEventArgsState.LiiFilterSettingsChanged)
            {
                lock (MarketDataTreeLock)
                    LiiPriceLadder.FilterSize = AdProps.Filter.LiiFilterSize;
                if (AdProps.Filter.LiiFilterOnOffFollowsMain)
                    AdProps.Filter.LiiFilterOn = AdProps.Filter.FilterOn;
            }
            else if (e.State == AdFilterEventArgsState.UseAggregationChanged)
                lock (MarketDataTreeLock)
                {
                    SessionData.UseAggregation = AdProps.Filter.UseAggregation;
                    MarketDataManager.UseAggregation = AdProps.Filter.UseAggregation;
                }
        }

        /// <summary>
        /// Maps each strategies state to the session data, marker strategy or ladder settings it
        /// affects.
        /// </summary>
        private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
        {
            if (e.State == AdStrategiesEventArgsState.ApvsSettingsChanged)
                lock (MarketDataTreeLock)
                {
                    SessionData.ApvPeriod = AdProps.Strategies.ApvPeriod;
                    SessionData.ApvsUseMinutes = AdProps.Strategies.ApvsUseMinutes;
                    SessionData.ApvsCrossSessions = AdProps.Strategies.ApvsCrossSessions;
                }
            else if (e.State == AdStrategiesEventArgsState.MvpPercentChanged)
            {
                lock (MarketDataTreeLock)
                {
                    // A new strategy instance is built with the new percent and both the property
                    // and the session data's slot are pointed at it.
                    MvpPercentPriceMarkerStrategy = new MvpPercentPriceMarkerStrategy(AdProps.Strategies.MvpStrategyPercent);
                    SessionData.SetMarkerStrategy(PriceMarkerStrategyType.MvpPercent, MvpPercentPriceMarkerStrategy);
                }
            }
            else if (e.State == AdStrategiesEventArgsState.LiiHighVolumeChangeChanged)
                lock (MarketDataTreeLock)
                {
                    LiiPriceLadder.HighVolumeChangePercent = AdProps.Strategies.LiiHighVolumeChangePercent;
                    LiiPriceLadder.HighVolumeChangeFixedValue = AdProps.Strategies.LiiHighVolumeChangeFixedValue;
                    LiiPriceLadder.HighVolumeChangeUsesPercent = AdProps.Strategies.LiiHighVolumeChangeMethod == LiiHighVolumeChangeMethod.Percent;
                }
            else if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
                lock (MarketDataTreeLock)
                {
                    // TrueAuctionBalanceVolumePolicy feeds all three absorbed policies, so all
                    // three are recomputed together.
                    SessionData.BarsAbsorbedVolumePolicy = AdProps.Bars.UseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None;
                    SessionData.SessionBarsAbsorbedVolumePolicy = AdProps.SessionProfiles.UseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None;
                    MarketDataManager.AbsorbedVolumePolicy = AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None;
                    // The delta strength strategy is rebuilt only when unweighted with true
                    // auction balance on. Only in that case does
                    // CreateDeltaStrengthPriceMarkerStrategy pass TrueAuctionBalanceVolumePolicy,
                    // so only then can this change affect it.
                    if (!AdProps.Deltas.WeightDeltaScale && AdProps.Bars.UseTrueAuctionBalance) // constant perusal of absorbed auction balance is contradictory to the concept of weighted scales
                        SessionData.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, CreateDeltaStrengthPriceMarkerStrategy(AdProps.Bars.UseTrueAuctionBalance));
                }
        }

        /// <summary>
        /// Momentum delta changes also rebuild delta strength when the scale is weighted, because a
        /// weighted delta strength strategy takes MomentumDeltaVolumePolicy as its volume policy.
        /// </summary>
        private void handleDeltasEvent(object sender, AdDeltasEventArgs e)
        {
            if (e.State == AdDeltasEventArgsState.DeltasSettingsChanged)
                lock (MarketDataTreeLock)
                    SessionData.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, CreateDeltaStrengthPriceMarkerStrategy(AdProps.Bars.UseTrueAuctionBalance));
            else if (e.State == AdDeltasEventArgsState.MomentumDeltaSettingsChanged)
            {
                lock (MarketDataTreeLock)
                    SessionData.SetMarkerStrategy(PriceMarkerStrategyType.MomentumDelta,
                        new AdMomentumDeltaStrategy(AdProps.Deltas.MomentumDeltaVolumePolicy, AdProps.Deltas.MomentumDeltaImbalanceThreshold, AdProps.Deltas.MomentumDeltaVolumeThreshold));
                if (AdProps.Deltas.WeightDeltaScale) // constant perusal of absorbed auction balance is contradictory to the concept of weighted scales
                    lock (MarketDataTreeLock)
                        SessionData.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, CreateDeltaStrengthPriceMarkerStrategy(AdProps.Bars.UseTrueAuctionBalance));
            }
        }

        /// <summary>
        /// The bars true-auction flag only reaches the delta strength strategy when the scale is
        /// unweighted, so the strategy is rebuilt only in that case.
        /// </summary>
        private void handleBarsEvent(object sender, AdBarsEventArgs e)
        {
            if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
                lock (MarketDataTreeLock)
                {
                    SessionData.BarsAbsorbedVolumePolicy = AdProps.Bars.UseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None;
                    if (!AdProps.Deltas.WeightDeltaScale) // constant perusal of absorbed auction balance is contradictory to the concept of weighted scales
                        SessionData.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, CreateDeltaStrengthPriceMarkerStrategy(AdProps.Bars.UseTrueAuctionBalance));
                }
        }

        /// <summary>
        /// Session-profile settings only affect the session bars' absorbed-volume policy.
        /// </summary>
        private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
        {
            if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged)
                lock (MarketDataTreeLock)
                    SessionData.SessionBarsAbsorbedVolumePolicy = AdProps.SessionProfiles.UseTrueAuctionBalance ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None;
        }

        /// <summary>
        /// Chooses the measured delta and volume policy. Weighted gives Momentum with
        /// MomentumDeltaVolumePolicy, whatever the argument. Unweighted gives Auction if
        /// UseAuctionDeltas is set, otherwise Aggressor, with TrueAuctionBalanceVolumePolicy when
        /// the argument is true and None when it is false.
        /// </summary>
        internal DeltaStrengthPriceMarkerStrategy CreateDeltaStrengthPriceMarkerStrategy(bool useTrueAuctionBalanceIfUnWeighted)
        {
            return new DeltaStrengthPriceMarkerStrategy(AdProps.Deltas.DeltaScale,
                AdProps.Deltas.WeightDeltaScale ?
                    DeltaStrengthPriceMarkerStrategy.MeasuredDelta.Momentum
                    :
                    AdProps.Deltas.UseAuctionDeltas ?
                        DeltaStrengthPriceMarkerStrategy.MeasuredDelta.Auction
                        :
                        DeltaStrengthPriceMarkerStrategy.MeasuredDelta.Aggressor,
                AdProps.Deltas.WeightDeltaScale ? AdProps.Deltas.MomentumDeltaVolumePolicy : useTrueAuctionBalanceIfUnWeighted ? AdProps.Strategies.TrueAuctionBalanceVolumePolicy : AbsorbedVolumePolicy.None);
        }

        internal bool UseUptickDowntick { get; private set; }
        /// <summary>
        /// Service option key read in the constructor to set UseUptickDowntick.
        /// </summary>
        internal static readonly string UseUptickDowntick_ServiceOption = "UseUptickDowntick";
        /// <summary>
        /// Assigned in OnInitialize, so this and the members below it stay null until it runs; the
        /// backfill hub and price scale cache are the exceptions, set in the constructor.
        /// </summary>
        internal AdMarketDataPump AdMarketDataPump { get; private set; }
        internal SessionData SessionData { get; private set; }
        internal MarketDataManager MarketDataManager { get; private set; }
        internal LiiPriceLadder LiiPriceLadder { get; private set; }
        internal AdOfDataCollection AdOfDataCollection { get; private set; }
        internal AdReplayTimingAdjuster AdReplayTimingAdjuster { get; private set; }
        internal AdBackFillHub AdBackFillHub { get; private set; }
        internal AdPriceScaleVolumeCache PriceScaleVolumeCache { get; private set; }
        internal IaRowTrappedStrategy AskBidDeltaTrappedStrategy { get; private set; }
        internal TrueAuctionDeltaStrategy TrueAuctionDeltaStrategy { get; private set; }
        internal MvpPercentPriceMarkerStrategy MvpPercentPriceMarkerStrategy { get; private set; }
        internal MvpVolumeLevels MvpVolumeLevels { get; private set; }

        /// <summary>
        /// Resets the manager's time deltas and clears the ladder's looks under the lock; unlike
        /// the before-new-session handler, it neither clears the book nor trims the aggregating
        /// tick.
        /// </summary>
        internal void ClearAllTimeData()
        {
            lock (MarketDataTreeLock)
            {
                MarketDataManager.ResetAllTimeDeltas();
                LiiPriceLadder.ClearLooks();
            }
        }
    }
}
