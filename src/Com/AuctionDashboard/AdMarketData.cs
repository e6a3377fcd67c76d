/*
 * Builds, configures and tears down the dashboard's market-data objects: a session-level data set,
 * a market data manager, a price ladder driven by that manager, and a composite collection shared
 * by the session data and the manager, plus several child components. The constructor adds two
 * children and reads the uptick/downtick service option. OnInitialize then creates the remaining
 * objects in dependency order, copies the current settings into them and subscribes to the
 * settings events. Each event handler copies changed settings onto those objects, most of them
 * while holding MarketDataTreeLock. OnDispose unsubscribes and disposes everything, disposing the
 * four core objects under that same lock.
 */
using System;
using System.Linq;

using Com.AuctionDashboard.MarketData;
using Com.AuctionDashboard.Strategies;

using Com.CalriNo.TickUpDownVolume;

using NinjaTrader.Data;

using MC=Com.CalriNo.MarketData;


namespace Com.AuctionDashboard {
    internal class AdMarketData : AbstractAdComponent {
        // CLASS MEMBERS
        internal static readonly string UseUptickDowntick_ServiceOption = "UseUptickDowntick";
        /// <summary>
        /// Handlers hold this lock while they change settings on SessionData, MarketDataManager or
        /// LiiPriceLadder. OnDispose holds it while it disposes them. It is internal, so other code
        /// in the assembly can lock on it too.
        /// </summary>
        internal readonly object MarketDataTreeLock = new object();
        
        /// <summary>
        /// Set once in the constructor and copied to MarketDataManager in OnInitialize. No handler
        /// here reads it again afterward.
        /// </summary>
        internal bool UseUptickDowntick { get; private set; }
        /// <summary>
        /// Not registered with AddChild. It is initialized and disposed explicitly by this class.
        /// </summary>
        internal AdMarketDataPump AdMarketDataPump { get; private set; }
        internal SessionData SessionData { get; private set; }
        internal MC.MarketDataManager MarketDataManager { get; private set; }
        internal MC.LiiPriceLadder LiiPriceLadder { get; private set; }
        /// <summary>
        /// A single instance is passed to both SessionData and MarketDataManager, and it is
        /// initialized with SessionData after both exist.
        /// </summary>
        internal MC.OfCompositeCollection OfCompositeCollection { get; private set;  }
        internal AdCumOfComposites AdCumOfComposites { get; private set;  }
        internal AdReplayTimingAdjuster AdReplayTimingAdjuster { get; private set; }
        internal AdBackFillHub AdBackFillHub { get; private set; }
        internal AdPriceScaleVolumeCache PriceScaleVolumeCache { get; private set; }
        internal SessionAverageCache SessionAverageCache { get; private set; }
        internal IaRowTrappedStrategy AskBidDeltaTrappedStrategy { get; private set; }
        internal AdTrueAuctionDeltaStrategy AdTrueAuctionDeltaStrategy { get; private set; }
        /// <summary>
        /// Replaced with a new instance whenever the MVP percent setting changes, so this property
        /// always refers to the strategy installed in SessionData.
        /// </summary>
        internal MvpPercentPriceMarkerStrategy MvpPercentPriceMarkerStrategy { get; private set; }
        internal AdVolumeLevels AdVolumeLevels { get; private set; }

        // ********* Construction
        internal AdMarketData(NinjaTrader.Indicator.AuctionDashboard ad) : base (ad) {
            ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);

            // These two children are created in the constructor, before OnInitialize runs, unlike
            // the children created in OnInitialize.
            AdBackFillHub = new AdBackFillHub(ad);
            AddChild(AdBackFillHub);
            PriceScaleVolumeCache = new AdPriceScaleVolumeCache(ad);
            AddChild(PriceScaleVolumeCache);

            // uptick downtick policy setting
            UseUptickDowntick = AdPlatformHub.GetServiceOptions().Contains(UseUptickDowntick_ServiceOption);
        }

