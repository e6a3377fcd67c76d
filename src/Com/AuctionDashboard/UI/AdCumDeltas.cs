using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Com.AuctionDashboard.Strategies;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;

namespace Com.AuctionDashboard.UI
{
	/// <summary>
	/// On-chart cumulative deltas as a stack of rectangle rows, one rectangle per bar. Displays
	/// (in order, each row optional):
	/// 
	/// - Cum Tad     : Cumulative true auction delta, per the user's true auction delta
	///                 algorithm settings. The last bar displays Τ (upper case "Tau") in front
	///                 of the value.
	/// 
	/// - Cum Absorp  : Cumulative absorbed bids minus absorbed offers.
	///                 The last bar displays Λ (upper case "Lambda") in front of the value.
	/// 
	/// - Cum Delta   : Cumulative delta, optionally using the true auction balance volume
	///                 policy. The last bar displays Β in front of the value when such a
	///                 policy is in effect.
	/// 
	/// - Cum Volume  : Cumulative total volume (the last bar may show the daily volume).
	/// 
	/// The rows are drawn at fixed heights with a 1 pixel gap separating them. Values are
	/// shown as numbers, as percentages or as multiples, as chosen by the user. When the bar
	/// spacing is too narrow, or only the current bar is displayed, a single element for the
	/// last bar is drawn at the right edge of the chart.
	/// </summary>
	internal class AdCumDeltas : AbstractAdUiComponent
	{
		private static string TZero = "Τ␀";

		private float tZeroWidthHalf;
		private ContextMenuStrip popUpContextMenuStrip;

		private float singleDeltaWidth;

		private float cumAbsorptionY;
		private float cumDeltaY;
		private float cumVolumeY;

		private bool drawTad;
		private bool drawCumAbs;
		private bool drawDelta;
		private bool drawVolume;
		private bool showAdjust;
		private AbsorbedVolumePolicy tabPolicy;

		private int cumDeltasDisplay;

		private SessionData SessionData
		{
			get	{ return Ad.AdMarketData.SessionData; }
		}

		private AdTrueAuctionDeltaStrategy AdTrueAuctionDeltaStrategy
		{
			get { return Ad.AdMarketData.AdTrueAuctionDeltaStrategy; }
		}

		private StringBuilder stringBuilder = new StringBuilder();

		internal AdCumDeltas(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
		{
		}

		protected override void OnInitialize()
		{
			cacheAdProps();
			setTZeroWidthHalf();

			createPopUpContextMenuStrip();

			AdEvents.ChartEvent += new EventHandler<AdChartEventArgs>(handleChartEvent);
			AdEvents.DeltasEvent += new EventHandler<AdDeltasEventArgs>(handleDeltasEvent);
			AdEvents.PlotElementsEvent += new EventHandler<AdPlotElementsEventArgs>(handlePlotElementsEvent);

			setVisible();
			setPreferredSize();
		}

		protected override void OnDispose()
		{
			AdEvents.ChartEvent -= new EventHandler<AdChartEventArgs>(handleChartEvent);
			AdEvents.DeltasEvent -= new EventHandler<AdDeltasEventArgs>(handleDeltasEvent);
			AdEvents.PlotElementsEvent -= new EventHandler<AdPlotElementsEventArgs>(handlePlotElementsEvent);

			if (popUpContextMenuStrip != null)
			{
				popUpContextMenuStrip.Dispose();
			} // end if
		}

		private void createPopUpContextMenuStrip()
		{
			popUpContextMenuStrip = new ContextMenuStrip();
			popUpContextMenuStrip.Items.Add(AdActions.GetAction(typeof(Forms.AdActions.Chart_ShowCumVolumesForm)).CreateToolStripMenuItem());
		}

		private void handleChartEvent(object sender, AdChartEventArgs e)
		{
			if (e.State != AdChartEventArgsState.ShowCumVolumesChanged)
			{
				return;
			}

			cacheAdProps();
			setVisible();
		}

		private void handleDeltasEvent(object sender, AdDeltasEventArgs e)
		{
			if (e.State != AdDeltasEventArgsState.DeltaDisplayChanged)
			{
				return;
			} // end if

			cacheAdProps();
		}

		private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e)
		{
			if (e.State != AdPlotElementsEventArgsState.UiFontChanged)
			{
				return;
			}

			setTZeroWidthHalf();
			setPreferredSize();
		}

