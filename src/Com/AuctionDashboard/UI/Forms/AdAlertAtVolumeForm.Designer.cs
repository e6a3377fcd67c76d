namespace Com.AuctionDashboard.UI.Forms {
    partial class AdAlertAtVolumeForm {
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
            this.presetGroup = new System.Windows.Forms.GroupBox();
            this.presetFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.presetComboBox = new System.Windows.Forms.ComboBox();
            this.savePresetButton = new System.Windows.Forms.Button();
            this.deletePresetButton = new System.Windows.Forms.Button();
            this.conditionGroup = new System.Windows.Forms.GroupBox();
            this.conditionFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.conditionRadioFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.tradeVolume = new System.Windows.Forms.RadioButton();
            this.priceVolume = new System.Windows.Forms.RadioButton();
            this.barVolume = new System.Windows.Forms.RadioButton();
            this.sessionVolume = new System.Windows.Forms.RadioButton();
            this.levelFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.levelLabel = new System.Windows.Forms.Label();
            this.autoLevel = new System.Windows.Forms.RadioButton();
            this.fixedLevel = new System.Windows.Forms.RadioButton();
            this.fixedLevelNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.tickTypeFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.tickTypeLabel = new System.Windows.Forms.Label();
            this.tickTypeComboBox = new System.Windows.Forms.ComboBox();
            this.optionsFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.testAbsorption = new System.Windows.Forms.CheckBox();
            this.useTab = new System.Windows.Forms.CheckBox();
            this.repeatGroup = new System.Windows.Forms.GroupBox();
            this.repeatFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cloneOnFire = new System.Windows.Forms.CheckBox();
            this.lingeringFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.lingeringLabel = new System.Windows.Forms.Label();
            this.lingeringNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.anyPrice = new System.Windows.Forms.CheckBox();
            this.messageGroup = new System.Windows.Forms.GroupBox();
            this.messageTextBox = new System.Windows.Forms.TextBox();
            this.soundGroup = new System.Windows.Forms.GroupBox();
            this.soundFlow = new System.Windows.Forms.FlowLayoutPanel();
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
            this.buttonTable = new System.Windows.Forms.TableLayoutPanel();
            this.leftButtonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.advancedActionsButton = new System.Windows.Forms.Button();
            this.rearmButton = new System.Windows.Forms.Button();
            this.buttonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainTable.SuspendLayout();
            this.presetGroup.SuspendLayout();
            this.presetFlow.SuspendLayout();
            this.conditionGroup.SuspendLayout();
            this.conditionFlow.SuspendLayout();
            this.conditionRadioFlow.SuspendLayout();
            this.levelFlow.SuspendLayout();
            this.tickTypeFlow.SuspendLayout();
            this.optionsFlow.SuspendLayout();
            this.repeatGroup.SuspendLayout();
            this.repeatFlow.SuspendLayout();
            this.lingeringFlow.SuspendLayout();
            this.messageGroup.SuspendLayout();
            this.soundGroup.SuspendLayout();
            this.soundFlow.SuspendLayout();
            this.soundPathFlow.SuspendLayout();
            this.soundDefaultFlow.SuspendLayout();
            this.soundButtonsFlow.SuspendLayout();
            this.buttonTable.SuspendLayout();
            this.leftButtonFlow.SuspendLayout();
            this.buttonFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fixedLevelNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lingeringNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTable
            // 
            this.mainTable.AutoSize = true;
            this.mainTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainTable.ColumnCount = 1;
            this.mainTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTable.Controls.Add(this.presetGroup, 0, 0);
            this.mainTable.Controls.Add(this.conditionGroup, 0, 1);
            this.mainTable.Controls.Add(this.repeatGroup, 0, 2);
            this.mainTable.Controls.Add(this.messageGroup, 0, 3);
            this.mainTable.Controls.Add(this.soundGroup, 0, 4);
            this.mainTable.Controls.Add(this.buttonTable, 0, 5);
            this.mainTable.RowCount = 6;
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTable.Location = new System.Drawing.Point(6, 6);
            this.mainTable.Name = "mainTable";
            // 
            // presetGroup
            // 
            this.presetGroup.AutoSize = true;
            this.presetGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.presetGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.presetGroup.Controls.Add(this.presetFlow);
            this.presetGroup.TabStop = false;
            this.presetGroup.Text = "Presets";
            this.presetGroup.Name = "presetGroup";
            // 
            // presetFlow
            // 
            this.presetFlow.AutoSize = true;
            this.presetFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.presetFlow.Controls.Add(this.presetComboBox);
            this.presetFlow.Controls.Add(this.savePresetButton);
            this.presetFlow.Controls.Add(this.deletePresetButton);
            this.presetFlow.WrapContents = false;
            this.presetFlow.Location = new System.Drawing.Point(6, 19);
            this.presetFlow.Name = "presetFlow";
            // 
            // presetComboBox
            // 
            this.presetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.presetComboBox.FormattingEnabled = true;
            this.presetComboBox.Size = new System.Drawing.Size(220, 21);
            this.presetComboBox.SelectedIndexChanged += new System.EventHandler(this.presetComboBox_SelectedIndexChanged);
            this.presetComboBox.Name = "presetComboBox";
            // 
            // savePresetButton
            // 
            this.savePresetButton.AutoSize = true;
            this.savePresetButton.Size = new System.Drawing.Size(75, 23);
            this.savePresetButton.Text = "Save As Preset";
            this.savePresetButton.UseVisualStyleBackColor = true;
            this.savePresetButton.Click += new System.EventHandler(this.savePresetButton_Click);
            this.savePresetButton.Name = "savePresetButton";
            // 
            // deletePresetButton
            // 
            this.deletePresetButton.AutoSize = true;
            this.deletePresetButton.Size = new System.Drawing.Size(75, 23);
            this.deletePresetButton.Text = "Delete Preset";
            this.deletePresetButton.UseVisualStyleBackColor = true;
            this.deletePresetButton.Click += new System.EventHandler(this.deletePresetButton_Click);
            this.deletePresetButton.Name = "deletePresetButton";
            // 
            // conditionGroup
            // 
            this.conditionGroup.AutoSize = true;
            this.conditionGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.conditionGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.conditionGroup.Controls.Add(this.conditionFlow);
            this.conditionGroup.TabStop = false;
            this.conditionGroup.Text = "Condition";
            this.conditionGroup.Name = "conditionGroup";
            // 
            // conditionFlow
            // 
            this.conditionFlow.AutoSize = true;
            this.conditionFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.conditionFlow.Controls.Add(this.conditionRadioFlow);
            this.conditionFlow.Controls.Add(this.levelFlow);
            this.conditionFlow.Controls.Add(this.tickTypeFlow);
            this.conditionFlow.Controls.Add(this.optionsFlow);
            this.conditionFlow.WrapContents = false;
            this.conditionFlow.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.conditionFlow.Location = new System.Drawing.Point(6, 19);
            this.conditionFlow.Name = "conditionFlow";
            // 
            // conditionRadioFlow
            // 
            this.conditionRadioFlow.AutoSize = true;
            this.conditionRadioFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.conditionRadioFlow.Controls.Add(this.tradeVolume);
            this.conditionRadioFlow.Controls.Add(this.priceVolume);
            this.conditionRadioFlow.Controls.Add(this.barVolume);
            this.conditionRadioFlow.Controls.Add(this.sessionVolume);
            this.conditionRadioFlow.WrapContents = false;
            this.conditionRadioFlow.Name = "conditionRadioFlow";
            // 
            // tradeVolume
            // 
            this.tradeVolume.AutoSize = true;
            this.tradeVolume.Text = "Trade volume";
            this.tradeVolume.UseVisualStyleBackColor = true;
            this.tradeVolume.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.tradeVolume.Name = "tradeVolume";
            // 
            // priceVolume
            // 
            this.priceVolume.AutoSize = true;
            this.priceVolume.Text = "Volume at a price";
            this.priceVolume.UseVisualStyleBackColor = true;
            this.priceVolume.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.priceVolume.Name = "priceVolume";
            // 
            // barVolume
            // 
            this.barVolume.AutoSize = true;
            this.barVolume.Text = "Bar volume";
            this.barVolume.UseVisualStyleBackColor = true;
            this.barVolume.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.barVolume.Name = "barVolume";
            // 
            // sessionVolume
            // 
            this.sessionVolume.AutoSize = true;
            this.sessionVolume.Text = "Session volume";
            this.sessionVolume.UseVisualStyleBackColor = true;
            this.sessionVolume.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.sessionVolume.Name = "sessionVolume";
            // 
            // levelFlow
            // 
            this.levelFlow.AutoSize = true;
            this.levelFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.levelFlow.Controls.Add(this.levelLabel);
            this.levelFlow.Controls.Add(this.autoLevel);
            this.levelFlow.Controls.Add(this.fixedLevel);
            this.levelFlow.Controls.Add(this.fixedLevelNumericUpDown);
            this.levelFlow.WrapContents = false;
            this.levelFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.levelFlow.Name = "levelFlow";
            // 
            // levelLabel
            // 
            this.levelLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.levelLabel.AutoSize = true;
            this.levelLabel.MinimumSize = new System.Drawing.Size(80, 0);
            this.levelLabel.Text = "Volume level:";
            this.levelLabel.Name = "levelLabel";
            // 
            // autoLevel
            // 
            this.autoLevel.AutoSize = true;
            this.autoLevel.UseVisualStyleBackColor = true;
            this.autoLevel.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.autoLevel.Name = "autoLevel";
            // 
            // fixedLevel
            // 
            this.fixedLevel.AutoSize = true;
            this.fixedLevel.Text = "Fixed:";
            this.fixedLevel.UseVisualStyleBackColor = true;
            this.fixedLevel.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.fixedLevel.Name = "fixedLevel";
            // 
            // fixedLevelNumericUpDown
            // 
            this.fixedLevelNumericUpDown.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.fixedLevelNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.fixedLevelNumericUpDown.Size = new System.Drawing.Size(90, 20);
            this.fixedLevelNumericUpDown.ThousandsSeparator = true;
            this.fixedLevelNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.fixedLevelNumericUpDown.ValueChanged += new System.EventHandler(this.dirtyValueChanged);
            this.fixedLevelNumericUpDown.Name = "fixedLevelNumericUpDown";
            // 
            // tickTypeFlow
            // 
            this.tickTypeFlow.AutoSize = true;
            this.tickTypeFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tickTypeFlow.Controls.Add(this.tickTypeLabel);
            this.tickTypeFlow.Controls.Add(this.tickTypeComboBox);
            this.tickTypeFlow.WrapContents = false;
            this.tickTypeFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.tickTypeFlow.Name = "tickTypeFlow";
            // 
            // tickTypeLabel
            // 
            this.tickTypeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tickTypeLabel.AutoSize = true;
            this.tickTypeLabel.MinimumSize = new System.Drawing.Size(80, 0);
            this.tickTypeLabel.Text = "Tick type:";
            this.tickTypeLabel.Name = "tickTypeLabel";
            // 
            // tickTypeComboBox
            // 
            this.tickTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tickTypeComboBox.FormattingEnabled = true;
            this.tickTypeComboBox.Size = new System.Drawing.Size(100, 21);
            this.tickTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.dirtyValueChanged);
            this.tickTypeComboBox.Name = "tickTypeComboBox";
            // 
            // optionsFlow
            // 
            this.optionsFlow.AutoSize = true;
            this.optionsFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.optionsFlow.Controls.Add(this.testAbsorption);
            this.optionsFlow.Controls.Add(this.useTab);
            this.optionsFlow.WrapContents = false;
            this.optionsFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.optionsFlow.Name = "optionsFlow";
            // 
            // testAbsorption
            // 
            this.testAbsorption.AutoSize = true;
            this.testAbsorption.UseVisualStyleBackColor = true;
            this.testAbsorption.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.testAbsorption.Name = "testAbsorption";
            // 
            // useTab
            // 
            this.useTab.AutoSize = true;
            this.useTab.UseVisualStyleBackColor = true;
            this.useTab.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.useTab.Name = "useTab";
            // 
            // repeatGroup
            // 
            this.repeatGroup.AutoSize = true;
            this.repeatGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.repeatGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.repeatGroup.Controls.Add(this.repeatFlow);
            this.repeatGroup.TabStop = false;
            this.repeatGroup.Text = "Repeat";
            this.repeatGroup.Name = "repeatGroup";
            // 
            // repeatFlow
            // 
            this.repeatFlow.AutoSize = true;
            this.repeatFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.repeatFlow.Controls.Add(this.cloneOnFire);
            this.repeatFlow.Controls.Add(this.lingeringFlow);
            this.repeatFlow.Controls.Add(this.anyPrice);
            this.repeatFlow.WrapContents = false;
            this.repeatFlow.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.repeatFlow.Location = new System.Drawing.Point(6, 19);
            this.repeatFlow.Name = "repeatFlow";
            // 
            // cloneOnFire
            // 
            this.cloneOnFire.AutoSize = true;
            this.cloneOnFire.Text = "Re-arm a copy of the alert every time it fires";
            this.cloneOnFire.UseVisualStyleBackColor = true;
            this.cloneOnFire.CheckedChanged += new System.EventHandler(this.condition_Changed);
            this.cloneOnFire.Name = "cloneOnFire";
            // 
            // lingeringFlow
            // 
            this.lingeringFlow.AutoSize = true;
            this.lingeringFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.lingeringFlow.Controls.Add(this.lingeringLabel);
            this.lingeringFlow.Controls.Add(this.lingeringNumericUpDown);
            this.lingeringFlow.WrapContents = false;
            this.lingeringFlow.Margin = new System.Windows.Forms.Padding(17, 0, 0, 0);
            this.lingeringFlow.Name = "lingeringFlow";
            // 
            // lingeringLabel
            // 
            this.lingeringLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lingeringLabel.AutoSize = true;
            this.lingeringLabel.Text = "Fired alerts kept:";
            this.lingeringLabel.Name = "lingeringLabel";
            // 
            // lingeringNumericUpDown
            // 
            this.lingeringNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.lingeringNumericUpDown.Size = new System.Drawing.Size(60, 20);
            this.lingeringNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.lingeringNumericUpDown.ValueChanged += new System.EventHandler(this.dirtyValueChanged);
            this.lingeringNumericUpDown.Name = "lingeringNumericUpDown";
            // 
            // anyPrice
            // 
            this.anyPrice.AutoSize = true;
            this.anyPrice.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            this.anyPrice.Text = "Count fired alerts at all prices, not per price";
            this.anyPrice.UseVisualStyleBackColor = true;
            this.anyPrice.CheckedChanged += new System.EventHandler(this.dirtyValueChanged);
            this.anyPrice.Name = "anyPrice";
            // 
            // messageGroup
            // 
            this.messageGroup.AutoSize = true;
            this.messageGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.messageGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.messageGroup.Controls.Add(this.messageTextBox);
            this.messageGroup.TabStop = false;
            this.messageGroup.Text = "Message";
            this.messageGroup.Name = "messageGroup";
            // 
            // messageTextBox
            // 
            this.messageTextBox.Location = new System.Drawing.Point(6, 19);
            this.messageTextBox.Size = new System.Drawing.Size(360, 20);
            this.messageTextBox.TextChanged += new System.EventHandler(this.dirtyValueChanged);
            this.messageTextBox.Name = "messageTextBox";
            // 
            // soundGroup
            // 
            this.soundGroup.AutoSize = true;
            this.soundGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.soundGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.soundGroup.Controls.Add(this.soundFlow);
            this.soundGroup.TabStop = false;
            this.soundGroup.Text = "Sound";
            this.soundGroup.Name = "soundGroup";
            // 
            // soundFlow
            // 
            this.soundFlow.AutoSize = true;
            this.soundFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.soundFlow.Controls.Add(this.soundPathFlow);
            this.soundFlow.Controls.Add(this.soundDefaultFlow);
            this.soundFlow.Controls.Add(this.soundButtonsFlow);
            this.soundFlow.WrapContents = false;
            this.soundFlow.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.soundFlow.Location = new System.Drawing.Point(6, 19);
            this.soundFlow.Name = "soundFlow";
            // 
            // soundPathFlow
            // 
            this.soundPathFlow.AutoSize = true;
            this.soundPathFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.soundPathFlow.Controls.Add(this.soundPathLabel);
            this.soundPathFlow.Controls.Add(this.soundTextBox);
            this.soundPathFlow.WrapContents = false;
            this.soundPathFlow.Name = "soundPathFlow";
            // 
            // soundPathLabel
            // 
            this.soundPathLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.soundPathLabel.AutoSize = true;
            this.soundPathLabel.MinimumSize = new System.Drawing.Size(80, 0);
            this.soundPathLabel.Text = "Sound file:";
            this.soundPathLabel.Name = "soundPathLabel";
            // 
            // soundTextBox
            // 
            this.soundTextBox.Size = new System.Drawing.Size(260, 20);
            this.soundTextBox.TextChanged += new System.EventHandler(this.dirtyValueChanged);
            this.soundTextBox.Name = "soundTextBox";
            // 
            // soundDefaultFlow
            // 
            this.soundDefaultFlow.AutoSize = true;
            this.soundDefaultFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.soundDefaultFlow.Controls.Add(this.soundDefaultLabel);
            this.soundDefaultFlow.Controls.Add(this.soundDefaultComboBox);
            this.soundDefaultFlow.WrapContents = false;
            this.soundDefaultFlow.Name = "soundDefaultFlow";
            // 
            // soundDefaultLabel
            // 
            this.soundDefaultLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.soundDefaultLabel.AutoSize = true;
            this.soundDefaultLabel.MinimumSize = new System.Drawing.Size(80, 0);
            this.soundDefaultLabel.Text = "Sounds:";
            this.soundDefaultLabel.Name = "soundDefaultLabel";
            // 
            // soundDefaultComboBox
            // 
            this.soundDefaultComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.soundDefaultComboBox.FormattingEnabled = true;
            this.soundDefaultComboBox.Size = new System.Drawing.Size(260, 21);
            this.soundDefaultComboBox.SelectedIndexChanged += new System.EventHandler(this.soundDefaultComboBox_SelectedIndexChanged);
            this.soundDefaultComboBox.Name = "soundDefaultComboBox";
            // 
            // soundButtonsFlow
            // 
            this.soundButtonsFlow.AutoSize = true;
            this.soundButtonsFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.soundButtonsFlow.Controls.Add(this.soundOffButton);
            this.soundButtonsFlow.Controls.Add(this.soundBrowseButton);
            this.soundButtonsFlow.Controls.Add(this.soundTestButton);
            this.soundButtonsFlow.Controls.Add(this.setSoundDefaultButton);
            this.soundButtonsFlow.WrapContents = false;
            this.soundButtonsFlow.Name = "soundButtonsFlow";
            // 
            // soundOffButton
            // 
            this.soundOffButton.AutoSize = true;
            this.soundOffButton.Size = new System.Drawing.Size(75, 23);
            this.soundOffButton.Text = "Off";
            this.soundOffButton.UseVisualStyleBackColor = true;
            this.soundOffButton.Click += new System.EventHandler(this.soundOffButton_Click);
            this.soundOffButton.Name = "soundOffButton";
            // 
            // soundBrowseButton
            // 
            this.soundBrowseButton.AutoSize = true;
            this.soundBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.soundBrowseButton.Text = "Browse...";
            this.soundBrowseButton.UseVisualStyleBackColor = true;
            this.soundBrowseButton.Click += new System.EventHandler(this.soundBrowseButton_Click);
            this.soundBrowseButton.Name = "soundBrowseButton";
            // 
            // soundTestButton
            // 
            this.soundTestButton.AutoSize = true;
            this.soundTestButton.Size = new System.Drawing.Size(75, 23);
            this.soundTestButton.Text = "Test";
            this.soundTestButton.UseVisualStyleBackColor = true;
            this.soundTestButton.Click += new System.EventHandler(this.soundTestButton_Click);
            this.soundTestButton.Name = "soundTestButton";
            // 
            // setSoundDefaultButton
            // 
            this.setSoundDefaultButton.AutoSize = true;
            this.setSoundDefaultButton.Size = new System.Drawing.Size(75, 23);
            this.setSoundDefaultButton.Text = "Set As Default";
            this.setSoundDefaultButton.UseVisualStyleBackColor = true;
            this.setSoundDefaultButton.Click += new System.EventHandler(this.setSoundDefaultButton_Click);
            this.setSoundDefaultButton.Name = "setSoundDefaultButton";
            // 
            // buttonTable
            // 
            this.buttonTable.AutoSize = true;
            this.buttonTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonTable.ColumnCount = 2;
            this.buttonTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonTable.Controls.Add(this.leftButtonFlow, 0, 0);
            this.buttonTable.Controls.Add(this.buttonFlow, 1, 0);
            this.buttonTable.RowCount = 1;
            this.buttonTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.buttonTable.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.buttonTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTable.Name = "buttonTable";
            // 
            // leftButtonFlow
            // 
            this.leftButtonFlow.AutoSize = true;
            this.leftButtonFlow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.leftButtonFlow.Controls.Add(this.advancedActionsButton);
            this.leftButtonFlow.Controls.Add(this.rearmButton);
            this.leftButtonFlow.WrapContents = false;
            this.leftButtonFlow.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.leftButtonFlow.Name = "leftButtonFlow";
            // 
            // advancedActionsButton
            // 
            this.advancedActionsButton.AutoSize = true;
            this.advancedActionsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.advancedActionsButton.Size = new System.Drawing.Size(75, 23);
            this.advancedActionsButton.Text = "Advanced Actions...";
            this.advancedActionsButton.UseVisualStyleBackColor = true;
            this.advancedActionsButton.Click += new System.EventHandler(this.advancedActionsButton_Click);
            this.advancedActionsButton.Name = "advancedActionsButton";
            // 
            // rearmButton
            // 
            this.rearmButton.AutoSize = true;
            this.rearmButton.Size = new System.Drawing.Size(75, 23);
            this.rearmButton.Text = "Re-Arm";
            this.rearmButton.UseVisualStyleBackColor = true;
            this.rearmButton.Click += new System.EventHandler(this.rearmButton_Click);
            this.rearmButton.Name = "rearmButton";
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
            // AdAlertAtVolumeForm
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
            this.Text = "New Alert At Volume";
            this.Shown += new System.EventHandler(this.AdAlertAtVolumeForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdAlertAtVolumeForm_FormClosed);
            this.Name = "AdAlertAtVolumeForm";
            this.mainTable.ResumeLayout(false);
            this.mainTable.PerformLayout();
            this.presetGroup.ResumeLayout(false);
            this.presetGroup.PerformLayout();
            this.presetFlow.ResumeLayout(false);
            this.presetFlow.PerformLayout();
            this.conditionGroup.ResumeLayout(false);
            this.conditionGroup.PerformLayout();
            this.conditionFlow.ResumeLayout(false);
            this.conditionFlow.PerformLayout();
            this.conditionRadioFlow.ResumeLayout(false);
            this.conditionRadioFlow.PerformLayout();
            this.levelFlow.ResumeLayout(false);
            this.levelFlow.PerformLayout();
            this.tickTypeFlow.ResumeLayout(false);
            this.tickTypeFlow.PerformLayout();
            this.optionsFlow.ResumeLayout(false);
            this.optionsFlow.PerformLayout();
            this.repeatGroup.ResumeLayout(false);
            this.repeatGroup.PerformLayout();
            this.repeatFlow.ResumeLayout(false);
            this.repeatFlow.PerformLayout();
            this.lingeringFlow.ResumeLayout(false);
            this.lingeringFlow.PerformLayout();
            this.messageGroup.ResumeLayout(false);
            this.messageGroup.PerformLayout();
            this.soundGroup.ResumeLayout(false);
            this.soundGroup.PerformLayout();
            this.soundFlow.ResumeLayout(false);
            this.soundFlow.PerformLayout();
            this.soundPathFlow.ResumeLayout(false);
            this.soundPathFlow.PerformLayout();
            this.soundDefaultFlow.ResumeLayout(false);
            this.soundDefaultFlow.PerformLayout();
            this.soundButtonsFlow.ResumeLayout(false);
            this.soundButtonsFlow.PerformLayout();
            this.buttonTable.ResumeLayout(false);
            this.buttonTable.PerformLayout();
            this.leftButtonFlow.ResumeLayout(false);
            this.leftButtonFlow.PerformLayout();
            this.buttonFlow.ResumeLayout(false);
            this.buttonFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fixedLevelNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lingeringNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTable;
        private System.Windows.Forms.GroupBox presetGroup;
        private System.Windows.Forms.FlowLayoutPanel presetFlow;
        private System.Windows.Forms.ComboBox presetComboBox;
        private System.Windows.Forms.Button savePresetButton;
        private System.Windows.Forms.Button deletePresetButton;
        private System.Windows.Forms.GroupBox conditionGroup;
        private System.Windows.Forms.FlowLayoutPanel conditionFlow;
        private System.Windows.Forms.FlowLayoutPanel conditionRadioFlow;
        private System.Windows.Forms.RadioButton tradeVolume;
        private System.Windows.Forms.RadioButton priceVolume;
        private System.Windows.Forms.RadioButton barVolume;
        private System.Windows.Forms.RadioButton sessionVolume;
        private System.Windows.Forms.FlowLayoutPanel levelFlow;
        private System.Windows.Forms.Label levelLabel;
        private System.Windows.Forms.RadioButton autoLevel;
        private System.Windows.Forms.RadioButton fixedLevel;
        private System.Windows.Forms.NumericUpDown fixedLevelNumericUpDown;
        private System.Windows.Forms.FlowLayoutPanel tickTypeFlow;
        private System.Windows.Forms.Label tickTypeLabel;
        private System.Windows.Forms.ComboBox tickTypeComboBox;
        private System.Windows.Forms.FlowLayoutPanel optionsFlow;
        private System.Windows.Forms.CheckBox testAbsorption;
        private System.Windows.Forms.CheckBox useTab;
        private System.Windows.Forms.GroupBox repeatGroup;
        private System.Windows.Forms.FlowLayoutPanel repeatFlow;
        private System.Windows.Forms.CheckBox cloneOnFire;
        private System.Windows.Forms.FlowLayoutPanel lingeringFlow;
        private System.Windows.Forms.Label lingeringLabel;
        private System.Windows.Forms.NumericUpDown lingeringNumericUpDown;
        private System.Windows.Forms.CheckBox anyPrice;
        private System.Windows.Forms.GroupBox messageGroup;
        private System.Windows.Forms.TextBox messageTextBox;
        private System.Windows.Forms.GroupBox soundGroup;
        private System.Windows.Forms.FlowLayoutPanel soundFlow;
        private System.Windows.Forms.FlowLayoutPanel soundPathFlow;
        private System.Windows.Forms.Label soundPathLabel;
        private System.Windows.Forms.TextBox soundTextBox;
        private System.Windows.Forms.FlowLayoutPanel soundDefaultFlow;
        private System.Windows.Forms.Label soundDefaultLabel;
        private System.Windows.Forms.ComboBox soundDefaultComboBox;
        private System.Windows.Forms.FlowLayoutPanel soundButtonsFlow;
        private System.Windows.Forms.Button soundOffButton;
        private System.Windows.Forms.Button soundBrowseButton;
        private System.Windows.Forms.Button soundTestButton;
        private System.Windows.Forms.Button setSoundDefaultButton;
        private System.Windows.Forms.TableLayoutPanel buttonTable;
        private System.Windows.Forms.FlowLayoutPanel leftButtonFlow;
        private System.Windows.Forms.Button advancedActionsButton;
        private System.Windows.Forms.Button rearmButton;
        private System.Windows.Forms.FlowLayoutPanel buttonFlow;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }
}
