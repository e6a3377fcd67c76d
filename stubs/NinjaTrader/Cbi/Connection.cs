// Stand-in for NinjaTrader 7 (the host is not available here): the data connection of a Bars.
namespace NinjaTrader.Cbi
{
	public class Connection
	{
		public Connection(Options options)
		{
			Options = options;
			PriceStatus = ConnectionStatus.Disconnected;
		}

		public Options Options { get; private set; }
		public ConnectionStatus PriceStatus { get; internal set; }
	}

	public class Options
	{
		public Options(Provider provider)
		{
			Provider = provider;
		}

		public Provider Provider { get; private set; }
	}
}
