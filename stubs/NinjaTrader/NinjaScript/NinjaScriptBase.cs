// Stand-in for NinjaTrader 7 (the host is not available here): what indicators and strategies share, and the host's calls
// into their life cycle (Initialize, OnStartUp, OnBarUpdate per historical bar, OnLifeTimeStatus when real time begins,
// OnMarketData/OnMarketDepth/OnBarUpdate per real-time event, OnTermination). Child indicators (Indicators) are served first.
// An exception in a NinjaScript method is written to the log and the NinjaScript gets no more data, as in NinjaTrader.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;

namespace NinjaTrader.NinjaScript
{
	public abstract class NinjaScriptBase
	{
		static int mailCount;
		readonly IndicatorCollection indicators = new IndicatorCollection();
		readonly Dictionary<string, DateTime> alertTimes = new Dictionary<string, DateTime>();
		Bars bars;
		Bars[] barsArray = new Bars[0];
		long lastUpdateSeq = -1;
		bool initialized;
		bool started;
		bool terminated;
		bool faulted;

		protected NinjaScriptBase()
		{
			CalculateOnBarClose = true;
			Historical = true;
			Close = new DataSeries(this, barIndex => Bars.GetClose(barIndex));
		}

		/// <summary>true: OnBarUpdate once per closed bar in real time; false: on every tick.</summary>
		public bool CalculateOnBarClose { get; set; }

		public Bars Bars
		{
			get { return bars; }
			internal set
			{
				bars = value;
				barsArray = new Bars[] { value };
			}
		}

		public Bars[] BarsArray
		{
			get { return barsArray; }
		}

		/// <summary>Index of the bar OnBarUpdate is called for.</summary>
		public int CurrentBar { get; private set; }
		public bool Historical { get; private set; }
		public LifeTimeStatus LifeTime { get; private set; }
		public ChartControl ChartControl { get; internal set; }
		public IndicatorCollection Indicators
		{
			get { return indicators; }
		}

		public Instrument Instrument
		{
			get { return Bars == null ? null : Bars.Instrument; }
		}

		public double TickSize
		{
			get { return Instrument.MasterInstrument.TickSize; }
		}

		public DataSeries Close { get; private set; }

		/// <summary>The series the NinjaScript is calculated on: the close of its bars.</summary>
		public IDataSeries Input
		{
			get { return Close; }
		}

		protected virtual void Initialize() { }
		protected virtual void OnStartUp() { }
		protected virtual void OnBarUpdate() { }
		protected virtual void OnMarketData(MarketDataEventArgs e) { }
		protected virtual void OnMarketDepth(MarketDepthEventArgs e) { }
		protected virtual void OnLifeTimeStatus() { }
		protected virtual void OnTermination() { }

		/// <summary>Output window.</summary>
		public void Print(string message)
		{
			Console.Out.WriteLine(message);
		}

		public void Log(string message, LogLevel logLevel)
		{
			LogEventArgs.ProcessEventArgs(new LogEventArgs(message, logLevel));
		}

		/// <summary>Reports an alert in the log and plays its sound; an alert with the same id is ignored for rearmSeconds.</summary>
		public void Alert(string id, Priority priority, string message, string soundLocation, int rearmSeconds, Color backColor, Color foreColor)
		{
			lock (alertTimes)
			{
				DateTime lastTime;
				if (alertTimes.TryGetValue(id, out lastTime) && DateTime.Now < lastTime.AddSeconds(rearmSeconds))
				{
					return;
				}
				alertTimes[id] = DateTime.Now;
			}
			Log("Alert (" + priority + ") " + Instrument + ": " + message, LogLevel.Warning);
			if (!string.IsNullOrEmpty(soundLocation))
			{
				PlaySound(soundLocation);
			}
		}

