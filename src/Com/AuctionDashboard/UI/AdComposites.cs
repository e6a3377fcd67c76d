/*
 * Lets the user mark ranges of bars on the chart and shows each range as a composite: a two-row
 * summary strip of volume, delta and absorption, plus two profile subcomponents. A two-click mouse
 * gesture sets a range's start and end bars. tryInsertCompositeComponent then trims, splits or
 * removes any existing ranges the new one overlaps, and keeps the live set in userComposites,
 * keyed by start bar id. One shared context menu serves every composite: it is pointed at
 * whichever composite opened it through its Tag, then changes that composite's display modes.
 * Ranges are saved as start/end times plus bar ids. Entries that cannot be rebuilt yet wait in two
 * pending dictionaries and are retried after back-fill. Price-scale maxima are recomputed after
 * every change, either per composite or shared when scaling together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using MouseGestures = Com.AuctionDashboard.UI.Forms.AdShortcutKeys.MouseGestures;

namespace Com.AuctionDashboard.UI {
	/// <summary>
	/// Root component that owns every CompositeComponent as a child, plus the shared menu, the
	/// persistence state and the click gesture that creates new ranges.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class AdComposites : AbstractAdUiComponent
	{
		/// <summary>
		/// An empty Point means "no click location". popUpCompositeContextMenuStrip then anchors
		/// the menu to the composite's button instead of the last click point.
		/// </summary>
		private Point compositeContextMenuStripClickLocation = new Point();
		/// <summary>
		/// Modifier keys of the add-composite gesture, read once in OnInitialize. OnTryConsumeClick
		/// matches every click against them.
		/// </summary>
		private MouseGestures.IMouseGestureModifiers addCompositeGesture;

		/// <summary>
		/// Keyed by each composite's StartBarId. The descending comparer makes Values enumerate the
		/// latest start first, so tryInsertCompositeComponent reverses a copy to scan in ascending
		/// order. SortedList.Add throws on a duplicate key, so two live composites can never share
		/// a start bar.
		/// </summary>
		private SortedList<int, CompositeComponent> userComposites = new SortedList<int, CompositeComponent>(new DescendingComparer<int>());
		/// <summary>
		/// Saved ranges, keyed by start bar id, that were read back but not yet rebuilt into
		/// composites. Each value is a PersistedComposite string. Null whenever empty.
		/// </summary>
		private SerializableDictionary<int, string> deSerializedComposites = null;
		/// <summary>
		/// Second pending set, read from the "AdComposites.SerializedComposites" property. Entries
		/// that still fail to rebuild are moved into deSerializedComposites when their key is free
		/// there.
		/// </summary>
		private SerializableDictionary<int, string> deSerializedComposites2 = null;

		/// <summary>
		/// One menu instance is shared by all composites; its Tag names the composite it currently
		/// acts on.
		/// </summary>
		private ContextMenuStrip compositeContextMenuStrip;

		/// <summary>
		/// Highlights queued for newly inserted composites. OnPlot draws each one that is still
		/// current.
		/// </summary>
		private TimeStampedEventArgsQueue<HilightEvent> highlightEvents;

		/// <summary>
		/// When true, updatePriceScaleVolumes gives every composite the same maxima, so their
		/// profiles are drawn on one common scale.
		/// </summary>
		private bool scaleCompositesTogether = false;

		/// <summary>
		/// Set by the first click of the add gesture and cleared once a composite is inserted or a
		/// non-matching click arrives.
		/// </summary>
		private bool altStartedComposite = false;
		/// <summary>
		/// Bar id hit by the first click, used as the start bar when the second click completes the
		/// range.
		/// </summary>
		private int altStartedCompositeBarId = 0;

		/// <summary>
		/// Minimum strip width for the long summary text; OnPlot of each composite compares its
		/// width to this. Recomputed from font metrics in setSizes.
		/// </summary>
		private float displayLimitedWidth;
		private float displayMinWidth;
		/// <summary>
		/// Shared maxima for scale-together mode. Index 0 is the largest unfiltered volume at any
		/// price and index 1 the largest filtered one.
		/// </summary>
		private float[] compositesScaleTogetherVolumes = new float[2];
		/// <summary>
		/// Shared down/up maxima: index 0 comes from GetMaxUpDownVolume(false), index 1 from
		/// GetMaxUpDownVolume(true).
		/// </summary>
		private float[] compositesScaleTogetherDownUpVolumes = new[] { 0f, 0f };
		/// <summary>
		/// Shared maximum for the composite profiles; only index 0 is filled, from
		/// CompositeProfileComponentMaxUpDownVolume.
		/// </summary>
		private float[] compositesScaleTogetherCompositeDownUpVolumes = new[] { 0f, 0f };

		#region Construction/Initialization/Disposal

		/// <summary>
		/// Only passes the dashboard and z-order to the base; all setup waits for OnInitialize.
		/// </summary>
		internal AdComposites(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
			: base(ad, plotZOrder)
		{

		}

		/// <summary>
		/// setSizes and the menu are prepared before deSerialize, which may already insert restored
		/// composites. The event subscriptions come last; OnDispose removes them again.
		/// </summary>
		protected override void OnInitialize()
		{
			addCompositeGesture = MouseGestures.GetModifiers(MouseGestures.MouseGesture.AddCompositeElementAtPrice);
			// Highlights linger for AdPlots.UserItemLingerTicks before the queue stops reporting
			// them.
			highlightEvents = new TimeStampedEventArgsQueue<HilightEvent>(AdPlots.UserItemLingerTicks);

			// Composites are only shown in the Full and BarChart display modes; handleChartEvent
			// applies the same rule when the mode changes.
			Visible = AdProps.Chart.DisplayMode == AdSettings.WndDisplayMode.Full || AdProps.Chart.DisplayMode == AdSettings.WndDisplayMode.BarChart;

			setSizes();
			createCompositeContextMenuStrip();
			deSerialize();

			AdEvents.StrategiesEvent += handleStrategiesEvent;
			AdEvents.ChartEvent += handleChartEvent;
			AdEvents.PlotElementsEvent += handlePlotElementsEvent;
			Ad.AdMarketData.SessionData.BackFilled += handleBackFilled;
			AdProps.Serializing += handleSerializing;
		}

		protected override void OnDispose()
		{
			AdEvents.StrategiesEvent -= handleStrategiesEvent;
			AdEvents.ChartEvent -= handleChartEvent;
			AdEvents.PlotElementsEvent -= handlePlotElementsEvent;
			Ad.AdMarketData.SessionData.BackFilled -= handleBackFilled;
		}

		/// <summary>
		/// When strategy settings change, each composite showing tab volume or tab delta (a policy
		/// other than None) follows the new global TrueAuctionBalanceVolumePolicy. Composites with
		/// policy None keep it. Scales are recomputed only if at least one composite changed.
		/// </summary>
		private void handleStrategiesEvent(object sender, AdStrategiesEventArgs e)
		{
			if (e.State == AdStrategiesEventArgsState.StrategiesSettingsChanged) {
				bool hadChange = false;
				foreach (CompositeComponent compositeComponent in userComposites.Values) {
					if (compositeComponent.ExpandedAbsorbedVolumePolicy != AbsorbedVolumePolicy.None
						&& compositeComponent.ExpandedAbsorbedVolumePolicy != AdProps.Strategies.TrueAuctionBalanceVolumePolicy) {
						compositeComponent.ExpandedAbsorbedVolumePolicy = AdProps.Strategies.TrueAuctionBalanceVolumePolicy;
						hadChange = true;
					}
				}
				if (hadChange) {
					updatePriceScaleVolumes();
				}
			}
		}
		/// <summary>
		/// Re-applies the display-mode visibility rule used in OnInitialize.
		/// </summary>
		private void handleChartEvent(object sender, AdChartEventArgs e)
		{
			if (e.State == AdChartEventArgsState.DisplayModeChanged) {
				Visible = AdProps.Chart.DisplayMode == AdSettings.WndDisplayMode.Full || AdProps.Chart.DisplayMode == AdSettings.WndDisplayMode.BarChart;
			}
		}

		/// <summary>
		/// Text widths depend on fonts, so the width thresholds and preferred height are
		/// recomputed.
		/// </summary>
		private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e)
		{
			if (e.State == AdPlotElementsEventArgsState.FontsChanged) {
				setSizes();
			}
		}


		/// <summary>
		/// After back-fill the market data is rebuilt, so every composite is recreated from its own
		/// start and end bar ids. On success it is reset in place; when the range is now empty or
		/// out of range, the composite is disposed. The values are copied first because
		/// CompositeComponent.OnDispose removes its own entry from userComposites. Pending entries
		/// are then retried, since the new data may now cover them. The work is posted to the UI
		/// thread.
		/// </summary>
		private void handleBackFilled(object sender, EventArgs e)
		{
			AdEvents.BeginInvokeOnUi(() => {
				CompositeComponent[] compositeComponents = new CompositeComponent[userComposites.Values.Count];
				userComposites.Values.CopyTo(compositeComponents, 0);
				foreach (CompositeComponent compositeComponent in compositeComponents) {
					IBarDataCompositeSortedOfCompositePairs composite;
					if (tryCreateComposite(compositeComponent.Composite.StartBarId, compositeComponent.Composite.EndBarId, out composite)) {
						compositeComponent.Reset(composite);
					} else {
						compositeComponent.Dispose();
					}
				}
				tryAddDeSerializedComposites();
				updatePriceScaleVolumes();
				Invalidate();
				AdChart.RefreshNowAsync();
			});
		}

		/// <summary>
		/// Produces two properties. "AdComposites.Composites" holds the live composites.
		/// "AdComposites.SerializedComposites" holds the pending ones, after pending-2 entries
		/// whose key is free are merged into pending-1. Example: pending-1 {100}, pending-2 {100,
		/// 200} gives pending-1 {100, 200} and leaves 100 in pending-2. An empty set removes its
		/// property, so stale data is not restored next time.
		/// </summary>
		private void handleSerializing(object sender, EventArgs e)
		{
			// Update in the persist dictionary whatever is left in memory
			if (deSerializedComposites == null) {
				deSerializedComposites = new SerializableDictionary<int, string>();
			}
			// Keys are collected and removed after the loop, because a dictionary cannot be
			// changed while it is being enumerated.
			List<int> removeIndicies = new List<int>();
			if (deSerializedComposites2 != null) {
				foreach (string serializedComposite2 in deSerializedComposites2.Values) {
					PersistedComposite persistedComposite2 = new PersistedComposite(serializedComposite2);
					if (!deSerializedComposites.ContainsKey(persistedComposite2.StartBarId)) {
						deSerializedComposites.Add(persistedComposite2.StartBarId, serializedComposite2);
						removeIndicies.Add(persistedComposite2.StartBarId);
					}
				}
				foreach (int removeIndicie in removeIndicies) {
					deSerializedComposites2.Remove(removeIndicie);
				}
				if (deSerializedComposites2.Count == 0) {
					deSerializedComposites2 = null;
				}
			}
			if (deSerializedComposites.Count == 0) {
				deSerializedComposites = null;
			}


			if (userComposites.Count > 0) {
				try {
					// Keys are the composites' start bar ids, which are unique because they are
					// also userComposites' keys. Values carry both times and bar ids.
					SerializableDictionary<int, string> dictionary = new SerializableDictionary<int, string>(userComposites.Count);
					foreach (CompositeComponent compositeComponent in userComposites.Values) {
						dictionary.Add(compositeComponent.Composite.StartBarId, new PersistedComposite(compositeComponent.Composite).CreateSerializableString());
					}
					using (StringWriter stringWriter = new StringWriter()) {
						XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<int, string>));
						serializer.Serialize(stringWriter, dictionary);
						stringWriter.Flush();
						AdProps.AddSerialized("AdComposites.Composites", stringWriter.ToString());
					}
				} catch (Exception ex) {
					Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "AdComposites.handleSerializing(): caught exception trying to serialize composites.");
				}
			} else {
				// With no live composites the property is removed rather than stored empty.
				AdProps.RemoveSerialized("AdComposites.Composites");
			}

			if (deSerializedComposites != null && deSerializedComposites.Count > 0) {
				try {
					using (StringWriter stringWriter = new StringWriter()) {
						XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<int, string>));
						serializer.Serialize(stringWriter, deSerializedComposites);
						stringWriter.Flush();
						AdProps.AddSerialized("AdComposites.SerializedComposites", stringWriter.ToString());
					}
				} catch (Exception ex) {
					Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "AdComposites.handleSerializing(): caught exception trying to serialize deserialized composites.");
				}
			} else {
				AdProps.RemoveSerialized("AdComposites.SerializedComposites");
			}
		}


		/// <summary>
		/// Reads both properties as int-to-string dictionaries. If a read yields null or throws,
		/// tryDeSerializeOld retries the same text as the older int-to-int format. Only when that
		/// also fails is a warning logged and the target set to null. Whatever was read is then
		/// handed to tryAddDeSerializedComposites for rebuilding.
		/// </summary>
		private void deSerialize()
		{
			string serialized;
			if (AdProps.TryGetSerialized("AdComposites.Composites", out serialized) && !string.IsNullOrEmpty(serialized)) {
				try {
					using (StringReader stringReader = new StringReader(serialized)) {
						XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<int, string>));
						deSerializedComposites = serializer.Deserialize(stringReader) as SerializableDictionary<int, string>;
					}
					if (deSerializedComposites == null && !tryDeSerializeOld(serialized, ref deSerializedComposites)) {
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdComposites.deSerialize(): got null dictionary while restoring composites.");
						deSerializedComposites = null;
					}
				} catch (Exception ex) {
					if (!tryDeSerializeOld(serialized, ref deSerializedComposites)) {
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "AdComposites.deSerialize(): caught exception trying to restore composites.");
						deSerializedComposites = null;
					}
				}
			}
			if (AdProps.TryGetSerialized("AdComposites.SerializedComposites", out serialized) && !string.IsNullOrEmpty(serialized)) {
				try {
					using (StringReader stringReader = new StringReader(serialized)) {
						XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<int, string>));
						deSerializedComposites2 = serializer.Deserialize(stringReader) as SerializableDictionary<int, string>;
					}
					if (deSerializedComposites2 == null && !tryDeSerializeOld(serialized, ref deSerializedComposites2)) {
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdComposites.deSerialize(): got null dictionary while restoring deserialized composites.");
						deSerializedComposites2 = null;
					}
				} catch (Exception ex) {
					if (!tryDeSerializeOld(serialized, ref deSerializedComposites2)) {
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex, "AdComposites.deSerialize(): caught exception trying to restore deserialized composites.");
						deSerializedComposites2 = null;
					}
				}
			}
			tryAddDeSerializedComposites();
		}

		/// <summary>
		/// Converts the older format, which mapped start bar id to end bar id, into
		/// PersistedComposite strings keyed by start bar id, using the current bars to derive
		/// times. Returns false only when the text cannot be read in that shape. It returns true
		/// even if every entry is skipped. Example: with AdBars.Count 500, the pair (480, 520) is
		/// skipped because 520 is not below 500.
		/// </summary>
		private bool tryDeSerializeOld(string adPropsSerialized, ref SerializableDictionary<int, string> target)
		{
			SerializableDictionary<int, int> old;
			try {
				using (StringReader stringReader = new StringReader(adPropsSerialized)) {
					XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<int, int>));
					old = serializer.Deserialize(stringReader) as SerializableDictionary<int, int>;
				}
				if (old == null) {
					return false;
				}
			} catch (Exception) {
				return false;
			}
			if (target == null) {
				target = new SerializableDictionary<int, string>();
			}
			foreach (KeyValuePair<int, int> kvp in old) {
				// Ignore bad or absurd entries
				if (kvp.Key >= 0 && kvp.Key < AdBars.Count && kvp.Value >= 0 && kvp.Value < AdBars.Count) {
					PersistedComposite composite = new PersistedComposite(kvp.Key, kvp.Value, this.AdBars);
					// Existing entries win: an old pair whose start id is already present is not
					// added.
					if (!target.ContainsKey(composite.StartBarId)) {
						target.Add(composite.StartBarId, composite.CreateSerializableString());
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Pending ranges are rebuilt from their saved times rather than their bar ids, so they
		/// land on the right bars even when bar numbering differs. Pending-1 successes are inserted
		/// and dropped from the pending set. Pending-2 successes are inserted; failures move into
		/// pending-1 if that key is free, otherwise they stay in pending-2. Both sets end as null
		/// when emptied. Removal uses StartBarId, which matches the keys written by
		/// handleSerializing and tryDeSerializeOld.
		/// </summary>
		private void tryAddDeSerializedComposites()
		{
			List<int> removeIndicies = new List<int>();
			if (deSerializedComposites != null) {
				foreach (string serializedComposite in deSerializedComposites.Values) {
					PersistedComposite persistedComposite = new PersistedComposite(serializedComposite);
					IBarDataCompositeSortedOfCompositePairs composite;
					if (tryCreateComposite(persistedComposite.StartTime, persistedComposite.EndTime, out composite)) {
						tryInsertCompositeComponent(composite);
						removeIndicies.Add(persistedComposite.StartBarId);
					}
				}
				foreach (int removeIndicie in removeIndicies) {
					deSerializedComposites.Remove(removeIndicie);
				}
			} else {
				// Pending-1 is created here so pending-2 failures have somewhere to go; it is
				// nulled again below if nothing lands in it.
				deSerializedComposites = new SerializableDictionary<int, string>();
			}

			// Try to incorporate deserializedComposites2
			// Add successful attempts to userComposites
			// Add unsuccessful attempts back into deserializedComposites
			removeIndicies.Clear();
			if (deSerializedComposites2 != null) {
				foreach (string serializedComposite2 in deSerializedComposites2.Values) {
					PersistedComposite persistedComposite2 = new PersistedComposite(serializedComposite2);
					IBarDataCompositeSortedOfCompositePairs composite;
					if (tryCreateComposite(persistedComposite2.StartTime, persistedComposite2.EndTime, out composite)) {
						tryInsertCompositeComponent(composite);
						removeIndicies.Add(persistedComposite2.StartBarId);
					} else {
						if (!deSerializedComposites.ContainsKey(persistedComposite2.StartBarId)) {
							deSerializedComposites.Add(persistedComposite2.StartBarId, serializedComposite2);
							removeIndicies.Add(persistedComposite2.StartBarId);
						}
					}
				}
				foreach (int removeIndicie in removeIndicies) {
					deSerializedComposites2.Remove(removeIndicie);
				}
			}
			if (deSerializedComposites2 != null && deSerializedComposites2.Count == 0) {
				deSerializedComposites2 = null;
			}
			if (deSerializedComposites != null && deSerializedComposites.Count == 0) {
				deSerializedComposites = null;
			}


		}
		#endregion


		/// <summary>
		/// Builds the shared menu once. Every handler acts on contextMenuStripTag, the composite
		/// set by setupContextMenuStripFor just before the popup. After changing it, a handler
		/// calls setup again so the check marks match the new state. The item names given here are
		/// the keys setupContextMenuStripFor looks up, so renaming one breaks that lookup.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void createCompositeContextMenuStrip()
		{
			compositeContextMenuStrip = new ContextMenuStrip();

			// CheckOnClick flips the check first, so the handler reads the new state from the
			// sender.
			ToolStripMenuItem hideProfileMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_HideProfile_Text, null, delegate(object sender, EventArgs e) {
				contextMenuStripTag.IsProfileHidden = ((ToolStripMenuItem) sender).Checked;
				setupContextMenuStripFor(contextMenuStripTag);
				AdChart.RefreshNowAsync();
			}, "hideProfile") {
				CheckOnClick = true
			};

			ToolStripMenuItem expandMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_Expand_Text, null, delegate(object sender, EventArgs e) {
				contextMenuStripTag.IsExpanded = ((ToolStripMenuItem) sender).Checked;
				setupContextMenuStripFor(contextMenuStripTag);
				AdChart.RefreshNowAsync();
			}, "expand") {
				CheckOnClick = true
			};

			// Disposing the composite removes it from userComposites, so the scales are recomputed
			// without it.
			ToolStripMenuItem removeCompositeMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_Delete_Text, null, delegate(object sender, EventArgs e) {
				contextMenuStripTag.Dispose();
				updatePriceScaleVolumes();
				AdChart.RefreshNowAsync();
			}, "delete") {
				CheckOnClick = false
			};

			// Saves the tagged composite's expanded display mode, volume display, absorbed-volume
			// policy and Level 1 mode as defaults. Composites read these defaults when their
			// subcomponents initialize.
			ToolStripMenuItem resetExpandedDefaults = new ToolStripMenuItem(AdResources.Composites_ContextMenu_SetExpandedDefaults_Text, null, delegate(object sender, EventArgs e) {
				Persisted.PersistExpandedDefaultsFrom(contextMenuStripTag);
			}, "saveDefaults") {
				CheckOnClick = false
			};

			// The display-mode and volume items act as radio buttons. CheckOnClick is off, a click
			// on an already checked item does nothing, and setupContextMenuStripFor unchecks the
			// others.
			ToolStripMenuItem expandedDisplayArea_ProfilesMenuItem = new ToolStripMenuItem(AdResources.BarDisplayMode_Profiles_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedDisplayMode = AdSettings.BarDisplayMode.Profiles;
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showProfilesOnly") {
				CheckOnClick = false
			};


			ToolStripMenuItem expandedDisplayArea_ProfilesAndTextMenuItem = new ToolStripMenuItem(AdResources.BarDisplayMode_TextAndProfiles_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedDisplayMode = AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles;
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showTextAndProfiles") {
				CheckOnClick = false
			};

			ToolStripMenuItem expandedDisplayArea_TextAndTrueAuctionDeltaMenuItem = new ToolStripMenuItem(AdResources.BarDisplayMode_TextAndTrueAuctionDelta_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedDisplayMode = AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice;
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showTextAndTad") {
				CheckOnClick = false
			};

			// Market volume and tab volume both use the Volume display. They differ only in the
			// policy: None here, the global policy for tab volume. setupContextMenuStripFor tells
			// them apart the same way.
			ToolStripMenuItem expandedDisplayArea_MarketVolume = new ToolStripMenuItem(AdResources.VolumeDisplay_MarketVolume_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.Volume;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showMarketVolume") {
				CheckOnClick = false
			};

			ToolStripMenuItem expandedDisplayArea_MarketDelta = new ToolStripMenuItem(AdResources.VolumeDisplay_MarketDelta_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.Delta;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showMarketDelta") {
				CheckOnClick = false
			};

			// Tab variants copy the current global TrueAuctionBalanceVolumePolicy;
			// handleStrategiesEvent keeps it in step afterwards.
			ToolStripMenuItem expandedDisplayArea_TabVolume = new ToolStripMenuItem(AdResources.VolumeDisplay_TabVolume_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.Volume;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AdProps.Strategies.TrueAuctionBalanceVolumePolicy;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showTabVolume") {
				CheckOnClick = false
			};

			ToolStripMenuItem expandedDisplayArea_TabDelta = new ToolStripMenuItem(AdResources.VolumeDisplay_TabDelta_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.Delta;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AdProps.Strategies.TrueAuctionBalanceVolumePolicy;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showTabDelta") {
				CheckOnClick = false
			};
			// The remaining volume displays all reset the policy to None, so they never count as
			// tab volume.
			ToolStripMenuItem expandedDisplayArea_TrueAuctionDeltaMenuItem = new ToolStripMenuItem(AdResources.VolumeDisplay_TrueAuctionDelta_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.TrueAuctionDelta;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showTrueAuctionDelta") {
				CheckOnClick = false
			};

			ToolStripMenuItem expandedDisplayArea_BarsBalanceMenuItem = new ToolStripMenuItem(AdResources.VolumeDisplay_Absorption_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.Absorption;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showAbsorption") {
				CheckOnClick = false
			};
			ToolStripMenuItem expandedDisplayArea_BalanceMenuItem = new ToolStripMenuItem(AdResources.VolumeDisplay_AbsorptionDelta_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.AbsorptionDelta;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showAbsorptionDelta") {
				CheckOnClick = false
			};


			ToolStripMenuItem expandedDisplayArea_WatsMenuItem = new ToolStripMenuItem(AdResources.VolumeDisplay_WeightedAverageTradeSize_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showWats") {
				CheckOnClick = false
			};

			ToolStripMenuItem expandedDisplayArea_AtsMenuItem = new ToolStripMenuItem(AdResources.VolumeDisplay_AverageTradeSize_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.AverageTradeSize;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "showAts") {
				CheckOnClick = false
			};

			ToolStripMenuItem expandedDisplayArea_MtsMenuItem = new ToolStripMenuItem(AdResources.VolumeDisplay_MaxTradeSize_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.ExpandedVolumeDisplay = AdSettings.VolumeDisplayMode.MaxTradeSize;
					contextMenuStripTag.ExpandedAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					setupContextMenuStripFor(contextMenuStripTag);
					updatePriceScaleVolumes();
					AdChart.RefreshNowAsync();
				}
			}, "showMts") {
				CheckOnClick = false
			};

			// Level 1 mode 0 shows cumulative initial accepted depth per side, as computed in
			// CompositeProfileComponentImpl.GetVolume.
			ToolStripMenuItem level1DisplayBidOfferMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_Level1DisplayBidOffer_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.Level1DisplayMode = 0;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "level1DisplayBidOffer") {
				CheckOnClick = false
			};

			// Mode 1 shows absorbed offers and bids at each price.
			ToolStripMenuItem level1DisplayAbsorptionMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_Level1DisplayAbsorption_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.Level1DisplayMode = 1;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "level1DisplayAbsorption") {
				CheckOnClick = false
			};

			// Mode 2 shows depth minus the volume traded on that side, clamped at zero.
			ToolStripMenuItem level1DisplayBidOfferMinusVolumeMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_Level1DisplayBidOfferMinusVolume_Text, null, delegate(object sender, EventArgs e) {
				if (!((ToolStripMenuItem) sender).Checked) {
					((ToolStripMenuItem) sender).Checked = true;
					contextMenuStripTag.Level1DisplayMode = 2;
					updatePriceScaleVolumes();
					setupContextMenuStripFor(contextMenuStripTag);
					AdChart.RefreshNowAsync();
				}
			}, "level1DisplayBidOfferMinusVolume") {
				CheckOnClick = false
			};


			// Top level: header, Expand, the expanded-display submenu, Hide Profile, Delete, then
			// the two shared actions.
			AdContextMenuStripHelper.InsertHeaderLabel(AdResources.Composites_ContextMenu_Composite_Text, compositeContextMenuStrip.Items);
			compositeContextMenuStrip.Items.Add(expandMenuItem);

			// Named "volumeMenu" so setupContextMenuStripFor can reach the volume items inside the
			// expanded-display submenu.
			ToolStripMenuItem expandedDisplayArea_VolumeDisplay = new ToolStripMenuItem(AdResources.ContextMenu_Volume_Text, null, new ToolStripItem[] {
				expandedDisplayArea_MarketVolume, 
				expandedDisplayArea_MarketDelta,
				expandedDisplayArea_TabVolume,  
				expandedDisplayArea_TabDelta,
				new ToolStripSeparator(), 
				expandedDisplayArea_TrueAuctionDeltaMenuItem,
				new ToolStripSeparator(),
				expandedDisplayArea_BarsBalanceMenuItem,
				expandedDisplayArea_BalanceMenuItem,
				new ToolStripSeparator(), 
				expandedDisplayArea_WatsMenuItem,
				expandedDisplayArea_AtsMenuItem,
				expandedDisplayArea_MtsMenuItem
			}) {
				Name = "volumeMenu"
			};

			// Named "expandedDisplayMenu"; setupContextMenuStripFor enables it only while the
			// composite is expanded.
			ToolStripMenuItem expandedDisplayAreaModeMenuItem = new ToolStripMenuItem(AdResources.Composites_ContextMenu_ExpandedDisplay_Text, null, new ToolStripItem[] {
				expandedDisplayArea_ProfilesMenuItem,
				expandedDisplayArea_ProfilesAndTextMenuItem,
				expandedDisplayArea_TextAndTrueAuctionDeltaMenuItem,
				new ToolStripSeparator(), 
				expandedDisplayArea_VolumeDisplay,
				new ToolStripSeparator(), 
				level1DisplayBidOfferMenuItem, 
				level1DisplayAbsorptionMenuItem, 
				level1DisplayBidOfferMinusVolumeMenuItem,
				new ToolStripSeparator(), 
				resetExpandedDefaults
			}) {
				Name = "expandedDisplayMenu"
			};

			compositeContextMenuStrip.Items.Add(expandedDisplayAreaModeMenuItem);

			compositeContextMenuStrip.Items.Add(hideProfileMenuItem);
			compositeContextMenuStrip.Items.Add(new ToolStripSeparator());
			compositeContextMenuStrip.Items.Add(removeCompositeMenuItem);
			compositeContextMenuStrip.Items.Add(new ToolStripSeparator());


			// Scale-together and delete-all come from the shared action registry instead of local
			// handlers.
			compositeContextMenuStrip.Items.Add(AdActions.GetAction(typeof(Composites_ScaleTogether)).CreateToolStripMenuItem());
			ToolStripMenuItem itsClearAll = AdActions.GetAction(typeof(Composites_DeleteAll)).CreateToolStripMenuItem();
			compositeContextMenuStrip.Items.Add(itsClearAll);

			// Keeps the menu open between clicks by reopening it through
			// popUpCompositeContextMenuStrip. The delete and clear-all items are passed separately
			// from the item list.
			AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(compositeContextMenuStrip.Items, popUpCompositeContextMenuStrip, removeCompositeMenuItem, itsClearAll);
		}

		/// <summary>
		/// Cast of the menu's Tag; null until setupContextMenuStripFor has run once.
		/// </summary>
		private CompositeComponent contextMenuStripTag
		{
			get { return (CompositeComponent) compositeContextMenuStrip.Tag; }
		}

		/// <summary>
		/// Must run before every popup. It resets the click location to empty, so a
		/// button-triggered popup anchors to the button. It also makes owner the menu's target and
		/// copies owner's state into every check mark. The button highlight tracks IsExpanded.
		/// </summary>
		private void setupContextMenuStripFor(CompositeComponent owner)
		{
			compositeContextMenuStripClickLocation = new Point();

			compositeContextMenuStrip.Tag = owner;
			contextMenuStripTag.PopUpButton.Highlighted = owner.IsExpanded;

			((ToolStripMenuItem) compositeContextMenuStrip.Items["hideProfile"]).Checked = owner.IsProfileHidden;
			((ToolStripMenuItem) compositeContextMenuStrip.Items["expand"]).Checked = owner.IsExpanded;

			ToolStripMenuItem expandedDisplayMenu = (ToolStripMenuItem) compositeContextMenuStrip.Items["expandedDisplayMenu"];
			expandedDisplayMenu.Enabled = owner.IsExpanded;

			((ToolStripMenuItem) expandedDisplayMenu.DropDownItems["showTextAndTad"]).Checked = owner.ExpandedDisplayMode == (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice);
			((ToolStripMenuItem) expandedDisplayMenu.DropDownItems["showTextAndProfiles"]).Checked = owner.ExpandedDisplayMode == (AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles);
			((ToolStripMenuItem) expandedDisplayMenu.DropDownItems["showProfilesOnly"]).Checked = owner.ExpandedDisplayMode == (AdSettings.BarDisplayMode.Profiles);

			// Market and tab entries share VolumeDisplay values and are told apart only by whether
			// the policy is None.
			ToolStripMenuItem volumeMenuStripItem = (ToolStripMenuItem) expandedDisplayMenu.DropDownItems["volumeMenu"];
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showMarketVolume"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.Volume && owner.ExpandedAbsorbedVolumePolicy == AbsorbedVolumePolicy.None;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showMarketDelta"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.Delta && owner.ExpandedAbsorbedVolumePolicy == AbsorbedVolumePolicy.None;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showTabVolume"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.Volume && owner.ExpandedAbsorbedVolumePolicy != AbsorbedVolumePolicy.None;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showTabDelta"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.Delta && owner.ExpandedAbsorbedVolumePolicy != AbsorbedVolumePolicy.None;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showTrueAuctionDelta"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.TrueAuctionDelta;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showAbsorption"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.Absorption;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showAbsorptionDelta"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.AbsorptionDelta;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showWats"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showAts"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.AverageTradeSize;
			((ToolStripMenuItem) volumeMenuStripItem.DropDownItems["showMts"]).Checked = owner.ExpandedVolumeDisplay == AdSettings.VolumeDisplayMode.MaxTradeSize;

			((ToolStripMenuItem) expandedDisplayMenu.DropDownItems["level1DisplayBidOffer"]).Checked = owner.Level1DisplayMode == 0;
			((ToolStripMenuItem) expandedDisplayMenu.DropDownItems["level1DisplayAbsorption"]).Checked = owner.Level1DisplayMode == 1;
			((ToolStripMenuItem) expandedDisplayMenu.DropDownItems["level1DisplayBidOfferMinusVolume"]).Checked = owner.Level1DisplayMode == 2;
		}

		/// <summary>
		/// With no stored click location the menu opens at the button, otherwise at the last click.
		/// That lets the keep-open reopen return to the same spot.
		/// </summary>
		private void popUpCompositeContextMenuStrip()
		{
			if (compositeContextMenuStripClickLocation == new Point()) {
				contextMenuStripTag.PopUpButton.PopupContextMenuStrip(compositeContextMenuStrip, ToolStripDropDownDirection.AboveRight);
			} else {
				contextMenuStripTag.PopUpButton.PopupContextMenuStrip(compositeContextMenuStrip, compositeContextMenuStripClickLocation, ToolStripDropDownDirection.AboveRight);
			}
		}

		/// <summary>
		/// Stores the location first so later reopens without a location use the same point.
		/// </summary>
		private void popUpCompositeContextMenuStrip(Point location)
		{
			compositeContextMenuStripClickLocation = location;
			contextMenuStripTag.PopUpButton.PopupContextMenuStrip(compositeContextMenuStrip, compositeContextMenuStripClickLocation, ToolStripDropDownDirection.AboveRight);
		}

		#region Public Methods and Properties
		/// <summary>
		/// Setting the same value does nothing. A change recomputes the scales, refreshes the chart
		/// and raises PropertyChanged.
		/// </summary>
		internal bool ScaleCompositesTogether
		{
			get { return scaleCompositesTogether; }
			set {
				if (scaleCompositesTogether == value) {
					return;
				}
				scaleCompositesTogether = value;
				updatePriceScaleVolumes();
				AdChart.RefreshNowAsync();
				OnPropertyChanged("ScaleCompositesTogether");
			}
		}

		/// <summary>
		/// Works on a copy because each Dispose removes its entry from userComposites. Pending-1 is
		/// also cleared so those ranges are not restored later; pending-2 is left as is.
		/// </summary>
		internal void DeleteAllUserComposites()
		{
			CompositeComponent[] theComposites = new CompositeComponent[userComposites.Values.Count];
			userComposites.Values.CopyTo(theComposites, 0);
			foreach (CompositeComponent composite in theComposites) {
				composite.Dispose();
			}
			deSerializedComposites = null;
			updatePriceScaleVolumes();
			AdChart.RefreshNowAsync();
		}

		/// <summary>
		/// True when an expanded composite with a visible bar profile spans barId, with both ends
		/// included. Example: a range 10..20 covers bars 10 and 20 but not 21.
		/// </summary>
		internal bool IsBarCovered(int barId)
		{
			foreach (CompositeComponent composite in userComposites.Values) {
				if (composite.IsExpanded && composite.BarProfileComponent.Visible && barId >= composite.Composite.StartBarId && barId <= composite.Composite.EndBarId) {
					return true;
				}
			}
			return false;
		}

		internal bool TryHandleClick(AdEventManager.AdMouseEventArgs evt)
		{
			return OnTryConsumeClick(evt);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Height fits the two summary rows of DeltaRectHeight each plus 2 px; width is unbounded
		/// so the parent sets it. displayLimitedWidth allows two long text widths, four digits and
		/// a button.
		/// </summary>
		private void setSizes()
		{
			displayLimitedWidth = AdPlots.LimitedTextWidth + AdPlots.LimitedTextWidth + AdPlots.DigitWidth + AdPlots.DigitWidth + AdPlots.DigitWidth + AdPlots.DigitWidth + +AdPlots.ChartButtonSquareSize.Width + 5;
			displayMinWidth = AdPlots.MinTextWidth + AdPlots.DigitWidth + AdPlots.DigitWidth + AdPlots.ChartButtonSquareSize.Width + 5;

			PreferredSize = new SizeF(float.MaxValue, AdPlots.DeltaRectHeight * 2 + 2);
		}

		/// <summary>
		/// The root draws only the fading highlights; each composite draws its own strip.
		/// Highlights of disposed or not-yet-initialized composites are skipped.
		/// </summary>
		protected override void OnPlot()
		{
			foreach (HilightEvent hilightEvent in highlightEvents.CurrentEvents) {
				if (hilightEvent.CompositeComponent != null && !hilightEvent.CompositeComponent.IsDisposed && hilightEvent.CompositeComponent.IsInitialized) {
					DrawVerticalGradientRectInset(hilightEvent.CompositeComponent.GetHighlightRect(), AdPlots.InfoHighlightBrush, AdPlots.InfoHighlightDimBrush, AdPlots.ControlDimPen);
				}
			}

		}

		/// <summary>
		/// Recomputes the maxima that set each profile's horizontal scale. New arrays are allocated
		/// each call, so arrays handed out earlier are never changed in place. Scale-together
		/// example: composites with top volumes of 1200 and 800 both receive [1200, …], and the
		/// smaller one draws at two-thirds width. Otherwise each composite gets its own arrays
		/// filled from its own data.
		/// </summary>
		private void updatePriceScaleVolumes()
		{
			compositesScaleTogetherVolumes = new float[] {0f, 0f};
			compositesScaleTogetherDownUpVolumes = new[] { 0f, 0f };
			compositesScaleTogetherCompositeDownUpVolumes = new[] { 0f, 0f };
			if (scaleCompositesTogether) {
				PriceData priceData;
				foreach (CompositeComponent composite in userComposites.Values) {
					// Missing price data leaves the running maximum unchanged.
					priceData = composite.Composite.CompositeBarData.GetOfMaxVolumePrice(AbsorbedVolumePolicy.None);
					if (priceData != null) {
						compositesScaleTogetherVolumes[0] = Math.Max(compositesScaleTogetherVolumes[0], priceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None));
					}
					if (composite.Composite.CompositeBarData.MaxVolumePriceFiltered != null) {
						compositesScaleTogetherVolumes[1] = Math.Max(compositesScaleTogetherVolumes[1], composite.Composite.CompositeBarData.MaxVolumePriceFiltered.Volume(TickType.Total, true));
					}
					compositesScaleTogetherDownUpVolumes[0] = Math.Max(compositesScaleTogetherDownUpVolumes[0], composite.Composite.CompositeBarData.GetMaxUpDownVolume(false));
					compositesScaleTogetherDownUpVolumes[1] = Math.Max(compositesScaleTogetherDownUpVolumes[1], composite.Composite.CompositeBarData.GetMaxUpDownVolume(true));
					compositesScaleTogetherCompositeDownUpVolumes[0] = Math.Max(compositesScaleTogetherCompositeDownUpVolumes[0], composite.CompositeProfileComponentMaxUpDownVolume);
				}
				// In scale-together mode every composite receives the same array instances.
				foreach (CompositeComponent composite in userComposites.Values) {
					composite.BarProfileComponent.PriceScaleVolumes = compositesScaleTogetherVolumes;
					composite.BarProfileComponent.PriceScaleDownUpVolumes = compositesScaleTogetherDownUpVolumes;
					composite.CompositeProfileComponent.PriceScaleDownUpVolumes = compositesScaleTogetherCompositeDownUpVolumes;
				}
			} else {
				PriceData priceData;
				foreach (CompositeComponent composite in userComposites.Values) {
					// Fresh arrays per composite keep the composites from sharing scale values.
					composite.BarProfileComponent.PriceScaleVolumes = new float[2];
					composite.BarProfileComponent.PriceScaleDownUpVolumes = new float[2];
					composite.CompositeProfileComponent.PriceScaleDownUpVolumes = new float[2];
					priceData = composite.Composite.CompositeBarData.GetOfMaxVolumePrice(AbsorbedVolumePolicy.None);
					if (priceData != null) {
						composite.BarProfileComponent.PriceScaleVolumes[0] = priceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
					} else {
						composite.BarProfileComponent.PriceScaleVolumes[0] = 0;
					}
					if (composite.Composite.CompositeBarData.MaxVolumePriceFiltered != null) {
						composite.BarProfileComponent.PriceScaleVolumes[1] = composite.Composite.CompositeBarData.MaxVolumePriceFiltered.Volume(TickType.Total, true);
					} else {
						composite.BarProfileComponent.PriceScaleVolumes[1] = 0;
					}
					composite.BarProfileComponent.PriceScaleDownUpVolumes[0] = composite.Composite.CompositeBarData.GetMaxUpDownVolume(false);
					composite.BarProfileComponent.PriceScaleDownUpVolumes[1] = composite.Composite.CompositeBarData.GetMaxUpDownVolume(true);
					composite.CompositeProfileComponent.PriceScaleDownUpVolumes[0] = composite.CompositeProfileComponentMaxUpDownVolume;
				}
			}
		}

		/// <summary>
		/// Inserts a new composite and cuts back the existing ones it overlaps; always returns
		/// true. Existing composites are scanned in ascending start order. The scan stops at the
		/// first one starting after the new end, and skips those ending before the new start. The
		/// ±1 thresholds treat an old composite as fully covered when at most one bar of it would
		/// remain outside the new range.
		/// </summary>
		private bool tryInsertCompositeComponent(IBarDataCompositeSortedOfCompositePairs newComposite)
		{
			CompositeComponent newCompositeComponent = new CompositeComponent(Ad, this, newComposite);
			CompositeComponent splitRightComposite = null;
			CompositeComponent splitLeftComposite = null;
			CompositeComponent leftRemainderComposite = null;
			CompositeComponent rightRemainderComposite = null;
			// check for overlap and chop, dispose as necessary
			if (userComposites.Count > 0) {
				CompositeComponent[] compositeComponents = new CompositeComponent[userComposites.Values.Count];
				userComposites.Values.CopyTo(compositeComponents, 0);
				Array.Reverse(compositeComponents);
				List<CompositeComponent> containedComposites = new List<CompositeComponent>();
				CompositeComponent rightOverlapComposite = null;
				CompositeComponent leftOverlapComposite = null;
				CompositeComponent containsComposite = null;
				// Examples with old range 10..20. New 15..30 is a right overlap, leaving a
				// remainder of 10..14. New 5..19 counts as contained, so the old composite is
				// disposed and bar 20 is dropped. With old 10..30, new 15..20 contains-splits it
				// into 10..14 and 21..30.
				foreach (CompositeComponent oldComposite in compositeComponents) {
					if (newComposite.EndBarId < oldComposite.Composite.StartBarId) {
						break;
					} else {
						if (newComposite.StartBarId > oldComposite.Composite.EndBarId) {
							continue; // don't care
						} else {
							if (newComposite.StartBarId < oldComposite.Composite.StartBarId) { // overlap left or contained
								if (newComposite.EndBarId < oldComposite.Composite.EndBarId - 1) {
									leftOverlapComposite = oldComposite; //overlap left
									// A left overlap or a containing composite ends the scan,
									// because later composites start after it.
									break;
								} else {
									containedComposites.Add(oldComposite); // old composite completely covered by the new one
								}
							} else {
								if (newComposite.StartBarId > oldComposite.Composite.StartBarId + 1) {
									if (newComposite.EndBarId < oldComposite.Composite.EndBarId - 1) {
										containsComposite = oldComposite; // old composite contains the new one, split it
										break;
									} else {
										rightOverlapComposite = oldComposite; // overlap right
									}
								} else {
									if (newComposite.EndBarId < oldComposite.Composite.EndBarId - 1) {
										leftOverlapComposite = oldComposite; // overlap left
										break;
									} else {
										containedComposites.Add(oldComposite); // old composite completely covered by the new one
									}
								}
							}
						}
					}
				}
				// Old composites are disposed before any Add below. Their OnDispose frees their
				// keys, and a left remainder reuses the disposed composite's start id, which
				// SortedList.Add would reject as a duplicate.
				foreach (CompositeComponent containedComposite in containedComposites) {
					containedComposite.Dispose();
				}
				if (containsComposite != null) {
					if (newComposite.EndBarId < containsComposite.Composite.EndBarId - 1) {
						IBarDataCompositeSortedOfCompositePairs coc;
						// Remainders are built by bar id; if the remainder has no data,
						// tryCreateComposite fails and that part is simply dropped.
						if (tryCreateComposite(newComposite.EndBarId + 1, containsComposite.Composite.EndBarId, out coc)) {
							splitRightComposite = new CompositeComponent(Ad, this, coc);
						}
					}
					if (newComposite.StartBarId > containsComposite.Composite.StartBarId + 1) {
						IBarDataCompositeSortedOfCompositePairs c;
						if (tryCreateComposite(containsComposite.Composite.StartBarId, newComposite.StartBarId - 1, out c)) {
							splitLeftComposite = new CompositeComponent(Ad, this, c);
						}
					}
					containsComposite.Dispose();
				}
				if (rightOverlapComposite != null) {
					if (newComposite.StartBarId > rightOverlapComposite.Composite.StartBarId + 1) {
						IBarDataCompositeSortedOfCompositePairs c;
						if (tryCreateComposite(rightOverlapComposite.Composite.StartBarId, newComposite.StartBarId - 1, out c)) {
							leftRemainderComposite = new CompositeComponent(Ad, this, c);
						}
					}
					rightOverlapComposite.Dispose();
				}
				if (leftOverlapComposite != null) {
					if (newComposite.EndBarId < leftOverlapComposite.Composite.EndBarId - 1) {
						IBarDataCompositeSortedOfCompositePairs c;
						if (tryCreateComposite(newComposite.EndBarId + 1, leftOverlapComposite.Composite.EndBarId, out c)) {
							rightRemainderComposite = new CompositeComponent(Ad, this, c);
						}
					}
					leftOverlapComposite.Dispose();
				}
			}
			userComposites.Add(newComposite.StartBarId, newCompositeComponent);
			AddChild(newCompositeComponent);
			// While this component is still initializing, the child is only added here and not
			// initialized.
			if (!Initializing) {
				newCompositeComponent.Initialize();
			}
			if (splitRightComposite != null) {
				userComposites.Add(splitRightComposite.Composite.StartBarId, splitRightComposite);
				AddChild(splitRightComposite);
				if (!Initializing) {
					splitRightComposite.Initialize();
				}
			}
			if (splitLeftComposite != null) {
				userComposites.Add(splitLeftComposite.Composite.StartBarId, splitLeftComposite);
				AddChild(splitLeftComposite);
				if (!Initializing) {
					splitLeftComposite.Initialize();
				}
			}
			if (leftRemainderComposite != null) {
				userComposites.Add(leftRemainderComposite.Composite.StartBarId, leftRemainderComposite);
				AddChild(leftRemainderComposite);
				if (!Initializing) {
					leftRemainderComposite.Initialize();
				}
			}
			if (rightRemainderComposite != null) {
				userComposites.Add(rightRemainderComposite.Composite.StartBarId, rightRemainderComposite);
				AddChild(rightRemainderComposite);
				if (!Initializing) {
					rightRemainderComposite.Initialize();
				}
			}


			updatePriceScaleVolumes();
			if (!Initializing) {
				// Only composites added after initialization are highlighted, so restored ones
				// appear without a flash.
				highlightEvents.TryEnqueue(new HilightEvent(newCompositeComponent));
			}
			Invalidate();
			return true;
		}

		/// <summary>
		/// Builds a composite for an inclusive bar-id range under the market-data lock. It fails
		/// when the range has no bar data. An ArgumentOutOfRangeException from the collection also
		/// fails the call, with a system beep.
		/// </summary>
		private bool tryCreateComposite(int startBarId, int endBarId, out IBarDataCompositeSortedOfCompositePairs composite)
		{
			try {
				lock (Ad.AdMarketData.MarketDataTreeLock) {
					composite = Ad.AdMarketData.OfCompositeCollection.CreateSortedOfCompositePairsForBars(startBarId, endBarId);
				}
				if (composite.CompositeBarData.Count > 0) {
					return true;
				} else {
					composite = null;
					return false;
				}
			} catch (ArgumentOutOfRangeException) {
				System.Media.SystemSounds.Beep.Play();
				composite = null;
				return false;
			}
		}

		/// <summary>
		/// Maps saved times to bar ids through the session's TryGetFirstBar and TryGetLastBar, then
		/// builds the composite the same way as the bar-id overload. It fails when either lookup
		/// finds no bar or the range is empty.
		/// </summary>
		private bool tryCreateComposite(DateTime startTime, DateTime endTime, out IBarDataCompositeSortedOfCompositePairs composite)
		{
			BarData startBarData;
			BarData endBarData;
			try {
				lock (Ad.AdMarketData.MarketDataTreeLock) {
					if (Ad.AdMarketData.SessionData.TryGetFirstBar(startTime, true, out startBarData) && Ad.AdMarketData.SessionData.TryGetLastBar(endTime, true, out endBarData)) {
						composite = Ad.AdMarketData.OfCompositeCollection.CreateSortedOfCompositePairsForBars(startBarData.BarId, endBarData.BarId);
						if (composite.CompositeBarData.Count > 0) {
							return true;
						}
					}
				}
				composite = null;
				return false;
			} catch (ArgumentOutOfRangeException) {
				System.Media.SystemSounds.Beep.Play();
				composite = null;
				return false;
			}
		}

		/// <summary>
		/// Implements the two-click gesture. A matching click starts a range. A later matching
		/// click completes it if a range is pending and every modifier the gesture requires has a
		/// click count above 1. Example for an Alt-only gesture: the first Alt-click (AltClickCount
		/// 1) starts, the second (AltClickCount 2) stops. Any non-matching click cancels the
		/// pending start.
		/// </summary>
		protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
		{
			if (addCompositeGesture.IsMatch(evt.Control, evt.Shift, evt.Alt, false)) {
				lock (Ad.AdMarketData.MarketDataTreeLock) {
					if (altStartedComposite
						&& (!addCompositeGesture.Control || evt.ControlClickCount > 1)
						&& (!addCompositeGesture.Shift || evt.ShiftClickCount > 1)
						&& (!addCompositeGesture.Alt || evt.AltClickCount > 1)) {
						bool stopped = tryStopComposite(evt);
						if (stopped) {
							evt.EndMultipleClickGesture();
						}
						return stopped;
					}
					// A matching click that is not a valid second click discards any pending start
					// and begins a new one.
					altStartedComposite = false;
					bool started = tryStartComposite(evt);
					if (started) {
						evt.BeginMultipleClickGesture();
					}
					return started;
				}
			}
			altStartedComposite = false;
			return false;
		}

		/// <summary>
		/// The forming bar (IsNewBarId) is rejected as an end. Hitting any other bar consumes the
		/// click even if building or inserting fails. altStartedComposite then stays set, so
		/// another second click can retry.
		/// </summary>
		private bool tryStopComposite(AdEventManager.AdMouseEventArgs evt)
		{
			int endBarId;
			float clickedX;
			float clickedY;
			if (AdChart.TryGetBarClicked(evt.Location, out endBarId, out clickedX, out clickedY) && !Ad.AdMarketData.SessionData.IsNewBarId(endBarId)) {
				IBarDataCompositeSortedOfCompositePairs composite;
				if (tryCreateComposite(altStartedCompositeBarId, endBarId, out composite) && tryInsertCompositeComponent(composite)) {
					altStartedComposite = false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The clicked bar id is written straight into altStartedCompositeBarId; the forming bar
		/// cannot be a start.
		/// </summary>
		private bool tryStartComposite(AdEventManager.AdMouseEventArgs evt)
		{
			float clickedX;
			float clickedY;
			if (AdChart.TryGetBarClicked(evt.Location, out altStartedCompositeBarId, out clickedX, out clickedY) && !Ad.AdMarketData.SessionData.IsNewBarId(altStartedCompositeBarId)) {
				altStartedComposite = true;
				return true;
			}
			return false;
		}
		#endregion

		#region Private Classes
		/// <summary>
		/// One user range. It draws the two-row summary strip, owns the popup button and creates
		/// the bar-profile and composite-profile subcomponents. The subcomponents are registered
		/// with the chart layout manager and not added as children. Its z-order is its start bar
		/// id.
		/// </summary>
		private class CompositeComponent : AbstractAdUiComponent
		{
			private StringBuilder stringBuilder = new StringBuilder();

			private AdComposites adComposites;
			private BarProfileComponentImpl barProfileComponent;
			private CompositeProfileComponentImpl compositeProfileComponent;

			private bool isExpanded;
			private bool isProfileHidden;

			internal CompositeComponent(NinjaTrader.Indicator.AuctionDashboard ad, AdComposites adComposites, IBarDataCompositeSortedOfCompositePairs composite)
				: base(ad, composite.StartBarId)
			{
				this.adComposites = adComposites;
				Composite = composite;

				// z-order int.MaxValue draws the button above the rest. A click targets the menu
				// at this composite and opens it anchored to the button.
				PopUpButton = new AdChartButton(
					ad,
					int.MaxValue,
					AdPlots.ChartButtonHorizontalSize,
					delegate(AdEventManager.AdMouseEventArgs evt) {
						adComposites.setupContextMenuStripFor(this);
						adComposites.popUpCompositeContextMenuStrip();
						return true;
					},
					AdResources.Image_HorizontalUpPopup, null, null); 

				PopUpButton.Highlighted = IsExpanded;
				AddChild(PopUpButton);

				barProfileComponent = new BarProfileComponentImpl(ad, this);
				compositeProfileComponent = new CompositeProfileComponentImpl(ad, this);


				// Uses the persisted default; no menu action stores this default.
				IsProfileHidden = Persisted.DefaultIsProfileHidden;
			}

			/// <summary>
			/// Subcomponents are initialized before the event subscriptions, so their first updates
			/// run against a ready state.
			/// </summary>
			protected override void OnInitialize()
			{
				PopUpButton.Initialize();
				barProfileComponent.Initialize();
				compositeProfileComponent.Initialize();

				adComposites.PropertyChanged += handleAdCompositesPropertyChanged;

				AdEvents.ChartControlEvent += handleAdChartControlEvent;
			}

			/// <summary>
			/// Unsubscribes, removes this composite from the parent's list by value, and disposes
			/// the button, both profiles and the composite's bar data. adComposites is nulled, so
			/// no parent-dependent member works afterwards.
			/// </summary>
			protected override void OnDispose()
			{
				adComposites.PropertyChanged -= handleAdCompositesPropertyChanged;

				AdEvents.ChartControlEvent -= handleAdChartControlEvent;

				int indexOf = adComposites.userComposites.IndexOfValue(this);
				if (indexOf >= 0) {
					adComposites.userComposites.RemoveAt(indexOf);
				}

				adComposites = null;

				PopUpButton.Dispose();
				PopUpButton = null;

				barProfileComponent.Dispose();
				barProfileComponent = null;

				compositeProfileComponent.Dispose();
				compositeProfileComponent = null;

				Composite.CompositeBarData.Dispose();
				Composite = null;
			}

			/// <summary>
			/// The parent's bounds drive this strip's Y position and height, so any parent bounds
			/// change triggers a re-layout.
			/// </summary>
			private void handleAdCompositesPropertyChanged(object sender, AdPropertyChangedEventArgs e)
			{
				if ((e.State == "Bounds") || (e.State == "Invalidated")) {
					updateBounds();
				}
			}

			/// <summary>
			/// Scrolling or rescaling the chart moves bar x positions, so the strip is re-laid out.
			/// </summary>
			private void handleAdChartControlEvent(object sender, AdChartControlEventArgs e)
			{
				if (e.State == AdChartControlEventArgsState.ChartVisibleBarsChanged
				    || e.State == AdChartControlEventArgsState.ChartXScaleChanged
				    || e.State == AdChartControlEventArgsState.ChartYScaleChanged) {
					updateBounds();
				}
			}

			/// <summary>
			/// Integer arithmetic. Example with bars z 100, price zones z 60 and composites z 140:
			/// collapsed gives 100 - 40/4 = 90, and 91 for the composite profile; expanded gives
			/// 100 + 40/4 = 110, and 111.
			/// </summary>
			private int getSubComponentZOrder(bool forCompositeProfileComponent)
			{
				// When expanded the profile zOrder is a quarter of the way from the adBars zOrder up to the adComposites zOrder,
				// and the compositeProfile zOrder is one more.
				// When collapsed the profile zOrder is a quarter of the way from the adBars zOrder down to the adPriceZones zOrder,
				// and the compositeProfile zOrder is one more.
				if (!IsExpanded) {
					return Ad.AdBarsComponent.PlotZOrder - ((Ad.AdBarsComponent.PlotZOrder - Ad.AdPriceZones.PlotZOrder) / 4) + (forCompositeProfileComponent ? 1 : 0);
				}
				return Ad.AdBarsComponent.PlotZOrder + ((Ad.AdComposites.PlotZOrder - Ad.AdBarsComponent.PlotZOrder) / 4) + (forCompositeProfileComponent ? 1 : 0);

			}

			/// <summary>
			/// The subcomponents are pointed at the new data before the old bar data is disposed,
			/// so they never plot from disposed data.
			/// </summary>
			internal void Reset(IBarDataCompositeSortedOfCompositePairs composite)
			{
				IBarDataCompositeSortedOfCompositePairs oldComposite = Composite;
				Composite = composite;
				
				barProfileComponent.CompositeBarDataChanged();
				compositeProfileComponent.CompositeChanged();
				oldComposite.CompositeBarData.Dispose();
			}

			internal AdChartButton PopUpButton
			{
				get;
				private set;
			}

			internal IBarDataCompositeSortedOfCompositePairs Composite
			{
				get;
				private set;
			}

			internal AdBarDataComponent BarProfileComponent
			{
				get { return barProfileComponent; }
			}
			internal AdProfileComponent<IBarDataCompositeSortedOfCompositePairs, IOfCompositePair> CompositeProfileComponent
			{
				get { return compositeProfileComponent; }
			}
			/// <summary>
			/// Feeds updatePriceScaleVolumes; the value depends on the composite profile's
			/// DisplayMode.
			/// </summary>
			internal long CompositeProfileComponentMaxUpDownVolume
			{
				get { return compositeProfileComponent.MaxUpDownVolume; }
			}

			/// <summary>
			/// The expanded settings live on the bar-profile subcomponent; these properties only
			/// forward to it.
			/// </summary>
			internal AdSettings.BarDisplayMode ExpandedDisplayMode
			{
				get { return barProfileComponent.ExpandedDisplayMode; }
				set { barProfileComponent.ExpandedDisplayMode = value; }
			}

			internal AdSettings.VolumeDisplayMode ExpandedVolumeDisplay
			{
				get { return barProfileComponent.ExpandedVolumeDisplay; }
				set { barProfileComponent.ExpandedVolumeDisplay = value; }
			}

			internal AbsorbedVolumePolicy ExpandedAbsorbedVolumePolicy
			{
				get { return barProfileComponent.ExpandedAbsorbedVolumePolicy; }
				set { barProfileComponent.ExpandedAbsorbedVolumePolicy = value; }
			}
			internal int Level1DisplayMode
			{
				get { return compositeProfileComponent.DisplayMode; }
				set { compositeProfileComponent.DisplayMode = value; }
			}

			/// <summary>
			/// Subcomponents listen for the "IsExpanded" change to switch layout and visibility.
			/// </summary>
			internal bool IsExpanded
			{
				get { return isExpanded; }
				set {
					if (isExpanded == value) {
						return;
					}
					isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}
			}

			internal bool IsProfileHidden
			{
				get { return isProfileHidden; }
				set {
					if (isProfileHidden == value) {
						return;
					}
					isProfileHidden = value;
					OnPropertyChanged("IsProfileHidden");
				}
			}

			/// <summary>
			/// Adds 12 px left, right and above, and none below. Example: bounds (100, 50, 200, 30)
			/// give (88, 38, 224, 42).
			/// </summary>
			internal RectangleF GetHighlightRect()
			{
				RectangleF bounds = Bounds;
				return new RectangleF(bounds.X - 12, Bounds.Y - 12, Bounds.Width + 24, Bounds.Height + 12);
			}

			/// <summary>
			/// The strip runs from half a bar space left of the start bar (+2 px) to half a bar
			/// space right of the end bar (−2 px); the width is clamped at zero. Example: start x
			/// 100, end x 160, BarSpace 10 give x 97 and width 160 + 5 − 2 − 97 = 66. Y and height
			/// copy the parent.
			/// </summary>
			private void updateBounds()
			{
				float boundX = AdChartControl.GetXByBarIdx(AdBars, Composite.StartBarId) - AdChartLayouManager.BarSpace * .5f + 2;
				SetBounds(new[] { boundX,
					adComposites.Bounds.Y,
					Math.Max(0, AdChartControl.GetXByBarIdx(AdBars, Composite.EndBarId) + AdChartLayouManager.BarSpace * .5f - 2 - boundX),
					adComposites.Bounds.Height });

				// The button sits at the strip's right edge, 2 px above its top.
				PopUpButton.SetBounds(new[] { Bounds.Right - PopUpButton.Bounds.Width,
					Bounds.Y - 2 - PopUpButton.Bounds.Height });

				// Hidden when the range lies wholly outside the painted bars; the button also
				// needs the strip to be at least its width plus 2 px.
				Visible = Composite.StartBarId <= Ad.LastBarIndexPainted && Composite.EndBarId >= Ad.FirstBarIndexPainted;
				PopUpButton.Visible = Visible && Bounds.Width >= (PopUpButton.Bounds.Width + 2);
				Invalidate();

				FinishLayout();
			}
			/// <summary>
			/// Draws two rows. The lower row holds total volume and, when the strip is at least
			/// displayLimitedWidth wide, market delta and its percentage. The upper row holds
			/// absorption: the lambda sign, then the full total/delta/percent text when wide or
			/// only the delta when narrow. Each row is emphasised when the delta fraction's
			/// magnitude is 0.67 or more; P0 prints 0.67 as a whole percent.
			/// </summary>
			[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "tadUtils", Justification = "for debugging only")]
			[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
			protected override void OnPlot()
			{
				FillRect(Bounds, AdPlots.BackColorBrush);
				long delta = Composite.CompositeBarData.GetOfDelta(AbsorbedVolumePolicy.None);
				double deltaPercent = VolumeUtil.GetDeltaBuySellPercent(delta, Composite.CompositeBarData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None));

				stringBuilder.Remove(0, stringBuilder.Length);

				stringBuilder.Append(AdPlots.FormatNoMinus(Composite.CompositeBarData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None), false));

				if (Bounds.Width >= adComposites.displayLimitedWidth) {
					stringBuilder.Append("  ");
					stringBuilder.Append(AdPlots.FormatPlusMinus(delta, false)).Append("  ").Append(deltaPercent.ToString("P0"));
				}
				DrawMinMaxDelta(delta, (float)Composite.MinMarketDelta, (float)Composite.MaxMarketDelta, stringBuilder.ToString(), Math.Abs(deltaPercent) >= 0.67, Bounds.X, Bounds.Y + (AdPlots.DeltaRectHeight) + 1, Bounds.Width, AdPlots.DeltaRectHeight, 2);


				// Absorption delta is absorbed bids minus absorbed offers, and its percentage uses
				// their sum as the total.
				delta = Composite.CompositeBarData.AbsorbedBids - Composite.CompositeBarData.AbsorbedOffers;
				deltaPercent = VolumeUtil.GetDeltaBuySellPercent(delta, Composite.CompositeBarData.AbsorbedBids + Composite.CompositeBarData.AbsorbedOffers);

				stringBuilder.Remove(0, stringBuilder.Length);
				stringBuilder.Append(AdPlots.CapitalLamda).Append(AdPlots.ThinSpace);
				if (Bounds.Width >= adComposites.displayLimitedWidth) {
					stringBuilder.Append(AdPlots.FormatNoMinus(Composite.CompositeBarData.AbsorbedBids + Composite.CompositeBarData.AbsorbedOffers, false));
					stringBuilder.Append("  ");
					stringBuilder.Append(AdPlots.FormatPlusMinus(delta, false)).Append("  ").Append(deltaPercent.ToString("P0"));
				} else {
					stringBuilder.Append(AdPlots.FormatPlusMinus(delta, false));
				}

				DrawMinMaxDelta(delta, (float)Composite.MinAbsorptionDelta, (float)Composite.MaxAbsorptionDelta, stringBuilder.ToString(), Math.Abs(deltaPercent) >= 0.67, Bounds.X, Bounds.Y, Bounds.Width, AdPlots.DeltaRectHeight, 2);
			}

			/// <summary>
			/// The context-menu gesture on the strip opens the menu at the click point instead of
			/// at the button.
			/// </summary>
			protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
			{
				if (MouseGestures.IsGestureModifiers(MouseGestures.MouseGesture.PopUpContextMenu, evt.Control, evt.Shift, evt.Alt, false)) {
					adComposites.setupContextMenuStripFor(this);
					adComposites.popUpCompositeContextMenuStrip(evt.Location);
					return true;
				}
				return false;
			}


			/// <summary>
			/// Bar-data profile of the whole range. Collapsed, it draws a profile-only background
			/// across the strip. Expanded, it takes a left column with text, next to the composite
			/// profile on the right. It is disabled and laid out by the chart layout manager, not
			/// by AdComposites.
			/// </summary>
			private class BarProfileComponentImpl : AdBarDataComponent
			{
				private AdComposites.CompositeComponent compositeComponent;

				private AdSettings.BarDisplayMode expandedDisplayMode;
				private AdSettings.VolumeDisplayMode expandedVolumeDisplay;
				private AbsorbedVolumePolicy expandedAVP;
				/// <summary>
				/// Exposes the inherited TrueAuctionDeltaVolumePolicy to callers.
				/// </summary>
				internal AbsorbedVolumePolicy GetTrueAuctionDeltaVolumePolicy()
				{
					return TrueAuctionDeltaVolumePolicy;
				}

				internal BarProfileComponentImpl(NinjaTrader.Indicator.AuctionDashboard ad, AdComposites.CompositeComponent compositeComponent)
					: base(AdBarDataComponent.BarDataType.Undefined, ad, compositeComponent.Composite.StartBarId)
				{
					this.compositeComponent = compositeComponent;
					Enabled = false;

					// Do not add this to the adComposites! It is laid out by the chart layout manager.
					AdChartLayouManager.AddUnmanagedComponent(this);
				}

				/// <summary>
				/// Expanded defaults are read from Persisted at initialization, then the bar data
				/// is bound and display properties applied.
				/// </summary>
				protected override void OnInitialize()
				{
					base.OnInitialize();
					expandedVolumeDisplay = Persisted.ExpandedDefaultVolumeDisplay;
					expandedAVP = Persisted.ExpandedDefaultAvp;
					expandedDisplayMode = Persisted.ExpandedDefaultDisplayMode;

					CompositeBarDataChanged();

					compositeComponent.PropertyChanged += handleCompositeComponentPropertyChanged;
				}

				protected override void OnDispose()
				{
					compositeComponent.PropertyChanged -= handleCompositeComponentPropertyChanged;

					base.OnDispose();

					compositeComponent = null;
				}
				/// <summary>
				/// Visibility and layout-mode changes re-derive every display property; bounds
				/// changes only need a new height.
				/// </summary>
				private void handleCompositeComponentPropertyChanged(object sender, AdPropertyChangedEventArgs e)
				{
					if (e.State == "Visible" || e.State == "IsExpanded" || e.State == "IsProfileHidden") {
						updateDisplayProperties();
					} else if (e.State == "Bounds" || e.State == "Invalidated") {
						UpdateHeight();
					}
				}

				/// <summary>
				/// Each base handler runs first, and this component's overrides are then re-applied
				/// on top.
				/// </summary>
				protected override void HandleAdFilterEvent(object sender, AdFilterEventArgs e)
				{
					base.HandleAdFilterEvent(sender, e);
					updateDisplayProperties();
				}
				protected override void HandleAdDeltasEvent(object sender, AdDeltasEventArgs e)
				{
					base.HandleAdDeltasEvent(sender, e);
					updateDisplayProperties();
				}
				protected override void HandleStrategiesEvent(object sender, AdStrategiesEventArgs e)
				{
					base.HandleStrategiesEvent(sender, e);
					updateDisplayProperties();
				}
				protected override void HandleAdChartEvent(object sender, AdChartEventArgs e)
				{
					base.HandleAdChartEvent(sender, e);
					updateDisplayProperties();
				}
				#region Internal Methods and Properties
				/// <summary>
				/// Binds the profile to the composite's current bar data and re-applies display
				/// settings; Reset calls it after swapping data.
				/// </summary>
				internal void CompositeBarDataChanged()
				{
					PlotFor(compositeComponent.Composite.CompositeBarData);
					updateDisplayProperties();
				}

				/// <summary>
				/// Collapsed composites ignore the expanded settings, so a refresh is only needed
				/// while expanded.
				/// </summary>
				internal AdSettings.BarDisplayMode ExpandedDisplayMode
				{
					get { return expandedDisplayMode; }
					set {
						expandedDisplayMode = value;
						if (compositeComponent.IsExpanded) {
							updateDisplayProperties();
						}
					}
				}

				internal AdSettings.VolumeDisplayMode ExpandedVolumeDisplay
				{
					get { return expandedVolumeDisplay; }
					set {
						expandedVolumeDisplay = value;
						if (compositeComponent.IsExpanded) {
							updateDisplayProperties();
						}
					}
				}
				internal AbsorbedVolumePolicy ExpandedAbsorbedVolumePolicy
				{
					get { return expandedAVP; }
					set {
						expandedAVP = value;
						if (compositeComponent.IsExpanded) {
							updateDisplayProperties();
						}
					}
				}
				#endregion

				#region Private Methods
				/// <summary>
				/// Example: display mode Profiles only gives VolumeDisplay Off, DrawProfile true
				/// and no TAD. Text|TrueAuctionDeltaAtPrice shows the chosen volume text and TAD
				/// behind prices without a profile. Collapsed, the profile uses style 3 with no
				/// absorbed policy, and is filtered only when background filtering and the filter
				/// are both on.
				/// </summary>
				private void updateDisplayProperties()
				{
					setVisible();
					SortedPrices.FilterSize = AdProps.Filter.FilterSize;
					SortedPrices.UseAggregation = AdProps.Filter.UseAggregation;

					DrawBarDataDelta = false;
					DrawBarDataAbsorptionDelta = false;
					DrawBarDataVolume = false;
					WatchPenetratedVolume = false;

					if (compositeComponent.IsExpanded) {
						DrawProfileOnly = false;
						ProfileStyle = 2;
						VolumeDisplay = (expandedDisplayMode & AdSettings.BarDisplayMode.Text) != AdSettings.BarDisplayMode.Text ? AdSettings.VolumeDisplayMode.Off : expandedVolumeDisplay;
						SortedPrices.AbsorbedVolumePolicy = expandedAVP;
						DrawTadBehindPrices = ((expandedDisplayMode & AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice) == AdSettings.BarDisplayMode.TrueAuctionDeltaAtPrice);
						DrawProfile = ((expandedDisplayMode & AdSettings.BarDisplayMode.Profiles) == AdSettings.BarDisplayMode.Profiles);
						BarDataApvsDisplayed = AbsorbedPriceVolumeSeries.Expanded;
					} else {
						ProfileStyle = 3;
						SortedPrices.AbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
						Filtered = AdProps.Filter.FilterBackgroundCompositeProfiles && AdProps.Filter.FilterOn;
						BarDataApvsDisplayed = AbsorbedPriceVolumeSeries.NotUsed;
						DrawProfileOnly = true;
					}
					// The z-order depends on IsExpanded, so it is recomputed along with the
					// display settings.
					ChangeZOrder(compositeComponent.getSubComponentZOrder(false));
					UpdateHeight();
				}

				/// <summary>
				/// Needs the composite visible and the profile not hidden. Expanded, it needs
				/// MinTextWidth; collapsed, the button width plus 2.
				/// </summary>
				private void setVisible()
				{
					Visible = compositeComponent.Visible && !compositeComponent.IsProfileHidden && (compositeComponent.IsExpanded ? Bounds.Width >= AdPlots.MinTextWidth : Bounds.Width >= compositeComponent.PopUpButton.Bounds.Width + 2);
				}

				/// <summary>
				/// Overrides the layout manager's x and width. Expanded: width = min((W − 18)/2,
				/// 5·LimitedTextWidth) and x = right − 12 − 2·width. Example: W 218, right 400 and
				/// LimitedTextWidth 30 give width 100 and x 188, while the composite profile takes
				/// 294..394. Collapsed: a 6 px inset on each side.
				/// </summary>
				protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
				{
					if (compositeComponent.IsExpanded) {
						width = Math.Min((compositeComponent.Bounds.Width - 18)*.5F, AdPlots.LimitedTextWidth*5);
						x = compositeComponent.Bounds.Right - 12 - width - width;
					} else {
						width = compositeComponent.Bounds.Width - 12;
						x = compositeComponent.Bounds.X + 6;
					}
					base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.X | BoundsSpecified.Width);
					setVisible();
				}
				/// <summary>
				/// Paints a frame across the composite's full width, 6 px above and below this
				/// profile; it is filled only when expanded.
				/// </summary>
				[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "tadUtils", Justification = "for debugging only")]
				protected override void OnPlot()
				{
					if (compositeComponent.IsExpanded) {
						DrawFilledRectInset(compositeComponent.Bounds.X, Bounds.Y - 6, compositeComponent.Bounds.Width, Bounds.Height + 12, AdPlots.BackColorOverLightBrush, AdPlots.ControlDimPen);
					} else {
						DrawRectInset(compositeComponent.Bounds.X, Bounds.Y - 6, compositeComponent.Bounds.Width, Bounds.Height + 12, AdPlots.ControlDimPen);
					}
					base.OnPlot();
				}
				#endregion
			}

			/// <summary>
			/// Right-hand profile of the composite's Level 1 pairs, shown only when expanded. The
			/// value at each price depends on DisplayMode. Its z-order base is start bar id + 1,
			/// and buy/sell colours are reversed.
			/// </summary>
			private class CompositeProfileComponentImpl : AdProfileComponent<IBarDataCompositeSortedOfCompositePairs, IOfCompositePair>
			{
				private readonly PriceMarkers priceMarkers = new PriceMarkers();
				protected override PriceMarkers PriceMarkers
				{
					get { return priceMarkers; }
				}
				/// <summary>
				/// PriceData is the row being drawn. Mode 2 example: depth 500 on the up side with
				/// 650 traded up gives max(0, −150) = 0. Unknown modes and tick types give 0.
				/// </summary>
				protected override long GetVolume(TickType tickType)
				{
					if (DisplayMode == 0) {
						if (tickType == TickType.Up) {
							return (long) PriceData.Level1Composite.CumInitialAcceptedDepth(true); 
						} else if (tickType == TickType.Down) {
							return (long) PriceData.Level1Composite.CumInitialAcceptedDepth(false); 
						} else if (tickType == TickType.Total) {
							return (long) (PriceData.Level1Composite.CumInitialAcceptedDepth(true) + PriceData.Level1Composite.CumInitialAcceptedDepth(false));
						}
					} else if (DisplayMode == 1) {
						// Mode 1 returns 0 when the bar data has no row at this price.
						PriceData priceData = CompositeBarData.GetPriceData(PriceData.Price);

						if (priceData == null) {
							return 0;
						}
						if (tickType == TickType.Up) {
							return priceData.AbsorbedOffers;
						} else if (tickType == TickType.Down) {
							return priceData.AbsorbedBids;
						} else if (tickType == TickType.Total) {
							return priceData.AbsorbedOffers + priceData.AbsorbedBids;
						}
					} else if (DisplayMode == 2) {
						PriceData priceData = CompositeBarData.GetPriceData(PriceData.Price);
						if (tickType == TickType.Up) {
							return Math.Max(0, (long) PriceData.Level1Composite.CumInitialAcceptedDepth(true) - (priceData == null ? 0 : priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None))); 
						} else if (tickType == TickType.Down) {
							return Math.Max(0, (long) PriceData.Level1Composite.CumInitialAcceptedDepth(false) - (priceData == null ? 0 : priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None))); 
						} else if (tickType == TickType.Total) {
							return Math.Max(0, (long) (PriceData.Level1Composite.CumInitialAcceptedDepth(true) + PriceData.Level1Composite.CumInitialAcceptedDepth(false)) - (priceData == null ? 0 : priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) + priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None)));
						}
					}
					return 0;
				}
				protected override bool PriceDataHasFilteredVolume(TickType tickType)
				{
					return true;
				}

				private CompositeComponent compositeComponent;

				private IBarDataCompositeSortedOfCompositePairs Composite
				{
					get { return compositeComponent.Composite; }
				}
				private BarData CompositeBarData
				{
					get { return Composite.CompositeBarData; }
				}
				/// <summary>
				/// Disabled and registered directly with the layout manager, like the bar profile.
				/// </summary>
				internal CompositeProfileComponentImpl(NinjaTrader.Indicator.AuctionDashboard ad, AdComposites.CompositeComponent compositeComponent)
					: base(ad, compositeComponent.Composite.StartBarId + 1)
				{
					this.compositeComponent = compositeComponent;
					Enabled = false;
					ProfileStyle = 2;
					ReverseBuySellColors = true;

					AdChartLayouManager.AddUnmanagedComponent(this);
				}

				/// <summary>
				/// DisplayMode is assigned after CompositeChanged; updateDisplayProperties does not
				/// read it.
				/// </summary>
				protected override void OnInitialize()
				{
					base.OnInitialize();
					CompositeChanged();
					DisplayMode = Persisted.DefaultLevel1DisplayMode;
					ProfileSegmentsUseBuySellColors = true;

					compositeComponent.PropertyChanged += handleCompositeComponentPropertyChanged;
				}

				protected override void OnDispose()
				{
					compositeComponent.PropertyChanged -= handleCompositeComponentPropertyChanged;

					base.OnDispose();

					compositeComponent = null;
				}
				/// <summary>
				/// Same routing as the bar profile: state changes re-derive visibility and z-order,
				/// bounds changes only the height.
				/// </summary>
				private void handleCompositeComponentPropertyChanged(object sender, AdPropertyChangedEventArgs e)
				{
					if (e.State == "Visible" || e.State == "IsExpanded" || e.State == "IsProfileHidden") {
						updateDisplayProperties();
					} else if (e.State == "Bounds" || e.State == "Invalidated") {
						UpdateHeight();
					}
				}

				/// <summary>
				/// The filter never applies to this profile.
				/// </summary>
				protected override void HandleAdFilterEvent(object sender, AdFilterEventArgs e)
				{
					base.HandleAdFilterEvent(sender, e);
					Filtered = false;
				}
				/// <summary>
				/// Buy/sell segment colouring is forced back on after every chart event.
				/// </summary>
				protected override void HandleAdChartEvent(object sender, AdChartEventArgs e)
				{
					base.HandleAdChartEvent(sender, e);
					ProfileSegmentsUseBuySellColors = true;
				}

				/// <summary>
				/// 0 = accepted depth, 1 = absorption, 2 = depth minus traded volume; the menu
				/// items set these values.
				/// </summary>
				internal int DisplayMode
				{
					get;
					set;
				}

				/// <summary>
				/// Largest single-side value under the current mode, used to scale this profile.
				/// Mode 1 only looks at prices from Composite.Lowest to Composite.Highest. Its
				/// break assumes CompositeBarData enumerates prices in ascending order.
				/// </summary>
				internal long MaxUpDownVolume
				{
					get {
						if (DisplayMode == 0) {
							double level1Max = 0;
							foreach (IOfCompositePair ofCompositePair in Composite) {
								level1Max = Math.Max(level1Max, Math.Max(ofCompositePair.Level1Composite.CumInitialAcceptedDepth(true), ofCompositePair.Level1Composite.CumInitialAcceptedDepth(false)));
							}
							return (long) level1Max;
						} else if (DisplayMode == 1) {
							long level1Max = 0;
							if (Composite.Count > 0) {
								foreach (PriceData priceData in CompositeBarData) {
									if (priceData.Price < Composite.Lowest.Price) {
										continue;
									} else if (priceData.Price > Composite.Highest.Price) {
										break;
									} else {
										level1Max = Math.Max(level1Max, Math.Max(priceData.AbsorbedOffers, priceData.AbsorbedBids));
									}
								}
							}
							return level1Max;
						} else if (DisplayMode == 2) {
							long level1Max = 0;
							foreach (IOfCompositePair ofCompositePair in Composite) {
								PriceData priceData = CompositeBarData.GetPriceData(ofCompositePair.Price);
								level1Max = Math.Max(level1Max, Math.Max(
										Math.Max(0, (long) ofCompositePair.Level1Composite.CumInitialAcceptedDepth(true) - (priceData == null ? 0 : priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None))),
										Math.Max(0, (long) ofCompositePair.Level1Composite.CumInitialAcceptedDepth(false)- (priceData == null ? 0 : priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None))
										)));
							}
							return level1Max;
						}
						return 0;
					}
				}
				/// <summary>
				/// Binds the profile to the current composite and re-applies visibility and
				/// z-order; Reset calls it after swapping data.
				/// </summary>
				internal void CompositeChanged()
				{
					PlotFor(Composite);
					updateDisplayProperties();
				}

				private void updateDisplayProperties()
				{

					setVisible();
					ChangeZOrder(compositeComponent.getSubComponentZOrder(true));
					UpdateHeight();
				}

				private void setVisible()
				{
					Visible = compositeComponent.Visible && compositeComponent.IsExpanded && !compositeComponent.IsProfileHidden && Bounds.Width >= AdPlots.MinTextWidth;
				}

				/// <summary>
				/// Always a right column: width min((W − 18)/2, 5·LimitedTextWidth), ending 6 px
				/// inside the composite's right edge.
				/// </summary>
				protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
				{
					width = Math.Min((compositeComponent.Bounds.Width - 18) * .5F, AdPlots.LimitedTextWidth*5);
					base.SetBoundsCore(compositeComponent.Bounds.Right - 6 - width, y, width, height, specified | BoundsSpecified.X | BoundsSpecified.Width);
					setVisible();
				}
				protected override void OnPlot()
				{
					DrawFilledRectInset(Bounds, AdPlots.BackColorOverBrush, AdPlots.CandleOutlineAlphaPen);

					base.OnPlot();
				}
			}
		}

		/// <summary>
		/// Queue entry that points at the composite to highlight.
		/// </summary>
		private class HilightEvent : TimeStampedEventArgs
		{
			internal HilightEvent(CompositeComponent compositeComponent)
			{
				CompositeComponent = compositeComponent;
			}
			internal CompositeComponent CompositeComponent
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// Saved form of a range. The times let a range be found again when bar ids change; the bar
		/// ids serve as dictionary keys.
		/// </summary>
		private class PersistedComposite
		{
			internal PersistedComposite(ISortedOfCompositePairs composite)
			{
				StartTime = composite.StartTime;
				EndTime = composite.EndTime;
				StartBarId = composite.StartBarId;
				EndBarId = composite.EndBarId;
			}

			/// <summary>
			/// Expects the four fields in the order CreateSerializableString writes them: start
			/// time, end time, start id, end id, separated by "&lt;br /&gt;".
			/// </summary>
			internal PersistedComposite(string serializableString)
			{
				string[] strings = serializableString.Split(new[] { "<br />" }, StringSplitOptions.RemoveEmptyEntries);
				StartTime = DateTime.Parse(strings[0]);
				EndTime = DateTime.Parse(strings[1]);
				StartBarId = int.Parse(strings[2]);
				EndBarId = int.Parse(strings[3]);
			}

			/// <summary>
			/// Clamps both ids to the bars (end ≥ start). StartTime is set one tick after the
			/// latest earlier bar whose time is strictly earlier, so every bar sharing the start
			/// bar's timestamp is included. Example: bars 4..7 at 10:00, 10:01, 10:01, 10:01 with
			/// startBarId 7 step back to trueStart 5, giving 10:00 plus one tick.
			/// </summary>
			internal PersistedComposite(int startBarId, int endBarId, NinjaTrader.Data.Bars adBars)
			{
				StartBarId = Math.Max(0, Math.Min(startBarId, adBars.Count - 1));
				EndBarId = Math.Max(StartBarId, Math.Min(endBarId, adBars.Count - 1));
				if (startBarId > 0) {
					DateTime startTime = adBars.GetTime(startBarId);
					int trueStart;
					for (trueStart = startBarId; trueStart > 0; trueStart--) {
						DateTime barTime = adBars.GetTime(trueStart - 1);
						if (barTime.CompareTo(startTime) < 0) {
							break;
						}
					}
					if (trueStart == 0) {
						StartTime = adBars.From;
					} else {
						StartTime = adBars.GetTime(trueStart - 1).AddTicks(1);
					}
				} else {
					StartTime = adBars.From;
				}
				// EndTime is the time of the clamped end bar.
				EndTime = adBars.GetTime(EndBarId);
			}

			private PersistedComposite(PersistedComposite clone)
			{
				StartTime = clone.StartTime;
				EndTime = clone.EndTime;
				StartBarId = clone.StartBarId;
				EndBarId = clone.EndBarId;
			}

			internal DateTime StartTime
			{
				get;
				set;
			}
			internal DateTime EndTime
			{
				get;
				set;
			}
			internal int StartBarId
			{
				get;
				set;
			}

			internal int EndBarId
			{
				get;
				set;
			}

			/// <summary>
			/// The "o" round-trip format keeps full precision and DateTimeKind, so DateTime.Parse
			/// restores the same instant.
			/// </summary>
			internal string CreateSerializableString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(StartTime.ToString("o"));
				stringBuilder.Append("<br />");
				stringBuilder.Append(EndTime.ToString("o"));
				stringBuilder.Append("<br />");
				stringBuilder.Append(Convert.ToString(StartBarId));
				stringBuilder.Append("<br />");
				stringBuilder.Append(Convert.ToString(EndBarId));
				return stringBuilder.ToString();
			}

			internal PersistedComposite Clone()
			{
				return new PersistedComposite(this);
			}
		}

		/// <summary>
		/// Defaults for new composites, stored as strings in the platform's "AdComposites"
		/// dictionary.
		/// </summary>
		private static class Persisted
		{

			private static void persist(string key, object value)
			{
				int error;
				AdPlatformHub.PersistDictionaryValue("AdComposites", key, value == null ? null : Convert.ToString(value), out error);
			}

			private static string read(string key)
			{
				int error;
				return AdPlatformHub.ReadPersistedDictionaryValue("AdComposites", key, out error);
			}
			/// <summary>
			/// IsProfileHidden is not part of the saved defaults.
			/// </summary>
			internal static void PersistExpandedDefaultsFrom(CompositeComponent compositeComponent)
			{
				ExpandedDefaultDisplayMode = compositeComponent.ExpandedDisplayMode;
				ExpandedDefaultVolumeDisplay = compositeComponent.ExpandedVolumeDisplay;
				ExpandedDefaultAvp = compositeComponent.ExpandedAbsorbedVolumePolicy;
				DefaultLevel1DisplayMode = compositeComponent.Level1DisplayMode;
			}
			/// <summary>
			/// Falls back to Text|Profiles when the value is missing or not a valid name.
			/// </summary>
			internal static AdSettings.BarDisplayMode ExpandedDefaultDisplayMode
			{
				get {
					string displayModeString = read("ExpandedDefaultDisplayMode");
					if (displayModeString == null) {
						return AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles;
					}
					try {
						return (AdSettings.BarDisplayMode) Enum.Parse(typeof(AdSettings.BarDisplayMode), displayModeString);
					} catch (Exception) {
						return AdSettings.BarDisplayMode.Text | AdSettings.BarDisplayMode.Profiles;
					}
				}
				set { persist("ExpandedDefaultDisplayMode", value); }
			}
			/// <summary>
			/// Defaults to Volume when nothing is stored.
			/// </summary>
			internal static AdSettings.VolumeDisplayMode ExpandedDefaultVolumeDisplay
			{
				get {
					string displayModeString = read("ExpandedDefaultVolumeDisplay");
					if (displayModeString != null) {
						return (AdSettings.VolumeDisplayMode) Enum.Parse(typeof(AdSettings.VolumeDisplayMode), displayModeString);
					}
					return AdSettings.VolumeDisplayMode.Volume;
				}
				set { persist("ExpandedDefaultVolumeDisplay", value); }
			}
			internal static AbsorbedVolumePolicy ExpandedDefaultAvp
			{
				get {
					string displayModeString = read("ExpandedDefaultAvp");
					if (displayModeString != null) {
						return (AbsorbedVolumePolicy) Enum.Parse(typeof(AbsorbedVolumePolicy), displayModeString);
					}
					return AbsorbedVolumePolicy.None;
				}
				set { persist("ExpandedDefaultAvp", value); }
			}

			/// <summary>
			/// Defaults to mode 0 (accepted depth).
			/// </summary>
			internal static int DefaultLevel1DisplayMode
			{
				get {
					string displayModeString = read("DefaultLevel1DisplayMode");
					if (displayModeString != null) {
						return int.Parse(displayModeString);
					}
					return 0;
				}
				set { persist("DefaultLevel1DisplayMode", value); }
			}
			/// <summary>
			/// Defaults to false when nothing is stored.
			/// </summary>
			internal static bool DefaultIsProfileHidden
			{
				get {
					string boolString = read("DefaultIsProfileHidden");
					return boolString != null && bool.Parse(boolString);
				}
				set { persist("DefaultIsProfileHidden", value); }
			}
		}
		#endregion
	}
}
