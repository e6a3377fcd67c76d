/*
 * Shows a dialog that creates a price alert for an AuctionDashboard indicator, or edits an
 * existing one. Each constructor stores what is being edited: nothing, a price, an alert, or a
 * price marker with or without its alert. InitializeComponent then builds the controls, and
 * postInitialize fills them from that state. Filling the controls fires change handlers that set
 * dirtied, so the Shown handler clears it afterwards. okButton_Click either updates editAlert in
 * place or builds a new alert and registers it through Ad.AdAlerts. Any action picked in the
 * advanced dialog waits in newAction until then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using Com.AuctionDashboard.Resources;
using System.Globalization;
using Com.CalriNo.Util;
using Com.CalriNo.MarketData;
using Com.CalriNo.UI.Forms;
using System.Media;

namespace Com.AuctionDashboard.UI.Forms
{
    internal partial class AdAlertForm : Form
    {
        /// <summary>
        /// Indicator that owns the alert list, chart form, bars and tick size. okButton_Click
        /// closes without saving when it is null.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard Ad;
        /// <summary>
        /// A value of -1 means no price was supplied, and postInitialize then starts from the last
        /// close.
        /// </summary>
        private double editPrice = -1;
        /// <summary>
        /// When set, OK updates this alert instead of creating a new one.
        /// </summary>
        private AdAlert editAlert;
        /// <summary>
        /// Set only by the marker constructor. A new alert created on OK is linked to this marker
        /// in both directions.
        /// </summary>
        private AdPriceMarker editPriceMarker;
        /// <summary>
        /// Holds the action returned by the advanced dialog. null together with setNewAction true
        /// means the user cleared the action.
        /// </summary>
        private AdAlert.AdAlertAction newAction;
        /// <summary>
        /// Tells "no choice made, keep the alert's action" apart from "a choice was made", which
        /// may be null.
        /// </summary>
        private Boolean setNewAction = false;
        /// <summary>
        /// Set by every edit handler and cleared in AdAlertForm_Shown. okButton_Click uses it only
        /// to choose the wording of the re-arm prompt.
        /// </summary>
        bool dirtied = false;


        /// <summary>
        /// New alert with no preset price. postInitialize falls back to the last close.
        /// </summary>
        internal AdAlertForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            this.Ad = ad;
            InitializeComponent();
            postInitialize();
        }
        /// <summary>
        /// The fields are set before InitializeComponent and postInitialize because postInitialize
        /// reads them.
        /// </summary>
        internal AdAlertForm(NinjaTrader.Indicator.AuctionDashboard ad, double price)
        {
            this.Ad = ad;
            this.editPrice = price;
            InitializeComponent();
            postInitialize();
        }
        /// <summary>
        /// Edits an existing alert. The price field starts at the alert's price.
        /// </summary>
        internal AdAlertForm(NinjaTrader.Indicator.AuctionDashboard ad, AdAlert alert)
        {
            this.Ad = ad;
            this.editPrice = alert.Price;
            this.editAlert = alert;
            InitializeComponent();
            postInitialize();
        }
        /// <summary>
        /// If the marker already carries an alert, the form edits that alert. Otherwise OK creates
        /// a new alert linked to the marker.
        /// </summary>
        internal AdAlertForm(NinjaTrader.Indicator.AuctionDashboard ad, AdPriceMarker adPriceMarker)
        {
            this.Ad = ad;
            this.editPrice = adPriceMarker.Price;
            this.editPriceMarker = adPriceMarker;
            if (adPriceMarker.Alert != null)
            {
                this.editAlert = adPriceMarker.Alert;
            }
            InitializeComponent();
            postInitialize();
        }
        private void postInitialize()
        {
            this.Icon = AdResources.Icon_AdSettings;
            // One spinner step equals one tick.
            price.Increment = (decimal)Ad.TickSize;
            // The invariant culture keeps '.' as the separator. The '#' placeholders drop trailing
            // zeros.
            String tickSizeStr = Ad.TickSize.ToString("0.##############", CultureInfo.InvariantCulture.NumberFormat);
            // Counts the digits after the '.'. For a TickSize of 0.25 the string is "0.25": length
            // 4, '.' at index 1, so 4-1-1 = 2 places. For a TickSize of 1 there is no '.', so 0
            // places.
            price.DecimalPlaces = tickSizeStr.IndexOf('.') < 0 ? 0 : tickSizeStr.Length - 1 - tickSizeStr.IndexOf('.');

            // Index 0 is a placeholder that soundDefaultComboBox_SelectedIndexChanged ignores, so
            // selecting it never overwrites the sound path.
            soundDefaultComboBox.Items.Add("(Select:)");
            soundDefaultComboBox.Items.AddRange(AdAlert.GetDefaultSounds());
            soundDefaultComboBox.SelectedIndex = 0;

            if (editPrice != -1)
            {
                this.price.Value = (decimal)editPrice;
            }
            else
            {
                // Set to last price.
                try
                {
                    // Any exception, whether from reading the close or from setting the value,
                    // falls back to 100.
                    this.price.Value = (decimal)Ad.Close[0];
                }
                catch (Exception)
                {
                    this.price.Value = 100;
                }
            }

            if (editAlert != null)
            {
                // Re-arming is offered only for an alert that has already fired.
                rearmButton.Enabled = editAlert.HasFired;

                this.messageTextBox.Text = editAlert.Message;
                this.soundTextBox.Text = editAlert.SoundPath;

                // Handle what kind of condition the alert has.
                if (editAlert.AlertCondition != null && editAlert.AlertCondition is AdAlert.AdAlertCondition.DistanceCondition)
                {
                    this.conditionWhenTouched.Checked = editAlert.AlertCondition is AdAlert.AdAlertCondition.PriceTouchedCondition;
                    this.conditionWhenCrossed.Checked = editAlert.AlertCondition is AdAlert.AdAlertCondition.PriceCrossedCondition;
                    AdAlert.AdAlertCondition.DistanceCondition cond = (AdAlert.AdAlertCondition.DistanceCondition)editAlert.AlertCondition;
                    // A distance of 0 means no distance. For example, 3 gives a checked box and a
                    // spinner value of 3, while 0 gives an unchecked box and a spinner value of 0.
                    this.distanceCheckBox.Checked = cond.Distance > 0;
                    this.distanceNumericUpDown.Value = cond.Distance;
                }

                // A linked alert takes its price from the marker, so the price field is locked and
                // only the delete-with-marker flag can be edited.
                if (editAlert.LinkedPriceMarker != null)
                {
                    this.price.Enabled = false;
                    this.deleteWithMarkerCheckBox.Enabled = true;
                    this.deleteWithMarkerCheckBox.Checked = editAlert.LinkedPriceMarker.DeleteAlertWithMarker;
                }
                else
                {
                    this.deleteWithMarkerCheckBox.Enabled = false;
                }
                if (editAlert.AlertAction != null)
                {
                    // The check mark shows that an advanced action is already attached.
                    advancedActionsButton.Image = AdResources.Image_CheckMark;
                }
            }
            else if (editPriceMarker != null)
            {
                // Marker without an alert: the price is fixed to the marker's, and the sound
                // starts at the shared default path.
                rearmButton.Enabled = false;
                this.price.Enabled = false;
                this.deleteWithMarkerCheckBox.Enabled = true;
                this.deleteWithMarkerCheckBox.Checked = editPriceMarker.DeleteAlertWithMarker;
                this.soundTextBox.Text = AdAlerts.DefaultSoundPath;
            }
            else
            {
                rearmButton.Enabled = false;
                this.deleteWithMarkerCheckBox.Enabled = false;
                this.soundTextBox.Text = AdAlerts.DefaultSoundPath;
            }
            // Pick the default sound in the drop-down list
            foreach (Object defaultSoundStr in soundDefaultComboBox.Items)
            {
                // Exact, case-sensitive match on the path text. Setting SelectedItem fires the
                // combo handler, which writes the same text back. With no match the placeholder
                // stays selected.
                if (defaultSoundStr.ToString().Equals(this.soundTextBox.Text))
                {
                    this.soundDefaultComboBox.SelectedItem = defaultSoundStr;
                    break;
                }
            }
        }

        private void AdAlertForm_Shown(object sender, EventArgs e)
        {
            // Shown fires after postInitialize, so resetting dirtied here discards the changes its
            // programmatic setters caused.
            this.messageTextBox.Focus();
            this.dirtied = false;
        }

        private void AdAlertForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposes the form on close.
            this.Dispose();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Just close if the indicator no longer exists.
            if (this.Ad == null)
            {
                Close();
                return;
            }

            // An empty sound gets one prompt, worded by whether the message is empty too.
            // Otherwise an empty message gets its own prompt. Answering No returns without saving.
            if (string.IsNullOrEmpty(soundTextBox.Text))
            {
                String text = string.IsNullOrEmpty(this.messageTextBox.Text) ?
                    "The alert has no message, and no sound selected. Create an alert with no message or sound?" :
                    "The alert has no sound selected. Create an alert with no sound?";

                System.Media.SystemSounds.Exclamation.Play();
                if (MessageBox.Show(this.Ad.AdChartForm, text, "Confirm Edit Alert",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.No)
                {
                    return;
                }
            }
            else if (string.IsNullOrEmpty(this.messageTextBox.Text))
            {
                String text = "The alert has no message. Create an alert with no message?";

                System.Media.SystemSounds.Exclamation.Play();
                if (MessageBox.Show(this.Ad.AdChartForm, text, "Confirm Edit Alert", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.No)
                {
                    return;
                }
            }

            if (editAlert != null)
            {
                // Edit existing alert with changes.
                if (editAlert.HasFired)
                {
                    // Prompt user to re-arm.
                    System.Media.SystemSounds.Exclamation.Play();
                    // A fired alert is asked about: Yes re-arms and then saves the edits, No saves
                    // without re-arming, and Cancel returns and saves nothing.
                    DialogResult answer = MessageBox.Show(Ad.AdChartForm, dirtied ?
                            "Do you want to re-arm this alert?" : "You haven't made any changes. Do you want to re-arm this alert?",
                            "Confirm Edit Alert", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    // Don't go forward if the person hits Cancel.
                    if (answer == DialogResult.Yes)
                    {
                        Ad.AdAlerts.ReArmAlert(editAlert);
                    }
                    else if (answer == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                editAlert.Message = this.messageTextBox.Text;
                editAlert.SoundPath = this.soundTextBox.Text;

                // If the existing condition already has the chosen type, only its Distance is
                // updated. Otherwise a new condition of that type replaces it. Distance is 0 when
                // the checkbox is off, and the decimal-to-int cast drops any fraction.
                if (conditionWhenTouched.Checked)
                {
                    if (editAlert.AlertCondition != null && editAlert.AlertCondition is AdAlert.AdAlertCondition.PriceTouchedCondition)
                    {
                        ((AdAlert.AdAlertCondition.PriceTouchedCondition)editAlert.AlertCondition).Distance = distanceCheckBox.Checked ?
                            (int)distanceNumericUpDown.Value : 0;
                    }
                    else
                    {
                        AdAlert.AdAlertCondition.PriceTouchedCondition condition = new AdAlert.AdAlertCondition.PriceTouchedCondition();
                        condition.Distance = distanceCheckBox.Checked ?
                            (int)distanceNumericUpDown.Value : 0;
                        editAlert.AlertCondition = condition;
                    }
                }
                else if (conditionWhenCrossed.Checked)
                {
                    if (editAlert.AlertCondition != null && editAlert.AlertCondition is AdAlert.AdAlertCondition.PriceCrossedCondition)
                    {
                        ((AdAlert.AdAlertCondition.PriceCrossedCondition)editAlert.AlertCondition).Distance = distanceCheckBox.Checked ?
                            (int)distanceNumericUpDown.Value : 0;
                    }
                    else
                    {
                        AdAlert.AdAlertCondition.PriceCrossedCondition condition = new AdAlert.AdAlertCondition.PriceCrossedCondition();
                        condition.Distance = distanceCheckBox.Checked ?
                            (int)distanceNumericUpDown.Value : 0;
                        editAlert.AlertCondition = condition;
                    }
                }

                // Without a choice from the advanced dialog, the alert keeps its current action.
                if (setNewAction)
                {
                    editAlert.AlertAction = newAction;
                }

                // A linked alert keeps the marker's price, so only the delete flag is saved. An
                // unlinked alert has the field value rounded through PriceUtil.Round and is moved
                // only when PriceUtil.Compare reports a different price.
                if (editAlert.LinkedPriceMarker != null)
                {
                    editAlert.LinkedPriceMarker.DeleteAlertWithMarker = this.deleteWithMarkerCheckBox.Checked;
                }
                else
                {
                    double newPrice = PriceUtil.Round(Ad.Bars, (double)this.price.Value);
                    if (PriceUtil.Compare(Ad.Bars, editAlert.Price, newPrice) != 0)
                    {
                        // Price changed, move the alert to the new price.
                        Ad.AdAlerts.ChangeAlertPrice(editAlert, newPrice);
                    }
                }
            }
            else
            {
                // Create a new alert.
                AdAlert newAlert = Ad.AdAlerts.NewAlert();

                newAlert.Message = this.messageTextBox.Text;
                newAlert.SoundPath = this.soundTextBox.Text;
                // For a marker-linked alert this price is replaced by the marker's price further
                // down.
                newAlert.Price = PriceUtil.Round(Ad.Bars, (double)this.price.Value);

                if (conditionWhenTouched.Checked)
                {
                    AdAlert.AdAlertCondition.PriceTouchedCondition condition 
                        = new AdAlert.AdAlertCondition.PriceTouchedCondition();
                    if (distanceCheckBox.Checked)
                    {
                        condition.Distance = (int)distanceNumericUpDown.Value;
                    }
                    else
                    {
                        condition.Distance = 0;
                    }
                    newAlert.AlertCondition = condition;
                }
                else if (conditionWhenCrossed.Checked)
                {
                    AdAlert.AdAlertCondition.PriceCrossedCondition condition 
                        = new AdAlert.AdAlertCondition.PriceCrossedCondition();
                    if (distanceCheckBox.Checked)
                    {
                        condition.Distance = (int)distanceNumericUpDown.Value;
                    }
                    else
                    {
                        condition.Distance = 0;
                    }
                    newAlert.AlertCondition = condition;
                }

                if (editPriceMarker != null)
                {
                    // Link the alert and marker.
                    newAlert.Price = editPriceMarker.Price;
                    // Links both directions: alert to marker and marker to alert.
                    newAlert.LinkedPriceMarker = editPriceMarker;
                    editPriceMarker.Alert = newAlert;
                    editPriceMarker.DeleteAlertWithMarker = this.deleteWithMarkerCheckBox.Checked;
                }

                // A cleared action (null) is assigned here too.
                if (setNewAction)
                {
                    newAlert.AlertAction = newAction;
                }

                Ad.AdAlerts.AddAlert(newAlert);
            }

            this.Close();
        }

        private void rearmButton_Click(object sender, EventArgs e)
        {
            if (editAlert != null && editAlert.HasFired)
            {
                // Re-arms at once, not on OK, so Cancel does not undo it. Setting dirtied changes
                // the wording of the OK prompt.
                Ad.AdAlerts.ReArmAlert(editAlert);
            }
            rearmButton.Enabled = false;
            dirtied = true;
        }
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void soundDefaultComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            dirtied = true;
            // The placeholder at index 0 leaves the current path unchanged.
            if (soundDefaultComboBox.SelectedIndex != 0)
            {
                soundTextBox.Text = soundDefaultComboBox.SelectedItem.ToString();
            }
        }

        private void soundBrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openSoundDialog = new OpenFileDialog();
            openSoundDialog.Filter = "Show Only Wav Sound Files|*.wav|Show All Files|*.*";
            openSoundDialog.FilterIndex = 1;
            openSoundDialog.Multiselect = false;

            DialogResult result = openSoundDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Setting the text fires TextChanged, which marks the form dirty. The combo box
                // selection is not re-synced.
                soundTextBox.Text = openSoundDialog.FileName;
            }
        }

        private void soundTestButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Plays whatever path is currently typed, saved or not. A failure is logged and
                // shown in a message box rather than thrown.
                Ad.PlaySound(soundTextBox.Text);
            }
            catch (Exception ex)
            {
                Ad.AdClientDebugger.UiLogger.LogAndPrint(ManagedLogger.LogLevel.Error, ex,
                    "Error playing sound file: ", ex.Message, " ", soundTextBox.Text);
                System.Media.SystemSounds.Exclamation.Play();
                MessageBox.Show(Ad.AdChartForm, "Error playing the sound: \"" + ex.Message + "\".", "Play Sound File Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void soundOffButton_Click(object sender, EventArgs e)
        {
            dirtied = true;
            // An empty path means no sound. OK will then ask for confirmation.
            soundTextBox.Text = "";
        }

        private void setSoundDefaultButton_Click(object sender, EventArgs e)
        {
            // Changes the shared default right away, whether the dialog ends with OK or Cancel.
            // New alerts and markers opened later start with this path.
            AdAlerts.DefaultSoundPath = soundTextBox.Text;
        }

        private void dirtyValueChanged(object sender, EventArgs e)
        {
            // Shared by the text, spinner, radio and checkbox change events.
            dirtied = true;
        }

        private void advancedActionsButton_Click(object sender, EventArgs e)
        {
            // Picks what to edit, in order: a pending newAction (an empty form if it was cleared),
            // then editAlert's action, else an empty form.
            AdAlertAdvancedActionsForm advForm;
            if (setNewAction)
            {
                // We've set a new action, edit the new action.
                if (newAction != null)
                {
                    advForm = new AdAlertAdvancedActionsForm(Ad, newAction);
                }
                else
                {
                    // Has been cleared.
                    advForm = new AdAlertAdvancedActionsForm(Ad);
                }
            }
            else if (editAlert != null)
            {
                if (editAlert.AlertAction != null)
                {
                    advForm = new AdAlertAdvancedActionsForm(Ad, editAlert.AlertAction);
                }
                else
                { 
                    // No current action.
                    advForm = new AdAlertAdvancedActionsForm(Ad); 
                }
            }
            else
            { 
                // No current action.
                advForm = new AdAlertAdvancedActionsForm(Ad); 
            }

            DialogResult result = advForm.ShowDialog(this);
            // OK stores the returned action, Abort means the action was cleared, and any other
            // result leaves the pending state unchanged. The check mark also appears after
            // clearing, since it marks a pending change.
            if (result == DialogResult.OK)
            {
                setNewAction = true;
                newAction = advForm.NewAction;
                advancedActionsButton.Image = AdResources.Image_CheckMark;
            }
            else if (result == DialogResult.Abort)
            {
                setNewAction = true;
                newAction = null;
                advancedActionsButton.Image = AdResources.Image_CheckMark;
            }

            // ShowDialog does not dispose the form it shows, so the form is disposed here.
            advForm.Dispose();
        }
    }
}