		private void setTZeroWidthHalf()
		{
			using (Graphics graphics = AdChartPanel.CreateGraphics())
			{
				// Measured with the bold font, and measured again on each UI font change.
				tZeroWidthHalf = graphics.MeasureString(TZero, AdPlots.BoldFont).Width * 0.5f;
			} // using
		}

		private void cacheAdProps()
		{
			drawTad = AdProps.Chart.ShowCumTrueAuctionDelta;
			drawCumAbs = AdProps.Chart.ShowCumAbsorption;
			drawDelta = AdProps.Chart.ShowCumDelta;
			drawVolume = AdProps.Chart.ShowCumVolume;

			showAdjust = AdProps.Chart.ShowVolumeAdjust;

			// With the option off, the cum delta row uses AbsorbedVolumePolicy.None and the last
			// bar shows no Β prefix.
			tabPolicy =
				AdProps.Chart.CumDeltaUsesTrueAuctionBalance
					? AdProps.Strategies.TrueAuctionBalanceVolumePolicy
					: AbsorbedVolumePolicy.None;

			cumDeltasDisplay = AdProps.Deltas.CumDeltasDisplay;
		}

		private void setVisible()
		{
			Visible = drawTad || drawCumAbs || drawDelta || drawVolume;
			setPreferredSize();
		}

		private void setPreferredSize()
		{
			// Each enabled row adds its height plus a 1 pixel gap. For example, three rows with
			// DeltaRectHeight 14 give 45. float.MaxValue leaves the width to the layout.
			PreferredSize = new SizeF(
				float.MaxValue,
				(drawTad ? AdPlots.DeltaRectHeight + 1f : 0f) +
				(drawCumAbs ? AdPlots.DeltaRectHeight + 1f : 0f) +
				(drawDelta ? AdPlots.DeltaRectHeight + 1f : 0f) +
				(drawVolume ? AdPlots.DeltaRectHeight + 1f : 0f));

			// The single right-edge element is nine digit widths wide.
			singleDeltaWidth = AdPlots.DigitWidth * 9;
		}

		protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);

			// Each row starts below the previous enabled row, so a hidden row takes no space.
			// These Ys follow the draw flags as they were when bounds were last set.
			cumAbsorptionY = drawTad
				? Bounds.Y + AdPlots.DeltaRectHeight + 1f
				: Bounds.Y;

			cumDeltaY = drawCumAbs
				? cumAbsorptionY + AdPlots.DeltaRectHeight + 1f
				: cumAbsorptionY;