        /// <summary>
        /// The order of creation matters here. SessionData must exist before the delta-strength
        /// strategy is installed and before the composite collection is initialized.
        /// MarketDataManager must exist before LiiPriceLadder is created. Event subscriptions come
        /// last, so no handler runs against an object that has not been built.
        /// </summary>
        protected override void OnInitialize() {
            OfCompositeCollection = new MC.OfCompositeCollection();
            OfCompositeCollection.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            AdCumOfComposites = new AdCumOfComposites(Ad);
            AddChild(AdCumOfComposites);
            
            MvpPercentPriceMarkerStrategy = new MvpPercentPriceMarkerStrategy(AdProps.Strategies.MvpStrategyPercent);
            // Each absorbed-volume argument follows one pattern: the flag off gives
            // (AbsorbedVolumePolicy)0, and the flag on gives the configured
            // TrueAuctionBalanceVolumePolicy. For example, with Bars.UseTrueAuctionBalance true
            // and SessionProfiles.UseTrueAuctionBalance false, bars get the configured policy and
            // session bars get 0.
            SessionData = new SessionData(AdBars,
                // main filter filterSize
                AdProps.Filter.FilterSize,
                AdProps.Filter.UseAggregation,
                (AbsorbedVolumePolicy)(AdProps.Bars.UseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0),
                (AbsorbedVolumePolicy)(AdProps.SessionProfiles.UseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0),
                AdProps.Strategies.ApvPeriod,
                AdProps.Strategies.ApvsUseMinutes,
                OfCompositeCollection
            );
            SessionData.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            // This setting is not a constructor argument, so it is assigned right after
            // construction.
            SessionData.ApvsCrossSessions = AdProps.Strategies.ApvsCrossSessions;

            // Called only after SessionData exists, because it installs the strategy into
            // SessionData.
            setDeltaStrengthStrategy();

            SessionData.SetMarkerStrategy(PriceMarkerStrategyType.MvpPercent, MvpPercentPriceMarkerStrategy);
            SessionData.SetMarkerStrategy(PriceMarkerStrategyType.ExhaustedAuction, new AdExhaustedAuctionMarkerStrategy());
            // Each new session is forwarded to the dashboard's event bus by handleNewSession.
            SessionData.NewSession += handleNewSession;
            
            // The iaRange argument is 0 when IaRangeUnlimited is set and IaRange otherwise. For
            // example, with unlimited off and IaRange 20, the manager receives 20.
            MarketDataManager = new MC.MarketDataManager(Ad.AdBars,
                // MarketDataAutoClean - force no cleaning so that dominant IAs can be re-established. Can create initial slowness
                false,
                // iaRange - use auto sizing
                AdProps.Av.IaRangeUnlimited ? 0 : AdProps.Av.IaRange,
                // filterSize
                AdProps.Filter.FilterSize,
                AdProps.Filter.UseAggregation,
                (AbsorbedVolumePolicy)(AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0),
                // same OfCompositeCollection as used in SessionProfiles so there is only recalculation etc. of OfComposite prices in one place
                OfCompositeCollection
            );
            MarketDataManager.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            AskBidDeltaTrappedStrategy = new IaRowTrappedStrategy(Ad);
            // The same IaRowTrappedStrategy instance stays reachable through
            // AskBidDeltaTrappedStrategy.
            MarketDataManager.TrappedStrategy = AskBidDeltaTrappedStrategy;
            MarketDataManager.IaAcceptedDeltasReadjustOnLiftsLowers = AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
            MarketDataManager.IaDeltasAwaitAcceptance = AdProps.Av.IaDeltasAwaitAcceptance;
            MarketDataManager.IaDeltasReadjustOnLiftsLowers = AdProps.Av.IaDeltasReadjustOnLiftsLowers;
            // A policy of 0 is passed whenever IaUseAutoReset is off, whatever IaAutoResetPolicy
            // holds. handleAvEvent repeats the same mapping.
            MarketDataManager.IaAutoResetPolicy = AdProps.Av.IaUseAutoReset ? AdProps.Av.IaAutoResetPolicy : 0;
            MarketDataManager.IaAutoResetTimeoutMsecs = AdProps.Av.IaAutoResetTimeoutMsecs;
            MarketDataManager.IaAutoResetOnlyAfterConsumedOrPulled = AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled;
            MarketDataManager.SetMarkerStrategy(PriceMarkerStrategyType.DeltaStrength, new IaRowStrengthMarkerStrategy(Ad));
            MarketDataManager.UseUptickDowntick = UseUptickDowntick;

            // Takes MarketDataManager as an argument, so it has to be created after the manager.
            // It uses its own Lii filter size rather than the main FilterSize.
            LiiPriceLadder = new MC.LiiPriceLadder(Ad.AdBars,
                // MarketDataAutoClean - force no cleaning so that dominant looks can be re-established. Can create initial slowness
                false,
                MarketDataManager,
                // filterSize
                AdProps.Filter.LiiFilterSize
            );
            LiiPriceLadder.ExchangeManagedLogger(Ad.AdClientDebugger.MarketDataLogger);
            LiiPriceLadder.HighVolumeChangePercent = AdProps.Strategies.LiiHighVolumeChangePercent;
            LiiPriceLadder.HighVolumeChangeFixedValue = AdProps.Strategies.LiiHighVolumeChangeFixedValue;
            // A method value of 0 selects the percent threshold. Any other value selects the
            // fixed-value threshold.
            LiiPriceLadder.HighVolumeChangeUsesPercent = AdProps.Strategies.LiiHighVolumeChangeMethod == 0;
            // Only policy value 2 turns on resetting cumulative volume changes on sweeps and
            // pulls. Every other value turns it off.
            LiiPriceLadder.ResetCumVolumeChangesOnSweepsAndPulls = AdProps.Av.LiiUpdateCumPolicy == 2;

            // Needs SessionData, which is why it runs only after SessionData is fully configured.
            OfCompositeCollection.Initialize(SessionData);
            
            AdReplayTimingAdjuster = new AdReplayTimingAdjuster(Ad);
            AddChild(AdReplayTimingAdjuster);
            SessionAverageCache = new SessionAverageCache(Ad);
            AddChild(SessionAverageCache);
            // needed for VolumeLevels
            AdTrueAuctionDeltaStrategy = new AdTrueAuctionDeltaStrategy(Ad);
            AddChild(AdTrueAuctionDeltaStrategy);
            
            AdVolumeLevels = new AdVolumeLevels(Ad);
            AddChild(AdVolumeLevels);
            
            // Created last of the components and initialized directly instead of through AddChild.
            AdMarketDataPump = new AdMarketDataPump(Ad);
            AdMarketDataPump.Initialize();
            
            AdEvents.AvEvent += handleAvEvent;
            AdEvents.FilterEvent += handleFilterEvent;
            AdEvents.StrategiesEvent += handleStrategiesEvent;
            AdEvents.DeltasEvent += handleDeltasEvent;
            AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            AdEvents.BarsEvent += handleBarsEvent;
            // Lets replay timing adjustments override the IA auto-reset timeout; see
            // handleReplayTimingAdjuster.
            AdReplayTimingAdjuster.PropertyChanged += handleReplayTimingAdjuster;
		}

