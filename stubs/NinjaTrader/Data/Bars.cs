// Stand-in for NinjaTrader 7 (the host is not available here): a bar series built from the market data played into it,
// one bar per period of the session. Bars are addressed by absolute index, 0 = oldest; a bar's time is the end of its period
// (the last tick's time for tick bars).
using System;
using System.Collections.Generic;
using System.Drawing;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;

namespace NinjaTrader.Data
{
	public interface IBar
	{
		DateTime Time { get; }
		double Open { get; }
		double High { get; }
		double Low { get; }
		double Close { get; }
		long Volume { get; }
		bool FirstBarOfSession { get; }
	}

	public class Bars : IDisposable
	{
		readonly object sync = new object();
		readonly List<Bar> bars = new List<Bar>();

		public Bars(Instrument instrument, Period period, Session session)
		{
			Instrument = instrument;
			Period = period;
			Session = session;
			BarsType = new BarsType(period);
			BarsData = new BarsData();
		}

		/// <summary>No split data exists for the instruments played here.</summary>
		public static bool SplitAdjust { get { return false; } }

		/// <summary>No dividend data exists for the instruments played here.</summary>
		public static bool DividendAdjust { get { return false; } }

		public Instrument Instrument { get; private set; }
		public Period Period { get; private set; }
		public Session Session { get; private set; }
		public BarsType BarsType { get; private set; }
		public BarsData BarsData { get; private set; }
		/// <summary>Connection and daily volume of the instrument's data feed; null without a feed.</summary>
		public MarketData MarketData { get; internal set; }
		/// <summary>Range of the loaded data.</summary>
		public DateTime From { get; internal set; }
		public DateTime To { get; internal set; }

		/// <summary>Round of OnBarUpdate calls the host is running: its number, bar index and whether it opened a new bar.</summary>
		internal long UpdateSeq { get; private set; }
		internal int UpdateBar { get; private set; }
		internal bool UpdateIsNewBar { get; private set; }

		internal void BeginUpdate(int barIndex, bool isNewBar)
		{
			UpdateSeq++;
			UpdateBar = barIndex;
			UpdateIsNewBar = isNewBar;
		}

		public int Count
		{
			get { lock (sync) return bars.Count; }
		}

		public DateTime TimeLastBar
		{
			get { lock (sync) return bars.Count == 0 ? default(DateTime) : bars[bars.Count - 1].Time; }
		}

		public IBar Get(int index)
		{
			lock (sync) return bars[index].Clone();
		}

		public DateTime GetTime(int index)
		{
			lock (sync) return bars[index].Time;
		}

		/// <summary>Time of the last tick of the bar.</summary>
		public DateTime GetTimeEnd(int index)
		{
			lock (sync) return bars[index].LastTickTime;
		}

		public double GetOpen(int index)
		{
			lock (sync) return bars[index].Open;
		}

		public double GetHigh(int index)
		{
			lock (sync) return bars[index].High;
		}

		public double GetLow(int index)
		{
			lock (sync) return bars[index].Low;
		}

		public double GetClose(int index)
		{
			lock (sync) return bars[index].Close;
		}

		public long GetVolume(int index)
		{
			lock (sync) return bars[index].Volume;
		}

		public bool IsFirstBarOfSession(int index)
		{
			lock (sync) return bars[index].FirstBarOfSession;
		}

		/// <summary>Index of the first bar whose time is at or after time; the last bar when time is after all bars.</summary>
		public int GetBar(DateTime time)
		{
			lock (sync)
			{
				int low = 0, high = bars.Count - 1;
				while (low < high)
				{
					int middle = (low + high) / 2;
					if (bars[middle].Time < time)
					{
						low = middle + 1;
					}
					else
					{
						high = middle;
					}
				}
				return low;
			}
		}

