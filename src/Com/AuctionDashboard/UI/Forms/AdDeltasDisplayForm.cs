/*
 * Lets the user choose how three kinds of delta are shown: at-price, per-bar and cumulative. Each
 * choice is stored as an integer code in the indicator's delta settings, with 0 for the Volume
 * option, 1 for Percent and 2 for Multiple. A group writes its code into the settings the moment
 * one of its buttons becomes checked, then refreshes the chart. The constructor saves each group's
 * opening code in the Tag of its Volume button. revert() restores those codes and re-checks the
 * matching buttons, and both Revert and Cancel use it.
 */
#region Using declarations

using System;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;

#endregion

namespace Com.AuctionDashboard.UI.Forms
{
    internal class AdDeltasDisplayForm : Form
    {
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel buttonFlow;
        private Button cancelButton;
        private Button okButton;
        private FlowLayoutPanel deltaTextFlow1;
        private GroupBox atPriceDeltaDisplayGroup;
        private FlowLayoutPanel atPriceDeltaDisplayFlow;
        private GroupBox barDeltaDisplayGroup;
        private FlowLayoutPanel barDeltaDisplayFlow;
        private GroupBox cumDeltaDisplayGroup;
        private FlowLayoutPanel cumDeltaDisplayFlow;
        private Button revertButton;
        private RadioButton atPriceDeltaDisplayVolume;
        private RadioButton atPriceDeltaDisplayMultiple;
        private RadioButton atPriceDeltaDisplayPercent;
        private RadioButton barDeltaDisplayVolume;
        private RadioButton barDeltaDisplayMultiple;
        private RadioButton barDeltaDisplayPercent;
        private RadioButton cumDeltaDisplayVolume;
        private RadioButton cumDeltaDisplayMultiple;
        private RadioButton cumDeltaDisplayPercent;
        private System.Windows.Forms.TableLayoutPanel deltaTextTable;
        private System.Windows.Forms.Label deltaTextLabel;

        private AdSettings.StrategiesSettings StrategiesSettings
        {
            get { return Ad.AdProps.Strategies; }
        }

        /// <summary>
        /// Read through Ad on each access, so every write changes the indicator's current delta
        /// settings.
        /// </summary>
        private AdSettings.DeltasSettings DeltasSettings
        {
            get { return Ad.AdProps.Deltas; }
        }

        internal AdDeltasDisplayForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;

            InitializeComponent();
            this.Icon = Com.AuctionDashboard.Resources.AdResources.Icon_AdSettings;

            // The opening code goes into Tag before any button is checked, so the CheckedChanged
            // events raised by the next lines cannot alter the saved value. A code outside 0 to 2
            // leaves all three buttons unchecked.
            atPriceDeltaDisplayVolume.Tag = DeltasSettings.AtPriceDeltasDisplay;
            atPriceDeltaDisplayVolume.Checked = (DeltasSettings.AtPriceDeltasDisplay == 0);
            atPriceDeltaDisplayPercent.Checked = (DeltasSettings.AtPriceDeltasDisplay == 1);
            atPriceDeltaDisplayMultiple.Checked = (DeltasSettings.AtPriceDeltasDisplay == 2);

            barDeltaDisplayVolume.Tag = DeltasSettings.BarDeltasDisplay;
            barDeltaDisplayVolume.Checked = (DeltasSettings.BarDeltasDisplay == 0);
            barDeltaDisplayPercent.Checked = (DeltasSettings.BarDeltasDisplay == 1);
            barDeltaDisplayMultiple.Checked = (DeltasSettings.BarDeltasDisplay == 2);

            cumDeltaDisplayVolume.Tag = DeltasSettings.CumDeltasDisplay;
            cumDeltaDisplayVolume.Checked = (DeltasSettings.CumDeltasDisplay == 0);
            cumDeltaDisplayPercent.Checked = (DeltasSettings.CumDeltasDisplay == 1);
            cumDeltaDisplayMultiple.Checked = (DeltasSettings.CumDeltasDisplay == 2);
        }

