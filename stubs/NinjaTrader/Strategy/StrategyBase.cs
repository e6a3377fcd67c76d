// Stand-in for NinjaTrader 7 (the host is not available here): the base of strategies.
using NinjaTrader.Indicator;
using NinjaTrader.NinjaScript;

namespace NinjaTrader.Strategy
{
	public abstract class StrategyBase : NinjaScriptBase
	{
		/// <summary>Adds an indicator calculated on this strategy's bars; the host serves it before the strategy.</summary>
		public void Add(IndicatorBase indicator)
		{
			indicator.Strategy = this;
			indicator.Bars = Bars;
			indicator.ChartControl = ChartControl;
			indicator.HostInitialize();
			lock (Indicators)
			{
				if (!Indicators.Contains(indicator))
				{
					Indicators.Add(indicator);
				}
			}
		}
	}

	public class Strategy : StrategyBase
	{
	}
}
