// Stand-in for NinjaTrader 7 (the host is not available here): the chart window, holding one ChartControl for one Bars.
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Data;

namespace NinjaTrader.Gui.Chart
{
	public class Chart : Form
	{
		public Chart(Bars bars)
		{
			Text = bars.Instrument.FullName + " (" + bars.Period + ")";
			ClientSize = new Size(1000, 600);
			ChartControl = new ChartControl(bars);
			ChartControl.Dock = DockStyle.Fill;
			Controls.Add(ChartControl);
		}

		public ChartControl ChartControl { get; private set; }
	}

	/// <summary>A chart window (the name the host program uses).</summary>
	public class ChartWindow : Chart
	{
		public ChartWindow(Bars bars) : base(bars)
		{
		}
	}
}
