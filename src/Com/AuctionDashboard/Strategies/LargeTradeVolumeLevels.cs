/*
 * Keeps a price-keyed set of large-trade zones, each with a start bar, a trade size and a buy or
 * sell side, and mirrors them as drawn zones on the chart. Changes to the enabled flag or the
 * threshold, the end of back-filling, and the volume levels' "MarkCurrentSessionOnly" setting all
 * go through one EventMerger. Its worker-thread callback clears and rebuilds the zones under the
 * shared market data tree lock. Drawing and removal are posted to other threads, and the returned
 * guids are kept so the next reset or dispose can remove the drawn zones. Settings are read back
 * at initialization and written when AdProps raises Serializing.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using Com.AuctionDashboard.UI.Forms;
using Com.AuctionDashboard.UI;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.MarketData;
using Com.CalriNo.UI.Forms;
using Com.CalriNo.Util;
#endregion


namespace Com.AuctionDashboard.Strategies
{
	internal class LargeTradeVolumeLevels : AbstractAdComponent
	{
		/// <summary>
		/// One zone entry, stored in the sorted collection under its price.
		/// </summary>
		internal class LargeTradePriceZone
		{
			internal int StartBarId { get; set; }
			internal long LargestTrade { get; set; }
			internal bool IsBuy { get; set; }

			/// <summary>
			/// The three members are value types, so the copy shares nothing with the original.
			/// </summary>
			internal LargeTradePriceZone Clone()
			{
				return new LargeTradePriceZone() { StartBarId = StartBarId, LargestTrade = LargestTrade, IsBuy = IsBuy };
			}
		}
		/// <summary>
		/// Shared lock that guards the zone collections across the worker, UI and main threads.
		/// </summary>
		private object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }
		private AdVolumeLevels AdVolumeLevels { get { return Ad.AdMarketData.AdVolumeLevels; } }

		//Properties
		private int tickAverage = 6;

		private bool isEnabled = true;
		/// <summary>
		/// A fraction from 0 to 1; the context menu shows it times 100, so 0.118 becomes 12.
		/// </summary>
		private double thresholdPercent = .118;

		private EventMerger updateMerger;

		/// <summary>
		/// Guids returned by the chart for each drawn zone, needed later to remove them.
		/// </summary>
		private List<int> priceZoneGuids;
		private SortedPrices<LargeTradePriceZone> priceZones;

		#region Initialization

		internal LargeTradeVolumeLevels(NinjaTrader.Indicator.AuctionDashboard ad)
			: base(ad)
		{
		}

		protected override void OnInitialize()
		{
			lock (MarketDataTreeLock)
			{
				// Created before deSerialize because the property setters it triggers call
				// updateMerger.UpdateNow.
				updateMerger = new EventMerger(1000, 1000, handleUpdateMerger);
				priceZoneGuids = new List<int>();
				priceZones = new SortedPrices<LargeTradePriceZone>(AdBars);

				deSerialize();
				AdProps.Serializing += handleSerializing;

				if (isEnabled)
				{
					setListeners(true);
				}

				Ad.AdMarketData.AdBackFillHub.PropertyChanged += handleAdBackFillHub;
				AdVolumeLevels.PropertyChanged += handleAdVolumeLevels;
			}
		}

		private void deSerialize()
		{
			string serialized;
			// A missing key or an empty string leaves the field defaults in place.
			if (AdProps.TryGetSerialized("LargeTradeVolumeLevels.Properties", out serialized) && !string.IsNullOrEmpty(serialized))
			{
				var props = AdPlatformHub.XmlDeSerializeObject<AdPropertyView.PropertyValue[]>(serialized);
				if (props == null)
				{
					return;
				}
				foreach (var prop in props)
				{
					// Each stored value goes through its property setter, so clamping and the
					// merged update apply.
					prop.InvokePropertySetter(this);
				}
			}
		}

		private void handleSerializing(object sender, EventArgs e)
		{
			// Unsubscribes first, so state is captured once for this subscription.
			AdProps.Serializing -= handleSerializing;
			AdPropertyView.PropertySet<LargeTradeVolumeLevels> set = new AdPropertyView.PropertySet<LargeTradeVolumeLevels>();
			set.CaptureState(this);
			AdProps.RemoveSerialized("LargeTradeVolumeLevels.Properties");
			AdProps.AddSerialized("LargeTradeVolumeLevels.Properties", AdPlatformHub.XmlSerializeObject(set.Settings));
		}

		protected override void OnDispose()
		{
			updateMerger.Dispose();
			lock (MarketDataTreeLock)
			{
				AdProps.Serializing -= handleSerializing;
				setListeners(false);

				Ad.AdMarketData.AdBackFillHub.PropertyChanged -= handleAdBackFillHub;
				AdVolumeLevels.PropertyChanged -= handleAdVolumeLevels;

				// Runs before the guid list is nulled, because removeAllPriceZones reads it.
				removeAllPriceZones();
				priceZoneGuids.Clear();
				priceZoneGuids = null;
				priceZones.Clear();
				priceZones = null;
			}
		}

		private void setListeners(bool add)
		{
		}
		#endregion

		#region Event handlers

		private void handleAdBackFillHub(object sender, AdPropertyChangedEventArgs e)
		{
			if (e.State != "IsBackFilling")
			{
				return;
			}
			lock (MarketDataTreeLock) // Not necessary. Just to make the values if the next two lines stable.
			{
				// Listeners stay off while back-filling; once it ends, an immediate update
				// rebuilds the zones.
				bool isNotBackFilling = !Ad.AdMarketData.AdBackFillHub.IsBackFilling;
				setListeners(isNotBackFilling);
				if (isNotBackFilling)
				{
					updateMerger.UpdateNow();
				}
			}
		}
		private void handleAdVolumeLevels(object sender, AdPropertyChangedEventArgs e)
		{
			// Ignored while disabled, since a reset would only clear the zones.
			if (IsEnabled && e.State == "MarkCurrentSessionOnly")
			{
				updateMerger.UpdateNow();
			}
		}
		#endregion

		#region MarketData Update Thread

		//** This event runs on a Worker Thread **
		private void handleUpdateMerger()
		{
			// Takes the lock because resetAll touches collections that the UI-thread delegate also
			// reads.
			lock (MarketDataTreeLock)
			{
				resetAll();
			}
		}

		#endregion


		#region Platform and user interface management

		internal void InsertContextMenuItems(System.Windows.Forms.ContextMenuStrip contextMenu)
		{
			var isEnabledItem = new System.Windows.Forms.ToolStripMenuItem(AdResources.Strategies_LargeTradeVolumeLevels_IsEnabled_Text) { Checked = IsEnabled };
			isEnabledItem.Click += (sender, e) => { IsEnabled = !IsEnabled; };
			contextMenu.Items.Add(isEnabledItem);

			// Placeholder text, replaced at the end of this method with the real value.
			var thresholdLabel = new System.Windows.Forms.ToolStripLabel(100.ToString("0;0;0"));
			thresholdLabel.AutoSize = true;
			thresholdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			var thresholdTrackBar = new TrackBarToolStripControlHost();
			thresholdTrackBar.Minimum = 0;
			thresholdTrackBar.Maximum = 100;
			thresholdTrackBar.LargeChange = 10;
			thresholdTrackBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
			thresholdTrackBar.SmallChange = 1;
			thresholdTrackBar.TickFrequency = 10;
			thresholdTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			thresholdTrackBar.Width = Math.Max(100, thresholdTrackBar.Width);

			// The value is rounded to a whole percent, e.g. 0.118 gives Round(11.8) = 12.
			thresholdTrackBar.Value = (int)Math.Round(ThresholdPercent * 100);
			EventHandler<AdPropertyChangedEventArgs> h = (sender, e) =>
			{
				thresholdTrackBar.Value = (int)Math.Round(ThresholdPercent * 100);
				thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
			};
			PropertyChanged += h;
			thresholdTrackBar.Scroll += (sender, e) =>
			{
				// Detached while the user drags, so the setter's change event doesn't write back
				// into the trackbar being moved.
				PropertyChanged -= h;
				ThresholdPercent = thresholdTrackBar.Value / 100.0;
				thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
				PropertyChanged += h;
			};

			// Detaches on dispose so this component stops holding references to disposed controls.
			thresholdTrackBar.Disposed += (sender, e) => { PropertyChanged -= h; };
			thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
			thresholdLabel.Width = thresholdTrackBar.Width;
			contextMenu.Items.Add(new System.Windows.Forms.ToolStripMenuItem(AdResources.Strategies_MvpVolumeLevels_ThresholdPercent_Text, null, thresholdLabel, thresholdTrackBar));
		}
		#endregion

		#region Properties

		[AdPropertyView()]
		internal bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				lock (MarketDataTreeLock)
				{
					if (isEnabled == value)
					{
						return;
					}

					isEnabled = value;
					setListeners(value);
					updateMerger.UpdateNow();
				}
				// Raised outside the lock, so listeners don't run while holding it.
				OnPropertyChanged("IsEnabled");
			}
		}

		[AdPropertyView()]
		internal double ThresholdPercent
		{
			get { return thresholdPercent; }
			set
			{
				lock (MarketDataTreeLock)
				{
					if (thresholdPercent == value)
					{
						return;
					}
					// Clamped to 0..1, e.g. 1.5 is stored as 1 and -0.2 as 0.
					thresholdPercent = Math.Max(0, Math.Min(1, value));
					updateMerger.UpdateNow();
				}
				OnPropertyChanged("ThresholdPercent");
			}
		}
		#endregion

		#region Platform hooks

		internal SortedPrices<LargeTradePriceZone> PriceZones
		{
			get
			{
				lock (MarketDataTreeLock)
				{
					// Returns a copy with cloned zones, so callers can read it without the lock or
					// changing internal state.
					return priceZones.MakeCopy(mvpPriceZone => mvpPriceZone.Clone());
				}
			}
		}
		#endregion

		#region Marketdata management

		private void removeAllPriceZones()
		{
			// In this early return the guid list is left as it is.
			if (!IsInitialized || IsDisposed || Ad.AdPriceZones == null || Ad.AdPriceZones.IsDisposed)
			{
				return;
			}
			if (!Ad.AdIsHeadlessInstance)
			{
				// Snapshot taken because the list is cleared below, before the posted delegate
				// runs.
				var guids = priceZoneGuids.ToArray();
				AdEvents.BeginInvokeOnMainThread(() =>
				{
					foreach (int guid in guids)
					{
						Ad.AdPriceZones.RemovePriceZone(guid);
					}
				});
			}
			priceZoneGuids.Clear();
		}

		private void resetAll()
		{
			updateMerger.Clear();
			if (!IsInitialized || IsDisposed)
			{
				return;
			}
			// Drawn zones are removed before the collection is cleared and rebuilt by
			// findAllZones.
			removeAllPriceZones();
			priceZones.Clear();

			if (!isEnabled)
			{
				return;
			}
			findAllZones();

			if (Ad.AdIsHeadlessInstance)
			{
				return;
			}
			// Captured locally so the posted delegate keeps this collection even if OnDispose
			// later sets the field to null.
			var priceZonesCopy = priceZones;
			AdEvents.BeginInvokeOnUi(() =>
			{
				lock (MarketDataTreeLock)
				{
					priceZonesCopy.Iterate((price, priceZone) =>
					{ 
						// The side maps to 1 for buy and -1 for sell to pick a dim, low-alpha
						// colour; the guid returned is recorded for removal.
						priceZoneGuids.Add(
							Ad.AdPriceZones.AddPriceZone(
								price,
								priceZone.StartBarId,
								Ad.AdPlots.BuySellBrush(priceZone.IsBuy ? 1 : -1, UI.AdPlotElements.Brightness.Dim, UI.AdPlotElements.Alpha.Low).Color,
								AdPriceZones.PriceZoneStyle.Narrow));
						return true;
					});
				}
			});
		}

		private void findAllZones()
		{
		}


		#endregion
	}
}
