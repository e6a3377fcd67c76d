/*
 * Lets the user pick one alert action (message box, email, start process or invoke NinjaScript)
 * and enter its parameters. The constructor fills the controls from an existing action by checking
 * its runtime type, then calls setEnabled so that only the chosen action's text boxes are
 * editable. action_CheckedChanged runs setEnabled again. On OK, findEmptyTextBox checks only the
 * enabled boxes, and a new action is built from the trimmed text and stored in NewAction for the
 * caller to read after DialogResult.OK.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Windows.Forms;

    using AdR = Com.AuctionDashboard.Resources.AdResources;
    using NT = NinjaTrader.Indicator;

    internal partial class AdAlertAdvancedActionsForm : Form {
        // Properties
        internal AdAlert.AdAlertAction NewAction { get; private set; }

        // Methods (Internal)
        internal AdAlertAdvancedActionsForm(NT.AuctionDashboard ad) : this(ad, null) {
        }

        internal AdAlertAdvancedActionsForm(NT.AuctionDashboard ad, AdAlert.AdAlertAction action) : base() {
            InitializeComponent();

            Icon = AdR.Icon_AdSettings;
            okButton.Text = AdR.Button_OK_Text;
            cancelButton.Text = AdR.Button_Cancel_Text;

            // The else branch handles both a null action and any other action type, so both start
            // with the message-box option selected.
            if (action is AdAlert.AdAlertAction.SendEmailAction) {
                sendEmail.Checked = true;
                fromTextBox.Text = ((AdAlert.AdAlertAction.SendEmailAction)action).FromEmailAddress;
                toTextBox.Text = ((AdAlert.AdAlertAction.SendEmailAction)action).ToEmailAddress;
            } else if (action is AdAlert.AdAlertAction.StartProcessAction) {
                startProcess.Checked = true;
                pathTextBox.Text = ((AdAlert.AdAlertAction.StartProcessAction)action).Path;
            } else if (action is AdAlert.AdAlertAction.InvokeNinjaScriptAction) {
                invokeNinjaScript.Checked = true;
                idTextBox.Text = ((AdAlert.AdAlertAction.InvokeNinjaScriptAction)action).ID;
            } else {
                showMessageBox.Checked = true;
            }
            // Clear is available only when an existing action was passed in.
            clearButton.Enabled = action != null;
            // This must run after the radio button is set, because findEmptyTextBox decides which
            // fields are required from their Enabled state.
            setEnabled();
        }

        // Methods (Private)
        private void setEnabled() {
            fromTextBox.Enabled = toTextBox.Enabled = sendEmail.Checked;
            pathTextBox.Enabled = browseButton.Enabled = startProcess.Checked;
            idTextBox.Enabled = invokeNinjaScript.Checked;
        }

        private void action_CheckedChanged(object sender, EventArgs e) {
            setEnabled();
        }

        private void browseButton_Click(object sender, EventArgs e) {
            using (OpenFileDialog openDialog = new OpenFileDialog()) {
                openDialog.Filter = "Show All Files|*.*";
                openDialog.Multiselect = false;
                if (openDialog.ShowDialog(this) == DialogResult.OK) {
                    pathTextBox.Text = openDialog.FileName;
                }
            }
        }

        // Returns the first required text box that is empty for the chosen action, or null.
        private TextBox findEmptyTextBox() {
            foreach (TextBox textBox in new TextBox[] { fromTextBox, toTextBox, pathTextBox, idTextBox }) {
                // A box holding only spaces counts as empty. With startProcess selected, only
                // pathTextBox is enabled and so only it is checked.
                if (textBox.Enabled && String.IsNullOrEmpty(textBox.Text.Trim())) {
                    return textBox;
                }
            }
            return null;
        }

        private void okButton_Click(object sender, EventArgs e) {
            TextBox emptyTextBox = findEmptyTextBox();
            // On failure the dialog beeps and focuses the box without setting DialogResult, so the
            // form stays open and NewAction is left unchanged.
            if (emptyTextBox != null) {
                System.Media.SystemSounds.Exclamation.Play();
                emptyTextBox.Focus();
                return;
            }

            if (sendEmail.Checked) {
                NewAction = new AdAlert.AdAlertAction.SendEmailAction(fromTextBox.Text.Trim(), toTextBox.Text.Trim());
            } else if (startProcess.Checked) {
                NewAction = new AdAlert.AdAlertAction.StartProcessAction(pathTextBox.Text.Trim());
            } else if (invokeNinjaScript.Checked) {
                NewAction = new AdAlert.AdAlertAction.InvokeNinjaScriptAction(idTextBox.Text.Trim());
            } else {
                NewAction = new AdAlert.AdAlertAction.ShowMessageBoxAction();
            }
            // Setting DialogResult closes the modal dialog and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }

    } // AdAlertAdvancedActionsForm

} // Com.AuctionDashboard.UI.Forms
