/*
 * Defines menu commands for a dashboard indicator as nested action classes. Each one reads a
 * shared setting to set its initial Checked and sometimes Enabled state, subscribes to change
 * notifications to re-read that state later, and in OnRun writes the setting. The setting lives in
 * AdProps.Av, AdProps.Chart or the AdIa object on the visualizer. Several classes share one
 * integer setting and act as a radio group: each is checked only while the setting equals its own
 * value. OnRun never touches Checked directly, so the mark moves only when the matching
 * notification arrives. OnDispose removes every handler the constructor added.
 */
#region Using declarations

using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using Com.AuctionDashboard.Resources;

#endregion


namespace Com.AuctionDashboard.UI.Forms
{
  internal partial class AdActions : AbstractAdUiComponent
  {
#region IaCumVolumes

    /// <summary>
    /// Radio-style option that selects the combined Text plus Profiles bar display mode for the
    /// cumulative-volume view.
    /// </summary>
    internal class IaCumVolumes_BarDisplayMode_TextAndProfiles : AdAction
    {
      internal IaCumVolumes_BarDisplayMode_TextAndProfiles(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.BarDisplayMode_TextAndProfiles_Text;
        this.ToolTipText = AdResources.BarDisplayMode_TextAndProfiles_ToolTipText;

        // Exact equality against the OR of both flags, so the item is checked only when both are
        // set and no other flag is. For example, Text alone compares unequal and leaves it
        // unchecked.
        this.Checked = AdProps.Av.IaCumVolumesBarDisplayMode ==
                       (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles);

        // The event source keeps a reference to this action until OnDispose removes the handler,
        // so constructor and OnDispose must stay paired.
        AdEvents.AvEvent += this.handleAvEvent;
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        // Only IaSettingsChanged causes a re-read. Any other state on the same event leaves the
        // check mark as it was.
        if (e.State == AdAvEventArgsState.IaSettingsChanged)
        {
          // Re-reads the shared setting instead of assuming this item caused the change, so edits
          // made elsewhere are shown as well.
          this.Checked = AdProps.Av.IaCumVolumesBarDisplayMode ==
                         (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles);
        }
      }

      protected override void OnRun()
      {
        // Assigns the combined flags outright, replacing whatever mode was set before. The check
        // mark follows only through handleAvEvent.
        AdProps.Av.IaCumVolumesBarDisplayMode = AdSettings.BarDisplayMode.Text
                                                | AdSettings.BarDisplayMode.Profiles;
      }

      protected override void OnDispose()
      {
        // Must remove exactly the delegate added in the constructor, or the disposed action keeps
        // receiving events.
        AdEvents.AvEvent -= this.handleAvEvent;
      }
    }

    /// <summary>
    /// On/off toggle for the absorption markers drawn on the cumulative-volume view, backed by a
    /// boolean in AdProps.Av.
    /// </summary>
    internal class IaCumVolumes_ShowAbsorptionMarkers : AdAction
    {
      internal IaCumVolumes_ShowAbsorptionMarkers(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaCumVolumes_ShowAbsorptionMarkers_Text;
        this.ToolTipText = AdResources.IaCumVolumes_ShowAbsorptionMarkers_ToolTipText;

        // Mirrors the boolean directly. Checked is true exactly when the markers are on.
        this.Checked = AdProps.Av.ShowIaCumVolumeAbsorptionMarkers;

        AdEvents.AvEvent += this.handleAvEvent;
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        // Shares the IaSettingsChanged filter with the display-mode item above, so one
        // notification refreshes both.
        if (e.State == AdAvEventArgsState.IaSettingsChanged)
        {
          this.Checked = AdProps.Av.ShowIaCumVolumeAbsorptionMarkers;
        }
      }

      protected override void OnRun()
      {
        // Writes the inverse of the value it just read. Two runs in a row restore the starting
        // value.
        AdProps.Av.ShowIaCumVolumeAbsorptionMarkers = !AdProps.Av.ShowIaCumVolumeAbsorptionMarkers;
      }

