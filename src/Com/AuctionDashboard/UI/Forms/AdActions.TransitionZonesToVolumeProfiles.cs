/*
 * Defines user-interface actions for the dashboard chart, each an AdAction subclass that sets its
 * Text, ToolTipText, Checked or Enabled state in its constructor and does its work in OnRun.
 * Toggle actions flip a boolean in AdProps, and radio-style actions assign one value of
 * TrueAuctionHistoryDisplay. Their Checked state is not set in OnRun; it is re-read from AdProps
 * when the matching AdEvents notification arrives. The transition-zone actions move a candidate
 * zone between AdPriceZones and the true-auction-delta strategy while holding MarketDataTreeLock.
 * The view actions save or remove property views through AdPropertyViews, and handlers added in a
 * constructor are removed in OnDispose.
 */
using System;
using NinjaTrader.Cbi;
using NinjaTrader.ConnectionPoint.NinjaScript;
using NinjaTrader.Indicator;

using System.Windows.Forms;

using Com.AuctionDashboard.Resources;
using Com.CalriNo.Util;

namespace Com.AuctionDashboard.UI.Forms {
    // can force UI thread for AdAction by setting EnforceUiThreadOnRun to true
    internal partial class AdActions : AbstractAdUiComponent {
        internal partial class TransitionZones_ShowCandidateZone : AdAction {
            /// <summary>
            /// Acts as a toggle: if a candidate zone is already shown it is cleared by passing
            /// null, otherwise a new one is projected from the strategy. A null projection both
            /// leaves the candidate empty and sets trueValueZoneNotDetermined, which drives the
            /// error dialog below.
            /// </summary>
            protected override void OnRun() {
                Com.AuctionDashboard.Strategies.AdTrueAuctionDeltaStrategy.ITransitionZone candidateTransitionZone;
                bool trueValueZoneNotDetermined = false;
                if (Ad.AdPriceZones.CandidateTransitionZone != null) {
                    candidateTransitionZone = null;
                } else {
                    // Projection reads strategy state, so it runs under MarketDataTreeLock, the
                    // same lock TransitionZones_RetainCandidateZone takes before touching the
                    // strategy.
                    lock (Ad.AdMarketData.MarketDataTreeLock) {
                        candidateTransitionZone = Ad.AdMarketData.AdTrueAuctionDeltaStrategy.ProjectNewCandidateTransitionZone();
                        trueValueZoneNotDetermined = candidateTransitionZone == null;
                    }
                }
                // Runs after the lock is released in both branches; in the clearing branch and in
                // the failed-projection branch the value passed is null.
                Ad.AdPriceZones.SetCandidateTransitionZone(candidateTransitionZone);
                // True only when a projection was attempted and returned null, so clearing an
                // existing candidate never shows the dialog.
                if (trueValueZoneNotDetermined) {
                    System.Media.SystemSounds.Beep.Play();
                    MessageBox.Show(Ad.AdChartForm, AdResources.TransitionZones_ShowCandidateZone_ErrorDialog_Message, AdResources.TransitionZones_ShowCandidateZone_ErrorDialog_Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Commits the displayed candidate zone into the strategy's transition zones. Its Enabled
        /// state tracks whether there is a candidate to commit, so it listens to both chart setting
        /// changes and AdPriceZones property changes.
        /// </summary>
        internal class TransitionZones_RetainCandidateZone : AdAction {
            internal TransitionZones_RetainCandidateZone(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                // Per the class comment above, forces OnRun onto the UI thread.
                EnforceUiThreadOnRun = true;
                Text = AdResources.TransitionZones_RetainCandidateZone_Text;
                ToolTipText = AdResources.TransitionZones_RetainCandidateZone_ToolTipText;
                // Computed once here from current settings; afterwards only the two handlers below
                // and OnRun refresh it.
                setEnabled();

                AdEvents.ChartEvent += handleChartEvent;
                Ad.AdPriceZones.PropertyChanged += handleAdPriceZones;
            }

            /// <summary>
            /// Removes both handlers added by the constructor, so the shared AdEvents and
            /// AdPriceZones stop holding delegates to this action.
            /// </summary>
            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
                Ad.AdPriceZones.PropertyChanged -= handleAdPriceZones;
            }

            private void setEnabled() {
                // Disabled when the x-axis is in time, when transition zones are hidden, or when
                // no candidate exists, for example right after this action has committed it.
                Enabled = AdProps.Chart.DisplayMode != AdChartDisplayMode.XAxis_In_Time && AdProps.Chart.ShowTransitionZones && Ad.AdPriceZones.CandidateTransitionZone != null;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.DisplayModeChanged || e.State == AdChartEventArgsState.PriceZonesSettingsChanged) {
                    setEnabled();
                }
            }

            private void handleAdPriceZones(object sender, AdPropertyChangedEventArgs e) {
                // Matches the property name as a string literal, so renaming the
                // CandidateTransitionZone property without changing this literal would stop
                // Enabled from updating.
                if ("CandidateTransitionZone".Equals(e.State)) {
                    setEnabled();
                }
            }

            protected override void OnRun() {
                if (Ad.AdPriceZones.CandidateTransitionZone != null) {
                    lock (Ad.AdMarketData.MarketDataTreeLock) {
                        // The candidate is cleared only if the strategy accepts it; when
                        // TryAddNewTransitionZone returns false the candidate stays in place and
                        // the action stays enabled.
                        if (Ad.AdMarketData.AdTrueAuctionDeltaStrategy.TryAddNewTransitionZone(Ad.AdPriceZones.CandidateTransitionZone)) {
                            Ad.AdPriceZones.SetCandidateTransitionZone(null);
                        }
                    }
                }
                // Refreshes Enabled whether or not the zone was accepted.
                setEnabled();
            }
        }

        /// <summary>
        /// Toggles TranzitionZonesBreakWhenCrossed. Unlike the retain action, Enabled depends only
        /// on display mode and zone visibility, not on whether any zone exists.
        /// </summary>
        internal class TransitionZones_BreakWhenCrossed : AdAction {
            internal TransitionZones_BreakWhenCrossed(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TransitionZones_BreakWhenCrossed_Text;
                ToolTipText = AdResources.TransitionZones_BreakWhenCrossed_ToolTipText;
                setEnabled();
                Checked = AdProps.Deltas.TranzitionZonesBreakWhenCrossed;

                AdEvents.ChartEvent += handleChartEvent;
                AdEvents.DeltasEvent += handleDeltasEvent;
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
                AdEvents.DeltasEvent -= handleDeltasEvent;
            }

            private void setEnabled() {
                Enabled = AdProps.Chart.DisplayMode != AdChartDisplayMode.XAxis_In_Time && AdProps.Chart.ShowTransitionZones;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.DisplayModeChanged || e.State == AdChartEventArgsState.PriceZonesSettingsChanged) {
                    setEnabled();
                }
            }

            private void handleDeltasEvent(object sender, AdDeltasEventArgs e) {
                if (e.State == AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged) {
                    // Checked is refreshed only here, on TrueAuctionDeltaSettingsChanged; OnRun
                    // changes the setting but never touches Checked.
                    Checked = AdProps.Deltas.TranzitionZonesBreakWhenCrossed;
                }
            }

            protected override void OnRun() {
                AdProps.Deltas.TranzitionZonesBreakWhenCrossed = !AdProps.Deltas.TranzitionZonesBreakWhenCrossed;
            }
        }

