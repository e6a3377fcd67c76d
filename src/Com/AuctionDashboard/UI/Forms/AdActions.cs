/*
 * Holds the cache of AdAction instances and the reflection code that builds and groups them.
 * GetAction creates an action type on first request by invoking its constructor that takes the
 * AuctionDashboard object, then returns the same instance for that type's full name; OnDispose
 * disposes all cached actions. GetAllNestedAdActionInstances walks every concrete nested AdAction
 * type of AdActions, including those in other partial files. It maps each type to a category
 * through GetAdActionCategoryName and returns the actions grouped and sorted as shortcut-key
 * targets. The rest of the file declares alert, autoscale, backfill and bar volume-display actions
 * in the same subscribe, run, unsubscribe pattern.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Com.AuctionDashboard;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.Util;

namespace Com.AuctionDashboard.UI.Forms
{
	internal partial class AdActions : AbstractAdUiComponent
	{
		/// <summary>
		/// Cache of created actions keyed by Type.FullName, so each action type has at most one
		/// instance; it is also the lock object for every access.
		/// </summary>
		private Dictionary<string, AdAction> actions = new Dictionary<string, AdAction>();
		
		internal AdActions(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
		{
			// Non-paintable object but is a component of other paintable components; 
			//	all the bits are set just to make sure that it doesn't paint even if it gets the Paint() call.
			this.Visible = false;
			this.Enabled = false;
		}
		
		/// <summary>
		/// Disposes under the same lock GetAction takes, so no action can be added while the loop
		/// runs, which would make the foreach throw. The cache is emptied afterwards.
		/// </summary>
		protected override void OnDispose()
		{
			lock (actions)
			{
				foreach (AdAction action in actions.Values)
					action.Dispose();
				actions.Clear();
			}
		}
		
		/// <summary>
		/// Returns null for a null type or for one not derived from AdAction. Otherwise the lookup
		/// and any construction happen under the lock, so two callers asking for the same type get
		/// one instance.
		/// </summary>
		internal AdAction GetAction(Type adActionType)
		{
			if (adActionType != null && typeof(AdAction).IsAssignableFrom(adActionType))
			{
				AdAction action;
				lock (actions)
				{
					// On a cache hit the existing instance is returned and nothing new is
					// constructed.
					if (actions.TryGetValue(adActionType.FullName, out action))
						return action;

					try
					{
						// Looks up the instance constructor taking exactly one AuctionDashboard
						// argument, public or not; the action constructors here are internal, so
						// reflection needs NonPublic to find them.
						ConstructorInfo ctor = adActionType.GetConstructor(
						    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
						    null,
						    new Type[] { typeof(NinjaTrader.Indicator.AuctionDashboard) },
						    null);
						// If no such constructor exists, GetConstructor returns null and this call
						// throws, which the catch turns into a logged warning and a null result.
						// Exceptions from the constructor itself arrive wrapped in
						// TargetInvocationException.
						action = (AdAction)ctor.Invoke(new object[] { Ad });
					}
					catch (Exception ex)
					{
						Log(ManagedLogger.LogLevel.Warning, ex,
						    "AdActions.GetAction: caught unknown exception instantiating AdAction: ", adActionType.Name, ": ",
						    ex.Message, ".");
						// Failed types are not cached, so each later request tries construction
						// again.
						return null;
					}
					// The action is added only after successful construction. The earlier
					// TryGetValue under the same lock guarantees the key is new, so Add cannot
					// throw for a duplicate.
					actions.Add(adActionType.FullName, action);
					return action;
				}
			}
			else
				return null;
		}
		
		/// <summary>
		/// Every categorized action is instantiated as a side effect, since each is fetched through
		/// GetAction. Category keys and each list's entries are ordered with the current culture's
		/// string rules.
		/// </summary>
		internal SortedDictionary<string, List<AdShortcutKeys.IShortcutKeysTarget>> GetAllNestedAdActionInstances()
		{
			SortedDictionary<string, List<AdShortcutKeys.IShortcutKeysTarget>> sortedActions = new SortedDictionary<string, List<AdShortcutKeys.IShortcutKeysTarget>>(StringComparer.CurrentCulture);
			List<AdShortcutKeys.IShortcutKeysTarget> shortcutKeyTargets;
			string catName;
			// Nested classes declared internal count as NonPublic to reflection, and the partial
			// declarations form one type, so types from every AdActions file are found.
			foreach (Type nestedType in typeof(AdActions).GetNestedTypes(BindingFlags.NonPublic))
			{
				// Abstract classes and interfaces are skipped because they cannot be constructed.
				if (typeof(AdAction).IsAssignableFrom(nestedType) && (!nestedType.IsAbstract && !nestedType.IsInterface))
				{
					catName = GetAdActionCategoryName(nestedType);
					// Types whose name prefix has no category are left out of the result entirely.
					if (catName != null)
					{
						if (!sortedActions.TryGetValue(catName, out shortcutKeyTargets))
						{
							shortcutKeyTargets = new List<AdShortcutKeys.IShortcutKeysTarget>();
							sortedActions.Add(catName, shortcutKeyTargets);
						}
						shortcutKeyTargets.Add(GetAction(nestedType));
					}
				}
			}
			// Each category list is sorted by the actions' Text at this moment. Actions that
			// reformat their Text later, such as those embedding a session count, keep the
			// position from this sort.
			foreach (List<AdShortcutKeys.IShortcutKeysTarget> ctgyActions in sortedActions.Values)
				ctgyActions.Sort(delegate(AdShortcutKeys.IShortcutKeysTarget a, AdShortcutKeys.IShortcutKeysTarget b) {return StringComparer.CurrentCulture.Compare(((AdAction)a).Text, ((AdAction)b).Text);});
			return sortedActions;
		}
		
		/// <summary>
		/// Maps a type's simple name to a localized category by its first underscore-separated
		/// part; for Bars, IaCumVolumes and SessionProfiles the second part is also checked. A
		/// second part with no match falls back to the parent category, and an unknown first part
		/// returns null. Examples: SessionProfiles_VolumeDisplay_TabDelta gives the SessionProfiles
		/// volume-display category, SessionProfiles_Hide gives the plain SessionProfiles category,
		/// and a name with no underscore is compared whole.
		/// </summary>
		internal string GetAdActionCategoryName(Type type)
		{
			string[] typeNameParts = type.Name.Split(new char[] { '_' });
			if (typeNameParts[0] == "NinjaTrader") // NT actions
				return AdResources.AdActions_Category_NinjaTrader;
					else
			if (typeNameParts[0] == "Alerts")
				return AdResources.AdActions_Category_Alerts;
					else
			if (typeNameParts[0] == "AutoScale")
				return AdResources.AdActions_Category_AutoScale;
					else
			if (typeNameParts[0] == "BackFill")
				return AdResources.AdActions_Category_BackFill;
					else
			if (typeNameParts[0] == "Bars") // Bars sub-category
			{
				// The length check covers a name with no underscore, where the split yields a
				// single part.
				if (typeNameParts.Length > 1)
				{
					if (typeNameParts[1] == "BarsHeat")
						return AdResources.AdActions_Category_Bars_BarsHeat;
							else
					if (typeNameParts[1] == "WideDisplay")
						return AdResources.AdActions_Category_Bars_WideDisplay;
							else
					if (typeNameParts[1] == "ProfileDisplay")
						return AdResources.AdActions_Category_Bars_ProfileDisplay;
							else
					if (typeNameParts[1] == "VolumeDisplay")
						return AdResources.AdActions_Category_Bars_VolumeDisplay;
							else
					if (typeNameParts[1] == "Markup")
						return AdResources.AdActions_Category_Bars_Markup;
				}
				return AdResources.AdActions_Category_Bars;
			}
					else
			if (typeNameParts[0] == "Charting")
				return AdResources.AdActions_Category_Charting;
					else
			if (typeNameParts[0] == "Chart")
				return AdResources.AdActions_Category_Chart;
					else
			if (typeNameParts[0] == "ChartMode")
				return AdResources.AdActions_Category_ChartMode;
					else
			if (typeNameParts[0] == "ChartLink")
				return AdResources.AdActions_Category_ChartLink;
					else
			if (typeNameParts[0] == "Deltas")
				return AdResources.AdActions_Category_Deltas;
					else
			if (typeNameParts[0] == "Filter")
				return AdResources.AdActions_Category_Filter;
					else
			if (typeNameParts[0] == "Ia")
				return AdResources.AdActions_Category_Ia;
					else
			if (typeNameParts[0] == "IaCumVolumes") // Ia sub-category
			{
				if (typeNameParts.Length > 1)
				{
					if (typeNameParts[1] == "DisplayMode")
						return AdResources.AdActions_Category_IaCumVolumes_DisplayMode;
							else
					if (typeNameParts[1] == "ProfileDisplay")
						return AdResources.AdActions_Category_IaCumVolumes_ProfileDisplay;
							else
					if (typeNameParts[1] == "VolumeDisplay")
						return AdResources.AdActions_Category_IaCumVolumes_VolumeDisplay;
				}
				return AdResources.AdActions_Category_IaCumVolumes;
			}
					else
			if (typeNameParts[0] == "IaDeltas")
				return AdResources.AdActions_Category_IaDeltas;
					else
			if (typeNameParts[0] == "LevelII")
				return AdResources.AdActions_Category_LevelII;
					else
			if (typeNameParts[0] == "LevelIIInsideTouches")
				return AdResources.AdActions_Category_LevelIIInsideTouches;
					else
			if (typeNameParts[0] == "OneClickChartTrading")
				return AdResources.AdActions_Category_OneClickChartTrading;
					else
			if (typeNameParts[0] == "PriceMarkers")
				return AdResources.AdActions_Category_PriceMarkers;
					else
			if (typeNameParts[0] == "SessionProfiles") // SessionProfiles sub-category
			{
				if (typeNameParts.Length > 1)
				{
					if (typeNameParts[1] == "DisplayMode")
						return AdResources.AdActions_Category_SessionProfiles_DisplayMode;
							else
					if (typeNameParts[1] == "ProfileDisplay")
						return AdResources.AdActions_Category_SessionProfiles_ProfileDisplay;
							else
					if (typeNameParts[1] == "VolumeDisplay")
						return AdResources.AdActions_Category_SessionProfiles_VolumeDisplay;
				}
				return AdResources.AdActions_Category_SessionProfiles;
			}
					else
			if (typeNameParts[0] == "Settings")
				return AdResources.AdActions_Category_Settings;
					else
			if (typeNameParts[0] == "TransitionZones")
				return AdResources.AdActions_Category_TransitionZones;
					else
			if (typeNameParts[0] == "TrueAuctionHistory")
				return AdResources.AdActions_Category_TrueAuctionHistory;
					else
			if (typeNameParts[0] == "Views")
				return AdResources.AdActions_Category_Views;
					else
			if (typeNameParts[0] == "VolumeProfiles")
				return AdResources.AdActions_Category_VolumeProfiles;
			// Null tells GetAllNestedAdActionInstances to leave the type out.
			return null;
		}

		
		// NinjaTrader_*
		
		internal class NinjaTrader_RestoreAutoScale : AdAction
		{
			/// <summary>
			/// Switches the chart's autoscale back on through SetAutoScaleTrue on the chart's
			/// autoscale object.
			/// </summary>
			internal NinjaTrader_RestoreAutoScale(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.NinjaTrader_RestoreAutoScale_Text;
				this.ToolTipText = AdResources.NinjaTrader_RestoreAutoScale_ToolTipText;
				this.EnforceUiThreadOnRun = true;
			}
			protected override void OnRun()
			{
				Ad.AdChart.AutoScale.SetAutoScaleTrue();
			}
		}
		
		
		// Alerts_*
		
		internal class Alerts_NewAlertAtPrice : AdAction
		{
			/// <summary>
			/// Marker the new alert is for; when set together with a price, the form is built from
			/// the marker instead of the bare price.
			/// </summary>
			private AdPriceMarker newAlertAdPriceMarker = null;
			/// <summary>
			/// -1 is the no-price value; any value of zero or more selects a price-based form.
			/// </summary>
			private double newAlertPrice = -1.0;
			
			internal Alerts_NewAlertAtPrice(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.Alerts_NewAlertAtPrice_Text;
				this.ToolTipText = AdResources.Alerts_NewAlertAtPrice_ToolTipText;
				
				this.Enabled = AdProps.Chart.ShowAlerts;
				this.SetAdActionBoundForm(false);
				
				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AlertSettingsChanged)
				{
					this.Enabled = AdProps.Chart.ShowAlerts;
				}
			}
			
			/// <summary>
			/// Example: ShowAddAlertForm(marker) sets both fields, so the form is built from the
			/// marker; ShowAddAlertForm(1.25) sets only the price; a plain run with the defaults
			/// opens the empty form. The marker is consulted only when the price is zero or more.
			/// </summary>
			protected override System.Windows.Forms.Form ConstructAdActionBoundForm(object showInvoker)
			{
				AdAlertForm alertForm;
				if (newAlertPrice >= 0.0)
				{
					if (newAlertAdPriceMarker != null)
					{
						alertForm = new AdAlertForm(Ad, newAlertAdPriceMarker);					
					}
					else
					{
						alertForm = new AdAlertForm(Ad, newAlertPrice);					
					}
				}
				else
				{
					alertForm = new AdAlertForm(Ad);					
				}
				// Both fields are reset after each build, so the next show without a request opens
				// the plain form.
				newAlertPrice = -1.0;
				newAlertAdPriceMarker = null;
				return alertForm;
			}
			
			internal void ShowAddAlertForm(double alertPrice)
			{
				if (!this.Enabled)
					return;
				newAlertPrice = alertPrice;
				newAlertAdPriceMarker = null;
				Run();
			}
			
			/// <summary>
			/// The marker must be non-null, since its Price is read first. A marker with a negative
			/// Price leads to the plain form, and the marker is ignored.
			/// </summary>
			internal void ShowAddAlertForm(AdPriceMarker adPriceMarker)
			{
				if (!this.Enabled)
					return;
				newAlertPrice = adPriceMarker.Price;
				newAlertAdPriceMarker = adPriceMarker;
				Run();
			}
			
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		
		/// <summary>
		/// Edit variant: SetEditAlert records an alert and the object that will request the form.
		/// The edit form opens only when that same object asks; otherwise the base's new-alert
		/// logic runs. Both fields are private to this class and separate from the base's request
		/// fields.
		/// </summary>
		internal class Alerts_EditAlertAtPrice : Alerts_NewAlertAtPrice
		{
			private AdAlert editAlert = null;
			private object showInvoker = null;
			
			internal Alerts_EditAlertAtPrice(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.Alerts_EditAlert_Text;
				this.ToolTipText = AdResources.Alerts_EditAlert_ToolTipText;
				this.IsShortcutKeysTarget = false;
			}
			
			protected override System.Windows.Forms.Form ConstructAdActionBoundForm(object showInvoker)
			{
				try
				{
					// Example: SetEditAlert(a, menuItem) followed by a build from menuItem opens
					// the edit form for a. A build from any other invoker, or after the fields
					// were cleared, falls back to the base.
					if (this.showInvoker != null && this.showInvoker == showInvoker && editAlert != null)
					{
						AdAlertForm alertForm = new AdAlertForm(Ad, editAlert);
						return alertForm;
					}
					else
						return base.ConstructAdActionBoundForm(showInvoker);
				}
				finally
				{
					// Cleared in finally so the edit request is used once, whichever branch
					// returned.
					editAlert = null;
					this.showInvoker = null;
		}
			}
			
			/// <summary>
			/// Ignored while the action is disabled, which follows ShowAlerts; it only stores state
			/// and does not run the action itself.
			/// </summary>
			internal void SetEditAlert(AdAlert editAlert, object showInvoker)
			{
				if (!this.Enabled)
					return;
				this.editAlert = editAlert;
				this.showInvoker = showInvoker;
			}
		}
		
		/// <summary>
		/// Opens the volume-alert form, built new on each call; Enabled follows the ShowAlerts
		/// chart setting.
		/// </summary>
		internal class Alerts_NewAlertAtVolume : AdAction
		{
			internal Alerts_NewAlertAtVolume(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.Alerts_NewAlertAtVolume_Text;
				this.ToolTipText = AdResources.Alerts_NewAlertAtVolume_ToolTipText;

				this.Enabled = AdProps.Chart.ShowAlerts;
				this.SetAdActionBoundForm(false);
				
				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AlertSettingsChanged)
				{
					this.Enabled = AdProps.Chart.ShowAlerts;
				}
			}
			
			protected override System.Windows.Forms.Form ConstructAdActionBoundForm(object showInvoker)
			{
				return new AdAlertAtVolumeForm(Ad);					
			}
			
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		
		/// <summary>
		/// Same invoker-matched edit scheme as the price-alert edit action, building the
		/// volume-alert form for the stored alert.
		/// </summary>
		internal class Alerts_EditAlertAtVolume : Alerts_NewAlertAtVolume
		{
			private AdAlert editAlert = null;
			private object showInvoker = null;
			
			internal Alerts_EditAlertAtVolume(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.Alerts_EditAlert_Text;
				this.ToolTipText = AdResources.Alerts_EditAlert_ToolTipText;
				this.IsShortcutKeysTarget = false;
			}
			
			protected override System.Windows.Forms.Form ConstructAdActionBoundForm(object showInvoker)
			{
				try
				{
					// Reference equality on object: only the exact instance passed to SetEditAlert
					// opens the edit form.
					if (this.showInvoker != null && this.showInvoker == showInvoker && editAlert != null)
					{
						AdAlertAtVolumeForm alertForm = new AdAlertAtVolumeForm(Ad, editAlert);
						return alertForm;
					}
					else
						return base.ConstructAdActionBoundForm(showInvoker);
				}
				finally
				{
					editAlert = null;
					this.showInvoker = null;
				}
			}
			
			internal void SetEditAlert(AdAlert editAlert, object showInvoker)
			{
				if (!this.Enabled)
					return;
				this.editAlert = editAlert;
				this.showInvoker = showInvoker;
			}
		}
		
		internal class Alerts_DeleteAllAlerts : AdAction
		{
			internal Alerts_DeleteAllAlerts(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.Alerts_DeleteAllAlerts_Text;
				this.ToolTipText = AdResources.Alerts_DeleteAllAlerts_ToolTipText;

				this.Enabled = AdProps.Chart.ShowAlerts;
				this.EnforceUiThreadOnRun = true;

				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AlertSettingsChanged)
				{
					this.Enabled = AdProps.Chart.ShowAlerts;
				}
			}
			
			/// <summary>
			/// Only an OK answer removes the alerts; Cancel or closing the box does nothing.
			/// </summary>
			protected override void OnRun()
			{
				System.Media.SystemSounds.Exclamation.Play();
				if (System.Windows.Forms.MessageBox.Show(Ad.AdChartForm, AdResources.Alerts_DeleteAllAlertsWarningDialog_Text, AdResources.Alerts_DeleteAllAlertsWarningDialog_Caption, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
				{
					Ad.AdAlerts.RemoveAllAlerts();
				}
			}
			
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		
		internal class Alerts_DeleteExpiredAlerts : AdAction
		{
			internal Alerts_DeleteExpiredAlerts(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.Alerts_DeleteExpiredAlerts_Text;
				this.ToolTipText = AdResources.Alerts_DeleteExpiredAlerts_ToolTipText;

				this.Enabled = AdProps.Chart.ShowAlerts;
				this.EnforceUiThreadOnRun = true;

				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AlertSettingsChanged)
				{
					this.Enabled = AdProps.Chart.ShowAlerts;
				}
			}
			
			/// <summary>
			/// Same confirmation flow as deleting all alerts, but only expired alerts are removed,
			/// through RemoveExpiredAlerts.
			/// </summary>
			protected override void OnRun()
			{
				System.Media.SystemSounds.Exclamation.Play();
				if (System.Windows.Forms.MessageBox.Show(Ad.AdChartForm, AdResources.Alerts_DeleteExpiredAlertsWarningDialog_Text, AdResources.Alerts_DeleteExpiredAlertsWarningDialog_Caption, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
				{
					Ad.AdAlerts.RemoveExpiredAlerts();
				}
			}
			
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		// AutoScale_*
		
		internal class AutoScale_BarsNeverAutoScale : AdAction
		{
			/// <summary>
			/// One of four autoscale choices over BarsAutoScaleMode. Each is checked only while the
			/// mode equals its own value, and running one writes that value.
			/// </summary>
			internal AutoScale_BarsNeverAutoScale(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.AutoScale_BarsNeverAutoScale_Text;
				this.ToolTipText = AdResources.AutoScale_BarsNeverAutoScale_ToolTipText;
				this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.NeverAutoScale);
				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				// Display-mode changes also trigger a re-read, in addition to autoscale changes.
				if (e.State == AdChartEventArgsState.AutoScaleChanged || e.State == AdChartEventArgsState.DisplayModeChanged)
				{
					this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.NeverAutoScale);
				}
			}
			protected override void OnRun()
			{
				AdProps.Chart.BarsAutoScaleMode = AdSettings.BarsAutoScaleMode.NeverAutoScale;
			}
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		
		/// <summary>
		/// Choice for AlwaysAutoScale, with the same two event states driving its Checked mark.
		/// </summary>
		internal class AutoScale_BarsAlwaysAutoScale : AdAction
		{
			internal AutoScale_BarsAlwaysAutoScale(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.AutoScale_BarsAlwaysAutoScale_Text;
				this.ToolTipText = AdResources.AutoScale_BarsAlwaysAutoScale_ToolTipText;
				this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.AlwaysAutoScale);
				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AutoScaleChanged || e.State == AdChartEventArgsState.DisplayModeChanged)
				{
					this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.AlwaysAutoScale);
				}
			}
			protected override void OnRun()
			{
				AdProps.Chart.BarsAutoScaleMode = AdSettings.BarsAutoScaleMode.AlwaysAutoScale;
			}
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		
		internal class AutoScale_BarsAutoScaleBelowText : AdAction
		{
			internal AutoScale_BarsAutoScaleBelowText(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.AutoScale_BarsAutoScaleBelowText_Text;
				this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.AutoScaleBelowText);
				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AutoScaleChanged || e.State == AdChartEventArgsState.DisplayModeChanged)
				{
					this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.AutoScaleBelowText);
				}
			}
			protected override void OnRun()
			{
				AdProps.Chart.BarsAutoScaleMode = AdSettings.BarsAutoScaleMode.AutoScaleBelowText;
			}
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		internal class AutoScale_BarsAutoScaleWhenNarrow : AdAction
		{
			internal AutoScale_BarsAutoScaleWhenNarrow(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.AutoScale_BarsAutoScaleWhenNarrow_Text;
				this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.AutoScaleWhenNarrow);
				AdEvents.ChartEvent += handleChartEvent;
			}
			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.AutoScaleChanged || e.State == AdChartEventArgsState.DisplayModeChanged)
				{
					this.Checked = (AdProps.Chart.BarsAutoScaleMode == AdSettings.BarsAutoScaleMode.AutoScaleWhenNarrow);
				}
			}
			protected override void OnRun()
			{
				AdProps.Chart.BarsAutoScaleMode = AdSettings.BarsAutoScaleMode.AutoScaleWhenNarrow;
			}
			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		// BackFill_*

		internal class BackFill_ShowDialog : AdAction
		{
			/// <summary>
			/// Shows the backfill dialog and starts a backfill with the chosen session count and
			/// type only on OK.
			/// </summary>
			internal BackFill_ShowDialog(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.BackFill_ShowDialog_Text;
				this.ToolTipText = AdResources.BackFill_ShowDialog_ToolTipText;
				this.EnforceUiThreadOnRun = true;
			}

			protected override void OnRun()
			{
				AdBackFillDialog dialog = new AdBackFillDialog(Ad);
				// The dialog is first registered for disposal with the Ad object; if that returns
				// false, the dialog is not shown.
				if (!Ad.AdDisposeOnTermination(dialog, true))
					return;
				System.Windows.Forms.DialogResult res = dialog.ShowDialog(Ad.AdChartForm);
				// Selections are read right after the dialog closes and before the registration is
				// removed.
				int sessionCount = dialog.SelectedSessionCount;
				AdBackFillHub.BackFillType backFillType = dialog.SelectedBackFillType;
				Ad.AdDisposeOnTermination(dialog, false);
				if (res == System.Windows.Forms.DialogResult.OK)
				{
					Ad.AdMarketData.AdBackFillHub.BackFill(sessionCount, backFillType);
				}
			}
		}

		// Bars_VolumeDisplay_*

		internal class Bars_VolumeDisplay_MarketVolume : AdAction
		{
			/// <summary>
			/// First of the bar volume-display choices, built from VolumeDisplay and
			/// UseTrueAuctionBalance like the session-profile set, but on AdProps.Bars and
			/// BarsEvent.
			/// </summary>
			internal Bars_VolumeDisplay_MarketVolume(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.VolumeDisplay_MarketVolume_Text;
				this.ToolTipText = AdResources.VolumeDisplay_MarketVolume_ToolTipText;
				this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume && AdProps.Bars.UseTrueAuctionBalance == false;
				AdEvents.BarsEvent += handleBarsEvent;
			}
			private void handleBarsEvent(object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
					this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume && AdProps.Bars.UseTrueAuctionBalance == false;
				}
			}
			protected override void OnRun()
			{
				// Writing both settings clears a flag left set by a Tab choice.
				AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.Volume;
				AdProps.Bars.UseTrueAuctionBalance = false;
			}
			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
			}
		}
		
		internal class Bars_VolumeDisplay_TabVolume : AdAction
		{
			internal Bars_VolumeDisplay_TabVolume(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.VolumeDisplay_TabVolume_Text;
				this.ToolTipText = AdResources.VolumeDisplay_TabVolume_ToolTipText;
				this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume && AdProps.Bars.UseTrueAuctionBalance == true;
				AdEvents.BarsEvent += handleBarsEvent;
			}
			private void handleBarsEvent(object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
					this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Volume && AdProps.Bars.UseTrueAuctionBalance == true;
				}
			}
			protected override void OnRun()
			{
				AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.Volume;
				AdProps.Bars.UseTrueAuctionBalance = true;
			}
			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
			}
		}
		
		internal class Bars_VolumeDisplay_MarketDelta : AdAction
		{
			internal Bars_VolumeDisplay_MarketDelta(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.VolumeDisplay_MarketDelta_Text;
				this.ToolTipText = AdResources.VolumeDisplay_MarketDelta_ToolTipText;
				this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta && AdProps.Bars.UseTrueAuctionBalance == false;
				AdEvents.BarsEvent += handleBarsEvent;
			}
			private void handleBarsEvent(object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
					this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta && AdProps.Bars.UseTrueAuctionBalance == false;
				}
			}
			protected override void OnRun()
			{
				AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.Delta;
				AdProps.Bars.UseTrueAuctionBalance = false;
			}
			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
			}
		}

		internal class Bars_VolumeDisplay_TabDelta : AdAction
		{
			internal Bars_VolumeDisplay_TabDelta(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.VolumeDisplay_TabDelta_Text;
				this.ToolTipText = AdResources.VolumeDisplay_TabDelta_ToolTipText;
				this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta && AdProps.Bars.UseTrueAuctionBalance == true;
				AdEvents.BarsEvent += handleBarsEvent;
			}
			private void handleBarsEvent(object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
					this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.Delta && AdProps.Bars.UseTrueAuctionBalance == true;
				}
			}
			protected override void OnRun()
			{
				AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.Delta;
				AdProps.Bars.UseTrueAuctionBalance = true;
			}
			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
			}
		}

		/// <summary>
		/// Checked depends only on VolumeDisplay and ignores UseTrueAuctionBalance, while running
		/// it clears the flag. Example: with the mode WeightedAverageTradeSize and the flag true,
		/// this still shows checked, and the four Volume and Delta choices are all unchecked
		/// because their mode differs.
		/// </summary>
		internal class Bars_VolumeDisplay_WeightedAverageTradeSize : AdAction
		{
			internal Bars_VolumeDisplay_WeightedAverageTradeSize(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				this.Text = AdResources.VolumeDisplay_WeightedAverageTradeSize_Text;
				this.ToolTipText = AdResources.VolumeDisplay_WeightedAverageTradeSize_ToolTipText;
				this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
				AdEvents.BarsEvent += handleBarsEvent;
			}
			private void handleBarsEvent(object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
					this.Checked = AdProps.Bars.VolumeDisplay == AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
				}
			}
			protected override void OnRun()
			{
				AdProps.Bars.VolumeDisplay = AdSettings.VolumeDisplayMode.WeightedAverageTradeSize;
				AdProps.Bars.UseTrueAuctionBalance = false;
			}
			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
			}
		}
	}
}
