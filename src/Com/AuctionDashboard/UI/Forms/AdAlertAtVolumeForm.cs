/*
 * Creates or edits one volume alert. The constructor fills the controls from the edited alert's
 * condition or from defaults, and OK builds a condition from the controls through newCondition,
 * then either writes it back to the edited alert or adds a new alert through Ad.AdAlerts. Presets
 * are read into the preset combo by loadPresets; choosing one copies its settings into the
 * controls, and save or delete rewrite the preset store and reload the combo. An action picked in
 * the advanced actions dialog or taken from a preset is held in setNewAction and newAction until
 * OK applies it. updateConditionControls keeps the enabled states consistent after any condition
 * change.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Com.CalriNo.Util;

    using AdR = Com.AuctionDashboard.Resources.AdResources;
    using Cond = Com.AuctionDashboard.UI.AdAlert.AdAlertCondition;
    using NT = NinjaTrader.Indicator;

    internal partial class AdAlertAtVolumeForm : Form {
        // Fields
        private NT.AuctionDashboard Ad;
        /// <summary>
        /// Null means a new alert is being created; otherwise this alert is changed in place when
        /// OK is pressed.
        /// </summary>
        private AdAlert editAlert;
        /// <summary>
        /// Read only when setNewAction is true; a null value then means the alert's action is
        /// cleared, not left as it was.
        /// </summary>
        private AdAlert.AdAlertAction newAction;
        /// <summary>
        /// Separates "leave the action untouched" (false) from "set the action to newAction, even
        /// if null" (true).
        /// </summary>
        private bool setNewAction = false;
        /// <summary>
        /// Set by the change handlers and reset in the Shown handler, so values filled in by the
        /// constructor do not count; it only picks the wording of the re-arm prompt.
        /// </summary>
        private bool dirtied = false;

        // A volume alert preset in the preset combo.
        private class PresetItem {
            /// <summary>
            /// Only its condition, message, sound path and action are copied into the form when
            /// chosen.
            /// </summary>
            internal AdAlert Alert;
            internal string Text;
            /// <summary>
            /// The combo box shows ToString, so Text is the label the user sees.
            /// </summary>
            public override string ToString() { return Text; }
        }

        // Methods (Internal)
        internal AdAlertAtVolumeForm(NT.AuctionDashboard ad) : this(ad, null) {
        }

        /// <summary>
        /// alert may be null for a new alert; the title, re-arm button and initial values depend on
        /// it.
        /// </summary>
        internal AdAlertAtVolumeForm(NT.AuctionDashboard ad, AdAlert alert) : base() {
            Ad = ad;
            editAlert = alert;

            InitializeComponent();

            Icon = AdR.Icon_AdSettings;
            Text = editAlert != null ? "Edit Alert At Volume" : "New Alert At Volume";
            okButton.Text = AdR.Button_OK_Text;
            cancelButton.Text = AdR.Button_Cancel_Text;
            testAbsorption.Text = AdR.VolumeDisplay_Absorption_Text;
            useTab.Text = AdR.VolumeDisplay_TabVolume_Text;
            // Item order matters: the selected index (0 total, 1 buy, 2 sell) is stored as
            // TickType by newCondition and restored by setTickType.
            tickTypeComboBox.Items.AddRange(new object[] { AdR.TickTypeBuySellFormatter_Total, AdR.TickTypeBuySellFormatter_Buy, AdR.TickTypeBuySellFormatter_Sell });
            tickTypeComboBox.SelectedIndex = 0;

            // Placeholder at index 0; the selection handler ignores index 0, so choosing it leaves
            // the sound path alone.
            soundDefaultComboBox.Items.Add("(Select:)");
            soundDefaultComboBox.Items.AddRange(AdAlert.GetDefaultSounds());
            soundDefaultComboBox.SelectedIndex = 0;

            loadPresets();

            if (editAlert != null) {
                // Re-arming is offered only when the edited alert has already fired.
                rearmButton.Enabled = editAlert.HasFired;
                messageTextBox.Text = editAlert.Message;
                soundTextBox.Text = editAlert.SoundPath;
                setFromCondition(editAlert.AlertCondition);
                if (editAlert.AlertAction != null) {
                    advancedActionsButton.Image = AdR.Image_CheckMark;
                }
            } else {
                rearmButton.Enabled = false;
                tradeVolume.Checked = true;
                autoLevel.Checked = true;
                // A new alert starts at a fixed level equal to the current filter size, clamped
                // into the numeric control's range.
                setFixedLevel(Ad.AdProps.Filter.FilterSize);
                soundTextBox.Text = AdAlerts.DefaultSoundPath;
            }
            // Selects the default entry whose text equals the sound path; with no match the combo
            // stays on the placeholder.
            selectDefaultSound();
            updateConditionControls();
        }

        // Methods (Private)
        private void selectDefaultSound() {
            foreach (Object defaultSoundStr in soundDefaultComboBox.Items) {
                // Exact, case-sensitive string comparison, so a differently written path to the
                // same file does not match.
                if (defaultSoundStr.ToString().Equals(soundTextBox.Text)) {
                    soundDefaultComboBox.SelectedItem = defaultSoundStr;
                    break;
                }
            }
        }

        private void setFixedLevel(long level) {
            // Assigning a NumericUpDown Value outside Minimum..Maximum throws, so the level is
            // clamped first; with a maximum of 1000, a level of 5000 becomes 1000.
            fixedLevelNumericUpDown.Value = Math.Max(fixedLevelNumericUpDown.Minimum, Math.Min(fixedLevelNumericUpDown.Maximum, level));
        }

        private void setTickType(int tickType) {
            // Any tick type other than 1 or 2, including negative values, falls back to index 0,
            // the total entry.
            tickTypeComboBox.SelectedIndex = tickType == 1 || tickType == 2 ? tickType : 0;
        }

        /// <summary>
        /// Session volume sets only the level; the tick type, absorption and tab controls keep
        /// whatever they already held.
        /// </summary>
        private void setFromCondition(Cond condition) {
            if (condition is Cond.TradeVolumeCondition) {
                Cond.TradeVolumeCondition c = (Cond.TradeVolumeCondition)condition;
                tradeVolume.Checked = true;
                // The auto radio shows whether the condition follows the filter size; the fixed
                // level is still loaded, so switching to fixed shows the stored value.
                autoLevel.Checked = c.TradeLevel == Cond.TradeVolumeCondition.TradeVolumeLevel.FilterSize;
                setFixedLevel(c.FixedLevel);
                setTickType(c.TickType);
                testAbsorption.Checked = c.TestAbsorption;
            } else if (condition is Cond.PriceVolumeCondition) {
                Cond.PriceVolumeCondition c = (Cond.PriceVolumeCondition)condition;
                priceVolume.Checked = true;
                autoLevel.Checked = c.PriceLevel == Cond.PriceVolumeCondition.PriceVolumeLevel.APV;
                setFixedLevel(c.FixedLevel);
                setTickType(c.TickType);
                testAbsorption.Checked = c.TestAbsorption;
                useTab.Checked = c.UseTab;
            } else if (condition is Cond.BarVolumeCondition) {
                Cond.BarVolumeCondition c = (Cond.BarVolumeCondition)condition;
                barVolume.Checked = true;
                autoLevel.Checked = c.BarLevel == Cond.BarVolumeCondition.BarVolumeLevel.ABV;
                setFixedLevel(c.FixedLevel);
                setTickType(c.TickType);
                testAbsorption.Checked = c.TestAbsorption;
                useTab.Checked = c.UseTab;
            } else if (condition is Cond.SessionVolumeCondition) {
                sessionVolume.Checked = true;
                autoLevel.Checked = false;
                setFixedLevel(((Cond.SessionVolumeCondition)condition).FixedLevel);
            }
            // The two level radios mirror each other; for a condition of none of the four types,
            // autoLevel keeps its earlier state.
            fixedLevel.Checked = !autoLevel.Checked;

            // Only conditions implementing ICanCloneOnFire carry clone settings; for others the
            // clone controls keep their values.
            if (condition is Cond.ICanCloneOnFire) {
                Cond.ICanCloneOnFire c = (Cond.ICanCloneOnFire)condition;
                cloneOnFire.Checked = c.CloneAlertOnEveryFire;
                // Clamped to 0..Maximum; with a maximum of 100, a stored limit of 500 shows as
                // 100.
                lingeringNumericUpDown.Value = Math.Max(0, Math.Min(lingeringNumericUpDown.Maximum, c.LingeringFiredClonesLimit));
                anyPrice.Checked = c.LimitFiredAlertsToAnyPrice;
            }
        }

        // The condition chosen in the form; null if none of the volume conditions is chosen.
        private Cond newCondition() {
            Cond condition;
            Cond.ICanCloneOnFire cloneCondition = null;
            // The fixed level is stored even when the automatic level is chosen, so it survives a
            // later switch to fixed.
            long level = (long)fixedLevelNumericUpDown.Value;
            int tickType = tickTypeComboBox.SelectedIndex;

            // The condition radios are checked in the order trade, price, bar, session, and the
            // first checked one decides the type.
            if (tradeVolume.Checked) {
                Cond.TradeVolumeCondition c = new Cond.TradeVolumeCondition();
                c.TradeLevel = autoLevel.Checked ? Cond.TradeVolumeCondition.TradeVolumeLevel.FilterSize : Cond.TradeVolumeCondition.TradeVolumeLevel.FixedLevel;
                c.FixedLevel = level;
                c.TickType = tickType;
                c.TestAbsorption = testAbsorption.Checked;
                condition = c;
                cloneCondition = c;
            } else if (priceVolume.Checked) {
                Cond.PriceVolumeCondition c = new Cond.PriceVolumeCondition();
                c.PriceLevel = autoLevel.Checked ? Cond.PriceVolumeCondition.PriceVolumeLevel.APV : Cond.PriceVolumeCondition.PriceVolumeLevel.FixedLevel;
                c.FixedLevel = level;
                c.TickType = tickType;
                c.TestAbsorption = testAbsorption.Checked;
                c.UseTab = useTab.Checked;
                condition = c;
                cloneCondition = c;
            } else if (barVolume.Checked) {
                Cond.BarVolumeCondition c = new Cond.BarVolumeCondition();
                c.BarLevel = autoLevel.Checked ? Cond.BarVolumeCondition.BarVolumeLevel.ABV : Cond.BarVolumeCondition.BarVolumeLevel.FixedLevel;
                c.FixedLevel = level;
                c.TickType = tickType;
                c.TestAbsorption = testAbsorption.Checked;
                c.UseTab = useTab.Checked;
                condition = c;
                cloneCondition = c;
            } else if (sessionVolume.Checked) {
                Cond.SessionVolumeCondition c = new Cond.SessionVolumeCondition();
                c.FixedLevel = level;
                // Session volume does not take part in cloning, so cloneCondition stays null and
                // the clone settings are not stored.
                condition = c;
            } else {
                // On null, saving a preset does nothing, OK keeps the edited alert's condition,
                // and a new alert receives null.
                return null;
            }

            if (cloneCondition != null) {
                cloneCondition.CloneAlertOnEveryFire = cloneOnFire.Checked;
                cloneCondition.LingeringFiredClonesLimit = (int)lingeringNumericUpDown.Value;
                cloneCondition.LimitFiredAlertsToAnyPrice = anyPrice.Checked;
                // Copying the group Guid keeps the new condition object tied to the clones already
                // fired from the edited alert; otherwise it keeps whatever AllClonesGuid it was
                // created with.
                if (editAlert != null && editAlert.AlertCondition is Cond.ICanCloneOnFire) {
                    // keep the link to the fired clones of the edited alert
                    cloneCondition.AllClonesGuid = ((Cond.ICanCloneOnFire)editAlert.AlertCondition).AllClonesGuid;
                }
            }
            return condition;
        }

        private void updateConditionControls() {
            bool isBarOrPrice = priceVolume.Checked || barVolume.Checked;
            bool hasAutoLevel = tradeVolume.Checked || isBarOrPrice;

            // The auto radio is labelled with the automatic level of the chosen type; session
            // volume has none, so its label is empty and the radio is disabled.
            autoLevel.Text = tradeVolume.Checked ? "Filter size" : priceVolume.Checked ? "Average price volume" : barVolume.Checked ? "Average bar volume" : "";
            autoLevel.Enabled = hasAutoLevel;
            if (sessionVolume.Checked) {
                // Session volume can only use a fixed level, so the fixed radio is forced on.
                fixedLevel.Checked = true;
            }
            fixedLevel.Enabled = hasAutoLevel || sessionVolume.Checked;
            // The level value can be edited only when the fixed level is both enabled and chosen.
            fixedLevelNumericUpDown.Enabled = fixedLevel.Enabled && fixedLevel.Checked;
            tickTypeComboBox.Enabled = testAbsorption.Enabled = hasAutoLevel;
            // The tab option applies only to price and bar volume, and is disabled while
            // absorption is tested.
            useTab.Enabled = isBarOrPrice && !testAbsorption.Checked;
            cloneOnFire.Enabled = hasAutoLevel;
            // The lingering limit and any-price options only matter when alerts clone on every
            // fire.
            lingeringNumericUpDown.Enabled = anyPrice.Enabled = hasAutoLevel && cloneOnFire.Checked;
        }

        /// <summary>
        /// Used for controls that change which condition options apply, so the enabled states are
        /// refreshed as well as marking the form changed.
        /// </summary>
        private void condition_Changed(object sender, EventArgs e) {
            dirtied = true;
            updateConditionControls();
        }

        private void dirtyValueChanged(object sender, EventArgs e) {
            dirtied = true;
        }

        private void loadPresets() {
            // Rebuilt from scratch each time, so after a save or delete the combo matches the
            // stored presets.
            presetComboBox.Items.Clear();
            presetComboBox.Items.Add("(Select:)");
            foreach (AdAlert preset in AdAlerts.GetVolumeAlertPresets(Ad)) {
                // The label reuses the condition radio texts; any condition that is not trade,
                // price or bar is shown as session volume.
                string name = preset.AlertCondition is Cond.TradeVolumeCondition ? tradeVolume.Text
                              : preset.AlertCondition is Cond.PriceVolumeCondition ? priceVolume.Text
                              : preset.AlertCondition is Cond.BarVolumeCondition ? barVolume.Text
                              : sessionVolume.Text;
                // A price preset with message "High" is shown as the price radio's text followed
                // by " - High"; with no message only the type name is shown.
                presetComboBox.Items.Add(new PresetItem { Alert = preset, Text = String.IsNullOrEmpty(preset.Message) ? name : name + " - " + preset.Message });
            }
            // Back on the placeholder with nothing selected, so delete is disabled.
            presetComboBox.SelectedIndex = 0;
            deletePresetButton.Enabled = false;
        }

        private void presetComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            PresetItem item = presetComboBox.SelectedItem as PresetItem;
            // Delete is enabled only for a real preset, not the placeholder.
            deletePresetButton.Enabled = item != null;
            if (item == null) {
                return;
            }
            setFromCondition(item.Alert.AlertCondition);
            messageTextBox.Text = item.Alert.Message;
            soundTextBox.Text = item.Alert.SoundPath;
            selectDefaultSound();
            // The preset's action replaces any pending one, even when it is null, and the check
            // mark is shown either way.
            setNewAction = true;
            newAction = item.Alert.AlertAction;
            advancedActionsButton.Image = AdR.Image_CheckMark;
            updateConditionControls();
        }

        private void savePresetButton_Click(object sender, EventArgs e) {
            Cond condition = newCondition();
            if (condition == null) {
                return;
            }
            AdAlert preset = new AdAlert();
            preset.Message = messageTextBox.Text;
            preset.SoundPath = soundTextBox.Text;
            preset.AlertCondition = condition;
            // Action precedence: one chosen in the dialog or from a preset, else the edited
            // alert's, else none.
            preset.AlertAction = setNewAction ? newAction : editAlert != null ? editAlert.AlertAction : null;
            AdAlerts.SaveVolumeAlertPreset(preset, Ad);
            loadPresets();
        }

        private void deletePresetButton_Click(object sender, EventArgs e) {
            List<AdAlert> presets = new List<AdAlert>();
            // Starts at 1 to skip the placeholder and keeps every preset except the selected one;
            // with placeholder, A, B, C and B selected (index 2), the store becomes A, C.
            for (int i = 1; i < presetComboBox.Items.Count; i++) {
                if (i != presetComboBox.SelectedIndex) {
                    presets.Add(((PresetItem)presetComboBox.Items[i]).Alert);
                }
            }
            AdAlerts.ReplaceAllVolumeAlertPresets(presets.ToArray(), Ad);
            loadPresets();
        }

        private void AdAlertAtVolumeForm_Shown(object sender, EventArgs e) {
            messageTextBox.Focus();
            // Cleared here so that events raised while the constructor set up the controls do not
            // count as user changes.
            dirtied = false;
        }

        private void AdAlertAtVolumeForm_FormClosed(object sender, FormClosedEventArgs e) {
            // The form is disposed as soon as it closes.
            Dispose();
        }

        private void okButton_Click(object sender, EventArgs e) {
            // Asks for confirmation when the sound path or the message is empty; answering No
            // returns and leaves the form open.
            if (String.IsNullOrEmpty(soundTextBox.Text) || String.IsNullOrEmpty(messageTextBox.Text)) {
                String text = String.IsNullOrEmpty(soundTextBox.Text)
                    ? String.IsNullOrEmpty(messageTextBox.Text)
                        ? "The alert has no message, and no sound selected. Create an alert with no message or sound?"
                        : "The alert has no sound selected. Create an alert with no sound?"
                    : "The alert has no message. Create an alert with no message?";

                System.Media.SystemSounds.Exclamation.Play();
                if (MessageBox.Show(Ad.AdChartForm, text, "Confirm Edit Alert",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.No) {
                    return;
                }
            }

            // Null when no condition radio is checked.
            Cond condition = newCondition();

            if (editAlert != null) {
                // Yes re-arms and then saves, No saves without re-arming, and Cancel returns
                // without saving anything.
                if (editAlert.HasFired) {
                    System.Media.SystemSounds.Exclamation.Play();
                    DialogResult answer = MessageBox.Show(Ad.AdChartForm, dirtied ?
                            "Do you want to re-arm this alert?" : "You haven't made any changes. Do you want to re-arm this alert?",
                            "Confirm Edit Alert", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (answer == DialogResult.Yes) {
                        Ad.AdAlerts.ReArmAlert(editAlert);
                    } else if (answer == DialogResult.Cancel) {
                        return;
                    }
                }
                editAlert.Message = messageTextBox.Text;
                editAlert.SoundPath = soundTextBox.Text;
                // A null condition leaves the edited alert's current condition in place.
                if (condition != null) {
                    editAlert.AlertCondition = condition;
                }
                if (setNewAction) {
                    editAlert.AlertAction = newAction;
                }
            } else {
                // The new alert takes the condition even when it is null.
                AdAlert newAlert = Ad.AdAlerts.NewAlert();
                newAlert.Message = messageTextBox.Text;
                newAlert.SoundPath = soundTextBox.Text;
                newAlert.AlertCondition = condition;
                if (setNewAction) {
                    newAlert.AlertAction = newAction;
                }
                Ad.AdAlerts.AddAlert(newAlert);
            }

            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            Close();
        }

        private void rearmButton_Click(object sender, EventArgs e) {
            if (editAlert != null && editAlert.HasFired) {
                Ad.AdAlerts.ReArmAlert(editAlert);
            }
            // Re-arming happens at once, not on OK, so pressing Cancel afterwards does not undo
            // it; the button can be used only once.
            rearmButton.Enabled = false;
            dirtied = true;
        }

        private void soundDefaultComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            dirtied = true;
            // The placeholder entry leaves the current path unchanged.
            if (soundDefaultComboBox.SelectedIndex != 0) {
                soundTextBox.Text = soundDefaultComboBox.SelectedItem.ToString();
            }
        }

        private void soundOffButton_Click(object sender, EventArgs e) {
            dirtied = true;
            // An empty path means no sound, and OK will ask for confirmation.
            soundTextBox.Text = "";
        }

        private void soundBrowseButton_Click(object sender, EventArgs e) {
            using (OpenFileDialog openSoundDialog = new OpenFileDialog()) {
                // The first filter, .wav files only, is the default.
                openSoundDialog.Filter = "Show Only Wav Sound Files|*.wav|Show All Files|*.*";
                openSoundDialog.FilterIndex = 1;
                openSoundDialog.Multiselect = false;
                if (openSoundDialog.ShowDialog(this) == DialogResult.OK) {
                    soundTextBox.Text = openSoundDialog.FileName;
                }
            }
        }

        private void soundTestButton_Click(object sender, EventArgs e) {
            // Errors while playing are logged and shown in a message box; the form stays open.
            try {
                Ad.PlaySound(soundTextBox.Text);
            } catch (Exception ex) {
                Ad.AdClientDebugger.UiLogger.LogAndPrint(ManagedLogger.LogLevel.Error, ex,
                    "Error playing sound file: ", ex.Message, " ", soundTextBox.Text);
                System.Media.SystemSounds.Exclamation.Play();
                MessageBox.Show(Ad.AdChartForm, "Error playing the sound: \"" + ex.Message + "\".", "Play Sound File Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void setSoundDefaultButton_Click(object sender, EventArgs e) {
            // The stored default becomes the starting sound path of alerts created later with this
            // form.
            AdAlerts.DefaultSoundPath = soundTextBox.Text;
        }

        private void advancedActionsButton_Click(object sender, EventArgs e) {
            AdAlertAdvancedActionsForm advForm;
            // The dialog opens with the pending action if one was set, else the edited alert's
            // action, else empty.
            if (setNewAction) {
                advForm = newAction != null ? new AdAlertAdvancedActionsForm(Ad, newAction) : new AdAlertAdvancedActionsForm(Ad);
            } else if (editAlert != null && editAlert.AlertAction != null) {
                advForm = new AdAlertAdvancedActionsForm(Ad, editAlert.AlertAction);
            } else {
                advForm = new AdAlertAdvancedActionsForm(Ad);
            }

            DialogResult result = advForm.ShowDialog(this);
            if (result == DialogResult.OK) {
                setNewAction = true;
                newAction = advForm.NewAction;
                advancedActionsButton.Image = AdR.Image_CheckMark;
            } else if (result == DialogResult.Abort) {
                setNewAction = true;
                newAction = null;
                advancedActionsButton.Image = AdR.Image_CheckMark;
            }

            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            advForm.Dispose();
        }

    } // AdAlertAtVolumeForm

} // Com.AuctionDashboard.UI.Forms
