namespace Com.AuctionDashboard.UI.Forms
{
	partial class AdAvSettingsForm
	{
		private System.ComponentModel.IContainer components = null;
		
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdAvSettingsForm));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.generalTabPage = new System.Windows.Forms.TabPage();
			this.generalTable = new System.Windows.Forms.TableLayoutPanel();
			this.generalTableLeftFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.eventLingerFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.eventLingerLabel = new System.Windows.Forms.Label();
			this.eventLingerTime = new System.Windows.Forms.NumericUpDown();
			this.refreshRateFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.refreshRateLabel = new System.Windows.Forms.Label();
			this.refreshRate = new System.Windows.Forms.NumericUpDown();
			this.replaySettingsGroup = new System.Windows.Forms.GroupBox();
			this.replayFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.replayAutoAdjust = new System.Windows.Forms.CheckBox();
			this.resetGroup = new System.Windows.Forms.GroupBox();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.resetAllTime = new System.Windows.Forms.Button();
			this.generalTableRightFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.avDisplayFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.showIaAndLii = new System.Windows.Forms.RadioButton();
			this.showIaOnly = new System.Windows.Forms.RadioButton();
			this.showLiiOnly = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.insideAuctionTabPage = new System.Windows.Forms.TabPage();
			this.iaTable = new System.Windows.Forms.TableLayoutPanel();
			this.iaTableLeftFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaDisplayModeGroup = new System.Windows.Forms.GroupBox();
			this.iaDisplayModeFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaDisplayModeWide = new System.Windows.Forms.RadioButton();
			this.iaDisplayModeGrouped = new System.Windows.Forms.RadioButton();
			this.iaShowLastTradeVolume = new System.Windows.Forms.CheckBox();
			this.iaAccumulateLastVolumeEvents = new System.Windows.Forms.CheckBox();
			this.iaUnderlineDeltas = new System.Windows.Forms.CheckBox();
			this.iaShowCumDeltaStrength = new System.Windows.Forms.CheckBox();
			this.iaTableRightFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaRangeGroupingPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.iaUnlimitedRange = new System.Windows.Forms.RadioButton();
			this.iaFixedRangeFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaFixedRangeRadio = new System.Windows.Forms.RadioButton();
			this.iaFixedRange = new System.Windows.Forms.NumericUpDown();
			this.iaDisplayWidthsGroup = new System.Windows.Forms.GroupBox();
			this.iaDisplayWidthsTable = new System.Windows.Forms.TableLayoutPanel();
			this.iaCumVolumesWidthLabel = new System.Windows.Forms.Label();
			this.iaCumVolumesWidth = new System.Windows.Forms.NumericUpDown();
			this.iaInsideVolumesWidthLabel = new System.Windows.Forms.Label();
			this.iaDeltasWidth = new System.Windows.Forms.NumericUpDown();
			this.iaInsideVolumesWidth = new System.Windows.Forms.NumericUpDown();
			this.iaLastTradesWidth = new System.Windows.Forms.NumericUpDown();
			this.iaLastTradesWidthLabel = new System.Windows.Forms.Label();
			this.iaDeltasWidthLabel = new System.Windows.Forms.Label();
			this.iaDeltasTab = new System.Windows.Forms.TabPage();
			this.iaDeltasTable = new System.Windows.Forms.TableLayoutPanel();
			this.iaDeltasLeftFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaConfiguredDeltasGroup = new System.Windows.Forms.GroupBox();
			this.iaConfiguredDeltasFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.deltaAccumulationPolicyLabel = new System.Windows.Forms.Label();
			this.iaDeltaAccumulationFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaDeltasNoAcceptance = new System.Windows.Forms.RadioButton();
			this.iaDeltasUseAcceptance = new System.Windows.Forms.RadioButton();
			this.iaUseActivityReset = new System.Windows.Forms.CheckBox();
			this.iaResetPolicyGroupingPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.iaResetPolicy1 = new System.Windows.Forms.RadioButton();
			this.activityTimeoutFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.iaResetPolicy2 = new System.Windows.Forms.RadioButton();
			this.iaActivityTimeout = new System.Windows.Forms.NumericUpDown();
			this.iaTimeoutOnlyAfterConsumedOrPulled = new System.Windows.Forms.CheckBox();
			this.iaDimStalePrices = new System.Windows.Forms.CheckBox();
			this.advancedLabel = new System.Windows.Forms.Label();
			this.iaNoReadjustOnLiftLower = new System.Windows.Forms.CheckBox();
			this.iaDeltasRightFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.acceptedDeltaGroup = new System.Windows.Forms.GroupBox();
			this.acceptedDeltaFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.acceptedDeltasAccumulateLiftsLowers = new System.Windows.Forms.CheckBox();
			this.acceptedDeltasAccumulateInfoLabel = new System.Windows.Forms.Label();
			this.iaDeltasChoicesLabel = new System.Windows.Forms.Label();
			this.iaDeltasChooseFastFeedback = new System.Windows.Forms.Button();
			this.iaDeltasChooseFastStrict = new System.Windows.Forms.Button();
			this.iaDeltasChooseSlowFeedback = new System.Windows.Forms.Button();
			this.iaDeltasChooseSlowStrict = new System.Windows.Forms.Button();
			this.levelIITabPage = new System.Windows.Forms.TabPage();
			this.liiTable = new System.Windows.Forms.TableLayoutPanel();
			this.liiTableLeftFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.liiShowVolumeChanges = new System.Windows.Forms.CheckBox();
			this.liiAccumulateVolumeChanges = new System.Windows.Forms.CheckBox();
			this.liiCumResetPolicyGroupingPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.liiCumResetBidOffer = new System.Windows.Forms.RadioButton();
			this.liiCumResetSweepsPulls = new System.Windows.Forms.RadioButton();
			this.liiTableRightFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.liiDisplayWidthsGroup = new System.Windows.Forms.GroupBox();
			this.liiDisplayWidthsTable = new System.Windows.Forms.TableLayoutPanel();
			this.liiVolumeChangesWidth = new System.Windows.Forms.NumericUpDown();
			this.liiVolumeWidthLabel = new System.Windows.Forms.Label();
			this.liiVolumeChangesWidthLabel = new System.Windows.Forms.Label();
			this.liiVolumeWidth = new System.Windows.Forms.NumericUpDown();
			this.acceptButton = new System.Windows.Forms.Button();
			this.revertTabButton = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.revertAllButton = new System.Windows.Forms.Button();
			this.dockBottomTable = new System.Windows.Forms.TableLayoutPanel();
			this.dockBottomRightFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.tabControlPanel = new System.Windows.Forms.Panel();
			this.tabControl.SuspendLayout();
			this.generalTabPage.SuspendLayout();
			this.generalTable.SuspendLayout();
			this.generalTableLeftFlow.SuspendLayout();
			this.eventLingerFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eventLingerTime)).BeginInit();
			this.refreshRateFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.refreshRate)).BeginInit();
			this.replaySettingsGroup.SuspendLayout();
			this.replayFlow.SuspendLayout();
			this.resetGroup.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.generalTableRightFlow.SuspendLayout();
			this.avDisplayFlow.SuspendLayout();
			this.insideAuctionTabPage.SuspendLayout();
			this.iaTable.SuspendLayout();
			this.iaTableLeftFlow.SuspendLayout();
			this.iaDisplayModeGroup.SuspendLayout();
			this.iaDisplayModeFlow.SuspendLayout();
			this.iaTableRightFlow.SuspendLayout();
			this.iaRangeGroupingPanel.SuspendLayout();
			this.iaFixedRangeFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.iaFixedRange)).BeginInit();
			this.iaDisplayWidthsGroup.SuspendLayout();
			this.iaDisplayWidthsTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.iaCumVolumesWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.iaDeltasWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.iaInsideVolumesWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.iaLastTradesWidth)).BeginInit();
			this.iaDeltasTab.SuspendLayout();
			this.iaDeltasTable.SuspendLayout();
			this.iaDeltasLeftFlow.SuspendLayout();
			this.iaConfiguredDeltasGroup.SuspendLayout();
			this.iaConfiguredDeltasFlow.SuspendLayout();
			this.iaDeltaAccumulationFlow.SuspendLayout();
			this.iaResetPolicyGroupingPanel.SuspendLayout();
			this.activityTimeoutFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.iaActivityTimeout)).BeginInit();
			this.iaDeltasRightFlow.SuspendLayout();
			this.acceptedDeltaGroup.SuspendLayout();
			this.acceptedDeltaFlow.SuspendLayout();
			this.levelIITabPage.SuspendLayout();
			this.liiTable.SuspendLayout();
			this.liiTableLeftFlow.SuspendLayout();
			this.liiCumResetPolicyGroupingPanel.SuspendLayout();
			this.liiTableRightFlow.SuspendLayout();
			this.liiDisplayWidthsGroup.SuspendLayout();
			this.liiDisplayWidthsTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.liiVolumeChangesWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.liiVolumeWidth)).BeginInit();
			this.dockBottomTable.SuspendLayout();
			this.dockBottomRightFlow.SuspendLayout();
			this.tabControlPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.generalTabPage);
			this.tabControl.Controls.Add(this.insideAuctionTabPage);
			this.tabControl.Controls.Add(this.iaDeltasTab);
			this.tabControl.Controls.Add(this.levelIITabPage);
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			// 
			// generalTabPage
			// 
			this.generalTabPage.Controls.Add(this.generalTable);
			this.generalTabPage.Controls.Add(this.panel2);
			resources.ApplyResources(this.generalTabPage, "generalTabPage");
			this.generalTabPage.Name = "generalTabPage";
			this.generalTabPage.UseVisualStyleBackColor = true;
			// 
			// generalTable
			// 
			resources.ApplyResources(this.generalTable, "generalTable");
			this.generalTable.Controls.Add(this.generalTableLeftFlow, 0, 0);
			this.generalTable.Controls.Add(this.generalTableRightFlow, 1, 0);
			this.generalTable.Name = "generalTable";
			// 
			// generalTableLeftFlow
			// 
			resources.ApplyResources(this.generalTableLeftFlow, "generalTableLeftFlow");
			this.generalTableLeftFlow.Controls.Add(this.eventLingerFlow);
			this.generalTableLeftFlow.Controls.Add(this.refreshRateFlow);
			this.generalTableLeftFlow.Controls.Add(this.replaySettingsGroup);
			this.generalTableLeftFlow.Controls.Add(this.resetGroup);
			this.generalTableLeftFlow.Name = "generalTableLeftFlow";
			// 
			// eventLingerFlow
			// 
			resources.ApplyResources(this.eventLingerFlow, "eventLingerFlow");
			this.eventLingerFlow.Controls.Add(this.eventLingerLabel);
			this.eventLingerFlow.Controls.Add(this.eventLingerTime);
			this.eventLingerFlow.Name = "eventLingerFlow";
			// 
			// eventLingerLabel
			// 
			resources.ApplyResources(this.eventLingerLabel, "eventLingerLabel");
			this.eventLingerLabel.Name = "eventLingerLabel";
			// 
			// eventLingerTime
			// 
			resources.ApplyResources(this.eventLingerTime, "eventLingerTime");
			this.eventLingerTime.DecimalPlaces = 2;
			this.eventLingerTime.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
			this.eventLingerTime.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
			this.eventLingerTime.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
			this.eventLingerTime.Name = "eventLingerTime";
			this.toolTip1.SetToolTip(this.eventLingerTime, resources.GetString("eventLingerTime.ToolTip"));
			this.eventLingerTime.Value = new decimal(new int[] { 6000, 0, 0, 131072 });
			// 
			// refreshRateFlow
			// 
			resources.ApplyResources(this.refreshRateFlow, "refreshRateFlow");
			this.refreshRateFlow.Controls.Add(this.refreshRateLabel);
			this.refreshRateFlow.Controls.Add(this.refreshRate);
			this.refreshRateFlow.Name = "refreshRateFlow";
			// 
			// refreshRateLabel
			// 
			resources.ApplyResources(this.refreshRateLabel, "refreshRateLabel");
			this.refreshRateLabel.Name = "refreshRateLabel";
			// 
			// refreshRate
			// 
			resources.ApplyResources(this.refreshRate, "refreshRate");
			this.refreshRate.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this.refreshRate.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.refreshRate.Name = "refreshRate";
			this.toolTip1.SetToolTip(this.refreshRate, resources.GetString("refreshRate.ToolTip"));
			this.refreshRate.Value = new decimal(new int[] { 1000, 0, 0, 0 });
			// 
			// replaySettingsGroup
			// 
			resources.ApplyResources(this.replaySettingsGroup, "replaySettingsGroup");
			this.replaySettingsGroup.Controls.Add(this.replayFlow);
			this.replaySettingsGroup.Name = "replaySettingsGroup";
			this.replaySettingsGroup.TabStop = false;
			// 
			// replayFlow
			// 
			resources.ApplyResources(this.replayFlow, "replayFlow");
			this.replayFlow.Controls.Add(this.replayAutoAdjust);
			this.replayFlow.Name = "replayFlow";
			// 
			// replayAutoAdjust
			// 
			resources.ApplyResources(this.replayAutoAdjust, "replayAutoAdjust");
			this.replayAutoAdjust.Name = "replayAutoAdjust";
			this.toolTip1.SetToolTip(this.replayAutoAdjust, resources.GetString("replayAutoAdjust.ToolTip"));
			this.replayAutoAdjust.UseVisualStyleBackColor = true;
			// 
			// resetGroup
			// 
			resources.ApplyResources(this.resetGroup, "resetGroup");
			this.resetGroup.Controls.Add(this.flowLayoutPanel1);
			this.resetGroup.Name = "resetGroup";
			this.resetGroup.TabStop = false;
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.resetAllTime);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// resetAllTime
			// 
			resources.ApplyResources(this.resetAllTime, "resetAllTime");
			this.resetAllTime.Name = "resetAllTime";
			this.toolTip1.SetToolTip(this.resetAllTime, resources.GetString("resetAllTime.ToolTip"));
			this.resetAllTime.UseVisualStyleBackColor = true;
			// 
			// generalTableRightFlow
			// 
			resources.ApplyResources(this.generalTableRightFlow, "generalTableRightFlow");
			this.generalTableRightFlow.Controls.Add(this.avDisplayFlow);
			this.generalTableRightFlow.Name = "generalTableRightFlow";
			// 
			// avDisplayFlow
			// 
			resources.ApplyResources(this.avDisplayFlow, "avDisplayFlow");
			this.avDisplayFlow.Controls.Add(this.showIaAndLii);
			this.avDisplayFlow.Controls.Add(this.showIaOnly);
			this.avDisplayFlow.Controls.Add(this.showLiiOnly);
			this.avDisplayFlow.Name = "avDisplayFlow";
			// 
			// showIaAndLii
			// 
			resources.ApplyResources(this.showIaAndLii, "showIaAndLii");
			this.showIaAndLii.Name = "showIaAndLii";
			this.showIaAndLii.TabStop = true;
			this.showIaAndLii.UseVisualStyleBackColor = true;
			// 
			// showIaOnly
			// 
			resources.ApplyResources(this.showIaOnly, "showIaOnly");
			this.showIaOnly.Name = "showIaOnly";
			this.showIaOnly.TabStop = true;
			this.showIaOnly.UseVisualStyleBackColor = true;
			// 
			// showLiiOnly
			// 
			resources.ApplyResources(this.showLiiOnly, "showLiiOnly");
			this.showLiiOnly.Name = "showLiiOnly";
			this.showLiiOnly.TabStop = true;
			this.showLiiOnly.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// insideAuctionTabPage
			// 
			this.insideAuctionTabPage.Controls.Add(this.iaTable);
			resources.ApplyResources(this.insideAuctionTabPage, "insideAuctionTabPage");
			this.insideAuctionTabPage.Name = "insideAuctionTabPage";
			this.insideAuctionTabPage.UseVisualStyleBackColor = true;
			// 
			// iaTable
			// 
			resources.ApplyResources(this.iaTable, "iaTable");
			this.iaTable.Controls.Add(this.iaTableLeftFlow, 0, 0);
			this.iaTable.Controls.Add(this.iaTableRightFlow, 1, 0);
			this.iaTable.Name = "iaTable";
			// 
			// iaTableLeftFlow
			// 
			resources.ApplyResources(this.iaTableLeftFlow, "iaTableLeftFlow");
			this.iaTableLeftFlow.Controls.Add(this.iaDisplayModeGroup);
			this.iaTableLeftFlow.Controls.Add(this.iaShowLastTradeVolume);
			this.iaTableLeftFlow.Controls.Add(this.iaAccumulateLastVolumeEvents);
			this.iaTableLeftFlow.Controls.Add(this.iaUnderlineDeltas);
			this.iaTableLeftFlow.Controls.Add(this.iaShowCumDeltaStrength);
			this.iaTableLeftFlow.Name = "iaTableLeftFlow";
			// 
			// iaDisplayModeGroup
			// 
			resources.ApplyResources(this.iaDisplayModeGroup, "iaDisplayModeGroup");
			this.iaDisplayModeGroup.Controls.Add(this.iaDisplayModeFlow);
			this.iaDisplayModeGroup.Name = "iaDisplayModeGroup";
			this.iaDisplayModeGroup.TabStop = false;
			// 
			// iaDisplayModeFlow
			// 
			resources.ApplyResources(this.iaDisplayModeFlow, "iaDisplayModeFlow");
			this.iaDisplayModeFlow.Controls.Add(this.iaDisplayModeWide);
			this.iaDisplayModeFlow.Controls.Add(this.iaDisplayModeGrouped);
			this.iaDisplayModeFlow.Name = "iaDisplayModeFlow";
			// 
			// iaDisplayModeWide
			// 
			resources.ApplyResources(this.iaDisplayModeWide, "iaDisplayModeWide");
			this.iaDisplayModeWide.Name = "iaDisplayModeWide";
			this.iaDisplayModeWide.TabStop = true;
			this.iaDisplayModeWide.UseVisualStyleBackColor = true;
			// 
			// iaDisplayModeGrouped
			// 
			resources.ApplyResources(this.iaDisplayModeGrouped, "iaDisplayModeGrouped");
			this.iaDisplayModeGrouped.Name = "iaDisplayModeGrouped";
			this.iaDisplayModeGrouped.TabStop = true;
			this.iaDisplayModeGrouped.UseVisualStyleBackColor = true;
			// 
			// iaShowLastTradeVolume
			// 
			resources.ApplyResources(this.iaShowLastTradeVolume, "iaShowLastTradeVolume");
			this.iaShowLastTradeVolume.Name = "iaShowLastTradeVolume";
			this.toolTip1.SetToolTip(this.iaShowLastTradeVolume, resources.GetString("iaShowLastTradeVolume.ToolTip"));
			this.iaShowLastTradeVolume.UseVisualStyleBackColor = true;
			// 
			// iaAccumulateLastVolumeEvents
			// 
			resources.ApplyResources(this.iaAccumulateLastVolumeEvents, "iaAccumulateLastVolumeEvents");
			this.iaAccumulateLastVolumeEvents.Name = "iaAccumulateLastVolumeEvents";
			this.toolTip1.SetToolTip(this.iaAccumulateLastVolumeEvents, resources.GetString("iaAccumulateLastVolumeEvents.ToolTip"));
			this.iaAccumulateLastVolumeEvents.UseVisualStyleBackColor = true;
			// 
			// iaUnderlineDeltas
			// 
			resources.ApplyResources(this.iaUnderlineDeltas, "iaUnderlineDeltas");
			this.iaUnderlineDeltas.Name = "iaUnderlineDeltas";
			this.toolTip1.SetToolTip(this.iaUnderlineDeltas, resources.GetString("iaUnderlineDeltas.ToolTip"));
			this.iaUnderlineDeltas.UseVisualStyleBackColor = true;
			// 
			// iaShowCumDeltaStrength
			// 
			resources.ApplyResources(this.iaShowCumDeltaStrength, "iaShowCumDeltaStrength");
			this.iaShowCumDeltaStrength.Name = "iaShowCumDeltaStrength";
			this.toolTip1.SetToolTip(this.iaShowCumDeltaStrength, resources.GetString("iaShowCumDeltaStrength.ToolTip"));
			this.iaShowCumDeltaStrength.UseVisualStyleBackColor = true;
			// 
			// iaTableRightFlow
			// 
			resources.ApplyResources(this.iaTableRightFlow, "iaTableRightFlow");
			this.iaTableRightFlow.Controls.Add(this.iaRangeGroupingPanel);
			this.iaTableRightFlow.Controls.Add(this.iaDisplayWidthsGroup);
			this.iaTableRightFlow.Name = "iaTableRightFlow";
			// 
			// iaRangeGroupingPanel
			// 
			resources.ApplyResources(this.iaRangeGroupingPanel, "iaRangeGroupingPanel");
			this.iaRangeGroupingPanel.Controls.Add(this.iaUnlimitedRange);
			this.iaRangeGroupingPanel.Controls.Add(this.iaFixedRangeFlow);
			this.iaRangeGroupingPanel.Name = "iaRangeGroupingPanel";
			// 
			// iaUnlimitedRange
			// 
			resources.ApplyResources(this.iaUnlimitedRange, "iaUnlimitedRange");
			this.iaUnlimitedRange.Name = "iaUnlimitedRange";
			this.iaUnlimitedRange.TabStop = true;
			this.toolTip1.SetToolTip(this.iaUnlimitedRange, resources.GetString("iaUnlimitedRange.ToolTip"));
			this.iaUnlimitedRange.UseVisualStyleBackColor = true;
			// 
			// iaFixedRangeFlow
			// 
			resources.ApplyResources(this.iaFixedRangeFlow, "iaFixedRangeFlow");
			this.iaFixedRangeFlow.Controls.Add(this.iaFixedRangeRadio);
			this.iaFixedRangeFlow.Controls.Add(this.iaFixedRange);
			this.iaFixedRangeFlow.Name = "iaFixedRangeFlow";
			// 
			// iaFixedRangeRadio
			// 
			resources.ApplyResources(this.iaFixedRangeRadio, "iaFixedRangeRadio");
			this.iaFixedRangeRadio.Name = "iaFixedRangeRadio";
			this.iaFixedRangeRadio.TabStop = true;
			this.toolTip1.SetToolTip(this.iaFixedRangeRadio, resources.GetString("iaFixedRangeRadio.ToolTip"));
			this.iaFixedRangeRadio.UseVisualStyleBackColor = true;
			// 
			// iaFixedRange
			// 
			resources.ApplyResources(this.iaFixedRange, "iaFixedRange");
			this.iaFixedRange.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this.iaFixedRange.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			this.iaFixedRange.Name = "iaFixedRange";
			this.iaFixedRange.Value = new decimal(new int[] { 1000, 0, 0, 0 });
			// 
			// iaDisplayWidthsGroup
			// 
			resources.ApplyResources(this.iaDisplayWidthsGroup, "iaDisplayWidthsGroup");
			this.iaDisplayWidthsGroup.Controls.Add(this.iaDisplayWidthsTable);
			this.iaDisplayWidthsGroup.Name = "iaDisplayWidthsGroup";
			this.iaDisplayWidthsGroup.TabStop = false;
			// 
			// iaDisplayWidthsTable
			// 
			resources.ApplyResources(this.iaDisplayWidthsTable, "iaDisplayWidthsTable");
			this.iaDisplayWidthsTable.Controls.Add(this.iaCumVolumesWidthLabel, 0, 3);
			this.iaDisplayWidthsTable.Controls.Add(this.iaCumVolumesWidth, 1, 3);
			this.iaDisplayWidthsTable.Controls.Add(this.iaInsideVolumesWidthLabel, 0, 0);
			this.iaDisplayWidthsTable.Controls.Add(this.iaDeltasWidth, 1, 2);
			this.iaDisplayWidthsTable.Controls.Add(this.iaInsideVolumesWidth, 1, 0);
			this.iaDisplayWidthsTable.Controls.Add(this.iaLastTradesWidth, 1, 1);
			this.iaDisplayWidthsTable.Controls.Add(this.iaLastTradesWidthLabel, 0, 1);
			this.iaDisplayWidthsTable.Controls.Add(this.iaDeltasWidthLabel, 0, 2);
			this.iaDisplayWidthsTable.Name = "iaDisplayWidthsTable";
			// 
			// iaCumVolumesWidthLabel
			// 
			resources.ApplyResources(this.iaCumVolumesWidthLabel, "iaCumVolumesWidthLabel");
			this.iaCumVolumesWidthLabel.Name = "iaCumVolumesWidthLabel";
			// 
			// iaCumVolumesWidth
			// 
			resources.ApplyResources(this.iaCumVolumesWidth, "iaCumVolumesWidth");
			this.iaCumVolumesWidth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.iaCumVolumesWidth.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.iaCumVolumesWidth.Name = "iaCumVolumesWidth";
			this.toolTip1.SetToolTip(this.iaCumVolumesWidth, resources.GetString("iaCumVolumesWidth.ToolTip"));
			this.iaCumVolumesWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// iaInsideVolumesWidthLabel
			// 
			resources.ApplyResources(this.iaInsideVolumesWidthLabel, "iaInsideVolumesWidthLabel");
			this.iaInsideVolumesWidthLabel.Name = "iaInsideVolumesWidthLabel";
			// 
			// iaDeltasWidth
			// 
			resources.ApplyResources(this.iaDeltasWidth, "iaDeltasWidth");
			this.iaDeltasWidth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.iaDeltasWidth.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.iaDeltasWidth.Name = "iaDeltasWidth";
			this.toolTip1.SetToolTip(this.iaDeltasWidth, resources.GetString("iaDeltasWidth.ToolTip"));
			this.iaDeltasWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// iaInsideVolumesWidth
			// 
			resources.ApplyResources(this.iaInsideVolumesWidth, "iaInsideVolumesWidth");
			this.iaInsideVolumesWidth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.iaInsideVolumesWidth.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.iaInsideVolumesWidth.Name = "iaInsideVolumesWidth";
			this.toolTip1.SetToolTip(this.iaInsideVolumesWidth, resources.GetString("iaInsideVolumesWidth.ToolTip"));
			this.iaInsideVolumesWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// iaLastTradesWidth
			// 
			resources.ApplyResources(this.iaLastTradesWidth, "iaLastTradesWidth");
			this.iaLastTradesWidth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.iaLastTradesWidth.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.iaLastTradesWidth.Name = "iaLastTradesWidth";
			this.toolTip1.SetToolTip(this.iaLastTradesWidth, resources.GetString("iaLastTradesWidth.ToolTip"));
			this.iaLastTradesWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// iaLastTradesWidthLabel
			// 
			resources.ApplyResources(this.iaLastTradesWidthLabel, "iaLastTradesWidthLabel");
			this.iaLastTradesWidthLabel.Name = "iaLastTradesWidthLabel";
			// 
			// iaDeltasWidthLabel
			// 
			resources.ApplyResources(this.iaDeltasWidthLabel, "iaDeltasWidthLabel");
			this.iaDeltasWidthLabel.Name = "iaDeltasWidthLabel";
			// 
			// iaDeltasTab
			// 
			this.iaDeltasTab.Controls.Add(this.iaDeltasTable);
			resources.ApplyResources(this.iaDeltasTab, "iaDeltasTab");
			this.iaDeltasTab.Name = "iaDeltasTab";
			this.iaDeltasTab.UseVisualStyleBackColor = true;
			// 
			// iaDeltasTable
			// 
			resources.ApplyResources(this.iaDeltasTable, "iaDeltasTable");
			this.iaDeltasTable.Controls.Add(this.iaDeltasLeftFlow, 0, 0);
			this.iaDeltasTable.Controls.Add(this.iaDeltasRightFlow, 1, 0);
			this.iaDeltasTable.Name = "iaDeltasTable";
			// 
			// iaDeltasLeftFlow
			// 
			resources.ApplyResources(this.iaDeltasLeftFlow, "iaDeltasLeftFlow");
			this.iaDeltasLeftFlow.Controls.Add(this.iaConfiguredDeltasGroup);
			this.iaDeltasLeftFlow.Name = "iaDeltasLeftFlow";
			// 
			// iaConfiguredDeltasGroup
			// 
			resources.ApplyResources(this.iaConfiguredDeltasGroup, "iaConfiguredDeltasGroup");
			this.iaConfiguredDeltasGroup.Controls.Add(this.iaConfiguredDeltasFlow);
			this.iaConfiguredDeltasGroup.Name = "iaConfiguredDeltasGroup";
			this.iaConfiguredDeltasGroup.TabStop = false;
			// 
			// iaConfiguredDeltasFlow
			// 
			resources.ApplyResources(this.iaConfiguredDeltasFlow, "iaConfiguredDeltasFlow");
			this.iaConfiguredDeltasFlow.Controls.Add(this.deltaAccumulationPolicyLabel);
			this.iaConfiguredDeltasFlow.Controls.Add(this.iaDeltaAccumulationFlow);
			this.iaConfiguredDeltasFlow.Controls.Add(this.iaUseActivityReset);
			this.iaConfiguredDeltasFlow.Controls.Add(this.iaResetPolicyGroupingPanel);
			this.iaConfiguredDeltasFlow.Controls.Add(this.iaTimeoutOnlyAfterConsumedOrPulled);
			this.iaConfiguredDeltasFlow.Controls.Add(this.iaDimStalePrices);
			this.iaConfiguredDeltasFlow.Controls.Add(this.advancedLabel);
			this.iaConfiguredDeltasFlow.Controls.Add(this.iaNoReadjustOnLiftLower);
			this.iaConfiguredDeltasFlow.Name = "iaConfiguredDeltasFlow";
			// 
			// deltaAccumulationPolicyLabel
			// 
			resources.ApplyResources(this.deltaAccumulationPolicyLabel, "deltaAccumulationPolicyLabel");
			this.deltaAccumulationPolicyLabel.Name = "deltaAccumulationPolicyLabel";
			// 
			// iaDeltaAccumulationFlow
			// 
			resources.ApplyResources(this.iaDeltaAccumulationFlow, "iaDeltaAccumulationFlow");
			this.iaDeltaAccumulationFlow.Controls.Add(this.iaDeltasNoAcceptance);
			this.iaDeltaAccumulationFlow.Controls.Add(this.iaDeltasUseAcceptance);
			this.iaDeltaAccumulationFlow.Name = "iaDeltaAccumulationFlow";
			// 
			// iaDeltasNoAcceptance
			// 
			resources.ApplyResources(this.iaDeltasNoAcceptance, "iaDeltasNoAcceptance");
			this.iaDeltasNoAcceptance.Name = "iaDeltasNoAcceptance";
			this.iaDeltasNoAcceptance.TabStop = true;
			this.toolTip1.SetToolTip(this.iaDeltasNoAcceptance, resources.GetString("iaDeltasNoAcceptance.ToolTip"));
			this.iaDeltasNoAcceptance.UseVisualStyleBackColor = true;
			// 
			// iaDeltasUseAcceptance
			// 
			resources.ApplyResources(this.iaDeltasUseAcceptance, "iaDeltasUseAcceptance");
			this.iaDeltasUseAcceptance.Name = "iaDeltasUseAcceptance";
			this.iaDeltasUseAcceptance.TabStop = true;
			this.toolTip1.SetToolTip(this.iaDeltasUseAcceptance, resources.GetString("iaDeltasUseAcceptance.ToolTip"));
			this.iaDeltasUseAcceptance.UseVisualStyleBackColor = true;
			// 
			// iaUseActivityReset
			// 
			resources.ApplyResources(this.iaUseActivityReset, "iaUseActivityReset");
			this.iaUseActivityReset.Name = "iaUseActivityReset";
			this.toolTip1.SetToolTip(this.iaUseActivityReset, resources.GetString("iaUseActivityReset.ToolTip"));
			this.iaUseActivityReset.UseVisualStyleBackColor = true;
			// 
			// iaResetPolicyGroupingPanel
			// 
			resources.ApplyResources(this.iaResetPolicyGroupingPanel, "iaResetPolicyGroupingPanel");
			this.iaResetPolicyGroupingPanel.Controls.Add(this.iaResetPolicy1);
			this.iaResetPolicyGroupingPanel.Controls.Add(this.activityTimeoutFlow);
			this.iaResetPolicyGroupingPanel.Name = "iaResetPolicyGroupingPanel";
			// 
			// iaResetPolicy1
			// 
			resources.ApplyResources(this.iaResetPolicy1, "iaResetPolicy1");
			this.iaResetPolicy1.Name = "iaResetPolicy1";
			this.iaResetPolicy1.TabStop = true;
			this.toolTip1.SetToolTip(this.iaResetPolicy1, resources.GetString("iaResetPolicy1.ToolTip"));
			this.iaResetPolicy1.UseVisualStyleBackColor = true;
			// 
			// activityTimeoutFlow
			// 
			resources.ApplyResources(this.activityTimeoutFlow, "activityTimeoutFlow");
			this.activityTimeoutFlow.Controls.Add(this.iaResetPolicy2);
			this.activityTimeoutFlow.Controls.Add(this.iaActivityTimeout);
			this.activityTimeoutFlow.Name = "activityTimeoutFlow";
			// 
			// iaResetPolicy2
			// 
			resources.ApplyResources(this.iaResetPolicy2, "iaResetPolicy2");
			this.iaResetPolicy2.Name = "iaResetPolicy2";
			this.iaResetPolicy2.TabStop = true;
			this.toolTip1.SetToolTip(this.iaResetPolicy2, resources.GetString("iaResetPolicy2.ToolTip"));
			this.iaResetPolicy2.UseVisualStyleBackColor = true;
			// 
			// iaActivityTimeout
			// 
			resources.ApplyResources(this.iaActivityTimeout, "iaActivityTimeout");
			this.iaActivityTimeout.DecimalPlaces = 2;
			this.iaActivityTimeout.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
			this.iaActivityTimeout.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
			this.iaActivityTimeout.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
			this.iaActivityTimeout.Name = "iaActivityTimeout";
			this.iaActivityTimeout.Value = new decimal(new int[] { 60000, 0, 0, 131072 });
			// 
			// iaTimeoutOnlyAfterConsumedOrPulled
			// 
			resources.ApplyResources(this.iaTimeoutOnlyAfterConsumedOrPulled, "iaTimeoutOnlyAfterConsumedOrPulled");
			this.iaTimeoutOnlyAfterConsumedOrPulled.Name = "iaTimeoutOnlyAfterConsumedOrPulled";
			this.toolTip1.SetToolTip(this.iaTimeoutOnlyAfterConsumedOrPulled, resources.GetString("iaTimeoutOnlyAfterConsumedOrPulled.ToolTip"));
			this.iaTimeoutOnlyAfterConsumedOrPulled.UseVisualStyleBackColor = true;
			// 
			// iaDimStalePrices
			// 
			resources.ApplyResources(this.iaDimStalePrices, "iaDimStalePrices");
			this.iaDimStalePrices.Name = "iaDimStalePrices";
			this.iaDimStalePrices.UseVisualStyleBackColor = true;
			// 
			// advancedLabel
			// 
			resources.ApplyResources(this.advancedLabel, "advancedLabel");
			this.advancedLabel.Name = "advancedLabel";
			// 
			// iaNoReadjustOnLiftLower
			// 
			resources.ApplyResources(this.iaNoReadjustOnLiftLower, "iaNoReadjustOnLiftLower");
			this.iaNoReadjustOnLiftLower.Name = "iaNoReadjustOnLiftLower";
			this.toolTip1.SetToolTip(this.iaNoReadjustOnLiftLower, resources.GetString("iaNoReadjustOnLiftLower.ToolTip"));
			this.iaNoReadjustOnLiftLower.UseVisualStyleBackColor = true;
			// 
			// iaDeltasRightFlow
			// 
			resources.ApplyResources(this.iaDeltasRightFlow, "iaDeltasRightFlow");
			this.iaDeltasRightFlow.Controls.Add(this.acceptedDeltaGroup);
			this.iaDeltasRightFlow.Controls.Add(this.iaDeltasChoicesLabel);
			this.iaDeltasRightFlow.Controls.Add(this.iaDeltasChooseFastFeedback);
			this.iaDeltasRightFlow.Controls.Add(this.iaDeltasChooseFastStrict);
			this.iaDeltasRightFlow.Controls.Add(this.iaDeltasChooseSlowFeedback);
			this.iaDeltasRightFlow.Controls.Add(this.iaDeltasChooseSlowStrict);
			this.iaDeltasRightFlow.Name = "iaDeltasRightFlow";
			// 
			// acceptedDeltaGroup
			// 
			resources.ApplyResources(this.acceptedDeltaGroup, "acceptedDeltaGroup");
			this.acceptedDeltaGroup.Controls.Add(this.acceptedDeltaFlow);
			this.acceptedDeltaGroup.Name = "acceptedDeltaGroup";
			this.acceptedDeltaGroup.TabStop = false;
			// 
			// acceptedDeltaFlow
			// 
			resources.ApplyResources(this.acceptedDeltaFlow, "acceptedDeltaFlow");
			this.acceptedDeltaFlow.Controls.Add(this.acceptedDeltasAccumulateLiftsLowers);
			this.acceptedDeltaFlow.Controls.Add(this.acceptedDeltasAccumulateInfoLabel);
			this.acceptedDeltaFlow.Name = "acceptedDeltaFlow";
			// 
			// acceptedDeltasAccumulateLiftsLowers
			// 
			resources.ApplyResources(this.acceptedDeltasAccumulateLiftsLowers, "acceptedDeltasAccumulateLiftsLowers");
			this.acceptedDeltasAccumulateLiftsLowers.Name = "acceptedDeltasAccumulateLiftsLowers";
			this.acceptedDeltasAccumulateLiftsLowers.UseVisualStyleBackColor = true;
			// 
			// acceptedDeltasAccumulateInfoLabel
			// 
			resources.ApplyResources(this.acceptedDeltasAccumulateInfoLabel, "acceptedDeltasAccumulateInfoLabel");
			this.acceptedDeltasAccumulateInfoLabel.BackColor = System.Drawing.SystemColors.Info;
			this.acceptedDeltasAccumulateInfoLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.acceptedDeltasAccumulateInfoLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.acceptedDeltasAccumulateInfoLabel.ForeColor = System.Drawing.SystemColors.InfoText;
			this.acceptedDeltasAccumulateInfoLabel.Name = "acceptedDeltasAccumulateInfoLabel";
			// 
			// iaDeltasChoicesLabel
			// 
			resources.ApplyResources(this.iaDeltasChoicesLabel, "iaDeltasChoicesLabel");
			this.iaDeltasChoicesLabel.Name = "iaDeltasChoicesLabel";
			// 
			// iaDeltasChooseFastFeedback
			// 
			resources.ApplyResources(this.iaDeltasChooseFastFeedback, "iaDeltasChooseFastFeedback");
			this.iaDeltasChooseFastFeedback.Name = "iaDeltasChooseFastFeedback";
			this.iaDeltasChooseFastFeedback.UseVisualStyleBackColor = true;
			// 
			// iaDeltasChooseFastStrict
			// 
			resources.ApplyResources(this.iaDeltasChooseFastStrict, "iaDeltasChooseFastStrict");
			this.iaDeltasChooseFastStrict.Name = "iaDeltasChooseFastStrict";
			this.iaDeltasChooseFastStrict.UseVisualStyleBackColor = true;
			// 
			// iaDeltasChooseSlowFeedback
			// 
			resources.ApplyResources(this.iaDeltasChooseSlowFeedback, "iaDeltasChooseSlowFeedback");
			this.iaDeltasChooseSlowFeedback.Name = "iaDeltasChooseSlowFeedback";
			this.iaDeltasChooseSlowFeedback.UseVisualStyleBackColor = true;
			// 
			// iaDeltasChooseSlowStrict
			// 
			resources.ApplyResources(this.iaDeltasChooseSlowStrict, "iaDeltasChooseSlowStrict");
			this.iaDeltasChooseSlowStrict.Name = "iaDeltasChooseSlowStrict";
			this.iaDeltasChooseSlowStrict.UseVisualStyleBackColor = true;
			// 
			// levelIITabPage
			// 
			this.levelIITabPage.Controls.Add(this.liiTable);
			resources.ApplyResources(this.levelIITabPage, "levelIITabPage");
			this.levelIITabPage.Name = "levelIITabPage";
			this.levelIITabPage.UseVisualStyleBackColor = true;
			// 
			// liiTable
			// 
			resources.ApplyResources(this.liiTable, "liiTable");
			this.liiTable.Controls.Add(this.liiTableLeftFlow, 0, 0);
			this.liiTable.Controls.Add(this.liiTableRightFlow, 1, 0);
			this.liiTable.Name = "liiTable";
			// 
			// liiTableLeftFlow
			// 
			resources.ApplyResources(this.liiTableLeftFlow, "liiTableLeftFlow");
			this.liiTableLeftFlow.Controls.Add(this.liiShowVolumeChanges);
			this.liiTableLeftFlow.Controls.Add(this.liiAccumulateVolumeChanges);
			this.liiTableLeftFlow.Controls.Add(this.liiCumResetPolicyGroupingPanel);
			this.liiTableLeftFlow.Name = "liiTableLeftFlow";
			// 
			// liiShowVolumeChanges
			// 
			resources.ApplyResources(this.liiShowVolumeChanges, "liiShowVolumeChanges");
			this.liiShowVolumeChanges.Name = "liiShowVolumeChanges";
			this.toolTip1.SetToolTip(this.liiShowVolumeChanges, resources.GetString("liiShowVolumeChanges.ToolTip"));
			this.liiShowVolumeChanges.UseVisualStyleBackColor = true;
			// 
			// liiAccumulateVolumeChanges
			// 
			resources.ApplyResources(this.liiAccumulateVolumeChanges, "liiAccumulateVolumeChanges");
			this.liiAccumulateVolumeChanges.Name = "liiAccumulateVolumeChanges";
			this.toolTip1.SetToolTip(this.liiAccumulateVolumeChanges, resources.GetString("liiAccumulateVolumeChanges.ToolTip"));
			this.liiAccumulateVolumeChanges.UseVisualStyleBackColor = true;
			// 
			// liiCumResetPolicyGroupingPanel
			// 
			resources.ApplyResources(this.liiCumResetPolicyGroupingPanel, "liiCumResetPolicyGroupingPanel");
			this.liiCumResetPolicyGroupingPanel.Controls.Add(this.liiCumResetBidOffer);
			this.liiCumResetPolicyGroupingPanel.Controls.Add(this.liiCumResetSweepsPulls);
			this.liiCumResetPolicyGroupingPanel.Name = "liiCumResetPolicyGroupingPanel";
			// 
			// liiCumResetBidOffer
			// 
			resources.ApplyResources(this.liiCumResetBidOffer, "liiCumResetBidOffer");
			this.liiCumResetBidOffer.Name = "liiCumResetBidOffer";
			this.liiCumResetBidOffer.TabStop = true;
			this.toolTip1.SetToolTip(this.liiCumResetBidOffer, resources.GetString("liiCumResetBidOffer.ToolTip"));
			this.liiCumResetBidOffer.UseVisualStyleBackColor = true;
			// 
			// liiCumResetSweepsPulls
			// 
			resources.ApplyResources(this.liiCumResetSweepsPulls, "liiCumResetSweepsPulls");
			this.liiCumResetSweepsPulls.Name = "liiCumResetSweepsPulls";
			this.liiCumResetSweepsPulls.TabStop = true;
			this.toolTip1.SetToolTip(this.liiCumResetSweepsPulls, resources.GetString("liiCumResetSweepsPulls.ToolTip"));
			this.liiCumResetSweepsPulls.UseVisualStyleBackColor = true;
			// 
			// liiTableRightFlow
			// 
			resources.ApplyResources(this.liiTableRightFlow, "liiTableRightFlow");
			this.liiTableRightFlow.Controls.Add(this.liiDisplayWidthsGroup);
			this.liiTableRightFlow.Name = "liiTableRightFlow";
			// 
			// liiDisplayWidthsGroup
			// 
			resources.ApplyResources(this.liiDisplayWidthsGroup, "liiDisplayWidthsGroup");
			this.liiDisplayWidthsGroup.Controls.Add(this.liiDisplayWidthsTable);
			this.liiDisplayWidthsGroup.Name = "liiDisplayWidthsGroup";
			this.liiDisplayWidthsGroup.TabStop = false;
			// 
			// liiDisplayWidthsTable
			// 
			resources.ApplyResources(this.liiDisplayWidthsTable, "liiDisplayWidthsTable");
			this.liiDisplayWidthsTable.Controls.Add(this.liiVolumeChangesWidth, 1, 1);
			this.liiDisplayWidthsTable.Controls.Add(this.liiVolumeWidthLabel, 0, 0);
			this.liiDisplayWidthsTable.Controls.Add(this.liiVolumeChangesWidthLabel, 0, 1);
			this.liiDisplayWidthsTable.Controls.Add(this.liiVolumeWidth, 1, 0);
			this.liiDisplayWidthsTable.Name = "liiDisplayWidthsTable";
			// 
			// liiVolumeChangesWidth
			// 
			resources.ApplyResources(this.liiVolumeChangesWidth, "liiVolumeChangesWidth");
			this.liiVolumeChangesWidth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.liiVolumeChangesWidth.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.liiVolumeChangesWidth.Name = "liiVolumeChangesWidth";
			this.toolTip1.SetToolTip(this.liiVolumeChangesWidth, resources.GetString("liiVolumeChangesWidth.ToolTip"));
			this.liiVolumeChangesWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// liiVolumeWidthLabel
			// 
			resources.ApplyResources(this.liiVolumeWidthLabel, "liiVolumeWidthLabel");
			this.liiVolumeWidthLabel.Name = "liiVolumeWidthLabel";
			// 
			// liiVolumeChangesWidthLabel
			// 
			resources.ApplyResources(this.liiVolumeChangesWidthLabel, "liiVolumeChangesWidthLabel");
			this.liiVolumeChangesWidthLabel.Name = "liiVolumeChangesWidthLabel";
			// 
			// liiVolumeWidth
			// 
			resources.ApplyResources(this.liiVolumeWidth, "liiVolumeWidth");
			this.liiVolumeWidth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.liiVolumeWidth.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
			this.liiVolumeWidth.Name = "liiVolumeWidth";
			this.toolTip1.SetToolTip(this.liiVolumeWidth, resources.GetString("liiVolumeWidth.ToolTip"));
			this.liiVolumeWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// acceptButton
			// 
			resources.ApplyResources(this.acceptButton, "acceptButton");
			this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.acceptButton.Name = "acceptButton";
			this.toolTip1.SetToolTip(this.acceptButton, resources.GetString("acceptButton.ToolTip"));
			this.acceptButton.UseVisualStyleBackColor = true;
			// 
			// revertTabButton
			// 
			resources.ApplyResources(this.revertTabButton, "revertTabButton");
			this.revertTabButton.Name = "revertTabButton";
			this.toolTip1.SetToolTip(this.revertTabButton, resources.GetString("revertTabButton.ToolTip"));
			this.revertTabButton.UseVisualStyleBackColor = true;
			// 
			// revertAllButton
			// 
			resources.ApplyResources(this.revertAllButton, "revertAllButton");
			this.revertAllButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.revertAllButton.Name = "revertAllButton";
			this.toolTip1.SetToolTip(this.revertAllButton, resources.GetString("revertAllButton.ToolTip"));
			this.revertAllButton.UseVisualStyleBackColor = true;
			// 
			// dockBottomTable
			// 
			resources.ApplyResources(this.dockBottomTable, "dockBottomTable");
			this.dockBottomTable.Controls.Add(this.revertTabButton, 0, 1);
			this.dockBottomTable.Controls.Add(this.dockBottomRightFlow, 1, 1);
			this.dockBottomTable.Name = "dockBottomTable";
			// 
			// dockBottomRightFlow
			// 
			resources.ApplyResources(this.dockBottomRightFlow, "dockBottomRightFlow");
			this.dockBottomRightFlow.Controls.Add(this.revertAllButton);
			this.dockBottomRightFlow.Controls.Add(this.acceptButton);
			this.dockBottomRightFlow.Name = "dockBottomRightFlow";
			// 
			// tabControlPanel
			// 
			resources.ApplyResources(this.tabControlPanel, "tabControlPanel");
			this.tabControlPanel.Controls.Add(this.tabControl);
			this.tabControlPanel.Name = "tabControlPanel";
			// 
			// AdAvSettingsForm
			// 
			this.AcceptButton = this.acceptButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.acceptButton;
			this.Controls.Add(this.tabControlPanel);
			this.Controls.Add(this.dockBottomTable);
			this.Name = "AdAvSettingsForm";
			this.tabControl.ResumeLayout(false);
			this.generalTabPage.ResumeLayout(false);
			this.generalTabPage.PerformLayout();
			this.generalTable.ResumeLayout(false);
			this.generalTable.PerformLayout();
			this.generalTableLeftFlow.ResumeLayout(false);
			this.generalTableLeftFlow.PerformLayout();
			this.eventLingerFlow.ResumeLayout(false);
			this.eventLingerFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eventLingerTime)).EndInit();
			this.refreshRateFlow.ResumeLayout(false);
			this.refreshRateFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.refreshRate)).EndInit();
			this.replaySettingsGroup.ResumeLayout(false);
			this.replaySettingsGroup.PerformLayout();
			this.replayFlow.ResumeLayout(false);
			this.replayFlow.PerformLayout();
			this.resetGroup.ResumeLayout(false);
			this.resetGroup.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.generalTableRightFlow.ResumeLayout(false);
			this.generalTableRightFlow.PerformLayout();
			this.avDisplayFlow.ResumeLayout(false);
			this.avDisplayFlow.PerformLayout();
			this.insideAuctionTabPage.ResumeLayout(false);
			this.insideAuctionTabPage.PerformLayout();
			this.iaTable.ResumeLayout(false);
			this.iaTable.PerformLayout();
			this.iaTableLeftFlow.ResumeLayout(false);
			this.iaTableLeftFlow.PerformLayout();
			this.iaDisplayModeGroup.ResumeLayout(false);
			this.iaDisplayModeGroup.PerformLayout();
			this.iaDisplayModeFlow.ResumeLayout(false);
			this.iaDisplayModeFlow.PerformLayout();
			this.iaTableRightFlow.ResumeLayout(false);
			this.iaTableRightFlow.PerformLayout();
			this.iaRangeGroupingPanel.ResumeLayout(false);
			this.iaRangeGroupingPanel.PerformLayout();
			this.iaFixedRangeFlow.ResumeLayout(false);
			this.iaFixedRangeFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.iaFixedRange)).EndInit();
			this.iaDisplayWidthsGroup.ResumeLayout(false);
			this.iaDisplayWidthsGroup.PerformLayout();
			this.iaDisplayWidthsTable.ResumeLayout(false);
			this.iaDisplayWidthsTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.iaCumVolumesWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.iaDeltasWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.iaInsideVolumesWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.iaLastTradesWidth)).EndInit();
			this.iaDeltasTab.ResumeLayout(false);
			this.iaDeltasTab.PerformLayout();
			this.iaDeltasTable.ResumeLayout(false);
			this.iaDeltasTable.PerformLayout();
			this.iaDeltasLeftFlow.ResumeLayout(false);
			this.iaDeltasLeftFlow.PerformLayout();
			this.iaConfiguredDeltasGroup.ResumeLayout(false);
			this.iaConfiguredDeltasGroup.PerformLayout();
			this.iaConfiguredDeltasFlow.ResumeLayout(false);
			this.iaConfiguredDeltasFlow.PerformLayout();
			this.iaDeltaAccumulationFlow.ResumeLayout(false);
			this.iaDeltaAccumulationFlow.PerformLayout();
			this.iaResetPolicyGroupingPanel.ResumeLayout(false);
			this.iaResetPolicyGroupingPanel.PerformLayout();
			this.activityTimeoutFlow.ResumeLayout(false);
			this.activityTimeoutFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.iaActivityTimeout)).EndInit();
			this.iaDeltasRightFlow.ResumeLayout(false);
			this.iaDeltasRightFlow.PerformLayout();
			this.acceptedDeltaGroup.ResumeLayout(false);
			this.acceptedDeltaGroup.PerformLayout();
			this.acceptedDeltaFlow.ResumeLayout(false);
			this.acceptedDeltaFlow.PerformLayout();
			this.levelIITabPage.ResumeLayout(false);
			this.levelIITabPage.PerformLayout();
			this.liiTable.ResumeLayout(false);
			this.liiTable.PerformLayout();
			this.liiTableLeftFlow.ResumeLayout(false);
			this.liiTableLeftFlow.PerformLayout();
			this.liiCumResetPolicyGroupingPanel.ResumeLayout(false);
			this.liiCumResetPolicyGroupingPanel.PerformLayout();
			this.liiTableRightFlow.ResumeLayout(false);
			this.liiTableRightFlow.PerformLayout();
			this.liiDisplayWidthsGroup.ResumeLayout(false);
			this.liiDisplayWidthsGroup.PerformLayout();
			this.liiDisplayWidthsTable.ResumeLayout(false);
			this.liiDisplayWidthsTable.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.liiVolumeChangesWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.liiVolumeWidth)).EndInit();
			this.dockBottomTable.ResumeLayout(false);
			this.dockBottomTable.PerformLayout();
			this.dockBottomRightFlow.ResumeLayout(false);
			this.dockBottomRightFlow.PerformLayout();
			this.tabControlPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage generalTabPage;
		private System.Windows.Forms.TabPage insideAuctionTabPage;
		private System.Windows.Forms.TabPage levelIITabPage;
		private System.Windows.Forms.Label eventLingerLabel;
		private System.Windows.Forms.NumericUpDown eventLingerTime;
		private System.Windows.Forms.NumericUpDown refreshRate;
		private System.Windows.Forms.Label refreshRateLabel;
		private System.Windows.Forms.CheckBox iaShowLastTradeVolume;
		private System.Windows.Forms.CheckBox iaAccumulateLastVolumeEvents;
		private System.Windows.Forms.RadioButton iaFixedRangeRadio;
		private System.Windows.Forms.RadioButton iaUnlimitedRange;
		private System.Windows.Forms.NumericUpDown iaFixedRange;
		private System.Windows.Forms.CheckBox liiShowVolumeChanges;
		private System.Windows.Forms.CheckBox liiAccumulateVolumeChanges;
		private System.Windows.Forms.Button revertTabButton;
		private System.Windows.Forms.Button acceptButton;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.CheckBox iaUnderlineDeltas;
		private System.Windows.Forms.GroupBox liiDisplayWidthsGroup;
		private System.Windows.Forms.Label liiVolumeChangesWidthLabel;
		private System.Windows.Forms.NumericUpDown liiVolumeChangesWidth;
		private System.Windows.Forms.Label liiVolumeWidthLabel;
		private System.Windows.Forms.NumericUpDown liiVolumeWidth;
		private System.Windows.Forms.GroupBox iaDisplayWidthsGroup;
		private System.Windows.Forms.Label iaCumVolumesWidthLabel;
		private System.Windows.Forms.NumericUpDown iaCumVolumesWidth;
		private System.Windows.Forms.Label iaDeltasWidthLabel;
		private System.Windows.Forms.NumericUpDown iaDeltasWidth;
		private System.Windows.Forms.Label iaLastTradesWidthLabel;
		private System.Windows.Forms.NumericUpDown iaLastTradesWidth;
		private System.Windows.Forms.Label iaInsideVolumesWidthLabel;
		private System.Windows.Forms.NumericUpDown iaInsideVolumesWidth;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.FlowLayoutPanel refreshRateFlow;
		private System.Windows.Forms.FlowLayoutPanel eventLingerFlow;
		private System.Windows.Forms.TableLayoutPanel generalTable;
		private System.Windows.Forms.FlowLayoutPanel generalTableLeftFlow;
		private System.Windows.Forms.FlowLayoutPanel generalTableRightFlow;
		private System.Windows.Forms.Button revertAllButton;
		private System.Windows.Forms.TableLayoutPanel dockBottomTable;
		private System.Windows.Forms.FlowLayoutPanel dockBottomRightFlow;
		private System.Windows.Forms.TableLayoutPanel iaTable;
		private System.Windows.Forms.FlowLayoutPanel iaTableLeftFlow;
		private System.Windows.Forms.FlowLayoutPanel iaTableRightFlow;
		private System.Windows.Forms.FlowLayoutPanel iaFixedRangeFlow;
		private System.Windows.Forms.TableLayoutPanel iaDisplayWidthsTable;
		private System.Windows.Forms.TableLayoutPanel liiTable;
		private System.Windows.Forms.FlowLayoutPanel liiTableLeftFlow;
		private System.Windows.Forms.FlowLayoutPanel liiTableRightFlow;
		private System.Windows.Forms.TableLayoutPanel liiDisplayWidthsTable;
		private System.Windows.Forms.CheckBox iaShowCumDeltaStrength;
		private System.Windows.Forms.Panel tabControlPanel;
		private System.Windows.Forms.FlowLayoutPanel iaRangeGroupingPanel;
		private System.Windows.Forms.FlowLayoutPanel liiCumResetPolicyGroupingPanel;
		private System.Windows.Forms.GroupBox replaySettingsGroup;
		private System.Windows.Forms.FlowLayoutPanel replayFlow;
		private System.Windows.Forms.CheckBox replayAutoAdjust;
		private System.Windows.Forms.TabPage iaDeltasTab;
		private System.Windows.Forms.TableLayoutPanel iaDeltasTable;
		private System.Windows.Forms.FlowLayoutPanel iaDeltasLeftFlow;
		private System.Windows.Forms.Label deltaAccumulationPolicyLabel;
		private System.Windows.Forms.FlowLayoutPanel iaDeltaAccumulationFlow;
		private System.Windows.Forms.RadioButton iaDeltasNoAcceptance;
		private System.Windows.Forms.RadioButton iaDeltasUseAcceptance;
		private System.Windows.Forms.CheckBox iaUseActivityReset;
		private System.Windows.Forms.FlowLayoutPanel iaResetPolicyGroupingPanel;
		private System.Windows.Forms.RadioButton iaResetPolicy1;
		private System.Windows.Forms.FlowLayoutPanel activityTimeoutFlow;
		private System.Windows.Forms.RadioButton iaResetPolicy2;
		private System.Windows.Forms.NumericUpDown iaActivityTimeout;
		private System.Windows.Forms.CheckBox iaDimStalePrices;
		private System.Windows.Forms.FlowLayoutPanel iaDeltasRightFlow;
		private System.Windows.Forms.Label iaDeltasChoicesLabel;
		private System.Windows.Forms.Button iaDeltasChooseFastFeedback;
		private System.Windows.Forms.Button iaDeltasChooseFastStrict;
		private System.Windows.Forms.Button iaDeltasChooseSlowFeedback;
		private System.Windows.Forms.Button iaDeltasChooseSlowStrict;
		private System.Windows.Forms.CheckBox iaTimeoutOnlyAfterConsumedOrPulled;
		private System.Windows.Forms.GroupBox resetGroup;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Button resetAllTime;
		private System.Windows.Forms.Label advancedLabel;
		private System.Windows.Forms.CheckBox iaNoReadjustOnLiftLower;
		private System.Windows.Forms.RadioButton liiCumResetSweepsPulls;
		private System.Windows.Forms.GroupBox iaConfiguredDeltasGroup;
		private System.Windows.Forms.FlowLayoutPanel iaConfiguredDeltasFlow;
		private System.Windows.Forms.GroupBox acceptedDeltaGroup;
		private System.Windows.Forms.FlowLayoutPanel acceptedDeltaFlow;
		private System.Windows.Forms.CheckBox acceptedDeltasAccumulateLiftsLowers;
		private System.Windows.Forms.Label acceptedDeltasAccumulateInfoLabel;
		private System.Windows.Forms.RadioButton liiCumResetBidOffer;
		private System.Windows.Forms.FlowLayoutPanel avDisplayFlow;
		private System.Windows.Forms.RadioButton showIaAndLii;
		private System.Windows.Forms.RadioButton showIaOnly;
		private System.Windows.Forms.RadioButton showLiiOnly;
		private System.Windows.Forms.GroupBox iaDisplayModeGroup;
		private System.Windows.Forms.FlowLayoutPanel iaDisplayModeFlow;
		private System.Windows.Forms.RadioButton iaDisplayModeWide;
		private System.Windows.Forms.RadioButton iaDisplayModeGrouped;
	}
}
