// Stand-in for NinjaTrader 7 (the host is not available here): the chart of a chart window. It paints one Bars as candles
// on its ChartPanel, with price and time axes, and the Plot of every indicator, its own and those its strategies add
// (ZOrder < 0 under the bars, else above). Bars are laid out from the right: the last bar painted sits BarMarginRight (plus
// half its width) left of the canvas's right edge, each earlier bar BarSpace further left. The y range comes from the bars
// and indicators (Auto) or FixedPanelMin/MaxRight.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using NinjaTrader.NinjaScript;
using NinjaTrader.Strategy;

namespace NinjaTrader.Gui.Chart
{
	public partial class ChartControl : Control
	{
		readonly ToolStrip tsrTool;
		readonly ToolStripButton chartTraderButton;
		readonly HScrollBar scrollBar;
		int lastBarPainted = -1;
		double scaleMin;
		double scaleMax = 1;
		bool toolBarEnabled = true;
		Font priceAxisFont;
		int priceAxisWidthOfFont;

		public ChartControl(Bars bars)
		{
			Bars = bars;
			Indicators = new IndicatorCollection();
			Strategies = new List<StrategyBase>();
			BackColor = Color.White;
			AxisColor = Color.Black;
			HorizontalGridLines = true;
			VerticalGridLines = true;
			BarSpace = 9;
			BarWidth = 5;
			BarMarginLeft = 8;
			BarMarginRight = 8;
			AutoScaleMarginTypeRight = AutoScaleMarginType.Percent;
			AutoScaleMarginUpperRight = 5;
			AutoScaleMarginLowerRight = 5;
			FixedPanelMaxRight = 1;
			RefreshSeconds = 0.5;

			ChartPanel = new ChartPanel(this);
			ChartPanel.Dock = DockStyle.Fill;
			ChartPanel.MouseMove += chartPanelMouseMove;
			ChartPanel.MouseLeave += chartPanelMouseLeave;
			Controls.Add(ChartPanel);

			scrollBar = new HScrollBar();
			scrollBar.Dock = DockStyle.Bottom;
			scrollBar.Scroll += (sender, e) =>
			{
				LastBarPainted = e.NewValue;
				ChartPanel.Invalidate();
			};
			Controls.Add(scrollBar);

			initializeChartTrader();

			tsrTool = new ToolStrip();
			tsrTool.Name = "tsrTool";
			tsrTool.Dock = DockStyle.Top;
			chartTraderButton = new ToolStripButton("Chart Trader");
			chartTraderButton.CheckOnClick = true;
			chartTraderButton.CheckedChanged += (sender, e) => ChartTraderEnabled = chartTraderButton.Checked;
			tsrTool.Items.Add(chartTraderButton);
			Controls.Add(tsrTool);
		}

		internal Bars Bars { get; private set; }
		/// <summary>Indicators on the chart, in the order added.</summary>
		public IndicatorCollection Indicators { get; private set; }
		/// <summary>Strategies on the chart, in the order added; the indicators they add are painted with the chart's.</summary>
		internal List<StrategyBase> Strategies { get; private set; }
		public ChartPanel ChartPanel { get; private set; }

		#region Settings
		public Color AxisColor { get; set; }
		public bool HorizontalGridLines { get; set; }
		public bool VerticalGridLines { get; set; }
		/// <summary>Whether clicking selects draw objects and indicators (nothing is selectable on this chart).</summary>
		public bool ChartObjectSelection { get; set; }
		/// <summary>Seconds between repaints for market data.</summary>
		public double RefreshSeconds { get; set; }

		public bool ToolBarEnabled
		{
			get { return toolBarEnabled; }
			set
			{
				toolBarEnabled = value;
				tsrTool.Visible = value;
			}
		}
		#endregion Settings

		#region Indicators
		/// <summary>Puts the indicator on the chart: Initialize, then OnStartUp on the chart's UI thread.</summary>
		internal void AddIndicator(IndicatorBase indicator)
		{
			indicator.ChartControl = this;
			indicator.Bars = Bars;
			indicator.HostInitialize();
			lock (Indicators)
			{
				Indicators.Add(indicator);
			}
			startUp(indicator);
		}

