/*
 * Defines the dashboard's menu and toolbar commands for bar zoom, bar and chart settings, chart
 * display mode, chart linking and composites, each as a small AdAction subclass nested in
 * AdActions. Most follow one cycle: the constructor sets Text and ToolTipText from resources,
 * takes its initial Checked or Enabled state from AdProps, and subscribes to AdEvents. OnRun
 * writes a new value to AdProps, and the event handlers re-read that value whenever a matching
 * event state arrives, so the check mark follows the setting whatever changed it. Form actions
 * override ConstructAdActionBoundForm instead of OnRun. Every subscribing class removes its
 * handler in OnDispose.
 */
using System;
using System.Windows.Forms;
using Com.AuctionDashboard.UI.Forms;

namespace Com.AuctionDashboard.UI.Forms
{
	internal partial class AdActions : AbstractAdUiComponent
	{
		#region ZoomBars
		/// <summary>
		/// One-click zoom that copies the wide preset from AdBarsComponent into the chart layout's
		/// BarSpace; Bars_ZoomMedium and Bars_ZoomNarrow differ only in which preset they read.
		/// </summary>
		internal class Bars_ZoomWide : AdAction
		{
			internal Bars_ZoomWide (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ZoomWide_Text;
				ToolTipText = Resources.AdResources.Bars_ZoomWide_ToolTipText;
				// Set on the four zoom actions and the two composites actions, which are the ones
				// that write directly to Ad.AdChartLayouManager or Ad.AdComposites rather than to
				// AdProps.
				EnforceUiThreadOnRun = true;
                Checked = false; // single click action
			}

			protected override void OnRun ()
			{
                // The preset is read at click time rather than stored in the action, so a changed
                // WideBarSpace takes effect on the next click without rebuilding the menu.
                Ad.AdChartLayouManager.BarSpace = Ad.AdBarsComponent.WideBarSpace;
			}
		}

		internal class Bars_ZoomMedium : AdAction
		{
			internal Bars_ZoomMedium (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ZoomMedium_Text;
				ToolTipText = Resources.AdResources.Bars_ZoomMedium_ToolTipText;
				EnforceUiThreadOnRun = true;
                Checked = false; // single click action
			}

			protected override void OnRun ()
			{
				Ad.AdChartLayouManager.BarSpace = Ad.AdBarsComponent.MediumBarSpace; 
			}
		}

		internal class Bars_ZoomNarrow : AdAction
		{
			internal Bars_ZoomNarrow (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ZoomNarrow_Text;
				ToolTipText = Resources.AdResources.Bars_ZoomNarrow_ToolTipText;
				EnforceUiThreadOnRun = true;
                Checked = false; // single click action
			}

			protected override void OnRun ()
			{
				Ad.AdChartLayouManager.BarSpace = Ad.AdBarsComponent.NarrowBarSpace;
			}
		}

		/// <summary>
		/// Unlike the other three zoom actions, this one reads no preset from AdBarsComponent.
		/// </summary>
		internal class Bars_ZoomOut : AdAction
		{
			internal Bars_ZoomOut (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ZoomOut_Text;
				ToolTipText = Resources.AdResources.Bars_ZoomOut_ToolTipText;
				EnforceUiThreadOnRun = true;
                Checked = false; // single click action
			}

			protected override void OnRun ()
			{
                // A fixed spacing of 3 is written on every click, so repeated clicks leave the
                // chart unchanged.
                Ad.AdChartLayouManager.BarSpace = 3;
			}
		}
		#endregion // ZoomBars
		#region BarSettings
		/// <summary>
		/// Opens a display form; it has no OnRun, so a click only reaches the code through
		/// ConstructAdActionBoundForm.
		/// </summary>
		internal class Bars_ApvsDisplayed : AdAction
		{
			internal Bars_ApvsDisplayed (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ApvsDisplayed_Text;
				// Passes false, as every form action here does except Chart_AddedBarMarginRight,
				// which passes true and is also the only one that handles the form's DialogResult.
				SetAdActionBoundForm(false);
			}

