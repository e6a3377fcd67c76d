namespace Com.AuctionDashboard.UI.Forms
{
    partial class AdSaveViewForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed;
        /// otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(
                    typeof(AdSaveViewForm));
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.settingsErrorProvider = new System.Windows.Forms.ErrorProvider(
                this.components);
            this.settingsGroupBox = new System.Windows.Forms.GroupBox();
            this.checkBoxFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.displayFlow1 = new System.Windows.Forms.FlowLayoutPanel();
            this.barDisplay = new System.Windows.Forms.CheckBox();
            this.sessionProfileDisplay = new System.Windows.Forms.CheckBox();
            this.filterDisplay = new System.Windows.Forms.CheckBox();
            this.displayFlow2 = new System.Windows.Forms.FlowLayoutPanel();
            this.auctionVisualizerDisplay = new System.Windows.Forms.CheckBox();
            this.chartDisplay = new System.Windows.Forms.CheckBox();
            this.strategiesDisplay = new System.Windows.Forms.CheckBox();
            this.filterSettings = new System.Windows.Forms.CheckBox();
            this.auctionVisualizerSettings = new System.Windows.Forms.CheckBox();
            this.strategySettings = new System.Windows.Forms.CheckBox();
            this.barZoom = new System.Windows.Forms.CheckBox();
            this.avColumnSizes = new System.Windows.Forms.CheckBox();
            this.windowLocationAndSize = new System.Windows.Forms.CheckBox();
            this.viewName = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameErrorProvider = new System.Windows.Forms.ErrorProvider(
                this.components);
            this.nameTable = new System.Windows.Forms.TableLayoutPanel();
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.settingsErrorProvider)).BeginInit();
            this.settingsGroupBox.SuspendLayout();
            this.checkBoxFlow.SuspendLayout();
            this.displayFlow1.SuspendLayout();
            this.displayFlow2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nameErrorProvider)).BeginInit();
            this.nameTable.SuspendLayout();
            this.mainTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click +=
                new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click +=
                new System.EventHandler(this.cancelButton_Click);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // settingsErrorProvider
            // 
            this.settingsErrorProvider.ContainerControl = this;
            // 
            // settingsGroupBox
            // 
            resources.ApplyResources(this.settingsGroupBox, "settingsGroupBox");
            this.settingsGroupBox.Controls.Add(this.checkBoxFlow);
            this.settingsErrorProvider.SetIconAlignment(this.settingsGroupBox,
                ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject(
                    "settingsGroupBox.IconAlignment"))));
            this.settingsErrorProvider.SetIconPadding(this.settingsGroupBox,
                ((int)(resources.GetObject(
                    "settingsGroupBox.IconPadding"))));
            this.settingsGroupBox.Name = "settingsGroupBox";
            this.settingsGroupBox.TabStop = false;
            // 
            // checkBoxFlow
            // 
            resources.ApplyResources(this.checkBoxFlow, "checkBoxFlow");
            this.checkBoxFlow.Controls.Add(this.displayFlow1);
            this.checkBoxFlow.Controls.Add(this.displayFlow2);
            this.checkBoxFlow.Controls.Add(this.filterSettings);
            this.checkBoxFlow.Controls.Add(this.auctionVisualizerSettings);
            this.checkBoxFlow.Controls.Add(this.strategySettings);
            this.checkBoxFlow.Controls.Add(this.barZoom);
            this.checkBoxFlow.Controls.Add(this.avColumnSizes);
            this.checkBoxFlow.Controls.Add(this.windowLocationAndSize);
            this.checkBoxFlow.Name = "checkBoxFlow";
            // 
            // displayFlow1
            // 
            resources.ApplyResources(this.displayFlow1, "displayFlow1");
            this.displayFlow1.Controls.Add(this.barDisplay);
            this.displayFlow1.Controls.Add(this.sessionProfileDisplay);
            this.displayFlow1.Controls.Add(this.filterDisplay);
            this.displayFlow1.Name = "displayFlow1";
            // 
            // barDisplay
            // 
            resources.ApplyResources(this.barDisplay, "barDisplay");
            this.barDisplay.Checked = true;
            this.barDisplay.CheckState =
                System.Windows.Forms.CheckState.Checked;
            this.barDisplay.Name = "barDisplay";
            this.toolTip.SetToolTip(
                this.barDisplay, resources.GetString("barDisplay.ToolTip"));
            this.barDisplay.UseVisualStyleBackColor = true;
            // 
            // sessionProfileDisplay
            // 
            resources.ApplyResources(this.sessionProfileDisplay, "sessionProfileDisplay");
            this.sessionProfileDisplay.Checked = true;
            this.sessionProfileDisplay.CheckState =
                System.Windows.Forms.CheckState.Checked;
            this.sessionProfileDisplay.Name = "sessionProfileDisplay";
            this.toolTip.SetToolTip(this.sessionProfileDisplay,
                resources.GetString("sessionProfileDisplay.ToolTip"));
            this.sessionProfileDisplay.UseVisualStyleBackColor = true;
            // 
            // filterDisplay
            // 
            resources.ApplyResources(this.filterDisplay, "filterDisplay");
            this.filterDisplay.Checked = true;
            this.filterDisplay.CheckState =
                System.Windows.Forms.CheckState.Checked;
            this.filterDisplay.Name = "filterDisplay";
            this.toolTip.SetToolTip(
                this.filterDisplay,
                resources.GetString("filterDisplay.ToolTip"));
            this.filterDisplay.UseVisualStyleBackColor = true;
            // 
            // displayFlow2
            // 
            resources.ApplyResources(this.displayFlow2, "displayFlow2");
            this.displayFlow2.Controls.Add(this.auctionVisualizerDisplay);
            this.displayFlow2.Controls.Add(this.chartDisplay);
            this.displayFlow2.Controls.Add(this.strategiesDisplay);
            this.displayFlow2.Name = "displayFlow2";
            // 
            // auctionVisualizerDisplay
            // 
            resources.ApplyResources(this.auctionVisualizerDisplay, "auctionVisualizerDisplay");
            this.auctionVisualizerDisplay.Checked = true;
            this.auctionVisualizerDisplay.CheckState =
                System.Windows.Forms.CheckState.Checked;
            this.auctionVisualizerDisplay.Name = "auctionVisualizerDisplay";
            this.toolTip.SetToolTip(
                this.auctionVisualizerDisplay,
                resources.GetString("auctionVisualizerDisplay.ToolTip"));
            this.auctionVisualizerDisplay.UseVisualStyleBackColor = true;
            // 
            // chartDisplay
            // 
            resources.ApplyResources(this.chartDisplay, "chartDisplay");
            this.chartDisplay.Checked = true;
            this.chartDisplay.CheckState =
                System.Windows.Forms.CheckState.Checked;
            this.chartDisplay.Name = "chartDisplay";
            this.toolTip.SetToolTip(
                this.chartDisplay, resources.GetString("chartDisplay.ToolTip"));
            this.chartDisplay.UseVisualStyleBackColor = true;
            // 
            // strategiesDisplay
            // 
            resources.ApplyResources(this.strategiesDisplay, "strategiesDisplay");
            this.strategiesDisplay.Checked = true;
            this.strategiesDisplay.CheckState =
                System.Windows.Forms.CheckState.Checked;
            this.strategiesDisplay.Name = "strategiesDisplay";
            this.toolTip.SetToolTip(this.strategiesDisplay,
                resources.GetString("strategiesDisplay.ToolTip"));
            this.strategiesDisplay.UseVisualStyleBackColor = true;
            // 
            // filterSettings
            // 
            resources.ApplyResources(this.filterSettings, "filterSettings");
            this.filterSettings.Name = "filterSettings";
            this.toolTip.SetToolTip(this.filterSettings,
                resources.GetString("filterSettings.ToolTip"));
            this.filterSettings.UseVisualStyleBackColor = true;
            // 
            // auctionVisualizerSettings
            // 
            resources.ApplyResources(this.auctionVisualizerSettings, "auctionVisualizerSettings");
            this.auctionVisualizerSettings.Name = "auctionVisualizerSettings";
            this.toolTip.SetToolTip(
                this.auctionVisualizerSettings,
                resources.GetString("auctionVisualizerSettings.ToolTip"));
            this.auctionVisualizerSettings.UseVisualStyleBackColor = true;
            // 
            // strategySettings
            // 
            resources.ApplyResources(this.strategySettings, "strategySettings");
            this.strategySettings.Name = "strategySettings";
            this.toolTip.SetToolTip(this.strategySettings,
                resources.GetString("strategySettings.ToolTip"));
            this.strategySettings.UseVisualStyleBackColor = true;
            // 
            // barZoom
            // 
            resources.ApplyResources(this.barZoom, "barZoom");
            this.barZoom.Name = "barZoom";
            this.barZoom.UseVisualStyleBackColor = true;
            // 
            // avColumnSizes
            // 
            resources.ApplyResources(this.avColumnSizes, "avColumnSizes");
            this.avColumnSizes.Name = "avColumnSizes";
            this.toolTip.SetToolTip(this.avColumnSizes,
                resources.GetString("avColumnSizes.ToolTip"));
            this.avColumnSizes.UseVisualStyleBackColor = true;
            // 
            // windowLocationAndSize
            // 
            resources.ApplyResources(this.windowLocationAndSize, "windowLocationAndSize");
            this.windowLocationAndSize.Name = "windowLocationAndSize";
            this.toolTip.SetToolTip(this.windowLocationAndSize,
                resources.GetString("windowLocationAndSize.ToolTip"));
            this.windowLocationAndSize.UseVisualStyleBackColor = true;
            // 
            // viewName
            // 
            resources.ApplyResources(this.viewName, "viewName");
            this.viewName.Name = "viewName";
            // 
            // nameLabel
            // 
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            // 
            // nameErrorProvider
            // 
            this.nameErrorProvider.ContainerControl = this;
            // 
            // nameTable
            // 
            resources.ApplyResources(this.nameTable, "nameTable");
            this.nameTable.Controls.Add(this.nameLabel, 0, 0);
            this.nameTable.Controls.Add(this.viewName, 0, 1);
            this.nameErrorProvider.SetIconAlignment(this.nameTable,
                ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject(
                    "nameTable.IconAlignment"))));
            this.nameErrorProvider.SetIconPadding(this.nameTable,
                ((int)(resources.GetObject(
                    "nameTable.IconPadding"))));
            this.nameTable.Name = "nameTable";
            // 
            // mainTable
            // 
            resources.ApplyResources(this.mainTable, "mainTable");
            this.mainTable.Controls.Add(this.settingsGroupBox, 0, 0);
            this.mainTable.Controls.Add(this.nameTable, 0, 1);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 2);
            this.mainTable.Name = "mainTable";
            // 
            // buttonFlow
            // 
            resources.ApplyResources(this.buttonFlow, "buttonFlow");
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.saveButton);
            this.buttonFlow.Name = "buttonFlow";
            // 
            // AdSaveViewForm
            // 
            this.AcceptButton = this.saveButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainTable);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "AdSaveViewForm";
            this.FormClosed +=
                new System.Windows.Forms.FormClosedEventHandler(
                    this.AdSaveViewForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.settingsErrorProvider)).EndInit();
            this.settingsGroupBox.ResumeLayout(false);
            this.settingsGroupBox.PerformLayout();
            this.checkBoxFlow.ResumeLayout(false);
            this.checkBoxFlow.PerformLayout();
            this.displayFlow1.ResumeLayout(false);
            this.displayFlow1.PerformLayout();
            this.displayFlow2.ResumeLayout(false);
            this.displayFlow2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nameErrorProvider)).EndInit();
            this.nameTable.ResumeLayout(false);
            this.nameTable.PerformLayout();
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ErrorProvider settingsErrorProvider;
        private System.Windows.Forms.ErrorProvider nameErrorProvider;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox viewName;
        private System.Windows.Forms.GroupBox settingsGroupBox;
        private System.Windows.Forms.CheckBox strategySettings;
        private System.Windows.Forms.CheckBox barDisplay;
        private System.Windows.Forms.CheckBox windowLocationAndSize;
        private System.Windows.Forms.FlowLayoutPanel checkBoxFlow;
        private System.Windows.Forms.FlowLayoutPanel displayFlow1;
        private System.Windows.Forms.CheckBox avColumnSizes;
        private System.Windows.Forms.CheckBox auctionVisualizerSettings;
        private System.Windows.Forms.CheckBox filterSettings;
        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.TableLayoutPanel nameTable;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox sessionProfileDisplay;
        private System.Windows.Forms.CheckBox auctionVisualizerDisplay;
        private System.Windows.Forms.FlowLayoutPanel displayFlow2;
        private System.Windows.Forms.CheckBox chartDisplay;
        private System.Windows.Forms.CheckBox filterDisplay;
        private System.Windows.Forms.CheckBox strategiesDisplay;
        private System.Windows.Forms.CheckBox barZoom;
    }
}
