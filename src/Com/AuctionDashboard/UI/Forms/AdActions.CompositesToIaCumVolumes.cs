/*
 * Menu and toolbar actions for the dashboard, each a small AdAction subclass that reflects one
 * setting on AdProps and changes it when run. Most constructors set Text and ToolTipText, take the
 * initial Checked or Enabled state from the current settings, and subscribe to an AdEvents event.
 * The handler re-reads the setting only for the event state that concerns it, OnRun writes the
 * setting, and OnDispose removes every handler the constructor added. Actions that open a window
 * instead override ConstructAdActionBoundForm to create it. Several actions share one setting and
 * together act as a set of options where only the matching one is checked.
 */
using System.Media;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using NinjaTrader.Gui.Chart;

namespace Com.AuctionDashboard.UI.Forms {
   internal partial class AdActions : AbstractAdUiComponent {
      #region Composites

      internal partial class Composites_DeleteAll : AdAction {
         /// <summary>
         /// Asks before deleting: plays the system question sound, then shows a Yes/No box owned by
         /// the chart form. DeleteAllUserComposites runs only when the answer is Yes, so any other
         /// result leaves the composites untouched.
         /// </summary>
         protected override void OnRun() {
            SystemSounds.Question.Play();
            if (MessageBox.Show(Ad.AdChartForm, AdResources.Composites_DeleteAll_DialogMessage, AdResources.Composites_DeleteAll_DialogCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
               Ad.AdComposites.DeleteAllUserComposites();
            }
         }
      }

      #endregion

      #region Deltas

      /// <summary>
      /// Opens the delta display settings window rather than changing a setting directly, so it
      /// keeps no Checked state and subscribes to no events.
      /// </summary>
      internal class Deltas_DisplaySettings : AdAction {
         internal Deltas_DisplaySettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Deltas_DisplaySettings_Text;
            ToolTipText = AdResources.Deltas_DisplaySettings_ToolTipText;
            SetAdActionBoundForm(false);
         }

         /// <summary>
         /// The showInvoker argument is not used here. Each call returns a new form bound to the
         /// same dashboard instance.
         /// </summary>
         protected override Form ConstructAdActionBoundForm(object showInvoker) {
            return new AdDeltasDisplayForm(Ad);
         }
      }

      /// <summary>
      /// Opens the strategy settings window. Deltas_StrategiesSettings below inherits from this
      /// class and reuses this method to build the same kind of form.
      /// </summary>
      internal class Settings_ShowMarkupAndAlertStrategiesSettings : AdAction {
         internal Settings_ShowMarkupAndAlertStrategiesSettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Settings_ShowMarkupAndAlertStrategiesSettings_Text;
            ToolTipText = AdResources.Settings_ShowMarkupAndAlertStrategiesSettings_ToolTipText;
            SetAdActionBoundForm(false);
         }

         /// <summary>
         /// The derived Deltas_StrategiesSettings casts this result to AdStrategySettingsForm. A
         /// different form type returned here would make that cast throw InvalidCastException.
         /// </summary>
         protected override Form ConstructAdActionBoundForm(object showInvoker) {
            return new AdStrategySettingsForm(Ad);
         }
      }

      /// <summary>
      /// Reuses the base class's form construction but replaces the text and tooltip, and sets
      /// IsShortcutKeysTarget to false where the base leaves it unchanged.
      /// </summary>
      internal class Deltas_StrategiesSettings : Settings_ShowMarkupAndAlertStrategiesSettings {
         internal Deltas_StrategiesSettings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Deltas_StrategiesSettings_Text;
            ToolTipText = AdResources.Deltas_StrategiesSettings_ToolTipText;
            IsShortcutKeysTarget = false;
            SetAdActionBoundForm(false);
         }

