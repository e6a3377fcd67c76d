/*
 * Keeps this chart's price markers: ones the user places and automatic ones that follow the
 * current session's value area, open/high/low and VWAP. They are grouped into one ListPair bucket
 * per price inside a sorted collection guarded by ThreadLock. On each paint, SetupForPlot turns
 * the buckets into a draw list for the visible range, and markers beyond the range fold into
 * single up and down arrow cells; the nested PriceMarkerText reuses that list to draw chart text
 * in a right margin. Clicking a marker's price opens a per-price menu that edits, highlights,
 * re-icons, alerts, globalizes or removes markers. Markers are saved as XML in the chart
 * properties, global user markers go to a shared app-data file with a cross-chart event telling
 * other charts to reload or unlink, and SessionAutoMarkerManager moves its markers from
 * market-data events, always taking the market-data lock before ThreadLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Media;
using System.Xml.Serialization;

using Com.CalriNo.Util;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;

namespace Com.AuctionDashboard.UI
{
    class AdPriceMarkers : AbstractAdUiComponent
    {
        /// <summary>
        /// Key under which serializePrices stores, or removes, the XML form of all of this chart's
        /// buckets in the chart properties, and from which deSerializePrices reads them back in
        /// OnInitialize.
        /// </summary>
        private static readonly string PricesSerializedKey = "AdPriceMarkers.Prices";

        /// <summary>
        /// Monitor held around reads and writes of prices, the ListPair lists and priceZoneMarkers,
        /// by UI handlers and by the session manager. Monitor locks are re-entrant, so helpers that
        /// lock it again while their caller already holds it do not block. Market-data callers take
        /// MarketDataTreeLock first and this lock second.
        /// </summary>
        private readonly object ThreadLock = new object();

        /// <summary>
        /// Owns the automatic current-session markers. It is created in the constructor but only
        /// attaches its listeners and creates markers when OnInitialize calls its Initialize.
        /// </summary>
        private AdPriceMarkers.SessionAutoMarkerManager sessionAutoMarkerManager;

        /// <summary>
        /// Button on the chart's right button strip that opens buttonStripContextMenuStrip.
        /// </summary>
        private AdChartButton buttonStripPopupButton;
        /// <summary>
        /// Its Tag is either null, so the menu opens at the button's default position, or a Point
        /// stored by the right-click gesture in OnTryConsumeClick; popUpButtonStripContextMenuStrip
        /// reads it.
        /// </summary>
        private ContextMenuStrip buttonStripContextMenuStrip;

        /// <summary>
        /// Markers whose ExtendPriceZone flag is set; exposed as a copy through
        /// ExtendedPriceZoneMarkers. addUserMarkerImpl, ExtendPriceZoneOnMarker,
        /// updateDeletingPriceMarker and the removal methods keep it in step with the flag.
        /// </summary>
        private List<AdPriceMarker> priceZoneMarkers = new List<AdPriceMarker>();

        // This is the definitive list of PriceMarkers. It is sorted by ListPair.Price.
        private SortedPrices<ListPair> prices;
        /// <summary>
        /// One bucket per distinct price: every marker at that price sits in UserPrices or
        /// AutoPrices. trimLists drops a bucket once both lists are empty, so an empty ListPair
        /// only survives between a removal and the next trim.
        /// </summary>
        private class ListPair
        {
            internal double Price;
            internal List<AdPriceMarker> UserPrices = new List<AdPriceMarker>();
            /// <summary>
            /// Kept in BarId order by tryAddAutoPriceMarker and by sortAutoPrices after loading, so
            /// the last element is the one with the highest BarId, which is where the
            /// findLastCustom* methods start.
            /// </summary>
            internal List<AdPriceMarker> AutoPrices = new List<AdPriceMarker>();

            internal ListPair(double price)
            {
                this.Price = price;
            }
        }

        /// <summary>
        /// Snapshot of one bucket taken by SetupForPlot. It holds only what drawMarker and
        /// PriceMarkerText.OnPlot need, so painting never walks the marker lists.
        /// </summary>
        private class AdPriceMarkerPlot
        {
            internal double Price;
            internal string IconText;
            internal Color IconTextColor;
            /// <summary>
            /// Linked-chart colour used to tint the marker cell; Unlinked means an outline only.
            /// </summary>
            internal LinkedChartId HighlightColor;
            /// <summary>
            /// True when the bucket holds two or more markers; drawMarker then adds a small dot in
            /// the cell's top-right corner.
            /// </summary>
            internal bool HasMultipleMarkers;
            /// <summary>
            /// Text that PriceMarkerText draws to the left of the marker; null or empty means
            /// nothing is drawn for this price.
            /// </summary>
            internal string ChartText;

            /// <summary>
            /// Fills the snapshot from one bucket and returns false when
            /// findLastCustomHighlightColor counts no markers. That only happens when both lists
            /// are empty, and the out parameter is then a default-valued plot.
            /// </summary>
            internal static bool TryCreateAdMarkerPlot(ListPair listPair, AdPriceMarkers adPriceMarkers, out AdPriceMarkerPlot plot)
            {
                plot = new AdPriceMarkerPlot();

                // A fresh false flag together with resetHighlight true means, within this single
                // bucket, the last user marker with a custom highlight wins, and auto markers only
                // supply a colour while no user marker has.
                bool ignored = false;

                // findLastCustomHighlightColor increments this once per marker in the bucket, so
                // it ends as UserPrices.Count plus AutoPrices.Count.
                int visibleMarkers = 0;
                string chartText;
                adPriceMarkers.findLastCustomHighlightColor(listPair, ref plot.HighlightColor, true, ref ignored, out chartText, ref visibleMarkers);

                if (visibleMarkers == 0)
                    return false;

                plot.Price = listPair.Price;
                // Icon text and its colour come from a separate walk over the same lists, so the
                // icon and the highlight may come from different markers.
                plot.IconText = adPriceMarkers.findLastCustomIconText(listPair, out plot.IconTextColor);
                plot.HasMultipleMarkers = visibleMarkers > 1;
                plot.ChartText = chartText;

                return true;
            }
        }

        // These are used for Plotting and hit testing.
        private List<AdPriceMarkerPlot> drawList = new List<AdPriceMarkerPlot>();
        /// <summary>
        /// One rectangle reused for every marker cell: SetBoundsCore sets X and Width, SetupForPlot
        /// sets Height, and drawMarker recomputes Y for each marker.
        /// </summary>
        private RectangleF markerRect;
        /// <summary>
        /// Floor in pixels for a cell's height when text does not fit, e.g. with PixPerTick 3 the
        /// cell is still 9 px tall.
        /// </summary>
        private float minMarkerHeight = 9;
        /// <summary>
        /// Prices one tick inside the visible top and bottom. Every bucket at or beyond one of them
        /// is drawn as a single arrow cell at that price.
        /// </summary>
        private double aboveMaxPrice, belowMinPrice;
        /// <summary>
        /// Marker counts folded into the arrow cells; 0 means no arrow is drawn and more than 1
        /// adds the multiple-marker dot. Above the top, counting stops once the scan breaks.
        /// </summary>
        private int hasMarkersAboveMax, hasMarkersBelowMin;
        /// <summary>
        /// Colours for the arrow cells, reset to Unlinked by every SetupForPlot that gets past its
        /// early return.
        /// </summary>
        private LinkedChartId aboveMaxHighlight, belowMinHighlight;
        /// <summary>
        /// Price of the last text click that hit a bucket, -1 until one does;
        /// popUpAtPriceContextMenuStrip builds and positions its menu from it.
        /// </summary>
        private double lastTextClickPrice = -1;
        /// <summary>
        /// Their Color is overwritten before each use, so one instance of each serves every marker;
        /// both are disposed in OnDispose.
        /// </summary>
        private SolidBrush highlightBrush,
                           iconTextBrush;

        /// <summary>
        /// Shared with PriceMarkerText. Whichever OnPlot runs SetupForPlot sets it, and the next
        /// OnPlot that finds it set clears it and reuses drawList, so one rebuild feeds both
        /// components. While chart text is hidden, this component ignores a set flag and rebuilds
        /// every time.
        /// </summary>
        private bool setupForPlotTag = false;

        /// <summary>
        /// Orders markers by ascending BarId. The private constructor leaves the shared Instance as
        /// the only object of this type.
        /// </summary>
        private class AdPriceMarkerBarIdComparer :  Comparer<AdPriceMarker>
        {
            private AdPriceMarkerBarIdComparer(){}

            public override int Compare(AdPriceMarker x, AdPriceMarker y)
            {
                return x.BarId.CompareTo(y.BarId);
            }

            internal static readonly AdPriceMarkerBarIdComparer Instance = new AdPriceMarkerBarIdComparer();
        }

        // SerializableContainer.SerializedListPairs are sorted by Price.
        // The Aggregated UserPrices and AutoPrices are sorted by BarId.
        internal AdPriceMarkers(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            // The strip button clears any stored click Point so the menu opens at its default
            // spot, and returns true to report the click as handled.
            this.buttonStripPopupButton = new AdChartButton(this.Ad, 0, AdPlots.ChartButtonSquareSize,
                (evt) =>
                {
                    this.buttonStripContextMenuStrip.Tag = null;
                    this.popUpButtonStripContextMenuStrip();
                    return true;
                },
                AdResources.Image_MarkersPopUp_2, null, null);

            // The menu has to exist before the button can be clicked, and building it needs
            // AdChartPanel to measure the tip label.
            this.buildButtonStripContextMenuStrip();

            // Twenty-seven icon strings, offered in the at-price icon submenu and indexed by
            // AddUserMarker(price, text, iconsIndex), so valid indexes run from 0 to 26.
            this.Icons = new List<string>();
            {
                this.Icons.Add(AdPlots.House);
                this.Icons.Add(AdPlots.InverseWhiteCircle);
                this.Icons.Add(AdPlots.BlackUpTriangle);
                this.Icons.Add(AdPlots.BlackDownTriangle);
                this.Icons.Add(AdPlots.BlackLeftPointer);
                this.Icons.Add(AdPlots.BlackRightPointer);
                this.Icons.Add(AdPlots.EmDash);
                this.Icons.Add("|");
                this.Icons.Add(AdPlots.BlackCircle);
                this.Icons.Add(AdPlots.BlackSquare);
                this.Icons.Add(AdPlots.Lozenge);
                this.Icons.Add(AdPlots.DoubleBang);
                this.Icons.Add(AdPlots.CapitalDelta);
                this.Icons.Add(AdPlots.FractionOneQuarter);
                this.Icons.Add(AdPlots.FractionOneHalf);
                this.Icons.Add(AdPlots.FractionTwoThirds);
                this.Icons.Add(AdPlots.FractionThreeQuarters);
                this.Icons.Add(AdPlots.MultiplicationSign);
                this.Icons.Add("+");
                this.Icons.Add("1");
                this.Icons.Add("2");
                this.Icons.Add("3");
                this.Icons.Add("4");
                this.Icons.Add("\u00AB");    // «
                this.Icons.Add("\u00BB");    // »
                this.Icons.Add("\u2026");    // …, horiz ellipsis
                this.Icons.Add("%");
            }

            // Bucket collection keyed by price; it is given AdBars, which the PriceUtil calls here
            // also take for tick arithmetic.
            this.prices = new SortedPrices<ListPair>(this.AdBars);

            // Transparent is only a placeholder; drawMarker sets a tinted colour before every
            // filled cell.
            this.highlightBrush = new SolidBrush(Color.Transparent);    // initial color. will be modified directly later.

            this.iconTextBrush = new SolidBrush(AdPlots.MediumTextBrush.Color);    // initial color. will be modified directly later.

            // Starting visibility follows the chart setting; handleChartEvent re-reads it on
            // PriceMarkerSettingsChanged.
            this.Visible = AdProps.Chart.ShowPriceMarkers;

            // Sets the width from the icon glyph sizes; handlePlotElementsEvent repeats this when
            // fonts and sizes change.
            this.setPreferredSize();

            // Places the popup button on the right button strip of the chart layout.
            this.AdChartLayouManager.AddRightButtonStripButton(this.buttonStripPopupButton, this, 20);

            // create the component that draws the PriceMarker text.
            new PriceMarkerText(ad);

            // The manager keeps this instance to reach ThreadLock, prices and the bucket helpers.
            this.sessionAutoMarkerManager = new SessionAutoMarkerManager(this);
        }

        protected override void OnInitialize()
        {
            // Order matters: deSerializePrices clears prices before filling it, so the chart's
            // saved markers load first, global markers from the shared file are added on top, and
            // only then does the manager add its live session markers.
            this.deSerializePrices();
            this.deserializeGlobalMarkers();

            this.sessionAutoMarkerManager.Initialize();

            AdEvents.ChartEvent += this.handleChartEvent;
            AdEvents.PlotElementsEvent += this.handlePlotElementsEvent;
            // Raised when chart properties are saved; handleSerializing unsubscribes on its first
            // call.
            AdProps.Serializing += this.handleSerializing;
            // true subscribes here; OnDispose passes false to unsubscribe.
            AdEvents.CrossChartEventHandler(handleCrossChartEvent, true);
        }

        /// <summary>
        /// Builds the strip menu once: a header, the add-marker action, a label naming the modifier
        /// keys for the add-at-price gesture, the chart-text toggle, the auto-marker chooser, and
        /// the delete-stale and delete-all actions.
        /// </summary>
        private void buildButtonStripContextMenuStrip()
        {
            this.buttonStripContextMenuStrip = new ContextMenuStrip();
            AdContextMenuStripHelper.InsertHeaderLabel(AdResources.PriceMarkers_ContextMenu_Text, this.buttonStripContextMenuStrip.Items);

            ToolStripMenuItem addElementMenuItem = AdActions.GetAction(typeof(PriceMarkers_UserMarker)).CreateToolStripMenuItem();
            this.buttonStripContextMenuStrip.Items.Add(addElementMenuItem);

            // The Graphics from AdChartPanel is used only to size the tip label and is released at
            // the end of the using block.
            using (var g = this.AdChartPanel.CreateGraphics())     // Graphics is IDisposable
            {
                this.buttonStripContextMenuStrip.Items.Add(
                    AdContextMenuStripHelper.CreateSizedToolStripLabel(g,
                        string.Format(AdResources.PriceMarkers_ContextMenu_ShiftClickTipText, MouseGestures.GetModifierKeysString(MouseGestures.MouseGesture.AddElementAtPrice))
                        ));
            }

            this.buttonStripContextMenuStrip.Items.Add(AdActions.GetAction(typeof(PriceMarkers_ShowChartText)).CreateToolStripMenuItem());

            this.buttonStripContextMenuStrip.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem chooseAutoMarkersMenuItem = AdActions.GetAction(typeof(PriceMarkers_ChooseAutoMarkers)).CreateToolStripMenuItem();
            this.buttonStripContextMenuStrip.Items.Add(chooseAutoMarkersMenuItem);

            this.buttonStripContextMenuStrip.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem deleteAllStaleAutoMarkersMenuItem = AdActions.GetAction(typeof(PriceMarkers_DeleteAllStaleAutoMarkers)).CreateToolStripMenuItem();
            this.buttonStripContextMenuStrip.Items.Add(deleteAllStaleAutoMarkersMenuItem);

            ToolStripMenuItem removeAllMarkersMenuItem = AdActions.GetAction(typeof(PriceMarkers_DeleteAllMarkers)).CreateToolStripMenuItem();
            this.buttonStripContextMenuStrip.Items.Add(removeAllMarkersMenuItem);

            // The helper is given the re-popup method and the menu items, plus the four action
            // items as its extra list, the same role the at-price menu gives its toUnCheckOnPopup
            // items.
            AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(this.buttonStripContextMenuStrip.Items, this.popUpButtonStripContextMenuStrip,
                new ToolStripItem[]
                    {
                        addElementMenuItem, chooseAutoMarkersMenuItem, deleteAllStaleAutoMarkersMenuItem, removeAllMarkersMenuItem,
                    }
            );
        }

        private void popUpButtonStripContextMenuStrip()
        {
            // A null Tag means the default position; otherwise the Point stored by
            // OnTryConsumeClick places the menu.
            if (this.buttonStripContextMenuStrip.Tag == null)
            {
                this.buttonStripPopupButton.PopupContextMenuStrip(this.buttonStripContextMenuStrip);
            }
            else
            {
                this.buttonStripPopupButton.PopupContextMenuStrip(this.buttonStripContextMenuStrip, (Point)this.buttonStripContextMenuStrip.Tag);
            }
        }

        protected override void OnDispose()
        {
            // The manager is disposed first, while prices is still filled, because its final
            // UpdateState walks the buckets to retire its session markers; the collections are
            // cleared and the brushes disposed only after that.
            this.sessionAutoMarkerManager.Dispose();

            AdEvents.ChartEvent -= this.handleChartEvent;
            AdEvents.PlotElementsEvent -= this.handlePlotElementsEvent;
            AdEvents.CrossChartEventHandler(handleCrossChartEvent, false);

            this.buttonStripContextMenuStrip.Dispose();
            // The at-price menu only exists after a text click has built it.
            if (atPriceContextMenuStrip != null)
                this.atPriceContextMenuStrip.Dispose();

            this.prices.Clear();
            this.priceZoneMarkers.Clear();
            this.drawList.Clear();
            this.highlightBrush.Dispose();
            this.iconTextBrush.Dispose();
        }

        /////////////////////////////// serialization ////////////////////////////////////////
        private void handleSerializing(object sender, EventArgs e)
        {
            // Unsubscribing before serializing means later Serializing events do not reach this
            // instance, so serializePrices runs at most once through this handler.
            AdProps.Serializing -= this.handleSerializing;

            this.serializePrices();
        }

        /// <summary>
        /// Fills the container under ThreadLock and writes the XML after the lock is released. With
        /// no buckets the stored key is removed rather than storing an empty container. Any
        /// exception while writing is logged, and the chart properties keep whatever value they had
        /// before.
        /// </summary>
        private void serializePrices()
        {
            AdPriceMarker.SerializableContainer container = new AdPriceMarker.SerializableContainer();

            lock (ThreadLock)
            {
                // now, get them in there in Price order, so that I don't have to sort on deserialization.
                if (prices.Count == 0)
                {
                    // Removing the key means the next OnInitialize finds nothing and starts with
                    // no chart-local markers.
                    this.AdProps.RemoveSerialized(PricesSerializedKey);
                    return;
                }

                foreach (ListPair listPair in prices.Values)
                    container.AddSerializedListPair(listPair.Price, listPair.UserPrices, listPair.AutoPrices);
            }

            try
            {
                using (var writer = new StringWriter())
                {
                    // XmlSerializer writes the container's public serializable members into the
                    // StringWriter, and ToString then yields the whole document.
                    var serializer = new XmlSerializer(typeof(AdPriceMarker.SerializableContainer));

                    serializer.Serialize(writer, container);
                    writer.Flush();

                    this.AdProps.AddSerialized(PricesSerializedKey, writer.ToString());
                }
            }
            catch (Exception ex)
            {
                this.LogAndPrint(ManagedLogger.LogLevel.Error, ex, "AdPriceMarkers.serializePrices: Exception while serializing Prices: ", ex.Message);
            }
        }

        /// <summary>
        /// Returns false and leaves prices untouched when the key is missing, the XML cannot be
        /// parsed, or the container has no entries. Otherwise it replaces the whole collection and
        /// returns true.
        /// </summary>
        private bool deSerializePrices()
        {
            string serializedString;

            if (!this.AdProps.TryGetSerialized(PricesSerializedKey, out serializedString))
                return false;

            AdPriceMarker.SerializableContainer container = null;

            try
            {
                using (var reader = new StringReader(serializedString))
                {
                    var serializer = new XmlSerializer(typeof(AdPriceMarker.SerializableContainer));

                    container = (AdPriceMarker.SerializableContainer)serializer.Deserialize(reader);
                }

                if (container == null || container.SerializedListPairs == null || container.SerializedListPairs.Length == 0)
                    return false;
            }
            catch (Exception ex)
            {
                this.LogAndPrint(ManagedLogger.LogLevel.Error, ex, "AdPriceMarkers.deSerializePrices: Exception while deSerializing Prices: ", ex.Message);
                return false;
            }

            // Alerts are gathered while the lock is held and handed to AdAlerts only after it is
            // released, so AdAlerts is never called under ThreadLock from here.
            List<AdAlert> resurrectAlerts = new List<AdAlert>();

            lock (ThreadLock)
            {
                // Back to an empty state
                prices.Clear();

                // BarId is recomputed from BarTime rather than deserialized.
                foreach (AdPriceMarker.SerializableContainer.SerializedListPair serializedListPair in container.SerializedListPairs)
                {
                    // just a sanity check
                    if ((serializedListPair.UserPrices == null || serializedListPair.UserPrices.Length == 0)
                        && (serializedListPair.AutoPrices == null || serializedListPair.AutoPrices.Length == 0))
                        continue;

                    // Two serialized entries with the same price merge into one bucket instead of
                    // adding a second one.
                    ListPair listPair;
                    if (!prices.TryGetValue(serializedListPair.Price, out listPair))
                    {
                        listPair = new ListPair(serializedListPair.Price);
                        prices.Add(listPair.Price, listPair);
                    }

                    if (serializedListPair.UserPrices != null && serializedListPair.UserPrices.Length > 0)
                        listPair.UserPrices.AddRange(serializedListPair.UserPrices);
                    if (serializedListPair.AutoPrices != null && serializedListPair.AutoPrices.Length > 0)
                        listPair.AutoPrices.AddRange(serializedListPair.AutoPrices);

                    // The loop covers the whole bucket list, including markers already added from
                    // an earlier entry at the same price, so those are relinked and re-added to
                    // priceZoneMarkers again.
                    foreach (AdPriceMarker userPriceMarker in listPair.UserPrices)
                    {
                        // default(DateTime) means no bar time was recorded, and BarId is then left
                        // as the marker already has it.
                        if (userPriceMarker.BarTime != default(DateTime))
                            userPriceMarker.BarId = AdBars.GetBar(userPriceMarker.BarTime);

                        if (userPriceMarker.Alert != null)
                        {
                            // The deserialized alert is pointed back at the marker object just
                            // created, so later removal and price changes reach the right alert.
                            userPriceMarker.Alert.LinkedPriceMarker = userPriceMarker;
                            resurrectAlerts.Add(userPriceMarker.Alert);
                        }

                        if (userPriceMarker.ExtendPriceZone)
                            priceZoneMarkers.Add(userPriceMarker);
                    }

                    // set BarId and StaleAutoMarker
                    foreach (AdPriceMarker autoPriceMarker in listPair.AutoPrices)
                    {
                        if (autoPriceMarker.BarTime != default(DateTime))
                            autoPriceMarker.BarId = AdBars.GetBar(autoPriceMarker.BarTime);

                        // Every restored auto marker is marked stale. The live session markers are
                        // fresh instances that the manager creates, so these remain only as
                        // removable leftovers for RemoveAllStaleAutoMarkers or per-marker removal.
                        autoPriceMarker.StaleAutoMarker = true;

                        if (autoPriceMarker.Alert != null)
                        {
                            autoPriceMarker.Alert.LinkedPriceMarker = autoPriceMarker;
                            resurrectAlerts.Add(autoPriceMarker.Alert);
                        }

                        if (autoPriceMarker.ExtendPriceZone)
                            priceZoneMarkers.Add(autoPriceMarker);
                    }
                }

                // AutoPrices may have been appended from several entries, so each bucket is sorted
                // by BarId once here.
                this.sortAutoPrices();
            }

            // Re-registers the alerts that came back attached to their markers, now outside the
            // lock.
            foreach (AdAlert a in resurrectAlerts)
                Ad.AdAlerts.AddAlert(a);

            return true;
        }

        /// <summary>
        /// Loads the shared global-marker file. A read error returns silently here, unlike the save
        /// path, which asks the user. Every marker in the file is added to this chart as a user
        /// marker, creating buckets as needed.
        /// </summary>
        private void deserializeGlobalMarkers()
        {
            int error;
            AdPriceMarker[] markersToDeserialize
                = AdPlatformHub.RestoreXmlAppDataPersistedFile("AdPriceMarkers_GlobalPriceMarkers", typeof(AdPriceMarker[]), out error) as AdPriceMarker[];

            if (error == (int)AdPlatformHub.AppDataFileError.DeserializeFileError)
                return;

            if (markersToDeserialize != null)
            {
                lock (ThreadLock)
                {
                    foreach (AdPriceMarker userMarker in markersToDeserialize)
                        this.addUserMarkerImpl(userMarker);
                }
            }
        }

        /// <summary>
        /// Read-modify-write of the shared file: reads every global marker, drops any entry with
        /// this marker's GUID, appends this marker and writes the array back, then raises the
        /// cross-chart event even if the write reported an error. Throws ArgumentException for a
        /// marker that is not both global and of User type.
        /// </summary>
        private void serializeGlobalMarker(AdPriceMarker marker)
        {
            if (marker.IsGlobal && marker.Type == AdPriceMarker.AdPriceMarkerType.User)
            {
                int error;
                AdPriceMarker[] otherGlobalMarkers
                    = AdPlatformHub.RestoreXmlAppDataPersistedFile("AdPriceMarkers_GlobalPriceMarkers", typeof(AdPriceMarker[]), out error) as AdPriceMarker[];

                if (error == (int)AdPlatformHub.AppDataFileError.DeserializeFileError)
                {
                    // Button2 is the default, so pressing Enter picks No, which abandons the save;
                    // Yes carries on with whatever the failed read returned.
                    if (MessageBox.Show(this.AdChartForm,
                        AdResources.AdPriceMarkers_ReadSerializedGlobalMarkersForSave_Error_Text,
                        AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Caption,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        return;
                }

                // Capacity is the number of other markers plus one for this marker.
                List<AdPriceMarker> updateMarkers = new List<AdPriceMarker>((otherGlobalMarkers == null) ? 1 : otherGlobalMarkers.Length + 1);

                if (otherGlobalMarkers != null)
                {
                    foreach (AdPriceMarker otherMarker in otherGlobalMarkers)
                    {
                        // Only entries with a different GUID are kept, so the file holds at most
                        // one copy of this marker after the write.
                        if (!otherMarker.GUID.Equals(marker.GUID, StringComparison.InvariantCulture))
                            updateMarkers.Add(otherMarker);
                    }
                }

                // Kept aside so it can be reattached to the marker once the file has been written.
                AdAlert alert = marker.Alert;
                updateMarkers.Add(marker);
                error = AdPlatformHub.PersistXmlAppDataFile("AdPriceMarkers_GlobalPriceMarkers", updateMarkers.ToArray());
                marker.Alert = alert;       // it had been set to null by the serializer.

                if (error == (int)AdPlatformHub.AppDataFileError.SerializeFileError)
                {
                    MessageBox.Show(this.AdChartForm,
                        AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Text,
                        AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Caption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                throw new ArgumentException("AdPriceMarkers.serializeGlobalMarker: marker is not IsGlobal or User: " + marker + ".", "marker");
            }

            // Now, tell the other charts.
            AdEvents.InvokeCrossChartEvent(this, new GlobalMarkerEventArgs(marker.GUID, wasSaved: true, deleteAll: false));
        }

        /// <summary>
        /// Handles GlobalMarkerEventArgs raised by other instances only. After a save it rereads
        /// the shared file and, for markers of this chart's master instrument, copies Text onto an
        /// existing global user marker with the same GUID or adds the marker fresh with a
        /// recomputed BarId. After an unsave it clears IsGlobal on the matching marker and, with
        /// DeleteAll, removes it if it is a user marker.
        /// </summary>
        private void handleCrossChartEvent(object sender, AdEventArgsBase e)
        {
            if (sender != this && e is GlobalMarkerEventArgs)
            {
                // this assumes that the global markers file got serialized before the CrossChartEvent.

                int error;
                AdPriceMarker[] markersToDeserialize
                    = AdPlatformHub.RestoreXmlAppDataPersistedFile("AdPriceMarkers_GlobalPriceMarkers", typeof(AdPriceMarker[]), out error) as AdPriceMarker[];

                // An unreadable file is reported and nothing changes on this chart.
                if (error == (int)AdPlatformHub.AppDataFileError.DeserializeFileError)
                {
                    MessageBox.Show(this.AdChartForm,
                        AdResources.AdPriceMarkers_ReadSerializedGlobalMarkersForSave_Error_Text,
                        AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Caption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (markersToDeserialize == null)
                    return;

                lock (ThreadLock)
                {
                    if (((GlobalMarkerEventArgs)e).WasSaved)
                    {
                        foreach (AdPriceMarker userMarker in markersToDeserialize)
                        {
                            // Only markers whose instrument matches this chart's master instrument
                            // apply; the rest of the shared file is left alone here.
                            if (userMarker.InstrumentName == this.Ad.Instrument.MasterInstrument.Name)
                            {
                                // Runs under ThreadLock, which findMarker itself does not take.
                                AdPriceMarker g = findMarker(userMarker.GUID);
                                if (g != null && g.IsGlobal && g.Type == AdPriceMarker.AdPriceMarkerType.User)
                                {
                                    // changing a global PriceMarker's Text requires that the Text property be updated in every chart.
                                    g.Text = userMarker.Text;
                                }
                                else
                                {
                                    if (userMarker.BarTime != default(DateTime))
                                        userMarker.BarId = AdBars.GetBar(userMarker.BarTime);

                                    // The else branch covers both an unknown GUID and a match that
                                    // is not a global user marker; in either case the file's copy
                                    // is added as a new user marker.
                                    this.addUserMarkerImpl(userMarker);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The GUID names the marker that was unglobalized or deleted on the
                        // sending chart.
                        AdPriceMarker g = findMarker(((GlobalMarkerEventArgs)e).GUID);
                        if (g != null)
                        {
                            // The marker is always unlinked from the shared file here, and it is
                            // removed from this chart only when the sender chose DeleteAll and the
                            // marker is a user marker.
                            g.IsGlobal = false;
                            if (((GlobalMarkerEventArgs)e).DeleteAll && g.Type == AdPriceMarker.AdPriceMarkerType.User)
                                this.RemoveUserOrStaleAutoMarker(g);
                        }
                    }
                }

                // Passes this chart to the event's Tag and asks for a UI refresh, since the
                // markers may have changed outside any chart action.
                e.Tag(this.Ad);
                e.RequestUiRefresh();
            }
        }

        /// <summary>
        /// Linear search of every bucket, user list before auto list, returning the first GUID
        /// match or null. A global auto marker is still returned but logged as a warning. Callers
        /// hold ThreadLock.
        /// </summary>
        private AdPriceMarker findMarker(string GUID)
        {
            foreach (ListPair listPair in this.prices)
            {
                foreach (AdPriceMarker priceMarker in listPair.UserPrices)
                {
                    if (priceMarker.GUID.Equals(GUID, StringComparison.InvariantCulture))
                        return priceMarker;
                }

                foreach (AdPriceMarker priceMarker in listPair.AutoPrices)
                {
                    if (priceMarker.GUID.Equals(GUID, StringComparison.InvariantCulture))
                    {
                        if (priceMarker.IsGlobal)
                            this.LogAndPrint(ManagedLogger.LogLevel.Warning, "AdPriceMarkers.findGlobalMarker: found a Global AutoMarker: " + priceMarker + ".");

                        return priceMarker;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes every entry with this GUID from the shared file and rewrites it. When the file
        /// yields no array nothing is written, but other charts are still notified with wasSaved
        /// false, and deleteAll tells them whether to drop their own copy.
        /// </summary>
        private void deleteSerializedGlobalMarker(string guid, bool deleteAll)
        {
            int error;
            AdPriceMarker[] currentGlobalMarkers
                = AdPlatformHub.RestoreXmlAppDataPersistedFile("AdPriceMarkers_GlobalPriceMarkers", typeof(AdPriceMarker[]), out error) as AdPriceMarker[];

            if (error == (int)AdPlatformHub.AppDataFileError.DeserializeFileError)
            {
                MessageBox.Show(this.AdChartForm,
                    AdResources.AdPriceMarkers_ReadSerializedGlobalMarkers_Error_Text,
                    AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (currentGlobalMarkers != null)
            {
                List<AdPriceMarker> markerList = new List<AdPriceMarker>(currentGlobalMarkers);
                foreach (AdPriceMarker priceMarker in currentGlobalMarkers)
                {
                    if (priceMarker.GUID.Equals(guid, StringComparison.InvariantCulture))
                    {
                        markerList.Remove(priceMarker);
                    }
                }

                // The file is rewritten even when no entry matched the GUID.
                if (AdPlatformHub.PersistXmlAppDataFile("AdPriceMarkers_GlobalPriceMarkers", markerList.ToArray()) == (int)AdPlatformHub.AppDataFileError.SerializeFileError)
                {
                    MessageBox.Show(this.AdChartForm,
                        AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Text,
                        AdResources.AdPriceMarkers_SerializeGlobalMarkers_Error_Caption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Now, tell the other charts.
            AdEvents.InvokeCrossChartEvent(this, new GlobalMarkerEventArgs(guid, wasSaved: false, deleteAll: deleteAll));
        }

        /// <summary>
        /// The manager also listens for this state itself, so UpdateState can run twice for one
        /// change; toggleCurrentSessionListeners unsubscribes before subscribing, so repeated calls
        /// still leave one subscription per event.
        /// </summary>
        private void handleChartEvent(object sender, AdChartEventArgs e)
        {
            if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged)
            {
                this.Visible = AdProps.Chart.ShowPriceMarkers;
                this.sessionAutoMarkerManager.UpdateState();
            }
        }

        private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e)
        {
            if (e.State == AdPlotElementsEventArgsState.FontsAndSizesChanged)
            {
                this.setPreferredSize();
            }
        }

        /// <summary>
        /// Width is the largest of nine icon widths, e.g. widths 10, 12 and 14 give 14; the height
        /// is set to float.MaxValue.
        /// </summary>
        private void setPreferredSize()
        {
            // this component is used for both Text and Custom text, so just consider all the potential icon sizes for custom plotting.
            this.PreferredSize = new SizeF(Math.Max(AdPlots.HouseWidth,
                    Math.Max(AdPlots.InverseWhiteCircleWidth,
                    Math.Max(AdPlots.BlackUpTriangleWidth,
                    Math.Max(AdPlots.BlackDownTriangleWidth,
                    Math.Max(AdPlots.BlackCircleWidth,
                    Math.Max(AdPlots.LozengeWidth,
                    Math.Max(AdPlots.DoubleBangWidth,
                    Math.Max(AdPlots.CapitalDeltaWidth,
                             AdPlots.MultiplicationSignWidth)))))))), float.MaxValue);
        }

        protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            // One pixel is kept clear on the left so cells do not cover the border line that
            // OnPlot draws at Bounds.X.
            this.markerRect.X = x + 1;   // 1 is for the left border line
            this.markerRect.Width = width - 1;

            base.SetBoundsCore(x, y, width, height, specified);
        }

        /////////////////////////////// AbstractAdUiComponent.OnPlot ////////////////////////////////////////
        protected override void OnPlot()
        {
            // background, border div
            this.FillRect(this.Bounds, AdPlots.BackColorBrush);
            // Vertical separator down the component's left edge.
            this.Args.G.DrawLine(AdPlots.ControlPen, this.Bounds.X, this.Bounds.Y, this.Bounds.X, this.Bounds.Bottom);

            // When chart text is shown and the flag is set, PriceMarkerText has just rebuilt
            // drawList, so this paint reuses it; otherwise this component rebuilds it and sets the
            // flag for PriceMarkerText to consume.
            if (setupForPlotTag && this.AdProps.Chart.ShowPriceMarkerChartText)
            {
                setupForPlotTag = false;
            }
            else
            {
                this.SetupForPlot();
                setupForPlotTag = true;
            }

            // Arrow cells are drawn only when rows are tall enough for text. With thinner rows,
            // markers beyond the range get no cell, while in-range markers still get outlined or
            // tinted cells without text.
            if (this.Args.PixPerTickFitsText)
            {
                if (this.hasMarkersAboveMax > 0)
                    this.drawMarker(this.aboveMaxPrice, AdPlots.UpArrow, this.aboveMaxHighlight, AdPlots.BrightTextBrush, this.hasMarkersAboveMax > 1);
                if (this.hasMarkersBelowMin > 0)
                    this.drawMarker(this.belowMinPrice, AdPlots.DownArrow, this.belowMinHighlight, AdPlots.BrightTextBrush, this.hasMarkersBelowMin > 1);
            }
            // draw the visible ones
            foreach (AdPriceMarkerPlot plot in this.drawList)
            {
                // The one shared brush is recoloured for each plot before drawing.
                this.iconTextBrush.Color = plot.IconTextColor;
                this.drawMarker(plot.Price, plot.IconText, plot.HighlightColor, this.iconTextBrush, plot.HasMultipleMarkers);
            }
        }

        /// <summary>
        /// Rebuilds drawList and the arrow summaries from prices. Example: visible range 100.00 to
        /// 110.00 with tick 0.25 gives belowMinPrice 100.25 and aboveMaxPrice 109.75. Buckets at or
        /// below 100.25 feed the down arrow, those at or above 109.75 feed the up arrow, and the
        /// rest become AdPriceMarkerPlot entries.
        /// </summary>
        private void SetupForPlot()
        {
            this.aboveMaxPrice = PriceUtil.SubtractTicks(AdBars, Args.Max, 1);
            this.belowMinPrice = PriceUtil.AddTicks(AdBars, Args.Min, 1);

            // This returns before drawList and the counters are reset, so the values from the
            // previous rebuild are drawn.
            if (this.belowMinPrice >= this.aboveMaxPrice)  // this happens 'specially when the chart is loaded.
                return;

            // Cell height: bold font height plus 1 when text fits, otherwise the larger of 9 and
            // PixPerTick, e.g. PixPerTick 4 gives 9 and PixPerTick 12 gives 12.
            if (this.Args.PixPerTickFitsText)
                this.markerRect.Height = AdPlots.BoldFont.Height + 1;   // the 1 is for the bottom border line
            else
                this.markerRect.Height = Math.Max(this.minMarkerHeight, this.Args.PixPerTick);

            drawList.Clear();

            // Each flag persists across all buckets in its region: one for the bottom arrow and
            // one for the top arrow.
            bool gotUserMarkerHighlightColor = false,
                    gotUserMarkerHighlightColorAboveMax = false;

            // these are reset every time here, so we can loop through priceMarkers right up to the boundary.
            this.hasMarkersAboveMax = 0;
            this.hasMarkersBelowMin = 0;
            this.aboveMaxHighlight = LinkedChartId.Unlinked;
            this.belowMinHighlight = LinkedChartId.Unlinked;

            string unusedPlotTextHere;

            lock (this.ThreadLock)
            {
                // Buckets come in ascending price order, so every below-min bucket comes first and
                // the above-max scan meets the bucket nearest the visible top first.
                foreach (var listPair in this.prices.Values)
                {
                    if (listPair.Price <= this.belowMinPrice)
                    {
                        // With resetHighlight true, each later bucket below the range may replace
                        // the colour with its own custom user colour, so the bottom arrow ends
                        // with the colour from the highest-priced such bucket that has one.
                        this.findLastCustomHighlightColor(listPair, ref this.belowMinHighlight, true, ref gotUserMarkerHighlightColor, out unusedPlotTextHere, ref this.hasMarkersBelowMin);
                    }
                    else if (listPair.Price >= this.aboveMaxPrice)
                    {
                        // With resetHighlight false, the first custom user colour found above the
                        // range stays, and an auto colour is taken only while the colour is still
                        // Unlinked and no user colour has been found.
                        this.findLastCustomHighlightColor(listPair, ref this.aboveMaxHighlight, false, ref gotUserMarkerHighlightColorAboveMax, out unusedPlotTextHere, ref this.hasMarkersAboveMax);
                        // Once a user colour is fixed and at least one marker counted, the scan
                        // stops, so hasMarkersAboveMax covers only the buckets up to this one.
                        if (gotUserMarkerHighlightColorAboveMax && hasMarkersAboveMax > 0)
                            break;
                    }
                    else
                    {
                        AdPriceMarkerPlot plot;
                        if (AdPriceMarkerPlot.TryCreateAdMarkerPlot(listPair, this, out plot))
                            drawList.Add(plot);
                    }
                }
            }
        }

        // The findLastCustom* methods are used for drawing the PriceMarker icons and chart text.
        private void findLastCustomHighlightColor(ListPair listPair, ref LinkedChartId highlightColor, bool resetHighlight, ref bool gotUserHighlightColor, out string chartText, ref int visibleMarkers)
        {
            // localOverride starts true on every call. With resetHighlight it lets this bucket
            // replace a colour from earlier buckets, and once a marker in this bucket supplies a
            // custom colour it blocks the rest of the bucket. Example: users [A default, B red],
            // walked B then A: B sets red, got true, localOverride false; A fails the test; the
            // count ends at 2.
            bool localOverride = true;
            chartText = null;

            // this is the highest BarId here
            for (int i = listPair.UserPrices.Count - 1; i >= 0; --i)
            {
                // Every marker is counted, whether or not it changes the colour or text.
                ++visibleMarkers;

                // && binds tighter than ||, so this reads !gotUserHighlightColor ||
                // (resetHighlight && localOverride).
                if (!gotUserHighlightColor || resetHighlight && localOverride)
                {
                    if (!listPair.UserPrices[i].IsDefaultHighlightColor)
                    {
                        highlightColor = listPair.UserPrices[i].HighlightColor;
                        gotUserHighlightColor = true;
                        chartText = listPair.UserPrices[i].ChartText;
                        localOverride = false;
                    }

                    // With no custom colour yet, chartText falls back to the first marker that
                    // passed the test, walking from the end of the list.
                    if (chartText == null)
                        chartText = listPair.UserPrices[i].ChartText;
                }
            }

            for (int i = listPair.AutoPrices.Count - 1; i >= 0; --i)
            {
                ++visibleMarkers;

                // Because !gotUserHighlightColor is required, an auto marker never replaces a
                // colour from a user marker; auto markers also never set that flag, so later user
                // markers can still override them.
                if (!gotUserHighlightColor && (highlightColor == LinkedChartId.Unlinked
                        || resetHighlight && localOverride))
                {
                    if (!listPair.AutoPrices[i].IsDefaultHighlightColor)
                    {
                        highlightColor = listPair.AutoPrices[i].HighlightColor;
                        chartText = listPair.AutoPrices[i].ChartText;
                        localOverride = false;
                    }

                    if (chartText == null)
                        chartText = listPair.AutoPrices[i].ChartText;
                }
            }
        }

        /// <summary>
        /// Walks user markers from the end, then auto markers from the end, and returns the first
        /// non-default icon text with its colour. If every marker uses the default, it returns the
        /// icon text of the first marker visited. Example: user [X default], auto [Y custom]: X is
        /// recorded as fallback, then Y is found and returned with Y's colour.
        /// </summary>
        private string findLastCustomIconText(ListPair listPair, out Color iconTextColor)
        {
            string iconText = "";
            // With both lists empty, this returns an empty string and default(Color).
            iconTextColor = default(Color);

            for (int i = listPair.UserPrices.Count - 1; i >= 0; --i)
            {
                if (!listPair.UserPrices[i].IsDefaultIconText)
                {
                    // A user marker whose IconTextColor is default(Color) is drawn in
                    // BrightTextBrush's colour; an auto marker in the same case uses
                    // MediumTextBrush's.
                    if (listPair.UserPrices[i].IconTextColor == default(Color))    // old versions deserialized that way
                        iconTextColor = AdPlots.BrightTextBrush.Color;
                    else
                        iconTextColor = listPair.UserPrices[i].IconTextColor;

                    return listPair.UserPrices[i].IconText;
                }

                // Only the first marker visited sets the fallback; later default markers leave it
                // alone.
                if (iconText == "")
                {
                    if (listPair.UserPrices[i].IconTextColor == default(Color))    // old versions deserialized that way
                        iconTextColor = AdPlots.BrightTextBrush.Color;
                    else
                        iconTextColor = listPair.UserPrices[i].IconTextColor;

                    iconText = listPair.UserPrices[i].IconText;
                }
            }

            for (int i = listPair.AutoPrices.Count - 1; i >= 0; --i)
            {
                if (!listPair.AutoPrices[i].IsDefaultIconText)
                {
                    if (listPair.AutoPrices[i].IconTextColor == default(Color))    // old versions deserialized that way
                        iconTextColor = AdPlots.MediumTextBrush.Color;
                    else
                        iconTextColor = listPair.AutoPrices[i].IconTextColor;

                    return listPair.AutoPrices[i].IconText;
                }

                if (iconText == "")
                {
                    if (listPair.AutoPrices[i].IconTextColor == default(Color))    // old versions deserialized that way
                        iconTextColor = AdPlots.MediumTextBrush.Color;
                    else
                        iconTextColor = listPair.AutoPrices[i].IconTextColor;

                    iconText = listPair.AutoPrices[i].IconText;
                }
            }

            return iconText;
        }

        /// <summary>
        /// Centres the cell on the price line, e.g. price Y 200 with height 15 puts the top at
        /// 192.5. The cell is tinted when highlighted and outlined otherwise, and text plus the
        /// multiple-marker dot are drawn only when rows fit text.
        /// </summary>
        private void drawMarker(double price, string text, LinkedChartId highlight, Brush textBrush, bool hasMultipleMarkers)
        {
            this.markerRect.Y = this.AdChartControl.GetYByValue(this.AdBars, price) - (this.markerRect.Height * 0.5f);

            if (highlight != LinkedChartId.Unlinked)
            {
                // The tint is the linked-chart colour at the Low alpha level, so price bars remain
                // visible through it.
                highlightBrush.Color = Color.FromArgb(AdPlots.GetAlphaValue(AdPlotElements.Alpha.Low), AdPlots.GetLinkedChartIdColor(highlight));
                this.DrawFilledRectInset(this.markerRect, highlightBrush, AdPlots.ControlPen);
            }
            else
            {
                this.DrawRectInset(this.markerRect, AdPlots.ControlPen);
            }

            if (this.Args.PixPerTickFitsText)
            {
                var size = this.Args.G.MeasureString(text, AdPlots.BoldFont);

                // x = cell centre minus half the measured width, e.g. centre 20 and text width 8
                // gives 16; y is lifted by half the font descent.
                this.Args.G.DrawString(text, AdPlots.BoldFont, textBrush, this.markerRect.X + this.markerRect.Width * 0.5f - size.Width * 0.5f, this.markerRect.Y - AdPlots.FontDescent * 0.5f);

                // A 4 by 4 dot in the cell's top-right corner signals that more markers share this
                // price or arrow.
                if (hasMultipleMarkers)
                    this.Args.G.FillEllipse(AdPlots.DeltaImbalanceTextBrush, this.markerRect.Right - 4, this.markerRect.Y - 1, 4, 4);
            }
        }

        /// <summary>
        /// Every caller in this class holds ThreadLock. Appends to the bucket without sorting,
        /// creating the bucket if the price is new, and adds the marker to priceZoneMarkers when it
        /// is flagged and not already listed.
        /// </summary>
        private void addUserMarkerImpl(AdPriceMarker userMarker)
        {
            ListPair listPair;
            if (!prices.TryGetValue(userMarker.Price, out listPair))
            {
                listPair = new ListPair(userMarker.Price);
                prices.Add(userMarker.Price, listPair);
            }

            listPair.UserPrices.Add(userMarker);

            if (userMarker.ExtendPriceZone && !priceZoneMarkers.Contains(userMarker))
                priceZoneMarkers.Add(userMarker);
        }

        /// <summary>
        /// The icon index is clamped into the list, e.g. -3 gives icon 0 and 99 gives icon 26, the
        /// last of the 27.
        /// </summary>
        internal AdPriceMarker AddUserMarker(double price, string text, int iconsIndex)
        {
            lock (ThreadLock)
            {
                AdPriceMarker userMarker = new AdPriceMarker(price, text, this.Icons[Math.Max(0, Math.Min(this.Icons.Count - 1, iconsIndex))], this.Ad);

                addUserMarkerImpl(userMarker);

                return userMarker;
            }
        }

        /// <summary>
        /// Marker tied to a bar: its text is the bar's short time string, the icon is
        /// BlackLeftPointer and the price zone is extended from the start.
        /// </summary>
        internal AdPriceMarker AddUserMarker(double price, int barId)
        {
            lock (ThreadLock)
            {
                AdPriceMarker userMarker = new AdPriceMarker(
                        price,
                        AdPriceMarker.TryGetShortTimeStringForMarker(price, barId, this.Ad),
                        AdPlots.BlackLeftPointer, barId, this.Ad);

                userMarker.ExtendPriceZone = true;
                addUserMarkerImpl(userMarker);

                return userMarker;
            }
        }

        /// <summary>
        /// Throws unless the marker is a user marker or a stale auto marker. Live session markers
        /// are managed only by SessionAutoMarkerManager.
        /// </summary>
        internal void RemoveUserOrStaleAutoMarker(AdPriceMarker marker)
        {
            if (marker.Type != AdPriceMarker.AdPriceMarkerType.User && !marker.StaleAutoMarker)
                throw new ArgumentException("AdPriceMarkers.RemoveUserMarker: marker is not a User marker or StaleAutoMarker.", "marker");

            lock (ThreadLock)
            {
                // The lookup uses the marker's current Price; when no bucket matches, a debug line
                // is logged and nothing changes.
                if (!this.prices.ContainsKey(marker.Price))
                {
                    this.Log(ManagedLogger.LogLevel.Debug, "AdPriceMarkers.RemoveUserOrStaleAutoMarker: will not remove marker: ", marker, ".");
                    return;
                }

                ListPair listPair = this.prices[marker.Price];

                // Alert handling, manager references and priceZoneMarkers are updated before the
                // marker leaves its list.
                updateDeletingPriceMarker(marker);

                if (marker.Type == AdPriceMarker.AdPriceMarkerType.User)
                    listPair.UserPrices.Remove(marker);
                else
                    listPair.AutoPrices.Remove(marker);

                // Drops the bucket if this removal emptied it.
                trimLists();
            }
        }

        /// <summary>
        /// Runs delete bookkeeping on every marker, empties both collections, then reloads global
        /// markers from the shared file and lets the manager rebuild its session markers, so global
        /// user markers and live auto markers come back.
        /// </summary>
        internal void RemoveAllMarkers()
        {
            lock (ThreadLock)
            {
                foreach (var listPair in prices)
                {
                    foreach (AdPriceMarker userMarker in listPair.UserPrices)
                        this.updateDeletingPriceMarker(userMarker);
                    foreach (AdPriceMarker autoMarker in listPair.AutoPrices)
                        this.updateDeletingPriceMarker(autoMarker);
                }

                this.prices.Clear();
                this.priceZoneMarkers.Clear();
            }

            this.deserializeGlobalMarkers();

            // Reattaches listeners and recreates the live session markers, whose manager fields
            // were cleared during the deletion above.
            this.sessionAutoMarkerManager.UpdateState();

            this.AdChart.RefreshNowAsync();     // since there is no event from a chart menu action
        }

        internal void RemoveAllStaleAutoMarkers()
        {
            lock (ThreadLock)
            {
                foreach (var listPair in this.prices)
                {
                    // Iterates a snapshot because markers are removed from the same list inside
                    // the loop.
                    foreach (AdPriceMarker a in listPair.AutoPrices.ToArray())
                    {
                        if (!a.StaleAutoMarker)
                            continue;

                        this.updateDeletingPriceMarker(a);
                        listPair.AutoPrices.Remove(a);
                        if (this.priceZoneMarkers.Contains(a))
                            this.priceZoneMarkers.Remove(a);
                    }
                }

                this.trimLists();
            }

            this.AdChart.RefreshNowAsync();     // since there is no event from a chart menu action
        }

        // I have to get rid of the old ListPair if necessary, and add it to the correct one
        internal void ChangeUserMarkerPrice(AdPriceMarker userPriceMarker, double targetPrice)
        {
            lock (ThreadLock)
            {
                // Nothing happens for non-user markers or when PriceUtil.Compare reports the
                // target equal to the current price.
                if (userPriceMarker.Type != AdPriceMarker.AdPriceMarkerType.User
                    || PriceUtil.Compare(this.AdBars, userPriceMarker.Price, targetPrice) == 0)
                    return;

                ListPair listPair;
                // The marker leaves its old bucket, which is trimmed if now empty, before Price
                // changes; when no bucket is found it is still added at the target.
                if (prices.TryGetValue(userPriceMarker.Price, out listPair))
                {
                    listPair.UserPrices.Remove(userPriceMarker);
                    trimLists();
                }

                userPriceMarker.Price = targetPrice;

                if (!prices.TryGetValue(targetPrice, out listPair))
                {
                    listPair = new ListPair(targetPrice);
                    prices.Add(targetPrice, listPair);
                }

                listPair.UserPrices.Add(userPriceMarker);
            }

            // The alert is moved after the lock is released, to the same target price.
            if (userPriceMarker.Alert != null)
                this.Ad.AdAlerts.ChangeAlertPrice(userPriceMarker.Alert, targetPrice);

            this.AdChart.RefreshNowAsync();     // since there is no event from a chart menu action
        }

        /// <summary>
        /// Keeps the marker's flag and priceZoneMarkers in step; removal is harmless when the
        /// marker is not listed.
        /// </summary>
        internal void ExtendPriceZoneOnMarker(AdPriceMarker marker, bool value)
        {
            lock (ThreadLock)
            {
                marker.ExtendPriceZone = value;
                if (value)
                {
                    if (!this.priceZoneMarkers.Contains(marker))
                        this.priceZoneMarkers.Add(marker);
                }
                else
                {
                    this.priceZoneMarkers.Remove(marker);
                }
            }

            this.AdChart.RefreshNowAsync();     // since there is no event from a chart menu action
        }

        internal AdPriceMarker[] ExtendedPriceZoneMarkers
        {
            // Returns a new array, so callers can iterate it while markers are added or removed.
            get { return this.priceZoneMarkers.ToArray(); }
        }

        internal void SetMarkerIsGlobal(AdPriceMarker marker, bool value)
        {
            lock (ThreadLock)
            {
                // Unchanged flags return early, so the shared file is not rewritten and no
                // cross-chart event is sent.
                if (marker.IsGlobal == value)
                    return;

                // The flag must be set before serializeGlobalMarker, which throws unless IsGlobal
                // is already true.
                marker.IsGlobal = value;
                if (value)
                    this.serializeGlobalMarker(marker);
                else
                    this.deleteSerializedGlobalMarker(marker.GUID, false);
            }

            this.AdChart.RefreshNowAsync();     // since there is no event from a chart menu action
        }

        internal void SetMarkerText(AdPriceMarker marker, string text)
        {
            lock (ThreadLock)
            {
                marker.Text = text;
                // A global marker's new text is written to the shared file, and other charts copy
                // it in handleCrossChartEvent.
                if (marker.IsGlobal)
                    this.serializeGlobalMarker(marker);
            }

            this.AdChart.RefreshNowAsync();     // since there is no event from a chart menu action
        }

        /// <summary>
        /// Filled once in the constructor; icon menus and AddUserMarker read it by index or value.
        /// </summary>
        internal List<string> Icons { get; private set; }

        /// <summary>
        /// Click handling order: the popup gesture opens the strip menu at the click, the
        /// add-at-price gesture opens the add dialog for the clicked price, and any other click is
        /// tried as a click on a marker's price.
        /// </summary>
        protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
        {
            if (MouseGestures.IsGestureModifiers(
                    MouseGestures.MouseGesture.PopUpContextMenu,
                    evt.Control, evt.Shift, evt.Alt,
                    false))
            {
                this.buttonStripContextMenuStrip.Tag = evt.Location;    // this can override the position, but menu items can too.
                this.popUpButtonStripContextMenuStrip();

                return true;
            }
            else if (MouseGestures.IsGestureModifiers(
                        MouseGestures.MouseGesture.AddElementAtPrice,
                        evt.Control, evt.Shift, evt.Alt,
                        false))
            {
                PriceMarkers_UserMarker action = (PriceMarkers_UserMarker)AdActions.GetAction(typeof(PriceMarkers_UserMarker));

                double price;
                // A click that maps to no price beeps and is not consumed.
                if (!this.AdChart.TryGetPriceClicked(evt.Location, out price))
                {
                    SystemSounds.Exclamation.Play();
                    return false;
                }

                action.ShowAddDialog(price);

                return true;
            }

            return this.TryHandleTextClick(evt.Location);
        }

        /// <summary>
        /// Pop up an "At price..." context menu for the text.
        /// </summary>
        private bool TryHandleTextClick(Point clickLocation)
        {
            double clickPrice;

            if (!this.AdChart.TryGetPriceClicked(clickLocation, out clickPrice))
                return false;

            // Without an exact bucket, rows of 6 px or less are searched outward: e.g. tick 0.25
            // and click 100.00 check 100.25, 99.75, 100.50 and 99.50, and the first price with a
            // bucket is used. Taller rows need an exact hit.
            lock (ThreadLock)
            {
                if (!this.prices.ContainsKey(clickPrice))
                {
                    if (Args.PixPerTick <= 6f)
                    {
                        if (this.prices.ContainsKey(PriceUtil.AddTicks(this.AdBars, clickPrice, 1)))
                            clickPrice = PriceUtil.AddTicks(this.AdBars, clickPrice, 1);
                        else if (this.prices.ContainsKey(PriceUtil.SubtractTicks(this.AdBars, clickPrice, 1)))
                            clickPrice = PriceUtil.SubtractTicks(this.AdBars, clickPrice, 1);
                        else if (this.prices.ContainsKey(PriceUtil.AddTicks(this.AdBars, clickPrice, 2)))
                            clickPrice = PriceUtil.AddTicks(this.AdBars, clickPrice, 2);
                        else if (this.prices.ContainsKey(PriceUtil.SubtractTicks(this.AdBars, clickPrice, 2)))
                            clickPrice = PriceUtil.SubtractTicks(this.AdBars, clickPrice, 2);
                        else
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // The previous menu is discarded so the next popup rebuilds it from the current
            // markers at the new price.
            if (atPriceContextMenuStrip != null)
                this.atPriceContextMenuStrip.Dispose();

            atPriceContextMenuStrip = null;

            this.lastTextClickPrice = clickPrice;

            this.popUpAtPriceContextMenuStrip();

            return true;
        }

        /// <summary>
        /// Built lazily per text click; the re-popup callback passed to the helper reuses it while
        /// it is non-null.
        /// </summary>
        private ContextMenuStrip atPriceContextMenuStrip;

        private void popUpAtPriceContextMenuStrip()
        {

            // A non-null strip means this is a re-popup after an item click, so the existing menu
            // is shown again without rebuilding.
            if (this.atPriceContextMenuStrip == null)
            {
                List<ToolStripMenuItem> toUnCheckOnPopup = new List<ToolStripMenuItem>();

                lock (ThreadLock)
                {
                    this.atPriceContextMenuStrip = new ContextMenuStrip();

                    ListPair listPair;

                    // Returns inside the lock without showing anything, and the empty strip stays
                    // assigned.
                    if (!this.prices.TryGetValue(this.lastTextClickPrice, out listPair))
                        return;

                    // User first
                    for (int aliasUserPriceMarkers = 0; aliasUserPriceMarkers < 2; ++aliasUserPriceMarkers)
                    {
                        // The flag is reset for each list, so separators go between markers of the
                        // same list but not before the first of each list; the user list is walked
                        // first, then the auto list.
                        bool doneFirstUserPriceMarker = true;   // first time through we don't want the ToolStripSeparator

                        foreach (AdPriceMarker priceMarker in (aliasUserPriceMarkers == 0) ? listPair.UserPrices : listPair.AutoPrices)
                        {
                            if (!doneFirstUserPriceMarker)
                            {
                                this.atPriceContextMenuStrip.Items.Add(new ToolStripSeparator());
                            }
                            else
                            {
                                doneFirstUserPriceMarker = false;
                            }

                            // The item's Tag holds the marker, and every handler below reads the
                            // marker back from that Tag.
                            ToolStripMenuItem textItem = new ToolStripMenuItem(priceMarker.IconText + " " + priceMarker.Text);
                            this.atPriceContextMenuStrip.Items.Add(textItem);
                            textItem.Tag = priceMarker;

                            // Highlighted markers show their linked-chart colour as the item
                            // background.
                            if (priceMarker.HighlightColor != LinkedChartId.Unlinked)
                                textItem.BackColor = AdPlots.GetLinkedChartIdColor(priceMarker.HighlightColor);

                            bool addedStuffAboveHighlightItem = false;

                            {       // Display the date and time that it was created.
                                // The creation time is shown as a disabled line, so it can be read
                                // but not clicked.
                                string dateTimeString = AdPriceMarker.TryGetShortTimeStringForMarker(priceMarker, this.Ad);

                                if (dateTimeString != null)
                                {
                                    ToolStripItem item = new ToolStripMenuItem(dateTimeString);
                                    item.Enabled = false;
                                    textItem.DropDownItems.Add(item);

                                    addedStuffAboveHighlightItem = true;
                                }
                            }

                            // this works for User and Auto
                            if (priceMarker.BarId >= 0)
                            {
                                // A negative BarId means no bar to locate; the VWAP marker is
                                // created with -1.
                                ToolStripMenuItem locateItem = new ToolStripMenuItem(AdResources.AdPriceMarkers_LocateContextItem_Text);
                                textItem.DropDownItems.Add(locateItem);

                                locateItem.Tag = priceMarker.BarId;
                                locateItem.Click += (sender, e) =>
                                {
                                    // Highlights the bar and scrolls it to the centre of the
                                    // chart, using the BarId stored in the item's Tag.
                                    this.Ad.AdBarsComponent.HighlightBar((int)locateItem.Tag);
                                    this.AdChart.ScrollBarToCenter((int)locateItem.Tag);     // scroll bar to center.
                                };

                                addedStuffAboveHighlightItem = true;
                            }

                            // Adds a separator only when a time or locate line sits above the
                            // items that follow.
                            if (addedStuffAboveHighlightItem)
                            {
                                textItem.DropDownItems.Add(new ToolStripSeparator());
                                addedStuffAboveHighlightItem = false;
                            }

                            if (priceMarker.Type == AdPriceMarker.AdPriceMarkerType.User)
                            {
                                // Editing is offered only for user markers. The edit action is
                                // bound to this marker each time the submenu opens, and the
                                // binding handler is removed when the item is disposed.
                                PriceMarkers_EditMarker editAction = (PriceMarkers_EditMarker)AdActions.GetAction(typeof(PriceMarkers_EditMarker));
                                ToolStripMenuItem editMenuItem = editAction.CreateToolStripMenuItem();
                                textItem.DropDownItems.Add(editMenuItem);

                                EventHandler editHandler = (sender, e) => { editAction.SetEditMarker((AdPriceMarker)textItem.Tag, editMenuItem); };

                                textItem.DropDownOpening += editHandler;
                                textItem.Disposed += (sender, e) =>
                                {
                                    textItem.DropDownOpening -= editHandler;
                                };

                                toUnCheckOnPopup.Add(editMenuItem);
                            }

                            ToolStripMenuItem highlightItem = new ToolStripMenuItem(AdResources.AdPriceMarkers_HighlightContextItem_Text);
                            textItem.DropDownItems.Add(highlightItem);
                            // One item per LinkedChartId value: Unlinked is labelled as none, the
                            // rest are blank and coloured with their linked-chart colour.
                            var enumValues = Enum.GetValues(typeof(LinkedChartId));

                            foreach (object lct in enumValues)
                            {
                                ToolStripMenuItem item = new ToolStripMenuItem(((LinkedChartId)lct) == LinkedChartId.Unlinked ? AdResources.AdPriceMarkers_HighlightNoneContextItem_Text : "");
                                highlightItem.DropDownItems.Add(item);
                                item.Tag = (LinkedChartId)lct;
                                item.BackColor = AdPlots.GetLinkedChartIdColor((LinkedChartId)lct);
                                item.Checked = ((AdPriceMarker)textItem.Tag).HighlightColor == (LinkedChartId)lct;
                                ToolStripMenuItem i1 = item;

                                // Sets the marker's colour, then re-evaluates Checked on every
                                // sibling so only the chosen colour stays checked.
                                EventHandler doit = (sender, e) =>
                                {
                                    lock (ThreadLock)
                                    {
                                        ((AdPriceMarker)textItem.Tag).HighlightColor = (LinkedChartId)((ToolStripMenuItem)sender).Tag;

                                        // unCheck all
                                        foreach (ToolStripItem p in highlightItem.DropDownItems)
                                        {
                                            if (p is ToolStripMenuItem)
                                                ((ToolStripMenuItem)p).Checked = ((AdPriceMarker)textItem.Tag).HighlightColor == (LinkedChartId)p.Tag;
                                        }
                                    }

                                    this.AdChart.RefreshNowAsync();
                                };

                                i1.Click += doit;

                            }

                            // With CheckOnClick, ToolStripMenuItem flips Checked before raising
                            // Click, so the handler reads the new state.
                            ToolStripMenuItem priceZoneItem = new ToolStripMenuItem(AdResources.AdPriceMarkers_PriceZoneContextItem_Text,
                                null,
                                    (sender, e) =>
                                    {
                                        this.ExtendPriceZoneOnMarker((AdPriceMarker)textItem.Tag, ((ToolStripMenuItem)sender).Checked);
                                        this.AdChart.RefreshNowAsync();
                                    });
                            priceZoneItem.Checked = priceMarker.ExtendPriceZone;
                            priceZoneItem.CheckOnClick = true;
                            textItem.DropDownItems.Add(priceZoneItem);

                            // Change icon sub item
                            ToolStripMenuItem iconItem = new ToolStripMenuItem(AdResources.AdPriceMarkers_IconContextItem_Text);
                            textItem.DropDownItems.Add(iconItem);

                            // One item per icon string, checked when it equals the marker's
                            // current IconText.
                            foreach (string i in this.Icons)
                            {
                                ToolStripMenuItem item = new ToolStripMenuItem(i);
                                iconItem.DropDownItems.Add(item);
                                item.Tag = i;
                                item.Checked = ((AdPriceMarker)textItem.Tag).IconText.Equals(i, StringComparison.InvariantCulture);

                                item.Click += (sender, e) =>
                                {
                                    lock (ThreadLock)
                                    {
                                        ((AdPriceMarker)textItem.Tag).IconText = (string)item.Tag;

                                        // unCheck all
                                        foreach (ToolStripItem p in iconItem.DropDownItems)
                                        {
                                            if (p is ToolStripMenuItem)
                                                ((ToolStripMenuItem)p).Checked = ((AdPriceMarker)textItem.Tag).IconText.Equals((string)p.Tag, StringComparison.InvariantCulture);
                                        }
                                    }

                                    this.AdChart.RefreshNowAsync();
                                };
                            }

                            // A marker with an alert gets an edit-alert item bound on submenu
                            // open; one without gets an item that opens the new-alert form for
                            // this marker.
                            if (priceMarker.Alert != null)
                            {
                                Alerts_EditAlertAtPrice alertAction = (Alerts_EditAlertAtPrice)AdActions.GetAction(typeof(Alerts_EditAlertAtPrice));
                                ToolStripMenuItem alertMenuItem = alertAction.CreateToolStripMenuItem();
                                textItem.DropDownItems.Add(alertMenuItem);

                                EventHandler alertHandler = (sender, e) => { alertAction.SetEditAlert(priceMarker.Alert, alertMenuItem); };

                                textItem.DropDownOpening += alertHandler;
                                textItem.Disposed += (sender, e) =>
                                {
                                    textItem.DropDownOpening -= alertHandler;
                                };

                                toUnCheckOnPopup.Add(alertMenuItem);
                            }
                            else
                            {
                                string addAlertText = AdResources.AdPriceMarkers_AddAlertContextItem_Text;
                                ToolStripMenuItem addAlertItem = new ToolStripMenuItem(addAlertText,
                                    null,
                                        (sender, e) =>
                                         ((Alerts_NewAlertAtPrice)AdActions.GetAction(typeof(Alerts_NewAlertAtPrice))).ShowAddAlertForm((AdPriceMarker)textItem.Tag)
                                         );

                                textItem.DropDownItems.Add(addAlertItem);

                                toUnCheckOnPopup.Add(addAlertItem);
                            }

                            // Only user markers can be made global, and the item text names this
                            // chart's master instrument.
                            if (priceMarker.Type == AdPriceMarker.AdPriceMarkerType.User)
                            {
                                string isGlobalText = string.Format(AdResources.AdPriceMarkers_IsGlobalContextItem_Text, this.Ad.Instrument.MasterInstrument.Name);
                                ToolStripMenuItem isGlobalItem = new ToolStripMenuItem(isGlobalText,
                                    null,
                                        (sender, e) =>
                                        {
                                            this.SetMarkerIsGlobal((AdPriceMarker)textItem.Tag, ((ToolStripMenuItem)sender).Checked);
                                            this.AdChart.RefreshNowAsync();     // since there is no event from a chart context menu item
                                        }
                                    );

                                isGlobalItem.Checked = priceMarker.IsGlobal;
                                isGlobalItem.CheckOnClick = true;
                                textItem.DropDownItems.Add(isGlobalItem);
                            }

                            // Removal is offered for user markers and stale auto markers, the two
                            // kinds RemoveUserOrStaleAutoMarker accepts.
                            if (priceMarker.Type == AdPriceMarker.AdPriceMarkerType.User || priceMarker.StaleAutoMarker)
                            {
                                textItem.DropDownItems.Add(new ToolStripSeparator());

                                ToolStripMenuItem removeItem = new ToolStripMenuItem(AdResources.AdPriceMarkers_RemoveContextItem_Text);
                                textItem.DropDownItems.Add(removeItem);

                                removeItem.Click += (sender, e) =>
                                {
                                    // The marker is removed locally first. A global marker then
                                    // leaves the shared file either way, and the answer only
                                    // decides whether other charts delete their copies too (Yes)
                                    // or just unlink them (No).
                                    this.RemoveUserOrStaleAutoMarker((AdPriceMarker)textItem.Tag);
                                    if (((AdPriceMarker)textItem.Tag).IsGlobal)
                                    {
                                        if (MessageBox.Show(this.AdChartForm,
                                            AdResources.AdPriceMarkers_RemoveGlobalMarkerPrompt_Text,
                                            AdResources.AdPriceMarkers_RemoveGlobalMarkerPrompt_Caption,
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                            this.deleteSerializedGlobalMarker(((AdPriceMarker)textItem.Tag).GUID, true);
                                        else
                                            this.deleteSerializedGlobalMarker(((AdPriceMarker)textItem.Tag).GUID, false);
                                    }

                                    this.AdChart.RefreshNowAsync();     // since there is no event from a chart context menu item
                                };

                                toUnCheckOnPopup.Add(removeItem);
                            }
                        }
                    }
                }

                // The collected action items go to the helper as its extra list; with none, the
                // helper gets only the items and the re-popup method.
                if (toUnCheckOnPopup.Count > 0)
                    AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(this.atPriceContextMenuStrip.Items, this.popUpAtPriceContextMenuStrip, toUnCheckOnPopup.ToArray());
                else
                    AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(this.atPriceContextMenuStrip.Items, this.popUpAtPriceContextMenuStrip);


            }

            // Opens to the right of this component, level with the clicked price.
            this.PopupContextMenuStrip(this.atPriceContextMenuStrip, new Point((int)this.Bounds.Right, this.AdChartControl.GetYByValue(this.AdBars, lastTextClickPrice)), ToolStripDropDownDirection.Right);
        }

        /// <summary>
        /// Caller holds ThreadLock. Creates the bucket if needed, appends and re-sorts AutoPrices
        /// by BarId, and returns true; returns false, changing nothing, when the list already
        /// contains the marker.
        /// </summary>
        private bool tryAddAutoPriceMarker(AdPriceMarker autoPriceMarker)
        {
            ListPair listPair;
            if (!prices.TryGetValue(autoPriceMarker.Price, out listPair))
            {
                listPair = new ListPair(autoPriceMarker.Price);
                prices.Add(autoPriceMarker.Price, listPair);

                listPair.AutoPrices.Add(autoPriceMarker);
                listPair.AutoPrices.Sort(AdPriceMarkerBarIdComparer.Instance);

                return true;
            }

            if (!listPair.AutoPrices.Contains(autoPriceMarker))
            {
                listPair.AutoPrices.Add(autoPriceMarker);
                listPair.AutoPrices.Sort(AdPriceMarkerBarIdComparer.Instance);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Caller holds ThreadLock. Moves an auto marker to the target bucket and schedules its
        /// alert's price change on the UI thread. It does not trim, so callers run trimLists in
        /// case the old bucket is now empty.
        /// </summary>
        private void changeAutoMarkerPrice(AdPriceMarker autoPriceMarker, double targetPrice)
        {
            // just a sanity check
            if (PriceUtil.Compare(this.AdBars, autoPriceMarker.Price, targetPrice) != 0)
            {
                ListPair listPair;
                if (prices.TryGetValue(autoPriceMarker.Price, out listPair))
                    listPair.AutoPrices.Remove(autoPriceMarker);
            }

            autoPriceMarker.Price = targetPrice;

            this.tryAddAutoPriceMarker(autoPriceMarker);

            if (autoPriceMarker.Alert != null)
            {
                AdAlert alert = autoPriceMarker.Alert;

                // The alert is copied into a local first, so the posted action uses this alert
                // even if the marker's Alert changes before it runs.
                this.AdEvents.BeginInvokeOnUi(() => this.Ad.AdAlerts.ChangeAlertPrice(alert, targetPrice));
            }
        }

        /// <summary>
        /// Returns true only when the marker was deleted, which happens for IsDefaultAutoType
        /// markers. A marker with IsDefaultText is kept but flagged stale; any other marker is left
        /// as it is. Both of those cases return false.
        /// </summary>
        private bool removeOrStaleAutoPriceMarker(AdPriceMarker autoPriceMarker, ListPair listPair)
        {
            if (autoPriceMarker.IsDefaultAutoType)
            {
                updateDeletingPriceMarker(autoPriceMarker);
                listPair.AutoPrices.Remove(autoPriceMarker);

                return true;
            }
            else if (autoPriceMarker.IsDefaultText)
            {
                autoPriceMarker.StaleAutoMarker = true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Bookkeeping shared by every deletion: the alert is removed on the UI thread when
        /// DeleteAlertWithMarker is set, otherwise unlinked in both directions; the manager drops
        /// any reference to the marker, and the marker leaves priceZoneMarkers.
        /// </summary>
        private void updateDeletingPriceMarker(AdPriceMarker marker)
        {
            if (marker.Alert != null)
            {
                if (marker.DeleteAlertWithMarker)   // the alert is deleted with the marker
                {
                    AdAlert markerAlert = marker.Alert;
                    this.AdEvents.BeginInvokeOnUi(() => this.Ad.AdAlerts.RemoveAlert(markerAlert));
                }
                else    // the alert is kept, just unlinked
                {
                    marker.Alert.LinkedPriceMarker = null;
                    marker.Alert = null;
                }
            }

            this.sessionAutoMarkerManager.DeletingPriceMarker(marker);
            this.priceZoneMarkers.Remove(marker);
        }

        private void trimLists()
        {
            // Iterates a snapshot because empty buckets are removed from the collection being
            // walked.
            foreach (ListPair listPair in prices.ToArray())
            {
                if (listPair.UserPrices.Count == 0 && listPair.AutoPrices.Count == 0)
                    prices.Remove(listPair);
            }
        }

        private void sortAutoPrices()
        {
            // Used after loading, when AutoPrices may have been appended from several entries in
            // no particular order.
            foreach (var listPair in this.prices)
                listPair.AutoPrices.Sort(AdPriceMarkerBarIdComparer.Instance);
        }

        /// <summary>
        /// Tracks one live marker per current-session value: value-area POC, high and low, session
        /// open, high and low, and VWAP. Each update method creates its marker when the value
        /// appears, moves it when the value changes, and retires it when the value disappears.
        /// </summary>
        private class SessionAutoMarkerManager : IDisposable
        {
            private AdPriceMarkers adPriceMarkers;

            /// <summary>
            /// A null field means no live marker for that value; DeletingPriceMarker and the remove
            /// methods clear fields so they never point at deleted markers.
            /// </summary>
            private AdPriceMarker.SessionVaMarker tVaPocMarker;
            private AdPriceMarker.SessionVaMarker tVaHighMarker;
            private AdPriceMarker.SessionVaMarker tVaLowMarker;
            private AdPriceMarker.SessionOhlcMarker tOpenMarker;
            private AdPriceMarker.SessionOhlcMarker tHighMarker;
            private AdPriceMarker.SessionOhlcMarker tLowMarker;

            /// <summary>
            /// VWAP has no dedicated marker type and uses the general AdPriceMarker constructor.
            /// </summary>
            private AdPriceMarker tVwapMarker;

            private NinjaTrader.Indicator.AuctionDashboard Ad { get { return this.adPriceMarkers.Ad; } }
            private AdSettings AdProps { get { return adPriceMarkers.AdProps; } }

            private SessionData SessionData { get { return this.adPriceMarkers.Ad.AdMarketData.SessionData; } }
            /// <summary>
            /// Read through the current SessionData on every access, so these follow whatever
            /// session bar it holds now.
            /// </summary>
            private BarData SessionBar { get { return this.adPriceMarkers.Ad.AdMarketData.SessionData.SessionBar; } }
            
            internal SessionAutoMarkerManager(AdPriceMarkers adPriceMarkers)
            {
                this.adPriceMarkers = adPriceMarkers;
            }

            internal void Initialize()
            {
                // Subscribes before UpdateState so settings changes are seen from the first update
                // on.
                Ad.AdEvents.ChartEvent += this.handleChartEvent;
                this.UpdateState();
            }

            public void Dispose()
            {
                Ad.AdEvents.ChartEvent -= this.handleChartEvent;
                // With the ChartEvent handler gone, this UpdateState detaches the market-data
                // listeners and retires current markers; whether listeners are attached again
                // depends on the Visible, IsDisposed and Disposing checks in
                // toggleCurrentSessionListeners.
                UpdateState();

                this.tVaPocMarker = null;
                this.tVaHighMarker = null;
                this.tVaLowMarker = null;
                this.tOpenMarker = null;
                this.tHighMarker = null;
                this.tLowMarker = null;
                this.tVwapMarker = null;
            }

            internal void UpdateState()
            {
                toggleCurrentSessionListeners();
            }

            /// <summary>
            /// Settings changes may switch marker types on or off, so listeners and markers are
            /// rebuilt.
            /// </summary>
            private void handleChartEvent(object sender, AdChartEventArgs e)
            {
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged)
                    this.UpdateState();
            }

            private void handleBackFilled(object sender, SessionData.BackFilledEventArgs e)
            {
                Ad.AdEvents.BeginInvokeOnUi(this.UpdateState);
            }

            /// <summary>
            /// Always unsubscribes all three handlers and retires existing session markers first,
            /// so repeated calls never stack subscriptions. Then, when the component is visible and
            /// not disposed, it creates the markers for each enabled type and subscribes only the
            /// events those types need.
            /// </summary>
            private void toggleCurrentSessionListeners()
            {
                Ad.AdMarketData.AdMarketDataPump.LastAggregated -= this.handleLastAggregated;
                SessionBar.MaxVolumePriceChanged -= this.handleCurrentSessionBarMvpChanged;
                SessionBar.HighLowChanged -= this.handleCurrentSessionBarHighLowChanged;

                this.removeCurrentSessionVaMarkers();
                this.removeCurrentSessionOhlMarkers();
                this.removeCurrentSessionVwapMarker();

                if (this.adPriceMarkers.Visible && !this.adPriceMarkers.IsDisposed && !this.adPriceMarkers.Disposing)
                {
                    bool needsLastAggregated = false,
                            needsMvp = false,
                            needsHighLow = false;

                    // Value-area markers need LastAggregated for the high and low and
                    // MaxVolumePriceChanged for the POC.
                    if ((this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker)
                    {
                        needsLastAggregated = true;
                        needsMvp = true;
                        this.updateCurrentSessionVaHighLowMarkers();
                        this.updateCurrentSessionPocMarker();
                    }

                    // Open, high and low markers need only HighLowChanged; the open marker is set
                    // here and is not updated by any event.
                    if ((this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker)
                    {
                        needsHighLow = true;
                        this.updateCurrentSessionHighLowMarkers();
                        this.updateCurrentSessionOpenMarker();
                    }

                    // VWAP needs only LastAggregated.
                    if ((this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker)
                    {
                        needsLastAggregated = true;
                        this.updateCurrentSessionVwapMarker();
                    }

                    if (needsLastAggregated)
                        Ad.AdMarketData.AdMarketDataPump.LastAggregated += this.handleLastAggregated;

                    if (needsMvp)
                        SessionBar.MaxVolumePriceChanged += this.handleCurrentSessionBarMvpChanged;

                    if (needsHighLow)
                        SessionBar.HighLowChanged += this.handleCurrentSessionBarHighLowChanged;
                }
            }


            /// <summary>
            /// Shared by the value-area and VWAP types; each type is checked again because the
            /// flags may have changed since subscription.
            /// </summary>
            private void handleLastAggregated(object sender, EventArgs e)
            {
                if ((this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker)
                    this.updateCurrentSessionVaHighLowMarkers();

                if ((this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker)
                    this.updateCurrentSessionVwapMarker();
            }

            private void handleCurrentSessionBarMvpChanged(object sender, BarData.MaxVolumePriceChangedEventArgs e)
            {
                // Only unfiltered max-volume changes move the POC marker.
                if (e.Unfiltered && (this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker)
                {
                    this.updateCurrentSessionPocMarker();
                }
            }

            private void handleCurrentSessionBarHighLowChanged(object sender, BarData.HighLowChangedEventArgs e)
            {
                if ((this.AdProps.Chart.AutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker)
                {
                    this.updateCurrentSessionHighLowMarkers();
                }
            }

            ///////// Va stuff //////////
            // MVP (POC) and VaTarget are updated separately, because POC is a filtered BarData value.

            private void updateCurrentSessionVaHighLowMarkers()
            {
                // Does nothing once the UI is gone.
                if (!this.Ad.AdIsUiAlive) return;

                lock (this.Ad.AdMarketData.MarketDataTreeLock)
                {
                    lock (adPriceMarkers.ThreadLock)    // Locking the outer resource first, then ThreadLock.
                    {
                        // Only moves and removals set this, since they can empty a bucket;
                        // creating a marker adds to a bucket and needs no trim.
                        bool didUpdate = false;

                        PriceData vah, val;
                        // Fills vah and val from the session bar for the argument 70; either may
                        // come back null, which retires that marker.
                        SessionBar.GetValueAreaHighLow(70, out vah, out val);

                        // first for the top (higher price)
                        if (this.tVaHighMarker == null)
                        {
                            if (vah != null)
                            {
                                // Type code 1 marks the value-area high and 2 the low, with 0 kept
                                // for the POC.
                                this.tVaHighMarker = new AdPriceMarker.SessionVaMarker(vah.Price, /* a la BarData */1, this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(this.tVaHighMarker);
                            }
                        }
                        else
                        {
                            if (vah != null)
                            {
                                // Exact double comparison: e.g. a marker at 101.50 and a new high
                                // at 101.75 moves the marker, and trimLists then drops the 101.50
                                // bucket if it is now empty.
                                if (this.tVaHighMarker.Price != vah.Price)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(this.tVaHighMarker, vah.Price);
                                    didUpdate = true;
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                // Retires the marker only when its bucket is found; otherwise the
                                // field keeps pointing at it.
                                if (adPriceMarkers.prices.TryGetValue(this.tVaHighMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(this.tVaHighMarker, listPair);
                                    this.tVaHighMarker = null;
                                    didUpdate = true;
                                }
                            }
                        }

                        // second for the bottom (lower price)
                        if (this.tVaLowMarker == null)
                        {
                            if (val != null)
                            {
                                this.tVaLowMarker = new AdPriceMarker.SessionVaMarker(val.Price, /* a la BarData */2, this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(this.tVaLowMarker);
                            }
                        }
                        else
                        {
                            if (val != null)
                            {
                                if (this.tVaLowMarker.Price != val.Price)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(this.tVaLowMarker, val.Price);
                                    didUpdate = true;
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                if (adPriceMarkers.prices.TryGetValue(this.tVaLowMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(this.tVaLowMarker, listPair);
                                    this.tVaLowMarker = null;
                                    didUpdate = true;
                                }
                            }
                        }

                        if (didUpdate)
                            adPriceMarkers.trimLists();

                    }   // adPriceMarkers.ThreadLock
                }   // Ad.AdMarketData.MarketDataTreeLock
            }

            /// <summary>
            /// Same create, move or retire steps as the value-area high and low, driven by the
            /// session bar's MaxVolumePrice.
            /// </summary>
            private void updateCurrentSessionPocMarker()
            {
                if (!this.Ad.AdIsUiAlive) return;

                lock (this.Ad.AdMarketData.MarketDataTreeLock)
                {
                    lock (adPriceMarkers.ThreadLock)
                    {
                        // Type 0 is used for the POC marker, as the comment below states.
                        if (this.tVaPocMarker == null)
                        {
                            if (SessionBar.MaxVolumePrice != null)
                            {
                                // type is always 0 for the POC
                                this.tVaPocMarker = new AdPriceMarker.SessionVaMarker(SessionBar.MaxVolumePrice.Price, 0, this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(this.tVaPocMarker);
                            }
                        }
                        else
                        {
                            if (SessionBar.MaxVolumePrice != null)
                            {
                                if (this.tVaPocMarker.Price != SessionBar.MaxVolumePrice.Price)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(this.tVaPocMarker, SessionBar.MaxVolumePrice.Price);
                                    adPriceMarkers.trimLists();
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                if (adPriceMarkers.prices.TryGetValue(this.tVaPocMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(this.tVaPocMarker, listPair);
                                    this.tVaPocMarker = null;
                                    adPriceMarkers.trimLists();
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Retires every current-session value-area marker in any bucket and clears the
            /// matching field when a marker is actually deleted; a marker that is only flagged
            /// stale stays in its list.
            /// </summary>
            private void removeCurrentSessionVaMarkers()
            {
                lock (adPriceMarkers.ThreadLock)
                {
                    foreach (ListPair listPair in adPriceMarkers.prices.Values)
                    {
                        // Snapshot, because removeOrStaleAutoPriceMarker can remove from this
                        // list.
                        foreach (AdPriceMarker a in listPair.AutoPrices.ToArray())
                        {
                            if (a.Type != AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker)
                                continue;

                            if (this.adPriceMarkers.removeOrStaleAutoPriceMarker(a, listPair))
                            {
                                if (a == this.tVaPocMarker)
                                    this.tVaPocMarker = null;
                                if (a == this.tVaHighMarker)
                                    this.tVaHighMarker = null;
                                if (a == this.tVaLowMarker)
                                    this.tVaLowMarker = null;
                            }
                        }
                    }

                    // Runs once after the whole walk to drop buckets that were emptied.
                    this.adPriceMarkers.trimLists();
                }
            }

            ///////// OHLC stuff //////////

            private void updateCurrentSessionHighLowMarkers()
            {
                // Same create, move or retire steps as the value-area update, using the session
                // bar's Highest and Lowest.
                if (!this.Ad.AdIsUiAlive) return;

                lock (this.Ad.AdMarketData.MarketDataTreeLock)
                {
                    lock (adPriceMarkers.ThreadLock)
                    {
                        bool didUpdate = false;

                        // first for the high
                        if (this.tHighMarker == null)
                        {
                            if (SessionBar.Highest != null)
                            {
                                // In the OHLC markers, type 0 is the open, 1 the high and 2 the
                                // low.
                                this.tHighMarker = new AdPriceMarker.SessionOhlcMarker(SessionBar.Highest.Price, 1, false, this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(this.tHighMarker);
                            }
                        }
                        else
                        {
                            if (SessionBar.Highest != null)
                            {
                                if (this.tHighMarker.Price != SessionBar.Highest.Price)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(this.tHighMarker, SessionBar.Highest.Price);
                                    didUpdate = true;
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                if (adPriceMarkers.prices.TryGetValue(this.tHighMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(this.tHighMarker, listPair);
                                    this.tHighMarker = null;
                                    didUpdate = true;
                                }
                            }
                        }


                        if (this.tLowMarker == null)
                        {
                            if (SessionBar.Lowest != null)
                            {
                                this.tLowMarker = new AdPriceMarker.SessionOhlcMarker(SessionBar.Lowest.Price, 2, false, this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(this.tLowMarker);
                            }
                        }
                        else
                        {
                            if (SessionBar.Lowest != null)
                            {
                                if (this.tLowMarker.Price != SessionBar.Lowest.Price)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(this.tLowMarker, SessionBar.Lowest.Price);
                                    didUpdate = true;
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                if (adPriceMarkers.prices.TryGetValue(this.tLowMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(this.tLowMarker, listPair);
                                    this.tLowMarker = null;
                                    didUpdate = true;
                                }
                            }
                        }

                        if (didUpdate)
                            adPriceMarkers.trimLists();

                    }   // adPriceMarkers.ThreadLock
                }   // Ad.AdMarketData.MarketDataTreeLock
            }

            /// <summary>
            /// The open marker follows OpenPrice with the same create, move or retire steps; it
            /// runs only from toggleCurrentSessionListeners.
            /// </summary>
            private void updateCurrentSessionOpenMarker()
            {
                if (!this.Ad.AdIsUiAlive) return;

                lock (this.Ad.AdMarketData.MarketDataTreeLock)
                {
                    lock (adPriceMarkers.ThreadLock)
                    {
                        bool didUpdate = false;

                        if (this.tOpenMarker == null)
                        {
                            if (SessionBar.OpenPrice != null)
                            {
                                this.tOpenMarker = new AdPriceMarker.SessionOhlcMarker(SessionBar.OpenPrice.Price, 0, false, this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(this.tOpenMarker);
                            }
                        }
                        else
                        {
                            if (SessionBar.OpenPrice != null)
                            {
                                if (this.tOpenMarker.Price != SessionBar.OpenPrice.Price)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(this.tOpenMarker, SessionBar.OpenPrice.Price);
                                    didUpdate = true;
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                if (adPriceMarkers.prices.TryGetValue(this.tOpenMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(this.tOpenMarker, listPair);
                                    this.tOpenMarker = null;
                                    didUpdate = true;
                                }
                            }
                        }

                        if (didUpdate)
                            adPriceMarkers.trimLists();
                    }   // adPriceMarkers.ThreadLock
                }   // Ad.AdMarketData.MarketDataTreeLock
            }

            /// <summary>
            /// Same walk as removeCurrentSessionVaMarkers, for open, high and low markers.
            /// </summary>
            private void removeCurrentSessionOhlMarkers()
            {
                lock (adPriceMarkers.ThreadLock)
                {
                        foreach (var listPair in adPriceMarkers.prices.Values)
                        {
                            foreach (AdPriceMarker a in listPair.AutoPrices.ToArray())
                            {
                                if (a.Type != AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker)
                                    continue;

                                if (this.adPriceMarkers.removeOrStaleAutoPriceMarker(a, listPair))
                                {
                                    if (a == this.tOpenMarker)
                                        this.tOpenMarker = null;
                                    if (a == this.tHighMarker)
                                        this.tHighMarker = null;
                                    if (a == this.tLowMarker)
                                        this.tLowMarker = null;
                                }
                            }
                        }

                    this.adPriceMarkers.trimLists();
                }
            }

            /// <summary>
            /// VWAP follows the session bar's GetVwap with absorbed volume excluded, using the same
            /// create, move or retire steps.
            /// </summary>
            private void updateCurrentSessionVwapMarker()
            {
                if (!Ad.AdIsUiAlive) return;

                lock (Ad.AdMarketData.MarketDataTreeLock)
                {
                    lock (adPriceMarkers.ThreadLock)
                    {
                        bool didUpdate = false;

                        if (tVwapMarker == null)
                        {
                            double vwap = this.SessionBar.GetVwap(AbsorbedVolumePolicy.None);

                            // A VWAP of 0 or less counts as unavailable, so no marker is created,
                            // and an existing one is retired in the branch below.
                            if (vwap > 0)
                            {
                                // BarId -1 leaves the marker without a bar, so the at-price menu
                                // offers no locate item for it.
                                tVwapMarker = new AdPriceMarker(vwap, AdResources.AdPriceMarker_SessionVwapMarker_TVwap,
                                                    this.Ad.AdPlots.BlackLeftPointer,
                                                    AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker,
                                                    -1,
                                                    AdResources.AdPriceMarker_SessionVwapMarker_TVwap_ChartText,
                                                    this.Ad);
                                adPriceMarkers.tryAddAutoPriceMarker(tVwapMarker);
                            }
                        }
                        else
                        {
                            double vwap = this.SessionBar.GetVwap(AbsorbedVolumePolicy.None);

                            if (vwap > 0)
                            {
                                if (tVwapMarker.Price != vwap)
                                {
                                    adPriceMarkers.changeAutoMarkerPrice(tVwapMarker, vwap);
                                    didUpdate = true;
                                }
                            }
                            else
                            {
                                ListPair listPair;
                                if (adPriceMarkers.prices.TryGetValue(tVwapMarker.Price, out listPair))
                                {
                                    adPriceMarkers.removeOrStaleAutoPriceMarker(tVwapMarker, listPair);
                                    tVwapMarker = null;
                                    didUpdate = true;
                                }
                            }
                        }

                        if (didUpdate)
                            adPriceMarkers.trimLists();

                    }   // adPriceMarkers.ThreadLock
                }   // Ad.AdMarketData.MarketDataTreeLock
            }

            /// <summary>
            /// Same walk as the other remove methods, for VWAP markers.
            /// </summary>
            private void removeCurrentSessionVwapMarker()
            {
                lock (adPriceMarkers.ThreadLock)
                {
                    foreach (var listPair in adPriceMarkers.prices.Values)
                    {
                        foreach (AdPriceMarker a in listPair.AutoPrices.ToArray())
                        {
                            if (a.Type != AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker)
                                continue;

                            if (this.adPriceMarkers.removeOrStaleAutoPriceMarker(a, listPair) && a == this.tVwapMarker)
                                this.tVwapMarker = null;
                        }
                    }

                    this.adPriceMarkers.trimLists();
                }
            }

            /// <summary>
            /// Called from updateDeletingPriceMarker, usually while ThreadLock is already held; the
            /// re-entrant lock makes the nested lock harmless. Any field pointing at the deleted
            /// marker is cleared so the next update creates a fresh marker.
            /// </summary>
            internal void DeletingPriceMarker(AdPriceMarker marker)
            {
                lock (adPriceMarkers.ThreadLock)
                {
                    if (marker == this.tVaPocMarker)
                        this.tVaPocMarker = null;
                    if (marker == this.tVaHighMarker)
                        this.tVaHighMarker = null;
                    if (marker == this.tVaLowMarker)
                        this.tVaLowMarker = null;
                    if (marker == this.tOpenMarker)
                        this.tOpenMarker = null;
                    if (marker == this.tHighMarker)
                        this.tHighMarker = null;
                    if (marker == this.tLowMarker)
                        this.tLowMarker = null;
                    if (marker == this.tVwapMarker)
                        this.tVwapMarker = null;
                }
            }
        }

        /// <summary>
        /// This class draws the PriceMarker chart text on the left of the price markers, and handles clicking in that
        /// text. Clicks are consumed only when they fall inside the added margin and hit a marker price.
        /// </summary>
        class PriceMarkerText : AbstractAdUiComponent
        {
            /// <summary>
            /// Width in pixels added to the bars' right margin while the chart text is shown, e.g.
            /// DigitWidth 8 gives 20; clicks count as text clicks only inside this strip.
            /// </summary>
            private int addedMargin;

            /// <summary>
            /// Reached through the chart, which holds the one AdPriceMarkers instance that created
            /// this component.
            /// </summary>
            private AdPriceMarkers AdPriceMarkers
            {
                get { return this.Ad.AdPriceMarkers; }
            }

            internal PriceMarkerText(NinjaTrader.Indicator.AuctionDashboard ad)
                : base(ad, 0)
            {
                // Registered with the layout here; only the right bar margin is removed in
                // OnDispose.
                this.AdChartLayouManager.AddCenterUiComponent(this);
            }

            protected override void OnInitialize()
            {
                // Five below the bars component's z-order.
                this.ChangeZOrder(this.Ad.AdBarsComponent.PlotZOrder - 5);     // so that it goes below the text
                // Shown only when the markers themselves are visible and chart text is turned on.
                this.Visible = this.AdPriceMarkers.Visible && this.AdProps.Chart.ShowPriceMarkerChartText;
                this.setAddedMargin();

                this.AdEvents.ChartEvent += this.handleChartEvent;
                this.AdEvents.PlotElementsEvent += this.handlePlotElementsEvent;

                // Watches the markers component's Visible property so hiding the markers also
                // hides this text.
                this.AdPriceMarkers.PropertyChanged += this.handleAdPriceMarkersVisible;
            }

            protected override void OnDispose()
            {
                this.AdEvents.ChartEvent -= this.handleChartEvent;
                this.AdEvents.PlotElementsEvent -= this.handlePlotElementsEvent;

                this.AdPriceMarkers.PropertyChanged -= this.handleAdPriceMarkersVisible;

                // Gives the margin back when disposed.
                this.AdChartLayouManager.RemoveFromBarMarginRight(this);
            }
            
            private void handleChartEvent(object sender, AdChartEventArgs e)
            {
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged)
                {
                    this.Visible = this.AdPriceMarkers.Visible && this.AdProps.Chart.ShowPriceMarkerChartText;
                    this.setAddedMargin();
                }
            }

            private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e)
            {
                if (e.State == AdPlotElementsEventArgsState.FontsAndSizesChanged)
                {
                    setAddedMargin();
                }
            }

            private void handleAdPriceMarkersVisible(object sender, AdPropertyChangedEventArgs e)
            {
                // Only the "Visible" property matters; other property changes are ignored.
                if (e.State == "Visible")
                {
                    this.Visible = this.AdPriceMarkers.Visible && this.AdProps.Chart.ShowPriceMarkerChartText;
                    this.setAddedMargin();
                }
            }

            /// <summary>
            /// Adds the margin while visible and removes it otherwise, so hiding the text gives the
            /// space back to the bars.
            /// </summary>
            private void setAddedMargin()
            {
                if (this.Visible)
                {
                    this.addedMargin = (int)(AdPlots.DigitWidth * 2.5f);
                    this.AdChartLayouManager.AddToBarMarginRight(this, this.addedMargin);
                }
                else
                {
                    this.AdChartLayouManager.RemoveFromBarMarginRight(this);
                }
            }

            /// <summary>
            /// Uses the same shared flag as AdPriceMarkers.OnPlot, so of two consecutive plots only
            /// one rebuilds drawList; if this one finds the flag set, it clears it and reuses the
            /// list.
            /// </summary>
            protected override void OnPlot()
            {
                if (AdPriceMarkers.setupForPlotTag)
                {
                    AdPriceMarkers.setupForPlotTag = false;
                }
                else
                {
                    AdPriceMarkers.SetupForPlot();
                    AdPriceMarkers.setupForPlotTag = true;
                }

                foreach (AdPriceMarkerPlot plot in AdPriceMarkers.drawList)
                {
                    // Plots without chart text are skipped. The text is right-aligned against this
                    // component's right edge and vertically centred on its price.
                    if (!string.IsNullOrEmpty(plot.ChartText))
                        this.Args.G.DrawString(plot.ChartText, AdPlots.PlainFont, AdPlots.MediumTextBrush,
                            this.Bounds.Right - this.Args.G.MeasureString(plot.ChartText, AdPlots.PlainFont).Width,
                            this.AdChartControl.GetYByValue(this.AdBars, plot.Price) - AdPlots.HalfFontHeight);
                }
            }

            /// <summary>
            /// Clicks left of the added margin are never consumed; inside it, the click is consumed
            /// only when TryHandleTextClick finds a bucket at or near the clicked price.
            /// </summary>
            protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
            {
                return evt.Location.X >= this.Bounds.Right - this.addedMargin && this.AdPriceMarkers.TryHandleTextClick(evt.Location);
            }
        }

        /// <summary>
        /// Cross-chart message about one global marker: WasSaved true means its entry was written
        /// to the shared file; false means it was unglobalized or deleted, and DeleteAll then tells
        /// receivers whether to remove their copy too.
        /// </summary>
        class GlobalMarkerEventArgs : AdEventArgsBase
        {
            internal GlobalMarkerEventArgs(string guid, bool wasSaved, bool deleteAll)
            {
                this.GUID = guid;
                this.WasSaved = wasSaved;
                this.DeleteAll = deleteAll;
            }

            internal string GUID { get; private set; }
            internal bool WasSaved { get; private set; }
            internal bool DeleteAll { get; private set; }
        }
    }
}
