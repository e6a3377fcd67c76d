/*
 * Lays out the dashboard's own UI pieces around the host chart control by turning their preferred
 * sizes into that control's bar margins and bar spacing, and by placing each piece in a left
 * margin, right margin, top gutter, bottom gutter, the center, or one of two button strips.
 * Components register through the Add methods; their property-change events and the dashboard's
 * chart events only raise per-region dirty flags. Each Plot call then runs setup on all children,
 * lays out the dirty regions, clears the flags and runs finish on all children. The chart
 * control's original bar metrics are cached at initialization and written back on dispose.
 */
namespace Com.AuctionDashboard.UI
{
    using Com.AuctionDashboard.Resources;
    using Com.AuctionDashboard.UI.Forms;
    using static Com.AuctionDashboard.UI.Forms.AdActions;
    using Com.CalriNo.Util;
    using NinjaTrader.Indicator;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Package of components used to layer the AdUI over the standard NT7 ChartControl.
    /// </summary>
    internal class AdChartLayouManager : AbstractAdUiComponent
    {
        #region private
        /// <summary>
        /// Key under which BarSpace is stored in and read back from the dashboard properties.
        /// </summary>
        private static readonly string BarSpaceSerializedKey = "AdChartLayouManager.BarSpace";

        /// <summary>
        /// The chart control's bar metrics as they were before this manager changed them, captured
        /// in OnInitialize and written back in OnDispose.
        /// </summary>
        private int barSpaceCached;
        private int barWidthCached;
        private int barMarginLeftCached;
        private int barMarginRightCached;

        /// <summary>
        /// The two button strips are built in the constructor and later placed by layout(). The
        /// left strip may turn horizontal and is padded; the right strip stays vertical.
        /// </summary>
        private AdButtonStrip leftButtonStrip;
        private AdButtonStrip rightButtonStrip;

        //  managed components and requested layout area
        private SortedList<int, AbstractAdUiComponent> leftMarginComponents = new SortedList<int, AbstractAdUiComponent>(DuplicateComparer.Ascending<int>());
        /// <summary>
        /// Like the left list above, each region list is sorted by the caller's index key using the
        /// comparer from DuplicateComparer.Ascending, and its order sets the stacking order in
        /// layout.
        /// </summary>
        private SortedList<int, AbstractAdUiComponent> rightMarginComponents = new SortedList<int, AbstractAdUiComponent>(DuplicateComparer.Ascending<int>());
        private SortedList<int, AbstractAdUiComponent> topGutterComponents = new SortedList<int, AbstractAdUiComponent>(DuplicateComparer.Ascending<int>());
        private SortedList<int, AbstractAdUiComponent> bottomGutterComponents = new SortedList<int, AbstractAdUiComponent>(DuplicateComparer.Ascending<int>());
        private List<AbstractAdUiComponent> centerComponents = new List<AbstractAdUiComponent>();

        /// <summary>
        /// Extra right bar margin asked for by other dashboard code, one entry per caller key.
        /// Assigning the same key again replaces that caller's amount instead of adding to it.
        /// </summary>
        private Dictionary<object, int> adAddedBarMarginRightObjects = new Dictionary<object, int>(1);
        /// <summary>
        /// Cached sum of adAddedBarMarginRightObjects values, rebuilt by setAdAddedBarMarginRight
        /// after each add or remove.
        /// </summary>
        private int adAddedBarMarginRight = 0;

        //	plot plumbing
        private AdChartButton quickHideRightButton;
        /// <summary>
        /// Opens chartScaleContextMenu. Its highlight shows that bars data auto-scaling is off.
        /// </summary>
        private AdChartButton chartScaleButton;
        private ContextMenuStrip chartScaleContextMenu;
        /// <summary>
        /// Graphics for the chart panel, created again on every Plot and handed to Args. The
        /// volatile modifier makes a reader on another thread see the latest reference. OnDispose
        /// disposes whichever instance is current.
        /// </summary>
        private volatile Graphics chartPanelGraphics = null;
        #endregion

        #region internal
        /// <summary>
        /// Wraps the manager as an IAdChartControl, so writes to BarSpace through that interface go
        /// through this manager's clamping and margin logic and not straight to the chart control.
        /// </summary>
        internal static IAdChartControl AsIAdChartControl(AdChartLayouManager adChartLayouManager)
        {
            return new AsAdChartControl(adChartLayouManager);
        }
        /// <summary>
        /// Adapter that passes BarSpace in both directions to the wrapped manager's BarSpace
        /// property.
        /// </summary>
        internal class AsAdChartControl : IAdChartControl
        {
            private AdChartLayouManager AdChartLayouManager;

            internal AsAdChartControl(AdChartLayouManager adChartLayouManager)
            {
                AdChartLayouManager = adChartLayouManager;
            }

            /// <summary>
            /// Reads and writes are routed to AdChartLayouManager.BarSpace, so the display-mode
            /// clamp and BarWidth update in its setter apply here too.
            /// </summary>
            public int BarSpace
            {
                get
                {
                    return AdChartLayouManager.BarSpace;
                }
                set
                {
                    AdChartLayouManager.BarSpace = value;
                }
            }
        }

        /// <summary>
        /// Bar spacing used in Manager display mode, where BarSpace is forced to this value. With
        /// DefaultBarWidth 3, Manager mode always gets BarWidth 3.
        /// </summary>
        internal static readonly int DefaultBarSpace = 10;
        private static readonly int DefaultBarWidth = 3;

        /// <summary>
        /// Set by a ChartXScaleChanged event. doSetupAndLayout turns it into a right-margin
        /// relayout and then clears it.
        /// </summary>
        private bool chartXScaleIsDirty = false;
        /// <summary>
        /// The region flags start true so the first layout() call positions every region. The same
        /// flags are read by AdButtonStrip.OnSetupForLayout before doSetupAndLayout clears them.
        /// </summary>
        private bool leftLayoutIsDirty = true;
        private bool rightLayoutIsDirty = true;
        private bool topLayoutIsDirty = true;
        private bool bottomLayoutIsDirty = true;
        private bool centerLayoutIsDirty = true;

        /// <summary>
        /// Builds only the two button strips. Chart metrics, buttons, menus and event subscriptions
        /// wait for OnInitialize, since the manager starts disabled.
        /// </summary>
        internal AdChartLayouManager(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad, 0)
        {
            //	disable so children can be activated and initialized at proper time
            this.Enabled = false;

            //  strips added first
            leftButtonStrip = new AdButtonStrip(ad, 2147482637, true, true);
            // Each strip is added as a child here, but it is laid out directly by layout() and not
            // through any region list.
            AddChild(leftButtonStrip);

            rightButtonStrip = new AdButtonStrip(ad, 2147482647, false, false);
            AddChild(rightButtonStrip);
        }

