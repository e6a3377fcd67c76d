namespace Com.AuctionDashboard.UI.Forms {
    partial class AdOneClickChartTradingSettingsForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.keysGroup = new System.Windows.Forms.GroupBox();
            this.keysTable = new System.Windows.Forms.TableLayoutPanel();
            this.limitLabel = new System.Windows.Forms.Label();
            this.limitFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.limitControl = new System.Windows.Forms.CheckBox();
            this.limitShift = new System.Windows.Forms.CheckBox();
            this.limitAlt = new System.Windows.Forms.CheckBox();
            this.stopLabel = new System.Windows.Forms.Label();
            this.stopFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.stopControl = new System.Windows.Forms.CheckBox();
            this.stopShift = new System.Windows.Forms.CheckBox();
            this.stopAlt = new System.Windows.Forms.CheckBox();
            this.stopLimitLabel = new System.Windows.Forms.Label();
            this.stopLimitFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.stopLimitControl = new System.Windows.Forms.CheckBox();
            this.stopLimitShift = new System.Windows.Forms.CheckBox();
            this.stopLimitAlt = new System.Windows.Forms.CheckBox();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainTable.SuspendLayout();
            this.keysGroup.SuspendLayout();
            this.keysTable.SuspendLayout();
            this.limitFlow.SuspendLayout();
            this.stopFlow.SuspendLayout();
            this.stopLimitFlow.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            this.mainTable.AutoSize = true;
            this.mainTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainTable.ColumnCount = 1;
            this.mainTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTable.Controls.Add(this.keysGroup, 0, 0);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 1);
            this.mainTable.RowCount = 2;
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.Location = new System.Drawing.Point(6, 6);
            this.mainTable.Name = "mainTable";
            // 
            // keysGroup
            // 
            this.keysGroup.AutoSize = true;
            this.keysGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.keysGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.keysGroup.Controls.Add(this.keysTable);
            this.keysGroup.TabStop = false;
            this.keysGroup.Text = "Modifier keys of the order clicks";
            this.keysGroup.Name = "keysGroup";
            // 
            // keysTable
            // 
            this.keysTable.AutoSize = true;
            this.keysTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.keysTable.ColumnCount = 2;
            this.keysTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.keysTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.keysTable.Controls.Add(this.limitLabel, 0, 0);
            this.keysTable.Controls.Add(this.limitFlow, 1, 0);
            this.keysTable.Controls.Add(this.stopLabel, 0, 1);
            this.keysTable.Controls.Add(this.stopFlow, 1, 1);
            this.keysTable.Controls.Add(this.stopLimitLabel, 0, 2);
            this.keysTable.Controls.Add(this.stopLimitFlow, 1, 2);
            this.keysTable.RowCount = 3;
            this.keysTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.keysTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.keysTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.keysTable.Location = new System.Drawing.Point(6, 19);
            this.keysTable.Name = "keysTable";
            // 
            // limitLabel
            // 
            this.limitLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.limitLabel.AutoSize = true;
            this.limitLabel.Text = "Limit order";
            this.limitLabel.Name = "limitLabel";
            // 
            // limitFlow
            // 
            this.limitFlow.AutoSize = true;
            this.limitFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.limitFlow.Controls.Add(this.limitControl);
            this.limitFlow.Controls.Add(this.limitShift);
            this.limitFlow.Controls.Add(this.limitAlt);
            this.limitFlow.WrapContents = false;
            this.limitFlow.Name = "limitFlow";
            // 
            // limitControl
            // 
            this.limitControl.AutoSize = true;
            this.limitControl.Text = "Ctrl";
            this.limitControl.UseVisualStyleBackColor = true;
            this.limitControl.Name = "limitControl";
            // 
            // limitShift
            // 
            this.limitShift.AutoSize = true;
            this.limitShift.Text = "Shift";
            this.limitShift.UseVisualStyleBackColor = true;
            this.limitShift.Name = "limitShift";
            // 
            // limitAlt
            // 
            this.limitAlt.AutoSize = true;
            this.limitAlt.Text = "Alt";
            this.limitAlt.UseVisualStyleBackColor = true;
            this.limitAlt.Name = "limitAlt";
            // 
            // stopLabel
            // 
            this.stopLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.stopLabel.AutoSize = true;
            this.stopLabel.Text = "Stop order";
            this.stopLabel.Name = "stopLabel";
            // 
            // stopFlow
            // 
            this.stopFlow.AutoSize = true;
            this.stopFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.stopFlow.Controls.Add(this.stopControl);
            this.stopFlow.Controls.Add(this.stopShift);
            this.stopFlow.Controls.Add(this.stopAlt);
            this.stopFlow.WrapContents = false;
            this.stopFlow.Name = "stopFlow";
            // 
            // stopControl
            // 
            this.stopControl.AutoSize = true;
            this.stopControl.Text = "Ctrl";
            this.stopControl.UseVisualStyleBackColor = true;
            this.stopControl.Name = "stopControl";
            // 
            // stopShift
            // 
            this.stopShift.AutoSize = true;
            this.stopShift.Text = "Shift";
            this.stopShift.UseVisualStyleBackColor = true;
            this.stopShift.Name = "stopShift";
            // 
            // stopAlt
            // 
            this.stopAlt.AutoSize = true;
            this.stopAlt.Text = "Alt";
            this.stopAlt.UseVisualStyleBackColor = true;
            this.stopAlt.Name = "stopAlt";
            // 
            // stopLimitLabel
            // 
            this.stopLimitLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.stopLimitLabel.AutoSize = true;
            this.stopLimitLabel.Text = "Stop limit order";
            this.stopLimitLabel.Name = "stopLimitLabel";
            // 
            // stopLimitFlow
            // 
            this.stopLimitFlow.AutoSize = true;
            this.stopLimitFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.stopLimitFlow.Controls.Add(this.stopLimitControl);
            this.stopLimitFlow.Controls.Add(this.stopLimitShift);
            this.stopLimitFlow.Controls.Add(this.stopLimitAlt);
            this.stopLimitFlow.WrapContents = false;
            this.stopLimitFlow.Name = "stopLimitFlow";
            // 
            // stopLimitControl
            // 
            this.stopLimitControl.AutoSize = true;
            this.stopLimitControl.Text = "Ctrl";
            this.stopLimitControl.UseVisualStyleBackColor = true;
            this.stopLimitControl.Name = "stopLimitControl";
            // 
            // stopLimitShift
            // 
            this.stopLimitShift.AutoSize = true;
            this.stopLimitShift.Text = "Shift";
            this.stopLimitShift.UseVisualStyleBackColor = true;
            this.stopLimitShift.Name = "stopLimitShift";
            // 
            // stopLimitAlt
            // 
            this.stopLimitAlt.AutoSize = true;
            this.stopLimitAlt.Text = "Alt";
            this.stopLimitAlt.UseVisualStyleBackColor = true;
            this.stopLimitAlt.Name = "stopLimitAlt";
            // 
            // buttonFlow
            // 
            this.buttonFlow.AutoSize = true;
            this.buttonFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.okButton);
            this.buttonFlow.WrapContents = false;
            this.buttonFlow.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buttonFlow.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonFlow.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.buttonFlow.Name = "buttonFlow";
            // 
            // cancelButton
            // 
            this.cancelButton.AutoSize = true;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            this.okButton.AutoSize = true;
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            this.okButton.Name = "okButton";
            // 
            // AdOneClickChartTradingSettingsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainTable);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Padding = new System.Windows.Forms.Padding(6);
            this.Text = "One Click Chart Trading Settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdOneClickChartTradingSettingsForm_FormClosed);
            this.Name = "AdOneClickChartTradingSettingsForm";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.keysGroup.ResumeLayout(false);
            this.keysGroup.PerformLayout();
            this.keysTable.ResumeLayout(false);
            this.keysTable.PerformLayout();
            this.limitFlow.ResumeLayout(false);
            this.limitFlow.PerformLayout();
            this.stopFlow.ResumeLayout(false);
            this.stopFlow.PerformLayout();
            this.stopLimitFlow.ResumeLayout(false);
            this.stopLimitFlow.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.GroupBox keysGroup;
        private System.Windows.Forms.TableLayoutPanel keysTable;
        private System.Windows.Forms.Label limitLabel;
        private System.Windows.Forms.FlowLayoutPanel limitFlow;
        private System.Windows.Forms.CheckBox limitControl;
        private System.Windows.Forms.CheckBox limitShift;
        private System.Windows.Forms.CheckBox limitAlt;
        private System.Windows.Forms.Label stopLabel;
        private System.Windows.Forms.FlowLayoutPanel stopFlow;
        private System.Windows.Forms.CheckBox stopControl;
        private System.Windows.Forms.CheckBox stopShift;
        private System.Windows.Forms.CheckBox stopAlt;
        private System.Windows.Forms.Label stopLimitLabel;
        private System.Windows.Forms.FlowLayoutPanel stopLimitFlow;
        private System.Windows.Forms.CheckBox stopLimitControl;
        private System.Windows.Forms.CheckBox stopLimitShift;
        private System.Windows.Forms.CheckBox stopLimitAlt;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }
}
