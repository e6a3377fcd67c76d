// Stand-in for NinjaTrader 7 (the host is not available here): the main window; NinjaScripts find it by its Name
// "ControlCenterForm" among Application.OpenForms to own their message boxes.
using System.Drawing;
using System.Windows.Forms;

namespace NinjaTrader.Gui
{
	public class ControlCenter : Form
	{
		public ControlCenter()
		{
			Name = "ControlCenterForm";
			Text = "Control Center";
			ClientSize = new Size(400, 120);
		}
	}
}
