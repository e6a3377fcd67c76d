/*
 * Lets the user build a keyboard shortcut from three modifier check boxes and a key list, or
 * record one by pressing it in a text box, and returns it through ChosenKeys. Both entry routes
 * meet in setControlsFromKeys, and the OK path reads the controls back with getKeysFromControls
 * and checks the result with AdShortcutKeys.IsValidShortcut. ChosenKeys changes only when the
 * dialog closes through the OK, Cancel or Remove buttons. Recording does not change it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Windows.Forms;

using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard.UI.Forms {
    internal partial class AdShortcutKeyEditorForm : Form {
        internal AdShortcutKeyEditorForm(Icon icon) : base() {
            InitializeComponent();
            Icon = icon;

            // Until a button closes the dialog, ChosenKeys stays Keys.None, or the preset value
            // when the two-argument constructor is used.
            ChosenKeys = Keys.None;
            // The isRecording getter unboxes record.Tag, so Tag must hold a bool before any click
            // or key event reads it.
            isRecording = false;
            record.SelectionLength = 0;

            // The list holds keys without modifier bits. The modifiers come only from the check
            // boxes.
            List<Keys> l = AdShortcutKeys.ListAllKeysWithoutModifiersAndIllegalShortcutKeys();
            object[] a = new object[l.Count];
            int i = 0;
            foreach (Keys k in l) {
                a [i++] = new KeysComboBoxItem(k, keysConverter);
            }

            // Array.Sort on object[] goes through the non-generic CompareTo, so the items end up
            // ordered by their converted display text.
            Array.Sort(a);
            keyComboBox.Items.AddRange(a);
        }

        private KeysConverter keysConverter = new KeysConverter();

        /// <summary>
        /// Wraps a Keys value so the combo box shows the converter's readable text while
        /// getKeysFromControls can still read the raw value.
        /// </summary>
        private class KeysComboBoxItem : IComparable<KeysComboBoxItem>, IComparable {
            private readonly KeysConverter keysConverter;
            internal readonly Keys Keys;

            public static bool operator ==(KeysComboBoxItem a, KeysComboBoxItem b) {
                return a.Keys == b.Keys;
            }

            public static bool operator !=(KeysComboBoxItem a, KeysComboBoxItem b) {
                return a.Keys != b.Keys;
            }

            internal KeysComboBoxItem(Keys keys, KeysConverter keysConverter) {
                Keys = keys;
                this.keysConverter = keysConverter;
            }

            public int CompareTo(KeysComboBoxItem other) {
                return String.Compare(ToString(), other.ToString());
            }

            int IComparable.CompareTo(object obj) {
                if (obj is KeysComboBoxItem) {
                    return CompareTo((KeysComboBoxItem) obj);
                }

                if (!(obj is IComparable)) {
                    throw new ArgumentException("AdShortcutKeyEditorForm.KeysComboBoxItem.CompareTo: obj is not IComparable:" + obj, "obj");
                }

                // This is for a non-item operand: it asks the other object to compare itself to
                // this item and flips the sign. If the other object answers 1, this returns -1.
                int valueOfOtherComparedToThis = ((IComparable) obj).CompareTo(this);
                return valueOfOtherComparedToThis * -1;
            }

            public override int GetHashCode() {
                return Keys.GetHashCode();
            }

            public override bool Equals(object obj) {
                return Keys.Equals(obj);
            }

            public override string ToString() {
                return keysConverter.ConvertToString(Keys);
            }
        }

        /// <summary>
        /// Presets both ChosenKeys and the controls, so cancelling returns Keys.None, not this
        /// value.
        /// </summary>
        internal AdShortcutKeyEditorForm(Keys keys, Icon icon) : this(icon) {
            ChosenKeys = keys;
            setControlsFromKeys(keys);
        }

        internal Keys ChosenKeys { get; private set; }

        /// <summary>
        /// It ticks each box from its modifier bit, clears those bits, and selects what remains in
        /// the list if the list contains it.
        /// </summary>
        private void setControlsFromKeys(Keys keys) {
            ctrlCheckBox.Checked = (keys & Keys.Control) == Keys.Control;
            shiftCheckBox.Checked = (keys & Keys.Shift) == Keys.Shift;
            altCheckBox.Checked = (keys & Keys.Alt) == Keys.Alt;

            keys &= ~Keys.Control;
            keys &= ~Keys.Shift;
            keys &= ~Keys.Alt;

            if (keyComboBox.Items.Contains(keys)) {
                keyComboBox.SelectedItem = keys;
            }
        }

        /// <summary>
        /// Each checked box ORs in its modifier. If Ctrl and Shift are ticked and F5 is chosen, the
        /// result is Control | Shift | F5.
        /// </summary>
        private Keys getKeysFromControls() {
            Keys chosenKeys = Keys.None;

            if (ctrlCheckBox.Checked) {
                chosenKeys |= Keys.Control;
            }
            if (shiftCheckBox.Checked) {
                chosenKeys |= Keys.Shift;
            }
            if (altCheckBox.Checked) {
                chosenKeys |= Keys.Alt;
            }

            // SelectedIndex is -1 when no key is chosen. The result then holds only the modifiers,
            // which IsValidShortcut is left to reject.
            if (keyComboBox.SelectedIndex >= 0 && keyComboBox.SelectedIndex < keyComboBox.Items.Count) {
                chosenKeys |= ((KeysComboBoxItem) keyComboBox.SelectedItem).Keys;
            }

            return chosenKeys;
        }

        private void showInvalidKeysMessageBox() {
            SystemSounds.Beep.Play();
            MessageBox.Show(this, "The selections are not valid: there must be at least one modifier, and also a selected key.", "Invalid Shortcut", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            ChosenKeys = Keys.None;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// On an invalid combination the dialog stays open so the user can correct it.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e) {
            Keys keys = getKeysFromControls();

            if (!AdShortcutKeys.IsValidShortcut(keys)) {
                showInvalidKeysMessageBox();
                return;
            }

            ChosenKeys = keys;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes with OK but with ChosenKeys of Keys.None, which is how removal differs from
        /// Cancel.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e) {
            ChosenKeys = Keys.None;
            ctrlCheckBox.Checked = false;
            shiftCheckBox.Checked = false;
            altCheckBox.Checked = false;
            keyComboBox.SelectedItem = null;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Kept in record.Tag, so the flag needs no extra field.
        /// </summary>
        private bool isRecording {
            get { return (bool) record.Tag; }
            set { record.Tag = value; }
        }

        private void startRecording() {
            isRecording = true;
            record.Text = "[ Recording ...]";
            record.BackColor = Color.MistyRose;
            record.Focus();
            record.SelectionLength = 0;
        }

        private void stopRecording(Keys keys) {
            isRecording = false;
            record.Text = new KeysConverter().ConvertToString(keys);
            record.BackColor = SystemColors.Info;
            record.SelectionLength = 0;
        }

        /// <summary>
        /// While recording, e.KeyData holds the released key plus the modifiers held at that
        /// moment. Only a valid combination is copied into the controls.
        /// </summary>
        private void record_KeyUp(object sender, KeyEventArgs e) {
            if (isRecording) {
                stopRecording(e.KeyData);

                if (AdShortcutKeys.IsValidShortcut(e.KeyData)) {
                    setControlsFromKeys(e.KeyData);
                } else {
                    showInvalidKeysMessageBox();
                }
            } else {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The button, click and double-click handlers all toggle recording. Stopping this way
        /// shows ChosenKeys again and discards nothing else.
        /// </summary>
        private void recordButton_Click(object sender, EventArgs e) {
            if (!isRecording) {
                startRecording();
            } else {
                stopRecording(ChosenKeys);
            }
        }

        private void record_Click(object sender, EventArgs e) {
            if (!isRecording) {
                startRecording();
            } else {
                stopRecording(ChosenKeys);
            }
        }

        private void record_DoubleClick(object sender, EventArgs e) {
            if (!isRecording) {
                startRecording();
            } else {
                stopRecording(ChosenKeys);
            }
        }

        /// <summary>
        /// KeyDown and KeyPress are marked handled so that typed keys never change the text box.
        /// </summary>
        private void record_KeyDown(object sender, KeyEventArgs e) {
            e.Handled = true;
        }

        private void record_KeyPress(object sender, KeyPressEventArgs e) {
            e.Handled = true;
        }

    }
}
