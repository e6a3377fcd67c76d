/*
 * Settings dialog that edits a running AuctionDashboard indicator's AdProps.Av values across four
 * tabs. Each control change is written straight into the settings, and the chart is then asked to
 * redraw. Each tab's initialize method saves the current settings into the controls' Tag
 * properties on its first call. On later calls it copies those saved values back, which is how
 * Revert Tab and Revert All restore the values that were in place when the dialog opened. A tab
 * page's own Tag is non-null once a handler on that tab reports an edit, and these flags decide
 * when the revert buttons are enabled. The constructor must apply range limits and load values
 * before addEventListeners runs, so that loading the form does not count as user edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using NinjaTrader.Indicator;
using NinjaTrader.Data;

namespace Com.AuctionDashboard.UI.Forms
{
	internal partial class AdAvSettingsForm:Form
	{
		/// <summary>
		/// The indicator whose settings, events, chart and market data this dialog works on; every
		/// settings read and write goes through it.
		/// </summary>
		private NinjaTrader.Indicator.AuctionDashboard Ad;
		
		/// <summary>
		/// Shorthand for the indicator's settings object, read fresh on each access rather than
		/// cached.
		/// </summary>
		private AdSettings AdProps { get { return Ad.AdProps; } }
		
		internal AdAvSettingsForm(NinjaTrader.Indicator.AuctionDashboard ad)
		{
			Ad = ad;
			
			// Controls must exist before anything below can set their limits or values.
			InitializeComponent();
			
			this.Icon = AdResources.Icon_AdSettings;
			
			RangeLimitAttribute limit;
			
			// Limits stored in milliseconds are shown in seconds. For example, a limit of 500 to
			// 60000 ms becomes 0.5 to 60 on the spinner. Limits are applied before the initialize
			// calls because NumericUpDown.Value throws ArgumentOutOfRangeException when set
			// outside Minimum..Maximum. When no limit is found, the designer's range stays in
			// force.
			limit = AdProps.Av.GetRangeLimit("EventLingerMsecs");
			if(limit != null)
			{
				this.eventLingerTime.Minimum = (decimal) (limit.Min / 1000.0);
				this.eventLingerTime.Maximum = (decimal) (limit.Max / 1000.0);
			}
			
			limit = AdProps.Av.GetRangeLimit("RefreshRate");
			if(limit != null)
			{
				this.refreshRate.Minimum = (decimal) limit.Min;
				this.refreshRate.Maximum = (decimal) limit.Max;
			}
			
			limit = AdProps.Av.GetRangeLimit("IaRange");
			if(limit != null)
			{
				this.iaFixedRange.Minimum = (decimal) limit.Min;
				this.iaFixedRange.Maximum = (decimal) limit.Max;
			}
			
			limit = AdProps.Av.GetRangeLimit("IaCumVolumeDigits");
			if(limit != null)
			{
				this.iaCumVolumesWidth.Minimum = (decimal) limit.Min;
				this.iaCumVolumesWidth.Maximum = (decimal) limit.Max;
			}
			
			limit = AdProps.Av.GetRangeLimit("IaInsideVolumeDigits");
			if(limit != null)
			{
				this.iaInsideVolumesWidth.Minimum = (decimal) limit.Min;
				this.iaInsideVolumesWidth.Maximum = (decimal) limit.Max;
			}
			
			limit = AdProps.Av.GetRangeLimit("IaTradeVolumeDigits");
			if(limit != null)
			{
				this.iaLastTradesWidth.Minimum = (decimal) limit.Min;
				this.iaLastTradesWidth.Maximum = (decimal) limit.Max;
			}
			
			limit = AdProps.Av.GetRangeLimit("IaAutoResetTimeoutMsecs");
			if(limit != null)
			{
				this.iaActivityTimeout.Minimum = (decimal) (limit.Min / 1000.0);
				this.iaActivityTimeout.Maximum = (decimal) (limit.Max / 1000.0);
			}
			
			limit = AdProps.Av.GetRangeLimit("LiiVolumeChangeDigits");
			if(limit != null)
			{
				this.liiVolumeChangesWidth.Minimum = (decimal) limit.Min;
				this.liiVolumeChangesWidth.Maximum = (decimal) limit.Max;
			}
			
			limit = AdProps.Av.GetRangeLimit("LiiVolumeDigits");
			if(limit != null)
			{
				this.liiVolumeWidth.Minimum = (decimal) limit.Min;
				this.liiVolumeWidth.Maximum = (decimal) limit.Max;
			}
			
			// The first call of each initializer records the opening values in the controls' Tags,
			// so it must run before any handler can change a setting.
			initializeGeneralTab();
			initializeIaTab();
			initializeIaDeltasTab();
			initializeLiiTab();
			
			// Listeners are attached last, so setting the initial values above fires no handlers
			// and no tab is marked as changed.
			addEventListeners();
		}
		
		/// <summary>
		/// Keeps the activity-reset checkbox and its dependent controls in step when the indicator
		/// reports an inside-auction policy change made outside this dialog. Note that
		/// updateIaUseActivityReset also marks the deltas tab as changed.
		/// </summary>
		private void handleAdAvEvent(object sender, AdAvEventArgs e)
		{
			if(e.State == AdAvEventArgsState.IaPolicyChanged)
			{
				updateIaUseActivityReset();
			}
		}
		
		/// <summary>
		/// Wires every control to its handler. Radio-button pairs share one handler that acts only
		/// for the button that became checked.
		/// </summary>
		private void addEventListeners()
		{
			// The only subscription to an object that outlives the form; it is removed again in
			// AdAvSettingsForm_FormClosed.
			Ad.AdEvents.AvEvent += new EventHandler<AdAvEventArgs>(handleAdAvEvent);
			
			this.acceptButton.Click += new EventHandler(acceptButton_Click);
			this.revertTabButton.Click += new EventHandler(revertTabButton_Click);
			this.revertAllButton.Click += new EventHandler(revertAllButton_Click);
			// Swaps the Escape key's target whenever Revert All becomes enabled or disabled.
			this.revertAllButton.EnabledChanged += new EventHandler(revertAllButton_EnabledChanged);
			
			this.FormClosed += new FormClosedEventHandler(AdAvSettingsForm_FormClosed);
			
			this.tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);
			this.eventLingerTime.ValueChanged += new EventHandler(eventLingerTime_ValueChanged);
			this.refreshRate.ValueChanged += new EventHandler(refreshRate_ValueChanged);
			this.replayAutoAdjust.CheckedChanged += new EventHandler(replayAutoAdjust_CheckedChanged);
			
			this.showIaAndLii.CheckedChanged += new EventHandler(avDisplay_AutoCheckedChanged);
			this.showIaOnly.CheckedChanged += new EventHandler(avDisplay_AutoCheckedChanged);
			this.showLiiOnly.CheckedChanged += new EventHandler(avDisplay_AutoCheckedChanged);
			this.resetAllTime.Click += new EventHandler(resetAllTime_Click);
			
			this.iaDisplayModeWide.CheckedChanged += new EventHandler(iaDisplayMode_AutoCheckedChanged);
			this.iaDisplayModeGrouped.CheckedChanged += new EventHandler(iaDisplayMode_AutoCheckedChanged);
			this.iaShowLastTradeVolume.CheckedChanged += new EventHandler(iaShowLastTradeVolume_CheckedChanged);
			this.iaAccumulateLastVolumeEvents.CheckedChanged += new EventHandler(iaAccumulateLastVolumeEvents_CheckedChanged);
			this.iaUnderlineDeltas.CheckedChanged += new EventHandler(iaUnderlineDeltas_CheckedChanged);
			this.iaShowCumDeltaStrength.CheckedChanged += new EventHandler(iaShowCumDeltaStrength_CheckedChanged);
			
			this.iaUnlimitedRange.CheckedChanged += new EventHandler(iaRangeRadio_CheckedChanged);
			this.iaFixedRangeRadio.CheckedChanged += new EventHandler(iaRangeRadio_CheckedChanged);
			this.iaFixedRange.ValueChanged += new EventHandler(iaFixedRange_ValueChanged);
			this.iaCumVolumesWidth.ValueChanged += new EventHandler(iaCumVolumesWidth_ValueChanged);
			this.iaDeltasWidth.ValueChanged += new EventHandler(iaDeltasWidth_ValueChanged);
			this.iaInsideVolumesWidth.ValueChanged += new EventHandler(iaInsideVolumesWidth_ValueChanged);
			this.iaLastTradesWidth.ValueChanged += new EventHandler(iaLastTradesWidth_ValueChanged);
			
			this.iaDeltasNoAcceptance.CheckedChanged += new EventHandler(iaDeltasPolicy_CheckedChanged);
			this.iaDeltasUseAcceptance.CheckedChanged += new EventHandler(iaDeltasPolicy_CheckedChanged);
			this.iaUseActivityReset.Click += new EventHandler(iaUseActivityReset_Click);
			this.iaResetPolicy1.CheckedChanged += new EventHandler(iaResetPolicyRadio_CheckedChanged);
			this.iaResetPolicy2.CheckedChanged += new EventHandler(iaResetPolicyRadio_CheckedChanged);
			this.iaActivityTimeout.ValueChanged += new EventHandler(iaActivityTimeout_ValueChanged);
			this.iaTimeoutOnlyAfterConsumedOrPulled.CheckedChanged += new EventHandler(iaTimeoutOnlyAfterConsumedOrPulled_CheckedChanged);
			this.iaDimStalePrices.CheckedChanged += new EventHandler(iaDimStalePrices_CheckedChanged);
			this.iaDeltasChooseFastFeedback.Click += new EventHandler(iaDeltasChooseFastFeedback_Click);
			this.iaDeltasChooseFastStrict.Click += new EventHandler(iaDeltasChooseFastStrict_Click);
			this.iaDeltasChooseSlowFeedback.Click += new EventHandler(iaDeltasChooseSlowFeedback_Click);
			this.iaDeltasChooseSlowStrict.Click += new EventHandler(iaDeltasChooseSlowStrict_Click);
			this.iaNoReadjustOnLiftLower.CheckedChanged += new EventHandler(iaNoReadjustOnLiftLower_CheckedChanged);
			this.acceptedDeltasAccumulateLiftsLowers.CheckedChanged += new EventHandler(acceptedDeltasAccumulateLiftsLowers_CheckedChanged);
			
			this.liiShowVolumeChanges.CheckedChanged += new EventHandler(liiShowVolumeChanges_CheckedChanged);
			this.liiAccumulateVolumeChanges.CheckedChanged += new EventHandler(liiAccumulateVolumeChanges_CheckedChanged);
			this.liiCumResetBidOffer.CheckedChanged += new EventHandler(liiCumResetBidOffer_CheckedChanged);
			this.liiCumResetSweepsPulls.CheckedChanged += new EventHandler(liiCumResetSweepsPulls_CheckedChanged);
			this.liiVolumeChangesWidth.ValueChanged += new EventHandler(liiVolumeChangesWidth_ValueChanged);
			this.liiVolumeWidth.ValueChanged += new EventHandler(liiVolumeWidth_ValueChanged);
		}
		
		/// <summary>
		/// Removes the indicator subscription so the indicator's event does not keep calling into a
		/// closed form. Removal works with a new delegate because delegates to the same method on
		/// the same instance compare equal.
		/// </summary>
		private void AdAvSettingsForm_FormClosed(object sender, FormClosedEventArgs e)
	 	{
			Ad.AdEvents.AvEvent -= new EventHandler<AdAvEventArgs>(handleAdAvEvent);
			base.Dispose();
	 	}
		
		/// <summary>
		/// Edits are already applied as they are made, so accepting only closes the dialog.
		/// </summary>
		private void acceptButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// Restores only the selected tab from its saved values. The initializers write the saved
		/// Tags back into the settings and then into the controls, which may fire handlers along
		/// the way.
		/// </summary>
		private void revertTabButton_Click(object sender, EventArgs e)
		{
			if(this.tabControl.SelectedTab == this.generalTabPage)
			{
				initializeGeneralTab();
			}
			else if(this.tabControl.SelectedTab == this.insideAuctionTabPage)
			{
				initializeIaTab();
			}
			else if(this.tabControl.SelectedTab == this.iaDeltasTab)
			{
				initializeIaDeltasTab();
			}
			else if(this.tabControl.SelectedTab == this.levelIITabPage)
			{
				// The Level-II tab uses its own revert method, because initializeLiiTab would take
				// a fresh snapshot instead of restoring the old one.
				revertLiiTab();
			}
			
			this.revertTabButton.Enabled = false;
			// Revert All stays available while any other tab still carries a change flag.
			this.revertAllButton.Enabled = this.generalTabPage.Tag != null
										|| this.insideAuctionTabPage.Tag != null
										|| this.iaDeltasTab.Tag != null
										|| this.levelIITabPage.Tag != null;
			
			refresh();
		}
		
		/// <summary>
		/// Restores all four tabs to the values saved when the dialog opened, redraws, and closes
		/// the dialog.
		/// </summary>
		private void revertAllButton_Click(object sender, EventArgs e)
		{
			initializeGeneralTab();
			initializeIaTab();
			initializeIaDeltasTab();
			revertLiiTab();
			
			refresh();
			
			this.Close();
		}
		
		/// <summary>
		/// While there are changes to undo, Escape triggers Revert All; otherwise Escape closes the
		/// dialog the same way as Accept.
		/// </summary>
		private void revertAllButton_EnabledChanged(object sender, EventArgs e)
		{
			this.CancelButton = this.revertAllButton.Enabled ? (IButtonControl) this.revertAllButton : (IButtonControl) this.acceptButton;
		}
		
		/// <summary>
		/// A tab's Tag is non-null only after an edit on that tab, so Revert Tab follows the tab
		/// being viewed.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.revertTabButton.Enabled = this.tabControl.SelectedTab.Tag != null;
		}
		
		/// <summary>
		/// Flags the tab as edited and enables both revert buttons. Enabling Revert All also makes
		/// it the Cancel button through revertAllButton_EnabledChanged.
		/// </summary>
		private void propertyChangedOnTab(TabPage tabPage)
		{
			tabPage.Tag = true;
			this.revertTabButton.Enabled = true;
			this.revertAllButton.Enabled = true;
		}
		
		/// <summary>
		/// Every handler calls this after changing a setting so the chart redraws with the new
		/// value.
		/// </summary>
		private void refresh()
		{
			Ad.AdChart.RefreshNowAsync();
		}
		
		
		//
		//-- TAB1: General ---------------------------------------------------
		//
		
		private void initializeGeneralTab()
		{
			// A null Tag means this is the first call, so the opening value is saved. Otherwise
			// the saved value is written back into the settings. The same save-or-restore pattern
			// repeats for each control below.
			if(this.eventLingerTime.Tag == null)
			{
				// The saved value stays in milliseconds as a long, matching the cast used when
				// restoring.
				this.eventLingerTime.Tag = AdProps.Av.EventLingerMsecs;
				
				RangeLimitAttribute limit;
				
				limit = AdProps.Av.GetRangeLimit("EventLingerMsecs");
				if(limit != null)
				{
					this.eventLingerTime.Minimum = (decimal) (limit.Min / 1000.0);
					this.eventLingerTime.Maximum = (decimal) (limit.Max / 1000.0);
				}
			}
			else
			{
				AdProps.Av.EventLingerMsecs = (long) this.eventLingerTime.Tag;
			}
			// Milliseconds are shown as seconds. For example, 6000 ms becomes 6.00 on the spinner.
			this.eventLingerTime.Value = (decimal) (AdProps.Av.EventLingerMsecs / 1000.0);
			
			if(this.refreshRate.Tag == null)
			{
				this.refreshRate.Tag = AdProps.Av.RefreshRate;
			}
			else
			{
				AdProps.Av.RefreshRate = (int) this.refreshRate.Tag;
			}
			this.refreshRate.Value = (decimal) AdProps.Av.RefreshRate;
			
			if(this.replayAutoAdjust.Tag == null)
			{
				this.replayAutoAdjust.Tag = AdProps.Av.AutoAdjustTimingsOnReplay;
			}
			else
			{
				AdProps.Av.AutoAdjustTimingsOnReplay = (bool) this.replayAutoAdjust.Tag;
			}
			this.replayAutoAdjust.Checked = Ad.AdProps.Av.AutoAdjustTimingsOnReplay;
			
			// The original ShowLii flag is saved on the Tag of showLiiOnly, and the ShowIa flag on
			// the Tag of showIaOnly. The three radio buttons are then derived from these two
			// flags.
			if(this.showLiiOnly.Tag == null)
			{
				this.showLiiOnly.Tag = AdProps.Av.ShowLii;
			}
			else
			{
				AdProps.Av.ShowLii = (bool) this.showLiiOnly.Tag;
			}
			// If ShowIa and ShowLii are both false, none of the three radio buttons ends up
			// checked.
			this.showLiiOnly.Checked = AdProps.Av.ShowLii && !AdProps.Av.ShowIa;
			
			if(this.showIaOnly.Tag == null)
			{
				this.showIaOnly.Tag = AdProps.Av.ShowIa;
			}
			else
			{
				AdProps.Av.ShowIa = (bool) this.showIaOnly.Tag;
			}
			this.showIaOnly.Checked = AdProps.Av.ShowIa && !AdProps.Av.ShowLii;
			
			this.showIaAndLii.Checked = AdProps.Av.ShowIa && AdProps.Av.ShowLii;
			
			// Cleared last because setting the values above may have fired handlers that flagged
			// this tab.
			this.generalTabPage.Tag = null;
		}
		
		private void eventLingerTime_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.generalTabPage);
			// Seconds are converted back to whole milliseconds with rounding. For example, 0.25
			// becomes 250.
			AdProps.Av.EventLingerMsecs = (long) Math.Round((double) this.eventLingerTime.Value * 1000.0);
			refresh();
		}
		
		private void refreshRate_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.generalTabPage);
			AdProps.Av.RefreshRate = (int) this.refreshRate.Value;
			refresh();
		}
		
		private void replayAutoAdjust_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.generalTabPage);
			AdProps.Av.AutoAdjustTimingsOnReplay = this.replayAutoAdjust.Checked;
			refresh();
		}
		
		private void avDisplay_AutoCheckedChanged(object sender, EventArgs e)
		{
			// Checking one radio button unchecks another, and both raise CheckedChanged. Only the
			// newly checked button updates the settings.
			if(sender is RadioButton && ((RadioButton) sender).Checked)
			{
				propertyChangedOnTab(this.generalTabPage);
				
				// Both display flags are rebuilt from the three radio buttons. For example,
				// showIaOnly gives ShowIa true and ShowLii false.
				AdProps.Av.ShowLii = this.showIaAndLii.Checked || this.showLiiOnly.Checked ;
				AdProps.Av.ShowIa = this.showIaAndLii.Checked || this.showIaOnly.Checked;
				// The Level-II controls depend on ShowLii, so their enabled state is recomputed
				// here.
				setLiiTabEnabled();
				
				refresh();
			}
		}
		
		/// <summary>
		/// Clearing the all-time data cannot be reverted by the dialog, so it asks for a Yes/No
		/// confirmation first. It is not tracked as a tab change.
		/// </summary>
		private void resetAllTime_Click(object sender, EventArgs e)
		{
			System.Media.SystemSounds.Exclamation.Play();
			if(MessageBox.Show(Ad.AdChartForm
				, "Please confirm. Normally invoked at the start of new sessions, this will permanently clear all history of all-time deltas in the Inside Auction, and all-time highs and looks in the Level-II order book. Continue?"
				, "Confirm Reset All-Time Data"
				, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
			    	== DialogResult.Yes)
			{
				Ad.AdMarketData.ClearAllTimeData();
				refresh();
			}
		}
		
		
		//
		//-- TAB2: Inside Auction ---------------------------------------------
		//
		
		private void initializeIaTab()
		{
			// The display mode is stored as an int: 1 means wide and 0 means grouped. Any other
			// value leaves both radio buttons unchecked.
			if(this.iaDisplayModeWide.Tag == null)
			{
				this.iaDisplayModeWide.Tag = AdProps.Av.IaDisplayMode;
			}
			else
			{
				AdProps.Av.IaDisplayMode = (int) this.iaDisplayModeWide.Tag;
			}
			this.iaDisplayModeWide.Checked = AdProps.Av.IaDisplayMode == 1;
			this.iaDisplayModeGrouped.Checked = AdProps.Av.IaDisplayMode == 0;
			
			if(this.iaShowLastTradeVolume.Tag == null)
			{
				this.iaShowLastTradeVolume.Tag = AdProps.Av.ShowIaTradeVolume;
			}
			else
			{
				AdProps.Av.ShowIaTradeVolume = (bool) this.iaShowLastTradeVolume.Tag;
			}
			this.iaShowLastTradeVolume.Checked = AdProps.Av.ShowIaTradeVolume;
			
			if(this.iaAccumulateLastVolumeEvents.Tag == null)
			{
				this.iaAccumulateLastVolumeEvents.Tag = AdProps.Av.IaTradesAccumulate;
			}
			else
			{
				AdProps.Av.IaTradesAccumulate = (bool) this.iaAccumulateLastVolumeEvents.Tag;
			}
			this.iaAccumulateLastVolumeEvents.Checked = AdProps.Av.IaTradesAccumulate;
			
			if(this.iaUnderlineDeltas.Tag == null)
			{
				this.iaUnderlineDeltas.Tag = AdProps.Av.UnderlineIaDeltaMaxChanges;
			}
			else
			{
				AdProps.Av.UnderlineIaDeltaMaxChanges = (bool) this.iaUnderlineDeltas.Tag;
			}
			this.iaUnderlineDeltas.Checked = AdProps.Av.UnderlineIaDeltaMaxChanges;
			
			if(this.iaUnlimitedRange.Tag == null)
			{
				this.iaUnlimitedRange.Tag = AdProps.Av.IaRangeUnlimited;
			}
			else
			{
				AdProps.Av.IaRangeUnlimited = (bool) this.iaUnlimitedRange.Tag;
			}
			this.iaUnlimitedRange.Checked = AdProps.Av.IaRangeUnlimited;
			
			// The two range radio buttons sit in different containers (iaFixedRangeRadio is nested
			// inside iaFixedRangeFlow), so WinForms does not make them exclusive automatically.
			// Both are set explicitly here and in the handlers.
			this.iaFixedRangeRadio.Checked = !AdProps.Av.IaRangeUnlimited;
			
			if(this.iaFixedRange.Tag == null)
			{
				this.iaFixedRange.Tag = AdProps.Av.IaRange;
			}
			else
			{
				AdProps.Av.IaRange = (int) this.iaFixedRange.Tag;
			}
			// Once handlers are attached, setting this value fires iaFixedRange_ValueChanged. That
			// handler forces a fixed range and checks the fixed radio button, so the three lines
			// after this one restore the saved unlimited flag.
			this.iaFixedRange.Value = (decimal) AdProps.Av.IaRange;
			AdProps.Av.IaRangeUnlimited = (bool) this.iaUnlimitedRange.Tag;
			this.iaUnlimitedRange.Checked = AdProps.Av.IaRangeUnlimited;
			this.iaFixedRangeRadio.Checked = !AdProps.Av.IaRangeUnlimited;
			
			if(this.iaInsideVolumesWidth.Tag == null)
			{
				this.iaInsideVolumesWidth.Tag = AdProps.Av.IaInsideVolumeDigits;
			}
			else
			{
				AdProps.Av.IaInsideVolumeDigits = (int) this.iaInsideVolumesWidth.Tag;
			}
			this.iaInsideVolumesWidth.Value = (decimal) AdProps.Av.IaInsideVolumeDigits;
			
			if(this.iaLastTradesWidth.Tag == null)
			{
				this.iaLastTradesWidth.Tag = AdProps.Av.IaTradeVolumeDigits;
			}
			else
			{
				AdProps.Av.IaTradeVolumeDigits = (int) this.iaLastTradesWidth.Tag;
			}
			this.iaLastTradesWidth.Value = (decimal) AdProps.Av.IaTradeVolumeDigits;
			
			if(this.iaDeltasWidth.Tag == null)
			{
				this.iaDeltasWidth.Tag = AdProps.Av.IaDeltaDigits;
			}
			else
			{
				AdProps.Av.IaDeltaDigits = (int) this.iaDeltasWidth.Tag;
			}
			this.iaDeltasWidth.Value = (decimal) AdProps.Av.IaDeltaDigits;
			
			if(this.iaCumVolumesWidth.Tag == null)
			{
				this.iaCumVolumesWidth.Tag = AdProps.Av.IaCumVolumeDigits;
			}
			else
			{
				AdProps.Av.IaCumVolumeDigits = (int) this.iaCumVolumesWidth.Tag;
			}
			this.iaCumVolumesWidth.Value = (decimal) AdProps.Av.IaCumVolumeDigits;
			
			if(this.iaShowCumDeltaStrength.Tag == null)
			{
				this.iaShowCumDeltaStrength.Tag = AdProps.Av.ShowIaCumVolumeDeltaStrength;
			}
			else
			{
				AdProps.Av.ShowIaCumVolumeDeltaStrength = (bool) this.iaShowCumDeltaStrength.Tag;
			}
			this.iaShowCumDeltaStrength.Checked = AdProps.Av.ShowIaCumVolumeDeltaStrength;
			
			// Enabled states are applied after all values are in place, because several depend on
			// more than one setting.
			setIaTabEnabled();
			
			// Cleared last so any handler fired during the restore does not leave this tab
			// flagged.
			this.insideAuctionTabPage.Tag = null;
		}
		
		/// <summary>
		/// Every Inside Auction control is disabled when ShowIa is off. Trade-volume accumulation
		/// also needs ShowIaTradeVolume, and the fixed-range spinner also needs a fixed range to be
		/// selected.
		/// </summary>
		private void setIaTabEnabled()
		{
			this.iaShowLastTradeVolume.Enabled = AdProps.Av.ShowIa;
			this.iaAccumulateLastVolumeEvents.Enabled = AdProps.Av.ShowIa && AdProps.Av.ShowIaTradeVolume;
			this.iaUnderlineDeltas.Enabled = AdProps.Av.ShowIa;
			
			this.iaUnlimitedRange.Enabled = AdProps.Av.ShowIa;
			this.iaFixedRangeRadio.Enabled = AdProps.Av.ShowIa;
			this.iaFixedRange.Enabled = AdProps.Av.ShowIa && !AdProps.Av.IaRangeUnlimited;
			
			this.iaDisplayWidthsGroup.Enabled = AdProps.Av.ShowIa;
			this.iaInsideVolumesWidthLabel.Enabled = AdProps.Av.ShowIa;
			this.iaInsideVolumesWidth.Enabled = AdProps.Av.ShowIa;
			this.iaLastTradesWidthLabel.Enabled = AdProps.Av.ShowIa;
			this.iaLastTradesWidth.Enabled = AdProps.Av.ShowIa;
			this.iaDeltasWidthLabel.Enabled = AdProps.Av.ShowIa;
			this.iaDeltasWidth.Enabled = AdProps.Av.ShowIa;
			this.iaCumVolumesWidthLabel.Enabled = AdProps.Av.ShowIa;
			this.iaCumVolumesWidth.Enabled = AdProps.Av.ShowIa;
			
			this.iaShowCumDeltaStrength.Enabled = AdProps.Av.ShowIa;
		}
		
		private void iaDisplayMode_AutoCheckedChanged(object sender, EventArgs e)
		{
			if(!((RadioButton) sender).Checked)
			{
				//-- When one gets checked, the other automatically gets unchecked. We want to
				//   do the change just once, upon the value getting checked --//
				return;
			}
			
			propertyChangedOnTab(this.insideAuctionTabPage);
			// 1 stands for wide and 0 for grouped, matching the mapping in initializeIaTab.
			AdProps.Av.IaDisplayMode = sender == this.iaDisplayModeWide ? 1 : 0;
			refresh();
		}
		
		private void iaShowLastTradeVolume_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.ShowIaTradeVolume = this.iaShowLastTradeVolume.Checked;
			// The accumulate option only applies while trade volume is shown.
			this.iaAccumulateLastVolumeEvents.Enabled = AdProps.Av.ShowIaTradeVolume;
			refresh();
		}
		
		private void iaAccumulateLastVolumeEvents_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.IaTradesAccumulate = this.iaAccumulateLastVolumeEvents.Checked;
			refresh();
		}
		
		private void iaUnderlineDeltas_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.UnderlineIaDeltaMaxChanges = this.iaUnderlineDeltas.Checked;
			refresh();
		}
		
		/// <summary>
		/// The other radio button is in a separate container, so this handler checks or unchecks it
		/// by hand. Unchecking it fires this handler again with Checked false, and that call does
		/// nothing.
		/// </summary>
		private void iaRangeRadio_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton rbtn = (RadioButton) sender;
			if(rbtn.Checked)
			{
				propertyChangedOnTab(this.insideAuctionTabPage);
				
				if(rbtn == iaUnlimitedRange)
				{
					AdProps.Av.IaRangeUnlimited = true;
				}
				else
				{
					AdProps.Av.IaRangeUnlimited = false;
				}
				
				this.iaUnlimitedRange.Checked = AdProps.Av.IaRangeUnlimited;
				this.iaFixedRangeRadio.Checked = !AdProps.Av.IaRangeUnlimited;
				// The spinner can only be edited while a fixed range is selected.
				this.iaFixedRange.Enabled = !AdProps.Av.IaRangeUnlimited;
				
				refresh();
			}
		}
		
		/// <summary>
		/// Editing the range count implies the user wants a fixed range, so fixed mode is switched
		/// on along with the value.
		/// </summary>
		private void iaFixedRange_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			
			AdProps.Av.IaRange = (int) this.iaFixedRange.Value;
			AdProps.Av.IaRangeUnlimited = false;
			
			this.iaFixedRangeRadio.Checked = true;
			this.iaUnlimitedRange.Checked = false;
			
			refresh();
		}
		
		private void iaInsideVolumesWidth_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.IaInsideVolumeDigits = (int) this.iaInsideVolumesWidth.Value;
			refresh();
		}
		
		private void iaLastTradesWidth_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.IaTradeVolumeDigits = (int) this.iaLastTradesWidth.Value;
			refresh();
		}
		
		private void iaDeltasWidth_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.IaDeltaDigits = (int) this.iaDeltasWidth.Value;
			refresh();
		}
		
		private void iaCumVolumesWidth_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.IaCumVolumeDigits = (int) this.iaCumVolumesWidth.Value;
			refresh();
		}
		
		private void iaShowCumDeltaStrength_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.insideAuctionTabPage);
			AdProps.Av.ShowIaCumVolumeDeltaStrength = this.iaShowCumDeltaStrength.Checked;
			refresh();
		}
		
		
		//
		//-- TAB3: Inside Auction Deltas
		//
		
		private void initializeIaDeltasTab()
		{
			// The await-acceptance flag is saved on the Tag of iaDeltasUseAcceptance, and the
			// radio button pair is derived from it.
			if(this.iaDeltasUseAcceptance.Tag == null)
			{
				this.iaDeltasUseAcceptance.Tag = AdProps.Av.IaDeltasAwaitAcceptance;
			}
			else
			{
				AdProps.Av.IaDeltasAwaitAcceptance = (bool) this.iaDeltasUseAcceptance.Tag;
			}
			
			this.iaDeltasUseAcceptance.Checked = AdProps.Av.IaDeltasAwaitAcceptance;
			this.iaDeltasNoAcceptance.Checked = !AdProps.Av.IaDeltasAwaitAcceptance;
			
			if(this.iaUseActivityReset.Tag == null)
			{
				this.iaUseActivityReset.Tag = AdProps.Av.IaUseAutoReset;
			}
			else
			{
				AdProps.Av.IaUseAutoReset = (bool) this.iaUseActivityReset.Tag;
			}
			
			this.iaUseActivityReset.Checked = AdProps.Av.IaUseAutoReset;
			
			// The reset policy is an int: 1 selects iaResetPolicy1 and 2 selects iaResetPolicy2.
			// Its Tag is kept on iaResetPolicy1.
			if(this.iaResetPolicy1.Tag == null)
			{
				this.iaResetPolicy1.Tag = AdProps.Av.IaAutoResetPolicy;
			}
			else
			{
				AdProps.Av.IaAutoResetPolicy = (int) this.iaResetPolicy1.Tag;
			}
			this.iaResetPolicy1.Checked = AdProps.Av.IaAutoResetPolicy == 1;
			this.iaResetPolicy2.Checked = AdProps.Av.IaAutoResetPolicy == 2;
			
			if(this.iaActivityTimeout.Tag == null)
			{
				// The timeout is saved in milliseconds. The range limits are applied again here on
				// the first call, before Value is set below.
				this.iaActivityTimeout.Tag = AdProps.Av.IaAutoResetTimeoutMsecs;
				
				RangeLimitAttribute limit;
				
				limit = AdProps.Av.GetRangeLimit("IaAutoResetTimeoutMsecs");
				if(limit != null)
				{
					this.iaActivityTimeout.Minimum = (decimal) (limit.Min / 1000.0);
					this.iaActivityTimeout.Maximum = (decimal) (limit.Max / 1000.0);
				}
			}
			else
			{
				AdProps.Av.IaAutoResetTimeoutMsecs = (long) this.iaActivityTimeout.Tag;
			}
			// Once handlers are attached, this fires iaActivityTimeout_ValueChanged, which forces
			// auto reset on and the policy to 2. The lines after this one write back the saved
			// auto-reset flag and policy and resync their controls.
			this.iaActivityTimeout.Value = (decimal) (AdProps.Av.IaAutoResetTimeoutMsecs / 1000.0);
			AdProps.Av.IaUseAutoReset = (bool) this.iaUseActivityReset.Tag;
			this.iaUseActivityReset.Checked = AdProps.Av.IaUseAutoReset;
			AdProps.Av.IaAutoResetPolicy = (int) this.iaResetPolicy1.Tag;
			this.iaResetPolicy1.Checked = AdProps.Av.IaAutoResetPolicy == 1;
			this.iaResetPolicy2.Checked = AdProps.Av.IaAutoResetPolicy == 2;
			
			if(this.iaTimeoutOnlyAfterConsumedOrPulled.Tag == null)
			{
				this.iaTimeoutOnlyAfterConsumedOrPulled.Tag = AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled;
			}
			else
			{
				AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled = (bool) this.iaTimeoutOnlyAfterConsumedOrPulled.Tag;
			}
			this.iaTimeoutOnlyAfterConsumedOrPulled.Checked = AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled;
			
			if(this.iaDimStalePrices.Tag == null)
			{
				this.iaDimStalePrices.Tag = AdProps.Av.DimIaActivityResets;
			}
			else
			{
				AdProps.Av.DimIaActivityResets = (bool) this.iaDimStalePrices.Tag;
			}
			this.iaDimStalePrices.Checked = AdProps.Av.DimIaActivityResets;
			
			if(this.iaNoReadjustOnLiftLower.Tag == null)
			{
				this.iaNoReadjustOnLiftLower.Tag = AdProps.Av.IaDeltasReadjustOnLiftsLowers;
			}
			else
			{
				AdProps.Av.IaDeltasReadjustOnLiftsLowers = (bool) this.iaNoReadjustOnLiftLower.Tag;
			}
			// The checkbox is inverted: checked means IaDeltasReadjustOnLiftsLowers is false.
			this.iaNoReadjustOnLiftLower.Checked = !AdProps.Av.IaDeltasReadjustOnLiftsLowers;
			
			if(this.acceptedDeltasAccumulateLiftsLowers.Tag == null)
			{
				this.acceptedDeltasAccumulateLiftsLowers.Tag = AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
			}
			else
			{
				AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers = (bool) this.acceptedDeltasAccumulateLiftsLowers.Tag;
			}
			// Also inverted: checked means IaAcceptedDeltasReadjustOnLiftsLowers is false.
			this.acceptedDeltasAccumulateLiftsLowers.Checked = !AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
			
			setIaDeltasTabEnabled();
			
			// Cleared last so the restore above does not leave the tab flagged.
			this.iaDeltasTab.Tag = null;
		}
		
		/// <summary>
		/// Every control needs ShowIa. The policy radio buttons also need auto reset on, and the
		/// timeout controls further need policy 2.
		/// </summary>
		private void setIaDeltasTabEnabled()
		{
			this.iaDeltasNoAcceptance.Enabled = AdProps.Av.ShowIa;
			this.iaDeltasUseAcceptance.Enabled = AdProps.Av.ShowIa;
			
			this.iaUseActivityReset.Enabled = AdProps.Av.ShowIa;
			this.iaResetPolicy1.Enabled = this.iaResetPolicy2.Enabled = AdProps.Av.ShowIa && AdProps.Av.IaUseAutoReset;
			this.iaActivityTimeout.Enabled = AdProps.Av.ShowIa && AdProps.Av.IaUseAutoReset && AdProps.Av.IaAutoResetPolicy == 2;
			this.iaTimeoutOnlyAfterConsumedOrPulled.Enabled = AdProps.Av.ShowIa && AdProps.Av.IaUseAutoReset && AdProps.Av.IaAutoResetPolicy == 2;
			this.iaDimStalePrices.Enabled = AdProps.Av.ShowIa;
			
			this.iaNoReadjustOnLiftLower.Enabled = AdProps.Av.ShowIa;
			this.acceptedDeltasAccumulateLiftsLowers.Enabled = AdProps.Av.ShowIa;
		}
		
		/// <summary>
		/// Both radio buttons share a parent, but the pair is still set explicitly from the stored
		/// flag so that the settings and the controls stay in step.
		/// </summary>
		private void iaDeltasPolicy_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton rbtn = (RadioButton) sender;
			if(rbtn.Checked)
			{
				propertyChangedOnTab(this.iaDeltasTab);
				
				if(rbtn == this.iaDeltasNoAcceptance)
				{
					AdProps.Av.IaDeltasAwaitAcceptance = false;
				}
				if(rbtn == this.iaDeltasUseAcceptance)
				{
					AdProps.Av.IaDeltasAwaitAcceptance = true;
				}
				
				this.iaDeltasNoAcceptance.Checked = !AdProps.Av.IaDeltasAwaitAcceptance;
				this.iaDeltasUseAcceptance.Checked = AdProps.Av.IaDeltasAwaitAcceptance;
				refresh();
			}
		}
		
		private void iaUseActivityReset_Click(object sender, EventArgs e)
		{
			//-- Can't just register a CheckedChanged handler. The event needs to fire
			//   even when we revert to stored state, and code would complicate. --//
			AdProps.Av.IaUseAutoReset = !AdProps.Av.IaUseAutoReset;
			// Syncs the checkbox with the toggled property and refreshes the dependent controls.
			updateIaUseActivityReset();
		}
		
		/// <summary>
		/// Shared by the click handler, the preset buttons and the external policy event. Policy
		/// radio buttons follow the checkbox, while the timeout controls also need policy 2.
		/// </summary>
		private void updateIaUseActivityReset()
		{
			propertyChangedOnTab(this.iaDeltasTab);
			this.iaUseActivityReset.Checked = AdProps.Av.IaUseAutoReset;
			this.iaResetPolicy1.Enabled = this.iaResetPolicy2.Enabled = this.iaUseActivityReset.Checked;
			this.iaActivityTimeout.Enabled = this.iaUseActivityReset.Checked && AdProps.Av.IaAutoResetPolicy == 2;
			this.iaTimeoutOnlyAfterConsumedOrPulled.Enabled = this.iaActivityTimeout.Enabled;
			refresh();
		}
		
		/// <summary>
		/// The two policy radio buttons live in different containers (iaResetPolicy2 is inside
		/// activityTimeoutFlow), so exclusivity is enforced here by setting both.
		/// </summary>
		private void iaResetPolicyRadio_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton rbtn = (RadioButton) sender;
			if(rbtn.Checked)
			{
				propertyChangedOnTab(this.iaDeltasTab);
				
				if(rbtn == this.iaResetPolicy1)
				{
					AdProps.Av.IaAutoResetPolicy = 1;
				}
				else if(rbtn == this.iaResetPolicy2)
				{
					AdProps.Av.IaAutoResetPolicy = 2;
				}
				
				this.iaResetPolicy1.Checked = AdProps.Av.IaAutoResetPolicy == 1;
				this.iaResetPolicy2.Checked = AdProps.Av.IaAutoResetPolicy == 2;
				this.iaActivityTimeout.Enabled = AdProps.Av.IaAutoResetPolicy == 2 && AdProps.Av.IaUseAutoReset;
				this.iaTimeoutOnlyAfterConsumedOrPulled.Enabled = AdProps.Av.IaAutoResetPolicy == 2 && AdProps.Av.IaUseAutoReset;
				refresh();
			}
		}
		
		/// <summary>
		/// Editing the timeout implies timed reset, so auto reset is turned on and policy 2
		/// selected. The seconds are converted to milliseconds as in eventLingerTime_ValueChanged.
		/// </summary>
		private void iaActivityTimeout_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.iaDeltasTab);
			AdProps.Av.IaAutoResetTimeoutMsecs = (long) Math.Round((double) this.iaActivityTimeout.Value * 1000.0);
			AdProps.Av.IaUseAutoReset = true;
			AdProps.Av.IaAutoResetPolicy = 2;
			this.iaResetPolicy2.Checked = true;
			refresh();
		}
		
		private void iaTimeoutOnlyAfterConsumedOrPulled_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.iaDeltasTab);
			AdProps.Av.IaAutoResetOnlyAfterConsumedOrPulled = this.iaTimeoutOnlyAfterConsumedOrPulled.Checked;
			refresh();
		}
		
		private void iaDimStalePrices_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.iaDeltasTab);
			AdProps.Av.DimIaActivityResets = this.iaDimStalePrices.Checked;
			refresh();
		}
		
		/// <summary>
		/// Preset: no acceptance wait, auto reset with policy 2, timeout only after consumed or
		/// pulled, and stale prices dimmed. Each assignment goes through the control's handler,
		/// which writes the setting and refreshes. A control that is already in the target state
		/// raises no event.
		/// </summary>
		private void iaDeltasChooseFastFeedback_Click(object sender, EventArgs e)
		{
			this.iaDeltasNoAcceptance.Checked = true;
			AdProps.Av.IaUseAutoReset = true;
			updateIaUseActivityReset();
			this.iaResetPolicy2.Checked = true;
			this.iaTimeoutOnlyAfterConsumedOrPulled.Checked = true;
			this.iaDimStalePrices.Checked = true;
		}
		
		/// <summary>
		/// Same preset as fast feedback but waits for acceptance.
		/// </summary>
		private void iaDeltasChooseFastStrict_Click(object sender, EventArgs e)
		{
			this.iaDeltasUseAcceptance.Checked = true;
			AdProps.Av.IaUseAutoReset = true;
			updateIaUseActivityReset();
			this.iaResetPolicy2.Checked = true;
			this.iaTimeoutOnlyAfterConsumedOrPulled.Checked = true;
			this.iaDimStalePrices.Checked = true;
		}
		
		/// <summary>
		/// Preset like fast feedback but with reset policy 1, which leaves the timeout controls
		/// disabled.
		/// </summary>
		private void iaDeltasChooseSlowFeedback_Click(object sender, EventArgs e)
		{
			this.iaDeltasNoAcceptance.Checked = true;
			AdProps.Av.IaUseAutoReset = true;
			updateIaUseActivityReset();
			this.iaResetPolicy1.Checked = true;
			this.iaTimeoutOnlyAfterConsumedOrPulled.Checked = true;
			this.iaDimStalePrices.Checked = true;
		}
		
		/// <summary>
		/// Preset combining the acceptance wait with reset policy 1.
		/// </summary>
		private void iaDeltasChooseSlowStrict_Click(object sender, EventArgs e)
		{
			this.iaDeltasUseAcceptance.Checked = true;
			AdProps.Av.IaUseAutoReset = true;
			updateIaUseActivityReset();
			this.iaResetPolicy1.Checked = true;
			this.iaTimeoutOnlyAfterConsumedOrPulled.Checked = true;
			this.iaDimStalePrices.Checked = true;
		}
		
		private void iaNoReadjustOnLiftLower_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.iaDeltasTab);
			// Inverted mapping: a checked box turns readjusting off.
			AdProps.Av.IaDeltasReadjustOnLiftsLowers = !this.iaNoReadjustOnLiftLower.Checked;
			refresh();
		}
		
		private void acceptedDeltasAccumulateLiftsLowers_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.iaDeltasTab);
			// Inverted mapping: a checked box sets IaAcceptedDeltasReadjustOnLiftsLowers to false.
			AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers = !this.acceptedDeltasAccumulateLiftsLowers.Checked;
			refresh();
		}
		
		
		//
		//-- TAB4: Level-II ---------------------------------------------------
		//
		
		private void initializeLiiTab()
		{
			//NOTE: No point watching checks or radios for default values if I'm overwriting in here, which
			//has to be done even when "reverting to default" is instead done in the revertLiiTab() method.
			this.liiShowVolumeChanges.Tag = AdProps.Av.ShowLiiUpdates;
			// The cumulative reset policy is saved on the Tag of liiCumResetBidOffer and covers
			// both radio buttons.
			this.liiAccumulateVolumeChanges.Tag = AdProps.Av.LiiUpdatesAccumulate;
			this.liiCumResetBidOffer.Tag = AdProps.Av.LiiUpdateCumPolicy;
			this.liiVolumeWidth.Tag = AdProps.Av.LiiVolumeDigits;
			this.liiVolumeChangesWidth.Tag = AdProps.Av.LiiVolumeChangeDigits;
			
			setLiiTabState();
			
			setLiiTabEnabled();
			
			this.levelIITabPage.Tag = null;
		}
		
		/// <summary>
		/// Writes the values saved in initializeLiiTab back into the settings, then rebuilds the
		/// controls from them. The tab's own Tag is not cleared here.
		/// </summary>
		private void revertLiiTab()
		{
			AdProps.Av.ShowLiiUpdates = (bool) this.liiShowVolumeChanges.Tag;
			AdProps.Av.LiiUpdatesAccumulate = (bool) this.liiAccumulateVolumeChanges.Tag;
			AdProps.Av.LiiUpdateCumPolicy = (int) this.liiCumResetBidOffer.Tag;
			AdProps.Av.LiiVolumeDigits = (int) this.liiVolumeWidth.Tag;
			AdProps.Av.LiiVolumeChangeDigits = (int) this.liiVolumeChangesWidth.Tag;
			
			setLiiTabState();
			
			setLiiTabEnabled();
		}
		
		private void setLiiTabState()
		{
			this.liiShowVolumeChanges.Checked = AdProps.Av.ShowLiiUpdates;
			this.liiAccumulateVolumeChanges.Checked = AdProps.Av.LiiUpdatesAccumulate;
			// Policy 3 checks the bid/offer radio button and policy 2 the sweeps/pulls one. Any
			// other value leaves both unchecked.
			this.liiCumResetBidOffer.Checked = AdProps.Av.LiiUpdateCumPolicy == 3;
			this.liiCumResetSweepsPulls.Checked = AdProps.Av.LiiUpdateCumPolicy == 2;
			// An int is converted to decimal implicitly here. A value outside the spinner's
			// Minimum..Maximum throws, which is why the constructor applies the range limits
			// first.
			this.liiVolumeWidth.Value = AdProps.Av.LiiVolumeDigits;
			this.liiVolumeChangesWidth.Value = AdProps.Av.LiiVolumeChangeDigits;
		}
		
		/// <summary>
		/// Each level of the Level-II chain needs the one before it: the tab must be shown, updates
		/// must be shown, and updates must accumulate before a reset policy can be chosen.
		/// </summary>
		private void setLiiTabEnabled()
		{
			this.liiShowVolumeChanges.Enabled = AdProps.Av.ShowLii;
			this.liiAccumulateVolumeChanges.Enabled = AdProps.Av.ShowLii && AdProps.Av.ShowLiiUpdates;
			this.liiCumResetBidOffer.Enabled = this.liiCumResetSweepsPulls.Enabled = AdProps.Av.ShowLii && AdProps.Av.ShowLiiUpdates && AdProps.Av.LiiUpdatesAccumulate;
			
			this.liiDisplayWidthsGroup.Enabled = AdProps.Av.ShowLii;
			this.liiVolumeWidthLabel.Enabled = AdProps.Av.ShowLii;
			this.liiVolumeWidth.Enabled = AdProps.Av.ShowLii;
			this.liiVolumeChangesWidthLabel.Enabled = AdProps.Av.ShowLii;
			this.liiVolumeChangesWidth.Enabled = AdProps.Av.ShowLii;
		}
		
		private void liiShowVolumeChanges_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.levelIITabPage);
			
			AdProps.Av.ShowLiiUpdates = liiShowVolumeChanges.Checked;
			// Disabling updates also disables the accumulate option and the reset policy choice
			// below it.
			this.liiAccumulateVolumeChanges.Enabled = AdProps.Av.ShowLii && AdProps.Av.ShowLiiUpdates;
			this.liiCumResetBidOffer.Enabled = this.liiCumResetSweepsPulls.Enabled = AdProps.Av.ShowLii && AdProps.Av.ShowLiiUpdates && AdProps.Av.LiiUpdatesAccumulate;
			
			refresh();
		}
		
		private void liiAccumulateVolumeChanges_CheckedChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.levelIITabPage);
			
			AdProps.Av.LiiUpdatesAccumulate = liiAccumulateVolumeChanges.Checked;
			
			// The reset policy only matters while updates are both shown and accumulated.
			this.liiCumResetBidOffer.Enabled = this.liiCumResetSweepsPulls.Enabled = AdProps.Av.ShowLii && AdProps.Av.ShowLiiUpdates && AdProps.Av.LiiUpdatesAccumulate;
			
			refresh();
		}
		
		/// <summary>
		/// Acts only when this radio button becomes checked, because unchecking the other button
		/// raises an event as well.
		/// </summary>
		private void liiCumResetSweepsPulls_CheckedChanged(object sender, EventArgs e)
		{
			if(liiCumResetSweepsPulls.Checked)
			{
				propertyChangedOnTab(this.levelIITabPage);
				AdProps.Av.LiiUpdateCumPolicy = 2;
				refresh();
			}
		}
		
		private void liiCumResetBidOffer_CheckedChanged(object sender, EventArgs e)
		{
			if(liiCumResetBidOffer.Checked)
			{
				propertyChangedOnTab(this.levelIITabPage);
				// Policy 3 is the value setLiiTabState maps to this radio button.
				AdProps.Av.LiiUpdateCumPolicy = 3;
				refresh();
			}
		}
		
		private void liiVolumeWidth_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.levelIITabPage);
			AdProps.Av.LiiVolumeDigits = (int) this.liiVolumeWidth.Value;
			refresh();
		}
		
		private void liiVolumeChangesWidth_ValueChanged(object sender, EventArgs e)
		{
			propertyChangedOnTab(this.levelIITabPage);
			
			AdProps.Av.LiiVolumeChangeDigits = (int) this.liiVolumeChangesWidth.Value;
			
			refresh();
		}
	}
}
