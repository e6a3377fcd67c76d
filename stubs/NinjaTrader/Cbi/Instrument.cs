// Stand-in for NinjaTrader 7 (the host is not available here): instruments.
using System;
using System.Collections.Generic;
using NinjaTrader.Data;

namespace NinjaTrader.Cbi
{
	public class MasterInstrument
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		readonly int decimals;

		public MasterInstrument(string name, InstrumentType instrumentType, double tickSize)
		{
			Name = name;
			InstrumentType = instrumentType;
			TickSize = tickSize;
			decimals = BitConverter.GetBytes(decimal.GetBits((decimal)tickSize)[3])[2];
			lock (ids)
			{
				int id;
				if (!ids.TryGetValue(name, out id))
				{
					ids[name] = id = ids.Count + 1;
				}
				Id = id;
			}
		}

		/// <summary>One id per master instrument name.</summary>
		public int Id { get; private set; }
		public string Name { get; private set; }
		public InstrumentType InstrumentType { get; private set; }
		public double TickSize { get; private set; }

		/// <summary>The price rounded to the nearest multiple of TickSize.</summary>
		public double Round2TickSize(double price)
		{
			return Math.Round(Math.Round(price / TickSize, MidpointRounding.AwayFromZero) * TickSize, decimals);
		}

		/// <summary>Compares two prices at tick precision: &lt;0, 0 or &gt;0.</summary>
		public int Compare(double price1, double price2)
		{
			return Math.Round(price1 / TickSize, MidpointRounding.AwayFromZero).CompareTo(Math.Round(price2 / TickSize, MidpointRounding.AwayFromZero));
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class Instrument
	{
		/// <summary>Level I events played for this instrument (answers Bars.GetBars).</summary>
		internal readonly List<MarketDataEventArgs> PlayedData = new List<MarketDataEventArgs>();

		public Instrument(MasterInstrument masterInstrument, DateTime expiry)
		{
			MasterInstrument = masterInstrument;
			Expiry = expiry;
		}

		public MasterInstrument MasterInstrument { get; private set; }

		/// <summary>Expiry of a future, DateTime.MinValue otherwise.</summary>
		public DateTime Expiry { get; private set; }

		/// <summary>"ES 12-26" for a future, the name otherwise.</summary>
		public string FullName
		{
			get { return MasterInstrument.InstrumentType == InstrumentType.Future ? MasterInstrument.Name + " " + Expiry.ToString("MM-yy") : MasterInstrument.Name; }
		}

		public override string ToString()
		{
			return FullName;
		}
	}
}