      protected override void OnDispose()
      {
        // Paired with the subscription in the constructor.
        AdEvents.AvEvent -= this.handleAvEvent;
      }
    }


#endregion


#region Deltas

    /// <summary>
    /// First of six radio-style items over AdIa.ShowDeltasMode. Each of the six stores its own enum
    /// value in that shared integer.
    /// </summary>
    internal class IaDeltas_ShowSelectedDeltas : AdAction
    {
      internal IaDeltas_ShowSelectedDeltas(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowSelectedDeltas_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowSelectedDeltas_ToolTipText;

        // ShowDeltasMode is an int, so the enum value is cast before comparing. This item is
        // checked only while the stored number equals ShowSelectedDeltas.
        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                       == (int) AdSettings.ShowDeltasMode.ShowSelectedDeltas;

        // Every delta-mode item is disabled while the chart shows the CVD display. In that mode
        // the choice can only be read, not changed.
        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        // Listens to two sources: the AdIa instance for the mode value and the chart events for
        // Enabled. The same AdIa instance must be used when unsubscribing.
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged
          += this.handlePropertyChanged;

        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        // Only DisplayModeChanged can change Enabled. Other chart events are ignored.
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      /// <summary>
      /// The property name arrives in e.State and is compared with the PN constant. Changes to
      /// other AdIa properties leave the check mark alone.
      /// </summary>
      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        if (e.State == PN.ShowDeltasMode)
        {
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                         == (int) AdSettings.ShowDeltasMode.ShowSelectedDeltas;
        }
      }

      protected override void OnRun()
      {
        // Overwrites the shared mode. The sibling items uncheck only when they receive the
        // ShowDeltasMode notification.
        this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode =
          (int) AdSettings.ShowDeltasMode.ShowSelectedDeltas;
      }

