// Stand-in for NinjaTrader 7 (the host is not available here): enumerations of NinjaTrader.Cbi.
namespace NinjaTrader.Cbi
{
	/// <summary>Life time of a NinjaScript; the host calls OnLifeTimeStatus() after each change.</summary>
	public enum LifeTimeStatus
	{
		Started,
		RealTime,
		Removed,
		Terminates,
		Terminated
	}

	public enum LogLevel
	{
		Information,
		Warning,
		Error
	}

	public enum Priority
	{
		Low,
		Medium,
		High
	}

	/// <summary>Level II operation of a MarketDepthEventArgs.</summary>
	public enum Operation
	{
		Insert,
		Update,
		Remove
	}

	public enum InstrumentType
	{
		Future,
		Index,
		Stock,
		Currency
	}

	public enum ConnectionStatus
	{
		Connected,
		Disconnected
	}

	public enum Provider
	{
		Unknown,
		Historic,
		ReplayProvider,
		Simulator
	}
}
