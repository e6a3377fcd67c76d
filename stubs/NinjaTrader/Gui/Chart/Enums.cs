// Stand-in for NinjaTrader 7 (the host is not available here): enumerations of NinjaTrader.Gui.Chart.
namespace NinjaTrader.Gui.Chart
{
	/// <summary>Price axis an indicator is scaled on.</summary>
	public enum ScaleJustification
	{
		Right,
		Left,
		Overlay
	}

	/// <summary>Auto: the y range is taken from the bars and indicators; Custom: FixedPanelMin/Max.</summary>
	public enum YAxisRangeType
	{
		Auto,
		Custom
	}

	/// <summary>Whether the auto scale margins are percent of the range or price amounts.</summary>
	public enum AutoScaleMarginType
	{
		Percent,
		Price
	}
}
