/*
 * Lets the user pick which parts of the dashboard's current state to keep under a name, then saves
 * them as a property view. The Save click validates the checkboxes and name, asks before reusing a
 * name already in the dashboard's view collection, and sets section flags on a new AdPropertyView
 * from the checkboxes. It then has the view capture the dashboard's state and adds it to that
 * collection. Every close path ends in FormClosed, which disposes the form, so each instance is
 * shown once.
 */
namespace Com.AuctionDashboard.UI.Forms
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Media;
    using System.Windows.Forms;

    using Com.AuctionDashboard.Resources;

    using NinjaTrader.Indicator;

    internal partial class AdSaveViewForm : Form
    {
        /// <summary>
        /// Dashboard that supplies both the view collection and the state being captured; the
        /// constructor rejects null, so later handlers use it without checks.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard ad;

        [SuppressMessage(
            "Microsoft.Usage",
            "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal AdSaveViewForm(AuctionDashboard ad)
        {
            if (ad is null)
            {
                throw new ArgumentNullException(
                    "ad",
                    "AdSaveViewForm(): AuctionDashboard cannot be null.");
            }

            this.ad = ad;
            this.InitializeComponent();

            // Starts with no result, so the caller sees OK or Cancel only when a handler sets one.
            this.DialogResult = DialogResult.None;
            this.Icon = AdResources.Icon_AdSettings;
        }

        /// <summary>
        /// Runs both checks even when the first fails, so both error icons update in one pass; an
        /// empty error string clears an icon left by an earlier attempt. Returns true only when at
        /// least one of the twelve checkboxes is ticked and the name is non-empty.
        /// </summary>
        private bool validateForm()
        {
            bool anyError = false;

            if (!this.barDisplay.Checked &&
                !this.sessionProfileDisplay.Checked &&
                !this.filterDisplay.Checked &&
                !this.auctionVisualizerDisplay.Checked &&
                !this.chartDisplay.Checked &&
                !this.strategiesDisplay.Checked &&
                !this.filterSettings.Checked &&
                !this.auctionVisualizerSettings.Checked &&
                !this.strategySettings.Checked &&
                !this.barZoom.Checked &&
                !this.avColumnSizes.Checked &&
                !this.windowLocationAndSize.Checked)
            {
                this.settingsErrorProvider.SetError(
                    this.settingsGroupBox,
                    "You must choose what to save.");
                anyError = true;
            }
            else
            {
                this.settingsErrorProvider.SetError(
                    this.settingsGroupBox, string.Empty);
            }

            if (string.IsNullOrEmpty(this.viewName.Text))
            {
                this.viewName.Select(0, this.viewName.Text.Length);
                this.nameErrorProvider.SetError(
                    this.nameTable, "You must provide a name.");
                anyError = true;
            }
            else
            {
                this.nameErrorProvider.SetError(this.nameTable, string.Empty);
            }

            return !anyError;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // Setting None keeps the dialog open with the error icons showing.
            if (!this.validateForm())
            {
                this.DialogResult = DialogResult.None;
                return;
            }

            // Check to see if a name already exists for the space name,
            // and ask the user if they want to replace it if it exists.
            if (this.ad.AdPropertyViews.GetPropertyView(
                this.viewName.Text) != null)
            {
                SystemSounds.Exclamation.Play();
                DialogResult result = MessageBox.Show(
                    this.ad.AdChartForm,
                    "A view with the name \"" + this.viewName.Text +
                    "\" already exists. Do you want to replace it?",
                    "Replace View " + this.viewName.Text,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning);

                // No, or a box closed without a choice, returns to the dialog so the name can be
                // changed; Cancel abandons the whole save; Yes falls through and builds the view
                // under the same name.
                if (result == DialogResult.No || result == DialogResult.None)
                {
                    this.DialogResult = DialogResult.None;
                    return;
                }
                else if (result == DialogResult.Cancel)
                {
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                    return;
                }
            }

            AdPropertyView pv = new AdPropertyView
            {
                Name = this.viewName.Text
            };
            // A section is enabled when any of its checkboxes is ticked, while
            // SetDisplayProperties follows only the display box; e.g. filterSettings ticked and
            // filterDisplay clear gives FilterSettings.Enabled true, SetDisplayProperties false.
            pv.BarsSettings.Enabled = this.barDisplay.Checked;
            pv.SessionProfilesSettings.Enabled =
                this.sessionProfileDisplay.Checked;
            pv.FilterSettings.Enabled =
                this.filterDisplay.Checked || this.filterSettings.Checked;
            pv.FilterSettings.SetDisplayProperties =
                this.filterDisplay.Checked;
            // Column sizes are part of the visualizer section, so ticking only avColumnSizes still
            // enables it with SetSizesProperties true.
            pv.AvSettings.Enabled =
                this.auctionVisualizerDisplay.Checked ||
                    this.auctionVisualizerSettings.Checked ||
                    this.avColumnSizes.Checked;
            pv.AvSettings.SetDisplayProperties =
                this.auctionVisualizerDisplay.Checked;
            pv.AvSettings.SetSizesProperties =
                this.avColumnSizes.Checked;
            pv.ChartSettings.Enabled = this.chartDisplay.Checked;
            pv.StrategiesSettings.Enabled =
                this.strategiesDisplay.Checked || this.strategySettings.Checked;
            pv.StrategiesSettings.SetDisplayProperties =
                this.strategiesDisplay.Checked;
            // Deltas have no checkbox of their own and mirror the strategy flags exactly.
            pv.DeltasSettings.Enabled =
                this.strategiesDisplay.Checked || this.strategySettings.Checked;
            pv.DeltasSettings.SetDisplayProperties =
                this.strategiesDisplay.Checked;
            pv.AdChartControlSettings.Enabled = this.barZoom.Checked;
            pv.AdChartFormSettings.Enabled =
                this.windowLocationAndSize.Checked;
            // Runs after every section flag is set, then the filled view is added to the
            // dashboard.
            pv.InitializeAndCaptureCurrentState(
                this.ad);
            this.ad.AdPropertyViews.AddPropertyView(pv);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void AdSaveViewForm_FormClosed(
            object sender, FormClosedEventArgs e)
        {
            // Disposing here means the instance cannot be shown again once it closes.
            this.Dispose();
        }
    }
}
