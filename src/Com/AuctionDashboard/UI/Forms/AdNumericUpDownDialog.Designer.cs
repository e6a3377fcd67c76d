namespace Com.AuctionDashboard.UI.Forms {
    partial class AdNumericUpDownDialog {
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
            this.inputGroup = new System.Windows.Forms.GroupBox();
            this.inputFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.inputLabel = new System.Windows.Forms.Label();
            this.inputNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainTable.SuspendLayout();
            this.inputGroup.SuspendLayout();
            this.inputFlow.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.inputNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            this.mainTable.AutoSize = true;
            this.mainTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainTable.ColumnCount = 1;
            this.mainTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTable.Controls.Add(this.inputGroup, 0, 0);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 1);
            this.mainTable.RowCount = 2;
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.Location = new System.Drawing.Point(6, 6);
            this.mainTable.Name = "mainTable";
            // 
            // inputGroup
            // 
            this.inputGroup.AutoSize = true;
            this.inputGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.inputGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.inputGroup.Controls.Add(this.inputFlow);
            this.inputGroup.TabStop = false;
            this.inputGroup.Name = "inputGroup";
            // 
            // inputFlow
            // 
            this.inputFlow.AutoSize = true;
            this.inputFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.inputFlow.Controls.Add(this.inputLabel);
            this.inputFlow.Controls.Add(this.inputNumericUpDown);
            this.inputFlow.WrapContents = false;
            this.inputFlow.Location = new System.Drawing.Point(6, 19);
            this.inputFlow.Name = "inputFlow";
            // 
            // inputLabel
            // 
            this.inputLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.inputLabel.AutoSize = true;
            this.inputLabel.Name = "inputLabel";
            // 
            // inputNumericUpDown
            // 
            this.inputNumericUpDown.Size = new System.Drawing.Size(90, 20);
            this.inputNumericUpDown.Name = "inputNumericUpDown";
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
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            this.okButton.AutoSize = true;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Name = "okButton";
            // 
            // AdNumericUpDownDialog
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
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.AdNumericUpDownDialog_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AdNumericUpDownDialog_FormClosing);
            this.Name = "AdNumericUpDownDialog";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.inputGroup.ResumeLayout(false);
            this.inputGroup.PerformLayout();
            this.inputFlow.ResumeLayout(false);
            this.inputFlow.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.inputNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.GroupBox inputGroup;
        private System.Windows.Forms.FlowLayoutPanel inputFlow;
        private System.Windows.Forms.Label inputLabel;
        private System.Windows.Forms.NumericUpDown inputNumericUpDown;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }
}
