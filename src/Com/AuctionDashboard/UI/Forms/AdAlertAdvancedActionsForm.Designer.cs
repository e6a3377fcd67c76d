namespace Com.AuctionDashboard.UI.Forms {
    partial class AdAlertAdvancedActionsForm {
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
            this.actionGroup = new System.Windows.Forms.GroupBox();
            this.actionFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.showMessageBox = new System.Windows.Forms.RadioButton();
            this.sendEmail = new System.Windows.Forms.RadioButton();
            this.fromFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.fromLabel = new System.Windows.Forms.Label();
            this.fromTextBox = new System.Windows.Forms.TextBox();
            this.toFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.toLabel = new System.Windows.Forms.Label();
            this.toTextBox = new System.Windows.Forms.TextBox();
            this.startProcess = new System.Windows.Forms.RadioButton();
            this.pathFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.pathLabel = new System.Windows.Forms.Label();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.invokeNinjaScript = new System.Windows.Forms.RadioButton();
            this.idFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.idLabel = new System.Windows.Forms.Label();
            this.idTextBox = new System.Windows.Forms.TextBox();
            this.buttonTable = new System.Windows.Forms.TableLayoutPanel();
            this.clearButton = new System.Windows.Forms.Button();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainTable.SuspendLayout();
            this.actionGroup.SuspendLayout();
            this.actionFlow.SuspendLayout();
            this.fromFlow.SuspendLayout();
            this.toFlow.SuspendLayout();
            this.pathFlow.SuspendLayout();
            this.idFlow.SuspendLayout();
            this.buttonTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            this.mainTable.AutoSize = true;
            this.mainTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainTable.ColumnCount = 1;
            this.mainTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTable.Controls.Add(this.actionGroup, 0, 0);
            this.mainTable.Controls.Add(this.buttonTable, 0, 1);
            this.mainTable.RowCount = 2;
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.Location = new System.Drawing.Point(6, 6);
            this.mainTable.Name = "mainTable";
            // 
            // actionGroup
            // 
            this.actionGroup.AutoSize = true;
            this.actionGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.actionGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.actionGroup.Controls.Add(this.actionFlow);
            this.actionGroup.TabStop = false;
            this.actionGroup.Text = "Action When The Alert Fires";
            this.actionGroup.Name = "actionGroup";
            // 
            // actionFlow
            // 
            this.actionFlow.AutoSize = true;
            this.actionFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.actionFlow.Controls.Add(this.showMessageBox);
            this.actionFlow.Controls.Add(this.sendEmail);
            this.actionFlow.Controls.Add(this.fromFlow);
            this.actionFlow.Controls.Add(this.toFlow);
            this.actionFlow.Controls.Add(this.startProcess);
            this.actionFlow.Controls.Add(this.pathFlow);
            this.actionFlow.Controls.Add(this.invokeNinjaScript);
            this.actionFlow.Controls.Add(this.idFlow);
            this.actionFlow.WrapContents = false;
            this.actionFlow.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.actionFlow.Location = new System.Drawing.Point(6, 19);
            this.actionFlow.Name = "actionFlow";
            // 
            // showMessageBox
            // 
            this.showMessageBox.AutoSize = true;
            this.showMessageBox.Text = "Show a message box";
            this.showMessageBox.UseVisualStyleBackColor = true;
            this.showMessageBox.CheckedChanged += new System.EventHandler(this.action_CheckedChanged);
            this.showMessageBox.Name = "showMessageBox";
            // 
            // sendEmail
            // 
            this.sendEmail.AutoSize = true;
            this.sendEmail.Text = "Send an e-mail";
            this.sendEmail.UseVisualStyleBackColor = true;
            this.sendEmail.CheckedChanged += new System.EventHandler(this.action_CheckedChanged);
            this.sendEmail.Name = "sendEmail";
            // 
            // fromFlow
            // 
            this.fromFlow.AutoSize = true;
            this.fromFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.fromFlow.Controls.Add(this.fromLabel);
            this.fromFlow.Controls.Add(this.fromTextBox);
            this.fromFlow.WrapContents = false;
            this.fromFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.fromFlow.Name = "fromFlow";
            // 
            // fromLabel
            // 
            this.fromLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.fromLabel.AutoSize = true;
            this.fromLabel.MinimumSize = new System.Drawing.Size(40, 0);
            this.fromLabel.Text = "From:";
            this.fromLabel.Name = "fromLabel";
            // 
            // fromTextBox
            // 
            this.fromTextBox.Size = new System.Drawing.Size(260, 20);
            this.fromTextBox.Name = "fromTextBox";
            // 
            // toFlow
            // 
            this.toFlow.AutoSize = true;
            this.toFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.toFlow.Controls.Add(this.toLabel);
            this.toFlow.Controls.Add(this.toTextBox);
            this.toFlow.WrapContents = false;
            this.toFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.toFlow.Name = "toFlow";
            // 
            // toLabel
            // 
            this.toLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.toLabel.AutoSize = true;
            this.toLabel.MinimumSize = new System.Drawing.Size(40, 0);
            this.toLabel.Text = "To:";
            this.toLabel.Name = "toLabel";
            // 
            // toTextBox
            // 
            this.toTextBox.Size = new System.Drawing.Size(260, 20);
            this.toTextBox.Name = "toTextBox";
            // 
            // startProcess
            // 
            this.startProcess.AutoSize = true;
            this.startProcess.Text = "Start a program or open a file";
            this.startProcess.UseVisualStyleBackColor = true;
            this.startProcess.CheckedChanged += new System.EventHandler(this.action_CheckedChanged);
            this.startProcess.Name = "startProcess";
            // 
            // pathFlow
            // 
            this.pathFlow.AutoSize = true;
            this.pathFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pathFlow.Controls.Add(this.pathLabel);
            this.pathFlow.Controls.Add(this.pathTextBox);
            this.pathFlow.Controls.Add(this.browseButton);
            this.pathFlow.WrapContents = false;
            this.pathFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.pathFlow.Name = "pathFlow";
            // 
            // pathLabel
            // 
            this.pathLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pathLabel.AutoSize = true;
            this.pathLabel.MinimumSize = new System.Drawing.Size(40, 0);
            this.pathLabel.Text = "Path:";
            this.pathLabel.Name = "pathLabel";
            // 
            // pathTextBox
            // 
            this.pathTextBox.Size = new System.Drawing.Size(260, 20);
            this.pathTextBox.Name = "pathTextBox";
            // 
            // browseButton
            // 
            this.browseButton.AutoSize = true;
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            this.browseButton.Name = "browseButton";
            // 
            // invokeNinjaScript
            // 
            this.invokeNinjaScript.AutoSize = true;
            this.invokeNinjaScript.Text = "Raise the NinjaScript AlertFired event";
            this.invokeNinjaScript.UseVisualStyleBackColor = true;
            this.invokeNinjaScript.CheckedChanged += new System.EventHandler(this.action_CheckedChanged);
            this.invokeNinjaScript.Name = "invokeNinjaScript";
            // 
            // idFlow
            // 
            this.idFlow.AutoSize = true;
            this.idFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.idFlow.Controls.Add(this.idLabel);
            this.idFlow.Controls.Add(this.idTextBox);
            this.idFlow.WrapContents = false;
            this.idFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.idFlow.Name = "idFlow";
            // 
            // idLabel
            // 
            this.idLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.idLabel.AutoSize = true;
            this.idLabel.MinimumSize = new System.Drawing.Size(40, 0);
            this.idLabel.Text = "ID:";
            this.idLabel.Name = "idLabel";
            // 
            // idTextBox
            // 
            this.idTextBox.Size = new System.Drawing.Size(260, 20);
            this.idTextBox.Name = "idTextBox";
            // 
            // buttonTable
            // 
            this.buttonTable.AutoSize = true;
            this.buttonTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonTable.ColumnCount = 2;
            this.buttonTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonTable.Controls.Add(this.clearButton, 0, 0);
            this.buttonTable.Controls.Add(this.buttonFlow, 1, 0);
            this.buttonTable.RowCount = 1;
            this.buttonTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.buttonTable.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.buttonTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTable.Name = "buttonTable";
            // 
            // clearButton
            // 
            this.clearButton.AutoSize = true;
            this.clearButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.clearButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.Text = "Clear Action";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Name = "clearButton";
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
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            this.okButton.Name = "okButton";
            // 
            // AdAlertAdvancedActionsForm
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
            this.Text = "Alert Advanced Actions";
            this.Name = "AdAlertAdvancedActionsForm";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.actionGroup.ResumeLayout(false);
            this.actionGroup.PerformLayout();
            this.actionFlow.ResumeLayout(false);
            this.actionFlow.PerformLayout();
            this.fromFlow.ResumeLayout(false);
            this.fromFlow.PerformLayout();
            this.toFlow.ResumeLayout(false);
            this.toFlow.PerformLayout();
            this.pathFlow.ResumeLayout(false);
            this.pathFlow.PerformLayout();
            this.idFlow.ResumeLayout(false);
            this.idFlow.PerformLayout();
            this.buttonTable.ResumeLayout(false);
            this.buttonTable.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.GroupBox actionGroup;
        private System.Windows.Forms.FlowLayoutPanel actionFlow;
        private System.Windows.Forms.RadioButton showMessageBox;
        private System.Windows.Forms.RadioButton sendEmail;
        private System.Windows.Forms.FlowLayoutPanel fromFlow;
        private System.Windows.Forms.Label fromLabel;
        private System.Windows.Forms.TextBox fromTextBox;
        private System.Windows.Forms.FlowLayoutPanel toFlow;
        private System.Windows.Forms.Label toLabel;
        private System.Windows.Forms.TextBox toTextBox;
        private System.Windows.Forms.RadioButton startProcess;
        private System.Windows.Forms.FlowLayoutPanel pathFlow;
        private System.Windows.Forms.Label pathLabel;
        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.RadioButton invokeNinjaScript;
        private System.Windows.Forms.FlowLayoutPanel idFlow;
        private System.Windows.Forms.Label idLabel;
        private System.Windows.Forms.TextBox idTextBox;
        private System.Windows.Forms.TableLayoutPanel buttonTable;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }
}
