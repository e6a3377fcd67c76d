/*
 * Turns a modifier-key click inside the dashboard's IA area into a Chart Trader order. The click
 * records side, order type and price, then fires a synthetic right-click. The context menu's
 * Opening handler cancels that menu and performs a click on the matching Buy/Sell Limit, Stop or
 * Stop Limit item. OnInitialize caches and restyles the chart's crosshair colors, order pens and
 * order percent, and OnDispose writes the cached values back. After the first real-time plot it
 * wires its handlers and starts a UI timer that re-evaluates readiness, recording a DisabledCode
 * for the status message. Flags, cached menu items and clicked-order fields are shared between
 * handlers under ContextMenuStipLock.
 */
#region Using declarations
using System;
using System.Windows.Forms;
using Gui = NinjaTrader.Gui;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Cbi;
using NinjaTrader.NinjaScript;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.Util;
using System.ComponentModel;
using System.Text;
using System.Drawing;
#endregion

namespace Com.AuctionDashboard.UI
{
    /// <summary>
    /// Enabled is true only when both the platform checks in checkOneClickChartTradingEnabled and
    /// the user's own setting allow trading; clicks are consumed only while it is true.
    /// </summary>
    class AdOneClickChartTrading : AbstractAdUiComponent
    {
        /// <summary>
        /// Backed by the persisted dictionary file PersistedFleName under DisclaimerPersistedKey;
        /// reading yields true only when the stored text parses as a bool and that bool is true, so
        /// a missing, unparseable or "False" entry all read as false.
        /// </summary>
        internal static bool IsDisclaimerRead
        {
            get
            {
                int errorCode;
                string isDisclaimerReadString = AdPlatformHub.ReadPersistedDictionaryValue(
                    fileName: PersistedFleName,
                    key: DisclaimerPersistedKey,
                    errorCode: out errorCode);

                bool isRead;
                if (isDisclaimerReadString != null && bool.TryParse(isDisclaimerReadString, out isRead))
                {
                    if (isRead)
                    {
                        return true; // only consider read if we return isRead == true
                    }
                }
                return false;
            }
            set
            {
                int errorCode;
                // Stores value.ToString(), i.e. "True" or "False", which the getter's
                // bool.TryParse reads back.
                AdPlatformHub.PersistDictionaryValue(
                    fileName: PersistedFleName,
                    key: DisclaimerPersistedKey,
                    value: value.ToString(),
                    errorCode: out errorCode);
            }
        }

        /// <summary>
        /// The reason set by the most recent checkOneClickChartTradingEnabled call;
        /// GetOneClickChartTradingStatusMessage maps each value to one resource string.
        /// </summary>
        private enum DisabledCode
        {
            Enabled,
            NotRealTime,
            UiNotAlive,
            ChartTraderNotSupported,
            ChartTraderNotEnabled,
            IaNotVisible
        }

        private static readonly string PersistedFleName = "OneClickChartTrading";
        private static readonly string DisclaimerPersistedKey = "Disclaimer_Read";

        /// <summary>
        /// Guards the enabled flags, cached menu items and clicked-order fields, which the timer
        /// callback, UI event handlers, click handling and dispose all touch.
        /// </summary>
        private Object ContextMenuStipLock = new Object();

        /// <summary>
        /// Original chart settings captured in OnInitialize and written back in OnDispose.
        /// </summary>
        private Color crossHairBuyColorCached;
        private Color crossHairSellColorCached;
        /// <summary>
        /// Pens are stored as clones because OnInitialize edits the chart's own pen objects in
        /// place; the clones keep the original color, width and dash pattern.
        /// </summary>
        private Pen entryPricePenCached;
        private Pen limitOrderPenCached;
        private Pen profitTargetPenCached;
        private Pen stopLimitOrderPenCached;
        private Pen stopLossPenCached;
        private Pen stopMarketOrderPenCached;
        /// <summary>
        /// -1 marks "OrderPercent could not be read"; while it stays -1 neither OnInitialize nor
        /// OnDispose writes OrderPercent.
        /// </summary>
        private int orderPercentCached = -1;
        /// <summary>
        /// Key-modifier combinations for the three gestures, loaded at the first real-time plot and
        /// matched in trySetOrderEntryTypeOfKeys.
        /// </summary>
        private AdShortcutKeys.MouseGestures.IMouseGestureModifiers limitModifiers;
        private AdShortcutKeys.MouseGestures.IMouseGestureModifiers stopModifiers;
        private AdShortcutKeys.MouseGestures.IMouseGestureModifiers stopLimitModifiers;

        /// <summary>
        /// A fresh array per call, 1 unit drawn then 10 skipped, applied to all six order pens
        /// while this component is active.
        /// </summary>
        private float[] chartTraderPenDashPattern
        {
            get
            {
                return new float[] { 1f, 10f };
            }
        }
        /// <summary>
        /// OrderPercent applied to the chart control while active; the cached original is restored
        /// on dispose.
        /// </summary>
        private int chartTraderOrderPercent
        {
            get
            {
                return 33;
            }
        }

        private static Pen clonePen(Pen pen) {
            return pen == null ? null : (Pen)pen.Clone();
        }

        private AdIa AdIa
        { get { return Ad.AdAuctionVisualizer.AdIa; } }

        /// <summary>
        /// Stays false until the FirstRealTimePlot event, so every check before then reports
        /// NotRealTime.
        /// </summary>
        private bool realTimeHasRun = false;
        /// <summary>
        /// Last value computed by the timer; compared on each tick to decide whether to raise the
        /// IsOneClickChartTradingEnabled change notification.
        /// </summary>
        private bool isOneClickChartTradingEnabled = false;
        /// <summary>
        /// Starts as NotRealTime to match realTimeHasRun being false.
        /// </summary>
        private DisabledCode disabledCode = DisabledCode.NotRealTime;

