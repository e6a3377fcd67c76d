/*
 * Exercises price markers, alerts, delta settings, colour palettes, auto-scale and Level II scale
 * settings, wheel zoom, the chart toolbar, shortcut keys and mouse gestures, saved views and chart
 * linking through the indicator on a ChartHost. The tests act as a user would: they run actions
 * with host.Run, find forms with host.OpenForm, fill them through Control<T>, click toolbar items
 * and play trades built by Trades. They then check the indicator's settings, files named by
 * AppDataFile, the mail folder and the NinjaTrader log. Results often arrive after the call that
 * causes them, so tests wait with Until, and several undo saved or shared state before they
 * finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Com.AuctionDashboard;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using NinjaTrader.Data;
using Xunit;
using Cond = Com.AuctionDashboard.UI.AdAlert.AdAlertCondition;
using static AuctionDashboard.Tests.ChartHost;

namespace AuctionDashboard.Tests
{
	/// <summary>Jobs 15-17 and 19-25: price markers, alerts, deltas, chart look, zoom, toolbar, shortcut keys, views, chart linking.</summary>
	public class MarkersAlertsViewsTests
	{
		static T Control<T>(Form form, string name) where T : Control
		{
			// Searches all nested controls by name; Single throws when none or more than one
			// match.
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>Trades at the ask (up ticks) at the price, in a later bar of Tuesday's session.</summary>
		static List<EventArgs> Trades(int minute, double price, params int[] volumes)
		{
			// Starts at Tuesday 10:00 plus the given minutes.
			DateTime t = ChartHost.Tuesday.AddHours(10).AddMinutes(minute);
			// Ask at the price and bid one 0.25 tick below, each of size 50, so trades at the
			// price fall at the ask.
			var events = new List<EventArgs> { new MarketDataEventArgs(MarketDataType.Ask, t, price, 50), new MarketDataEventArgs(MarketDataType.Bid, t, price - 0.25, 50) };
			// One trade per volume, each a second after the one before. Trades(10, 101.0, 2, 2)
			// quotes at 10:10:00 and trades 2 at 10:10:01 and 2 at 10:10:02.
			foreach (int v in volumes) events.Add(new MarketDataEventArgs(MarketDataType.Last, t = t.AddSeconds(1), price, v));
			return events;
		}

		internal static string Log()
		{
			string file = Path.Combine(Path.Combine(NinjaTrader.Cbi.Core.UserDataDir, "log"), "log.txt");
			// A missing log reads as empty, so Contains checks fail rather than throw.
			if (!File.Exists(file)) return "";
			// Sharing ReadWrite and Delete lets the log be read while the platform holds it open
			// for writing.
			using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
				return reader.ReadToEnd();
		}

		/// <summary>What NinjaTrader does on saving a workspace: serializes the indicator's settings.</summary>
		static string SavedSerialized(ChartHost host, string key)
		{
			// The XML text is discarded; the value is then read through TryGetSerialized and is
			// null when the key is absent.
			new XmlSerializer(typeof(AdSettings)).Serialize(new StringWriter(), host.Ad.SerSettings);
			string value;
			host.Ad.AdProps.TryGetSerialized(key, out value);
			return value;
		}

		static List<AdPriceMarker> AutoMarkers(AdPriceMarkers markers)
		{
			const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// prices is private; each of its Values holds an AutoPrices list, and the lists are
			// joined into one.
			object prices = typeof(AdPriceMarkers).GetField("prices", any).GetValue(markers);
			var list = new List<AdPriceMarker>();
			foreach (object pair in (System.Collections.IEnumerable)prices.GetType().GetProperty("Values", any).GetValue(prices, null))
				list.AddRange((List<AdPriceMarker>)pair.GetType().GetField("AutoPrices", any).GetValue(pair));
			return list;
		}

		// ---------- Price markers ----------

		[Fact]
		public void UserAndSessionMarkersAreSavedWithTheChart()
		{
			using (var host = new ChartHost())
			{
				// Adds a user marker at 101, then reads the markers back from the data saved with
				// the chart.
				host.OnUi(() => host.Ad.AdPriceMarkers.AddUserMarker(101.0, "mine", 2));
				var container = (AdPriceMarker.SerializableContainer)new XmlSerializer(typeof(AdPriceMarker.SerializableContainer))
					.Deserialize(new StringReader(SavedSerialized(host, "AdPriceMarkers.Prices")));
				var pairs = container.SerializedListPairs;
				var user = pairs.Where(p => p.UserPrices != null).SelectMany(p => p.UserPrices).Single();
				Assert.Equal(101.0, user.Price);
				Assert.Equal("mine", user.Text);
				Assert.DoesNotContain(pairs, p => p.AutoPrices != null && p.AutoPrices.Length > 0);	// session markers are made anew
				// Sorted prices of the live automatic markers of one type, read on the UI thread.
				Func<AdPriceMarker.AdPriceMarkerType, double[]> auto = type => host.OnUi(() => AutoMarkers(host.Ad.AdPriceMarkers))
					.Where(m => m.Type == type).Select(m => m.Price).OrderBy(p => p).ToArray();
				Assert.Equal(new[] { 100.0, 100.5 }, auto(AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker));	// Tuesday's low and high
				Until(() => auto(AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker).Length > 0, "the VWAP marker, made on the pump's merged LastAggregated event");
				host.OnUi(() => host.Ad.AdProps.Chart.AutoPriceMarkerTypes = AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker);	// as AdAutoPriceMarkersForm
				// With only the OHL type chosen, the open 100.25 joins the low and high, and the
				// VWAP marker goes.
				Until(() => auto(AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker).SequenceEqual(new[] { 100.0, 100.25, 100.5 }), "low, open and high");
				Assert.Empty(auto(AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker));
			}
		}

		[Fact]
		public void EditingAGlobalMarkerKeepsItGlobal()
		{
			using (var host = new ChartHost())
			{
				AdPriceMarker marker = host.OnUi(() => host.Ad.AdPriceMarkers.AddUserMarker(101.0, "mine", 2));
				// The marker is made global before editing, so the edit must keep it global and
				// save it to the global file.
				host.OnUi(() => host.Ad.AdPriceMarkers.SetMarkerIsGlobal(marker, true));
				var action = host.OnUi(() => (AdActions.PriceMarkers_UserMarker)host.Ad.AdActions.GetAction(typeof(AdActions.PriceMarkers_UserMarker)));
				// BeginInvoke queues the dialog instead of waiting for it, so this thread can find
				// the form and press OK.
				host.Chart.BeginInvoke((MethodInvoker)(() => action.ShowEditDialog(marker)));
				Form form = host.OpenForm<AdUserMarkerForm>();
				host.OnUi(() => Control<TextBox>(form, "textTextBox").Text = "edited");
				host.Press(form, "okButton");
				Assert.True(marker.IsGlobal);
				Assert.Contains("edited", File.ReadAllText(AppDataFile("AdPriceMarkers_GlobalPriceMarkers")));
				// Making the marker local again keeps it out of the global file for other tests.
				host.OnUi(() => host.Ad.AdPriceMarkers.SetMarkerIsGlobal(marker, false));
			}
		}

		// ---------- Alerts at volume ----------

		[Fact]
		public void TheAlertAtVolumeFormAddsAPriceVolumeAlertThatFiresWhenThePriceReachesTheVolume()
		{
			using (var host = new ChartHost())
			{
				// A unique message, so log lines from earlier runs cannot match.
				string message = "pv " + Guid.NewGuid().ToString("N");
				host.Run<AdActions.Alerts_NewAlertAtVolume>();
				var form = host.OpenForm<AdAlertAtVolumeForm>();
				host.OnUi(() =>
				{
					Control<RadioButton>(form, "priceVolume").Checked = true;
					Control<RadioButton>(form, "fixedLevel").Checked = true;
					// A fixed level of 5 contracts at the price.
					Control<NumericUpDown>(form, "fixedLevelNumericUpDown").Value = 5;
					Control<TextBox>(form, "messageTextBox").Text = message;
					Control<TextBox>(form, "soundTextBox").Text = "none.wav";
					Control<Button>(form, "okButton").PerformClick();
				});
				// Two trades of 2 make 4 at 101, below the level, so after two seconds the message
				// must not be in the log.
				host.Play(Trades(10, 101.0, 2, 2));
				Thread.Sleep(2000);
				Assert.DoesNotContain(message, Log());
				// One more contract makes 5, and the alert fires.
				host.Play(Trades(11, 101.0, 1));
				Until(() => Log().Contains(message), "the alert fires when 101 has traded 5");
				Assert.Contains(message + " - ", Log());	// with the condition's text
			}
		}

		// ---------- Alert actions ----------

		[Fact]
		public void AFiredAlertSendsItsEmailAndRaisesTheNinjaScriptEvent()
		{
			using (var host = new ChartHost())
			{
				string message = "mail " + Guid.NewGuid().ToString("N");
				string mailDir = Path.Combine(NinjaTrader.Cbi.Core.UserDataDir, "mail");
				var fired = new List<string>();
				((Com.AuctionDashboard.NinjaScript.AdAlerts)host.Ad.AdNinjaScriptInterface.AdAlerts).AlertFired += (s, e) => { lock (fired) fired.Add(e.ID); };
				host.OnUi(() =>
				{
					AdAlert mail = host.Ad.AdAlerts.NewAlert();
					mail.Price = 100.75;
					mail.Message = message;
					mail.AlertCondition = new Cond.PriceTouchedCondition();
					// Both alerts trigger on a touch of 100.75, one sending e-mail and one raising
					// the NinjaScript event with ID "crossed".
					mail.AlertAction = new AdAlert.AdAlertAction.SendEmailAction("ad@example.com", "trader@example.com");
					host.Ad.AdAlerts.AddAlert(mail);
					AdAlert script = host.Ad.AdAlerts.NewAlert();
					script.Price = 100.75;
					script.AlertCondition = new Cond.PriceTouchedCondition();
					script.AlertAction = new AdAlert.AdAlertAction.InvokeNinjaScriptAction("crossed");
					host.Ad.AdAlerts.AddAlert(script);
				});
				host.Play(Trades(11, 100.75, 1));
				// Sent mail is looked for as files in the mail folder under the user data folder,
				// matched by the unique message.
				Func<string> mailText = () => Directory.Exists(mailDir) ? Directory.GetFiles(mailDir).Select(File.ReadAllText).FirstOrDefault(t => t.Contains(message)) : null;
				Until(() => mailText() != null, "the e-mail is sent");
				Assert.Contains("To: trader@example.com", mailText());
				Assert.Contains("Alert Price: 100.75", mailText());
				// The test's mail files are deleted so they do not pile up across runs.
				foreach (string f in Directory.GetFiles(mailDir).Where(f => File.ReadAllText(f).Contains(message))) File.Delete(f);
				Until(() => { lock (fired) return fired.Contains("crossed"); }, "the NinjaScript AlertFired event is raised");
			}
		}

		// ---------- Delta algorithm ----------

		[Fact]
		public void TheDeltaMenuSwitchesTheDeltaStrengthMarkupToAtPriceDeltas()
		{
			using (var host = new ChartHost())
			{
				host.OnUi(() => host.Ad.AdProps.Deltas.WeightDeltaScale = false);
				// Running the at-price action must clear UseAuctionDeltas, switch the
				// delta-strength marker strategy, and move the menu check.
				var atPrice = host.Run<AdActions.Deltas_UseAtPriceDeltas>();
				Until(() => !host.Ad.AdProps.Deltas.UseAuctionDeltas, "the setting is changed");
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					// The strategy is read from the session data under the tree lock.
					var strategy = (Com.AuctionDashboard.Strategies.DeltaStrengthPriceMarkerStrategy)host.Ad.AdMarketData.SessionData
						.GetMarkerStrategy(Com.AuctionDashboard.Strategies.PriceMarkerStrategyType.DeltaStrength);
					Assert.Equal(Com.AuctionDashboard.Strategies.DeltaStrengthPriceMarkerStrategy.MeasuredDelta.AtPriceDeltas, strategy.DeltaType);
				}
				var auction = (AdActions.Deltas_UseAuctionDeltas)host.Ad.AdActions.GetAction(typeof(AdActions.Deltas_UseAuctionDeltas));
				Until(() => atPrice.Checked && !auction.Checked, "the Delta menu checks the chosen algorithm");
			}
		}

		// ---------- Chart look ----------

		[Fact]
		public void AColourPalettePresetIsSavedAndReadBackWithItsColours()
		{
			using (new ChartHost())
			{
				var palette = new AdPlotElements.ColorPalette { PresetName = "night" };
				palette.BackColor = System.Drawing.Color.Navy;
				Assert.True(AdPlotElements.ColorPalette.SavePreset(palette));
				Assert.True(File.Exists(AppDataFile("ColorPalettes")));
				int error;
				var saved = AdPlotElements.ColorPalette.GetSavedPresets(out error).Single(p => p.PresetName == "night");
				// Color equality also compares whether a colour is named, so the colours are
				// compared as ARGB values.
				Assert.Equal(System.Drawing.Color.Navy.ToArgb(), saved.BackColor.ToArgb());
				// Deleting the preset leaves the palette file as it was for other tests.
				Assert.True(AdPlotElements.ColorPalette.DeletePreset("night"));
				Assert.False(AdPlotElements.ColorPalette.FindPresetName("night", out error));
			}
		}

		// ---------- Zoom and auto scale ----------

		[Fact]
		public void ThePinMenuSetsTheAutoScaleMode()
		{
			using (var host = new ChartHost())
			{
				var never = host.Run<AdActions.AutoScale_BarsNeverAutoScale>();
				// Both the setting and the menu item's check must show Never.
				Until(() => host.Ad.AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.NeverAutoScale && never.Checked, "never auto scale");
			}
		}

		[Fact]
		public void TheChartScaleFormSetsTheLevelIIDepthAndRevertBringsBackTheFirstMode()
		{
			using (var host = new ChartHost())
			{
				// Starting at -1 (auto adjust) gives Revert a mode to bring back, and the spinner
				// opens at 10.
				host.OnUi(() => host.Ad.AdProps.Chart.LevelIIForceVisibleDepth = -1);
				host.Run<AdActions.Settings_ChartScaleSettings>();
				var form = host.OpenForm<AdChartScaleSettingsForm>();
				// PerformClick raises Click even with AutoCheck off, so levelII_Click writes the
				// spinner's 10 into the depth.
				host.OnUi(() => Control<RadioButton>(form, "liiRequireMinRange").PerformClick());
				Assert.Equal(10, host.OnUi(() => host.Ad.AdProps.Chart.LevelIIForceVisibleDepth));
				// Setting the spinner raises ValueChanged, which writes 20 straight into the
				// depth.
				host.OnUi(() => Control<NumericUpDown>(form, "liiMinRange").Value = 20);
				Assert.Equal(20, host.OnUi(() => host.Ad.AdProps.Chart.LevelIIForceVisibleDepth));
				// Revert resets the spinner and restores the opening depth, -1, along with the
				// auto adjust check.
				host.Press(form, "revertButton");
				Assert.Equal(-1, host.OnUi(() => host.Ad.AdProps.Chart.LevelIIForceVisibleDepth));
				Assert.True(host.OnUi(() => Control<RadioButton>(form, "liiAutoAdjust").Checked && !Control<RadioButton>(form, "liiRequireMinRange").Checked));
				// Cancel closes the form, which disposes itself.
				host.Press(form, "cancelButton");
			}
		}

		[Fact]
		public void CtrlWheelOnTheChartWidensTheBarSpace()
		{
			using (var host = new ChartHost())
			{
				Control panel = host.Chart.ChartControl.ChartPanel;
				int space = host.OnUi(() => host.Chart.ChartControl.BarSpace);
				// The protected OnMouseWheel is called by reflection with Ctrl held and a delta of
				// 240, two standard notches of 120.
				host.WithModifiers(Keys.Control, () => typeof(Control).GetMethod("OnMouseWheel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, 240) }));
				Assert.True(host.OnUi(() => host.Chart.ChartControl.BarSpace) > space);
			}
		}

		// ---------- Toolbar ----------

		static ToolStrip Toolbar(ChartHost host)
		{
			// Only the chart control's direct children are searched for the toolbar.
			return (ToolStrip)host.Chart.ChartControl.Controls.Find("tsrTool", false).Single();
		}

		[Fact]
		public void TheToolbarGetsTheAdItemsAndItsFilterButtonTogglesTheFilter()
		{
			using (var host = new ChartHost())
			{
				bool filterOn = host.Ad.AdProps.Filter.FilterOn;
				host.OnUi(() =>
				{
					ToolStrip strip = Toolbar(host);
					Assert.Single(strip.Items.Find("adToolStripDropDownButton", false));
					Assert.Single(strip.Items.Find("adToolStripOneClickChartTradingDropDownButton", false));
					// The toolbar must carry the AD drop-down and one-click trading items, and its
					// filter button is clicked.
					strip.Items.Find("adToolStripFilterButton", false).Single().PerformClick();
				});
				Until(() => host.Ad.AdProps.Filter.FilterOn == !filterOn, "the filter button toggles the filter");
				// The new filter state must show in both the settings and the button's check.
				Until(() => host.OnUi(() => ((ToolStripButton)Toolbar(host).Items.Find("adToolStripFilterButton", false).Single()).Checked) == !filterOn, "the button shows the state");
			}
		}

		// ---------- Shortcut keys and mouse gestures ----------

		[Fact]
		public void AShortcutKeyIsSavedAndPutOnTheToolbarAndAGestureIsSavedAndReset()
		{
			using (var host = new ChartHost())
			{
				var action = (AdActions.Filter_OnOff)host.Ad.AdActions.GetAction(typeof(AdActions.Filter_OnOff));
				Keys keys = Keys.Control | Keys.Alt | Keys.F;
				// A key without a modifier is refused.
				Assert.False(host.OnUi(() => host.Ad.AdShortcutKeys.SetShortcutKeys(action, Keys.F)));	// no modifier
				Assert.True(host.OnUi(() => host.Ad.AdShortcutKeys.SetShortcutKeys(action, keys)));
				// The accepted key is saved, keyed by the action type's full name.
				Assert.Contains(typeof(AdActions.Filter_OnOff).FullName, File.ReadAllText(AppDataFile("AdShortcutKeyManager")));
				Until(() => host.OnUi(() =>
				{
					// The last item of the AD drop-down holds submenus whose items carry each
					// action's shortcut keys.
					var about = (ToolStripMenuItem)((ToolStripDropDownButton)Toolbar(host).Items.Find("adToolStripDropDownButton", false).Single()).DropDownItems.OfType<ToolStripMenuItem>().Last();
					return about.DropDownItems.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Any(m => m.Tag == action && m.ShortcutKeys == keys);
				}), "the key is on the toolbar's hidden shortcut items");

				var gesture = AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice;
				// The persisted value for these flags is Ctrl plus Shift as an integer.
				AdShortcutKeys.MouseGestures.SaveModifiers(gesture, true, true, false);
				Assert.True(AdShortcutKeys.MouseGestures.IsGestureModifiers(gesture, true, true, false, false));
				int error;
				Assert.Equal(((int)(Keys.Control | Keys.Shift)).ToString(), AdPlatformHub.ReadPersistedDictionaryValue("MouseGestures", "MouseGestureModifiersManager.AddElementAtPriceKeys", out error));
				// After a reset, only the second flag matches.
				AdShortcutKeys.MouseGestures.ResetDefaultModifiers(gesture);
				Assert.True(AdShortcutKeys.MouseGestures.IsGestureModifiers(gesture, false, true, false, false));
				// Clearing the key leaves no shortcut behind for other tests.
				Assert.True(host.OnUi(() => host.Ad.AdShortcutKeys.SetShortcutKeys(action, Keys.None)));
			}
		}

		// ---------- Views ----------

		static ToolStripMenuItem ViewItem(ChartHost host, string name)
		{
			var ad = (ToolStripDropDownButton)Toolbar(host).Items.Find("adToolStripDropDownButton", false).Single();
			var views = ad.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == Com.AuctionDashboard.Resources.AdResources.ViewsMenu_Text);
			// Returns null when the view is absent, so Until can wait both for the view to appear
			// and for it to go.
			return views.DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Tag is AdPropertyView && m.Text == name);
		}

		[Fact]
		public void AViewIsSavedRecalledFromTheViewsMenuAndDeleted()
		{
			using (var host = new ChartHost())
			{
				host.OnUi(() => host.Ad.AdProps.Filter.FilterSize = 150);
				host.Run<AdActions.Views_SaveView>();
				var form = host.OpenForm<AdSaveViewForm>();
				host.OnUi(() =>
				{
					Control<TextBox>(form, "viewName").Text = "mine";
					// Only the filter settings, with size 150, are saved in the view.
					Control<CheckBox>(form, "filterSettings").Checked = true;
					Control<Button>(form, "saveButton").PerformClick();
				});
				Until(() => host.Ad.AdPropertyViews.GetPropertyView("mine") != null, "the view is saved");
				Assert.Contains("mine", File.ReadAllText(AppDataFile("Views")));
				var action = host.Ad.AdActions.GetAction(typeof(AdActions.Filter_OnOff));
				AdPropertyView view = host.Ad.AdPropertyViews.GetPropertyView("mine");
				AdShortcutKeys.IShortcutKeysTarget owner;
				Keys keys = Keys.Control | Keys.Alt | Keys.V;
				// Giving the view the same keys as the action moves the keys to the view, the last
				// one set.
				Assert.True(host.OnUi(() => host.Ad.AdShortcutKeys.SetShortcutKeys(action, keys) && host.Ad.AdShortcutKeys.SetShortcutKeys(view, keys)));
				Assert.True(host.Ad.AdShortcutKeys.TryGetOwner(keys, out owner));
				Assert.Same(view, owner);

				// The size is changed to 300 so that recalling the view has to restore 150.
				host.OnUi(() => host.Ad.AdProps.Filter.FilterSize = 300);
				Until(() => host.OnUi(() => ViewItem(host, "mine")) != null, "the Views menu lists the view");
				host.OnUi(() => ViewItem(host, "mine").PerformClick());
				Until(() => host.Ad.AdProps.Filter.FilterSize == 150, "recalling the view restores the filter size");

				// Removing the view must also take it out of the Views file and the menu.
				host.OnUi(() => host.Ad.AdPropertyViews.RemovePropertyView("mine"));
				Assert.DoesNotContain("mine", File.ReadAllText(AppDataFile("Views")));
				Until(() => host.OnUi(() => ViewItem(host, "mine")) == null, "the Views menu drops the view");
			}
		}

		// ---------- Chart linking ----------

		[Fact]
		public void ChartsInOneLinkGroupShareTheirSettings()
		{
			using (var a = new ChartHost())
			using (var b = new ChartHost())
			{
				a.Run<AdActions.ChartLink_One>();
				a.OnUi(() => a.Ad.AdProps.Filter.FilterSize = 77);
				// A chart joining a group takes on the group's settings, and later changes are
				// copied both ways.
				b.Run<AdActions.ChartLink_One>();
				Until(() => b.Ad.AdProps.Filter.FilterSize == 77, "a chart joining the group takes on its settings");
				b.OnUi(() => b.Ad.AdProps.Filter.FilterSize = 55);
				Until(() => a.Ad.AdProps.Filter.FilterSize == 55, "a change is copied to the other chart of the group");
				// Unlinking both charts keeps later tests from joining this group.
				a.Run<AdActions.ChartLink_Unlinked>();
				b.Run<AdActions.ChartLink_Unlinked>();
			}
		}

		[Fact]
		public void AClosedChartLeavesItsLinkGroup()
		{
			using (var a = new ChartHost())
			{
				a.Run<AdActions.ChartLink_Two>();
				a.OnUi(() => a.Ad.AdProps.Filter.FilterSize = 77);
			}
			using (var b = new ChartHost())
			{
				// The new chart's own size is kept for the final comparison.
				long own = b.Ad.AdProps.Filter.FilterSize;
				b.Run<AdActions.ChartLink_Two>();
				Until(() => b.Ad.AdProps.Chart.LinkedChartId == LinkedChartId.Two, "linked");
				b.OnUi(() => { });
				b.OnUi(() => { });	// after what joining the group posted to the UI thread
				// The group it joins holds nothing from the closed chart, so its size stays its
				// own.
				Assert.Equal(own, b.Ad.AdProps.Filter.FilterSize);	// nothing copied from the closed chart
				// Unlinking keeps group Two empty for other tests.
				b.Run<AdActions.ChartLink_Unlinked>();
			}
		}
	}
}