        /// <summary>
        /// Checked mirrors AdProps.Bars.ShowTrueAuctionHistory and is re-read on
        /// BarsSettingsChanged; OnRun only flips the setting.
        /// </summary>
        internal class TrueAuctionHistory_ShowTrueAuctionHistory : AdAction {
            internal TrueAuctionHistory_ShowTrueAuctionHistory(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TrueAuctionHistory_ShowTrueAuctionHistory_Text;
                ToolTipText = AdResources.TrueAuctionHistory_ShowTrueAuctionHistory_ToolTipText;
                Checked = AdProps.Bars.ShowTrueAuctionHistory;
                AdEvents.BarsEvent += handleBarsEvent;
            }

            private void handleBarsEvent(object sender, AdBarsEventArgs e) {
                if (e.State == AdBarsEventArgsState.BarsSettingsChanged) {
                    Checked = AdProps.Bars.ShowTrueAuctionHistory;
                }
            }

            protected override void OnRun() {
                AdProps.Bars.ShowTrueAuctionHistory = !AdProps.Bars.ShowTrueAuctionHistory;
            }

            protected override void OnDispose() {
                AdEvents.BarsEvent -= handleBarsEvent;
            }
        }

        /// <summary>
        /// Same pattern as the class above, for the ShowTrueAuctionHistoryWhenNarrow setting.
        /// </summary>
        internal class TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow : AdAction {
            internal TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow_Text;
                ToolTipText = AdResources.TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow_ToolTipText;
                Checked = AdProps.Bars.ShowTrueAuctionHistoryWhenNarrow;
                AdEvents.BarsEvent += handleBarsEvent;
            }

