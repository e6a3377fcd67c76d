/*
 * A dialog that shows the one-click chart trading disclaimer for a given AuctionDashboard. Enable
 * marks the disclaimer as read and turns the feature on for that instance. Help opens a reference
 * link, and Cancel only closes. The form disposes itself once closed.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Windows.Forms;

    using AdR = Com.AuctionDashboard.Resources.AdResources;
    using NT = NinjaTrader.Indicator;

    internal partial class AdOneClickChartTradingDisclaimerForm : Form {
        // Fields
        private NT.AuctionDashboard Ad;

        // Methods (Internal)
        internal AdOneClickChartTradingDisclaimerForm(NT.AuctionDashboard ad) : base() {
            Ad = ad;

            InitializeComponent();

            Icon = AdR.Icon_AdSettings;
            Text = AdR.OneClickChartTrading_Disclaimer_Caption;
            disclaimerTextBox.Text = AdR.OneClickChartTrading_Disclaimer_Text;
            enableButton.Text = AdR.OneClickChartTrading_Disclaimer_EnableButton_Text;
            helpButton.Text = AdR.OneClickChartTrading_Disclaimer_HelpButton_Text;
            cancelButton.Text = AdR.Button_Cancel_Text;
        }

        // Methods (Private)
        private void enableButton_Click(object sender, EventArgs e) {
            // The read flag is set on AdOneClickChartTrading rather than on the passed instance.
            AdOneClickChartTrading.IsDisclaimerRead = true;
            Ad.AdProps.OneClickChartTrading.IsUserOneClickChartTradingEnabled = true;
            Close();
        }

        private void helpButton_Click(object sender, EventArgs e) {
            AdPlatformHub.AdProcessHelper.Start(AdR.Url_Reference_OneClickChartTrading, Ad);
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            Close();
        }

        private void AdOneClickChartTradingDisclaimerForm_Shown(object sender, EventArgs e) {
            // Collapsing the selection keeps the read-only text from showing highlighted. Focusing
            // Cancel means a stray Enter closes the form without enabling anything.
            disclaimerTextBox.Select(0, 0);
            cancelButton.Focus();
        }

        private void AdOneClickChartTradingDisclaimerForm_FormClosed(object sender, FormClosedEventArgs e) {
            // After this the form can't be shown again, so callers need a new instance each time.
            Dispose();
        }

    } // AdOneClickChartTradingDisclaimerForm

} // Com.AuctionDashboard.UI.Forms