			protected override Form ConstructAdActionBoundForm (object showInvoker)
			{
				// showInvoker is ignored; each call builds a new form bound to the same dashboard
				// instance.
				return new AdBarApvsDisplayForm (Ad);
			}
		}

		internal class Bars_BarDeltaDisplaySettings : AdAction
		{
			internal Bars_BarDeltaDisplaySettings (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_BarDeltaDisplaySettings_Text;
				SetAdActionBoundForm(false);
			}

			protected override Form ConstructAdActionBoundForm (object showInvoker)
			{
				return new AdBarDeltasDisplayForm (Ad);
			}
		}

		/// <summary>
		/// Toggle for AdProps.Bars.DrawBarsInTrueAuctionValue, with the check mark kept in step
		/// through BarsEvent.
		/// </summary>
		internal class Bars_DrawBarsUsingTrueAuctionDelta : AdAction
		{
			internal Bars_DrawBarsUsingTrueAuctionDelta (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_DrawBarsUsingTrueAuctionValue_Text;
				ToolTipText = Resources.AdResources.Bars_DrawBarsUsingTrueAuctionValue_ToolTipText;
                // The initial state is read once here; after this, only handleBarsEvent updates
                // Checked.
                Checked = AdProps.Bars.DrawBarsInTrueAuctionValue;
                // The event source keeps a reference to this action until OnDispose removes the
                // handler, so the two calls must stay paired.
                AdEvents.BarsEvent += handleBarsEvent;
			}

			void handleBarsEvent (object sender, AdBarsEventArgs e)
			{
                // Any bars settings change triggers a re-read, not only a change to this flag;
                // re-reading the current value is harmless when some other setting changed.
                if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
                {
                    Checked = AdProps.Bars.DrawBarsInTrueAuctionValue;
                }
			}

			protected override void OnRun ()
			{
                // Checked is not set here. The check mark moves only when a BarsSettingsChanged
                // event follows the write and handleBarsEvent re-reads the property.
                AdProps.Bars.DrawBarsInTrueAuctionValue = !AdProps.Bars.DrawBarsInTrueAuctionValue;
			}

			protected override void OnDispose()
			{
                AdEvents.BarsEvent -= handleBarsEvent;
			}
		}

		/// <summary>
		/// Same toggle cycle as Bars_DrawBarsUsingTrueAuctionDelta, applied to
		/// DrawBarsInTrueAuctionValueWhenNarrow.
		/// </summary>
		internal class Bars_ToggleBarTrueAuctionDeltaDisplayWhenNarrow : AdAction
		{
			internal Bars_ToggleBarTrueAuctionDeltaDisplayWhenNarrow (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text =  Resources.AdResources.Bars_ToggleBarTrueAuctionValueDisplayWhenNarrow_Text;
				ToolTipText = Resources.AdResources.Bars_ToggleBarTrueAuctionValueDisplayWhenNarrow_ToolTipText;
                Checked = AdProps.Bars.DrawBarsInTrueAuctionValueWhenNarrow;
                AdEvents.BarsEvent += handleBarsEvent;
			}

			void handleBarsEvent (object sender, AdBarsEventArgs e)
			{
                if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
                {
                    Checked = AdProps.Bars.DrawBarsInTrueAuctionValueWhenNarrow;
                }
			}

			protected override void OnRun ()
			{
                AdProps.Bars.DrawBarsInTrueAuctionValueWhenNarrow = !AdProps.Bars.DrawBarsInTrueAuctionValueWhenNarrow;
			}

			protected override void OnDispose()
			{
                AdEvents.BarsEvent -= handleBarsEvent;
			}
		}

