namespace Com.AuctionDashboard.UI.Forms {
    partial class AdFilterSettingsForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>

        private System.ComponentModel.IContainer components = null;
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(typeof(global::Com.AuctionDashboard.UI.Forms.AdFilterSettingsForm));
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.acceptButton = new System.Windows.Forms.Button();
            this.revertButton = new System.Windows.Forms.Button();
            this.liiFilterOn = new System.Windows.Forms.CheckBox();
            this.mainFilterOn = new System.Windows.Forms.CheckBox();
            this.mainFilterGroup = new System.Windows.Forms.GroupBox();
            this.mainFilterFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.mainFilterSizeFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.mainFilterSizeLabel = new System.Windows.Forms.Label();
            this.mainFilterSize = new System.Windows.Forms.NumericUpDown();
            this.performBlockReconstruction = new System.Windows.Forms.CheckBox();
            this.filterSessionProfiles = new System.Windows.Forms.CheckBox();
            this.filterInsideAuctinCumVolumes = new System.Windows.Forms.CheckBox();
            this.filterBackgroundComposites = new System.Windows.Forms.CheckBox();
            this.underLine = new System.Windows.Forms.CheckBox();
            this.liiFilterGroup = new System.Windows.Forms.GroupBox();
            this.liiFilterFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiOnOffFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiOnOffFollowsMain = new System.Windows.Forms.RadioButton();
            this.liiOnOffIndependent = new System.Windows.Forms.RadioButton();
            this.liiSizeInfoLabel = new System.Windows.Forms.Label();
            this.liiSizeFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiSizeLabel = new System.Windows.Forms.Label();
            this.liiFilterSize = new System.Windows.Forms.NumericUpDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.mainTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.mainFilterGroup.SuspendLayout();
            this.mainFilterFlow.SuspendLayout();
            this.mainFilterSizeFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainFilterSize)).BeginInit();
            this.liiFilterGroup.SuspendLayout();
            this.liiFilterFlow.SuspendLayout();
            this.liiOnOffFlow.SuspendLayout();
            this.liiSizeFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiFilterSize)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            resources.ApplyResources(this.mainTable, "mainTable");
            this.mainTable.Controls.Add(this.buttonFlow, 0, 1);
            this.mainTable.Controls.Add(this.mainFilterGroup, 0, 0);
            this.mainTable.Controls.Add(this.liiFilterGroup, 1, 0);
            this.mainTable.Name = "mainTable";
            // 
            // buttonFlow
            // 
            resources.ApplyResources(this.buttonFlow, "buttonFlow");
            this.mainTable.SetColumnSpan(this.buttonFlow, 2);
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.acceptButton);
            this.buttonFlow.Controls.Add(this.revertButton);
            this.buttonFlow.Controls.Add(this.liiFilterOn);
            this.buttonFlow.Controls.Add(this.mainFilterOn);
            this.buttonFlow.Name = "buttonFlow";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // acceptButton
            // 
            resources.ApplyResources(this.acceptButton, "acceptButton");
            this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.UseVisualStyleBackColor = true;
            // 
            // revertButton
            // 
            resources.ApplyResources(this.revertButton, "revertButton");
            this.revertButton.Name = "revertButton";
            this.revertButton.UseVisualStyleBackColor = true;
            // 
            // liiFilterOn
            // 
            resources.ApplyResources(this.liiFilterOn, "liiFilterOn");
            this.liiFilterOn.Name = "liiFilterOn";
            this.liiFilterOn.UseVisualStyleBackColor = true;
            // 
            // mainFilterOn
            // 
            resources.ApplyResources(this.mainFilterOn, "mainFilterOn");
            this.mainFilterOn.Name = "mainFilterOn";
            this.mainFilterOn.UseVisualStyleBackColor = true;
            // 
            // mainFilterGroup
            // 
            resources.ApplyResources(this.mainFilterGroup, "mainFilterGroup");
            this.mainFilterGroup.Controls.Add(this.mainFilterFlow);
            this.mainFilterGroup.Name = "mainFilterGroup";
            this.mainFilterGroup.TabStop = false;
            // 
            // mainFilterFlow
            // 
            resources.ApplyResources(this.mainFilterFlow, "mainFilterFlow");
            this.mainFilterFlow.Controls.Add(this.mainFilterSizeFlow);
            this.mainFilterFlow.Controls.Add(this.performBlockReconstruction);
            this.mainFilterFlow.Controls.Add(this.filterSessionProfiles);
            this.mainFilterFlow.Controls.Add(this.filterInsideAuctinCumVolumes);
            this.mainFilterFlow.Controls.Add(this.filterBackgroundComposites);
            this.mainFilterFlow.Controls.Add(this.underLine);
            this.mainFilterFlow.Name = "mainFilterFlow";
            // 
            // mainFilterSizeFlow
            // 
            resources.ApplyResources(this.mainFilterSizeFlow, "mainFilterSizeFlow");
            this.mainFilterSizeFlow.Controls.Add(this.mainFilterSizeLabel);
            this.mainFilterSizeFlow.Controls.Add(this.mainFilterSize);
            this.mainFilterSizeFlow.Name = "mainFilterSizeFlow";
            // 
            // mainFilterSizeLabel
            // 
            resources.ApplyResources(this.mainFilterSizeLabel, "mainFilterSizeLabel");
            this.mainFilterSizeLabel.Name = "mainFilterSizeLabel";
            // 
            // mainFilterSize
            // 
            resources.ApplyResources(this.mainFilterSize, "mainFilterSize");
            this.mainFilterSize.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            0});
            this.mainFilterSize.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.mainFilterSize.Name = "mainFilterSize";
            this.toolTip1.SetToolTip(this.mainFilterSize, resources.GetString("mainFilterSize.ToolTip"));
            this.mainFilterSize.Value = new decimal(new int[] {
            99999999,
            0,
            0,
            0});
            // 
            // performBlockReconstruction
            // 
            resources.ApplyResources(this.performBlockReconstruction, "performBlockReconstruction");
            this.performBlockReconstruction.Name = "performBlockReconstruction";
            this.toolTip1.SetToolTip(this.performBlockReconstruction, resources.GetString("performBlockReconstruction.ToolTip"));
            this.performBlockReconstruction.UseVisualStyleBackColor = true;
            // 
            // filterSessionProfiles
            // 
            resources.ApplyResources(this.filterSessionProfiles, "filterSessionProfiles");
            this.filterSessionProfiles.Name = "filterSessionProfiles";
            this.toolTip1.SetToolTip(this.filterSessionProfiles, resources.GetString("filterSessionProfiles.ToolTip"));
            this.filterSessionProfiles.UseVisualStyleBackColor = true;
            // 
            // filterInsideAuctinCumVolumes
            // 
            resources.ApplyResources(this.filterInsideAuctinCumVolumes, "filterInsideAuctinCumVolumes");
            this.filterInsideAuctinCumVolumes.Name = "filterInsideAuctinCumVolumes";
            this.toolTip1.SetToolTip(this.filterInsideAuctinCumVolumes, resources.GetString("filterInsideAuctinCumVolumes.ToolTip"));
            this.filterInsideAuctinCumVolumes.UseVisualStyleBackColor = true;
            // 
            // filterBackgroundComposites
            // 
            resources.ApplyResources(this.filterBackgroundComposites, "filterBackgroundComposites");
            this.filterBackgroundComposites.Name = "filterBackgroundComposites";
            this.toolTip1.SetToolTip(this.filterBackgroundComposites, resources.GetString("filterBackgroundComposites.ToolTip"));
            this.filterBackgroundComposites.UseVisualStyleBackColor = true;
            // 
            // underLine
            // 
            resources.ApplyResources(this.underLine, "underLine");
            this.underLine.Name = "underLine";
            this.toolTip1.SetToolTip(this.underLine, resources.GetString("underLine.ToolTip"));
            this.underLine.UseVisualStyleBackColor = true;
            // 
            // liiFilterGroup
            // 
            resources.ApplyResources(this.liiFilterGroup, "liiFilterGroup");
            this.liiFilterGroup.Controls.Add(this.liiFilterFlow);
            this.liiFilterGroup.Name = "liiFilterGroup";
            this.liiFilterGroup.TabStop = false;
            // 
            // liiFilterFlow
            // 
            resources.ApplyResources(this.liiFilterFlow, "liiFilterFlow");
            this.liiFilterFlow.Controls.Add(this.liiOnOffFlow);
            this.liiFilterFlow.Controls.Add(this.liiSizeInfoLabel);
            this.liiFilterFlow.Controls.Add(this.liiSizeFlow);
            this.liiFilterFlow.Name = "liiFilterFlow";
            // 
            // liiOnOffFlow
            // 
            resources.ApplyResources(this.liiOnOffFlow, "liiOnOffFlow");
            this.liiOnOffFlow.Controls.Add(this.liiOnOffFollowsMain);
            this.liiOnOffFlow.Controls.Add(this.liiOnOffIndependent);
            this.liiOnOffFlow.Name = "liiOnOffFlow";
            // 
            // liiOnOffFollowsMain
            // 
            resources.ApplyResources(this.liiOnOffFollowsMain, "liiOnOffFollowsMain");
            this.liiOnOffFollowsMain.Name = "liiOnOffFollowsMain";
            this.liiOnOffFollowsMain.TabStop = true;
            this.toolTip1.SetToolTip(this.liiOnOffFollowsMain, resources.GetString("liiOnOffFollowsMain.ToolTip"));
            this.liiOnOffFollowsMain.UseVisualStyleBackColor = true;
            // 
            // liiOnOffIndependent
            // 
            resources.ApplyResources(this.liiOnOffIndependent, "liiOnOffIndependent");
            this.liiOnOffIndependent.Name = "liiOnOffIndependent";
            this.liiOnOffIndependent.TabStop = true;
            this.toolTip1.SetToolTip(this.liiOnOffIndependent, resources.GetString("liiOnOffIndependent.ToolTip"));
            this.liiOnOffIndependent.UseVisualStyleBackColor = true;
            // 
            // liiSizeInfoLabel
            // 
            resources.ApplyResources(this.liiSizeInfoLabel, "liiSizeInfoLabel");
            this.liiSizeInfoLabel.BackColor = System.Drawing.SystemColors.Info;
            this.liiSizeInfoLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.liiSizeInfoLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.liiSizeInfoLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.liiSizeInfoLabel.Name = "liiSizeInfoLabel";
            // 
            // liiSizeFlow
            // 
            resources.ApplyResources(this.liiSizeFlow, "liiSizeFlow");
            this.liiSizeFlow.Controls.Add(this.liiSizeLabel);
            this.liiSizeFlow.Controls.Add(this.liiFilterSize);
            this.liiSizeFlow.Name = "liiSizeFlow";
            // 
            // liiSizeLabel
            // 
            resources.ApplyResources(this.liiSizeLabel, "liiSizeLabel");
            this.liiSizeLabel.Name = "liiSizeLabel";
            // 
            // liiFilterSize
            // 
            resources.ApplyResources(this.liiFilterSize, "liiFilterSize");
            this.liiFilterSize.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            0});
            this.liiFilterSize.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.liiFilterSize.Name = "liiFilterSize";
            this.liiFilterSize.Value = new decimal(new int[] {
            99999999,
            0,
            0,
            0});
            // 
            // AdFilterSettingsForm
            // 
            this.AcceptButton = this.acceptButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainTable);
            this.Name = "AdFilterSettingsForm";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.mainFilterGroup.ResumeLayout(false);
            this.mainFilterGroup.PerformLayout();
            this.mainFilterFlow.ResumeLayout(false);
            this.mainFilterFlow.PerformLayout();
            this.mainFilterSizeFlow.ResumeLayout(false);
            this.mainFilterSizeFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainFilterSize)).EndInit();
            this.liiFilterGroup.ResumeLayout(false);
            this.liiFilterGroup.PerformLayout();
            this.liiFilterFlow.ResumeLayout(false);
            this.liiFilterFlow.PerformLayout();
            this.liiOnOffFlow.ResumeLayout(false);
            this.liiOnOffFlow.PerformLayout();
            this.liiSizeFlow.ResumeLayout(false);
            this.liiSizeFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiFilterSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.GroupBox mainFilterGroup;
        private System.Windows.Forms.FlowLayoutPanel mainFilterFlow;
        private System.Windows.Forms.FlowLayoutPanel mainFilterSizeFlow;
        private System.Windows.Forms.Label mainFilterSizeLabel;
        private System.Windows.Forms.NumericUpDown mainFilterSize;
        private System.Windows.Forms.GroupBox liiFilterGroup;
        private System.Windows.Forms.FlowLayoutPanel liiFilterFlow;
        private System.Windows.Forms.CheckBox performBlockReconstruction;
        private System.Windows.Forms.CheckBox filterSessionProfiles;
        private System.Windows.Forms.CheckBox filterInsideAuctinCumVolumes;
        private System.Windows.Forms.CheckBox underLine;
        private System.Windows.Forms.FlowLayoutPanel liiOnOffFlow;
        private System.Windows.Forms.RadioButton liiOnOffFollowsMain;
        private System.Windows.Forms.RadioButton liiOnOffIndependent;
        private System.Windows.Forms.FlowLayoutPanel liiSizeFlow;
        private System.Windows.Forms.NumericUpDown liiFilterSize;
        private System.Windows.Forms.Button acceptButton;
        private System.Windows.Forms.Button revertButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox mainFilterOn;
        private System.Windows.Forms.CheckBox liiFilterOn;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.CheckBox filterBackgroundComposites;
        private System.Windows.Forms.Label liiSizeInfoLabel;
        private System.Windows.Forms.Label liiSizeLabel;
    }
}
