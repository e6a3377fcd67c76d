/*
 * Keeps price and volume alerts grouped by price, checks the unfired ones against batches of Last
 * events, and draws them as markers in a narrow strip with click menus. Last events arrive through
 * handleLast and are buffered under ThreadLock. An EventMerger hands them to the UI thread, where
 * every active alert is checked and fired ones leave activeAlerts. setLastHandler attaches the
 * Last handler only while the component is enabled and some alert is active. Alerts are restored
 * from AdProps in OnInitialize and written back on Serializing; static members keep volume presets
 * and a default sound path in shared files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;
using Microsoft.Win32;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;

namespace Com.AuctionDashboard.UI
{
	internal class AdAlerts : AbstractAdUiComponent
	{
		internal delegate void NotifyAlertHasFired( AdAlert alert );

		/// <summary>
		/// Shared by all instances; it serializes access to the persisted AdAlerts files so the
		/// read, append and write in SaveVolumeAlertPreset is not interleaved with another
		/// instance's.
		/// </summary>
		private static readonly object StaticLock = new object();
		private static readonly string PersistedFileName = "AdAlerts";
		/// <summary>
		/// Key of the XML string, held in the AdProps serialized entries, that carries every alert
		/// in prices.
		/// </summary>
		private static readonly string AlertsSerializedKey = "AdAlerts.Prices";
		private static readonly string DefaultSoundPathPersistedKey = "AdAlerts.DefaultSound";

		private static readonly string VolumeAlertPresetsFileName = "AdAlerts.VolumeAlertPresets";

		/// <summary>
		/// Guards prices, activeAlerts, lastEvents, drawList and isLastHandlerSet, which are
		/// touched both from the Last event thread and from the UI thread.
		/// </summary>
		private object ThreadLock = new object();

		private AdChartButton buttonStripPopupButton;

		private ContextMenuStrip buttonStripContextMenuStrip;
		private ContextMenuStrip atPriceContextMenuStrip;
		private ToolStripMenuItem atVolumeMenu;

		/// <summary>
		/// Coalesces the Update calls made for each Last event into fewer calls of
		/// handleLastEventMerger.
		/// </summary>
		private EventMerger lastEventMerger;

		/// <summary>
		/// Events buffered on the Last event thread and drained in one batch by
		/// handleLastEventMerger.
		/// </summary>
		private List<AdAlert.LastEvent> lastEvents = new List<AdAlert.LastEvent>();
		/// <summary>
		/// Lets setLastHandler add or remove handleLast exactly once, however often it is called.
		/// </summary>
		private bool isLastHandlerSet;

		/// <summary>
		/// Every alert, fired or not, bucketed by its Price; volume alerts without a price sit
		/// under 0. The code removes a bucket once its list becomes empty.
		/// </summary>
		private SortedPrices<List<AdAlert>> prices;
		/// <summary>
		/// The unfired subset of prices; only these are passed to CheckAlert, and its count decides
		/// whether handleLast stays subscribed.
		/// </summary>
		private List<AdAlert> activeAlerts = new List<AdAlert>();

		/// <summary>
		/// One rectangle reused for every marker: SetBoundsCore sets X and Width, OnPlot sets
		/// Height and drawAlert sets Y per price.
		/// </summary>
		private RectangleF alertRect;

		private float minAlertRectHeight = 9;
		private float textX;

		/// <summary>
		/// Reads and writes one entry of the shared persisted dictionary under StaticLock; the
		/// version returned by the store is not used.
		/// </summary>
		internal static string DefaultSoundPath
		{
			get
			{
				int version;
				lock (StaticLock)
				{
					string value = AdPlatformHub.ReadPersistedDictionaryValue(PersistedFileName, DefaultSoundPathPersistedKey,
						out version);
					return value;
				}
			}
			set
			{
				int version;
				lock (StaticLock)
				{
					AdPlatformHub.PersistDictionaryValue(PersistedFileName, DefaultSoundPathPersistedKey, value, out version);
				}
			}
		}

		/// <summary>
		/// Only alerts with a volume condition are saved. The stored array is read, the new preset
		/// is appended and the whole array is written back, so saving the same alert twice stores
		/// two presets.
		/// </summary>
		internal static void SaveVolumeAlertPreset( AdAlert volumeAlert,
			NinjaTrader.Indicator.AuctionDashboard ad )
		{
			if ( !volumeAlert.IsAlertConditionAtVolume() ) return;

			int version;
			lock ( StaticLock )
			{
				AdAlert[] presets =
					(AdAlert[])AdPlatformHub.RestoreXmlAppDataPersistedFile( VolumeAlertPresetsFileName, typeof( AdAlert[] ),
						out version );
				List<AdAlert> volumePresets;
				if ( presets != null && presets.Length != 0 )
				{
					volumePresets = new List<AdAlert>( presets );
				}
				else
				{
					volumePresets = new List<AdAlert>( 1 );
				}

				// The stored copy has its fire time, fired flag and mute cleared, so a preset is
				// saved as an armed, audible alert.
				AdAlert preset = (AdAlert)volumeAlert.Clone();
				preset.FiredAtTime = new DateTime();
				preset.HasFired = false;
				preset.Muted = false;
				volumePresets.Add( preset );

				AdPlatformHub.PersistXmlAppDataFile( VolumeAlertPresetsFileName, volumePresets.ToArray() );
			}
		}

		/// <summary>
		/// Returns an empty array instead of null when no preset file can be restored.
		/// </summary>
		internal static AdAlert[] GetVolumeAlertPresets( NinjaTrader.Indicator.AuctionDashboard ad )
		{
			int version;
			AdAlert[] presets = (AdAlert[])AdPlatformHub.RestoreXmlAppDataPersistedFile( VolumeAlertPresetsFileName,
				typeof( AdAlert[] ), out version );
			if ( presets != null ) return presets;

			return new AdAlert[0];
		}

		/// <summary>
		/// Overwrites the preset file with exactly the given array.
		/// </summary>
		internal static void ReplaceAllVolumeAlertPresets( AdAlert[] newPresets, NinjaTrader.Indicator.AuctionDashboard ad )
		{
			AdPlatformHub.PersistXmlAppDataFile( VolumeAlertPresetsFileName, newPresets );
		}

		/// <summary>
		/// Creates the strip button, whose click pops up the strip menu, builds that menu and the
		/// empty price buckets, and registers the button in the right button strip. Event
		/// subscriptions are left to OnInitialize.
		/// </summary>
		internal AdAlerts( NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder )
			: base( ad, plotZOrder )
		{
			buttonStripPopupButton = new AdChartButton( Ad, 0, AdPlots.ChartButtonSquareSize,
				evt =>
				{
					buttonStripPopupButton.PopupContextMenuStrip( buttonStripContextMenuStrip );
					return true;
				},
				AdResources.Image_AlertsPopUp_2, null, null );

			buildButtonStripContextMenuStrip();

			prices = new SortedPrices<List<AdAlert>>( AdBars );

			Visible = AdProps.Chart.ShowAlerts;
			setPreferredSize();

			AdChartLayouManager.AddRightButtonStripButton( buttonStripPopupButton, this, 30 );

			lastEventMerger = new EventMerger( 1000, 350, handleLastEventMerger );
		}

		protected override void OnInitialize()
		{
			// Restores alerts before setLastHandler runs, so restored unfired alerts make it
			// subscribe to Last right away.
			deSerializePrices();

			AdEvents.ChartEvent += handleChartEvent;
			AdEvents.PlotElementsEvent += handlePlotElementsEvent;
			AdProps.Serializing += handleSerializing;
			PropertyChanged += handlePropertyChanged;

			setLastHandler();
		}

		/// <summary>
		/// Builds the strip menu with header, add actions and delete actions; the At Volume submenu
		/// is refilled on every Opening, and the Disposed handler detaches both handlers.
		/// </summary>
		private void buildButtonStripContextMenuStrip()
		{
			buttonStripContextMenuStrip = new ContextMenuStrip();

			AdContextMenuStripHelper.InsertHeaderLabel( AdResources.AdAlerts_ContextMenuLabel_Text,
				buttonStripContextMenuStrip.Items );

			buttonStripContextMenuStrip.Items.Add(
				AdActions.GetAction( typeof( AdActions.Alerts_NewAlertAtPrice ) ).CreateToolStripMenuItem() );

			buttonStripContextMenuStrip.Items.Add( new ToolStripLabel(
				string.Format( AdResources.AdAlerts_ShiftClickAtPriceTip_Text,
					MouseGestures.GetModifierKeysString( MouseGestures.MouseGesture.AddElementAtPrice ) ) ) );

			buttonStripContextMenuStrip.Items.Add(
				AdActions.GetAction( typeof( AdActions.Alerts_NewAlertAtVolume ) ).CreateToolStripMenuItem() );

			atVolumeMenu = new ToolStripMenuItem( AdResources.Alerts_VolumeMenu_Text );
			buttonStripContextMenuStrip.Items.Add( atVolumeMenu );

			buttonStripContextMenuStrip.Items.Add( new ToolStripSeparator() );

			buttonStripContextMenuStrip.Items.Add(
				AdActions.GetAction( typeof( AdActions.Alerts_DeleteExpiredAlerts ) ).CreateToolStripMenuItem() );
			buttonStripContextMenuStrip.Items.Add(
				AdActions.GetAction( typeof( AdActions.Alerts_DeleteAllAlerts ) ).CreateToolStripMenuItem() );
			CancelEventHandler rebuildAtVolumeHandler = ( sender, e ) => { reBuildAtVolumeMenu(); };
			buttonStripContextMenuStrip.Opening += rebuildAtVolumeHandler;
			EventHandler disposedHandler = null;
			disposedHandler = ( sender, e ) =>
			{
				buttonStripContextMenuStrip.Opening -= rebuildAtVolumeHandler;
				buttonStripContextMenuStrip.Disposed -= disposedHandler;
			};

			buttonStripContextMenuStrip.Disposed += disposedHandler;
		}

		protected override void OnDispose()
		{
			lock ( ThreadLock )
			{
				// Disposed under the lock so no merged batch is set off while the collections
				// below are being cleared.
				lastEventMerger.Dispose();

				AdEvents.ChartEvent -= handleChartEvent;
				AdEvents.PlotElementsEvent -= handlePlotElementsEvent;
				PropertyChanged -= handlePropertyChanged;

				// Detaches handleLast here when Enabled is false or the component reports
				// Disposing or IsDisposed.
				setLastHandler();

				prices.Clear();
				activeAlerts.Clear();
				drawList.Clear();
				lastEvents.Clear();
			}

			buttonStripContextMenuStrip.Dispose();
			buttonStripContextMenuStrip = null;

			if ( atPriceContextMenuStrip != null )
			{
				atPriceContextMenuStrip.Dispose();
				atPriceContextMenuStrip = null;
			}
		}

		/// <summary>
		/// Detaches itself before writing, so alerts are serialized once for each subscription made
		/// in OnInitialize.
		/// </summary>
		private void handleSerializing( object sender, EventArgs e )
		{
			AdProps.Serializing -= handleSerializing;
			serializePrices();
		}

		/// <summary>
		/// With no alerts the key is removed so stale XML is not restored later. Otherwise each
		/// price bucket becomes one serialized list; on an exception the error is logged and the
		/// stored entry is left as it was.
		/// </summary>
		private void serializePrices()
		{
			lock ( ThreadLock )
			{
				if ( prices.Count == 0 )
				{
					AdProps.RemoveSerialized( AlertsSerializedKey );
					return;
				}

				AdAlert.SerializableContainer ser = new AdAlert.SerializableContainer();
				prices.Iterate( ( price, list ) =>
				{
					ser.AddSerializedList( price, list );
					return true;
				} );

				try
				{
					using ( StringWriter sw = new StringWriter() )
					{
						XmlSerializer xmlSerializer =
							new XmlSerializer( typeof( AdAlert.SerializableContainer ) );

						xmlSerializer.Serialize( sw, ser );
						sw.Flush();
						AdProps.AddSerialized( AlertsSerializedKey, sw.ToString() );
					}
				}
				catch ( Exception ex )
				{
					LogAndPrint( ManagedLogger.LogLevel.Error, ex, new object[]{ "AdAlerts.serializePrices: Exception while serializing prices: ", ex.Message} );
				}
			}
		}

		/// <summary>
		/// Returns false when there is no stored XML, when parsing throws, or when the container
		/// holds no lists. Restored alerts are merged into any existing bucket at the same price,
		/// and unfired ones become active.
		/// </summary>
		private bool deSerializePrices()
		{
			List<AdAlert> restoredAlertItems = new List<AdAlert>();
			lock ( ThreadLock )
			{
				string xml;
				if ( !AdProps.TryGetSerialized( AlertsSerializedKey, out xml ) ) return false;

				AdAlert.SerializableContainer alertsContainer = null;
				try
				{
					using ( StringReader sr = new StringReader( xml ) )
					{
						XmlSerializer xmlSerializer = new XmlSerializer( typeof( AdAlert.SerializableContainer ) );
						alertsContainer =
							(AdAlert.SerializableContainer)xmlSerializer.Deserialize( sr );
					}
				}
				catch ( Exception ex )
				{
					LogAndPrint( ManagedLogger.LogLevel.Error, ex, new object[]{ "AdAlerts.deSerializePrices: Exception while deSerializing prices: ", ex.Message} );
					return false;
				}

				if ( alertsContainer == null || alertsContainer.SerializedAlertLists == null ||
				     alertsContainer.SerializedAlertLists.Length == 0 ) return false;

				foreach ( AdAlert.SerializableContainer.SerializedAdAlertList list in alertsContainer.SerializedAlertLists )
				{
					// Skipping empty lists keeps every price bucket non-empty.
					if ( list.AdAlerts == null || list.AdAlerts.Length == 0 ) continue;

					List<AdAlert> existingList;
					if ( !prices.TryGetValue( list.Price, out existingList ) )
					{
						prices.Add( list.Price, new List<AdAlert>( list.AdAlerts ) );
					}
					else
					{
						existingList.AddRange( list.AdAlerts );
					}

					foreach ( AdAlert alert in list.AdAlerts )
					{
						if ( !alert.HasFired ) activeAlerts.Add( alert );
					}

					restoredAlertItems.AddRange( list.AdAlerts );
				}
			}

			// Alerts are tied to Ad and the fire callback after ThreadLock is released.
			foreach ( AdAlert alert in restoredAlertItems )
			{
				alert.SetAuctionDashboard( Ad, notifyAlertHasFired );
			}

			return true;
		}

		private void handleChartEvent( object sender, AdChartEventArgs e )
		{
			switch ( e.State )
			{
				case AdChartEventArgsState.AlertSettingsChanged:
					Visible = AdProps.Chart.ShowAlerts;
					break;
			}
		}

		private void handlePlotElementsEvent( object sender, AdPlotElementsEventArgs e )
		{
			switch ( e.State )
			{
				case AdPlotElementsEventArgsState.RefreshGraphics:
					setPreferredSize();
					break;
			}
		}

		/// <summary>
		/// Toggling Enabled re-evaluates the Last subscription.
		/// </summary>
		private void handlePropertyChanged( object sender, AdPropertyChangedEventArgs e )
		{
			switch ( e.State )
			{
				case "Enabled":
					setLastHandler();
					break;
			}
		}

		private void setPreferredSize()
		{
			// One pixel wider than the alert column for the left border line drawn at Bounds.X;
			// the maximal height makes it take the full chart height.
			PreferredSize = new SizeF( AdPlots.AdAlertsWidth + 1, float.MaxValue );
		}

		protected override void SetBoundsCore(
			float x, float y, float width, float height, BoundsSpecified specified )
		{
			// Markers start one pixel right of the border line. For example, x 100 and width 21
			// give X 101 and Width 20; with a BangWidth of 6, textX is 101 + 10 − 3 = 108.
			alertRect.X = x + 1;
			alertRect.Width = width - 1;

			textX = alertRect.X + ( alertRect.Width / 2 ) - ( AdPlots.BangWidth / 2 );

			base.SetBoundsCore( x, y, width, height, specified );
		}

		private void setLastHandler()
		{
			lock ( ThreadLock )
			{
				// Subscribes only while enabled, not disposing or disposed, and with at least one
				// active alert. Every change to activeAlerts is followed by a call here.
				if ( Enabled && !Disposing && !IsDisposed && activeAlerts.Count != 0 )
				{
					if ( !isLastHandlerSet )
					{
						Ad.AdMarketData.AdMarketDataPump.Last += handleLast;
						isLastHandlerSet = true;
					}
				}
				else
				{
					if ( isLastHandlerSet )
					{
						Ad.AdMarketData.AdMarketDataPump.Last -= handleLast;
						isLastHandlerSet = false;
					}
				}
			}
		}

		/// <summary>
		/// Last event thread
		/// </summary>
		private void handleLast( object sender, AdMarketDataPump.MarketDataLastEventArgs e )
		{
			lock ( ThreadLock )
			{
				// Only buffers the event; checking waits for the merged batch on the UI thread.
				lastEvents.Add( new AdAlert.LastEvent( e ) );
				lastEventMerger.Update();
			}
		}

		/// <summary>
		/// Runs the check on the UI thread. Snapshots of the buffered events and active alerts are
		/// taken under the lock, and CheckAlert runs on them with the lock released. Each fired
		/// alert is then removed from activeAlerts and pruned as a clone; setLastHandler may then
		/// detach Last.
		/// </summary>
		private void handleLastEventMerger()
		{
			AdEvents.BeginInvokeOnUi( () =>
			{
				List<AdAlert> firedAlerts = new List<AdAlert>();
				List<AdAlert.LastEvent> lastEventsCopy;
				AdAlert[] activeAlertsCopy;

				lock ( ThreadLock )
				{
					// Copy and clear happen in one locked step, so an event that arrives in
					// between is neither lost nor checked twice.
					lastEventsCopy = new List<AdAlert.LastEvent>( lastEvents );
					activeAlertsCopy = activeAlerts.ToArray();
					lastEvents.Clear();
				}

				foreach ( AdAlert alert in activeAlertsCopy )
				{
					if ( alert.CheckAlert( lastEventsCopy ) ) firedAlerts.Add( alert );
				}

				if ( firedAlerts.Count > 0 )
				{
					foreach ( AdAlert alert in firedAlerts )
					{
						lock ( ThreadLock )
						{
							activeAlerts.Remove( alert );
						}
						updateFiredAutoRearmAlerts( alert );
					}
					setLastHandler();
				}
			}
				);
		}

		/// <summary>
		/// Callback given to each alert through SetAuctionDashboard. It ignores alerts that are not
		/// fired, and when Remove finds the alert already gone it skips clone pruning.
		/// </summary>
		private void notifyAlertHasFired( AdAlert alert )
		{
			if ( !alert.HasFired ) return;

			lock ( ThreadLock )
			{
				if ( !activeAlerts.Remove( alert ) ) return;
			}

			updateFiredAutoRearmAlerts( alert );
			setLastHandler();
		}

		/// <summary>
		/// Applies only to conditions that clone on every fire. It gathers fired alerts sharing the
		/// AllClonesGuid, from all buckets, sorted oldest first, when LimitFiredAlertsToAnyPrice is
		/// set, else from the fired alert's bucket in list order. Beyond LingeringFiredClonesLimit
		/// the extras at the front are deleted.
		/// </summary>
		private void updateFiredAutoRearmAlerts( AdAlert firedAlert )
		{
			if ( !firedAlert.IsAlertConditionCanCloneOnFire() ) return;

			AdAlert.AdAlertCondition.ICanCloneOnFire cloneCondition =
				(AdAlert.AdAlertCondition.ICanCloneOnFire)firedAlert.AlertCondition;

			if ( !cloneCondition.CloneAlertOnEveryFire ) return;

			List<AdAlert> removeClonesList = new List<AdAlert>();

			lock ( ThreadLock )
			{
				if ( cloneCondition.LimitFiredAlertsToAnyPrice )
				{
					foreach ( List<AdAlert> l in prices )
					{
						foreach ( AdAlert a in l )
						{
							if ( a.HasFired && a.IsAlertConditionCanCloneOnFire() &&
							     ( (AdAlert.AdAlertCondition.ICanCloneOnFire)a.AlertCondition ).AllClonesGuid ==
							     cloneCondition.AllClonesGuid )
							{
								removeClonesList.Add( a );
							}
						}
					}

					removeClonesList.Sort( ( a, b ) => a.FiredAtTime.CompareTo( b.FiredAtTime ) );
				}
				else
				{
					List<AdAlert> list;
					// A bucket holding no more alerts than the limit cannot hold too many fired
					// clones.
					if ( !prices.TryGetValue( firedAlert.Price, out list ) || list.Count <= cloneCondition.LingeringFiredClonesLimit )
					{
						return;
					}

					foreach ( AdAlert a in list )
					{
						if ( a.HasFired && a.IsAlertConditionCanCloneOnFire() &&
						     ( (AdAlert.AdAlertCondition.ICanCloneOnFire)a.AlertCondition ).AllClonesGuid ==
						     cloneCondition.AllClonesGuid )
						{
							removeClonesList.Add( a );
						}
					}
				}

				if ( removeClonesList.Count > cloneCondition.LingeringFiredClonesLimit )
				{
					// Keeps the first entries as the ones to delete; with 5 fired clones and a
					// limit of 2, newLength is 3, the last 2 are dropped from the list, and the 3
					// remaining are deleted, leaving 2 fired clones.
					int newLength = removeClonesList.Count - cloneCondition.LingeringFiredClonesLimit;
					removeClonesList.RemoveRange( newLength, removeClonesList.Count - newLength );
					foreach ( AdAlert a in removeClonesList )
					{
						List<AdAlert> list = prices[a.Price];
						list.Remove( a );
						if ( list.Count == 0 )
						{
							prices.Remove( list );
						}
					}
				}
				else
				{
					removeClonesList.Clear();
				}
			}

			// RemoveAlert runs outside the lock to unlink markers, dispose the clones and re-check
			// the Last subscription.
			foreach ( AdAlert alert in removeClonesList )
			{
				RemoveAlert( alert );
			}
		}

		/// <summary>
		/// Looks only in the bucket of the alert's current Price; callers hold ThreadLock.
		/// </summary>
		private bool isAlertAdded( AdAlert alert )
		{
			List<AdAlert> list;
			return prices.TryGetValue( alert.Price, out list ) && list.Contains( alert );
		}

		/// <summary>
		/// The alert is wired to Ad and the fire callback but not stored; AddAlert must be called
		/// for it to be checked or drawn.
		/// </summary>
		internal AdAlert NewAlert()
		{
			AdAlert alert = new AdAlert();
			alert.SetAuctionDashboard( Ad, notifyAlertHasFired );
			return alert;
		}

		/// <summary>
		/// An alert already in its bucket is ignored. An unfired alert becomes active, while a
		/// fired one goes through clone pruning; setLastHandler then subscribes if needed.
		/// </summary>
		internal void AddAlert( AdAlert alert )
		{
			alert.SetAuctionDashboard( Ad, notifyAlertHasFired );

			bool isFired = false;

			lock ( ThreadLock )
			{
				List<AdAlert> list;
				if ( !prices.TryGetValue( alert.Price, out list ) )
				{
					list = new List<AdAlert>();
					prices.Add( alert.Price, list );
				}
				else if ( list.Contains( alert ) ) return;

				list.Add( alert );

				if ( !alert.HasFired )
				{
					activeAlerts.Add( alert );
				}
				else
				{
					isFired = true;
				}
			}

			if ( isFired )
			{
				updateFiredAutoRearmAlerts( alert );
			}

			setLastHandler();
		}

		/// <summary>
		/// Clears the marker link on both sides and removes the alert from activeAlerts. It scans
		/// every bucket rather than only the one at alert.Price, then disposes the alert and
		/// re-checks the Last subscription.
		/// </summary>
		internal void RemoveAlert( AdAlert alert )
		{
			List<List<AdAlert>> emptyLists;
			lock ( ThreadLock )
			{
				if ( alert.LinkedPriceMarker != null )
				{
					alert.LinkedPriceMarker.DeleteAlertWithMarker = false;
					alert.LinkedPriceMarker.Alert = null;
					alert.LinkedPriceMarker = null;
				}

				activeAlerts.Remove( alert );

				emptyLists = new List<List<AdAlert>>();
				foreach ( List<AdAlert> list in prices.Values )
				{
					list.Remove( alert );
					if ( list.Count == 0 )
					{
						emptyLists.Add( list );
					}
				}

				foreach ( List<AdAlert> list in emptyLists )
				{
					prices.Remove( list );
				}
			}

			alert.Dispose();
			setLastHandler();
		}

		internal void RemoveAllAlerts()
		{
			// Alerts are collected first so prices is not modified by RemoveAlert while it is
			// being enumerated.
			List<AdAlert> alerts = new List<AdAlert>();
			lock ( ThreadLock )
			{
				foreach ( List<AdAlert> l in prices )
				{
					alerts.AddRange( l );
				}
			}

			foreach ( AdAlert a in alerts )
			{
				RemoveAlert( a );
			}
		}

		/// <summary>
		/// An alert counts as expired once HasFired is set; unfired alerts stay.
		/// </summary>
		internal void RemoveExpiredAlerts()
		{
			List<AdAlert> alerts = new List<AdAlert>();
			lock ( ThreadLock )
			{
				foreach ( List<AdAlert> l in prices )
				{
					foreach ( AdAlert a in l )
					{
						if ( a.HasFired ) alerts.Add( a );
					}
				}
			}

			foreach ( AdAlert a in alerts )
			{
				RemoveAlert( a );
			}
		}

		/// <summary>
		/// Removes only the fired alerts sharing the given alert's AllClonesGuid; unfired ones in
		/// that group are kept.
		/// </summary>
		internal void RemoveExpiredAutoRearmAlertsCreatedWith( AdAlert alert )
		{
			if ( !alert.IsAlertConditionCanCloneOnFire() ) return;

			string allClonesGuid = ((AdAlert.AdAlertCondition.ICanCloneOnFire)alert.AlertCondition).AllClonesGuid;

			List<AdAlert> alerts = new List<AdAlert>();
			lock ( ThreadLock )
			{
				foreach ( List<AdAlert> l in prices )
				{
					foreach ( AdAlert a in l )
					{
						if ( a.HasFired && a.IsAlertConditionCanCloneOnFire() &&
						     ( (AdAlert.AdAlertCondition.ICanCloneOnFire)a.AlertCondition ).AllClonesGuid == allClonesGuid )
						{
							alerts.Add( a );
						}
					}
				}
			}

			foreach ( AdAlert a in alerts )
			{
				RemoveAlert( a );
			}
		}

		/// <summary>
		/// Does nothing for an alert that is not stored at its Price. ReArm runs without the lock
		/// held, then the alert rejoins activeAlerts once, and Last is subscribed if needed.
		/// </summary>
		internal void ReArmAlert( AdAlert alert )
		{
			lock ( ThreadLock )
			{
				if ( !isAlertAdded( alert ) ) return;
			}

			alert.ReArm();
			lock ( ThreadLock )
			{
				if ( !activeAlerts.Contains( alert ) ) activeAlerts.Add( alert );
			}
			setLastHandler();
		}

		/// <summary>
		/// Moves the alert to the bucket for newPrice, creating it when missing and dropping any
		/// bucket left empty. The condition is notified after the lock is released.
		/// </summary>
		internal void ChangeAlertPrice( AdAlert alert, double newPrice )
		{
			lock ( ThreadLock )
			{
				if ( !isAlertAdded( alert ) ) return;

				List<List<AdAlert>> emptyLists = new List<List<AdAlert>>();
				foreach ( List<AdAlert> list in prices.Values )
				{
					list.Remove( alert );
					if ( list.Count == 0 ) emptyLists.Add( list );
				}
				foreach ( List<AdAlert> list in emptyLists ) prices.Remove( list );

				alert.Price = newPrice;

				List<AdAlert> newPriceList;
				if ( !prices.TryGetValue( newPrice, out newPriceList ) )
				{
					newPriceList = new List<AdAlert>();
					prices.Add( newPrice, newPriceList );
				}

				newPriceList.Add( alert );
			}

			if ( alert.AlertCondition != null ) alert.AlertCondition.OnAlertPriceChanged();
		}

		internal SolidBrush HasFiredBrush { get { return AdPlots.AlertBrush; } }

		/// <summary>
		/// Rebuilt under the lock on each plot so markers are drawn from a snapshot.
		/// </summary>
		private List<AdAlertPlot> drawList = new List<AdAlertPlot>();

		protected override void OnPlot()
		{
			FillRect( Bounds, AdPlots.BackColorBrush );
			FillVerticalGradientRect( Bounds, AdPlots.SellBrush( AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.XLow ),
				AdPlots.SellBrush( AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.XLow ) );
			Args.G.DrawLine( AdPlots.ControlPen, Bounds.X, Bounds.Y, Bounds.X, Bounds.Bottom );

			// The ticks one inside the visible maximum and minimum are overflow rows for alerts
			// above or below the view. If they meet or cross, nothing is drawn.
			double upPrice = PriceUtil.SubtractTicks( AdBars, Args.Max, 1 );
			double downPrice = PriceUtil.AddTicks( AdBars, Args.Min, 1 );
			if ( downPrice >= upPrice ) return;

			if ( Args.PixPerTickFitsText )
			{
				// With text the row is one font height plus 1; without it, it is at least 9
				// pixels, so at 4 pixels per tick a marker is 9 pixels tall.
				alertRect.Height = AdPlots.PlainFont.Height + 1;
			}
			else
			{
				alertRect.Height = Math.Max( minAlertRectHeight, Args.PixPerTick );
			}

			// maintain an "overflow" at the top and bottom of the scale so the indicator will
			// tell the trader more is available than can be drawn. This is done by not drawing an
			// alert when it is found by the Iterate. We have to check every alert for any that has fired
			// and any that have multiple alerts.
			bool gotFiredUp = false;
			bool gotFiredDown = false;
			int hasUp = 0;
			int hasDown = 0;

			lock ( ThreadLock )
			{
				drawList.Clear();

				// Prices at or below downPrice only add to the down overflow tallies, prices at or
				// above upPrice only add to the up tallies, and the rest get a marker. Returning
				// false ends iteration once the up overflow has both a fired alert and a count.
				prices.Iterate( Ad.TickSize, prices.HighestPrice, true, ( price, list ) =>
				{
					if ( price <= downPrice )
					{
						findHasFiredAndMultiple( list, ref gotFiredDown, ref hasDown );
						return true;
					}
					if ( price >= upPrice )
					{
						findHasFiredAndMultiple( list, ref gotFiredUp, ref hasUp );
						if ( gotFiredUp && hasUp > 0 ) return false;
						return true;
					}

					drawList.Add( new AdAlertPlot( price, list ) );
					return true;
				} );
			}

			// Overflow markers are drawn only when text fits, at the edge price, filled if any
			// alert beyond has fired and dotted if more than one lies beyond.
			if ( Args.PixPerTickFitsText && hasUp > 0 )
				drawAlert( upPrice, gotFiredUp, hasUp > 1 );
			if ( Args.PixPerTickFitsText && hasDown > 0 )
				drawAlert( downPrice, gotFiredDown, hasDown > 1 );

			foreach ( AdAlertPlot alert in drawList )
			{
				drawAlert( alert.Price, alert.HasFired, alert.HasMultipleAlerts );
			}
		}

		/// <summary>
		/// Records one bucket's price, whether any of its alerts has fired and whether it holds
		/// more than one.
		/// </summary>
		private class AdAlertPlot
		{
			internal double Price;
			internal bool HasFired;
			internal bool HasMultipleAlerts;

			internal AdAlertPlot( double price, List<AdAlert> list )
			{
				Price = price;
				HasMultipleAlerts = list.Count > 1;
				foreach ( AdAlert a in list )
				{
					if ( a.HasFired )
					{
						HasFired = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stops counting once a fired alert is seen and the count passes 1, since callers only
		/// test count &gt; 0 and &gt; 1. A list of unfired then fired alerts gives count 2 and
		/// gotFired true.
		/// </summary>
		private void findHasFiredAndMultiple( List<AdAlert> list, ref bool gotFired, ref int count )
		{
			if ( gotFired && count > 1 ) return;

			foreach ( AdAlert a in list )
			{
				++count;
				if ( a.HasFired ) gotFired = true;
				if ( gotFired && count > 1 ) break;
			}
		}

		private void drawAlert( double price, bool hasFired, bool hasMultipleAlerts )
		{
			// Centres the row on the price's y coordinate; fired rows are filled, and more than
			// one alert adds a 4 by 4 dot at the top right corner.
			alertRect.Y = AdChartControl.GetYByValue( AdBars, price ) - alertRect.Height * 0.5f;

			if ( hasFired )
				DrawFilledRectInset( alertRect, AdPlots.AlertBrush, AdPlots.ControlPen );
			else
				DrawRectInset( alertRect, AdPlots.ControlPen );

			if ( hasMultipleAlerts )
			{
				Args.G.FillEllipse( AdPlots.PocBrush, alertRect.Right - 4, alertRect.Y - 1, 4, 4 );
			}

			if ( Args.PixPerTickFitsText )
			{
				Args.G.DrawString( AdPlots.Bang, AdPlots.BoldFont, AdPlots.BrightTextBrush, textX, alertRect.Y );
			}
		}

		protected override bool OnTryConsumeClick( AdEventManager.AdMouseEventArgs evt )
		{
			// The popup gesture opens the strip menu at the click. Otherwise a click off any price
			// is not consumed, and the add gesture opens the add form for the clicked price.
			if ( MouseGestures.IsGestureModifiers( MouseGestures.MouseGesture.PopUpContextMenu, evt.Control, evt.Shift,
				evt.Alt, false ) )
			{
				PopupContextMenuStrip( buttonStripContextMenuStrip, evt.Location, ToolStripDropDownDirection.Left );
				return true;
			}

			double price;
			if ( !AdChart.TryGetPriceClicked( evt.Location, out price ) ) return false;

			if ( MouseGestures.IsGestureModifiers( MouseGestures.MouseGesture.AddElementAtPrice, evt.Control, evt.Shift,
				evt.Alt, false ) )
			{
				AdActions.Alerts_NewAlertAtPrice action =
					(AdActions.Alerts_NewAlertAtPrice)AdActions.GetAction( typeof( AdActions.Alerts_NewAlertAtPrice ) );
				action.ShowAddAlertForm( price );
				return true;
			}

			ContextMenuStrip cms = null;

			lock ( ThreadLock )
			{
				List<AdAlert> list;
				if ( !prices.TryGetValue( price, out list ) )
				{
					// At 6 pixels per tick or fewer a marker, at least 9 pixels tall, covers
					// neighbouring ticks, so the search tries one tick up, one down, two up and
					// two down, in that order.
					if ( Args.PixPerTick <= 6 &&
					     ( prices.TryGetValue( PriceUtil.AddTicks( AdBars, price, 1 ), out list ) ||
					       prices.TryGetValue( PriceUtil.SubtractTicks( AdBars, price, 1 ), out list ) ||
					       prices.TryGetValue( PriceUtil.AddTicks( AdBars, price, 2 ), out list ) ||
					       prices.TryGetValue( PriceUtil.SubtractTicks( AdBars, price, 2 ), out list ) ) )
					{
						// Alert at prev or next tick
					}
					else return false;
				}

				cms = buildContextMenuStrip( list );
			}

			if ( cms != null )
			{
				// The menu opens leftwards from just inside the strip's left edge, at the click's
				// height.
				PopupContextMenuStrip( cms, new Point( (int)( Bounds.X + 2 ), evt.Location.Y ),
					ToolStripDropDownDirection.Left );

				return true;
			}

			// This should never happen
			return false;
		}

		private void reBuildAtVolumeMenu()
		{
			// Items are copied into an array first so the collection is not enumerated while they
			// are disposed.
			ToolStripItem[] items = new ToolStripItem[atVolumeMenu.DropDownItems.Count];
			atVolumeMenu.DropDownItems.CopyTo( items, 0 );
			foreach ( ToolStripItem item in items )
			{
				item.Dispose();
			}

			List<AdAlert> atVolumes = new List<AdAlert>();
			lock ( ThreadLock )
			{
				foreach ( List<AdAlert> l in prices.Values )
				{
					foreach ( AdAlert a in l )
					{
						// Only volume alerts with no price are listed; the submenu is hidden when
						// there are none.
						if ( a.IsAlertConditionAtVolume() && a.Price == 0 ) atVolumes.Add( a );
					}
				}
			}

			if ( atVolumes.Count > 0 )
			{
				buildMenu( atVolumeMenu.DropDownItems, atVolumes );
				atVolumeMenu.Visible = true;
			}
			else
			{
				atVolumeMenu.Visible = false;
			}
		}

		private ContextMenuStrip buildContextMenuStrip( List<AdAlert> list )
		{
			// A single at-price menu is kept; the previous one is disposed before each rebuild.
			if ( atPriceContextMenuStrip != null )
				atPriceContextMenuStrip.Dispose();

			atPriceContextMenuStrip = new ContextMenuStrip();
			buildMenu( atPriceContextMenuStrip.Items, list );

			return atPriceContextMenuStrip;
		}

		private void buildMenu( ToolStripItemCollection items, List<AdAlert> list )
		{
			// Separators go between alert items, never before the first.
			bool firstTime = true;
			foreach ( AdAlert alert in list )
			{
				if ( !firstTime )
				{
					items.Add( new ToolStripSeparator() );
				}
				else
				{
					firstTime = false;
				}

				items.Add( buildAlertItem( alert ) );
			}
		}

		/// <summary>
		/// The row's Tag holds the alert, and the submenu handlers read it from there. For a cloned
		/// alert, the edit item targets the first unfired alert sharing its AllClonesGuid; if none
		/// exists, no edit item is added.
		/// </summary>
		private ToolStripMenuItem buildAlertItem( AdAlert alert )
		{
			ToolStripMenuItem textItem = new ToolStripMenuItem( alert.MessageWithConditionText );
			textItem.Tag = alert;

			if ( alert.HasFired ) textItem.BackColor = HasFiredBrush.Color;

			bool isClonedAlert = alert.IsAlertConditionCanCloneOnFire() && ( (AdAlert.AdAlertCondition.ICanCloneOnFire)alert.AlertCondition ).CloneAlertOnEveryFire;

			bool needSeparator = false;

			AdAlert editAlert = null;
			if ( isClonedAlert )
			{
				lock ( ThreadLock )
				{
					foreach ( List<AdAlert> list in prices.Values )
					{
						foreach ( AdAlert a in list )
						{
							if ( !a.HasFired && a.IsAlertConditionCanCloneOnFire() &&
							     ( (AdAlert.AdAlertCondition.ICanCloneOnFire)a.AlertCondition ).AllClonesGuid ==
							     ( (AdAlert.AdAlertCondition.ICanCloneOnFire)alert.AlertCondition ).AllClonesGuid )
							{
								editAlert = a;
								break;
							}
						}
						if ( editAlert != null ) break;
					}
				}
			}
			else
			{
				editAlert = alert;
			}

			if ( editAlert != null )
			{
				AdAction editAlertAtPriceOrVolumeAction = null;
				ToolStripMenuItem editItem = null;
				if ( editAlert.IsAlertConditionAtPrice() )
				{
					editAlertAtPriceOrVolumeAction =
						(AdActions.Alerts_EditAlertAtPrice)AdActions.GetAction( typeof( AdActions.Alerts_EditAlertAtPrice ) );
					editItem = editAlertAtPriceOrVolumeAction.CreateToolStripMenuItem();
					textItem.DropDownItems.Add( editItem );
				}
				else if ( editAlert.IsAlertConditionAtVolume() )
				{
					editAlertAtPriceOrVolumeAction =
						(AdActions.Alerts_EditAlertAtVolume)AdActions.GetAction( typeof( AdActions.Alerts_EditAlertAtVolume ) );
					editItem = editAlertAtPriceOrVolumeAction.CreateToolStripMenuItem();
					textItem.DropDownItems.Add( editItem );
				}

				// SetEditAlert is called when the submenu opens, so the action points at this
				// row's alert at that moment.
				EventHandler dropDownHandler = ( sender, e ) =>
				{
					if ( editAlertAtPriceOrVolumeAction != null )
					{
						if ( editAlertAtPriceOrVolumeAction is AdActions.Alerts_EditAlertAtPrice )
						{
							((AdActions.Alerts_EditAlertAtPrice)editAlertAtPriceOrVolumeAction).SetEditAlert( editAlert, editItem );
						}
						if ( editAlertAtPriceOrVolumeAction is AdActions.Alerts_EditAlertAtVolume )
						{
							((AdActions.Alerts_EditAlertAtVolume)editAlertAtPriceOrVolumeAction).SetEditAlert( editAlert, editItem );
						}
					}
				};

				textItem.DropDownOpening += dropDownHandler;
				textItem.Disposed += ( sender, e ) => textItem.DropDownOpening -= dropDownHandler;

				needSeparator = true;
			}

			// Mute is offered only for unfired alerts that have a sound path.
			if ( !string.IsNullOrEmpty( alert.SoundPath ) && !alert.HasFired )
			{
				ToolStripMenuItem muteAction = new ToolStripMenuItem( "Mute This Alert" );
				muteAction.ToolTipText = "The alert sound will be suppressed";
				muteAction.Checked = alert.Muted;
				muteAction.Click +=
					( sender, e ) =>
					{
						( (AdAlert)textItem.Tag ).Muted = !( (AdAlert)textItem.Tag ).Muted;
						muteAction.Checked = ( (AdAlert)textItem.Tag ).Muted;
					};

				textItem.DropDownItems.Add( muteAction );

				needSeparator = true;
			}

			if ( alert.HasFired )
			{
				// Re-arm is offered for a fired alert that is not cloned, or for a fired cloned
				// alert whose price is 0.
				if ( !isClonedAlert || alert.Price == 0 )
				{
					ToolStripMenuItem reArmMenu = new ToolStripMenuItem( "Re-Arm This Alert" );
					reArmMenu.ToolTipText = "The alert will be re-activated with the same settings";
					reArmMenu.Click += ( sender, e ) => { Ad.AdAlerts.ReArmAlert( (AdAlert)textItem.Tag ); };
					textItem.DropDownItems.Add( reArmMenu );

					needSeparator = true;
				}
			}

			ToolStripMenuItem deleteWithMarkerItem = null;
			if ( alert.LinkedPriceMarker != null )
			{
				// create an submenu (dropdown) to the alert menu where the user can set
				// the alert deletion with the marker deletion
				deleteWithMarkerItem = new ToolStripMenuItem( "Delete This Alert With The Marker" );
				deleteWithMarkerItem.ToolTipText = "The alert will be removed if the marker is removed";
				deleteWithMarkerItem.Checked = alert.LinkedPriceMarker.DeleteAlertWithMarker;
				deleteWithMarkerItem.CheckOnClick = true;
				deleteWithMarkerItem.CheckedChanged +=
					( sender, e ) =>
						( (AdAlert)textItem.Tag ).LinkedPriceMarker.
							DeleteAlertWithMarker = deleteWithMarkerItem.Checked;
				textItem.DropDownItems.Add( deleteWithMarkerItem );

				needSeparator = true;
			}

			if ( needSeparator ) textItem.DropDownItems.Add( new ToolStripSeparator() );

			// A fired cloned alert gets the Remove This Fired Alert label.
			textItem.DropDownItems.Add( new ToolStripMenuItem(
				!isClonedAlert || !alert.HasFired ? "Remove This Alert" : "Remove This Fired Alert", null,
				( sender, e ) => { RemoveAlert( (AdAlert)textItem.Tag ); } ) );

			if ( isClonedAlert )
			{
				textItem.DropDownItems.Add( new ToolStripMenuItem( "Remove All Fired Alerts Created By This Alert", null,
					( sender, e ) => { RemoveExpiredAutoRearmAlertsCreatedWith( (AdAlert)textItem.Tag ); } ) );

				// For a fired clone with an unfired sibling, this item removes that sibling rather
				// than the clicked alert.
				if ( editAlert != null && alert.HasFired )
				{
					textItem.DropDownItems.Add( new ToolStripSeparator() );
					textItem.DropDownItems.Add( new ToolStripMenuItem( "Remove This Alert", null, ( sender, e ) => { RemoveAlert( editAlert ); } ) );
				}
			}
			return textItem;
		}
	}
}