        #region Chart Trader Params
        /// <summary>
        /// Cached context menu items for each order type, filled at the first real-time plot and
        /// repaired at click time when stale.
        /// </summary>
        private ToolStripMenuItem limitItem;
        private ToolStripMenuItem stopItem;
        private ToolStripMenuItem stopLimitItem;
        #endregion

        /// <summary>
        /// Set just before the synthetic right-click and cleared by the Opening handler, so only
        /// menu openings caused by this class are cancelled; ordinary right-clicks open the menu
        /// normally.
        /// </summary>
        private bool contextMenuStripIsOpening = false;
        /// <summary>
        /// Lets a click through when the opening flag appears stuck: the first click seen while the
        /// flag is set is refused and arms this flag, and the next click clears it and is
        /// processed.
        /// </summary>
        private bool tryConsumeClickSecondCheck = false;
        private bool clickedOrderIsSell;
        /// <summary>
        /// 0 = Limit, 1 = Stop, 2 = Stop Limit, as set by trySetOrderEntryTypeOfKeys.
        /// </summary>
        private int clickedOrderType;
        /// <summary>
        /// Written in OnTryConsumeClick and read later in the Opening handler, when the menu text
        /// is matched.
        /// </summary>
        private double clickedOrderPrice;

		/// <summary>
		/// Starts disabled and swaps in a logger created from the dashboard logger's template with
		/// the "Occt" tag.
		/// </summary>
		internal AdOneClickChartTrading(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder) {
            lock(ContextMenuStipLock) {
                isOneClickChartTradingEnabled = false;
                Enabled = false;

                ExchangeManagedLogger(AdClientDebugger.CreateNewLoggerFromTemplate(Ad.AdClientDebugger.Logger, "Occt"));
            }
        }

        /// <summary>
        /// Each read or write group sits in its own try block, so a failure in one group is logged
        /// and the rest still run.
        /// </summary>
        protected override void OnInitialize() {
            // store settings for restoring on Dispose()
            try {
                crossHairBuyColorCached = AdChartControl.CrossHairBuyColor;
                crossHairSellColorCached = AdChartControl.CrossHairSellColor;
            }
            catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Initialize: Caught Exception getting Colors.");
            }

            try {
                entryPricePenCached = clonePen(AdChartControl.EntryPricePen);
                limitOrderPenCached = clonePen(AdChartControl.LimitOrderPen);
                profitTargetPenCached = clonePen(AdChartControl.ProfitTargetPen);
                stopLimitOrderPenCached = clonePen(AdChartControl.StopLimitOrderPen);
                stopLossPenCached = clonePen(AdChartControl.StopLossPen);
                stopMarketOrderPenCached = clonePen(AdChartControl.StopMarketOrderPen);
            }
            catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Initialize: Caught Exception getting Pens.");
            }