		/// <summary>
		/// Toggle for AdProps.Bars.PinCurrentBars; it sets no tooltip, unlike most toggles here.
		/// </summary>
		internal class Bars_PinCurrentBars : AdAction
		{
			internal Bars_PinCurrentBars (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text =  Resources.AdResources.Bars_PinCurrentBars_Text;
                Checked = AdProps.Bars.PinCurrentBars;
                AdEvents.BarsEvent += handleBarsEvent;
			}

			void  handleBarsEvent (object sender, AdBarsEventArgs e)
			{
                if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
                {
                    Checked = AdProps.Bars.PinCurrentBars;
                }
			}

			protected override void OnRun ()
			{
                // Flips the stored flag, so each click inverts whatever the setting currently
                // holds, even when the check mark is out of date.
                AdProps.Bars.PinCurrentBars = !AdProps.Bars.PinCurrentBars;
			}

			protected override void OnDispose()
			{
                AdEvents.BarsEvent -= handleBarsEvent;
			}
		}

		/// <summary>
		/// Opens the cumulative volumes display form and keeps no checked state.
		/// </summary>
		internal class Chart_ShowCumVolumesForm : AdAction
		{
			internal Chart_ShowCumVolumesForm(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				Text = Resources.AdResources.Chart_ShowCumVolumesForm_Text;
				ToolTipText = Resources.AdResources.Chart_ShowCumVolumesForm_ToolTipText;
				SetAdActionBoundForm (false);
			}

			protected override Form ConstructAdActionBoundForm (object showInvoker)
			{
				return new AdCumVolumesDisplayForm (Ad);
			}
		}

		/// <summary>
		/// Toggle for AdProps.Chart.ShowPriceMarkers; it listens on ChartEvent and reacts only to
		/// PriceMarkerSettingsChanged.
		/// </summary>
		internal class Chart_ShowPriceMarkers : AdAction
		{
			internal Chart_ShowPriceMarkers (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text =  Resources.AdResources.Chart_ShowPriceMarkers_Text;
				ToolTipText = Resources.AdResources.Chart_ShowPriceMarkers_ToolTipText;
				Checked = AdProps.Chart.ShowPriceMarkers;
				AdEvents.ChartEvent += handleChartEvent;
			}

			void  handleChartEvent (object sender, AdChartEventArgs e)
			{
                // Other chart event states, such as display-mode or link changes, are ignored, so
                // they cannot overwrite this check mark.
                if (e.State == AdChartEventArgsState.PriceMarkerSettingsChanged)
                {
                    Checked = AdProps.Chart.ShowPriceMarkers;
                }
			}

