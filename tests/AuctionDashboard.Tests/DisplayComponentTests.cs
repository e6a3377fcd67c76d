/*
 * Drives the dashboard's display components on a chart that ChartHost has opened and loaded with
 * its default Monday and Tuesday trades. Each test gets its own host. Actions run through host.Run
 * on the UI thread, and forms are found with OpenForm and worked by control name. Painting and
 * clicking call the panel's protected OnPaint and OnMouseClick by reflection. Private state, such
 * as plotter fields, the profile list and buttons, is read with Field. Reads of the market data
 * trees hold MarketDataTreeLock because the pump writes them on its own thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Com.AuctionDashboard;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;
using A = Com.AuctionDashboard.UI.Forms.AdActions;

namespace AuctionDashboard.Tests
{
	/// <summary>The chart display components (bars, true auction history, price zones, cum deltas, composites, session profiles, APVs, auction visualizer) driven by their actions, forms and clicks.</summary>
	public class DisplayComponentTests
	{
		/// <summary>
		/// Reads a private instance field declared on the object's runtime type; private fields of
		/// its base classes are not found. A wrong name makes GetField return null, so the call
		/// ends in a NullReferenceException rather than a clear message.
		/// </summary>
		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>Paints the chart (lays the components out) and runs what the paint queued on the UI thread.</summary>
		static void Paint(ChartHost host)
		{
			// Draws into an off-screen bitmap the size of the panel, so the components are laid
			// out without a real window paint.
			host.OnUi(() =>
			{
				Control panel = host.Chart.ChartControl.ChartPanel;
				// The Bitmap constructor throws if the panel has zero width or height.
				using (var bitmap = new Bitmap(panel.Width, panel.Height))
				using (Graphics g = Graphics.FromImage(bitmap))
					typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new PaintEventArgs(g, panel.ClientRectangle) });
			});
			// An empty invoke returns only after the UI thread has handled what was queued before
			// it, so any work the paint posted has run by then.
			host.OnUi(() => { });
		}

		/// <summary>A plain left click on the chart panel, as the user gives it.</summary>
		static void Click(ChartHost host, PointF at)
		{
			// Calls the panel's own click handler directly instead of sending input through the
			// OS. The coordinates are truncated to whole pixels.
			host.OnUi(() => typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(host.Ad.AdChartPanel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)at.X, (int)at.Y, 0) }));
		}

		static void Check(ChartHost host, Form form, string box, bool value)
		{
			// Setting Checked raises the box's change event as a user's tick would, so the form
			// applies the change at once, before OK or Cancel.
			host.OnUi(() => ((CheckBox)form.Controls.Find(box, true).Single()).Checked = value);
		}

		[Fact]
		public void BarsZoomSetsTheChartBarSpaceWideEnoughForTheSessionsLargestVolumeAndZoomOutToThree()
		{
			using (var host = new ChartHost())
			{
				// Zoom wide sets the chart's BarSpace to the width the bars component worked out.
				host.Run<A.Bars_ZoomWide>();
				int wide = host.OnUi(() => host.Ad.AdBarsComponent.WideBarSpace);
				Assert.Equal(wide, host.OnUi(() => host.Chart.ChartControl.BarSpace));
				host.Run<A.Bars_ZoomNarrow>();
				int narrow = host.OnUi(() => host.Chart.ChartControl.BarSpace);
				Assert.True(narrow < wide);
				Assert.Equal(host.OnUi(() => host.Ad.AdBarsComponent.NarrowBarSpace), narrow);
				host.Run<A.Bars_ZoomOut>();
				// Zoom out does not depend on the data: it always gives a bar space of 3.
				Assert.Equal(3, host.OnUi(() => host.Chart.ChartControl.BarSpace));
			}
		}

		[Fact]
		public void TrueAuctionHistoryShowsByItsActionAndTheDisplayActionsPickOneDisplay()
		{
			using (var host = new ChartHost())
			{
				// Turned off before the starting visibility is read, so that the show action alone
				// decides Visible.
				host.OnUi(() => host.Ad.AdProps.Bars.ShowTrueAuctionHistoryWhenNarrow = false);
				bool shown = host.OnUi(() => host.Ad.AdTrueAuctionHistoryPlotter.Visible);
				host.Run<A.TrueAuctionHistory_ShowTrueAuctionHistory>();
				Assert.Equal(!shown, host.OnUi(() => host.Ad.AdTrueAuctionHistoryPlotter.Visible));
				Assert.Equal(!shown, host.Ad.AdProps.Bars.ShowTrueAuctionHistory);
				host.Run<A.TrueAuctionHistory_ShowUnsatisfiedDepth>();
				Assert.Equal(AdTrueAuctionHistoryDisplay.UnsatisfiedDepth, host.Ad.AdProps.Strategies.TrueAuctionHistoryDisplay);
				// Assert.Equal compares the boxed field with Equals, so this passes only if the
				// plotter's private copy of the choice is the int 1.
				Assert.Equal(1, Field(host.Ad.AdTrueAuctionHistoryPlotter, "strategiesTrueAuctionHistoryDisplay"));
				// Picking one display unchecks the Composite item, so the display actions act as a
				// single choice.
				Assert.False(host.OnUi(() => host.Ad.AdActions.GetAction(typeof(A.TrueAuctionHistory_ShowComposite)).Checked));
			}
		}

		[Fact]
		public void ShowTransitionZonesTogglesTheZonesAndEnablesTheZoneActionsThatNeedThem()
		{
			using (var host = new ChartHost())
			{
				// Snapshots the Enabled flags of the three zone actions that depend on
				// ShowTransitionZones, in this order.
				Func<bool[]> enabled = () => host.OnUi(() => new[] { typeof(A.TransitionZones_ShowPriorTransitionZones), typeof(A.TransitionZones_ShowCandidateZone), typeof(A.TransitionZones_BreakWhenCrossed) }
					.Select(t => host.Ad.AdActions.GetAction(t).Enabled).ToArray());
				bool show = host.Ad.AdProps.Chart.ShowTransitionZones;
				host.Run<A.TransitionZones_ShowTransitionZones>();
				Assert.Equal(!show, host.Ad.AdProps.Chart.ShowTransitionZones);
				Assert.Equal(new[] { !show, !show, !show }, enabled());
				// A second toggle restores the starting state, so the flags follow the setting
				// both ways.
				host.Run<A.TransitionZones_ShowTransitionZones>();
				Assert.Equal(new[] { show, show, show }, enabled());
				// In AV-only mode all three stay disabled, whatever ShowTransitionZones holds.
				host.Run<A.ChartMode_AvOnly>();
				Assert.Equal(new[] { false, false, false }, enabled());

				// selling bars: the zone of a strong bar is not covered by the small bars after it
				var events = new List<EventArgs>();
				// Eight bars five minutes apart, from 10:05 to 10:40 on Tuesday. Each bar sells at
				// the bid of 100, 5 at a time, except the fourth, which sells 100.
				for (int i = 1; i <= 8; i++)
				{
					DateTime t = ChartHost.Tuesday.AddHours(10).AddMinutes(5 * i);
					events.Add(new MarketDataEventArgs(MarketDataType.Ask, t, 100.25, 10));
					events.Add(new MarketDataEventArgs(MarketDataType.Bid, t, 100.0, 10));
					events.Add(new MarketDataEventArgs(MarketDataType.Last, t.AddSeconds(1), 100.0, i == 4 ? 100 : 5));
				}
				host.Play(events);
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					// A delta of -100 means the current zone is the fourth bar's own, because the
					// later sales of 5 did not replace it.
					Assert.Equal(-100, host.Ad.AdMarketData.AdTrueAuctionDeltaStrategy.GetCurrenTransitionZone(host.Ad.AdMarketData.SessionData).Delta);
				}
			}
		}

		[Fact]
		public void TheCumVolumesFormAddsARowToTheCumDeltasGutterAndCancelTakesItBack()
		{
			using (var host = new ChartHost())
			{
				// All four cumulative rows are switched off, so the gutter starts hidden.
				host.OnUi(() => { host.Ad.AdProps.Chart.ShowCumVolume = false; host.Ad.AdProps.Chart.ShowCumDelta = false; host.Ad.AdProps.Chart.ShowCumAbsorption = false; host.Ad.AdProps.Chart.ShowCumTrueAuctionDelta = false; });
				Assert.False(host.OnUi(() => host.Ad.AdCumDeltas.Visible));
				host.Run<A.Chart_ShowCumVolumesForm>();
				Form form = host.OpenForm<AdCumVolumesDisplayForm>();
				Check(host, form, "cumVolume", true);
				Check(host, form, "cumDelta", true);
				Assert.True(host.Ad.AdProps.Chart.ShowCumVolume);
				Assert.True(host.OnUi(() => host.Ad.AdCumDeltas.Visible));
				// Two rows are ticked, and each takes DeltaRectHeight plus 1, so the gutter's
				// height is twice that.
				Assert.Equal(2 * (host.Ad.AdPlots.DeltaRectHeight + 1f), host.OnUi(() => host.Ad.AdCumDeltas.PreferredSize.Height));
				// Cancel restores the settings the form opened with, which hides the gutter again.
				host.Press(form, "cancelButton");
				Assert.False(host.Ad.AdProps.Chart.ShowCumVolume);
				Assert.False(host.OnUi(() => host.Ad.AdCumDeltas.Visible));
			}
		}

		[Fact]
		public void CompositesScaleTogetherTogglesTheCompositesScalingAndItsMenuCheck()
		{
			using (var host = new ChartHost())
			{
				bool together = host.OnUi(() => host.Ad.AdComposites.ScaleCompositesTogether);
				host.Run<A.Composites_ScaleTogether>();
				Assert.Equal(!together, host.OnUi(() => host.Ad.AdComposites.ScaleCompositesTogether));
				Assert.Equal(!together, host.OnUi(() => host.Ad.AdActions.GetAction(typeof(A.Composites_ScaleTogether)).Checked));
			}
		}

		[Fact]
		public void SessionProfilesShowThePriorSessionBesideTheCurrentOne()
		{
			using (var host = new ChartHost())
			{
				// Wednesday's trades start a new session, which makes Tuesday the last of the
				// prior sessions.
				host.Play(ChartHost.Events(ChartHost.Tuesday.AddDays(1), 10));
				host.Run<A.SessionProfiles_ShowCurrentAndPriorSessions>();
				// Lets the profile changes that the action queued on the UI thread run before the
				// profiles are read.
				host.OnUi(() => { });
				var profiles = host.OnUi(() => ((IEnumerable)Field(host.Ad.AdSessionProfiles, "profiles")).Cast<AbstractAdUiComponent>().ToList());
				var bars = profiles.Where(p => p.Visible).Select(p => (BarData)Field(p, "barData")).ToList();
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					var session = host.Ad.AdMarketData.SessionData;
					// The visible profiles come in list order: the prior session's bar first, then
					// the current one.
					Assert.Equal(new[] { session.PriorSessions.Last().SessionBar, session.SessionBar }, bars);
				}
				host.Run<A.SessionProfiles_ShowCurrentSession>();
				host.OnUi(() => { });
				Assert.Single(host.OnUi(() => ((IEnumerable)Field(host.Ad.AdSessionProfiles, "profiles")).Cast<AbstractAdUiComponent>().Where(p => p.Visible).ToList()));
			}
		}

		/// <summary>The sell and buy texts the current session's profile drew last, at its highest price (100.5), after the Volume menu's item.</summary>
		static string[] SessionProfileTexts<T>(ChartHost host) where T : AdAction
		{
			// The action picks the volume display, and the paint makes the profile draw its texts
			// with it.
			host.Run<T>();
			Paint(host);
			object profile = host.OnUi(() => ((IEnumerable)Field(host.Ad.AdSessionProfiles, "profiles")).Cast<AbstractAdUiComponent>().Single(p => p.Visible));
			MethodInfo text = profile.GetType().GetMethod("GetPriceText", BindingFlags.NonPublic | BindingFlags.Instance);
			// GetPriceText(true) gives the sell side's text and false the buy side's; null means
			// nothing was drawn on that side.
			return host.OnUi(() => new[] { (string)text.Invoke(profile, new object[] { true }), (string)text.Invoke(profile, new object[] { false }) });
		}

		[Fact]
		public void MarketDeltaShowsTheAuctionDeltaOnTheSideOfItsSign()
		{
			using (var host = new ChartHost())
			{
				DateTime t = ChartHost.Tuesday.AddHours(10).AddSeconds(5);
				// The first trade meets the 100.25 bid that Tuesday's default quotes left, so it
				// is a sell. The quotes then move up a tick, and 4 trade at the new 100.5 bid.
				host.Play(new List<EventArgs>
				{
					new MarketDataEventArgs(MarketDataType.Last, t, 100.25, 2), new MarketDataEventArgs(MarketDataType.Ask, t, 100.75, 10),
					new MarketDataEventArgs(MarketDataType.Bid, t, 100.5, 10), new MarketDataEventArgs(MarketDataType.Last, t.AddSeconds(1), 100.5, 4),
				});
				// 100.5: 4 sold, 1 bought; 100.25: 2 sold. The auction delta at 100.5 is its buys less the sells a tick below.
				Assert.Equal(new[] { "-1", null }, SessionProfileTexts<A.SessionProfiles_VolumeDisplay_MarketDelta>(host));
			}
		}

		[Fact]
		public void AbsorptionShowsTheAbsorbedOffersOnTheBuySide()
		{
			// Tuesday's default quotes offer 10 at 100.5 and buy 1 of them, which leaves the 9
			// below.
			using (var host = new ChartHost())
			{
				// 12 bought at 100.5, where 9 were left offered: 3 absorbed.
				host.Play(new List<EventArgs> { new MarketDataEventArgs(MarketDataType.Last, ChartHost.Tuesday.AddHours(10).AddSeconds(5), 100.5, 12) });
				// The absorbed amount shows only on the buy side; the sell side is null.
				Assert.Equal(new[] { null, "3" }, SessionProfileTexts<A.SessionProfiles_VolumeDisplay_Absorption>(host));
			}
		}

		[Fact]
		public void ThePriorSessionsDialogTakesATypedValueOnOk()
		{
			using (var host = new ChartHost())
			{
				// Starting at 1 makes the typed 2 a real change.
				host.OnUi(() => host.Ad.AdProps.SessionProfiles.PriorSessions = 1);
				host.Run<A.SessionProfiles_ShowPriorSessionsDialog>();
				Form dialog = host.OpenForm<AdNumericUpDownDialog>();
				// Types into the NumericUpDown's inner TextBox rather than setting Value, so OK
				// must take the typed text.
				host.OnUi(() => dialog.Controls.Find("inputNumericUpDown", true).Single().Controls.OfType<TextBox>().Single().Text = "2");
				host.Press(dialog, "okButton");
				// Polled rather than asserted at once: Run posted the action with BeginInvoke, and
				// the value is applied only when its modal dialog returns.
				ChartHost.Until(() => host.Ad.AdProps.SessionProfiles.PriorSessions == 2, "two prior sessions");
			}
		}

		[Fact]
		public void TheApvsFormShowsTheChosenSessionAveragesInTheApvsBox()
		{
			using (var host = new ChartHost())
			{
				// A value of 0 shows no averages, so the box starts hidden.
				host.OnUi(() => host.Ad.AdProps.Chart.ApvsDisplayed = 0);
				Assert.False(host.OnUi(() => host.Ad.AdApvs.Visible));
				host.Run<A.Settings_ApvsSettings>();
				Form form = host.OpenForm<AdChartApvsDisplayForm>();
				Check(host, form, "mts", true);
				Paint(host);
				Assert.True(host.OnUi(() => host.Ad.AdApvs.Visible));
				Assert.Equal("Mts 3", host.OnUi(() => Field(host.Ad.AdApvs, "display").ToString()));
				// Cancel puts back the value of 0 that the form opened with.
				host.Press(form, "cancelButton");
				Assert.Equal(0, host.Ad.AdProps.Chart.ApvsDisplayed);
			}
		}

		[Fact]
		public void TheInsideAuctionResetCumsButtonClearsTheCumVolumesOfEveryRow()
		{
			using (var host = new ChartHost())
			{
				// Full mode shows the inside auction, and the paint lays it out so the reset
				// button has bounds.
				host.Run<A.ChartMode_Full>();
				Paint(host);
				var ia = host.Ad.AdMarketData.MarketDataManager;
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
					Assert.Equal(1 + 3 + 2, ia.UnlimitedIa.Sum(r => r.CumVolume.Volume(TickType.Total)));
				var button = (AbstractAdUiComponent)Field(host.Ad.AdAuctionVisualizer.AdIa, "resetCumsAllButton");
				RectangleF b = host.OnUi(() => button.Bounds);
				// Clicks the middle of the button's bounds on the panel.
				Click(host, new PointF(b.X + b.Width / 2, b.Y + b.Height / 2));
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
					Assert.Equal(0, ia.UnlimitedIa.Sum(r => r.CumVolume.Volume(TickType.Total)));
			}
		}

		/// <summary>
		/// Every depth event in these tests carries the same time, five seconds after Tuesday's
		/// default events.
		/// </summary>
		static MarketDepthEventArgs Depth(MarketDataType side, Operation op, int row, double price, long volume)
		{
			return new MarketDepthEventArgs(side, op, row, ChartHost.Tuesday.AddHours(10).AddSeconds(5), price, volume);
		}

		[Fact]
		public void DepthEventsBuildTheLevelIILadderAndAnUpdateChangesTheRowsVolume()
		{
			using (var host = new ChartHost())
			{
				// Inserts two levels on each side, then updates ask row 1 from 30 to 40.
				host.Play(new List<EventArgs>
				{
					Depth(MarketDataType.Ask, Operation.Insert, 0, 100.5, 20), Depth(MarketDataType.Ask, Operation.Insert, 1, 100.75, 30),
					Depth(MarketDataType.Bid, Operation.Insert, 0, 100.25, 25), Depth(MarketDataType.Bid, Operation.Insert, 1, 100.0, 35),
					Depth(MarketDataType.Ask, Operation.Update, 1, 100.75, 40),
				});
				var lii = host.Ad.AdMarketData.LiiPriceLadder;
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					// Row 0 of each side gives the inside prices.
					Assert.Equal(100.5, lii.AskPrice.Price);
					Assert.Equal(100.25, lii.BidPrice.Price);
					Assert.Equal(40, lii.GetPriceData(100.75, true).Volume(false));
					// The total uses the updated 40, not the 30 that was inserted first.
					Assert.Equal(20 + 40, lii.TotalAskBookVolume);
					Assert.Equal(25 + 35, lii.TotalBidBookVolume);
				}
			}
		}

		[Fact]
		public void ChartModesShowTheAuctionVisualizerAndTheBarsEachAsTheModeSays()
		{
			using (var host = new ChartHost())
			{
				// The flags are ordered: visualizer, inside auction column, Level II column, bars.
				Func<bool[]> shown = () => host.OnUi(() => new[] { host.Ad.AdAuctionVisualizer.Visible, host.Ad.AdAuctionVisualizer.AdIa.Visible, host.Ad.AdAuctionVisualizer.AdLii.Visible, host.Ad.AdBarsComponent.Visible });
				host.Run<A.ChartMode_HideAv>();
				Assert.Equal(new[] { false, false, false, true }, shown());
				host.Run<A.ChartMode_AvOnly>();
				Assert.Equal(new[] { true, true, true, false }, shown());
				host.Run<A.ChartMode_Full>();
				Assert.Equal(new[] { true, true, true, true }, shown());
			}
		}

		// Branches these jobs rest on

		[Fact]
		public void ABidRowTakenOffTheBookMovesTheInsideBidDownAndIsKeptAsALook()
		{
			using (var host = new ChartHost())
			{
				// The last two events remove row 0 from each side.
				host.Play(new List<EventArgs>
				{
					Depth(MarketDataType.Bid, Operation.Insert, 0, 100.25, 25), Depth(MarketDataType.Bid, Operation.Insert, 1, 100.0, 35),
					Depth(MarketDataType.Ask, Operation.Insert, 0, 100.5, 20), Depth(MarketDataType.Ask, Operation.Insert, 1, 100.75, 30),
					Depth(MarketDataType.Bid, Operation.Remove, 0, 100.25, 0), Depth(MarketDataType.Ask, Operation.Remove, 0, 100.5, 0),
				});
				var lii = host.Ad.AdMarketData.LiiPriceLadder;
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
						// Once row 0 is gone, the next rows become the inside prices.
						Assert.Equal(100.75, lii.AskPrice.Price);
					Assert.Equal(100.0, lii.BidPrice.Price);
					// The bool selects the side, true for ask, as in GetPriceData: each removed
					// inside price is still held as a look on its side.
					Assert.True(lii.GetLook(100.5, true).IsLook);
					Assert.True(lii.GetLook(100.25, false).IsLook);
				}
			}
		}

		[Fact]
		public void ChangingTheChartModeBringsBackTheAuctionVisualizerColumnsWhenBothWereOff()
		{
			using (var host = new ChartHost())
			{
				// Turning off both columns hides the whole visualizer.
				host.OnUi(() => { host.Ad.AdProps.Av.ShowIa = false; host.Ad.AdProps.Av.ShowLii = false; });
				Assert.False(host.OnUi(() => host.Ad.AdAuctionVisualizer.Visible));
				host.Run<A.ChartMode_AvOnly>();
				// Changing the mode turns both columns back on when both were off.
				Assert.True(host.Ad.AdProps.Av.ShowIa && host.Ad.AdProps.Av.ShowLii);
				Assert.True(host.OnUi(() => host.Ad.AdAuctionVisualizer.AdIa.Visible && host.Ad.AdAuctionVisualizer.AdLii.Visible));
			}
		}
	}
}