        /// <summary>
        /// Installs a fresh DeltaStrengthPriceMarkerStrategy on every call. The measured delta is
        /// chosen as follows: WeightDeltaScale gives TrueAuctionDeltas, otherwise UseAuctionDeltas
        /// gives AuctionDeltas, otherwise AtPriceDeltas. The volume policy is chosen as follows:
        /// WeightDeltaScale gives TrueAuctionDeltaVolumePolicy, otherwise
        /// Bars.UseTrueAuctionBalance gives the strategies policy, otherwise None. For example,
        /// with weight off, auction deltas on and bars balance off, the result is AuctionDeltas
        /// with None. Because it reads Deltas, Bars and Strategies settings, all three of those
        /// handlers call it.
        /// </summary>
        void setDeltaStrengthStrategy() {
        // call with lock on MarketDataTreeLock held
            SessionData.SetMarkerStrategy(
                PriceMarkerStrategyType.DeltaStrength,
                // weight depending on settings (or currently set session policy setting)
                new DeltaStrengthPriceMarkerStrategy(
                    AdProps.Deltas.DeltaScale,
                    (
                        AdProps.Deltas.WeightDeltaScale ?
                        DeltaStrengthPriceMarkerStrategy.MeasuredDelta.TrueAuctionDeltas :
                        AdProps.Deltas.UseAuctionDeltas ?
                        DeltaStrengthPriceMarkerStrategy.MeasuredDelta.AuctionDeltas :
                        DeltaStrengthPriceMarkerStrategy.MeasuredDelta.AtPriceDeltas
                    ),
                    (
                        AdProps.Deltas.WeightDeltaScale ?
                        AdProps.Deltas.TrueAuctionDeltaVolumePolicy :
                        AdProps.Bars.UseTrueAuctionBalance ?
                        AdProps.Strategies.TrueAuctionBalanceVolumePolicy :
                        AbsorbedVolumePolicy.None
                    )
                )
            );
        }

