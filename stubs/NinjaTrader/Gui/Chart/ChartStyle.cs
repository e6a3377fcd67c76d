// Stand-in for NinjaTrader 7 (the host is not available here): how the chart paints a bar series (candles).
using System.Drawing;

namespace NinjaTrader.Gui.Chart
{
	public class ChartStyle
	{
		public ChartStyle()
		{
			UpColor = Color.LimeGreen;
			DownColor = Color.Red;
			Pen = new Pen(Color.Black);
			Pen2 = new Pen(Color.Black);
		}

		/// <summary>Body of a bar closing at or above its open.</summary>
		public Color UpColor { get; set; }
		public Color DownColor { get; set; }
		/// <summary>Outline of the body.</summary>
		public Pen Pen { get; private set; }
		/// <summary>Wick.</summary>
		public Pen Pen2 { get; private set; }
	}
}
