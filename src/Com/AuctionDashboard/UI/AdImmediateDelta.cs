/*
 * Draws a narrow vertical bar beside the chart showing the true auction delta of the session's
 * last bar, anchored at that bar's close price. The bar's length is the absolute cumulative delta
 * divided by the average delta per price range. Positive deltas draw sell-colored bars downward
 * and negative deltas draw buy-colored bars upward. Visibility follows the chart setting and is
 * refreshed whenever chart settings change.
 */
#region Using Directives

using System;
using System.Drawing;
using Com.AuctionDashboard.Strategies;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;

#endregion

namespace Com.AuctionDashboard.UI
{
	internal class AdImmediateDelta : AbstractAdUiComponent
	{
		private BarData LastBarOfSession
		{
			get { return Ad.AdMarketData.SessionData.LastBarOfSession; }
		}

		private AdTrueAuctionDeltaStrategy.ITrueAuctionDelta CurrentTaDelta
		{
			get { return Ad.AdMarketData.AdTrueAuctionDeltaStrategy.GetTrueAuctionDeltaForBar(LastBarOfSession); }
		}

		internal AdImmediateDelta(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
		{
			Enabled = false;
		}

		protected override void OnInitialize()
		{
			Visible = AdProps.Chart.ShowImmediateDelta;
			PreferredSize = new SizeF(6, float.MaxValue);
			// Paired with the removal in OnDispose so the handler is detached on dispose.
			AdEvents.ChartEvent += handleChartEvent;
		}

		protected override void OnDispose()
		{
			AdEvents.ChartEvent -= handleChartEvent;
		}

		private void handleChartEvent(object sender, AdChartEventArgs e)
		{
			if (e.State == AdChartEventArgsState.ChartSettingsChanged)
			{
				Visible = AdProps.Chart.ShowImmediateDelta;
			}
		}

		protected override void OnPlot()
		{
			// Drawn before the early returns, so the divider line shows even when no delta bar is
			// drawn.
			Args.G.DrawLine(AdPlots.ControlOutlinePenXDim, Bounds.X, Bounds.Y, Bounds.X, Bounds.Bottom);

			// A zero average would make the division below meaningless, and a zero delta has
			// nothing to draw.
			if (LastBarOfSession == null || CurrentTaDelta == null || 
				CurrentTaDelta.AvgTaDeltaPerPriceRange == 0 || CurrentTaDelta.RawCumTaDelta == 0) return;

			var prunedDelta = Math.Abs(CurrentTaDelta.RawCumTaDelta) / CurrentTaDelta.AvgTaDeltaPerPriceRange;

			// With TickSize 0.25, bars shorter than 0.875 in price, or 3.5 ticks, are skipped.
			if (prunedDelta < Ad.TickSize * 3.5) return;

			var y = AdChartControl.GetYByValue(AdBars, LastBarOfSession.ClosePrice.Price) - Args.PixPerTickHalf;
			// Two ticks are taken off for the one-tick caps drawn at each end. For example,
			// prunedDelta 1.5 gives 6 ticks in total: a 4-tick body plus 2 caps.
			var height = (float)((prunedDelta - Ad.TickSize - Ad.TickSize) / Ad.TickSize) * Args.PixPerTick;

			if (CurrentTaDelta.RawCumTaDelta > 0)
			{
				FillGradientRect(Bounds.X + 1, y, Bounds.Width - 1, Args.PixPerTick, AdPlots.BrightSellBrush, AdPlots.MediumBrightSellBrush);
				y += Args.PixPerTick;
				FillRect(Bounds.X + 1, y, Bounds.Width - 1, height, AdPlots.SellBrush);
				FillGradientRect(Bounds.X + 1, y + height, Bounds.Width - 1, Args.PixPerTick, AdPlots.ProfileBackgroundBrushXBright, AdPlots.ProfileBackgroundBrushBright);
			}
			else
			{
				FillGradientRect(Bounds.X + 1, y, Bounds.Width - 1, Args.PixPerTick, AdPlots.BrightBuyBrush, AdPlots.MediumBrightBuyBrush);
				// Negative deltas grow upward from the close, so the body starts height above the
				// cap.
				y -= height;
				FillRect(Bounds.X + 1, y, Bounds.Width - 1, height, AdPlots.BuyBrush);
				FillGradientRect(Bounds.X + 1, y - Args.PixPerTick, Bounds.Width - 1, Args.PixPerTick, AdPlots.ProfileBackgroundBrushXBright, AdPlots.ProfileBackgroundBrushBright);
			}
		}
	}
}
