using System.Windows.Forms;

using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard.UI.Forms {
    partial class AdShortcutKeyEditorForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = AdResourcesHub.GetComponentResourceManager(typeof(AdShortcutKeyEditorForm));
            this.mainTable = new System.Windows.Forms.TableLayoutPanel();
            this.modifiersLabel = new System.Windows.Forms.Label();
            this.modifiersFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.ctrlCheckBox = new System.Windows.Forms.CheckBox();
            this.shiftCheckBox = new System.Windows.Forms.CheckBox();
            this.altCheckBox = new System.Windows.Forms.CheckBox();
            this.keyLabel = new System.Windows.Forms.Label();
            this.keyComboBox = new System.Windows.Forms.ComboBox();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.recordButton = new System.Windows.Forms.Button();
            this.record = new System.Windows.Forms.TextBox();
            this.mainTable.SuspendLayout();
            this.modifiersFlow.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            this.SuspendLayout();
            // mainTable
            resources.ApplyResources(this.mainTable, "mainTable");
            this.mainTable.Controls.Add(this.modifiersLabel, 0, 0);
            this.mainTable.Controls.Add(this.modifiersFlow, 1, 0);
            this.mainTable.Controls.Add(this.keyLabel, 0, 1);
            this.mainTable.Controls.Add(this.keyComboBox, 1, 1);
            this.mainTable.Controls.Add(this.buttonFlow, 0, 3);
            this.mainTable.Controls.Add(this.recordButton, 0, 2);
            this.mainTable.Controls.Add(this.record, 1, 2);
            this.mainTable.Name = "mainTable";
            // modifiersLabel
            resources.ApplyResources(this.modifiersLabel, "modifiersLabel");
            this.modifiersLabel.Name = "modifiersLabel";
            // modifiersFlow
            resources.ApplyResources(this.modifiersFlow, "modifiersFlow");
            this.modifiersFlow.Controls.Add(this.ctrlCheckBox);
            this.modifiersFlow.Controls.Add(this.shiftCheckBox);
            this.modifiersFlow.Controls.Add(this.altCheckBox);
            this.modifiersFlow.Name = "modifiersFlow";
            // ctrlCheckBox
            resources.ApplyResources(this.ctrlCheckBox, "ctrlCheckBox");
            this.ctrlCheckBox.Name = "ctrlCheckBox";
            this.ctrlCheckBox.UseVisualStyleBackColor = true;
            // shiftCheckBox
            resources.ApplyResources(this.shiftCheckBox, "shiftCheckBox");
            this.shiftCheckBox.Name = "shiftCheckBox";
            this.shiftCheckBox.UseVisualStyleBackColor = true;
            // altCheckBox
            resources.ApplyResources(this.altCheckBox, "altCheckBox");
            this.altCheckBox.Name = "altCheckBox";
            this.altCheckBox.UseVisualStyleBackColor = true;
            // keyLabel
            resources.ApplyResources(this.keyLabel, "keyLabel");
            this.keyLabel.Name = "keyLabel";
            // keyComboBox
            resources.ApplyResources(this.keyComboBox, "keyComboBox");
            this.keyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.keyComboBox.FormattingEnabled = true;
            this.keyComboBox.Name = "keyComboBox";
            this.keyComboBox.Sorted = true;
            // buttonFlow
            resources.ApplyResources(this.buttonFlow, "buttonFlow");
            this.mainTable.SetColumnSpan(this.buttonFlow, 2);
            this.buttonFlow.Controls.Add(this.cancelButton);
            this.buttonFlow.Controls.Add(this.okButton);
            this.buttonFlow.Controls.Add(this.removeButton);
            this.buttonFlow.Name = "buttonFlow";
            // cancelButton
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // okButton
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // removeButton
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // recordButton
            resources.ApplyResources(this.recordButton, "recordButton");
            this.recordButton.Name = "recordButton";
            this.recordButton.UseVisualStyleBackColor = true;
            this.recordButton.Click += new System.EventHandler(this.recordButton_Click);
            // record
            resources.ApplyResources(this.record, "record");
            this.record.BackColor = System.Drawing.SystemColors.Info;
            this.record.ForeColor = System.Drawing.SystemColors.GrayText;
            this.record.Name = "record";
            this.record.ShortcutsEnabled = false;
            this.record.Click += new System.EventHandler(this.record_Click);
            this.record.DoubleClick += new System.EventHandler(this.record_DoubleClick);
            this.record.KeyDown += new System.Windows.Forms.KeyEventHandler(this.record_KeyDown);
            this.record.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.record_KeyPress);
            this.record.KeyUp += new System.Windows.Forms.KeyEventHandler(this.record_KeyUp);
            // AdShortcutKeyEditorForm
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainTable);
            this.Name = "AdShortcutKeyEditorForm";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.modifiersFlow.ResumeLayout(false);
            this.modifiersFlow.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TableLayoutPanel mainTable;
        private System.Windows.Forms.Label modifiersLabel;
        private System.Windows.Forms.FlowLayoutPanel modifiersFlow;
        private System.Windows.Forms.Label keyLabel;
        private System.Windows.Forms.ComboBox keyComboBox;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.CheckBox ctrlCheckBox;
        private System.Windows.Forms.CheckBox shiftCheckBox;
        private System.Windows.Forms.CheckBox altCheckBox;
        private System.Windows.Forms.Button recordButton;
        private System.Windows.Forms.TextBox record;
    }
}
