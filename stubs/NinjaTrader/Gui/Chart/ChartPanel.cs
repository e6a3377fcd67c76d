// Stand-in for NinjaTrader 7 (the host is not available here): the price panel of a chart, on which the ChartControl
// paints bars, axes and indicators.
using System.Windows.Forms;

namespace NinjaTrader.Gui.Chart
{
	public class ChartPanel : Panel
	{
		readonly ChartControl chartControl;

		internal ChartPanel(ChartControl chartControl)
		{
			this.chartControl = chartControl;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			TabStop = true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			base.OnMouseDown(e);
		}

		/// <summary>As the Windows host: MouseWheel is raised with HandledMouseEventArgs (Mono raises plain MouseEventArgs).</summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e as HandledMouseEventArgs ?? new HandledMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta));
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			chartControl.PaintChart(e.Graphics);
			base.OnPaint(e);
		}
	}
}