			protected override void OnRun ()
			{
                AdProps.Chart.ShowPriceMarkers = !AdProps.Chart.ShowPriceMarkers;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

        /// <summary>
        /// Same cycle as Chart_ShowPriceMarkers, applied to ShowAlerts and filtered on
        /// AlertSettingsChanged.
        /// </summary>
        internal class Chart_ShowAlerts : AdAction
		{
			internal Chart_ShowAlerts (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text =  Resources.AdResources.Chart_ShowAlerts_Text;
				ToolTipText = Resources.AdResources.Chart_ShowAlerts_ToolTipText;
				Checked = AdProps.Chart.ShowAlerts;
				AdEvents.ChartEvent += handleChartEvent;
			}

			void  handleChartEvent (object sender, AdChartEventArgs e)
			{
                if (e.State == AdChartEventArgsState.AlertSettingsChanged)
                {
                    Checked = AdProps.Chart.ShowAlerts;
                }
			}

			protected override void OnRun ()
			{
                AdProps.Chart.ShowAlerts = !AdProps.Chart.ShowAlerts;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Menu item whose text shows the current right bar margin and whose click opens a numeric
		/// dialog bound to AdProps.Chart.UserAddedBarMarginRight.
		/// </summary>
		internal class Chart_AddedBarMarginRight : AdAction
		{
			internal Chart_AddedBarMarginRight (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
                // The current value is substituted for {0} in the resource text, so the menu label
                // carries the number; handleChartEvent rebuilds it the same way.
                Text = String.Format(Resources.AdResources.Chart_AddedBarMarginRight_Text, AdProps.Chart.UserAddedBarMarginRight);
                ToolTipText = Resources.AdResources.Chart_AddedBarMarginRight_ToolTipText;
                SetAdActionBoundForm(true);
                AdEvents.ChartEvent += handleChartEvent;
			}

			protected override Form ConstructAdActionBoundForm (object showInvoker)
			{
                // The range is looked up by the property name as a string, so renaming
                // UserAddedBarMarginRight without updating this literal breaks the lookup.
                RangeLimitAttribute r = AdProps.Chart.GetRangeLimit("UserAddedBarMarginRight");
			    // Min and Max are cast to int, which truncates any fractional limit. The callback
			    // writes straight to the live setting instead of holding the value until OK, which
			    // is why a cancelled dialog needs the restore in OnAdActionBoundFormDisposed.
			    return new AdNumericUpDownDialog(Resources.AdResources.Chart_AddedBarMarginRight_Dialog_Caption,
                                                 Resources.AdResources.Chart_AddedBarMarginRight_Dialog_InputGroupLabel,
                                                 Resources.AdResources.Chart_AddedBarMarginRight_Dialog_LabelText,
                                                 (int) r.Min,
                                                 (int) r.Max,
                                                 1,
                                                 false,
                                                 0,
                                                 AdProps.Chart.UserAddedBarMarginRight,
                                                 (v) => AdProps.Chart.UserAddedBarMarginRight = (int) v) {Icon = Resources.AdResources.Icon_AdSettings};
			}

			void  handleChartEvent (object sender, AdChartEventArgs e)
			{
                // Only AddedBarMarginRightChanged rebuilds the label, so the number shown follows
                // the setting even when the dialog is not what changed it.
                if (e.State == AdChartEventArgsState.AddedBarMarginRightChanged)
				{
                    Text = String.Format(Resources.AdResources.Chart_AddedBarMarginRight_Text, AdProps.Chart.UserAddedBarMarginRight);
				}
			}

            protected override void OnAdActionBoundFormDisposed(Form form, DialogResult showDialogResult)
            {
                // Example: the margin is 5 when the dialog opens, and the user steps to 8, which
                // the callback has already written; Cancel then writes 5 back. Any other result
                // keeps the last value the callback wrote.
                if (showDialogResult == DialogResult.Cancel)
                {
                    // The cast holds because ConstructAdActionBoundForm in this class always
                    // returns an AdNumericUpDownDialog.
                    AdProps.Chart.UserAddedBarMarginRight = (int)((AdNumericUpDownDialog)form).AdNumericUpDownInitialValue;
                }
            }

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
        #endregion // BarSettings
        #region ChartSettings
		/// <summary>
		/// Opens the z-order form; like the other form actions, it builds a new instance per call
		/// and ignores showInvoker.
		/// </summary>
		internal class Chart_ChangeZOrder : AdAction
		{
			internal Chart_ChangeZOrder (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Chart_ChangeZOrder_Text;
				ToolTipText = Resources.AdResources.Chart_ChangeZOrder_ToolTipText;
				SetAdActionBoundForm(false);
			}
				protected override Form ConstructAdActionBoundForm (object showInvoker) {
					return new AdZOrderForm (Ad);
			}
		}

		/// <summary>
		/// Opens the chart font form and keeps no checked state.
		/// </summary>
		internal class Chart_ChartFontForm : AdAction
		{
			internal Chart_ChartFontForm (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Chart_ChartFontForm_Text;
				SetAdActionBoundForm(false);
			}

			protected override Form ConstructAdActionBoundForm (object showInvoker)
			{
				return new AdChartFontForm (Ad);
			}
		}

		/// <summary>
		/// One of three mutually exclusive choices for AdProps.Bars.ChartingOhlcSource: this item
		/// owns 3, Charting_NtOhlc owns 2 and Charting_NtOhlcExtended owns 0. Each is checked only
		/// while the setting equals its own value.
		/// </summary>
		internal class Charting_Synchronous : AdAction
		{
			internal Charting_Synchronous (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ChartingSynchronous_Text;
				ToolTipText = Resources.AdResources.Bars_ChartingSynchronous_ToolTipText;
                // If ChartingOhlcSource holds a value none of the three owns, such as 1, none of
                // these items is checked.
                Checked = AdProps.Bars.ChartingOhlcSource == 3;
                // Disabled while DisplayMode is 1, the value ChartMode_AvOnly sets, which is why
                // this class also listens on ChartEvent.
                Enabled = AdProps.Chart.DisplayMode != 1;
				AdEvents.BarsEvent += handleBarsEvent;
                // Two subscriptions are needed because Enabled depends on the chart display mode
                // and Checked on the bars settings; OnDispose removes both.
                AdEvents.ChartEvent += handleChartEvent;
			}

		    void handleChartEvent(object sender, AdChartEventArgs e)
		    {
		        if (e.State == AdChartEventArgsState.DisplayModeChanged)
		        {
                    Enabled = AdProps.Chart.DisplayMode != 1;
		        }
		    }

		    void  handleBarsEvent (object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{   
                    Checked = AdProps.Bars.ChartingOhlcSource == 3;
				}
			}

			protected override void OnRun ()
			{
                // The value is assigned rather than toggled, so clicking an already checked item
                // leaves the setting as it is.
                AdProps.Bars.ChartingOhlcSource = 3;
			}

			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
                AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same selection cycle as Charting_Synchronous, owning ChartingOhlcSource value 2.
		/// </summary>
		internal class Charting_NtOhlc : AdAction
		{
			internal Charting_NtOhlc (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ChartingNtOhlc_Text;
				ToolTipText = Resources.AdResources.Bars_ChartingNtOhlc_ToolTipText;
                Checked = AdProps.Bars.ChartingOhlcSource == 2;
                Enabled = AdProps.Chart.DisplayMode != 1;
				AdEvents.BarsEvent += handleBarsEvent;
                AdEvents.ChartEvent += handleChartEvent;
			}

		    void handleChartEvent(object sender, AdChartEventArgs e)
		    {
		        if (e.State == AdChartEventArgsState.DisplayModeChanged)
		        {
                    Enabled = AdProps.Chart.DisplayMode != 1;
		        }
		    }

		    void  handleBarsEvent (object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
                    Checked = AdProps.Bars.ChartingOhlcSource == 2;
				}
			}

			protected override void OnRun ()
			{
                AdProps.Bars.ChartingOhlcSource = 2;
			}

			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
                AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same selection cycle as Charting_Synchronous, owning ChartingOhlcSource value 0.
		/// </summary>
		internal class Charting_NtOhlcExtended : AdAction
		{
			internal Charting_NtOhlcExtended (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Bars_ChartingNtOhlcExtended_Text;
				ToolTipText = Resources.AdResources.Bars_ChartingNtOhlcExtended_ToolTipText;
                Checked = AdProps.Bars.ChartingOhlcSource == 0;
                Enabled = AdProps.Chart.DisplayMode != 1;
				AdEvents.BarsEvent += handleBarsEvent;
                AdEvents.ChartEvent += handleChartEvent;
			}

            void handleChartEvent(object sender, AdChartEventArgs e)
            {
                if (e.State == AdChartEventArgsState.DisplayModeChanged)
                {
                    Enabled = AdProps.Chart.DisplayMode != 1;
                }
            }

		    void  handleBarsEvent (object sender, AdBarsEventArgs e)
			{
				if (e.State == AdBarsEventArgsState.BarsSettingsChanged)
				{
                    Checked = AdProps.Bars.ChartingOhlcSource == 0;
				}
			}

			protected override void OnRun ()
			{
                AdProps.Bars.ChartingOhlcSource = 0;
			}

			protected override void OnDispose()
			{
				AdEvents.BarsEvent -= handleBarsEvent;
                AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		#endregion // ChartSettings
        #region ChartDisplayMode
		/// <summary>
		/// One of three mutually exclusive display modes: this item owns DisplayMode 0,
		/// ChartMode_AvOnly owns 1 and ChartMode_HideAv owns 2.
		/// </summary>
		internal class ChartMode_Full : AdAction
		{
			internal ChartMode_Full (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text =  Resources.AdResources.ChartMode_Full_Text;
				ToolTipText = Resources.AdResources.ChartMode_Full_ToolTipText;
                Checked = (AdProps.Chart.DisplayMode == 0);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void  handleChartEvent (object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.DisplayModeChanged)
				{
                    Checked = (AdProps.Chart.DisplayMode == 0);
				}
			}

			protected override void OnRun ()
			{
                // Writing a new mode also changes Enabled on the three charting-source items,
                // because they re-read DisplayMode on DisplayModeChanged.
                AdProps.Chart.DisplayMode = 0;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Selecting this mode (1) is what disables the three charting-source items above.
		/// </summary>
		internal class ChartMode_AvOnly : AdAction
		{
			internal ChartMode_AvOnly (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.ChartMode_AvOnly_Text;
				ToolTipText = Resources.AdResources.ChartMode_AvOnly_ToolTipText;
                Checked = AdProps.Chart.DisplayMode == 1;
				AdEvents.ChartEvent += handleChartEvent;
			}

			void  handleChartEvent (object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.DisplayModeChanged)
				{
                    Checked = AdProps.Chart.DisplayMode == 1;
				}
			}

			protected override void OnRun ()
			{
                AdProps.Chart.DisplayMode = 1;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Owns DisplayMode 2; in this mode, as in 0, the charting-source items stay enabled.
		/// </summary>
		internal class ChartMode_HideAv : AdAction
		{
			internal ChartMode_HideAv (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.ChartMode_HideAv_Text;
				ToolTipText = Resources.AdResources.ChartMode_HideAv_ToolTipText;
				Checked = (AdProps.Chart.DisplayMode == 2);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.DisplayModeChanged)
				{
                    Checked = (AdProps.Chart.DisplayMode == 2);
				}
			}

			protected override void OnRun ()
			{
                AdProps.Chart.DisplayMode = 2;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
		#endregion // ChartDisplayMode
        #region LinkChart
		/// <summary>
		/// Part of a group of eight linked-chart items, Unlinked and One to Seven, each checked
		/// only while AdProps.Chart.LinkedChartId equals its own value.
		/// </summary>
		internal class ChartLink_Unlinked : AdAction
		{
			internal ChartLink_Unlinked (NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
				Text = Resources.AdResources.ChartLink_Unlinked_Text;
                Checked = AdProps.Chart.LinkedChartId == LinkedChartId.Unlinked;
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = AdProps.Chart.LinkedChartId == LinkedChartId.Unlinked;
				}
			}

			protected override void OnRun()
			{
                // Assigns rather than toggles, so clicking the checked item has no effect on the
                // setting, and only a LinkedChartIdChanged event moves the check mark.
                AdProps.Chart.LinkedChartId = LinkedChartId.Unlinked;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Link slot One; its label is the ordinal resource, and its menu item is tinted with the
		/// slot's colour.
		/// </summary>
		internal class ChartLink_One : AdAction
		{
			internal ChartLink_One (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_One;
				Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.One);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.One);
				}
			}

			/// <summary>
			/// The colour is applied once, when the menu item is created, so a later change to the
			/// slot colour shows only on a newly created item.
			/// </summary>
			protected override void  OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.One);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.One;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same link cycle as ChartLink_One for slot Two.
		/// </summary>
		internal class ChartLink_Two : AdAction
		{
			internal ChartLink_Two (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_Two;
				Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Two);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Two);
				}
			}

			protected override void  OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.Two);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.Two;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same link cycle as ChartLink_One for slot Three.
		/// </summary>
		internal class ChartLink_Three : AdAction
		{
			internal ChartLink_Three (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_Three;
                Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Three);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Three);
				}
			}

			protected override void  OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.Three);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.Three;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same link cycle as ChartLink_One for slot Four.
		/// </summary>
		internal class ChartLink_Four : AdAction
		{
			internal ChartLink_Four (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_Four;
                Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Four);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Four);
				}
			}

			protected override void  OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.Four);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.Four;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same link cycle as ChartLink_One for slot Five.
		/// </summary>
		internal class ChartLink_Five : AdAction
		{
			internal ChartLink_Five (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_Five;
                Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Five);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Five);
				}
			}