         /// <summary>
         /// Runs after the inherited ConstructAdActionBoundForm has created the form. It switches
         /// the window to the Deltas tab, so this entry opens the same window as its base class but
         /// on a different tab.
         /// </summary>
         protected override void OnAdActionBoundFormConstructed(Form form, object showInvoker) {
            var f = (AdStrategySettingsForm) form;
            f.SelectTab(AdStrategySettingsForm.TabId.Deltas);
         }
      }

      /// <summary>
      /// One half of a two-option choice over the single flag AdProps.Deltas.UseAuctionDeltas. This
      /// action is checked when the flag is false, and Deltas_UseAuctionDeltas is checked when it
      /// is true, so exactly one of the pair shows checked.
      /// </summary>
      internal class Deltas_UseAtPriceDeltas : AdAction {
         internal Deltas_UseAtPriceDeltas(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Deltas_UseAtPriceDeltas_Text;
            ToolTipText = AdResources.Deltas_UseAtPriceDeltas_ToolTipText;
            // The negation makes this entry checked exactly when auction deltas are off. For
            // example, a flag value of true leaves this unchecked and its partner checked.
            Checked = !AdProps.Deltas.UseAuctionDeltas;
            AdEvents.DeltasEvent += handleDeltasEvent;
         }

         /// <summary>
         /// Only the SettingsChanged state triggers a refresh, and the check mark is always re-read
         /// from AdProps rather than stored, so the two options cannot drift out of step.
         /// </summary>
         void handleDeltasEvent(object sender, AdDeltasEventArgs e) {
            if (e.State == AdDeltasEventArgsState.SettingsChanged) {
               Checked = !AdProps.Deltas.UseAuctionDeltas;
            }
         }

         /// <summary>
         /// Sets the flag instead of toggling it. Running the entry while it is already checked
         /// writes false again and does not turn the option off. The check mark changes only when
         /// the handler receives a SettingsChanged event.
         /// </summary>
         protected override void OnRun() {
            AdProps.Deltas.UseAuctionDeltas = false;
         }

         /// <summary>
         /// Removes the handler added in the constructor so that the shared AdEvents source no
         /// longer holds this action or updates it.
         /// </summary>
         protected override void OnDispose() {
            AdEvents.DeltasEvent -= handleDeltasEvent;
         }
      }

      /// <summary>
      /// The partner of Deltas_UseAtPriceDeltas over the same flag, without the negation. OnRun
      /// sets the flag to true, so running it while checked also leaves the state unchanged.
      /// </summary>
      internal class Deltas_UseAuctionDeltas : AdAction {
         internal Deltas_UseAuctionDeltas(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Deltas_UseAuctionDeltas_Text;
            ToolTipText = AdResources.Deltas_UseAuctionDeltas_ToolTipText;
            Checked = AdProps.Deltas.UseAuctionDeltas;
            AdEvents.DeltasEvent += handleDeltasEvent;
         }

         void handleDeltasEvent(object sender, AdDeltasEventArgs e) {
            if (e.State == AdDeltasEventArgsState.SettingsChanged) {
               Checked = AdProps.Deltas.UseAuctionDeltas;
            }
         }

         protected override void OnRun() {
            AdProps.Deltas.UseAuctionDeltas = true;
         }

         protected override void OnDispose() {
            AdEvents.DeltasEvent -= handleDeltasEvent;
         }
      }

      #endregion

      #region ExtendedLines

      /// <summary>
      /// One-shot command with no check mark and no event handlers. It is excluded from shortcut
      /// keys via IsShortcutKeysTarget.
      /// </summary>
      internal class ExtendedLines_RemoveAll : AdAction {
         internal ExtendedLines_RemoveAll(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.ExtendedLines_RemoveAll_Text;
            ToolTipText = AdResources.ExtendedLines_RemoveAll_ToolTipText;
            IsShortcutKeysTarget = false;
         }

         /// <summary>
         /// Delegates to the draw object manager. The method name restricts removal to extended
         /// lines that are not user lines.
         /// </summary>
         protected override void OnRun() {
            Ad.AdDrawObjectManager.RemoveAllNonUserExtendedLines();
         }
      }

      #endregion

      #region Filter

      /// <summary>
      /// A toggle, unlike the set-only delta pair. Each run flips FilterOn, and the check mark
      /// follows the new value when a SettingChanged event arrives.
      /// </summary>
      internal class Filter_OnOff : AdAction {
         internal Filter_OnOff(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Filter_OnOff_Text;
            ToolTipText = AdResources.Filter_OnOff_ToolTipText;
            Checked = AdProps.Filter.FilterOn;
            AdEvents.FilterEvent += handleFilterEvent;
         }

         void handleFilterEvent(object sender, AdFilterEventArgs e) {
            if (e.State == AdFilterEventArgsState.SettingChanged) {
               Checked = AdProps.Filter.FilterOn;
            }
         }

         /// <summary>
         /// Reads and negates the current value in one step. For example, running it with FilterOn
         /// true writes false.
         /// </summary>
         protected override void OnRun() {
            AdProps.Filter.FilterOn = !AdProps.Filter.FilterOn;
         }

         protected override void OnDispose() {
            AdEvents.FilterEvent -= handleFilterEvent;
         }
      }

      /// <summary>
      /// Same toggle as Filter_OnOff, but its label embeds the current filter size. Because it
      /// listens for two event states, both the check mark and the text stay current. It is
      /// excluded from shortcut keys.
      /// </summary>
      internal class Filter_OnOffVerbose : AdAction {
         internal Filter_OnOffVerbose(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            // Fills the resource format string with FilterSize, so the label changes whenever the
            // size does.
            Text = string.Format(AdResources.Filter_OnOff_Verbose_Text, Ad.AdProps.Filter.FilterSize);
            ToolTipText = AdResources.Filter_OnOff_ToolTipText;
            Checked = AdProps.Filter.FilterOn;
            IsShortcutKeysTarget = false;
            AdEvents.FilterEvent += handleFilterEvent;
         }

         /// <summary>
         /// SettingChanged refreshes only the check mark and SizeChanged only the label. Any other
         /// filter event state is ignored.
         /// </summary>
         void handleFilterEvent(object sender, AdFilterEventArgs e) {
            switch (e.State) {
               case AdFilterEventArgsState.SettingChanged:
                  Checked = AdProps.Filter.FilterOn;
                  break;
               case AdFilterEventArgsState.SizeChanged:
                  // Rebuilds the label with the same format as the constructor so the shown size
                  // matches the new value.
                  Text = string.Format(AdResources.Filter_OnOff_Verbose_Text, Ad.AdProps.Filter.FilterSize);
                  break;
            }
         }

         protected override void OnRun() {
            AdProps.Filter.FilterOn = !AdProps.Filter.FilterOn;
         }

         protected override void OnDispose() {
            AdEvents.FilterEvent -= handleFilterEvent;
         }
      }

      /// <summary>
      /// A toggle for LiiFilterOn. It shares FilterEvent with the other filter actions but reacts
      /// only to LiiFilterSettingsChanged, so changes to the main filter do not touch this check
      /// mark.
      /// </summary>
      internal class Filter_LiiFilterOnOff : AdAction {
         internal Filter_LiiFilterOnOff(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Filter_LiiFilterOnOff_Text;
            ToolTipText = AdResources.Filter_LiiFilterOnOff_ToolTipText;
            Checked = AdProps.Filter.LiiFilterOn;
            AdEvents.FilterEvent += handleFilterEvent;
         }

         void handleFilterEvent(object sender, AdFilterEventArgs e) {
            if (e.State == AdFilterEventArgsState.LiiFilterSettingsChanged) {
               Checked = AdProps.Filter.LiiFilterOn;
            }
         }

         protected override void OnRun() {
            AdProps.Filter.LiiFilterOn = !AdProps.Filter.LiiFilterOn;
         }

         protected override void OnDispose() {
            AdEvents.FilterEvent -= handleFilterEvent;
         }
      }

      /// <summary>
      /// Opens the filter settings window. Unlike the other window actions it sets no tooltip.
      /// </summary>
      internal class Filter_Settings : AdAction {
         internal Filter_Settings(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = string.Format(AdResources.Filter_Settings_Text);
            SetAdActionBoundForm(false);
         }

         protected override Form ConstructAdActionBoundForm(object showInvoker) {
            return new AdFilterSettingsForm(Ad);
         }
      }

      #endregion

      #region IaCumVolumes

      /// <summary>
      /// Shows or hides the cumulative volumes. Checked follows ShowIaCumVolumes, while Enabled
      /// depends on a separate chart setting, so the action listens to both AvEvent and ChartEvent.
      /// </summary>
      internal class IaCumVolumes_ShowCumVolumes : AdAction {
         internal IaCumVolumes_ShowCumVolumes(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.Ia_ShowCumVolumes_Text;
            ToolTipText = AdResources.Ia_ShowCumVolumes_ToolTipText;
            Checked = AdProps.Av.ShowIaCumVolumes;
            // The action is disabled while the chart display mode is Combined and enabled for any
            // other mode. Checked can still be true while it is disabled.
            Enabled = AdProps.Chart.DisplayMode != VerticalAuctionProfileDisplayMode.Combined;
            AdEvents.AvEvent += handleAvEvent;
            AdEvents.ChartEvent += handleChartEvent;
         }

         /// <summary>
         /// Re-evaluates the same Combined test whenever the display mode changes, keeping Enabled
         /// in step with the chart.
         /// </summary>
         void handleChartEvent(object sender, AdChartEventArgs e) {
            if (e.State == AdChartEventArgsState.DisplayModeChanged) {
               Enabled = AdProps.Chart.DisplayMode != VerticalAuctionProfileDisplayMode.Combined;
            }
         }

         /// <summary>
         /// Only DisplayChanged refreshes the check mark. The volume display options below listen
         /// for IaSettingsChanged instead.
         /// </summary>
         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.DisplayChanged) {
               Checked = AdProps.Av.ShowIaCumVolumes;
            }
         }

         protected override void OnRun() {
            AdProps.Av.ShowIaCumVolumes = !AdProps.Av.ShowIaCumVolumes;
         }

         /// <summary>
         /// Both subscriptions from the constructor are undone, one per event source.
         /// </summary>
         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
            AdEvents.ChartEvent -= handleChartEvent;
         }
      }

      /// <summary>
      /// The volume display options are chosen by the pair IaCumVolumesDisplay and
      /// IaCumVolumesUseTrueAuctionBalance. This entry is checked only for Volume with the flag
      /// false. For example, Volume with the flag true checks the TabVolume entry instead.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_MarketVolume : AdAction {
         internal IaCumVolumes_VolumeDisplay_MarketVolume(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_MarketVolume_Text;
            ToolTipText = AdResources.VolumeDisplay_MarketVolume_ToolTipText;
            // Both parts of the pair are compared. The Volume mode alone would not tell this entry
            // apart from TabVolume.
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Volume && !AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Volume && !AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            }
         }

         protected override void OnRun() {
            // The display mode and the flag are written together. Setting only the mode would
            // leave a true flag in place and show the TabVolume entry as checked.
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.Volume;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Mirror of the MarketVolume entry: Volume mode with the flag true. Running it sets both
      /// values, so the MarketVolume entry unchecks on the next IaSettingsChanged.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_TabVolume : AdAction {
         internal IaCumVolumes_VolumeDisplay_TabVolume(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_TabVolume_Text;
            ToolTipText = AdResources.VolumeDisplay_TabVolume_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Volume && AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Volume && AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.Volume;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = true;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Delta mode with the flag false. Delta with the flag true belongs to the TabDelta entry
      /// below.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_MarketDelta : AdAction {
         internal IaCumVolumes_VolumeDisplay_MarketDelta(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_MarketDelta_Text;
            ToolTipText = AdResources.VolumeDisplay_MarketDelta_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Delta && !AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Delta && !AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.Delta;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Delta mode with the flag true. For example, Display = Delta and flag = true leaves this
      /// entry as the only one in the group that is checked.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_TabDelta : AdAction {
         internal IaCumVolumes_VolumeDisplay_TabDelta(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_TabDelta_Text;
            ToolTipText = AdResources.VolumeDisplay_TabDelta_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Delta && AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Delta && AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.Delta;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = true;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// For this mode only IaCumVolumesDisplay decides Checked and the flag is not read. OnRun
      /// still clears the flag, so choosing this entry and then Volume mode elsewhere starts from
      /// the flag's false state.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_Absorption : AdAction {
         internal IaCumVolumes_VolumeDisplay_Absorption(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_Absorption_Text;
            ToolTipText = AdResources.VolumeDisplay_Absorption_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Absorption;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.Absorption;
            }
         }

         protected override void OnRun() {
            // The flag is reset so that a later switch back to Volume or Delta does not inherit a
            // true flag from an earlier Tab choice.
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.Absorption;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Same pattern as the Absorption entry: checked by display mode alone, and OnRun writes the
      /// mode and clears the flag.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_WeightedAverageTradeSize : AdAction {
         internal IaCumVolumes_VolumeDisplay_WeightedAverageTradeSize(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_WeightedAverageTradeSize_Text;
            ToolTipText = AdResources.VolumeDisplay_WeightedAverageTradeSize_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Checked only for the AverageTradeSize mode. OnRun also clears the flag, like the other
      /// entries that do not use it.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_AverageTradeSize : AdAction {
         internal IaCumVolumes_VolumeDisplay_AverageTradeSize(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_AverageTradeSize_Text;
            ToolTipText = AdResources.VolumeDisplay_AverageTradeSize_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.AverageTradeSize;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.AverageTradeSize;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.AverageTradeSize;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Checked only for the MaxTradeSize mode. Running it writes that mode and sets the flag to
      /// false.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_MaxTradeSize : AdAction {
         internal IaCumVolumes_VolumeDisplay_MaxTradeSize(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_MaxTradeSize_Text;
            ToolTipText = AdResources.VolumeDisplay_MaxTradeSize_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.MaxTradeSize;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.MaxTradeSize;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.MaxTradeSize;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Checked by the TrueAuctionDelta mode alone, and OnRun clears the flag. Unlike its
      /// neighbours, it sets no tooltip.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_TrueAuctionDelta : AdAction {
         internal IaCumVolumes_VolumeDisplay_TrueAuctionDelta(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_TrueAuctionDelta_Text;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.TrueAuctionDelta;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.TrueAuctionDelta;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.TrueAuctionDelta;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Checked only for the AbsorptionDelta mode. OnRun writes that mode and clears the flag,
      /// keeping the flag false for every entry that is not a Tab entry.
      /// </summary>
      internal class IaCumVolumes_VolumeDisplay_AbsorptionDelta : AdAction {
         internal IaCumVolumes_VolumeDisplay_AbsorptionDelta(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.VolumeDisplay_AbsorptionDelta_Text;
            ToolTipText = AdResources.VolumeDisplay_AbsorptionDelta_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.AbsorptionDelta;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesDisplay == AdSettings.VolumeDisplayMode.AbsorptionDelta;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesDisplay = AdSettings.VolumeDisplayMode.AbsorptionDelta;
            AdProps.Av.IaCumVolumesUseTrueAuctionBalance = false;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// The three profile style entries map to the integer values 0, 1 and 2 of
      /// IaCumVolumesProfileStyle. Each is checked when the style equals its own value, so at most
      /// one of them is checked.
      /// </summary>
      internal class IaCumVolumes_ProfileDisplay_Normal : AdAction {
         internal IaCumVolumes_ProfileDisplay_Normal(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.ProfileDisplay_Normal_Text;
            ToolTipText = AdResources.ProfileDisplay_Normal_ToolTipText;
            // A value outside 0–2 would leave all three style entries unchecked, because each
            // tests for equality with its own value only.
            Checked = AdProps.Av.IaCumVolumesProfileStyle == 0;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesProfileStyle == 0;
            }
         }

         /// <summary>
         /// Sets rather than toggles, like the other option groups. The check mark follows on the
         /// next IaSettingsChanged event.
         /// </summary>
         protected override void OnRun() {
            AdProps.Av.IaCumVolumesProfileStyle = 0;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// Style value 1. This is the only style entry whose Enabled state also depends on a chart
      /// setting, so it listens to ChartEvent as well.
      /// </summary>
      internal class IaCumVolumes_ProfileDisplay_HighVolumeOnTips : AdAction {
         internal IaCumVolumes_ProfileDisplay_HighVolumeOnTips(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.ProfileDisplay_HighVolumeOnTips_Text;
            ToolTipText = AdResources.ProfileDisplay_HighVolumeOnTips_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesProfileStyle == 1;
            // Enabled only while profile segments use buy and sell colours. The check mark still
            // follows the style value even when the entry is disabled.
            Enabled = AdProps.Chart.ProfileSegmentsUseBuySellColors;
            AdEvents.AvEvent += handleAvEvent;
            AdEvents.ChartEvent += handleChartEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesProfileStyle == 1;
            }
         }

         /// <summary>
         /// Only VolumeProfileSettingsChanged re-reads the colour setting. Other chart event
         /// states, such as display mode changes, leave Enabled as it is.
         /// </summary>
         void handleChartEvent(object sender, AdChartEventArgs e) {
            switch (e.State) {
               case AdChartEventArgsState.VolumeProfileSettingsChanged:
                  Enabled = AdProps.Chart.ProfileSegmentsUseBuySellColors;
                  break;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesProfileStyle = 1;
         }

         /// <summary>
         /// Unsubscribes from both AvEvent and ChartEvent, matching the two subscriptions in the
         /// constructor.
         /// </summary>
         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
            AdEvents.ChartEvent -= handleChartEvent;
         }
      }

      /// <summary>
      /// Style value 2. It uses the same equality check and set-on-run pattern as the Normal entry.
      /// </summary>
      internal class IaCumVolumes_ProfileDisplay_Centered : AdAction {
         internal IaCumVolumes_ProfileDisplay_Centered(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.ProfileDisplay_Centered_Text;
            ToolTipText = AdResources.ProfileDisplay_Centered_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesProfileStyle == 2;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesProfileStyle == 2;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesProfileStyle = 2;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// One of two bar display options over IaCumVolumesBarDisplayMode. This entry is checked when
      /// the mode is Text.
      /// </summary>
      internal class IaCumVolumes_BarDisplayMode_Text : AdAction {
         internal IaCumVolumes_BarDisplayMode_Text(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.BarDisplayMode_Text_Text;
            ToolTipText = AdResources.BarDisplayMode_Text_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesBarDisplayMode == AdSettings.BarDisplayMode.Text;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesBarDisplayMode == AdSettings.BarDisplayMode.Text;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesBarDisplayMode = AdSettings.BarDisplayMode.Text;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      /// <summary>
      /// The Profiles counterpart of the Text entry. Running it sets the mode to Profiles, and both
      /// entries refresh their check marks on IaSettingsChanged.
      /// </summary>
      internal class IaCumVolumes_BarDisplayMode_Profiles : AdAction {
         internal IaCumVolumes_BarDisplayMode_Profiles(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
            Text = AdResources.BarDisplayMode_Profiles_Text;
            ToolTipText = AdResources.BarDisplayMode_Profiles_ToolTipText;
            Checked = AdProps.Av.IaCumVolumesBarDisplayMode == AdSettings.BarDisplayMode.Profiles;
            AdEvents.AvEvent += handleAvEvent;
         }

         void handleAvEvent(object sender, AdAvEventArgs e) {
            if (e.State == AdAvEventArgsState.IaSettingsChanged) {
               Checked = AdProps.Av.IaCumVolumesBarDisplayMode == AdSettings.BarDisplayMode.Profiles;
            }
         }

         protected override void OnRun() {
            AdProps.Av.IaCumVolumesBarDisplayMode = AdSettings.BarDisplayMode.Profiles;
         }

         protected override void OnDispose() {
            AdEvents.AvEvent -= handleAvEvent;
         }
      }

      #endregion
   }
}
