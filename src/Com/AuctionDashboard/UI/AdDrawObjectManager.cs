/*
 * Draws horizontal price lines that run from a chosen start bar to the last painted bar, and keeps
 * them fitted to the visible bars. A line's tag records whether it is a user or non-user line, its
 * price and its start bar; no other state is kept, so lines are found again by scanning the
 * chart's draw objects for the tag prefix. Each visible-bars change event recomputes every line's
 * start and end from its parsed tag. Disposal unsubscribes from the event and removes non-user
 * lines.
 */
#region Using declarations

using System;
using System.Drawing;
using System.Collections.Generic;

using NinjaTrader.Gui.Chart;
using NinjaTrader.Cbi;

using Com.CalriNo.Util;

#endregion

namespace Com.AuctionDashboard.UI
{
    /// <summary>
    /// Extended lines, for specified test lines, sell, neutral, buy.
    /// </summary>
    internal class AdDrawObjectManager : AbstractAdUiComponent
    {

        internal AdDrawObjectManager(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            this.Enabled = false;
            this.Visible = false;
        }

        //
        // AbstractAdUiComponent contract.
        //

        protected override void OnInitialize()
        {
            // Without this subscription, lines keep their old bars-ago values after scrolling.
            // OnDispose detaches it again.
            AdEvents.ChartControlEvent += new EventHandler<AdChartControlEventArgs>(handleChartControlEvent);
        }

        protected override void OnDispose()
        {
            AdEvents.ChartControlEvent -= new EventHandler<AdChartControlEventArgs>(handleChartControlEvent);
            // Only non-user lines are removed here, so user lines stay on the chart.
            removeExtendedLines(false, true);
        }

        #region Event handling methods


        //
        // Event handling methods.
        //

        private void handleChartControlEvent(object sender, AdChartControlEventArgs e)
        {
            if (e.State == AdChartControlEventArgsState.ChartVisibleBarsChanged)
            {
                fitExtendedLinesInMargins();
            }
        }

        #endregion Event handling methods

        #region Extended lines

        /// <summary>
        /// User and non-user prefixes both begin with this string, so one StartsWith test can match
        /// lines of either kind.
        /// </summary>
        private static readonly string AnyExtendedLineTagPrefix = "~ADExtLine~";
        // user must not include multiple "@" chars
        private static readonly string UserExtendedLineTagPrefix = AnyExtendedLineTagPrefix + "U@";
        // user must not include multiple "@" chars
        private static readonly string NonUserExtendedLineTagPrefix = AnyExtendedLineTagPrefix + "N@";

        // One could enhance by inheriting from class Line, adding startBarIndexExtended, endBarIndexExtended fields, adding prices array, but this is simpler.
        internal class ExtendedLine
        {
            /// <summary>
            /// Holds only the tag. The drawn line is looked up by this tag rather than by
            /// reference.
            /// </summary>
            internal ExtendedLine(string tag)
            {
                Tag = tag;
            }
            internal string Tag { get; private set; }
        }

        //
        // Public methods.
        //

        internal ExtendedLine AddNonUserExtendedLine(int barId, double price, int sellNeutralBuy)
        {
            // A value of 1 maps to Gray, 0 maps to DarkRed, and any other value maps to Green. The
            // line is dashed and 1 pixel wide.
            return addExtendedLineImpl
                (
                false,
                barId,
                price,
                (sellNeutralBuy == 1 ? Color.Gray : (sellNeutralBuy == 0 ? Color.DarkRed : Color.Green)),
                System.Drawing.Drawing2D.DashStyle.Dash,
                1
                );
        }

        internal ExtendedLine AddNonUserExtendedLine(int barId, double price, Color color, System.Drawing.Drawing2D.DashStyle dashStyle, int width)
        {
            return addExtendedLineImpl(false, barId, price, color, dashStyle, width);
        }

        private ExtendedLine addExtendedLineImpl(bool userLine, int barId, double price, Color color, System.Drawing.Drawing2D.DashStyle dashStyle, int width)
        {
            // Returns null when the UI is not alive and when drawing throws, so callers must allow
            // for a null result.
            if (!Ad.AdIsUiAlive)
                return null;
            try
            {
                ExtendedLine extendedLine = new ExtendedLine(createExtendedLineTag(userLine, price, barId));

                // Both ends are given in bars ago. For example, with CurrentBar 500 and
                // LastBarIndexPainted 480, the line ends 20 bars ago, at the last painted bar.
                Ad.DrawLine(
                    extendedLine.Tag,
                    false,
                    getExtendedLineDisplayStartBarsAgo(barId),
                    price,
                    Ad.CurrentBar - Ad.LastBarIndexPainted,
                    price,
                    color,
                    dashStyle,
                    width);

                return extendedLine;
            }
            catch (Exception exc)
            {
                LogAndPrint(ManagedLogger.LogLevel.Debug, exc, "AdDrawObjectManager: catching Exception in addExtendedLineImpl.");
                return null;
            }
        }

