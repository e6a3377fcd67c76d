//====================================================================================================
//====================================================================================================
namespace Com.AuctionDashboard.UI.Forms {

    //========================================================================================
    //========================================================================================
    internal partial class AdFilterSettingsForm : System.Windows.Forms.Form {

        //----------------------------------------------------------------------------------------
        // constructors
        //----------------------------------------------------------------------------------------
        internal AdFilterSettingsForm(NinjaTrader.Indicator.AuctionDashboard ad) {

            // Ad has to be set first, because FilterSettings and everything built on it read
            // through Ad.AdProps.Filter.
            Ad = ad;

            this.InitializeComponent();

            this.Icon = Com.AuctionDashboard.Resources.AdResources.Icon_AdSettings;

            // Replaces the designer's spin-box limits of 2 and 99999999 with the range the
            // settings declare. This runs before initializeValues so that the stored size falls
            // inside Minimum..Maximum when it is assigned to Value; NumericUpDown throws if Value
            // lies outside that range.
            var range = FilterSettings.GetRangeLimit("FilterSize");
            this.mainFilterSize.Minimum = (decimal)(double)range.Min;
            this.mainFilterSize.Maximum = (decimal)(double)range.Max;

            range = FilterSettings.GetRangeLimit("LiiFilterSize");
            this.liiFilterSize.Minimum = (decimal)(double)range.Min;
            this.liiFilterSize.Maximum = (decimal)(double)range.Max;

            // Values are loaded before the handlers are attached, so filling the controls on open
            // neither writes back to the settings, refreshes the chart nor enables revert.
            initializeValues();
            addHandlers();
        }

        //----------------------------------------------------------------------------------------
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        private AdSettings.FilterSettings FilterSettings { get { return this.Ad.AdProps.Filter; } }
        private AdSettings.BarsSettings BarsSettings { get { return this.Ad.AdProps.Bars; } }

        // filter settings
        private void initializeValues() {

            // Each control's Tag keeps a snapshot of its setting. On the first call the Tag is
            // null, so the current value is stored. On later calls, from revert or cancel, the Tag
            // is not null, so the setting is restored from it. No code here clears a Tag, so the
            // snapshot stays at the value the form opened with.
            if (this.mainFilterSize.Tag == null) {
                this.mainFilterSize.Tag = FilterSettings.FilterSize;
            }
            else {
                // This is an unboxing cast, so it only succeeds if the boxed value in Tag is
                // exactly a long.
                FilterSettings.FilterSize = (long)this.mainFilterSize.Tag;
            }
            this.mainFilterSize.Value = FilterSettings.FilterSize;

            if (this.performBlockReconstruction.Tag == null) {
                this.performBlockReconstruction.Tag = FilterSettings.UseAggregation;
            }
            else {
                FilterSettings.UseAggregation = (bool)this.performBlockReconstruction.Tag;
            }
            this.performBlockReconstruction.Checked = FilterSettings.UseAggregation;

            if (this.filterSessionProfiles.Tag == null) {
                this.filterSessionProfiles.Tag = FilterSettings.FilterSessionProfiles;
            }
            else {
                FilterSettings.FilterSessionProfiles = (bool)this.filterSessionProfiles.Tag;
            }
            this.filterSessionProfiles.Checked = FilterSettings.FilterSessionProfiles;

            if (this.filterInsideAuctinCumVolumes.Tag == null) {
                this.filterInsideAuctinCumVolumes.Tag = FilterSettings.FilterIa;
            }
            else {
                FilterSettings.FilterIa = (bool)this.filterInsideAuctinCumVolumes.Tag;
            }
            this.filterInsideAuctinCumVolumes.Checked = FilterSettings.FilterIa;

            if (this.filterBackgroundComposites.Tag == null) {
                this.filterBackgroundComposites.Tag = FilterSettings.FilterBackgroundCompositeProfiles;
            }
            else {
                FilterSettings.FilterBackgroundCompositeProfiles = (bool)this.filterBackgroundComposites.Tag;
            }
            this.filterBackgroundComposites.Checked = FilterSettings.FilterBackgroundCompositeProfiles;

            if (this.underLine.Tag == null) {
                this.underLine.Tag = FilterSettings.UnderlineFilterVolume;
            }
            else {
                FilterSettings.UnderlineFilterVolume = (bool)this.underLine.Tag;
            }
            this.underLine.Checked = FilterSettings.UnderlineFilterVolume;

            if (this.liiOnOffFollowsMain.Tag == null) {
                this.liiOnOffFollowsMain.Tag = FilterSettings.LiiFilterOnOffFollowsMain;
            }
            else {
                FilterSettings.LiiFilterOnOffFollowsMain = (bool)this.liiOnOffFollowsMain.Tag;
            }
            // Both radio buttons are set from the one flag, so exactly one of them ends up
            // checked.
            this.liiOnOffFollowsMain.Checked = FilterSettings.LiiFilterOnOffFollowsMain;
            this.liiOnOffIndependent.Checked = !FilterSettings.LiiFilterOnOffFollowsMain;

            if (this.liiFilterSize.Tag == null) {
                this.liiFilterSize.Tag = FilterSettings.LiiFilterSize;
            }
            else {
                FilterSettings.LiiFilterSize = (long)this.liiFilterSize.Tag;
            }
            this.liiFilterSize.Value = FilterSettings.LiiFilterSize;

            // The two on/off checkboxes have no snapshot. They only mirror the current settings,
            // so revert and cancel never undo them.
            this.mainFilterOn.Checked = FilterSettings.FilterOn;
            this.liiFilterOn.Checked = FilterSettings.LiiFilterOn;

            // This must come last. During a revert the handlers are already attached, so each
            // value restored above fires changeValue, which sets Enabled back to true.
            this.revertButton.Enabled = false;
        }

