/*
 * Draws a depth-of-market column beside the chart: one horizontal bar per visible price, with
 * width equal to that level's volume divided by a shared maximum, plus touch marker lines, volume
 * text and volume-change alerts. Settings are copied into fields on initialize and copied again
 * when the matching settings events fire. OnPlot picks one of three layouts from avLiiDisplayMode:
 * normal snapshot, all-time highs, or left-behind Ask/Bid depth. Before drawing, the normal and
 * left-behind layouts compute maxPriceVolume through trySetMaxPriceVolume, which walks the shared
 * liiEnumerator field and resets it. Per-row fields such as priceRect, textY, volumeChange and the
 * lingering flags are written by the plot loops before the draw helpers read them. An optional
 * sentiment child display is kept at the right edge and centered between bid and ask.
 */
#region Using declarations
using Com.AuctionDashboard.UI.Forms;
using Com.AuctionDashboard.Resources;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using Com.CalriNo.MarketData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IaRow = Com.CalriNo.MarketData.MarketDataManager.IaRow;
using LiiPriceData = Com.CalriNo.MarketData.LiiPriceLadder.LiiPriceData;
using HighPricePair = Com.CalriNo.MarketData.LiiPriceLadder.HighPricePair;
#endregion
namespace Com.AuctionDashboard.UI
{
    ///
    /// 
    /// Level II (aka. Depth of Market).
    /// The main purpose here is to show a "snapshot" of the current LII stack with accumulated deltas (swings).
    /// 
    internal class AdLii : AbstractAdUiComponent
    {
        /// <summary>
        /// Button on the right-hand button strip; clicking it opens popupButtonContextMenuStrip at
        /// the button's default position.
        /// </summary>
        private AdChartButton popupButton;
        /// <summary>
        /// Its Tag holds either null, meaning pop up at the default position, or a Point from the
        /// last gesture click; popUpContextMenuStrip reads it to choose where to reopen.
        /// </summary>
        private ContextMenuStrip popupButtonContextMenuStrip;
        /// <summary>
        /// Exists only while this column is visible and the IA display is off; it is null
        /// otherwise, so every use first checks for null.
        /// </summary>
        private AdSentimentDisplay sentimentDisplay;
        //
        private RectangleF priceRect;
        /// <summary>
        /// alertRect and priceRect get their X and width from setCoords, their height from OnPlot,
        /// and their Y (and priceRect's width) per row in the plot loops.
        /// </summary>
        private RectangleF alertRect;
        /// <summary>
        /// Right edge for right-aligned change text: priceRect.X + LiiPriceWidth - 2, so the text
        /// ends just inside the bar area.
        /// </summary>
        private float updateTextRight;
        /// <summary>
        /// Text top for the current row, set in the plot loop before drawAlert reads it; drawAlert
        /// therefore depends on the row having set it first.
        /// </summary>
        private float textY;
        /// <summary>
        /// X of the touch line being drawn; drawTouches uses 0 as "no inside touch for this row".
        /// </summary>
        private float touchX;
        /// <summary>
        /// Divisor for every bar and touch width. Because it is a float, volume / maxPriceVolume is
        /// a fractional ratio, not integer division. trySetMaxPriceVolume makes sure it is above
        /// zero before any division happens.
        /// </summary>
        private float maxPriceVolume;
        /// <summary>
        /// Per-row change shown in the normal layout: the cumulative change at the price when
        /// updates accumulate, otherwise the last single change.
        /// </summary>
        private long volumeChange;
        /// <summary>
        /// Threshold for positive changes drawn with the imbalance brush, recomputed on each normal
        /// plot.
        /// </summary>
        private long highDeltaLevel;
        /// <summary>
        /// For the current row, whether a recent change or a recent high change is still inside the
        /// linger window; drawPriceRect and drawAlert choose colors from these.
        /// </summary>
        private bool volumeChangeLingering;
        private bool highVolumeChangeLingering;
        /// <summary>
        /// Held in a field rather than a local so trySetMaxPriceVolume and plotNormal walk the same
        /// enumeration in one plot. OnPlot sets it to null again after disposing it.
        /// </summary>
        private IEnumerator<LiiPriceData> liiEnumerator;
        //
        // settings
        //
        private int avLiiDisplayMode;
        /// <summary>
        /// Inside-touch source used by drawTouches and scaling: -1 none, 0 max since lift lower, 1
        /// IA initial depth, 2 IA accepted-delta initial depth, 3 IA volume.
        /// </summary>
        private int avLiiInsideTouchesMode;
        private int avLiiUpdateCumPolicy;
        /// <summary>
        /// Digit settings passed to the AdPlots formatters for volume text and for change text
        /// respectively.
        /// </summary>
        private int avLiiVolumeDigits;
        private int avLiiVolumeChangeDigits;
        /// <summary>
        /// When false, trySetMaxPriceVolume ignores every touch option and scales only to the
        /// snapshot or depth volumes.
        /// </summary>
        private bool avLiiScaleTouches;
        private bool avShowLiiMaxTouches;
        private bool avLiiScaleLooksTouches;
        private bool avLiiUpdatesAccumulate;
        private bool avShowLiiUpdates;
        //
        private bool chartDrawBarProfilesHollow;
        //
        private bool filterUnderlineFilterVolume;
        /// <summary>
        /// Selects filtered versus plain volume in getPriceText; bar widths use Volume(false)
        /// regardless.
        /// </summary>
        private bool filterLiiFilterOn;
        //
        private Double strategiesLiiHighDeltaPercent;
        #region Convenience Property Getters
        //
        private LiiPriceLadder LiiPriceLadder
        {
            // Looked up through Ad on every access, so it follows whatever ladder AdMarketData
            // currently holds.
            get { return Ad.AdMarketData.LiiPriceLadder; }
        }
        //
        private MarketDataManager MarketDataManager
        {
            get { return Ad.AdMarketData.MarketDataManager; }
        }
        //
        #endregion
        internal AdLii(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            // An unbounded height lets the layout give this column the full chart height; only the
            // width is computed, in setPreferredSize.
            preferredSize.Height = float.MaxValue;
            // Clearing Tag makes the menu open at the button's default position rather than at a
            // location left from an earlier gesture click.
            popupButton = new AdChartButton(ad, 0, AdPlots.ChartButtonSquareSize, delegate(AdEventManager.AdMouseEventArgs evt)
                {
                    popupButtonContextMenuStrip.Tag = null;
                    popupButton.PopupContextMenuStrip(popupButtonContextMenuStrip);
                    return true;
                }, AdResources.Image_Level_II_PopUp_3, null, null);
            // Registers the button in the layout manager's right button strip together with this
            // component.
            AdChartLayouManager.AddRightButtonStripButton(popupButton, this, 100);
        }
        protected override void OnInitialize()
        {
            // Settings are cached before the menu and the sentiment display are set up, and the
            // event handlers are attached only after this setup.
            cacheAvProperties();
            cacheChartProperties();
            cacheStrategiesProperties();
            cacheFilterProperties();
            //
            createPopupButtonContextMenuStrip();
            // Applies the saved show/hide setting, which also creates the sentiment display and
            // sets the preferred width.
            SetVisibility(AdProps.Av.ShowLii);
            //
            AdEvents.AvEvent += handleAdAvEvent;
            AdEvents.ChartEvent += handleChartEvent;
            AdEvents.StrategiesEvent += handleStrategiesEvent;
            AdEvents.FilterEvent += handleFilterEvent;
        }
        #region Cache Properties
        //
        private void cacheAvProperties()
        {
            avLiiDisplayMode = AdProps.Av.LiiDisplayMode;
            avLiiScaleTouches = AdProps.Av.LiiScaleTouches;
            avLiiScaleLooksTouches = AdProps.Av.LiiScaleLooksTouches;
            avShowLiiUpdates = AdProps.Av.ShowLiiUpdates;
            avLiiVolumeDigits = AdProps.Av.LiiVolumeDigits;
            avLiiVolumeChangeDigits = AdProps.Av.LiiVolumeChangeDigits;
            avShowLiiMaxTouches = AdProps.Av.ShowLiiMaxTouches;
            avLiiInsideTouchesMode = AdProps.Av.LiiInsideTouchesMode;
            avLiiUpdatesAccumulate = AdProps.Av.LiiUpdatesAccumulate;
            avLiiUpdateCumPolicy = AdProps.Av.LiiUpdateCumPolicy;
        }
        //
        private void cacheChartProperties()
        {
            chartDrawBarProfilesHollow = AdProps.Chart.DrawBarProfilesHollow;
        }
        //
        private void cacheStrategiesProperties()
        {
            strategiesLiiHighDeltaPercent = AdProps.Strategies.LiiHighDeltaPercent;
        }
        //
        private void cacheFilterProperties()
        {
            filterUnderlineFilterVolume = AdProps.Filter.UnderlineFilterVolume;
            filterLiiFilterOn = AdProps.Filter.LiiFilterOn;
        }
        //
        #endregion
        #region Context Menu Strips
        //
        private void createPopupButtonContextMenuStrip()
        {
            // Builds the menu from shared actions: display modes, touch options, the inside-touch
            // submenu, scale options, filter items and a reset item, with separators between the
            // groups.
            popupButtonContextMenuStrip = new ContextMenuStrip();
            AdContextMenuStripHelper.InsertHeaderLabel(AdResources.LevelII_ContextMenu_Text, popupButtonContextMenuStrip.Items);
            //
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_DisplayModeNormal)).CreateToolStripMenuItem());
            //
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_DisplayModeAllTimeHighs)).CreateToolStripMenuItem());
            //
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_DisplayModeLeftBehindAskBidDepth)).CreateToolStripMenuItem());
            popupButtonContextMenuStrip.Items.Add(new ToolStripSeparator());
            //
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_ShowMaxVolumeTouches)).CreateToolStripMenuItem());
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_ResetTouches)).CreateToolStripMenuItem());
            //
            var insideTouchesModeDropDownMenu = new ToolStripMenuItem(AdResources.LevelII_ContextMenu_InsideTouchesText);
            insideTouchesModeDropDownMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(LevelIIInsideTouches_HideInsideTouches)).CreateToolStripMenuItem());
            insideTouchesModeDropDownMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(LevelIIInsideTouches_LeftBehindAskBidDepth)).CreateToolStripMenuItem());
            insideTouchesModeDropDownMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(LevelIIInsideTouches_AskBidFirstAcceptedDepth)).CreateToolStripMenuItem());
            insideTouchesModeDropDownMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(LevelIIInsideTouches_AskBidInitialDepth)).CreateToolStripMenuItem());
            insideTouchesModeDropDownMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(LevelIIInsideTouches_MaxSinceLiftLower)).CreateToolStripMenuItem());
            popupButtonContextMenuStrip.Items.Add(insideTouchesModeDropDownMenu);
            //
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_ScaleTouches)).CreateToolStripMenuItem());
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_ScaleLooksTouches)).CreateToolStripMenuItem());
            //
            // Show the "Filter" options:
            //
            popupButtonContextMenuStrip.Items.Add(new ToolStripSeparator());
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(Filter_LiiFilterOnOff)).CreateToolStripMenuItem());
            var viFilterSettingsMenuItem = Ad.AdActions.GetAction(typeof(Filter_Settings)).CreateToolStripMenuItem();
            popupButtonContextMenuStrip.Items.Add(viFilterSettingsMenuItem);
            //
            // Reset the A/B accumulated volume data:
            //
            popupButtonContextMenuStrip.Items.Add(new ToolStripSeparator());
            popupButtonContextMenuStrip.Items.Add(Ad.AdActions.GetAction(typeof(LevelII_ResetAskBidData)).CreateToolStripMenuItem());
            // popUpContextMenuStrip is passed to the helper as a callback; when it runs, it
            // reopens the menu at the location stored in Tag, or at the default one when Tag is
            // null.
            AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(popupButtonContextMenuStrip.Items, popUpContextMenuStrip, viFilterSettingsMenuItem);
        }
        //
        private void popUpContextMenuStrip()
        {
            // Tag is null after a button click and holds a Point after a gesture click, so the
            // menu reopens where it was first shown.
            if (popupButtonContextMenuStrip.Tag == null)
            {
                popupButton.PopupContextMenuStrip(popupButtonContextMenuStrip);
            }
            else
            {
                popupButton.PopupContextMenuStrip(popupButtonContextMenuStrip, (Point)popupButtonContextMenuStrip.Tag);
            }
        }
        //
        private void setupContextMenuStrip(Point location)
        {
            // Stores the click point as a boxed Point in Tag for popUpContextMenuStrip to unbox.
            popupButtonContextMenuStrip.Tag = location;
        }
        //
        #endregion
        protected override void OnDispose()
        {
            // Removes the handlers added in OnInitialize so settings events no longer reach a
            // disposed component.
            AdEvents.AvEvent -= handleAdAvEvent;
            AdEvents.ChartEvent -= handleChartEvent;
            AdEvents.StrategiesEvent -= handleStrategiesEvent;
            AdEvents.FilterEvent -= handleFilterEvent;
            //
            if (popupButtonContextMenuStrip != null)
            {
                // The menu strip was created in OnInitialize, so it is disposed only if
                // initialization got that far.
                popupButtonContextMenuStrip.Dispose();
            }
        }
        #region Event Handlers
        //
        private void handleAdAvEvent(object sender, AdAvEventArgs e)
        {
            // A display-mode change is the only state that also updates the button highlight (lit
            // for any mode other than normal) and asks for a redraw.
            if (e.State == AdAvEventArgsState.LiiDisplayChanged)
            {
                cacheAvProperties();
                popupButton.Highlighted = avLiiDisplayMode != 0;
                //
                e.RequestUiRefresh();
            }
            else if (e.State == AdAvEventArgsState.PropertiesChanged
                || e.State == AdAvEventArgsState.SizesChanged
                || e.State == AdAvEventArgsState.LiiSettingsChanged)
            {
                // These states only refresh the cached values; the next plot picks them up.
                cacheAvProperties();
            }
        }
        //
        private void handleChartEvent(object sender, AdChartEventArgs e)
        {
            // Only the bar-profile hollow or filled setting is read from chart properties.
            if (e.State == AdChartEventArgsState.VolumeProfileSettingsChanged)
            {
                cacheChartProperties();
            }
        }
        //
        private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
        {
            if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
            {
                cacheStrategiesProperties();
            }
        }
        //
        private void handleFilterEvent(object sender, AdFilterEventArgs e)
        {
            if (e.State == AdFilterEventArgsState.FilterSettingsChanged || e.State == AdFilterEventArgsState.LiiFilterSettingsChanged)
            {
                cacheFilterProperties();
            }
        }
        //
        // to re-evaluate UI position changes from the SentimentDisplay
        //
        private void handleSentimentDisplayPreferredSize(object sender, AdPropertyChangedEventArgs e)
        {
            // Reacts only to the "PreferredSize" property name; other sentiment display changes
            // are ignored.
            if (e.State == "PreferredSize")
            {
                // Re-applies the current bounds on the UI thread; when this reaches SetBoundsCore,
                // setCoords moves the sentiment display to fit its new preferred width.
                AdEvents.BeginInvokeOnUi(() =>
                {
                    SetBounds(Bounds);
                });
            }
        }
        //
        #endregion
		internal void SetVisibility(bool visible)
		{
            //
            // Clear the cumulative LII data when showing or hiding.
            // Locked so that the reset doesn't interleave with market data updates.
            // 
            if ((Visible && Ad.AdAuctionVisualizer.Visible && !AdProps.Av.QuickHide) != visible)
			{
                // Reached only when the shown state (Visible, visualizer visible, not
                // quick-hidden) differs from the requested one. For example, hiding a shown column
                // clears the cumulative changes. The lock keeps the clear from interleaving with
                // market data updates.
                lock (Ad.AdMarketData.MarketDataTreeLock)
                {
					LiiPriceLadder.ResetCumVolumeChanges(false);
				}
            }
            // Set after the comparison above, because that comparison needs the previous value.
            Visible = visible;
            //
            if (Visible && !AdProps.Av.ShowIa)
            {
                //
                // Sentiment Display
                //
                if (sentimentDisplay == null)
                {
                    // The child is added before it is initialized, then its property event is
                    // hooked so preferred-size changes reposition it.
                    sentimentDisplay = new AdSentimentDisplay(Ad, 0);
                    AddChild(sentimentDisplay);
                    sentimentDisplay.Initialize();
                    sentimentDisplay.PropertyChanged += handleSentimentDisplayPreferredSize;
                }
            }
            else if (sentimentDisplay != null)
            {
                // Unhooking comes before disposing and nulling, so the handler cannot run against
                // a disposed child.
                sentimentDisplay.PropertyChanged -= handleSentimentDisplayPreferredSize;
                sentimentDisplay.Dispose();
                sentimentDisplay = null;
            }
            //
            moveSentimentDisplay();
            // Moved before the width is recomputed; the child's new width feeds into
            // setPreferredSize.
            setPreferredSize();
        }
		//
        // since auction visualizer visible changed
        //
        internal void SizesChanged()
        {
            // Forwards the size change to the child first, so its preferred width is current when
            // this column's width is recomputed.
            if (sentimentDisplay != null)
            {
                sentimentDisplay.SizesChanged();
            }
            setPreferredSize();
        }
        //
        private void setPreferredSize()
        {
            if (Visible)
            {
                // Alert strip, a 5-pixel gap and the price bar, plus the sentiment width and 2
                // pixels when present. For example, a 10 alert width and a 60 price width give 75,
                // and a 40-wide display makes it 117.
                var width = AdPlots.LiiAlertWidth + 5f + AdPlots.LiiPriceWidth;
                if (sentimentDisplay != null)
                {
                    width += sentimentDisplay.PreferredSize.Width + 2f;
                }
                PreferredSize = new SizeF(width, float.MaxValue);
            }
            else
            {
                // A hidden column keeps the unbounded height but asks for zero width.
                PreferredSize = new SizeF(0f, float.MaxValue);
            }
        }
        //
        protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            // The base call runs first so Bounds holds the new values before setCoords reads them.
            base.SetBoundsCore(x, y, width, height, specified);
            setCoords();
        }
        //
        private void setCoords()
        {
            // Left to right: the alert strip starts at Bounds.X, and the price bars start 2 pixels
            // after its right edge.
            alertRect.Width = AdPlots.LiiAlertWidth;
            alertRect.X = Bounds.X;
            priceRect.X = alertRect.Right + 2f;
            updateTextRight = priceRect.X + AdPlots.LiiPriceWidth - 2f;
            //
            moveSentimentDisplay();
        }
        //
        private void moveSentimentDisplay()
        {
            if (sentimentDisplay != null)
            {
                // Right-aligned 2 pixels inside this column's right edge; Y is left unchanged here
                // because OnPlot sets it from the bid/ask position.
                var size = sentimentDisplay.PreferredSize;
                sentimentDisplay.SetBounds(
                    Bounds.Right - 2f - size.Width,
                    sentimentDisplay.Bounds.Y,
                    size.Width,
                    size.Height
                );
            }
        }
        //
        #region Command Handlers
        //
        ///
        /// 
        /// Reset the accumulated, Ask/Bid totals.
        /// 
        internal void ResetAskBidData()
        {
            // Taken under the market-data lock, like the cumulative reset in SetVisibility, so it
            // does not interleave with updates.
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                LiiPriceLadder.ResetAskBidData();
            }
        }
        //
        #endregion
        #region Mouse & Keyboard Event Handlers
        //
        protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
        {
            // Only the configured pop-up gesture modifiers are consumed; returning false leaves
            // other clicks for other handlers.
            if (AdShortcutKeys.MouseGestures.IsGestureModifiers(AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu,
                evt.Control, evt.Shift, evt.Alt, false))
            {
                // The click location goes into Tag first, so this pop-up and any reopen from the
                // helper use the same point.
                setupContextMenuStrip(evt.Location);
                popUpContextMenuStrip();
                return true;
            }
            return false;
        }
        #endregion
        #region Plot
        //
        protected override void OnPlot()
        {
            //
            // Compute values needed for one pix in our data region:
            //
            priceRect.Height = Args.PriceRectHeight;
            // Row height comes from the current plot arguments, so bars follow the chart's tick
            // spacing.
            alertRect.Height = Args.PriceRectHeight;
            //
            if (avLiiDisplayMode == 1)
            {
                //
                // Alltime HIGH Modes: Max VOLUME only
                //
                plotAllTimeHighs();
            }
            else
            {
                //
                // The other modes enumerate the LII prices within the visible range:
                //
                using (liiEnumerator = LiiPriceLadder.GetCompositeRangeEnumerator(Args.Min, Args.Max, true))
                {
                    // trySetMaxPriceVolume walks this range enumerator and resets it before
                    // plotNormal walks it again. A mode other than 0 or 2 creates and disposes it
                    // but draws no bars.
                    if (avLiiDisplayMode == 0)
                    {
                        //
                        // Normal mode: LII prices + touches within the visible range
                        //
                        plotNormal();
                    }
                    else if (avLiiDisplayMode == 2)
                    {
                        //
                        // Left behind mode: Ask/Bid price depth from the unlimited IA levels
                        //
                        plotLeftBehindAskBidDepth();
                    }
                }
                // Cleared after the using block has disposed it, so no later call works with a
                // disposed enumerator.
                liiEnumerator = null;
            }
            //
            // Update Sentiment Display
            //
            if (sentimentDisplay != null && MarketDataManager.CurrentAsk != null && MarketDataManager.CurrentBid != null)
            {
                // midPrice is the bid's Y. With bid Y 200, ask Y 180 and height 30, the new top is
                // 200 - 10 + 15 - 30 = 175, centering the display on 190, halfway between bid and
                // ask.
                float midPrice = AdChartControl.GetYByValue(AdBars, MarketDataManager.CurrentBid.Price);
                sentimentDisplay.SetY(midPrice - ((midPrice - AdChartControl.GetYByValue(AdBars, MarketDataManager.CurrentAsk.Price)) / 2f) + (sentimentDisplay.Bounds.Height / 2f) - sentimentDisplay.Bounds.Height);
            }
        }
        //
        #region Max
        ///
        /// 
        /// Set maxPriceVolume.
        /// 
        /// Depends on the scale options & mode:
        /// LiiScaleTouches false: the max LII volume (plus the Ask/Bid depth in LeftBehindAskBid mode).
        /// LiiScaleTouches true: additionally the touches selected by the
        /// LiiScaleLooksTouches, ShowLiiMaxTouches and LiiInsideTouchesMode options.
        /// (LiiInsideTouchesMode -1 : no inside touches to scale.)
        /// 
        /// returns false if no nonzero volume data -- no-data-doesn't-break-DivisionByZero situation
        /// 
        private bool trySetMaxPriceVolume(bool plotLeftBehindAskBidDepth, double bidPrice, double askPrice)
        {
            // Starts from zero on every call; the checks below can only raise it.
            maxPriceVolume = 0f;
            //
            // "Check Touches" conditions: whether we are going consider touches in LII scale, or just ignore them.
            //
            bool checkTouchesShowMax;
            int checkTouchesHowMax;
            bool checkTouchesLooks;
            //
            if (avLiiScaleTouches)
            {
                //
                // User chose "Scale To Touches": use the following options to decide how to compute it:
                //
                checkTouchesShowMax = avShowLiiMaxTouches;
                // With scaling to touches on, the three display options decide which touches
                // count; otherwise -1 and false turn off every touch term.
                checkTouchesHowMax = avLiiInsideTouchesMode;
                checkTouchesLooks = avLiiScaleLooksTouches;
            }
            else
            {
                //
                // Scale to the LII snapshots
                //
                checkTouchesShowMax = false;
                checkTouchesHowMax = -1;
                checkTouchesLooks = false;
            }
            //
            // Get 'max' values of snapshots:
            //
            if (!plotLeftBehindAskBidDepth || checkTouchesShowMax || checkTouchesHowMax == 0)
            {
                //
                // Iterate through the same enumeration that will be used to draw the LII rects.
                //
                while (liiEnumerator.MoveNext())
                {
                    //
                    // Evaluate basic volume first:
                    //
                    if (!plotLeftBehindAskBidDepth && !liiEnumerator.Current.IsLook)
                    {
                        // The snapshot range is walked outside left-behind mode, or when max
                        // touches or mode-0 touches need per-level values. Look rows are left out
                        // of the basic volume.
                        maxPriceVolume = Math.Max(maxPriceVolume, liiEnumerator.Current.Volume(false));
                    }
                    //
                    // Evaluate inside touches second: Looks only count when scaling to Looks touches:
                    //
                    if (checkTouchesLooks || !liiEnumerator.Current.IsLook)
                    {
                        // Look rows add touches only when scaling to look touches is on.
                        if (checkTouchesShowMax)
                        {
                            maxPriceVolume = Math.Max(maxPriceVolume, liiEnumerator.Current.MaxVolumeAtPrice);
                        }
                        if (checkTouchesHowMax == 0)
                        {
                            maxPriceVolume = Math.Max(maxPriceVolume, liiEnumerator.Current.MaxVolumeSinceLiftLower);
                        }
                    }
                }
                // Rewinds the shared enumerator so plotNormal starts again at the first level;
                // without this it would draw nothing.
                liiEnumerator.Reset();
            }
            //
            // Include Ask/Bid depth and inside touches from the unlimited IA rows:
            //
            var liiLowestBid = LiiPriceLadder.LowestBidPrice.Price;
            var liiHighestAsk = LiiPriceLadder.HighestAskPrice.Price;
            // IA rows are read for left-behind depth and for inside-touch modes 1 to 3, which take
            // their values from IA data instead of the snapshot.
            if (plotLeftBehindAskBidDepth
                || (checkTouchesHowMax >= 1
                && checkTouchesHowMax    <= 3))
            {
                IEnumerator<IaRow> maIaEnumerator;
                // Covers the same visible price range as the snapshot enumerator, Args.Min to
                // Args.Max.
                using (maIaEnumerator = MarketDataManager.GetUnlimitedIaRangeEnumerator(Args.Min, Args.Max))
                {
                    while (maIaEnumerator.MoveNext())
                    {
                        // Rows at or above the ask count as ask side, and rows at or below the bid
                        // as bid side. Rows strictly inside the spread count for neither, and if
                        // askPrice is not above bidPrice, a row can pass both tests.
                        if (maIaEnumerator.Current.Price >= askPrice)
                        {
                            //
                            // Asks:
                            //
                            if (plotLeftBehindAskBidDepth)
                            {
                                maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.Volume(true));
                            }
                            // && binds tighter than ||, so this is looks OR within the span. With
                            // span 99.00 to 101.00, a row at 101.50 counts only when looks scaling
                            // is on.
                            if (checkTouchesLooks || maIaEnumerator.Current.Price >= liiLowestBid && maIaEnumerator.Current.Price <= liiHighestAsk)
                            {
                                // Mode 3 uses the row's current volume, mode 1 its initial depth
                                // and mode 2 its accepted-delta initial depth, matching what
                                // drawTouches draws for each mode.
                                if (checkTouchesHowMax == 3) // == avLiiInsideTouchesMode
                                {
                                    maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.Volume(true));
                                }
                                else if (checkTouchesHowMax == 1)
                                {
                                    maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.InitialDepth(true));
                                }
                                else if (checkTouchesHowMax == 2)
                                {
                                    maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.AcceptedDeltaInitialDepth(true));
                                }
                            }
                        }
                        // Mirrors the ask block with the bid-side (false) values.
                        if (maIaEnumerator.Current.Price <= bidPrice)
                        {
                            //
                            // Bids:
                            //
                            if (plotLeftBehindAskBidDepth)
                            {
                                maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.Volume(false));
                            }
                            if (checkTouchesLooks || maIaEnumerator.Current.Price >= liiLowestBid && maIaEnumerator.Current.Price <= liiHighestAsk)
                            {
                                if (checkTouchesHowMax == 3) // == avLiiInsideTouchesMode
                                {
                                    maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.Volume(false));
                                }
                                else if (checkTouchesHowMax == 1)
                                {
                                    maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.InitialDepth(false));
                                }
                                else if (checkTouchesHowMax == 2)
                                {
                                    maxPriceVolume = Math.Max(maxPriceVolume, maIaEnumerator.Current.AcceptedDeltaInitialDepth(false));
                                }
                            }
                        }
                    }
                }
            }
            //
            // Make sure we got a non-0 number: zero volume data should skip this plot.
            //
            return maxPriceVolume > 0;
        }
        //
        #endregion
        //
        #region Normal modes: LII rects to limited depth, touches to original position ladder range
        //
        private void plotNormal()
        {
            // Needs both sides of the ladder; the live quotes are preferred for bid and ask, with
            // the ladder's own prices as fallback.
            if (LiiPriceLadder.BidPrice != null && LiiPriceLadder.AskPrice != null)
            {
                double bidPrice = MarketDataManager.CurrentBid != null ? MarketDataManager.CurrentBid.Price : LiiPriceLadder.BidPrice.Price;
                double askPrice = MarketDataManager.CurrentAsk != null ? MarketDataManager.CurrentAsk.Price : LiiPriceLadder.AskPrice.Price;
                // False means no nonzero volume, so the plot stops here before any width is
                // divided by zero.
                if (!trySetMaxPriceVolume(false, bidPrice, askPrice))
                {
                    return;
                }
                //
                // The level defined by the highest accumulated LII volume change times the user-configurable percent that counts as High change:
                //
                highDeltaLevel = (long)Math.Ceiling(LiiPriceLadder.HighVolumeChangeCurrentLevel * (strategiesLiiHighDeltaPercent / 100d));
                //
                while (liiEnumerator.MoveNext())
                {
                    // Set by getPriceText through its out parameter and used to pick the font and
                    // brush.
                    bool hasFilteredVolume;
                    //
                    // "Look" prices:
                    //
                    if (liiEnumerator.Current.IsLook)
                    {
                        // Centers the bar on the price's Y by moving up half a row.
                        priceRect.Y = AdChartControl.GetYByValue(AdBars, liiEnumerator.Current.Price) - Args.PriceRectHeightHalf;
                        // Look volume is left out of maxPriceVolume's basic term, so this ratio is
                        // not bounded by 1.
                        priceRect.Width = AdPlots.LiiPriceWidth * (liiEnumerator.Current.Volume(false) / maxPriceVolume);
                        //
                        // Draw Rectangles
                        //
                        drawLookPriceRect();
                        // Passing null for the IA row makes drawTouches look it up by price.
                        drawTouches(liiEnumerator.Current.IsAsk, liiEnumerator.Current.Price, liiEnumerator.Current, null);
                        //
                        // Text
                        //
                        if (Args.PixPerTickFitsText)
                        {
                            // Look text is bright only when the level has filtered volume, and it
                            // is underlined only when that option is also on.
                            Args.G.DrawString(getPriceText(liiEnumerator.Current, out hasFilteredVolume), hasFilteredVolume && filterUnderlineFilterVolume ? AdPlots.UnderlineFont : AdPlots.PlainFont, hasFilteredVolume ? AdPlots.BrightTextBrush : AdPlots.MediumTextBrush, priceRect.X + 1f, priceRect.Y + (Args.PriceRectHeightHalf) - AdPlots.HalfFontHeight);
                        }
                    }
                    //
                    // Draw NORMAL LII Snapshot Rectangle:
                    //
                    else
                    {
                        //
                        // Draw Rectangles
                        //
                        priceRect.Y = alertRect.Y = AdChartControl.GetYByValue(AdBars, liiEnumerator.Current.Price) - Args.PriceRectHeightHalf;
                        // Kept in a field because drawAlert, called later for this row, places its
                        // glyph at this Y.
                        textY = priceRect.Y + (Args.PriceRectHeightHalf) - AdPlots.HalfFontHeight;
                        // Example: volume 300 with max 600 and LiiPriceWidth 60 gives a 30-pixel
                        // bar.
                        priceRect.Width = AdPlots.LiiPriceWidth * (liiEnumerator.Current.Volume(false) / maxPriceVolume);
                        //
                        // See if we should highlight this snapshot's Preceding Volume Change data:
                        //
                        highVolumeChangeLingering = Args.TicksShouldLinger(liiEnumerator.Current.LastHighVolumeChangeTicks);
                        // A lingering high change also counts as a lingering change, so the high
                        // highlight is never drawn without the ordinary one.
                        volumeChangeLingering = highVolumeChangeLingering || Args.TicksShouldLinger(liiEnumerator.Current.LastVolumeChangeTicks);
                        //
                        // Cumulative or last volume change:
                        //
                        volumeChange = avLiiUpdatesAccumulate ? liiEnumerator.Current.CumVolumeChangeAtPrice : liiEnumerator.Current.LastVolumeChange;
                        //
                        drawPriceRect(liiEnumerator.Current);
                        // Uses the row's own LII data, with the IA row looked up by price.
                        drawTouches(liiEnumerator.Current.IsAsk, liiEnumerator.Current.Price, liiEnumerator.Current, null);
                        //
                        // Text
                        //
                        if (Args.PixPerTickFitsText)
                        {
                            // Snapshot text uses the bright brush whether or not the level has
                            // filtered volume; only the font reflects filtering.
                            Args.G.DrawString(getPriceText(liiEnumerator.Current, out hasFilteredVolume), hasFilteredVolume && filterUnderlineFilterVolume ? AdPlots.UnderlineFont : AdPlots.PlainFont, AdPlots.BrightTextBrush, priceRect.X + 1f, textY);
                            // A zero change draws no text.
                            if (avShowLiiUpdates && volumeChange != 0)
                            {
                                var volumeChangeText = getVolumeChangeText(volumeChange);
                                // highDeltaLevel is ceil(HighVolumeChangeCurrentLevel × percent /
                                // 100): a level of 250 at 33% gives ceil(82.5) = 83. Only positive
                                // changes of 83 or more use the imbalance brush; negative ones go
                                // to the else branch.
                                if (volumeChange > 0 && Math.Abs(volumeChange) >= highDeltaLevel)
                                {
                                    // Right-aligned by subtracting the width measured in the same
                                    // font from updateTextRight.
                                    Args.G.DrawString(volumeChangeText, AdPlots.PlainFont, AdPlots.DeltaImbalanceTextBrush, updateTextRight - Args.G.MeasureString(volumeChangeText, AdPlots.PlainFont).Width, textY);
                                }
                                else
                                {
                                    // Positive changes are bright and negative ones use the
                                    // negative brush.
                                    Args.G.DrawString(volumeChangeText, AdPlots.PlainFont, volumeChange > 0  ? AdPlots.BrightTextBrush : AdPlots.NegativeTextBrush, updateTextRight - Args.G.MeasureString(volumeChangeText, AdPlots.PlainFont).Width, textY);
                                }
                            }
                        }
                        //
                        // Draw a Red or Green Alert on the left if Volume Change is currently Lingering:
                        //
                        drawAlert(liiEnumerator.Current);
                    }
                }
            }
        }
        //
        #endregion
        //
        //
        #region All Time Highs mode: Max LII volume only, nothing changing.
        //
        private void plotAllTimeHighs()
        {
            // Range maxima come back from GetAllTimeHighs, and global maxima from
            // GetAllTimeHighVolumes.
            long allHighVol, allHighChg, allHighVolGlobal, allHighChgGlobal;
            List<HighPricePair> allList = LiiPriceLadder.GetAllTimeHighs(Args.Min, Args.Max, out allHighVol, out allHighChg);
            // A nonpositive range high means nothing to draw, and returning here also avoids
            // dividing by zero.
            if (allHighVol <= 0)
            {
                return;
            }
            // Bars are scaled to the highest all-time volume inside the visible range, not the
            // global one.
            maxPriceVolume = allHighVol;
            LiiPriceLadder.GetAllTimeHighVolumes(out allHighVolGlobal, out allHighChgGlobal);
            //
            foreach (HighPricePair hpair in allList)
            {
                // Each pair carries two price entries: the highest volume and the highest change,
                // which need not be at the same price.
                priceRect.Y = AdChartControl.GetYByValue(AdBars, hpair.AllTimeHighVolume.Price) - Args.PriceRectHeightHalf;
                priceRect.Width = AdPlots.LiiPriceWidth * (hpair.AllTimeHighVolume.MaxVolumeAtPriceAllTime / maxPriceVolume);
                //
                // Draw Rectangles
                //
                drawAllTimeHighRect();
                //
                // Text
                //
                if (Args.PixPerTickFitsText)
                {
                    // Font ranks the value: bold underline when it equals the global high, bold
                    // when it equals only the range high, plain otherwise. Color follows the
                    // entry's ask or bid side.
                    Args.G.DrawString(getAllTimeHighText(hpair.AllTimeHighVolume), hpair.AllTimeHighVolume.MaxVolumeAtPriceAllTime == allHighVolGlobal ? AdPlots.BoldUnderlineFont : hpair.AllTimeHighVolume.MaxVolumeAtPriceAllTime == allHighVol ? AdPlots.BoldFont : AdPlots.PlainFont, hpair.AllTimeHighVolume.IsAsk ? AdPlots.SellBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque) : AdPlots.BuyBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), priceRect.X + 1f, priceRect.Y + Args.PriceRectHeightHalf - AdPlots.HalfFontHeight);
                    if (avShowLiiUpdates)
                    {
                        // The change text is right-aligned at updateTextRight and uses the pair's
                        // max-change entry, whose side sets its color.
                        var allTimeMaxChangeText = getAllTimeMaxChangeText(hpair.AllTimeMaxChange);
                        Args.G.DrawString(allTimeMaxChangeText, hpair.AllTimeMaxChange.MaxVolumeChangeAllTime == allHighChgGlobal ? AdPlots.BoldUnderlineFont : hpair.AllTimeMaxChange.MaxVolumeChangeAllTime == allHighChg ? AdPlots.BoldFont : AdPlots.PlainFont, hpair.AllTimeMaxChange.IsAsk ? AdPlots.SellBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque) : AdPlots.BuyBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), updateTextRight - Args.G.MeasureString(allTimeMaxChangeText, AdPlots.PlainFont).Width, priceRect.Y + Args.PriceRectHeightHalf - AdPlots.HalfFontHeight);
                    }
                }
            }

        }
        //
        #endregion
        //
        //
        #region Left Behind mode: Ask/Bid depth rects from the unlimited MarketDataManager IA rows, plus touches.
        //
        private void plotLeftBehindAskBidDepth()
        {
            // This layout splits sides by the live quotes, so nothing is drawn until both exist.
            if(MarketDataManager.CurrentAsk != null && MarketDataManager.CurrentBid != null)
            {
                // Scales to IA depth; the snapshot enumerator is walked only if touch options need
                // it.
                if(!trySetMaxPriceVolume(true, MarketDataManager.CurrentBid.Price, MarketDataManager.CurrentAsk.Price))
                {
                    return;
                }
                IEnumerator<IaRow> maIaEnumerator;
                // A new IA enumeration over the visible range, separate from the one already used
                // for scaling.
                using (maIaEnumerator = MarketDataManager.GetUnlimitedIaRangeEnumerator(Args.Min, Args.Max))
                {
                    while (maIaEnumerator.MoveNext())
                    {
                        // Prices at or above the live ask take ask values; every lower price takes
                        // bid values.
                        bool ask = !(maIaEnumerator.Current.Price < MarketDataManager.CurrentAsk.Price);
                        priceRect.Y = AdChartControl.GetYByValue(AdBars, maIaEnumerator.Current.Price) - Args.PriceRectHeightHalf;
                        //
                        // Draw Rectangle
                        //
                        if (maIaEnumerator.Current.Volume(ask) > 0)
                        {
                            priceRect.Width = AdPlots.LiiPriceWidth * (maIaEnumerator.Current.Volume(ask) / maxPriceVolume);
                            drawLeftBehindRect(ask);
                        }
                        //
                        // Touches
                        //
                        drawTouches(ask, maIaEnumerator.Current.Price, null, maIaEnumerator.Current);
                        //
                        // Text
                        //
                        if (maIaEnumerator.Current.Volume(ask) > 0)
                        {
                            textY = priceRect.Y + (Args.PriceRectHeightHalf) - AdPlots.HalfFontHeight;
                            if (Args.PixPerTickFitsText)
                            {
                                // Text is drawn only when the row height fits text.
                                Args.G.DrawString(getLeftBehindText(maIaEnumerator.Current.Volume(ask)), AdPlots.PlainFont, AdPlots.BrightTextBrush, priceRect.X + 1f, textY);
                            }
                        }
                    }
                }
            }
        }
        //
        #endregion
        #region Draw Touches
        ///
        /// 
        /// Draw Touches
        /// 
        private void drawTouches(bool ask, double price, LiiPriceData priceData, IaRow iaRow)
        {
            // Fills in whichever source the caller did not give; either can remain null if the
            // lookup finds nothing.
            if (priceData == null)
            {
                priceData = LiiPriceLadder.GetPriceOrLook(price, ask);
            }
            if (iaRow == null)
            {
                // On a failed lookup the out value is left for the null checks below.
                MarketDataManager.TryGetIaPrice(price, out iaRow);
            }
            // The max-touch line is drawn in the side's color and is independent of the
            // inside-touch mode.
            if (avShowLiiMaxTouches && priceData != null)
            {
                touchX = priceRect.X + AdPlots.LiiPriceWidth * (priceData.MaxVolumeAtPrice / maxPriceVolume);
                Args.G.DrawLine(ask ? AdPlots.SellPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium) : AdPlots.BuyPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium), touchX, priceRect.Y, touchX, priceRect.Bottom);
            }
            // Mode -1 stops after the max-touch line.
            if (avLiiInsideTouchesMode == -1)
            {
                return;
            }
            // Each mode below sets touchX only when its source exists and is positive. Example: X
            // 120, width 60, depth 300, max 600 gives 120 + 30 = 150.
            touchX = 0f;
            if (avLiiInsideTouchesMode == 0)
            {
                if (priceData != null)
                {
                    touchX = priceRect.X + AdPlots.LiiPriceWidth * (priceData.MaxVolumeSinceLiftLower / maxPriceVolume);
                }
            }
            else if (avLiiInsideTouchesMode == 1)
            {
                if (iaRow != null && iaRow.InitialDepth(ask) > 0)
                {
                    touchX = priceRect.X + AdPlots.LiiPriceWidth * (iaRow.InitialDepth(ask) / maxPriceVolume);
                }
            }
            else if (avLiiInsideTouchesMode == 2)
            {
                if (iaRow != null && iaRow.AcceptedDeltaInitialDepth(ask) > 0)
                {
                    touchX = priceRect.X + AdPlots.LiiPriceWidth * (iaRow.AcceptedDeltaInitialDepth(ask) / maxPriceVolume);
                }
            }
            else if (avLiiInsideTouchesMode == 3 && avLiiDisplayMode != 2 && iaRow != null && iaRow.Volume(ask) > 0)
            {
                //
                // NOTES:
                //
                // iaRow.Volume(ask) is already drawn as the rectangle in Left Behind AskBidDepth mode,
                // so it is not drawn again as a touch in that mode.

                touchX = priceRect.X + AdPlots.LiiPriceWidth * (iaRow.Volume(ask) / maxPriceVolume);
            }
            //
            // Draw Touch Lines:
            //
            if (touchX > 0)
            {
                // All inside touches share one pen whatever their side.
                Args.G.DrawLine(AdPlots.PocAlphaPen, touchX, priceRect.Y, touchX, priceRect.Bottom);
            }
        }
        //
        #endregion
        #region Draw Rectangles
        ///
        /// 
        /// Draw Normal LII Rectangles with Delta Alert colors indicating change when LingerTicks > 0:
        /// 
        private void drawPriceRect(LiiPriceData priceData)
        {
            // A shrinking level that is still lingering gets a side-colored fill (−1 for ask, 1
            // for bid), bright for a high change and brightish otherwise, with the negative-delta
            // outline.
            if (volumeChangeLingering && volumeChange < 0)
            {
                drawRect(priceRect, AdPlots.BuySellBrush(priceData.IsAsk ? -1 : 1, highVolumeChangeLingering ? AdPlotElements.Brightness.Bright : AdPlotElements.Brightness.Brightish, AdPlotElements.Alpha.MediumLow), AdPlots.NegativeDeltaPen);
            }
            else if (volumeChangeLingering && volumeChange > 0)
            {
                // A growing level that is still lingering is filled and outlined in its side
                // color, brighter for a high change.
                if (priceData.IsAsk)
                {
                    drawRect(priceRect, AdPlots.SellBrush(highVolumeChangeLingering ? AdPlotElements.Brightness.Bright : AdPlotElements.Brightness.Brightish, AdPlotElements.Alpha.MediumLow), AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
                }
                else
                {
                    drawRect(priceRect, AdPlots.BuyBrush(highVolumeChangeLingering ? AdPlotElements.Brightness.Bright : AdPlotElements.Brightness.Brightish, AdPlotElements.Alpha.MediumLow), AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
                }
            }
            else
            {
                // Not lingering, or a zero change: dim side colors.
                if (priceData.IsAsk)
                {
                    drawRect(priceRect, AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow), AdPlots.SellPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque));
                }
                else
                {
                    drawRect(priceRect, AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow), AdPlots.BuyPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque));
                }
            }
        }
        ///
        /// 
        /// Draw Alert on Left Side of LII Bar when High Volume Change Lingering:
        /// 
        private void drawAlert(LiiPriceData priceData)
        {
            // Only rows with a lingering high change get an alert; the color and outline come from
            // volumeChange, which the normal loop set for this row.
            if (!highVolumeChangeLingering)
            {
                return;
            }
            if (priceData.IsAsk)
            {
                drawRect(alertRect, AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), volumeChange < 0 ? AdPlots.NegativeDeltaPen : AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
            }
            else
            { 
                drawRect(alertRect, AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), volumeChange < 0 ? AdPlots.NegativeDeltaPen : AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
            }
            if (Args.PixPerTickFitsText)
            {
                if (highVolumeChangeLingering)
                {
                    // Centered in the strip: half the alert width minus half the glyph width, at
                    // the row's textY.
                    Args.G.DrawString(AdPlots.DoubleBang, AdPlots.PlainFont, AdPlots.MediumTextBrush, alertRect.X + (AdPlots.LiiAlertWidth * 0.5f) - (AdPlots.DoubleBangWidth * 0.5f), textY);
                }
                else
                {
                    Args.G.DrawString(AdPlots.CapitalDelta, AdPlots.PlainFont, AdPlots.MediumTextBrush, alertRect.X + (AdPlots.LiiAlertWidth * 0.5f) - (AdPlots.CapitalDeltaWidth * 0.5f), textY);
                }
            }
        }
        ///
        /// 
        /// Draw "Look" Price Rectangle:
        /// 
        private void drawLookPriceRect()
        {
            // Look rows use neutral dim colors with low alpha, so they stand apart from ask and
            // bid bars.
            drawRect(priceRect, AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Low), AdPlots.NeutralPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque));
        }
        ///
        /// 
        /// Draw Alltime High Rectangles:
        /// 
        private void drawAllTimeHighRect()
        {
            drawRect(priceRect, AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Low), AdPlots.NeutralPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque));
        }
        ///
        /// 
        /// Draw "Left Behind" Ask/Bid Depth Rectangles:
        /// 
        private void drawLeftBehindRect(bool ask)
        {
            // Ask depth uses sell colors and bid depth uses buy colors, both dim with medium
            // alpha.
            if (ask)
            {
                drawRect(priceRect, AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), AdPlots.SellPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque));
            }
            else
            {
                drawRect(priceRect, AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), AdPlots.BuyPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque));
            }
        }
        //
        // Draw the rect hollow or filled, depending on the chart's bar profile setting.
        //
        private void drawRect(RectangleF rect, Brush brush, Pen pen)
        {
            // Hollow mode draws only the pen outline; otherwise the brush fills inside the
            // outline.
            if (chartDrawBarProfilesHollow)
            {
                DrawRectInset(rect, pen);
            }
            else
            {
                DrawFilledRectInset(rect, brush, pen);
            }
        }
        //
        #endregion
        //
        #endregion
        //
        #region Text String Helper Methods
        //
        ///
        /// 
        /// getPriceText(LiiPriceData priceData)
        /// @return  Volume at the price (filtered when the LII filter is on),
        /// or an empty string when it is zero.
        /// Set hasFilteredVolume from the price data.
        /// 
        private string getPriceText(LiiPriceData priceData, out bool hasFilteredVolume)
        {
            // The flag comes from the price data itself, whether or not the LII filter switch is
            // on.
            hasFilteredVolume = priceData.HasFilteredVolume;
            var volume = priceData.Volume(filterLiiFilterOn);
            // A zero volume gives an empty string, so no text is drawn for that level.
            return volume != 0
                ? AdPlots.FormatNoMinusToDigits(volume, avLiiVolumeDigits)
                : "";
        }
        ///
        /// 
        /// Positive or Negative Volume Change @param volumeChange.
        /// 
        private string getVolumeChangeText(long volumeChange)
        {
            // Keeps the minus sign, so falling changes show as negative, unlike the volume
            // formatters.
            return AdPlots.FormatMinusToDigits(volumeChange, avLiiVolumeChangeDigits);
        }
        ///
        /// 
        /// getAllTimeHighText(LiiPriceData priceData)
        /// @return  Formatted alltime high volume at the price.
        /// 
        private string getAllTimeHighText(LiiPriceData priceData)
        {
            // Uses the volume digit setting, the same as the live volume text.
            return AdPlots.FormatNoMinusToDigits(priceData.MaxVolumeAtPriceAllTime, avLiiVolumeDigits);
        }
        ///
        /// 
        /// getAllTimeMaxChangeText(LiiPriceData priceData)
        /// @return  Formatted alltime high volume change at the price.
        /// 
        private string getAllTimeMaxChangeText(LiiPriceData priceData)
        {
            // Signed, with the change digit setting, to match the live change text.
            return AdPlots.FormatMinusToDigits(priceData.MaxVolumeChangeAllTime, avLiiVolumeChangeDigits);
        }
        ///
        /// 
        /// getLeftBehindText(long depth)
        /// @return  Formatted ask/bid depth volume.
        /// 
        private string getLeftBehindText(long depth)
        {
            // Depth is formatted without a sign, like the snapshot volumes.
            return AdPlots.FormatNoMinusToDigits(depth, avLiiVolumeDigits);
        }
        //
        #endregion
    }
}