            try {
                orderPercentCached = AdChartControl.OrderPercent;
            }
            catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Initialize: Caught Exception getting OrderPercent.");
            }

            // update chart settings for AdOneClickChartTrading
            try {
                // Keeps the cached RGB but replaces the alpha with the MediumLow value, giving
                // translucent crosshairs.
                AdChartControl.CrossHairBuyColor = Color.FromArgb(
                    AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                    crossHairBuyColorCached);

                AdChartControl.CrossHairSellColor = Color.FromArgb(
                    AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                    crossHairSellColorCached);
            }
            catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Initialize: Caught Exception setting Colors.");
            }

            try {
                // Each pen is edited in place only when its clone exists, so dispose always has an
                // original to put back for any pen that was changed.
                if (entryPricePenCached != null) {
                    AdChartControl.EntryPricePen.Color = Color.FromArgb(
                        AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                        entryPricePenCached.Color);
                    AdChartControl.EntryPricePen.Width = 1f;
                    AdChartControl.EntryPricePen.DashPattern = chartTraderPenDashPattern;
                }
                if (limitOrderPenCached != null) {
                    AdChartControl.LimitOrderPen.Color = Color.FromArgb(
                        AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                        limitOrderPenCached.Color);
                    AdChartControl.LimitOrderPen.Width = 1f;
                    AdChartControl.LimitOrderPen.DashPattern = chartTraderPenDashPattern;
                }
                if (profitTargetPenCached != null) {
                    AdChartControl.ProfitTargetPen.Color = Color.FromArgb(
                        AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                        profitTargetPenCached.Color);
                    AdChartControl.ProfitTargetPen.Width = 1f;
                    AdChartControl.ProfitTargetPen.DashPattern = chartTraderPenDashPattern;
                }
                if (stopLimitOrderPenCached != null) {
                    AdChartControl.StopLimitOrderPen.Color = Color.FromArgb(
                        AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                        stopLimitOrderPenCached.Color);
                    AdChartControl.StopLimitOrderPen.Width = 1f;
                    AdChartControl.StopLimitOrderPen.DashPattern = chartTraderPenDashPattern;
                }
                if (stopLossPenCached != null) {
                    AdChartControl.StopLossPen.Color = Color.FromArgb(
                        AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                        stopLossPenCached.Color);
                    AdChartControl.StopLossPen.Width = 1f;
                    AdChartControl.StopLossPen.DashPattern = chartTraderPenDashPattern;
                }
                if (stopMarketOrderPenCached != null) {
                    AdChartControl.StopMarketOrderPen.Color = Color.FromArgb(
                        AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow),
                        stopMarketOrderPenCached.Color);
                    AdChartControl.StopMarketOrderPen.Width = 1f;
                    AdChartControl.StopMarketOrderPen.DashPattern = chartTraderPenDashPattern;
                }
            }
            catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Initialize: Caught Exception setting Pens.");
            }

            try {
                // Overrides OrderPercent only when the original was read, keeping OnDispose able
                // to restore it.
                if (orderPercentCached != -1) {
                    AdChartControl.OrderPercent = chartTraderOrderPercent;
                }
            }
            catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Initialize: Caught Exception setting OrderPercent.");
            }

            // The remaining setup waits for the first real-time plot, when chart control and menu
            // are loaded.
            AdEvents.AdEvent += initializeOneClickChartTrading;
        }

        /// <summary>
        /// Runs once: it ignores every state except FirstRealTimePlot and then unsubscribes itself.
        /// </summary>
        private void initializeOneClickChartTrading(object sender, AdEventArgs e) {
            if (e.State != AdEventArgsState.FirstRealTimePlot)
                return;

            // FirstRealTimePlot fired
            AdEvents.AdEvent -= initializeOneClickChartTrading;

            // content where we need the lock
            lock(ContextMenuStipLock) {
                realTimeHasRun = true;

                // Modifier lookups happen here, before any click can reach
                // trySetOrderEntryTypeOfKeys, which dereferences them.
                limitModifiers = AdShortcutKeys.MouseGestures.GetModifiers(AdShortcutKeys.MouseGestures.MouseGesture.OcctLimitOrder);
                stopModifiers = AdShortcutKeys.MouseGestures.GetModifiers(AdShortcutKeys.MouseGestures.MouseGesture.OcctStopOrder);
                stopLimitModifiers = AdShortcutKeys.MouseGestures.GetModifiers(AdShortcutKeys.MouseGestures.MouseGesture.OcctStopLimitOrder);

                // May leave all three items null; tryGetMenuItemForClickedOrder rescans the menu
                // at click time.
                tryFindInitialMenuItems(out limitItem, out stopItem, out stopLimitItem);
                Log(ManagedLogger.LogLevel.DebugVerbose, "AdOneClickChartTrading.Initialize: Resource state: ", getResourceStateString());

                AdEvents.OneClickChartTradingEvent += handleOneClickChartTradingEvent;
                AdIa.PropertyChanged += handleIaPropertyChangedEvent;
                // Every subscription made here is removed in OnDispose under the same lock.
                AdChartControl.ContextMenuStrip.Opening += handleContextMenuStripOpening;
            } // lock

            // check ad.Bounds on initialize as (x, y) don't equal zero during constructor
            SetBounds(AdIa.Bounds);

            // 2019-07-08: restore setEnabled-on-timeout loop as work-around of https://discuss.ninjatrader.com/i/394965/
            AdTypedStateTimers.CreateOnUi<object>(null, (TypedStateTimers.StateRef<object> stateRef) => {
                // Timer body: recompute readiness under the lock, then update Enabled and hover
                // handlers, and notify only when the flag or the disabled reason changed.
                bool changed = false;
                DisabledCode originalDisabledCode;
                bool originalIsOneClickChartTradingEnabled;
                lock(ContextMenuStipLock) {
                    originalDisabledCode = disabledCode;
                    originalIsOneClickChartTradingEnabled = isOneClickChartTradingEnabled;
                    isOneClickChartTradingEnabled = checkOneClickChartTradingEnabled();
                    changed = originalIsOneClickChartTradingEnabled != isOneClickChartTradingEnabled || originalDisabledCode != disabledCode;
                } // lock

                // Called outside the lock; setEnabled takes the lock itself.
                setEnabled();
                // Notifies on a reason change even when the flag did not change, so a status
                // message built from GetOneClickChartTradingStatusMessage stays current.
                if (changed) OnPropertyChanged("IsOneClickChartTradingEnabled");
            })
                .Start(
                    dueTime: 75,
                    period: 3000);
        }

        /// <summary>
        /// Builds a diagnostic string for log lines: tab-separated menu item texts, two tabs, then
        /// tab-separated item ToString values. The UTF-8 bytes are then shifted by one before
        /// ByteArrayToHexString. For example, the byte 65 becomes 66.
        /// </summary>
        private string getResourceStateString() {
            string token = "\t";
            StringBuilder builder = new StringBuilder();

            bool first = true;
            foreach (ToolStripItem item in AdChartControl.ContextMenuStrip.Items) {
                if (first) {
                    builder.Append(item.Text);
                    first = false;
                }
                else
                    builder.Append(token).Append(item.Text);
            }
            // Two tabs separate the text list from the ToString list.
            builder.Append(token).Append(token);

            first = true;
            foreach (ToolStripItem item in AdChartControl.ContextMenuStrip.Items) {
                if (first) {
                    builder.Append(item.ToString());
                    first = false;
                }
                else
                    builder.Append(token).Append(item.ToString());
            }

            byte[] array = Encoding.UTF8.GetBytes(builder.ToString());
            unchecked { for (int i = 0; i < array.Length;i++) array[i] = array[i] == 127 ? (byte)0 : (byte)(array[i] + 1); } // shifting cypher: each byte is shifted by one, 127 wraps to 0
            return AdPlatformHub.ByteArrayToHexString(array);
        }

        /// <summary>
        /// Skips everything when OnInitialize never ran, since nothing was cached or subscribed.
        /// </summary>
        protected override void OnDispose() {
            if (!IsInitialized)
                return;

            removeFixIaOnHoverHandlers();
            // Releases any scale fix left by the hover handlers.
            AdChart.AutoScale.FixChartScale(false);

            bool originalIsOneClickChartTradingEnabled;
            // Unsubscribes and clears state under the lock so a concurrent timer tick or menu
            // opening sees a consistent disabled state.
            lock(ContextMenuStipLock) {
                AdEvents.OneClickChartTradingEvent -= handleOneClickChartTradingEvent;
                AdIa.PropertyChanged -= handleIaPropertyChangedEvent;
                AdChartControl.ContextMenuStrip.Opening -= handleContextMenuStripOpening;

                originalIsOneClickChartTradingEnabled = isOneClickChartTradingEnabled;
                isOneClickChartTradingEnabled = false;
                Enabled = false;

                limitItem = null;
                stopItem = null;
                stopLimitItem = null;
            }

            if (AdChartControl != null) {
                try {
                    AdChartControl.CrossHairBuyColor = crossHairBuyColorCached;
                    AdChartControl.CrossHairSellColor = crossHairSellColorCached;
                }
                catch (Exception ex) {
                    LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Dispose: Caught Exception resetting Colors.");
                }

                try {
                    if (entryPricePenCached != null) {
                        // Assigns the cached clone objects back as the chart's pens, replacing the
                        // restyled ones rather than copying properties.
                        AdChartControl.EntryPricePen = entryPricePenCached;
                    }
                    if (limitOrderPenCached != null) {
                        AdChartControl.LimitOrderPen = limitOrderPenCached;
                    }
                    if (profitTargetPenCached != null) {
                        AdChartControl.ProfitTargetPen = profitTargetPenCached;
                    }
                    if (stopLimitOrderPenCached != null) {
                        AdChartControl.StopLimitOrderPen = stopLimitOrderPenCached;
                    }
                    if (stopLossPenCached != null) {
                        AdChartControl.StopLossPen = stopLossPenCached;
                    }
                    if (stopMarketOrderPenCached != null) {
                        AdChartControl.StopMarketOrderPen = stopMarketOrderPenCached;
                    }
                }
                catch (Exception ex) {
                    LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Dispose: Caught Exception resetting Pens.");
                }

                try {
                    if (orderPercentCached != -1) {
                        AdChartControl.OrderPercent = orderPercentCached;
                    }
                }
                catch (Exception ex) {
                    LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdOneClickChartTrading.Dispose: Caught Exception resetting OrderPercent.");
                }
            }

            // Notifies only when the feature had been reported enabled, since otherwise the value
            // did not change.
            if (originalIsOneClickChartTradingEnabled) OnPropertyChanged("IsOneClickChartTradingEnabled");
        }

        #region Methods to Fix AdIa OnHover

        /// <summary>
        /// Holds the chart scale fixed while the pointer is inside this component's Bounds and the
        /// chart form has focus, and releases it otherwise, re-evaluated on every mouse move.
        /// </summary>
        private void handleMouseMove(object sender, MouseEventArgs e) {
            AdChart.AutoScale.FixChartScale(
                Bounds.Contains(e.X, e.Y) &&
                AdChartForm.ContainsFocus);
        }

        /// <summary>
        /// Releases the scale fix only when focus has left the whole chart form, not when it moves
        /// between its child controls.
        /// </summary>
        private void handleLostFocus(object sender, EventArgs e) {
            if (!AdChartForm.ContainsFocus)
                AdChart.AutoScale.FixChartScale(false);
        }

        /// <summary>
        /// Handlers are removed first so repeated calls, which come from every timer tick through
        /// setEnabled, never stack duplicate subscriptions.
        /// </summary>
        private void setFixIaOnHover() {
            removeFixIaOnHoverHandlers();

            if (Enabled) {
                AdChartPanel.MouseMove += handleMouseMove;
                AdChartPanel.LostFocus += handleLostFocus;
                AdChartControl.LostFocus += handleLostFocus;
                AdChartForm.LostFocus += handleLostFocus;
            }
            else {
                AdChart.AutoScale.FixChartScale(false);
            }
        }

        /// <summary>
        /// Null checks let this run during dispose, after chart objects may already be gone.
        /// </summary>
        private void removeFixIaOnHoverHandlers() {
            if (AdChartPanel != null) {
                AdChartPanel.MouseMove -= handleMouseMove;
                AdChartPanel.LostFocus -= handleLostFocus;
            }
            if (AdChartControl != null)
                AdChartControl.LostFocus -= handleLostFocus;
            if (AdChartForm != null)
                AdChartForm.LostFocus -= handleLostFocus;
        }

        #endregion // Methods to Fix AdIa OnHover

        #region Methods to Support UserInterface

        /// <summary>
        /// Reacts only to the user toggling the feature; setEnabled is marshalled to the UI thread.
        /// </summary>
        private void handleOneClickChartTradingEvent(object sender, AdOneClickChartTradingEventArgs e) {
            if (e.State == AdOneClickChartTradingEventArgsState.IsUserOneClickChartTradingEnabled)
                AdEvents.InvokeOrBeginInvokeOnUi(setEnabled);
        }

        /// <summary>
        /// IA visibility or lifecycle changes recompute Enabled; a Bounds change also moves this
        /// component's bounds to follow the IA.
        /// </summary>
        private void handleIaPropertyChangedEvent(object sender, AdPropertyChangedEventArgs e) {
            if (e.State == "Visible" || e.State == "Initialized" || e.State == "Disposed")
                AdEvents.InvokeOrBeginInvokeOnUi(setEnabled);
            else if (e.State == "Bounds")
                AdEvents.InvokeOrBeginInvokeOnUi(() => {
                    setEnabled();
                    SetBounds(AdIa.Bounds);
                });
        }

        /// <summary>
        /// Combines the platform check with the user setting; checkOneClickChartTradingEnabled also
        /// overwrites disabledCode, so this call refreshes the reason too.
        /// </summary>
        private void setEnabled() {
            lock(ContextMenuStipLock) {
                // isOneClickChartTradingEnabled is updated on timer elsewhere
                this.Enabled = checkOneClickChartTradingEnabled() && AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled;
                setFixIaOnHover();
            } // lock
        }

        /// <summary>
        /// Recomputes readiness on each read instead of returning the timer's cached field, and
        /// does not include the user setting.
        /// </summary>
        internal bool IsOneClickChartTradingEnabled {
            get {
                bool isOneClickChartTradingEnabled;
                lock(ContextMenuStipLock) {
                    isOneClickChartTradingEnabled = checkOneClickChartTradingEnabled();
                } // lock
                return isOneClickChartTradingEnabled;
            }
        }

        /// <summary>
        /// Tests run in a fixed order and the first failing one sets disabledCode. For example, a
        /// chart with Chart Trader supported but not shown reports ChartTraderNotEnabled even if
        /// the IA is also hidden.
        /// </summary>
        private bool checkOneClickChartTradingEnabled() {
            if (!realTimeHasRun) {
                disabledCode = DisabledCode.NotRealTime;
                return false; // avoid running until ChartControl and Chart are loaded
            }

            if (Ad.AdIsUiAlive && IsInitialized && !IsDisposed) {
                if (!AdChartControl.ChartTraderSupported) {
                    disabledCode = DisabledCode.ChartTraderNotSupported;
                    return false;
                }

                if (!AdChartControl.ChartTraderEnabled) {
                    disabledCode = DisabledCode.ChartTraderNotEnabled;
                    return false;
                }

                else if (AdIa.Visible && AdIa.IsInitialized && !AdIa.IsDisposed) {
                    // we're as good as it gets!
                    disabledCode = DisabledCode.Enabled;
                    return true;
                }

                disabledCode = DisabledCode.IaNotVisible;
                return false;
            }

            disabledCode = DisabledCode.UiNotAlive;
            return false;
        }

        /// <summary>
        /// Refreshes disabledCode before mapping it, so the message reflects the current state
        /// rather than the last timer tick.
        /// </summary>
        internal string GetOneClickChartTradingStatusMessage() {
            string strOut;
            lock(ContextMenuStipLock) {
                checkOneClickChartTradingEnabled(); // capture latest

                if (disabledCode == DisabledCode.Enabled) {
                    strOut = AdResources.OneClickChartTrading_EnabledStatus_Enabled;
                }
                else if (disabledCode == DisabledCode.NotRealTime) {
                    strOut = AdResources.OneClickChartTrading_EnabledStatus_NotRealTime;
                }
                else if (disabledCode == DisabledCode.UiNotAlive) {
                    strOut = AdResources.OneClickChartTrading_EnabledStatus_UiNotAlive;
                }
                else if (disabledCode == DisabledCode.ChartTraderNotSupported) {
                    strOut = AdResources.OneClickChartTrading_EnabledStatus_ChartTraderNotSupported;
                }
                else if (disabledCode == DisabledCode.ChartTraderNotEnabled) {
                    strOut = AdResources.OneClickChartTrading_EnabledStatus_ChartTraderNotEnabled;
                }
                else if (disabledCode == DisabledCode.IaNotVisible) {
                    strOut = AdResources.OneClickChartTrading_EnabledStatus_IaNotVisible;
                }
                else {
                    // Reached only if DisabledCode gains a value that has no branch here.
                    throw new InvalidOperationException("AdOneClickChartTrading.GetOneClickChartTradingStatusMessage: unknown DisabledCode: " + disabledCode);
                }
            } // lock
            return strOut;
        }

        #region Methods to Support Chart Trader

        /// <summary>
        /// Searches two named-control layouts: pnlChartTrader directly under the chart control, or
        /// pnlChartTrader nested in pnlChart. If the first layout exists without
        /// ctrChartTraderControl, the second one is still tried; null means neither matched.
        /// </summary>
        private Control ChartTraderControl {
            get {
                Control control = AdChartControl.Controls["pnlChartTrader"];
                if (control != null) {
                    control = control.Controls["ctrChartTraderControl"];
                    if (control != null)
                        return control;
                }

                control = AdChartControl.Controls["pnlChart"];
                if (control != null) {
                    control = control.Controls["pnlChartTrader"];
                    if (control != null)
                        return control.Controls["ctrChartTraderControl"];
                }

                return null;
            }
        }

        /// <summary>
        /// Each Chart Trader getter returns null when the Chart Trader control cannot be found, and
        /// otherwise casts the child control found by name.
        /// </summary>
        private ComboBox CtAccountControl {
            get {
                Control ctc = ChartTraderControl;
                return ctc == null ? null : (ComboBox)ctc.Controls["cboAccount"];
            }
        }

        private Gui.QuantityUpDown CtQuantityControl {
            get {
                Control ctc = ChartTraderControl;
                return ctc == null ? null : (Gui.QuantityUpDown)ctc.Controls["nudQuantity"];
            }
        }

        private ComboBox CtStrategyControl {
            get {
                Control ctc = ChartTraderControl;
                return ctc == null ? null : (ComboBox)ctc.Controls["cboStrategy"];
            }
        }

        private Label CtSoLabel {
            get {
                Control ctc = ChartTraderControl;
                return ctc == null ? null : (Label)ctc.Controls["lblSimOrder"];
            }
        }

        private Label CtOcoLabel {
            get {
                Control ctc = ChartTraderControl;
                return ctc == null ? null : (Label)ctc.Controls["lblOco"];
            }
        }

        private Account CtAccount {
            get {
                ComboBox cboAccount = CtAccountControl;
                return cboAccount == null ? null : (Account)cboAccount.SelectedItem;
            }
        }

        /// <summary>
        /// Quantity is 0 when the quantity control is missing.
        /// </summary>
        private double CtQuantity {
            get {
                Gui.QuantityUpDown nudQuantity = CtQuantityControl;
                return nudQuantity == null ? 0 : (double)nudQuantity.Value;
            }
        }

        /// <summary>
        /// Empty string when the control is missing or nothing is selected.
        /// </summary>
        private string CtStrategy {
            get {
                ComboBox cboStrategy = CtStrategyControl;
                return cboStrategy == null || cboStrategy.SelectedItem == null ? string.Empty : cboStrategy.SelectedItem.ToString();
            }
        }

        #endregion // Chart Trader

        #region Methods to Support Chart Trader in Chart-Control (1.7.2+) and Chart-Form Workspaces

        /// <summary>
        /// Classifies menu items by text: "Limit" without "Stop" is Limit, "Stop" without "Limit"
        /// is Stop, and "Stop Limit" is Stop Limit. A second item of the same kind clears that slot
        /// and stops the scan. For example, finding both "Buy Limit @ …" and "Sell Limit @ …" nulls
        /// the Limit slot, so the method fails and returns all three as null.
        /// </summary>
        private bool tryFindInitialMenuItems(out ToolStripMenuItem limitItem, out ToolStripMenuItem stopItem, out ToolStripMenuItem stopLimitItem) {
            limitItem = null;
            stopItem = null;
            stopLimitItem = null;

            foreach (ToolStripItem item in AdChartControl.ContextMenuStrip.Items) {
                if (item is ToolStripMenuItem) {
                    if (item.Text.Contains("Limit") && !item.Text.Contains("Stop")) {
                        if (limitItem != null) {
                            limitItem = null;
                            break;
                        }
                        limitItem = (ToolStripMenuItem)item;
                    } else if (item.Text.Contains("Stop") && !item.Text.Contains("Limit")) {
                        if (stopItem != null) {
                            stopItem = null;
                            break;
                        }
                        stopItem = (ToolStripMenuItem)item;
                    } else if (item.Text.Contains("Stop Limit")) {
                        if (stopLimitItem != null) {
                            stopLimitItem = null;
                            break;
                        }
                        stopLimitItem = (ToolStripMenuItem)item;
                    }
                }
            }

            if (limitItem != null && stopItem != null && stopLimitItem != null)
                return true;

            Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning,
                "AdOneClickChartTrading.tryFindInitialParams: failed to set initial order params; ",
                "will be attempted again on order submit request.");

            limitItem = null;
            stopItem = null;
            stopLimitItem = null;
            return false;
        }

        /// <summary>
        /// Prefix match on side and type; the Stop case excludes Stop Limit because "Sell Stop
        /// Limit " also starts with "Sell Stop ". Any other orderType yields false.
        /// </summary>
        private bool menuItemTextMatchesOrderType(string menuItemText, bool isSell, int orderType) {
            if (isSell) {
                if (orderType == 0) return menuItemText.StartsWith("Sell Limit ");
                if (orderType == 1) return menuItemText.StartsWith("Sell Stop ") && !menuItemText.StartsWith("Sell Stop Limit ");
                if (orderType == 2) return menuItemText.StartsWith("Sell Stop Limit ");
            } else {
                if (orderType == 0) return menuItemText.StartsWith("Buy Limit ");
                if (orderType == 1) return menuItemText.StartsWith("Buy Stop ") && !menuItemText.StartsWith("Buy Stop Limit ");
                if (orderType == 2) return menuItemText.StartsWith("Buy Stop Limit ");
            }
            return false;
        }

        /// <summary>
        /// Truncates the clicked price and formats it without decimals using the invariant culture.
        /// For example, 4321.75 becomes "4321", which matches menu text containing " @ 4321" or " @
        /// 4321.75".
        /// </summary>
        private bool menuItemTextMatchesClickedOrderPrice(string menuItemText) {
            return menuItemText.Contains(" @ " + Math.Truncate(clickedOrderPrice).ToString("#", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
        }

        /// <summary>
        /// The fast path reuses the cached item for the clicked type if its text still matches
        /// side, type and price. Otherwise it clears all three slots and rebuilds them from menu
        /// items whose text contains the clicked price. It returns true only with a matching item,
        /// and false with a null item on every failure path.
        /// </summary>
        private bool tryGetMenuItemForClickedOrder(out ToolStripMenuItem clickedOrderItem) {
            if (this.clickedOrderType == 0) { // Limit Order
                clickedOrderItem = this.limitItem;
            } else if (this.clickedOrderType == 1) { // Stop Order
                clickedOrderItem = this.stopItem;
            } else if (this.clickedOrderType == 2) { // Stop Limit Order
                clickedOrderItem = this.stopLimitItem;
            } else {
                clickedOrderItem = null;
                return false;
            }

            if (clickedOrderItem != null
                && menuItemTextMatchesOrderType(clickedOrderItem.Text, this.clickedOrderIsSell, this.clickedOrderType)
                && menuItemTextMatchesClickedOrderPrice(clickedOrderItem.Text))
                return true;

            // cached menu items are missing or stale
            this.limitItem = null;
            // Clearing all three slots ensures the rescan starts empty, so a leftover item from an
            // earlier price cannot count as a duplicate.
            this.stopItem = null;
            this.stopLimitItem = null;

            // attempt repair
            int duplicateOrderType = -1;
            foreach (ToolStripItem item in AdChartControl.ContextMenuStrip.Items) {
                if (item is ToolStripMenuItem && menuItemTextMatchesClickedOrderPrice(item.Text)) {
                    // Each slot accepts either side, so it can fill from whichever side the menu
                    // lists; the side check further down still rejects a click whose listed side
                    // differs from the clicked side.
                    if (menuItemTextMatchesOrderType(item.Text, this.clickedOrderIsSell, 0) || menuItemTextMatchesOrderType(item.Text, !this.clickedOrderIsSell, 0)) {
                        if (this.limitItem != null) {
                            duplicateOrderType = 0;
                            break;
                        }
                        this.limitItem = (ToolStripMenuItem)item;
                    } else if (menuItemTextMatchesOrderType(item.Text, this.clickedOrderIsSell, 1) || menuItemTextMatchesOrderType(item.Text, !this.clickedOrderIsSell, 1)) {
                        if (this.stopItem != null) {
                            duplicateOrderType = 1;
                            break;
                        }
                        this.stopItem = (ToolStripMenuItem)item;
                    } else if (menuItemTextMatchesOrderType(item.Text, this.clickedOrderIsSell, 2) || menuItemTextMatchesOrderType(item.Text, !this.clickedOrderIsSell, 2)) {
                        if (this.stopLimitItem != null) {
                            duplicateOrderType = 2;
                            break;
                        }
                        this.stopLimitItem = (ToolStripMenuItem)item;
                    }
                }
            }

            // A duplicate leaves that slot null, so the all-three check below fails and the click
            // is rejected.
            if (duplicateOrderType != -1) {
                LogAndPrint(ManagedLogger.LogLevel.Error,
                    "AdOneClickChartTrading.tryGetClickedOrderParams: rejecting order entry click; ",
                    duplicateOrderType == 0
                        ? "duplicate Limit Order params. "
                        : duplicateOrderType == 1
                            ? "duplicate Stop Order params. "
                            : "duplicate Stop Limit Order params. ",
                    "clickedOrderType=", this.clickedOrderType, ", ",
                    "clickedOrderPrice=", this.clickedOrderPrice, ", ",
                    "clickedOrderIsSell=", this.clickedOrderIsSell, ".");

                if (duplicateOrderType == 0) {
                    this.limitItem = null;
                } else if (duplicateOrderType == 1) {
                    this.stopItem = null;
                } else {
                    this.stopLimitItem = null;
                }
            }

            // All three slots must be filled even though only the clicked type's item is used,
            // mirroring the initial scan's rule.
            if (this.limitItem != null && this.stopItem != null && this.stopLimitItem != null) {
                if (this.clickedOrderType == 0) {
                    clickedOrderItem = this.limitItem;
                } else if (this.clickedOrderType == 1) {
                    clickedOrderItem = this.stopItem;
                } else { // this.clickedOrderType == 2
                    clickedOrderItem = this.stopLimitItem;
                }
                // Recheck needed because the rescan accepted either side for each slot.
                if (menuItemTextMatchesOrderType(clickedOrderItem.Text, this.clickedOrderIsSell, this.clickedOrderType)) {
                    // if order type isn't set properly, order entry is rejected below
                    if (menuItemTextMatchesClickedOrderPrice(clickedOrderItem.Text)) {
                        // if order price param isn't set properly, order entry is rejected below
                        return true;
                    }
                    LogAndPrint(ManagedLogger.LogLevel.Error,
                        "AdOneClickChartTrading.tryGetClickedOrderParams: rejecting order entry click; ",
                        "parsed order price params do not match order params. ",
                        "clickedOrderType=", this.clickedOrderType, ", ",
                        "clickedOrderPrice=", this.clickedOrderPrice, ", ",
                        "clickedOrderIsSell=", this.clickedOrderIsSell, ", ",
                        "Resource state: ", getResourceStateString(), ".");

                } else {
                    LogAndPrint(ManagedLogger.LogLevel.Error,
                        "AdOneClickChartTrading.tryGetClickedOrderParams: rejecting order entry click; ",
                        "parsed order type params do not match order params. ",
                        "clickedOrderType=", this.clickedOrderType, ", ",
                        "clickedOrderPrice=", this.clickedOrderPrice, ", ",
                        "clickedOrderIsSell=", this.clickedOrderIsSell, ", ",
                        "Resource state: ", getResourceStateString(), ".");
                }
            } else {
                LogAndPrint(ManagedLogger.LogLevel.Error,
                    "AdOneClickChartTrading.tryGetClickedOrderParams: rejecting order entry click; ",
                    "could not set order params. ",
                    "clickedOrderType=", this.clickedOrderType, ", ",
                    "clickedOrderPrice=", this.clickedOrderPrice, ", ",
                    "clickedOrderIsSell=", this.clickedOrderIsSell,
                    (limitItem == null) ? ", Limit params = null" : "",
                    (stopItem == null) ? ", Stop params = null" : "",
                    (stopLimitItem == null) ? ", Stop Limit params = null" : "",
                    ", Resource state: ", getResourceStateString(), ".");

                // Clearing on failure forces a fresh rescan on the next click.
                this.limitItem = null;
                this.stopItem = null;
                this.stopLimitItem = null;
            }

            clickedOrderItem = null;
            return false;
        }

        /// <summary>
        /// Acts only on openings flagged by OnTryConsumeClick, clearing the flag first so later
        /// openings behave normally. When Enabled, it cancels the menu so it never shows and clicks
        /// the matched item instead, playing the exclamation sound when no item matches. If Enabled
        /// turned false in between, the menu opens as usual.
        /// </summary>
        private void handleContextMenuStripOpening(object sender, CancelEventArgs e) {
            lock(ContextMenuStipLock) {
                if (contextMenuStripIsOpening) {
                    contextMenuStripIsOpening = false;

                    if (Enabled) {
                        e.Cancel = true;
                        ToolStripMenuItem clickedOrderItem = null;
                        try {
                            if (tryGetMenuItemForClickedOrder(out clickedOrderItem)) {
                                clickedOrderItem.PerformClick();
                                LogAndPrint(ManagedLogger.LogLevel.Information,
                                    "AdOneClickChartTrading.handleClickedOrder: invoked: ", clickedOrderItem.Text);
                            } else {
                                System.Media.SystemSounds.Exclamation.Play();
                            }
                        } catch (Exception ex) {
                            if (clickedOrderItem != null) {
                                LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
                                    "AdOneClickChartTrading.handleClickedOrder: caught exception trying to open ", clickedOrderItem.Text, ", ",
                                    "Resource state: ", getResourceStateString(), ".");
                            } else {
                                LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
                                    "AdOneClickChartTrading.handleClickedOrder: caught exception trying to open ",
                                    this.clickedOrderIsSell ? "Sell " : "Buy ",
                                    this.clickedOrderType == 0 ? "Limit " : (this.clickedOrderType == 1 ? "Stop " : "Stop Limit "),
                                    "Order @ ", this.clickedOrderPrice, ", ",
                                    "Resource state: ", getResourceStateString(), ".");
                            }
                        }
                    }
                }
            } // lock
        }

        /// <summary>
        /// Refuses the click (returns false) when disabled, when no gesture matches, when the
        /// location is outside the buy and sell areas, or when no price is found. Returns true once
        /// the right-click is fired, and also after a caught exception, so the click is consumed in
        /// that case too.
        /// </summary>
        protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt) {
            lock(ContextMenuStipLock) {
                try {
                    if (!Enabled)
                        return false;

                    // Second click after a refused one: the check is cleared and processing
                    // continues, and the opening flag is set again below.
                    if (tryConsumeClickSecondCheck) {
                        tryConsumeClickSecondCheck = false;
                        LogAndPrint(ManagedLogger.LogLevel.Warning,
                            "AdOneClickChartTrading.OnTryConsumeClick: returning from SecondCheck == true.");
                    }
                    else if (contextMenuStripIsOpening) {
                        LogAndPrint(ManagedLogger.LogLevel.Warning,
                            "AdOneClickChartTrading.OnTryConsumeClick: contextMenuStripIsOpening == true: returning.",
                            " SecondCheck is now true.");
                        tryConsumeClickSecondCheck = true;

                        return false;
                    }

                    // check for optional order entry key-press and 
                    // set the desired order entry type (ie., Limit, Stop or StopLimit)
                    if (!trySetOrderEntryTypeOfKeys(evt.Control, evt.Shift, evt.Alt))
                        return false;

                    // we consume click if appropriate
                    if (AdIa.IsBuyClick(evt.Location)) {
                        this.clickedOrderIsSell = false;
                    } else if (AdIa.IsSellClick(evt.Location)) {
                        this.clickedOrderIsSell = true;
                    } else {
                        LogAndPrint(ManagedLogger.LogLevel.Warning,
                            "AdOneClickChartTrading.OnTryConsumeClick: rejecting order entry click outside active bounds.",
                            " clickedOrderType=", this.clickedOrderType, ", ",
                            "Bounds=", Bounds, ", ",
                            "evt.Location=", evt.Location, ".");
                        System.Media.SystemSounds.Exclamation.Play();
                        return false;
                    }

                    // Writes the price straight into clickedOrderPrice, which the Opening handler
                    // later matches against menu text.
                    if (!Ad.AdChart.TryGetPriceClicked(evt.Location, out this.clickedOrderPrice)) {
                        LogAndPrint(ManagedLogger.LogLevel.Warning,
                            "AdOneClickChartTrading.OnTryConsumeClick: rejecting order entry click; could not get clicked price.",
                            " clickedOrderType=", this.clickedOrderType, ", ",
                            "Bounds=", Bounds, ", ",
                            "evt.Location=", evt.Location, ".");
                        System.Media.SystemSounds.Exclamation.Play();
                        return false;
                    }

                    // The flag is set before the right-click so the Opening handler sees it
                    // whenever it runs. If the event is raised on this thread during RightClick,
                    // the reentrant lock lets the handler enter.
                    contextMenuStripIsOpening = true;
                    AdPlatformHub.ClickSendEvent.RightClick();
                } catch (Exception ex) {
                    LogAndPrint(ManagedLogger.LogLevel.Error, ex,
                        "AdOneClickChartTrading.OnTryConsumeClick: caught exception trying to process click: ",
                        "evt=", evt, ", Resource state: ", getResourceStateString(), ".");
                }
            } // lock
            return true;
        }

        #endregion // Chart Trader in Workspaces

        /// <summary>
        /// Checks Limit, then Stop, then Stop Limit, and the first match wins, so if two gestures
        /// share a modifier combination Limit takes precedence. With no match, clickedOrderType is
        /// left unchanged and false is returned.
        /// </summary>
        private bool trySetOrderEntryTypeOfKeys(bool control, bool shift, bool alt) {
            if (limitModifiers.IsMatch(control, shift, alt, false)) {
                this.clickedOrderType = 0; // Limit Order
                return true;
            } else if (stopModifiers.IsMatch(control, shift, alt, false)) {
                this.clickedOrderType = 1; // Stop Order
                return true;
            } else if (stopLimitModifiers.IsMatch(control, shift, alt, false)) {
                this.clickedOrderType = 2; // Stop Limit Order
                return true;
            }

            return false;
        }

        #endregion // Methods to Support UserInterface
    }
}