        /// <summary>
        /// The null checks cover components that OnInitialize may never have created. The core
        /// objects are disposed under MarketDataTreeLock, so a handler that holds the lock finishes
        /// before they go away.
        /// </summary>
        protected override void OnDispose() {
            if (AdMarketDataPump != null) AdMarketDataPump.Dispose();
            AdEvents.AvEvent -= handleAvEvent;
            AdEvents.FilterEvent -= handleFilterEvent;
            AdEvents.StrategiesEvent -= handleStrategiesEvent;
            AdEvents.DeltasEvent -= handleDeltasEvent;
            AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            AdEvents.BarsEvent -= handleBarsEvent;
            AdReplayTimingAdjuster.PropertyChanged -= handleReplayTimingAdjuster;
            lock(MarketDataTreeLock) {
                if (OfCompositeCollection != null) OfCompositeCollection.Dispose();
                if (SessionData != null) SessionData.Dispose();
                if (MarketDataManager != null) MarketDataManager.Dispose();
                if (LiiPriceLadder != null) LiiPriceLadder.Dispose();
            }
        }
        
        /// <summary>
        /// Carries the last bar's BarId, or -1 when SessionData has no last bar of the session.
        /// </summary>
        void handleNewSession(object sender, EventArgs e) {
            if (SessionData.LastBarOfSession != null) {
                AdEvents.BeginInvokeEvent(this, new AdMarketDataEventArgs(AdMarketDataEventArgsState.NewSession, SessionData.LastBarOfSession.BarId));
            } else {
                AdEvents.BeginInvokeEvent(this, new AdMarketDataEventArgs(AdMarketDataEventArgsState.NewSession, -1));
            }
        }
        
        // ************ IA N' I EVENT HANDLERS
        void handleAvEvent(object sender, AdAvEventArgs e) {
		    // Only the listed states are handled. Any other AdAvEventArgsState is ignored.
		    if (e.State == AdAvEventArgsState.IaRangeChanged) {
		        lock(MarketDataTreeLock) {
		            if (AdProps.Av.IaRangeUnlimited) {
		                MarketDataManager.IaRange = 0;
		            } else {
		                MarketDataManager.IaRange = AdProps.Av.IaRange;
		            }
		        }
		    } else if (e.State == AdAvEventArgsState.IaPolicyChanged) {
		        lock(MarketDataTreeLock) {
		            MarketDataManager.IaAcceptedDeltasReadjustOnLiftsLowers = AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
		            MarketDataManager.IaDeltasAwaitAcceptance = AdProps.Av.IaDeltasAwaitAcceptance;
		            MarketDataManager.IaDeltasReadjustOnLiftsLowers = AdProps.Av.IaDeltasReadjustOnLiftsLowers;
		            MarketDataManager.IaAutoResetPolicy = AdProps.Av.IaUseAutoReset ? AdProps.Av.IaAutoResetPolicy : 0;
		            // This assigns the configured timeout and so replaces any value set by the
		            // replay timing adjuster until that adjuster raises AdjustedValues again.
		            MarketDataManager.IaAutoResetTimeoutMsecs = AdProps.Av.IaAutoResetTimeoutMsecs;
		            MarketDataManager.IaAutoResetOnlyAfterConsumedOrPulled = AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled;
		        }
		    } else if (e.State == AdAvEventArgsState.IaSettingsChanged) {
		        lock(MarketDataTreeLock) {
		            MarketDataManager.AbsorbedVolumePolicy = (AbsorbedVolumePolicy)(AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0);
		        }
		    } else if (e.State == AdAvEventArgsState.LiiSettingsChanged) {
		        // This branch changes only the ladder flag and takes no lock, unlike the other
		        // branches.
		        LiiPriceLadder.ResetCumVolumeChangesOnSweepsAndPulls = AdProps.Av.LiiUpdateCumPolicy == 2;
		    }
		}

