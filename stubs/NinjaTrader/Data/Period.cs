// Stand-in for NinjaTrader 7 (the host is not available here): bar periods.
namespace NinjaTrader.Data
{
	public enum PeriodType
	{
		Tick,
		Second,
		Minute,
		Day,
		Week,
		Month,
		Year,
		LineBreak,
		Renko,
		Final0
	}

	public class Period
	{
		public Period(PeriodType id, int value, MarketDataType marketDataType)
		{
			Id = id;
			Value = value;
			MarketDataType = marketDataType;
			BasePeriodType = id;
			BasePeriodValue = value;
		}

		public PeriodType Id { get; private set; }
		public int Value { get; private set; }
		public int Value2 { get; private set; }
		public MarketDataType MarketDataType { get; private set; }
		/// <summary>Period the bars of Renko, LineBreak... are built from; the period itself for the plain types.</summary>
		public PeriodType BasePeriodType { get; private set; }
		public int BasePeriodValue { get; private set; }
		/// <summary>Settings of Point and Figure bars (not built by this stand-in).</summary>
		public int PointAndFigurePriceType { get; private set; }
		public int ReversalType { get; private set; }

		public override string ToString()
		{
			return Value + " " + Id + " " + MarketDataType;
		}
	}
}
