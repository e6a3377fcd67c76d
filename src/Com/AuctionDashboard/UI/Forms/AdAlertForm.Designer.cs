using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard.UI.Forms
{
    internal partial class AdAlertForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NumericUpDown price;
        private System.Windows.Forms.TextBox messageTextBox;
        private System.Windows.Forms.FlowLayoutPanel priceConditionFlow;
        private System.Windows.Forms.FlowLayoutPanel priceFlow;
        private System.Windows.Forms.FlowLayoutPanel soundPathFlow;
        private System.Windows.Forms.Label soundPathLabel;
        private System.Windows.Forms.TextBox soundTextBox;
        private System.Windows.Forms.FlowLayoutPanel soundDefaultFlow;
        private System.Windows.Forms.Label soundDefaultLabel;
        private System.Windows.Forms.ComboBox soundDefaultComboBox;
        private System.Windows.Forms.Button soundBrowseButton;
        private System.Windows.Forms.FlowLayoutPanel conditionRadioFlow;
        private System.Windows.Forms.RadioButton conditionWhenTouched;
        private System.Windows.Forms.RadioButton conditionWhenCrossed;
        private System.Windows.Forms.FlowLayoutPanel distanceFlow;
        private System.Windows.Forms.CheckBox distanceCheckBox;
        private System.Windows.Forms.NumericUpDown distanceNumericUpDown;
        private System.Windows.Forms.Label distanceTicksLabel;
        private System.Windows.Forms.FlowLayoutPanel bottomButtonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.FlowLayoutPanel soundButtonsFlow;
        private System.Windows.Forms.Button soundTestButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button soundOffButton;
        private System.Windows.Forms.CheckBox deleteWithMarkerCheckBox;
        private System.Windows.Forms.GroupBox priceGroup;
        private System.Windows.Forms.GroupBox messageGroup;
        private System.Windows.Forms.FlowLayoutPanel messageFlow;
        private System.Windows.Forms.GroupBox soundGroup;
        private System.Windows.Forms.FlowLayoutPanel soundInnerFlow;
        private System.Windows.Forms.GroupBox conditionGroup;
        private System.Windows.Forms.FlowLayoutPanel mainFlow;
        private System.Windows.Forms.Button rearmButton;
        private System.Windows.Forms.Button setSoundDefaultButton;
        private System.Windows.Forms.FlowLayoutPanel alertParamsFlow;
        private System.Windows.Forms.Button advancedActionsButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = AdResourcesHub.GetComponentResourceManager(typeof(AdAlertForm));
            this.bottomButtonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.rearmButton = new System.Windows.Forms.Button();
            this.messageTextBox = new System.Windows.Forms.TextBox();
            this.soundPathFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.soundPathLabel = new System.Windows.Forms.Label();
            this.soundTextBox = new System.Windows.Forms.TextBox();
            this.soundDefaultFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.soundDefaultLabel = new System.Windows.Forms.Label();
            this.soundDefaultComboBox = new System.Windows.Forms.ComboBox();
            this.soundButtonsFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.soundOffButton = new System.Windows.Forms.Button();
            this.soundBrowseButton = new System.Windows.Forms.Button();
            this.soundTestButton = new System.Windows.Forms.Button();
            this.setSoundDefaultButton = new System.Windows.Forms.Button();
            this.priceConditionFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.conditionRadioFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.conditionWhenTouched = new System.Windows.Forms.RadioButton();
            this.conditionWhenCrossed = new System.Windows.Forms.RadioButton();
            this.distanceFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.distanceCheckBox = new System.Windows.Forms.CheckBox();
            this.distanceNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.distanceTicksLabel = new System.Windows.Forms.Label();
            this.deleteWithMarkerCheckBox = new System.Windows.Forms.CheckBox();
            this.priceFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.price = new System.Windows.Forms.NumericUpDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.priceGroup = new System.Windows.Forms.GroupBox();
            this.messageGroup = new System.Windows.Forms.GroupBox();
            this.messageFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.soundGroup = new System.Windows.Forms.GroupBox();
            this.soundInnerFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.conditionGroup = new System.Windows.Forms.GroupBox();
            this.mainFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.alertParamsFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.advancedActionsButton = new System.Windows.Forms.Button();
            this.bottomButtonFlow.SuspendLayout();
            this.soundPathFlow.SuspendLayout();
            this.soundDefaultFlow.SuspendLayout();
            this.soundButtonsFlow.SuspendLayout();
            this.priceConditionFlow.SuspendLayout();
            this.conditionRadioFlow.SuspendLayout();
            this.distanceFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.distanceNumericUpDown)).BeginInit();
            this.priceFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.price)).BeginInit();
            this.priceGroup.SuspendLayout();
            this.messageGroup.SuspendLayout();
            this.messageFlow.SuspendLayout();
            this.soundGroup.SuspendLayout();
            this.soundInnerFlow.SuspendLayout();
            this.conditionGroup.SuspendLayout();
            this.mainFlow.SuspendLayout();
            this.alertParamsFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // bottomButtonFlow
            // 
            resources.ApplyResources(this.bottomButtonFlow, "bottomButtonFlow");
            this.bottomButtonFlow.Controls.Add(this.cancelButton);
            this.bottomButtonFlow.Controls.Add(this.okButton);
            this.bottomButtonFlow.Controls.Add(this.rearmButton);
            this.bottomButtonFlow.Name = "bottomButtonFlow";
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
            // rearmButton
            // 
            resources.ApplyResources(this.rearmButton, "rearmButton");
            this.rearmButton.Name = "rearmButton";
            this.rearmButton.UseVisualStyleBackColor = true;
            this.rearmButton.Click += new System.EventHandler(this.rearmButton_Click);
            // 
            // messageTextBox
            // 
            resources.ApplyResources(this.messageTextBox, "messageTextBox");
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.TextChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // soundPathFlow
            // 
            resources.ApplyResources(this.soundPathFlow, "soundPathFlow");
            this.soundPathFlow.Controls.Add(this.soundPathLabel);
            this.soundPathFlow.Controls.Add(this.soundTextBox);
            this.soundPathFlow.Name = "soundPathFlow";
            // 
            // soundPathLabel
            // 
            resources.ApplyResources(this.soundPathLabel, "soundPathLabel");
            this.soundPathLabel.Name = "soundPathLabel";
            // 
            // soundTextBox
            // 
            resources.ApplyResources(this.soundTextBox, "soundTextBox");
            this.soundTextBox.Name = "soundTextBox";
            this.soundTextBox.TextChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // soundDefaultFlow
            // 
            resources.ApplyResources(this.soundDefaultFlow, "soundDefaultFlow");
            this.soundDefaultFlow.Controls.Add(this.soundDefaultLabel);
            this.soundDefaultFlow.Controls.Add(this.soundDefaultComboBox);
            this.soundDefaultFlow.Name = "soundDefaultFlow";
            // 
            // soundDefaultLabel
            // 
            resources.ApplyResources(this.soundDefaultLabel, "soundDefaultLabel");
            this.soundDefaultLabel.Name = "soundDefaultLabel";
            // 
            // soundDefaultComboBox
            // 
            resources.ApplyResources(this.soundDefaultComboBox, "soundDefaultComboBox");
            this.soundDefaultComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.soundDefaultComboBox.FormattingEnabled = true;
            this.soundDefaultComboBox.Name = "soundDefaultComboBox";
            this.soundDefaultComboBox.SelectedIndexChanged += new System.EventHandler(this.soundDefaultComboBox_SelectedIndexChanged);
            // 
            // soundButtonsFlow
            // 
            resources.ApplyResources(this.soundButtonsFlow, "soundButtonsFlow");
            this.soundButtonsFlow.Controls.Add(this.soundOffButton);
            this.soundButtonsFlow.Controls.Add(this.soundBrowseButton);
            this.soundButtonsFlow.Controls.Add(this.soundTestButton);
            this.soundButtonsFlow.Controls.Add(this.setSoundDefaultButton);
            this.soundButtonsFlow.Name = "soundButtonsFlow";
            // 
            // soundOffButton
            // 
            resources.ApplyResources(this.soundOffButton, "soundOffButton");
            this.soundOffButton.Name = "soundOffButton";
            this.soundOffButton.UseVisualStyleBackColor = true;
            this.soundOffButton.Click += new System.EventHandler(this.soundOffButton_Click);
            // 
            // soundBrowseButton
            // 
            resources.ApplyResources(this.soundBrowseButton, "soundBrowseButton");
            this.soundBrowseButton.Name = "soundBrowseButton";
            this.soundBrowseButton.UseVisualStyleBackColor = true;
            this.soundBrowseButton.Click += new System.EventHandler(this.soundBrowseButton_Click);
            // 
            // soundTestButton
            // 
            resources.ApplyResources(this.soundTestButton, "soundTestButton");
            this.soundTestButton.Name = "soundTestButton";
            this.soundTestButton.UseVisualStyleBackColor = true;
            this.soundTestButton.Click += new System.EventHandler(this.soundTestButton_Click);
            // 
            // setSoundDefaultButton
            // 
            resources.ApplyResources(this.setSoundDefaultButton, "setSoundDefaultButton");
            this.setSoundDefaultButton.Name = "setSoundDefaultButton";
            this.setSoundDefaultButton.UseVisualStyleBackColor = true;
            this.setSoundDefaultButton.Click += new System.EventHandler(this.setSoundDefaultButton_Click);
            // 
            // priceConditionFlow
            // 
            resources.ApplyResources(this.priceConditionFlow, "priceConditionFlow");
            this.priceConditionFlow.Controls.Add(this.conditionRadioFlow);
            this.priceConditionFlow.Controls.Add(this.distanceFlow);
            this.priceConditionFlow.Name = "priceConditionFlow";
            // 
            // conditionRadioFlow
            // 
            resources.ApplyResources(this.conditionRadioFlow, "conditionRadioFlow");
            this.conditionRadioFlow.Controls.Add(this.conditionWhenTouched);
            this.conditionRadioFlow.Controls.Add(this.conditionWhenCrossed);
            this.conditionRadioFlow.Name = "conditionRadioFlow";
            // 
            // conditionWhenTouched
            // 
            resources.ApplyResources(this.conditionWhenTouched, "conditionWhenTouched");
            this.conditionWhenTouched.Checked = true;
            this.conditionWhenTouched.Name = "conditionWhenTouched";
            this.conditionWhenTouched.TabStop = true;
            this.toolTip1.SetToolTip(this.conditionWhenTouched, resources.GetString("conditionWhenTouched.ToolTip"));
            this.conditionWhenTouched.UseVisualStyleBackColor = true;
            this.conditionWhenTouched.CheckedChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // conditionWhenCrossed
            // 
            resources.ApplyResources(this.conditionWhenCrossed, "conditionWhenCrossed");
            this.conditionWhenCrossed.Name = "conditionWhenCrossed";
            this.conditionWhenCrossed.TabStop = true;
            this.toolTip1.SetToolTip(this.conditionWhenCrossed, resources.GetString("conditionWhenCrossed.ToolTip"));
            this.conditionWhenCrossed.UseVisualStyleBackColor = true;
            this.conditionWhenCrossed.CheckedChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // distanceFlow
            // 
            resources.ApplyResources(this.distanceFlow, "distanceFlow");
            this.distanceFlow.Controls.Add(this.distanceCheckBox);
            this.distanceFlow.Controls.Add(this.distanceNumericUpDown);
            this.distanceFlow.Controls.Add(this.distanceTicksLabel);
            this.distanceFlow.Name = "distanceFlow";
            // 
            // distanceCheckBox
            // 
            resources.ApplyResources(this.distanceCheckBox, "distanceCheckBox");
            this.distanceCheckBox.Name = "distanceCheckBox";
            this.distanceCheckBox.UseVisualStyleBackColor = true;
            this.distanceCheckBox.CheckedChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // distanceNumericUpDown
            // 
            resources.ApplyResources(this.distanceNumericUpDown, "distanceNumericUpDown");
            this.distanceNumericUpDown.Name = "distanceNumericUpDown";
            this.distanceNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.distanceNumericUpDown.ValueChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // distanceTicksLabel
            // 
            resources.ApplyResources(this.distanceTicksLabel, "distanceTicksLabel");
            this.distanceTicksLabel.Name = "distanceTicksLabel";
            // 
            // deleteWithMarkerCheckBox
            // 
            resources.ApplyResources(this.deleteWithMarkerCheckBox, "deleteWithMarkerCheckBox");
            this.deleteWithMarkerCheckBox.Name = "deleteWithMarkerCheckBox";
            this.deleteWithMarkerCheckBox.UseVisualStyleBackColor = true;
            this.deleteWithMarkerCheckBox.CheckedChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // priceFlow
            // 
            resources.ApplyResources(this.priceFlow, "priceFlow");
            this.priceFlow.Controls.Add(this.price);
            this.priceFlow.Name = "priceFlow";
            // 
            // price
            // 
            resources.ApplyResources(this.price, "price");
            this.price.DecimalPlaces = 3;
            this.price.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.price.Maximum = new decimal(new int[] {
            276447232,
            23283,
            0,
            0});
            this.price.Name = "price";
            this.price.ValueChanged += new System.EventHandler(this.dirtyValueChanged);
            // 
            // priceGroup
            // 
            resources.ApplyResources(this.priceGroup, "priceGroup");
            this.priceGroup.Controls.Add(this.priceFlow);
            this.priceGroup.Name = "priceGroup";
            this.priceGroup.TabStop = false;
            // 
            // messageGroup
            // 
            resources.ApplyResources(this.messageGroup, "messageGroup");
            this.messageGroup.Controls.Add(this.messageFlow);
            this.messageGroup.Name = "messageGroup";
            this.messageGroup.TabStop = false;
            // 
            // messageFlow
            // 
            resources.ApplyResources(this.messageFlow, "messageFlow");
            this.messageFlow.Controls.Add(this.messageTextBox);
            this.messageFlow.Name = "messageFlow";
            // 
            // soundGroup
            // 
            resources.ApplyResources(this.soundGroup, "soundGroup");
            this.soundGroup.Controls.Add(this.soundInnerFlow);
            this.soundGroup.Name = "soundGroup";
            this.soundGroup.TabStop = false;
            // 
            // soundInnerFlow
            // 
            resources.ApplyResources(this.soundInnerFlow, "soundInnerFlow");
            this.soundInnerFlow.Controls.Add(this.soundPathFlow);
            this.soundInnerFlow.Controls.Add(this.soundDefaultFlow);
            this.soundInnerFlow.Controls.Add(this.soundButtonsFlow);
            this.soundInnerFlow.Name = "soundInnerFlow";
            // 
            // conditionGroup
            // 
            resources.ApplyResources(this.conditionGroup, "conditionGroup");
            this.conditionGroup.Controls.Add(this.priceConditionFlow);
            this.conditionGroup.Name = "conditionGroup";
            this.conditionGroup.TabStop = false;
            // 
            // mainFlow
            // 
            resources.ApplyResources(this.mainFlow, "mainFlow");
            this.mainFlow.Controls.Add(this.alertParamsFlow);
            this.mainFlow.Controls.Add(this.messageGroup);
            this.mainFlow.Controls.Add(this.soundGroup);
            this.mainFlow.Controls.Add(this.advancedActionsButton);
            this.mainFlow.Controls.Add(this.deleteWithMarkerCheckBox);
            this.mainFlow.Controls.Add(this.bottomButtonFlow);
            this.mainFlow.Name = "mainFlow";
            // 
            // alertParamsFlow
            // 
            resources.ApplyResources(this.alertParamsFlow, "alertParamsFlow");
            this.alertParamsFlow.Controls.Add(this.priceGroup);
            this.alertParamsFlow.Controls.Add(this.conditionGroup);
            this.alertParamsFlow.Name = "alertParamsFlow";
            // 
            // advancedActionsButton
            // 
            resources.ApplyResources(this.advancedActionsButton, "advancedActionsButton");
            this.advancedActionsButton.Name = "advancedActionsButton";
            this.advancedActionsButton.UseVisualStyleBackColor = true;
            this.advancedActionsButton.Click += new System.EventHandler(this.advancedActionsButton_Click);
            // 
            // AdAlertForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainFlow);
            this.Name = "AdAlertForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdAlertForm_FormClosed);
            this.Shown += new System.EventHandler(this.AdAlertForm_Shown);
            this.bottomButtonFlow.ResumeLayout(false);
            this.bottomButtonFlow.PerformLayout();
            this.soundPathFlow.ResumeLayout(false);
            this.soundPathFlow.PerformLayout();
            this.soundDefaultFlow.ResumeLayout(false);
            this.soundDefaultFlow.PerformLayout();
            this.soundButtonsFlow.ResumeLayout(false);
            this.soundButtonsFlow.PerformLayout();
            this.priceConditionFlow.ResumeLayout(false);
            this.priceConditionFlow.PerformLayout();
            this.conditionRadioFlow.ResumeLayout(false);
            this.conditionRadioFlow.PerformLayout();
            this.distanceFlow.ResumeLayout(false);
            this.distanceFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.distanceNumericUpDown)).EndInit();
            this.priceFlow.ResumeLayout(false);
            this.priceFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.price)).EndInit();
            this.priceGroup.ResumeLayout(false);
            this.priceGroup.PerformLayout();
            this.messageGroup.ResumeLayout(false);
            this.messageGroup.PerformLayout();
            this.messageFlow.ResumeLayout(false);
            this.messageFlow.PerformLayout();
            this.soundGroup.ResumeLayout(false);
            this.soundGroup.PerformLayout();
            this.soundInnerFlow.ResumeLayout(false);
            this.soundInnerFlow.PerformLayout();
            this.conditionGroup.ResumeLayout(false);
            this.conditionGroup.PerformLayout();
            this.mainFlow.ResumeLayout(false);
            this.mainFlow.PerformLayout();
            this.alertParamsFlow.ResumeLayout(false);
            this.alertParamsFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