		void handleReplayTimingAdjuster(object sender, AdPropertyChangedEventArgs e) {
		    // Applied only while the adjuster is adjusting and the changed state is
		    // "AdjustedValues". Any other property change leaves the current timeout alone.
		    if (AdReplayTimingAdjuster.IsAdjusting && (e.State == "AdjustedValues")) {
		        MarketDataManager.IaAutoResetTimeoutMsecs = AdReplayTimingAdjuster.AdjustedIaAutoResetTimeoutMsecs;
		    }
		}
		
		// ************ FILTER EVENT HANDLERS
		void handleFilterEvent(object sender, AdFilterEventArgs e) {
		    // The main filter size goes to SessionData and MarketDataManager only. LiiPriceLadder
		    // keeps its own size, which is updated in the LiiFilterSettingsChanged branch.
		    if(e.State == AdFilterEventArgsState.SizeChanged) {
		        lock(MarketDataTreeLock) {
		            SessionData.FilterSize = AdProps.Filter.FilterSize;
		            MarketDataManager.FilterSize = AdProps.Filter.FilterSize;
		        }
		    } else if((e.State == AdFilterEventArgsState.FilterOnOffChanged) && AdProps.Filter.LiiFilterOnOffFollowsMain) {
		        // Only the properties object changes here, so no lock is taken.
		        AdProps.Filter.LiiFilterOn = AdProps.Filter.FilterOn;
		    } else if(e.State == AdFilterEventArgsState.LiiFilterSettingsChanged) {
		        lock(MarketDataTreeLock) {
		            LiiPriceLadder.FilterSize = AdProps.Filter.LiiFilterSize;
		        }
		        // Re-syncs the Lii on/off flag with the main filter whenever the Lii settings
		        // change and the follow-main option is set.
		        if(AdProps.Filter.LiiFilterOnOffFollowsMain) AdProps.Filter.LiiFilterOn = AdProps.Filter.FilterOn;
		    } else if(e.State == AdFilterEventArgsState.UseAggregationChanged) {
		        lock(MarketDataTreeLock) {
		            SessionData.UseAggregation = AdProps.Filter.UseAggregation;
		            MarketDataManager.UseAggregation = AdProps.Filter.UseAggregation;
		        }
		    }
		}