			cumVolumeY = drawDelta
				? cumDeltaY + AdPlots.DeltaRectHeight + 1f
				: cumDeltaY;
		}

		protected override void OnPlot()
		{
			// Nothing is drawn when the width left after the gutters, the button strip and 3
			// pixels cannot hold even one single-bar element.
			if (Args.Bounds.Width
				- AdChartLayouManager.LeftGutter
				- AdChartLayouManager.RightGutter
				- AdChartLayouManager.RightButtonStripWidth
				- 3 <= singleDeltaWidth)
			{
				return;
			}

			long priorDelta = long.MinValue;
			long priorAbsDelta = long.MinValue;

			SessionData.CumDelta cumDelta;
			float oneBarWidth;
			float x;
			float prevBarsLeft;
			
			// if on-chart bar spacing is large enough, plot one element per bar, else plot a
			// single element for the very last bar at chart's right edge
			int lastLoopIndex;

			// whether we calced and plotted a cum delta for the last, 'real time' bar
			bool lastBarsOwnDrawn;

			// Per-bar mode needs room for the text plus a 2 pixel gap. For example, MinTextWidth
			// 30 needs a BarSpace of at least 32.
			if (AdProps.Chart.DisplayMode != ChartDisplayModes.CurrentBarOnly
				&& AdChartControl.BarSpace >= AdPlots.MinTextWidth + 2)
			{
				oneBarWidth = AdChartControl.BarSpace - 2f;
				x = Bounds.Right;
				lastLoopIndex = Math.Max(0, Ad.LastBarIndexPainted);
				lastBarsOwnDrawn = false;
			}
			else
			{
				// With tightly packed bars, BarSpace - 2 can be zero or negative. Clamping to 1
				// pixel keeps each element drawable.
				oneBarWidth = Math.Max(1f, AdChartControl.BarSpace - 2f);
				x = Bounds.Right - singleDeltaWidth;

				if (SessionData.TryGetCumDelta(SessionData.LastBarIndex, out cumDelta))
				{
					SessionData.CumDelta cumDeltaBarBefore;
					if (SessionData.TryGetPriorCumDelta(cumDelta.BarId, out cumDeltaBarBefore))
					{
						priorDelta = cumDeltaBarBefore.GetOfDelta(tabPolicy);
						priorAbsDelta = cumDeltaBarBefore.AbsorbedBids - cumDeltaBarBefore.AbsorbedOffers;
					}
					else
					{
						// With no earlier bar, the bar is compared with itself, so it never counts
						// as brighter than its prior.
						priorDelta = cumDelta.GetOfDelta(tabPolicy);
						priorAbsDelta = cumDelta.AbsorbedBids - cumDelta.AbsorbedOffers;
					}
				}

				drawDeltas(
					true,
					x,
					singleDeltaWidth,
					cumDelta,
					AdTrueAuctionDeltaStrategy.GetTrueAuctionDeltaForBar(SessionData.LastBarIndex),
					ref priorDelta,
					ref priorAbsDelta);

				// The loop stops one bar short of the session's last bar, because that bar is
				// already drawn at the right edge. lastBarsOwnDrawn then keeps the last-bar prefix
				// off every loop bar.
				lastLoopIndex = Math.Max(0, Math.Min(SessionData.LastBarIndex - 1, Ad.LastBarIndexPainted));
				lastBarsOwnDrawn = true;
			} // end if..else

			// Current-bar-only mode shows just the right-edge element.
			if (AdProps.Chart.DisplayMode == ChartDisplayModes.CurrentBarOnly)
			{
				return;
			} // end if

			// Resetting the sentinel makes the first bar drawn in the loop seed its prior values
			// from the bar before it, not from the right-edge element.
			priorDelta = long.MinValue;
			priorAbsDelta = long.MinValue;

			for (int i = Math.Max(0, Ad.FirstBarIndexPainted); i <= lastLoopIndex; i++)
			{
				prevBarsLeft = AdChartControl.GetXByBarIdx(AdBars, i) - oneBarWidth * 0.5f;

				// Bars whose right side reaches x are skipped, so per-bar elements never overlap
				// the right-edge element. In per-bar mode x is Bounds.Right, so bars past the edge
				// are skipped instead.
				if (prevBarsLeft + oneBarWidth >= x)
				{
					continue;
				}

				// TryGetCumDelta must stay the left operand. It runs on every iteration and
				// refreshes cumDelta for bar i. The prior values are seeded only once, on the
				// first bar that has data.
				if (SessionData.TryGetCumDelta(i, out cumDelta) && priorDelta == long.MinValue)
				{
					SessionData.CumDelta cumDeltaBarBefore;
					if (SessionData.TryGetPriorCumDelta(cumDelta.BarId, out cumDeltaBarBefore))
					{
						priorDelta = cumDeltaBarBefore.GetOfDelta(tabPolicy);
						priorAbsDelta = cumDeltaBarBefore.AbsorbedBids - cumDeltaBarBefore.AbsorbedOffers;
					}
					else
					{
						priorDelta = cumDelta.GetOfDelta(tabPolicy);
						priorAbsDelta = cumDelta.AbsorbedBids - cumDelta.AbsorbedOffers;
					}
				}

				drawDeltas(
					!lastBarsOwnDrawn && i == lastLoopIndex,
					prevBarsLeft,
					oneBarWidth,
					cumDelta,
					AdTrueAuctionDeltaStrategy.GetTrueAuctionDeltaForBar(i),
					ref priorDelta,
					ref priorAbsDelta);
			} // end for
		}

		private void drawDeltas(bool isLastBar, float x, float width, 
			SessionData.CumDelta cumDelta,
			AdTrueAuctionDeltaStrategy.ITrueAuctionDelta taDelta,
			ref long priorDelta,
			ref long priorAbsDelta)
		{
			// The TAD row needs only a TA delta. The remaining rows need cumDelta and are skipped
			// when it is null.
			if (taDelta != null && drawTad)
			{
				stringBuilder.Remove(0, stringBuilder.Length);
				if (isLastBar)
				{
					stringBuilder.Append(AdPlots.CapitalTau).Append(AdPlots.ThinSpace);
				}
				// cumDeltasDisplay 2 formats a multiple, 1 a compact percent, and any other value
				// a plain number.
				stringBuilder.Append(
					cumDeltasDisplay == 2
						? AdPlots.FormatPlusMinusMultiple(
							VolumeUtil.GetDeltaBuySellMultiple((long)taDelta.CumTaDelta, Math.Abs(taDelta.RawCumTaDelta)))
						: cumDeltasDisplay == 1
							? AdPlots.FormatPlusMinusPercentCompact(
								VolumeUtil.GetDeltaBuySellPercent((long)taDelta.CumTaDelta, Math.Abs(taDelta.RawCumTaDelta)))
							: GetFormattedText(taDelta.CumTaDelta, true, width, false));

				// The TAD row's brightness compares against the prior bar's TA delta magnitude.
				// Without a prior bar it is never brighter.
				DrawDelta(
					taDelta.CumTaDelta,
					stringBuilder.ToString(),
					taDelta.PriorBarTaDelta != null && Math.Abs(taDelta.CumTaDelta) > Math.Abs(taDelta.PriorBarTaDelta.CumTaDelta),
					x, Bounds.Y, width, AdPlots.DeltaRectHeight, -1);
			} // end if

			if (cumDelta == null)
			{
				return;
			}

			long delta;
			long absDelta;

			if (priorDelta == long.MinValue)
			{
				// normally shouldn't happen, as we should get it from the prior loop step
				SessionData.CumDelta cumDeltaBarBefore;
				if (SessionData.TryGetPriorCumDelta(cumDelta.BarId, out cumDeltaBarBefore))
				{
					priorDelta = cumDeltaBarBefore.GetOfDelta(tabPolicy);
					priorAbsDelta = cumDeltaBarBefore.AbsorbedBids - cumDeltaBarBefore.AbsorbedOffers;
				}
				else
				{
					priorDelta = cumDelta.GetOfDelta(tabPolicy);
					priorAbsDelta = cumDelta.AbsorbedBids - cumDelta.AbsorbedOffers;
				}
			} // end if

			if (drawCumAbs)
			{
				absDelta = cumDelta.AbsorbedBids - cumDelta.AbsorbedOffers;

				stringBuilder.Remove(0, stringBuilder.Length);
				if (isLastBar)
				{
					stringBuilder.Append(AdPlots.CapitalLamda).Append(AdPlots.ThinSpace);
				}
				stringBuilder.Append(
					cumDeltasDisplay == 2
						? AdPlots.FormatPlusMinusMultiple(
							VolumeUtil.GetDeltaBuySellMultiple(absDelta, cumDelta.AbsorbedBids + cumDelta.AbsorbedOffers))
						: cumDeltasDisplay == 1
							? AdPlots.FormatPlusMinusPercentCompact(
								VolumeUtil.GetDeltaBuySellPercent(absDelta, cumDelta.AbsorbedBids + cumDelta.AbsorbedOffers))
							: GetFormattedText(absDelta, true, width, false));

				DrawDelta(
					absDelta,
					stringBuilder.ToString(),
					isBrighterDelta(absDelta, priorAbsDelta),
					x, cumAbsorptionY, width, AdPlots.DeltaRectHeight, -2);

				// Updated only after drawing, so the next bar is compared with this one.
				priorAbsDelta = absDelta;
			} // end if

			if (drawDelta)
			{
				delta = cumDelta.GetOfDelta(tabPolicy);

				stringBuilder.Remove(0, stringBuilder.Length);
				if (isLastBar && tabPolicy != AbsorbedVolumePolicy.None)
				{
					stringBuilder.Append(AdPlots.CapitalBeta).Append(AdPlots.ThinSpace);
				}
				stringBuilder.Append(
					cumDeltasDisplay == 2
						? AdPlots.FormatPlusMinusMultiple(
							VolumeUtil.GetDeltaBuySellMultiple(delta, cumDelta.GetOfVolume(TickType.Total, tabPolicy)))
						: cumDeltasDisplay == 1
							? AdPlots.FormatPlusMinusPercentCompact(
								VolumeUtil.GetDeltaBuySellPercent(delta, cumDelta.GetOfVolume(TickType.Total, tabPolicy)))
							: GetFormattedText(delta, true, width, false));

				DrawDelta(
					delta,
					stringBuilder.ToString(),
					isBrighterDelta(delta, priorDelta),
					x, cumDeltaY, width, AdPlots.DeltaRectHeight, -1);
				
				priorDelta = delta;
			} // end if

			if (drawVolume)
			{
				// With ShowVolumeAdjust on, only the last bar shows the daily volume instead of
				// its cumulative total.
				DrawVolume(
					(!showAdjust || !isLastBar)
						? cumDelta.Volume(TickType.Total)
						: SessionData.DailyVolume,
					true,
					x, cumVolumeY, width, true, -1);

				// Below 2 pixels an inset rectangle has no room, so one vertical line stands in
				// for the outline.
				if (width < 2f)
				{
					Args.G.DrawLine(AdPlots.ControlDimPen, x, cumVolumeY,
						x, cumVolumeY + AdPlots.DeltaRectHeight);
					return;
				} // end if

				DrawRectInset(x, cumVolumeY, width, AdPlots.DeltaRectHeight, AdPlots.ControlDimPen);
			} // end if
		}

		/// <summary>
		/// Same sign: brighter only when the magnitude grows, e.g. 40 after 30. Different sign,
		/// including a zero prior: brighter unless this value is zero, e.g. -5 after 30.
		/// </summary>
		private bool isBrighterDelta(long thisDelta, long priorDelta)
		{
			return Math.Sign(thisDelta) == Math.Sign(priorDelta)
				? Math.Abs(thisDelta) > Math.Abs(priorDelta)
				: thisDelta != 0d;
		}

		protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
		{
			if (MouseGestures.IsGestureModifiers(
					MouseGestures.MouseGesture.PopUpContextMenu,
					evt.Control, evt.Shift, evt.Alt, false))
			{
				// Opens above and to the left of the click, since these rows sit at the bottom
				// right of the chart.
				PopupContextMenuStrip(
					popUpContextMenuStrip,
					evt.Location,
					ToolStripDropDownDirection.AboveLeft);

				return true;
			} // end if

			return false;
		}
	}
}
