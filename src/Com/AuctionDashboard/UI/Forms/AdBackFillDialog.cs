/*
 * Lets the user choose how, and how far back, to back-fill market data for the indicator, and
 * tracks the hub's live back-fill state while open. The caller reads SelectedBackFillType and
 * SelectedSessionCount after the dialog closes with OK. The form listens to the hub's
 * PropertyChanged only between Shown and FormClosed. Each relevant change runs
 * setupFromIsBackFilling, which decides which buttons are usable.
 */
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using NinjaTrader.Indicator;
using NinjaTrader.Gui;


namespace Com.AuctionDashboard.UI.Forms
{
    partial class AdBackFillDialog : Form
    {
        // fields //
        private NinjaTrader.Indicator.AuctionDashboard ad;


        // constructors //
        internal AdBackFillDialog(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            this.ad = ad;

            InitializeComponent();

            this.Icon = AdResources.Icon_AdSettings;

            // Overrides the designer value of 999, so the dialog opens with five prior sessions.
            priorSessionsCount.Value = 5;

            this.AutoSize = false;
        }


        // event handlers //
        private void AdBackFillDialog_Shown(object sender, System.EventArgs e)
        {
            // Subscribing on Shown and unsubscribing on FormClosed gives each showing exactly one
            // handler. The immediate sync covers a back-fill that is already running or already
            // cancelling.
            ad.AdMarketData.AdBackFillHub.PropertyChanged += handleAdBackFillHubPropertyChanged;
            setupFromIsBackFilling();
        }

        private void AdBackFillDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            setupFromIsBackFilling();
            ad.AdMarketData.AdBackFillHub.PropertyChanged -= handleAdBackFillHubPropertyChanged;
        }

        private void handleAdBackFillHubPropertyChanged(
            object sender,
            AdPropertyChangedEventArgs e)
        {
            // Other state names are ignored, which is why the cancel click refreshes the buttons
            // itself.
            if (e.State == "IsBackFilling")
                setupFromIsBackFilling();
        }

        /// <summary>
        /// IsCancelled is tested before IsBackFilling, so a cancelled run shows the disabled
        /// "Cancelling" text even while it is still filling. The two later branches reload the
        /// button text from resources to undo that text. OK stays disabled until neither flag is
        /// set.
        /// </summary>
        private void setupFromIsBackFilling()
        {
            if (ad.AdMarketData.AdBackFillHub.IsCancelled)
            {
                cancelBackFillButton.Text = "Cancelling BackFill ...";
                cancelBackFillButton.Visible = true;
                cancelBackFillButton.Enabled = false;
                okButton.Enabled = false;
            }
            else if (ad.AdMarketData.AdBackFillHub.IsBackFilling)
            {
                cancelBackFillButton.Text = AdResourcesHub.GetComponentResourceManager(typeof(AdBackFillDialog)).GetString("cancelBackFillButton.Text");
                cancelBackFillButton.Visible = true;
                cancelBackFillButton.Enabled = true;
                okButton.Enabled = false;
            }
            else
            {
                cancelBackFillButton.Text = AdResourcesHub.GetComponentResourceManager(typeof(AdBackFillDialog)).GetString("cancelBackFillButton.Text");
                cancelBackFillButton.Visible = false;
                cancelBackFillButton.Enabled = true;
                okButton.Enabled = true;
            }
        }


        // internal properties //
        internal AdBackFillHub.BackFillType SelectedBackFillType
        {
            get
            {
                // Checks foreground, then background. With neither checked, including the designer
                // default where tpo is checked, the result is Historical.
                if (foreground.Checked)
                    return AdBackFillHub.BackFillType.Synchronous;
                
                else if (background.Checked)
                    return AdBackFillHub.BackFillType.Asynchronous;
                
                else
                    return AdBackFillHub.BackFillType.Historical;
            }
        }


        // internal properties //
        internal int SelectedSessionCount
        {
            get
            {
                // -1 stands for all sessions. Otherwise the spinner value is cast to int, for
                // example 5 on a fresh dialog.
                if (reconstructAll.Checked)
                    return -1;
                    
                else
                    return (int) priorSessionsCount.Value;
            }
        }


        // event handlers //
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void reconstructAll_CheckedChanged(object sender, System.EventArgs e)
        {
            priorSessionsCount.Enabled = !reconstructAll.Checked;
        }

        private void cancelBackFillButton_Click(object sender, System.EventArgs e)
        {
            // The buttons are refreshed right away, so the cancelling state appears without
            // waiting for a hub notification.
            ad.AdMarketData.AdBackFillHub.CancelBackFill();
            setupFromIsBackFilling();
        }
    }
}
