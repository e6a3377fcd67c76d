using Com.AuctionDashboard.Resources;


namespace Com.AuctionDashboard.UI.Forms
{
    partial class AdBackFillDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = AdResourcesHub.GetComponentResourceManager(typeof(AdBackFillDialog));
            this.priorSessionsCountFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.priorSessionsCountLabel = new System.Windows.Forms.Label();
            this.priorSessionsCount = new System.Windows.Forms.NumericUpDown();
            this.methodFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.foreground = new System.Windows.Forms.RadioButton();
            this.background = new System.Windows.Forms.RadioButton();
            this.tpo = new System.Windows.Forms.RadioButton();
            this.backFillMethodLabel = new System.Windows.Forms.Label();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelBackFillButton = new System.Windows.Forms.Button();
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.priorSessionsAllFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.priorSessionsOuterFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.reconstructAll = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.priorSessionsCountFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priorSessionsCount)).BeginInit();
            this.methodFlow.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.mainTable.SuspendLayout();
            this.priorSessionsAllFlow.SuspendLayout();
            this.priorSessionsOuterFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // priorSessionsCountFlow
            // 
            resources.ApplyResources(this.priorSessionsCountFlow, "priorSessionsCountFlow");
            this.priorSessionsCountFlow.Controls.Add(this.priorSessionsCountLabel);
            this.priorSessionsCountFlow.Controls.Add(this.priorSessionsCount);
            this.priorSessionsCountFlow.Name = "priorSessionsCountFlow";
            // 
            // priorSessionsCountLabel
            // 
            resources.ApplyResources(this.priorSessionsCountLabel, "priorSessionsCountLabel");
            this.priorSessionsCountLabel.Name = "priorSessionsCountLabel";
            // 
            // priorSessionsCount
            // 
            resources.ApplyResources(this.priorSessionsCount, "priorSessionsCount");
            this.priorSessionsCount.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.priorSessionsCount.Name = "priorSessionsCount";
            this.priorSessionsCount.Value = new decimal(new int[] { 999, 0, 0, 0 });
            // 
            // methodFlow
            // 
            resources.ApplyResources(this.methodFlow, "methodFlow");
            this.methodFlow.Controls.Add(this.foreground);
            this.methodFlow.Controls.Add(this.background);
            this.methodFlow.Controls.Add(this.tpo);
            this.methodFlow.Name = "methodFlow";
            // 
            // foreground
            // 
            resources.ApplyResources(this.foreground, "foreground");
            this.foreground.Name = "foreground";
            this.foreground.UseVisualStyleBackColor = true;
            // 
            // background
            // 
            resources.ApplyResources(this.background, "background");
            this.background.Name = "background";
            this.background.UseVisualStyleBackColor = true;
            // 
            // tpo
            // 
            resources.ApplyResources(this.tpo, "tpo");
            this.tpo.Checked = true;
            this.tpo.Name = "tpo";
            this.tpo.TabStop = true;
            this.tpo.UseVisualStyleBackColor = true;
            // 
            // backFillMethodLabel
            // 
            resources.ApplyResources(this.backFillMethodLabel, "backFillMethodLabel");
            this.backFillMethodLabel.BackColor = System.Drawing.SystemColors.Info;
            this.backFillMethodLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.backFillMethodLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.backFillMethodLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.backFillMethodLabel.Name = "backFillMethodLabel";
            // 
            // buttonFlow
            // 
            resources.ApplyResources(this.buttonFlow, "buttonFlow");
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.okButton);
            this.buttonFlow.Controls.Add(this.cancelBackFillButton);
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
            // cancelBackFillButton
            // 
            resources.ApplyResources(this.cancelBackFillButton, "cancelBackFillButton");
            this.cancelBackFillButton.BackColor = System.Drawing.SystemColors.Info;
            this.cancelBackFillButton.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.cancelBackFillButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.cancelBackFillButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.cancelBackFillButton.ForeColor = System.Drawing.SystemColors.InfoText;
            this.cancelBackFillButton.Name = "cancelBackFillButton";
            this.cancelBackFillButton.UseVisualStyleBackColor = false;
            this.cancelBackFillButton.Click += new System.EventHandler(this.cancelBackFillButton_Click);
            // 
            // mainTable
            // 
            resources.ApplyResources(this.mainTable, "mainTable");
            this.mainTable.Controls.Add(this.backFillMethodLabel, 0, 0);
            this.mainTable.Controls.Add(this.methodFlow, 0, 3);
            this.mainTable.Controls.Add(this.priorSessionsAllFlow, 0, 2);
            this.mainTable.Name = "mainTable";
            // 
            // priorSessionsAllFlow
            // 
            resources.ApplyResources(this.priorSessionsAllFlow, "priorSessionsAllFlow");
            this.priorSessionsAllFlow.Controls.Add(this.priorSessionsOuterFlow);
            this.priorSessionsAllFlow.Controls.Add(this.label1);
            this.priorSessionsAllFlow.Name = "priorSessionsAllFlow";
            // 
            // priorSessionsOuterFlow
            // 
            resources.ApplyResources(this.priorSessionsOuterFlow, "priorSessionsOuterFlow");
            this.priorSessionsOuterFlow.Controls.Add(this.priorSessionsCountFlow);
            this.priorSessionsOuterFlow.Controls.Add(this.reconstructAll);
            this.priorSessionsOuterFlow.Name = "priorSessionsOuterFlow";
            // 
            // reconstructAll
            // 
            resources.ApplyResources(this.reconstructAll, "reconstructAll");
            this.reconstructAll.Name = "reconstructAll";
            this.reconstructAll.UseVisualStyleBackColor = true;
            this.reconstructAll.CheckedChanged += new System.EventHandler(this.reconstructAll_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.Info;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label1.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label1.Name = "label1";
            // 
            // AdBackFillDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.buttonFlow);
            this.Controls.Add(this.mainTable);
            this.Name = "AdBackFillDialog";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdBackFillDialog_FormClosed);
            this.Shown += new System.EventHandler(this.AdBackFillDialog_Shown);
            this.priorSessionsCountFlow.ResumeLayout(false);
            this.priorSessionsCountFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priorSessionsCount)).EndInit();
            this.methodFlow.ResumeLayout(false);
            this.methodFlow.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.priorSessionsAllFlow.ResumeLayout(false);
            this.priorSessionsAllFlow.PerformLayout();
            this.priorSessionsOuterFlow.ResumeLayout(false);
            this.priorSessionsOuterFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FlowLayoutPanel priorSessionsCountFlow;
        private System.Windows.Forms.Label priorSessionsCountLabel;
        private System.Windows.Forms.NumericUpDown priorSessionsCount;
        private System.Windows.Forms.FlowLayoutPanel methodFlow;
        private System.Windows.Forms.RadioButton foreground;
        private System.Windows.Forms.RadioButton background;
        private System.Windows.Forms.RadioButton tpo;
        private System.Windows.Forms.Label backFillMethodLabel;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.FlowLayoutPanel priorSessionsAllFlow;
        private System.Windows.Forms.FlowLayoutPanel priorSessionsOuterFlow;
        private System.Windows.Forms.CheckBox reconstructAll;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cancelBackFillButton;
    }
}