            private void handleBarsEvent(object sender, AdBarsEventArgs e) {
                if (e.State == AdBarsEventArgsState.BarsSettingsChanged) {
                    Checked = AdProps.Bars.ShowTrueAuctionHistoryWhenNarrow;
                }
            }

            protected override void OnRun() {
                AdProps.Bars.ShowTrueAuctionHistoryWhenNarrow = !AdProps.Bars.ShowTrueAuctionHistoryWhenNarrow;
            }

            protected override void OnDispose() {
                AdEvents.BarsEvent -= handleBarsEvent;
            }
        }

        /// <summary>
        /// One of four radio-style actions sharing TrueAuctionHistoryDisplay: each assigns its own
        /// enum value in OnRun and computes Checked by equality, so after one runs, the others
        /// uncheck through their own CompositesSettingsChanged handlers. Running the option already
        /// selected assigns the same value again.
        /// </summary>
        internal class TrueAuctionHistory_ShowComposite : AdAction {
            internal TrueAuctionHistory_ShowComposite(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TrueAuctionHistory_ShowComposite_Text;
                Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.Composite;
                AdEvents.StrategiesEvent += handleStrategiesEvent;
            }

            private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e) {
                // All four display actions listen for CompositesSettingsChanged rather than a
                // history-specific state.
                if (e.State == AdStrategiesEventArgsState.CompositesSettingsChanged) {
                    Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.Composite;
                }
            }

            protected override void OnRun() {
                AdProps.Strategies.TrueAuctionHistoryDisplay = AdTrueAuctionHistoryDisplay.Composite;
            }

            protected override void OnDispose() {
                AdEvents.StrategiesEvent -= handleStrategiesEvent;
            }
        }

        internal class TrueAuctionHistory_ShowUnsatisfiedDepth : AdAction {
            internal TrueAuctionHistory_ShowUnsatisfiedDepth(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TrueAuctionHistory_ShowUnsatisfiedDepth_Text;
                Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.UnsatisfiedDepth;
                AdEvents.StrategiesEvent += handleStrategiesEvent;
            }

            private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e) {
                if (e.State == AdStrategiesEventArgsState.CompositesSettingsChanged) {
                    Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.UnsatisfiedDepth;
                }
            }

            protected override void OnRun() {
                AdProps.Strategies.TrueAuctionHistoryDisplay = AdTrueAuctionHistoryDisplay.UnsatisfiedDepth;
            }

