/*
 * Shows a small dialog for choosing which automatic current-session price markers the chart
 * displays, and whether VWAP is plotted bar by bar. The constructor saves the chart settings'
 * marker flags and VWAP flag, sets the check boxes from them, and then wires the handlers. Each
 * check box change is written straight into the shared chart settings and the chart is asked to
 * refresh, so edits take effect while the dialog is open. Cancel and Revert write the saved values
 * back. OK only closes, and closing disposes the form.
 */
#region Using declarations
using System;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Com.AuctionDashboard.UI.Forms
{
    internal class AdAutoPriceMarkersForm : Form
    {
        #region Member Variables
        private NinjaTrader.Indicator.AuctionDashboard Ad;
        /// <summary>
        /// Marker flags as they were when the dialog opened; cancel and revert restore them, and
        /// nothing reassigns this field afterwards.
        /// </summary>
        private AdPriceMarker.AdPriceMarkerType incomingAutoPriceMarkerTypes;
        private bool incomingPlotVwap;
        #endregion

        #region Designer Variables
        private System.ComponentModel.IContainer components = null;
        private GroupBox controlGroup;
        private FlowLayoutPanel controlFlow;
        private CheckBox tVa;
        private CheckBox tOhl;
        private CheckBox tVwap;
        private CheckBox plotVwap;
        private FlowLayoutPanel buttonFlow;
        private Button cancelButton;
        private Button okButton;
        private Button revertButton;
        private TableLayoutPanel autoSizeTable;
        #endregion

        #region Public interface
        internal AdAutoPriceMarkersForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;
            // Must run before initializeControls, because the check boxes are created here.
            InitializeComponent();

            Icon = Resources.AdResources.Icon_AdSettings;

            incomingAutoPriceMarkerTypes = ChartSettings.AutoPriceMarkerTypes;
            incomingPlotVwap = ChartSettings.PlotVwap;

            // Runs before addHandlers so that setting Checked on startup does not fire handlers
            // that would write settings and refresh the chart.
            initializeControls();
            addHandlers();
        }

        /// <summary>
        /// Reads and writes go through Ad.AdProps.Chart on each access, so every change made here
        /// lands in the settings object the chart uses.
        /// </summary>
        private AdSettings.ChartSettings ChartSettings { get { return Ad.AdProps.Chart; } }
        #endregion

        #region Event Handlers
        private void addHandlers()
        {
            FormClosed                   += AdAutoPriceMarkersForm_FormClosed;

            okButton.Click               += okButton_Click;
            cancelButton.Click           += cancelButton_Click;
            revertButton.Click           += revertButton_Click;

            tVa.CheckedChanged           += autoMarker_AutoCheckedChanged;
            tOhl.CheckedChanged          += autoMarker_AutoCheckedChanged;
            tVwap.CheckedChanged         += autoMarker_AutoCheckedChanged;

            plotVwap.CheckedChanged      += plotVwap_CheckedChanged;
        }

        private void removeHandlers()
        {
            FormClosed                   -= AdAutoPriceMarkersForm_FormClosed;

            okButton.Click               -= okButton_Click;
            cancelButton.Click           -= cancelButton_Click;
            revertButton.Click           -= revertButton_Click;

            tVa.CheckedChanged           -= autoMarker_AutoCheckedChanged;
            tOhl.CheckedChanged          -= autoMarker_AutoCheckedChanged;
            tVwap.CheckedChanged         -= autoMarker_AutoCheckedChanged;

            plotVwap.CheckedChanged      -= plotVwap_CheckedChanged;
        }

        private void AdAutoPriceMarkersForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The form disposes itself once closed, so an instance cannot be shown again after
            // closing.
            Dispose();
        }

        /// <summary>
        /// Restores the saved settings and keeps the dialog open. Handlers are detached while the
        /// boxes are re-synced so the Checked setters do not write back or trigger refreshes.
        /// </summary>
        private void revertButton_Click(object sender, EventArgs e)
        {
            ChartSettings.AutoPriceMarkerTypes  = incomingAutoPriceMarkerTypes;
            ChartSettings.PlotVwap              = incomingPlotVwap;

            removeHandlers();
            initializeControls();
            addHandlers();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This is also the form's CancelButton, so Escape runs this handler and restores the saved
        /// settings before closing.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            ChartSettings.AutoPriceMarkerTypes  = incomingAutoPriceMarkerTypes;
            ChartSettings.PlotVwap              = incomingPlotVwap;

            Close();
        }

        private void initializeControls()
        {
            // A box is checked only when its bit is set. For example, saved flags holding the VA
            // and VWAP bits check tVa and tVwap and leave tOhl unchecked.
            tVa.Checked     = ((incomingAutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker)   == AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker);
            tOhl.Checked    = ((incomingAutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker)  == AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker);
            tVwap.Checked   = ((incomingAutoPriceMarkerTypes & AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker) == AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker);

            plotVwap.Checked    = incomingPlotVwap;
        }

        private void autoMarker_AutoCheckedChanged(object sender, EventArgs e)
        {
            // Starts from the current settings rather than the snapshot, so flag bits other than
            // these three are kept. All three bits are rebuilt from the boxes whichever box raised
            // the event.
            AdPriceMarker.AdPriceMarkerType incomingTypes = ChartSettings.AutoPriceMarkerTypes;

            if (tVa.Checked)    incomingTypes |=  AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker;
            else                incomingTypes &= ~AdPriceMarker.AdPriceMarkerType.CurrentSessionVaMarker;

            if (tOhl.Checked)   incomingTypes |=  AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker;
            else                incomingTypes &= ~AdPriceMarker.AdPriceMarkerType.CurrentSessionOhlMarker;

            if (tVwap.Checked)  incomingTypes |=  AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker;
            else                incomingTypes &= ~AdPriceMarker.AdPriceMarkerType.CurrentSessionVwapMarker;

            ChartSettings.AutoPriceMarkerTypes = incomingTypes;

            // Applies the change to the chart right away instead of waiting for OK.
            Ad.AdChart.RefreshNowAsync();
        }

        private void plotVwap_CheckedChanged(object sender, EventArgs e)
        {
            // Written immediately like the marker flags; cancel or revert put the saved value
            // back.
            ChartSettings.PlotVwap = plotVwap.Checked;
            Ad.AdChart.RefreshNowAsync();
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-tracked components only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            controlGroup    = new GroupBox();
            controlFlow     = new FlowLayoutPanel();
            tVa             = new CheckBox();
            tOhl            = new CheckBox();
            tVwap           = new CheckBox();
            plotVwap        = new CheckBox();
            buttonFlow      = new FlowLayoutPanel();
            cancelButton    = new Button();
            okButton        = new Button();
            revertButton    = new Button();
            autoSizeTable   = new TableLayoutPanel();
            controlGroup.SuspendLayout();
            controlFlow.SuspendLayout();
            buttonFlow.SuspendLayout();
            autoSizeTable.SuspendLayout();
            SuspendLayout();
            //
            // controlGroup
            //
            controlGroup.AutoSize = true;
            controlGroup.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            controlGroup.Controls.Add(controlFlow);
            controlGroup.Dock = DockStyle.Fill;
            controlGroup.Location = new Point(3, 3);
            controlGroup.Name = "controlGroup";
            controlGroup.Size = new Size(271, 111);
            controlGroup.TabIndex = 0;
            controlGroup.TabStop = false;
            controlGroup.Text = "Automatic Markers to Display";
            //
            // controlFlow
            //
            controlFlow.AutoSize = true;
            controlFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            controlFlow.Controls.Add(tVa);
            controlFlow.Controls.Add(tOhl);
            controlFlow.Controls.Add(tVwap);
            controlFlow.Controls.Add(plotVwap);
            controlFlow.Dock = DockStyle.Fill;
            controlFlow.FlowDirection = FlowDirection.TopDown;
            controlFlow.Location = new Point(3, 16);
            controlFlow.Name = "controlFlow";
            controlFlow.Size = new Size(265, 92);
            controlFlow.TabIndex = 0;
            controlFlow.WrapContents = false;
            //
            // tVa
            //
            tVa.AutoSize = true;
            tVa.Location = new Point(3, 3);
            tVa.Name = "tVa";
            tVa.Size = new Size(146, 17);
            tVa.TabIndex = 0;
            tVa.Text = "Today volume value area";
            tVa.UseVisualStyleBackColor = true;
            //
            // tOhl
            //
            tOhl.AutoSize = true;
            tOhl.Location = new Point(3, 26);
            tOhl.Name = "tOhl";
            tOhl.Size = new Size(125, 17);
            tOhl.TabIndex = 1;
            tOhl.Text = "Today open high low";
            tOhl.UseVisualStyleBackColor = true;
            //
            // tVwap
            //
            tVwap.AutoSize = true;
            tVwap.Location = new Point(3, 49);
            tVwap.Name = "tVwap";
            tVwap.Size = new Size(91, 17);
            tVwap.TabIndex = 2;
            tVwap.Text = "Today VWAP";
            tVwap.UseVisualStyleBackColor = true;
            //
            // plotVwap
            //
            plotVwap.AutoSize = true;
            plotVwap.Enabled = false;
            plotVwap.Location = new Point(15, 72);
            plotVwap.Margin = new Padding(15, 3, 3, 3);
            plotVwap.Name = "plotVwap";
            plotVwap.Size = new Size(129, 17);
            plotVwap.TabIndex = 3;
            plotVwap.Text = "Plot VWAP bar by bar";
            plotVwap.UseVisualStyleBackColor = true;
            //
            // buttonFlow
            //
            buttonFlow.AutoSize = true;
            buttonFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonFlow.Controls.Add(cancelButton);
            buttonFlow.Controls.Add(okButton);
            buttonFlow.Controls.Add(revertButton);
            buttonFlow.FlowDirection = FlowDirection.RightToLeft;
            buttonFlow.Location = new Point(3, 120);
            buttonFlow.Name = "buttonFlow";
            buttonFlow.Padding = new Padding(0, 6, 0, 0);
            buttonFlow.Size = new Size(267, 35);
            buttonFlow.TabIndex = 1;
            buttonFlow.WrapContents = false;
            //
            // cancelButton
            //
            cancelButton.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            cancelButton.AutoSize = true;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(189, 9);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            okButton.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            okButton.AutoSize = true;
            okButton.Location = new Point(108, 9);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            //
            // revertButton
            //
            revertButton.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            revertButton.AutoSize = true;
            revertButton.Location = new Point(3, 9);
            revertButton.Margin = new Padding(3, 3, 27, 3);
            revertButton.Name = "revertButton";
            revertButton.Size = new Size(75, 23);
            revertButton.TabIndex = 0;
            revertButton.Text = "Revert";
            revertButton.UseVisualStyleBackColor = true;
            //
            // autoSizeTable
            //
            autoSizeTable.AutoSize = true;
            autoSizeTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            autoSizeTable.ColumnCount = 1;
            autoSizeTable.ColumnStyles.Add(new ColumnStyle());
            autoSizeTable.Controls.Add(controlGroup, 0, 0);
            autoSizeTable.Controls.Add(buttonFlow, 0, 1);
            autoSizeTable.Dock = DockStyle.Fill;
            autoSizeTable.Location = new Point(6, 6);
            autoSizeTable.Name = "autoSizeTable";
            autoSizeTable.RowCount = 2;
            autoSizeTable.RowStyles.Add(new RowStyle());
            autoSizeTable.RowStyles.Add(new RowStyle());
            autoSizeTable.Size = new Size(277, 161);
            autoSizeTable.TabIndex = 2;
            //
            // AdAutoPriceMarkersForm
            //
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            CancelButton = cancelButton;
            ClientSize = new Size(289, 173);
            Controls.Add(autoSizeTable);
            Name = "AdAutoPriceMarkersForm";
            Padding = new Padding(6);
            Text = "Automatic Markers";
            controlGroup.ResumeLayout(false);
            controlGroup.PerformLayout();
            controlFlow.ResumeLayout(false);
            controlFlow.PerformLayout();
            buttonFlow.ResumeLayout(false);
            buttonFlow.PerformLayout();
            autoSizeTable.ResumeLayout(false);
            autoSizeTable.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