      protected override void OnDispose()
      {
        // Unsubscribes from both sources in the same way the constructor subscribed.
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

    /// <summary>
    /// Radio-style item that selects ShowAcceptedDeltas. Its structure matches the other delta-mode
    /// items, differing only in the enum value and resources.
    /// </summary>
    internal class IaDeltas_ShowAcceptedDeltas : AdAction
    {
      internal IaDeltas_ShowAcceptedDeltas(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowAcceptedDeltas_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowAcceptedDeltas_ToolTipText;

        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                       == (int) AdSettings.ShowDeltasMode.ShowAcceptedDeltas;

        // Same CVD rule as the other delta-mode items, re-evaluated on each DisplayModeChanged.
        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged
          += this.handlePropertyChanged;

        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        if (e.State == PN.ShowDeltasMode)
        {
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                         == (int) AdSettings.ShowDeltasMode.ShowAcceptedDeltas;
        }
      }

      protected override void OnRun()
      {
        // Assigning the value that is already selected still performs the write. The result is
        // unchanged either way.
        this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode =
          (int) AdSettings.ShowDeltasMode.ShowAcceptedDeltas;
      }

      protected override void OnDispose()
      {
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

    /// <summary>
    /// Radio-style item that selects ShowStrictDeltas within the same ShowDeltasMode group.
    /// </summary>
    internal class IaDeltas_ShowStrictDeltas : AdAction
    {
      internal IaDeltas_ShowStrictDeltas(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowStrictDeltas_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowStrictDeltas_ToolTipText;

        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                       == (int) AdSettings.ShowDeltasMode.ShowStrictDeltas;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged
          += this.handlePropertyChanged;

        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        if (e.State == PN.ShowDeltasMode)
        {
          // Checked is recomputed on every ShowDeltasMode notification, whichever item caused it.
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                         == (int) AdSettings.ShowDeltasMode.ShowStrictDeltas;
        }
      }

      protected override void OnRun()
      {
        this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode =
          (int) AdSettings.ShowDeltasMode.ShowStrictDeltas;
      }

      protected override void OnDispose()
      {
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

    /// <summary>
    /// Radio-style item that selects ShowAllTimeDeltas.
    /// </summary>
    internal class IaDeltas_ShowAllTimeDeltas : AdAction
    {
      internal IaDeltas_ShowAllTimeDeltas(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowAllTimeDeltas_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowAllTimeDeltas_ToolTipText;

        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                       == (int) AdSettings.ShowDeltasMode.ShowAllTimeDeltas;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged
          += this.handlePropertyChanged;

        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        if (e.State == PN.ShowDeltasMode)
        {
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                         == (int) AdSettings.ShowDeltasMode.ShowAllTimeDeltas;
        }
      }

      protected override void OnRun()
      {
        this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode =
          (int) AdSettings.ShowDeltasMode.ShowAllTimeDeltas;
      }

      protected override void OnDispose()
      {
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

    /// <summary>
    /// Radio-style item that selects ShowAllTimeDeltasSinceReset.
    /// </summary>
    internal class IaDeltas_ShowAllTimeDeltasSinceReset : AdAction
    {
      internal IaDeltas_ShowAllTimeDeltasSinceReset(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowAllTimeDeltasSinceReset_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowAllTimeDeltasSinceReset_ToolTipText;

        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                       == (int) AdSettings.ShowDeltasMode.ShowAllTimeDeltasSinceReset;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged
          += this.handlePropertyChanged;

        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        if (e.State == PN.ShowDeltasMode)
        {
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                         == (int) AdSettings.ShowDeltasMode.ShowAllTimeDeltasSinceReset;
        }
      }

      protected override void OnRun()
      {
        // Only switches the mode. Nothing here resets any accumulated data.
        this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode =
          (int) AdSettings.ShowDeltasMode.ShowAllTimeDeltasSinceReset;
      }

      protected override void OnDispose()
      {
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

    /// <summary>
    /// Radio-style item that selects ShowCumVolumeAbsorption, the last of the six values written to
    /// ShowDeltasMode in this file.
    /// </summary>
    internal class IaDeltas_ShowCumVolumeAbsorption : AdAction
    {
      internal IaDeltas_ShowCumVolumeAbsorption(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowCumVolumeAbsorption_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowCumVolumeAbsorption_ToolTipText;

        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                       == (int) AdSettings.ShowDeltasMode.ShowCumVolumeAbsorption;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged
          += this.handlePropertyChanged;

        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        if (e.State == PN.ShowDeltasMode)
        {
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode
                         == (int) AdSettings.ShowDeltasMode.ShowCumVolumeAbsorption;
        }
      }

      protected override void OnRun()
      {
        this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode =
          (int) AdSettings.ShowDeltasMode.ShowCumVolumeAbsorption;
      }

      protected override void OnDispose()
      {
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

    /// <summary>
    /// Independent on/off toggle for ShowSelectedDeltaAbsorptionOnly. Unlike the items above it is
    /// not part of the radio group, and it is enabled only for some delta modes.
    /// </summary>
    internal class IaDeltas_ShowSelectedDeltaAbsorption : AdAction
    {
      internal IaDeltas_ShowSelectedDeltaAbsorption(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.IaDeltas_ShowSelectedDeltaAbsorption_Text;
        this.ToolTipText = AdResources.IaDeltas_ShowSelectedDeltaAbsorption_ToolTipText;

        // Checked mirrors the boolean flag itself, not the delta mode.
        this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowSelectedDeltaAbsorptionOnly;

        // Enabled is computed through setEnabled so the constructor and the handler apply the same
        // rule.
        this.setEnabled();

        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged += this.handlePropertyChanged;
      }

      private void setEnabled()
      {
        // Relies on the numeric order of ShowDeltasMode: any mode whose value is at or below
        // ShowAcceptedDeltas enables the item. Modes above it disable the item but leave the
        // stored flag as it is. Reordering the enum changes which modes enable this item.
        this.Enabled = this.Ad.AdAuctionVisualizer.AdIa.ShowDeltasMode <=
            (int)AdSettings.ShowDeltasMode.ShowAcceptedDeltas;
      }

      private void handlePropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
        // Both property names matter: the flag decides Checked and the mode decides Enabled.
        // Filtering on only one would leave the other stale.
        if (e.State == PN.ShowSelectedDeltaAbsorptionOnly || e.State == PN.ShowDeltasMode)
        {
          this.Checked = this.Ad.AdAuctionVisualizer.AdIa.ShowSelectedDeltaAbsorptionOnly;
          // Enabled is recalculated on every accepted notification, including changes to the flag
          // alone.
          this.setEnabled();
        }
      }

      protected override void OnRun()
      {
        // Toggles the flag on the same AdIa instance the handler reads from.
        this.Ad.AdAuctionVisualizer.AdIa.ShowSelectedDeltaAbsorptionOnly =
          !this.Ad.AdAuctionVisualizer.AdIa.ShowSelectedDeltaAbsorptionOnly;
      }

      protected override void OnDispose()
      {
        // Only the AdIa subscription exists here. No chart event is used by this item.
        this.Ad.AdAuctionVisualizer.AdIa.PropertyChanged -= this.handlePropertyChanged;
      }
    }

#endregion


#region LevelII

#region LevelII_DisplayModeNormal

    /// <summary>
    /// First of three radio-style items over the integer AdProps.Av.LiiDisplayMode. This one
    /// selects Normal.
    /// </summary>
    internal class LevelII_DisplayModeNormal : AdAction
    {
      internal LevelII_DisplayModeNormal(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_DisplayModeNormal_Text;
        this.ToolTipText = AdResources.LevelII_DisplayModeNormal_ToolTipText;

        // Checked while LiiDisplayMode equals the Normal value.
        this.Checked = AdProps.Av.LiiDisplayMode == (int) AdSettings.LevelIIDisplayModes.Normal;

        AdEvents.AvEvent += this.handleAdAvEvent;
      }

      private void handleAdAvEvent(object sender, AdAvEventArgs e)
      {
        // The display-mode group listens for LiiDisplayChanged, not LiiSettingsChanged.
        if (e.State == AdAvEventArgsState.LiiDisplayChanged)
        {
          this.Checked = AdProps.Av.LiiDisplayMode == (int) AdSettings.LevelIIDisplayModes.Normal;
        }
      }

      protected override void OnRun()
      {
        // The check mark moves to this item only when LiiDisplayChanged is received.
        AdProps.Av.LiiDisplayMode = (int) AdSettings.LevelIIDisplayModes.Normal;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAdAvEvent;
      }
    }

#endregion

#region LevelII_DisplayModeAllTimeHighs

    /// <summary>
    /// Radio-style item that sets LiiDisplayMode to HighsOnly.
    /// </summary>
    internal class LevelII_DisplayModeAllTimeHighs : AdAction
    {
      internal LevelII_DisplayModeAllTimeHighs(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_DisplayModeAllTimeHighs_Text;
        this.ToolTipText = AdResources.LevelII_DisplayModeAllTimeHighs_ToolTipText;

        this.Checked = AdProps.Av.LiiDisplayMode == (int) AdSettings.LevelIIDisplayModes.HighsOnly;

        AdEvents.AvEvent += this.handleAdAvEvent;
      }

      private void handleAdAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiDisplayChanged)
        {
          this.Checked = AdProps.Av.LiiDisplayMode == (int) AdSettings.LevelIIDisplayModes.HighsOnly;
        }
      }

      protected override void OnRun()
      {
        AdProps.Av.LiiDisplayMode = (int) AdSettings.LevelIIDisplayModes.HighsOnly;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAdAvEvent;
      }
    }

#endregion

#region LevelII_DisplayModeLeftBehindAskBidDepth

    /// <summary>
    /// Radio-style item that sets LiiDisplayMode to AskBidDepth.
    /// </summary>
    internal class LevelII_DisplayModeLeftBehindAskBidDepth : AdAction
    {
      internal LevelII_DisplayModeLeftBehindAskBidDepth(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_DisplayModeLeftBehindAskBidDepth_Text;
        this.ToolTipText = AdResources.LevelII_DisplayModeLeftBehindAskBidDepth_ToolTipText;

        this.Checked = AdProps.Av.LiiDisplayMode == (int) AdSettings.LevelIIDisplayModes.AskBidDepth;

        AdEvents.AvEvent += this.handleAdAvEvent;
      }

      private void handleAdAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiDisplayChanged)
        {
          this.Checked = AdProps.Av.LiiDisplayMode == (int) AdSettings.LevelIIDisplayModes.AskBidDepth;
        }
      }

      protected override void OnRun()
      {
        AdProps.Av.LiiDisplayMode = (int) AdSettings.LevelIIDisplayModes.AskBidDepth;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAdAvEvent;
      }
    }

#endregion

#region LevelII_ResetAskBidData

    /// <summary>
    /// One-shot command with no check state and no subscriptions, so it has nothing to release on
    /// dispose.
    /// </summary>
    internal class LevelII_ResetAskBidData : AdAction
    {
      internal LevelII_ResetAskBidData(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_ResetAskBidData_Text;
        this.ToolTipText = AdResources.LevelII_ResetAskBidData_ToolTipText;
      }

      protected override void OnRun()
      {
        // Holds MarketDataTreeLock for the duration of the reset, so it cannot interleave with any
        // other code that takes the same lock around the ladder data.
        lock (this.Ad.AdMarketData.MarketDataTreeLock)
        {
          // Acts on the price ladder object held by AdMarketData at the time the command runs.
          this.Ad.AdMarketData.LiiPriceLadder.ResetAskBidData();
        }
      }
    }

#endregion

#region LevelII_ShowMaxVolumeTouches

    /// <summary>
    /// Toggle for showing max-volume touches, backed by AdProps.Av.ShowLiiMaxTouches.
    /// </summary>
    internal class LevelII_ShowMaxVolumeTouches : AdAction
    {
      internal LevelII_ShowMaxVolumeTouches(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_ShowMaxVolumeTouches_Text;
        this.ToolTipText = AdResources.LevelII_ShowMaxVolumeTouches_ToolTipText;

        this.Checked = AdProps.Av.ShowLiiMaxTouches;

        AdEvents.AvEvent += this.handleAvEvent;
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        // This item refreshes on LiiSettingsChanged, the same state the inside-touches group uses.
        if (e.State == AdAvEventArgsState.LiiSettingsChanged)
        {
          this.Checked = AdProps.Av.ShowLiiMaxTouches;
        }
      }

      protected override void OnRun()
      {
        // Flips the boolean. Every run inverts it again.
        AdProps.Av.ShowLiiMaxTouches = !AdProps.Av.ShowLiiMaxTouches;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
      }
    }

#endregion

#region LevelII_ResetMaxTouches

    /// <summary>
    /// One-shot command that resets the ladder's max volumes under the market-data lock. It keeps
    /// no state and subscribes to nothing.
    /// </summary>
    internal class LevelII_ResetTouches : AdAction
    {
      internal LevelII_ResetTouches(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_ResetMaxTouches_Text;
        this.ToolTipText = AdResources.LevelII_ResetMaxTouches_ToolTipText;
      }

      protected override void OnRun()
      {
        // Takes the same lock as the ask/bid reset, so two reset commands never run against the
        // ladder at the same time.
        lock (this.Ad.AdMarketData.MarketDataTreeLock)
        {
          this.Ad.AdMarketData.LiiPriceLadder.ResetMaxVolumes(true);
        }
      }
    }

#endregion

#region LevelII_ScaleTouches

    /// <summary>
    /// Toggle for touch scaling. LevelII_ScaleLooksTouches depends on this value for its Enabled
    /// state.
    /// </summary>
    internal class LevelII_ScaleTouches : AdAction
    {
      internal LevelII_ScaleTouches(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_ScaleTouches_Text;
        this.ToolTipText = AdResources.LevelII_ScaleTouches_ToolTipText;

        this.Checked = AdProps.Av.LiiScaleTouches;

        AdEvents.AvEvent += this.handleAvEvent;
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        // Refreshes on LiiDisplayChanged. Other states on the same event are ignored.
        if (e.State == AdAvEventArgsState.LiiDisplayChanged)
        {
          this.Checked = AdProps.Av.LiiScaleTouches;
        }
      }

      protected override void OnRun()
      {
        // Flips LiiScaleTouches. The dependent item re-reads it on its next LiiDisplayChanged.
        AdProps.Av.LiiScaleTouches = !AdProps.Av.LiiScaleTouches;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
      }
    }

#endregion

#region LevelII_ScaleLooksTouches

    /// <summary>
    /// Toggle for LiiScaleLooksTouches. It is usable only while LiiScaleTouches is on.
    /// </summary>
    internal class LevelII_ScaleLooksTouches : AdAction
    {
      internal LevelII_ScaleLooksTouches(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelII_ScaleLooksTouches_Text;
        this.ToolTipText = AdResources.LevelII_ScaleLooksTouches_ToolTipText;

        this.Checked = AdProps.Av.LiiScaleLooksTouches;
        // Enabled follows LiiScaleTouches. Turning scaling off disables this item but leaves its
        // own flag unchanged.
        this.Enabled = AdProps.Av.LiiScaleTouches;

        AdEvents.AvEvent += this.handleAvEvent;
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiDisplayChanged)
        {
          // Checked and Enabled are both re-read from one notification, so they cannot drift apart
          // when scaling is switched.
          this.Checked = AdProps.Av.LiiScaleLooksTouches;
          this.Enabled = AdProps.Av.LiiScaleTouches;
        }
      }

      protected override void OnRun()
      {
        // Flips only this item's flag, never LiiScaleTouches.
        AdProps.Av.LiiScaleLooksTouches = !AdProps.Av.LiiScaleLooksTouches;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
      }
    }

#endregion

#region LevelIIInsideTouches_HideInsideTouches

    /// <summary>
    /// First of five radio-style items over the integer AdProps.Av.LiiInsideTouchesMode. This one
    /// selects None, which hides inside touches.
    /// </summary>
    internal class LevelIIInsideTouches_HideInsideTouches : AdAction
    {
      internal LevelIIInsideTouches_HideInsideTouches(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelIIInsideTouches_HideInsideTouches_Text;
        this.ToolTipText = AdResources.LevelIIInsideTouches_HideInsideTouches_ToolTipText;

        // Checked only while the mode equals the None value.
        this.Checked = AdProps.Av.LiiInsideTouchesMode == (int) AdSettings.LiiInsideTouchesMode.None;
        // Like the delta-mode items, the inside-touches items are disabled while the chart shows
        // CVD.
        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        // Subscribes to two events: AvEvent for the mode and ChartEvent for Enabled. OnDispose
        // removes both.
        AdEvents.AvEvent += this.handleAvEvent;
        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        // The mode is re-read on LiiSettingsChanged.
        if (e.State == AdAvEventArgsState.LiiSettingsChanged)
        {
          this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                         (int) AdSettings.LiiInsideTouchesMode.None;
        }
      }

      protected override void OnRun()
      {
        AdProps.Av.LiiInsideTouchesMode = (int) AdSettings.LiiInsideTouchesMode.None;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

#endregion

#region LevelIIInsideTouches_MaxSinceLiftLower

    /// <summary>
    /// Radio-style item that sets LiiInsideTouchesMode to MaxSinceLiftLower.
    /// </summary>
    internal class LevelIIInsideTouches_MaxSinceLiftLower : AdAction
    {
      internal LevelIIInsideTouches_MaxSinceLiftLower(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelIIInsideTouches_MaxSinceLiftLower_Text;
        this.ToolTipText = AdResources.LevelIIInsideTouches_MaxSinceLiftLower_ToolTipText;

        this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                       (int) AdSettings.LiiInsideTouchesMode.MaxSinceLiftLower;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        AdEvents.AvEvent += this.handleAvEvent;
        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiSettingsChanged)
        {
          this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                         (int) AdSettings.LiiInsideTouchesMode.MaxSinceLiftLower;
        }
      }

      protected override void OnRun()
      {
        // Overwrites the shared mode. The item previously checked clears only when it receives
        // LiiSettingsChanged.
        AdProps.Av.LiiInsideTouchesMode = (int) AdSettings.LiiInsideTouchesMode.MaxSinceLiftLower;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

#endregion

#region LevelIIInsideTouches_AskBidInitialDepth

    /// <summary>
    /// Radio-style item that sets LiiInsideTouchesMode to AskBidInitialDepth.
    /// </summary>
    internal class LevelIIInsideTouches_AskBidInitialDepth : AdAction
    {
      internal LevelIIInsideTouches_AskBidInitialDepth(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelIIInsideTouches_AskBidInitialDepth_Text;
        this.ToolTipText = AdResources.LevelIIInsideTouches_AskBidInitialDepth_ToolTipText;

        this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                       (int) AdSettings.LiiInsideTouchesMode.AskBidInitialDepth;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        AdEvents.AvEvent += this.handleAvEvent;
        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiSettingsChanged)
        {
          this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                         (int) AdSettings.LiiInsideTouchesMode.AskBidInitialDepth;
        }
      }

      protected override void OnRun()
      {
        AdProps.Av.LiiInsideTouchesMode = (int) AdSettings.LiiInsideTouchesMode.AskBidInitialDepth;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

#endregion

#region LevelIIInsideTouches_AskBidFirstAcceptedDepth

    /// <summary>
    /// Radio-style item that sets LiiInsideTouchesMode to AskBidFirstAcceptedDepth.
    /// </summary>
    internal class LevelIIInsideTouches_AskBidFirstAcceptedDepth : AdAction
    {
      internal LevelIIInsideTouches_AskBidFirstAcceptedDepth(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelIIInsideTouches_AskBidFirstAcceptedDepth_Text;
        this.ToolTipText = AdResources.LevelIIInsideTouches_AskBidFirstAcceptedDepth_ToolTipText;

        this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                       (int) AdSettings.LiiInsideTouchesMode.AskBidFirstAcceptedDepth;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        AdEvents.AvEvent += this.handleAvEvent;
        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiSettingsChanged)
        {
          this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                         (int) AdSettings.LiiInsideTouchesMode.AskBidFirstAcceptedDepth;
        }
      }

      protected override void OnRun()
      {
        AdProps.Av.LiiInsideTouchesMode = (int) AdSettings.LiiInsideTouchesMode.AskBidFirstAcceptedDepth;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

#endregion

#region LevelIIInsideTouches_LeftBehindAskBidDepth

    /// <summary>
    /// Radio-style item that sets LiiInsideTouchesMode to LeftBehindAskBidDepth. It is separate
    /// from the AskBidDepth value used by the display-mode group.
    /// </summary>
    internal class LevelIIInsideTouches_LeftBehindAskBidDepth : AdAction
    {
      internal LevelIIInsideTouches_LeftBehindAskBidDepth(NinjaTrader.Indicator.AuctionDashboard ad)
        : base(ad)
      {
        this.Text = AdResources.LevelIIInsideTouches_LeftBehindAskBidDepth_Text;
        this.ToolTipText = AdResources.LevelIIInsideTouches_LeftBehindAskBidDepth_ToolTipText;

        this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                       (int) AdSettings.LiiInsideTouchesMode.LeftBehindAskBidDepth;

        this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;

        AdEvents.AvEvent += this.handleAvEvent;
        AdEvents.ChartEvent += this.handleChartEvent;
      }

      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged)
        {
          this.Enabled = AdProps.Chart.DisplayMode != (int) AdSettings.DisplayMode.ShowCvd;
        }
      }

      private void handleAvEvent(object sender, AdAvEventArgs e)
      {
        if (e.State == AdAvEventArgsState.LiiSettingsChanged)
        {
          this.Checked = AdProps.Av.LiiInsideTouchesMode ==
                         (int) AdSettings.LiiInsideTouchesMode.LeftBehindAskBidDepth;
        }
      }

      protected override void OnRun()
      {
        AdProps.Av.LiiInsideTouchesMode = (int) AdSettings.LiiInsideTouchesMode.LeftBehindAskBidDepth;
      }

      protected override void OnDispose()
      {
        AdEvents.AvEvent -= this.handleAvEvent;
        // Both subscriptions are removed, matching the pair added in the constructor.
        AdEvents.ChartEvent -= this.handleChartEvent;
      }
    }

#endregion

#endregion
  }
}
