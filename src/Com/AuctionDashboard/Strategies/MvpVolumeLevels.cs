/*
 * Builds chart price zones from prices carrying the MvpPercent marker. Marker events call
 * updateMerger.Update and setting changes call UpdateNow; the merger's callback runs resetAll
 * under the market data tree lock. resetAll removes the zones drawn before, gathers marked prices
 * from the chosen sessions, merges nearby prices into volume-weighted zones, drops weak ones, then
 * draws the rest on the UI thread and records their ids. The priceZones and priceZoneGuids fields
 * are shared between this lock-holding recompute and those UI delegates. Settings are stored
 * through AdProps serialization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI;
using static Com.AuctionDashboard.UI.AdPlotElements;
using static Com.AuctionDashboard.UI.AdPriceZones;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.UI.Forms;
using Com.CalriNo.Util;

namespace Com.AuctionDashboard.Strategies
{
    class MvpVolumeLevels : AbstractAdComponent
    {
        private object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }
        private AdVolumeLevels AdVolumeLevels { get { return Ad.AdMarketData.AdVolumeLevels; } }

        internal MvpVolumeLevels(NinjaTrader.Indicator.AuctionDashboard ad)
            : base(ad)
        {
        }
        #region Lifecycle

        protected override void OnInitialize()
        {
            lock (MarketDataTreeLock)
            {
                // The merger and both collections are created before deSerialize, because the
                // property setters it calls use updateMerger and can trigger a recompute.
                updateMerger = new EventMerger(1000, 1000, handleUpdateMerger);
                priceZoneGuids = new List<int>();
                priceZones = new SortedPrices<MvpPriceZone>(AdBars);
                deSerialize();
                AdProps.Serializing += handleSerializing;

                // deSerialize may already have attached listeners through the IsEnabled setter;
                // setMvpListeners detaches first, so calling it again does not subscribe twice. C#
                // lock is reentrant, so the setters can lock again here.
                if (isEnabled) setMvpListeners(true);
                Ad.AdMarketData.AdBackFillHub.PropertyChanged += handleAdBackFillHub;
                AdVolumeLevels.PropertyChanged += handleAdVolumeLevels;
            }
        }
        /// <summary>
        /// Restores saved properties by calling their setters, so restored values go through the
        /// same clamping and change checks as user edits; a missing, empty or unreadable entry
        /// leaves the defaults.
        /// </summary>
        private void deSerialize()
        {
            string serialized;
            if (AdProps.TryGetSerialized("MvpVolumeLevels.Properties", out serialized) && !string.IsNullOrEmpty(serialized))
            {
                var propertyValues = AdPlatformHub.XmlDeSerializeObject<AdPropertyView.PropertyValue[]>(serialized);
                if (propertyValues == null) return;
                foreach (var pv in propertyValues)
                    pv.InvokePropertySetter(this);
            }
        }
        /// <summary>
        /// The handler removes itself first, so one subscription writes once; the old entry is
        /// removed before the current state is added in its place.
        /// </summary>
        private void handleSerializing(object sender, EventArgs e)
        {
            AdProps.Serializing -= handleSerializing;
            var propertySet = new AdPropertyView.PropertySet<MvpVolumeLevels>();
            propertySet.CaptureState(this);
            AdProps.RemoveSerialized("MvpVolumeLevels.Properties");
            AdProps.AddSerialized("MvpVolumeLevels.Properties", AdPlatformHub.XmlSerializeObject(propertySet.Settings));
        }
        protected override void OnDispose()
        {
            // The merger is disposed before the lock is taken.
            updateMerger.Dispose();
            lock (MarketDataTreeLock)
            {
                AdProps.Serializing -= handleSerializing;
                setMvpListeners(false);
                Ad.AdMarketData.AdBackFillHub.PropertyChanged -= handleAdBackFillHub;
                AdVolumeLevels.PropertyChanged -= handleAdVolumeLevels;
                // This must run before the id list is cleared and nulled, because it reads
                // priceZoneGuids; the nulls are what the pending UI delegate in resetAll checks
                // before adding zones.
                removeAllPriceZones();
                priceZoneGuids.Clear();
                priceZoneGuids = null;
                priceZones.Clear();
                priceZones = null;
            }
        }
        /// <summary>
        /// Both handlers are always removed before an add, which makes repeated calls with true
        /// idempotent; false simply detaches.
        /// </summary>
        void setMvpListeners(bool add)
        {
            Ad.AdMarketData.MvpPercentPriceMarkerStrategy.MvpMarkerAdded -= handleMvpMarkerAdded;
            Ad.AdMarketData.MvpPercentPriceMarkerStrategy.MvpMarkersReset -= handleMvpMarkersReset;
            if (add)
            {
                Ad.AdMarketData.MvpPercentPriceMarkerStrategy.MvpMarkerAdded += handleMvpMarkerAdded;
                Ad.AdMarketData.MvpPercentPriceMarkerStrategy.MvpMarkersReset += handleMvpMarkersReset;
            }
        }
        private void handleMvpMarkerAdded(object sender, MvpPercentPriceMarkerStrategy.MvpMarkerAddedEventArgs e)
        {
            updateMerger.Update();
        }
        private void handleMvpMarkersReset(object sender, MvpPercentPriceMarkerStrategy.MvpMarkersResetEventArgs e)
        {
            updateMerger.Update();
        }
        /// <summary>
        /// While backfilling, marker events are not listened to. When backfilling ends, the
        /// listeners are attached again and a recompute is requested at once.
        /// </summary>
        private void handleAdBackFillHub(object sender, AdPropertyChangedEventArgs e)
        {
            if (e.State == "IsBackFilling")
            {
                lock (MarketDataTreeLock)
                {
                    bool load = !Ad.AdMarketData.AdBackFillHub.IsBackFilling;
                    setMvpListeners(load);
                    if (load)
                        updateMerger.UpdateNow();
                }
            }
        }
        private void handleAdVolumeLevels(object sender, AdPropertyChangedEventArgs e)
        {
            // A disabled component ignores this. Only MarkCurrentSessionOnly changes the session
            // set, so only that property triggers a rebuild.
            if (!IsEnabled) return;
            if (e.State == "MarkCurrentSessionOnly")
            {
                updateMerger.UpdateNow();
            }
        }
        #endregion
        #region Methods

        private void handleUpdateMerger()
        {
            lock (MarketDataTreeLock)
            {
                resetAll();
            }
        }
        #endregion
        #region MVP Methods
        /// <summary>
        /// Width of a consolidation window in ticks: with 6, a window runs from a zone's price up
        /// to 5 ticks above it.
        /// </summary>
        private int tickAverage = 6;
        /// <summary>
        /// The slider shows ThresholdPercent times 100, so 0.118 is shown as 12, and sliding to 12
        /// stores 0.12. The label text "100" is only a placeholder that is replaced before the item
        /// is added.
        /// </summary>
        internal void InsertContextMenuItems(ToolStripMenuItem contextMenu)
        {
            contextMenu.DropDownItems.Add(Ad.AdActions.GetAction(typeof(Strategies_MvpVolumeLevels_IsEnabled)).CreateToolStripMenuItem());
            var thresholdLabel = new ToolStripLabel("100");
            thresholdLabel.AutoSize = true;
            thresholdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            var thresholdTrackBar = new TrackBarToolStripControlHost();
            thresholdTrackBar.Minimum = 0;
            thresholdTrackBar.Maximum = 100;
            thresholdTrackBar.LargeChange = 10;
            thresholdTrackBar.Orientation = Orientation.Horizontal;
            thresholdTrackBar.SmallChange = 1;
            thresholdTrackBar.TickFrequency = 10;
            thresholdTrackBar.TickStyle = TickStyle.TopLeft;
            thresholdTrackBar.Width = Math.Max(100, thresholdTrackBar.Width);
            thresholdTrackBar.Value = (int)Math.Round(ThresholdPercent * 100.0);
            // This keeps the slider and label in step when ThresholdPercent changes elsewhere.
            EventHandler<AdPropertyChangedEventArgs> handle = (sender, e) =>
            {
                thresholdTrackBar.Value = (int)Math.Round(ThresholdPercent * 100.0);
                thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
            };
            PropertyChanged += handle;
            thresholdTrackBar.Scroll += (sender, e) =>
            {
                // The sync handler is detached during the slider's own write, so the
                // PropertyChanged it causes does not round the value back onto the slider
                // mid-drag.
                PropertyChanged -= handle;
                ThresholdPercent = thresholdTrackBar.Value / 100.0;
                thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
                PropertyChanged += handle;
            };
            // When the control is disposed, the handler is unsubscribed, so closed menus stop
            // reacting to property changes.
            thresholdTrackBar.Disposed += delegate { PropertyChanged -= handle; };
            thresholdLabel.Text = thresholdTrackBar.Value.ToString("0;0;0");
            thresholdLabel.Width = thresholdTrackBar.Width;
            contextMenu.DropDownItems.Add(new ToolStripMenuItem(AdResources.Strategies_MvpVolumeLevels_ThresholdPercent_Text, null, thresholdLabel, thresholdTrackBar));
        }
        bool isEnabled = true;
        [AdPropertyView]
        internal bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                lock (MarketDataTreeLock)
                {
                    // On a change the listeners are toggled and an immediate recompute is
                    // requested. When disabled, resetAll still removes the drawn zones but builds
                    // none.
                    if (isEnabled != value)
                    {
                        isEnabled = value;
                        setMvpListeners(value);
                        updateMerger.UpdateNow();
                    }
                    else return;
                }
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Fraction of the largest consolidated zone volume that a zone must reach to be kept.
        /// </summary>
        double thresholdPercent = 0.118;
        [AdPropertyView]
        internal double ThresholdPercent
        {
            get { return thresholdPercent; }
            set
            {
                lock (MarketDataTreeLock)
                {
                    if (thresholdPercent != value)
                    {
                        // The stored value is clamped to 0 to 1, so 1.5 becomes 1 and -0.2 becomes
                        // 0.
                        thresholdPercent = Math.Max(0, Math.Min(1, value));
                        updateMerger.UpdateNow();
                    }
                    else return;
                }
                OnPropertyChanged("ThresholdPercent");
            }
        }
        /// <summary>
        /// Returns a deep copy taken under the lock, so a caller can iterate it later without
        /// holding the lock while recomputes replace the live collection.
        /// </summary>
        internal SortedPrices<MvpPriceZone> PriceZones
        {
            get
            {
                SortedPrices<MvpPriceZone> zoneCopy;
                lock (MarketDataTreeLock)
                {
                    zoneCopy = priceZones.MakeCopy(mvpPriceZone => mvpPriceZone.Clone());
                }
                return zoneCopy;
            }
        }
        EventMerger updateMerger;
        /// <summary>
        /// Ids returned by AddPriceZone, kept so the drawn zones can be removed later; the field is
        /// null after disposal.
        /// </summary>
        List<int> priceZoneGuids;
        SortedPrices<MvpPriceZone> priceZones;
        /// <summary>
        /// A zone's total volume and delta are summed over every bar and price that fed it, and
        /// StartBarId is the earliest bar among them.
        /// </summary>
        internal class MvpPriceZone
        {
            internal int StartBarId { get; set; }
            internal long TotalVolume { get; set; }
            internal long Delta { get; set; }

            internal MvpPriceZone Clone()
            {
                return new MvpPriceZone { StartBarId = this.StartBarId, TotalVolume = this.TotalVolume, Delta = this.Delta };
            }
        }
        private void removeAllPriceZones()
        {
            // When the price-zone component is gone or this component is not live, nothing is
            // removed and the ids are kept.
            if (IsInitialized && !IsDisposed && Ad.AdPriceZones != null && !Ad.AdPriceZones.IsDisposed)
            {
                if (!Ad.AdIsHeadlessInstance)
                {
                    // The ids are snapshotted because the list is cleared right away while removal
                    // runs later on the main thread. A headless instance drew nothing, so it only
                    // clears the ids.
                    var guids = priceZoneGuids.ToArray();
                    AdEvents.BeginInvokeOnMainThread(delegate
                    {
                        foreach (int zoneGuid in guids)
                            Ad.AdPriceZones.RemovePriceZone(zoneGuid);
                    });
                }
                priceZoneGuids.Clear();
            }
        }
        private void resetAll()
        {
            updateMerger.Clear();
            // Zones are rebuilt from scratch on every pass instead of being updated in place.
            if (IsInitialized && !IsDisposed)
            {
                removeAllPriceZones();
                priceZones.Clear();

                if (isEnabled)
                {
                    findAllMvpZones();
                    if (!Ad.AdIsHeadlessInstance)
                    {
                        // The copy is taken while resetAll still holds the lock, so the delayed UI
                        // delegate draws exactly this pass's result.
                        var priceZonesCopy = PriceZones;
                        AdEvents.BeginInvokeOnUi(delegate
                        {
                            lock (MarketDataTreeLock)
                            {
                                // The delegate runs later, so it checks again that the component
                                // was not disposed meanwhile.
                                if (IsDisposed || priceZoneGuids == null) return;
                                priceZonesCopy.Iterate((price, priceZone) =>
                                {
                                    // Zone colour comes from the sign and size of the delta
                                    // through BuySellBrush, dimmed and at low alpha, and each
                                    // returned id is stored for removal.
                                    priceZoneGuids.Add(Ad.AdPriceZones.AddPriceZone(price, priceZone.StartBarId, Ad.AdPlots.BuySellBrush(priceZone.Delta, Brightness.Dim, Alpha.Low).Color, PriceZoneStyle.Narrow));
                                    return true;
                                });
                            }
                        });
                    }
                }
            }
        }
        private void findAllMvpZones()
        {
            // EXAMINE ALL BAR PRICES FOR THOSE WITH MVP MARKERS
            SessionData[] allSessionsVolumes;
            // Either the current session alone, or all prior sessions followed by the current one,
            // which is placed last.
            if (AdVolumeLevels.MarkCurrentSessionOnly)
            {
                allSessionsVolumes = new SessionData[1] { Ad.AdMarketData.SessionData };
            }
            else
            {
                allSessionsVolumes = new SessionData[Ad.AdMarketData.SessionData.PriorSessions.Count + 1];
                Ad.AdMarketData.SessionData.PriorSessions.CopyTo(allSessionsVolumes, 0);
                allSessionsVolumes[allSessionsVolumes.Length - 1] = Ad.AdMarketData.SessionData;
            }
            MvpPriceZone mvpPriceZone;
            foreach (var sessionVolumes in allSessionsVolumes)
            {
                foreach (var barVolumes in sessionVolumes.BarDataByBar.Values)
                {
                    foreach (var priceVolumes in barVolumes.Prices)
                    {
                        if (priceVolumes.Markers.HasAllFlags(PriceMarker.MvpPercent))
                        {
                            // When the same price is marked in several bars or sessions, volume
                            // and delta add up. StartBarId stays that of the first bar where the
                            // price was met.
                            if (priceZones.TryGetValue(priceVolumes.Price, out mvpPriceZone))
                            {
                                mvpPriceZone.TotalVolume += priceVolumes.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                                mvpPriceZone.Delta += priceVolumes.GetOfDelta(AbsorbedVolumePolicy.None);
                            }
                            else
                            {
                                mvpPriceZone = new MvpPriceZone()
                                {
                                    StartBarId = barVolumes.BarId,
                                    TotalVolume = priceVolumes.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None),
                                    Delta = priceVolumes.GetOfDelta(AbsorbedVolumePolicy.None),
                                };
                                priceZones.Add(priceVolumes.Price, mvpPriceZone);
                            }
                        }
                    }
                }
            }
            // With no marked prices there is nothing to consolidate or filter.
            if (priceZones.Count == 0) return;

            // CONSOLIDATE THEM
            var maxVolume = 0.0;
            // Walks the zones starting from the first entry. Each pass takes the window from the
            // zone's price up to tickAverage - 1 ticks above it and replaces every entry in that
            // window with one merged zone.
            var currentZone = priceZones.GetValueAt(0);
            while (currentZone != null)
            {
                var price = priceZones.PriceOfValue(currentZone);
                var highPrice = price;
                var priceValues = priceZones.GetRange(price, PriceUtil.AddTicks(AdBars, price, tickAverage - 1));

                price = 0.0;
                double totalVolumeAtPrice = 0.0;
                long totalDeltaAtPrice = 0;
                var startBarId = currentZone.StartBarId;
                foreach (var priceValue in priceValues)
                {
                    // The merged price is volume-weighted: with 100.00 at 100 contracts and 100.50
                    // at 100 contracts, the sum is 20050 over 200 contracts, giving 100.25, which
                    // is then rounded to a chart price.
                    price += priceValue.Key * priceValue.Value.TotalVolume;
                    totalVolumeAtPrice += priceValue.Value.TotalVolume;
                    totalDeltaAtPrice += priceValue.Value.Delta;
                    startBarId = Math.Min(startBarId, priceValue.Value.StartBarId);
                    highPrice = Math.Max(highPrice, priceValue.Key);
                }
                if (totalVolumeAtPrice > 0)
                    price = PriceUtil.Round(AdBars, price / totalVolumeAtPrice);
                else price = priceZones.PriceOfValue(currentZone);

                maxVolume = Math.Max(maxVolume, totalVolumeAtPrice);
                // The next zone is looked up past highPrice before the window is removed and the
                // merged zone is inserted. The merged price lies inside the window, so the loop
                // moves forward and does not revisit it.
                currentZone = priceZones.Next(highPrice);
                foreach (var priceToRemove in priceValues.Keys) priceZones.Remove(priceToRemove);
                var newPriceZone = new MvpPriceZone();
                newPriceZone.StartBarId = startBarId;
                newPriceZone.TotalVolume = (long)totalVolumeAtPrice;
                newPriceZone.Delta = totalDeltaAtPrice;
                priceZones.Add(price, newPriceZone);
            }
            // The values are snapshotted into an array so zones can be removed from priceZones
            // while the loop runs.
            var priceZoneValues = new MvpPriceZone[priceZones.Values.Count];
            priceZones.Values.CopyTo(priceZoneValues, 0);

            // REMOVE PRICE ZONES WITH TOTAL BELOW THRESHOLD PERCENT OF MAX TOTAL
            double volumeToRemove = maxVolume * thresholdPercent;
            foreach (var priceValue in priceZoneValues)
            {
                if (priceValue.TotalVolume < volumeToRemove)
                {
                    priceZones.Remove(priceValue);
                }
            }
        }
        #endregion // end MVP Methods
    }
}
