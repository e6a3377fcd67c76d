using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using Xunit;
using AuctionDashboardIndicator = NinjaTrader.Indicator.AuctionDashboard;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuctionDashboard.Tests
{
	/// <summary>The Auction Dashboard started on the stand-in chart through the host example's own path, with its UI thread.</summary>
	public sealed class ChartHost : IDisposable
	{
		internal static readonly DateTime Monday = new DateTime(2026, 11, 16), Tuesday = new DateTime(2026, 11, 17);
		internal readonly ChartWindow Chart;
		internal readonly MarketReplay Replay;
		internal readonly AuctionDashboardIndicator Ad;
		readonly Thread uiThread;

		public ChartHost() : this(Events(Monday, 10), Events(Tuesday, 10)) { }

		internal ChartHost(List<EventArgs> historical, List<EventArgs> realTime)
		{
			var shown = new ManualResetEventSlim();
			ChartWindow chart = null;
			uiThread = new Thread(() =>
			{
				chart = new ChartWindow(AdChartHost.Program.CreateBars());
				chart.Shown += (s, e) => shown.Set();
				Application.Run(chart);
			});
			uiThread.SetApartmentState(ApartmentState.STA);
			uiThread.Start();
			Assert.True(shown.Wait(30000), "the chart window opens");
			Chart = chart;
			Replay = new MarketReplay(Chart.ChartControl);
			List<EventArgs> played = AdChartHost.Program.Start(Replay, historical.Concat(realTime).ToList());
			Ad = Chart.ChartControl.Indicators.OfType<AuctionDashboardIndicator>().Single();
			Play(played);
		}

		/// <summary>Three trades at 10:00 of the day: 3 at the ask 100.25, 2 at the bid 100, then 1 at the ask 100.25 on the next tick.</summary>
		internal static List<EventArgs> Events(DateTime day, int hour)
		{
			DateTime t = day.AddHours(hour);
			return new List<EventArgs>
			{
				new MarketDataEventArgs(MarketDataType.Ask, t, 100.25, 10),
				new MarketDataEventArgs(MarketDataType.Bid, t, 100.0, 10),
				new MarketDataEventArgs(MarketDataType.Last, t.AddSeconds(1), 100.25, 3),
				new MarketDataEventArgs(MarketDataType.Last, t.AddSeconds(2), 100.0, 2),
				new MarketDataEventArgs(MarketDataType.Ask, t.AddSeconds(3), 100.5, 10),
				new MarketDataEventArgs(MarketDataType.Bid, t.AddSeconds(3), 100.25, 10),
				new MarketDataEventArgs(MarketDataType.Last, t.AddSeconds(4), 100.5, 1),
			};
		}

		/// <summary>Plays real-time events and waits until the indicator's market data pump has taken them in.</summary>
		internal void Play(IEnumerable<EventArgs> events)
		{
			Replay.Play(events);
			Assert.True(Ad.AdMarketData.AdMarketDataPump.Flush(10000), "the pump takes in the events");
		}

		/// <summary>Runs on the chart's UI thread.</summary>
		internal T OnUi<T>(Func<T> func)
		{
			return (T)Chart.Invoke(func);
		}

		internal void OnUi(Action action)
		{
			Chart.Invoke(action);
		}

		public void Dispose()
		{
			Replay.Dispose();
			OnUi(() => Chart.Close());
			uiThread.Join(10000);
		}
	}
}
