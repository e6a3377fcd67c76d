// Stand-in for NinjaTrader 7 (the host is not available here): draw objects of an indicator.
namespace NinjaTrader.Gui.Chart
{
	public interface IDrawObject
	{
		string Tag { get; }
	}

	public interface ILine : IDrawObject
	{
		int StartBarsAgo { get; set; }
		int EndBarsAgo { get; set; }
	}
}
