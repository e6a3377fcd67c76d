/*
 * Draws one bar or one session as a price-profile chart element, with an optional candle body,
 * delta and volume rows, average-tick-size rows and per-price markers. Settings events from the
 * filter, deltas and strategies, plus one bars or session-profiles event chosen by Type, all lead
 * to setProperties. It copies configuration from AdProps into drawing flags, and
 * setBarDataBoundProperties refines those flags from the bound SortedPrices under the market data
 * tree lock. PlotFor binds data, SetBoundsCore lays out the body and text rows, and OnPlot picks
 * either a compact candle for narrow widths or the full profile. DrawNtCandle briefly swaps in a
 * platform bar, which changes where value area, POC and OHLC come from.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Data;

#endregion

namespace Com.AuctionDashboard.UI
{
    /// <summary>
    /// Specializes the sorted-prices component for BarData rows keyed by PriceData. Type picks
    /// which settings event is listened to and which branch of setProperties applies.
    /// </summary>
    internal class AdBarDataComponent : AdSortedPricesComponent<BarData, PriceData>
    {
        #region Construction & Initialization

        /// <summary>
        /// SessionBar and BarData each have their own branch in setProperties, setFiltered and
        /// setBarDataBoundProperties. Undefined attaches no per-type listener and only forces
        /// DrawCumTaDeltaZeros, IsTpoBackFill and HighlightLastTick off, beyond the shared delta
        /// and OHLC settings.
        /// </summary>
        internal enum BarDataType
        {
            Undefined,
            SessionBar,
            BarData,
        }

        // Specialized properties listener
        private bool usePropertyListeners;

        /// <summary>
        /// Records that addPropertyEventListeners ran, so handlers are not attached twice and
        /// removal runs only after an add. For Undefined the flag is set even though no handler was
        /// attached.
        /// </summary>
        private bool propertyListenersAdded;

        // Specialized profile-only display properties
        private bool drawProfileOnly;

        // Specialized bandit-candle-like properties
        private bool drawBarInBarTrueAuctionValueMode;
        /// <summary>
        /// When true, the component subscribes to SortedPrices.HighLowChanged. highLowListenerAdded
        /// keeps subscribe and unsubscribe paired. highLowIsDirty is set by that event or by
        /// changing the bar-in-bar mode, checked by OnPlot and cleared in SetBoundsCore.
        /// </summary>
        private bool watchHighLow;
        private bool highLowListenerAdded;
        private bool highLowIsDirty;

        /// <summary>
        /// OnPlot sets these when the current last trade's price is still lingering and exists in
        /// this bar. DrawUnderPriceText then outlines that price row in the colour of its tick
        /// type.
        /// </summary>
        private PriceData currentLastLingeringPriceData;
        private TickType currentLastLingeringTickType;

        /// <summary>
        /// Type is fixed here because its setter is private. Value area and POC start on.
        /// setProperties replaces them from Bars settings for BarData and forces them on for
        /// SessionBar.
        /// </summary>
        internal AdBarDataComponent(BarDataType type, NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            Type = type;
            DrawValueAreaHighLow = true;
            DrawPocPrice = true;
        }

        /// <summary>
        /// Listeners for property events and high/low are attached only if their flags were set
        /// before initialization. Those flags' setters attach them later otherwise. setProperties
        /// runs last so the first paint uses current settings.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Reused buffer for delta text; drawBarDeltasAndVolume clears it before each use.
            stringBuilder = new StringBuilder();

            // The strategies handler is attached for every Type, unlike the per-type settings
            // handlers.
            AdEvents.StrategiesEvent += HandleStrategiesEvent;

            // Add filter event listener to be sure to capture settings first time.            
            if (usePropertyListeners)
            {
                addPropertyEventListeners();
            }

            if (watchHighLow)
            {
                // Attaches only if SortedPrices is already bound; otherwise PlotFor attaches it
                // once data is bound.
                addHighLowListener();
            }

            setProperties();
        }

        /// <summary>
        /// Each remove helper returns without change when its handler was never attached, so both
        /// can be called unconditionally here.
        /// </summary>
        protected override void OnDispose()
        {
            AdEvents.StrategiesEvent -= HandleStrategiesEvent;

            removePropertyEventListeners();
            removeHighLowListener();

            // Note: don't release SortedPrices, are these loaned, not owned.
            base.OnDispose();

            //  Note: don't release ntBar, is this loaned, not owned.
            ntBar = null;
            currentLastLingeringPriceData = null;
        }

        protected override void HandleAdFilterEvent(object sender, AdFilterEventArgs e)
        {
            // The base class handles the event first; settings are then re-read because
            // setFiltered depends on the filter settings.
            base.HandleAdFilterEvent(sender, e);
            if (e.State == AdFilterEventArgsState.Initialized || e.State == AdFilterEventArgsState.FilterSettingsChanged)
            {
                setProperties();
            }
        }

        protected override void HandleAdDeltasEvent(object sender, AdDeltasEventArgs e)
        {
            base.HandleAdDeltasEvent(sender, e);
            // setProperties copies the delta policy, imbalance and volume thresholds and text
            // mode, so a delta display or true-auction-delta change needs a full re-read.
            if (e.State == AdDeltasEventArgsState.DeltaDisplayChanged ||
                e.State == AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged)
            {
                setProperties();
            }
        }

        protected virtual void HandleStrategiesEvent(object sender, AdStrategiesEventArgs e)
        {
            if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
            {
                setProperties();
            }
        }

        /// <summary>
        /// Attached only for Type SessionBar through addPropertyEventListeners.
        /// </summary>
        protected virtual void HandleAdSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
        {
            if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged
                || e.State == AdSessionProfilesEventArgsState.DisplayStyleChanged)
            {
                setProperties();
            }
        }

        /// <summary>
        /// Attached only for Type BarData through addPropertyEventListeners.
        /// </summary>
        protected virtual void HandleAdBarsEvent(object sender, AdBarsEventArgs e)
        {
            if (e.State == AdBarsEventArgsState.BarsSettingsChanged || e.State == AdBarsEventArgsState.Initialized)
            {
                setProperties();
            }
        }

        /// <summary>
        /// Only marks layout stale; the body rectangle is rebuilt lazily by the next OnPlot instead
        /// of on every high/low change.
        /// </summary>
        protected void HandleHighLowChanged(object sender, BarData.HighLowChangedEventArgs e)
        {
            highLowIsDirty = true;
        }

        /// <summary>
        /// Chooses exactly one handler by Type. The usePropertyListeners check lets OnInitialize
        /// and the setter share this guard.
        /// </summary>
        private void addPropertyEventListeners()
        {
            if (!propertyListenersAdded && usePropertyListeners)
            {
                switch (Type)
                {
                    case BarDataType.SessionBar:
                        AdEvents.SessionProfilesEvent += HandleAdSessionProfilesEvent;
                        break;
                    case BarDataType.BarData:
                        AdEvents.BarsEvent += HandleAdBarsEvent;
                        break;
                }
                propertyListenersAdded = true;
            }
        }

        /// <summary>
        /// Detaches the same handler that the add chose, relying on Type being unchanged since the
        /// add.
        /// </summary>
        private void removePropertyEventListeners()
        {
            if (!propertyListenersAdded)
            {
                return;
            }

            switch (Type)
            {
                case BarDataType.SessionBar:
                    AdEvents.SessionProfilesEvent -= HandleAdSessionProfilesEvent;
                    break;
                case BarDataType.BarData:
                    AdEvents.BarsEvent -= HandleAdBarsEvent;
                    break;
            }
            propertyListenersAdded = false;
        }

        private void addHighLowListener()
        {
            // A null SortedPrices leaves highLowListenerAdded false, so a later call after binding
            // can still subscribe.
            if (SortedPrices != null && !highLowListenerAdded && watchHighLow)
            {
                SortedPrices.HighLowChanged += HandleHighLowChanged;
                highLowListenerAdded = true;
            }
        }

        private void removeHighLowListener()
        {
            // Uses the current SortedPrices. PlotFor detaches before rebinding so the handler is
            // removed from the old data.
            if (SortedPrices != null && highLowListenerAdded)
            {
                SortedPrices.HighLowChanged -= HandleHighLowChanged;
                highLowListenerAdded = false;
            }
        }
        #endregion

        #region Specialized Properties

        // Specialized properties listener
        internal bool UsePropertyListeners
        {
            get { return usePropertyListeners; }
            // Switching the flag attaches or detaches the per-type handler and then re-reads all
            // settings, so the display matches current configuration at once.
            set
            {
                if (usePropertyListeners == value)
                {
                    return;
                }

                usePropertyListeners = value;
                if (usePropertyListeners)
                {
                    addPropertyEventListeners();
                }
                else
                {
                    removePropertyEventListeners();
                }
                setProperties();
            }
        }

        internal bool WatchHighLow
        {
            get { return watchHighLow; }
            // Unlike UsePropertyListeners, this does not re-run setProperties; it only adds or
            // removes the high/low subscription.
            set
            {
                if (watchHighLow == value)
                {
                    return;
                }

                watchHighLow = value;
                if (watchHighLow)
                {
                    addHighLowListener();
                }
                else
                {
                    removeHighLowListener();
                }
            }
        }

        // Specialized profile-only display properties
        internal bool DrawProfileOnly
        {
            get { return drawProfileOnly; }
            // Turning this on applies the profile-only overrides at once. Turning it off does not
            // restore the suppressed flags; they come back only when setProperties next runs.
            set
            {
                drawProfileOnly = value;
                setDrawProfileOnlyProperties();
            }
        }

        /// <summary>
        /// When true and the bar is not a TPO backfill, OnPriceLoop shades each price row by its
        /// true auction delta before the base profile is drawn.
        /// </summary>
        internal bool DrawTadBehindPrices { get; set; }

        internal BarDataType Type { get; private set; }

        /// <summary>
        /// Order matters: shared delta and OHLC settings come first, then bound-data flags,
        /// filtering, and type-specific overrides. Profile-only overrides run last and take
        /// priority. A SessionBar overwrites several flags that setBarDataBoundProperties just set.
        /// </summary>
        private void setProperties()
        {
            // Set up the views
            TrueAuctionDeltaVolumePolicy = AdProps.Deltas.TrueAuctionDeltaVolumePolicy;
            BarTrueAuctionDeltasImbalanceThreshold = AdProps.Deltas.BarTrueAuctionDeltasImbalanceThreshold;
            BarTrueAuctionDeltasVolumeThreshold = AdProps.Deltas.BarTrueAuctionDeltasVolumeThreshold;
            BarDataDeltasTextMode = AdProps.Deltas.BarDeltasDisplay;
            ShowBarDeltasWhenNarrow = AdProps.Deltas.ShowBarDeltasWhenNarrow;
            ChartingOhlcSource = AdProps.Bars.ChartingOhlcSource;
            setBarDataBoundProperties();
            setFiltered();
            // Session bars get no bar-level candle, TAD shading, absorption, MVP or
            // true-auction-value marks, and no last-tick highlight, whatever the Bars settings
            // are.
            if (Type == BarDataType.SessionBar)
            {
                DrawBarInBarTrueAuctionValueMode = false;
                UseBarTrueAuctionValueModeBelowLimitedTextWidth = false;
                DrawValueAreaHighLow = true;
                DrawPocPrice = true;
                DrawTadBehindPrices = false;
                DrawAbsorptionMarkers = false;
                DrawMvpMarkers = false;
                DrawBarDataTrueAuctionValue = false;
                // session always show text-percent
                BarDataDeltaShowsText = true;
                BarDataAbsorptionDeltaShowsText = true;
                HighlightLastTick = false;
                DrawCumTaDeltaZeros = false;
                // In Profiles style, a session shows max and weighted-average tick sizes, deltas,
                // volume and lifted/lowered markers. Otherwise it uses the in-session-bar style
                // with these off. Profile-only mode leaves them to setDrawProfileOnlyProperties.
                if (AdProps.SessionProfiles.DisplayStyle == AdSettings.SessionProfilesDisplayStyle.Profiles)
                {
                    ProfileStyle = AdProps.SessionProfiles.ProfileStyle;
                    if (!drawProfileOnly)
                    {
                        BarDataApvsDisplayed = AdSettings.ApvsDisplayed.BarMaxTickSize | AdSettings.ApvsDisplayed.BarWeightedAverageTickSize;

                        DrawBarDataDelta = true;
                        DrawBarDataAbsorptionDelta = true;
                        DrawBarDataVolume = true;
                        DrawLiftedLoweredAuctionMarkers = true;
                    }
                }
                else
                {
                    ProfileStyle = AdSettings.ProfileStyle.InSessionBar;
                    if (!drawProfileOnly)
                    {
                        BarDataApvsDisplayed = AdSettings.ApvsDisplayed.None;
                        DrawBarDataDelta = false;
                        DrawBarDataAbsorptionDelta = false;
                        DrawBarDataVolume = false;
                        DrawLiftedLoweredAuctionMarkers = false;
                    }
                }
            }
            else if (Type == BarDataType.BarData)
            {
                // Plain bars take value area, POC, profile style, delta text and zero markers
                // straight from the Bars and Deltas settings.
                DrawValueAreaHighLow = AdProps.Bars.ShowValueArea;
                DrawPocPrice = AdProps.Bars.ShowPoc;
                ProfileStyle = AdProps.Bars.ProfileStyle;
                BarDataDeltaShowsText = AdProps.Deltas.BarDeltasShowText;
                BarDataAbsorptionDeltaShowsText = AdProps.Deltas.BarAbsorptionDeltasShowText;
                DrawCumTaDeltaZeros = AdProps.Bars.ShowCumTaDeltaZeros;
                DrawPriceMarkersWhenNarrow = AdProps.Bars.ShowMarkersWhenNarrow;
                if (!drawProfileOnly)
                {
                    DrawBarInBarTrueAuctionValueMode = AdProps.Bars.DrawBarsInTrueAuctionValue;
                    UseBarTrueAuctionValueModeBelowLimitedTextWidth = AdProps.Bars.DrawBarsInTrueAuctionValueWhenNarrow;
                    // Volume text needs the Text flag in BarDisplayMode. For example, a mode of
                    // only Profiles yields VolumeDisplayMode.Off even when a volume display is
                    // configured.
                    VolumeDisplay = (AdProps.Bars.BarDisplayMode & AdSettings.BarDisplayMode.Text) == AdSettings.BarDisplayMode.Text
                                        ?
                                            AdProps.Bars.VolumeDisplay
                                        :
                                            AdSettings.VolumeDisplayMode.Off;
                    DrawBarDataVolume = AdProps.Deltas.ShowBarVolumes;
                }
            }
            else
            {
                // Undefined type: only the cumulative TAD zero marker is forced off here.
                DrawCumTaDeltaZeros = false;
            }
            setDrawProfileOnlyProperties();
        }

        /// <summary>
        /// Does nothing when the flag is false. When true, the profile is drawn and every text row,
        /// marker, bar-in-bar mode and last-tick highlight is turned off.
        /// </summary>
        private void setDrawProfileOnlyProperties()
        {
            if (drawProfileOnly)
            {
                // Just needed these properties
                DrawBarInBarTrueAuctionValueMode = false;
                UseBarTrueAuctionValueModeBelowLimitedTextWidth = false;
                VolumeDisplay = AdSettings.VolumeDisplayMode.Off;
                DrawProfile = true;
                // Off-switch these properties
                BarDataApvsDisplayed = AdSettings.ApvsDisplayed.None;
                HighlightLastTick = false;
                DrawTadBehindPrices = false;
                DrawBarDataDelta = false;
                DrawBarDataAbsorptionDelta = false;
                DrawBarDataVolume = false;
                DrawAbsorptionMarkers = false;
                DrawMvpMarkers = false;
                DrawLiftedLoweredAuctionMarkers = false;
                DrawBarDataTrueAuctionValue = false;
            }
        }

        /// <summary>
        /// Session bars are filtered only when the filter is on and also applied to session
        /// profiles. Plain bars keep their current Filtered value and set only penetration
        /// watching. Undefined changes neither.
        /// </summary>
        private void setFiltered()
        {
            switch (Type)
            {
                case BarDataType.SessionBar:
                    Filtered = AdProps.Filter.FilterOn && AdProps.Filter.FilterSessionProfiles;
                    WatchPenetratedVolume = false;
                    break;
                case BarDataType.BarData:
                    WatchPenetratedVolume =  AdProps.Bars.ShowPenetration;
                    break;
            }
        }

        // The thread using this object is holding the market data tree lock.
        private void setBarDataBoundProperties()
        {
            // Session bars are never TPO backfills. When unbound, VolumeDisplay is taken as
            // configured without the Text-flag check used once data is bound.
            if (Type == BarDataType.SessionBar)
            {
                IsTpoBackFill = false;
                if (SortedPrices == null)
                {
                    DrawProfile = (AdProps.SessionProfiles.BarDisplayMode & AdSettings.BarDisplayMode.Profiles) ==
                                  AdSettings.BarDisplayMode.Profiles;
                    VolumeDisplay = AdProps.SessionProfiles.VolumeDisplay;
                }
                else
                {
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        // Profiles style splits the current session from prior sessions. The
                        // prior-session rules differ when only current-session prices are to be
                        // shown.
                        if (AdProps.SessionProfiles.DisplayStyle == AdSettings.SessionProfilesDisplayStyle.Profiles)
                        {
                            if (!SortedPrices.Parent.IsPriorSession)
                            {
                                // Current session: the profile follows the Profiles flag, and
                                // volume text follows the Text flag.
                                DrawProfile = (AdProps.SessionProfiles.BarDisplayMode & AdSettings.BarDisplayMode.Profiles) ==
                                                AdSettings.BarDisplayMode.Profiles;
                                VolumeDisplay = (AdProps.SessionProfiles.BarDisplayMode & AdSettings.BarDisplayMode.Text) ==
                                                AdSettings.BarDisplayMode.Text
                                                    ? AdProps.SessionProfiles.VolumeDisplay
                                                    : AdSettings.VolumeDisplayMode.Off;
                            }
                            else
                            {
                                // Prior session: the profile is also drawn when the mode is
                                // exactly Text and only current-session prices are shown. For
                                // example, Text mode with that option gives DrawProfile true and
                                // volume Off.
                                DrawProfile = (AdProps.SessionProfiles.BarDisplayMode & AdSettings.BarDisplayMode.Profiles) ==
                                                AdSettings.BarDisplayMode.Profiles ||
                                                (AdProps.SessionProfiles.BarDisplayMode == AdSettings.BarDisplayMode.Text &&
                                                    AdProps.SessionProfiles.ShowCurrentSessionPricesOnly);
                                VolumeDisplay = (AdProps.SessionProfiles.BarDisplayMode & AdSettings.BarDisplayMode.Text) !=
                                                AdSettings.BarDisplayMode.Text || AdProps.SessionProfiles.ShowCurrentSessionPricesOnly
                                                    ? AdSettings.VolumeDisplayMode.Off
                                                    : AdProps.SessionProfiles.VolumeDisplay;
                            }
                        }
                        else
                        {
                            // Any style other than Profiles always draws the profile without
                            // volume text.
                            DrawProfile = true;
                            VolumeDisplay = AdSettings.VolumeDisplayMode.Off;
                        }
                    }
                }
            }
            else if (Type == BarDataType.BarData)
            {
                if (SortedPrices == null)
                {
                    IsTpoBackFill = false;
                    HighlightLastTick = false;
                }
                else
                {
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        // A backfill needs a data type at or after Tpo in enum order, a
                        // non-negative BarId and a parent. It must also not be the session data's
                        // last bar.
                        IsTpoBackFill = SortedPrices.DataType >= DataType.Tpo && SortedPrices.BarId >= 0 &&
                                        SortedPrices.Parent != null &&
                                        !ReferenceEquals(SortedPrices, Ad.AdMarketData.SessionData.LastBarOfSession);
                        // Only the parent session's last bar, in a session that is not a prior
                        // one, highlights its last tick, and only when the Text flag is set.
                        HighlightLastTick = SortedPrices.Parent != null && ReferenceEquals(SortedPrices, SortedPrices.Parent.LastBarOfSession)
                                                && !SortedPrices.Parent.IsPriorSession &&
                                            (AdProps.Bars.BarDisplayMode & AdSettings.BarDisplayMode.Text) ==
                                            AdSettings.BarDisplayMode.Text;
                    }
                }
                // Backfill bars suppress the profile and every decoration and keep only their
                // volume, which OnPlot draws through DrawNtVolume.
                if (IsTpoBackFill)
                {
                    DrawProfile = false;
                    BarDataApvsDisplayed = AdSettings.ApvsDisplayed.None;
                    DrawTadBehindPrices = false;
                    DrawBarDataDelta = false;
                    DrawBarDataAbsorptionDelta = false;
                    DrawAbsorptionMarkers = false;
                    DrawMvpMarkers = false;
                    DrawLiftedLoweredAuctionMarkers = false;
                    DrawBarDataTrueAuctionValue = false;
                }
                else
                {
                    // Non-backfill bars read each decoration from the Bars and Deltas settings;
                    // the TAD shading needs the TrueAuctionDeltaAtPrice display flag.
                    DrawProfile = (AdProps.Bars.BarDisplayMode & AdSettings.BarDisplayMode.Profiles) ==
                                    AdSettings.BarDisplayMode.Profiles;
                    BarDataApvsDisplayed = AdProps.Bars.ApvsDisplayed;
                    DrawTadBehindPrices = (AdProps.Bars.BarDisplayMode & AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice) ==
                                            AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice;
                    DrawBarDataDelta = AdProps.Deltas.ShowBarDeltas;
                    DrawBarDataAbsorptionDelta = AdProps.Deltas.ShowBarAbsorptionDeltas;
                    DrawAbsorptionMarkers = AdProps.Bars.ShowPriceAbsorptionMarkers;
                    DrawMvpMarkers = AdProps.Bars.ShowMvp;
                    DrawLiftedLoweredAuctionMarkers = AdProps.Bars.ShowLiftedLoweredAuctions;
                    DrawBarDataTrueAuctionValue = AdProps.Bars.ShowBarTav;
                }
            }
            else
            {
                IsTpoBackFill = false;
                HighlightLastTick = false;
            }
        }
        #endregion

        #region Value Area

        /// <summary>
        /// DeltaY is the top of the delta and volume rows below the bar. ApvsY is the first
        /// tick-size row above it, and ApvsAboveTopY moves upward as DrawBarApvs stacks rows.
        /// IsDrawingAdCandle is recomputed by each OnPlot.
        /// </summary>
        protected float DeltaY { get; private set; }
        protected float ApvsY { get; private set; }
        protected float ApvsAboveTopY { get; private set; }
        protected bool IsDrawingAdCandle { get; private set; }

        /// <summary>
        /// Half of the profile width on one side of the centre. SetBoundsCore sets its size, and
        /// DrawUnderPriceText moves it to the sell or buy side of each price row.
        /// </summary>
        private RectangleF sellBuyRect;
        private StringBuilder stringBuilder;
        /// <summary>
        /// Candle body span, set by setBodyRect: x and width from the bounds, y and height from
        /// value area or open/close prices.
        /// </summary>
        private RectangleF bodyRect;
        protected RectangleF BodyRect
        {
            get { return bodyRect; }
        }
        /// <summary>
        /// Signed value used to pick buy or sell colours for the body and value area. It holds
        /// either the value area's market delta percent or an Epsilon-scaled open/close direction;
        /// drawAdCandle compares its magnitude with 0.6.
        /// </summary>
        private double bodyRectUpDown;

        protected int BarDataApvsDisplayed { get; set; }
        protected bool DrawBarDataAbsorptionDelta { get; set; }
        protected bool BarDataAbsorptionDeltaShowsText { get; set; }
        protected bool DrawBarDataDelta { get; set; }
        protected bool BarDataDeltaShowsText { get; set; }
        /// <summary>
        /// Subclasses may supply the prior bar's delta. The default 0 means the same-sign highlight
        /// in drawBarDeltasAndVolume never triggers.
        /// </summary>
        protected virtual long BarDataDeltaPriorBarDataDelta { get { return 0; } }
        protected virtual long BarDataAbsorptionDeltaPriorBarDataAbsorptionDelta { get { return 0; } }
        protected bool ShowBarDeltasWhenNarrow { get; set; }
        protected bool DrawBarDataVolume { get; set; }
        protected int BarDataDeltasTextMode { get; set; }
        protected bool HighlightLastTick { get; set; }
        /// <summary>
        /// Side output of getValueAreaHighLowImpl; setBodyRect reads it right after calling
        /// GetValueAreaHighLow.
        /// </summary>
        private double ofValueAreaHighLowMarketDeltaPercent;

        /// <summary>
        /// Below 2 pixels, candle parts are drawn as single vertical lines instead of rectangles.
        /// </summary>
        protected bool IsMicroWidth
        {
            get { return Bounds.Width < 2; }
        }

        /// <summary>
        /// Set by setBarDataBoundProperties; when true, OnPlot draws only volume in place of deltas
        /// and tick-size rows.
        /// </summary>
        protected bool IsTpoBackFill { get; set; }

        protected AbsorbedVolumePolicy TrueAuctionDeltaVolumePolicy { get; set; }
        protected double BarTrueAuctionDeltasImbalanceThreshold { get; set; }
        protected double BarTrueAuctionDeltasVolumeThreshold { get; set; }
        protected bool DrawBarDataTrueAuctionValue { get; set; }

        // sell buy draw marks should be turned off for Tpo backfills
        protected bool DrawMvpMarkers { get; set; }
        protected bool DrawLiftedLoweredAuctionMarkers { get; set; }
        protected bool DrawCumTaDeltaZeros { get; set; }
        protected bool DrawPriceMarkersWhenNarrow { get; set; }
        protected int ChartingOhlcSource { get; set; }

        /// <summary>
        /// Changing the mode marks the layout stale because setBodyRect picks its body source from
        /// this mode.
        /// </summary>
        protected bool DrawBarInBarTrueAuctionValueMode
        {
            get { return drawBarInBarTrueAuctionValueMode; }
            set
            {
                if (value == drawBarInBarTrueAuctionValueMode)
                {
                    return;
                }
                drawBarInBarTrueAuctionValueMode = value;
                highLowIsDirty = true;
            }
        }

        protected bool UseBarTrueAuctionValueModeBelowLimitedTextWidth { get; set; }
        /// <summary>
        /// Needs bound prices and no borrowed platform bar. The mode is then used when forced on,
        /// or when the narrow option is on and the bar is narrower than LimitedTextWidth.
        /// </summary>
        private bool ShouldDrawBarInBarTrueAuctionValueMode
        {
            get
            {
                return SortedPrices != null 
                    && ntBar == null
                    && (DrawBarInBarTrueAuctionValueMode ||
                        (UseBarTrueAuctionValueModeBelowLimitedTextWidth && Bounds.Width < AdPlots.LimitedTextWidth));
            }
        }

        /// <summary>
        /// Reused triangle for the MVP arrow in DrawUnderPriceText.
        /// </summary>
        private System.Drawing.PointF[] polygon = new System.Drawing.PointF[3];

        /// <summary>
        /// Returns zeros when unbound or while a platform bar is borrowed. Bar-in-bar mode adds
        /// absorbed contracts at each price; otherwise the prices' own absorbed-volume policy
        /// applies.
        /// </summary>
        protected override void GetValueAreaHighLow(out double vaHigh, out double vaLow)
        {
            if (SortedPrices == null || ntBar != null)
            {
                vaHigh = 0;
                vaLow = 0;
                return;
            }
            if (ShouldDrawBarInBarTrueAuctionValueMode)
            {
                getValueAreaHighLowImpl(AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice, out vaHigh, out vaLow);
            }
            else
            {
                getValueAreaHighLowImpl(SortedPrices.AbsorbedVolumePolicy, out vaHigh, out vaLow);
            }
        }

        private void getValueAreaHighLowImpl(AbsorbedVolumePolicy absorbedVolumePolicy, out double vaHigh, out double vaLow)
        {
            PriceData vaHighPriceData;
            PriceData vaLowPriceData;
            // Passes 70 as the value area size. The market delta percent is kept in a field for
            // setBodyRect.
            SortedPrices.GetOfValueAreaHighLow(70, absorbedVolumePolicy, out vaHighPriceData, out vaLowPriceData,
                                                out ofValueAreaHighLowMarketDeltaPercent);
            // If either bound price is missing, both outputs are 0, which setBodyRect treats as
            // "not computed".
            if (vaHighPriceData != null && vaLowPriceData != null)
            {
                vaHigh = vaHighPriceData.Price;
                vaLow = vaLowPriceData.Price;
            }
            else
            {
                vaHigh = 0;
                vaLow = 0;
            }
        }

        /// <summary>
        /// Zero means no POC: unbound prices, no max-volume price yet, or a borrowed platform bar.
        /// </summary>
        protected override double GetPoc()
        {
            return SortedPrices != null && SortedPrices.MaxVolumePrice != null && ntBar == null
                    ? SortedPrices.MaxVolumePrice.Price
                    : 0;
        }

        /// <summary>
        /// A borrowed platform bar is checked first. Plain bars then ask the bars component, and
        /// anything else falls back to the base class.
        /// </summary>
        protected override bool GetHighLow(out double high, out double low)
        {
            if (ntBar != null)
            {
                high = ntBar.High;
                low = ntBar.Low;
                return true;
            }
            if (Type == BarDataType.BarData && SortedPrices != null)
            {
                return Ad.AdBarsComponent.GetHighLow(SortedPrices, out high, out low);
            }
            return base.GetHighLow(out high, out low);
        }

        /// <summary>
        /// Returns false with both outputs at -1 when nothing is bound or the session has no
        /// open/close price yet. Session bars read open and close under the market data tree lock.
        /// </summary>
        protected virtual bool GetOC(out double open, out double close)
        {
            if (ntBar != null)
            {
                open = ntBar.Open;
                close = ntBar.Close;
                return true;
            }
            if (SortedPrices == null)
            {
                open = -1;
                close = -1;
                return false;
            }
            if (Type == BarDataType.BarData)
            {
                return Ad.AdBarsComponent.GetOc(SortedPrices, out open, out close);
            }
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                if (SortedPrices.OpenPrice != null && SortedPrices.ClosePrice != null)
                {
                    open = SortedPrices.OpenPrice.Price;
                    close = SortedPrices.ClosePrice.Price;
                    return true;
                }
                open = -1;
                close = -1;
                return false;
            }
        }

        #region TAD
        /// <summary>
        /// The absorbed volumes and true auction delta below describe the current PriceData row,
        /// not the whole bar.
        /// </summary>
        protected override long AbsorbedOffers
        {
            get { return PriceData.AbsorbedOffers; }
        }

        protected override long AbsorbedBids
        {
            get { return PriceData.AbsorbedBids; }
        }

        protected override long TrueAuctionDelta
        {
            get
            {
                long tadVolume;
                // The TAD volume output is discarded; only the delta computed under the configured
                // policy is returned.
                return PriceData.GetTrueAuctionDelta(TrueAuctionDeltaVolumePolicy, out tadVolume);
            }
        }

        protected override long TrueAuctionDeltaPercent(out long trueAuctionDeltaUpVolume, out long trueAuctionDeltaDownVolume)
        {
            return PriceData.GetTrueAuctionDelta(TrueAuctionDeltaVolumePolicy, out trueAuctionDeltaUpVolume, out trueAuctionDeltaDownVolume);
        }
        #endregion
        #endregion

        #region Bounds
        /// <summary>
        /// Layout is rebuilt here, so the high/low dirty flag is cleared. For example, a width of
        /// 40 and an inset of 2 give each sellBuyRect side (40 - 4) / 2 = 18 pixels.
        /// </summary>
        protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            highLowIsDirty = false;

            // Bandit-candle-like properties
            sellBuyRect.Width = (Bounds.Width - (ProfileInset * 2)) / 2;
            sellBuyRect.Height = Args.PriceRectHeight;

            // Cluster properties
            setBodyRect(Bounds.X, Bounds.Width);
            // Delta rows start 20 DPI-scaled pixels below the bar. Tick-size rows start 20 scaled
            // pixels plus one font height above it.
            DeltaY = Bounds.Bottom + AdPlots.GetDpiScaledHeight(20);
            ApvsY = Bounds.Top - AdPlots.GetDpiScaledHeight(20) - AdPlots.PlainFont.Height;
            ApvsAboveTopY = ApvsY;
        }

        /// <summary>
        /// In bar-in-bar mode the body spans the value area. Otherwise, or if that returns zeros,
        /// it spans open to close, and it collapses to zero height when neither is available.
        /// </summary>
        private void setBodyRect(float x, float width)
        {
            // No y or height set yet, but x and width now.
            bodyRect.X = x;
            bodyRect.Width = width;

            double vaHigh;
            double vaLow;
            if (ShouldDrawBarInBarTrueAuctionValueMode)
            {
                GetValueAreaHighLow(out vaHigh, out vaLow);
                // This is returned by GetValueAreaHighLow above
                bodyRectUpDown = ofValueAreaHighLowMarketDeltaPercent;
            }
            else
            {
                // The -1 sentinel sends control into the open/close fallback below.
                vaHigh = -1;
                vaLow = -1;
            }
            if (vaHigh <= 0 || vaLow <= 0)        // Did not calculate above - prices list not yet initialized
            {
                double open;
                // Open is written into vaLow and close into vaHigh; the swap below orders them by
                // price.
                if (!GetOC(out vaLow, out vaHigh))
                {
                    bodyRect.Y = Bounds.Y;
                    bodyRect.Height = 0;
                    bodyRectUpDown = 0;
                    return;
                }
                // Scaling the comparison sign by double.Epsilon keeps only the direction. The
                // magnitude stays far below 0.6, so drawAdCandle never draws this body bright.
                bodyRectUpDown = (PriceUtil.Compare(AdBars, vaHigh, vaLow)) * double.Epsilon;

                if (bodyRectUpDown < 0)         // close < open means bearish df => flip
                {
                    open = vaHigh;
                    vaHigh = vaLow;
                    vaLow = open;
                }
            }

            // Screen y grows downward, so the higher price gives the top. With y values of 100 and
            // 130 and a half tick of 3, the body is Y 97 with height 36.
            bodyRect.Y = AdChartControl.GetYByValue(AdBars, vaHigh) - Args.PixPerTickHalf;
            bodyRect.Height = AdChartControl.GetYByValue(AdBars, vaLow) + Args.PixPerTickHalf - bodyRect.Y;

            // Hi-lo over open/close confirmations.
            double high;
            double low;
            GetHighLow(out high, out low);
            // When the body reaches the bar's high or low, it is extended by ProfileInset on that
            // side.
            if (high > 0 && low > 0)
            {
                if (PriceUtil.Compare(AdBars, vaHigh, high) >= 0)
                {
                    bodyRect.Y -= ProfileInset;
                    bodyRect.Height += ProfileInset;
                }
                if (PriceUtil.Compare(AdBars, vaLow, low) <= 0)
                {
                    bodyRect.Height += ProfileInset;
                }
            }
        }
        #endregion

        #region Plotting
        /// <summary>
        /// PlotFor rebinds SortedPrices, so the high/low handler is moved off the old data and onto
        /// the new. Only the bound-data flags are recomputed afterwards, not the full
        /// setProperties.
        /// </summary>
        internal void PlotFor(BarData barData)
        {
            if (watchHighLow)
            {
                // Temporarily remove listener to avoid unnecessary work.  setBarDataBoundProperties will
                // need to call into the high low low methods, causing a huge chain of events trying to
                // get the high low, so we don't listen for a while to avoid that.
                removeHighLowListener();
            }
            base.PlotFor(barData);
            if (watchHighLow)
            {
                // Set the listener back now that we've got a valid high low.
                addHighLowListener();
            }
            setBarDataBoundProperties();
        }

        protected override void OnPlot()
        {
            // An unbound or empty bar draws nothing at all.
            if (SortedPrices == null || SortedPrices.Count == 0)
            {
                return;
            }
            if (highLowIsDirty)
            {
                // property is toggled by the high low event.  Process the high low event and we're no longer dirty.
                SetBounds(Bounds.X);
            }
            else if (HighlightLastTick)
            {
                // if the current last has changed will redraw this last bar as if that current last was the last traded.
                setBodyRect(Bounds.X, Bounds.Width);
            }

            // A full-profile draw is used when profile-only is set or the bar is at least
            // LimitedTextWidth wide. Narrower bars get the compact candle path, which returns
            // early.
            if (drawProfileOnly || Bounds.Width >= AdPlots.LimitedTextWidth)
            {
                IsDrawingAdCandle = false;
            }
            else
            {
                // The compact candle draws the candle, then the base profile, then TAD marks and
                // then either backfill volume or tick-size and delta rows.
                IsDrawingAdCandle = true;
                drawAdCandle(true);
                base.OnPlot();
                DrawTrueAuctionDeltaValues();
                if (IsTpoBackFill)
                {
                    if (DrawBarDataVolume)
                    {
                        DrawNtVolume(SortedPrices.Volume(TickType.Total, Filtered));
                    }
                }
                else
                {
                    DrawBarApvs();
                    drawBarDeltasAndVolume();
                }
                return;
            }

            // In the full path the candle base is drawn before the profile rows, and the body
            // afterwards, so the body outline sits on top of them.
            if (!drawProfileOnly)
            {
                // Drawing the candle in the setter is also because for a partial volume candle
                // we want the entire candle drawn even if one of the updated rects is not visible.
                DrawCandleBase();
                if (!IsTpoBackFill)
                {
                    DrawBarMarkers();
                }
                if (HighlightLastTick)
                {
                    // The row is outlined only if a current last exists, its tick is not default,
                    // it is still within the linger window and its price exists in this bar.
                    // Otherwise it is cleared so an earlier row stops being outlined.
                    if (Ad.AdMarketData.MarketDataManager.CurrentLast != null &&
                        !Ad.AdMarketData.MarketDataManager.CurrentLast.LastLast.IsDefault &&
                        Args.TicksShouldLinger(Ad.AdMarketData.MarketDataManager.CurrentLast.LastLastRealTime(Ad.AdMarketData.MarketDataManager.CurrentLast.LastLast.TickType).Ticks) &&
                        SortedPrices.TryGetValue(Ad.AdMarketData.MarketDataManager.CurrentLast.Price, out currentLastLingeringPriceData))
                    {
                        currentLastLingeringTickType = Ad.AdMarketData.MarketDataManager.CurrentLast.LastLast.TickType;
                    }
                    else
                    {
                        currentLastLingeringPriceData = null;
                    }
                }
            }
            base.OnPlot();
            // These parts paint over the profile and its text; profile-only mode skips them.
            if (!drawProfileOnly)
            {
                // The below paint on top of the total and main volume profiles, and text components
                DrawCandleBody();
                DrawTrueAuctionDeltaValues();
                if (IsTpoBackFill)
                {
                    if (DrawBarDataVolume)
                    {
                        DrawNtVolume(SortedPrices.Volume(TickType.Total, Filtered));
                    }
                }
                else
                {
                    DrawBarApvs();
                    drawBarDeltasAndVolume();
                }                
            }
        }

        /// <summary>
        /// The compact candle draws only the sell-side then buy-side under-price text per row. The
        /// full path may add TAD shading before the base rows. Profile-only mode draws nothing
        /// here.
        /// </summary>
        protected override void OnPriceLoop()
        {
            if (IsDrawingAdCandle)
            {
                DrawUnderPriceText(true);
                DrawUnderPriceText(false);
            }
            else if (!drawProfileOnly)
            {
                if (DrawTadBehindPrices && !IsTpoBackFill)
                {
                    // true auction delta profile drawn first, behind the other profile elements
                    DrawTadAtPrice();
                }
                base.OnPriceLoop();
            }
        }

        protected override void DrawValueArea(float x, float y, float width, float height)
        {
            if (!IsDrawingAdCandle)
            {
                // The value area is tinted by the body's buy/sell direction at very low alpha; the
                // compact candle skips value area drawing.
                FillRect(x, y, width, height, AdPlots.BuySellHintBrush(bodyRectUpDown, AdPlotElements.HintAlpha.XxLow));
                base.DrawValueArea(x, y, width, height);
            }
        }

        protected void DrawAdBareCandle()
        {
            drawAdCandle(true);
        }

        private IBar ntBar;
        /// <summary>
        /// Borrows the platform bar at barIndex. While it is set, value area and POC are zero and
        /// high/low/open/close come from it. SetBounds centres the bounds on that bar's x before
        /// drawing, and the reference is cleared afterwards.
        /// </summary>
        protected void DrawNtCandle(int barIndex, bool drawVolume)
        {
            // Temporarily patch in the NT bar    
            ntBar = AdBars.Get(barIndex);      
            // An index with no bar leaves ntBar null and draws nothing.
            if (ntBar == null)
            {
                return;
            }

            // make sure text ends up centered
            SetBounds(AdChartControl.GetXByBarIdx(AdBars, barIndex) - (Bounds.Width * 0.5f));
            drawAdCandle(false);
            if (drawVolume)
            {
                DrawNtVolume(ntBar.Volume);
            }
            ntBar = null;
        }

        /// <summary>
        /// Volume text is centred on the bar at DeltaY and drawn only when the bounds can fit text.
        /// </summary>
        private void DrawNtVolume(double volume)
        {
            if (BoundsWidthFitsText)
            {
                string text = GetFormattedText(volume, false, Bounds.Width, false);
                Args.G.DrawString(text, AdPlots.PlainFont, AdPlots.MediumTextBrush,
                                    CenterX - Args.G.MeasureString(text, AdPlots.PlainFont).Width * 0.5f, DeltaY);
            }
        }

        /// <summary>
        /// Micro widths get one outline line. Plain bars too narrow for text use the solid outline
        /// pen, and everything else uses the alpha outline pen.
        /// </summary>
        protected void DrawCandleBase()
        {
            if (IsMicroWidth)
            {
                Args.G.DrawLine(AdPlots.CandleOutlinePen, CenterX, Bounds.Y, CenterX, Bounds.Bottom);
            }
            else if (Type != BarDataType.SessionBar && !BoundsWidthFitsText)
            {
                DrawFilledRectInset(Bounds, AdPlots.BackColorBrush, AdPlots.CandleOutlinePen);
            }
            else
            {
                DrawFilledRectInset(Bounds, AdPlots.BackColorBrush, AdPlots.CandleOutlineAlphaPen);
            }
        }

        /// <summary>
        /// Two nested outlines: the outer one opaque, the inner one 1 pixel inside at medium alpha,
        /// both coloured by bodyRectUpDown.
        /// </summary>
        protected void DrawCandleBody()
        {
            if (IsMicroWidth)
            {
                Args.G.DrawLine(AdPlots.BuySellPen(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque),
                                CenterX, bodyRect.Y, CenterX, bodyRect.Bottom);
            }
            else
            {
                DrawRectInset(bodyRect, AdPlots.BuySellPen(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
                DrawRectInset(bodyRect.X + 1, bodyRect.Y + 1, bodyRect.Width - 2, bodyRect.Height - 2,
                                AdPlots.BuySellPen(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Medium));
            }
        }

        /// <summary>
        /// Passing true allows a bright candle only when |bodyRectUpDown| is at least 0.6.
        /// DrawNtCandle passes false, so platform candles are always medium brightness.
        /// </summary>
        private void drawAdCandle(bool checkBright)
        {
            if (checkBright)
            {
                checkBright = Math.Abs(bodyRectUpDown) >= .6;
            }

            if (IsMicroWidth)
            {
                Args.G.DrawLine(AdPlots.CandleOutlinePen, CenterX, Bounds.Y, CenterX, Bounds.Bottom - 1);
                Args.G.DrawLine(
                    AdPlots.BuySellPen(bodyRectUpDown, checkBright ? AdPlotElements.Brightness.Bright : AdPlotElements.Brightness.Medium,
                                       AdPlotElements.Alpha.Opaque), CenterX, bodyRect.Y, CenterX, bodyRect.Bottom - 1);
            }
            else
            {
                // Wicks are at most 5 pixels wide and centred on CenterX.
                float lineWidth = Math.Min(Bounds.Width, 5F);
                float lowerLowDeltaPercent;
                float upperHighDeltaPercent;
                // Absorbed offers and bids as fractions of total volume; for example, 30 absorbed
                // offers of 200 total gives 0.15. Zero total volume leaves both at 0 and avoids
                // division by zero.
                if (SortedPrices != null && SortedPrices.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) != 0)
                {
                    // Avoid double gaps in absorption heat map behind the candle's untradeable space tint
                    lowerLowDeltaPercent = SortedPrices.AbsorbedOffers / (float)SortedPrices.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                    upperHighDeltaPercent = SortedPrices.AbsorbedBids / (float)SortedPrices.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                }
                else
                {
                    lowerLowDeltaPercent = 0;
                    upperHighDeltaPercent = 0;
                }

                if (checkBright)
                {
                    // The upper wick runs from the bounds top to the body top, and the lower from
                    // the body bottom to the bounds bottom. The body's left half is filled solid,
                    // then a three-tone gradient shaped by the absorption fractions covers the
                    // whole body.
                    DrawFilledRectInset(CenterX - (lineWidth * 0.5F), Bounds.Y, lineWidth, (bodyRect.Y - Bounds.Y) + 1,
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.CandleOutlinePen);
                    DrawFilledRectInset(CenterX - (lineWidth * 0.5F), bodyRect.Bottom - 1, lineWidth, Bounds.Bottom - 1 - bodyRect.Bottom,
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.CandleOutlinePen);
                    FillRect(bodyRect.X, bodyRect.Y, bodyRect.Width * 0.5F, bodyRect.Height,
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.MediumHigh));
                    DrawThreeToneGradientRectInset(bodyRect, 
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumHigh),
                        lowerLowDeltaPercent, upperHighDeltaPercent,
                        AdPlots.BuySellPen(bodyRectUpDown, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
                }
                else
                {
                    DrawFilledRectInset(CenterX - (lineWidth * 0.5F), Bounds.Y, lineWidth, (bodyRect.Y - Bounds.Y) + 1,
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.CandleOutlinePen);
                    DrawFilledRectInset(CenterX - (lineWidth * 0.5F), bodyRect.Bottom - 1, lineWidth, Bounds.Bottom - 1 - bodyRect.Bottom,
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.CandleOutlinePen);
                    FillRect(bodyRect.X, bodyRect.Y, bodyRect.Width * 0.5F, bodyRect.Height,
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumHigh));
                    DrawThreeToneGradientRectInset(bodyRect, 
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumHigh),
                        AdPlots.BuySellBrush(bodyRectUpDown, AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.MediumHigh),
                        lowerLowDeltaPercent, upperHighDeltaPercent,
                        AdPlots.BuySellPen(bodyRectUpDown, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));
                }
            }

            // POC is drawn and outlined at the price from GetPoc, which is 0 for a borrowed
            // platform bar.
            if (DrawPocPrice)
            {
                double poc = GetPoc();
                DrawPoc(poc);
                OutlinePoc(poc);
            }
        }

        protected void DrawBarMarkers()
        {
            // Lowered auctions get a line along the bar bottom, and lifted auctions one just above
            // the bar top; micro widths skip both.
            if (DrawLiftedLoweredAuctionMarkers && !IsMicroWidth)
            {
                if (SortedPrices.IsLoweredAuction)
                {
                    Args.G.DrawLine(AdPlots.PocPen, Bounds.X, Bounds.Bottom, Bounds.Right - .5F, Bounds.Bottom);
                }
                if (SortedPrices.IsLiftedAuction)
                {
                    Args.G.DrawLine(AdPlots.PocPen, Bounds.X, Bounds.Y - 1, Bounds.Right - .5F, Bounds.Y - 1);
                }
            }
        }

        /// <summary>
        /// Rows stack upward from ApvsY, each moving ApvsAboveTopY up by one font height. Narrow
        /// bars show one combined value coloured by buy/sell percent; wider bars show the down-side
        /// value left of centre and the up-side value right of it.
        /// </summary>
        protected void DrawBarApvs()
        {
            if (BoundsWidthFitsText && BarDataApvsDisplayed != AdSettings.ApvsDisplayed.None)
            {
                ApvsAboveTopY = ApvsY;

                long value1;
                long value2;

                if (Bounds.Width < AdPlots.MinBuySellTextWidth)
                {
                    // Special treatement for narrow widths        
                    if ((BarDataApvsDisplayed & AdSettings.ApvsDisplayed.BarMaxTickSize) == AdSettings.ApvsDisplayed.BarMaxTickSize)
                    {
                        DrawOutlinedDelta(
                            VolumeUtil.GetDeltaBuySellPercent(
                                SortedPrices.MaxTickSize(TickType.Up) - SortedPrices.MaxTickSize(TickType.Down),
                                SortedPrices.MaxTickSize(TickType.Up) + SortedPrices.MaxTickSize(TickType.Down)),
                            GetFormattedText(SortedPrices.MaxTickSize(TickType.Total), false, Bounds.Width, false), Bounds.X, ApvsAboveTopY,
                            Bounds.Width, AdPlots.PlainFont.Height, 1);
                        ApvsAboveTopY -= AdPlots.PlainFont.Height;
                    }
                    if ((BarDataApvsDisplayed & AdSettings.ApvsDisplayed.BarWeightedAverageTickSize) ==
                        AdSettings.ApvsDisplayed.BarWeightedAverageTickSize)
                    {
                        SortedPrices.GetWeightedAverageTickSize(out value1, out value2);
                        // Shows the integer mean of the two weighted averages; for example, 7 and
                        // 4 shows 5.
                        DrawOutlinedDelta(VolumeUtil.GetDeltaBuySellPercent(value1 - value2, value1 + value2),
                            GetFormattedText((value1 + value2) / 2, false, Bounds.Width, false), Bounds.X, ApvsAboveTopY, Bounds.Width,
                            AdPlots.PlainFont.Height, 1);
                        ApvsAboveTopY -= AdPlots.PlainFont.Height;
                    }
                }
                else
                {
                    if ((BarDataApvsDisplayed & AdSettings.ApvsDisplayed.BarMaxTickSize) == AdSettings.ApvsDisplayed.BarMaxTickSize)
                    {
                        // A side is bright when it is at least 1.67 times the other. With 30 up, a
                        // down value of 50 stays medium because the threshold is 50.1, while 51 is
                        // bright.
                        drawTwoApvs(GetFormattedText(SortedPrices.MaxTickSize(TickType.Down), false, Bounds.Width, true),
                                    SortedPrices.MaxTickSize(TickType.Down) >= 1.67 * SortedPrices.MaxTickSize(TickType.Up),
                                    GetFormattedText(SortedPrices.MaxTickSize(TickType.Up), false, Bounds.Width, true),
                                    SortedPrices.MaxTickSize(TickType.Up) >= 1.67 * SortedPrices.MaxTickSize(TickType.Down),
                                    ApvsAboveTopY);
                        ApvsAboveTopY -= AdPlots.PlainFont.Height;
                    }

                    if ((BarDataApvsDisplayed & AdSettings.ApvsDisplayed.BarWeightedAverageTickSize) ==
                        AdSettings.ApvsDisplayed.BarWeightedAverageTickSize)
                    {
                        SortedPrices.GetWeightedAverageTickSize(out value1, out value2);
                        // value2 is drawn left of centre and value1 right of it.
                        drawTwoApvs(GetFormattedText(value2, false, Bounds.Width, false),
                                    value2 >= 1.67 * value1,
                                    GetFormattedText(value1, false, Bounds.Width, false),
                                    value1 >= 1.67 * value2,
                                    ApvsAboveTopY);
                        ApvsAboveTopY -= AdPlots.PlainFont.Height;
                    }
                }

                // long.MinValue marks that the averages have not been fetched; the volume row
                // reuses them if the TAD row already fetched them.
                long priceVolume = long.MinValue;
                bool left = false;
                bool center;
                bool right;
                if ((BarDataApvsDisplayed & AdSettings.ApvsDisplayed.BarAverageTad) == AdSettings.ApvsDisplayed.BarAverageTad)
                {
                    long tadAvg;
                    SortedPrices.GetPriceVolumeAndAuctionDeltaAverages(out priceVolume, out tadAvg);
                    Com.AuctionDashboard.Strategies.SessionAverageCache.IsBarAboveAverages(SortedPrices, out left, out center, out right);
                    // The TAD average row is bright from the centre flag, and the average volume
                    // row below from the left flag.
                    drawCenterApv(GetFormattedText(tadAvg, false, Bounds.Width, false), center, ApvsAboveTopY);
                    ApvsAboveTopY -= AdPlots.PlainFont.Height;
                }

                if ((BarDataApvsDisplayed & AdSettings.ApvsDisplayed.BarAverageVolume) == AdSettings.ApvsDisplayed.BarAverageVolume)
                {
                    if (priceVolume == long.MinValue)
                    {
                        SortedPrices.GetPriceVolumeAndAuctionDeltaAverages(out priceVolume, out value2);
                        Com.AuctionDashboard.Strategies.SessionAverageCache.IsBarAboveAverages(SortedPrices, out left, out center, out right);
                    }
                    drawCenterApv(GetFormattedText(priceVolume, false, Bounds.Width, false), left, ApvsAboveTopY);
                    ApvsAboveTopY -= AdPlots.PlainFont.Height;
                }
            }
        }

        /// <summary>
        /// Text is centred on CenterX using its measured width.
        /// </summary>
        private void drawCenterApv(string text, bool bright, float y)
        {
            Args.G.DrawString(text, AdPlots.PlainFont, bright ? AdPlots.BrightTextBrush : AdPlots.MediumTextBrush,
                CenterX - (Args.G.MeasureString(text, AdPlots.BoldFont).Width * 0.5F), y);
        }

        /// <summary>
        /// The right text starts 2 pixels right of centre, and the left text ends 2 pixels left of
        /// it.
        /// </summary>
        private void drawTwoApvs(string leftLine, bool leftLineBright, string rightLine, bool rightLineBright, float y)
        {
            Args.G.DrawString(rightLine, AdPlots.PlainFont, rightLineBright ? AdPlots.BrightTextBrush : AdPlots.MediumTextBrush,
                CenterX + 2, y);
            Args.G.DrawString(leftLine, AdPlots.PlainFont, leftLineBright ? AdPlots.BrightTextBrush : AdPlots.MediumTextBrush,
                CenterX - 2 - Args.G.MeasureString(leftLine, AdPlots.BoldFont).Width, y);
        }

        protected void DrawTrueAuctionDeltaValues()
        {
            // A null result means the strategy has no values for this bar; nothing is drawn.
            var taDeltaValues = Ad.AdMarketData.AdTrueAuctionDeltaStrategy.GetTrueAuctionDeltaForBar(SortedPrices);
            if (taDeltaValues == null)
            {
                // Too early, haven't calculated yet.
                return;
            }

            // With no text, the idea is to just have a small dark mark on the candle where TAvals were to indicate condition.
            if (DrawBarDataTrueAuctionValue &&
                taDeltaValues.BarTrueAuctionValue > SortedPrices.Highest.Price - SortedPrices.Lowest.Price + Ad.TickSize * 4)
            {
                if (taDeltaValues.TaDelta > 0)
                {
                    FillRect(Bounds.X, AdChartControl.GetYByValue(AdBars, SortedPrices.Lowest.Price + taDeltaValues.BarTrueAuctionValue) - 1,
                        Bounds.Width, 2, AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));
                }
                else if (taDeltaValues.TaDelta < 0)
                {
                    FillRect(Bounds.X, AdChartControl.GetYByValue(AdBars, SortedPrices.Highest.Price - taDeltaValues.BarTrueAuctionValue),
                        Bounds.Width, 2, AdPlots.SellBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));
                }
            }

            // The value in CumTaDeltaHasTouchedZero is used as a price for the marker's y. Zero or
            // below means no marker, and narrow bars need DrawPriceMarkersWhenNarrow.
            if (DrawCumTaDeltaZeros && taDeltaValues.CumTaDeltaHasTouchedZero > 0 && BoundsWidthFitsText && (DrawPriceMarkersWhenNarrow || Bounds.Width >= AdPlots.LimitedBuySellTextWidth))
            {                
                // note buyselltextwidth isn't quite right here because the zero might not be the transition direction
                // the price markers being narrower show it in these cases.
                // Draw a dot for a zero line.
                float dotSize = Math.Min(AdPlots.PlainFont.Height * 1.5F, Math.Max(10, Args.PixPerTick + 2));
                
                // Draw marker on zero
                var yByValue = AdChartControl.GetYByValue(AdBars, taDeltaValues.CumTaDeltaHasTouchedZero);

                // draw marker at the bar's right edge
                var x = Bounds.Right - (dotSize * 0.5F);

                DrawFilledEllipseInset(x, yByValue - (dotSize * 0.5F), dotSize, dotSize, AdPlots.ProfileBrightHintAlphaBrush, AdPlots.ProfileBrightAlphaPen);
                // A slash from the dot's lower left to its upper right, drawn over the filled
                // circle.
                Args.G.DrawLine(AdPlots.ProfileBrightAlphaPen, x, yByValue + (dotSize * 0.5F), x + dotSize, yByValue - (dotSize * 0.5F));
            }
        }

        /// <summary>
        /// Rows stack downward from DeltaY: absorption delta, then delta, then volume. Delta rows
        /// are separated by 6 scaled pixels and volume by 1 pixel. Both delta rows are skipped on
        /// narrow bars unless ShowBarDeltasWhenNarrow is set.
        /// </summary>
        private void drawBarDeltasAndVolume()
        {
            float y = DeltaY;
            bool deltaFirstSet = false;

            if (ShowBarDeltasWhenNarrow || Bounds.Width >= AdPlots.LimitedTextWidth)
            {
                if (DrawBarDataAbsorptionDelta)
                {
                    if (deltaFirstSet)
                    {
                        y += AdPlots.GetDpiScaledHeight(6);
                    }

                    // Positive when more bids than offers were absorbed.
                    long absorptionDelta = SortedPrices.AbsorbedBids - SortedPrices.AbsorbedOffers;
                    if (BarDataAbsorptionDeltaShowsText && BoundsWidthFitsText)
                    {
                        stringBuilder.Remove(0, stringBuilder.Length);
                        // Prefixed with a capital lambda, then absolute, ratio or percent text
                        // according to BarDataDeltasTextMode.
                        stringBuilder
                            .Append(AdPlots.CapitalLamda)
                            .Append(AdPlots.ThinSpace)
                            .Append(BarDataDeltasTextMode == AdSettings.BarDeltasDisplay.Absolute
                                        ? GetFormattedText(absorptionDelta, true, Bounds.Width, false)
                                        : BarDataDeltasTextMode == AdSettings.BarDeltasDisplay.Ratio
                                            ? AdPlots.FormatPlusMinusMultiple(VolumeUtil.GetDeltaBuySellMultiple(absorptionDelta, SortedPrices.AbsorbedBids + SortedPrices.AbsorbedOffers))
                                            : AdPlots.FormatPlusMinusPercent(VolumeUtil.GetDeltaBuySellPercent(absorptionDelta,
                                                             SortedPrices.AbsorbedBids + SortedPrices.AbsorbedOffers)));

                        // The same-sign flag is set only when the prior value is non-zero and its
                        // sign matches. The last argument is -1 when the bar fits buy/sell text
                        // and 1 otherwise.
                        DrawOutlinedDelta(VolumeUtil.GetDeltaBuySellPercent(absorptionDelta, SortedPrices.AbsorbedBids + SortedPrices.AbsorbedOffers),
                                            stringBuilder.ToString(),
                                            BarDataAbsorptionDeltaPriorBarDataAbsorptionDelta != 0 &&
                                            Math.Sign(absorptionDelta) == Math.Sign(BarDataAbsorptionDeltaPriorBarDataAbsorptionDelta),
                                            Bounds.X, y, Bounds.Width, AdPlots.DeltaRectHeight,
                                            Bounds.Width >= AdPlots.MinBuySellTextWidth ? -1 : 1);

                        y += AdPlots.DeltaRectHeight;
                    }
                    else
                    {
                        // The thin bar is drawn only when the width reaches NarrowBarSpace minus
                        // outline spacing, but its row height is always reserved.
                        if (Bounds.Width >= Ad.AdBarsComponent.NarrowBarSpace - Ad.AdBarsComponent.BarOutlineSpacing)
                        {
                            DrawDelta(absorptionDelta,
                                        BarDataAbsorptionDeltaPriorBarDataAbsorptionDelta != 0 &&
                                        Math.Sign(absorptionDelta) == Math.Sign(BarDataAbsorptionDeltaPriorBarDataAbsorptionDelta),
                                        Bounds.X, y, Bounds.Width, AdPlots.ThinDeltaRectHeight, false, true, -1, 1);
                        }
                        y += AdPlots.ThinDeltaRectHeight;
                    }
                    deltaFirstSet = true;
                }

                if (DrawBarDataDelta)
                {
                    if (deltaFirstSet)
                    {
                        y += AdPlots.GetDpiScaledHeight(6);
                    }

                    // Uses the filtered delta, whose total also serves as the ratio and percent
                    // base below.
                    long delta = SortedPrices.Delta(Filtered);

                    if (BarDataDeltaShowsText && BoundsWidthFitsText)
                    {
                        stringBuilder.Remove(0, stringBuilder.Length);

                        // Denote the filtered delta with beta
                        if (SortedPrices.AbsorbedVolumePolicy != AbsorbedVolumePolicy.None)
                        {
                            stringBuilder.Append(AdPlots.CapitalBeta).Append(AdPlots.ThinSpace);
                        }
                        stringBuilder.Append(BarDataDeltasTextMode == AdSettings.BarDeltasDisplay.Absolute
                                                ? GetFormattedText(delta, true, Bounds.Width, false)
                                                : BarDataDeltasTextMode == AdSettings.BarDeltasDisplay.Ratio
                                                    ? AdPlots.FormatPlusMinusMultiple(VolumeUtil.GetDeltaBuySellMultiple(delta, SortedPrices.Volume(TickType.Total, Filtered)))
                                                    : AdPlots.FormatPlusMinusPercent(VolumeUtil.GetDeltaBuySellPercent(delta,
                                                                                              SortedPrices.Volume(TickType.Total, Filtered))));

                        // Wide bars use DrawBarDelta with the full prices; narrower ones use the
                        // outlined form coloured by percent.
                        if (Bounds.Width >= AdPlots.LimitedTextWidth)
                        {
                            DrawBarDelta(SortedPrices, stringBuilder.ToString(), Filtered,
                                BarDataDeltaPriorBarDataDelta != 0 && Math.Sign(delta) == Math.Sign(BarDataDeltaPriorBarDataDelta), Bounds.X, y,
                                Bounds.Width, AdPlots.DeltaRectHeight);
                        }
                        else
                        {
                            DrawOutlinedDelta(VolumeUtil.GetDeltaBuySellPercent(delta, SortedPrices.Volume(TickType.Total, Filtered)),
                                                stringBuilder.ToString(),
                                                BarDataDeltaPriorBarDataDelta != 0 && Math.Sign(delta) == Math.Sign(BarDataDeltaPriorBarDataDelta),
                                                Bounds.X, y, Bounds.Width, AdPlots.DeltaRectHeight,
                                                Bounds.Width >= AdPlots.MinBuySellTextWidth ? -1 : 1);
                        }

                        y += AdPlots.DeltaRectHeight;
                    }
                    else
                    {
                        // Without text, DrawBarDelta receives null text and only the thin coloured
                        // bar is drawn.
                        if (Bounds.Width >= Ad.AdBarsComponent.NarrowBarSpace - Ad.AdBarsComponent.BarOutlineSpacing)
                        {
                            DrawBarDelta(SortedPrices, null, Filtered,
                                        BarDataDeltaPriorBarDataDelta != 0 && Math.Sign(delta) == Math.Sign(BarDataDeltaPriorBarDataDelta),
                                        Bounds.X, y, Bounds.Width, AdPlots.ThinDeltaRectHeight);
                        }
                        y += AdPlots.ThinDeltaRectHeight;
                    }
                    deltaFirstSet = true;
                }
            }

            // New volume layout format
            if (DrawBarDataVolume && BoundsWidthFitsText)
            {
                if (deltaFirstSet)
                {
                    y += 1;
                }
                // Plain bars brighten volume from the right flag of the session averages and
                // outline the row when this bar is the session's max-volume bar. Session volume is
                // always bright.
                if (Type == BarDataType.BarData)
                {
                    bool left;
                    bool center;
                    bool right;
                    Com.AuctionDashboard.Strategies.SessionAverageCache.IsBarAboveAverages(SortedPrices, out left, out center, out right);
                    DrawVolume(
                        SortedPrices.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None), right,
                        Bounds.X, y, Bounds.Width, true, -1);
                    if (ReferenceEquals(SortedPrices, SortedPrices.Parent.MaxVolumeBar))
                    {
                        DrawRectInset(Bounds.X, y, Bounds.Width, AdPlots.DeltaRectHeight, AdPlots.ControlBrightPen);
                    }
                }
                else
                {
                    DrawVolume(SortedPrices.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None),
                        true, // by definition
                        Bounds.X, y, Bounds.Width, true, -1);
                }
            }
        }

        /// <summary>
        /// Exhausted auction rows get a full-width bright gradient. Otherwise a row is shaded only
        /// if its true auction delta reaches the imbalance threshold and its share of average price
        /// volume is 0 or at least the volume threshold. With a threshold of 50, deltas of 60 or
        /// -60 are shaded and 30 is not.
        /// </summary>
        protected virtual void DrawTadAtPrice()
        {
            if (PriceData.Markers.HasAllFlags(PriceMarker.ExhaustedAuction))
            {
                DrawGradientRectInset(Bounds.X + ProfileInset, PriceCenterY - Args.PriceRectHeightHalf, ProfileWidth, Args.PriceRectHeight,
                                        AdPlots.ProfileBrightAlphaBrush, AdPlots.ProfileAlphaBrush, AdPlots.ProfileBrightAlphaPen);
            }
            else
            {
                double trueAuctionDelta;
                // The return value is discarded; the comparisons below use the value written to
                // trueAuctionDelta.
                PriceData.GetTrueAuctionDelta(TrueAuctionDeltaVolumePolicy, out trueAuctionDelta);
                float halfWidth;
                if (trueAuctionDelta >= BarTrueAuctionDeltasImbalanceThreshold)
                {
                    double tadPctOfApv = Com.AuctionDashboard.Strategies.SessionAverageCache.GetPctOfRawApv(PriceData);
                    if (tadPctOfApv == 0 || tadPctOfApv >= BarTrueAuctionDeltasVolumeThreshold)
                    {
                        // Wide bars put buy shading on the right half from the centre; narrow bars
                        // use the full profile width.
                        if (Bounds.Width >= AdPlots.MinBuySellTextWidth)
                        {
                            DrawGradientRectInset(CenterX, PriceCenterY - Args.PriceRectHeightHalf, ProfileWidth * 0.5F, Args.PriceRectHeight,
                                AdPlots.BuyBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Low),
                                AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Low),
                                AdPlots.BuyPen(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Medium));
                        }
                        else
                        {
                            DrawGradientRectInset(Bounds.X + ProfileInset, PriceCenterY - Args.PriceRectHeightHalf, ProfileWidth, Args.PriceRectHeight,
                                AdPlots.BuyBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Low),
                                AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Low),
                                AdPlots.BuyPen(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Medium));
                        }
                    }
                }
                else if (trueAuctionDelta <= -BarTrueAuctionDeltasImbalanceThreshold)
                {
                    double tadPctOfApv = Com.AuctionDashboard.Strategies.SessionAverageCache.GetPctOfRawApv(PriceData);
                    if (tadPctOfApv == 0 || tadPctOfApv >= BarTrueAuctionDeltasVolumeThreshold)
                    {
                        // Wide bars put sell shading on the left half ending at the centre; narrow
                        // bars use the full profile width.
                        if (Bounds.Width >= AdPlots.MinBuySellTextWidth)
                        {
                            halfWidth = ProfileWidth * 0.5F;
                            DrawGradientRectInset(Bounds.X + ProfileInset, PriceCenterY - Args.PriceRectHeightHalf, halfWidth, Args.PriceRectHeight,
                                AdPlots.SellBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Low),
                                AdPlots.SellBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Low),
                                AdPlots.SellPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium));
                        }
                        else
                        {
                            DrawGradientRectInset(Bounds.X + ProfileInset, PriceCenterY - Args.PriceRectHeightHalf, ProfileWidth, Args.PriceRectHeight,
                                AdPlots.SellBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Low),
                                AdPlots.SellBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Low),
                                AdPlots.SellPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when text fits and the bar is wide enough or narrow markers are allowed. The
        /// base text is drawn first, then the penetration underline, the MVP arrow and the
        /// lingering-last outline.
        /// </summary>
        protected override void DrawUnderPriceText(bool asSell)
        {
            if (BoundsWidthFitsText)
            {
                if (DrawPriceMarkersWhenNarrow || Bounds.Width >= AdPlots.LimitedTextWidth)
                {
                    // Draws base first
                    base.DrawUnderPriceText(asSell);
                    
                    if ((IsDrawingText || IsDrawingTotal || IsDrawingAdCandle) && ShowsPenetration(PriceData, !asSell))
                    {
                        // The underline sits 1 pixel below the font baseline of the row.
                        float y = PriceCenterY + AdPlots.FontBaseLineFromCenterY + 1;
                        
                        if (IsDrawingAdCandle)
                        {
                            // Drawing these first rects takes care of the middle split for opposite wall polarities.
                            
                            // cover bid polarity to middle from the profile's center
                            if (asSell)
                            {
                                using (Pen pen = new Pen(AdPlots.BackColorOverBrush.Color))
                                {
                                    Args.G.DrawLine(pen, ProfileX + 2 + (ProfileWidthHalf * 0.5F), y + 1, CenterX, y + 1);
                                }

                                Args.G.DrawLine(AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque),
                                    ProfileX + 1 + (ProfileWidthHalf * 0.5F), y, CenterX - 1, y);
                            }
                            // cover ask polarity to middle from the profile's center  
                            else
                            {
                                using (Pen pen = new Pen(AdPlots.BackColorOverBrush.Color))
                                {
                                    Args.G.DrawLine(pen, CenterX + 2, y + 1, CenterX + 2 + (ProfileWidthHalf * 0.5F), y + 1);
                                }

                                Args.G.DrawLine(AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque),
                                    CenterX + 1, y, CenterX + 1 + (ProfileWidthHalf * 0.5F), y);
                            }
                        }
                        else if (asSell)
                        {
                            Args.G.DrawLine(AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), ProfileX + 1, y,
                                            CenterX - 1, y);
                        }
                        else
                        {
                            Args.G.DrawLine(AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), CenterX + 1, y,
                                            ProfileX + ProfileWidth - 1, y);
                        }
                    }

                    // Only the sell call sets the row's y; the buy call for the same row reuses
                    // it, so sell must run first, as OnPriceLoop does.
                    if (asSell)
                    {
                        sellBuyRect.Y = PriceCenterY - Args.PriceRectHeightHalf;
                        sellBuyRect.X = CenterX - sellBuyRect.Width;
                    }
                    else
                    {
                        sellBuyRect.X = CenterX;
                    }

                    // Below here purposely stay null in Tpo floating point backfills.
                    if (!asSell && DrawMvpMarkers && PriceMarkers.HasAllFlags(PriceMarker.MvpPercent))
                    {
                        // Bandit-candle-like properties                        
                        float arrowWidth = Math.Min(sellBuyRect.Width, AdPlots.MaxBarMvpMarkerSize.Width);
                        float arrowHeight = Math.Min(sellBuyRect.Height, AdPlots.MaxBarMvpMarkerSize.Height);
                        float midHeight = sellBuyRect.Top + (sellBuyRect.Height / 2);

                        polygon[0].X = sellBuyRect.Right + 2;
                        polygon[0].Y = midHeight - (arrowHeight / 2);
                        polygon[1].X = sellBuyRect.Right + 2 - arrowWidth;
                        polygon[1].Y = midHeight;
                        polygon[2].X = sellBuyRect.Right + 2;
                        polygon[2].Y = polygon[0].Y + arrowHeight;

                        Args.G.FillPolygon(AdPlots.PocBrush, polygon);
                    }
                    // The sell call outlines Down ticks and Neutral ticks, which always span the
                    // full profile. The buy call outlines Up ticks. Total-volume drawing spans the
                    // full profile width, otherwise one side's rectangle.
                    if (!IsDrawingAdCandle && HighlightLastTick && ReferenceEquals(PriceData, currentLastLingeringPriceData))
                    {
                        // Outline on top of everything, still reversed, but bigger than everything except poc
                        if (asSell)
                        {
                            if (currentLastLingeringTickType == TickType.Down)
                            {
                                if (IsDrawingTotal)
                                {
                                    DrawGradientRectInset(ProfileX, sellBuyRect.Y, ProfileWidth, sellBuyRect.Height,
                                                            AdPlots.SellBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumLow),
                                                            AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                                            AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Medium));
                                }
                                else
                                {
                                    DrawGradientRectInset(sellBuyRect, AdPlots.SellBrush(AdPlotElements.Brightness.Medium, 
                                        AdPlotElements.Alpha.MediumLow),
                                                            AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                                            AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Medium));
                                }
                            }
                            else if (currentLastLingeringTickType == TickType.Neutral)
                            {
                                DrawGradientRectInset(ProfileX, sellBuyRect.Y, ProfileWidth, sellBuyRect.Height,
                                    AdPlots.NeutralBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumLow),
                                                        AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                                        AdPlots.NeutralPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Medium));
                            }
                        }
                        else if (currentLastLingeringTickType == TickType.Up)
                        {
                            if (IsDrawingTotal)
                            {
                                DrawGradientRectInset(ProfileX, sellBuyRect.Y, ProfileWidth, sellBuyRect.Height,
                                            AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.MediumLow),
                                            AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                            AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Medium));
                            }
                            else
                            {
                                DrawGradientRectInset(sellBuyRect, AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, 
                                    AdPlotElements.Alpha.MediumLow),
                                    AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                    AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Medium));
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
