/*
 * Exposes a dashboard's settings object in groups through nested subclasses. Each subclass
 * property reads or writes the matching field of a section of Ad.AdProps directly, with no caching
 * and mostly no checks. Two exceptions convert between the public TrueAuctionVolumePolicy enum and
 * the library's AbsorbedVolumePolicy. Settings can also be applied in bulk from a named saved
 * property view or from the first view marked as default.
 */
using System;
using System.Linq;
using Com.AuctionDashboard;

namespace Com.AuctionDashboard.NinjaScript
{
    public class AdSettings
    {
        #region Types
        /// <summary>
        /// Every property passes straight through to AdProps.Filter, so values are stored exactly
        /// as given.
        /// </summary>
        public class FilterSettings : AdSettings
        {
            internal FilterSettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) { }

            public long FilterSize
            {
                get { return AdProps.Filter.FilterSize; }
                set { AdProps.Filter.FilterSize = value; }
            }

            public bool UseAggregation
            {
                get { return AdProps.Filter.UseAggregation; }
                set { AdProps.Filter.UseAggregation = value; }
            }

            public long LiiFilterSize
            {
                get { return AdProps.Filter.LiiFilterSize; }
                set { AdProps.Filter.LiiFilterSize = value; }
            }

        }
        /// <summary>
        /// Mapped to the library's AbsorbedVolumePolicy in TrueAuctionSettings; None maps to
        /// NoChange, and the balance method accepts only some of these values.
        /// </summary>
        public enum TrueAuctionVolumePolicy
        {
            None,
            SubtractAbsorbedContractsAtPrice,
            AddAbsorbedContractsAtPrice,
            AddAbsorbedContractsAtAuction,
            IncreaseImbalance,
            /// <summary>
            /// Only the delta policy accepts this value; the balance method setter rejects it.
            /// </summary>
            AbsorptionOnly // SubtractAbsorbedContractsAtPrice but no Absorbed volume per se
        }

        /// <summary>
        /// Collects true-auction switches from the Strategies, Bars, SessionProfiles, Av and Deltas
        /// sections of the same settings object.
        /// </summary>
        public class TrueAuctionSettings : AdSettings
        {
            internal TrueAuctionSettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) { }

            public TrueAuctionVolumePolicy TrueAuctionBalanceDisplayMethod
            {
                // Three stored values map to the enum members of the same name; anything else,
                // including a stored IncreaseImbalance, falls through to IncreaseImbalance.
                get
                {
                    switch (AdProps.Strategies.TrueAuctionBalanceVolumePolicy)
                    {
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice: return TrueAuctionVolumePolicy.SubtractAbsorbedContractsAtPrice;
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice: return TrueAuctionVolumePolicy.AddAbsorbedContractsAtPrice;
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtAuction: return TrueAuctionVolumePolicy.AddAbsorbedContractsAtAuction;
                    }
                    // should not arrive here
                    return TrueAuctionVolumePolicy.IncreaseImbalance;
                }
                set 
                {
                    // Throws before any setting is touched, so a rejected value leaves the stored
                    // policy unchanged.
                    if (value == TrueAuctionVolumePolicy.None || value == TrueAuctionVolumePolicy.AbsorptionOnly) throw new ArgumentOutOfRangeException("TrueAuctionBalanceDisplayMethod", value, string.Concat("AdSettings.TrueAuctionBalanceDisplayMethod: TrueAuctionVolumePolicy.", value, " is not a valid setting for TrueAuctionBalanceDisplayMethod"));

                    var strategiesSettingsProp = AdProps.Strategies;

                    switch (value)
                    {
                        case TrueAuctionVolumePolicy.SubtractAbsorbedContractsAtPrice: strategiesSettingsProp.TrueAuctionBalanceVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice; break;
                        case TrueAuctionVolumePolicy.AddAbsorbedContractsAtPrice: strategiesSettingsProp.TrueAuctionBalanceVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice; break;
                        case TrueAuctionVolumePolicy.AddAbsorbedContractsAtAuction: strategiesSettingsProp.TrueAuctionBalanceVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtAuction; break;
                        // After the guard, IncreaseImbalance and any undefined value cast to the
                        // enum land here, so both store IncreaseImbalance.
                        default: strategiesSettingsProp.TrueAuctionBalanceVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.IncreaseImbalance; break;
                    }
                }
            }

