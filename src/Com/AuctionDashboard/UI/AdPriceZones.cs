/*
 * Paints three kinds of horizontal bands on the chart: transition zones from
 * AdTrueAuctionDeltaStrategy, caller-registered price zones, and the extended price markers from
 * AdPriceMarkers. Transition zones are laid out right to left: each drawn zone spans from its
 * start bar to the left edge of the zone drawn before it, beginning at the plot's right bound.
 * Price zones live in a private list that callers fill through AddPriceZone and empty through
 * RemovePriceZone using the returned id. A chart button pops up a context menu built in
 * OnInitialize, and DisplayModeChanged events hide the component in ValueAreas mode.
 */
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.Strategies;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.TickUpDownVolume;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
namespace Com.AuctionDashboard.UI
{
    #region AdPriceZones
    /// <summary />
    class AdPriceZones : AbstractAdUiComponent
    {
        private AdChartButton popUpButton;
        private ContextMenuStrip contextMenuStrip;

        #region AdTrueAuctionDeltaStrategy
        /// <summary>
        /// Both resolve through Ad.AdMarketData on each access rather than being cached.
        /// </summary>
        private AdTrueAuctionDeltaStrategy AdTrueAuctionDeltaStrategy => Ad.AdMarketData.AdTrueAuctionDeltaStrategy;
        private SessionData SessionData => Ad.AdMarketData.SessionData;
        #endregion
        #region construct
        internal AdPriceZones(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
        {
            Enabled = false;

            // The click handler only pops up contextMenuStrip and reports the click as handled;
            // the menu itself is built later in OnInitialize, so it is null until then.
            popUpButton = new AdChartButton(ad, 0, AdPlots.ChartButtonSquareSize, (AdEventManager.AdMouseEventArgs evt) => { popUpButton.PopupContextMenuStrip(contextMenuStrip); return true; },
                AdResources.Image_PriceZonesPopUp, null, null);

            AdChartLayouManager.AddLeftButtonStripButton(popUpButton, this, 1000);
        }
        #endregion
        #region OnInitialize
        /// <summary />
        protected override void OnInitialize()
        {
            // Transition zones shorter than five ticks are not drawn; with a tick size of 0.25 the
            // minimum range is 1.25, so a zone from 100.00 to 101.00 is skipped.
            minTransitionZoneRange = AdBars.Instrument.MasterInstrument.TickSize * 5;

            // handleChartEvent repeats this test whenever the display mode changes, keeping
            // visibility in step with the setting.
            Visible = AdProps.Chart.DisplayMode != AdChartDisplayMode.ValueAreas;

            #region contextMenuStrip
            contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add(Ad.AdTrueAuctionHistoryPlotter.CreateContextMenuItem());

            contextMenuStrip.Items.Add(new ToolStripMenuItem(AdResources.TransitionZones_Menu_Text, null,
                AdActions.GetAction(typeof(AdActions.TransitionZones_ShowTransitionZones)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(AdActions.TransitionZones_ShowPriorTransitionZones)).CreateToolStripMenuItem(),

                new ToolStripSeparator(),

                AdActions.GetAction(typeof(AdActions.TransitionZones_ShowCandidateZone)).CreateToolStripMenuItem(),
                AdActions.GetAction(typeof(AdActions.TransitionZones_RetainCandidateZone)).CreateToolStripMenuItem(),

                new ToolStripSeparator(),
                AdActions.GetAction(typeof(AdActions.TransitionZones_BreakWhenCrossed)).CreateToolStripMenuItem()
                ));

            contextMenuStrip.Items.Add(Ad.AdMarketData.AdVolumeLevels.CreateContextMenuItem());

            // After any item is clicked, the callback pops the menu up again at the button, so
            // several toggles can be changed in one visit.
            AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(contextMenuStrip.Items, () => { popUpButton.PopupContextMenuStrip(contextMenuStrip); });
            #endregion

            AdEvents.ChartEvent += handleChartEvent;
        }
        /// <summary />
        protected override void OnDispose()
        {
            AdEvents.ChartEvent -= handleChartEvent;

            // Clearing here drops every registered price zone and the candidate, so nothing from
            // this instance is painted or kept after disposal.
            priceZones.Clear();
            candidateTransitionZone = null;
        }
        #endregion
        #region handle AdEvents
        private void handleChartEvent(object sender, AdChartEventArgs e)
        {
            if (e.State == AdChartEventArgsState.DisplayModeChanged)
                Visible = AdProps.Chart.DisplayMode != AdChartDisplayMode.ValueAreas;
        }
        #endregion

        #region PricceZone
        private class PriceZone
        {
            /// <summary>
            /// All properties are set once here and have private setters, so a zone never changes
            /// after it is added.
            /// </summary>
            internal PriceZone(double price, int startBarId, Color color, PriceZoneStyle priceZoneStyle)
            {
                Price = price;
                StartBarId = startBarId;
                Color = color;
                PriceZoneStyle = priceZoneStyle;
                // The id comes from AdRandom rather than a counter, and RemovePriceZone removes
                // only the first zone carrying a given id.
                GUID = NinjaTrader.Indicator.AuctionDashboard.AdRandom.Next();
            }
            internal double Price { get; private set; }
            internal int StartBarId { get; private set; }
            internal Color Color { get; private set; }
            internal PriceZoneStyle PriceZoneStyle { get; private set; }
            internal int GUID { get; private set; }
        }
        internal enum PriceZoneStyle { Flat, Narrow, NarrowDashed }
        /// <summary>
        /// List order is paint order in OnPlot, so later zones are drawn over earlier ones at the
        /// same price.
        /// </summary>
        private List<PriceZone> priceZones = new List<PriceZone>();

        /// <summary />
        internal int AddPriceZone(double price, int startBarId, Color color, PriceZoneStyle priceZoneStyle)
        {
            PriceZone priceZone = new PriceZone(price, startBarId, color, priceZoneStyle);
            priceZones.Add(priceZone);
            // The returned id is the only handle a caller has for removing this zone later.
            return priceZone.GUID;
        }
        /// <summary />
        internal void RemovePriceZone(int guid)
        {
            foreach (PriceZone priceZone in priceZones)
            {
                if (priceZone.GUID == guid)
                {
                    // Returning right after Remove matters: continuing the foreach over a modified
                    // List would throw on the next step; an unknown id leaves the list unchanged.
                    priceZones.Remove(priceZone);
                    return;
                }
            }
        }
        #endregion
        #region TransitionZones
        #region SetCandidateTransitionZone/CandidateTransitionZone
        internal void SetCandidateTransitionZone(AdTrueAuctionDeltaStrategy.ITransitionZone candidateTransitionZone)
        {
            bool hasChanged;
            // The interface references are compared by identity, and the change test and store
            // happen together under the market data lock; the notification is queued with
            // BeginInvoke after the lock is released, and passing null clears the candidate.
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                hasChanged = this.candidateTransitionZone != candidateTransitionZone;

                this.candidateTransitionZone = candidateTransitionZone;
            }

            if (hasChanged)
                BeginInvokePropertyChanged(nameof(CandidateTransitionZone));
        }
        internal AdTrueAuctionDeltaStrategy.ITransitionZone CandidateTransitionZone
        {
            get
            {
                lock (Ad.AdMarketData.MarketDataTreeLock)
                    return candidateTransitionZone;
            }
        }
        #endregion

