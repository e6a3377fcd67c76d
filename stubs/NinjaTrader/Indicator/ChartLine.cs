// Stand-in for NinjaTrader 7 (the host is not available here): the line draw object of IndicatorBase.DrawLine.
// Its ends are kept as absolute bar indexes; StartBarsAgo/EndBarsAgo are relative to the owner's CurrentBar.
using System.Drawing;
using System.Drawing.Drawing2D;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

namespace NinjaTrader.Indicator
{
	/// <summary>
	/// A line draw object: with CurrentBar 10, startBarsAgo 3 stores bar 7, which reads back as
	/// StartBarsAgo 5 at CurrentBar 12; Paint maps bar indexes and prices to pixels through the
	/// ChartControl.
	/// </summary>
	internal class ChartLine : ILine
	{
		readonly IndicatorBase owner;
		int startBar;
		int endBar;
		readonly double startY;
		readonly double endY;
		readonly Color color;
		readonly DashStyle dashStyle;
		readonly int width;

		internal ChartLine(IndicatorBase owner, string tag, int startBarsAgo, double startY, int endBarsAgo, double endY, Color color, DashStyle dashStyle, int width)
		{
			this.owner = owner;
			Tag = tag;
			startBar = owner.CurrentBar - startBarsAgo;
			endBar = owner.CurrentBar - endBarsAgo;
			this.startY = startY;
			this.endY = endY;
			this.color = color;
			this.dashStyle = dashStyle;
			this.width = width;
		}

		public string Tag { get; private set; }

		public int StartBarsAgo
		{
			get { return owner.CurrentBar - startBar; }
			set { startBar = owner.CurrentBar - value; }
		}

		public int EndBarsAgo
		{
			get { return owner.CurrentBar - endBar; }
			set { endBar = owner.CurrentBar - value; }
		}

		internal void Paint(Graphics graphics, ChartControl chartControl, Bars bars)
		{
			using (Pen pen = new Pen(color, width))
			{
				pen.DashStyle = dashStyle;
				graphics.DrawLine(pen, chartControl.GetXByBarIdx(bars, startBar), chartControl.GetYByValue(bars, startY),
					chartControl.GetXByBarIdx(bars, endBar), chartControl.GetYByValue(bars, endY));
			}
		}
	}
}
