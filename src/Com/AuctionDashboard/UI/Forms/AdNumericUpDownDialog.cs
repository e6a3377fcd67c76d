/*
 * A modal dialog for picking one decimal within caller-given bounds. It reports each change
 * through an optional callback and exposes the starting and final values as properties. The
 * constructor fills in the spin box before it subscribes to ValueChanged, and the closing handler
 * takes the final value from the box's text.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Windows.Forms;

    using AdR = Com.AuctionDashboard.Resources.AdResources;

    internal partial class AdNumericUpDownDialog : Form {
        // Fields
        private readonly Action<decimal> onValueChanged;

        // Properties
        internal decimal AdNumericUpDownInitialValue { get; private set; }
        internal decimal AdNumericUpDownValue { get; private set; }

        // Methods (Internal)
        internal AdNumericUpDownDialog(string caption, string groupLabel, string labelText,
                                       decimal minimum, decimal maximum, decimal increment,
                                       bool thousandsSeparator, int decimalPlaces,
                                       decimal initialValue, Action<decimal> onValueChanged) : base() {
            this.onValueChanged = onValueChanged;

            InitializeComponent();

            Text = caption;
            inputGroup.Text = groupLabel;
            inputLabel.Text = labelText;
            okButton.Text = AdR.Button_OK_Text;
            cancelButton.Text = AdR.Button_Cancel_Text;

            // Minimum and Maximum are set before Value because NumericUpDown throws
            // ArgumentOutOfRangeException for a Value outside its current range.
            inputNumericUpDown.Minimum = minimum;
            inputNumericUpDown.Maximum = maximum;
            inputNumericUpDown.Increment = increment;
            inputNumericUpDown.ThousandsSeparator = thousandsSeparator;
            inputNumericUpDown.DecimalPlaces = decimalPlaces;
            inputNumericUpDown.Value = initialValue;

            AdNumericUpDownInitialValue = initialValue;
            AdNumericUpDownValue = initialValue;

            // Subscribing only after Value is set keeps the callback from firing for the initial
            // value.
            inputNumericUpDown.ValueChanged += inputNumericUpDown_ValueChanged;
        }

        // Methods (Private)
        private void inputNumericUpDown_ValueChanged(object sender, EventArgs e) {
            AdNumericUpDownValue = inputNumericUpDown.Value;
            if (onValueChanged != null) {
                onValueChanged(AdNumericUpDownValue);
            }
        }

        private void AdNumericUpDownDialog_Shown(object sender, EventArgs e) {
            // Selecting all the text lets the first keystroke replace the initial value.
            inputNumericUpDown.Select(0, inputNumericUpDown.Text.Length);
            inputNumericUpDown.Focus();
        }

        /// <summary>
        /// This runs on every close, including Cancel, so AdNumericUpDownValue follows the box even
        /// when the dialog is cancelled.
        /// </summary>
        private void AdNumericUpDownDialog_FormClosing(object sender, FormClosingEventArgs e) {
            decimal typed;  // Mono may not yet have taken a single keystroke typed over the initial value
            if (decimal.TryParse(inputNumericUpDown.Text, out typed)) {
                // Typed text is clamped into range rather than rejected; with Minimum 1 and
                // Maximum 100, typing 250 stores 100. If this changes Value, ValueChanged fires
                // and the callback runs once more.
                inputNumericUpDown.Value = Math.Max(inputNumericUpDown.Minimum, Math.Min(inputNumericUpDown.Maximum, typed));
            }
            // When the text doesn't parse, the control's last accepted Value is kept.
            AdNumericUpDownValue = inputNumericUpDown.Value;
        }

    } // AdNumericUpDownDialog

} // Com.AuctionDashboard.UI.Forms
