/*
 * Provides the base for the dashboard's chart widgets: a rectangle in chart-panel coordinates,
 * visible and enabled flags, a z-order, and a tree of UI children. Each component keeps its
 * children in two sorted lists so that plotting walks them bottom-up and click hit-testing walks
 * them top-down. Plot draws this component first and then its children, while TryConsumeClick
 * offers the click to the children before this component. Every component built for the same ad
 * shares one AdPlotArgs, created from the chart panel on first use and disposed when the ad
 * terminates. Invalidate marks a component dirty and requests a chart refresh, and FinishLayout
 * clears that mark; the protected Draw helpers paint delta and volume cells through that shared
 * Args.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Com.CalriNo.Util;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.UI;

#endregion Using

namespace Com.AuctionDashboard.UI
{
    #region Class AbstractAdUiComponent

    internal abstract class AbstractAdUiComponent : AbstractAdComponent
    {
        #region private, internal and protected fields

        private bool isPlotting;
        private RectangleF bounds;
        protected SizeF preferredSize;
        /// <summary>
        /// Ordered by PlotZOrder ascending, so Plot visits lower z-orders first and higher ones
        /// paint over them.
        /// </summary>
        private SortedList<int, AbstractAdUiComponent> plotChildren = new SortedList<int, AbstractAdUiComponent>(DuplicateComparer.Ascending<int>());
        /// <summary>
        /// Holds the same children as plotChildren in descending z-order, so the topmost child gets
        /// the first chance at a click. Both lists must always hold the same set of components.
        /// </summary>
        private SortedList<int, AbstractAdUiComponent> clickChildren = new SortedList<int, AbstractAdUiComponent>(DuplicateComparer.Descending<int>());
        private bool enabled = true;
        private bool visible = true;

        #endregion private, internal and protected fields

        #region Constructor and Destructor

        /// <summary>
        /// Static and keyed by ad GUID, so every component of one ad shares a single AdPlotArgs.
        /// Every read and write is done under a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<int, AdPlotArgs> PlotArgs = new Dictionary<int, AdPlotArgs>();

        /// <summary>
        /// Registered with the ad at most once per GUID. On termination it disposes that ad's
        /// shared AdPlotArgs and removes the entry, so a component built later for the same GUID
        /// creates fresh args.
        /// </summary>
        private class DisposePlotArgsOnTermination : IDisposable
        {
            private int adGUID;
            internal DisposePlotArgsOnTermination(int adGUID)
            {
                this.adGUID = adGUID;
            }
            public void Dispose()
            {
                AdPlotArgs adPlotArgs;
                lock(PlotArgs)
                {
                    if(PlotArgs.TryGetValue(adGUID, out adPlotArgs))
                    {
                        adPlotArgs.Dispose();
                        PlotArgs.Remove(adGUID);
                    }
                }
            }
        }
        
        /// <summary>
        /// PlotZOrder is set here, before any parent can add this component, because AddingChild
        /// reads it as the sort key. The component starts invalidated so the first layout pass
        /// treats it as dirty. Only the first component for an ad creates the args, gives them
        /// graphics from the chart panel and registers the disposer. If the ad refuses the
        /// registration, the constructor throws InvalidOperationException.
        /// </summary>
        protected AbstractAdUiComponent(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad)
        {
            ExchangeManagedLogger(ad.AdClientDebugger.UiLogger);

            PlotZOrder = plotZOrder;

            IsInvalidated = true;
            lock(PlotArgs)
            {
                AdPlotArgs adPlotArgs;
                if(PlotArgs.TryGetValue(ad.AdGUID, out adPlotArgs))
                    Args = adPlotArgs;
                else
                {
                    Args = new AdPlotArgs(ad);
                    PlotArgs.Add(ad.AdGUID, Args);
                    Args.ExchangeGraphics(AdChartPanel.CreateGraphics());
                    if(!ad.AdDisposeOnTermination(new DisposePlotArgsOnTermination(ad.AdGUID), true))
                        throw new InvalidOperationException("AbstractAdUiComponent.ctor: ad is Disposed. ad = " + ad.GetToString);
                }
            }
        }

        #endregion Constructor and Destructor
        
        #region Parent, Child helpers

        /// <summary>
        /// Non-UI children are ignored here and never plotted or hit-tested. The z-order is read
        /// only at insertion, so later changes must go through ChangeZOrder to keep both lists
        /// sorted.
        /// </summary>
        protected sealed override void AddingChild(AbstractAdComponent child)
        {
            if(!(child is AbstractAdUiComponent))
                return;

            var child2 = (AbstractAdUiComponent) child;
            plotChildren.Add(child2.PlotZOrder, child2);
            clickChildren.Add(child2.PlotZOrder, child2);
        }

        /// <summary>
        /// Children are found by value, not by z-order key. A child missing from plotChildren is
        /// skipped; otherwise its index in clickChildren is taken to exist, because both lists are
        /// always updated together.
        /// </summary>
        protected sealed override void RemovingChild(AbstractAdComponent child)
        {
            if(!(child is AbstractAdUiComponent))
                return;

            var child2 = (AbstractAdUiComponent) child;
            int plotChildIdx = plotChildren.IndexOfValue(child2);
            if(plotChildIdx >= 0)
            {
                plotChildren.RemoveAt(plotChildIdx);
                clickChildren.RemoveAt(clickChildren.IndexOfValue(child2));
            }
        }

        #endregion Parent, Child helpers

        #region Plotting

        /// <summary>
        /// True only while Plot runs for this component, which includes the time spent plotting its
        /// children.
        /// </summary>
        internal bool IsPlotting { get { return isPlotting; } }
        
        /// <summary>
        /// Returns without drawing when the component is hidden, disposed or disposing, or not
        /// fully initialized. Because the children are only reached from here, hiding a parent
        /// hides its whole subtree.
        /// </summary>
        internal void Plot()
        {
            if(!visible || IsDisposed || Disposing || !IsInitialized || Initializing)
                return;
            
            isPlotting = true;
            if(Logger.IsDebugVerbose)
                LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".Plot()");
            // The component's own content is drawn before its children, so children appear on top
            // of it.
            OnPlot();
            foreach(var plotChild in plotChildren.Values)
                plotChild.Plot();
            isPlotting = false;
        }

        protected virtual void OnPlot()
        {
        }
        
        #endregion Plotting
        
        #region Click response

        /// <summary>
        /// Children are tried first, highest z-order first, and the first one that returns true
        /// ends the search. Enabled and the bounds test apply only to this component's own
        /// handling, so a disabled parent still passes clicks to its children. A hidden or
        /// uninitialized component blocks its whole subtree.
        /// </summary>
        internal bool TryConsumeClick(AdEventManager.AdMouseEventArgs evt)
        {
            if(!Visible || IsDisposed || Disposing || !IsInitialized || Initializing)
                return false;
            
            foreach(var clickChild in clickChildren.Values)
                if(clickChild.TryConsumeClick(evt))
                    return true;
            
            if(Enabled && bounds.Contains(evt.Location))
            {
                if(Logger.IsDebugVerbose)
                    Print(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".TryConsumeClick(", evt, ")");
                
                if(OnTryConsumeClick(evt))
                {
                    if(Logger.IsDebugVerbose)
                        Print(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".TryConsumeClick: Consumed.");
                    return true;
                }
            }
            // Only the root logs an unconsumed click, so each click that nothing takes produces
            // one log line instead of one per level.
            if(Logger.IsDebugVerbose && Parent == null)
                Print(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".TryConsumeClick(", evt, ") Consumed: false.");
            return false;
        }

        /// <summary>
        /// The base never consumes a click; subclasses override this to act on evt and return true.
        /// </summary>
        protected virtual bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
        {
            return false;
        }

        #endregion Plotting

        #region Interactive State

        /// <summary>
        /// PropertyChanged fires only when the value actually changes. Disabling stops only this
        /// component's own click handling, not its children's.
        /// </summary>
        internal bool Enabled
        {
            get { return enabled; }
            set
            {
                if(value == enabled)
                    return;
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Fires "Visible" only on a real change. A false value stops both Plot and TryConsumeClick
        /// for the whole subtree.
        /// </summary>
        internal bool Visible
        {
            get { return visible; }
            set
            {
                if(value == visible)
                    return;
                visible = value;
                OnPropertyChanged("Visible");
            }
        }

        #endregion Interactive State

        #region Bounds, Size

        /// <summary>
        /// RectangleF is a struct, so this returns a copy. Changes must go through SetBounds, SetY,
        /// SetWidth, SetHeight or SetSize so that change events fire.
        /// </summary>
        internal RectangleF Bounds { get { return bounds; } }
        
        internal void SetBounds(RectangleF bounds)
        {
            SetBoundsCore(bounds.X, bounds.Y, bounds.Width, bounds.Height, BoundsSpecified.All);
        }

        /// <summary>
        /// The values fill x, y, width and height in that order, and any coordinate not given keeps
        /// its current value. For example, SetBounds(10, 20) moves the rectangle to (10, 20) and
        /// keeps its size. An empty array or more than four values throws ArgumentException.
        /// </summary>
        internal void SetBounds(params float[] coordinate)
        {
            switch(coordinate.Length)
            {
                case 4: SetBoundsCore(coordinate[0], coordinate[1], coordinate[2], coordinate[3], BoundsSpecified.All); break;
                case 3: SetBoundsCore(coordinate[0], coordinate[1], coordinate[2], bounds.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width); break;
                case 2: SetBoundsCore(coordinate[0], coordinate[1], bounds.Width, bounds.Height, BoundsSpecified.Location); break;
                case 1: SetBoundsCore(coordinate[0], bounds.Y, bounds.Width, bounds.Height, BoundsSpecified.X); break;
                default: throw new ArgumentException(GetType().Name + ".SetBounds: coordinate length must be >= 1 && <= 4 (" + coordinate.Length + ").", "coordinate");
            }
        }

        internal void SetY(float y) { SetBoundsCore(bounds.X, y, bounds.Width, bounds.Height, BoundsSpecified.Y); }
        internal void SetWidth(float width) { SetBoundsCore(bounds.X, bounds.Y, width, bounds.Height, BoundsSpecified.Width); }
        internal void SetHeight(float height) { SetBoundsCore(bounds.X, bounds.Y, bounds.Width, height, BoundsSpecified.Height); }
        internal void SetSize(SizeF size)
        {
            SetBoundsCore(bounds.X, bounds.Y, size.Width, size.Height, BoundsSpecified.Size);
        }

        /// <summary>
        /// Compares each coordinate with the exact current float and writes only those that differ;
        /// the base does not read specified. Any change raises "Bounds", and a width or height
        /// change also raises "Size" afterwards. For example, (0, 0, 100, 20) followed by
        /// SetWidth(120) raises Bounds then Size, while SetY(5) raises only Bounds. Values are not
        /// clamped.
        /// </summary>
        protected virtual void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            bool changedPosition = false,
                 changedSize = false;
            if(bounds.X != x)
            {
                bounds.X = x;
                changedPosition = true;
            }
            if(bounds.Y != y)
            {
                bounds.Y = y;
                changedPosition = true;
            }
            if(bounds.Width != width)
            {
                bounds.Width = width;
                changedPosition = true;
                changedSize = true;
            }
            if(bounds.Height != height)
            {
                bounds.Height = height;
                changedPosition = true;
                changedSize = true;
            }

            if(changedPosition)
                OnPropertyChanged("Bounds");
            if(changedSize)
                OnPropertyChanged("Size");
        }

        /// <summary>
        /// Subclasses can write the preferredSize field directly to skip the event. The setter
        /// raises "PreferredSize" only when the new size differs.
        /// </summary>
        internal virtual SizeF PreferredSize
        {
            get { return preferredSize; }
            set
            {
                if(EqualityComparer<SizeF>.Default.Equals(value, preferredSize))
                    return;
                preferredSize = value;
                OnPropertyChanged("PreferredSize");
            }
        }

        #endregion Bounds, Size

        #region Invalidation and Layout

        /// <summary>
        /// Set to true by the constructor and by Invalidate, and cleared only by FinishLayout.
        /// </summary>
        internal bool IsInvalidated { get; private set; }


        /// <summary>
        /// Does nothing while already invalidated, so repeated calls before FinishLayout raise one
        /// event and request one refresh.
        /// </summary>
        internal void Invalidate()
        {
            if(IsInvalidated)
                return;
            IsInvalidated = true;
            OnPropertyChanged("Invalidated");

            // Requests the chart refresh through AdChart.RefreshNowAsync after the flag and event
            // are set, so the layout pass it triggers sees the component as dirty.
            AdChart.RefreshNowAsync();
        }

        /// <summary>
        /// Logs IsInvalidated before and after the hook, which shows whether OnSetupForLayout
        /// changed it. It does not clear the flag and does not visit children.
        /// </summary>
        internal void SetupForLayout()
        {
            if(Logger.IsDebugVerbose)
                LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".SetupForLayout() IsInvalidated=", IsInvalidated);
            OnSetupForLayout();
            if(Logger.IsDebugVerbose)
                LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".SetupForLayout() IsInvalidated=", IsInvalidated);
        }

        protected virtual void OnSetupForLayout()
        {
        }

        /// <summary>
        /// Clears the flag and raises "Invalidated" only if it was set. Like SetupForLayout, it
        /// does not recurse, so the layout code must call it on each component.
        /// </summary>
        internal void FinishLayout()
        {
            if(Logger.IsDebugVerbose)
                LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".FinishLayout() IsInvalidated=", IsInvalidated);
            if(!IsInvalidated)
                return;
            IsInvalidated = false;
            OnPropertyChanged("Invalidated");
        }

        #endregion Invalidation and Layout

        #region Set Plot and Click Priorities

        /// <summary>
        /// Changes only through the constructor or ChangeZOrder.
        /// </summary>
        internal int PlotZOrder { get; private set; }

        /// <summary>
        /// The component is removed from both of its parent's lists, given the new value, and
        /// re-added, so its sorted position matches the new key. When the parent is null or not a
        /// UI component, only the value changes.
        /// </summary>
        internal void ChangeZOrder(int zOrder)
        {
            if(PlotZOrder == zOrder)
                return;
            AbstractAdUiComponent parent;

            if(Parent != null && Parent is AbstractAdUiComponent)
            {
                parent = (AbstractAdUiComponent) Parent;
                int plotChildIdx = parent.plotChildren.IndexOfValue(this);
                if(plotChildIdx >= 0)
                {
                    parent.plotChildren.RemoveAt(plotChildIdx);
                    parent.clickChildren.RemoveAt(parent.clickChildren.IndexOfValue(this));
                }
            }
            else
                parent = null;

            PlotZOrder = zOrder;
            if(parent != null)
            {
                parent.plotChildren.Add(zOrder, this);
                parent.clickChildren.Add(zOrder, this);
            }
        }

        #endregion Set Plot and Click Priorities


        #region Helpers

        /// <summary>
        /// The per-ad instance shared through PlotArgs, assigned once in the constructor. Every
        /// draw helper below goes through Args.G.
        /// </summary>
        protected AdPlotArgs Args { get; private set; }

        /// <summary>
        /// The following properties pass straight through to the ad that owns this component.
        /// </summary>
        protected AdPlotElements AdPlots { get { return Ad.AdPlots; } }
        protected UI.Forms.AdActions AdActions { get { return Ad.AdActions; } }

        protected AdChart AdChart { get { return Ad.AdChart; } }

        protected AdChartLayouManager AdChartLayouManager { get { return Ad.AdChartLayouManager; } }

        protected NinjaTrader.Gui.Chart.ChartControl AdChartControl { get { return Ad.AdChartControl; } }

        protected Panel AdChartPanel { get { return Ad.AdChartPanel; } }
        protected Form AdChartForm { get { return Ad.AdChartForm; } }
        #endregion Helpers
        
        #region Draw

        /// <summary>
        /// Picks a corner of Bounds for the chosen direction: Right and BelowRight use the
        /// top-right corner, AboveLeft the bottom-left, AboveRight the bottom-right, and every
        /// other direction the top-left. The float coordinates are truncated to int. The point is
        /// converted from panel coordinates to screen coordinates and then to form client
        /// coordinates, because the menu is shown on the form.
        /// </summary>
        internal void PopupContextMenuStrip(ContextMenuStrip contextMenuStrip, ToolStripDropDownDirection toolStripDropDownDirection)
        {
            Point screenPoint;
            switch(toolStripDropDownDirection)
            {
                case ToolStripDropDownDirection.Left:
                case ToolStripDropDownDirection.Default:
                    screenPoint = new Point((int) Bounds.X, (int) Bounds.Y); break;
                case ToolStripDropDownDirection.Right:
                    screenPoint = new Point((int) Bounds.Right, (int) Bounds.Y); break;
                case ToolStripDropDownDirection.AboveLeft:
                    screenPoint = new Point((int) Bounds.X, (int) Bounds.Bottom); break;
                case ToolStripDropDownDirection.AboveRight:
                    screenPoint = new Point((int) Bounds.Right, (int) Bounds.Bottom); break;
                case ToolStripDropDownDirection.BelowLeft:
                    screenPoint = new Point((int) Bounds.X, (int) Bounds.Y); break;
                case ToolStripDropDownDirection.BelowRight:
                    screenPoint = new Point((int) Bounds.Right, (int) Bounds.Y); break;
                default:
                    screenPoint = new Point((int) Bounds.X, (int) Bounds.Y); break;
            }
            contextMenuStrip.Show(AdChartForm, AdChartForm.PointToClient(AdChartPanel.PointToScreen(screenPoint)), toolStripDropDownDirection);
        }

        /// <summary>
        /// location is given in chart-panel coordinates and converted the same way as in the
        /// overload above.
        /// </summary>
        internal void PopupContextMenuStrip(ContextMenuStrip contextMenuStrip, Point location, ToolStripDropDownDirection toolStripDropDownDirection)
        {
            contextMenuStrip.Show(AdChartForm, AdChartForm.PointToClient(AdChartPanel.PointToScreen(location)), toolStripDropDownDirection);
        }

        /// <summary>
        /// The flag passed to the formatter is true only when the cell is narrower than the width
        /// limit, using the buy/sell limit when useBuySellWidth is set, and |volume| is at least
        /// 1000. For example, volume 1500 in a cell narrower than the limit gives true, while 999
        /// gives false at any width.
        /// </summary>
        protected string GetFormattedText(double volume, bool formatAsDelta, float width, bool useBuySellWidth)
        {
            if(formatAsDelta)
                return AdPlots.FormatPlusMinus(volume, width < (useBuySellWidth ? AdPlots.LimitedBuySellTextWidth : AdPlots.LimitedTextWidth) && (volume >= 1000 || volume <= -1000));
            return AdPlots.FormatMinus(volume, width < (useBuySellWidth ? AdPlots.LimitedBuySellTextWidth : AdPlots.LimitedTextWidth) && (volume >= 1000 || volume <= -1000));
        }

        /// <summary>
        /// Uses the same narrow-cell and |volume| ≥ 1000 test as GetFormattedText, but formats
        /// through FormatPlusMinusSign.
        /// </summary>
        protected string GetFormattedTextWithPlusMinusSign(double volume, float width, bool useBuySellWidth)
        {
            return AdPlots.FormatPlusMinusSign(volume, width < (useBuySellWidth ? AdPlots.LimitedBuySellTextWidth : AdPlots.LimitedTextWidth) && (volume >= 1000 || volume <= -1000));
        }

         /// <summary>
         /// asSell flips the markers tested, so a sell cell checks the Buy flags. The checks run in
         /// priority order: imbalance, auction, delta imbalance, then high volume. The font starts
         /// as plain or underlined and changes only in the last two branches: 1 gives bold, 2
         /// larger, 3 larger bold, and any other value keeps the plain font. If delta imbalance is
         /// set but the policy is neither 1 nor 3, the high-volume check is skipped and the bright
         /// brush is returned.
         /// </summary>
         protected Brush GetDeltaImbalanceTextBrush(PriceMarkers priceMarkers, int deltaScaleShowPolicy, bool asSell, int deltaMaxScaleFont, bool underline, out Font font)
        {
            font = underline ? AdPlots.UnderlineFont : AdPlots.PlainFont;
            if(priceMarkers.HasAllFlags(asSell ? PriceMarker.BuyImbalance : PriceMarker.SellImbalance))
                return deltaScaleShowPolicy <= 1 ? AdPlots.BrightTextBrush : AdPlots.MediumTextBrush;
            if(priceMarkers.HasAllFlags(asSell ? PriceMarker.BuyAuction : PriceMarker.SellAuction))
                return AdPlots.BrightTextBrush;
            if(priceMarkers.HasAllFlags(asSell ? PriceMarker.BuyDeltaImbalance : PriceMarker.SellDeltaImbalance))
            {
                if(deltaScaleShowPolicy == 1 || deltaScaleShowPolicy == 3)
                {
                    if(deltaMaxScaleFont == 1)
                        font = underline ? AdPlots.BoldUnderlineFont : AdPlots.BoldFont;
                    else if(deltaMaxScaleFont == 2)
                        font = underline ? AdPlots.LargerUnderlineFont : AdPlots.LargerFont;
                    else if(deltaMaxScaleFont == 3)
                        font = underline ? AdPlots.LargerBoldUnderlineFont : AdPlots.LargerBoldFont;
                    return AdPlots.DeltaImbalanceMediumTextBrush;
                }
            }
            else if(priceMarkers.HasAllFlags(asSell ? PriceMarker.BuyHighVolume : PriceMarker.SellHighVolume))
            {
                if(deltaMaxScaleFont == 1)
                    font = underline ? AdPlots.BoldUnderlineFont : AdPlots.BoldFont;
                else if(deltaMaxScaleFont == 2)
                    font = underline ? AdPlots.LargerUnderlineFont : AdPlots.LargerFont;
                else if(deltaMaxScaleFont == 3)
                    font = underline ? AdPlots.LargerBoldUnderlineFont : AdPlots.LargerBoldFont;
                return AdPlots.DeltaImbalanceTextBrush;
            }
            return AdPlots.BrightTextBrush;
        }
        
        /// <summary>
        /// The volume line is drawn below the delta cell at rectY + DeltaRectHeight + 1. rectHeight
        /// sizes only the delta cell.
        /// </summary>
        protected void DrawDeltaAndVolume(double delta, bool bright, double volume, bool drawBrightVolume, float rectX, float rectY, float rectWidth, float rectHeight, bool drawText, bool useFormattedText, int maxDigitsBeforeRounding, int alignment)
        {
            DrawDelta(delta, bright, rectX, rectY, rectWidth, rectHeight, drawText, useFormattedText, maxDigitsBeforeRounding, alignment);
            DrawVolume(volume, drawBrightVolume, rectX, rectY + AdPlots.DeltaRectHeight + 1, rectWidth, useFormattedText, maxDigitsBeforeRounding);
        }

        /// <summary>
        /// Text is drawn only when it is requested and the cell is at least MinTextWidth wide. In
        /// that case the fill uses medium alpha under the text; otherwise the cell gets an opaque
        /// fill and no text.
        /// </summary>
        protected void DrawDelta(double delta, bool bright, float rectX, float rectY, float rectWidth, float rectHeight, bool drawText, bool useFormattedText, int maxDigitsBeforeRounding, int alignment)
        {
            if(drawText && rectWidth >= AdPlots.MinTextWidth)
            {
                drawFilledDeltaRect(delta, bright, true, rectX, rectY, rectWidth, rectHeight);
                drawDeltaText(delta, AdPlots.BrightTextBrush, rectX, rectY, rectWidth, useFormattedText, maxDigitsBeforeRounding, alignment);
                return;
            }
            drawFilledDeltaRect(delta, bright, false, rectX, rectY, rectWidth, rectHeight);
        }

        /// <summary>
        /// A non-empty displayText takes the place of the drawText flag. The same minimum-width
        /// rule applies.
        /// </summary>
        protected void DrawDelta(double delta, string displayText, bool bright, float rectX, float rectY, float rectWidth, float rectHeight, int alignment)
        {
            if(!String.IsNullOrEmpty(displayText) && rectWidth >= AdPlots.MinTextWidth)
            {
                drawFilledDeltaRect(delta, bright, true, rectX, rectY, rectWidth, rectHeight);
                drawDeltaText(delta, displayText, AdPlots.BrightTextBrush, rectX, rectY, rectWidth, alignment);
                return;
            }
            drawFilledDeltaRect(delta, bright, false, rectX, rectY, rectWidth, rectHeight);
        }

        /// <summary>
        /// The cell is bright when |deltaPercent| ≥ 0.6, so -0.65 is bright and 0.59 is dim. The
        /// text uses the buy or sell colour by sign and the neutral bright brush at zero, and no
        /// minimum width is checked before drawing it.
        /// </summary>
        protected void DrawOutlinedDelta(double deltaPercent, string displayText, float rectX, float rectY, float rectWidth, float rectHeight, int alignment)
        {
            drawOutlinedDeltaRect(deltaPercent, Math.Abs(deltaPercent) >= 0.6, rectX, rectY, rectWidth, rectHeight);
            if(!String.IsNullOrEmpty(displayText))
                drawDeltaText(deltaPercent, displayText, deltaPercent != 0 ? AdPlots.BuySellBrush(deltaPercent, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque) : AdPlots.BrightTextBrush, rectX, rectY, rectWidth, alignment);
        }

        /// <summary>
        /// Same as the overload above, except the caller chooses bright instead of the 0.6
        /// threshold.
        /// </summary>
        protected void DrawOutlinedDelta(double deltaPercent, string displayText, bool bright, float rectX, float rectY, float rectWidth, float rectHeight, int alignment)
        {
            drawOutlinedDeltaRect(deltaPercent, bright, rectX, rectY, rectWidth, rectHeight);
            if(!String.IsNullOrEmpty(displayText))
                drawDeltaText(deltaPercent, displayText, deltaPercent != 0 ? AdPlots.BuySellBrush(deltaPercent, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque) : AdPlots.BrightTextBrush, rectX, rectY, rectWidth, alignment);
        }

        /// <summary>
        /// The alignment is -1 (sign-based) when the cell is at least MinBuySellTextWidth wide, and
        /// 1 (centered) otherwise. The text position uses barData.Delta(filtered).
        /// </summary>
        protected void DrawBarDelta(BarData barData, string displayText, bool filtered, bool bright, float rectX, float rectY, float rectWidth, float rectHeight)
        {
            if(!String.IsNullOrEmpty(displayText))
            {
                drawBarDeltaRect(barData, filtered, bright, true, rectX, rectY, rectWidth, rectHeight);
                drawDeltaText(barData.Delta(filtered), displayText, AdPlots.BrightTextBrush, rectX, rectY, rectWidth, rectWidth >= AdPlots.MinBuySellTextWidth ? -1 : 1);
                return;
            }
            drawBarDeltaRect(barData, filtered, bright, false, rectX, rectY, rectWidth, rectHeight);
        }

        /// <summary>
        /// Draws a Min/Max Delta rectangle.
        /// </summary>
        /// <param name="alignment">Left, center, or right text alignment.</param>
        protected void DrawMinMaxDelta(float delta, float minDelta, float maxDelta, string displayText, bool bright, float rectX, float rectY, float rectWidth, float rectHeight, int alignment)
        {
            // The span covers zero as well as the range. For example, minDelta -30 and maxDelta 70
            // give 100, and minDelta 10 and maxDelta 50 give 50. Cells narrower than 8 pixels, or
            // a span of zero, get a plain filled cell instead.
            float minMaxDeltaTotal = Math.Max(0, maxDelta) - Math.Min(0, minDelta);
            if(rectWidth < 8 || minMaxDeltaTotal == 0)
            {
                DrawFilledRectInset(rectX, rectY, rectWidth, rectHeight, selectDeltaRectBrush(delta, bright, false), selectDeltaRectPen(delta, bright, false));
                return;
            }

            DrawFilledRectInset(rectX, rectY, rectWidth, rectHeight, AdPlots.BackColorOverBrush, selectDeltaRectPen(delta, bright, false));

            bool drawText = rectWidth >= AdPlots.MinTextWidth && !String.IsNullOrEmpty(displayText);

            const float horzPadding = 1;

            // The inner width is rectWidth - 2. A negative delta bar ends at the zero point, while
            // a positive one starts there. With inner width 100, min -30 and max 70, the zero
            // point is at 30: delta -20 gives left 10 and middle 20, covering 10 to 30, and delta
            // 50 gives left 30 and middle 50, covering 30 to 80.
            float leftBarWidth, middleBarWidth;
            if(delta < 0)
            {
                middleBarWidth = (rectWidth - (horzPadding * 2)) * (Math.Abs(delta) / minMaxDeltaTotal);
                leftBarWidth = Math.Max(0, (((rectWidth - (horzPadding * 2)) * (Math.Abs(minDelta) / minMaxDeltaTotal)) - middleBarWidth));
            }
            else if(delta > 0)
            {
                middleBarWidth = (rectWidth - (horzPadding * 2)) * (delta / minMaxDeltaTotal);
                leftBarWidth = (rectWidth - (horzPadding * 2)) * (Math.Abs(minDelta) / minMaxDeltaTotal);
            }
            else
            {
                // A zero delta gets a fixed 5-pixel marker centered in the cell, whatever the zero
                // point.
                middleBarWidth = 5;
                leftBarWidth = (rectWidth - (horzPadding * 2) - middleBarWidth) * 0.5f;
            }

            // Thin 3-pixel tracks in the sell colour (-1) on the left and the buy colour (1) on
            // the right fill the space around the middle bar. The right track takes whatever inner
            // width is left over.
            DrawFilledRectInset(rectX + horzPadding, rectY + rectHeight * 0.5f - 1, leftBarWidth, 3, selectDeltaRectBrush(-1, bright, drawText), selectDeltaRectPen(-1, bright, drawText));
            DrawFilledRectInset(rectX + horzPadding + leftBarWidth, rectY + 1, middleBarWidth, rectHeight - 2, selectDeltaRectBrush(delta, bright, drawText), selectDeltaRectPen(delta, bright, drawText));
            DrawFilledRectInset(rectX + horzPadding + leftBarWidth + middleBarWidth, rectY + rectHeight * 0.5f - 1, rectWidth - (horzPadding * 2) - (leftBarWidth + middleBarWidth), 3, selectDeltaRectBrush(1, bright, drawText), selectDeltaRectPen(1, bright, drawText));
            if(drawText)
                drawDeltaText(delta, displayText, AdPlots.BrightTextBrush, rectX, rectY, rectWidth, alignment);
        }

        /// <summary>
        /// Cells narrower than 2 pixels become a single vertical line. Otherwise the outline is
        /// drawn, and with zero total volume nothing is filled.
        /// </summary>
        private void drawBarDeltaRect(IOfFilteredDelta iOfDelta, bool filtered, bool bright, bool useAlpha, float rectX, float rectY, float rectWidth, float rectHeight)
        {
            if(rectWidth < 2)
            {
                Args.G.DrawLine(selectDeltaRectPen(iOfDelta.Delta(filtered), bright, false), rectX, rectY, rectX, rectY + rectHeight);
                return;
            }

            DrawRectInset(rectX, rectY, rectWidth, rectHeight, selectDeltaRectPen(iOfDelta.Delta(filtered), bright, false));

            if(iOfDelta.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) == 0)
                return;

            // Each absorbed share is capped at the full inner width. Absorbed bids fill dim from
            // the left, absorbed offers fill dim from the right, and the rest gets the normal
            // brush. With width 52 (inner 50), total 100, bids 20 and offers 30, the parts are 10,
            // 25 and 15 pixels. absorbedBidsWidth is reused for the offers share.
            float absorbedBidsWidth = iOfDelta.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) == 0 ? 0 : (Math.Min(1f, iOfDelta.AbsorbedBids / (float) iOfDelta.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None)) * (rectWidth - 2));
            FillRect(rectX + 1, rectY + 1, absorbedBidsWidth, rectHeight - 2, selectDeltaRectBrushDim(iOfDelta.Delta(filtered), bright, useAlpha));

            float unAbsorbedBidsWidth = rectWidth - 2 - absorbedBidsWidth;
            absorbedBidsWidth = iOfDelta.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None) == 0 ? 0 : (Math.Min(1f, iOfDelta.AbsorbedOffers / (float) iOfDelta.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None)) * (rectWidth - 2));
            FillRect(rectX + 1 + (rectWidth - 2 - unAbsorbedBidsWidth), rectY + 1, unAbsorbedBidsWidth - absorbedBidsWidth, rectHeight - 2, selectDeltaRectBrush(iOfDelta.Delta(filtered), bright, useAlpha));
            FillRect(rectX + rectWidth - 1 - absorbedBidsWidth, rectY + 1, absorbedBidsWidth, rectHeight - 2, selectDeltaRectBrushDim(iOfDelta.Delta(filtered), bright, useAlpha));
        }

        /// <summary>
        /// Cells narrower than 2 pixels become a vertical line. The outline pen is always opaque;
        /// only the fill follows useAlpha.
        /// </summary>
        private void drawFilledDeltaRect(double delta, bool bright, bool useAlpha, float rectX, float rectY, float rectWidth, float rectHeight)
        {
            if(rectWidth < 2)
            {
                Args.G.DrawLine(selectDeltaRectPen(delta, bright, false), rectX, rectY, rectX, rectY + rectHeight);
                return;
            }
            
            DrawFilledRectInset(rectX, rectY, rectWidth, rectHeight, selectDeltaRectBrush(delta, bright, useAlpha), selectDeltaRectPen(delta, bright, false));
        }

        /// <summary>
        /// deltaPercent is used as a fraction of the width. For a positive value the neutral fill
        /// sits on the right: width 100 and 0.25 give 75 pixels of background, then 25 neutral. For
        /// a negative value it starts at the left: -0.25 gives 25 neutral pixels on the left. Zero
        /// fills the whole cell neutral when bright and with the background otherwise.
        /// </summary>
        private void drawOutlinedDeltaRect(double deltaPercent, bool bright, float rectX, float rectY, float rectWidth, float rectHeight)
        {
            if(rectWidth < 2)
            {
                Args.G.DrawLine(selectDeltaRectPen(deltaPercent, bright, false), rectX, rectY, rectX, rectY + rectHeight);
                return;
            }

            if(deltaPercent > 0)
                DrawVerticalGradientRectInset(rectX, rectY, rectWidth, rectHeight, AdPlots.BackColorOverBrush, 1 - (float) deltaPercent, bright ? AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow) : AdPlots.NeutralBrush(AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.Low), bright ? AdPlots.NeutralPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium) : AdPlots.NeutralPen(AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.MediumLow));
            else if(deltaPercent < 0)
                DrawVerticalGradientRectInset(rectX, rectY, rectWidth, rectHeight, bright ? AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow) : AdPlots.NeutralBrush(AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.Low), (float) Math.Abs(deltaPercent), AdPlots.BackColorOverBrush, bright ? AdPlots.NeutralPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium) : AdPlots.NeutralPen(AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.MediumLow));
            else
                DrawFilledRectInset(rectX, rectY, rectWidth, rectHeight, bright ? AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow) : AdPlots.BackColorOverBrush, bright ? AdPlots.NeutralPen(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium) : AdPlots.NeutralPen(AdPlotElements.Brightness.XDim, AdPlotElements.Alpha.MediumLow));
        }

        /// <summary>
        /// The value is handed to BuySellBrush to choose the colour; callers pass -1 or 1 to force
        /// the sell or buy side. Bright maps to MediumBright and dim to Dim, and useAlpha chooses
        /// Medium alpha instead of Opaque.
        /// </summary>
        private Brush selectDeltaRectBrush(double buySellNeutral, bool bright, bool useAlpha)
        {
            return AdPlots.BuySellBrush(buySellNeutral, bright ? AdPlotElements.Brightness.MediumBright : AdPlotElements.Brightness.Dim, useAlpha ? AdPlotElements.Alpha.Medium : AdPlotElements.Alpha.Opaque);
        }

        /// <summary>
        /// One step darker than selectDeltaRectBrush: Dim when bright and XDim otherwise. The
        /// dimmer brush marks the absorbed parts of bar cells.
        /// </summary>
        private Brush selectDeltaRectBrushDim(double buySellNeutral, bool bright, bool useAlpha)
        {
            return AdPlots.BuySellBrush(buySellNeutral, bright ? AdPlotElements.Brightness.Dim : AdPlotElements.Brightness.XDim, useAlpha ? AdPlotElements.Alpha.Medium : AdPlotElements.Alpha.Opaque);
        }

        /// <summary>
        /// The pen counterpart of selectDeltaRectBrush, with the same brightness and alpha mapping.
        /// </summary>
        private Pen selectDeltaRectPen(double buySellNeutral, bool bright, bool useAlpha)
        {
            return AdPlots.BuySellPen(buySellNeutral, bright ? AdPlotElements.Brightness.MediumBright : AdPlotElements.Brightness.Dim, useAlpha ? AdPlotElements.Alpha.Medium : AdPlotElements.Alpha.Opaque);
        }

        /// <summary>
        /// Formatted text goes through GetFormattedText with the general width limit. Otherwise a
        /// positive maxDigitsBeforeRounding chooses digit-limited formatting, and anything else
        /// formats the full value.
        /// </summary>
        private void drawDeltaText(double delta, Brush textBrush, float rectX, float rectY, float rectWidth, bool useFormattedText, int maxDigitsBeforeRounding, int alignment)
        {
            drawDeltaText(delta, useFormattedText ? GetFormattedText(delta, true, rectWidth, false) : maxDigitsBeforeRounding > 0 ? AdPlots.FormatPlusMinusToDigits(delta, maxDigitsBeforeRounding) : AdPlots.FormatPlusMinus(delta, false), textBrush, rectX, rectY, rectWidth, alignment);
        }

        /// <summary>
        /// Alignment codes: 0 is left, 2 is right, -1 puts negatives left and positives right, and
        /// -2 does the reverse. Any other code, or a zero delta with -1 or -2, centers the text.
        /// Left and right keep 2 pixels of padding, and widths are measured in PlainFont.
        /// </summary>
        private void drawDeltaText(double delta, string displayText, Brush textBrush, float rectX, float rectY, float rectWidth, int alignment)
        {
            Args.G.DrawString(displayText,
                              AdPlots.PlainFont,
                              textBrush,
                              alignment == 0 || (alignment == -1 && delta < 0) || (alignment == -2 && delta > 0) ? rectX + 2 :
                              alignment == 2 || (alignment == -1 && delta > 0) || (alignment == -2 && delta < 0) ? rectX + rectWidth - 2 - Args.G.MeasureString(displayText, AdPlots.PlainFont).Width :
                                                                                                                                          rectX + (rectWidth * 0.5f) - (Args.G.MeasureString(displayText, AdPlots.PlainFont).Width * 0.5f),
                              rectY + 0);
        }

        /// <summary>
        /// Draws nothing in cells narrower than MinTextWidth. The text is centered horizontally at
        /// y, and its format is chosen the same way as in drawDeltaText but without a plus sign.
        /// </summary>
        protected void DrawVolume(double volume, bool bright, float x, float y, float width, bool useFormattedText, int maxDigitsBeforeRounding)
        {
            if(width >= AdPlots.MinTextWidth)
            {
                string displayText = useFormattedText ? GetFormattedText(volume, false, width, false) : maxDigitsBeforeRounding > 0 ? AdPlots.FormatMinusToDigits(volume, maxDigitsBeforeRounding) : AdPlots.FormatMinus(volume, false);
                Args.G.DrawString(displayText, AdPlots.PlainFont, bright ? AdPlots.BrightTextBrush : AdPlots.MediumTextBrush, x + (width * 0.5f) - (Args.G.MeasureString(displayText, AdPlots.PlainFont).Width * 0.5f), y + 0);
            }
        }

        #endregion Draw

        #region Helpers for Plot classes

        #region Draw Shapes

        protected void DrawRectInset(RectangleF rect, Pen outlinePen)
        {
            DrawRectInset(rect.X, rect.Y, rect.Width, rect.Height, outlinePen);
        }

        /// <summary>
        /// "Inset" methods draw the outline at width - 1 by height - 1, so the stroke stays inside
        /// the given rectangle.
        /// </summary>
        protected void DrawRectInset(float x, float y, float width, float height, Pen outlinePen)
        {
            Args.G.DrawRectangle(outlinePen, x, y, width - 1, height - 1);
        }

        protected void FillRect(RectangleF rect, Brush brush)
        {
            FillRect(rect.X, rect.Y, rect.Width, rect.Height, brush);
        }

        /// <summary>
        /// The fill is shifted half a pixel up and left, as in all the inset fills below.
        /// </summary>
        protected void FillRect(float x, float y, float width, float height, Brush brush)
        {
            Args.G.FillRectangle(brush, x - 0.5f, y - 0.5f, width, height);
        }

        protected void DrawFilledRectInset(RectangleF rect, Brush fillBrush, Pen outlinePen)
        {
            DrawFilledRectInset(rect.X, rect.Y, rect.Width, rect.Height, fillBrush, outlinePen);
        }

        protected void DrawFilledRectInset(float x, float y, float width, float height, Brush fillBrush, Pen outlinePen)
        {
            Args.G.FillRectangle(fillBrush, x - 0.5f, y - 0.5f, width, height);
            Args.G.DrawRectangle(outlinePen, x, y, width - 1, height - 1);
        }

        protected void DrawFilledEllipseInset(float x, float y, float width, float height, Brush brush, Pen pen)
        {
            Args.G.FillEllipse(brush, x - 0.5f, y - 0.5f, width, height);
            Args.G.DrawEllipse(pen, x, y, width - 1, height - 1);
        }

        protected void DrawFilledPolygonInset(float x, float y, float width, float height, Brush brush, Pen pen)
        {
            Args.G.FillEllipse(brush, x - 0.5f, y - 0.5f, width, height);
            Args.G.DrawEllipse(pen, x, y, width - 1, height - 1);
        }

        protected void DrawGradientRectInset(RectangleF rect, Brush topBgBrush, Brush bottomBgBrush, Pen outlinePen)
        {
            DrawGradientRectInset(rect.X, rect.Y, rect.Width, rect.Height, topBgBrush, bottomBgBrush, outlinePen);
        }

        protected void DrawGradientRectInset(float x, float y, float width, float height, Brush topBgBrush, Brush bottomBgBrush, Pen outlinePen)
        {
            FillGradientRect(x, y, width, height, topBgBrush, bottomBgBrush);
            Args.G.DrawRectangle(outlinePen, x, y, width - 1, height - 1);
        }

        protected void FillGradientRect(RectangleF rect, Brush topBgBrush, Brush bottomBgBrush)
        {
            FillGradientRect(rect.X, rect.Y, rect.Width, rect.Height, topBgBrush, bottomBgBrush);
        }

        /// <summary>
        /// Fills the top half with one brush and the bottom half with the other, without blending.
        /// </summary>
        protected void FillGradientRect(float x, float y, float width, float height, Brush topBgBrush, Brush bottomBgBrush)
        {
            Args.G.FillRectangle(topBgBrush, x - 0.5f, y - 0.5f, width, height * 0.5f);
            Args.G.FillRectangle(bottomBgBrush, x - 0.5f, y - 0.5f + height * 0.5f, width, height * 0.5f);
        }

        protected void DrawThreeToneGradientRectInset(RectangleF rect, Brush topBrush, Brush middleBrush, Brush bottomBrush, float topPct, float bottomPct, Pen outlinePen)
        {
            DrawThreeToneGradientRectInset(rect.X, rect.Y, rect.Width, rect.Height, topBrush, middleBrush, bottomBrush, topPct, bottomPct, outlinePen);
        }

        /// <summary>
        /// topPct and bottomPct are fractions of the height. Height 20 with 0.25 and 0.1 gives 5
        /// pixels on top, 2 at the bottom and 13 in the middle. A topPct of 0 starts the middle
        /// band at the top.
        /// </summary>
        protected void DrawThreeToneGradientRectInset(float x, float y, float width, float height, Brush topBrush, Brush middleBrush, Brush bottomBrush, float topPct, float bottomPct, Pen outlinePen)
        {
            if(topPct > 0)
            {
                topPct = height * topPct;
                Args.G.FillRectangle(topBrush, x - 0.5f, y - 0.5f, width, topPct);
            }

            bottomPct = height * bottomPct;
            Args.G.FillRectangle(middleBrush, x - 0.5f, y - 0.5f + topPct, width, height - topPct - bottomPct);

            if(bottomPct > 0)
                Args.G.FillRectangle(bottomBrush, x - 0.5f, y - 0.5f + height - bottomPct, width, bottomPct);

            Args.G.DrawRectangle(outlinePen, x, y, width - 1, height - 1);
        }

        protected void DrawVerticalGradientRectInset(RectangleF rect, Brush leftBgBrush, Brush rightBgBrush, Pen outlinePen)
        {
            DrawVerticalGradientRectInset(rect.X, rect.Y, rect.Width, rect.Height, leftBgBrush, rightBgBrush, outlinePen);
        }

        /// <summary>
        /// Fills the left half and right half with separate brushes, without blending, then draws
        /// the inset outline.
        /// </summary>
        protected void DrawVerticalGradientRectInset(float x, float y, float width, float height, Brush leftBgBrush, Brush rightBgBrush, Pen outlinePen)
        {
            Args.G.FillRectangle(leftBgBrush, x - 0.5f, y - 0.5f, width * 0.5f, height);
            Args.G.FillRectangle(rightBgBrush, x - 0.5f + width * 0.5f, y - 0.5f, width * 0.5f, height);
            Args.G.DrawRectangle(outlinePen, x, y, width - 1, height - 1);
        }

        /// <summary>
        /// leftPercent is a fraction of the width; width 80 with 0.25 gives 20 pixels on the left
        /// and 60 on the right.
        /// </summary>
        protected void DrawVerticalGradientRectInset(float x, float y, float width, float height, Brush leftBgBrush, float leftPercent, Brush rightBgBrush, Pen outlinePen)
        {
            leftPercent *= width;
            Args.G.FillRectangle(leftBgBrush, x - 0.5f, y - 0.5f, leftPercent, height);
            Args.G.FillRectangle(rightBgBrush, x - 0.5f + leftPercent, y - 0.5f, width - leftPercent, height);
            Args.G.DrawRectangle(outlinePen, x, y, width - 1, height - 1);
        }

        protected void FillVerticalGradientRect(RectangleF rect, Brush leftBgBrush, Brush rightBgBrush)
        {
            FillVerticalGradientRect(rect.X, rect.Y, rect.Width, rect.Height, leftBgBrush, rightBgBrush);
        }

        /// <summary>
        /// Same split as the half-and-half DrawVerticalGradientRectInset, with no outline.
        /// </summary>
        protected void FillVerticalGradientRect(float x, float y, float width, float height, Brush leftBgBrush, Brush rightBgBrush)
        {
            Args.G.FillRectangle(leftBgBrush, x - 0.5f, y - 0.5f, width * 0.5f, height);
            Args.G.FillRectangle(rightBgBrush, x - 0.5f + width * 0.5f, y - 0.5f, width * 0.5f, height);
        }

        /// <summary>
        /// Same fraction split as the leftPercent overload of DrawVerticalGradientRectInset, with
        /// no outline.
        /// </summary>
        protected void FillVerticalGradientRect(float x, float y, float width, float height, Brush leftBgBrush, float leftPercent, Brush rightBgBrush)
        {
            leftPercent *= width;
            Args.G.FillRectangle(leftBgBrush, x - 0.5f, y - 0.5f, leftPercent, height);
            Args.G.FillRectangle(rightBgBrush, x - 0.5f + leftPercent, y - 0.5f, width - leftPercent, height);
        }

        #endregion Draw Shapes

        #endregion Helpers for Plot classes
    }

    #endregion Class AbstractAdUiComponent
}
