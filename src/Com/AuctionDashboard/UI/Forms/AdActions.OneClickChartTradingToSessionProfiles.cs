/*
 * Menu and shortcut actions for one-click chart trading, price markers and session profiles, each
 * an AdAction nested in AdActions. Most follow one pattern. The constructor sets Text, ToolTipText
 * and the Enabled or Checked state from AdProps or the Ad object, and subscribes to an AdEvents or
 * PropertyChanged event to keep that state current. OnRun writes a setting or opens a dialog, and
 * OnDispose removes the same handlers. Form-backed actions have no OnRun and return a new form
 * from ConstructAdActionBoundForm; the price-marker pair passes edit or add requests into that
 * build through fields set just before Run. Actions that form a choice, such as profile selection
 * or volume display, compare a shared setting with their own value and show checked only while the
 * two match.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Media;

    using Com.AuctionDashboard.Resources;

    /// <summary>   A manager for ad actions. </summary>
    internal partial class AdActions : AbstractAdUiComponent {
        // ReSharper disable InconsistentNaming

        // -------------  <oneclickchart_trading> --------------------
        internal class OneClickChartTrading_IsUserOneClickChartTradingEnabled : AdAction {
            /// <summary>
            /// Toggles the user's one-click chart trading preference. Its Checked mark follows the
            /// trading object's Enabled flag, while its Enabled state and tooltip follow whether
            /// trading is currently possible.
            /// </summary>
            internal OneClickChartTrading_IsUserOneClickChartTradingEnabled(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.OneClickChartTrading_IsUserOneClickChartTradingEnabled_Text;

                // Initial state is read once here; afterwards the two subscriptions below keep it
                // current, and OnDispose detaches both.
                setProperties();

                AdEvents.OneClickChartTradingEvent += handleOneClickChartTradingEvent;
                Ad.AdOneClickChartTrading.PropertyChanged += handleAdOneClickChartTradingPropertyChanged;
                EnforceUiThreadOnRun = true;
            }

            /// <summary>
            /// When trading is possible, the action is enabled with the fixed tooltip; otherwise it
            /// is disabled and the tooltip carries the status message text. Checked is set in both
            /// branches from Enabled, independently of IsOneClickChartTradingEnabled.
            /// </summary>
            private void setProperties() {
                if (Ad.AdOneClickChartTrading.IsOneClickChartTradingEnabled) {
                    ToolTipText = AdResources.OneClickChartTrading_IsUserOneClickChartTradingEnabled_ToolTipText;
                    Enabled = true;
                } else {
                    ToolTipText = Ad.AdOneClickChartTrading.GetOneClickChartTradingStatusMessage();
                    Enabled = false;
                }

                Checked = Ad.AdOneClickChartTrading.Enabled;
            }

            /// <summary>
            /// Only the enabled-status change of the shared one-click event refreshes the state;
            /// every other state is ignored.
            /// </summary>
            private void handleOneClickChartTradingEvent(Object sender, AdOneClickChartTradingEventArgs e) {
                if (e.State == AdOneClickChartTradingEventArgsState.EnabledStatusChanged) {
                    setProperties();
                }
            }

            /// <summary>
            /// Property names are compared as strings, so renaming either property on the trading
            /// object would stop this refresh without a compile error.
            /// </summary>
            private void handleAdOneClickChartTradingPropertyChanged(Object sender, AdPropertyChangedEventArgs e) {
                if ((e.State == "IsOneClickChartTradingEnabled") || (e.State == "Enabled")) {
                    setProperties();
                }
            }

            /// <summary>
            /// There are two paths. Until the disclaimer is read, the run only shows the disclaimer
            /// form and never toggles the preference itself. After that, it flips the preference
            /// and, when the flip turned it on but trading still cannot run, explains why in a
            /// message box.
            /// </summary>
            protected override void OnRun() {
                if (!AdOneClickChartTrading.IsDisclaimerRead) {
                    AdOneClickChartTradingDisclaimerForm form = new AdOneClickChartTradingDisclaimerForm(Ad);
                    AdFormHelper.CenterFormToChart(form, Ad);

                    // The follow-up check is armed only if the preference was off when the form
                    // opened; if it was already on, nothing extra is shown when the form closes.
                    if (!AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled) {
                        // The variable is declared as null first so the lambda can refer to itself
                        // and unsubscribe on its first call, which makes it a one-shot handler.
                        EventHandler disposedHandler = null;
                        disposedHandler = (sender, e) => {
                            form.Disposed -= disposedHandler;

                            // This runs when the disclaimer form is disposed: if the preference
                            // became on meanwhile but trading is still not enabled, the status
                            // dialog is shown.
                            if (AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled && !Ad.AdOneClickChartTrading.IsOneClickChartTradingEnabled) {
                                showOneClickChartTradingStatusMessageDialog();
                            }
                        };

                        form.Disposed += disposedHandler;
                    }

                    // The show is modeless and owned by the chart form, so the method returns at
                    // once and the Disposed handler does the follow-up.
                    form.Show(Ad.AdChartForm);
                    return;
                }

                // Example: the preference is false and trading is not enabled, so the preference
                // is set to true and the status dialog appears. If the preference is true, it is
                // set to false and no dialog appears.
                bool userWasEnabled = AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled;
                AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled = !userWasEnabled;

                if (!userWasEnabled && !Ad.AdOneClickChartTrading.IsOneClickChartTradingEnabled) {
                    showOneClickChartTradingStatusMessageDialog();
                }
            }

            /// <summary>
            /// Plays the exclamation sound, then shows a modal OK box owned by the chart form,
            /// holding the current status message.
            /// </summary>
            private void showOneClickChartTradingStatusMessageDialog() {
                SystemSounds.Exclamation.Play();
                MessageBox.Show(Ad.AdChartForm, Ad.AdOneClickChartTrading.GetOneClickChartTradingStatusMessage(), AdResources.OneClickChartTrading_EnabledStatus_Dialog_Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            /// <summary>
            /// Detaches exactly the two handlers attached in the constructor.
            /// </summary>
            protected override void OnDispose() {
                AdEvents.OneClickChartTradingEvent -= handleOneClickChartTradingEvent;
                Ad.AdOneClickChartTrading.PropertyChanged -= handleAdOneClickChartTradingPropertyChanged;
            }
        }

        /// <summary>
        /// Has no OnRun; its form comes from ConstructAdActionBoundForm, which returns a new
        /// one-click settings form on each call.
        /// </summary>
        internal class OneClickChartTrading_Settings : AdAction {
            internal OneClickChartTrading_Settings(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.OneClickChartTrading_Settings_Text;
                SetAdActionBoundForm(false);
            }

            protected override Form ConstructAdActionBoundForm(Object showInvoker) {
                return new AdOneClickChartTradingSettingsForm(Ad);
            }
        }

        // -------------  <price_markers> --------------------
        internal class PriceMarkers_UserMarker : AdAction {
            /// <summary>
            /// Opens the user price-marker form in one of three modes: edit an existing marker, add
            /// one at a given price, or add one with no price set. Enabled follows the
            /// ShowPriceMarkers chart setting.
            /// </summary>
            internal PriceMarkers_UserMarker(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.PriceMarkers_UserMarker_Text;
                ToolTipText = AdResources.PriceMarkers_UserMarker_ToolTipText;
                Enabled = AdProps.Chart.ShowPriceMarkers;
                SetAdActionBoundForm(false);

                AdEvents.ChartEvent += handleChartEvent;
            }

            /// <summary>
            /// Only price-marker setting changes re-read ShowPriceMarkers, so the action stays
            /// disabled while markers are hidden.
            /// </summary>
            private void handleChartEvent(Object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged) {
                    Enabled = AdProps.Chart.ShowPriceMarkers;
                }
            }

            /// <summary>
            /// An edit takes priority over an add. A newMarkerPrice of -1 means no price; any value
            /// of zero or more counts as a requested price. Example: ShowAddDialog(2101.5) leaves
            /// editPriceMarker null and the price at 2101.5, so a new form is built and
            /// SetPrice(2101.5) is called on it.
            /// </summary>
            protected override Form ConstructAdActionBoundForm(Object showInvoker) {
                AdUserMarkerForm adUserMarkerForm;

                if (editPriceMarker != null) {
                    adUserMarkerForm = new AdUserMarkerForm(Ad, editPriceMarker, true);
                } else if (newMarkerPrice >= 0) {
                    adUserMarkerForm = new AdUserMarkerForm(Ad);
                    adUserMarkerForm.SetPrice(newMarkerPrice);
                } else {
                    adUserMarkerForm = new AdUserMarkerForm(Ad);
                }

                // Both request fields are reset after every build, so a later run from a menu or
                // shortcut opens a plain add form instead of reusing the last request.
                editPriceMarker = null;
                newMarkerPrice = -1d;

                return adUserMarkerForm;
            }

            /// <summary>
            /// Pending marker to edit; ShowEditDialog sets it, and the next form build consumes and
            /// clears it.
            /// </summary>
            private AdPriceMarker editPriceMarker;

            /// <summary>
            /// Does nothing while disabled. Otherwise it stores the marker, clears any pending
            /// price so the edit wins, and runs the action to build and show the form.
            /// </summary>
            internal void ShowEditDialog(AdPriceMarker editPricemarker) {
                if (!Enabled) return;

                this.editPriceMarker = editPricemarker;
                this.newMarkerPrice = -1d;
                Run();
            }

            /// <summary>
            /// Pending price for a new marker; -1 is the no-price value rejected by the &gt;= 0
            /// test in the build.
            /// </summary>
            private double newMarkerPrice = -1;

            /// <summary>
            /// A negative markerPrice falls through to the plain add form, since the build only
            /// uses prices of zero or more.
            /// </summary>
            internal void ShowAddDialog(double markerPrice) {
                if (!Enabled) return;

                this.editPriceMarker = null;
                this.newMarkerPrice = markerPrice;
                Run();
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }

        /// <summary>
        /// Edit variant driven by SetEditMarker. It opens the edit form only when the invoker
        /// passed to ConstructAdActionBoundForm is the same object given to SetEditMarker;
        /// otherwise it falls back to the base add or edit logic. IsShortcutKeysTarget is false for
        /// it.
        /// </summary>
        internal class PriceMarkers_EditMarker : AdActions.PriceMarkers_UserMarker {
            internal PriceMarkers_EditMarker(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.PriceMarkers_EditMarker_Text;
                IsShortcutKeysTarget = false;
            }

            /// <summary>
            /// The invoker match uses reference equality on object, so the caller must pass the
            /// very instance it gave SetEditMarker. Example: SetEditMarker(m, item) followed by a
            /// build with item yields an edit form for m; a build with another object or null goes
            /// to the base build.
            /// </summary>
            protected override Form ConstructAdActionBoundForm(Object showInvoker) {
                try {
                    if ((this.showInvoker != null) && (this.showInvoker == showInvoker) && (editPriceMarker != null)) {
                        AdUserMarkerForm adUserMarkerForm = new AdUserMarkerForm(Ad, editPriceMarker, true);
                        return adUserMarkerForm;
                    }

                    return base.ConstructAdActionBoundForm(showInvoker);
                } finally {
                    editPriceMarker = null;
                    showInvoker = null;
                }
            }

            /// <summary>
            /// This field is separate from the base class's private field of the same name;
            /// ShowEditDialog on the base fills that other field, not this one.
            /// </summary>
            private AdPriceMarker editPriceMarker;
            private Object showInvoker;

            /// <summary>
            /// Only stores state. Unlike ShowEditDialog it does not call Run, so the show must come
            /// from elsewhere, passing the same invoker.
            /// </summary>
            internal void SetEditMarker(AdPriceMarker editPriceMarker, Object showInvoker) {
                if (!Enabled) return;

                this.editPriceMarker = editPriceMarker;
                this.showInvoker = showInvoker;
            }
        }

        /// <summary>
        /// Deletes every price marker after an OK/Cancel confirmation; Enabled follows
        /// ShowPriceMarkers.
        /// </summary>
        internal class PriceMarkers_DeleteAllMarkers : AdAction {
            internal PriceMarkers_DeleteAllMarkers(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.PriceMarkers_DeleteAllMarkers_Text;
                ToolTipText = AdResources.PriceMarkers_DeleteAllMarkers_ToolTipText;
                Enabled = AdProps.Chart.ShowPriceMarkers;
                EnforceUiThreadOnRun = true;

                AdEvents.ChartEvent += handleChartEvent;
            }

            private void handleChartEvent(Object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged) {
                    Enabled = AdProps.Chart.ShowPriceMarkers;
                }
            }

            /// <summary>
            /// Cancel or closing the box leaves the markers untouched. On OK the markers are
            /// removed and the chart's RefreshNowAsync is called so the plot is redrawn.
            /// </summary>
            protected override void OnRun() {
                SystemSounds.Exclamation.Play();
                DialogResult result = MessageBox.Show(Ad.AdChartForm, AdResources.PriceMarkers_DeleteAllMarkers_WarningDialog_Text, AdResources.PriceMarkers_DeleteAllMarkers_WarningDialog_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                if (result == DialogResult.OK) {
                    Ad.AdPriceMarkers.RemoveAllMarkers();
                    Ad.AdChart.RefreshNowAsync();
                }
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }

        /// <summary>
        /// Same confirm-then-remove flow as deleting all markers, but it removes only stale
        /// automatic markers through RemoveAllStaleAutoMarkers.
        /// </summary>
        internal class PriceMarkers_DeleteAllStaleAutoMarkers : AdAction {
            internal PriceMarkers_DeleteAllStaleAutoMarkers(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.PriceMarkers_DeleteAllStaleAutoMarkers_Text;
                ToolTipText = AdResources.PriceMarkers_DeleteAllStaleAutoMarkers_ToolTipText;
                Enabled = AdProps.Chart.ShowPriceMarkers;
                EnforceUiThreadOnRun = true;

                AdEvents.ChartEvent += handleChartEvent;
            }

            private void handleChartEvent(Object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged) {
                    Enabled = AdProps.Chart.ShowPriceMarkers;
                }
            }

            protected override void OnRun() {
                SystemSounds.Exclamation.Play();
                DialogResult result = MessageBox.Show(Ad.AdChartForm, AdResources.PriceMarkers_DeleteAllStaleAutoMarkers_WarningDialog_Text, AdResources.PriceMarkers_DeleteAllStaleAutoMarkers_WarningDialog_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                if (result == DialogResult.OK) {
                    Ad.AdPriceMarkers.RemoveAllStaleAutoMarkers();
                    Ad.AdChart.RefreshNowAsync();
                }
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }

        /// <summary>
        /// Toggle for price-marker chart text: Checked mirrors ShowPriceMarkerChartText and Enabled
        /// mirrors ShowPriceMarkers.
        /// </summary>
        internal class PriceMarkers_ShowChartText : AdAction {
            internal PriceMarkers_ShowChartText(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.PriceMarkers_ShowChartText_Text;
                Enabled = AdProps.Chart.ShowPriceMarkers;
                Checked = AdProps.Chart.ShowPriceMarkerChartText;
                AdEvents.ChartEvent += handleChartEvent;
            }

            /// <summary>
            /// Both flags are re-read only on price-marker setting changes, but RequestUiRefresh is
            /// called for every chart event this handler receives.
            /// </summary>
            private void handleChartEvent(Object sender, AdChartEventArgs e) {
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged) {
                    Enabled = AdProps.Chart.ShowPriceMarkers;
                    Checked = AdProps.Chart.ShowPriceMarkerChartText;
                }

                e.RequestUiRefresh();
            }

            /// <summary>
            /// Writes the inverted setting; Checked is not changed here and is updated only in the
            /// constructor and the handler above.
            /// </summary>
            protected override void OnRun() {
                AdProps.Chart.ShowPriceMarkerChartText = !AdProps.Chart.ShowPriceMarkerChartText;
            }

            protected override void OnDispose() {
                AdEvents.ChartEvent -= handleChartEvent;
            }
        }

        /// <summary>
        /// Opens the automatic price-marker selection form, building a new one on each call.
        /// </summary>
        internal class PriceMarkers_ChooseAutoMarkers : AdAction {
            internal PriceMarkers_ChooseAutoMarkers(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.PriceMarkers_ChooseAutoMarkers_Text;
                SetAdActionBoundForm(false);
            }

            protected override Form ConstructAdActionBoundForm(Object showInvoker) {
                return new AdAutoPriceMarkersForm(Ad);
            }
        }

        // -------------  <session_profiles> --------------------
        internal class SessionProfiles_Hide : AdAction {
            /// <summary>
            /// Toggles AdProps.SessionProfiles.Hide; Checked is re-read only on HideChanged events.
            /// </summary>
            internal SessionProfiles_Hide(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.SessionProfiles_Hide_Text;
                Checked = AdProps.SessionProfiles.Hide;

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.HideChanged) {
                    Checked = AdProps.SessionProfiles.Hide;
                }
            }

            /// <summary>
            /// Flips the setting; the Checked mark is refreshed in the handler above, not here.
            /// </summary>
            protected override void OnRun() {
                AdProps.SessionProfiles.Hide = !AdProps.SessionProfiles.Hide;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// Treats DisplayStyle 0 as checked and any other value as unchecked.
        /// </summary>
        internal class SessionProfiles_ToggleDisplayStyle : AdAction {
            internal SessionProfiles_ToggleDisplayStyle(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.SessionProfiles_ToggleDisplayStyle_Text;
                ToolTipText = AdResources.SessionProfiles_ToggleDisplayStyle_ToolTipText;
                Checked = (AdProps.SessionProfiles.DisplayStyle == 0);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.DisplayStyleChanged) {
                    Checked = (AdProps.SessionProfiles.DisplayStyle == 0);
                }
            }

            protected override void OnRun() {
                // Example: 0 becomes 1 and 1 becomes 0; any other value, such as 2, becomes 0,
                // because only 0 maps to 1.
                AdProps.SessionProfiles.DisplayStyle = (AdProps.SessionProfiles.DisplayStyle == 0) ? 1 : 0;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// One of the profile-selection choices: running it stores SHOW_CURRENT_SESSION, and
        /// Checked is true only while ProfileSelection holds that value. Running it when already
        /// selected writes the same value again, since it sets rather than toggles.
        /// </summary>
        internal class SessionProfiles_ShowCurrentSession : AdAction {
            internal SessionProfiles_ShowCurrentSession(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.SessionProfiles_ShowCurrentSession_Text;
                Checked = (AdProps.SessionProfiles.ProfileSelection == (int)PROFILE_SELECTION.SHOW_CURRENT_SESSION);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.ProfileSelectionChanged) {
                    Checked = (AdProps.SessionProfiles.ProfileSelection == (int)PROFILE_SELECTION.SHOW_CURRENT_SESSION);
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.ProfileSelection = (int)PROFILE_SELECTION.SHOW_CURRENT_SESSION;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// Profile-selection choice whose label embeds how many prior sessions would actually be
        /// shown, so it listens to three sources that can change that number.
        /// </summary>
        internal class SessionProfiles_ShowCurrentAndPriorSessions : AdAction {
            internal SessionProfiles_ShowCurrentAndPriorSessions(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                setText();
                ToolTipText = AdResources.SessionProfiles_ShowCurrentAndPriorSessions_ToolTipText;
                Checked = (AdProps.SessionProfiles.ProfileSelection == (int)PROFILE_SELECTION.SHOW_CURRENT_AND_PRIOR_SESSIONS);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
                AdEvents.MarketDataEvent += handleMarketDataEvent;
                Ad.AdMarketData.AdBackFillHub.PropertyChanged += handleIsBackFilling;
            }

            /// <summary>
            /// Reads the prior-session count under MarketDataTreeLock, then formats the label
            /// outside the lock. The shown number is the smaller of the sessions loaded and the
            /// sessions requested. Example: 2 loaded with PriorSessions 5 gives 2; 8 loaded with
            /// PriorSessions 5 gives 5.
            /// </summary>
            private void setText() {
                int priorSessionsAvailable;

                lock (Ad.AdMarketData.MarketDataTreeLock) {
                    priorSessionsAvailable = Ad.AdMarketData.SessionData.PriorSessions.Count;
                }

                Text = String.Format(AdResources.SessionProfiles_ShowCurrentAndPriorSessions_Text, Math.Min(priorSessionsAvailable, AdProps.SessionProfiles.PriorSessions));
            }

            /// <summary>
            /// The label is recomputed here along with Checked whenever the selection changes.
            /// </summary>
            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.ProfileSelectionChanged) {
                    Checked = (AdProps.SessionProfiles.ProfileSelection == (int)PROFILE_SELECTION.SHOW_CURRENT_AND_PRIOR_SESSIONS);
                    setText();
                }
            }

            /// <summary>
            /// A new session can change how many prior sessions exist, so the label count is
            /// recomputed.
            /// </summary>
            private void handleMarketDataEvent(Object sender, AdMarketDataEventArgs e) {
                if (e.State == AdMarketDataEventArgsState.NewSession) {
                    setText();
                }
            }

            /// <summary>
            /// Recomputes the label whenever the backfill hub reports a change to IsBackFilling;
            /// the property name is matched as a string.
            /// </summary>
            private void handleIsBackFilling(Object sender, AdPropertyChangedEventArgs e) {
                if (e.State == "IsBackFilling") {
                    setText();
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.ProfileSelection = (int)PROFILE_SELECTION.SHOW_CURRENT_AND_PRIOR_SESSIONS;
            }

            /// <summary>
            /// Detaches all three handlers, matching the three subscriptions in the constructor.
            /// </summary>
            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
                AdEvents.MarketDataEvent -= handleMarketDataEvent;
                Ad.AdMarketData.AdBackFillHub.PropertyChanged -= handleIsBackFilling;
            }
        }

        /// <summary>
        /// Same structure as the current-and-prior choice, with its own text resource and the
        /// SHOW_CURRENT_AND_OVERLAY value; its label shows the same smaller-of-loaded-and-requested
        /// count.
        /// </summary>
        internal class SessionProfiles_ShowCurrentAndOverlay : AdAction {
            internal SessionProfiles_ShowCurrentAndOverlay(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                setText();
                ToolTipText = AdResources.SessionProfiles_ShowCurrentAndOverlay_ToolTipText;
                Checked = (AdProps.SessionProfiles.ProfileSelection == (int)PROFILE_SELECTION.SHOW_CURRENT_AND_OVERLAY);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
                AdEvents.MarketDataEvent += handleMarketDataEvent;
                Ad.AdMarketData.AdBackFillHub.PropertyChanged += handleIsBackFilling;
            }

            /// <summary>
            /// Same count logic as the current-and-prior action; only the format resource differs.
            /// </summary>
            private void setText() {
                int priorSessionsAvailable;

                lock (Ad.AdMarketData.MarketDataTreeLock) {
                    priorSessionsAvailable = Ad.AdMarketData.SessionData.PriorSessions.Count;
                }

                Text = String.Format(AdResources.SessionProfiles_ShowCurrentAndOverlay_Text, Math.Min(priorSessionsAvailable, AdProps.SessionProfiles.PriorSessions));
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.ProfileSelectionChanged) {
                    Checked = (AdProps.SessionProfiles.ProfileSelection == (int)PROFILE_SELECTION.SHOW_CURRENT_AND_OVERLAY);
                    setText();
                }
            }

            private void handleMarketDataEvent(Object sender, AdMarketDataEventArgs e) {
                if (e.State == AdMarketDataEventArgsState.NewSession) {
                    setText();
                }
            }

            private void handleIsBackFilling(Object sender, AdPropertyChangedEventArgs e) {
                if (e.State == "IsBackFilling") {
                    setText();
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.ProfileSelection = (int)PROFILE_SELECTION.SHOW_CURRENT_AND_OVERLAY;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
                AdEvents.MarketDataEvent -= handleMarketDataEvent;
                Ad.AdMarketData.AdBackFillHub.PropertyChanged -= handleIsBackFilling;
            }
        }

        /// <summary>
        /// Opens a modal numeric dialog to set how many prior sessions to request; the group label
        /// shows how many are loaded.
        /// </summary>
        internal class SessionProfiles_ShowPriorSessionsDialog : AdAction {
            internal SessionProfiles_ShowPriorSessionsDialog(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.SessionProfiles_PriorSessionsDialog_Menu_Text;
                EnforceUiThreadOnRun = true;
            }

            /// <summary>
            /// The range comes from the range-limit attribute on the PriorSessions setting, with
            /// step 1 and the current value as the start. The change callback is empty, so
            /// PriorSessions is written only on the OK path below.
            /// </summary>
            protected override void OnRun() {
                int priorSessionsAvailable;

                // The count is copied into a local under the market-data lock before the dialog
                // blocks, so the lock is not held while the dialog is open.
                lock (Ad.AdMarketData.MarketDataTreeLock) {
                    priorSessionsAvailable = Ad.AdMarketData.SessionData.PriorSessions.Count;
                }

                RangeLimitAttribute minMaxRangeLimits = AdProps.SessionProfiles.GetRangeLimit("PriorSessions");

                AdNumericUpDownDialog priorSessionsDialog = new AdNumericUpDownDialog(
                    AdResources.SessionProfiles_PriorSessionsDialog_Caption
                    , String.Format(AdResources.SessionProfiles_PriorSessionsDialog_GroupLabel, priorSessionsAvailable)
                    , AdResources.SessionProfiles_PriorSessionsDialog_LabelText
                    , (decimal)minMaxRangeLimits.Min
                    , (decimal)minMaxRangeLimits.Max
                    , 1m
                    , false
                    , 0
                    , AdProps.SessionProfiles.PriorSessions
                    , v => { }
                );

                priorSessionsDialog.Icon = (Icon)AdResources.Icon_AdSettings;

                // The dialog is first registered for disposal with the Ad object; if that
                // registration reports false, the dialog is never shown.
                if (!Ad.AdDisposeOnTermination(priorSessionsDialog, true)) {
                    return;
                }

                // The value is read right after the dialog closes and before the registration is
                // removed; on Cancel it is simply discarded.
                DialogResult result = priorSessionsDialog.ShowDialog(Ad.AdChartForm);
                int priorSessionsRequested = (int)priorSessionsDialog.AdNumericUpDownValue;
                Ad.AdDisposeOnTermination(priorSessionsDialog, false);

                // Example: the current value is 3 and the user enters 6 and clicks OK, so
                // PriorSessions becomes 6; Cancel leaves it at 3.
                if (result == DialogResult.OK) {
                    AdProps.SessionProfiles.PriorSessions = priorSessionsRequested;
                }
            }
        }

        /// <summary>
        /// Toggles ScaleProfilesTogether; Checked is refreshed on the general
        /// SessionProfilesSettingsChanged state.
        /// </summary>
        internal class SessionProfiles_ScaleProfilesTogether : AdAction {
            internal SessionProfiles_ScaleProfilesTogether(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.SessionProfiles_ScaleProfilesTogether_Text;
                ToolTipText = AdResources.SessionProfiles_ScaleProfilesTogether_ToolTipText;
                Checked = AdProps.SessionProfiles.ScaleProfilesTogether;

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged) {
                    Checked = AdProps.SessionProfiles.ScaleProfilesTogether;
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.ScaleProfilesTogether = !AdProps.SessionProfiles.ScaleProfilesTogether;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// First of four choices built from two settings, VolumeDisplay and UseTrueAuctionBalance.
        /// The pairs are Volume without the flag here, Volume with it for TabVolume, Delta without
        /// it for MarketDelta, and Delta with it for TabDelta. Each action is checked only for its
        /// own pair, and running it writes both settings.
        /// </summary>
        internal class SessionProfiles_VolumeDisplay_MarketVolume : AdAction {
            internal SessionProfiles_VolumeDisplay_MarketVolume(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.VolumeDisplay_MarketVolume_Text;
                ToolTipText = AdResources.VolumeDisplay_MarketVolume_ToolTipText;
                Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume) && !AdProps.SessionProfiles.UseTrueAuctionBalance);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged) {
                    Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume) && !AdProps.SessionProfiles.UseTrueAuctionBalance);
                }
            }

            /// <summary>
            /// Both settings are written so that switching from a Tab choice clears the flag;
            /// writing only VolumeDisplay would leave the previous flag in place.
            /// </summary>
            protected override void OnRun() {
                AdProps.SessionProfiles.VolumeDisplay = AdSettings.VolumeDisplayMode.Volume;
                AdProps.SessionProfiles.UseTrueAuctionBalance = false;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// Volume display with UseTrueAuctionBalance set; it is checked only when both hold.
        /// </summary>
        internal class SessionProfiles_VolumeDisplay_TabVolume : AdAction {
            internal SessionProfiles_VolumeDisplay_TabVolume(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.VolumeDisplay_TabVolume_Text;
                ToolTipText = AdResources.VolumeDisplay_TabVolume_ToolTipText;
                Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume) && AdProps.SessionProfiles.UseTrueAuctionBalance);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged) {
                    Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume) && AdProps.SessionProfiles.UseTrueAuctionBalance);
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.VolumeDisplay = AdSettings.VolumeDisplayMode.Volume;
                AdProps.SessionProfiles.UseTrueAuctionBalance = true;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// Delta display without the flag; a Delta mode with the flag set leaves this unchecked.
        /// </summary>
        internal class SessionProfiles_VolumeDisplay_MarketDelta : AdAction {
            internal SessionProfiles_VolumeDisplay_MarketDelta(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.VolumeDisplay_MarketDelta_Text;
                ToolTipText = AdResources.VolumeDisplay_MarketDelta_ToolTipText;
                Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta) && !AdProps.SessionProfiles.UseTrueAuctionBalance);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged) {
                    Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta) && !AdProps.SessionProfiles.UseTrueAuctionBalance);
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.VolumeDisplay = AdSettings.VolumeDisplayMode.Delta;
                AdProps.SessionProfiles.UseTrueAuctionBalance = false;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }

        /// <summary>
        /// Delta display with UseTrueAuctionBalance set; running it writes both values.
        /// </summary>
        internal class SessionProfiles_VolumeDisplay_TabDelta : AdAction {
            internal SessionProfiles_VolumeDisplay_TabDelta(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad) {
                Text = AdResources.VolumeDisplay_TabDelta_Text;
                ToolTipText = AdResources.VolumeDisplay_TabDelta_ToolTipText;
                Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta) && AdProps.SessionProfiles.UseTrueAuctionBalance);

                AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;
            }

            private void handleSessionProfilesEvent(Object sender, AdSessionProfilesEventArgs e) {
                if (e.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged) {
                    Checked = ((AdProps.SessionProfiles.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta) && AdProps.SessionProfiles.UseTrueAuctionBalance);
                }
            }

            protected override void OnRun() {
                AdProps.SessionProfiles.VolumeDisplay = AdSettings.VolumeDisplayMode.Delta;
                AdProps.SessionProfiles.UseTrueAuctionBalance = true;
            }

            protected override void OnDispose() {
                AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;
            }
        }
        // ReSharper restore InconsistentNaming
    }
}