        //	lifecycle methods
        protected override void OnInitialize()
        {
            // Keeps the chart control's current bar metrics so OnDispose can put them back. This
            // must run before the BarSpace assignment below changes them.
            barSpaceCached = AdChartControl.BarSpace;
            barWidthCached = AdChartControl.BarWidth;
            barMarginLeftCached = AdChartControl.BarMarginLeft;
            barMarginRightCached = AdChartControl.BarMarginRight;

            // A stored BarSpace wins. If nothing is stored or the text does not parse, the bars
            // component's medium spacing is used. Either way the BarSpace setter applies its
            // clamp.
            if (!deserialize())
            {
                BarSpace = Ad.AdBarsComponent.MediumBarSpace;
            }

            //  "quick hide" button
            quickHideRightButton =
            new AdChartButton(
                Ad,
                2147482632,
                AdPlots.ChartButtonSquareSize,
                (evt) =>
                {
                    // Flips the quick-hide property and mirrors the new value in the button
                    // highlight, so the button shows whether quick-hide is on.
                    AdProps.Av.QuickHide = !AdProps.Av.QuickHide;

                    quickHideRightButton.Highlighted = AdProps.Av.QuickHide;

                    return true;
                },
                AdResources.Image_QuickHideRight,
                null,
                AdResources.Image_QuickHideLeft);

            // Registers the button in the right strip with this manager as its parent. The strip
            // keeps the button's visibility tied to the parent's and orders buttons by the given
            // key.
            AddRightButtonStripButton(quickHideRightButton, this, -1015);

            chartScaleButton = new AdChartButton(
                Ad,
                2147482637,
                AdPlots.ChartButtonSquareSize,
                (evt) =>
                {
                    // chartScaleContextMenu is read when the button is clicked, not when the
                    // lambda is created, so building the menu further down is enough as long as no
                    // click arrives first.
                    chartScaleButton.PopupContextMenuStrip(chartScaleContextMenu, ToolStripDropDownDirection.Left);

                    return true;
                },
                AdResources.Image_SquarePushPin_WithT_White,
                null,
                null);

            AddRightButtonStripButton(chartScaleButton, this, -1010);


            // The menu has a header label followed by one item for each of the four auto-scale
            // actions, all taken from the dashboard's action registry by type.
            chartScaleContextMenu = new ContextMenuStrip();
            AdContextMenuStripHelper.InsertHeaderLabel(AdResources.AutoScale_ContextMenuLabel_Text, chartScaleContextMenu.Items);

            chartScaleContextMenu.Items.Add(Ad.AdActions.GetAction(typeof(AutoScale_BarsNeverAutoScale)).CreateToolStripMenuItem());
            chartScaleContextMenu.Items.Add(Ad.AdActions.GetAction(typeof(AutoScale_BarsAlwaysAutoScale)).CreateToolStripMenuItem());
            chartScaleContextMenu.Items.Add(Ad.AdActions.GetAction(typeof(AutoScale_BarsAutoScaleBelowText)).CreateToolStripMenuItem());
            chartScaleContextMenu.Items.Add(Ad.AdActions.GetAction(typeof(AutoScale_BarsAutoScaleWhenNarrow)).CreateToolStripMenuItem());

            //  set buttons
            setButtonProperties();

            // These handlers only set dirty flags, update button state and ask for a UI refresh.
            // The layout work itself happens in the next Plot call.
            AdEvents.AvEvent += new EventHandler<AdAvEventArgs>(handleAvEvent);
            AdEvents.PlotElementsEvent += new EventHandler<AdPlotElementsEventArgs>(handlePlotElementsEvent);
            AdEvents.ChartEvent += new EventHandler<AdChartEventArgs>(handleChartEvent);
            AdEvents.ChartControlEvent += new EventHandler<AdChartControlEventArgs>(handleChartControlEvent);
            this.AdChart.AutoScale.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handleAutoScalerPropertyChanged);

            //  serialization
            AdProps.Serializing += new EventHandler(serialize);
        }

        /// <summary>
        /// Returns false when the key is missing or its text is not an integer, and the caller then
        /// falls back to a default. A stored "12" sets BarSpace to 12 in Default mode, but to 10 in
        /// Manager mode because the setter forces it.
        /// </summary>
        private bool deserialize()
        {
            String s;
            if (!AdProps.TryGetSerialized(BarSpaceSerializedKey, out s))
            {
                return false;
            }

            int value;
            if (!int.TryParse(s, out value))
            {
                return false;
            }

            BarSpace = value;

            return true;
        }

        /// <summary>
        /// Stores the current BarSpace as text under BarSpaceSerializedKey, the same key
        /// deserialize reads.
        /// </summary>
        private void serialize(Object sender, EventArgs e)
        {
            // The handler unsubscribes itself first, so it writes at most once for each
            // subscription made in OnInitialize.
            AdProps.Serializing -= serialize;

            AdProps.AddSerialized(BarSpaceSerializedKey, BarSpace.ToString());
        }

        /// <summary>
        /// Removes every subscription made in OnInitialize. Removing with a new delegate instance
        /// works because delegates that share target and method compare equal.
        /// </summary>
        protected override void OnDispose()
        {
            AdEvents.AvEvent -= new EventHandler<AdAvEventArgs>(handleAvEvent);
            AdEvents.PlotElementsEvent -= new EventHandler<AdPlotElementsEventArgs>(handlePlotElementsEvent);
            AdEvents.ChartEvent -= new EventHandler<AdChartEventArgs>(handleChartEvent);
            AdEvents.ChartControlEvent -= new EventHandler<AdChartControlEventArgs>(handleChartControlEvent);
            this.AdChart.AutoScale.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handleAutoScalerPropertyChanged);

            // Only the most recent chart panel Graphics is held, so only that one is disposed
            // here.
            if (chartPanelGraphics != null)
            {
                chartPanelGraphics.Dispose();
            }

            if (chartScaleContextMenu != null)
            {
                chartScaleContextMenu.Dispose();
            }