        /// <summary>
        /// Writes each saved code back first and then re-checks the buttons. Checking a button that
        /// differs from the current one raises its handler, which sets the same code and refreshes
        /// the chart. Example: the group opened at 1 and the user picked 2; revert sets 1 and
        /// checks Percent, and Multiple loses its check as a sibling.
        /// </summary>
        private void revert()
        {
            DeltasSettings.AtPriceDeltasDisplay = (int)atPriceDeltaDisplayVolume.Tag;
            atPriceDeltaDisplayVolume.Checked = (DeltasSettings.AtPriceDeltasDisplay == 0);
            atPriceDeltaDisplayPercent.Checked = (DeltasSettings.AtPriceDeltasDisplay == 1);
            atPriceDeltaDisplayMultiple.Checked = (DeltasSettings.AtPriceDeltasDisplay == 2);

            DeltasSettings.BarDeltasDisplay = (int)barDeltaDisplayVolume.Tag;
            barDeltaDisplayVolume.Checked = (DeltasSettings.BarDeltasDisplay == 0);
            barDeltaDisplayPercent.Checked = (DeltasSettings.BarDeltasDisplay == 1);
            barDeltaDisplayMultiple.Checked = (DeltasSettings.BarDeltasDisplay == 2);

            DeltasSettings.CumDeltasDisplay = (int)cumDeltaDisplayVolume.Tag;
            cumDeltaDisplayVolume.Checked = (DeltasSettings.CumDeltasDisplay == 0);
            cumDeltaDisplayPercent.Checked = (DeltasSettings.CumDeltasDisplay == 1);
            cumDeltaDisplayMultiple.Checked = (DeltasSettings.CumDeltasDisplay == 2);
        }

        /// <summary>
        /// Restores the opening codes and redraws the chart while leaving the form open for further
        /// choices.
        /// </summary>
        private void revertButton_Click(object sender, EventArgs e)
        {
            revert();
            Ad.AdChart.RefreshNowAsync();
        }

