using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Com.AuctionDashboard;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.Util;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using Xunit;
using AuctionDashboardIndicator = NinjaTrader.Indicator.AuctionDashboard;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuctionDashboard.Tests
{
	/// <summary>The Auction Dashboard started on the stand-in chart through the host example's own path, on the charts' UI thread.</summary>
	public sealed class ChartHost : IDisposable
	{
		/// <summary>
		/// Monday's events are the default history and Tuesday's the default real time, so tests
		/// that play more should use times from Tuesday 10:00:05 on.
		/// </summary>
		internal static readonly DateTime Monday = new DateTime(2026, 11, 16), Tuesday = new DateTime(2026, 11, 17);
		internal readonly ChartWindow Chart;
		internal readonly MarketReplay Replay;
		internal readonly AuctionDashboardIndicator Ad;
		/// <summary>The program's app-data files (views, shortcut keys, gestures, presets) go to a folder of the test output, emptied per run.</summary>
		static readonly string appData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");
		/// <summary>All charts on one UI thread, as in NinjaTrader (Mono's X11 driver hangs with windows on several threads).</summary>
		static readonly Control ui = startUi();
		/// <summary>
		/// Hosts not yet disposed. Only the last one to be disposed closes forms that tests left
		/// open.
		/// </summary>
		static int open;

		/// <summary>Also a null ALSA sound device: without one, Mono plays the program's SystemSounds on a thread that spins forever.</summary>
		static ChartHost()
		{
			// The folder is emptied once per run, so no test starts from views or presets saved by
			// an earlier run.
			if (Directory.Exists(appData))
			{
				Directory.Delete(appData, true);
			}
			Directory.CreateDirectory(appData);
			// This is set in the static constructor, before any host runs the program, so the
			// app-data path resolves under the test output.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
			File.WriteAllText(Path.Combine(appData, "alsa.conf"), "pcm.!default { type null }\n");
			// ALSA reads this file instead of its default configuration, so the default device is
			// the null one.
			Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.Combine(appData, "alsa.conf"));
		}

		public ChartHost() : this(Events(Monday, 10), Events(Tuesday, 10)) { }

		internal ChartHost(List<EventArgs> historical, List<EventArgs> realTime)
		{
			// The test thread waits for Shown, so the replay never starts against a chart that has
			// not yet been displayed.
			var shown = new ManualResetEventSlim();
			ChartWindow chart = null;
			// Invoke is synchronous, so chart is set when it returns, and the window belongs to
			// the UI thread.
			ui.Invoke((MethodInvoker)(() =>
			{
				chart = new ChartWindow(AdChartHost.Program.CreateBars());
				chart.Shown += (s, e) => shown.Set();
				chart.Show();
			}));
			Chart = chart;
			// This is counted before the try, so the Dispose in the catch balances it.
			Interlocked.Increment(ref open);
			Replay = new MarketReplay(Chart.ChartControl);
			try
			{
				Assert.True(shown.Wait(30000), "the chart window opens");
				// History and real time go in as one list; Start returns the events still to play.
				List<EventArgs> played = AdChartHost.Program.Start(Replay, historical.Concat(realTime).ToList());
				// Single throws unless exactly one dashboard is on the chart; the catch then
				// closes the chart.
				Ad = Chart.ChartControl.Indicators.OfType<AuctionDashboardIndicator>().Single();
				Play(played);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		static Control startUi()
		{
			var ready = new ManualResetEventSlim();
			Control invoker = null;
			var thread = new Thread(() =>
			{
				invoker = new Control();
				// Reading Handle creates it on this thread; Invoke needs a created handle to
				// marshal to this thread.
				IntPtr handle = invoker.Handle;
				ready.Set();
				// The message loop has no form and runs for the rest of the process; IsBackground
				// keeps it from holding the test process open.
				Application.Run();
			}) { IsBackground = true, Name = "UI" };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// The wait ensures ui is never null.
			ready.Wait();
			return invoker;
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
			// Play returns once the events are handed over; the pump takes them in on its own
			// thread, hence the flush wait of up to 10 s.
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

		/// <summary>Runs the action on the UI thread with the modifier keys held (Mono's X11 keyboard state).</summary>
		internal void WithModifiers(Keys modifiers, Action action)
		{
			OnUi(() =>
			{
				// This uses reflection into Mono's X11 driver. It works only on Mono, where the
				// key state table is indexed by virtual key.
				object keyboard = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				byte[] keyStates = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
				// These are the virtual keys of Control, Shift and Alt, in the order of keys
				// below; 0x80 marks a key as down.
				int[] virtualKeys = { 0x11, 0x10, 0x12 };
				Keys[] keys = { Keys.Control, Keys.Shift, Keys.Alt };
				for (int i = 0; i < 3; i++) keyStates[virtualKeys[i]] = (modifiers & keys[i]) != 0 ? (byte)0x80 : (byte)0;
				try
				{
					action();
				}
				finally
				{
					// The keys are released even if the action throws, so the next test does not
					// start with modifiers held.
					foreach (int virtualKey in virtualKeys) keyStates[virtualKey] = 0;
				}
			});
		}

		/// <summary>Runs the indicator's action on the UI thread, as its menu item does, up to a modal dialog it opens; returns it.</summary>
		internal T Run<T>() where T : AdAction
		{
			T action = (T)OnUi(() => Ad.AdActions.GetAction(typeof(T)));
			// BeginInvoke keeps the test thread free when Run opens a modal dialog.
			Chart.BeginInvoke((MethodInvoker)action.Run);
			// The empty Invoke returns once the queued Run has finished or entered its dialog's
			// message loop.
			OnUi(() => { });
			return action;
		}

		/// <summary>Waits until a form of the type is open; returns it.</summary>
		internal T OpenForm<T>() where T : Form
		{
			T form = null;
			// SingleOrDefault throws if two forms of the type are open.
			Until(() => (form = OnUi(() => Application.OpenForms.OfType<T>().SingleOrDefault())) != null, typeof(T).Name + " opens");
			return form;
		}

		/// <summary>Clicks the form's button.</summary>
		internal void Press(Form form, string button)
		{
			// The search includes nested controls; Single throws if the name is missing or used
			// twice.
			OnUi(() => ((Button)form.Controls.Find(button, true).Single()).PerformClick());
		}

		/// <summary>Waits up to 30 s until the condition holds (set by the pump, a timer or the UI thread).</summary>
		internal static void Until(Func<bool> condition, string what)
		{
			// This polls every 50 ms. The condition is checked once more after 30 s, so a change
			// that lands at the limit still passes.
			for (Stopwatch waited = Stopwatch.StartNew(); !condition() && waited.ElapsedMilliseconds < 30000; )
			{
				Thread.Sleep(50);
			}
			Assert.True(condition(), what);
		}

		internal static string AppDataFile(string name)
		{
			return Path.Combine(DataStorageHelper.GetAppDataFolderPath(true, AdPlatformHub.AdAppDataStorageRootFolder, null), name + ".xml");
		}

		/// <summary>Closes the chart; the last open chart first closes, innermost first, what a failed test left open (dialogs, message boxes).</summary>
		public void Dispose()
		{
			// Only the last host closes leftovers. ChartWindows are skipped, since each host
			// closes its own.
			if (Interlocked.Decrement(ref open) == 0)
			{
				Form left;
				// The last form in OpenForms is the most recently opened, so dialogs close before
				// their owners. The loop stops at 10, so a form that will not close cannot hang
				// Dispose.
				for (int i = 0; i < 10 && (left = (Form)ui.Invoke((Func<Form>)(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is ChartWindow))))) != null; i++)
				{
					ui.Invoke((MethodInvoker)left.Close);
				}
			}
			// The chart is closed even if removing the replay's scripts throws.
			try
			{
				Replay.Dispose();
			}
			finally
			{
				ui.Invoke((MethodInvoker)Chart.Close);
			}
		}
	}
}
