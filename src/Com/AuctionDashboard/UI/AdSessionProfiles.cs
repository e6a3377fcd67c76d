/*
 * Shows session volume profiles for the AuctionDashboard indicator. In Profiles display style they
 * appear as a strip of side-by-side profiles at the chart's left edge; otherwise a single
 * diagonal-filled background profile is drawn behind the bars. Settings events, session back-fill
 * and new-session events, and Y-scale changes drive resetAllProfiles, visibility updates and
 * height updates. resetAllProfiles disposes and rebuilds the SessionProfileComponent children,
 * then re-hooks the max-volume and high/low handlers on profiles[0] or the session bar. Layout
 * runs in OnSetupForLayout, which recomputes the shared scale volumes when isMaxVolumesDirty is
 * set and then the preferred width, followed by SetBoundsCore. Auto-scaling pushes a padded
 * high/low range to the chart under per-instance tags.
 */
namespace Com.AuctionDashboard.UI
{
    #region Using Declarations
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using Com.CalriNo.MarketData;
    using Com.CalriNo.TickUpDownVolume;
    using Com.AuctionDashboard.UI.Forms;
    using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;
    using static Com.AuctionDashboard.UI.Forms.AdActions;
    using Com.AuctionDashboard.Resources;
    using System.Linq;
    #endregion