            protected override void OnDispose() {
                AdEvents.StrategiesEvent -= handleStrategiesEvent;
            }
        }

        internal class TrueAuctionHistory_ShowDeltaImbalances : AdAction {
            internal TrueAuctionHistory_ShowDeltaImbalances(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TrueAuctionHistory_ShowDeltaImbalances_Text;
                Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.DeltaImbalances;
                AdEvents.StrategiesEvent += handleStrategiesEvent;
            }

            private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e) {
                if (e.State == AdStrategiesEventArgsState.CompositesSettingsChanged) {
                    Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.DeltaImbalances;
                }
            }

            protected override void OnRun() {
                AdProps.Strategies.TrueAuctionHistoryDisplay = AdTrueAuctionHistoryDisplay.DeltaImbalances;
            }

            protected override void OnDispose() {
                AdEvents.StrategiesEvent -= handleStrategiesEvent;
            }
        }

        internal class TrueAuctionHistory_ShowUpdateFrequency : AdAction {
            internal TrueAuctionHistory_ShowUpdateFrequency(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.TrueAuctionHistory_ShowUpdateFrequency_Text;
                Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.UpdateFrequency;
                AdEvents.StrategiesEvent += handleStrategiesEvent;
            }

            private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e) {
                if (e.State == AdStrategiesEventArgsState.CompositesSettingsChanged) {
                    Checked = AdProps.Strategies.TrueAuctionHistoryDisplay == AdTrueAuctionHistoryDisplay.UpdateFrequency;
                }
            }

            protected override void OnRun() {
                AdProps.Strategies.TrueAuctionHistoryDisplay = AdTrueAuctionHistoryDisplay.UpdateFrequency;
            }

            protected override void OnDispose() {
                AdEvents.StrategiesEvent -= handleStrategiesEvent;
            }
        }

        /// <summary>
        /// Opens the user guide resource through AdProcessHelper, passing the dashboard instance
        /// along with the target.
        /// </summary>
        internal class Url_UserGuide : AdAction {
            internal Url_UserGuide(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.Url_UserGuide_Action_Text;
                ToolTipText = AdResources.Url_UserGuide_Action_ToolTipText;
            }

            protected override void OnRun() {
                AdPlatformHub.AdProcessHelper.Start(AdResources.Url_UserGuide, Ad);
            }
        }

        /// <summary>
        /// Same as Url_UserGuide, for the one-click chart trading reference.
        /// </summary>
        internal class Url_Reference_OneClickChartTrading : AdAction {
            internal Url_Reference_OneClickChartTrading(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.Url_Reference_OneClickChartTrading_Action_Text;
                ToolTipText = AdResources.Url_Reference_OneClickChartTrading_Action_ToolTipText;
            }

            protected override void OnRun() {
                AdPlatformHub.AdProcessHelper.Start(AdResources.Url_Reference_OneClickChartTrading, Ad);
            }
        }

        /// <summary>
        /// Has no OnRun of its own; it passes true to SetAdActionBoundForm and supplies the form
        /// through ConstructAdActionBoundForm.
        /// </summary>
        internal class Views_SaveView : AdAction {
            internal Views_SaveView(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.Views_SaveView_Text;
                ToolTipText = AdResources.Views_SaveView_ToolTipText;
                SetAdActionBoundForm(true);
            }

            /// <summary>
            /// Builds a new AdSaveViewForm for the dashboard on every call; showInvoker is not
            /// used.
            /// </summary>
            protected override Form ConstructAdActionBoundForm(object showInvoker) {
                return new AdSaveViewForm(Ad);
            }
        }

        /// <summary>
        /// Lets the user pick one non-default view and remove it after a Yes/No confirmation.
        /// Default views are excluded from both the enabled check and the choice list, so they
        /// can't be deleted here.
        /// </summary>
        internal class Views_DeleteView : AdAction {
            internal Views_DeleteView(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.Views_DeleteView_Text;
                ToolTipText = AdResources.Views_DeleteView_ToolTipText;
                setEnabled();
                // Forces OnRun onto the UI thread, where its modal dialogs are shown.
                EnforceUiThreadOnRun = true;
                Ad.AdPropertyViews.PropertyChanged += handlePropertyViewsChanged;
            }

            private void setEnabled() {
                // FindIndex returns -1 when no view matches, so the action is enabled only while
                // at least one non-default view exists.
                Enabled = Array.FindIndex(Ad.AdPropertyViews.PropertyViews, v => !v.IsDefault) >= 0;
            }

            private void handlePropertyViewsChanged(object sender, AdPropertyChangedEventArgs e) {
                if ("PropertyViews".Equals(e.State)) {
                    setEnabled();
                }
            }

            protected override void OnRun() {
                // Re-filters at run time because the list may have changed since Enabled was last
                // computed.
                AdPropertyView[] propertyViews = Array.FindAll(Ad.AdPropertyViews.PropertyViews, v => !v.IsDefault);
                if (propertyViews.Length == 0) {
                    setEnabled(); // pickup note transition from multiple to zero properties ..
                    return;
                }
                // propertyViewNames is filled in the same order as propertyViews, so the index
                // returned by the dialog maps straight back to a name.
                string[] propertyViewNames = new string[propertyViews.Length];
                int i = 0;
                foreach (AdPropertyView adPropertyView in propertyViews) {
                    propertyViewNames[i++] = adPropertyView.Name;
                }

                // Starts at -1 so no entry is preselected; the check below skips deletion while it
                // is still negative.
                int selectedIndex = -1;
                if (DialogBoxes.ShowComboBoxInputDialog(Ad.AdChartForm, AdResources.Icon_AdSettings, AdResources.Views_DeleteView_Dialog_Caption, AdResources.Views_DeleteView_Dialog_LabelText, propertyViewNames, ref selectedIndex, AdResources.Button_OK_Text, AdResources.Button_Cancel_Text) == DialogResult.OK) {
                    if (selectedIndex >= 0) {
                        System.Media.SystemSounds.Exclamation.Play();
                        // Answering No returns before any removal; the removal itself is by name,
                        // not by index.
                        if (MessageBox.Show(Ad.AdChartForm, String.Format(AdResources.Views_DeleteView_WarningDialog_Text, propertyViewNames[selectedIndex]), AdResources.Views_DeleteView_WarningDialog_Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No) {
                            return;
                        }
                        Ad.AdPropertyViews.RemovePropertyView(propertyViewNames[selectedIndex]);
                    }
                }
            }

            protected override void OnDispose() {
                Ad.AdPropertyViews.PropertyChanged -= handlePropertyViewsChanged;
            }
        }

        /// <summary>
        /// Removes every user view after one Yes/No confirmation, with the same enabled rule and
        /// UI-thread setting as Views_DeleteView.
        /// </summary>
        internal class Views_DeleteAllViews : AdAction {
            internal Views_DeleteAllViews(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.Views_DeleteAllViews_Text;
                setEnabled();
                EnforceUiThreadOnRun = true;
                Ad.AdPropertyViews.PropertyChanged += handlePropertyViewsChanged;
            }

            private void setEnabled() {
                Enabled = Array.FindIndex(Ad.AdPropertyViews.PropertyViews, v => !v.IsDefault) >= 0;
            }

            private void handlePropertyViewsChanged(object sender, AdPropertyChangedEventArgs e) {
                if ("PropertyViews".Equals(e.State)) {
                    setEnabled();
                }
            }

            protected override void OnRun() {
                if (Array.FindIndex(Ad.AdPropertyViews.PropertyViews, v => !v.IsDefault) < 0) {
                    setEnabled(); // pickup note transition from multiple to zero properties ..
                    return;
                }
                System.Media.SystemSounds.Exclamation.Play();
                if (MessageBox.Show(Ad.AdChartForm, AdResources.Views_DeleteAllViews_Dialog_Text, AdResources.Views_DeleteAllViews_Dialog_Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No) {
                    return;
                }
                Ad.AdPropertyViews.RemoveAllUserPropertyViews();
            }

            protected override void OnDispose() {
                Ad.AdPropertyViews.PropertyChanged -= handlePropertyViewsChanged;
            }
        }

        /// <summary>
        /// The three volume-profile toggles share one pattern: OnRun flips a chart boolean in
        /// AdProps and Checked is re-read on VolumeProfileSettingsChanged.
        /// </summary>
        internal class VolumeProfiles_UseBuySellColors : AdAction {
            internal VolumeProfiles_UseBuySellColors(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.VolumeProfiles_UseBuySellColors;
                Checked = AdProps.Chart.ProfileSegmentsUseBuySellColors;
                AdEvents.ChartEvent += handleChartEvent;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.VolumeProfileSettingsChanged) {
                    Checked = AdProps.Chart.ProfileSegmentsUseBuySellColors;
                }
            }

            protected override void OnRun() {
                AdProps.Chart.ProfileSegmentsUseBuySellColors = !AdProps.Chart.ProfileSegmentsUseBuySellColors;
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }

        internal class VolumeProfiles_DrawBarProfilesHollow : AdAction {
            internal VolumeProfiles_DrawBarProfilesHollow(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.VolumeProfiles_DrawBarProfilesHollow_Text;
                Checked = AdProps.Chart.DrawBarProfilesHollow;
                AdEvents.ChartEvent += handleChartEvent;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.VolumeProfileSettingsChanged) {
                    Checked = AdProps.Chart.DrawBarProfilesHollow;
                }
            }

            protected override void OnRun() {
                AdProps.Chart.DrawBarProfilesHollow = !AdProps.Chart.DrawBarProfilesHollow;
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }

        internal class VolumeProfiles_DrawBackgroundProfilesHollow : AdAction {
            internal VolumeProfiles_DrawBackgroundProfilesHollow(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {
                Text = AdResources.VolumeProfiles_DrawBackgroundProfilesHollow_Text;
                Checked = AdProps.Chart.DrawBackgroundProfilesHollow;
                AdEvents.ChartEvent += handleChartEvent;
            }

            private void handleChartEvent(object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.VolumeProfileSettingsChanged) {
                    Checked = AdProps.Chart.DrawBackgroundProfilesHollow;
                }
            }

            protected override void OnRun() {
                AdProps.Chart.DrawBackgroundProfilesHollow = !AdProps.Chart.DrawBackgroundProfilesHollow;
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }
    }
}
