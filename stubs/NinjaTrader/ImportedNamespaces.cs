// Stand-in for NinjaTrader 7 (the host is not available here). The project imports these namespaces with `using` but
// uses nothing from them; a namespace exists only if a type is declared in it, hence one empty type each.
namespace NinjaTrader.Gui.SuperDom
{
	public static class SuperDomNamespace { }
}

namespace NinjaTrader.Gui.Tools
{
	public static class ToolsNamespace { }
}

namespace NinjaTrader.NinjaScript.Indicators
{
	public static class IndicatorsNamespace { }
}

namespace NinjaTrader.ConnectionPoint.NinjaScript
{
	public static class ConnectionPointNamespace { }
}

namespace NinjaTrader.Core
{
	public static class CoreNamespace { }
}

namespace NinjaTrader.MarketAnalyzer
{
	public static class MarketAnalyzerNamespace { }
}
