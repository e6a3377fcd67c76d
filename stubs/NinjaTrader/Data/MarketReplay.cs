// Stand-in for NinjaTrader 7 (the host is not available here): the host's market replay. It reads a market data file,
// builds the chart's Bars from the historical part and plays the rest in real time into the indicators and strategies given
// to it (put on the chart if there is one).
//
// File: one event per line, "yyyyMMddHHmmssfff;Type;price;volume[;position;operation]"; empty lines and lines starting with '#'
// are skipped. Type: Last, Ask, Bid, DailyVolume (Level I) or DepthAsk, DepthBid (Level II, with position = row of the book
// and operation = Insert, Update or Remove). Prices use '.' as decimal point.
//
// Use: replay = new MarketReplay(chartControl) or new MarketReplay(bars); realTime = replay.LoadHistorical(events, realTimeStart);
// replay.Add(indicator); replay.Play(realTime, speed); replay.Dispose() removes what was added.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.NinjaScript;
using NinjaTrader.Strategy;

namespace NinjaTrader.Data
{
	public class MarketReplay : IDisposable
	{
		const string timeFormat = "yyyyMMddHHmmssfff";
		readonly ChartControl chartControl;
		readonly List<NinjaScriptBase> ninjaScripts = new List<NinjaScriptBase>();
		readonly Stopwatch sinceRefresh = Stopwatch.StartNew();
		System.Threading.Timer refreshTimer;
		bool refreshPending;

		/// <summary>A replay without chart.</summary>
		public MarketReplay(Bars bars)
		{
			Bars = bars;
			Connection connection = new Connection(new Options(Provider.ReplayProvider));
			connection.PriceStatus = ConnectionStatus.Connected;
			bars.MarketData = new MarketData(connection);
		}

		/// <summary>A replay into the chart's Bars and indicators.</summary>
		public MarketReplay(ChartControl chartControl) : this(chartControl.Bars)
		{
			this.chartControl = chartControl;
		}

		public Bars Bars { get; private set; }

