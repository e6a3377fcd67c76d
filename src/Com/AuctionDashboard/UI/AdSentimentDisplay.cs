/*
 * Draws a panel of bid/ask order-book sentiment from the LiiPriceLadder: total book volumes,
 * change deltas and average sizes. It has two layouts, picked by whether the parent is the AdLii
 * component. Each frame OnPlot reads the ladder, stops when the book is empty, classifies the
 * imbalance against the cached strategies ratio, then calls plotForLii (two proportional bars plus
 * an alert strip) or plotForIa (text columns with a shaded half). setPreferredSize measures column
 * widths that SetBoundsCore uses to place barRect, and plotForIa anchors its text on barRect.X. In
 * the IA layout the digit-width maxima only grow, so columns widen as larger numbers appear.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.UI;

namespace Com.AuctionDashboard.UI
{
    internal class AdSentimentDisplay : AbstractAdUiComponent
    {
        /// <summary>
        /// Resolved through Ad on every access rather than cached, so it follows whatever ladder
        /// the market data currently holds.
        /// </summary>
        private LiiPriceLadder LiiPriceLadder { get { return Ad.AdMarketData.LiiPriceLadder; } }
        /// <summary>
        /// Set once in OnInitialize; it picks the branch in sizing, bounds and plotting alike.
        /// </summary>
        private bool parentIsLii;

        /// <summary>
        /// Refreshed by OnPlot each frame; the two average volumes are only refreshed inside
        /// plotForIa.
        /// </summary>
        private float askBookVolume, bidBookVolume, totalBookVolume, avgAskVolume, avgBidVolume, askChange, bidChange;
        /// <summary>
        /// Largest values seen so far; their text is measured to size columns, so the seed 19999
        /// reserves room for five digits until a larger value replaces it.
        /// </summary>
        private float volDigitWidth = 19999, avgDigitWidth = 9999, changeDigitWidth = 9999;
        private float volWidth, changeWidth;
        /// <summary>
        /// Reused scratch rectangle: in the LII layout SetBoundsCore sets its width and each frame
        /// sets X, Y and Height; in the IA layout SetBoundsCore sets X and Height and X becomes the
        /// text anchor.
        /// </summary>
        private RectangleF barRect = new RectangleF(0, 0, 0, 0);
        /// <summary>
        /// Left edge that centers the DoubleBang text horizontally within the bounds.
        /// </summary>
        private float alertX;
        /// <summary>
        /// Recomputed by cacheImbalance on every plot that has a non-empty book.
        /// </summary>
        private int imbalance; // -1, 0, 1

        // Redundant variables for quick access
        private float strategiesLiiImbalanceRatio;

        /// <summary>
        /// Sizing waits for OnInitialize because parentIsLii is not known until then.
        /// </summary>
        internal AdSentimentDisplay(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            Enabled = false;
        }

        // Each object is responsible for its own initialization and cannot rely on any other object being initialized.
        protected override void OnInitialize()
        {
            // Cache properties
            this.strategiesLiiImbalanceRatio = AdProps.Strategies.LiiImbalanceRatio;

            // Reference comparison; any other parent gets the IA layout.
            this.parentIsLii = this.Parent == Ad.AdAuctionVisualizer.AdLii;
            // false lets the PreferredSize notification run directly when already on the UI
            // thread.
            this.setPreferredSize(false);
        }

        /// <summary>
        /// Only a StrategiesSettingsChanged state refreshes the cached ratio; other states are
        /// ignored.
        /// </summary>
        private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
        {
            if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged)
            {
                this.strategiesLiiImbalanceRatio = AdProps.Strategies.LiiImbalanceRatio;
            }
        }

        /// <summary>
        /// Called when the components need to apply their new sizes based on current Active settings.
        /// </summary>
        internal void SizesChanged()
        {
            this.setPreferredSize(false);
        }

        /// <summary>
        /// Snapshots the old size first so a notification is raised only when the size actually
        /// changes. IA example: width = measured "19999" + 6, plus formatted ±9999 + 3, plus 3,
        /// plus measured "9999"; height is two text rows + 2.
        /// </summary>
        private void setPreferredSize(bool beginInvokePropertyChanged)
        {
            SizeF new_size = new SizeF(preferredSize);
            if (this.parentIsLii)
            {
                this.preferredSize.Width = AdPlots.LiiSentimentWidth;
                this.preferredSize.Height = AdPlots.LiiSentimentHeight;
            }
            else
            {
                this.volWidth = Args.G.MeasureString(this.volDigitWidth.ToString(), AdPlots.PlainFont).Width + 6;
                this.changeWidth = Args.G.MeasureString(AdPlots.FormatPlusMinus(this.changeDigitWidth, false), AdPlots.PlainFont).Width + 3;
                this.preferredSize.Width = this.changeWidth + this.volWidth + 3
                    + Args.G.MeasureString(this.avgDigitWidth.ToString(), AdPlots.PlainFont).Width;
                this.preferredSize.Height = AdPlots.PlainFont.Height * 2 + 2;
            }

            if (! this.preferredSize.Equals(new_size))
            {
                if (beginInvokePropertyChanged)
                {
                    AdEvents.BeginInvokeOnUi(() => this.OnPropertyChanged("PreferredSize"));
                }
                else
                {
                    AdEvents.InvokeOrBeginInvokeOnUi(() => this.OnPropertyChanged("PreferredSize"));
                }
            }
        }

        /// <summary>
        /// LII example: width 20 gives two bars of (20 - 2) * 0.5 = 9 each, leaving a 1-pixel
        /// border on both sides. IA: barRect.X is the left edge of the volume column plus 1, which
        /// sits just left of the change column.
        /// </summary>
        protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            if (this.parentIsLii)
            {
                this.barRect.Width = (width - 2) * 0.5f;
                this.alertX = x + (width * 0.5f) - AdPlots.DoubleBangWidth * 0.5f;
            }
            else
            {
                this.barRect.X = x + width - this.changeWidth - this.volWidth + 1;
                this.barRect.Height = AdPlots.PlainFont.Height;
            }
            // Base is called last, after the local layout values are derived from the incoming
            // arguments.
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Example with ratio 2: a bid-side value of 3 gives 1; 0.4 gives 1 / 0.4 = 2.5, so -1; 0.8
        /// gives 1.25, so 0. A value of 0 makes the double division +Infinity, which yields -1.
        /// </summary>
        private void cacheImbalance()
        {
            double bidSideImbalance = this.LiiPriceLadder.GetBidSideImbalance();
            this.imbalance = bidSideImbalance >= this.strategiesLiiImbalanceRatio ? 1
                : (1d / bidSideImbalance >= this.strategiesLiiImbalanceRatio ? -1 : 0) ;
        }

        protected override void OnPlot()
        {
            this.bidBookVolume = this.LiiPriceLadder.TotalBidBookVolume;
            this.askBookVolume = this.LiiPriceLadder.TotalAskBookVolume;
            this.totalBookVolume = this.askBookVolume + this.bidBookVolume;
            // An empty book draws nothing this frame, which also keeps plotForLii from dividing by
            // a zero total; the change fields keep their previous values.
            if (this.totalBookVolume <= 0)
            {
                return;
            }
            this.askChange = this.LiiPriceLadder.AskChangeDelta;
            this.bidChange = this.LiiPriceLadder.BidChangeDelta;
            this.cacheImbalance();
            if (this.parentIsLii)
            {
                this.plotForLii();
            }
            else
            {
                this.plotForIa();
            }
        }

        private void plotForLii()
        {
            // Ask bar on the left and bid bar on the right, both bottom-aligned. Example: height
            // 52 with ask 300 and bid 100 gives bars of 50 * 0.75 = 37.5 and 12.5.
            this.FillRect(this.Bounds, AdPlots.BackColorOverBrush);
            this.barRect.X = this.Bounds.X + 1;
            this.barRect.Height = (this.Bounds.Height-2) * (this.askBookVolume / this.totalBookVolume);
            this.barRect.Y = this.Bounds.Bottom - this.barRect.Height;
            this.FillRect(this.barRect, AdPlots.SellBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Opaque));
            // Moving X to the ask bar's right edge places the bid bar directly beside it, using
            // the width set in SetBoundsCore.
            this.barRect.X = this.barRect.Right;
            this.barRect.Height = (this.Bounds.Height-2) * (this.bidBookVolume / this.totalBookVolume);
            this.barRect.Y = this.Bounds.Bottom - this.barRect.Height;
            this.FillRect(this.barRect, AdPlots.BuyBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Opaque));
            // The border pen is chosen from bid minus ask volume.
            this.DrawRectInset(this.Bounds, AdPlots.BuySellPen(this.bidBookVolume - this.askBookVolume, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));

            // The alert strip is drawn one bold-font height above Bounds, outside the component's
            // own rectangle.
            if (this.imbalance > 0)
            {
                this.DrawFilledRectInset(this.Bounds.X, this.Bounds.Y - AdPlots.BoldFont.Height, this.Bounds.Width, AdPlots.BoldFont.Height,
				                         AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                         AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
                Args.G.DrawString(AdPlots.DoubleBang, AdPlots.BoldFont, AdPlots.BuyBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque),
                                  this.alertX, this.Bounds.Y - AdPlots.BoldFont.Height);
            }
            else if (this.imbalance < 0)
            {
                this.DrawFilledRectInset(this.Bounds.X, this.Bounds.Y - AdPlots.BoldFont.Height, this.Bounds.Width, AdPlots.BoldFont.Height,
                                         AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.MediumLow),
                                         AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque));
                Args.G.DrawString(AdPlots.DoubleBang, AdPlots.BoldFont, AdPlots.SellBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque),
                                  this.alertX, this.Bounds.Y - AdPlots.BoldFont.Height);
            }
        }

        /// <summary>
        /// The ask row is on top and the bid row below, so buy imbalance shades the bottom half and
        /// sell imbalance shades the top half.
        /// </summary>
        private void plotForIa()
        {
            // Background
            if (this.imbalance > 0)
            {
				this.DrawGradientRectInset(this.Bounds.X, this.Bounds.Y + this.Bounds.Height * 0.5f, this.Bounds.Width, this.Bounds.Height * 0.5f,
				                           AdPlots.BuyBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Low),
				                           AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Low),
                                           AdPlots.BuyPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));
            }
            else if (this.imbalance < 0)
            {
				this.DrawGradientRectInset(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height * 0.5f,
				                           AdPlots.SellBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Low),
				                           AdPlots.SellBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Low),
				                           AdPlots.SellPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));
            }

            // Dynamic widths
            this.avgAskVolume = this.LiiPriceLadder.GetAverageVolume(true, false);
            this.avgBidVolume = this.LiiPriceLadder.GetAverageVolume(false, true);
            // The chain updates at most once per frame. Whichever branch fires also raises any
            // later maxima that have grown, so one setPreferredSize call covers all changes. It
            // passes true so the notification is queued rather than run during painting.
            if (Math.Max(this.askBookVolume, this.bidBookVolume) > this.volDigitWidth)
            {
                this.volDigitWidth = Math.Max(this.askBookVolume, this.bidBookVolume);
                if (Math.Max(this.avgAskVolume, this.avgBidVolume) > this.avgDigitWidth)
                {
                    this.avgDigitWidth = Math.Max(this.avgAskVolume, this.avgBidVolume);
                }
                if (Math.Max(Math.Abs(this.askChange), Math.Abs(this.bidChange)) > this.changeDigitWidth)
                {
                    this.changeDigitWidth = Math.Max(Math.Abs(this.askChange), Math.Abs(this.bidChange));
                }
                this.setPreferredSize(true);
            }
            else if (Math.Max(this.avgAskVolume, this.avgBidVolume) > this.avgDigitWidth)
            {
                this.avgDigitWidth = Math.Max(this.avgAskVolume, this.avgBidVolume);
                if (Math.Max(Math.Abs(this.askChange), Math.Abs(this.bidChange)) > this.changeDigitWidth)
                {
                    this.changeDigitWidth = Math.Max(Math.Abs(this.askChange), Math.Abs(this.bidChange));
                }
                this.setPreferredSize(true);
            }
            else if (Math.Max(Math.Abs(this.askChange), Math.Abs(this.bidChange)) > this.changeDigitWidth)
            {
                this.changeDigitWidth = Math.Max(Math.Abs(this.askChange), Math.Abs(this.bidChange));
                this.setPreferredSize(true);
            }

            // Change
            Args.G.DrawString(AdPlots.FormatPlusMinus(this.askChange, false), AdPlots.PlainFont, AdPlots.BrightTextBrush,
                               this.Bounds.Right - this.changeWidth + 3, this.Bounds.Y + 1);
            Args.G.DrawString(AdPlots.FormatPlusMinus(this.bidChange, false), AdPlots.PlainFont, AdPlots.BrightTextBrush,
                              this.Bounds.Right - this.changeWidth + 3, this.Bounds.Y + 1 + AdPlots.PlainFont.Height);

            // Volume
            this.DrawRectInset(this.Bounds.Right - this.changeWidth - this.volWidth, this.Bounds.Y, this.volWidth, this.Bounds.Height,
                               AdPlots.BuySellPen(this.bidBookVolume - this.askBookVolume, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Opaque));
            Args.G.DrawString(AdPlots.FormatNoMinus(this.askBookVolume, false), AdPlots.PlainFont, AdPlots.BrightTextBrush,
                              this.barRect.X, this.Bounds.Y + 1);
            Args.G.DrawString(AdPlots.FormatNoMinus(this.bidBookVolume, false), AdPlots.PlainFont, AdPlots.BrightTextBrush,
                              this.barRect.X, this.Bounds.Y + 1 + AdPlots.PlainFont.Height);

            // Average sizes
            string s = AdPlots.FormatNoMinus(this.avgAskVolume, false);
            Args.G.DrawString(s, AdPlots.PlainFont, AdPlots.BrightTextBrush,
                              this.barRect.X - 4 - Args.G.MeasureString(s, AdPlots.PlainFont).Width, this.Bounds.Y + 1);
            s = AdPlots.FormatNoMinus(this.avgBidVolume, false);
            Args.G.DrawString(s, AdPlots.PlainFont, AdPlots.BrightTextBrush,
                              this.barRect.X - 4 - Args.G.MeasureString(s, AdPlots.PlainFont).Width, this.Bounds.Y + 1 + AdPlots.PlainFont.Height);
        }
    }
}
