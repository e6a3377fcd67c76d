/*
 * Holds the drawing context for one paint of the dashboard: the graphics surface, plot bounds,
 * visible price range, per-tick pixel sizes and the time cutoff for lingering events. Initialize
 * must run before drawing. It swaps in the graphics, recomputes the cutoff and the scales, then
 * lets auto-scale react to a range change. A PreAll plot-elements event resets the bounds and
 * range, and Dispose detaches that handler.
 */
using System;
using SD = System.Drawing;
using System.Threading;

namespace Com.AuctionDashboard.UI
{
    internal class AdPlotArgs : IDisposable
    {
        /// <summary>
        /// Tick cutoff set to PlotTime minus the linger window; events stamped at or after it still
        /// linger.
        /// </summary>
        long eventExpireTicks = 0;

        SD.Graphics graphics = null;
        internal SD.Graphics G { get { return graphics; } }

        SD.Graphics exchangedGraphics = null;

        internal SD.Rectangle Bounds { get; private set; }

        internal double Min { get; private set; }
        internal double Max { get; private set; }

        internal float PixPerTick { get; private set; }
        internal float PixPerTickHalf { get; private set; }
        internal float PixPerTickQuarter { get; private set; }
        internal bool PixPerTickFitsText { get; private set; }
        
        internal float PriceRectHeight { get; private set; }
        internal float PriceRectHeightHalf { get; private set; }

        internal DateTime PlotTime { get; private set; }

        private NinjaTrader.Indicator.AuctionDashboard Ad { get; set; }

        private AdPlotElements AdPlots { get { return Ad.AdPlots; } }
        private AdSettings AdProps { get { return Ad.AdProps; } }

        internal AdPlotArgs(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;

            PlotTime = DateTime.Now;
            eventExpireTicks = PlotTime.Ticks - AdProps.Av.EventLingerMsecs * TimeSpan.TicksPerMillisecond;

            // These sentinel extremes make the first Initialize always see a range change.
            Min = Double.MaxValue;
            Max = Double.MinValue;

            Ad.AdEvents.PlotElementsEvent += handlePlotElementsEvent;
        }

        public void Dispose()
        {
            Ad.AdEvents.PlotElementsEvent -= handlePlotElementsEvent;
            graphics = null;
            exchangedGraphics = null;
        }

        private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e)
        {
            if (e.State == AdPlotElementsEventArgsState.PreAll)
            {
                Bounds = new SD.Rectangle();
                Min = Double.MaxValue;
                Max = Double.MinValue;
            }
        }

        internal bool TicksShouldLinger(long ticks)
        {
            return ticks >= eventExpireTicks;
        }

        internal void ExchangeGraphics(SD.Graphics g)
        {
            // Keeps the replaced graphics so that Initialize can hand it back to its caller.
            exchangedGraphics = Interlocked.Exchange(ref graphics, g);
        }

        internal SD.Graphics Initialize(SD.Graphics g, SD.Rectangle bounds, double min, double max)
        {
            ExchangeGraphics(g);
            PlotTime = DateTime.Now;
            // While replay timing is adjusting, its adjusted window replaces the configured one;
            // for example, 500 ms puts the cutoff 5,000,000 ticks before PlotTime.
            eventExpireTicks = PlotTime.Ticks - (Ad.AdMarketData.AdReplayTimingAdjuster.IsAdjusting ? Ad.AdMarketData.AdReplayTimingAdjuster.AdjustedEventLingerMsecs : AdProps.Av.EventLingerMsecs) * TimeSpan.TicksPerMillisecond;

            bool chartMinMaxChanged = (min != Min || max != Max);

            Bounds = bounds;
            Min = min;
            Max = max;

            setProperties();

            Ad.AdChart.AutoScale.CheckChartControlEvents(this, chartMinMaxChanged);

            return exchangedGraphics;
        }

        private void setProperties()
        {
            // Example: a height of 400 px, a range of 10 and a tick size of 0.25 give 40 ticks, so
            // 10 px per tick, with halves of 5 and 2.5; the price rect is one pixel shorter than a
            // tick (9 px) and is clamped at 0.
            PixPerTick = (float)(Bounds.Height / ((Max - Min) / Ad.TickSize));
            PixPerTickHalf = PixPerTick * 0.5F;
            PixPerTickQuarter = PixPerTick * 0.25F;
            PriceRectHeight = Math.Max(0, (PixPerTick - 1));
            PriceRectHeightHalf = PriceRectHeight * 0.5F;
            PixPerTickFitsText = (PixPerTick >= Ad.AdPlots.MinTextHeight);
        }
    } // class AdPlotArgs
} // ns