            /// <summary>
            /// The Bars and SessionProfiles sections each keep their own flag; setting one does not
            /// affect the other.
            /// </summary>
            public bool BarsAndPricesUseTrueAuctionBalance
            {
                get { return AdProps.Bars.UseTrueAuctionBalance; }
                set { AdProps.Bars.UseTrueAuctionBalance = value; }
            }

            public bool SessionProfilesAndPricesUseTrueAuctionBalance
            {
                get { return AdProps.SessionProfiles.UseTrueAuctionBalance; }
                set { AdProps.SessionProfiles.UseTrueAuctionBalance = value; }
            }

            /// <summary>
            /// Stored in the Av section as the inside-auction cumulative-volume flag.
            /// </summary>
            public bool InsiudeAuctionCumVolumesUseTrueAuctionBalance
            {
                get { return AdProps.Av.IaCumVolumesUseTrueAuctionBalance; }
                set { AdProps.Av.IaCumVolumesUseTrueAuctionBalance = value; }
            }

            /// <summary>
            /// Unlike the balance method, this accepts all six enum values, one-to-one.
            /// </summary>
            public TrueAuctionVolumePolicy TrueAuctionDeltaVolumePolicy
            {
                // Five library values map explicitly; any other stored value, including
                // AbsorptionOnly, returns AbsorptionOnly.
                get
                {
                    switch (AdProps.Deltas.TrueAuctionDeltaVolumePolicy)
                    {
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.NoChange: return TrueAuctionVolumePolicy.None;
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice: return TrueAuctionVolumePolicy.SubtractAbsorbedContractsAtPrice;
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice: return TrueAuctionVolumePolicy.AddAbsorbedContractsAtPrice;
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtAuction: return TrueAuctionVolumePolicy.AddAbsorbedContractsAtAuction;
                        case CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.IncreaseImbalance: return TrueAuctionVolumePolicy.IncreaseImbalance;
                    }
                    // should not arrive here
                    return TrueAuctionVolumePolicy.AbsorptionOnly;
                }
                set
                {
                    var deltasSettingsProp = AdProps.Deltas;

                    // There is no default branch, so an undefined value leaves the stored policy
                    // unchanged instead of throwing.
                    switch (value)
                    {
                        case TrueAuctionVolumePolicy.None: deltasSettingsProp.TrueAuctionDeltaVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.NoChange; break;
                        case TrueAuctionVolumePolicy.SubtractAbsorbedContractsAtPrice: deltasSettingsProp.TrueAuctionDeltaVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice; break;
                        case TrueAuctionVolumePolicy.AddAbsorbedContractsAtPrice: deltasSettingsProp.TrueAuctionDeltaVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice; break;
                        case TrueAuctionVolumePolicy.AddAbsorbedContractsAtAuction: deltasSettingsProp.TrueAuctionDeltaVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AddAbsorbedContractsAtAuction; break;
                        case TrueAuctionVolumePolicy.IncreaseImbalance: deltasSettingsProp.TrueAuctionDeltaVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.IncreaseImbalance; break;
                        case TrueAuctionVolumePolicy.AbsorptionOnly: deltasSettingsProp.TrueAuctionDeltaVolumePolicy = CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.AbsorptionOnly; break;
                    }
                }
            }

