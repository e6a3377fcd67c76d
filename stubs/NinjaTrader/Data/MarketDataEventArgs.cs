// Stand-in for NinjaTrader 7 (the host is not available here): Level I and Level II market data events.
// The host creates a new instance for every event and never changes it afterwards.
using System;
using System.Globalization;
using NinjaTrader.Cbi;

namespace NinjaTrader.Data
{
	public enum MarketDataType
	{
		Ask,
		Bid,
		Last,
		DailyVolume
	}

	public class MarketDataEventArgs : EventArgs
	{
		public MarketDataEventArgs(MarketDataType marketDataType, DateTime time, double price, long volume)
		{
			MarketDataType = marketDataType;
			Time = time;
			Price = price;
			Volume = volume;
		}

		public MarketDataType MarketDataType { get; private set; }
		public DateTime Time { get; private set; }
		public double Price { get; private set; }
		public long Volume { get; private set; }

		public override string ToString()
		{
			return "MarketDataType=" + MarketDataType + " Price=" + Price.ToString(CultureInfo.InvariantCulture) + " Volume=" + Volume + " Time=" + Time.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
	}

	public class MarketDepthEventArgs : EventArgs
	{
		public MarketDepthEventArgs(MarketDataType marketDataType, Operation operation, int position, DateTime time, double price, long volume)
		{
			MarketDataType = marketDataType;
			Operation = operation;
			Position = position;
			Time = time;
			Price = price;
			Volume = volume;
		}

		/// <summary>Ask or Bid side of the book.</summary>
		public MarketDataType MarketDataType { get; private set; }
		public Operation Operation { get; private set; }
		/// <summary>Row of the book, 0 = inside price.</summary>
		public int Position { get; private set; }
		public DateTime Time { get; private set; }
		public double Price { get; private set; }
		public long Volume { get; private set; }

		public override string ToString()
		{
			return "MarketDataType=" + MarketDataType + " Operation=" + Operation + " Position=" + Position + " Price=" + Price.ToString(CultureInfo.InvariantCulture) + " Volume=" + Volume + " Time=" + Time.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
	}
}
