/*
 * Checks the indicator's life cycle on a ChartHost: taking over the chart and handing it back,
 * self-removal of a second instance, the trade-size filter and its Level II follower, settings
 * saved with the chart and then restored or reset, debug flags read from an options file, the
 * waiting-for-data message, back-fill, and static services and cross-chart events shared across
 * hosts. Private state is read by reflection, through CenterMessages and direct field lookups.
 * Saving and reopening are simulated with RoundTrip, and bar volumes are read while holding
 * MarketDataTreeLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Com.AuctionDashboard;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Data;
using Xunit;
using AuctionDashboardIndicator = NinjaTrader.Indicator.AuctionDashboard;
using static AuctionDashboard.Tests.ChartHost;

namespace AuctionDashboard.Tests
{
	/// <summary>Life cycle and host jobs: taking over the chart, market data and its filter, on-chart settings, logging, status messages, back-fill, cross-chart services.</summary>
	public class LifeCycleTests
	{
		/// <summary>
		/// Reads the private centerStatusMessages collection of AdStatusMessages and projects each
		/// entry's private Message field to a string. If either field is renamed, GetField returns
		/// null and the call throws.
		/// </summary>
		static string[] CenterMessages(ChartHost host)
		{
			return host.OnUi(() =>
			{
				object messages = typeof(Com.AuctionDashboard.UI.AdStatusMessages).GetField("centerStatusMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Ad.AdStatusMessages);
				return ((System.Collections.IEnumerable)messages).Cast<object>().Select(m => (string)m.GetType().GetField("Message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m)).ToArray();
			});
		}

		/// <summary>
		/// Serializes to XML text and reads it back, as saving a chart and reopening it would; the
		/// result is a new object, separate from the one passed in.
		/// </summary>
		static AdSettings RoundTrip(AdSettings settings)
		{
			var serializer = new XmlSerializer(typeof(AdSettings));
			var writer = new StringWriter();
			serializer.Serialize(writer, settings);
			return (AdSettings)serializer.Deserialize(new StringReader(writer.ToString()));
		}

		[Fact]
		public void TheIndicatorTakesOverTheChartAndGivesItBackWhenRemoved()
		{
			using (var host = new ChartHost())
			{
				// While the indicator runs, the chart's toolbar is enabled and both sets of grid
				// lines are off.
				Assert.True(host.OnUi(() => host.Chart.ChartControl.ToolBarEnabled && !host.Chart.ChartControl.HorizontalGridLines && !host.Chart.ChartControl.VerticalGridLines));
				Assert.False(host.Ad.AdIsHeadlessInstance);
				// After removal, the grid lines come back, the entry price pen has width 2, and
				// the indicator reports it is no longer alive.
				host.Replay.Remove(host.Ad);
				Assert.True(host.OnUi(() => host.Chart.ChartControl.HorizontalGridLines && host.Chart.ChartControl.VerticalGridLines));
				Assert.Equal(2f, host.OnUi(() => host.Chart.ChartControl.EntryPricePen.Width));
				Assert.False(host.Ad.AdIsAlive);
			}
		}

		[Fact]
		public void ASecondInstanceOnTheSameChartTellsTheUserAndRemovesItselfWhileTheFirstKeepsWorking()
		{
			using (var host = new ChartHost())
			{
				var second = new AuctionDashboardIndicator();
				// Adding a second indicator to the same chart should make that second one remove
				// itself and show a message.
				host.Replay.Add(second);
				Until(() => host.OnUi(() => !host.Chart.ChartControl.Indicators.Contains(second)), "the second instance removes itself");
				Until(() => host.OnUi(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == AdResources.AuctionDashboard_RemovingMultipleInstances_Caption)), "the user is told");
				// The message window is closed here so it does not stay open into later tests.
				host.OnUi(() => Application.OpenForms.Cast<Form>().Where(f => f.Text == AdResources.AuctionDashboard_RemovingMultipleInstances_Caption).ToList().ForEach(f => f.Close()));
				Assert.False(second.AdIsAlive);
				Assert.True(host.Ad.AdIsInitialized);
				// Playing data afterwards shows the first instance is still counting trades into
				// its last bar.
				host.Play(ChartHost.Events(ChartHost.Tuesday, 11));
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					Assert.Equal(2, host.Ad.AdMarketData.SessionData.LastBarOfSession.Volume(TickType.Down));
				}
			}
		}

		[Fact]
		public void TheFilterButtonTurnsTheFilterOnRepaintsTheChartAndOnlyTradesOfTheFilterSizeCountAsFilteredVolume()
		{
			using (var host = new ChartHost())
			{
				// Gets the verbose filter action; its text shows the filter size, so 3 must appear
				// after the size is set.
				AdAction filter = host.OnUi(() => host.Ad.AdActions.GetAction(typeof(AdActions.Filter_OnOffVerbose)));
				host.OnUi(() => host.Ad.AdProps.Filter.FilterSize = 3);
				Assert.Contains("3", host.OnUi(() => filter.Text));
				int paints = 0;
				System.Threading.Thread.Sleep(1000);	// the host's own repaint after the played data (ChartControl.RefreshSeconds) is done
				// Update flushes any pending paint before the counter is attached, so only
				// repaints caused by the filter are counted.
				host.OnUi(() => { host.Chart.ChartControl.ChartPanel.Update(); host.Chart.ChartControl.ChartPanel.Paint += (s, e) => paints++; });
				host.OnUi(() => filter.Run());
				Assert.True(host.Ad.AdProps.Filter.FilterOn);
				Until(() => host.OnUi(() => filter.Checked), "the filter button shows the filter on");
				Until(() => host.OnUi(() => paints) > 0, "the chart repaints by itself, with no new data");
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					BarData bar = host.Ad.AdMarketData.SessionData.LastBarOfSession;
					// Unfiltered total volume is 3 + 2 + 1 = 6, and filtered volume counts only
					// the trade of the filter size, 3.
					Assert.Equal(3 + 2 + 1, bar.Volume(TickType.Total, false));
					Assert.Equal(3, bar.Volume(TickType.Total, true));
				}
			}
		}

		[Fact]
		public void TheLevelIIFilterFollowsTheMainFilterOnAndOff()
		{
			using (var host = new ChartHost())
			{
				// The follow setting is on by default, so each run of the main filter action turns
				// the Level II filter with it.
				Assert.True(host.Ad.AdProps.Filter.LiiFilterOnOffFollowsMain);
				host.Run<AdActions.Filter_OnOff>();
				Until(() => host.Ad.AdProps.Filter.LiiFilterOn, "the Level II filter is on");
				host.Run<AdActions.Filter_OnOff>();
				Until(() => !host.Ad.AdProps.Filter.LiiFilterOn, "the Level II filter is off");
			}
		}

		[Fact]
		public void OnChartSettingsSavedWithTheChartComeBackWithTheIndicator()
		{
			// Prior-session data of three Monday bursts, at 0, 6 and 11 minutes apart, plus
			// Tuesday's session.
			using (var host = new ChartHost(Events(Monday, 10).Concat(Events(Monday.AddMinutes(6), 10)).Concat(Events(Monday.AddMinutes(11), 10)).ToList(), Events(Tuesday, 10)))
			{
				host.OnUi(() =>
				{
					host.Ad.AdProps.Filter.FilterSize = 7;
					host.Ad.AdProps.Filter.FilterOn = true;
					// A free-form key and value that must survive the save and reload as well.
					host.Ad.AdProps.AddSerialized("LifeCycleTests.Blob", "100.25");
				});
				var ad = new AuctionDashboardIndicator();
				// The new indicator gets a reloaded copy of the first one's settings, as a
				// reopened chart would.
				ad.SerSettings = RoundTrip(host.Ad.SerSettings);
				// a composite of bars 1 to 2 saved by an older version (as bar numbers) comes back as bars 1 to 2
				var composites = new StringWriter();
				new XmlSerializer(typeof(SerializableDictionary<int, int>)).Serialize(composites, new SerializableDictionary<int, int> { { 1, 2 } });
				((Dictionary<string, string>)typeof(AdSettings).GetField("serialized", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ad.SerSettings))["AdComposites.Composites"] = composites.ToString();
				// The first indicator is removed before the new one is added; otherwise the new
				// one would be the second instance and remove itself.
				host.Replay.Remove(host.Ad);
				host.Replay.Add(ad);
				Assert.True(ad.AdIsInitialized);
				Assert.Equal(7, ad.AdProps.Filter.FilterSize);
				Assert.True(ad.AdProps.Filter.FilterOn);
				// The restored filter size must also reach the market data session, not only the
				// settings.
				Assert.Equal(7, ad.AdMarketData.SessionData.FilterSize);
				string prices;
				Assert.True(ad.AdProps.TryGetSerialized("LifeCycleTests.Blob", out prices));
				Assert.Equal("100.25", prices);
				var restored = (System.Collections.IDictionary)typeof(AdComposites).GetField("userComposites", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ad.AdComposites);
				// The composite is restored after start-up, so the count is polled; key 1 shows
				// bar number 1 was kept.
				Until(() => host.OnUi(() => restored.Count) == 1, "the saved composite comes back");
				Assert.Equal(new[] { 1 }, host.OnUi(() => restored.Keys.Cast<int>().ToArray()));

				// settings saved inside a larger document (a workspace of two charts) leave the rest of it to be read
				var both = new XmlSerializer(typeof(AdSettings[]));
				var writer = new StringWriter();
				both.Serialize(writer, new[] { new AdSettings(), ad.SerSettings });
				// Element 1 reads back correctly only if reading element 0 stopped at its own end.
				Assert.Equal(7, ((AdSettings[])both.Deserialize(new StringReader(writer.ToString())))[1].Filter.FilterSize);
			}
		}

		[Fact]
		public void ResetOnChartSettingsToDefaultsDiscardsTheSavedSettingsAtStartUpAndAStartedIndicatorKeepsItsOwn()
		{
			var saved = new AdSettings();
			saved.Filter.FilterSize = 7;
			var converter = new AdSettingsConverter();
			var ad = new AuctionDashboardIndicator();
			ad.SerSettings = RoundTrip(saved);
			// Converting from "True" marks the settings for reset. The mark converts back to
			// "True", while the saved values, such as size 7, are still held.
			ad.SerSettings = (AdSettings)converter.ConvertFrom("True");
			Assert.Equal("True", converter.ConvertTo(ad.SerSettings, typeof(string)));
			Assert.Equal(7, ad.SerSettings.Filter.FilterSize);
			using (var host = new ChartHost())
			{
				host.Replay.Remove(host.Ad);
				host.Replay.Add(ad);
				Assert.True(ad.AdIsInitialized);
				// At start-up the reset mark discards the saved 7, and the filter size is 100.
				Assert.Equal(100, ad.AdProps.Filter.FilterSize);
				// Handing saved settings to an indicator that has already started leaves its live
				// filter size unchanged.
				ad.SerSettings = RoundTrip(saved);
				Assert.Equal(100, ad.AdProps.Filter.FilterSize);
			}
		}

		[Fact]
		public void DebugFlagsInTheServiceOptionsFileTurnOnDebugLoggingExceptTheOnesTakenOut()
		{
			// The options file is in the user's Personal folder. The first assertion ensures an
			// existing file is never overwritten, and finally removes the test's file even when an
			// assertion fails.
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AuctionDashboardService.txt.txt");
			Assert.False(File.Exists(file));
			// "debug" turns debug logging on, and "-DEBUG_MARKETDATA" takes the market data logger
			// back out.
			File.WriteAllLines(file, new[] { "debug", "-DEBUG_MARKETDATA" });
			try
			{
				using (var host = new ChartHost())
				{
					// The file is deleted once the first host has started, so the flags it shows
					// were read at start-up; the second host finds no file and does not log debug.
					File.Delete(file);
					Assert.True(host.Ad.AdClientDebugger.Logger.IsDebug);
					Assert.True(host.Ad.AdClientDebugger.UiLogger.IsDebug);
					Assert.False(host.Ad.AdClientDebugger.MarketDataLogger.IsDebug);
					Assert.False(host.Ad.AdClientDebugger.Logger.IsDebugVerbose);
				}
				using (var host = new ChartHost())
				{
					Assert.False(host.Ad.AdClientDebugger.Logger.IsDebug);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TheChartSaysWaitingForTickDataUntilTheFirstTradeArrives()
		{
			// A single ask quote before the session and no trade, so the only centre message is
			// the waiting text.
			var quoteBeforeTheSession = new List<EventArgs> { new MarketDataEventArgs(MarketDataType.Ask, ChartHost.Tuesday.AddHours(7), 100.25, 10) };
			using (var host = new ChartHost(quoteBeforeTheSession, new List<EventArgs>()))
			{
				Assert.Equal(new[] { AdResources.AuctionDashboard_WaitingForTickData_Text }, CenterMessages(host));
				host.Play(ChartHost.Events(ChartHost.Tuesday, 10));
				// Once trades are played, the message list empties.
				Until(() => CenterMessages(host).Length == 0, "the waiting message goes");
			}
		}

		[Fact]
		public void BackFillRebuildsThePriorSessionFromThePlayedTicks()
		{
			using (var host = new ChartHost())
			{
				AdBackFillHub hub = host.Ad.AdMarketData.AdBackFillHub;
				// Any back-fill started with the host must finish first, so the call below starts
				// its own run and the second wait covers only that run.
				Until(() => !hub.IsBackFilling, "no back-fill runs");
				host.OnUi(() => hub.BackFill(5, AdBackFillHub.BackFillType.Asynchronous));
				Until(() => !hub.IsBackFilling, "the back-fill ends");
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					BarData monday;
					// The Monday bar at 10:00:02 gets 4 up-tick volume and 2 down-tick volume from
					// the rebuilt prior session.
					Assert.True(host.Ad.AdMarketData.SessionData.TryGetBar(ChartHost.Monday.AddHours(10).AddSeconds(2), true, out monday));
					Assert.Equal(3 + 1, monday.Volume(TickType.Up));
					Assert.Equal(2, monday.Volume(TickType.Down));
				}
			}
		}

		[Fact]
		public void StaticServicesAreReleasedWhenTheLastIndicatorCloses()
		{
			var service = new Disposable();
			using (var first = new ChartHost())
			{
				var second = new ChartHost();
				using (second)
				{
					// Registering the service succeeds while indicators are open; closing one of
					// two hosts must not dispose it.
					Assert.True(AuctionDashboardIndicator.AdStaticDisposeOnTermination(service, true));
				}
				Assert.False(service.Disposed);
				// The service can still be found while the first host lives.
				Assert.Same(service, AuctionDashboardIndicator.AdStaticDisposeOnTerminationFind(service));
			}
			// When the last indicator closes, the service is disposed, and with no indicator open,
			// registration is refused.
			Assert.True(service.Disposed);
			Assert.False(AuctionDashboardIndicator.AdStaticDisposeOnTermination(new Disposable(), true));
		}

		[Fact]
		public void CrossChartEventsStillReachTheOtherChartsAfterOneChartCloses()
		{
			using (var first = new ChartHost())
			{
				int received = 0;
				var evt = new AdEventArgs(AdEventArgsState.Initialized);
				// The handler counts only this exact event instance, so other cross-chart traffic
				// cannot change the count.
				EventHandler<AdEventArgsBase> handler = (sender, e) => received += e == evt ? 1 : 0;
				first.Ad.AdEvents.CrossChartEventHandler(handler, true);
				// Another chart opens and closes between subscribing and raising the event.
				new ChartHost().Dispose();
				first.Ad.AdEvents.InvokeCrossChartEvent(first.Ad, evt);
				// Unsubscribing keeps the handler from outliving the test.
				first.Ad.AdEvents.CrossChartEventHandler(handler, false);
				Assert.Equal(1, received);
			}
		}

		/// <summary>
		/// Records whether Dispose was called, so a test can see when the static services release
		/// it.
		/// </summary>
		sealed class Disposable : IDisposable
		{
			internal bool Disposed;

			public void Dispose()
			{
				Disposed = true;
			}
		}
	}
}
