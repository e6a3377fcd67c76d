using Com.AuctionDashboard.Resources;


namespace Com.AuctionDashboard.UI.Forms
{
    partial class AdBarApvsDisplayForm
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
            System.ComponentModel.ComponentResourceManager resources = AdResourcesHub.GetComponentResourceManager(typeof(AdBarApvsDisplayForm));
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.msts = new System.Windows.Forms.CheckBox();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.apv = new System.Windows.Forms.CheckBox();
            this.aad = new System.Windows.Forms.CheckBox();
            this.wats = new System.Windows.Forms.CheckBox();
            this.mainTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            resources.ApplyResources(this.mainTable, "mainTable");
            this.mainTable.Controls.Add(this.msts, 0, 3);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 4);
            this.mainTable.Controls.Add(this.apv, 0, 0);
            this.mainTable.Controls.Add(this.aad, 0, 1);
            this.mainTable.Controls.Add(this.wats, 0, 2);
            this.mainTable.Name = "mainTable";
            // 
            // msts
            // 
            resources.ApplyResources(this.msts, "msts");
            this.msts.Name = "msts";
            this.msts.UseVisualStyleBackColor = true;
            this.msts.CheckedChanged += new System.EventHandler(this.msts_CheckedChanged);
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
            // apv
            // 
            resources.ApplyResources(this.apv, "apv");
            this.apv.Name = "apv";
            this.apv.UseVisualStyleBackColor = true;
            this.apv.CheckedChanged += new System.EventHandler(this.apv_CheckedChanged);
            // 
            // aad
            // 
            resources.ApplyResources(this.aad, "aad");
            this.aad.Name = "aad";
            this.aad.UseVisualStyleBackColor = true;
            this.aad.CheckedChanged += new System.EventHandler(this.aad_CheckedChanged);
            // 
            // wats
            // 
            resources.ApplyResources(this.wats, "wats");
            this.wats.Name = "wats";
            this.wats.UseVisualStyleBackColor = true;
            this.wats.CheckedChanged += new System.EventHandler(this.wats_CheckedChanged);
            // 
            // AdBarApvsDisplayForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainTable);
            this.Name = "AdBarApvsDisplayForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdBarApvsDisplayForm_FormClosed);
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox apv;
        private System.Windows.Forms.CheckBox aad;
        private System.Windows.Forms.CheckBox wats;
        private System.Windows.Forms.CheckBox msts;
    }
}
