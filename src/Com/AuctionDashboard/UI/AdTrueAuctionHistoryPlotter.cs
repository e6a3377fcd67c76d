/*
 * Draws per-price heat rectangles behind each painted bar from cumulative composite data, and
 * builds the context menu that controls them. The values are depth, market delta percent and
 * level-1 update count, each divided by the matching cumulative maximum. OnPlot walks the painted
 * bars and PlotForBar picks values by the cached display mode. plotPrice splits the tick between
 * the ask and bid sides, and getBrush picks an alpha band from the thresholds. The mode and
 * thresholds are re-read from the strategies settings on a composites-settings event, and
 * visibility is recomputed on bar-settings and chart x-scale events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using Com.CalriNo.UI.Forms;

namespace Com.AuctionDashboard.UI
{
	internal class AdTrueAuctionHistoryPlotter : AbstractAdUiComponent
	{
		#region Attributes

		/// <summary>
		/// Cached display mode: 0 takes the largest of the three ratios per side, 1 uses depth
		/// only, 2 uses delta only and 4 uses update count only. Any other value draws nothing.
		/// </summary>
		private int strategiesTrueAuctionHistoryDisplay;
		/// <summary>
		/// The minimum is the setting itself, and the other two sit 15% and 33% of the way from it
		/// to 1. For example, a minimum of 0.4 gives 0.4 + 0.6 * 0.15 = 0.49 and 0.4 + 0.6 * 0.33 =
		/// 0.598.
		/// </summary>
		private double percentOfCumMin, percentOfCumMed, percentOfCumHigh;

		#endregion

		#region (De)constructors

		internal AdTrueAuctionHistoryPlotter(global::NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
			: base(ad, plotZOrder)
		{
			this.Enabled = false;

			#region Init

			// Filled here so the mode and thresholds hold values before the first strategies event
			// arrives.
			this.setStrategiesProperties();

			#endregion
		}

		#endregion

		#region Overrides

		protected override void OnInitialize()
		{
			this.setVisible();

			// The same three handlers are removed in OnDispose.
			AdEvents.StrategiesEvent += handleStrategiesEvent;
			AdEvents.BarsEvent += handleBarEvent;
			AdEvents.ChartControlEvent += handleChartControlEvent;
		}

		protected override void OnDispose()
		{
			AdEvents.StrategiesEvent -= handleStrategiesEvent;
			AdEvents.BarsEvent -= handleBarEvent;
			AdEvents.ChartControlEvent -= handleChartControlEvent;
		}

		#endregion

		#region Public and Internal methods

		internal ToolStripMenuItem CreateContextMenuItem()
		{
			var tsmi = new ToolStripMenuItem(AdResources.TrueAuctionHistory_Menu_Text);
			tsmi.DropDownItems.Add(AdActions.GetAction(typeof(TrueAuctionHistory_ShowTrueAuctionHistory)).CreateToolStripMenuItem());
			tsmi.DropDownItems.Add(AdActions.GetAction(typeof(TrueAuctionHistory_ToggleTrueAuctionHistoryWhenNarrow)).CreateToolStripMenuItem());

			#region Threshold display menu

			// The placeholder text is replaced by the real value once the trackbar is set up
			// below.
			var thresholdLabel = new ToolStripLabel("100");
			thresholdLabel.AutoSize = true;
			thresholdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			var thresholdTrackBar = new TrackBarToolStripControlHost();
			{
				// The range limit is a fraction, so it is scaled to percent and clamped to 0..100.
				// For example, Min 0.05 and Max 1.5 give 5..100.
				var rl = AdProps.Strategies.GetRangeLimit("TrueAuctionHistoryPercentOfCum");
				if (rl != null)
				{
					thresholdTrackBar.Minimum = (int)Math.Max(0, Math.Round(rl.Min * 100));
					thresholdTrackBar.Maximum = (int)Math.Min(100, Math.Round(rl.Max * 100));
				}
				else
				{
					thresholdTrackBar.Minimum = 0;
					thresholdTrackBar.Maximum = 100;
				}
			}
			thresholdTrackBar.LargeChange = 10;
			thresholdTrackBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
			thresholdTrackBar.SmallChange = 1;
			thresholdTrackBar.TickFrequency = 10;
			thresholdTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			thresholdTrackBar.Width = Math.Max(100, thresholdTrackBar.Width);
			// The trackbar works in whole percent while the setting is a fraction, so 0.37 shows
			// as 37.
			thresholdTrackBar.Value = (int)Math.Round(AdProps.Strategies.TrueAuctionHistoryPercentOfCum * 100);
			EventHandler<AdStrategiesEventArgs> handleTrueAuctionHistoryPercentOfCumChanged
				= (sender, e) =>
				{
					thresholdTrackBar.Value = (int)Math.Round(AdProps.Strategies.TrueAuctionHistoryPercentOfCum * 100);
					// All three sections of "0;0;0" are plain "0", so positive, negative and zero
					// values print as digits with no sign.
					thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
				};
			// Keeps the trackbar and label in step when the setting changes from outside this
			// menu.
			AdEvents.StrategiesEvent += handleTrueAuctionHistoryPercentOfCumChanged;
			thresholdTrackBar.Scroll +=
				delegate
				{
					// The handler is detached while the trackbar writes the setting. Any
					// StrategiesEvent raised by that write then cannot overwrite the trackbar
					// value in the middle of a scroll.
					AdEvents.StrategiesEvent -= handleTrueAuctionHistoryPercentOfCumChanged;
					AdProps.Strategies.TrueAuctionHistoryPercentOfCum = thresholdTrackBar.Value / 100.0;
					thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
					AdEvents.StrategiesEvent += handleTrueAuctionHistoryPercentOfCumChanged;
				};
			// Detaches the handler so the event stops referencing the trackbar and label once the
			// menu controls are disposed.
			thresholdTrackBar.Disposed +=
				delegate
				{
					AdEvents.StrategiesEvent -= handleTrueAuctionHistoryPercentOfCumChanged;
				};
			thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
			thresholdLabel.Width = thresholdTrackBar.Width;

			var trueAuctionHistoryDisplayTsmi = new ToolStripMenuItem(AdResources.TrueAuctionHistory_DisplayMenu_Text);
			AdContextMenuStripHelper.InsertHeaderLabel(AdResources.TrueAuctionHistory_ThresholdMenu_Text,
				trueAuctionHistoryDisplayTsmi.DropDownItems);
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(thresholdLabel);
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(thresholdTrackBar);
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(new ToolStripSeparator());
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(AdActions.GetAction(typeof(TrueAuctionHistory_ShowUpdateFrequency)).CreateToolStripMenuItem());
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(AdActions.GetAction(typeof(TrueAuctionHistory_ShowUnsatisfiedDepth)).CreateToolStripMenuItem());
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(AdActions.GetAction(typeof(TrueAuctionHistory_ShowDeltaImbalances)).CreateToolStripMenuItem());
			trueAuctionHistoryDisplayTsmi.DropDownItems.Add(AdActions.GetAction(typeof(TrueAuctionHistory_ShowComposite)).CreateToolStripMenuItem());
			tsmi.DropDownItems.Add(trueAuctionHistoryDisplayTsmi);

			#endregion

			return tsmi;
		}

		#endregion

		#region Private methods

		private void setStrategiesProperties()
		{
			this.strategiesTrueAuctionHistoryDisplay = AdProps.Strategies.TrueAuctionHistoryDisplay;
			this.percentOfCumMin = AdProps.Strategies.TrueAuctionHistoryPercentOfCum;
			// The result is clamped to 0..1, as is the value on the next line.
			this.percentOfCumMed = Math.Max(0, Math.Min(1, this.percentOfCumMin + (1 - this.percentOfCumMin) * .15));
			this.percentOfCumHigh = Math.Max(0, Math.Min(1, this.percentOfCumMin + (1 - this.percentOfCumMin) * .33));
		}

		private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
		{
			// Other strategies event states leave the cached mode and thresholds unchanged.
			if (e.State == AdStrategiesEventArgsState.CompositesSettingsChanged)
			{
				this.setStrategiesProperties();
			}
		}

		private void handleBarEvent(object sender, AdBarsEventArgs e)
		{
			if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
			{
				this.setVisible();
			}
		}

		private void handleChartControlEvent(object sender, AdChartControlEventArgs e)
		{
			if (e.State == AdChartControlEventArgsState.ChartXScaleChanged)
			{
				this.setVisible();
			}
		}

		private void setVisible()
		{
			// The layer is shown when always-show is on. It is also shown when show-when-narrow is
			// on and the bars component reports it is not above the limited text bar space.
			this.Visible = AdProps.Bars.ShowTrueAuctionHistory
				|| (AdProps.Bars.ShowTrueAuctionHistoryWhenNarrow && !Ad.AdBarsComponent.IsAboveLimitedTextBarSpace);
		}

		/// <summary>
		/// Returns without drawing when no cumulative composite exists for the bar. Only prices
		/// between Args.Min and Args.Max are enumerated.
		/// </summary>
		internal void PlotForBar(CalriNo.TickUpDownVolume.BarData barData, float x, float width)
		{
			AdCumOfComposites.CumOfComposite cumOfComposites;
			if (!Ad.AdMarketData.AdCumOfComposites.TryGetCumOfCompositeForBarData(barData, out cumOfComposites))
			{
				return;
			}

			if (this.strategiesTrueAuctionHistoryDisplay == 0)
			{
				using (var priceEnum = cumOfComposites.GetRangeEnumerator(this.Args.Min, this.Args.Max))
				{
					while (priceEnum.MoveNext())
					{
						double dimensionAsk;
						double dimensionBid;

						// A zero cumulative maximum leaves the depth ratio at 0, which avoids
						// dividing by zero.
						if (cumOfComposites.CumMaxUnsatisfiedCumFirstAcceptedDepth > 0)
						{
							dimensionAsk = priceEnum.Current.UnsatisfiedCumFirstAcceptedDepth(true)
								/ cumOfComposites.CumMaxUnsatisfiedCumFirstAcceptedDepth;
							dimensionBid = priceEnum.Current.UnsatisfiedCumFirstAcceptedDepth(false)
								/ cumOfComposites.CumMaxUnsatisfiedCumFirstAcceptedDepth;
						}
						else
						{
							dimensionAsk = 0;
							dimensionBid = 0;
						}

						if (cumOfComposites.CumMaxAbsMarketDeltaPercent > 0)
						{
							// Negative delta feeds the ask side and positive delta feeds the bid
							// side, and zero adds nothing. For example, depth ask 30/100 = 0.3 and
							// delta -0.2/0.5 = 0.4 give an ask of 0.4.
							if (priceEnum.Current.MarketDeltaPercent < 0)
							{
								dimensionAsk = Math.Max(dimensionAsk,
									Math.Abs(priceEnum.Current.MarketDeltaPercent) / cumOfComposites.CumMaxAbsMarketDeltaPercent);
							}
							else if (priceEnum.Current.MarketDeltaPercent > 0)
							{
								dimensionBid = Math.Max(dimensionBid,
									priceEnum.Current.MarketDeltaPercent / cumOfComposites.CumMaxAbsMarketDeltaPercent);
							}
						}

						if (cumOfComposites.CumMaxUpdateCount > 0)
						{
							// Each side keeps the largest of its ratios, so one strong measure is
							// enough to colour the tick.
							dimensionAsk = Math.Max(dimensionAsk, priceEnum.Current.CompositePair.Level1Composite.UpdateCount(true) / cumOfComposites.CumMaxUpdateCount);
							dimensionBid = Math.Max(dimensionBid, priceEnum.Current.CompositePair.Level1Composite.UpdateCount(false) / cumOfComposites.CumMaxUpdateCount);
						}
						plotPrice(dimensionAsk, dimensionBid, x, AdChartControl.GetYByValue(AdBars, priceEnum.Current.Price), width);
					}
				}
			}
			else if (this.strategiesTrueAuctionHistoryDisplay == 1
				&& cumOfComposites.CumMaxUnsatisfiedCumFirstAcceptedDepth > 0)
			{
				// Each single-measure mode is skipped entirely when its cumulative maximum is not
				// positive, so no division by zero happens.
				using (var priceEnum = cumOfComposites.GetRangeEnumerator(this.Args.Min, this.Args.Max))
				{
					while (priceEnum.MoveNext())
					{
						plotPrice(
							priceEnum.Current.UnsatisfiedCumFirstAcceptedDepth(true) / cumOfComposites.CumMaxUnsatisfiedCumFirstAcceptedDepth,
							priceEnum.Current.UnsatisfiedCumFirstAcceptedDepth(false) / cumOfComposites.CumMaxUnsatisfiedCumFirstAcceptedDepth,
							x,
							AdChartControl.GetYByValue(AdBars, priceEnum.Current.Price),
							width);
					}
				}
			}
			else if (this.strategiesTrueAuctionHistoryDisplay == 2
				&& cumOfComposites.CumMaxAbsMarketDeltaPercent > 0)
			{
				using (var priceEnum = cumOfComposites.GetRangeEnumerator(this.Args.Min, this.Args.Max))
				{
					while (priceEnum.MoveNext())
					{
						// A delta of exactly zero draws nothing at that price.
						if (priceEnum.Current.MarketDeltaPercent > 0)
						{
							plotPrice(0, priceEnum.Current.MarketDeltaPercent / cumOfComposites.CumMaxAbsMarketDeltaPercent,
								x, AdChartControl.GetYByValue(AdBars, priceEnum.Current.Price), width);
						}
						else if (priceEnum.Current.MarketDeltaPercent < 0)
						{
							plotPrice(Math.Abs(priceEnum.Current.MarketDeltaPercent) / cumOfComposites.CumMaxAbsMarketDeltaPercent, 0,
								x, AdChartControl.GetYByValue(AdBars, priceEnum.Current.Price), width);
						}
					}
				}
			}
			else if (this.strategiesTrueAuctionHistoryDisplay == 4
				&& cumOfComposites.CumMaxUpdateCount > 0)
			{
				using (var priceEnum = cumOfComposites.GetRangeEnumerator(this.Args.Min, this.Args.Max))
				{
					while (priceEnum.MoveNext())
					{
						plotPrice(
							priceEnum.Current.CompositePair.Level1Composite.UpdateCount(true) / cumOfComposites.CumMaxUpdateCount,
							priceEnum.Current.CompositePair.Level1Composite.UpdateCount(false) / cumOfComposites.CumMaxUpdateCount,
							x,
							AdChartControl.GetYByValue(AdBars, priceEnum.Current.Price),
							width);
					}
				}
			}
		}

		/// <summary>
		/// When both sides reach the minimum threshold, ask fills the upper half tick and bid the
		/// lower half. When only one side does, it fills the full tick centred on y. For example,
		/// with PixPerTick 10 and y 200, the halves span 195..200 and 200..205, and a single side
		/// spans 195..205. Values below the threshold draw nothing.
		/// </summary>
		private void plotPrice(double askPct, double bidPct, float x, float y, float width)
		{
			if (askPct >= this.percentOfCumMin)
			{
				if (bidPct >= this.percentOfCumMin)
				{
					FillRect(x, y - this.Args.PixPerTickHalf, width, this.Args.PixPerTickHalf,
						getBrush(-1, askPct));
					FillRect(x, y, width, this.Args.PixPerTickHalf,
						getBrush(1, bidPct));
				}
				else
				{
					FillRect(x, y - this.Args.PixPerTickHalf, width, this.Args.PixPerTick,
						getBrush(-1, askPct));
				}
			}
			else if (bidPct >= this.percentOfCumMin)
			{
				FillRect(x, y - this.Args.PixPerTickHalf, width, this.Args.PixPerTick,
					getBrush(1, bidPct));
			}
		}

		/// <summary>
		/// A buySellNeutral of -1 is passed for the ask side and 1 for the bid side. The alpha band
		/// follows the thresholds: with a minimum of 0.4, 0.6 maps to High, 0.5 to Med and 0.45 to
		/// Low.
		/// </summary>
		private System.Drawing.SolidBrush getBrush(int buySellNeutral, double pct)
		{
			return AdPlots.BuySellHintBrush(buySellNeutral,
				pct >= this.percentOfCumHigh ? AdPlotElements.HintAlpha.High
					: pct >= this.percentOfCumMed ? AdPlotElements.HintAlpha.Med
						: AdPlotElements.HintAlpha.Low);
		}

		#endregion

		protected override void OnPlot()
		{
			// barSpace is used both to offset x and as the rectangle width.
			var barSpace = this.AdChartLayouManager.BarSpace;

			// Both bounds are clamped to 0, so if both painted indices are negative, only bar 0 is
			// tried.
			for (var barIdx = Math.Max(0, this.Ad.FirstBarIndexPainted);
				barIdx <= Math.Max(0, this.Ad.LastBarIndexPainted);
				barIdx++)
			{
				// Shifts x left by half the bar space, and the rectangles are barSpace wide from
				// that point.
				var x = AdChartControl.GetXByBarIdx(AdBars, barIdx) - (barSpace * 0.5f);
				CalriNo.TickUpDownVolume.BarData barData;
				// Bars that have no session data are skipped.
				if (this.Ad.AdMarketData.SessionData.TryGetBar(barIdx, out barData))
				{
					this.PlotForBar(barData, x, barSpace);
				}
			}
		}
	}
}
