// Stand-in for NinjaTrader 7 (the host is not available here): the class indicators derive from, and the collection of indicators.
using System.Collections.ObjectModel;

namespace NinjaTrader.Indicator
{
	public class Indicator : IndicatorBase
	{
	}

	/// <summary>Indicators of a chart, strategy or indicator.</summary>
	public class IndicatorCollection : Collection<IndicatorBase>
	{
	}
}
