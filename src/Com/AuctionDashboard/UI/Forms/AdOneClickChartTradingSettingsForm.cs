/*
 * Lets the user choose which Control, Shift and Alt combination triggers each of three chart
 * gestures for limit, stop and stop-limit orders. The constructor copies each gesture's saved
 * modifiers into its three check boxes. OK builds a ModifierKeys per gesture from the boxes and
 * runs validate(), which plays a sound and shows an error box on failure. Only when validation
 * passes are all three saved and the form closed. Cancel closes without saving.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Windows.Forms;

    using AdR = Com.AuctionDashboard.Resources.AdResources;
    using MG = Com.AuctionDashboard.UI.Forms.AdShortcutKeys.MouseGestures;
    using NT = NinjaTrader.Indicator;

    internal partial class AdOneClickChartTradingSettingsForm : Form {
        // Fields
        private NT.AuctionDashboard Ad;

        // Methods (Internal)
        internal AdOneClickChartTradingSettingsForm(NT.AuctionDashboard ad) : base() {
            // Ad is used only later, as the source of the owner window (Ad.AdChartForm) for the
            // error box in validate().
            Ad = ad;

            InitializeComponent();

            Icon = AdR.Icon_AdSettings;
            okButton.Text = AdR.Button_OK_Text;
            cancelButton.Text = AdR.Button_Cancel_Text;

            setChecks(MG.GetModifiers(MG.MouseGesture.OcctLimitOrder), limitControl, limitShift, limitAlt);
            setChecks(MG.GetModifiers(MG.MouseGesture.OcctStopOrder), stopControl, stopShift, stopAlt);
            setChecks(MG.GetModifiers(MG.MouseGesture.OcctStopLimitOrder), stopLimitControl, stopLimitShift, stopLimitAlt);
        }

        // Methods (Private)
        private static void setChecks(MG.IModifierKeys modifiers, CheckBox control, CheckBox shift, CheckBox alt) {
            control.Checked = modifiers.Control;
            shift.Checked = modifiers.Shift;
            alt.Checked = modifiers.Alt;
        }

        private bool validate() {
            var limit = new MG.ModifierKeys(limitControl.Checked, limitShift.Checked, limitAlt.Checked);
            var stop = new MG.ModifierKeys(stopControl.Checked, stopShift.Checked, stopAlt.Checked);
            var stopLimit = new MG.ModifierKeys(stopLimitControl.Checked, stopLimitShift.Checked, stopLimitAlt.Checked);

            // The first failing check decides the message. A gesture left with no modifier is
            // reported before any conflict, so only one error is shown at a time.
            string message = null;
            if (limit.IsDisabled() || stop.IsDisabled() || stopLimit.IsDisabled()) {
                message = AdR.OneClickChartTradingSettingsForm_Invalid_NoModifiers;
            } else if (!limit.IsMutuallyExclusive(stop, stopLimit)) {
                message = AdR.OneClickChartTradingSettingsForm_Invalid_Conflict;
            }

            if (message == null) {
                return true;
            }

            // Returning false leaves the form open with the boxes as the user set them, so they
            // can be corrected.
            System.Media.SystemSounds.Exclamation.Play();
            MessageBox.Show(Ad.AdChartForm, message, AdR.OneClickChartTradingSettingsForm_Invalid_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        private void okButton_Click(object sender, EventArgs e) {
            if (!validate()) {
                return;
            }

            // Saving starts only after all three gestures pass validate(), so an invalid set is
            // never stored.
            MG.SaveModifiers(MG.MouseGesture.OcctLimitOrder, limitControl.Checked, limitShift.Checked, limitAlt.Checked);
            MG.SaveModifiers(MG.MouseGesture.OcctStopOrder, stopControl.Checked, stopShift.Checked, stopAlt.Checked);
            MG.SaveModifiers(MG.MouseGesture.OcctStopLimitOrder, stopLimitControl.Checked, stopLimitShift.Checked, stopLimitAlt.Checked);
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Disposing once the form has closed means each instance is shown only once. Opening the
        /// settings again needs a new form.
        /// </summary>
        private void AdOneClickChartTradingSettingsForm_FormClosed(object sender, FormClosedEventArgs e) {
            Dispose();
        }

    } // AdOneClickChartTradingSettingsForm

} // Com.AuctionDashboard.UI.Forms
