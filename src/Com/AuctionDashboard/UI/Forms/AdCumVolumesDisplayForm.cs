/*
 * Lets the user switch six cumulative and volume display flags in the indicator's chart settings,
 * and applies each change to the chart as soon as it is made. The constructor copies each flag
 * into its checkbox and saves the starting value in that checkbox's Tag. Each CheckedChanged
 * handler writes the box state straight into the shared settings and refreshes the chart. OK keeps
 * what is already applied, Cancel writes the saved Tag values back, and closing the form disposes
 * it.
 */
#region Using declarations

using System;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Data;

#endregion

namespace Com.AuctionDashboard.UI.Forms
{
    internal class AdCumVolumesDisplayForm : Form
    {
        /// <summary>
        /// Indicator whose chart settings this form edits and whose chart is refreshed after each
        /// change; it is set once in the constructor.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox cumTad;
        private System.Windows.Forms.CheckBox cumAbsorption;
        private System.Windows.Forms.CheckBox cumDelta;
        private System.Windows.Forms.CheckBox cumVolume;
        private System.Windows.Forms.CheckBox dailyVolumeUpdates;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cumDeltaUsesTab;

        /// <summary>
        /// Read through Ad on each access, so every write below lands on the indicator's current
        /// chart settings.
        /// </summary>
        private AdSettings.ChartSettings ChartSettings
        {
            get { return Ad.AdProps.Chart; }
        }

        internal AdCumVolumesDisplayForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;

            InitializeComponent();
            this.Icon = Com.AuctionDashboard.Resources.AdResources.Icon_AdSettings;

            // InitializeComponent has already wired the handlers, so setting Checked to true here
            // raises CheckedChanged, which writes the same value back and refreshes the chart. Tag
            // keeps the opening value for Cancel.
            cumTad.Checked = ChartSettings.ShowCumTrueAuctionDelta;
            cumTad.Tag = cumTad.Checked;
            cumAbsorption.Checked = ChartSettings.ShowCumAbsorption;
            cumAbsorption.Tag = cumAbsorption.Checked;
            cumDelta.Checked = ChartSettings.ShowCumDelta;
            cumDelta.Tag = cumDelta.Checked;
            cumDeltaUsesTab.Checked = ChartSettings.CumDeltaUsesTrueAuctionBalance;
            cumDeltaUsesTab.Tag = cumDeltaUsesTab.Checked;
            cumVolume.Checked = ChartSettings.ShowCumVolume;
            cumVolume.Tag = cumVolume.Checked;
            dailyVolumeUpdates.Checked = ChartSettings.ShowVolumeAdjust;
            dailyVolumeUpdates.Tag = dailyVolumeUpdates.Checked;
            
        }

        /// <summary>
        /// Changes were applied as each box was clicked, so undoing them means restoring the
        /// opening values saved in Tag. The (bool) casts depend on the constructor having set every
        /// Tag.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            ChartSettings.ShowCumTrueAuctionDelta = (bool)cumTad.Tag;
            ChartSettings.ShowCumAbsorption = (bool)cumAbsorption.Tag;
            ChartSettings.ShowCumDelta = (bool)cumDelta.Tag;
            ChartSettings.CumDeltaUsesTrueAuctionBalance = (bool)cumDeltaUsesTab.Tag;
            ChartSettings.ShowCumVolume = (bool)cumVolume.Tag;
            ChartSettings.ShowVolumeAdjust = (bool)dailyVolumeUpdates.Tag;