        private void addHandlers() {
            this.acceptButton.Click += acceptButton_Click;
            this.revertButton.Click += revertButton_Click;
            this.cancelButton.Click += cancelButton_Click;
            this.FormClosed += AdFilterSettingsForm_FormClosed;

            this.mainFilterOn.CheckedChanged += mainFilterOn_CheckedChanged;
            this.liiFilterOn.CheckedChanged += liiFilterOn_CheckedChanged;

            this.mainFilterSize.ValueChanged += mainFilterSize_ValueChanged;
            this.performBlockReconstruction.CheckedChanged += performBlockReconstruction_CheckedChanged;
            this.filterSessionProfiles.CheckedChanged += filterSessionProfiles_CheckedChanged;
            this.filterInsideAuctinCumVolumes.CheckedChanged += filterInsideAuctinCumVolumes_CheckedChanged;
            this.filterBackgroundComposites.CheckedChanged += filterBackgroundComposites_CheckedChanged;
            this.underLine.CheckedChanged += underLine_CheckedChanged;

            this.liiOnOffFollowsMain.CheckedChanged += liiOnOffRadio_AutoCheckedChanged;
            this.liiOnOffIndependent.CheckedChanged += liiOnOffRadio_AutoCheckedChanged;
            this.liiFilterSize.ValueChanged += liiFilterSizeValue_ValueChanged;
        }

        //----------------------------------------------------------------------------------------
        private void acceptButton_Click(object sender, System.EventArgs e) { this.Close(); }
        /// <summary>
        /// Restores the values from the opening snapshot. The change handlers fire along the way
        /// and refresh the chart with the restored settings.
        /// </summary>
        private void revertButton_Click(object sender, System.EventArgs e) { initializeValues(); }
        private void cancelButton_Click(object sender, System.EventArgs e) {
            // An enabled revert button means some snapshotted setting changed since opening or
            // since the last revert, so only then is the snapshot restored before closing.
            if (this.revertButton.Enabled) { initializeValues(); }
            this.Close();
        }

        //----------------------------------------------------------------------------------------
        private void AdFilterSettingsForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
            // The form disposes itself once it closes, so an instance cannot be shown again after
            // it closes.
            this.Dispose();
        }

        //----------------------------------------------------------------------------------------  
        // shortcuts
        private void changeValue() {
            // Every snapshotted setting applies at once: its handler writes the setting, then this
            // enables revert and asks the chart to redraw.
            this.revertButton.Enabled = true;
            this.Ad.AdChart.RefreshNowAsync();
        }
        private void mainFilterSize_ValueChanged(object sender, System.EventArgs e) {
            // Writes straight into the live settings, so the chart reflects the new size before
            // the dialog is accepted.
            FilterSettings.FilterSize = (long)this.mainFilterSize.Value;
            changeValue();
        }
        private void performBlockReconstruction_CheckedChanged(object sender, System.EventArgs e) {
            FilterSettings.UseAggregation = performBlockReconstruction.Checked;
            changeValue();
        }
        private void filterSessionProfiles_CheckedChanged(object sender, System.EventArgs e) {
            FilterSettings.FilterSessionProfiles = filterSessionProfiles.Checked;
            changeValue();
        }
        private void filterInsideAuctinCumVolumes_CheckedChanged(object sender, System.EventArgs e) {
            FilterSettings.FilterIa = filterInsideAuctinCumVolumes.Checked;
            changeValue();
        }
        private void filterBackgroundComposites_CheckedChanged(object sender, System.EventArgs e) {
            FilterSettings.FilterBackgroundCompositeProfiles = filterBackgroundComposites.Checked;
            changeValue();
        }
        private void underLine_CheckedChanged(object sender, System.EventArgs e) {
            this.FilterSettings.UnderlineFilterVolume = this.underLine.Checked;
            this.changeValue();
        }
        private void liiOnOffRadio_AutoCheckedChanged(object sender, System.EventArgs e) {
            var rb = ((System.Windows.Forms.RadioButton)sender);
            // Both radio buttons share this handler, and one selection change fires it for the
            // button turning on and the one turning off. The unchecked one returns here, so the
            // setting is written and the chart refreshed once per change.
            if (!rb.Checked) { return; }
            // Reads liiOnOffFollowsMain whatever the sender is; with two buttons, checked
            // follows-main means true and checked independent means false.
            FilterSettings.LiiFilterOnOffFollowsMain = this.liiOnOffFollowsMain.Checked;
            changeValue();
        }
        private void liiFilterSizeValue_ValueChanged(object sender, System.EventArgs e) {
            FilterSettings.LiiFilterSize = (long)this.liiFilterSize.Value;
            changeValue();
        }

        /// this refreshes the chart, so it doesn't need to call changeValue
        private void mainFilterOn_CheckedChanged(object sender, System.EventArgs e) {
            // The on/off toggles are outside the revert snapshot, so they refresh the chart
            // without enabling the revert button.
            FilterSettings.FilterOn = this.mainFilterOn.Checked;
            this.Ad.AdChart.RefreshNowAsync();
        }
        private void liiFilterOn_CheckedChanged(object sender, System.EventArgs e) {
            FilterSettings.LiiFilterOn = this.liiFilterOn.Checked;
            this.Ad.AdChart.RefreshNowAsync();
        }

        //----------------------------------------------------------------------------------------
        // dispose
        protected override void Dispose(bool disposing) {
            // components holds toolTip1, so disposing it releases the tooltip along with the form.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