		/// <summary>Puts the strategy on the chart: Initialize, then OnStartUp (the indicators it adds first) on the chart's UI thread.</summary>
		internal void AddStrategy(StrategyBase strategy)
		{
			strategy.ChartControl = this;
			strategy.Bars = Bars;
			strategy.HostInitialize();
			lock (Indicators)
			{
				Strategies.Add(strategy);
			}
			startUp(strategy);
		}

		void startUp(NinjaScriptBase ninjaScript)
		{
			if (InvokeRequired)
			{
				Invoke((MethodInvoker)ninjaScript.HostStartUp);
			}
			else
			{
				// the chart's window gets its handle on this thread, so that OnStartUp can Invoke on it
				IntPtr handle = (FindForm() ?? (Control)this).Handle;
				ninjaScript.HostStartUp();
			}
			BeginInvoke((MethodInvoker)(() => ChartPanel.Invalidate()));	// on the UI thread: Mono's X11 driver is not thread-safe
		}

		public void Remove(IndicatorBase indicator)
		{
			indicator.HostTerminate();
			lock (Indicators)
			{
				Indicators.Remove(indicator);
			}
			ChartPanel.Invalidate();
		}

		IndicatorBase[] indicatorsByZOrder()
		{
			lock (Indicators)
			{
				return Indicators.Concat(Strategies.SelectMany(strategy => strategy.Indicators)).OrderBy(indicator => indicator.ZOrder).ToArray();
			}
		}