    /// <summary>
    /// Owns the profile list and the popup menu. It keeps two locks apart: profiles guards the list
    /// itself, and Ad.AdMarketData.MarketDataTreeLock guards session data reads and the dirty flag.
    /// </summary>
    internal class AdSessionProfiles : AbstractAdUiComponent
    {
        #region Private Properties
        /// <summary>
        /// Shortcut used by the profile building and auto-scale code. Each read goes through
        /// Ad.AdMarketData, so it always reflects the current SessionData object rather than a
        /// cached one.
        /// </summary>
        private SessionData SessionData
        {
            get { return Ad.AdMarketData.SessionData; }
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// Both tags end with Ad.AdGUID, so each indicator instance adds and removes only its own
        /// entries in AdChart.AutoScale.
        /// </summary>
        private string autoScaleHighTag;
        private string autoScaleLowTag;

        /// <summary>
        /// Left-strip button that opens contextMenuStrip; setPopUpButtonIcon resizes it and swaps
        /// its icon as the settings change.
        /// </summary>
        private AdChartButton popupButton;
        private ContextMenuStrip contextMenuStrip;

        /// <summary>
        /// Ordered so that, in Profiles style, the current-session profile comes last and any prior
        /// or overlay profiles come first; in background style it holds just the one background
        /// profile. Code throughout treats profiles[0] as the overlay or background profile, and
        /// readers take a ToArray snapshot under the lock so they can iterate outside it.
        /// </summary>
        private List<SessionProfileComponent> profiles = new List<SessionProfileComponent>();
        /// <summary>
        /// Set under MarketDataTreeLock whenever volumes or settings change. OnSetupForLayout reads
        /// it to decide whether updatePriceScaleVolumes must run before sizing.
        /// </summary>
        private bool isMaxVolumesDirty = true;
        /// <summary>
        /// Volume whose formatted text sets the width of every profile in getProfileWidth;
        /// updatePriceScaleVolumes refreshes it.
        /// </summary>
        private float maxWidthVolume;

        /// <summary>
        /// True only while AutoScale is not DoNotAutoScale and this component is Visible;
        /// updateAutoScaleState computes it, and the auto-scale handlers check it before doing any
        /// work.
        /// </summary>
        private bool isAutoScaling;
        #endregion

        #region Constructor
        internal AdSessionProfiles(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
        {
            // Asks for the largest possible height, so only the width is negotiated in
            // setPreferredSize.
            preferredSize.Height = float.MaxValue;

            autoScaleHighTag = "AdSessionProfiles.AutoScaleHigh." + Ad.AdGUID;
            autoScaleLowTag = "AdSessionProfiles.AutoScaleLow." + Ad.AdGUID;

            // A plain button click clears contextMenuStrip.Tag, so the menu opens at the button's
            // default spot rather than at an earlier right-click location saved by
            // OnTryConsumeClick.
            popupButton = new AdChartButton(Ad, 1, Ad.AdPlots.ChartButtonSquareSize,
                                (evt) =>
                                {
                                    contextMenuStrip.Tag = null;
                                    popUpContextMenuStrip();

                                    return true;
                                },
                                AdResources.Image_SessionProfilesPopUp_3,
                                null, null);

            // Registers the button in the left button strip with this component as its owner.
            AdChartLayouManager.AddLeftButtonStripButton(popupButton, this, 0);
        }
        #endregion

        #region Protected Overrides
        /// <summary>
        /// The context menu must exist before any handler can reopen it. Subscriptions come before
        /// setVisibility and updateAutoScaleState so that no session or settings change is missed,
        /// and resetAllProfiles runs last so it builds the profiles with visibility and auto-scale
        /// state already known.
        /// </summary>
        protected override void OnInitialize()
        {
            createContextMenu();
            setPopUpButtonIcon();

            Ad.AdMarketData.SessionData.BackFilled += handleSessionDataBackFilled;
            Ad.AdMarketData.SessionData.NewSession += handleSessionDataNewSession;
            AdEvents.ChartControlEvent += handleChartControlEvent;
            AdEvents.SessionProfilesEvent += handleSessionProfilesEvent;

            setVisibility();
            updateAutoScaleState();

            // Runs while Initializing is true, so resetAllProfiles adds the Profiles-style
            // children without calling their Initialize itself.
            resetAllProfiles();
        }
        /// <summary>
        /// Computes the scale volumes once, after the whole component tree has initialized, so the
        /// first layout has real values for maxWidthVolume.
        /// </summary>
        protected override void OnIsInitialized()
        {
            updatePriceScaleVolumes();
        }
        #endregion

        #region Icons
        /// <summary>
        /// Chooses the button size and icon from four cases. Profiles style with
        /// UseTrueAuctionBalance gets a double-tall tab icon, or triple-tall when auto-scale is
        /// also on. Other styles get double-tall with auto-scale and a single square without it.
        /// </summary>
        private void setPopUpButtonIcon()
        {
            if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles &&
                AdProps.SessionProfiles.UseTrueAuctionBalance)
            {
                if (AdProps.SessionProfiles.AutoScale != AdPropsSessionProfilesAutoScale.DoNotAutoScale)
                {
                    popupButton.SetSize(AdPlots.ChartButtonTripleTallSquareSize);

                    popupButton.SetIcons(AdResources.Image_SessionProfilesPopUp_3_Tab_AS,
                        null, null, true);
                }
                else
                {
                    popupButton.SetSize(AdPlots.ChartButtonDoubleTallSquareSize);

                    popupButton.SetIcons(AdResources.Image_SessionProfilesPopUp_3_Tab,
                        null, null, true);
                }
            }
            else if (AdProps.SessionProfiles.AutoScale != AdPropsSessionProfilesAutoScale.DoNotAutoScale)
            {
                popupButton.SetSize(AdPlots.ChartButtonDoubleTallSquareSize);

                popupButton.SetIcons(AdResources.Image_SessionProfilesPopUp_3_AS,
                    null, null, true);
            }
            else
            {
                popupButton.SetSize(AdPlots.ChartButtonSquareSize);

                popupButton.SetIcons(AdResources.Image_SessionProfilesPopUp_3,
                        null, null, true);
            }
        }
        #endregion

        #region Context Menu
        /// <summary>
        /// Builds the menu once per component. Items come from AdActions, so toggling a setting
        /// runs that action, which raises AdEvents.SessionProfilesEvent back into
        /// handleSessionProfilesEvent.
        /// </summary>
        private void createContextMenu()
        {
            contextMenuStrip = new ContextMenuStrip();
            AdContextMenuStripHelper.InsertHeaderLabel(AdResources.SessionProfiles_ContextMenu_Text,
                contextMenuStrip.Items);

            contextMenuStrip.Items.Add(AdActions.GetAction(typeof(SessionProfiles_Hide)).CreateToolStripMenuItem());

            int priorSessions;
            // PriorSessions is read under the market data lock, because other code can change it;
            // this gives only the label's starting text.
            lock (Ad.AdMarketData.MarketDataTreeLock)
                priorSessions = Ad.AdMarketData.SessionData.PriorSessions.Count;

            var priorSessionsCountLabel = AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G,
                string.Format(AdResources.SessionProfiles_Tip_PriorSessionsCount, priorSessions));

            // Recounts prior sessions each time the menu opens, so the label stays current after
            // back-fill or a new session without rebuilding the menu.
            CancelEventHandler openingHandler = (sender, e) =>
                {
                    int priorSessionsLocalized;
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                        priorSessionsLocalized = Ad.AdMarketData.SessionData.PriorSessions.Count;

                    priorSessionsCountLabel.Text = string.Format(AdResources.SessionProfiles_Tip_PriorSessionsCount,
                        priorSessionsLocalized);
                };

            // Declared null first so the lambda can refer to itself and remove itself when the
            // menu is disposed, together with the opening handler.
            EventHandler disposedHandler = null;
            disposedHandler = (sender, e) =>
            {
                contextMenuStrip.Opening -= openingHandler;
                contextMenuStrip.Disposed -= disposedHandler;
            };
            contextMenuStrip.Opening += openingHandler;
            contextMenuStrip.Disposed += disposedHandler;

            contextMenuStrip.Items.Add(new ToolStripMenuItem(AdResources.SessionProfiles_ContextMenu_ProfileSelection_Text, null,
                AdActions.GetAction(typeof(SessionProfiles_ShowCurrentSession)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(SessionProfiles_ShowCurrentAndPriorSessions)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(SessionProfiles_ShowCurrentAndOverlay)).CreateToolStripMenuItem(),
                new ToolStripSeparator(),
                AdActions.GetAction(typeof(SessionProfiles_ShowPriorSessionsDialog)).CreateToolStripMenuItem(),
                new ToolStripSeparator(),
                priorSessionsCountLabel,
                AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, AdResources.SessionProfiles_ContextMenu_PanelDisplayTip_Text)));

            contextMenuStrip.Items.Add(new ToolStripSeparator());

            contextMenuStrip.Items.Add(AdActions.GetAction(typeof(SessionProfiles_ToggleDisplayStyle)).CreateToolStripMenuItem());