            /// <summary>
            /// Passed through without a range check.
            /// </summary>
            public double TrueAuctionDeltaPowerTolerance
            {
                get { return AdProps.Deltas.TrueAuctionDeltaPowerTolerance; }
                set { AdProps.Deltas.TrueAuctionDeltaPowerTolerance = value; }
            }
        }
        /// <summary>
        /// High-delta thresholds come from the Strategies section; range, delta handling and
        /// auto-reset come from the Av section.
        /// </summary>
        public class InsideAuctionSettings : AdSettings
        {
            internal InsideAuctionSettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) { }

            public int HighDeltaVolumeBase
            {
                get { return AdProps.Strategies.IaHighDeltaVolumeBase; }
                set { AdProps.Strategies.IaHighDeltaVolumeBase = value; }
            }

            public double HighDeltaVolumeScaler
            {
                get { return AdProps.Strategies.IaHighDeltaVolumeScaler; }
                set { AdProps.Strategies.IaHighDeltaVolumeScaler = value; }
            }

            public long HighDeltaVolumeFixedValue
            {
                get { return AdProps.Strategies.IaHighDeltaVolumeFixedValue; }
                set { AdProps.Strategies.IaHighDeltaVolumeFixedValue = value; }
            }

            public int HighDeltaDelta
            {
                get { return AdProps.Strategies.IaHighDeltaDelta; }
                set { AdProps.Strategies.IaHighDeltaDelta = value; }
            }

            public double HighDeltaInsideVolumeScaler
            {
                get { return AdProps.Strategies.IaHighDeltaInsideVolumeScaler; }
                set { AdProps.Strategies.IaHighDeltaInsideVolumeScaler = value; }
            }

            /// <summary>
            /// Stored separately from InsideAuctionRange; setting either one leaves the other
            /// unchanged.
            /// </summary>
            public bool InsideAuctionRangeUnlimited
            {
                get { return AdProps.Av.IaRangeUnlimited; }
                set { AdProps.Av.IaRangeUnlimited = value; }
            }

            public int InsideAuctionRange
            {
                get { return AdProps.Av.IaRange; }
                set { AdProps.Av.IaRange = value; }
            }

            public bool DeltasAwaitAcceptance
            {
                get { return AdProps.Av.IaDeltasAwaitAcceptance; }
                set { AdProps.Av.IaDeltasAwaitAcceptance = value; }
            }

            public bool DeltasReadjustOnLiftsLowers
            {
                get { return AdProps.Av.IaDeltasReadjustOnLiftsLowers; }
                set { AdProps.Av.IaDeltasReadjustOnLiftsLowers = value; }
            }

            public bool UseAutoReset
            {
                get { return AdProps.Av.IaUseAutoReset; }
                set { AdProps.Av.IaUseAutoReset = value; }
            }

            /// <summary>
            /// Stored as a raw int with no validation.
            /// </summary>
            public int AutoResetPolicy
            {
                get { return AdProps.Av.IaAutoResetPolicy; }
                set { AdProps.Av.IaAutoResetPolicy = value; }
            }

            public long AutoResetTimeoutMsecs
            {
                get { return AdProps.Av.IaAutoResetTimeoutMsecs; }
                set { AdProps.Av.IaAutoResetTimeoutMsecs = value; }
            }

            /// <summary>
            /// Maps to IaAutoResetOnlyAfterConsumedOrPulled in the Av section.
            /// </summary>
            public bool TimeoutOnlyAfterSweptOrPulled
            {
                get { return AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled; }
                set { AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled = value; }
            }
        }
        /// <summary>
        /// All properties here read and write the Strategies section.
        /// </summary>
        public class LevelIISettings : AdSettings
        {
            internal LevelIISettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) { }

            /// <summary>
            /// Stored as a raw int with no validation.
            /// </summary>
            public int HighVolumeChangeMethod
            {
                get { return AdProps.Strategies.LiiHighVolumeChangeMethod; }
                set { AdProps.Strategies.LiiHighVolumeChangeMethod = value; }
            }

            public double HighVolumeChangePercent
            {
                get { return AdProps.Strategies.LiiHighVolumeChangePercent; }
                set { AdProps.Strategies.LiiHighVolumeChangePercent = value; }
            }

            public long HighVolumeChangeFixedValue
            {
                get { return AdProps.Strategies.LiiHighVolumeChangeFixedValue; }
                set { AdProps.Strategies.LiiHighVolumeChangeFixedValue = value; }
            }

            public double HighDeltaPercent
            {
                get { return AdProps.Strategies.LiiHighDeltaPercent; }
                set { AdProps.Strategies.LiiHighDeltaPercent = value; }
            }

            /// <summary>
            /// Stored as LiiImbalanceRatio; no bounds are applied.
            /// </summary>
            public float AskBidImbalanceRatio
            {
                get { return AdProps.Strategies.LiiImbalanceRatio; }
                set { AdProps.Strategies.LiiImbalanceRatio = value; }
            }
        }
        /// <summary>
        /// Delta options come from the Deltas section; the APV and MVP options come from the
        /// Strategies section.
        /// </summary>
        public class OtherSettings : AdSettings
        {
            internal OtherSettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) { }

            public bool UseAuctionDeltas
            {
                get { return AdProps.Deltas.UseAuctionDeltas; }
                set { AdProps.Deltas.UseAuctionDeltas = value; }
            }

            /// <summary>
            /// Stored as DeltaScale in the Deltas section.
            /// </summary>
            public double DeltaStrengthScale
            {
                get { return AdProps.Deltas.DeltaScale; }
                set { AdProps.Deltas.DeltaScale = value; }
            }

            public bool WeightDeltaScale
            {
                get { return AdProps.Deltas.WeightDeltaScale; }
                set { AdProps.Deltas.WeightDeltaScale = value; }
            }

            public int ApvPeriod
            {
                get { return AdProps.Strategies.ApvPeriod; }
                set { AdProps.Strategies.ApvPeriod = value; }
            }

            public bool ApvsUseMinutes
            {
                get { return AdProps.Strategies.ApvsUseMinutes; }
                set { AdProps.Strategies.ApvsUseMinutes = value; }
            }

            public bool ApvsCrossSessions
            {
                get { return AdProps.Strategies.ApvsCrossSessions; }
                set { AdProps.Strategies.ApvsCrossSessions = value; }
            }

            public double MvpStrategyPercent
            {
                get { return AdProps.Strategies.MvpStrategyPercent; }
                set { AdProps.Strategies.MvpStrategyPercent= value; }
            }
        }
        #endregion

        /// <summary>
        /// Each accessor reads Ad.AdProps again on every call, so a settings object replaced on the
        /// dashboard is seen at once. A null Ad makes every accessor throw.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard Ad;
        private Com.AuctionDashboard.AdSettings AdProps
        {
            get { return Ad.AdProps; }
        }

        /// <summary>
        /// Internal, so only code in the same assembly can create these wrappers.
        /// </summary>
        internal AdSettings(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;
        }

        public FilterSettings Filter { get; private set; }
        public TrueAuctionSettings TrueAuction { get; private set; }
        public InsideAuctionSettings InsideAuction { get; private set; }
        public LevelIISettings LevelII { get; private set; }
        public OtherSettings Other { get; private set; }

        /// <summary>
        /// Returns false when no view has that name. Otherwise it applies the view's properties and
        /// returns true whatever the view contains.
        /// </summary>
        public bool SetAllFromSavedView(string viewName)
        {
            var view = Ad.AdPropertyViews.GetPropertyView(viewName);
            if (view == null) return false;

            view.InvokeAllProperties();
            return true;
        }

        /// <summary>
        /// Applies only the first view marked IsDefault. Returns false when the list is null or no
        /// view is marked default.
        /// </summary>
        public bool SetAllFromDefaultView()
        {
            var allViews = Ad.AdPropertyViews.PropertyViews;
            if (allViews == null) return false;

            foreach (var defaultView in allViews)
            {
                if (defaultView.IsDefault)
                {
                    defaultView.InvokeAllProperties();
                    return true;
                }
            }
            return false;
        }
    }
}
