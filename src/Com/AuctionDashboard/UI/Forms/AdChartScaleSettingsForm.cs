/*
 * Shows a dialog that edits two of the indicator's chart scale settings while it is open: the bars
 * auto-scale mode and the forced visible Level II depth. Each control handler writes its choice
 * straight into Ad.AdProps.Chart and then asks the chart to refresh asynchronously, so OK only has
 * to close the dialog. The first call to initializeControls, from the constructor, stores the
 * opening values in the Tag of barsAutoScaleAlways and liiAutoAdjust. Later calls, from Revert and
 * Cancel, write those stored values back and reselect the matching controls. The form disposes
 * itself when it closes.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Com.AuctionDashboard.UI.Forms {
	// ******************************************************************************

	internal class AdChartScaleSettingsForm : Form {

		// ==============================================================================================================
		//
		// #region Fields
		//

		readonly NinjaTrader.Indicator.AuctionDashboard Ad;
		/// <summary>
		/// Spinner value used when the dialog opens and again on every revert or cancel; it is
		/// computed once in the constructor.
		/// </summary>
		readonly int initialMinRange;

		#region From Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel mainTable;
		private System.Windows.Forms.Label manageBarsAutoScaleInfo;
		private System.Windows.Forms.Label trimLevelIIInfo;
		private System.Windows.Forms.FlowLayoutPanel trimLevelIIFlow;
		private System.Windows.Forms.RadioButton liiShowEntireBook;
		private System.Windows.Forms.RadioButton liiAutoAdjust;
		private System.Windows.Forms.FlowLayoutPanel levelIIMinRangeFlow;
		private System.Windows.Forms.RadioButton liiRequireMinRange;
		private System.Windows.Forms.NumericUpDown liiMinRange;
		private System.Windows.Forms.FlowLayoutPanel buttonFlow;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button revertButton;
		private System.Windows.Forms.FlowLayoutPanel barsAutoScaleFlow;
		private System.Windows.Forms.RadioButton barsAutoScaleAlways;
		private System.Windows.Forms.RadioButton barsAutoAutoScaleMinText;
		private System.Windows.Forms.RadioButton barsAutoAutoScaleMinProfile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton barsAutoScaleNever;
				
		#endregion From Designer
		
		//
		// #endregion Fields
		//
		// ==============================================================================================================
		//
		// #region Initialization
		//

		internal AdChartScaleSettingsForm(NinjaTrader.Indicator.AuctionDashboard ad) {
			this.Ad = ad;
			this.InitializeComponent();
			this.Icon = Resources.AdResources.Icon_AdSettings;

			// Note that our custom settings designer doesn't allow changing the min/max here, so we have to do it here.
			RangeLimitAttribute rla = this.Ad.AdProps.Chart.GetRangeLimit("LevelIIForceVisibleDepth");
			// The designer's range of 1 to 99 is replaced here, and the maximum comes from the
			// range limit of LevelIIForceVisibleDepth. The range must be set before
			// initializeControls assigns the spinner's value, because NumericUpDown rejects a
			// value outside it and clamps its current value when Maximum drops below it.
			this.liiMinRange.Minimum = 1;
			this.liiMinRange.Maximum = Convert.ToDecimal(rla.Max);
			// A positive depth is kept and anything else falls back to 10: a depth of 25 gives 25,
			// while -1 (auto adjust) or 0 (entire book) gives 10.
			this.initialMinRange = (this.Ad.AdProps.Chart.LevelIIForceVisibleDepth > 0) ? this.Ad.AdProps.Chart.LevelIIForceVisibleDepth : 10;

			// initializeControls runs before addHandlers, so checking buttons and setting the
			// spinner here writes no settings, leaves Revert as it is and causes no refresh.
			this.initializeControls();
			this.addHandlers();
		}
				
		void addHandlers() {
			this.FormClosed += new FormClosedEventHandler(this.AdChartScaleSettingsForm_FormClosed);
			this.cancelButton.Click +=new EventHandler(this.cancelButton_Click);
			this.okButton.Click +=new EventHandler(this.okButton_Click);
			this.revertButton.Click +=new EventHandler(this.revertButton_Click);
			// All four auto-scale buttons share one handler, which works out from the sender which
			// mode was picked.
			this.barsAutoScaleAlways.CheckedChanged += new EventHandler(this.barsAutoScale_CheckedChanged);
			this.barsAutoAutoScaleMinText.CheckedChanged += new EventHandler(this.barsAutoScale_CheckedChanged);
			this.barsAutoAutoScaleMinProfile.CheckedChanged += new EventHandler(this.barsAutoScale_CheckedChanged);
			this.barsAutoScaleNever.CheckedChanged += new EventHandler(this.barsAutoScale_CheckedChanged);
			// The Level II buttons are wired to Click rather than CheckedChanged, because their
			// AutoCheck is off and they change only when levelII_Click sets them.
			this.liiAutoAdjust.Click += new EventHandler(this.levelII_Click);
			this.liiRequireMinRange.Click += new EventHandler(this.levelII_Click);
			this.liiShowEntireBook.Click += new EventHandler(this.levelII_Click);
			this.liiMinRange.ValueChanged += new EventHandler(this.levelIIMinRange_ValueChanged);
		}
		#region Initialization
		/// <summary>
		/// Called from the constructor and again from Revert and Cancel. The Tag tells these cases
		/// apart, because it is null only on the first call for this form instance.
		/// </summary>
		void initializeControls() {

			// Bars autoscale radio buttons.

			// We like to capture our initial setting in a new Form instance and restore that initial setting if
			// your revert button is pushed, so our Tag member provides a place to do that.
			if (this.barsAutoScaleAlways.Tag == null) {
				// First call: remember the mode the dialog opened with.
				this.barsAutoScaleAlways.Tag = this.Ad.AdProps.Chart.BarsAutoScaleMode;
			} else {
				// Later calls: write the remembered mode back. With handlers attached, the Checked
				// changes below also fire barsAutoScale_CheckedChanged, which rewrites the same
				// mode, enables Revert and refreshes the chart.
				this.Ad.AdProps.Chart.BarsAutoScaleMode = (int)this.barsAutoScaleAlways.Tag;
			}
			// Mode 1 is Always, 2 and 3 are the two minimum variants, and 0 is Never.
			// barsAutoScale_CheckedChanged uses the same numbers.
			this.barsAutoScaleAlways.Checked = (this.Ad.AdProps.Chart.BarsAutoScaleMode == 1);
			this.barsAutoAutoScaleMinText.Checked = (this.Ad.AdProps.Chart.BarsAutoScaleMode == 2);
			this.barsAutoAutoScaleMinProfile.Checked = (this.Ad.AdProps.Chart.BarsAutoScaleMode == 3);
			this.barsAutoScaleNever.Checked = (this.Ad.AdProps.Chart.BarsAutoScaleMode == 0);

			// LII trim radio buttons
			this.liiMinRange.Value = this.initialMinRange;
			// On a revert, setting the spinner just above fires levelIIMinRange_ValueChanged,
			// which overwrites the depth; restoring the captured depth here undoes that. Trace:
			// opened at -1, changed to 20, revert sets the spinner to 10 (so the depth becomes
			// 10), then the Tag sets the depth back to -1.
			if (this.liiAutoAdjust.Tag == null) {
				this.liiAutoAdjust.Tag = this.Ad.AdProps.Chart.LevelIIForceVisibleDepth;
			} else {
				this.Ad.AdProps.Chart.LevelIIForceVisibleDepth = (int)this.liiAutoAdjust.Tag;
			}
			// Depth -1 selects auto adjust, any positive depth selects the minimum range, and 0
			// selects the entire book.
			this.liiAutoAdjust.Checked = (this.Ad.AdProps.Chart.LevelIIForceVisibleDepth == -1);
			this.liiRequireMinRange.Checked = (this.Ad.AdProps.Chart.LevelIIForceVisibleDepth > 0);
			this.liiShowEntireBook.Checked = (this.Ad.AdProps.Chart.LevelIIForceVisibleDepth == 0);

			this.setControlsEnabled();
		}
		#endregion Initialization

		/// <summary>
		/// The spinner can be edited only while the minimum-range option is checked, so call this
		/// after the Level II checks change.
		/// </summary>
		void setControlsEnabled() {
			this.liiMinRange.Enabled = this.liiRequireMinRange.Checked;
		}

		//
		// #endregion Initialization
		//
		// ==============================================================================================================
		//
		// #region Event handlers
		//

		void revertButton_Click(object sender, EventArgs e) {
			// Re-running initializeControls fires the handlers, and they enable Revert again, so
			// disabling it has to come afterwards.
			this.initializeControls();
			this.revertButton.Enabled = false;
		}

		void cancelButton_Click(object sender, EventArgs e) {
			// Every change was already applied live, so the opening settings are written back to
			// the indicator before the dialog closes.
			this.initializeControls();
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// There is nothing to save, because each handler has already written its change into the
		/// indicator's settings.
		/// </summary>
		void okButton_Click(object sender, EventArgs e) {
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		void AdChartScaleSettingsForm_FormClosed(object sender, FormClosedEventArgs e) {
			// The form disposes itself on close, so one instance and its captured Tag values serve
			// a single showing.
			this.Dispose();
		}
		
		void refresh() {
			// Asks the chart to redraw without waiting for it, so each change shows while the
			// dialog stays open.
			this.Ad.AdChart.RefreshNowAsync();
		}
		
		void barsAutoScale_CheckedChanged(object sender, EventArgs e) {
			RadioButton rb = (RadioButton)sender;
			// A change of selection raises CheckedChanged on both the old and the new button. Only
			// the newly checked one goes on, so the mode is written once per change.
			if (!rb.Checked) {
				return;
			}
			if (sender == this.barsAutoScaleAlways) {
				this.Ad.AdProps.Chart.BarsAutoScaleMode = 1;
			} else if (sender == this.barsAutoAutoScaleMinText) {
				this.Ad.AdProps.Chart.BarsAutoScaleMode = 2;
			} else if (sender == this.barsAutoAutoScaleMinProfile) {
				this.Ad.AdProps.Chart.BarsAutoScaleMode = 3;
			} else if (sender == this.barsAutoScaleNever) {
				this.Ad.AdProps.Chart.BarsAutoScaleMode = 0;
			}
			this.revertButton.Enabled = true;
			this.refresh();
		}
		
		void levelII_Click(object sender, EventArgs e) {

			// Not sure if this will ever occur.
			int depth = this.Ad.AdProps.Chart.LevelIIForceVisibleDepth;
			// Returns when the clicked option already matches the current depth: auto adjust for
			// -1, entire book for 0, minimum range for any positive depth. For example, clicking
			// minimum range at depth 15 changes nothing and refreshes nothing.
			if (sender == this.liiAutoAdjust ? depth == -1 : sender == this.liiShowEntireBook ? depth == 0 : depth > 0) {
				return;
			}

			// Click effects the button's control state, so overcome that.
			((RadioButton)sender).Checked = true;

			// With AutoCheck off, all three buttons are set by hand so exactly one stays checked.
			if (sender == this.liiAutoAdjust) {
				this.liiAutoAdjust.Checked = true;
				this.liiRequireMinRange.Checked = false;
				this.liiShowEntireBook.Checked = false;
				this.Ad.AdProps.Chart.LevelIIForceVisibleDepth = -1;
			} else if (sender == this.liiRequireMinRange) {
				this.liiAutoAdjust.Checked = false;
				this.liiRequireMinRange.Checked = true;
				this.liiShowEntireBook.Checked = false;
				// The depth takes the spinner's value; when the dialog opened at -1, the spinner
				// shows 10, so the depth becomes 10.
				this.Ad.AdProps.Chart.LevelIIForceVisibleDepth = Convert.ToInt32(this.liiMinRange.Value);
			} else {
				this.liiAutoAdjust.Checked = false;
				this.liiRequireMinRange.Checked = false;
				this.liiShowEntireBook.Checked = true;
				this.Ad.AdProps.Chart.LevelIIForceVisibleDepth = 0;
			}

			// Must follow the Checked updates, because it reads liiRequireMinRange.Checked.
			this.setControlsEnabled();

			this.revertButton.Enabled = true;
			this.refresh();
		}

		/// <summary>
		/// Also raised when code sets the value, as initializeControls does on revert; the depth is
		/// written even though the spinner is enabled only for the minimum-range option.
		/// </summary>
		void levelIIMinRange_ValueChanged(object sender, EventArgs e) {
			this.Ad.AdProps.Chart.LevelIIForceVisibleDepth = Convert.ToInt32(this.liiMinRange.Value);
			this.revertButton.Enabled = true;
			this.refresh();
		}

		//
		// #endregion Event handlers
		//
		// ==============================================================================================================
		//
		// #region Designer code

		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#region From Designer

		/// <summary>
		/// Builds the layout from resources. The three Level II buttons get AutoCheck false here,
		/// which levelII_Click relies on, and the constructor replaces the spinner's 1 to 99 range.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdChartScaleSettingsForm));
			this.mainTable = new System.Windows.Forms.TableLayoutPanel();
			this.manageBarsAutoScaleInfo = new System.Windows.Forms.Label();
			this.trimLevelIIInfo = new System.Windows.Forms.Label();
			this.trimLevelIIFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.liiAutoAdjust = new System.Windows.Forms.RadioButton();
			this.levelIIMinRangeFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.liiRequireMinRange = new System.Windows.Forms.RadioButton();
			this.liiMinRange = new System.Windows.Forms.NumericUpDown();
			this.liiShowEntireBook = new System.Windows.Forms.RadioButton();
			this.barsAutoScaleFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.barsAutoScaleAlways = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.barsAutoAutoScaleMinText = new System.Windows.Forms.RadioButton();
			this.barsAutoAutoScaleMinProfile = new System.Windows.Forms.RadioButton();
			this.barsAutoScaleNever = new System.Windows.Forms.RadioButton();
			this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.revertButton = new System.Windows.Forms.Button();
			this.mainTable.SuspendLayout();
			this.trimLevelIIFlow.SuspendLayout();
			this.levelIIMinRangeFlow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.liiMinRange)).BeginInit();
			this.barsAutoScaleFlow.SuspendLayout();
			this.buttonFlow.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainTable
			// 
			resources.ApplyResources(this.mainTable, "mainTable");
			this.mainTable.Controls.Add(this.manageBarsAutoScaleInfo, 0, 0);
			this.mainTable.Controls.Add(this.trimLevelIIInfo, 0, 2);
			this.mainTable.Controls.Add(this.trimLevelIIFlow, 0, 3);
			this.mainTable.Controls.Add(this.barsAutoScaleFlow, 0, 1);
			this.mainTable.Name = "mainTable";
			// 
			// manageBarsAutoScaleInfo
			// 
			resources.ApplyResources(this.manageBarsAutoScaleInfo, "manageBarsAutoScaleInfo");
			this.manageBarsAutoScaleInfo.BackColor = System.Drawing.SystemColors.Info;
			this.manageBarsAutoScaleInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.manageBarsAutoScaleInfo.ForeColor = System.Drawing.SystemColors.InfoText;
			this.manageBarsAutoScaleInfo.Name = "manageBarsAutoScaleInfo";
			// 
			// trimLevelIIInfo
			// 
			resources.ApplyResources(this.trimLevelIIInfo, "trimLevelIIInfo");
			this.trimLevelIIInfo.BackColor = System.Drawing.SystemColors.Info;
			this.trimLevelIIInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.trimLevelIIInfo.ForeColor = System.Drawing.SystemColors.InfoText;
			this.trimLevelIIInfo.Name = "trimLevelIIInfo";
			// 
			// trimLevelIIFlow
			// 
			resources.ApplyResources(this.trimLevelIIFlow, "trimLevelIIFlow");
			this.trimLevelIIFlow.Controls.Add(this.liiAutoAdjust);
			this.trimLevelIIFlow.Controls.Add(this.levelIIMinRangeFlow);
			this.trimLevelIIFlow.Controls.Add(this.liiShowEntireBook);
			this.trimLevelIIFlow.Name = "trimLevelIIFlow";
			// 
			// liiAutoAdjust
			// 
			this.liiAutoAdjust.AutoCheck = false;
			resources.ApplyResources(this.liiAutoAdjust, "liiAutoAdjust");
			this.liiAutoAdjust.Name = "liiAutoAdjust";
			this.liiAutoAdjust.UseVisualStyleBackColor = true;
			// 
			// levelIIMinRangeFlow
			// 
			resources.ApplyResources(this.levelIIMinRangeFlow, "levelIIMinRangeFlow");
			this.levelIIMinRangeFlow.Controls.Add(this.liiRequireMinRange);
			this.levelIIMinRangeFlow.Controls.Add(this.liiMinRange);
			this.levelIIMinRangeFlow.Name = "levelIIMinRangeFlow";
			// 
			// liiRequireMinRange
			// 
			resources.ApplyResources(this.liiRequireMinRange, "liiRequireMinRange");
			this.liiRequireMinRange.AutoCheck = false;
			this.liiRequireMinRange.Name = "liiRequireMinRange";
			this.liiRequireMinRange.TabStop = true;
			this.liiRequireMinRange.UseVisualStyleBackColor = true;
			// 
			// liiMinRange
			// 
			resources.ApplyResources(this.liiMinRange, "liiMinRange");
			this.liiMinRange.Maximum = new decimal(new int[] {
			99,
			0,
			0,
			0});
			this.liiMinRange.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.liiMinRange.Name = "liiMinRange";
			this.liiMinRange.Value = new decimal(new int[] {
			99,
			0,
			0,
			0});
			// 
			// liiShowEntireBook
			// 
			this.liiShowEntireBook.AutoCheck = false;
			resources.ApplyResources(this.liiShowEntireBook, "liiShowEntireBook");
			this.liiShowEntireBook.Name = "liiShowEntireBook";
			this.liiShowEntireBook.UseVisualStyleBackColor = true;
			// 
			// barsAutoScaleFlow
			// 
			resources.ApplyResources(this.barsAutoScaleFlow, "barsAutoScaleFlow");
			this.barsAutoScaleFlow.Controls.Add(this.barsAutoScaleAlways);
			this.barsAutoScaleFlow.Controls.Add(this.label1);
			this.barsAutoScaleFlow.Controls.Add(this.barsAutoAutoScaleMinText);
			this.barsAutoScaleFlow.Controls.Add(this.barsAutoAutoScaleMinProfile);
			this.barsAutoScaleFlow.Controls.Add(this.barsAutoScaleNever);
			this.barsAutoScaleFlow.Name = "barsAutoScaleFlow";
			// 
			// barsAutoScaleAlways
			// 
			resources.ApplyResources(this.barsAutoScaleAlways, "barsAutoScaleAlways");
			this.barsAutoScaleAlways.Name = "barsAutoScaleAlways";
			this.barsAutoScaleAlways.TabStop = true;
			this.barsAutoScaleAlways.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// barsAutoAutoScaleMinText
			// 
			resources.ApplyResources(this.barsAutoAutoScaleMinText, "barsAutoAutoScaleMinText");
			this.barsAutoAutoScaleMinText.Name = "barsAutoAutoScaleMinText";
			this.barsAutoAutoScaleMinText.TabStop = true;
			this.barsAutoAutoScaleMinText.UseVisualStyleBackColor = true;
			// 
			// barsAutoAutoScaleMinProfile
			// 
			resources.ApplyResources(this.barsAutoAutoScaleMinProfile, "barsAutoAutoScaleMinProfile");
			this.barsAutoAutoScaleMinProfile.Name = "barsAutoAutoScaleMinProfile";
			this.barsAutoAutoScaleMinProfile.TabStop = true;
			this.barsAutoAutoScaleMinProfile.UseVisualStyleBackColor = true;
			// 
			// barsAutoScaleNever
			// 
			resources.ApplyResources(this.barsAutoScaleNever, "barsAutoScaleNever");
			this.barsAutoScaleNever.Name = "barsAutoScaleNever";
			this.barsAutoScaleNever.TabStop = true;
			this.barsAutoScaleNever.UseVisualStyleBackColor = true;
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
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// revertButton
			// 
			resources.ApplyResources(this.revertButton, "revertButton");
			this.revertButton.Name = "revertButton";
			this.revertButton.UseVisualStyleBackColor = true;
			// 
			// AdChartScaleSettingsForm
			// 			
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.buttonFlow);
			this.Controls.Add(this.mainTable);
			this.Name = "AdChartScaleSettingsForm";
			this.mainTable.ResumeLayout(false);
			this.mainTable.PerformLayout();
			this.trimLevelIIFlow.ResumeLayout(false);
			this.trimLevelIIFlow.PerformLayout();
			this.levelIIMinRangeFlow.ResumeLayout(false);
			this.levelIIMinRangeFlow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.liiMinRange)).EndInit();
			this.barsAutoScaleFlow.ResumeLayout(false);
			this.barsAutoScaleFlow.PerformLayout();
			this.buttonFlow.ResumeLayout(false);
			this.buttonFlow.PerformLayout();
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
