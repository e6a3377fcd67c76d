namespace Com.AuctionDashboard.UI.Forms {
    partial class AdOneClickChartTradingDisclaimerForm {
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
            this.disclaimerTextBox = new System.Windows.Forms.TextBox();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.enableButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.mainTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            this.mainTable.AutoSize = true;
            this.mainTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainTable.ColumnCount = 1;
            this.mainTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTable.Controls.Add(this.disclaimerTextBox, 0, 0);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 1);
            this.mainTable.RowCount = 2;
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.Location = new System.Drawing.Point(6, 6);
            this.mainTable.Name = "mainTable";
            // 
            // disclaimerTextBox
            // 
            this.disclaimerTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.disclaimerTextBox.Multiline = true;
            this.disclaimerTextBox.ReadOnly = true;
            this.disclaimerTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.disclaimerTextBox.Size = new System.Drawing.Size(480, 260);
            this.disclaimerTextBox.TabStop = false;
            this.disclaimerTextBox.Name = "disclaimerTextBox";
            // 
            // buttonFlow
            // 
            this.buttonFlow.AutoSize = true;
            this.buttonFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.enableButton);
            this.buttonFlow.Controls.Add(this.helpButton);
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
            // enableButton
            // 
            this.enableButton.AutoSize = true;
            this.enableButton.Size = new System.Drawing.Size(75, 23);
            this.enableButton.UseVisualStyleBackColor = true;
            this.enableButton.Click += new System.EventHandler(this.enableButton_Click);
            this.enableButton.Name = "enableButton";
            // 
            // helpButton
            // 
            this.helpButton.AutoSize = true;
            this.helpButton.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.helpButton.Size = new System.Drawing.Size(75, 23);
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            this.helpButton.Name = "helpButton";
            // 
            // AdOneClickChartTradingDisclaimerForm
            // 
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
            this.Shown += new System.EventHandler(this.AdOneClickChartTradingDisclaimerForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdOneClickChartTradingDisclaimerForm_FormClosed);
            this.Name = "AdOneClickChartTradingDisclaimerForm";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.TextBox disclaimerTextBox;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button enableButton;
        private System.Windows.Forms.Button helpButton;
    }
}