        /// <summary>
        /// A selection that changes back is redrawn through the handlers that revert() triggers.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            revert();
            Close();
        }

        /// <summary>
        /// Each choice was written to the settings as it was made, so OK only closes.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the form however it was closed.
        /// </summary>
        private void AdDeltasDisplayForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Dispose();
        }

        private void atPriceDeltaDisplay_CheckedChanged(object sender, EventArgs e)
        {
            // A switch raises CheckedChanged twice, once for the button losing its check and once
            // for the one gaining it. Returning on the first event means only the new selection is
            // written.
            if (!((RadioButton)sender).Checked) return;

            // Maps the sender to its code, and any sender other than Volume or Percent yields 2.
            // Example: clicking Percent stores 1. The bar and cumulative handlers below use the
            // same mapping.
            DeltasSettings.AtPriceDeltasDisplay = (sender == atPriceDeltaDisplayVolume) ? 0 : (sender == atPriceDeltaDisplayPercent) ? 1 : 2;

            Ad.AdChart.RefreshNowAsync();
        }

        private void barDeltaDisplay_CheckedChanged(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;

            DeltasSettings.BarDeltasDisplay = (sender == barDeltaDisplayVolume) ? 0 : (sender == barDeltaDisplayPercent) ? 1 : 2;

            Ad.AdChart.RefreshNowAsync();
        }

        private void cumDeltaDisplay_CheckedChanged(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;

            DeltasSettings.CumDeltasDisplay = (sender == cumDeltaDisplayVolume) ? 0 : (sender == cumDeltaDisplayPercent) ? 1 : 2;

            Ad.AdChart.RefreshNowAsync();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = global::Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdDeltasDisplayForm));
			this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.revertButton = new System.Windows.Forms.Button();
			this.deltaTextTable = new System.Windows.Forms.TableLayoutPanel();
			this.deltaTextLabel = new System.Windows.Forms.Label();
			this.deltaTextFlow1 = new System.Windows.Forms.FlowLayoutPanel();
			this.atPriceDeltaDisplayGroup = new System.Windows.Forms.GroupBox();
			this.atPriceDeltaDisplayFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.atPriceDeltaDisplayVolume = new System.Windows.Forms.RadioButton();
			this.atPriceDeltaDisplayMultiple = new System.Windows.Forms.RadioButton();
			this.atPriceDeltaDisplayPercent = new System.Windows.Forms.RadioButton();
			this.barDeltaDisplayGroup = new System.Windows.Forms.GroupBox();
			this.barDeltaDisplayFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.barDeltaDisplayVolume = new System.Windows.Forms.RadioButton();
			this.barDeltaDisplayMultiple = new System.Windows.Forms.RadioButton();
			this.barDeltaDisplayPercent = new System.Windows.Forms.RadioButton();
			this.cumDeltaDisplayGroup = new System.Windows.Forms.GroupBox();
			this.cumDeltaDisplayFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.cumDeltaDisplayVolume = new System.Windows.Forms.RadioButton();
			this.cumDeltaDisplayMultiple = new System.Windows.Forms.RadioButton();
			this.cumDeltaDisplayPercent = new System.Windows.Forms.RadioButton();
			this.buttonFlow.SuspendLayout();
			this.deltaTextTable.SuspendLayout();
			this.deltaTextFlow1.SuspendLayout();
			this.atPriceDeltaDisplayGroup.SuspendLayout();
			this.atPriceDeltaDisplayFlow.SuspendLayout();
			this.barDeltaDisplayGroup.SuspendLayout();
			this.barDeltaDisplayFlow.SuspendLayout();
			this.cumDeltaDisplayGroup.SuspendLayout();
			this.cumDeltaDisplayFlow.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonFlow
			// 
			resources.ApplyResources(this.buttonFlow, "buttonFlow");
			this.buttonFlow.Controls.Add(this.cancelButton);
			this.buttonFlow.Controls.Add(this.okButton);
			this.buttonFlow.Controls.Add(this.revertButton);
			this.buttonFlow.Name = "buttonFlow";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// revertButton
			// 
			resources.ApplyResources(this.revertButton, "revertButton");
			this.revertButton.Name = "revertButton";
			this.revertButton.UseVisualStyleBackColor = true;
			this.revertButton.Click += new System.EventHandler(this.revertButton_Click);
			// 
			// deltaTextTable
			// 
			resources.ApplyResources(this.deltaTextTable, "deltaTextTable");
			this.deltaTextTable.Controls.Add(this.deltaTextLabel, 0, 0);
			this.deltaTextTable.Controls.Add(this.deltaTextFlow1, 0, 1);
			this.deltaTextTable.Controls.Add(this.cumDeltaDisplayGroup, 0, 2);
			this.deltaTextTable.Name = "deltaTextTable";
			// 
			// deltaTextLabel
			// 
			resources.ApplyResources(this.deltaTextLabel, "deltaTextLabel");
			this.deltaTextLabel.BackColor = System.Drawing.SystemColors.Info;
			this.deltaTextLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.deltaTextLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.deltaTextLabel.ForeColor = System.Drawing.SystemColors.InfoText;
			this.deltaTextLabel.Name = "deltaTextLabel";
			// 
			// deltaTextFlow1
			// 
			resources.ApplyResources(this.deltaTextFlow1, "deltaTextFlow1");
			this.deltaTextFlow1.Controls.Add(this.atPriceDeltaDisplayGroup);
			this.deltaTextFlow1.Controls.Add(this.barDeltaDisplayGroup);
			this.deltaTextFlow1.Name = "deltaTextFlow1";
			// 
			// atPriceDeltaDisplayGroup
			// 
			resources.ApplyResources(this.atPriceDeltaDisplayGroup, "atPriceDeltaDisplayGroup");
			this.atPriceDeltaDisplayGroup.Controls.Add(this.atPriceDeltaDisplayFlow);
			this.atPriceDeltaDisplayGroup.Name = "atPriceDeltaDisplayGroup";
			this.atPriceDeltaDisplayGroup.TabStop = false;
			// 
			// atPriceDeltaDisplayFlow
			// 
			resources.ApplyResources(this.atPriceDeltaDisplayFlow, "atPriceDeltaDisplayFlow");
			this.atPriceDeltaDisplayFlow.Controls.Add(this.atPriceDeltaDisplayVolume);
			this.atPriceDeltaDisplayFlow.Controls.Add(this.atPriceDeltaDisplayMultiple);
			this.atPriceDeltaDisplayFlow.Controls.Add(this.atPriceDeltaDisplayPercent);
			this.atPriceDeltaDisplayFlow.Name = "atPriceDeltaDisplayFlow";
			// 
			// atPriceDeltaDisplayVolume
			// 
			resources.ApplyResources(this.atPriceDeltaDisplayVolume, "atPriceDeltaDisplayVolume");
			this.atPriceDeltaDisplayVolume.Name = "atPriceDeltaDisplayVolume";
			this.atPriceDeltaDisplayVolume.TabStop = true;
			this.atPriceDeltaDisplayVolume.UseVisualStyleBackColor = true;
			this.atPriceDeltaDisplayVolume.CheckedChanged += new System.EventHandler(this.atPriceDeltaDisplay_CheckedChanged);
			// 
			// atPriceDeltaDisplayMultiple
			// 
			resources.ApplyResources(this.atPriceDeltaDisplayMultiple, "atPriceDeltaDisplayMultiple");
			this.atPriceDeltaDisplayMultiple.Name = "atPriceDeltaDisplayMultiple";
			this.atPriceDeltaDisplayMultiple.TabStop = true;
			this.atPriceDeltaDisplayMultiple.UseVisualStyleBackColor = true;
			this.atPriceDeltaDisplayMultiple.CheckedChanged += new System.EventHandler(this.atPriceDeltaDisplay_CheckedChanged);
			// 
			// atPriceDeltaDisplayPercent
			// 
			resources.ApplyResources(this.atPriceDeltaDisplayPercent, "atPriceDeltaDisplayPercent");
			this.atPriceDeltaDisplayPercent.Name = "atPriceDeltaDisplayPercent";
			this.atPriceDeltaDisplayPercent.TabStop = true;
			this.atPriceDeltaDisplayPercent.UseVisualStyleBackColor = true;
			this.atPriceDeltaDisplayPercent.CheckedChanged += new System.EventHandler(this.atPriceDeltaDisplay_CheckedChanged);
			// 
			// barDeltaDisplayGroup
			// 
			resources.ApplyResources(this.barDeltaDisplayGroup, "barDeltaDisplayGroup");
			this.barDeltaDisplayGroup.Controls.Add(this.barDeltaDisplayFlow);
			this.deltaTextFlow1.SetFlowBreak(this.barDeltaDisplayGroup, true);
			this.barDeltaDisplayGroup.Name = "barDeltaDisplayGroup";
			this.barDeltaDisplayGroup.TabStop = false;
			// 
			// barDeltaDisplayFlow
			// 
			resources.ApplyResources(this.barDeltaDisplayFlow, "barDeltaDisplayFlow");
			this.barDeltaDisplayFlow.Controls.Add(this.barDeltaDisplayVolume);
			this.barDeltaDisplayFlow.Controls.Add(this.barDeltaDisplayMultiple);
			this.barDeltaDisplayFlow.Controls.Add(this.barDeltaDisplayPercent);
			this.barDeltaDisplayFlow.Name = "barDeltaDisplayFlow";
			// 
			// barDeltaDisplayVolume
			// 
			resources.ApplyResources(this.barDeltaDisplayVolume, "barDeltaDisplayVolume");
			this.barDeltaDisplayVolume.Name = "barDeltaDisplayVolume";
			this.barDeltaDisplayVolume.TabStop = true;
			this.barDeltaDisplayVolume.UseVisualStyleBackColor = true;
			this.barDeltaDisplayVolume.CheckedChanged += new System.EventHandler(this.barDeltaDisplay_CheckedChanged);
			// 
			// barDeltaDisplayMultiple
			// 
			resources.ApplyResources(this.barDeltaDisplayMultiple, "barDeltaDisplayMultiple");
			this.barDeltaDisplayMultiple.Name = "barDeltaDisplayMultiple";
			this.barDeltaDisplayMultiple.TabStop = true;
			this.barDeltaDisplayMultiple.UseVisualStyleBackColor = true;
			this.barDeltaDisplayMultiple.CheckedChanged += new System.EventHandler(this.barDeltaDisplay_CheckedChanged);
			// 
			// barDeltaDisplayPercent
			// 
			resources.ApplyResources(this.barDeltaDisplayPercent, "barDeltaDisplayPercent");
			this.barDeltaDisplayPercent.Name = "barDeltaDisplayPercent";
			this.barDeltaDisplayPercent.TabStop = true;
			this.barDeltaDisplayPercent.UseVisualStyleBackColor = true;
			this.barDeltaDisplayPercent.CheckedChanged += new System.EventHandler(this.barDeltaDisplay_CheckedChanged);
			// 
			// cumDeltaDisplayGroup
			// 
			resources.ApplyResources(this.cumDeltaDisplayGroup, "cumDeltaDisplayGroup");
			this.cumDeltaDisplayGroup.Controls.Add(this.cumDeltaDisplayFlow);
			this.cumDeltaDisplayGroup.Name = "cumDeltaDisplayGroup";
			this.cumDeltaDisplayGroup.TabStop = false;
			// 
			// cumDeltaDisplayFlow
			// 
			resources.ApplyResources(this.cumDeltaDisplayFlow, "cumDeltaDisplayFlow");
			this.cumDeltaDisplayFlow.Controls.Add(this.cumDeltaDisplayVolume);
			this.cumDeltaDisplayFlow.Controls.Add(this.cumDeltaDisplayMultiple);
			this.cumDeltaDisplayFlow.Controls.Add(this.cumDeltaDisplayPercent);
			this.cumDeltaDisplayFlow.Name = "cumDeltaDisplayFlow";
			// 
			// cumDeltaDisplayVolume
			// 
			resources.ApplyResources(this.cumDeltaDisplayVolume, "cumDeltaDisplayVolume");
			this.cumDeltaDisplayVolume.Name = "cumDeltaDisplayVolume";
			this.cumDeltaDisplayVolume.TabStop = true;
			this.cumDeltaDisplayVolume.UseVisualStyleBackColor = true;
			this.cumDeltaDisplayVolume.CheckedChanged += new System.EventHandler(this.cumDeltaDisplay_CheckedChanged);
			// 
			// cumDeltaDisplayMultiple
			// 
			resources.ApplyResources(this.cumDeltaDisplayMultiple, "cumDeltaDisplayMultiple");
			this.cumDeltaDisplayMultiple.Name = "cumDeltaDisplayMultiple";
			this.cumDeltaDisplayMultiple.TabStop = true;
			this.cumDeltaDisplayMultiple.UseVisualStyleBackColor = true;
			this.cumDeltaDisplayMultiple.CheckedChanged += new System.EventHandler(this.cumDeltaDisplay_CheckedChanged);
			// 
			// cumDeltaDisplayPercent
			// 
			resources.ApplyResources(this.cumDeltaDisplayPercent, "cumDeltaDisplayPercent");
			this.cumDeltaDisplayPercent.Name = "cumDeltaDisplayPercent";
			this.cumDeltaDisplayPercent.TabStop = true;
			this.cumDeltaDisplayPercent.UseVisualStyleBackColor = true;
			this.cumDeltaDisplayPercent.CheckedChanged += new System.EventHandler(this.cumDeltaDisplay_CheckedChanged);
			// 
			// AdDeltasDisplayForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.deltaTextTable);
			this.Controls.Add(this.buttonFlow);
			this.Name = "AdDeltasDisplayForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdDeltasDisplayForm_FormClosed);
			this.buttonFlow.ResumeLayout(false);
			this.buttonFlow.PerformLayout();
			this.deltaTextTable.ResumeLayout(false);
			this.deltaTextTable.PerformLayout();
			this.deltaTextFlow1.ResumeLayout(false);
			this.deltaTextFlow1.PerformLayout();
			this.atPriceDeltaDisplayGroup.ResumeLayout(false);
			this.atPriceDeltaDisplayGroup.PerformLayout();
			this.atPriceDeltaDisplayFlow.ResumeLayout(false);
			this.atPriceDeltaDisplayFlow.PerformLayout();
			this.barDeltaDisplayGroup.ResumeLayout(false);
			this.barDeltaDisplayGroup.PerformLayout();
			this.barDeltaDisplayFlow.ResumeLayout(false);
			this.barDeltaDisplayFlow.PerformLayout();
			this.cumDeltaDisplayGroup.ResumeLayout(false);
			this.cumDeltaDisplayGroup.PerformLayout();
			this.cumDeltaDisplayFlow.ResumeLayout(false);
			this.cumDeltaDisplayFlow.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
        #endregion

    }
}