            contextMenuStrip.Items.Add(new ToolStripMenuItem(AdResources.SessionProfiles_ContextMenu_PanelDisplay_Text, null,
                AdActions.GetAction(typeof(SessionProfiles_BarDisplayMode_Profiles)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(SessionProfiles_BarDisplayMode_TextAndProfiles)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(SessionProfiles_BarDisplayMode_Text)).CreateToolStripMenuItem(),
                new ToolStripSeparator(),
                new ToolStripMenuItem(AdResources.ContextMenu_Volume_Text, null,
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_MarketVolume)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_MarketDelta)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_TabVolume)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_TabDelta)).CreateToolStripMenuItem(),
                    new ToolStripSeparator(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_TrueAuctionDelta)).CreateToolStripMenuItem(),
                    new ToolStripSeparator(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_Absorption)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_AbsorptionDelta)).CreateToolStripMenuItem(),
                    new ToolStripSeparator(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_WeightedAverageTradeSize)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_AverageTradeSize)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(SessionProfiles_VolumeDisplay_MaxTradeSize)).CreateToolStripMenuItem()),
                AdActions.GetAction(typeof(SessionProfiles_ShowCurrentVolumesOnly)).CreateToolStripMenuItem(),
                new ToolStripSeparator(),
                AdActions.GetAction(typeof(SessionProfiles_ScaleProfilesTogether)).CreateToolStripMenuItem(),
                new ToolStripSeparator(),
                AdActions.GetAction(typeof(SessionProfiles_ProfileDisplay_Normal)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(SessionProfiles_ProfileDisplay_HighVolumeOnTips)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(SessionProfiles_ProfileDisplay_Centered)).CreateToolStripMenuItem(),
                new ToolStripSeparator(),
                AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G,
                    string.Format(AdResources.SessionProfiles_Tip_AddPriceLevel,
                        MouseGestures.GetModifierKeysString(MouseGestures.MouseGesture.AddElementAtPrice)))));

            contextMenuStrip.Items.Add(new ToolStripSeparator());

            contextMenuStrip.Items.Add(AdActions.GetAction(
                typeof(SessionProfiles_AutoScaleCurrent)).CreateToolStripMenuItem());
            contextMenuStrip.Items.Add(AdActions.GetAction(
                typeof(SessionProfiles_AutoScaleAll)).CreateToolStripMenuItem());

            // Gives the helper popUpContextMenuStrip, so any reopening it does uses the same
            // Tag-based position as the original popup.
            AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(contextMenuStrip.Items,
                popUpContextMenuStrip);
        }
        /// <summary>
        /// A null Tag means the menu was opened from the button. A Point Tag holds the chart
        /// location of the modifier click that opened it, and the menu reopens there.
        /// </summary>
        private void popUpContextMenuStrip()
        {
            if (contextMenuStrip.Tag == null)
                popupButton.PopupContextMenuStrip(contextMenuStrip);
            else
                popupButton.PopupContextMenuStrip(contextMenuStrip, (Point)contextMenuStrip.Tag);
        }

        #endregion

        #region OnDispose
        /// <summary>
        /// Unsubscribes first, so that no event can start a rebuild while teardown is in progress.
        /// </summary>
        protected override void OnDispose()
        {
            Ad.AdMarketData.SessionData.BackFilled -= handleSessionDataBackFilled;
            Ad.AdMarketData.SessionData.NewSession -= handleSessionDataNewSession;
            AdEvents.ChartControlEvent -= handleChartControlEvent;
            AdEvents.SessionProfilesEvent -= handleSessionProfilesEvent;

            // With Disposing set, these two calls only remove the max-volume and high/low handlers
            // and add nothing back; removeAutoScalePrices then clears this instance's entries from
            // the chart.
            updateMaxVolumesHandler();
            updateAutoScaleHandlers();
            removeAutoScalePrices();

            // The list is swapped out under its lock, so other readers see it empty from this
            // point on.
            SessionProfileComponent[] profilesArray; lock (profiles)
            {
                profilesArray = profiles.ToArray();
                profiles.Clear();
            }

            if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles &&
                AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithCurrent &&
                profilesArray.Length > 0)
            {
                profilesArray[0].Dispose();
            }

            // The menu is disposed last; its Disposed event runs disposedHandler, which unhooks
            // the Opening handler.
            popupButton = null;
            if (contextMenuStrip != null)
                contextMenuStrip.Dispose();
        }
        #endregion

        #region SessionProfileProps HandleChanged
        /// <summary>
        /// Removes this component's max-volume handlers from the volume cache and from
        /// profiles[0]'s SortedPrices, then, unless disposing, adds exactly one back. Profiles
        /// style listens to the shared PriceScaleVolumeCache; background style listens to the
        /// session bar or to the background profile's overlay data. Call it after any change to
        /// profiles or DisplayStyle.
        /// </summary>
        private void updateMaxVolumesHandler()
        {
            Ad.AdMarketData.PriceScaleVolumeCache.PropertyChanged -= handlePriceScaleVolumeCacheChanged;

            SessionProfileComponent bgProfile = null; lock (profiles)
                if (profiles.Count > 0)
                    bgProfile = profiles[0];

            if (bgProfile != null && bgProfile.SortedPrices != null)
                bgProfile.SortedPrices.MaxVolumePriceChanged -= handleBgProfileMaxVolumePriceChanged;

            // Disposal skips this block, so no handler is added back.
            if (!Disposing)
            {
                if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
                {
                    Ad.AdMarketData.PriceScaleVolumeCache.PropertyChanged += handlePriceScaleVolumeCacheChanged;
                }
                else if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.CurrentSessionOnly)
                {
                    // In this case the background profile wraps SessionData.SessionBar itself, and
                    // that profile's OnDispose removes this same handler from its barData.
                    SessionData.SessionBar.MaxVolumePriceChanged += handleBgProfileMaxVolumePriceChanged;
                }
                else if (bgProfile != null && bgProfile.SortedPrices != null)
                {
                    bgProfile.SortedPrices.MaxVolumePriceChanged += handleBgProfileMaxVolumePriceChanged;
                }
            }
        }
        /// <summary>
        /// Back-fill can add or change prior sessions, so every profile is rebuilt; the rebuild is
        /// moved onto the UI thread because it changes child components.
        /// </summary>
        private void handleSessionDataBackFilled(object sender, EventArgs e)
        {
            AdEvents.InvokeOrBeginInvokeOnUi(resetAllProfiles);
        }
        private void handleSessionDataNewSession(object sender, EventArgs e)
        {
            AdEvents.InvokeOrBeginInvokeOnUi(resetAllProfiles);
        }
        /// <summary>
        /// Only marks the volumes dirty and invalidates; the recalculation waits for the next
        /// OnSetupForLayout, so bursts of changes are handled in one pass.
        /// </summary>
        private void handlePriceScaleVolumeCacheChanged(object sender, AdPropertyChangedEventArgs e)
        {
            lock (Ad.AdMarketData.MarketDataTreeLock)
                isMaxVolumesDirty = true;
            Invalidate();
        }
        private void handleBgProfileMaxVolumePriceChanged(object sender,
            BarData.MaxVolumePriceChangedEventArgs e)
        {
            lock (Ad.AdMarketData.MarketDataTreeLock)
                isMaxVolumesDirty = true;
            Invalidate();
        }
        #endregion

        #region On Chart Control Events
        /// <summary>
        /// On a Y-scale change each profile recomputes its height; the profile set itself does not
        /// change.
        /// </summary>
        private void handleChartControlEvent(object sender, AdChartControlEventArgs e)
        {
            if (e.State == AdChartControlEventArgsState.ChartYScaleChanged)
            {
                SessionProfileComponent[] profilesArray; lock (profiles)
                    profilesArray = profiles.ToArray();

                foreach (var profile in profilesArray)
                    profile.UpdateHeight();
            }
        }
        #endregion

        #region On Profile Event
        /// <summary>
        /// Each state is handled on the UI thread. VisibilityChanged and
        /// SessionProfilesSettingsChanged keep the existing profiles and only mark volumes dirty.
        /// DisplayStyleChanged and ProfileSelectionChanged rebuild everything through
        /// resetAllProfiles. AutoScaleChanged only refreshes the auto-scale state.
        /// </summary>
        private void handleSessionProfilesEvent(object sender, AdSessionProfilesEventArgs e)
        {
            // Copied to a local variable that the queued lambda captures.
            var evt = e;
            AdEvents.InvokeOrBeginInvokeOnUi(() =>
                {
                    if (evt.State == AdSessionProfilesEventArgsState.VisibilityChanged)
                    {
                        setVisibility();

                        lock (Ad.AdMarketData.MarketDataTreeLock)
                            isMaxVolumesDirty = true;

                        setPopUpButtonIcon();
                        // Visibility affects isAutoScaling, and the handlers depend on
                        // DisplayStyle, so both are rewired after setVisibility.
                        updateMaxVolumesHandler();
                        updateAutoScaleState();
                        Invalidate();
                    }
                    else if (evt.State == AdSessionProfilesEventArgsState.DisplayStyleChanged ||
                        evt.State == AdSessionProfilesEventArgsState.ProfileSelectionChanged)
                    {
                        setPopUpButtonIcon();
                        resetAllProfiles();
                    }
                    else if (evt.State == AdSessionProfilesEventArgsState.AutoScaleChanged)
                    {
                        setPopUpButtonIcon();
                        updateAutoScaleState();
                        Invalidate();
                    }
                    else if (evt.State == AdSessionProfilesEventArgsState.SessionProfilesSettingsChanged)
                    {
                        lock (Ad.AdMarketData.MarketDataTreeLock)
                            isMaxVolumesDirty = true;

                        setPopUpButtonIcon();
                        Invalidate();
                    }
                });
        }
        /// <summary>
        /// Each profile derives its own Visible flag from the settings and its SessionProfileType.
        /// </summary>
        private void setVisibility()
        {
            SessionProfileComponent[] profilesArray; lock (profiles)
                profilesArray = profiles.ToArray();

            foreach (var profile in profilesArray)
                profile.SetVisible();
        }
        #endregion

        #region (Re)Create Profiles
        /// <summary>
        /// Rebuilds the profiles from scratch. It disposes the old ones outside the list lock,
        /// builds new ones under MarketDataTreeLock from the current settings, publishes them into
        /// profiles, then rewires handlers and auto-scale. The new list is only published after the
        /// old handlers were removed during disposal, so handlers are never attached twice.
        /// </summary>
        private void resetAllProfiles()
        {
            // Copies the list and clears it in one locked step, so readers see either the old
            // profiles or none, never a partly disposed set.
            List<SessionProfileComponent> newProfiles; lock (profiles)
            {
                newProfiles = new List<SessionProfileComponent>(profiles);
                profiles.Clear();
            }

            foreach (var profile in newProfiles)
            {
                profile.Dispose();
            }
            newProfiles.Clear();

            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
                {
                    if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithRange)
                    {
                        // Takes the last PriorSessions entries. With 5 prior sessions and the
                        // setting at 3, the index runs 2, 3, 4; with the setting at 10, Math.Max
                        // clamps the start to 0 and all 5 are taken. Each profile's plot z-order
                        // is its position in newProfiles.
                        for (int index = Math.Max(0, SessionData.PriorSessions.Count - AdProps.SessionProfiles.PriorSessions);
                            index < SessionData.PriorSessions.Count; index++)
                        {
                            var profile = new SessionProfileComponent(Ad, newProfiles.Count,
                                SessionProfileComponent.TypePrior, SessionData.PriorSessions[index].SessionBar);
                            newProfiles.Add(profile);
                            AddChild(profile);
                        }
                    }
                    else if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithCurrent)
                    {
                        // With a single prior session, that session's own bar is overlaid
                        // directly. Otherwise GetPriorOverlayBar combines the chosen number of
                        // sessions, and a null result means no overlay profile is added.
                        if (AdProps.SessionProfiles.PriorSessions == 1 && SessionData.PriorSessions.Count > 0)
                        {
                            var profile = new SessionProfileComponent(Ad, newProfiles.Count,
                                SessionProfileComponent.TypeOverlayPrior, SessionData.PriorSessions[SessionData.PriorSessions.Count - 1].SessionBar);
                            newProfiles.Add(profile);
                            AddChild(profile);
                        }
                        else
                        {
                            BarData overlayBar = SessionData.GetPriorOverlayBar(AdProps.SessionProfiles.PriorSessions);
                            if (overlayBar != null)
                            {
                                var profile = new SessionProfileComponent(Ad, newProfiles.Count,
                                    SessionProfileComponent.TypeOverlayPrior, overlayBar);
                                newProfiles.Add(profile);
                                AddChild(profile);
                            }
                        }
                    }

                    // The current-session profile is always added last in Profiles style, so it
                    // sits at the end of the list and is placed rightmost by SetBoundsCore.
                    var defaultProfile = new SessionProfileComponent(Ad, newProfiles.Count,
                        SessionProfileComponent.TypeCurrent, SessionData.SessionBar);
                    newProfiles.Add(defaultProfile);
                    AddChild(defaultProfile);

                    // While this component is initializing, the new children are not initialized
                    // here; outside initialization they must be initialized explicitly because
                    // they were created after the tree was set up.
                    if (!Initializing)
                        foreach (var profile in newProfiles)
                            profile.Initialize();
                }
                else
                {
                    // Background style builds one profile that spans the whole range instead of a
                    // column of profiles.
                    SessionProfileComponent mintickProfile = null;
                    if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.CurrentSessionOnly)
                    {
                        // The z-order is the midpoint between price zones and bars. For example,
                        // 10 and 30 give 10 + 20 / 2 = 20, which places the background between
                        // those two layers.
                        mintickProfile = new SessionProfileComponent(Ad,
                            Ad.AdPriceZones.PlotZOrder + (Ad.AdBarsComponent.PlotZOrder - Ad.AdPriceZones.PlotZOrder) / 2,
                            SessionProfileComponent.TypeBgAllRange,
                            SessionData.SessionBar);
                    }
                    else
                    {
                        mintickProfile = new SessionProfileComponent(Ad,
                            Ad.AdPriceZones.PlotZOrder + (Ad.AdBarsComponent.PlotZOrder - Ad.AdPriceZones.PlotZOrder) / 2,
                            SessionProfileComponent.TypeBgAllRange,
                            SessionData.GetCurrentOverlayBar(AdProps.SessionProfiles.PriorSessions));
                    }

                    if (mintickProfile != null)
                    {
                        newProfiles.Add(mintickProfile);
                        // It is registered as unmanaged rather than added as a child, so the
                        // layout strip gives it no width; SetBoundsCore positions it by hand.
                        AdChartLayouManager.AddUnmanagedComponent(mintickProfile);

                        mintickProfile.Initialize();
                    }
                }

                // New profiles have no scale volumes yet, so the next layout must compute them.
                isMaxVolumesDirty = true;
            }

            lock (profiles)
                profiles.AddRange(newProfiles);

            updateMaxVolumesHandler();
            updateAutoScaleHandlers();

            // The auto-scale range depends on which profiles exist and are visible, so it is
            // recomputed after every rebuild.
            if (isAutoScaling)
                updateAutoScalePrices();

            Invalidate();
        }
        #endregion

        #region Update PriceScaleVolumes
        /// <summary>
        /// Fills each profile's PriceScaleVolumes and PriceScaleDownUpVolumes and sets
        /// maxWidthVolume. Profiles style can scale all profiles against one shared maximum or each
        /// against its own data. Background style uses the first profile's own volumes.
        /// </summary>
        private void updatePriceScaleVolumes()
        {
            SessionProfileComponent[] profilesArray; lock (profiles)
                profilesArray = profiles.ToArray();

            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
                {
                    // The largest selected volume with no bar argument sets the text width for all
                    // profiles.
                    maxWidthVolume = Ad.AdMarketData.PriceScaleVolumeCache.GetMaxSelectedProfileVolumes(null)[0];

                    // Scaling together gives every profile the same arrays. When
                    // OverlayWithCurrent is on, profiles[0] is the overlay, and its SortedPrices
                    // are passed in.
                    if (AdProps.SessionProfiles.ScaleProfilesTogether)
                    {
                        var volumes = Ad.AdMarketData.PriceScaleVolumeCache.GetMaxSelectedProfileVolumes(
                            AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithCurrent && profilesArray.Length > 0 ?
                            profilesArray[0].SortedPrices : null);

                        var downUpVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetMaxSelectedProfileDownUpVolumes(
                            AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithCurrent && profilesArray.Length > 0 ?
                            profilesArray[0].SortedPrices : null);

                        foreach (var profile in profilesArray)
                        {
                            profile.PriceScaleVolumes = volumes;
                            profile.PriceScaleDownUpVolumes = downUpVolumes;
                        }
                    }
                    else
                    {
                        // Each profile is scaled against only its own SortedPrices, so profile
                        // widths are not comparable across sessions.
                        foreach (var profile in profilesArray)
                        {
                            profile.PriceScaleVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleVolumes(
                                profile.SortedPrices);

                            profile.PriceScaleDownUpVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleDownUpVolumes(
                                profile.SortedPrices);
                        }
                    }
                }
                else
                {
                    // With no profiles, maxWidthVolume keeps its previous value.
                    if (profilesArray.Length > 0)
                    {
                        profilesArray[0].PriceScaleVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleVolumes(
                                profilesArray[0].SortedPrices);
                        maxWidthVolume = profilesArray[0].PriceScaleVolumes[0];
                    }
                }

                // Stays dirty while there are no profiles, so the calculation is tried again on
                // the next layout after profiles appear.
                isMaxVolumesDirty = profilesArray.Length == 0;
            }
        }
        #endregion

        #region Bounds
        /// <summary>
        /// Sizes each profile, then sums up this strip's width. The strip starts at 9 px and adds
        /// each visible profile plus SessionProfileOutlineSpacing. Hidden profiles are still sized,
        /// so they are ready when shown again. In background style the strip takes no width.
        /// </summary>
        private void setPreferredSize()
        {
            SessionProfileComponent[] profilesArray; lock (profiles)
                profilesArray = profiles.ToArray();

            if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
            {
                float width = 9f;

                float profileWidth = getProfileWidth();

                foreach (var profile in profilesArray)
                {
                    // An overlay profile is at least 6 px wider than the others, and can be wider
                    // still when its own max-volume text is wider than the shared maximum, because
                    // it combines several sessions.
                    if (profile.SessionProfileType == SessionProfileComponent.TypeOverlayPrior)
                    {
                        if (profile.SortedPrices.MaxVolumePrice != null)
                        {
                            // Uses the same formula as getProfileWidth, with the overlay's own
                            // maximum total volume as the text and profileWidth + 6 as the floor.
                            profile.SetWidth(Math.Max(profileWidth + 6, Args.G.MeasureString(AdPlots.FormatNoMinus(
                                profile.SortedPrices.MaxVolumePrice.Volume(TickType.Total), false), AdPlots.UnderlineFont).Width * 2) +
                                AdPlots.DigitWidth + AdPlots.DigitWidth + 4);
                        }
                        else
                        {
                            profile.SetWidth(profileWidth + 6);
                        }
                    }
                    else
                    {
                        profile.SetWidth(profileWidth);
                    }

                    if (profile.Visible)
                        width += profile.Bounds.Width + AdPlots.SessionProfileOutlineSpacing;
                }

                // When Hide is set the strip collapses to zero width, but the profiles keep their
                // computed sizes.
                preferredSize.Width = AdProps.SessionProfiles.Hide ? 0 : width;
            }
            else
            {
                preferredSize.Width = 0f;

                if (profilesArray.Length > 0)
                    profilesArray[0].SetWidth(getBgProfileWidth());
            }
        }
        /// <summary>
        /// Twice the text width of maxWidthVolume, but never less than LimitedBuySellTextWidth,
        /// plus two digit widths and 4 px. Example: text 30 px gives 60; with a 50 px limit, max is
        /// 60, and adding 2 × 7 + 4 gives 78.
        /// </summary>
        private float getProfileWidth()
        {
            return Math.Max(AdPlots.LimitedBuySellTextWidth, Args.G.MeasureString(
                    AdPlots.FormatNoMinus(maxWidthVolume, false), AdPlots.UnderlineFont).Width * 2) +
                    AdPlots.DigitWidth + AdPlots.DigitWidth + 4;
        }
        /// <summary>
        /// The background profile is at least the normal profile width and at most five times it,
        /// and otherwise takes a quarter of the chart width between the gutters.
        /// </summary>
        private float getBgProfileWidth()
        {
            float baseWidth = getProfileWidth();
            // Example: with a base of 78 and 1000 px between the gutters, a quarter is 250,
            // Math.Min(390, 250) gives 250, and Math.Max(78, 250) keeps 250.
            return Math.Max(baseWidth, Math.Min(baseWidth * 5, (Args.Bounds.Width
                - AdChartLayouManager.LeftGutter - AdChartLayouManager.RightGutter) * .25f));
        }
        /// <summary>
        /// Does nothing unless invalidated. Volumes must be recalculated before setPreferredSize,
        /// because the widths are measured from maxWidthVolume.
        /// </summary>
        protected override void OnSetupForLayout()
        {
            if (IsInvalidated)
            {
                bool updatePriceScaleVolumesNow;
                lock (Ad.AdMarketData.MarketDataTreeLock)
                    updatePriceScaleVolumesNow = isMaxVolumesDirty;

                if (updatePriceScaleVolumesNow)
                    updatePriceScaleVolumes();

                setPreferredSize();
            }
        }
        /// <summary>
        /// Positions the profiles after the base sets this strip's bounds; in background style the
        /// strip has no width and only the background profile is placed.
        /// </summary>
        protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);

            SessionProfileComponent[] profilesArray; lock (profiles)
                profilesArray = profiles.ToArray();

            if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
            {
                // Reversing the list places the current profile first, so it takes the rightmost
                // slot and earlier sessions go to its left.
                Array.Reverse(profilesArray);

                // Starts 6 px plus half a spacing in from the right edge, leaving room for the
                // three separator lines drawn in OnPlot. Each visible profile's right edge goes at
                // xx, then xx moves left by its width plus one spacing; hidden profiles take no
                // space.
                float xx = x + width - 6f - AdPlots.SessionProfileOutlineSpacing * .5f;
                foreach (var profile in profilesArray)
                {
                    if (profile.Visible)
                    {
                        profile.SetBounds(xx - profile.Bounds.Width);
                        xx -= profile.Bounds.Width;
                        xx -= AdPlots.SessionProfileOutlineSpacing;
                    }
                }
            }
            else
            {
                // The background profile sits 1 px right of the strip's left edge, keeps its
                // current Y, and gets the width from getBgProfileWidth.
                if (profilesArray.Length > 0)
                    profilesArray[0].SetBounds(x + 1, profilesArray[0].Bounds.Y,
                        getBgProfileWidth());
            }
        }
        #endregion

        #region Plot
        /// <summary>
        /// Paints only the strip's background and right border; the profiles draw themselves as
        /// children.
        /// </summary>
        protected override void OnPlot()
        {
            // The border is three 1 px lines at Right - 3, - 2 and - 1, so anything narrower has
            // no room for them; this also skips drawing when background style sets the width to
            // zero.
            if (Bounds.Width < 3)
                return;

            Args.G.FillRectangle(AdPlots.BackColorBrush, Bounds);

            Args.G.DrawLine(AdPlots.ControlDimPen,
                Bounds.Right - 3, Bounds.Y,
                Bounds.Right - 3, Bounds.Bottom);
            Args.G.DrawLine(AdPlots.ControlDimPen,
                Bounds.Right - 2, Bounds.Y, 
                Bounds.Right - 2, Bounds.Bottom);
            Args.G.DrawLine(AdPlots.ControlPen, 
                Bounds.Right - 1, Bounds.Y, 
                Bounds.Right - 1, Bounds.Bottom);
        }
        #endregion

        #region Auto Scale
        /// <summary>
        /// Must run after visibility changes, because isAutoScaling depends on Visible; it rewires
        /// handlers first and then sets or clears the chart range.
        /// </summary>
        private void updateAutoScaleState()
        {
            isAutoScaling = AdProps.SessionProfiles.AutoScale != AdPropsSessionProfilesAutoScale.DoNotAutoScale && Visible;
            updateAutoScaleHandlers();

            if (isAutoScaling)
                updateAutoScalePrices();
            else
                removeAutoScalePrices();
        }
        /// <summary>
        /// Removes the high/low handler from the session bar and from profiles[0], then adds it
        /// back to only one source, and only when auto-scaling. Profiles style follows the live
        /// session bar; background style follows the background profile's SortedPrices.
        /// </summary>
        private void updateAutoScaleHandlers()
        {
            SessionData.SessionBar.HighLowChanged -= handleCurrentProfileHighLowChanged;

            SessionProfileComponent bgProfile = null; lock (profiles)
                if (profiles.Count > 0)
                    bgProfile = profiles[0];

            if (bgProfile != null && bgProfile.SortedPrices != null)
                bgProfile.SortedPrices.HighLowChanged -= handleCurrentProfileHighLowChanged;

            if (!Disposing && isAutoScaling)
            {
                if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
                {
                    SessionData.SessionBar.HighLowChanged += handleCurrentProfileHighLowChanged;
                }
                else if (bgProfile != null && bgProfile.SortedPrices != null)
                {
                    bgProfile.SortedPrices.HighLowChanged += handleCurrentProfileHighLowChanged;
                }
            }
        }
        /// <summary>
        /// Can fire from the data side, so the update is queued on the UI thread instead of run
        /// inline.
        /// </summary>
        private void handleCurrentProfileHighLowChanged(object sender, BarData.HighLowChangedEventArgs e)
        {
            if (isAutoScaling)
                AdEvents.BeginInvokeOnUi(updateAutoScalePrices);
        }
        private void removeAutoScalePrices()
        {
            AdChart.AutoScale.RemoveAutoScale(autoScaleHighTag, autoScaleLowTag);
        }
        /// <summary>
        /// Finds the high and low to keep in view, pads them, and hands the range to the chart. If
        /// there is no tick data, or no range could be found, it removes this instance's auto-scale
        /// entries instead.
        /// </summary>
        private void updateAutoScalePrices()
        {
            if (!isAutoScaling)
                return;

            SessionProfileComponent[] profilesArray; lock (profiles)
                profilesArray = profiles.ToArray();

            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                if (SessionData.FirstTickAllSesions == null)
                {
                    removeAutoScalePrices();
                    return;
                }

                // Starting at the extremes makes the first real price replace both values; if
                // nothing is found, high stays at double.MinValue.
                double high = double.MinValue, low = double.MaxValue;
                if (AdProps.SessionProfiles.AutoScale == AdPropsSessionProfilesAutoScale.CurrentProfileBalanceOnly)
                {
                    if (SessionData.SessionBar.Count > 0)
                    {
                        high = SessionData.SessionBar.Highest.Price;
                        low = SessionData.SessionBar.Lowest.Price;
                    }
                }
                else if (AdProps.SessionProfiles.AutoScale == AdPropsSessionProfilesAutoScale.AllProfilesBalance)
                {
                    // Only visible profiles with at least one price count, so hidden prior
                    // sessions do not stretch the scale.
                    foreach (var profile in profilesArray)
                    {
                        if (profile.Visible && profile.SortedPrices.Count > 0)
                        {
                            high = Math.Max(high, profile.SortedPrices.Highest.Price);
                            low = Math.Min(low, profile.SortedPrices.Lowest.Price);
                        }
                    }
                }
                // Catches the case where no price was found, since high is then still
                // double.MinValue.
                if (high < 0)
                {
                    removeAutoScalePrices();
                    return;
                }
                
                // Pads by enough ticks to cover four lines of PlainFont text. Example: font height
                // 15 gives 60 px; a 600 px chart with a 10-point range at 0.25 tick size is 40
                // ticks, so 15 px per tick, and Ceiling(60 / 15) adds 4 ticks each side. When high
                // equals low the divisor becomes infinite and no ticks are added.
                int ticksToAdd = (int)Math.Ceiling((AdPlots.PlainFont.Height * 4f) /
                    (float)(Args.Bounds.Height / ((high - low) / Ad.TickSize)));
                high = PriceUtil.AddTicks(AdBars, high, ticksToAdd);
                low = PriceUtil.SubtractTicks(AdBars, low, ticksToAdd);

                // Replaces any earlier range under the same two tags.
                AdChart.AutoScale.SetAutoScale(autoScaleHighTag, high, autoScaleLowTag, low);
            }
        }
        #endregion

        #region Try Delegates
        /// <summary>
        /// A PopUpContextMenu gesture over the strip saves the click location in Tag, so the menu
        /// opens at the pointer; any other click is not consumed.
        /// </summary>
        protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
        {
            if (MouseGestures.IsGestureModifiers(MouseGestures.MouseGesture.PopUpContextMenu,
                    evt.Control, evt.Shift, evt.Alt, false))
            {
                contextMenuStrip.Tag = evt.Location;
                popUpContextMenuStrip();

                return true;
            }

            return false;
        }
        #endregion

        #region SessionProfileComponent
        /// <summary>
        /// A single session profile. Its type decides its visibility, its width rule, whether it
        /// watches the high and low, and how it is drawn.
        /// </summary>
        private class SessionProfileComponent : AdBarDataComponent
        {
            #region Constants

            /// <summary>
            /// Values of SessionProfileType. SetVisible, setPreferredSize and the constructor
            /// compare against them.
            /// </summary>
            internal const int TypeCurrent = 1;
            internal const int TypePrior = 2;
            internal const int TypeOverlayPrior = 3;
            internal const int TypeBgAllRange = 4;

            #endregion

            #region Private Variables
            /// <summary>
            /// The bar data this profile draws. It is cleared to null on dispose, after its
            /// max-volume handler has been removed.
            /// </summary>
            private BarData barData;
            #endregion

            #region Constructor
            /// <summary>
            /// Always built with BarDataType.SessionBar; the barData argument picks which session
            /// or overlay is drawn.
            /// </summary>
            internal SessionProfileComponent(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder,
                int sessionProfileType, BarData barData) : base(BarDataType.SessionBar, ad, plotZOrder)
            {
                SessionProfileType = sessionProfileType;
                this.barData = barData;

                UsePropertyListeners = true;

                // Only the current and background profiles can grow while the session runs, so
                // only they watch the high and low.
                WatchHighLow =
                    sessionProfileType == TypeCurrent ||
                    sessionProfileType == TypeBgAllRange;
                
                DrawPocBright = true;

                // The background profile draws just the profile, with a diagonal-line fill and no
                // alpha, so it stays distinct under the bars.
                if (sessionProfileType == TypeBgAllRange)
                {
                    DrawProfileOnly = true;
                    ProfileStyle = AdPlotsVolumeProfileStyle.DiagonalLinesFill;
                    UseAlpha = false;
                }
            }
            protected override void OnInitialize()
            {
                // Visibility is set before base initialization, so the base starts with the right
                // Visible state.
                SetVisible();
                base.OnInitialize();

                PlotFor(barData);
            }
            protected override void OnDispose()
            {
                // Removes the parent's max-volume handler from this bar. That covers the case
                // where updateMaxVolumesHandler subscribed it on SessionData.SessionBar.
                if (barData != null)
                    barData.MaxVolumePriceChanged -= Ad.AdSessionProfiles.handleBgProfileMaxVolumePriceChanged;

                base.OnDispose();

                barData = null;
            }
            #endregion

            #region Set Visibility
            /// <summary>
            /// Hide wins over everything. In Profiles style each selection shows the current
            /// profile plus the matching prior or overlay type, and any other selection shows
            /// nothing. Any other style shows only the background profile.
            /// </summary>
            internal void SetVisible()
            {
                if (AdProps.SessionProfiles.Hide)
                {
                    Visible = false;
                }
                else if (AdProps.SessionProfiles.DisplayStyle == AdPropsSessionProfilesDisplayStyle.Profiles)
                {
                    if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.CurrentSessionOnly)
                        Visible = SessionProfileType == TypeCurrent;
                    else if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithRange)
                        Visible = SessionProfileType == TypeCurrent || SessionProfileType == TypePrior;
                    else if (AdProps.SessionProfiles.ProfileSelection == AdPropsSessionProfilesProfileSelection.OverlayWithCurrent)
                        Visible = SessionProfileType == TypeCurrent || SessionProfileType == TypeOverlayPrior;
                    else
                        Visible = false;
                }
                else
                {
                    Visible = SessionProfileType == TypeBgAllRange;
                }
            }
            /// <summary>
            /// Set once in the constructor and read-only from outside.
            /// </summary>
            internal int SessionProfileType { get; private set; }
            #endregion

            #region Try Delegates
            /// <summary>
            /// The AddElementAtPrice gesture adds a user price marker at the clicked price. The
            /// click is consumed only when a price and matching price data are found and the marker
            /// is created.
            /// </summary>
            protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
            {
                if (MouseGestures.IsGestureModifiers(MouseGestures.MouseGesture.AddElementAtPrice,
                        evt.Control, evt.Shift, evt.Alt, false))
                {
                    double price;
                    // A click that cannot be turned into a price is not consumed, so other
                    // components can handle it.
                    if (!AdChart.TryGetPriceClicked(evt.Location, out price))
                        return false;

                    int barId = -1;
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        // Searches from the first bar of this profile's session. The third
                        // argument is true only when SortedPrices.BarId equals -2. The bar id that
                        // is found is read under the lock and then used outside it.
                        var priceData = Ad.AdMarketData.SessionData.TryGetFirstPriceData(price,
                            SortedPrices.Parent.FirstBarOfSession.BarId, SortedPrices.BarId == -2);
                        if (priceData == null)
                            return false;
                        barId = priceData.Parent.BarId;
                    }

                    // Consumed only when AddUserMarker returns a marker; a null result lets the
                    // click pass on.
                    return Ad.AdPriceMarkers.AddUserMarker(price, barId) != null;
                }

                return false;
            }
            #endregion
        }
        #endregion
    }
}
