/*
 * Defines one AdAction per bar display setting. Each action reads and writes one property of
 * AdProps.Bars, or of AdProps.Strategies for the two heat-mode actions. Every action follows the
 * same life cycle: the constructor sets its label, seeds Checked from the current setting and
 * subscribes to a settings event. The handler then recomputes Checked from the property when the
 * matching state arrives, OnRun writes the property, and OnDispose removes the subscriptions.
 * Choice actions assign a fixed value, so actions sharing one property behave as a group, while
 * flag actions invert a bool. No OnRun sets Checked itself, so the checkmark follows the event
 * rather than the click.
 */
using Com.AuctionDashboard.Resources;
using System;
using System.Windows.Forms;

namespace Com.AuctionDashboard.UI.Forms
  {
  internal partial class AdActions : AbstractAdUiComponent
    {
    /// <summary>
    /// Selects the average-trade-size volume display. It is the first of five classes here that
    /// share AdProps.Bars.VolumeDisplay, each comparing the property against its own mode.
    /// </summary>
    internal class Bars_VolumeDisplay_AverageTradeSize : AdAction
      {
      /// <summary>
      /// Checked is read from the setting before subscribing, so the initial state is right even if
      /// no event is ever raised. The subscription added here must be removed in OnDispose.
      /// </summary>
      internal Bars_VolumeDisplay_AverageTradeSize( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.VolumeDisplay_AverageTradeSize_Text; ToolTipText = Resources.AdResources.VolumeDisplay_AverageTradeSize_ToolTipText; Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.AverageTradeSize; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      /// <summary>
      /// Recomputes from the shared property instead of remembering whether this action ran. A mode
      /// chosen by a sibling action, or set anywhere else, therefore clears this checkmark once the
      /// event arrives.
      /// </summary>
      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        // Any other AdBarsEventArgsState leaves Checked untouched.
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.AverageTradeSize );
        }

      /// <summary>
      /// Checked is not set here; it changes only when BarsSettingsChanged reaches the handler
      /// above.
      /// </summary>
      protected override void OnRun()
        {
        AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.AverageTradeSize;
        // Every volume display action in this group also clears UseTrueAuctionBalance. Picking any
        // of the five modes therefore leaves that flag off, whatever its earlier value.
        AdProps.Bars.UseTrueAuctionBalance = false;
        }

      /// <summary>
      /// Removes the handler the constructor added. Without this, the event would still hold a
      /// reference to the disposed action and keep writing its Checked.
      /// </summary>
      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects the max-trade-size volume display, using the same compare-and-assign pattern on
    /// VolumeDisplay as the other four modes.
    /// </summary>
    internal class Bars_VolumeDisplay_MaxTradeSize : AdAction
      {
      internal Bars_VolumeDisplay_MaxTradeSize( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.VolumeDisplay_MaxTradeSize_Text; ToolTipText = Resources.AdResources.VolumeDisplay_MaxTradeSize_ToolTipText; Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.MaxTradeSize; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      /// <summary>
      /// Example: if VolumeDisplay goes from AverageTradeSize to MaxTradeSize, this handler
      /// computes true and the average-trade-size handler computes false on the same event.
      /// </summary>
      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.MaxTradeSize );
        }

      protected override void OnRun()
        {
        // Assigns a fixed value rather than toggling, so running the action again while already
        // selected leaves the mode unchanged.
        AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.MaxTradeSize;
        // Clears the same flag as every other volume display action.
        AdProps.Bars.UseTrueAuctionBalance = false;
        }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects the absorption volume display. Its check compares against Absorption only, so the
    /// AbsorptionDelta mode does not check it.
    /// </summary>
    internal class Bars_VolumeDisplay_Absorption : AdAction
      {
      internal Bars_VolumeDisplay_Absorption( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.VolumeDisplay_Absorption_Text; ToolTipText = Resources.AdResources.VolumeDisplay_Absorption_ToolTipText; Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Absorption; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        // Exact enum comparison: a VolumeDisplay of AbsorptionDelta yields false here.
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Absorption );
        }

      protected override void OnRun()
        {
        AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.Absorption;
        // The flag is cleared after the mode is written, matching the order used by the other
        // volume display actions.
        AdProps.Bars.UseTrueAuctionBalance = false;
        }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects the true-auction-delta volume display.
    /// </summary>
    internal class Bars_VolumeDisplay_TrueAuctionDelta : AdAction
      {
      /// <summary>
      /// Unlike its siblings, this constructor sets no ToolTipText; only the Text resource is
      /// assigned.
      /// </summary>
      internal Bars_VolumeDisplay_TrueAuctionDelta( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.VolumeDisplay_TrueAuctionDelta_Text; Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.TrueAuctionDelta; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.TrueAuctionDelta );
        }

      protected override void OnRun()
        {
        AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.TrueAuctionDelta;
        // This action also sets UseTrueAuctionBalance to false, so choosing this mode does not
        // turn that flag on.
        AdProps.Bars.UseTrueAuctionBalance = false;
        }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects the absorption-delta volume display, the fifth mode sharing VolumeDisplay.
    /// </summary>
    internal class Bars_VolumeDisplay_AbsorptionDelta : AdAction
      {
      internal Bars_VolumeDisplay_AbsorptionDelta( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.VolumeDisplay_AbsorptionDelta_Text; ToolTipText = Resources.AdResources.VolumeDisplay_AbsorptionDelta_ToolTipText; Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.AbsorptionDelta; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.AbsorptionDelta );
        }

      protected override void OnRun()
        {
        AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.AbsorptionDelta;
        // Clears the flag like the other four volume display actions.
        AdProps.Bars.UseTrueAuctionBalance = false;
        }

      /// <summary>
      /// Unsubscribes the same handler instance name that was added, which is required for the
      /// removal to match.
      /// </summary>
      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// A flag action for AdProps.Bars.ShowHeat. Running it inverts the bool rather than assigning a
    /// mode.
    /// </summary>
    internal class Bars_BarsHeat_ShowHeat : AdAction
      {
      internal Bars_BarsHeat_ShowHeat( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_BarsHeat_ShowHeat_Text; ToolTipText = Resources.AdResources.Bars_BarsHeat_ShowHeat_ToolTipText; Checked = AdProps.Bars.ShowHeat; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        // Checked mirrors the bool directly, so it stays correct even when ShowHeat is changed
        // outside this action.
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowHeat );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowHeat = ! AdProps.Bars.ShowHeat; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The heat mode is stored in AdProps.Strategies, not AdProps.Bars, so this action listens to
    /// StrategiesEvent instead of BarsEvent.
    /// </summary>
    internal class Bars_BarsHeat_HeatShowsUnsatisfiedVolume : AdAction
      {
      /// <summary>
      /// Seeds Checked from BarsHeatMode and subscribes to the strategies event; OnDispose must
      /// detach from the same event.
      /// </summary>
      internal Bars_BarsHeat_HeatShowsUnsatisfiedVolume( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_BarsHeat_HeatShowsUnsatisfiedVolume_Text; Checked = AdProps.Strategies.BarsHeatMode == AdSettings.BarsHeatMode.ShowUnsatisfiedAuction; AdEvents.StrategiesEvent += new EventHandler<AdStrategiesEventArgs>( handleStrategiesEvent ); }

      void handleStrategiesEvent( object sender, AdStrategiesEventArgs e )
        {
        // Only BarsHeatSettingsChanged updates the checkmark; other strategies states are ignored.
        if ( e.State == AdStrategiesEventArgsState.BarsHeatSettingsChanged )
          Checked = ( AdProps.Strategies.BarsHeatMode == AdSettings.BarsHeatMode.ShowUnsatisfiedAuction );
        }

      protected override void OnRun()
        { AdProps.Strategies.BarsHeatMode = AdSettings.BarsHeatMode.ShowUnsatisfiedAuction; }

      protected override void OnDispose()
        { AdEvents.StrategiesEvent -= handleStrategiesEvent; }
      }

    /// <summary>
    /// The counterpart of the unsatisfied-volume action. Both compare the one BarsHeatMode
    /// property, each against its own value.
    /// </summary>
    internal class Bars_BarsHeat_HeatShowsFrequency : AdAction
      {
      internal Bars_BarsHeat_HeatShowsFrequency( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_BarsHeat_HeatShowsFrequency_Text; Checked = AdProps.Strategies.BarsHeatMode == AdSettings.BarsHeatMode.ShowBarFrequency; AdEvents.StrategiesEvent += new EventHandler<AdStrategiesEventArgs>( handleStrategiesEvent ); }

      void handleStrategiesEvent( object sender, AdStrategiesEventArgs e )
        {
        if ( e.State == AdStrategiesEventArgsState.BarsHeatSettingsChanged )
          Checked = ( AdProps.Strategies.BarsHeatMode == AdSettings.BarsHeatMode.ShowBarFrequency );
        }

      protected override void OnRun()
        { AdProps.Strategies.BarsHeatMode = AdSettings.BarsHeatMode.ShowBarFrequency; }

      protected override void OnDispose()
        { AdEvents.StrategiesEvent -= handleStrategiesEvent; }
      }

    /// <summary>
    /// The first of three ProfileStyle choices, alongside SimpleTipsPlayback and Centered, all
    /// compared against AdProps.Bars.ProfileStyle.
    /// </summary>
    internal class Bars_ProfileDisplay_Normal : AdAction
      {
      internal Bars_ProfileDisplay_Normal( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.ProfileDisplay_Normal_Text; ToolTipText = Resources.AdResources.ProfileDisplay_Normal_ToolTipText; Checked = AdProps.Bars.ProfileStyle == ProfileStyle.Normal; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ProfileStyle == ProfileStyle.Normal );
        }

      protected override void OnRun()
        { AdProps.Bars.ProfileStyle = ProfileStyle.Normal; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects SimpleTipsPlayback. It is the only action here whose Enabled state follows another
    /// setting, AdProps.Chart.ProfileSegmentsUseBuySellColors.
    /// </summary>
    internal class Bars_ProfileDisplay_HighVolumeOnTips : AdAction
      {
      /// <summary>
      /// Subscribes to both the bars and chart events. Enabled is seeded from the chart setting and
      /// Checked from the bars setting.
      /// </summary>
      internal Bars_ProfileDisplay_HighVolumeOnTips( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.ProfileDisplay_HighVolumeOnTips_Text; ToolTipText = Resources.AdResources.ProfileDisplay_HighVolumeOnTips_ToolTipText; Checked = AdProps.Bars.ProfileStyle == ProfileStyle.SimpleTipsPlayback; Enabled = AdProps.Chart.ProfileSegmentsUseBuySellColors; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); AdEvents.ChartEvent += new EventHandler<AdChartEventArgs>( handleChartEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ProfileStyle == ProfileStyle.SimpleTipsPlayback );
        }

      /// <summary>
      /// Re-evaluates Enabled when the chart reports a volume profile settings change. Checked and
      /// Enabled are independent, so the action can stay checked while disabled if buy/sell colors
      /// are turned off after this style was chosen.
      /// </summary>
      void handleChartEvent( object sender, AdChartEventArgs e )
        {
        // Other chart states leave Enabled as it was.
        if ( e.State == AdChartEventArgsState.VolumeProfileSettingsChanged )
          Enabled = AdProps.Chart.ProfileSegmentsUseBuySellColors;
        }

      protected override void OnRun()
        { AdProps.Bars.ProfileStyle = ProfileStyle.SimpleTipsPlayback; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; AdEvents.ChartEvent -= handleChartEvent; }
      }

    /// <summary>
    /// The third ProfileStyle choice.
    /// </summary>
    internal class Bars_ProfileDisplay_Centered : AdAction
      {
      internal Bars_ProfileDisplay_Centered( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.ProfileDisplay_Centered_Text; ToolTipText = Resources.AdResources.ProfileDisplay_Centered_ToolTipText; Checked = AdProps.Bars.ProfileStyle == ProfileStyle.Centered; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ProfileStyle == ProfileStyle.Centered );
        }

      protected override void OnRun()
        { AdProps.Bars.ProfileStyle = ProfileStyle.Centered; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The first of three ProfileScale choices, alongside VisibleBars and Individually, compared
    /// against AdProps.Bars.ScaleProfiles.
    /// </summary>
    internal class Bars_ProfileDisplay_ScaleProfilesEntireSession : AdAction
      {
      /// <summary>
      /// ToolTipText is assigned the same resource as Text here.
      /// </summary>
      internal Bars_ProfileDisplay_ScaleProfilesEntireSession( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ScaleProfilesEntireSession_Text; ToolTipText = Resources.AdResources.Bars_ScaleProfilesEntireSession_Text; Checked = AdProps.Bars.ScaleProfiles == ProfileScale.EntireSession; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ScaleProfiles == ProfileScale.EntireSession );
        }

      protected override void OnRun()
        { AdProps.Bars.ScaleProfiles = ProfileScale.EntireSession; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects VisibleBars for ScaleProfiles.
    /// </summary>
    internal class Bars_ProfileDisplay_ScaleProfilesVisibleBars : AdAction
      {
      internal Bars_ProfileDisplay_ScaleProfilesVisibleBars( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ScaleProfilesVisibleBars_Text; ToolTipText = Resources.AdResources.Bars_ScaleProfilesVisibleBars_ToolTipText; Checked = AdProps.Bars.ScaleProfiles == ProfileScale.VisibleBars; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ScaleProfiles == ProfileScale.VisibleBars );
        }

      protected override void OnRun()
        { AdProps.Bars.ScaleProfiles = ProfileScale.VisibleBars; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects Individually for ScaleProfiles.
    /// </summary>
    internal class Bars_ProfileDisplay_ScaleProfilesIndividually : AdAction
      {
      internal Bars_ProfileDisplay_ScaleProfilesIndividually( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ScaleProfilesIndividually_Text; ToolTipText = Resources.AdResources.Bars_ScaleProfilesIndividually_ToolTipText; Checked = AdProps.Bars.ScaleProfiles == ProfileScale.Individually; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ScaleProfiles == ProfileScale.Individually );
        }

      protected override void OnRun()
        { AdProps.Bars.ScaleProfiles = ProfileScale.Individually; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The first of nine markup flag actions that follow. Each inverts one bool on AdProps.Bars and
    /// mirrors it in Checked.
    /// </summary>
    internal class Bars_Markup_ShowValueArea : AdAction
      {
      internal Bars_Markup_ShowValueArea( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowValueArea_Text; ToolTipText = Resources.AdResources.Bars_ShowValueArea_ToolTipText; Checked = AdProps.Bars.ShowValueArea; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowValueArea );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowValueArea = ! AdProps.Bars.ShowValueArea; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Flag action for ShowPoc.
    /// </summary>
    internal class Bars_Markup_ShowPoc : AdAction
      {
      internal Bars_Markup_ShowPoc( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowPoc_Text; ToolTipText = Resources.AdResources.Bars_ShowPoc_ToolTipText; Checked = AdProps.Bars.ShowPoc; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowPoc );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowPoc = ! AdProps.Bars.ShowPoc; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The class name says Penetrations, but it reads and writes the singular ShowPenetration
    /// property.
    /// </summary>
    internal class Bars_Markup_ShowPenetrations : AdAction
      {
      internal Bars_Markup_ShowPenetrations( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowPenetrations_Text; Checked = AdProps.Bars.ShowPenetration; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowPenetration );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowPenetration = ! AdProps.Bars.ShowPenetration; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The class name says AbsorptionMarkers, but it works on ShowPriceAbsorptionMarkers.
    /// </summary>
    internal class Bars_Markup_ShowAbsorptionMarkers : AdAction
      {
      internal Bars_Markup_ShowAbsorptionMarkers( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowAbsorptionMarkers_Text; Checked = AdProps.Bars.ShowPriceAbsorptionMarkers; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowPriceAbsorptionMarkers );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowPriceAbsorptionMarkers = ! AdProps.Bars.ShowPriceAbsorptionMarkers; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Flag action for ShowMvp.
    /// </summary>
    internal class Bars_Markup_ShowMvp : AdAction
      {
      internal Bars_Markup_ShowMvp( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowMvp_Text; Checked = AdProps.Bars.ShowMvp; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowMvp );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowMvp = ! AdProps.Bars.ShowMvp; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Flag action for ShowLiftedLoweredAuctions.
    /// </summary>
    internal class Bars_Markup_ShowLiftedLoweredAuctions : AdAction
      {
      internal Bars_Markup_ShowLiftedLoweredAuctions( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowLiftedLoweredAuctions_Text; Checked = AdProps.Bars.ShowLiftedLoweredAuctions; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowLiftedLoweredAuctions );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowLiftedLoweredAuctions = ! AdProps.Bars.ShowLiftedLoweredAuctions; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Flag action for ShowBarTav.
    /// </summary>
    internal class Bars_Markup_ShowBarTav : AdAction
      {
      internal Bars_Markup_ShowBarTav( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowBarTav_Text; Checked = AdProps.Bars.ShowBarTav; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowBarTav );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowBarTav = ! AdProps.Bars.ShowBarTav; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The class name says CumTrueAuctionDeltaZeros, but it works on ShowCumTaDeltaZeros.
    /// </summary>
    internal class Bars_Markup_ShowCumTrueAuctionDeltaZeros : AdAction
      {
      internal Bars_Markup_ShowCumTrueAuctionDeltaZeros( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowCumTrueAuctionDeltaZeros_Text; Checked = AdProps.Bars.ShowCumTaDeltaZeros; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowCumTaDeltaZeros );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowCumTaDeltaZeros = ! AdProps.Bars.ShowCumTaDeltaZeros; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Flag action for ShowMarkersWhenNarrow, the last of the markup flags.
    /// </summary>
    internal class Bars_Markup_ShowMarkersWhenNarrow : AdAction
      {
      internal Bars_Markup_ShowMarkersWhenNarrow( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.Bars_ShowMarkersWhenNarrow_Text; Checked = AdProps.Bars.ShowMarkersWhenNarrow; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.ShowMarkersWhenNarrow );
        }

      protected override void OnRun()
        { AdProps.Bars.ShowMarkersWhenNarrow = ! AdProps.Bars.ShowMarkersWhenNarrow; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// The first of four BarDisplayMode choices. Two of them write OR-combined values, and every
    /// check is an exact equality, not a flag test.
    /// </summary>
    internal class Bars_WideDisplay_Text : AdAction
      {
      internal Bars_WideDisplay_Text( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.BarDisplayMode_Text_Text; ToolTipText = Resources.AdResources.BarDisplayMode_Text_ToolTipText; Checked = AdProps.Bars.BarDisplayMode == AdSettings.BarDisplayMode.Text; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        // Example: with BarDisplayMode set to Text | Profiles, this computes false because the
        // combined value is not equal to Text alone.
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.BarDisplayMode == AdSettings.BarDisplayMode.Text );
        }

      protected override void OnRun()
        { AdProps.Bars.BarDisplayMode = AdSettings.BarDisplayMode.Text; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects Profiles alone.
    /// </summary>
    internal class Bars_WideDisplay_Profiles : AdAction
      {
      internal Bars_WideDisplay_Profiles( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.BarDisplayMode_Profiles_Text; ToolTipText = Resources.AdResources.BarDisplayMode_Profiles_ToolTipText; Checked = AdProps.Bars.BarDisplayMode == AdSettings.BarDisplayMode.Profiles; AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.BarDisplayMode == AdSettings.BarDisplayMode.Profiles );
        }

      protected override void OnRun()
        { AdProps.Bars.BarDisplayMode = AdSettings.BarDisplayMode.Profiles; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects the combined Text and Profiles mode.
    /// </summary>
    internal class Bars_WideDisplay_TextAndProfiles : AdAction
      {
      /// <summary>
      /// Uses == on the combined value. This is checked only when exactly those two bits form the
      /// whole setting, not merely when both are present.
      /// </summary>
      internal Bars_WideDisplay_TextAndProfiles( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.BarDisplayMode_TextAndProfiles_Text; ToolTipText = Resources.AdResources.BarDisplayMode_TextAndProfiles_ToolTipText; Checked = AdProps.Bars.BarDisplayMode == ( AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles ); AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.BarDisplayMode == ( AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles ) );
        }

      protected override void OnRun()
        { AdProps.Bars.BarDisplayMode = AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }

    /// <summary>
    /// Selects the combined Text and TrueAuctionDeltaAtPrice mode.
    /// </summary>
    internal class Bars_WideDisplay_TextAndTrueAuctionDelta : AdAction
      {
      /// <summary>
      /// Like the text-and-profiles action, the comparison needs the exact combination, so Text |
      /// Profiles leaves this unchecked.
      /// </summary>
      internal Bars_WideDisplay_TextAndTrueAuctionDelta( NinjaTrader.Indicator.AuctionDashboard ad ) : base( ad )
        { Text = Resources.AdResources.BarDisplayMode_TextAndTrueAuctionDelta_Text; ToolTipText = Resources.AdResources.BarDisplayMode_TextAndTrueAuctionDelta_ToolTipText; Checked = AdProps.Bars.BarDisplayMode == ( AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice ); AdEvents.BarsEvent += new EventHandler<AdBarsEventArgs>( handleBarsEvent ); }

      void handleBarsEvent( object sender, AdBarsEventArgs e )
        {
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
          Checked = ( AdProps.Bars.BarDisplayMode == ( AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice ) );
        }

      protected override void OnRun()
        { AdProps.Bars.BarDisplayMode = AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice; }

      protected override void OnDispose()
        { AdEvents.BarsEvent -= handleBarsEvent; }
      }
    }
  }
