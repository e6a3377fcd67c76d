/*
 * Draws the chart's buy/sell print bars and owns the pop-up menu of bar settings that goes with
 * them. AdBuySellPrint is the outer UI component. It holds a nested plotter that paints each
 * visible bar and its optional heat strips, a left-strip chart button that opens a
 * ContextMenuStrip, and a queue of timed bar highlights painted behind the bars. Clicks reach
 * OnTryConsumeClick, which can open the same menu at the mouse with extra items for the clicked
 * price and bar, add a price marker, or pass the click to the composites. Settings changes arrive
 * as events: the outer class resizes its button, while the plotter caches settings, invalidates
 * itself and lays out again lazily on the next paint or property read. Market data is read under
 * the market data tree lock.
 */
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using Com.AuctionDashboard.UI.Forms.AdActions;
using Com.AuctionDashboard.UI.Forms.AdShortcutKeys;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Indicator;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.AuctionDashboard.UI {
/////////////////////////////////////////////////////////////////////////////////////////////////////////////
internal class AdBuySellPrint : AbstractAdUiComponent {
    /// <summary>
    /// Child plotter created in the constructor and added as a child. The three layout properties
    /// near the end of the outer class read through it, and OnDispose sets it to null.
    /// </summary>
    private AdBuySellPrintPlotter adBuySellPrintPlotter;
    /// <summary>
    /// Left button-strip button that opens popUpContextMenuStrip at its default position. Its
    /// height grows by one tab for each option enabled in setPopUpButtonState.
    /// </summary>
    private AdChartButton popUpButton;
    /// <summary>
    /// Built once in OnInitialize. Its Tag holds the Point of the last pop-up made at a mouse
    /// location, or null when the button opened it.
    /// </summary>
    private ContextMenuStrip popUpContextMenuStrip;
    /// <summary>
    /// Reused item, rebuilt each time a click on bar data finds a price. It is inserted at the top
    /// of the menu, and every pop-up method removes it again before showing the menu.
    /// </summary>
    private ToolStripMenuItem clickedPriceMenuItem;
    /// <summary>
    /// Reused like clickedPriceMenuItem, but inserted on every click that finds a bar, even when no
    /// price is found.
    /// </summary>
    private ToolStripMenuItem clickedBarMenuItem;
    /// <summary>
    /// Bars asked to be highlighted through HighlightBar. OnPlot paints those still returned by
    /// CurrentEvents; the queue is built with AdPlots.UserItemLingerTicks.
    /// </summary>
    private TimeStampedEventArgsQueue<HighlightBarEventArgs> highlightBarEvents;

    /// <summary>
    /// Builds the plotter, the button and the reusable menu items. The menu itself is built later
    /// in OnInitialize, and the button's click handler dereferences popUpContextMenuStrip, which
    /// exists only after that.
    /// </summary>
    internal AdBuySellPrint(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder) {
        adBuySellPrintPlotter = new AdBuySellPrintPlotter(Ad, 0);
        AddChild(adBuySellPrintPlotter);

        // Clearing Tag before showing makes a button click open the menu at the button's default
        // position rather than at the last clicked chart location. The handler then returns true
        // as the click result.
        popUpButton = new AdChartButton(Ad, int.MaxValue, AdPlots.ChartButtonSquareSize,
            (AdEventManager.AdMouseEventArgs evt) => { popUpContextMenuStrip.Tag = null; popUpPopUpContextMenuStrip(); return true; },
            AdResources.Image_BarsPopUp_3, null, null);

        // The initial texts are the raw resource strings. buildClickedPriceMenuItem and
        // buildClickedBarMenuItem replace them with formatted text before the items are ever
        // inserted into the menu.
        clickedPriceMenuItem = new ToolStripMenuItem(AdResources.BuySellPrint_ClickedPrice_Text);
        clickedBarMenuItem = new ToolStripMenuItem(AdResources.BuySellPrint_ClickedBar_Text);

        highlightBarEvents = new TimeStampedEventArgsQueue<HighlightBarEventArgs>(AdPlots.UserItemLingerTicks);

        // Registers the button on the layout manager's left strip, passing this component and 10.
        AdChartLayouManager.AddLeftButtonStripButton(popUpButton, this, 10);
    }

    /// <summary>
    /// Order matters: the menu must exist before any event handler or click can show it, and the
    /// button state is set from the current bar and auto-scale settings.
    /// </summary>
    protected override void OnInitialize() {
        createPopUpContextMenuStrip();
        setPopUpButtonState();

        // OnDispose removes all three subscriptions again.
        AdEvents.ChartEvent += handleChartEvent;
        AdEvents.BarsEvent += handleBarsEvent;
        AdChart.AutoScale.PropertyChanged += handleAutoScalePropertyChanged;

        // Visible only in display modes 0 and 2; handleChartEvent repeats the same test whenever
        // the mode changes.
        Visible = AdProps.Chart.DisplayMode == 0 || AdProps.Chart.DisplayMode == 2;
    }

    /// <summary>
    /// Picks one of four button sizes and icon sets from two flags. UseTrueAuctionBalance and
    /// BarsDataAutoScale each add one tab: both on gives the triple-tall button, one on gives
    /// double-tall, and neither gives the plain square.
    /// </summary>
    private void setPopUpButtonState() {
        // With UseTrueAuctionBalance on, the button shows a tab icon and is one size taller than
        // with it off.
        if (AdProps.Bars.UseTrueAuctionBalance) {
            if (AdChart.AutoScale.BarsDataAutoScale) {
                popUpButton.SetSize(AdPlots.ChartButtonTripleTallSquareSize);
                popUpButton.SetIcons(AdResources.Image_BarsPopUp_3_Tab_AS, null, null, true);
            } else {
                popUpButton.SetSize(AdPlots.ChartButtonDoubleTallSquareSize);
                popUpButton.SetIcons(AdResources.Image_BarsPopUp_3_Tab, null, null, true);
            }
        } else {
            if (AdChart.AutoScale.BarsDataAutoScale) {
                popUpButton.SetSize(AdPlots.ChartButtonDoubleTallSquareSize);
                popUpButton.SetIcons(AdResources.Image_BarsPopUp_3_AS, null, null, true);
            } else {
                popUpButton.SetSize(AdPlots.ChartButtonSquareSize);
                popUpButton.SetIcons(AdResources.Image_BarsPopUp_3, null, null, true);
            }
        }
    }

    /// <summary>
    /// Builds the whole settings menu once. Almost every entry is created by the action registered
    /// in AdActions for a given action type, so the entry's text and checked state come from that
    /// action.
    /// </summary>
    private void createPopUpContextMenuStrip() {
        popUpContextMenuStrip = new ContextMenuStrip();

        AdContextMenuStripHelper.InsertHeaderLabel(AdResources.BuySellPrint_ContextMenu_Bars_Text, popUpContextMenuStrip.Items);

        // Volume submenu. Separators split the market and tab figures, the true auction delta, the
        // absorption entries and the trade-size entries into groups.
        popUpContextMenuStrip.Items.Add(new ToolStripMenuItem(AdResources.ContextMenu_Volume_Text, null,
            AdActions.GetAction(typeof(Bars_VolumeDisplay_MarketVolume)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_MarketDelta)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_TabVolume)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_TabDelta)).CreateToolStripMenuItem(),
            new ToolStripSeparator(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_TrueAuctionDelta)).CreateToolStripMenuItem(),
            new ToolStripSeparator(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_Absorption)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_AbsorptionDelta)).CreateToolStripMenuItem(),
            new ToolStripSeparator(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_WeightedAverageTradeSize)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_AverageTradeSize)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_VolumeDisplay_MaxTradeSize)).CreateToolStripMenuItem()
        ));

        // Display submenu: display modes, the profile style submenu, value area and POC toggles,
        // the heat toggle and submenu, the bar TAV toggle and the APVS item.
        var displayMenu = new ToolStripMenuItem(AdResources.ContextMenu_Display_Text);
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_DisplayMode_VolumesAndTad)).CreateToolStripMenuItem());
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_DisplayMode_VolumesAndProfiles)).CreateToolStripMenuItem());
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_DisplayMode_VolumesOnly)).CreateToolStripMenuItem());
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_DisplayMode_ProfilesOnly)).CreateToolStripMenuItem());
        displayMenu.DropDownItems.Add(new ToolStripSeparator());

        displayMenu.DropDownItems.Add(new ToolStripMenuItem(AdResources.ContextMenu_Profiles_Text, null,
            AdActions.GetAction(typeof(Bars_ProfileDisplay_Normal)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_ProfileDisplay_HighVolumeOnTips)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_ProfileDisplay_Centered)).CreateToolStripMenuItem()
        ));
        displayMenu.DropDownItems.Add(new ToolStripSeparator());
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_ShowValueArea)).CreateToolStripMenuItem());
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_ShowPoc)).CreateToolStripMenuItem());
        displayMenu.DropDownItems.Add(new ToolStripSeparator());

        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_BarsHeat_ShowHeat)).CreateToolStripMenuItem());
        var heatMenu = new ToolStripMenuItem(AdResources.BuySellPrint_ContextMenu_Heat_Text); //Bars Heat submenu
        heatMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_BarsHeat_HeatShowsUnsatisfiedVolume)).CreateToolStripMenuItem());
        heatMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_BarsHeat_HeatShowsFrequency)).CreateToolStripMenuItem());
        heatMenu.DropDownItems.Add(new ToolStripSeparator());
        // The Graphics from the chart panel is used only to size this label and is disposed right
        // after.
        using (Graphics graphics = AdChartPanel.CreateGraphics())
            heatMenu.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(graphics, AdResources.Strategies_BarsHeatThreshold_Text));
        // Threshold combo box. Its five entries map by index, 0 to 4, onto
        // AdProps.Strategies.BarsHeatThreshold, the same index GetBarsHeatBrush turns into a ratio
        // multiplier.
        var heatThreshold = new ToolStripComboBox();
        heatThreshold.Items.Add(new ToolStripMenuItem(AdResources.Strategies_BarsHeatThresholdVeryLow_Text));
        heatThreshold.Items.Add(new ToolStripMenuItem(AdResources.Strategies_BarsHeatThresholdLow_Text));
        heatThreshold.Items.Add(new ToolStripMenuItem(AdResources.Strategies_BarsHeatThresholdMedium_Text));
        heatThreshold.Items.Add(new ToolStripMenuItem(AdResources.Strategies_BarsHeatThresholdHigh_Text));
        heatThreshold.Items.Add(new ToolStripMenuItem(AdResources.Strategies_BarsHeatThresholdVeryHigh_Text));
        heatThreshold.SelectedIndex = AdProps.Strategies.BarsHeatThreshold;
        // DropDownList allows only the listed entries to be chosen; no free text can be typed.
        heatThreshold.DropDownStyle = ComboBoxStyle.DropDownList;
        // Keeps the combo box in step when the threshold is changed elsewhere. When the index
        // actually changes, setting SelectedIndex here also raises SelectedIndexChanged, which
        // writes the same value back and refreshes the chart.
        var barsHeatChanged = Ad.AdEvents.UiHandler(false, (object sender, AdStrategiesEventArgs e) => {
            heatThreshold.SelectedIndex = AdProps.Strategies.BarsHeatThreshold;
            e.RequestUiRefresh();
        });
        // Writes the user's choice into the strategies properties and repaints the chart at once.
        var heatThresholdChanged = new EventHandler((object sender, EventArgs e) => {
            AdProps.Strategies.BarsHeatThreshold = heatThreshold.SelectedIndex;
            AdChart.RefreshNowAsync();
        });
        // Declared as null first so the lambda below can refer to itself and unsubscribe itself.
        EventHandler heatThresholdDisposed = null;
        // Runs when the combo box is disposed. It detaches all three handlers, so StrategiesEvent
        // no longer calls into the disposed control.
        heatThresholdDisposed = (object sender, EventArgs e) => {
            AdEvents.StrategiesEvent -= barsHeatChanged;
            heatThreshold.SelectedIndexChanged -= heatThresholdChanged;
            heatThreshold.Disposed -= heatThresholdDisposed;
        };
        AdEvents.StrategiesEvent += barsHeatChanged;
        heatThreshold.SelectedIndexChanged += heatThresholdChanged;
        heatThreshold.Disposed += heatThresholdDisposed;
        heatMenu.DropDownItems.Add(heatThreshold);
        displayMenu.DropDownItems.Add(heatMenu);

        displayMenu.DropDownItems.Add(new ToolStripSeparator());
        displayMenu.DropDownItems.Add(AdActions.GetAction(typeof(Bars_ShowBarTav)).CreateToolStripMenuItem());

        displayMenu.DropDownItems.Add(new ToolStripSeparator());
        // Kept in a local because it is also passed to SimulateDoNotDismissWhenClickedEveryItem
        // below.
        ToolStripMenuItem apvsDisplayedToolStripMenuItem = AdActions.GetAction(typeof(Bars_ApvsDisplayed)).CreateToolStripMenuItem(); //APVS submenu
        displayMenu.DropDownItems.Add(apvsDisplayedToolStripMenuItem);

        popUpContextMenuStrip.Items.Add(displayMenu);

        popUpContextMenuStrip.Items.Add(
            new ToolStripMenuItem(AdResources.ContextMenu_ProfileScaling_Text, null,
            AdActions.GetAction(typeof(Bars_ScaleProfilesEntireSession)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_ScaleProfilesVisibleBars)).CreateToolStripMenuItem(),
            AdActions.GetAction(typeof(Bars_ScaleProfilesIndividually)).CreateToolStripMenuItem()
        ));

        popUpContextMenuStrip.Items.Add(new ToolStripSeparator());

        popUpContextMenuStrip.Items.Add(AdActions.GetAction(typeof(Bars_ZoomWide)).CreateToolStripMenuItem());
        popUpContextMenuStrip.Items.Add(AdActions.GetAction(typeof(Bars_ZoomMedium)).CreateToolStripMenuItem());
        popUpContextMenuStrip.Items.Add(AdActions.GetAction(typeof(Bars_ZoomNarrow)).CreateToolStripMenuItem());
        popUpContextMenuStrip.Items.Add(AdActions.GetAction(typeof(Bars_ZoomOut)).CreateToolStripMenuItem());

        popUpContextMenuStrip.Items.Add(new ToolStripSeparator());

        popUpContextMenuStrip.Items.Add(new ToolStripMenuItem(AdResources.ContextMenu_Tips_Text, null,
            AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_Tip_ShiftClick, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice))),
            new ToolStripSeparator(),
            AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_Tip_AltClick, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddCompositeElementAtPrice)))));

        // Called after every item is added, so the helper receives the complete item tree. It also
        // gets the pop-up method as the way to show the menu again, and the APVS item separately.
        AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(popUpContextMenuStrip.Items, popUpPopUpContextMenuStrip, apvsDisplayedToolStripMenuItem);
    }

    /// <summary>
    /// Shows the menu without clicked-item entries. It removes any clicked price or bar item left
    /// from an earlier click, then opens at the Point in Tag, or at the button's default place when
    /// Tag is null after a button click.
    /// </summary>
    private void popUpPopUpContextMenuStrip() {
        // Removal order matters for the separator. The items sit as price, bar, separator, so
        // removing the price item leaves the bar item at index 0 and nothing more goes. Once the
        // bar item is removed, the separator is at index 0 and is removed as well.
        if (popUpContextMenuStrip.Items.Contains(clickedPriceMenuItem)) {
            popUpContextMenuStrip.Items.Remove(clickedPriceMenuItem);
            if (popUpContextMenuStrip.Items[0] is ToolStripSeparator)
                popUpContextMenuStrip.Items.RemoveAt(0);
        }
        if (popUpContextMenuStrip.Items.Contains(clickedBarMenuItem)) {
            popUpContextMenuStrip.Items.Remove(clickedBarMenuItem);
            if (popUpContextMenuStrip.Items[0] is ToolStripSeparator)
                popUpContextMenuStrip.Items.RemoveAt(0);
        }
        // Tag is a boxed Point here: the other overloads set it and the button handler clears it.
        if (popUpContextMenuStrip.Tag != null)
            popUpButton.PopupContextMenuStrip(popUpContextMenuStrip, (Point) popUpContextMenuStrip.Tag);
        else
            popUpButton.PopupContextMenuStrip(popUpContextMenuStrip);
    }

    /// <summary>
    /// Used when the pop-up gesture finds no bar data. It does the same clean-up as the
    /// parameterless overload, then stores the location in Tag so that a later re-show reuses it.
    /// </summary>
    private void popUpPopUpContextMenuStrip(Point location) {
        if (popUpContextMenuStrip.Items.Contains(clickedPriceMenuItem)) {
            popUpContextMenuStrip.Items.Remove(clickedPriceMenuItem);
            if (popUpContextMenuStrip.Items[0] is ToolStripSeparator)
                popUpContextMenuStrip.Items.RemoveAt(0);
        }
        if (popUpContextMenuStrip.Items.Contains(clickedBarMenuItem)) {
            popUpContextMenuStrip.Items.Remove(clickedBarMenuItem);
            if (popUpContextMenuStrip.Items[0] is ToolStripSeparator)
                popUpContextMenuStrip.Items.RemoveAt(0);
        }
        popUpContextMenuStrip.Tag = location;
        popUpButton.PopupContextMenuStrip(popUpContextMenuStrip, location);
    }

    /// <summary>
    /// Always builds the clicked-bar entry, and builds the clicked-price entry only when
    /// clickedPrice is not null. Each is inserted at index 0, so the final top order is price, bar,
    /// separator, then the rest of the menu.
    /// </summary>
    private void popUpPopUpContextMenuStrip(Point location, PriceData clickedPrice, BarData clickedBar) {
        if (popUpContextMenuStrip.Items.Contains(clickedPriceMenuItem)) {
            popUpContextMenuStrip.Items.Remove(clickedPriceMenuItem);
            if (popUpContextMenuStrip.Items[0] is ToolStripSeparator)
                popUpContextMenuStrip.Items.RemoveAt(0);
        }
        if (popUpContextMenuStrip.Items.Contains(clickedBarMenuItem)) {
            popUpContextMenuStrip.Items.Remove(clickedBarMenuItem);
            if (popUpContextMenuStrip.Items[0] is ToolStripSeparator)
                popUpContextMenuStrip.Items.RemoveAt(0);
        }
        // The separator goes in first and so ends up below the items inserted after it.
        popUpContextMenuStrip.Items.Insert(0, new ToolStripSeparator());
        buildClickedBarMenuItem(clickedBar);
        popUpContextMenuStrip.Items.Insert(0, clickedBarMenuItem);
        // A bar found with no data at the clicked price gets only the bar entry.
        if (clickedPrice != null) {
            buildClickedPriceMenuItem(clickedPrice);
            popUpContextMenuStrip.Items.Insert(0, clickedPriceMenuItem);
        }
        popUpContextMenuStrip.Tag = location;
        popUpButton.PopupContextMenuStrip(popUpContextMenuStrip, location);
    }

    /// <summary>
    /// Fills the clicked-price submenu with: max buy and sell tick sizes, max penetrated sizes,
    /// absorbed offers and bids, and the first and last touch with time, side and volume. The
    /// market data tree lock is held throughout because every value is read from the shared data
    /// tree.
    /// </summary>
    private void buildClickedPriceMenuItem(PriceData clickedPrice) {
        lock (Ad.AdMarketData.MarketDataTreeLock) {
            // Cleared first because the same item object is reused for every click.
            clickedPriceMenuItem.DropDownItems.Clear();
            clickedPriceMenuItem.Text = String.Format(AdResources.BuySellPrint_ClickedPrice_Text, clickedPrice.Price);
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_MaxBuy, clickedPrice.MaxTickSize(TickType.Up))));
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_MaxSell, clickedPrice.MaxTickSize(TickType.Down))));
            clickedPriceMenuItem.DropDownItems.Add(new ToolStripSeparator());
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_MaxPenetratedBuy, clickedPrice.MaxPenetratedTickSize(true))));
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_MaxPenetratedSell, clickedPrice.MaxPenetratedTickSize(false))));
            clickedPriceMenuItem.DropDownItems.Add(new ToolStripSeparator());
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_AbsorbedOffers, clickedPrice.AbsorbedOffers)));
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_AbsorbedBids, clickedPrice.AbsorbedBids)));
            clickedPriceMenuItem.DropDownItems.Add(new ToolStripSeparator());
            // Each touch label gets two formatted strings: the time, then the side and the volume.
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G,
                String.Format(AdResources.BuySellPrint_ClickedItem_FirstTouch_Time, clickedPrice.FirstTick.Time),
                String.Format(AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString(clickedPrice.FirstTick.TickType), clickedPrice.FirstTick.Volume)
            ));
            clickedPriceMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G,
                String.Format(AdResources.BuySellPrint_ClickedItem_LastTouch_Time, clickedPrice.LastTick.Time),
                String.Format(AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString(clickedPrice.LastTick.TickType), clickedPrice.LastTick.Volume)
            ));
        }
    }

    /// <summary>
    /// Same as buildClickedPriceMenuItem but for the whole bar and without the penetrated sizes.
    /// The title shows the bar's time taken from AdBars.
    /// </summary>
    private void buildClickedBarMenuItem(BarData clickedBar) {
        lock (Ad.AdMarketData.MarketDataTreeLock) {
            clickedBarMenuItem.DropDownItems.Clear();
            clickedBarMenuItem.Text = String.Format(AdResources.BuySellPrint_ClickedBar_Text, AdBars.GetTime(clickedBar.BarId));
            clickedBarMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_MaxBuy, clickedBar.MaxTickSize(TickType.Up))));
            clickedBarMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_MaxSell, clickedBar.MaxTickSize(TickType.Down))));
            clickedBarMenuItem.DropDownItems.Add(new ToolStripSeparator());
            clickedBarMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_AbsorbedOffers, clickedBar.AbsorbedOffers)));
            clickedBarMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G, String.Format(AdResources.BuySellPrint_ClickedItem_AbsorbedBids, clickedBar.AbsorbedBids)));
            clickedBarMenuItem.DropDownItems.Add(new ToolStripSeparator());
            clickedBarMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G,
                String.Format(AdResources.BuySellPrint_ClickedItem_FirstTouch_Time, clickedBar.FirstTick.Time),
                String.Format(AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString(clickedBar.FirstTick.TickType), clickedBar.FirstTick.Volume)
            ));
            clickedBarMenuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(Args.G,
                String.Format(AdResources.BuySellPrint_ClickedItem_LastTouch_Time, clickedBar.LastTick.Time),
                String.Format(AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString(clickedBar.LastTick.TickType), clickedBar.LastTick.Volume)
            ));
        }
    }

    /// <summary>
    /// Removes the OnInitialize subscriptions and disposes the menu. The combo box's own
    /// StrategiesEvent subscription is dropped by the Disposed handler set up in
    /// createPopUpContextMenuStrip.
    /// </summary>
    protected override void OnDispose() {
        AdEvents.ChartEvent -= handleChartEvent;
        AdEvents.BarsEvent -= handleBarsEvent;
        AdChart.AutoScale.PropertyChanged -= handleAutoScalePropertyChanged;
        adBuySellPrintPlotter = null;
        if (popUpContextMenuStrip != null)
            popUpContextMenuStrip.Dispose();
    }

    /// <summary>
    /// A display mode change toggles visibility. An auto-scale change redraws the button, because
    /// its size depends on the auto-scale flag.
    /// </summary>
    private void handleChartEvent(object sender, AdChartEventArgs e) {
        if (e.State == AdChartEventArgsState.DisplayModeChanged) {
            Visible = AdProps.Chart.DisplayMode == 0 || AdProps.Chart.DisplayMode == 2;
        } else if (e.State == AdChartEventArgsState.AutoScaleChanged) {
            setPopUpButtonState();
        }
    }

    /// <summary>
    /// Bar settings include UseTrueAuctionBalance, one of the two flags that size the button.
    /// </summary>
    private void handleBarsEvent(object sender, AdBarsEventArgs e) {
        if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
            setPopUpButtonState();
    }

    /// <summary>
    /// Matches the property by its name as a string; only BarsDataAutoScale affects the button.
    /// </summary>
    private void handleAutoScalePropertyChanged(object sender, AdPropertyChangedEventArgs e) {
        if (e.State == "BarsDataAutoScale")
            setPopUpButtonState();
    }

    /// <summary>
    /// Paints a gradient band behind each highlighted bar still in the queue and skips bars outside
    /// the painted range.
    /// </summary>
    protected override void OnPlot() {
        foreach (HighlightBarEventArgs e in highlightBarEvents.CurrentEvents) {
            if (e.BarId >= Ad.FirstBarIndexPainted && e.BarId <= Ad.LastBarIndexPainted) {
                // The band is at least the DPI-scaled 20 wide and widens to the full bar space on
                // wide bars. For example, with a scaled width of 20 and a BarSpace of 12, the band
                // is 20 wide and starts 10 left of the bar's x.
                var perimeter = Math.Max(AdPlots.GetDpiScaledWidth(20f), AdChartLayouManager.BarSpace);
                var x = AdChartControl.GetXByBarIdx(AdBars, e.BarId) - (perimeter * .5f);
                DrawVerticalGradientRectInset(x, Bounds.Y, perimeter, Bounds.Height, AdPlots.BarBehindHighlightBrush1, AdPlots.BarBehindHighlightBrush2, AdPlots.ControlOutlinePenDim);
            }
        }
    }

    /// <summary>
    /// Picks one of three actions by modifier keys: the pop-up gesture opens the menu, the
    /// add-at-price gesture adds a marker, and any other click goes to the composites.
    /// </summary>
    protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt) {
        if (AdShortcutKeys.MouseGestures.IsGestureModifiers(AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu, evt.Control, evt.Shift, evt.Alt, false)) {
            double clickOpenInterestBoundary;
            int barIdClicked;
            float x, y;
            // Both the price and the bar must resolve. clickOpenInterestBoundary is the clicked
            // price value passed on to GetPriceData.
            if (AdChart.TryGetPriceClicked(evt.Location, out clickOpenInterestBoundary) && AdChart.TryGetBarClicked(evt.Location, out barIdClicked, out x, out y)) {
                BarData barData = null;
                PriceData priceData = null;
                // The bar and price lookups run under the lock. The menu is built after the lock
                // is released, and its builders take the lock again.
                lock (Ad.AdMarketData.MarketDataTreeLock)
                    if (Ad.AdMarketData.SessionData.TryGetBar(barIdClicked, out barData))
                        priceData = barData.GetPriceData(clickOpenInterestBoundary);
                // A found bar is enough; priceData may be null, and then only the bar entry is
                // added.
                if (barData != null) {
                    popUpPopUpContextMenuStrip(evt.Location, priceData, barData);
                    return true;
                }
            }
            // Falls back to the plain menu at the mouse when the click misses the price or the
            // bar, or the bar has no data, so the pop-up gesture always returns true.
            popUpPopUpContextMenuStrip(evt.Location);
            return true;
        } else if (AdShortcutKeys.MouseGestures.IsGestureModifiers(AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice, evt.Control, evt.Shift, evt.Alt, false)) {
            return tryAddExtendedLine(evt.Location);
        } else {
            // The composites' return value decides whether the click is consumed.
            return Ad.AdComposites.TryHandleClick(evt);
        }
    }

    /// <summary>
    /// Queues a highlight for barId and asks for a repaint so that OnPlot draws it.
    /// </summary>
    internal void HighlightBar(int barId) {
        highlightBarEvents.TryEnqueue(new HighlightBarEventArgs(barId));
        AdChart.RefreshAsync();
    }

    /// <summary>
    /// Returns true only when the chosen values are usable. The out values are assigned even when
    /// it returns false: as -1 in the fallback case, or as the raw values from the first two
    /// sources, at least one of which is not positive.
    /// </summary>
    internal bool GetHighLow(BarData barData, out double high, out double low) { //the underlying price data of the bar used for high/low depends on UI settings and price data availability
        double max, min, ohlcHigh, ohlcLow;
        bool maxMinValid, ohlcValid, highLowValid;
        lock (Ad.AdMarketData.MarketDataTreeLock) {
            // Sources 0 and 1, and any negative value, use the bar's max high and min low. Source
            // 2 uses the bar's OHLC values, and any higher source uses the highest and lowest
            // price nodes.
            if (AdProps.Bars.ChartingOhlcSource <= 1) {
                max = barData.MaxHigh;
                min = barData.MinLow;
                maxMinValid = max > 0 && min > 0; //max/min high/low is valid if it is > 0
                high = max;
                low = min;
                highLowValid = maxMinValid;
            } else if (AdProps.Bars.ChartingOhlcSource == 2) {
                ohlcHigh = barData.BarOhlcHigh;
                ohlcLow = barData.BarOhlcLow;
                ohlcValid = ohlcHigh > 0 && ohlcLow > 0; //ohlc high/low is valid if it is > 0
                high = ohlcHigh;
                low = ohlcLow;
                highLowValid = ohlcValid;
            } else if (barData.Highest != null && barData.Lowest != null) { //else fallback from unsupported alternatives
                high = barData.Highest.Price;
                low = barData.Lowest.Price;
                highLowValid = true;
            } else {
                high = -1;
                low = -1;
                highLowValid = false;
            }
        }
        return highLowValid;
    }

    /// <summary>
    /// Same contract as GetHighLow, but the source mapping differs: sources 0 and 2 read the OHLC
    /// open and close, while 1 and any other value use the open and close price nodes.
    /// </summary>
    internal bool GetOc(BarData barData, out double open, out double close) { //the underlying price data of the bar used for open/close depends on UI settings and price data availability
        double ot, cl;
        bool otClValid;
        lock (Ad.AdMarketData.MarketDataTreeLock) {
            if (AdProps.Bars.ChartingOhlcSource == 0 || AdProps.Bars.ChartingOhlcSource == 2) {
                ot = barData.BarOhlcOpen;
                cl = barData.BarOhlcClose;
                otClValid = ot > 0 && cl > 0; //ohlc open/close is valid if it is > 0
                open = ot;
                close = cl;
            } else if (barData.OpenPrice != null && barData.ClosePrice != null) { //else fallback to the bar's open and close prices
                open = barData.OpenPrice.Price;
                close = barData.ClosePrice.Price;
                otClValid = true;
            } else {
                open = -1;
                close = -1;
                otClValid = false;
            }
        }
        return otClValid;
    }

    /// <summary>
    /// These three properties lay the plotter out again first if it is invalidated, so they give
    /// current values even before the next paint.
    /// </summary>
    internal bool IsAboveMinTextBarSpace {
        get { return adBuySellPrintPlotter.IsAboveMinTextBarSpace; }
    }

    internal bool IsAboveMinProfileBarSpace {
        get { return adBuySellPrintPlotter.IsAboveMinProfileBarSpace; }
    }

    internal float BarOutlineSpacing {
        get { return adBuySellPrintPlotter.BarOutlineSpacing; }
    }

    /// <summary>
    /// Returns true only when both lookups succeed and a new marker is added. A click on an
    /// existing marker returns false, so OnTryConsumeClick does not consume it.
    /// </summary>
    private bool tryAddExtendedLine(Point chartPanelPoint) {
        double clickOpenInterestBoundary;
        int barIdClicked;
        float x, y;

        return AdChart.TryGetPriceClicked(chartPanelPoint, out clickOpenInterestBoundary)
            && AdChart.TryGetBarClicked(chartPanelPoint, out barIdClicked, out x, out y)
            && Ad.AdPriceMarkers.AddUserMarker(clickOpenInterestBoundary, barIdClicked) != null; //returns null if marker already exists
    }

    /// <summary>
    /// A bar width wide enough for the largest up or down volume of the current and all prior
    /// sessions, shown twice side by side, plus markers, outline spacing and the heat strips.
    /// </summary>
    internal int WideBarSpace {
        get {
            long max;
            lock (Ad.AdMarketData.MarketDataTreeLock) { 
                // 999 is the floor, so the text is never measured for a number below 999.
                max = Math.Max(999L, Ad.AdMarketData.SessionData.GetMaxUpDownVolume(false));
                foreach (SessionData sd in Ad.AdMarketData.SessionData.PriorSessions)
                    max = Math.Max(max, sd.GetMaxUpDownVolume(false));
            }
            using (Graphics graphics = AdChartPanel.CreateGraphics()) {
                // For example, with text 30 wide, a marker 8 wide, an outline spacing of 4 and
                // heat off, the width is 60 + 16 + 4 + 4 = 84.
                var width = graphics.MeasureString(AdPlots.FormatNoMinus(max, false), AdPlots.BoldUnderlineFont).Width * 2   //bar space enough to show the max up+down volume, twice
                    + AdPlots.MaxBarMvpMarkerSize.Width * 2  //bar space enough to show marker twice
                    + AdPlots.BarOutlineSpacing  //with a bit more
                    + (AdProps.Bars.ShowHeat ? AdPlots.BarsHeatWidth * 2 + 4 : 4); //4 extra for margins
                // Rounded up so the returned integer never falls short of the measured width.
                return (int) Math.Ceiling(width);
            }
        }
    }

    /// <summary>
    /// Paints each visible bar. It lays out a width that fits the current bar space and sets the
    /// profile scaling volumes. It then positions itself on each bar and leaves the drawing to the
    /// base class, adding heat strips beside each price level.
    /// </summary>
    private class AdBuySellPrintPlotter : AdBarDataComponent {
        private bool drawHeat;
        private float heatWidth;
        private float plotterWidth;
        private bool barsShowHeat;
        private int strategiesBarsHeatMode;
        private int barsScaleProfiles;
        private double strategiesBarsHeatThreshold;

        internal AdBuySellPrintPlotter(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(BarDataType.BarData, ad, plotZOrder) {
            Enabled = false;
            UsePropertyListeners = true;
            WatchHighLow = false;
        }

        /// <summary>
        /// Caches the settings used while painting. The event handlers below refresh them, instead
        /// of reading AdProps on every paint.
        /// </summary>
        protected override void OnInitialize() {
            base.OnInitialize();
            // Doubled because a heat strip BarsHeatWidth wide is drawn on each side of the bar.
            heatWidth = AdPlots.BarsHeatWidth * 2;
            barsShowHeat = AdProps.Bars.ShowHeat;
            barsScaleProfiles = AdProps.Bars.ScaleProfiles;
            strategiesBarsHeatMode = AdProps.Strategies.BarsHeatMode;
            strategiesBarsHeatThreshold = AdProps.Strategies.BarsHeatThreshold;
            AdEvents.PlotElementsEvent += handlePlotElementsEvent;
            AdEvents.ChartControlEvent += handleChartControlEvent;
        }

        protected override void OnDispose() {
            AdEvents.PlotElementsEvent -= handlePlotElementsEvent;
            AdEvents.ChartControlEvent -= handleChartControlEvent;
            base.OnDispose();
        }

        /// <summary>
        /// Profile scaling is read at paint time, so it is simply updated. A heat toggle changes
        /// the plotter width, so it invalidates the layout.
        /// </summary>
        protected override void HandleAdBarsEvent(object sender, AdBarsEventArgs e) {
            base.HandleAdBarsEvent(sender, e);
            if (e.State == AdBarsEventArgsState.BarsSettingsChanged) {
                barsScaleProfiles = AdProps.Bars.ScaleProfiles;
                // Only an actual change of ShowHeat invalidates, so unrelated bar settings cause
                // no new layout.
                if (barsShowHeat != AdProps.Bars.ShowHeat) {
                    barsShowHeat = AdProps.Bars.ShowHeat;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Mode and threshold only affect which brush is chosen, so no new layout is needed.
        /// </summary>
        protected override void HandleStrategiesEvent(object sender, AdStrategiesEventArgs e) {
            base.HandleStrategiesEvent(sender, e);
            if (e.State == AdStrategiesEventArgsState.BarsHeatSettingsChanged) {
                strategiesBarsHeatMode = AdProps.Strategies.BarsHeatMode;
                strategiesBarsHeatThreshold = AdProps.Strategies.BarsHeatThreshold;
            }
        }

        /// <summary>
        /// Plot parameters can change BarsHeatWidth, which changes the width left for the bar.
        /// </summary>
        private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e) {
            if (e.State == AdPlotElementsEventArgsState.PlotParametersChanged) { //plot parameters modified
                heatWidth = AdPlots.BarsHeatWidth * 2;

                Invalidate();
            }
        }

        /// <summary>
        /// X-scale changes alter BarSpace, which drives every width computed in setPlotterWidth.
        /// </summary>
        private void handleChartControlEvent(object sender, AdChartControlEventArgs e) {
            if (e.State == AdChartControlEventArgsState.ChartXScaleChanged)
                Invalidate();
        }

        /// <summary>
        /// Compares the laid-out width, after any heat strips are subtracted, against the minimum
        /// needed for text.
        /// </summary>
        internal bool IsAboveMinTextBarSpace {
            get {
                if (IsInvalidated) { setWidth(); FinishLayout(); }
                return plotterWidth >= AdPlots.MinTextWidth;
            }
        }

        internal bool IsAboveMinProfileBarSpace {
            get {
                if (IsInvalidated) { setWidth(); FinishLayout(); }
                return plotterWidth >= AdPlots.MinProfileWidth;
            }
        }
        
        /// <summary>
        /// The space around the plot inside the bar space, never negative. It includes the heat
        /// strips when they are drawn.
        /// </summary>
        internal float BarOutlineSpacing {
            get {
                if (IsInvalidated) { setWidth(); FinishLayout(); }
                return Math.Max(0, AdChartLayouManager.BarSpace - plotterWidth);
            }
        }

        /// <summary>
        /// Chooses the outline spacing by how wide the bar space is, from the tightest tier to the
        /// widest, then subtracts the heat strips if they fit. For example, with BarSpace 40,
        /// BarOutlineSpacing 4 in the widest tier and heatWidth 8, plotterWidth starts at 36. If 36
        /// is at least MinTextWidth + 8, heat is drawn and 28 remains.
        /// </summary>
        private void setPlotterWidth() {
            // Only this narrowest tier clamps the result at zero.
            if (AdChartLayouManager.BarSpace < AdPlots.MicroWidth + AdPlots.MicroBarOutlineSpacing) {
                plotterWidth = Math.Max(0, AdChartLayouManager.BarSpace - AdPlots.MicroBarOutlineSpacing);
            } else if (AdChartLayouManager.BarSpace < AdPlots.MinProfileWidth + AdPlots.MinProfileBarOutlineSpacing) {
                plotterWidth = AdChartLayouManager.BarSpace - AdPlots.MinProfileBarOutlineSpacing;
            } else if (AdChartLayouManager.BarSpace < AdPlots.MinTextWidth + AdPlots.MinTextBarOutlineSpacing) {
                plotterWidth = AdChartLayouManager.BarSpace - AdPlots.MinTextBarOutlineSpacing;
            } else {
                plotterWidth = AdChartLayouManager.BarSpace - AdPlots.BarOutlineSpacing; //width available for plotting
            }
            // setDrawHeat also stores its result in drawHeat, so this call decides what
            // OnPriceLoop draws.
            if (setDrawHeat(plotterWidth))
                plotterWidth -= heatWidth;  //reduces plotterWidth by heatWidth if heat is to be drawn
        }

        /// <summary>
        /// Heat is drawn only when the width left after both strips still reaches MinTextWidth.
        /// </summary>
        private bool setDrawHeat(float width) {
            return drawHeat = (barsShowHeat && width >= AdPlots.MinTextWidth + heatWidth); //set drawHeat
        }

        /// <summary>
        /// SetWidth must receive the final width, after heat has been subtracted.
        /// </summary>
        private void setWidth() {
            setPlotterWidth();
            SetWidth(plotterWidth); //sets the width and calls layout
        }

        /// <summary>
        /// Walks the visible bars from left to right. Each bar with data gets its scaling volumes
        /// set, then PlotFor, SetBounds and base.OnPlot draw it at the bar's x.
        /// </summary>
        protected override void OnPlot() {
            if (IsInvalidated) { setWidth(); FinishLayout(); }
            // Painted indices can be negative, so both are clamped to 0.
            int firstBarIndexVisible = Math.Max(0, Ad.FirstBarIndexPainted);
            int lastBarIndexVisible = Math.Max(0, Ad.LastBarIndexPainted);
            // Scaling mode 1 takes one scale from the visible range. It is fetched once per paint,
            // and only when any session has a first tick; ProfileStyle 2 uses separate down and up
            // volumes.
            if (barsScaleProfiles == 1 && Ad.AdMarketData.SessionData.FirstTickAllSesions != null) {
                if (ProfileStyle == 2)
                    PriceScaleDownUpVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleDownUpVolumesForRange(firstBarIndexVisible, lastBarIndexVisible);
                else
                    PriceScaleVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleVolumesForRange(firstBarIndexVisible, lastBarIndexVisible);
            }
            BarData barData = null;
            SessionData scaleSessionData = null;
            for (int barId = firstBarIndexVisible; barId <= lastBarIndexVisible; barId++) {
                // Bars folded into a composite and bars without data are drawn as plain candles
                // instead, with the second argument telling the two cases apart.
                if (Ad.AdComposites.IsBarCovered(barId)) { //covered by composite combine
                    DrawNtCandle(barId, false);
                } else if (!Ad.AdMarketData.SessionData.TryGetBar(barId, out barData)) { //no data
                    DrawNtCandle(barId, true);
                } else {
                    if (barsScaleProfiles == 0) {
                        // Mode 0 scales by session. Consecutive bars mostly share a session, so
                        // the cache is asked again only when the parent session changes.
                        if (scaleSessionData != barData.Parent) { //parent is the session for the bar data. When session has change, fetch volumes for scaling
                            scaleSessionData = barData.Parent;
                            if (ProfileStyle == 2)
                                PriceScaleDownUpVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleDownUpVolumes(barData);
                            else
                                PriceScaleVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleVolumes(barData);
                        }
                    } else if (barsScaleProfiles == 2) { //scale based on self
                        // Mode 2 writes the bar's own maxima into elements 0 and 1 of the current
                        // arrays instead of replacing them. Element 0 takes the unflagged figure,
                        // or MaxVolumePrice's total; element 1 takes the true-flag figure, or
                        // MaxVolumePriceFiltered's. A missing price node gives 0.
                        if (ProfileStyle == 2) {
                            PriceScaleDownUpVolumes[0] = barData.GetMaxUpDownVolume(false);
                            PriceScaleDownUpVolumes[1] = barData.GetMaxUpDownVolume(true);
                        } else {
                            PriceScaleVolumes[0] = barData.MaxVolumePrice == null ? 0f : barData.MaxVolumePrice.Volume(TickType.Total);
                            PriceScaleVolumes[1] = barData.MaxVolumePriceFiltered == null ? 0f : barData.MaxVolumePriceFiltered.Volume(TickType.Total, true);
                        }
                    }
                    // PlotFor hands this bar to the base class before the bounds are set and
                    // base.OnPlot draws it.
                    PlotFor(barData);
                    // Centers this component's bounds on the bar's x by shifting left by half its
                    // width.
                    SetBounds(new float[]  { AdChartControl.GetXByBarIdx(AdBars, barId) - Bounds.Width / 2 });
                    base.OnPlot();
                }
            }
        }

        /// <summary>
        /// Heat strips for a price level are painted before the base content for that level.
        /// </summary>
        protected override void OnPriceLoop() {
            IOfCompositePair offerCompositePair;
            // Heat needs both drawHeat from the layout and composites for this price.
            if (drawHeat && Ad.AdMarketData.OfCompositeCollection.TryGetCompositesForPriceData(PriceData, out offerCompositePair)) { //draw heat left and right of bar for price level if showing heat and inside price range
                Brush brush;
                // The left strip starts BarsHeatWidth left of the bar plus 1 and is BarsHeatWidth
                // - 2 wide, so it stops 1 pixel short of the bar.
                brush = GetBarsHeatBrush(PriceData, true, offerCompositePair.Level1Composite); //left bar
                if (brush != null)
                    FillRect(Bounds.X - AdPlots.BarsHeatWidth + 1, SegmentRect.Y, AdPlots.BarsHeatWidth - 2, SegmentRect.Height, brush);
                // The right strip mirrors the left one, starting 1 pixel past Bounds.Right.
                brush = GetBarsHeatBrush(PriceData, false, offerCompositePair.Level1Composite); //right bar
                if (brush != null)
                    FillRect(Bounds.Right + 1, SegmentRect.Y, AdPlots.BarsHeatWidth - 2, SegmentRect.Height, brush);
            }
            // The base content for the level is drawn after the heat strips.
            base.OnPriceLoop();
        }

        /// <summary>
        /// Turns a price level's order-flow figures into a heat brush, or into null for no strip.
        /// </summary>
        protected Brush GetBarsHeatBrush(PriceData priceData, bool asSell, ILevel1OfComposite priceDataLevel1Composite) {
            double ratio;
            // Mode 0 takes half the excess of the side's cumulative initial accepted depth over
            // the traded volume, relative to that volume; it is zero when either figure is zero.
            // For example, a depth of 300 against a volume of 100 gives (300 - 100) / 100 * .5 =
            // 1.0. A depth below the volume gives a negative ratio and no brush.
            if (strategiesBarsHeatMode == 0) {
                if (asSell)
                    ratio = priceDataLevel1Composite.CumInitialAcceptedDepth(false) == 0 || priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) == 0 ? 0 : //denominator must be positive
                        (priceDataLevel1Composite.CumInitialAcceptedDepth(false) - priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None)) / (double) priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) * .5;
                else
                    ratio = priceDataLevel1Composite.CumInitialAcceptedDepth(true) == 0 || priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) == 0 ? 0 : //denominator must be positive
                        (priceDataLevel1Composite.CumInitialAcceptedDepth(true) - priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None)) / (double) priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) * .5;
            } else if (strategiesBarsHeatMode == 1) {
                // Mode 1 uses the ask update percentage directly and negates it for the sell side,
                // so each side can only color for its own sign.
                ratio = priceDataLevel1Composite.TrueAuctionAskUpdateCountPct;
                if (asSell)
                    ratio = -ratio;
            } else { 
                // Any other mode draws no heat.
                return null;
            }
            //ratios are adjusted by the threshold setting
            if (strategiesBarsHeatThreshold == 0) {
                // Threshold index 2 leaves the ratio unchanged; lower indexes scale it up and
                // higher ones scale it down, so a lower threshold colors more levels. For example,
                // at index 0 a ratio of 0.7 becomes about 0.865, which falls in the medium band.
                ratio *= 1.236;
            } else if (strategiesBarsHeatThreshold == 1) {
                ratio *= 1.118;
            } else if (strategiesBarsHeatThreshold == 3) {
                ratio *= .882;
            } else if (strategiesBarsHeatThreshold == 4) {
                ratio *= .764;
            }
            // The sell strip, asSell, gets the brush named for buys, and the buy strip gets the
            // one named for sells. At index 4, a raw ratio needs about 1.155 to reach the bright
            // band.
            if (ratio >= .882)
                return asSell ? AdPlots.MediumBrightBuyBrush : AdPlots.MediumBrightSellBrush;
            if (ratio >= .764)
                return asSell ? AdPlots.MediumBuyBrush : AdPlots.MediumSellBrush;
            return null; //else return no brush
        }
    }

    /// <summary>
    /// Queue entry for HighlightBar. The timestamp comes from TimeStampedEventArgs, and the only
    /// payload is the bar id.
    /// </summary>
    private class HighlightBarEventArgs : TimeStampedEventArgs {
        internal HighlightBarEventArgs(int barId) {
            BarId = barId;
        }

        internal int BarId { get; private set; }
    }
}
/////////////////////////////////////////////////////////////////////////////////////////////////////////////
}
