// Stand-in for NinjaTrader 7 (the host is not available here): the order quantity box of the Chart Trader.
using System.Windows.Forms;

namespace NinjaTrader.Gui
{
	public class QuantityUpDown : NumericUpDown
	{
		public QuantityUpDown()
		{
			Minimum = 1;
			Maximum = 100000;
			Value = 1;
		}
	}
}