		/// <summary>Closing the chart terminates its indicators and strategies.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IndicatorBase[] indicators;
				StrategyBase[] strategies;
				lock (Indicators)
				{
					indicators = Indicators.ToArray();
					Indicators.Clear();
					strategies = Strategies.ToArray();
					Strategies.Clear();
				}
				foreach (IndicatorBase indicator in indicators)
				{
					indicator.HostTerminate();
				}
				foreach (StrategyBase strategy in strategies)
				{
					strategy.HostTerminate();
				}
			}
			base.Dispose(disposing);
		}
		#endregion Indicators

		#region X axis
		/// <summary>Pixels from one bar to the next.</summary>
		public int BarSpace { get; set; }
		/// <summary>Width of a candle body.</summary>
		public int BarWidth { get; set; }
		/// <summary>Free pixels left of the first bar.</summary>
		public int BarMarginLeft { get; set; }
		/// <summary>Free pixels right of the last bar.</summary>
		public int BarMarginRight { get; set; }

		/// <summary>Rightmost bar painted; it follows new bars while it is the last bar. -1 without bars.</summary>
		public int LastBarPainted
		{
			get
			{
				int count = Bars.Count;
				return lastBarPainted < 0 || lastBarPainted >= count ? count - 1 : lastBarPainted;
			}
			set { lastBarPainted = value >= Bars.Count - 1 ? -1 : Math.Max(0, value); }
		}

		/// <summary>Leftmost bar painted, -1 without bars.</summary>
		public int FirstBarPainted
		{
			get { return firstBarPainted(LastBarPainted); }
		}

		int firstBarPainted(int last)
		{
			if (last < 0)
			{
				return -1;
			}
			int room = CanvasRight - BarMarginRight - BarWidth / 2 - (CanvasLeft + BarMarginLeft);
			return Math.Max(0, last - Math.Max(0, room) / Math.Max(1, BarSpace));
		}

		/// <summary>x of the bar's centre.</summary>
		public int GetXByBarIdx(Bars bars, int barIdx)
		{
			return CanvasRight - BarMarginRight - BarWidth / 2 - (LastBarPainted - barIdx) * BarSpace;
		}
		#endregion X axis

		#region Y axis
		public YAxisRangeType YAxisRangeTypeRight { get; set; }
		/// <summary>y range when YAxisRangeTypeRight is Custom; while Auto, the range last painted.</summary>
		public double FixedPanelMinRight { get; set; }
		public double FixedPanelMaxRight { get; set; }
		public AutoScaleMarginType AutoScaleMarginTypeRight { get; set; }
		/// <summary>Room added above the auto scaled range: percent of the range or price.</summary>
		public double AutoScaleMarginUpperRight { get; set; }
		public double AutoScaleMarginLowerRight { get; set; }

		/// <summary>y of the price in the range last painted.</summary>
		public int GetYByValue(Bars bars, double value)
		{
			double range = scaleMax - scaleMin;
			if (range <= 0)
			{
				return (CanvasTop + CanvasBottom) / 2;
			}
			return CanvasTop + (int)Math.Round((scaleMax - value) / range * (CanvasBottom - CanvasTop));
		}

		double getValueByY(int y)
		{
			return scaleMax - (scaleMax - scaleMin) * (y - CanvasTop) / Math.Max(1, CanvasBottom - CanvasTop);
		}

		void computeScale(IndicatorBase[] indicators, int first, int last)
		{
			if (YAxisRangeTypeRight == YAxisRangeType.Custom)
			{
				scaleMin = FixedPanelMinRight;
				scaleMax = FixedPanelMaxRight;
				return;
			}
			double min = double.MaxValue, max = double.MinValue;
			if (Bars.BarsData.AutoScale)
			{
				for (int i = Math.Max(0, first); i <= last; i++)
				{
					min = Math.Min(min, Bars.GetLow(i));
					max = Math.Max(max, Bars.GetHigh(i));
				}
			}
			foreach (IndicatorBase indicator in indicators)
			{
				if (!indicator.AutoScale)
				{
					continue;
				}
				double indicatorMin = double.MaxValue, indicatorMax = double.MinValue;
				try
				{
					indicator.GetMinMaxValues(this, ref indicatorMin, ref indicatorMax);
				}
				catch (Exception e)
				{
					log("Error on calling 'GetMinMaxValues' method for indicator '" + indicator.Name + "': " + e);
					continue;
				}
				if (indicatorMin <= indicatorMax)
				{
					min = Math.Min(min, indicatorMin);
					max = Math.Max(max, indicatorMax);
				}
			}
			if (min > max)
			{
				min = max = last >= 0 ? Bars.GetClose(last) : 0;
			}
			if (max - min < tickSize)
			{
				min -= 5 * tickSize;
				max += 5 * tickSize;
			}
			if (AutoScaleMarginTypeRight == AutoScaleMarginType.Price)
			{
				max += AutoScaleMarginUpperRight;
				min -= AutoScaleMarginLowerRight;
			}
			else
			{
				double range = max - min;
				max += range * AutoScaleMarginUpperRight / 100;
				min -= range * AutoScaleMarginLowerRight / 100;
			}
			scaleMin = FixedPanelMinRight = min;
			scaleMax = FixedPanelMaxRight = max;
		}
		#endregion Y axis

		#region Canvas
		/// <summary>Plot area of the ChartPanel: left of the price axis, above the time axis.</summary>
		public int CanvasLeft
		{
			get { return 0; }
		}

		public int CanvasTop
		{
			get { return 0; }
		}

		public int CanvasRight
		{
			get { return Math.Max(CanvasLeft, ChartPanel.ClientSize.Width - priceAxisWidth); }
		}

		public int CanvasBottom
		{
			get { return Math.Max(CanvasTop, ChartPanel.ClientSize.Height - timeAxisHeight); }
		}

		int priceAxisWidth
		{
			get
			{
				if (priceAxisFont != Font)
				{
					priceAxisFont = Font;
					priceAxisWidthOfFont = TextRenderer.MeasureText(formatPrice(88888.88), Font).Width + 10;
				}
				return priceAxisWidthOfFont;
			}
		}

		int timeAxisHeight
		{
			get { return Font.Height + 8; }
		}

		double tickSize
		{
			get { return Bars.Instrument.MasterInstrument.TickSize; }
		}

		string formatPrice(double price)
		{
			int decimals = BitConverter.GetBytes(decimal.GetBits((decimal)tickSize)[3])[2];
			return price.ToString("F" + decimals, CultureInfo.InvariantCulture);
		}
		#endregion Canvas

		#region Painting
		internal void PaintChart(Graphics graphics)
		{
			Rectangle canvas = Rectangle.FromLTRB(CanvasLeft, CanvasTop, CanvasRight, CanvasBottom);
			using (SolidBrush brush = new SolidBrush(BackColor))
			{
				graphics.FillRectangle(brush, ChartPanel.ClientRectangle);
			}
			int last = LastBarPainted;
			int first = firstBarPainted(last);
			updateScrollBar(first, last);
			IndicatorBase[] indicators = indicatorsByZOrder();
			computeScale(indicators, first, last);
			paintAxes(graphics, canvas, first, last);

			graphics.SetClip(canvas);
			// This stub plots every indicator on this one panel, whatever its Overlay setting,
			// whereas NinjaTrader 7 gives an indicator with Overlay false a panel of its own below
			// the price panel.
			foreach (IndicatorBase indicator in indicators.Where(indicator => indicator.ZOrder < 0))
			{
				plot(graphics, canvas, indicator);
			}
			paintBars(graphics, indicators, first, last);
			foreach (IndicatorBase indicator in indicators.Where(indicator => indicator.ZOrder >= 0))
			{
				plot(graphics, canvas, indicator);
			}
			paintOrders(graphics, canvas);
			paintCrossHair(graphics, canvas);
			graphics.ResetClip();
			paintPriceMarker(graphics, canvas, last);
		}

		void plot(Graphics graphics, Rectangle canvas, IndicatorBase indicator)
		{
			GraphicsState state = graphics.Save();
			try
			{
				indicator.Plot(graphics, canvas, scaleMin, scaleMax);
				indicator.HostPlotDrawObjects(graphics);
			}
			catch (Exception e)
			{
				log("Error on plotting indicator '" + indicator.Name + "': " + e);
			}
			graphics.Restore(state);
		}

		void paintBars(Graphics graphics, IndicatorBase[] indicators, int first, int last)
		{
			ChartStyle style = Bars.BarsData.ChartStyle;
			for (int i = Math.Max(0, first); i <= last; i++)
			{
				double open = Bars.GetOpen(i), close = Bars.GetClose(i);
				Color body = close >= open ? style.UpColor : style.DownColor;
				Color outline = style.Pen.Color;
				Color wick = style.Pen2.Color;
				foreach (IndicatorBase indicator in indicators)
				{
					Color color = indicator.BarColorSeries.Get(i);
					if (!color.IsEmpty)
					{
						body = color;
					}
					color = indicator.CandleOutlineColorSeries.Get(i);
					if (!color.IsEmpty)
					{
						outline = wick = color;
					}
				}
				int x = GetXByBarIdx(Bars, i);
				int yOpen = GetYByValue(Bars, open), yClose = GetYByValue(Bars, close);
				Rectangle rect = Rectangle.FromLTRB(x - BarWidth / 2, Math.Min(yOpen, yClose), x - BarWidth / 2 + Math.Max(1, BarWidth), Math.Max(yOpen, yClose));
				using (Pen pen = new Pen(wick, style.Pen2.Width))
				{
					graphics.DrawLine(pen, x, GetYByValue(Bars, Bars.GetHigh(i)), x, rect.Top);
					graphics.DrawLine(pen, x, rect.Bottom, x, GetYByValue(Bars, Bars.GetLow(i)));
				}
				using (SolidBrush brush = new SolidBrush(body))
				{
					graphics.FillRectangle(brush, rect);
				}
				using (Pen pen = new Pen(outline, style.Pen.Width))
				{
					graphics.DrawRectangle(pen, rect);
				}
			}
		}

		void paintAxes(Graphics graphics, Rectangle canvas, int first, int last)
		{
			using (Pen axisPen = new Pen(AxisColor))
			using (Pen gridPen = new Pen(Color.FromArgb(60, AxisColor)))
			using (SolidBrush textBrush = new SolidBrush(AxisColor))
			{
				graphics.DrawLine(axisPen, canvas.Right, canvas.Top, canvas.Right, canvas.Bottom);
				graphics.DrawLine(axisPen, canvas.Left, canvas.Bottom, canvas.Right, canvas.Bottom);

				double perPixel = (scaleMax - scaleMin) / Math.Max(1, canvas.Height);
				double step = niceStep(perPixel * Font.Height * 2.5, tickSize);
				for (double price = Math.Ceiling(scaleMin / step) * step; step > 0 && price <= scaleMax; price += step)
				{
					int y = GetYByValue(Bars, price);
					if (HorizontalGridLines)
					{
						graphics.DrawLine(gridPen, canvas.Left, y, canvas.Right, y);
					}
					graphics.DrawLine(axisPen, canvas.Right, y, canvas.Right + 3, y);
					graphics.DrawString(formatPrice(price), Font, textBrush, canvas.Right + 4, y - Font.Height / 2);
				}

				if (last < 0)
				{
					return;
				}
				string timeFormat = Bars.Period.Id == PeriodType.Day ? "dd.MM.yy" : "HH:mm:ss";
				int labelBars = Math.Max(1, (TextRenderer.MeasureText(timeFormat, Font).Width + 20) / Math.Max(1, BarSpace));
				for (int i = last; i >= first; i -= labelBars)
				{
					int x = GetXByBarIdx(Bars, i);
					if (VerticalGridLines)
					{
						graphics.DrawLine(gridPen, x, canvas.Top, x, canvas.Bottom);
					}
					graphics.DrawLine(axisPen, x, canvas.Bottom, x, canvas.Bottom + 3);
					string text = Bars.GetTime(i).ToString(timeFormat, CultureInfo.InvariantCulture);
					graphics.DrawString(text, Font, textBrush, x - TextRenderer.MeasureText(text, Font).Width / 2, canvas.Bottom + 4);
				}
			}
		}

		static double niceStep(double atLeast, double tick)
		{
			for (double factor = tick; ; factor *= 10)
			{
				foreach (int multiple in new int[] { 1, 2, 5 })
				{
					if (factor * multiple >= atLeast)
					{
						return factor * multiple;
					}
				}
			}
		}

		/// <summary>Last price on the price axis.</summary>
		void paintPriceMarker(Graphics graphics, Rectangle canvas, int last)
		{
			if (last < 0)
			{
				return;
			}
			double close = Bars.GetClose(Bars.Count - 1);
			int y = GetYByValue(Bars, close);
			if (y < canvas.Top || y > canvas.Bottom)
			{
				return;
			}
			Rectangle marker = new Rectangle(canvas.Right + 1, y - Font.Height / 2 - 1, priceAxisWidth - 1, Font.Height + 2);
			Color color = Bars.BarsData.PriceMarkerColor;
			using (SolidBrush brush = new SolidBrush(color))
			using (SolidBrush textBrush = new SolidBrush(color.GetBrightness() > 0.5 ? Color.Black : Color.White))
			{
				graphics.FillRectangle(brush, marker);
				graphics.DrawString(formatPrice(close), Font, textBrush, marker.X + 3, marker.Y + 1);
			}
		}

		void updateScrollBar(int first, int last)
		{
			int visible = Math.Max(1, last - first + 1);
			int maximum = Math.Max(0, Bars.Count - 1) + visible - 1;
			if (scrollBar.LargeChange != visible || scrollBar.Maximum != maximum)
			{
				scrollBar.Maximum = maximum;
				scrollBar.LargeChange = visible;
			}
			int value = Math.Max(0, last);
			if (scrollBar.Value != value)
			{
				scrollBar.Value = value;
			}
		}

		static void log(string message)
		{
			LogEventArgs.ProcessEventArgs(new LogEventArgs(message, LogLevel.Error));
		}
		#endregion Painting
	}
}
