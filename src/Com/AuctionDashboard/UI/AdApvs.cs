/*
 * Draws a one-line text box on the chart with the session values chosen by the bit flags in
 * AdProps.Chart.ApvsDisplayed. OnInitialize caches those flags, sets the box height from the plain
 * font, and subscribes to chart and font events that re-read the flags or reset the height.
 * OnDispose detaches those handlers and disposes the pop-up menu. OnSetupForLayout rebuilds the
 * shared display text and measures its width, and OnPlot only draws the text last built there.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;
using Com.CalriNo.MarketData;

namespace Com.AuctionDashboard.UI
{
	/// <summary>
	/// Message box drawn on the chart. Depending on the user's selection, the box displays
	/// the session's Apv, Aad and Abv averages, the weighted average tick size (Wats) and
	/// the maximum tick size (Mts).
	/// </summary>
	internal class AdApvs : AbstractAdUiComponent
	{
		private ContextMenuStrip popUpContextMenuStrip;
		/// <summary>
		/// Bit flags copied from AdProps.Chart.ApvsDisplayed: 1 Apv, 2 Aad, 4 Abv, 8 Wats, 16 Mts;
		/// a value of zero hides the box.
		/// </summary>
		private int apvsDisplayed;
		/// <summary>
		/// Reused text buffer, cleared and refilled on every layout pass and read as it stands by
		/// OnPlot.
		/// </summary>
		private StringBuilder display;

		internal AdApvs(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder) { }

		protected override void OnInitialize()
		{
			display = new StringBuilder();

			createPopUpContextMenuStrip();
			
			apvsDisplayed = AdProps.Chart.ApvsDisplayed;
			setVisible();
			setPreferredHeight();

			AdEvents.ChartEvent += new EventHandler<AdChartEventArgs>(handleChartEvent);
			AdEvents.PlotElementsEvent += new EventHandler<AdPlotElementsEventArgs>(handlePlotElementsEvent);
		}

		protected override void OnDispose()
		{
			// Removing a new delegate instance works because delegates compare equal by target and
			// method, so this detaches the handlers added in OnInitialize.
			AdEvents.ChartEvent -= new EventHandler<AdChartEventArgs>(handleChartEvent);
			AdEvents.PlotElementsEvent -= new EventHandler<AdPlotElementsEventArgs>(handlePlotElementsEvent);

			if (popUpContextMenuStrip != null)
			{
				popUpContextMenuStrip.Dispose();
			} // end if
		}

		private void createPopUpContextMenuStrip()
		{
			popUpContextMenuStrip = new ContextMenuStrip();
			popUpContextMenuStrip.Items.Add(
				AdActions.GetAction(typeof(Forms.AdActions.Settings_ApvsSettings)).CreateToolStripMenuItem());
		}

		private void handleChartEvent(object sender, AdChartEventArgs e)
		{
			if (e.State != AdChartEventArgsState.ShowApvsChanged)
			{
				return;
			} // end if

			// Only the show-Apvs change re-reads the flags; the text and width follow on the next
			// layout pass.
			apvsDisplayed = AdProps.Chart.ApvsDisplayed;
			setVisible();
		}

		private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e)
		{
			if (e.State != AdPlotElementsEventArgsState.UiFontChanged)
			{
				return;
			} // end if

			setPreferredHeight();
		}
		private void setVisible()
		{
			Visible = apvsDisplayed > 0;
		}

		private void setPreferredHeight()
		{
			// The 12 extra pixels give 6 above and 6 below the text, matching the 6 pixel offset
			// OnPlot draws at.
			preferredSize.Height = AdPlots.PlainFont.Height + 12;
			Invalidate();
		}

		protected override void OnSetupForLayout()
		{
			display.Remove(0, display.Length);

			long apv, aad, abv;
			lock (Ad.AdMarketData.MarketDataTreeLock)
			{
				if ((apvsDisplayed | 7) > 0)
				{
					// One call fetches all three averages while the market data lock taken above
					// is held.
					Ad.AdMarketData.SessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out apv, out aad, out abv);

					if ((apvsDisplayed & 1) == 1)
					{
						display.Append("Apv ").Append(AdPlots.FormatMinus(apv, false));
					} // end if

					if ((apvsDisplayed & 2) == 2)
					{
						// Three spaces separate items only when something precedes them, so flags
						// 5 give "Apv <apv>   Abv <abv>".
						display.Append(display.Length > 0 ? "   Aad " : "Aad ");
						display.Append(AdPlots.FormatMinus(aad, false));
					} // end if

					if ((apvsDisplayed & 4) == 4)
					{
						display.Append(display.Length > 0 ? "   Abv " : "Abv ");
						display.Append(AdPlots.FormatMinus(abv, false));
					} // end if
				} // end outer if

				if ((apvsDisplayed & 8) == 8)
				{
					long lowWats, highWats;
					display.Append(display.Length > 0 ? "   Wats " : "Wats ");
					Ad.AdMarketData.SessionData.SessionBar.GetWeightedAverageTickSize(out lowWats, out highWats);
					// Shows the midpoint of the low and high weighted tick sizes, and the cast
					// truncates it: low 3 and high 4 give 3.5, shown as 3.
					display.Append(AdPlots.FormatMinus((long)((lowWats + highWats)*0.5d), false));
				}

				if ((apvsDisplayed & 16) == 16)
				{
					display.Append(display.Length > 0 ? "   Mts " : "Mts ");
					display.Append(
						AdPlots.FormatMinus(Ad.AdMarketData.SessionData.SessionBar.MaxTickSize(TickType.Total), false));
				} // end if
			} // end lock

			// Measured after the lock is released; the 12 adds 6 pixels of padding on each side.
			preferredSize.Width = Args.G.MeasureString(
				display.ToString(),
				Ad.AdPlots.PlainFont).Width + 12;
		}

		protected override void OnPlot()
		{
			DrawFilledRectInset(
				Bounds.X, Bounds.Y,
				preferredSize.Width, preferredSize.Height,
				AdPlots.BackColorOverBrush,
				AdPlots.ControlDimPen);

			Args.G.DrawString(
				display.ToString(), AdPlots.PlainFont, AdPlots.MediumTextBrush,
				Bounds.X + 6, Bounds.Top + 6);
		}

		protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
		{
			// Only the pop-up menu gesture is consumed here; any other click returns false.
			if (MouseGestures.IsGestureModifiers(
					MouseGestures.MouseGesture.PopUpContextMenu,
					evt.Control, evt.Shift, evt.Alt, false))
			{
				PopupContextMenuStrip(
					popUpContextMenuStrip,
					evt.Location,
					ToolStripDropDownDirection.BelowRight);

				return true;
			} // end if

			return false;
		}
	}
}