        private AdTrueAuctionDeltaStrategy.ITransitionZone candidateTransitionZone;
        private double minTransitionZoneRange;
        #endregion

        /// <summary />
        protected override void OnPlot()
        {
            // Right edge for the next transition zone; drawTransitionZone moves it left to each
            // drawn zone's start so zones butt against one another.
            float rightX;

            #region AdTransitionZones
            if (AdProps.Chart.ShowTransitionZones)
            {
                RectangleF currentBounds = Bounds;
                rightX = currentBounds.Right;

                // The candidate is drawn first and, unlike the other zones, is not held to
                // minTransitionZoneRange; it is skipped only if it starts after the last painted
                // bar.
                if (candidateTransitionZone != null && candidateTransitionZone.StartBarId <= Ad.LastBarIndexPainted)
                    drawTransitionZone(candidateTransitionZone, true, ref rightX);

                if (AdProps.Chart.ShowPriorTransitionZones)
                {
                    using (IEnumerator<AdTrueAuctionDeltaStrategy.ITransitionZone> getTransitionZone =
                        AdTrueAuctionDeltaStrategy.GetTransitionZones(SessionData))
                    {
                        while (getTransitionZone.MoveNext())
                        {
                            // A zone is drawn only if it has started by the last painted bar and
                            // spans at least minTransitionZoneRange.
                            if (getTransitionZone.Current.StartBarId <= Ad.LastBarIndexPainted &&
                                getTransitionZone.Current.HighPrice - getTransitionZone.Current.LowPrice >= minTransitionZoneRange)
                            {
                                drawTransitionZone(getTransitionZone.Current, false, ref rightX);
                            }

                            // The loop stops after handling the first zone that starts at or
                            // before the first painted bar, since no zone after it is examined.
                            if (getTransitionZone.Current.StartBarId <= Ad.FirstBarIndexPainted)
                                break;
                        }
                    }
                }
                else
                {
                    // Without prior zones, only the current zone is considered, under the same
                    // start-bar and range tests.
                    AdTrueAuctionDeltaStrategy.ITransitionZone transitionZone = AdTrueAuctionDeltaStrategy.GetCurrenTransitionZone(SessionData);
                    if (transitionZone != null && transitionZone.StartBarId <= Ad.LastBarIndexPainted &&
                        transitionZone.HighPrice - transitionZone.LowPrice >= minTransitionZoneRange)
                    {
                        drawTransitionZone(transitionZone, false, ref rightX);
                    }
                }
            }
            #endregion

            // One brush and one pen are recoloured for every zone and marker, and both are
            // disposed when painting ends.
            using (SolidBrush backBrush = new SolidBrush(Color.Transparent))
            using (Pen backPen = new Pen(Color.Transparent, 1))
            {
                #region priceZones
                foreach (PriceZone priceZone in priceZones)
                {
                    // Zones outside the visible price range Args.Min to Args.Max are skipped
                    // entirely.
                    if (priceZone.Price > Args.Max || priceZone.Price < Args.Min)
                        continue;

                    float x;
                    // A negative StartBarId pins the band to the plot's left edge; otherwise the
                    // start is clamped to the first painted bar, so a zone from bar 10 viewed from
                    // bar 50 starts at bar 50.
                    if (priceZone.StartBarId >= 0)
                    {
                        if (priceZone.StartBarId > Ad.LastBarIndexPainted)
                            continue;

                        x = AdChartControl.GetXByBarIdx(AdBars, Math.Max(Ad.FirstBarIndexPainted, priceZone.StartBarId));
                    }
                    else
                        x = Bounds.X;


                    if (priceZone.PriceZoneStyle == PriceZoneStyle.Flat)
                    {
                        // The y position is shifted up half a tick so the band covers the whole
                        // tick row, with a height of at least 1 pixel when ticks are finer than a
                        // pixel.
                        float y = AdChartControl.GetYByValue(AdBars, priceZone.Price) - Args.PixPerTickHalf;
                        backBrush.Color = Color.FromArgb(AdPlots.GetAlphaValue(AdPlotElements.Alpha.Low), priceZone.Color);

                        FillRect(x, y, Bounds.Right - x + 1, Math.Max(1, Args.PixPerTick), backBrush);
                    }
                    else
                    {
                        // Narrow styles are centred on the price line with a height clamped to 1
                        // to 3 pixels; at 8 pixels per tick the band is 3 high from y-1, while a
                        // Flat band would be 8 high.
                        float y = AdChartControl.GetYByValue(AdBars, priceZone.Price) - 1f;
                        backBrush.Color = Color.FromArgb(AdPlots.GetAlphaValue(AdPlotElements.Alpha.Low), priceZone.Color);

                        backPen.Color = Color.FromArgb(AdPlots.GetAlphaValue(AdPlotElements.Alpha.MediumLow), priceZone.Color);
                        backPen.DashStyle = priceZone.PriceZoneStyle == PriceZoneStyle.NarrowDashed ? DashStyle.Dot : DashStyle.Solid;

                        // The width reaches one pixel past Bounds.Right so the band meets the
                        // right edge of the plot.
                        DrawFilledRectInset(x, y, Bounds.Right - x + 1, Math.Min(3, Math.Max(1, Args.PixPerTick)), backBrush, backPen);
                    }
                }

                // Extended markers use the same position and clipping rules as Flat price zones,
                // and are drawn only while the marker component is visible.
                if (Ad.AdPriceMarkers.Visible)
                {
                    foreach (AdPriceMarker priceMarker in Ad.AdPriceMarkers.ExtendedPriceZoneMarkers)
                    {


                        if (priceMarker.Price > Args.Max || priceMarker.Price < Args.Min)
                            continue;

                        float x;
                        if (priceMarker.BarId >= 0)
                        {
                            if (priceMarker.BarId > Ad.LastBarIndexPainted)
                                continue;

                            x = AdChartControl.GetXByBarIdx(AdBars, Math.Max(Ad.FirstBarIndexPainted, priceMarker.BarId));
                        }
                        else
                            x = Bounds.X;

                        float y = AdChartControl.GetYByValue(AdBars, priceMarker.Price) - Args.PixPerTickHalf;

                        // A marker linked to another chart takes that link's colour at low alpha;
                        // an unlinked marker uses the shared default brush.
                        if (priceMarker.HighlightColor != LinkedChartId.Unlinked)
                        {
                            backBrush.Color = Color.FromArgb(AdPlots.GetAlphaValue(AdPlotElements.Alpha.Low), AdPlots.GetLinkedChartIdColor(priceMarker.HighlightColor));
                            FillRect(x, y, Bounds.Right - x + 1, Math.Max(1, Args.PixPerTick), backBrush);
                        }
                        else
                            FillRect(x, y, Bounds.Right - x + 1, Math.Max(1, Args.PixPerTick), AdPlots.PriceZoneDefaultBrush);
                    }
                }
                #endregion
            }
        }
        #region drawTransitionZone
        /// <summary>
        /// Draws one zone from its start bar to priorX and then sets priorX to the zone's left
        /// edge, so the next zone drawn ends where this one begins. The x position is moved half a
        /// bar space left so the zone starts at the edge of its bar slot rather than its centre.
        /// highY and lowY are widened by half a tick, so both boundary price rows are fully
        /// covered. A candidate zone gets an extra fill under the normal one. A 3-pixel background
        /// strip is laid at the mid price before the mid line is drawn over it, so the line stands
        /// clear of the fill.
        /// </summary>
        private void drawTransitionZone(AdTrueAuctionDeltaStrategy.ITransitionZone zone, bool isCandidate, ref float priorX)
        {
            float x = AdChartControl.GetXByBarIdx(AdBars, Math.Max(Ad.FirstBarIndexPainted, zone.StartBarId)) - AdChartLayouManager.BarSpace * 0.5f;
            float highY = AdChartControl.GetYByValue(AdBars, zone.HighPrice) - Args.PixPerTickHalf;
            float midY = AdChartControl.GetYByValue(AdBars, zone.MidPrice);
            float lowY = AdChartControl.GetYByValue(AdBars, zone.LowPrice) + Args.PixPerTickHalf;

            if (isCandidate)
                FillRect(x, highY, priorX - x, lowY - highY, AdPlots.TransitionZoneBrush);

            DrawFilledRectInset(x, highY, priorX - x, lowY - highY, AdPlots.TransitionZoneBrush, AdPlots.TransitionZonePen);
            DrawRectInset(x + 1, highY + 1, priorX - x - 2, lowY - highY - 2, AdPlots.TransitionZonePen);

            FillRect(x + 2, midY - 1, priorX - x - 4, 3, AdPlots.BackColorOverBrush);
            Args.G.DrawLine(AdPlots.TransitionZonePen, x, midY, priorX, midY);

            priorX = x;
        }
        #endregion
    }
    #endregion
}