		public static List<EventArgs> ReadFile(string path)
		{
			List<EventArgs> events = new List<EventArgs>();
			foreach (string line in File.ReadLines(path))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] fields = line.Split(';');
				DateTime time = DateTime.ParseExact(fields[0], timeFormat, CultureInfo.InvariantCulture);
				double price = double.Parse(fields[2], CultureInfo.InvariantCulture);
				long volume = long.Parse(fields[3], CultureInfo.InvariantCulture);
				if (fields[1].StartsWith("Depth"))
				{
					MarketDataType side = (MarketDataType)Enum.Parse(typeof(MarketDataType), fields[1].Substring(5));
					Operation operation = (Operation)Enum.Parse(typeof(Operation), fields[5]);
					events.Add(new MarketDepthEventArgs(side, operation, int.Parse(fields[4], CultureInfo.InvariantCulture), time, price, volume));
				}
				else
				{
					events.Add(new MarketDataEventArgs((MarketDataType)Enum.Parse(typeof(MarketDataType), fields[1]), time, price, volume));
				}
			}
			return events;
		}

		/// <summary>Time of a MarketDataEventArgs or MarketDepthEventArgs.</summary>
		public static DateTime TimeOf(EventArgs e)
		{
			MarketDataEventArgs marketData = e as MarketDataEventArgs;
			return marketData != null ? marketData.Time : ((MarketDepthEventArgs)e).Time;
		}

		/// <summary>Builds the Bars from the events before realTimeStart (call before Add); returns the others, to be played.</summary>
		public List<EventArgs> LoadHistorical(IEnumerable<EventArgs> events, DateTime realTimeStart)
		{
			List<EventArgs> realTime = new List<EventArgs>();
			bool any = false;
			foreach (EventArgs e in events)
			{
				DateTime time = TimeOf(e);
				if (time >= realTimeStart)
				{
					realTime.Add(e);
					continue;
				}
				if (!any)
				{
					Bars.From = time.Date;
					any = true;
				}
				Bars.To = time;
				MarketDataEventArgs marketData = e as MarketDataEventArgs;
				if (marketData != null)
				{
					record(marketData);
					if (marketData.MarketDataType == MarketDataType.Last)
					{
						bool isNewBar;
						Bars.Add(marketData.Time, marketData.Price, marketData.Volume, out isNewBar);
					}
				}
			}
			return realTime;
		}

		/// <summary>Starts the indicator (on the chart if there is one) and runs it over the historical bars; then it is in real time.</summary>
		public void Add(IndicatorBase indicator)
		{
			if (chartControl != null)
			{
				chartControl.AddIndicator(indicator);
			}
			else
			{
				indicator.Bars = Bars;
				indicator.HostInitialize();
				indicator.HostStartUp();
			}
			runHistorical(indicator);
		}

		/// <summary>Starts the strategy (on the chart if there is one, which paints the indicators it adds) and runs it over the historical bars.</summary>
		public void Add(StrategyBase strategy)
		{
			if (chartControl != null)
			{
				chartControl.AddStrategy(strategy);
			}
			else
			{
				strategy.Bars = Bars;
				strategy.HostInitialize();
				strategy.HostStartUp();
			}
			runHistorical(strategy);
		}

		void runHistorical(NinjaScriptBase ninjaScript)
		{
			for (int i = 0; i < Bars.Count; i++)
			{
				Bars.BeginUpdate(i, true);
				ninjaScript.HostBarUpdate();
			}
			ninjaScript.HostRealTime();
			lock (ninjaScripts) ninjaScripts.Add(ninjaScript);
		}

		/// <summary>Plays the events as fast as possible; returns when all are played.</summary>
		public void Play(IEnumerable<EventArgs> events)
		{
			Play(events, 0);
		}

		/// <summary>Plays the events at speed times real time (0 = as fast as possible, waits of more than 2 s are cut to 2 s);
		/// returns when all are played or the chart is closed.</summary>
		public void Play(IEnumerable<EventArgs> events, double speed)
		{
			DateTime previous = DateTime.MinValue;
			foreach (EventArgs e in events)
			{
				DateTime time = TimeOf(e);
				if (speed > 0 && previous != DateTime.MinValue && time > previous)
				{
					Thread.Sleep(TimeSpan.FromMilliseconds(Math.Min(2000, (time - previous).TotalMilliseconds / speed)));
				}
				previous = time;
				if (chartControl != null && chartControl.IsDisposed)
				{
					return;
				}
				Play(e);
			}
		}

		/// <summary>Plays one real-time event.</summary>
		public void Play(EventArgs e)
		{
			NinjaScriptBase[] receivers;
			lock (ninjaScripts) receivers = ninjaScripts.ToArray();

			MarketDepthEventArgs depth = e as MarketDepthEventArgs;
			if (depth != null)
			{
				foreach (NinjaScriptBase ninjaScript in receivers)
				{
					ninjaScript.HostMarketDepth(depth);
				}
			}
			else
			{
				MarketDataEventArgs marketData = (MarketDataEventArgs)e;
				record(marketData);
				if (marketData.MarketDataType == MarketDataType.DailyVolume)
				{
					Bars.MarketData.DailyVolume = marketData;
				}
				bool isNewBar = false;
				bool inSession = marketData.MarketDataType == MarketDataType.Last && Bars.Add(marketData.Time, marketData.Price, marketData.Volume, out isNewBar);
				foreach (NinjaScriptBase ninjaScript in receivers)
				{
					ninjaScript.HostMarketData(marketData);
				}
				if (inSession)
				{
					Bars.BeginUpdate(Bars.Count - 1, isNewBar);
					foreach (NinjaScriptBase ninjaScript in receivers)
					{
						ninjaScript.HostBarUpdate();
					}
				}
			}
			refreshChart();
		}

		void record(MarketDataEventArgs marketData)
		{
			if (marketData.MarketDataType != MarketDataType.DailyVolume)
			{
				lock (Bars.Instrument.PlayedData) Bars.Instrument.PlayedData.Add(marketData);
			}
		}

		/// <summary>Repaints the chart after new data, at most every ChartControl.RefreshSeconds.</summary>
		void refreshChart()
		{
			if (chartControl == null)
			{
				return;
			}
			lock (sinceRefresh)
			{
				if (refreshPending)
				{
					return;
				}
				refreshPending = true;
				if (refreshTimer == null)
				{
					refreshTimer = new System.Threading.Timer(state => invalidateChart());
				}
				double wait = Math.Max(0, chartControl.RefreshSeconds - sinceRefresh.Elapsed.TotalSeconds);
				refreshTimer.Change(TimeSpan.FromSeconds(wait), Timeout.InfiniteTimeSpan);
			}
		}

		void invalidateChart()
		{
			lock (sinceRefresh)
			{
				refreshPending = false;
				sinceRefresh.Reset();
				sinceRefresh.Start();
			}
			try
			{
				chartControl.BeginInvoke((MethodInvoker)(() => chartControl.ChartPanel.Invalidate()));
			}
			catch (InvalidOperationException)
			{
				// the chart window is closed
			}
		}

		/// <summary>Removes the indicator from the chart, or terminates it without chart.</summary>
		public void Remove(NinjaScriptBase ninjaScript)
		{
			lock (ninjaScripts) ninjaScripts.Remove(ninjaScript);
			IndicatorBase indicator = ninjaScript as IndicatorBase;
			if (chartControl != null && indicator != null)
			{
				if (!chartControl.IsDisposed)
				{
					chartControl.Invoke((MethodInvoker)(() => chartControl.Remove(indicator)));
				}
			}
			else
			{
				ninjaScript.HostTerminate();
			}
		}

		/// <summary>Removes everything added.</summary>
		public void Dispose()
		{
			NinjaScriptBase[] added;
			lock (ninjaScripts) added = ninjaScripts.ToArray();
			foreach (NinjaScriptBase ninjaScript in added)
			{
				Remove(ninjaScript);
			}
			lock (sinceRefresh)
			{
				if (refreshTimer != null)
				{
					refreshTimer.Dispose();
				}
			}
		}
	}
}
