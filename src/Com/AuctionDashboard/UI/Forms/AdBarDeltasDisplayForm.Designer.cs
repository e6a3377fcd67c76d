namespace Com.AuctionDashboard.UI.Forms {
    partial class AdBarDeltasDisplayForm {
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.controlGroup = new System.Windows.Forms.GroupBox();
            this.controlTable = new System.Windows.Forms.TableLayoutPanel();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.revertButton = new System.Windows.Forms.Button();
            this.absorptionDelta = new System.Windows.Forms.CheckBox();
            this.absorptionDeltaShowsText = new System.Windows.Forms.CheckBox();
            this.barDelta = new System.Windows.Forms.CheckBox();
            this.barDeltaShowsText = new System.Windows.Forms.CheckBox();
            this.barVolume = new System.Windows.Forms.CheckBox();
            this.showDeltasWhenNarrow = new System.Windows.Forms.CheckBox();
            this.controlGroup.SuspendLayout();
            this.controlTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // controlGroup
            // 
            this.controlGroup.AutoSize = true;
            this.controlGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.controlGroup.Controls.Add(this.controlTable);
            this.controlGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlGroup.Location = new System.Drawing.Point(6, 6);
            this.controlGroup.Name = "controlGroup";
            this.controlGroup.Size = new System.Drawing.Size(301, 225);
            this.controlGroup.TabIndex = 0;
            this.controlGroup.TabStop = false;
            this.controlGroup.Text = "Shown Under Bar Displays";
            // 
            // controlTable
            // 
            this.controlTable.AutoSize = true;
            this.controlTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.controlTable.ColumnCount = 1;
            this.controlTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.controlTable.Controls.Add(this.buttonFlow, 0, 6);
            this.controlTable.Controls.Add(this.absorptionDelta, 0, 0);
            this.controlTable.Controls.Add(this.absorptionDeltaShowsText, 0, 1);
            this.controlTable.Controls.Add(this.barDelta, 0, 2);
            this.controlTable.Controls.Add(this.barDeltaShowsText, 0, 3);
            this.controlTable.Controls.Add(this.barVolume, 0, 4);
            this.controlTable.Controls.Add(this.showDeltasWhenNarrow, 0, 5);
            this.controlTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlTable.Location = new System.Drawing.Point(3, 16);
            this.controlTable.Name = "controlTable";
            this.controlTable.RowCount = 7;
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTable.Size = new System.Drawing.Size(295, 206);
            this.controlTable.TabIndex = 0;
            // 
            // buttonFlow
            // 
            this.buttonFlow.AutoSize = true;
            this.buttonFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.okButton);
            this.buttonFlow.Controls.Add(this.revertButton);
            this.buttonFlow.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonFlow.Location = new System.Drawing.Point(3, 159);
            this.buttonFlow.Name = "buttonFlow";
            this.buttonFlow.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.buttonFlow.Size = new System.Drawing.Size(286, 41);
            this.buttonFlow.TabIndex = 6;
            this.buttonFlow.WrapContents = false;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.AutoSize = true;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(208, 15);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.AutoSize = true;
            this.okButton.Location = new System.Drawing.Point(127, 15);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // revertButton
            // 
            this.revertButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.revertButton.AutoSize = true;
            this.revertButton.Location = new System.Drawing.Point(15, 15);
            this.revertButton.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.revertButton.Name = "revertButton";
            this.revertButton.Size = new System.Drawing.Size(94, 23);
            this.revertButton.TabIndex = 0;
            this.revertButton.Text = "Revert Changes";
            this.revertButton.UseVisualStyleBackColor = true;
            this.revertButton.Click += new System.EventHandler(this.revertButton_Click);
            // 
            // absorptionDelta
            // 
            this.absorptionDelta.AutoSize = true;
            this.absorptionDelta.Location = new System.Drawing.Point(3, 3);
            this.absorptionDelta.Name = "absorptionDelta";
            this.absorptionDelta.Size = new System.Drawing.Size(172, 17);
            this.absorptionDelta.TabIndex = 0;
            this.absorptionDelta.Text = "Bar absorbed bids - offers delta";
            this.absorptionDelta.UseVisualStyleBackColor = true;
            this.absorptionDelta.CheckedChanged += new System.EventHandler(this.absorptionDelta_CheckedChanged);
            // 
            // absorptionDeltaShowsText
            // 
            this.absorptionDeltaShowsText.AutoSize = true;
            this.absorptionDeltaShowsText.Location = new System.Drawing.Point(15, 26);
            this.absorptionDeltaShowsText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 9);
            this.absorptionDeltaShowsText.Name = "absorptionDeltaShowsText";
            this.absorptionDeltaShowsText.Size = new System.Drawing.Size(202, 17);
            this.absorptionDeltaShowsText.TabIndex = 1;
            this.absorptionDeltaShowsText.Text = "Show text on the bar absorption delta";
            this.absorptionDeltaShowsText.UseVisualStyleBackColor = true;
            this.absorptionDeltaShowsText.CheckedChanged += new System.EventHandler(this.absorptionDeltaShowsText_CheckedChanged);
            // 
            // barDelta
            // 
            this.barDelta.AutoSize = true;
            this.barDelta.Location = new System.Drawing.Point(3, 55);
            this.barDelta.Name = "barDelta";
            this.barDelta.Size = new System.Drawing.Size(68, 17);
            this.barDelta.TabIndex = 2;
            this.barDelta.Text = "Bar delta";
            this.barDelta.UseVisualStyleBackColor = true;
            this.barDelta.CheckedChanged += new System.EventHandler(this.barDelta_CheckedChanged);
            // 
            // barDeltaShowsText
            // 
            this.barDeltaShowsText.AutoSize = true;
            this.barDeltaShowsText.Location = new System.Drawing.Point(15, 78);
            this.barDeltaShowsText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 9);
            this.barDeltaShowsText.Name = "barDeltaShowsText";
            this.barDeltaShowsText.Size = new System.Drawing.Size(150, 17);
            this.barDeltaShowsText.TabIndex = 3;
            this.barDeltaShowsText.Text = "Show text on the bar delta";
            this.barDeltaShowsText.UseVisualStyleBackColor = true;
            this.barDeltaShowsText.CheckedChanged += new System.EventHandler(this.barDeltaShowsText_CheckedChanged);
            // 
            // barVolume
            // 
            this.barVolume.AutoSize = true;
            this.barVolume.Location = new System.Drawing.Point(3, 107);
            this.barVolume.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.barVolume.Name = "barVolume";
            this.barVolume.Size = new System.Drawing.Size(79, 17);
            this.barVolume.TabIndex = 4;
            this.barVolume.Text = "Bar volume";
            this.barVolume.UseVisualStyleBackColor = true;
            this.barVolume.CheckedChanged += new System.EventHandler(this.barVolume_CheckedChanged);
            // 
            // showDeltasWhenNarrow
            // 
            this.showDeltasWhenNarrow.AutoSize = true;
            this.showDeltasWhenNarrow.Location = new System.Drawing.Point(3, 136);
            this.showDeltasWhenNarrow.Name = "showDeltasWhenNarrow";
            this.showDeltasWhenNarrow.Size = new System.Drawing.Size(148, 17);
            this.showDeltasWhenNarrow.TabIndex = 5;
            this.showDeltasWhenNarrow.Text = "Show deltas when narrow";
            this.showDeltasWhenNarrow.UseVisualStyleBackColor = true;
            this.showDeltasWhenNarrow.CheckedChanged += new System.EventHandler(this.showDeltasWhenNarrow_CheckedChanged);
            // 
            // AdBarDeltasDisplayForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(313, 237);
            this.Controls.Add(this.controlGroup);
            this.Name = "AdBarDeltasDisplayForm";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.Text = "Bar Delta Display";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdBarDeltasDisplayForm_FormClosed);
            this.controlGroup.ResumeLayout(false);
            this.controlGroup.PerformLayout();
            this.controlTable.ResumeLayout(false);
            this.controlTable.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox controlGroup;
        private System.Windows.Forms.TableLayoutPanel controlTable;
        private System.Windows.Forms.CheckBox absorptionDelta;
        private System.Windows.Forms.CheckBox absorptionDeltaShowsText;
        private System.Windows.Forms.CheckBox barDelta;
        private System.Windows.Forms.CheckBox barDeltaShowsText;
        private System.Windows.Forms.CheckBox barVolume;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button revertButton;
        private System.Windows.Forms.CheckBox showDeltasWhenNarrow;
    }
}
