/*
 * Shows a small dialog that edits the chart's font size step and preferred line spacing, and
 * applies each edit live. The constructor snapshots the current values and then sets the controls
 * from them. The radio button and spinner handlers write into Ad.AdProps.Chart and ask the chart
 * to refresh. OK keeps the live edits, while Cancel writes the snapshot back. Closing the form
 * disposes it.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Com.AuctionDashboard.UI.Forms {
	// ******************************************************************************

	internal class AdChartFontForm : Form {

		// ==============================================================================================================
		//
		// #region Fields
		//

		NinjaTrader.Indicator.AuctionDashboard Ad;
		/// <summary>
		/// Snapshot taken at construction and written back by cancelButton_Click, together with
		/// incomingPreferredLineSpacing.
		/// </summary>
		int incomingFontSize;
		float incomingPreferredLineSpacing;

		#region From Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.FlowLayoutPanel mainFlow;
		private System.Windows.Forms.RadioButton chartControlFont;
		private System.Windows.Forms.RadioButton xLarge;
		private System.Windows.Forms.RadioButton large;
		private System.Windows.Forms.RadioButton small;
		private System.Windows.Forms.RadioButton xSmall;
		private System.Windows.Forms.FlowLayoutPanel buttonFlow;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.GroupBox chartFontGroup;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox lineSpacingGroup;
		private System.Windows.Forms.FlowLayoutPanel lineSpacingFlow;
		private System.Windows.Forms.FlowLayoutPanel preferredLineSpacingFlow;
		private System.Windows.Forms.Label preferredLineSpacingLabel;
		private System.Windows.Forms.NumericUpDown preferredLineSpacing;
		private System.Windows.Forms.Label preferredTextLineSpacingInfo;
				
		#endregion From Designer
		
		//
		// #endregion Fields
		//
		// ==============================================================================================================
		//
		// #region Initialization
		//

		internal AdChartFontForm(NinjaTrader.Indicator.AuctionDashboard ad) {
			this.Ad = ad;
			this.InitializeComponent();
			this.Icon = Resources.AdResources.Icon_AdSettings;
			
			// The snapshot must come before any control is set, because setting controls below
			// fires handlers that overwrite these chart properties.
			this.incomingFontSize = ad.AdProps.Chart.FontSize;
			this.incomingPreferredLineSpacing = this.Ad.AdProps.Chart.PreferredLineSpacing;

			// Note that our custom settings designer doesn't allow changing the min, so we'll do it here instead.
			RangeLimitAttribute rla = this.Ad.AdProps.Chart.GetRangeLimit("PreferredLineSpacing");
			// The bounds are set before Value is assigned, because NumericUpDown throws when Value
			// lies outside Minimum..Maximum. The incoming spacing must therefore fall within the
			// range limit.
			this.preferredLineSpacing.Minimum = Convert.ToDecimal(rla.Min);
			this.preferredLineSpacing.Maximum = Convert.ToDecimal(rla.Max);

			// Initialize font radiobuttons.
			switch (this.incomingFontSize) {
				// Each Checked = true fires font_AutoCheckedChanged, which writes the same step
				// back and refreshes the chart. A step outside -2..2 leaves no button checked.
				case -2: this.xSmall.Checked = true; break;
				case -1: this.small.Checked = true; break;
				case  0: this.chartControlFont.Checked = true; break;
				case  1: this.large.Checked = true; break;
				case  2: this.xLarge.Checked = true; break;
			}

			// Initialize other controls.
			this.preferredLineSpacing.Value = Convert.ToDecimal(this.incomingPreferredLineSpacing);

		}

		private void AdChartFontForm_FormClosed(object sender, FormClosedEventArgs e) {
			// The form is disposed on close, so a new instance is needed each time the dialog is
			// shown.
			this.Dispose();
		}
		
		//
		// #endregion Initialization
		//
		// ==============================================================================================================
		//
		// #region Event handlers
		//

		void okButton_Click(object sender, EventArgs e) {
			// The handlers have already applied every edit, so OK only closes.
			this.Close();
		}

		void cancelButton_Click(object sender, EventArgs e) {
			// Writes back the values captured in the constructor, undoing the edits made while the
			// form was open.
			this.Ad.AdProps.Chart.FontSize = this.incomingFontSize;
			this.Ad.AdProps.Chart.PreferredLineSpacing = this.incomingPreferredLineSpacing;
			this.Close();
		}

		void font_AutoCheckedChanged(object sender, EventArgs e) {
			RadioButton rb = (RadioButton)sender;
			// Switching buttons raises CheckedChanged on both the cleared and the newly checked
			// button. Only the checked one changes the setting.
			if (!rb.Checked) {
				return;
			}
			// Maps the sender to a step: xLarge gives 2, large 1, small -1 and xSmall -2.
			// chartControlFont, or any other sender, falls through to 0.
			this.Ad.AdProps.Chart.FontSize = (rb == this.xLarge) ? 2 : (rb == this.large) ? 1 : (rb == this.small) ? -1 : (rb == this.xSmall) ? -2 : 0;
			this.Ad.AdChart.RefreshNowAsync();
		}

		void preferredLineSpacing_ValueChanged(object sender, EventArgs e) {
			// Fires on every spin step or typed value, so the chart refreshes each time. The
			// decimal is narrowed to float for the property.
			this.Ad.AdProps.Chart.PreferredLineSpacing = Convert.ToSingle(this.preferredLineSpacing.Value);
			this.Ad.AdChart.RefreshNowAsync();
		}

		
		//
		// #endregion Event handlers
		//
		// ==============================================================================================================
		//
		// #region Designer code
		//
		protected override void Dispose(bool disposing) {
			// Releases designer components before the base Form cleanup.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#region From Designer

		/// <summary>
		/// The event handlers are wired here, so they are already live when the constructor sets
		/// the initial values. The spinner range and value set here are replaced by the
		/// constructor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdChartFontForm));
			this.mainFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.chartFontGroup = new System.Windows.Forms.GroupBox();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.chartControlFont = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.xLarge = new System.Windows.Forms.RadioButton();
			this.large = new System.Windows.Forms.RadioButton();
			this.small = new System.Windows.Forms.RadioButton();
			this.xSmall = new System.Windows.Forms.RadioButton();
			this.lineSpacingGroup = new System.Windows.Forms.GroupBox();
			this.lineSpacingFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.preferredTextLineSpacingInfo = new System.Windows.Forms.Label();
			this.preferredLineSpacingFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.preferredLineSpacingLabel = new System.Windows.Forms.Label();
			this.preferredLineSpacing = new System.Windows.Forms.NumericUpDown();
			this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.mainFlow.SuspendLayout();
			this.chartFontGroup.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.lineSpacingGroup.SuspendLayout();
			this.lineSpacingFlow.SuspendLayout();
			this.preferredLineSpacingFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.preferredLineSpacing)).BeginInit();
			this.buttonFlow.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainFlow
			// 
			resources.ApplyResources(this.mainFlow, "mainFlow");
			this.mainFlow.Controls.Add(this.chartFontGroup);
			this.mainFlow.Controls.Add(this.lineSpacingGroup);
			this.mainFlow.Controls.Add(this.buttonFlow);
			this.mainFlow.Name = "mainFlow";
			// 
			// chartFontGroup
			// 
			resources.ApplyResources(this.chartFontGroup, "chartFontGroup");
			this.chartFontGroup.Controls.Add(this.flowLayoutPanel1);
			this.chartFontGroup.Name = "chartFontGroup";
			this.chartFontGroup.TabStop = false;
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.chartControlFont);
			this.flowLayoutPanel1.Controls.Add(this.label1);
			this.flowLayoutPanel1.Controls.Add(this.xLarge);
			this.flowLayoutPanel1.Controls.Add(this.large);
			this.flowLayoutPanel1.Controls.Add(this.small);
			this.flowLayoutPanel1.Controls.Add(this.xSmall);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// chartControlFont
			// 
			resources.ApplyResources(this.chartControlFont, "chartControlFont");
			this.flowLayoutPanel1.SetFlowBreak(this.chartControlFont, true);
			this.chartControlFont.Name = "chartControlFont";
			this.chartControlFont.TabStop = true;
			this.chartControlFont.UseVisualStyleBackColor = true;
			this.chartControlFont.CheckedChanged += new System.EventHandler(this.font_AutoCheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// xLarge
			// 
			resources.ApplyResources(this.xLarge, "xLarge");
			this.xLarge.Name = "xLarge";
			this.xLarge.TabStop = true;
			this.xLarge.UseVisualStyleBackColor = true;
			this.xLarge.CheckedChanged += new System.EventHandler(this.font_AutoCheckedChanged);
			// 
			// large
			// 
			resources.ApplyResources(this.large, "large");
			this.large.Name = "large";
			this.large.TabStop = true;
			this.large.UseVisualStyleBackColor = true;
			this.large.CheckedChanged += new System.EventHandler(this.font_AutoCheckedChanged);
			// 
			// small
			// 
			resources.ApplyResources(this.small, "small");
			this.small.Name = "small";
			this.small.TabStop = true;
			this.small.UseVisualStyleBackColor = true;
			this.small.CheckedChanged += new System.EventHandler(this.font_AutoCheckedChanged);
			// 
			// xSmall
			// 
			resources.ApplyResources(this.xSmall, "xSmall");
			this.xSmall.Name = "xSmall";
			this.xSmall.TabStop = true;
			this.xSmall.UseVisualStyleBackColor = true;
			this.xSmall.CheckedChanged += new System.EventHandler(this.font_AutoCheckedChanged);
			// 
			// lineSpacingGroup
			// 
			resources.ApplyResources(this.lineSpacingGroup, "lineSpacingGroup");
			this.lineSpacingGroup.Controls.Add(this.lineSpacingFlow);
			this.lineSpacingGroup.Name = "lineSpacingGroup";
			this.lineSpacingGroup.TabStop = false;
			// 
			// lineSpacingFlow
			// 
			resources.ApplyResources(this.lineSpacingFlow, "lineSpacingFlow");
			this.lineSpacingFlow.Controls.Add(this.preferredTextLineSpacingInfo);
			this.lineSpacingFlow.Controls.Add(this.preferredLineSpacingFlow);
			this.lineSpacingFlow.Name = "lineSpacingFlow";
			// 
			// preferredTextLineSpacingInfo
			// 
			resources.ApplyResources(this.preferredTextLineSpacingInfo, "preferredTextLineSpacingInfo");
			this.preferredTextLineSpacingInfo.BackColor = System.Drawing.SystemColors.Info;
			this.preferredTextLineSpacingInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.preferredTextLineSpacingInfo.ForeColor = System.Drawing.SystemColors.InfoText;
			this.preferredTextLineSpacingInfo.Name = "preferredTextLineSpacingInfo";
			// 
			// preferredLineSpacingFlow
			// 
			resources.ApplyResources(this.preferredLineSpacingFlow, "preferredLineSpacingFlow");
			this.preferredLineSpacingFlow.Controls.Add(this.preferredLineSpacingLabel);
			this.preferredLineSpacingFlow.Controls.Add(this.preferredLineSpacing);
			this.preferredLineSpacingFlow.Name = "preferredLineSpacingFlow";
			// 
			// preferredLineSpacingLabel
			// 
			resources.ApplyResources(this.preferredLineSpacingLabel, "preferredLineSpacingLabel");
			this.preferredLineSpacingLabel.Name = "preferredLineSpacingLabel";
			// 
			// preferredLineSpacing
			// 
			resources.ApplyResources(this.preferredLineSpacing, "preferredLineSpacing");
			this.preferredLineSpacing.DecimalPlaces = 2;
			this.preferredLineSpacing.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.preferredLineSpacing.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            131072});
			this.preferredLineSpacing.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.preferredLineSpacing.Name = "preferredLineSpacing";
			this.preferredLineSpacing.Value = new decimal(new int[] {
            9999,
            0,
            0,
            131072});
			this.preferredLineSpacing.ValueChanged += new System.EventHandler(this.preferredLineSpacing_ValueChanged);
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
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// AdChartFontForm
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainFlow);
			this.Name = "AdChartFontForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdChartFontForm_FormClosed);
			this.mainFlow.ResumeLayout(false);
			this.mainFlow.PerformLayout();
			this.chartFontGroup.ResumeLayout(false);
			this.chartFontGroup.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.lineSpacingGroup.ResumeLayout(false);
			this.lineSpacingGroup.PerformLayout();
			this.lineSpacingFlow.ResumeLayout(false);
			this.lineSpacingFlow.PerformLayout();
			this.preferredLineSpacingFlow.ResumeLayout(false);
			this.preferredLineSpacingFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.preferredLineSpacing)).EndInit();
			this.buttonFlow.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
				
		#endregion From Designer				
		//
		// #endregion Designer Code
		//
		// ==============================================================================================================
	}
}