            //	must happen right away as the ChartControl object is going away
            if (AdChartControl != null)
            {
                // Restores the four metrics captured in OnInitialize, undoing the margin and
                // spacing changes this manager made.
                AdChartControl.BarSpace = barSpaceCached;
                AdChartControl.BarWidth = barWidthCached;
                AdChartControl.BarMarginLeft = barMarginLeftCached;
                AdChartControl.BarMarginRight = barMarginRightCached;
            }
        }

        /// <summary>
        /// Both right-strip buttons are visible only in Default display mode and only when ShowIa
        /// or ShowLii is on. Quick-hide is highlighted while quick-hide is active; chart-scale is
        /// highlighted while bars data auto-scaling is off.
        /// </summary>
        private void setButtonProperties()
        {
            quickHideRightButton.Visible =
            chartScaleButton.Visible = (AdProps.Chart.DisplayMode == AdChartDisplayMode.Default) && (AdProps.Av.ShowIa || AdProps.Av.ShowLii);

            quickHideRightButton.Highlighted = AdProps.Av.QuickHide;
            chartScaleButton.Highlighted = !this.AdChart.AutoScale.BarsDataAutoScale;
        }

        /// <summary>
        /// Only a TypeChanged state matters, since it can change ShowIa or ShowLii and with them
        /// whether the buttons are visible.
        /// </summary>
        private void handleAvEvent(Object sender, AdAvEventArgs e)
        {
            if (e.State == AdAvEventArgsState.TypeChanged)
            {
                setButtonProperties();

                e.RequestUiRefresh();
            }
        }

        //	cause-effect pairing of events and what to do/changes to make
        private void handlePlotElementsEvent(Object sender, AdPlotElementsEventArgs e)
        {
            //  invalidate margins
            if (e.State == AdPlotElementsEventArgsState.PlotElementsAdded)
            {
                // New plot elements can change any component's preferred size, so every region is
                // marked for relayout.
                leftLayoutIsDirty = true;
                rightLayoutIsDirty = true;
                topLayoutIsDirty = true;
                bottomLayoutIsDirty = true;
                centerLayoutIsDirty = true;

                // Invalidating the strips makes layout() lay them out again and makes their
                // OnSetupForLayout recompute their size.
                leftButtonStrip.Invalidate();
                rightButtonStrip.Invalidate();

                e.RequestUiRefresh();
            }            
        }

        private void handleChartEvent(Object sender, AdChartEventArgs e)
        {
            if (e.State == AdChartEventArgsState.DisplayModeChanged)
            {
                // Sets the spacing for the new mode. Default and Wide both take the wide spacing,
                // Manager takes DefaultBarSpace, and any other mode keeps the current value.
                switch (AdProps.Chart.DisplayMode)
                {
                    case AdChartDisplayMode.Default: //   fallthrough
                    case AdChartDisplayMode.Wide: BarSpace = Ad.AdBarsComponent.WideBarSpace; break;
                    case AdChartDisplayMode.Manager: BarSpace = DefaultBarSpace; break;
                    default: break;
                }

                // Changing the display mode changes which margin allowances apply in
                // setBarMarginLeft and setBarMarginRight, so every region is marked dirty.
                leftLayoutIsDirty = true;
                rightLayoutIsDirty = true;
                topLayoutIsDirty = true;
                bottomLayoutIsDirty = true;
                centerLayoutIsDirty = true;

                setButtonProperties();

                e.RequestUiRefresh();
            }
            else
            {
                // An extra right margin added by the user changes setBarMarginRight's sum, so only
                // the right side is flagged.
                if (e.State == AdChartEventArgsState.AddedBarMarginRightChanged)
                {
                    rightLayoutIsDirty = true;
                    e.RequestUiRefresh();
                }
                else
                {
                    // An auto-scale change only affects the chart-scale button's highlight.
                    if (e.State == AdChartEventArgsState.AutoScaleChanged)
                    {
                        setButtonProperties();
                        e.RequestUiRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// No refresh is requested here. The flags wait for the next Plot call, which starts from
        /// doSetupAndLayout.
        /// </summary>
        private void handleChartControlEvent(Object sender, AdChartControlEventArgs e)
        {
            // A known property of the chart control changed, such as its bar margins or spacing,
            // so all regions are laid out again.
            if (e.State == AdChartControlEventArgsState.KnownChartControlPropertyChanged)
            {
                leftLayoutIsDirty = true;
                rightLayoutIsDirty = true;
                topLayoutIsDirty = true;
                bottomLayoutIsDirty = true;
                centerLayoutIsDirty = true;
            }
            else
            {
                // The right side is flagged through chartXScaleIsDirty, which doSetupAndLayout
                // turns into rightLayoutIsDirty.
                if (e.State == AdChartControlEventArgsState.ChartXScaleChanged)
                {
                    chartXScaleIsDirty = true;
                }
            }
        }

        /// <summary>
        /// Keeps the chart-scale button's highlight in step when the auto-scaler's
        /// BarsDataAutoScale property changes.
        /// </summary>
        private void handleAutoScalerPropertyChanged(Object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "BarsDataAutoScale")
            {
                setButtonProperties();
            }
        }

        /// <summary>
        /// Same filter as the other region handlers below. A change in visibility or preferred
        /// size, or an Invalidated notice from a component that is still invalidated, marks the
        /// left region dirty. An Invalidated notice from a component that is valid again is
        /// ignored.
        /// </summary>
        private void handleLeftComponentPropertyChanged(Object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "Visible" || e.State == "PreferredSize" || ((e.State == "Invalidated") && ((AbstractAdUiComponent)sender).IsInvalidated))
            {
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".LeftComponentPropertyChanged() evt.State=", e.State);
                leftLayoutIsDirty = true;
                e.RequestUiRefresh();
            }
        }

        private void handleRightComponentPropertyChanged(Object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "Visible" || e.State == "PreferredSize" || ((e.State == "Invalidated") && ((AbstractAdUiComponent)sender).IsInvalidated))
            {
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".RightComponentPropertyChanged() evt.State=", e.State);
                rightLayoutIsDirty = true;
                e.RequestUiRefresh();
            }
        }

        private void handleTopComponentPropertyChanged(Object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "Visible" || e.State == "PreferredSize" || ((e.State == "Invalidated") && ((AbstractAdUiComponent)sender).IsInvalidated))
            {
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".TopComponentPropertyChanged() evt.State=", e.State);
                topLayoutIsDirty = true;
                e.RequestUiRefresh();
            }
        }

        private void handleBottomComponentPropertyChanged(Object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "Visible" || e.State == "PreferredSize" || ((e.State == "Invalidated") && ((AbstractAdUiComponent)sender).IsInvalidated))
            {
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".BottomComponentPropertyChanged() evt.State=", e.State);
                bottomLayoutIsDirty = true;
                e.RequestUiRefresh();
            }
        }

        /// <summary>
        /// Center components fill the whole area between the margins no matter their own size, so
        /// unlike the other regions a Visible change does not flag the center.
        /// </summary>
        private void handleCenterComponentPropertyChanged(Object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "PreferredSize" || ((e.State == "Invalidated") && ((AbstractAdUiComponent)sender).IsInvalidated))
            {
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".CenterComponentPropertyChanged() evt.State=", e.State);
                centerLayoutIsDirty = true;
                e.RequestUiRefresh();
            }
        }

        /// <summary>
        /// Entry point for each paint. The order is: set up Args, run setup and layout, refresh the
        /// market data and plot under the data lock, notify the chart, then capture the panel
        /// graphics for mouse handling.
        /// </summary>
        internal void Plot(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, double min, double max)
        {
            // Loads this paint's graphics, bounds and value range into the shared Args before
            // anything reads Args.Bounds in layout.
            Args.Initialize(g, bounds, min, max).Dispose();

            // Listeners get a "Layout" property change only when layout() actually repositioned
            // something during this paint.
            if (doSetupAndLayout())
            {
                OnPropertyChanged("Layout");
            }

            //  ensure the latest market data values while plotting
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                // Refresh and plot share one lock hold, so the market data cannot change between
                // refreshing the values and drawing them.
                Ad.AdMarketData.OfCompositeCollection.RefreshCurrentValues();
                Plot();
            }
            this.AdChart.NotifyRefresh();

            //  provision for mouse event handling: capture graphics for the chart panel here,
            //  on the GUI window message thread
            chartPanelGraphics = AdChartPanel.CreateGraphics();
            // Args now holds the panel's own Graphics in place of the paint graphics, so later
            // mouse handling can draw on the chart panel.
            Args.ExchangeGraphics(chartPanelGraphics);
        }

        /// <summary>
        /// Runs SetupForLayout on every child, lays out, clears all dirty flags, then runs
        /// FinishLayout on every child. It returns whether layout() did any work. Flags are cleared
        /// only after setup, because the button strips' setup reads them.
        /// </summary>
        private bool doSetupAndLayout()
        {
            if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".doSetupAndLayout().");

            // A chart X-scale change changes the right bar margin, so it is folded into the right
            // flag before the strips' setup reads it.
            if (chartXScaleIsDirty)
            {
                rightLayoutIsDirty = true;
            }

            //	walk keeping children setup
            foreach (AbstractAdUiComponent component in leftMarginComponents.Values)
            {
                component.SetupForLayout();
            }

            foreach (AbstractAdUiComponent component in rightMarginComponents.Values)
            {
                component.SetupForLayout();
            }

            foreach (AbstractAdUiComponent component in topGutterComponents.Values)
            {
                component.SetupForLayout();
            }

            foreach (AbstractAdUiComponent component in bottomGutterComponents.Values)
            {
                component.SetupForLayout();
            }

            foreach (AbstractAdUiComponent component in centerComponents)
            {
                component.SetupForLayout();
            }

            // The strips go last so they see the dirty flags as they stood when this paint began.
            leftButtonStrip.SetupForLayout();
            rightButtonStrip.SetupForLayout();

            //	layout depends on components having up-to-date preferred sizes
            bool layoutChanged = layout();

            //	turn off all flags (also initialized to "true" initially so that first time through layout executes)
            leftLayoutIsDirty = false;
            rightLayoutIsDirty = false;
            topLayoutIsDirty = false;
            bottomLayoutIsDirty = false;
            centerLayoutIsDirty = false;

            // Cleared together with the region flags. Any scale change that arrives later is
            // handled on the next paint.
            chartXScaleIsDirty = false;

            // FinishLayout runs in the same region order as setup.
            foreach (AbstractAdUiComponent component in leftMarginComponents.Values)
            {
                component.FinishLayout();
            }

            foreach (AbstractAdUiComponent component in rightMarginComponents.Values)
            {
                component.FinishLayout();
            }

            foreach (AbstractAdUiComponent component in topGutterComponents.Values)
            {
                component.FinishLayout();
            }

            foreach (AbstractAdUiComponent component in bottomGutterComponents.Values)
            {
                component.FinishLayout();
            }

            foreach (AbstractAdUiComponent component in centerComponents)
            {
                component.FinishLayout();
            }

            leftButtonStrip.FinishLayout();
            rightButtonStrip.FinishLayout();

            return layoutChanged;
        }

        /// <summary>
        /// Returns false without doing anything when no region is dirty and neither strip is
        /// invalidated. Otherwise it sets the bar margins, lays out the top, bottom and center
        /// regions if they or a margin changed, lays out any invalidated strip, and returns true.
        /// </summary>
        private bool layout()
        {
            if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() left=", leftLayoutIsDirty, ", right", rightLayoutIsDirty, ", top=", topLayoutIsDirty, ", bottom=", bottomLayoutIsDirty, ", center=", centerLayoutIsDirty, ", leftButtons=", leftButtonStrip.IsInvalidated, ", rightButtons=", rightButtonStrip.IsInvalidated);

            //	NOTE: dirty flags were set in handleComponentPropertyChanged methods above

            //	return before work needs to be done
            if (!(leftLayoutIsDirty || rightLayoutIsDirty || topLayoutIsDirty || bottomLayoutIsDirty || centerLayoutIsDirty || leftButtonStrip.IsInvalidated || rightButtonStrip.IsInvalidated))
            {
                return false;
            }

            //	in manager display mode, BarSpace is fixed
            if (AdProps.Chart.DisplayMode == AdChartDisplayMode.Manager)
            {
                // Sets the Manager spacing again, in case the chart control's BarSpace was changed
                // without going through the setter.
                BarSpace = DefaultBarSpace;
            }

            // The right margin is set before the left one, so the left margin's width cap in
            // setBarMarginLeft is worked out after the right margin is final.
            if (rightLayoutIsDirty || chartXScaleIsDirty)
            {
                //	right is first
                setBarMarginRight(true);
            }

            // Places the left-margin components and sets BarMarginLeft, which LEFT and the left
            // strip's position read below.
            if (leftLayoutIsDirty)
            {
                setBarMarginLeft(true);
            }

            // LEFT is the x where the plot area starts. RIGHT is passed as a width: the bounds
            // width minus the left bar margin and the right gutter. For example, width 600, left
            // margin 55 and gutter 48 give 497.
            float LEFT = Args.Bounds.X + AdChartControl.BarMarginLeft;
            // The right gutter here is the sum of the visible right-component widths, not
            // BarMarginRight, so the bar padding and any added right margin are not taken off.
            float RIGHT = Args.Bounds.Width - (AdChartControl.BarMarginLeft + RightGutter);
            float top = Args.Bounds.Top + TopGutterTop;

            //	walk downward from the top
            if (topLayoutIsDirty || leftLayoutIsDirty || rightLayoutIsDirty)
            {
                // Visible top components stack downward from below the TopGutterTop band in
                // ascending key order. Hidden ones take no space.
                foreach (AbstractAdUiComponent topGutterComponent in topGutterComponents.Values)
                {
                    if (topGutterComponent.Visible)
                    {
                        // A preferred width of float.MaxValue means "fill", giving the full RIGHT
                        // width. Any other width is capped at RIGHT.
                        SizeF preferredSize = topGutterComponent.PreferredSize;

                        topGutterComponent.SetBounds
                        (
                            LEFT,
                            top,
                            (preferredSize.Width == float.MaxValue) ? RIGHT : Math.Min(preferredSize.Width, RIGHT),
                            preferredSize.Height
                        );

                        // Only the height moves the next component down. For example, heights 20
                        // and 14 under a 16-pixel band put the components at Top+16 and Top+36.
                        top += preferredSize.Height;
                    }
                }
            }

            if (bottomLayoutIsDirty || leftLayoutIsDirty || rightLayoutIsDirty)
            {
                //	walk upward from the bottom
                float bottom = Args.Bounds.Bottom;

                // The first component in key order ends up at the very bottom, and each later one
                // sits directly above the one before.
                foreach (AbstractAdUiComponent bottomGutterComponent in bottomGutterComponents.Values)
                {
                    if (bottomGutterComponent.Visible)
                    {
                        SizeF preferredSize = bottomGutterComponent.PreferredSize;

                        // The height is subtracted before placing, so the component's top edge
                        // sits at the new bottom. With Bottom 400 and heights 18 then 12, the
                        // components get y 382 and 370.
                        bottom -= preferredSize.Height;

                        bottomGutterComponent.SetBounds
                        (
                            LEFT,
                            bottom,
                            (preferredSize.Width == float.MaxValue) ? RIGHT : Math.Min(preferredSize.Width, RIGHT),
                            preferredSize.Height
                        );
                    }
                }
            }

            if (centerLayoutIsDirty || leftLayoutIsDirty || rightLayoutIsDirty)
            {
                // Every visible center component gets the same full-height rectangle between the
                // margins, whatever its preferred size.
                foreach (AbstractAdUiComponent component in centerComponents)
                {
                    if (component.Visible)
                    {
                        component.SetBounds
                        (
                            LEFT,
                            Args.Bounds.Top,
                            RIGHT,
                            Args.Bounds.Height
                        );
                    }
                }
            }

            //  must happen after setBarMarginLeft
            if (leftButtonStrip.IsInvalidated)
            {
                // The left strip is placed at x Bounds.X + LeftGutter, which is BarMarginLeft, so
                // it has to run after setBarMarginLeft.
                leftButtonStrip.Layout();
            }
            if (rightButtonStrip.IsInvalidated)
            {
                rightButtonStrip.Layout();
            }

            // The return value reports that layout ran, not that any component's bounds actually
            // changed.
            return true;
        }

        /// <summary>
        /// Sealed, so subclasses cannot skip the region bookkeeping when a child is removed.
        /// Children that are not UI components are ignored.
        /// </summary>
        protected sealed override void OnRemoveChild(AbstractAdComponent child)
        {
            if (child is AbstractAdUiComponent)
            {
                removeUiComponent((AbstractAdUiComponent)child);
            }
        }

        /// <summary>
        /// Finds the component in the first region list that holds it, checking left, right, top,
        /// bottom and center in that order. It removes it from that list only, detaches that
        /// region's handler and flags that region dirty. A component in no list, such as an
        /// unmanaged one, changes nothing.
        /// </summary>
        private void removeUiComponent(AbstractAdUiComponent component)
        {
            int index;

            // IndexOfValue compares by the value's equality, so the region key the component was
            // added under is not needed to remove it.
            index = leftMarginComponents.IndexOfValue(component);

            if (index >= 0)
            {
                leftMarginComponents.RemoveAt(index);
                component.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handleLeftComponentPropertyChanged);
                leftLayoutIsDirty = true;
            }
            else
            {
                index = rightMarginComponents.IndexOfValue(component);

                if (index >= 0)
                {
                    rightMarginComponents.RemoveAt(index);
                    component.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handleRightComponentPropertyChanged);
                    rightLayoutIsDirty = true;
                }
                else
                {
                    index = topGutterComponents.IndexOfValue(component);

                    if (index >= 0)
                    {
                        topGutterComponents.RemoveAt(index);
                        component.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handleTopComponentPropertyChanged);
                        topLayoutIsDirty = true;
                    }
                    else
                    {
                        index = bottomGutterComponents.IndexOfValue(component);

                        if (index >= 0)
                        {
                            bottomGutterComponents.RemoveAt(index);
                            component.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handleBottomComponentPropertyChanged);
                            bottomLayoutIsDirty = true;
                        }
                        else
                        {
                            // List.Remove returns false when the component is absent, which leaves
                            // the center flag untouched.
                            if (centerComponents.Remove(component))
                            {
                                component.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handleCenterComponentPropertyChanged);
                                centerLayoutIsDirty = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removal goes through the base class's RemoveChild and not straight to the region lists.
        /// </summary>
        internal void RemoveComponent(AbstractAdUiComponent component)
        {
            RemoveChild(component);
        }

        /// <summary>
        /// The key sets the button's place among the left strip's buttons. The parent's visibility
        /// controls the button's visibility.
        /// </summary>
        internal void AddLeftButtonStripButton(AdChartIcon buttonOrIcon, AbstractAdUiComponent parent, int leftToRightIndex)
        {
            leftButtonStrip.AddButton(buttonOrIcon, parent, leftToRightIndex);
        }

        internal void RemoveLeftButtonStripButton(AdChartIcon buttonOrIcon)
        {
            leftButtonStrip.RemoveButton(buttonOrIcon);
        }

        /// <summary>
        /// Reading this may recompute the strip's size and orientation if the strip is invalidated.
        /// Its height depends on whether the strip is currently horizontal or vertical.
        /// </summary>
        internal float LeftButtonStripHeight
        {
            get
            {
                //  currently can be vertical
                return leftButtonStrip.GetHeight();
            }
        }

        internal float LeftButtonStripWidth
        {
            get
            {
                return leftButtonStrip.GetWidth();
            }
        }

        internal bool LeftButtonStripOrientationIsVertical
        {
            get
            {
                return leftButtonStrip.OrientationIsVertical;
            }
        }

        /// <summary>
        /// Compares by reference against each registered button.
        /// </summary>
        internal bool IsLeftButtonStripButton(AdChartIcon buttonOrIcon)
        {
            return leftButtonStrip.ContainsButton(buttonOrIcon);
        }

        /// <summary>
        /// The key sets the button's place from top to bottom in the right strip, which is always
        /// vertical.
        /// </summary>
        internal void AddRightButtonStripButton(AdChartIcon buttonOrIcon, AbstractAdUiComponent parent, int topToBottomIndex)
        {
            rightButtonStrip.AddButton(buttonOrIcon, parent, topToBottomIndex);
        }

        internal void RemoveRightButtonStripButton(AdChartIcon buttonOrIcon)
        {
            rightButtonStrip.RemoveButton(buttonOrIcon);
        }

        internal bool IsRightButtonStripButton(AdChartIcon buttonOrIcon)
        {
            return rightButtonStrip.ContainsButton(buttonOrIcon);
        }

        /// <summary>
        /// Width of the widest visible button, since the right strip never turns horizontal.
        /// </summary>
        internal float RightButtonStripWidth
        {
            get
            {
                //  currently always vertical
                return rightButtonStrip.GetWidth();
            }
        }

        /// <summary>
        /// A null component is ignored. Otherwise the component is keyed by leftIndex for ordering,
        /// watched through the left handler, made a child and marks the left region dirty. The add
        /// methods below follow the same pattern.
        /// </summary>
        internal void AddLeftMarginComponent(AbstractAdUiComponent leftMarginComponent, int leftIndex)
        {
            if (leftMarginComponent == null)
            {
                return;
            }

            // Higher keys sit closer to the plot. setBarMarginLeft places components from the last
            // index down to the first, so index 0 ends up at the far left.
            leftMarginComponents.Add(leftIndex, leftMarginComponent);
            leftMarginComponent.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handleLeftComponentPropertyChanged);
            AddChild(leftMarginComponent);

            leftLayoutIsDirty = true;
        }

        /// <summary>
        /// Lower keys sit nearer the right edge. setBarMarginRight places index 0 against
        /// Bounds.Right and the rest to its left.
        /// </summary>
        internal void AddRightMarginComponent(AbstractAdUiComponent rightMarginComponent, int rightIndex)
        {
            if (rightMarginComponent == null)
            {
                return;
            }

            rightMarginComponents.Add(rightIndex, rightMarginComponent);
            rightMarginComponent.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handleRightComponentPropertyChanged);
            AddChild(rightMarginComponent);

            rightLayoutIsDirty = true;
        }

        /// <summary>
        /// Lower keys sit higher in the top gutter.
        /// </summary>
        internal void AddTopGutterComponent(AbstractAdUiComponent topGutterComponent, int topIndex)
        {
            if (topGutterComponent == null)
            {
                return;
            }

            topGutterComponents.Add(topIndex, topGutterComponent);
            topGutterComponent.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handleTopComponentPropertyChanged);
            AddChild(topGutterComponent);

            topLayoutIsDirty = true;
        }

        /// <summary>
        /// Lower keys sit lower in the bottom gutter.
        /// </summary>
        internal void AddBottomGutterComponent(AbstractAdUiComponent bottomGutterComponent, int bottomIndex)
        {
            if (bottomGutterComponent == null)
            {
                return;
            }

            bottomGutterComponents.Add(bottomIndex, bottomGutterComponent);
            bottomGutterComponent.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handleBottomComponentPropertyChanged);
            AddChild(bottomGutterComponent);

            bottomLayoutIsDirty = true;
        }

        /// <summary>
        /// Center components have no key. They are kept in the order they were added, and each gets
        /// the full center area.
        /// </summary>
        internal void AddCenterUiComponent(AbstractAdUiComponent centerComponent)
        {
            if (centerComponent == null)
            {
                return;
            }

            centerComponents.Add(centerComponent);
            centerComponent.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handleCenterComponentPropertyChanged);
            AddChild(centerComponent);

            centerLayoutIsDirty = true;
        }

        /// <summary>
        /// Joins the component tree only. It is not in any region list, so layout never positions
        /// it and removing it changes no dirty flag.
        /// </summary>
        internal void AddUnmanagedComponent(AbstractAdUiComponent component)
        {
            AddChild(component);
        }

        /// <summary>
        /// Reads come straight from the chart control. Writes clamp the value, set BarWidth to
        /// min(3, value), and when either metric changes they recompute the right bar margin and
        /// flag the right region.
        /// </summary>
        internal int BarSpace
        {
            get
            {
                return AdChartControl.BarSpace;
            }

            set
            {
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() set.BarSpace in: BarSpace=", AdChartControl.BarSpace, ", BarWidth=", AdChartControl.BarWidth);

                //	in manager display, BarSpace is fixed; otherwise at least 1
                if (AdProps.Chart.DisplayMode == AdChartDisplayMode.Manager)
                {
                    // Manager mode ignores the requested value. Other modes accept any value of at
                    // least 1, so 0 or negative becomes 1.
                    value = DefaultBarSpace;
                }
                else
                {
                    value = Math.Max(1, value);
                }

                // Bars never get wider than their spacing. Spacing 10 gives width 3, and spacing 2
                // gives width 2.
                int barWidth = Math.Min(DefaultBarWidth, value);

                bool layoutDirty = false;

                // Each metric is written only when it differs, so setting the same BarSpace again
                // leaves both the layout and the margins alone.
                if (AdChartControl.BarWidth != barWidth)
                {
                    AdChartControl.BarWidth = barWidth;
                    layoutDirty = true;
                }

                if (value != AdChartControl.BarSpace)
                {
                    AdChartControl.BarSpace = value;
                    layoutDirty = true;
                }

                // The right bar margin depends on both spacing and width, so it is updated at once
                // without moving components. rightLayoutIsDirty makes the next layout place them.
                if (layoutDirty)
                {
                    setBarMarginRight(false);
                    rightLayoutIsDirty = true;
                }
                
                if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() set.BarSpace out: BarSpace=", AdChartControl.BarSpace, ", BarWidth=", AdChartControl.BarWidth);
            }
        }

        /// <summary>
        /// Adds up the widths of the visible left components, caps the sum so bars keep room,
        /// rounds it up, optionally positions the components, and writes BarMarginLeft.
        /// </summary>
        private void setBarMarginLeft(bool positionComponents)
        {
            if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() setBarMarginLeft in: BarMarginLeft=", AdChartControl.BarMarginLeft);

            // Stays 0 when no left component is visible, which gives a zero left bar margin.
            float marginLeft = 0;

            foreach (AbstractAdUiComponent component in leftMarginComponents.Values)
            {
                if (component.Visible)
                {
                    marginLeft += component.PreferredSize.Width;
                }
            }

            //  fixed width for BarSpace and BarMarginRight; after negotiating marginLeft
            if (AdProps.Chart.DisplayMode != AdChartDisplayMode.Manager)
            {
                // The cap leaves room for the right gutter, one bar space, 6 pixels and, outside
                // Manager mode, both added right margins. For example, width 400, gutter 48,
                // spacing 10 and added margins 0 give a cap of 336, so widths 30+25 keep 55. A
                // negative cap clamps to 0.
                marginLeft = (float)Math.Ceiling(Math.Max(0, Math.Min(marginLeft, Args.Bounds.Width - RightGutter - AdChartControl.BarSpace - 6f - AdProps.Chart.UserAddedBarMarginRight - adAddedBarMarginRight)));
            }
            else
            {
                // Manager mode leaves out the added right margins, just as setBarMarginRight does.
                marginLeft = (float)Math.Ceiling(Math.Max(0, Math.Min(marginLeft, Args.Bounds.Width - RightGutter - AdChartControl.BarSpace - 6f)));
            }

            // BarSpace's setter passes false, since only the margin value is needed then. layout()
            // passes true.
            if (positionComponents)
            {
                // The rightmost pixel of the margin. Clamping to Bounds.X keeps it from going left
                // of the bounds when marginLeft is 0.
                float right = Math.Max(Args.Bounds.X, Args.Bounds.X + marginLeft - 1);

                //  position leftMargin components
                for (int i = leftMarginComponents.Values.Count - 1; i >= 0; i--)
                {
                    // Walks from the highest index down, packing right to left. With margin 55 and
                    // widths 30 (index 0) and 25 (index 1), index 1 starts at X+30 and index 0 at
                    // X+0.
                    AbstractAdUiComponent component = leftMarginComponents.Values[i];
                    if (component.Visible)
                    {
                        SizeF preferredSize = component.PreferredSize;

                        // A preferred height of float.MaxValue fills the bounds height. Any other
                        // height is capped at the bounds height.
                        component.SetBounds
                        (
                            right - preferredSize.Width + 1,
                            Args.Bounds.Y,
                            preferredSize.Width,
                            (preferredSize.Height == float.MaxValue) ? Args.Bounds.Height : Math.Min(preferredSize.Height, Args.Bounds.Height)
                        );

                        // The next component to the left ends where this one starts.
                        right -= preferredSize.Width;
                    }
                }
            }

            // marginLeft was already rounded up, so the int cast loses nothing, and the write is
            // skipped when the value is unchanged.
            if (AdChartControl.BarMarginLeft != marginLeft)
            {
                AdChartControl.BarMarginLeft = (int)marginLeft;
            }

            if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() setBarMarginLeft out: BarMarginLeft=", AdChartControl.BarMarginLeft);
        }

        /// <summary>
        /// BarMarginRight is built from half of the empty space in one bar slot, plus the added
        /// margins outside Manager mode, plus the visible right-component widths. The result is
        /// rounded up and capped.
        /// </summary>
        private void setBarMarginRight(bool positionComponents)
        {
            if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() setBarMarginRight in: BarMarginRight=", AdChartControl.BarMarginRight);

            // Half the gap around one bar. Spacing 10 and width 3 give 5 - 1.5 = 3.5. The Max
            // keeps it from going negative.
            float marginRight = Math.Max(0, (AdChartControl.BarSpace * 0.5f) - (AdChartControl.BarWidth * 0.5f));

            if (AdProps.Chart.DisplayMode != AdChartDisplayMode.Manager)
            {
                // The margin added by the user plus the combined margin added by other dashboard
                // code through AddToBarMarginRight.
                marginRight += AdProps.Chart.UserAddedBarMarginRight + adAddedBarMarginRight;
            }

            // Positioning starts at the right edge and moves left, so index 0 is outermost.
            float right = Args.Bounds.Right;

			foreach (AbstractAdUiComponent component in rightMarginComponents.Values)
			{
				if (component.Visible)
				{
					SizeF preferredSize = component.PreferredSize;

					marginRight += preferredSize.Width;


					// Component widths count toward the margin whether or not they are being
					// positioned, so both calls compute the same BarMarginRight.
					if (positionComponents)
					{
						// For example, with Right 600 and widths 40 then 30, the components start
						// at 560 and 530.
						right -= preferredSize.Width;
						component.SetBounds
						(
							right,
							Args.Bounds.Y,
							preferredSize.Width,
							(preferredSize.Height == float.MaxValue) ? Args.Bounds.Height : Math.Min(preferredSize.Height, Args.Bounds.Height)
						);
					}
				}
			}

            // Continuing the example, 3.5 + 4 added + 70 of components = 77.5, which rounds up to
            // 78. The cap is bounds width minus one bar space minus 6, so a width of 300 with
            // spacing 10 caps at 284.
            marginRight = Math.Max(0, Math.Min((float)Math.Ceiling(marginRight), Args.Bounds.Width - AdChartControl.BarSpace - 6f));

            // The margin is a whole number after rounding and clamping, so the int cast keeps its
            // value.
            if (AdChartControl.BarMarginRight != marginRight)
            {
                AdChartControl.BarMarginRight = (int)marginRight;
            }

            if (Logger.IsDebugVerbose) LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".layout() setBarMarginRight in: BarMarginRight=", AdChartControl.BarMarginRight);
        }

        /// <summary>
        /// The left gutter is simply the chart control's left bar margin, which setBarMarginLeft
        /// has set.
        /// </summary>
        internal float LeftGutter
        {
            get
            {
                return AdChartControl.BarMarginLeft;
            }
        }

        /// <summary>
        /// Sums the visible right-component widths on every read. It leaves out the bar padding and
        /// added margins that BarMarginRight includes.
        /// </summary>
        internal float RightGutter
        {
            get
            {
                float rightGutter = 0;

                foreach (AbstractAdUiComponent component in rightMarginComponents.Values)
                {
                    // Null entries and hidden components add nothing, so an empty right region
                    // gives 0.
                    if (component != null && component.Visible)
                    {
                        rightGutter += component.PreferredSize.Width;
                    }
                }

                return rightGutter;
            }
        }

        /// <summary>
        /// Total height of the visible bottom components.
        /// </summary>
        internal float BottomGutter
        {
            get
            {
                float bottomGutter = 0;

                foreach (AbstractAdUiComponent component in bottomGutterComponents.Values)
                {
                    if (component != null && component.Visible)
                    {
                        bottomGutter += component.PreferredSize.Height;
                    }
                }

                return bottomGutter;
            }
        }

        /// <summary>
        /// Total height of the visible top components plus the TopGutterTop band above them.
        /// </summary>
        internal float TopGutter
        {
            get
            {
                float topGutter = 0;

                foreach (AbstractAdUiComponent component in topGutterComponents.Values)
                {
                    if (component != null && component.Visible)
                    {
                        topGutter += component.PreferredSize.Height;
                    }
                }

                // For example, a 16-pixel band plus components 20 and 14 high give 50.
                return topGutter + TopGutterTop;
            }
        }

        /// <summary>
        /// A band the height of one line of the chart font plus 3 pixels. Font height 13 gives 16.
        /// Top components and the right strip start below it.
        /// </summary>
        internal float TopGutterTop
        {
            get
            {
                return AdChartControl.Font.Height + 3;
            }
        }

        /// <summary>
        /// Adds or replaces this key's share of extra right margin. For example, key A = 4 and key
        /// B = 6 make 10; setting A to 2 makes 8. The new total takes effect at the next layout.
        /// </summary>
        internal void AddToBarMarginRight(object key, int value)
        {
            // The indexer assigns, so calling again with the same key replaces the amount instead
            // of throwing.
            adAddedBarMarginRightObjects[key] = value;
            setAdAddedBarMarginRight();
            rightLayoutIsDirty = true;
        }

        /// <summary>
        /// Removing a key that is not present leaves the total unchanged, though the right region
        /// is still flagged.
        /// </summary>
        internal void RemoveFromBarMarginRight(object key)
        {
            adAddedBarMarginRightObjects.Remove(key);
            setAdAddedBarMarginRight();
            rightLayoutIsDirty = true;
        }

        /// <summary>
        /// Rebuilds the total from all entries rather than adjusting it, so replaced and removed
        /// keys can never leave a stale sum.
        /// </summary>
        private void setAdAddedBarMarginRight()
        {
            adAddedBarMarginRight = 0;

            foreach (int value in adAddedBarMarginRightObjects.Values)
            {
                adAddedBarMarginRight += value;
            }
        }

        /// <summary>
        /// Holds chart buttons, each linked to a parent component whose visibility it follows. It
        /// works out its preferred size and orientation from the visible buttons and places them
        /// with 9-pixel gaps. The left strip adds 12 pixels of padding and may turn horizontal when
        /// it fits.
        /// </summary>
        private class AdButtonStrip : AbstractAdUiComponent
        {
            /// <summary>
            /// Links a button to the component that owns it. The index is kept here as well as
            /// being the key in the sorted list.
            /// </summary>
            private class ButtonAndParent
            {
                internal AdChartIcon Button;
                internal AbstractAdUiComponent Parent;
                internal int PreferredLeftTRoRightIndex { get; set; }

                internal ButtonAndParent(AdChartIcon buttonOrIcon, AbstractAdUiComponent parent, int preferredLeftTRoRightIndex)
                {
                    Button = buttonOrIcon;
                    Parent = parent;
                    PreferredLeftTRoRightIndex = preferredLeftTRoRightIndex;
                }
            }

            /// <summary>
            /// Sorted by the caller's index, which sets the order of buttons both along the strip
            /// and during layout.
            /// </summary>
            private SortedList<int, ButtonAndParent> buttons = new SortedList<int, ButtonAndParent>(DuplicateComparer.Ascending<int>());

            /// <summary>
            /// Worked out by setPreferredSizeAndOrientation and used by Layout to decide whether
            /// buttons run across or down.
            /// </summary>
            private bool orientationIsVertical;
            private bool allowHorizontalOrientation;
            private bool leftSide;

            /// <summary>
            /// allowHorizontalOrientation false keeps the strip vertical. leftSide picks the
            /// padding, position and background style.
            /// </summary>
            internal AdButtonStrip(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder, bool allowHorizontalOrientation, bool leftSide) : base(ad, plotZOrder)
            {
                this.allowHorizontalOrientation = allowHorizontalOrientation;
                this.leftSide = leftSide;
            }

            /// <summary>
            /// Detaches from every button and parent before clearing, so they no longer call back
            /// into a disposed strip.
            /// </summary>
            protected override void OnDispose()
            {
                foreach (ButtonAndParent buttonAndParent in buttons.Values)
                {
                    if (buttonAndParent.Button != null)
                    {
                        buttonAndParent.Button.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handlePropertyChanged);
                    }

                    if (buttonAndParent.Parent != null)
                    {
                        buttonAndParent.Parent.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handlePropertyChanged);
                    }
                }

                buttons.Clear();
            }

            /// <summary>
            /// Reacts to events from buttons and their parents. Parent visibility is copied onto
            /// the button, and the strip invalidates when visibility, a button's size or its
            /// invalidation changes. A disposed button or parent leads to its pair being removed.
            /// </summary>
            private void handlePropertyChanged(Object sender, AdPropertyChangedEventArgs e)
            {
                if (sender is AbstractAdUiComponent)
                {
                    // Looks up the first pair, in key order, whose button or parent is the sender.
                    // Events from unknown senders are ignored.
                    ButtonAndParent buttonAndParent = getButtonAndParent((AbstractAdUiComponent)sender);
                    if (buttonAndParent != null)
                    {
                        if (e.State == "Visible")
                        {
                            // Only a parent's visibility is copied onto its button. A button's own
                            // visibility change just triggers the invalidation below.
                            if (sender == buttonAndParent.Parent)
                            {
                                buttonAndParent.Button.Visible = buttonAndParent.Parent.Visible;
                            }
                            Invalidate();
                        }
                        else
                        {
                            // A button that turns valid again does not invalidate the strip. Only
                            // a button that is still invalidated, or any change of its size, does.
                            if (sender == buttonAndParent.Button
                                && ((e.State == "Invalidated" && buttonAndParent.Button.IsInvalidated) || e.State == "Size"))
                            {
                                Invalidate();
                            }
                            else
                            {
                                // The removal goes through RemoveChild, and this strip's
                                // OnRemoveChild then unsubscribes and drops the pair.
                                if (e.State == "Disposed")
                                {
                                    Invalidate();
                                    RemoveButton(buttonAndParent.Button);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// A null button or parent makes the call do nothing. Otherwise the pair is stored
            /// under its index, the button becomes a child and both are watched.
            /// </summary>
            internal void AddButton(AdChartIcon buttonOrIcon, AbstractAdUiComponent parent, int leftTRoRightIndex)
            {
                if (buttonOrIcon != null && parent != null)
                {
                    // The key decides where the button sits among the others.
                    buttons.Add(leftTRoRightIndex, new ButtonAndParent(buttonOrIcon, parent, leftTRoRightIndex));
                    // A button that was already hidden stays hidden. A visible button is hidden
                    // when its parent is hidden.
                    buttonOrIcon.Visible = buttonOrIcon.Visible && parent.Visible;
                    AddChild(buttonOrIcon);

                    buttonOrIcon.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handlePropertyChanged);
                    parent.PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>(handlePropertyChanged);
                    Invalidate();
                }
            }

            /// <summary>
            /// Removal goes through the base RemoveChild and not straight to the buttons list.
            /// </summary>
            internal void RemoveButton(AdChartIcon buttonOrIcon)
            {
                RemoveChild(buttonOrIcon);
            }

            /// <summary>
            /// Compares by reference against each registered button; parents are not checked.
            /// </summary>
            internal bool ContainsButton(AdChartIcon buttonOrIcon)
            {
                foreach (ButtonAndParent buttonAndParent in buttons.Values)
                {
                    if (buttonOrIcon == buttonAndParent.Button)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Matches either role, so a parent lookup finds the first pair that parent owns.
            /// </summary>
            private ButtonAndParent getButtonAndParent(AbstractAdComponent buttonOrParent)
            {
                foreach (ButtonAndParent buttonAndParent in buttons.Values)
                {
                    if (buttonOrParent == buttonAndParent.Button) return buttonAndParent;
                    if (buttonOrParent == buttonAndParent.Parent) return buttonAndParent;
                }

                return null;
            }

            /// <summary>
            /// Unsubscribes the pair's button and parent and drops the pair. The strip is
            /// invalidated even when the child is not one of its buttons.
            /// </summary>
            protected override void OnRemoveChild(AbstractAdComponent child)
            {
                ButtonAndParent buttonAndParent = getButtonAndParent(child);
                if (buttonAndParent != null)
                {
                    if (buttonAndParent.Button != null)
                    {
                        buttonAndParent.Button.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handlePropertyChanged);
                    }

                    if (buttonAndParent.Parent != null)
                    {
                        buttonAndParent.Parent.PropertyChanged -= new EventHandler<AdPropertyChangedEventArgs>(handlePropertyChanged);
                    }

                    // The pair is located by value, since the key it was added under is not known
                    // here.
                    buttons.RemoveAt(buttons.IndexOfValue(buttonAndParent));
                }

                // Invalidating makes the next layout() call resize and place the strip again.
                Invalidate();
            }

            /// <summary>
            /// Recomputes the size and orientation first when the strip is invalidated, so callers
            /// never read a stale orientation.
            /// </summary>
            internal bool OrientationIsVertical
            {
                get
                {
                    if (IsInvalidated)
                    {
                        setPreferredSizeAndOrientation();
                    }

                    return orientationIsVertical;
                }
            }

            /// <summary>
            /// Preferred width after any pending recompute. GetHeight below works the same way for
            /// height.
            /// </summary>
            internal float GetWidth()
            {
                if (IsInvalidated)
                {
                    setPreferredSizeAndOrientation();
                }

                return preferredSize.Width;                
            }
            internal float GetHeight()
            {
                if (IsInvalidated)
                {
                    setPreferredSizeAndOrientation();
                }

                return preferredSize.Height;
            }

            /// <summary>
            /// Adds up width and height over the visible buttons with a 9-pixel gap between them,
            /// pads the left strip by 12, picks an orientation, then keeps the summed size along
            /// the strip and the largest button size across it.
            /// </summary>
            private void setPreferredSizeAndOrientation()
            {
                float width = 0;
                float height = 0;
                float maxWidth = 0;
                float maxHeight = 0;

                // A button counts only when both it and its parent are visible. A strip with no
                // visible buttons gets size 0 by 0.
                foreach (ButtonAndParent buttonAndParent in buttons.Values)
                {
                    if (buttonAndParent.Parent.Visible && buttonAndParent.Button.Visible)
                    {
                        // A gap is added only between two buttons with nonzero size. Buttons 20, 0
                        // and 20 wide give 20 + 0 + 9 + 20 = 49.
                        if (width > 0 && buttonAndParent.Button.Bounds.Width > 0)
                        {
                            width += 9;
                        }

                        width += buttonAndParent.Button.Bounds.Width;
                        maxWidth = Math.Max(maxWidth, buttonAndParent.Button.Bounds.Width);

                        if (height > 0 && buttonAndParent.Button.Bounds.Height > 0)
                        {
                            height += 9;
                        }

                        height += buttonAndParent.Button.Bounds.Height;
                        maxHeight = Math.Max(maxHeight, buttonAndParent.Button.Bounds.Height);
                    }
                }

                //	on the left side, need extra padding to avoid plot content
                if (leftSide)
                {
                    // Three 20-pixel left buttons give 20+9+20+9+20 = 78, padded to 90. The
                    // padding is 6 on each side, matching the inset used in Layout.
                    if (width > 0)
                    {
                        width += 12;
                    }

                    if (height > 0)
                    {
                        height += 12;
                    }
                }

                // The padded width is the length the strip would have if it ran horizontally, and
                // it is tested against the room between the gutters.
                orientationIsVertical = !isWidthHorizontalOrientation(width);

                // For the three 20-pixel buttons on the left: horizontal gives 90 by 32, vertical
                // gives 32 by 90. On the right, which is always vertical, the size is 20 by 78.
                preferredSize.Width = (orientationIsVertical) ? (leftSide ? (maxWidth + 12) : maxWidth) : width;
                preferredSize.Height = (orientationIsVertical) ? height : (leftSide ? (maxHeight + 12) : maxHeight);
            }

            /// <summary>
            /// Without horizontal permission the answer is always vertical. Otherwise the strip
            /// fits when its width is at most the bounds width minus both gutters and one chart
            /// button width.
            /// </summary>
            private bool isWidthHorizontalOrientation(float width)
            {
                if (!allowHorizontalOrientation)
                {
                    return false;
                }

                // For example, bounds 600, left gutter 55, right gutter 48 and a 20-pixel button
                // allow up to 477, so the 90-pixel example strip goes horizontal.
                return width <= (Args.Bounds.Width - this.AdChartLayouManager.LeftGutter - this.AdChartLayouManager.RightGutter - AdPlots.ChartButtonSquareSize.Width);
            }

            /// <summary>
            /// Decides, from the manager's dirty flags, whether this strip must be resized or laid
            /// out again. The orientation check compares the current orientation with what the fit
            /// test says for the current preferred width, and a mismatch triggers a recompute.
            /// </summary>
            protected override void OnSetupForLayout()
            {
                if (IsInvalidated)
                {
                    setPreferredSizeAndOrientation();
                    return;
                }

                // A change to the left margin moves the left strip's x position, so the left strip
                // is always invalidated here.
                if (this.AdChartLayouManager.leftLayoutIsDirty)
                {
                    if (leftSide)
                    {
                        // The orientation is rechecked because the left gutter changed and with it
                        // the space the fit test allows.
                        Invalidate();
                        if (orientationIsVertical == isWidthHorizontalOrientation(preferredSize.Width))
                        {
                            setPreferredSizeAndOrientation();
                            return;
                        }
                    }
                    else //  right side
                    {
                        // The right strip built by this manager does not allow horizontal
                        // orientation, so for it nothing happens here.
                        if (allowHorizontalOrientation && orientationIsVertical == isWidthHorizontalOrientation(preferredSize.Width))
                        {
                            Invalidate();
                            setPreferredSizeAndOrientation();
                            return;
                        }
                    }
                }

                // The right gutter shifts the right strip's position and the left strip's fit
                // space, so each side responds in its own way.
                if (this.AdChartLayouManager.rightLayoutIsDirty)
                {
                    if (leftSide)
                    {
                        if (orientationIsVertical == isWidthHorizontalOrientation(preferredSize.Width))
                        {
                            Invalidate();
                            setPreferredSizeAndOrientation();
                            return;
                        }
                    }
                    else //  right side
                    {
                        // The right strip's x position depends on RightGutter, so it is always
                        // invalidated. The orientation check after it only matters if horizontal
                        // orientation is allowed.
                        Invalidate();
                        if (allowHorizontalOrientation && orientationIsVertical == isWidthHorizontalOrientation(preferredSize.Width))
                        {
                            setPreferredSizeAndOrientation();
                        }
                        return;
                    }
                }

                // The left strip's y position depends on TopGutter, so a top-region change also
                // requires a new layout.
                if (this.AdChartLayouManager.topLayoutIsDirty)
                {
                    Invalidate();
                }
            }

            /// <summary>
            /// Places the strip, then lays its visible buttons across or down from its top-left
            /// corner with 9-pixel gaps. Only the top-left corner is given to each button, so
            /// buttons keep their own size.
            /// </summary>
            internal void Layout()
            {
                if (leftSide)
                {
                    // The left strip sits just right of the left margin and 3 pixels below the
                    // whole top gutter, which includes TopGutterTop.
                    SetBounds(Args.Bounds.X + this.AdChartLayouManager.LeftGutter, Args.Bounds.Y + this.AdChartLayouManager.TopGutter + 3, preferredSize.Width, preferredSize.Height);

                    // The 6-pixel inset is half of the 12 pixels of padding added in
                    // setPreferredSizeAndOrientation.
                    float left = Bounds.Left + 6;
                    float top = Bounds.Top + 6;

                    if (orientationIsVertical)
                    {
                        foreach (ButtonAndParent component in buttons.Values)
                        {
                            if (component.Parent.Visible && component.Button.Visible)
                            {
                                component.Button.SetBounds(left, top);
                                top = component.Button.Bounds.Bottom + 9;
                            }
                        }
                    }
                    else
                    {
                        foreach (ButtonAndParent component in buttons.Values)
                        {
                            if (component.Parent.Visible && component.Button.Visible)
                            {
                                component.Button.SetBounds(left, top);
                                left = component.Button.Bounds.Right + 9;
                            }
                        }

                    }
                }
                else //  right side
                {
                    // The right strip sits against the right gutter, directly below the
                    // TopGutterTop band and not below the top components, with no inset.
                    SetBounds(Args.Bounds.Right - this.AdChartLayouManager.RightGutter - preferredSize.Width, Args.Bounds.Y + this.AdChartLayouManager.TopGutterTop, preferredSize.Width, preferredSize.Height);

                    float left = Bounds.Left;
                    float top = Bounds.Top;

                    if (orientationIsVertical)
                    {
                        foreach (ButtonAndParent component in buttons.Values)
                        {
                            if (component.Parent.Visible && component.Button.Visible)
                            {
                                component.Button.SetBounds(left, top);
                                top = component.Button.Bounds.Bottom + 9;
                            }
                        }
                    }
                    else
                    {
                        foreach (ButtonAndParent component in buttons.Values)
                        {
                            if (component.Parent.Visible && component.Button.Visible)
                            {
                                component.Button.SetBounds(left, top);
                                left = component.Button.Bounds.Right + 9;
                            }
                        }

                    }
                }
            }

            /// <summary>
            /// Paints the strip's background. The left strip gets an inset, outlined rectangle; the
            /// right strip gets a plain fill shifted up and left by one pixel.
            /// </summary>
            protected override void OnPlot()
            {
                if (leftSide)
                {
                    DrawFilledRectInset(Bounds, AdPlots.BackColorOverBrush, AdPlots.ControlDimPen);
                }
                else
                {
                    FillRect(Bounds.X - 1, Bounds.Y - 1, Bounds.Width, Bounds.Height, AdPlots.BackColorOverBrush);
                }
            }
        }
        #endregion
    }
}
