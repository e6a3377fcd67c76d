/*
 * Toggles four display bits in the indicator's bar settings, applying each checkbox change at once
 * and asking the chart to redraw. The constructor copies the starting state of each box into its
 * Tag. Cancel writes those snapshots back, while OK just closes and keeps the edits. The form
 * disposes itself once closed.
 */
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using NinjaTrader.Indicator;
using NinjaTrader.Gui;


namespace Com.AuctionDashboard.UI.Forms
{
    partial class AdBarApvsDisplayForm : Form
    {
        // fields //
        private NinjaTrader.Indicator.AuctionDashboard Ad;


        // internal constructors //
        internal AdBarApvsDisplayForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;

            InitializeComponent();

            this.Icon = AdResources.Icon_AdSettings;
            // Bit 1 is apv, 2 is aad, 4 is wats and 8 is msts; for example, ApvsDisplayed = 5
            // checks apv and wats. Turning a box on here runs its CheckedChanged handler, which
            // sets the same bit again and requests a refresh. Each Tag is taken after its Checked,
            // so it matches the stored bit.
            apv.Checked = ((BarsSettings.ApvsDisplayed & 1) == 1);
            apv.Tag = apv.Checked;
            aad.Checked = ((BarsSettings.ApvsDisplayed & 2) == 2);
            aad.Tag = aad.Checked;
            wats.Checked = ((BarsSettings.ApvsDisplayed & 4) == 4);
            wats.Tag = wats.Checked;
            msts.Checked = ((BarsSettings.ApvsDisplayed & 8) == 8);
            msts.Tag = msts.Checked;
        }


        // private properties //
        private AdSettings.BarsSettings BarsSettings
        {
            get
            {
                // Read afresh on every access. The compound assignments through it compile only
                // because Bars is a reference type, so each write lands in the indicator's own
                // settings.
                return Ad.AdProps.Bars;
            }
        }


        // event handlers //
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            // Restores each of the four bits from the snapshot taken at construction. Bits above 8
            // are left as they are.
            if ((bool) apv.Tag)
                BarsSettings.ApvsDisplayed |= 1;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~1);

            if ((bool) aad.Tag)
                BarsSettings.ApvsDisplayed |= 2;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~2);

            if ((bool) wats.Tag)
                BarsSettings.ApvsDisplayed |= 4;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~4);


            if ((bool) msts.Tag)
                BarsSettings.ApvsDisplayed |= 8;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~8);

            Close();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void AdBarApvsDisplayForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing on close means this instance cannot be shown again, so callers need a new
            // form each time.
            this.Dispose();
        }

        private void apv_CheckedChanged(object sender, System.EventArgs e)
        {
            // ~1 is an int, so the masked result is cast back to byte. For example, 13 & ~1 gives
            // 12, clearing only bit 1.
            if (apv.Checked)
                BarsSettings.ApvsDisplayed |= 1;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~1);

            // the chart needs to update //
            Ad.AdChart.RefreshNowAsync();
        }

        private void aad_CheckedChanged(object sender, System.EventArgs e)
        {
            if (aad.Checked)
                BarsSettings.ApvsDisplayed |= 2;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~2);

            // the chart needs to update //
            Ad.AdChart.RefreshNowAsync();
        }

        private void wats_CheckedChanged(object sender, System.EventArgs e)
        {
            if (wats.Checked)
                BarsSettings.ApvsDisplayed |= 4;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~4);

            // the chart needs to update //
            Ad.AdChart.RefreshNowAsync();
        }

        private void msts_CheckedChanged(object sender, System.EventArgs e)
        {
            if (msts.Checked)
                BarsSettings.ApvsDisplayed |= 8;

            else
                BarsSettings.ApvsDisplayed = (byte) (BarsSettings.ApvsDisplayed & ~8);

            // the chart needs to update //
            Ad.AdChart.RefreshNowAsync();
        }
    }
}