		// ************ STRATEGIES EVENT HANDLERS
		void handleStrategiesEvent(object sender, AdStrategiesEventArgs e) {
		    if (e.State == AdStrategiesEventArgsState.ApvPeriodChanged) {
		        lock(MarketDataTreeLock) {
		            SessionData.ApvPeriod = AdProps.Strategies.ApvPeriod;
		            SessionData.ApvsUseMinutes = AdProps.Strategies.ApvsUseMinutes;
		            SessionData.ApvsCrossSessions = AdProps.Strategies.ApvsCrossSessions;
		        }
		    } else if (e.State == AdStrategiesEventArgsState.MvpPercentChanged) {
		        lock(MarketDataTreeLock) {
		            // Installs a new instance into SessionData and updates the property, so both
		            // keep referring to the same strategy.
		            MvpPercentPriceMarkerStrategy = new MvpPercentPriceMarkerStrategy(AdProps.Strategies.MvpStrategyPercent);
		            SessionData.SetMarkerStrategy(PriceMarkerStrategyType.MvpPercent, MvpPercentPriceMarkerStrategy);
		        }
  		    } else if (e.State == AdStrategiesEventArgsState.LiiHighVolumeChangeChanged) {
		        lock(MarketDataTreeLock) {
		            LiiPriceLadder.HighVolumeChangePercent = AdProps.Strategies.LiiHighVolumeChangePercent;
		            LiiPriceLadder.HighVolumeChangeFixedValue = AdProps.Strategies.LiiHighVolumeChangeFixedValue;
		            LiiPriceLadder.HighVolumeChangeUsesPercent = AdProps.Strategies.LiiHighVolumeChangeMethod == 0;
		        }
		    } else if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged) {
		        lock(MarketDataTreeLock) {
		            // TrueAuctionBalanceVolumePolicy feeds all three policies and the
		            // delta-strength strategy, so a strategies change recomputes every one of
		            // them.
		            SessionData.BarsAbsorbedVolumePolicy = (AbsorbedVolumePolicy)(AdProps.Bars.UseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0);
		            SessionData.SessionBarsAbsorbedVolumePolicy = (AbsorbedVolumePolicy)(AdProps.SessionProfiles.UseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0);
		            MarketDataManager.AbsorbedVolumePolicy = (AbsorbedVolumePolicy)(AdProps.Av.IaCumVolumesUseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0);
		            // inherits this setting:
		            setDeltaStrengthStrategy();
		        }
		    }
		}

		// ************ DELTA STRENGTH AGENT HANDLERS
		void handleDeltasEvent(object sender, AdDeltasEventArgs e) {
		    // Both states are handled the same way: the delta-strength strategy is rebuilt from
		    // the current settings.
		    if (e.State == AdDeltasEventArgsState.DeltaScaleChanged) {
		        lock(MarketDataTreeLock) {
		            // inherits this setting:
		            setDeltaStrengthStrategy();
		        }
		    } else if (e.State == AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged) {
		        lock(MarketDataTreeLock) {
		            // inherits this setting:
		            setDeltaStrengthStrategy();
		        }
		    }
		}

		// ************ BARS AGENT HANDLERS
		void handleBarsEvent(object sender, AdBarsEventArgs e) {
		    if (e.State == AdBarsEventArgsState.BarsSettingsChanged) {
		        lock(MarketDataTreeLock) {
		            // Bars.UseTrueAuctionBalance also decides the delta-strength volume policy
		            // when WeightDeltaScale is off, so the strategy is rebuilt as well.
		            SessionData.BarsAbsorbedVolumePolicy = (AbsorbedVolumePolicy)(AdProps.Bars.UseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0);
		            // inherits this setting:
		            setDeltaStrengthStrategy();
		        }
		    }
		}

		// ************ SESSION PROFILES AGENT HANDLERS
		void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e) {
		    if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged) {
		        lock(MarketDataTreeLock) {
		            // Only the session-bars policy depends on
		            // SessionProfiles.UseTrueAuctionBalance, so only that policy is recomputed.
		            SessionData.SessionBarsAbsorbedVolumePolicy = (AbsorbedVolumePolicy)(AdProps.SessionProfiles.UseTrueAuctionBalance ? (int)AdProps.Strategies.TrueAuctionBalanceVolumePolicy : 0);
		        }
		    }
		}

		// deals with cleaning out all-time data
        internal void ClearAllTimeData() {
            // Both resets happen under one lock, so no settings handler can run between them.
            lock(MarketDataTreeLock) {
                // triggers rebuilding of dominant interest areas fresh
                MarketDataManager.ResetAllTimeDeltas();
                // remove OF LII aggregate volumes
                LiiPriceLadder.ClearLooks();
            }
        }
    }
}
