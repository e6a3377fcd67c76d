namespace Com.AuctionDashboard.UI.Forms {
    partial class AdChartApvsDisplayForm {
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
            System.ComponentModel.ComponentResourceManager resources = Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager( typeof( AdChartApvsDisplayForm ) );
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.mts = new System.Windows.Forms.CheckBox();
            this.apv = new System.Windows.Forms.CheckBox();
            this.aad = new System.Windows.Forms.CheckBox();
            this.wats = new System.Windows.Forms.CheckBox();
            this.abv = new System.Windows.Forms.CheckBox();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mainFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.periodLabel = new System.Windows.Forms.Label();
            this.period = new System.Windows.Forms.NumericUpDown();
            this.periodTypeFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.minutes = new System.Windows.Forms.RadioButton();
            this.bars = new System.Windows.Forms.RadioButton();
            this.lookBack = new System.Windows.Forms.CheckBox();
            this.mainTable.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.mainFlow.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.period)).BeginInit();
            this.periodTypeFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            resources.ApplyResources( this.mainTable, "mainTable" );
            this.mainTable.Controls.Add( this.mts, 0, 4 );
            this.mainTable.Controls.Add( this.apv, 0, 0 );
            this.mainTable.Controls.Add( this.aad, 0, 1 );
            this.mainTable.Controls.Add( this.wats, 0, 3 );
            this.mainTable.Controls.Add( this.abv, 0, 2 );
            this.mainTable.Name = "mainTable";
            // 
            // mts
            // 
            resources.ApplyResources( this.mts, "mts" );
            this.mts.Name = "mts";
            this.mts.UseVisualStyleBackColor = true;
            this.mts.CheckedChanged += new System.EventHandler( this.msts_CheckedChanged );
            // 
            // apv
            // 
            resources.ApplyResources( this.apv, "apv" );
            this.apv.Name = "apv";
            this.apv.UseVisualStyleBackColor = true;
            this.apv.CheckedChanged += new System.EventHandler( this.apv_CheckedChanged );
            // 
            // aad
            // 
            resources.ApplyResources( this.aad, "aad" );
            this.aad.Name = "aad";
            this.aad.UseVisualStyleBackColor = true;
            this.aad.CheckedChanged += new System.EventHandler( this.aad_CheckedChanged );
            // 
            // wats
            // 
            resources.ApplyResources( this.wats, "wats" );
            this.wats.Name = "wats";
            this.wats.UseVisualStyleBackColor = true;
            this.wats.CheckedChanged += new System.EventHandler( this.wats_CheckedChanged );
            // 
            // abv
            // 
            resources.ApplyResources( this.abv, "abv" );
            this.abv.Name = "abv";
            this.abv.UseVisualStyleBackColor = true;
            this.abv.CheckedChanged += new System.EventHandler( this.abv_CheckedChanged );
            // 
            // buttonFlow
            // 
            resources.ApplyResources( this.buttonFlow, "buttonFlow" );
            this.buttonFlow.Controls.Add( this.cancelButton );
            this.buttonFlow.Controls.Add( this.okButton );
            this.buttonFlow.Name = "buttonFlow";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources( this.cancelButton, "cancelButton" );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler( this.cancelButton_Click );
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources( this.okButton, "okButton" );
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler( this.okButton_Click );
            // 
            // groupBox1
            // 
            resources.ApplyResources( this.groupBox1, "groupBox1" );
            this.groupBox1.Controls.Add( this.mainTable );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // mainFlow
            // 
            resources.ApplyResources( this.mainFlow, "mainFlow" );
            this.mainFlow.Controls.Add( this.groupBox1 );
            this.mainFlow.Controls.Add( this.flowLayoutPanel1 );
            this.mainFlow.Controls.Add( this.periodTypeFlow );
            this.mainFlow.Controls.Add( this.lookBack );
            this.mainFlow.Name = "mainFlow";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources( this.flowLayoutPanel1, "flowLayoutPanel1" );
            this.flowLayoutPanel1.Controls.Add( this.periodLabel );
            this.flowLayoutPanel1.Controls.Add( this.period );
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // periodLabel
            // 
            resources.ApplyResources( this.periodLabel, "periodLabel" );
            this.periodLabel.Name = "periodLabel";
            // 
            // period
            // 
            resources.ApplyResources( this.period, "period" );
            this.period.Maximum = new decimal( new int[] {
            99999,
            0,
            0,
            0} );
            this.period.Minimum = new decimal( new int[] {
            1,
            0,
            0,
            0} );
            this.period.Name = "period";
            this.period.Value = new decimal( new int[] {
            99999,
            0,
            0,
            0} );
            // 
            // periodTypeFlow
            // 
            resources.ApplyResources( this.periodTypeFlow, "periodTypeFlow" );
            this.periodTypeFlow.Controls.Add( this.minutes );
            this.periodTypeFlow.Controls.Add( this.bars );
            this.periodTypeFlow.Name = "periodTypeFlow";
            // 
            // minutes
            // 
            resources.ApplyResources( this.minutes, "minutes" );
            this.minutes.Name = "minutes";
            this.minutes.TabStop = true;
            this.minutes.UseVisualStyleBackColor = true;
            // 
            // bars
            // 
            resources.ApplyResources( this.bars, "bars" );
            this.bars.Name = "bars";
            this.bars.TabStop = true;
            this.bars.UseVisualStyleBackColor = true;
            // 
            // lookBack
            // 
            resources.ApplyResources( this.lookBack, "lookBack" );
            this.lookBack.Name = "lookBack";
            this.lookBack.UseVisualStyleBackColor = true;
            // 
            // AdChartApvsDisplayForm
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.mainFlow );
            this.Controls.Add( this.buttonFlow );
            this.Name = "AdChartApvsDisplayForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.AdChartApvsDisplayForm_FormClosed );
            this.mainTable.ResumeLayout( false );
            this.mainTable.PerformLayout();
            this.buttonFlow.ResumeLayout( false );
            this.groupBox1.ResumeLayout( false );
            this.groupBox1.PerformLayout();
            this.mainFlow.ResumeLayout( false );
            this.mainFlow.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout( false );
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.period)).EndInit();
            this.periodTypeFlow.ResumeLayout( false );
            this.periodTypeFlow.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox apv;
        private System.Windows.Forms.CheckBox aad;
        private System.Windows.Forms.CheckBox wats;
        private System.Windows.Forms.CheckBox mts;
        private System.Windows.Forms.CheckBox abv;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.FlowLayoutPanel mainFlow;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label periodLabel;
        private System.Windows.Forms.NumericUpDown period;
        private System.Windows.Forms.FlowLayoutPanel periodTypeFlow;
        private System.Windows.Forms.RadioButton minutes;
        private System.Windows.Forms.RadioButton bars;
        private System.Windows.Forms.CheckBox lookBack;
    }
}