			protected override void  OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.Five);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.Five;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same link cycle as ChartLink_One for slot Six.
		/// </summary>
		internal class ChartLink_Six : AdAction
		{
			internal ChartLink_Six (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_Six;
                Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Six);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Six);
				}
			}

			protected override void OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.Six);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.Six;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}

		/// <summary>
		/// Same link cycle as ChartLink_One for slot Seven, the last numbered slot in this group.
		/// </summary>
		internal class ChartLink_Seven : AdAction
		{
			internal ChartLink_Seven (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Ordinal_Seven;
                Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Seven);
				AdEvents.ChartEvent += handleChartEvent;
			}

			void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
				{
                    Checked = (AdProps.Chart.LinkedChartId == LinkedChartId.Seven);
				}
			}

			protected override void  OnCreateToolStripMenuItem (ToolStripMenuItem menuItem)
			{
				menuItem.BackColor = Ad.AdPlots.GetLinkedChartIdColor (LinkedChartId.Seven);
			}

			protected override void OnRun ()
			{
                AdProps.Chart.LinkedChartId = LinkedChartId.Seven;
			}

			protected override void OnDispose()
			{
				AdEvents.ChartEvent -= handleChartEvent;
			}
		}
        #endregion // LinkChart
        #region Composites
		/// <summary>
		/// Toggle for Ad.AdComposites.ScaleCompositesTogether; it listens to the composites
		/// object's own PropertyChanged event instead of AdEvents.
		/// </summary>
		internal class Composites_ScaleTogether : AdAction
		{
			internal Composites_ScaleTogether (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text = Resources.AdResources.Composites_ScaleTogether_Text;
				Checked = Ad.AdComposites.ScaleCompositesTogether;
				EnforceUiThreadOnRun = true;
				// This subscription ties the action to the current AdComposites instance;
				// OnDispose unsubscribes from whatever Ad.AdComposites returns at that time.
				Ad.AdComposites.PropertyChanged += handleAdCompositesPropertyChanged;
			}

			protected override void OnDispose()
			{
				Ad.AdComposites.PropertyChanged -= handleAdCompositesPropertyChanged;
			}

			void handleAdCompositesPropertyChanged (object sender, AdPropertyChangedEventArgs e)
			{
				// State is matched against a string literal, so it must equal the property name
				// exactly; renaming the property without updating this string leaves the check
				// mark stale.
				if (e.State == "ScaleCompositesTogether")
				{   
					Checked = Ad.AdComposites.ScaleCompositesTogether;
				}
			}

			protected override void OnRun ()
			{
				// Flips the property directly on the composites object; the check mark updates
				// only through the PropertyChanged handler.
				Ad.AdComposites.ScaleCompositesTogether = !Ad.AdComposites.ScaleCompositesTogether;
			}
		}

		internal partial class Composites_DeleteAll : AdAction
		{
			/// <summary>
			/// Sets only the label and the UI-thread flag; there is no Checked state or event
			/// subscription, so nothing needs undoing on disposal.
			/// </summary>
			internal Composites_DeleteAll (NinjaTrader.Indicator.AuctionDashboard ad) : base (ad)
			{
				Text =  Resources.AdResources.Composites_DeleteAll_Text;
				EnforceUiThreadOnRun = true;
			}
		}
        #endregion // Composites
	}
}