		/// <summary>Plays a .wav file; a name without folder is taken from the installation's sounds folder.</summary>
		public void PlaySound(string fileName)
		{
			string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(Path.Combine(Cbi.Core.InstallDir, "sounds"), fileName);
			if (!File.Exists(path))
			{
				Log("Sound file '" + path + "' not found.", LogLevel.Error);
				return;
			}
			try
			{
				new SoundPlayer(path).Play();
			}
			catch (Exception e)
			{
				Log("Unable to play sound file '" + path + "': " + e.Message, LogLevel.Error);
			}
		}

		/// <summary>No mail server here: the message is written as a file into the folder "mail" of Core.UserDataDir.</summary>
		public void SendMail(string from, string to, string subject, string text)
		{
			string dir = Path.Combine(Cbi.Core.UserDataDir, "mail");
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref mailCount) + ".eml");
			File.WriteAllText(file, "From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\nDate: "
				+ DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture) + "\r\n\r\n" + text + "\r\n");
			Log("E-mail to " + to + " written to " + file, LogLevel.Information);
		}

		#region Host
		internal void HostInitialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			call("Initialize", Initialize);
		}

		internal void HostStartUp()
		{
			if (started || terminated)
			{
				return;
			}
			started = true;
			foreach (IndicatorBase child in children())
			{
				child.HostStartUp();
			}
			call("OnStartUp", OnStartUp);
		}

		/// <summary>Runs OnBarUpdate for the round Bars.BeginUpdate started, once per round.</summary>
		internal void HostBarUpdate()
		{
			if (!started || terminated || Bars == null || lastUpdateSeq == Bars.UpdateSeq)
			{
				return;
			}
			lastUpdateSeq = Bars.UpdateSeq;
			foreach (IndicatorBase child in children())
			{
				child.HostBarUpdate();
			}

			int barIndex = Bars.UpdateBar;
			if (!Historical && CalculateOnBarClose)
			{
				if (!Bars.UpdateIsNewBar || barIndex == 0)
				{
					return;
				}
				barIndex--;
			}
			CurrentBar = barIndex;
			call("OnBarUpdate", OnBarUpdate);
		}

		internal void HostMarketData(MarketDataEventArgs e)
		{
			if (!started || terminated)
			{
				return;
			}
			foreach (IndicatorBase child in children())
			{
				child.HostMarketData(e);
			}
			call("OnMarketData", () => OnMarketData(e));
		}

		internal void HostMarketDepth(MarketDepthEventArgs e)
		{
			if (!started || terminated)
			{
				return;
			}
			foreach (IndicatorBase child in children())
			{
				child.HostMarketDepth(e);
			}
			call("OnMarketDepth", () => OnMarketDepth(e));
		}

		/// <summary>The historical bars are done: real time begins.</summary>
		internal void HostRealTime()
		{
			if (!started || terminated || !Historical)
			{
				return;
			}
			foreach (IndicatorBase child in children())
			{
				child.HostRealTime();
			}
			Historical = false;
			if (Bars != null && Bars.Count > 0)
			{
				CurrentBar = Bars.Count - 1;
			}
			changeLifeTime(LifeTimeStatus.RealTime);
		}

		internal void HostTerminate()
		{
			if (!initialized || terminated)
			{
				return;
			}
			terminated = true;
			foreach (IndicatorBase child in children())
			{
				child.HostTerminate();
			}
			faulted = false;
			changeLifeTime(LifeTimeStatus.Removed);
			changeLifeTime(LifeTimeStatus.Terminates);
			call("OnTermination", OnTermination);
			changeLifeTime(LifeTimeStatus.Terminated);
		}

		void changeLifeTime(LifeTimeStatus lifeTime)
		{
			LifeTime = lifeTime;
			call("OnLifeTimeStatus", OnLifeTimeStatus);
		}

		IndicatorBase[] children()
		{
			lock (indicators)
			{
				return indicators.ToArray();
			}
		}

		void call(string method, Action action)
		{
			if (faulted)
			{
				return;
			}
			try
			{
				action();
			}
			catch (Exception e)
			{
				faulted = true;
				Log("Error on calling '" + method + "' method for " + GetType().Name + " on bar " + CurrentBar + ": " + e, LogLevel.Error);
			}
		}
		#endregion Host
	}
}
