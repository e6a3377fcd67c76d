/*
 * Chooses which ApvsGroup flags the chart displays and sets the period, its minutes-or-bars unit
 * and the cross-session option in the strategies settings. The five flag checkboxes act live: each
 * handler sets or clears its own bit in ChartSettings.ApvsDisplayed and requests a redraw, while
 * each box's Tag keeps the bit's starting state for Cancel. The period controls are written only
 * when OK is pressed.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Windows.Forms;

    using AdR = Com.AuctionDashboard.Resources.AdResources;
    using AdS = Com.AuctionDashboard.AdSettings;
    using NT = NinjaTrader.Indicator;

    internal partial class AdChartApvsDisplayForm : Form {
        // Fields
        private NT.AuctionDashboard Ad;

        // Properties
        private AdS.ChartSettings ChartSettings { get { return Ad.AdProps.Chart; } }

        // Methods (Internal)
        internal AdChartApvsDisplayForm( NT.AuctionDashboard ad ) : base() {
            Ad = ad;

            InitializeComponent();

            Icon = AdR.Icon_AdSettings;

            // Masking with one flag and comparing to it tests that bit alone; setting Checked here
            // runs the box's handler if the value changes, which sets the same bit and redraws.
            apv.Checked = ( ChartSettings.ApvsDisplayed & AdS.ApvsGroup.Apvs ) == AdS.ApvsGroup.Apvs;
            apv.Tag = apv.Checked;

            aad.Checked = ( ChartSettings.ApvsDisplayed & AdS.ApvsGroup.Aads ) == AdS.ApvsGroup.Aads;
            aad.Tag = aad.Checked;

            abv.Checked = ( ChartSettings.ApvsDisplayed & AdS.ApvsGroup.Abvs ) == AdS.ApvsGroup.Abvs;
            abv.Tag = abv.Checked;

            wats.Checked = ( ChartSettings.ApvsDisplayed & AdS.ApvsGroup.Wats ) == AdS.ApvsGroup.Wats;
            wats.Tag = wats.Checked;

            mts.Checked = ( ChartSettings.ApvsDisplayed & AdS.ApvsGroup.Mts ) == AdS.ApvsGroup.Mts;
            mts.Tag = mts.Checked;

            // When ApvPeriod has a range limit, the spin box takes its Min and Max, converted
            // through double to decimal; otherwise the designer's 1 to 99999 stays.
            RangeLimitAttribute limits = Ad.AdProps.Strategies.GetRangeLimit( "ApvPeriod" );
            if ( limits != null ) {
                period.Minimum = (decimal) (double) limits.Min;
                period.Maximum = (decimal) (double) limits.Max;
            }
            // NumericUpDown throws ArgumentOutOfRangeException if ApvPeriod lies outside Minimum
            // to Maximum.
            period.Value = Ad.AdProps.Strategies.ApvPeriod;
            minutes.Checked = Ad.AdProps.Strategies.ApvsUseMinutes;
            // minutes and bars share one container, so they form a single radio group and exactly
            // one ends up set.
            bars.Checked = !Ad.AdProps.Strategies.ApvsUseMinutes;
            lookBack.Checked = Ad.AdProps.Strategies.ApvsCrossSessions;
        }

        // Methods (Private)
        private void cancelButton_Click( object sender,EventArgs e ) {
            // Tag states are written straight into ApvsDisplayed, not through the checkboxes, so
            // no CheckedChanged handler runs and no redraw is requested here; period, unit and
            // look-back were never written, so they keep their old values.
            if ((bool) apv.Tag)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Apvs;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Apvs;

            if ((bool) aad.Tag)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Aads;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Aads;

            if ((bool) abv.Tag)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Abvs;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Abvs;

            if ((bool) wats.Tag)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Wats;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Wats;

            if ((bool) mts.Tag)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Mts;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Mts;

            Close();
        }

        private void okButton_Click(object sender,EventArgs e) {
            // The cast drops any fractional part of the decimal value; flag changes need no write
            // here, as the handlers already stored them.
            Ad.AdProps.Strategies.ApvPeriod = (int)period.Value;
            Ad.AdProps.Strategies.ApvsUseMinutes = minutes.Checked;
            Ad.AdProps.Strategies.ApvsCrossSessions = lookBack.Checked;
            Close();
        }

        private void AdChartApvsDisplayForm_FormClosed(object sender,FormClosedEventArgs e) {
            Dispose();
        }

        // ApvsGroup
        private void apv_CheckedChanged(object sender,EventArgs e) {
            // |= sets only the Apvs bit and &= ~ clears only it, so other groups keep their state:
            // with Apvs and Wats shown, unchecking apv leaves just Wats.
            if (apv.Checked)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Apvs;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Apvs;

            Ad.AdChart.RefreshNowAsync();
        }

        private void aad_CheckedChanged(object sender,EventArgs e) {
            if (aad.Checked)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Aads;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Aads;

            Ad.AdChart.RefreshNowAsync();
        }

        private void abv_CheckedChanged(object sender,EventArgs e) {
            if (abv.Checked)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Abvs;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Abvs;

            Ad.AdChart.RefreshNowAsync();
        }

        private void wats_CheckedChanged(object sender,EventArgs e) {
            if ( wats.Checked )
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Wats;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Wats;

            Ad.AdChart.RefreshNowAsync();
        }

        private void msts_CheckedChanged(object sender,EventArgs e) {
            if (mts.Checked)
                ChartSettings.ApvsDisplayed |= AdS.ApvsGroup.Mts;
            else
                ChartSettings.ApvsDisplayed &= ~AdS.ApvsGroup.Mts;

            Ad.AdChart.RefreshNowAsync();
        }

    } // AdChartApvsDisplayForm

} // Com.AuctionDashboard.UI.Forms