            Close();
        }

        /// <summary>
        /// Nothing is left to commit, because each change reached the settings when its box was
        /// toggled.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the form however it was closed, so a new instance is needed to show it again.
        /// </summary>
        private void AdCumVolumesDisplayForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// The handlers below follow the same pattern: copy the box state into its setting, then
        /// call RefreshNowAsync so the chart reflects it.
        /// </summary>
        private void cumTad_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettings.ShowCumTrueAuctionDelta = cumTad.Checked;

            Ad.AdChart.RefreshNowAsync();
        }

        private void cumAbsorption_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettings.ShowCumAbsorption = cumAbsorption.Checked;

            Ad.AdChart.RefreshNowAsync();
        }

        private void cumDelta_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettings.ShowCumDelta = cumDelta.Checked;

            Ad.AdChart.RefreshNowAsync();
        }

        private void cumDeltaUsesTab_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettings.CumDeltaUsesTrueAuctionBalance = cumDeltaUsesTab.Checked;

            Ad.AdChart.RefreshNowAsync();
        }
        
        private void cumVolume_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettings.ShowCumVolume = cumVolume.Checked;

            Ad.AdChart.RefreshNowAsync();
        }

        private void dailyVolumeUpdates_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettings.ShowVolumeAdjust = dailyVolumeUpdates.Checked;

            Ad.AdChart.RefreshNowAsync();
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, which is released together with the form.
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = global::Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdCumVolumesDisplayForm));
			this.mainTable = new System.Windows.Forms.TableLayoutPanel();
			this.cumVolume = new System.Windows.Forms.CheckBox();
			this.cumTad = new System.Windows.Forms.CheckBox();
			this.cumAbsorption = new System.Windows.Forms.CheckBox();
			this.cumDelta = new System.Windows.Forms.CheckBox();
			this.dailyVolumeUpdates = new System.Windows.Forms.CheckBox();
			this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cumDeltaUsesTab = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.mainTable.SuspendLayout();
			this.buttonFlow.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainTable
			// 
			resources.ApplyResources(this.mainTable, "mainTable");
			this.mainTable.Controls.Add(this.cumVolume, 0, 4);
			this.mainTable.Controls.Add(this.cumTad, 0, 0);
			this.mainTable.Controls.Add(this.cumAbsorption, 0, 1);
			this.mainTable.Controls.Add(this.cumDelta, 0, 2);
			this.mainTable.Controls.Add(this.dailyVolumeUpdates, 0, 5);
			this.mainTable.Controls.Add(this.buttonFlow, 0, 6);
			this.mainTable.Controls.Add(this.cumDeltaUsesTab, 0, 3);
			this.mainTable.Name = "mainTable";
			// 
			// cumVolume
			// 
			resources.ApplyResources(this.cumVolume, "cumVolume");
			this.cumVolume.Name = "cumVolume";
			this.cumVolume.UseVisualStyleBackColor = true;
			this.cumVolume.CheckedChanged += new System.EventHandler(this.cumVolume_CheckedChanged);
			// 
			// cumTad
			// 
			resources.ApplyResources(this.cumTad, "cumTad");
			this.cumTad.Name = "cumTad";
			this.cumTad.UseVisualStyleBackColor = true;
			this.cumTad.CheckedChanged += new System.EventHandler(this.cumTad_CheckedChanged);
			// 
			// cumAbsorption
			// 
			resources.ApplyResources(this.cumAbsorption, "cumAbsorption");
			this.cumAbsorption.Name = "cumAbsorption";
			this.cumAbsorption.UseVisualStyleBackColor = true;
			this.cumAbsorption.CheckedChanged += new System.EventHandler(this.cumAbsorption_CheckedChanged);
			// 
			// cumDelta
			// 
			resources.ApplyResources(this.cumDelta, "cumDelta");
			this.cumDelta.Name = "cumDelta";
			this.cumDelta.UseVisualStyleBackColor = true;
			this.cumDelta.CheckedChanged += new System.EventHandler(this.cumDelta_CheckedChanged);
			// 
			// dailyVolumeUpdates
			// 
			resources.ApplyResources(this.dailyVolumeUpdates, "dailyVolumeUpdates");
			this.dailyVolumeUpdates.Name = "dailyVolumeUpdates";
			this.toolTip1.SetToolTip(this.dailyVolumeUpdates, resources.GetString("dailyVolumeUpdates.ToolTip"));
			this.dailyVolumeUpdates.UseVisualStyleBackColor = true;
			this.dailyVolumeUpdates.CheckedChanged += new System.EventHandler(this.dailyVolumeUpdates_CheckedChanged);
			// 
			// buttonFlow
			// 
			resources.ApplyResources(this.buttonFlow, "buttonFlow");
			this.buttonFlow.Controls.Add(this.cancelButton);
			this.buttonFlow.Controls.Add(this.okButton);
			this.buttonFlow.Name = "buttonFlow";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cumDeltaUsesTab
			// 
			resources.ApplyResources(this.cumDeltaUsesTab, "cumDeltaUsesTab");
			this.cumDeltaUsesTab.Name = "cumDeltaUsesTab";
			this.cumDeltaUsesTab.UseVisualStyleBackColor = true;
			this.cumDeltaUsesTab.CheckedChanged += new System.EventHandler(this.cumDeltaUsesTab_CheckedChanged);
			// 
			// AdCumVolumesDisplayForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainTable);
			this.Name = "AdCumVolumesDisplayForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdCumVolumesDisplayForm_FormClosed);
			this.mainTable.ResumeLayout(false);
			this.mainTable.PerformLayout();
			this.buttonFlow.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
        #endregion

    }
}
