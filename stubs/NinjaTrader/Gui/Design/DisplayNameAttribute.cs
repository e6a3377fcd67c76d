// Stand-in for NinjaTrader 7 (the host is not available here): the label of a property in the property grid.
namespace NinjaTrader.Gui.Design
{
	public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		public DisplayNameAttribute(string displayName) : base(displayName)
		{
		}
	}
}