        internal void RemoveAllNonUserExtendedLines()
        {
            removeExtendedLines(false, true);
        }

        private void removeExtendedLines(bool userLines, bool nonUserLines)
        {
            // Each removal has its own try, so one failure does not stop the remaining lines from
            // being removed.
            foreach (ILine line in getExtendedLines(userLines, nonUserLines))
            {
                try
                {
                    Ad.RemoveDrawObject(line);
                }
                catch (Exception exc)
                {
                    LogAndPrint(ManagedLogger.LogLevel.Debug, exc, "AdDrawObjectManager: catching Exception in RemoveAllExtendedLines.");
                }
            }
        }

        private void fitExtendedLinesInMargins()
        {
            if (!Ad.AdIsUiAlive)
                return;
            try
            {
                List<ILine> extendedLines = getExtendedLines(true, true);
                if (extendedLines.Count == 0)
                    return;

                double price;
                int startBar;
                foreach (ILine line in extendedLines)
                {
                    // The start bar has to come back from the tag because a line stores only
                    // bars-ago values, and these go stale as bars are added or the view scrolls.
                    startBar = parseStartBarAndPriceFromTag(line.Tag, out price);
                    line.StartBarsAgo = getExtendedLineDisplayStartBarsAgo(startBar);
                    line.EndBarsAgo = Ad.CurrentBar - Ad.LastBarIndexPainted;
                }
            }
            catch (Exception exc)
            {
                LogAndPrint(ManagedLogger.LogLevel.Debug, exc, "AdDrawObjectManager: catching Exception in fitExtendedLinesInMargins.");
            }
        }

        //
        // Private methods.
        //

        private List<ILine> getExtendedLines(bool userLines, bool nonUserLines)
        {
            List<ILine> extendedLines = new List<ILine>();

            // When both flags are true, the shared prefix is used. When only one is true, that
            // kind's prefix is used. When neither is true, the prefix is null and an empty list is
            // returned.
            string extendedLineTagPrefix = (userLines == true && nonUserLines == true ? AnyExtendedLineTagPrefix : (userLines == true ? UserExtendedLineTagPrefix : (nonUserLines == true ? NonUserExtendedLineTagPrefix : null)));
            if (extendedLineTagPrefix == null)
                return extendedLines;

            foreach (IDrawObject drawObject in Ad.DrawObjects)
            {
                if (drawObject is ILine && drawObject.Tag.StartsWith(extendedLineTagPrefix))
                {
                    extendedLines.Add((ILine)drawObject);
                }
            }
            return extendedLines;
        }

        private string createExtendedLineTag(bool userLine, double price, int startBar)
        {
            return (userLine == true ? UserExtendedLineTagPrefix : NonUserExtendedLineTagPrefix) + price + "@" + startBar;
        }

        // assumes tag is well formed
        private int parseStartBarAndPriceFromTag(string tag, out double price)
        {
            // The tag splits into prefix, price and start bar. Any extra '@' in the tag would
            // shift these indexes.
            string[] parts = tag.Split('@');
            price = Double.Parse(parts[1]);
            return Int32.Parse(parts[2]);
        }

        private int getExtendedLineDisplayStartBarsAgo(int startBar)
        {
            // With FirstBarIndexPainted 400, LastBarIndexPainted 480 and CurrentBar 500: start bar
            // 450 gives 50, start bar 490 is clamped to the last painted bar and gives 20, and
            // start bar 350 is clamped to the first painted bar and gives 100. A negative
            // FirstBarIndexPainted also falls into the last branch.
            return (startBar >= Ad.FirstBarIndexPainted && Ad.FirstBarIndexPainted >= 0
                    ? (startBar > Ad.LastBarIndexPainted
                       ? Ad.CurrentBar - Ad.LastBarIndexPainted
                       : Ad.CurrentBar - startBar)
                    : Ad.CurrentBar - Ad.FirstBarIndexPainted
                    );
        }


        #endregion Extended lines
    }
}
