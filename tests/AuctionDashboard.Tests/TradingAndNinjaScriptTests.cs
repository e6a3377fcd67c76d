/*
 * These xUnit tests drive a ChartHost, which is a chart with the dashboard on it and a market
 * replay. The first group covers one-click chart trading: the disclaimer, the settings form that
 * saves modifier keys, and modified clicks in the inside auction's columns that become orders. The
 * second group covers user subclasses of AdIndicator and AdStrategy: start-up, termination, data,
 * events and the threads those events arrive on. UI work runs through host.OnUi, and state that
 * changes later is awaited with Until. Some state persists across tests, namely the
 * OneClickChartTrading app data file, the static IsDisclaimerRead flag and the gesture modifiers,
 * so tests delete or reset it first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Com.AuctionDashboard;
using Com.AuctionDashboard.NinjaScript;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;
using MG = Com.AuctionDashboard.UI.Forms.AdShortcutKeys.MouseGestures;
using static AuctionDashboard.Tests.ChartHost;

namespace AuctionDashboard.Tests
{
	/// <summary>Jobs 27 (one-click chart trading) and 28/29 (NinjaScripts on the AD: AdIndicator, AdStrategy, their events).</summary>
	public class TradingAndNinjaScriptTests
	{
		#region One-click chart trading
		[Fact]
		public void TheDisclaimersEnableButtonRecordsItReadAndSwitchesOneClickTradingOn()
		{
			// Without the persisted file the disclaimer counts as unread, so running the switch
			// opens the disclaimer form instead of toggling.
			File.Delete(AppDataFile("OneClickChartTrading"));
			using (var host = new ChartHost())
			{
				// Passing false leaves Chart Trader on and the switch usable, but the user toggle
				// off.
				AdAction action = occtReady(host, false);
				Form disclaimer = runForForm<AdOneClickChartTradingDisclaimerForm>(host, action);
				host.Press(disclaimer, "enableButton");

				Assert.True(AdOneClickChartTrading.IsDisclaimerRead);
				Assert.Contains("Disclaimer_Read", File.ReadAllText(AppDataFile("OneClickChartTrading")));
				Assert.True(host.Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled);
				Assert.True(disclaimer.IsDisposed);
				// This is polled rather than asserted, because the dashboard's trading state is
				// only checked to follow the property eventually.
				Until(() => host.Ad.AdOneClickChartTrading.Enabled, "one-click trading is on");
			}
		}

		[Fact]
		public void CancellingTheDisclaimerLeavesTradingOffAndOnceReadTheSwitchTogglesWithoutIt()
		{
			File.Delete(AppDataFile("OneClickChartTrading"));
			using (var host = new ChartHost())
			{
				AdAction action = occtReady(host, false);
				host.Press(runForForm<AdOneClickChartTradingDisclaimerForm>(host, action), "cancelButton");
				Assert.False(AdOneClickChartTrading.IsDisclaimerRead);
				Assert.False(host.Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled);

				// Setting the static flag stands in for a read disclaimer. Each run of the action
				// then flips the user switch: the first run turns it on, the second turns it off,
				// and no disclaimer form opens.
				AdOneClickChartTrading.IsDisclaimerRead = true;
				host.OnUi(() => action.Run());
				Assert.True(host.Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled);
				host.OnUi(() => action.Run());
				Assert.False(host.Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled);
				Assert.Empty(host.OnUi(() => Application.OpenForms.OfType<AdOneClickChartTradingDisclaimerForm>().ToList()));
			}
			// The file is removed again so the next test also starts with the disclaimer unread.
			File.Delete(AppDataFile("OneClickChartTrading"));
		}

		[Fact]
		public void TheSettingsFormSavesTheOrderModifierKeys()
		{
			// Modifiers are persisted (see the assertion on ReadPersistedDictionaryValue), so they
			// are reset before the test and again in finally to keep other tests on the defaults.
			resetOcctModifiers();
			try
			{
				using (var host = new ChartHost())
				{
					Form form = runForForm<AdOneClickChartTradingSettingsForm>(host, host.Ad.AdActions.GetAction(typeof(AdActions.OneClickChartTrading_Settings)));
					// The default limit-order modifiers are Alt only, in Control, Shift, Alt
					// order. This matches the Alt-click that places a buy limit below.
					Assert.Equal(new[] { false, false, true }, host.OnUi(() => checks(form, "limit").Select(c => c.Checked).ToArray()));
					setChecks(host, form, "limit", true, false, true);
					host.Press(form, "okButton");

					Assert.True(form.IsDisposed);
					// With Control and Alt checked, the keys become Keys.Control | Keys.Alt. The
					// persisted value is that flag combination's integer written as a decimal
					// string.
					Assert.Equal(Keys.Control | Keys.Alt, MG.GetModifiers(MG.MouseGesture.OcctLimitOrder).Keys);
					int errorCode;
					Assert.Equal(((int)(Keys.Control | Keys.Alt)).ToString(), AdPlatformHub.ReadPersistedDictionaryValue("MouseGestures", "MouseGestureModifiersManager.OcctLimitOrderKeys", out errorCode));
				}
			}
			finally
			{
				resetOcctModifiers();
			}
		}

		[Fact]
		public void TheSettingsFormRefusesNoModifiersAndModifiersThatConflict()
		{
			resetOcctModifiers();
			using (var host = new ChartHost())
			{
				Form form = runForForm<AdOneClickChartTradingSettingsForm>(host, host.Ad.AdActions.GetAction(typeof(AdActions.OneClickChartTrading_Settings)));
				// With no boxes checked, OK is refused with the no-modifiers message.
				setChecks(host, form, "stopLimit", false, false, false);
				Assert.Equal(AdResources.OneClickChartTradingSettingsForm_Invalid_NoModifiers, clickForMessageBox(host, form, "okButton"));
				// Shift+Alt is the stop order's default (the Shift|Alt click below places a stop),
				// so giving it to the stop-limit order is refused as a conflict.
				setChecks(host, form, "stopLimit", false, true, true);
				Assert.Equal(AdResources.OneClickChartTradingSettingsForm_Invalid_Conflict, clickForMessageBox(host, form, "okButton"));

				Assert.False(form.IsDisposed);
				// After both refusals the form stays open and the stop-limit order keeps its
				// default Control|Shift|Alt. The form is closed by hand for that reason.
				Assert.Equal(Keys.Control | Keys.Shift | Keys.Alt, MG.GetModifiers(MG.MouseGesture.OcctStopLimitOrder).Keys);
				host.OnUi(() => form.Close());
			}
		}

		[Fact]
		public void AnAltClickInTheInsideAuctionsBuyColumnPlacesABuyLimitWithTheSelectedAccount()
		{
			resetOcctModifiers();
			using (var host = new ChartHost())
			{
				occtReady(host, true);
				Point buy = iaPoint(host, 100.0, true);
				chartClick(host, buy, Keys.Alt);
				// rightClick returns false when the context menu did not stay open, which shows
				// that the trading click took it over.
				Assert.False(rightClick(host, buy), "one-click trading takes over the chart's context menu");
				// Orders are compared as the strings Account.Orders gives, such as side, type,
				// quantity and price.
				Assert.Equal(new[] { "Buy Limit 1 @ 100" }, orders(host));
			}
		}

		[Fact]
		public void TheOtherModifiersAndTheSellColumnPlaceStopAndStopLimitOrders()
		{
			resetOcctModifiers();
			using (var host = new ChartHost())
			{
				occtReady(host, true);
				Point sell = iaPoint(host, 100.0, false);
				// In the sell column, Shift+Alt gives a stop, and Control+Shift+Alt gives a stop
				// limit. Each click is followed by a right click to check that the menu was taken.
				chartClick(host, sell, Keys.Shift | Keys.Alt);
				Assert.False(rightClick(host, sell));
				chartClick(host, sell, Keys.Control | Keys.Shift | Keys.Alt);
				Assert.False(rightClick(host, sell));
				Assert.Equal(new[] { "Sell Stop 1 @ 100", "Sell Stop Limit 1 @ 100" }, orders(host));
			}
		}

		[Fact]
		public void AClickIsNotTakenWhenTradingIsOffWithoutTheModifiersOrOutsideTheColumns()
		{
			resetOcctModifiers();
			using (var host = new ChartHost())
			{
				occtReady(host, true);
				Point buy = iaPoint(host, 100.0, true);
				chartClick(host, buy, Keys.None);
				Assert.True(rightClick(host, buy), "a plain click leaves the chart's context menu to the chart");
				// The x is one pixel inside the inside auction's left edge, on the same row as the
				// buy column point, with Alt held.
				chartClick(host, new Point((int)host.Ad.AdAuctionVisualizer.AdIa.Bounds.Left + 1, buy.Y), Keys.Alt);
				Assert.True(rightClick(host, buy), "a click in the inside auction left of its buy column is not an order");

				// Turning the user switch off must reach the dashboard before the next click is
				// tried, hence the wait.
				host.Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled = false;
				Until(() => !host.Ad.AdOneClickChartTrading.Enabled, "one-click trading is off");
				chartClick(host, buy, Keys.Alt);
				Assert.True(rightClick(host, buy), "switched off by the user");

				// With Chart Trader off, trading is disabled and the status message names Chart
				// Trader as the cause. No click in this test produced an order.
				host.OnUi(() => host.Chart.ChartControl.ChartTraderEnabled = false);
				Assert.False(host.Ad.AdOneClickChartTrading.IsOneClickChartTradingEnabled);
				Assert.Equal(AdResources.OneClickChartTrading_EnabledStatus_ChartTraderNotEnabled, host.Ad.AdOneClickChartTrading.GetOneClickChartTradingStatusMessage());
				Assert.Empty(orders(host));
			}
		}

		/// <summary>
		/// Restores the default modifiers of the limit, stop and stop-limit gestures.
		/// </summary>
		static void resetOcctModifiers()
		{
			foreach (var gesture in new[] { MG.MouseGesture.OcctLimitOrder, MG.MouseGesture.OcctStopOrder, MG.MouseGesture.OcctStopLimitOrder })
			{
				MG.ResetDefaultModifiers(gesture);
			}
		}

		/// <summary>Chart Trader on, real time reached; returns the toolbar's switch once it can be used.</summary>
		static AdAction occtReady(ChartHost host, bool userEnabled)
		{
			// Chart Trader has to be on before the switch action becomes enabled, so the action is
			// awaited rather than used at once. With userEnabled, the test also waits for the
			// dashboard's trading to turn on.
			host.OnUi(() => host.Chart.ChartControl.ChartTraderEnabled = true);
			AdAction action = host.Ad.AdActions.GetAction(typeof(AdActions.OneClickChartTrading_IsUserOneClickChartTradingEnabled));
			Until(() => action.Enabled, "the one-click trading switch is enabled");
			if (userEnabled)
			{
				host.Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled = true;
				Until(() => host.Ad.AdOneClickChartTrading.Enabled, "one-click trading is on");
			}
			return action;
		}

		/// <summary>A point in the inside auction's buy or sell column at the price.</summary>
		static Point iaPoint(ChartHost host, double price, bool buy)
		{
			AdIa ia = host.Ad.AdAuctionVisualizer.AdIa;
			// The row comes from the chart's price-to-pixel mapping on the UI thread. The scan
			// then runs x from 0 across the panel width and returns the first pixel the inside
			// auction accepts as a buy or sell click, which is the column's leftmost pixel on that
			// row. If no pixel matches, it throws.
			int y = host.OnUi(() => host.Chart.ChartControl.GetYByValue(host.Replay.Bars, price));
			for (int x = 0; x < host.Chart.ChartControl.ChartPanel.Width; x++)
			{
				var point = new Point(x, y);
				if (buy ? ia.IsBuyClick(point) : ia.IsSellClick(point))
				{
					return point;
				}
			}
			throw new InvalidOperationException("no inside auction column at " + price);
		}

		/// <summary>A left click on the chart panel with the modifier keys held.</summary>
		static void chartClick(ChartHost host, Point point, Keys modifiers)
		{
			// OnMouseClick is protected on Control, so it is invoked by reflection with a single
			// left click. WithModifiers holds the keys for the duration of the call so the handler
			// sees them.
			host.WithModifiers(modifiers, () => typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(host.Chart.ChartControl.ChartPanel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) }));
		}

		/// <summary>What the right click the program sends with user32 does: the chart's context menu opens at the mouse. Returns whether it stayed open.</summary>
		static bool rightClick(ChartHost host, Point point)
		{
			return host.OnUi(() =>
			{
				// The cursor is moved to the point's screen position and the menu is shown there.
				// Visible is read right after Show, so false means something hid the menu during
				// the show; the menu is closed either way.
				ContextMenuStrip menu = host.Chart.ChartControl.ContextMenuStrip;
				Cursor.Position = host.Chart.ChartControl.ChartPanel.PointToScreen(point);
				menu.Show(host.Chart.ChartControl.ChartPanel, point);
				bool open = menu.Visible;
				menu.Close();
				return open;
			});
		}

		static string[] orders(ChartHost host)
		{
			// The account combo box is found by name among all descendants, and the selected
			// account's orders are listed as strings.
			return host.OnUi(() => ((Account)((ComboBox)host.Chart.ChartControl.Controls.Find("cboAccount", true)[0]).SelectedItem).Orders.Select(o => o.ToString()).ToArray());
		}
		#endregion One-click chart trading

		#region NinjaScript
		/// <summary>
		/// The counters are written by the overrides. LiftLowers and EventThreads share one lock on
		/// LiftLowers, because the handler runs on whichever thread the event policy selects.
		/// </summary>
		class UserIndicator : AdIndicator
		{
			internal int StartUps, Terminations, RealTimeBarUpdates;
			internal readonly List<AdAskBidLiftLowerEventArgs> LiftLowers = new List<AdAskBidLiftLowerEventArgs>();
			internal readonly List<Thread> EventThreads = new List<Thread>();
			internal bool IsAlive { get { return AdIsAlive; } }
			internal NinjaTrader.Indicator.AuctionDashboard Found { get { return AdIndicatorInstance; } }
			internal long BarVolume(int barIndex) { return AdGetBar(barIndex).Volume(false); }

			/// <summary>
			/// With CalculateOnBarClose false, bar updates come per tick in real time rather than
			/// once at bar close.
			/// </summary>
			protected override void AdInitialize() { CalculateOnBarClose = false; }
			protected override void AdOnStartUp()
			{
				StartUps++;
				// The subscription is made at start-up, when AdInsideAuction is available. Each
				// event records both its arguments and the thread it ran on under the same lock.
				AdInsideAuction.AskBidLiftLower += (sender, e) => { lock (LiftLowers) { LiftLowers.Add(e); EventThreads.Add(Thread.CurrentThread); } };
			}
			protected override void AdOnBarUpdate() { if (!Historical) RealTimeBarUpdates++; }
			protected override void AdOnTermination() { Terminations++; }
		}

		class UserStrategy : AdStrategy
		{
			internal int StartUps, Terminations;
			/// <summary>
			/// The value stays -1 until a real-time bar update has run.
			/// </summary>
			internal long LastBarVolume = -1;
			internal NinjaTrader.Indicator.AuctionDashboard Ad { get { return AdIndicatorInstance; } }

			protected override void AdInitialize() { CalculateOnBarClose = false; }
			protected override void AdOnStartUp() { StartUps++; }
			protected override void AdOnBarUpdate()
			{
				// The market data pump is flushed first, so the dashboard's bar reflects pending
				// market data before its volume is read.
				Ad.AdMarketData.AdMarketDataPump.Flush(10000);
				if (!Historical) LastBarVolume = AdGetBar(CurrentBar).Volume(false);
			}
			protected override void AdOnTermination() { Terminations++; }
		}

		[Fact]
		public void AUserIndicatorDerivedFromAdIndicatorFindsTheDashboardOnTheChartAndGetsItsDataAndEvents()
		{
			using (var host = new ChartHost())
			{
				var user = new UserIndicator();
				host.Replay.Add(user);
				Assert.Same(host.Ad, user.Found);
				Assert.Equal(1, user.StartUps);
				Assert.True(user.IsAlive);

				// Playing Tuesday's events for hour 11 gives three real-time bar updates, and the
				// last bar's volume is 6.
				host.Play(ChartHost.Events(ChartHost.Tuesday, 11));
				Assert.Equal(3, user.RealTimeBarUpdates);
				Assert.Equal(6, user.BarVolume(user.CurrentBar));
				// The event may arrive on another thread, so the test polls for an ask (not bid)
				// lifted at 100.5 and then checks for a bid event at 100.0.
				Until(() => { lock (user.LiftLowers) return user.LiftLowers.Any(e => e.Price == 100.5 && !e.WasBid && e.Lifted); }, "the ask lifted to 100.5 is published");
				lock (user.LiftLowers) Assert.Contains(user.LiftLowers, e => e.Price == 100.0 && e.WasBid);
			}
		}

		[Fact]
		public void RemovingTheDashboardEndsItsUserIndicatorsOnce()
		{
			using (var host = new ChartHost())
			{
				var user = new UserIndicator();
				host.Replay.Add(user);
				// Removing the dashboard terminates its user indicator once and marks it not
				// alive. Removing the indicator afterwards does not terminate it a second time.
				host.Replay.Remove(host.Ad);
				Assert.Equal(1, user.Terminations);
				Assert.False(user.IsAlive);
				host.Replay.Remove(user);
				Assert.Equal(1, user.Terminations);
			}
		}

		[Fact]
		public void AUserIndicatorWithoutADashboardOnTheChartDoesNotStartAndSaysSo()
		{
			using (var host = new ChartHost())
			{
				host.Replay.Remove(host.Ad);
				// The current log length is remembered so that the final check reads only text
				// logged after this point.
				int logged = MarkersAlertsViewsTests.Log().Length;
				var user = new UserIndicator();
				host.Replay.Add(user);
				Assert.Equal(0, user.StartUps);
				Assert.Null(user.Found);
				Form box = null;
				// The error box is found by its caption, and its text is read from the private
				// msgbox_text field.
				Until(() => (box = host.OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == AdResources.AdIndicator_Exception_DialogCaption))) != null, "an error message box");
				Assert.Contains("No AuctionDashboard instance found.", (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
				host.OnUi(() => box.Close());
				// Playing events and removing the indicator that never started must add nothing
				// about its methods to the log.
				host.Replay.Play(ChartHost.Events(ChartHost.Tuesday, 11));
				host.Replay.Remove(user);
				Assert.DoesNotContain("method for UserIndicator", MarkersAlertsViewsTests.Log().Substring(logged));
			}
		}

		[Fact]
		public void NinjaScriptEventsComeOnTheMainThreadADedicatedThreadOrThePumpThread()
		{
			using (var host = new ChartHost())
			{
				var user = new UserIndicator();
				host.Replay.Add(user);
				Thread uiThread = host.OnUi(() => Thread.CurrentThread);
				Thread pumpThread = null;
				// The pump thread is captured by running a delegate on the pump itself.
				host.Ad.AdMarketData.AdMarketDataPump.BeginInvoke(() => pumpThread = Thread.CurrentThread);
				var threads = new List<Thread>();
				// Policies 0, 1 and 2 are tried in turn. Each round clears the recorded threads,
				// plays a different hour (11 + policy) so new events fire, and waits for at least
				// four events. Single fails if those events arrived on more than one thread.
				foreach (int policy in new[] { 0, 1, 2 })
				{
					host.Ad.AdNinjaScriptInterface.SetEventThreadPolicy(policy, false);
					lock (user.LiftLowers) user.EventThreads.Clear();
					host.Play(ChartHost.Events(ChartHost.Tuesday, 11 + policy));
					Until(() => { lock (user.LiftLowers) return user.EventThreads.Count >= 4; }, "events with policy " + policy);
					lock (user.LiftLowers) threads.Add(user.EventThreads.Distinct().Single());
				}
				// Policy 0 delivers on the UI thread, policy 1 on a thread whose name starts with
				// AdNinjaScriptInterface[, and policy 2 on the pump thread.
				Assert.Same(uiThread, threads[0]);
				Assert.StartsWith("AdNinjaScriptInterface[", threads[1].Name);
				Assert.Same(pumpThread, threads[2]);
			}
		}

		[Fact]
		public void AStrategyDerivedFromAdStrategyCreatesItsOwnDashboardAndGetsItsData()
		{
			var shown = new ManualResetEventSlim();
			NinjaTrader.Gui.ControlCenter controlCenter = null;
			// A strategy without a chart needs a running ControlCenter. It gets its own STA thread
			// with a message loop, and the test waits up to 30000 ms for it to be shown.
			var uiThread = new Thread(() =>
			{
				controlCenter = new NinjaTrader.Gui.ControlCenter();
				controlCenter.Shown += (s, e) => shown.Set();
				Application.Run(controlCenter);
			});
			uiThread.SetApartmentState(ApartmentState.STA);
			uiThread.Start();
			Assert.True(shown.Wait(30000));
			try
			{
				var strategy = new UserStrategy();
				using (var replay = new MarketReplay(AdChartHost.Program.CreateBars()))
				{
					// Monday's and Tuesday's events for hour 10 are loaded as history up to
					// Tuesday. The events returned are the ones played later as real time.
					List<EventArgs> realTime = replay.LoadHistorical(ChartHost.Events(ChartHost.Monday, 10).Concat(ChartHost.Events(ChartHost.Tuesday, 10)), ChartHost.Tuesday);
					replay.Add(strategy);
					Assert.Equal(1, strategy.StartUps);
					// The strategy's only indicator is the dashboard it created for itself, and
					// that dashboard runs headless.
					Assert.Same(strategy.Ad, strategy.Indicators.Single());
					Assert.True(strategy.Ad.AdIsHeadlessInstance);

					replay.Play(realTime);
					Assert.Equal(6, strategy.LastBarVolume);
				}
				// Termination is counted once, after the replay is disposed.
				Assert.Equal(1, strategy.Terminations);
			}
			finally
			{
				// The control center is closed on its own thread through Invoke, and the test then
				// waits for that thread to end.
				controlCenter.Invoke((MethodInvoker)(() => controlCenter.Close()));
				uiThread.Join(10000);
			}
		}

		[Fact]
		public void AStrategyDerivedFromAdStrategyOnAChartStartsItsDashboardOnTheChartsUiThreadAndTheChartDrawsIt()
		{
			using (var host = new ChartHost())
			{
				// The chart's own dashboard is removed so the strategy has to create one on the
				// chart.
				host.Replay.Remove(host.Ad);
				var strategy = new UserStrategy();
				host.Replay.Add(strategy);
				Assert.Same(host.OnUi(() => Thread.CurrentThread), strategy.Ad.AdMainThread);
				Assert.Equal(1000, strategy.Ad.ZOrder); // put above the bars, as the chart's own dashboard puts itself

				host.Replay.Play(ChartHost.Events(ChartHost.Tuesday, 11));
				Assert.Equal(6, strategy.LastBarVolume);
				// Refreshing forces a paint. Non-empty visualizer bounds afterwards show that the
				// chart plotted the strategy's dashboard.
				host.OnUi(() => host.Chart.ChartControl.ChartPanel.Refresh());
				Assert.False(host.OnUi(() => strategy.Ad.AdAuctionVisualizer.Bounds.IsEmpty), "the chart plots the dashboard");
			}
		}
		#endregion NinjaScript

		#region Helpers
		/// <summary>
		/// Runs the action on the UI thread and returns the form of type T that it opens.
		/// </summary>
		static T runForForm<T>(ChartHost host, AdAction action) where T : Form
		{
			host.OnUi(() => action.Run());
			return host.OpenForm<T>();
		}

		static CheckBox[] checks(Form form, string order)
		{
			// The boxes are named order plus key and are returned in Control, Shift, Alt order.
			// setChecks depends on this indexing.
			return new[] { "Control", "Shift", "Alt" }.Select(key => (CheckBox)form.Controls.Find(order + key, true)[0]).ToArray();
		}

		static void setChecks(ChartHost host, Form form, string order, bool control, bool shift, bool alt)
		{
			host.OnUi(() =>
			{
				CheckBox[] boxes = checks(form, order);
				boxes[0].Checked = control;
				boxes[1].Checked = shift;
				boxes[2].Checked = alt;
			});
		}

		/// <summary>Clicks the button, which shows a message box (modal); returns its text and closes it.</summary>
		static string clickForMessageBox(ChartHost host, Form form, string button)
		{
			// BeginInvoke is used instead of OnUi because PerformClick does not return while the
			// modal message box is open. The box is then found by its type name, its text is read
			// from a private field, and the test waits until the box has actually closed.
			host.Chart.BeginInvoke((MethodInvoker)(() => ((Button)form.Controls.Find(button, true)[0]).PerformClick()));
			Form box = null;
			Until(() => (box = host.OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null, "a message box shows");
			string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
			host.OnUi(() => box.Close());
			Until(() => host.OnUi(() => !Application.OpenForms.Cast<Form>().Contains(box)), "the message box closes");
			return text;
		}
		#endregion Helpers
	}
}
