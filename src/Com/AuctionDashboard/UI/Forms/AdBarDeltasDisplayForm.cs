/*
 * Edits the deltas display settings live: the constructor copies each setting into its checkbox
 * and keeps that starting value in the box's Tag, and each CheckedChanged handler writes its box
 * into DeltasSettings and asks the chart to redraw. Revert and Cancel both call revert to restore
 * the Tag values, while OK just closes and keeps what was already written.
 */
namespace Com.AuctionDashboard.UI.Forms {
    using System;
    using System.Windows.Forms;

    using AdR = Com.AuctionDashboard.Resources.AdResources;
    using AdS = Com.AuctionDashboard.AdSettings;
    using NT = NinjaTrader.Indicator;

    internal partial class AdBarDeltasDisplayForm : Form  {
        // Fields
        private NT.AuctionDashboard Ad;

        // Properties
        private AdS.StrategiesSettings StrategiesSettings { get { return Ad.AdProps.Strategies; } }
        private AdS.DeltasSettings DeltasSettings { get { return Ad.AdProps.Deltas; } }

        // Methods (Internal)
        internal AdBarDeltasDisplayForm( NT.AuctionDashboard ad ) : base() {
            Ad = ad;

            InitializeComponent();

            Icon = AdR.Icon_AdSettings;

            // Setting Checked here fires the handler wired in InitializeComponent whenever the
            // value differs from the unchecked default, which writes the same value back and
            // requests a chart refresh.
            absorptionDelta.Checked = DeltasSettings.ShowBarAbsorptionDeltas;
            // Tag holds the boxed starting value that revert casts back to bool, so every box must
            // get one here or the unboxing in revert throws.
            absorptionDelta.Tag = absorptionDelta.Checked;
            absorptionDeltaShowsText.Checked = DeltasSettings.BarAbsorptionDeltasShowText;
            absorptionDeltaShowsText.Tag = absorptionDeltaShowsText.Checked;

            barDelta.Checked = DeltasSettings.ShowBarDeltas;
            barDelta.Tag = barDelta.Checked;
            barDeltaShowsText.Checked = DeltasSettings.BarDeltasShowText;
            barDeltaShowsText.Tag = barDeltaShowsText.Checked;

            barVolume.Checked = DeltasSettings.ShowBarVolumes;
            barVolume.Tag = barVolume.Checked;

            showDeltasWhenNarrow.Checked = DeltasSettings.ShowBarDeltasWhenNarrow;
            showDeltasWhenNarrow.Tag = showDeltasWhenNarrow.Checked;
       }

        // Methods (Private)
        private void revert() {
            // The setting is written from Tag before the box is updated, so if setting Checked
            // fires the handler it copies back the value just restored; a box already at its Tag
            // value fires nothing.
            DeltasSettings.ShowBarAbsorptionDeltas = (bool) absorptionDelta.Tag;
            absorptionDelta.Checked = DeltasSettings.ShowBarAbsorptionDeltas;
            DeltasSettings.BarAbsorptionDeltasShowText = (bool)absorptionDeltaShowsText.Tag;
            absorptionDeltaShowsText.Checked = DeltasSettings.BarAbsorptionDeltasShowText;

            DeltasSettings.ShowBarDeltas = (bool)barDelta.Tag;
            barDelta.Checked = DeltasSettings.ShowBarDeltas;
            DeltasSettings.BarDeltasShowText = (bool)barDeltaShowsText.Tag;
            barDeltaShowsText.Checked = DeltasSettings.BarDeltasShowText;

            DeltasSettings.ShowBarVolumes = (bool)barVolume.Tag;
            barVolume.Checked = DeltasSettings.ShowBarVolumes;

            DeltasSettings.ShowBarDeltasWhenNarrow = (bool)showDeltasWhenNarrow.Tag;
            showDeltasWhenNarrow.Checked = DeltasSettings.ShowBarDeltasWhenNarrow;
        }

        private void revertButton_Click(object sender,EventArgs e) {
            // The explicit refresh covers the case where no box changed, since revert then fires
            // no handler.
            revert();
            Ad.AdChart.RefreshNowAsync();
        }

        private void cancelButton_Click(object sender,EventArgs e) {
            // The form's CancelButton also routes Escape through this handler.
            revert();
            Close();
        }

        private void okButton_Click(object sender,EventArgs e) {
            // Every change was already stored by the CheckedChanged handlers as it happened, so OK
            // only closes.
            Close();
        }

        private void AdBarDeltasDisplayForm_FormClosed(object sender,FormClosedEventArgs e) {
            // Disposing on close means the form is not shown again after any close.
            Dispose();
        }

        private void absorptionDelta_CheckedChanged(object sender,EventArgs e) {
            DeltasSettings.ShowBarAbsorptionDeltas = absorptionDelta.Checked;
            Ad.AdChart.RefreshNowAsync();
        }

        private void absorptionDeltaShowsText_CheckedChanged(object sender,EventArgs e) {
            DeltasSettings.BarAbsorptionDeltasShowText = absorptionDeltaShowsText.Checked;
            Ad.AdChart.RefreshNowAsync();
        }

        private void barDelta_CheckedChanged(object sender,EventArgs e) {
            DeltasSettings.ShowBarDeltas = barDelta.Checked;
            Ad.AdChart.RefreshNowAsync();
        }

        private void barDeltaShowsText_CheckedChanged(object sender,EventArgs e) {
            DeltasSettings.BarDeltasShowText = barDeltaShowsText.Checked;
            Ad.AdChart.RefreshNowAsync();
        }

        private void barVolume_CheckedChanged(object sender,EventArgs e) {
            DeltasSettings.ShowBarVolumes = barVolume.Checked;
            Ad.AdChart.RefreshNowAsync();
        }

        private void showDeltasWhenNarrow_CheckedChanged(object sender,EventArgs e) {
            DeltasSettings.ShowBarDeltasWhenNarrow = showDeltasWhenNarrow.Checked;
            Ad.AdChart.RefreshNowAsync();
        }

    } // AdBarDeltasDisplayForm

} // Com.AuctionDashboard.UI.Forms