		/// <summary>The bars of the instrument's played Level I data of period.MarketDataType between from and to.</summary>
		public static Bars GetBars(Instrument instrument, Period period, DateTime from, DateTime to, Session session, bool splitAdjust, bool dividendAdjust)
		{
			Bars answer = new Bars(instrument, period, session);
			answer.From = from;
			answer.To = to;
			lock (instrument.PlayedData)
			{
				foreach (MarketDataEventArgs e in instrument.PlayedData)
				{
					if (e.MarketDataType == period.MarketDataType && e.Time >= from && e.Time <= to)
					{
						bool isNewBar;
						answer.Add(e.Time, e.Price, e.Volume, out isNewBar);
					}
				}
			}
			return answer;
		}

		/// <summary>Adds a tick to the last bar or starts a new bar; ticks outside the sessions are left out (returns false).</summary>
		internal bool Add(DateTime time, double price, long volume, out bool isNewBar)
		{
			DateTime begin, end;
			Session.GetNextBeginEnd(time, out begin, out end);
			isNewBar = false;
			if (time < begin)
			{
				return false;
			}

			lock (sync)
			{
				Session.CurrentTime = time;
				Bar last = bars.Count == 0 ? null : bars[bars.Count - 1];
				DateTime barTime = getBarTime(time, begin, end);
				if (last == null || last.SessionBegin != begin || (Period.Id == PeriodType.Tick ? last.Ticks >= Period.Value : last.Time != barTime))
				{
					last = new Bar { SessionBegin = begin, FirstBarOfSession = last == null || last.SessionBegin != begin, Open = price, High = price, Low = price };
					bars.Add(last);
					isNewBar = true;
				}
				last.Time = barTime;
				last.LastTickTime = time;
				last.High = Math.Max(last.High, price);
				last.Low = Math.Min(last.Low, price);
				last.Close = price;
				last.Volume += volume;
				last.Ticks++;
			}
			return true;
		}

		DateTime getBarTime(DateTime time, DateTime begin, DateTime end)
		{
			TimeSpan span;
			switch (Period.Id)
			{
				case PeriodType.Tick:
					return time;
				case PeriodType.Second:
					span = TimeSpan.FromSeconds(Period.Value);
					break;
				case PeriodType.Minute:
					span = TimeSpan.FromMinutes(Period.Value);
					break;
				case PeriodType.Day:
					return end;
				default:
					throw new NotSupportedException("Bars of period type " + Period.Id + " are not built by this host.");
			}
			long periods = Math.Max(1, (time - begin).Ticks / span.Ticks + ((time - begin).Ticks % span.Ticks == 0 ? 0 : 1));
			DateTime barTime = begin + TimeSpan.FromTicks(periods * span.Ticks);
			return barTime > end ? end : barTime;
		}

		public void Dispose()
		{
			lock (sync) bars.Clear();
		}

		public override string ToString()
		{
			return "Bars[" + Instrument.FullName + " " + Period + " Count=" + Count + "]";
		}

		class Bar : IBar
		{
			public DateTime Time { get; set; }
			public double Open { get; set; }
			public double High { get; set; }
			public double Low { get; set; }
			public double Close { get; set; }
			public long Volume { get; set; }
			public bool FirstBarOfSession { get; set; }
			internal DateTime SessionBegin;
			internal DateTime LastTickTime;
			internal int Ticks;

			internal Bar Clone()
			{
				return (Bar)MemberwiseClone();
			}
		}
	}

	/// <summary>Settings of the bar series on its chart.</summary>
	public class BarsData
	{
		public BarsData()
		{
			AutoScale = true;
			PriceMarkerColor = Color.Black;
			ChartStyle = new ChartStyle();
		}

		/// <summary>Whether the chart's y range takes in the bars.</summary>
		public bool AutoScale { get; set; }
		public Color PriceMarkerColor { get; set; }
		public ChartStyle ChartStyle { get; private set; }
	}

	public class BarsType
	{
		public BarsType(Period period)
		{
			Period = period;
		}

		public Period Period { get; private set; }
	}

	/// <summary>The instrument's data feed.</summary>
	public class MarketData
	{
		public MarketData(Connection connection)
		{
			Connection = connection;
		}

		public Connection Connection { get; private set; }
		/// <summary>Latest daily volume reported by the feed; null when the feed reports none.</summary>
		public MarketDataEventArgs DailyVolume { get; internal set; }
	}
}
