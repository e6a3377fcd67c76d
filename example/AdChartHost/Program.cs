using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

namespace AdChartHost
{
	/// <summary>
	/// Does NinjaTrader's part for the Auction Dashboard: opens a (stand-in) chart window for one instrument and bar period,
	/// adds a new AuctionDashboard to it and plays a market data file into it, historical bars first, then real time.
	/// Usage: AdChartHost.exe [data file] [speed (times real time, 0 = as fast as possible)]
	/// </summary>
	public static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("data", "ES-sample.txt"));
			double speed = args.Length > 1 ? double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 60;
			List<EventArgs> events = MarketReplay.ReadFile(dataFile);

			Application.EnableVisualStyles();
			ChartWindow chart = new ChartWindow(CreateBars());
			chart.Shown += (sender, e) => new Thread(() =>
				{
					using (MarketReplay replay = new MarketReplay(chart.ChartControl))
					{
						replay.Play(Start(replay, events), speed);
						Console.WriteLine("All market data played.");
						while (!chart.IsDisposed) Thread.Sleep(500);
					}
				}) { IsBackground = true }.Start();
			Application.Run(chart);
		}

		/// <summary>ES 12-26 in 5 minute bars, sessions 08:30 to 15:15.</summary>
		public static Bars CreateBars()
		{
			Instrument instrument = new Instrument(new MasterInstrument("ES", InstrumentType.Future, 0.25), new DateTime(2026, 12, 18));
			return new Bars(instrument, new Period(PeriodType.Minute, 5, MarketDataType.Last), new Session(new TimeSpan(8, 30, 0), new TimeSpan(15, 15, 0)));
		}

		/// <summary>Loads the events before the last session as historical bars, adds a new AuctionDashboard as NinjaTrader does
		/// (Initialize, then OnStartUp with the chart's ChartControl, then the historical bars) and returns the real-time events.</summary>
		public static List<EventArgs> Start(MarketReplay replay, List<EventArgs> events)
		{
			DateTime begin, end;
			replay.Bars.Session.GetNextBeginEnd(MarketReplay.TimeOf(events.Last()), out begin, out end);
			List<EventArgs> realTime = replay.LoadHistorical(events, begin);
			replay.Add(new NinjaTrader.Indicator.AuctionDashboard());
			return realTime;
		}
	}
}
