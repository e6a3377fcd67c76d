/*
 * Edits the strategy and delta settings of an AuctionDashboard indicator in a four-tab dialog,
 * with changes taking effect while the dialog is open. The constructor builds the controls and
 * narrows each numeric control to the range limit declared on its setting. It then loads every tab
 * from the settings and only after that wires the event handlers, so the first load raises no
 * handlers. Edit handlers write their control's value straight into the shared settings object,
 * flag their tab page dirty through the page's Tag, and mostly ask the chart to redraw. Editing
 * controls keep in their own Tag the setting value seen at first load, and the initialize methods
 * copy that stash back into the settings, which is how Revert Tab and Revert All undo edits.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using NinjaTrader.Data;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard.UI.Forms
{
    /// <summary>
    /// Holds no copy of the settings: the AdSettings object reached through Ad is the live store,
    /// and the controls' Tag values are the undo record.
    /// </summary>
    internal class AdStrategySettingsForm : Form
    {
        #region Inner types

        /// <summary>
        /// Names the four tab pages so a caller can open the dialog on one of them through
        /// SelectTab.
        /// </summary>
        internal enum TabId
        {
            Bars,
            InsideAuction,
            LevelII,
            Deltas
        }

        #endregion

        #region Fields

        /// <summary>
        /// Indicator whose AdProps this form edits and whose chart and market data it refreshes; it
        /// must be non-null, since the constructor reads settings through it right after building
        /// the controls.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        #endregion

        #region Construction

        internal AdStrategySettingsForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            // Assigned first because the StrategiesSettings and DeltasSettings properties used
            // below read through Ad.
            Ad = ad;

            // Builds the controls with their designer ranges; each block below overwrites Minimum
            // and Maximum where the settings declare a range limit, and a null limit leaves the
            // designer's range in place.
            InitializeComponent();

            // The imbalance control shows twice the buy/sell multiple, so its limits go through
            // the same conversion and doubling that initializeBarsTab applies to the value; the
            // change handler halves and converts back.
            RangeLimitAttribute barTadRl;
            barTadRl = StrategiesSettings.GetRangeLimit("BarTrueAuctionDeltasImbalanceThreshold");
            if (barTadRl != null)
            {
                barTadImbalanceThreshold.Minimum = (decimal)(VolumeUtil.ConverDeltaBuySellPercentToMultiple(barTadRl.Min) * 2);
                barTadImbalanceThreshold.Maximum = (decimal)(VolumeUtil.ConverDeltaBuySellPercentToMultiple(barTadRl.Max) * 2);
            }
            // Stored as a fraction and shown as a percent, so a limit of 0.5 becomes a control
            // bound of 50.
            barTadRl = StrategiesSettings.GetRangeLimit("BarTrueAuctionDeltasVolumeThreshold");
            if (barTadRl != null)
            {
                barTadVolumeThreshold.Minimum = (decimal)(barTadRl.Min * 100);
                barTadVolumeThreshold.Maximum = (decimal)(barTadRl.Max * 100);
            }

            // Every limit must be in place before initializeBarsTab and its siblings assign Value,
            // because NumericUpDown throws ArgumentOutOfRangeException for a value outside
            // Minimum..Maximum.
            RangeLimitAttribute strategyRl;
            strategyRl = StrategiesSettings.GetRangeLimit("MvpStrategyPercent");
            if (strategyRl != null)
            {
                barsMvpPercent.Minimum = (decimal)(strategyRl.Min * 100);
                barsMvpPercent.Maximum = (decimal)(strategyRl.Max * 100);
            }
            strategyRl = StrategiesSettings.GetRangeLimit("PriceAbsorptionMarkerPercent");
            if (strategyRl != null)
            {
                priceAbsorptionPct.Minimum = (decimal)(strategyRl.Min * 100);
                priceAbsorptionPct.Maximum = (decimal)(strategyRl.Max * 100);
            }
            strategyRl = StrategiesSettings.GetRangeLimit("PriceAbsorptionMarkerVolumePercent");
            if (strategyRl != null)
            {
                priceAbsorptionVolumePct.Minimum = (decimal)(strategyRl.Min * 100);
                priceAbsorptionVolumePct.Maximum = (decimal)(strategyRl.Max * 100);
            }

            // The volume scaler and fixed volume are shown as stored, without the ×100 used for
            // the percent fields.
            strategyRl = StrategiesSettings.GetRangeLimit("IaHighDeltaVolumeScaler");
            if (strategyRl != null)
            {
                iaTrapBaseVolumeScaler.Minimum = (decimal)strategyRl.Min;
                iaTrapBaseVolumeScaler.Maximum = (decimal)strategyRl.Max;
            }
            strategyRl = StrategiesSettings.GetRangeLimit("IaHighDeltaVolumeFixedValue");
            if (strategyRl != null)
            {
                iaHighDeltaFixedVolume.Minimum = (decimal)strategyRl.Min;
                iaHighDeltaFixedVolume.Maximum = (decimal)strategyRl.Max;
            }
            // Unlike IaHighDeltaVolumeScaler just above, the inside-volume scaler is a fraction
            // shown ×100.
            strategyRl = StrategiesSettings.GetRangeLimit("IaHighDeltaInsideVolumeScaler");
            if (strategyRl != null)
            {
                iaHighDeltaInsideVolumeScalerNumericUpDown.Minimum = (decimal)(strategyRl.Min * 100);
                iaHighDeltaInsideVolumeScalerNumericUpDown.Maximum = (decimal)(strategyRl.Max * 100);
            }

            strategyRl = StrategiesSettings.GetRangeLimit("IaCumVolumePriceAbsorptionMarkerPercent");
            if (strategyRl != null)
            {
                iaCumAbsorptionMarkersPct.Minimum = (decimal)(strategyRl.Min * 100);
                iaCumAbsorptionMarkersPct.Maximum = (decimal)(strategyRl.Max * 100);
            }

            strategyRl = StrategiesSettings.GetRangeLimit("LiiHighVolumeChangePercent");
            if (strategyRl != null)
            {
                liiHighVolumePercent.Minimum = (decimal)(strategyRl.Min * 100);
                liiHighVolumePercent.Maximum = (decimal)(strategyRl.Max * 100);
            }
            strategyRl = StrategiesSettings.GetRangeLimit("LiiHighVolumeChangeFixedValue");
            if (strategyRl != null)
            {
                liiHighVolumeFixedValue.Minimum = (decimal)strategyRl.Min;
                liiHighVolumeFixedValue.Maximum = (decimal)strategyRl.Max;
            }
            // LiiHighDeltaPercent is shown unscaled, unlike the other percent settings, and its
            // change handler stores the control value as is.
            strategyRl = StrategiesSettings.GetRangeLimit("LiiHighDeltaPercent");
            if (strategyRl != null)
            {
                liiHighDeltaValue.Minimum = (decimal)(strategyRl.Min);
                liiHighDeltaValue.Maximum = (decimal)(strategyRl.Max);
            }
            strategyRl = StrategiesSettings.GetRangeLimit("LiiImbalanceRatio");
            if (strategyRl != null)
            {
                liiImbalanceRatio.Minimum = (decimal)(strategyRl.Min);
                liiImbalanceRatio.Maximum = (decimal)(strategyRl.Max);
            }

            RangeLimitAttribute deltasRl;
            // These limits apply only to the custom-scale control; the preset radio buttons write
            // 3.2, 2.4 or 1.6 directly.
            deltasRl = StrategiesSettings.GetRangeLimit("DeltaScale");
            if (deltasRl != null)
            {
                deltasCustomScale.Minimum = (decimal)(deltasRl.Min);
                deltasCustomScale.Maximum = (decimal)(deltasRl.Max);
            }

            Icon = AdResources.Icon_AdSettings;
            
            // Loading runs before addEventListeners, so these first assignments to Value and
            // Checked raise no handlers: nothing is marked dirty or redrawn, and each control's
            // Tag captures the untouched setting.
            initializeBarsTab();
            initializeIaTab();
            initializeLiiTab();
            initializeDeltasTab();
            addEventListeners();
        }

        #endregion

        #region Public and Internal methods

        /// <summary>
        /// A TabId outside the four cases leaves the selection as it is; changing the page raises
        /// SelectedIndexChanged, which sets Revert Tab for the new page.
        /// </summary>
        internal void SelectTab(TabId tabId)
        {
            switch (tabId)
            {
                case TabId.Bars: tabControl.SelectedTab = barsTabPage; break;
                case TabId.InsideAuction: tabControl.SelectedTab = insideAuctionTabPage; break;
                case TabId.LevelII: tabControl.SelectedTab = liiTabPage; break;
                case TabId.Deltas: tabControl.SelectedTab = deltasTabPage; break;
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// These re-read Ad.AdProps on every access, so they follow whatever settings object the
        /// indicator holds at that moment.
        /// </summary>
        private AdSettings AdProps { get { return Ad.AdProps; } }
        private AdSettings.StrategiesSettings StrategiesSettings { get { return Ad.AdProps.Strategies; } }
        private AdSettings.DeltasSettings DeltasSettings { get { return Ad.AdProps.Deltas; } }

        #endregion

        #region Private methods

        /// <summary>
        /// Called after each setting is written so the chart previews the change while the dialog
        /// stays open.
        /// </summary>
        private void refresh()
        {
            Ad.AdChart.RefreshNowAsync();
        }

        /// <summary>
        /// Runs last in the constructor; hooking handlers before the tabs load would make the
        /// initial loads mark every tab dirty and push values back into the settings.
        /// </summary>
        private void addEventListeners()
        {
            // Bottom

            acceptButton.Click += acceptButton_Click;
            revertTabButton.Click += revertTabButton_Click;
            revertAllButton.Click += revertAllButton_Click;
            // Lets the form's CancelButton follow whether Revert All is enabled.
            revertAllButton.EnabledChanged += revertAllButton_EnabledChanged;

            // The form disposes itself once closed, so an instance is not shown a second time.
            FormClosed += AdStrategySettingsForm_FormClosed;
            
            // Controls

            tabControl.SelectedIndexChanged += tabControl_SelectedIndexChanged;

            barTadImbalanceThreshold.ValueChanged += barTadImbalanceThreshold_ValueChanged;
            barTadVolumeThreshold.ValueChanged += barTadVolumeThreshold_ValueChanged;
            
            barsMvpPercent.ValueChanged += barsMvpPercent_ValueChanged;

            priceAbsorptionPct.ValueChanged += priceAbsorptionPct_ValueChanged;
            priceAbsorptionVolumePct.ValueChanged += priceAbsorptionVolumePct_ValueChanged;

            // The three volume-base radio buttons share one handler; the fixed button sits in a
            // different layout panel from the other two, so Windows Forms does not uncheck across
            // them and the handler does it itself.
            iaHighDeltaBaseAvPlusD.CheckedChanged += iaTrapsRadioButton_CheckedChanged;
            iaHighDeltaBaseLiiApv.CheckedChanged += iaTrapsRadioButton_CheckedChanged;
            iaTrapBaseVolumeScaler.ValueChanged += iaTrapBaseVolumeScaler_ValueChanged;
            iaHighDeltaFixedRadioButton.CheckedChanged += iaTrapsRadioButton_CheckedChanged;
            iaHighDeltaFixedVolume.ValueChanged += iaTrapsFixedVolume_ValueChanged;
            iaHighDeltaCurrentVolume.Click += iaTrapsCurrentVolume_Click;

            // The three delta-mode buttons share a handler that maps them to 0, 1 and 2.
            iaHighDeltaConfiguredDelta.CheckedChanged += trapsDelta_CheckedChanged;
            iaHighDeltaAcceptedDelta.CheckedChanged += trapsDelta_CheckedChanged;
            iaHighDeltaStrictDelta.CheckedChanged += trapsDelta_CheckedChanged;

            iaHighDeltaIterations.CheckedChanged += trapsIterations_CheckedChanged;

            iaHighDeltaInsideVolumeScalerNumericUpDown.ValueChanged += trapInsideVolumeScalerNumericUpDown_ValueChanged;

            iaCumAbsorptionMarkersPct.ValueChanged += iaCumAbsorptionMarkersPct_ValueChanged;

            // Percent and fixed methods for the level II high-volume change share one handler.
            liiHighVolumeChangeUsesPercent.CheckedChanged += liiHighVolumeChangeMethod_CheckedChanged;
            liiHighVolumeChangeUsesFixed.CheckedChanged += liiHighVolumeChangeMethod_CheckedChanged;

            liiHighVolumePercent.ValueChanged += liiHighVolumePercent_ValueChanged;
            liiHighVolumeFixedValue.ValueChanged += liiHighVolumeFixedValue_ValueChanged;
            liiHighVolumeCurrent.Click += liiHighVolumeCurrent_Click;

            liiHighDeltaValue.ValueChanged += liiHighDeltaValue_ValueChanged;

            liiImbalanceRatio.ValueChanged += liiAskBidImbalanceRatio_ValueChanged;

            deltasUseTad.CheckedChanged += deltasUseTad_CheckedChanged;

            // Preset and custom scale buttons share one handler that maps presets to 3.2, 2.4 and
            // 1.6.
            deltas24x.CheckedChanged += deltaRadioButton_CheckedChanged;
            deltas32x.CheckedChanged += deltaRadioButton_CheckedChanged;
            deltas16x.CheckedChanged += deltaRadioButton_CheckedChanged;
            deltasCustom.CheckedChanged += deltaRadioButton_CheckedChanged;
            deltasCustomScale.ValueChanged += deltasCustomScale_ValueChanged;
            // Both the 0.618 value and its label recompute the shown value when clicked.
            deltasCustom618.Click += deltasCustom618_Click;
            deltasCustom618Label.Click += deltasCustom618_Click;

            deltasShowColoring.CheckedChanged += deltasShowColoring_CheckedChanged;
            deltasShowDim.CheckedChanged += deltasShowDimOrHighPositive_CheckedChanged;
            deltasShowHighPositive.CheckedChanged += deltasShowDimOrHighPositive_CheckedChanged;

            deltasUseBoldFont.CheckedChanged += deltasUseFont_CheckedChanged;
            deltasUseLargerFont.CheckedChanged += deltasUseFont_CheckedChanged;
        }

        /// <summary>
        /// Edits are already in the settings object, so accepting only has to close; FormClosed
        /// then disposes the form.
        /// </summary>
        private void acceptButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void revertTabButton_Click(object sender, EventArgs e)
        {
            // do not guard Tag with checking for it to be null: this is how we watch for dirty tabs, so it should always be non-null while
            // showing this control.
            // restore current tab  (the call to initTab also clears its Tag)

            if (tabControl.SelectedTab == barsTabPage)
            {
                initializeBarsTab();
            }
            else if (tabControl.SelectedTab == insideAuctionTabPage)
            {
                initializeIaTab();
            }
            else if (tabControl.SelectedTab == liiTabPage)
            {
                initializeLiiTab();
            }
            else if (tabControl.SelectedTab == deltasTabPage)
            {
                initializeDeltasTab();
            }
            // Reloading may raise the controls' change handlers, which flag the page dirty and
            // enable both buttons; the initialize method clears the page Tag last, so the buttons
            // are recomputed here from the cleared flags.
            revertTabButton.Enabled = false;
            // Revert All stays enabled while any other page still carries a dirty Tag.
            revertAllButton.Enabled = barsTabPage.Tag != null || insideAuctionTabPage.Tag != null || liiTabPage.Tag != null || deltasTabPage.Tag != null;
            refresh();
        }

        /// <summary>
        /// Restores all four tabs from the stashed Tag values, redraws, then closes; handlers
        /// raised by the reloads also write and redraw along the way.
        /// </summary>
        private void revertAllButton_Click(object sender, EventArgs e)
        {
            initializeBarsTab();
            initializeIaTab();
            initializeLiiTab();
            initializeDeltasTab();
            refresh();
            Close();
        }

        private void revertAllButton_EnabledChanged(object sender, EventArgs e)
        {
            // Pressing Escape clicks the form's CancelButton, so once any tab is dirty Escape
            // reverts everything, and otherwise it just closes through acceptButton.
            CancelButton = revertAllButton.Enabled ? (IButtonControl)revertAllButton : acceptButton;
        }

        private void AdStrategySettingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing releases the controls and the components container that holds the tooltip.
            Dispose();
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Revert Tab is enabled only when the newly shown page carries a dirty Tag.
            revertTabButton.Enabled = tabControl.SelectedTab.Tag != null;
        }

        /// <summary>
        /// A non-null TabPage.Tag is the dirty flag for that page; only its null test is read,
        /// never the value true itself.
        /// </summary>
        private void propertyChangedOnTab(TabPage tabPage)
        {
            tabPage.Tag = true;
            // The first edit on any page enables both revert buttons, and raising EnabledChanged
            // on Revert All switches the CancelButton to it.
            revertTabButton.Enabled = revertAllButton.Enabled = true;
        }

        /// <summary>
        /// Each setting follows one pattern: the first call stashes the setting in the control's
        /// Tag, later calls copy the stash back into the setting, and then the control is loaded
        /// from the setting.
        /// </summary>
        private void initializeBarsTab()
        {
            if (barTadImbalanceThreshold.Tag == null)
            {
                barTadImbalanceThreshold.Tag = DeltasSettings.BarTrueAuctionDeltasImbalanceThreshold;  // stash
            }
            else
            {
                DeltasSettings.BarTrueAuctionDeltasImbalanceThreshold = (double)barTadImbalanceThreshold.Tag;  // restore on revert from stash.
            }
            // The ×2 here is undone by the ×0.5 in barTadImbalanceThreshold_ValueChanged before
            // converting back to a buy/sell percent.
            barTadImbalanceThreshold.Value = (decimal)(VolumeUtil.ConverDeltaBuySellPercentToMultiple(DeltasSettings.BarTrueAuctionDeltasImbalanceThreshold) * 2);

            if (barTadVolumeThreshold.Tag == null)
            {
                // Tag holds the boxed double; the restore below unboxes it with a double cast,
                // which succeeds only because the same type was boxed here.
                barTadVolumeThreshold.Tag = DeltasSettings.BarTrueAuctionDeltasVolumeThreshold;
            }
            else
            {
                DeltasSettings.BarTrueAuctionDeltasVolumeThreshold = (double)barTadVolumeThreshold.Tag;
            }
            // Fraction to percent: a stored 0.75 shows as 75.0.
            barTadVolumeThreshold.Value = (decimal)(DeltasSettings.BarTrueAuctionDeltasVolumeThreshold * 100);
            
            if (barsMvpPercent.Tag == null)
            {
                barsMvpPercent.Tag = StrategiesSettings.MvpStrategyPercent;
            }
            else
            {
                StrategiesSettings.MvpStrategyPercent = (double)barsMvpPercent.Tag;
            }
            barsMvpPercent.Value = (decimal)(StrategiesSettings.MvpStrategyPercent * 100);

            if (priceAbsorptionPct.Tag == null)
            {
                priceAbsorptionPct.Tag = StrategiesSettings.PriceAbsorptionMarkerPercent;
            }
            else
            {
                StrategiesSettings.PriceAbsorptionMarkerPercent = (double)priceAbsorptionPct.Tag;
            }
            priceAbsorptionPct.Value = (decimal)(StrategiesSettings.PriceAbsorptionMarkerPercent * 100);

            if (priceAbsorptionVolumePct.Tag == null)
            {
                priceAbsorptionVolumePct.Tag = StrategiesSettings.PriceAbsorptionMarkerVolumePercent;
            }
            else
            {
                StrategiesSettings.PriceAbsorptionMarkerVolumePercent = (double)priceAbsorptionVolumePct.Tag;
            }
            priceAbsorptionVolumePct.Value = (decimal)(StrategiesSettings.PriceAbsorptionMarkerVolumePercent * 100);

            // Cleared after every Value assignment, because during a revert those assignments
            // raise ValueChanged, which would otherwise leave the page flagged.
            barsTabPage.Tag = null;
        }

        #region Bars Events

        private void barTadImbalanceThreshold_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(barsTabPage);
            // Inverse of the load in initializeBarsTab: halve the shown value, then convert the
            // multiple back to a buy/sell percent.
            DeltasSettings.BarTrueAuctionDeltasImbalanceThreshold = VolumeUtil.ConverDeltaMultipleToBuySellPercent((double)barTadImbalanceThreshold.Value * 0.5);
            refresh();
        }

        private void barTadVolumeThreshold_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(barsTabPage);
            // Percent to fraction: a shown 12.5 stores 0.125.
            DeltasSettings.BarTrueAuctionDeltasVolumeThreshold = (double)barTadVolumeThreshold.Value / 100;
            refresh();
        }

        private void barsMvpPercent_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(barsTabPage);
            // Same percent-to-fraction step as the volume threshold.
            StrategiesSettings.MvpStrategyPercent = (double)barsMvpPercent.Value / 100;
            refresh();
        }

        private void priceAbsorptionPct_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(barsTabPage);
            StrategiesSettings.PriceAbsorptionMarkerPercent = (double)priceAbsorptionPct.Value / 100;
            refresh();
        }

        private void priceAbsorptionVolumePct_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(barsTabPage);
            StrategiesSettings.PriceAbsorptionMarkerVolumePercent = (double)priceAbsorptionVolumePct.Value / 100;
            refresh();
        }

        #endregion

        /// <summary>
        /// Same stash-or-restore pattern as initializeBarsTab for the inside-auction settings,
        /// followed by the trap volume readout and the enabled state of the scaler and fixed-volume
        /// controls.
        /// </summary>
        private void initializeIaTab()
        {
            if (iaHighDeltaBaseAvPlusD.Tag == null)
            {
                // The volume-base mode is stashed on the first radio button's Tag only; the other
                // two base buttons share that stash.
                iaHighDeltaBaseAvPlusD.Tag = StrategiesSettings.IaHighDeltaVolumeBase;
            }
            else
            {
                StrategiesSettings.IaHighDeltaVolumeBase = (int)iaHighDeltaBaseAvPlusD.Tag;
            }
            // One button is checked for each of 0, 1 and 2; any other stored value leaves all
            // three unchecked.
            iaHighDeltaBaseAvPlusD.Checked = (StrategiesSettings.IaHighDeltaVolumeBase == 0);
            iaHighDeltaBaseLiiApv.Checked = (StrategiesSettings.IaHighDeltaVolumeBase == 1);
            iaHighDeltaFixedRadioButton.Checked = (StrategiesSettings.IaHighDeltaVolumeBase == 2);

            if (iaTrapBaseVolumeScaler.Tag == null)
            {
                iaTrapBaseVolumeScaler.Tag = StrategiesSettings.IaHighDeltaVolumeScaler;
            }
            else
            {
                StrategiesSettings.IaHighDeltaVolumeScaler = (double)iaTrapBaseVolumeScaler.Tag;
            }
            // let setting of value throw whatever
            iaTrapBaseVolumeScaler.Value = (decimal)(StrategiesSettings.IaHighDeltaVolumeScaler);
            
            if (iaHighDeltaFixedVolume.Tag == null)
            {
                iaHighDeltaFixedVolume.Tag = StrategiesSettings.IaHighDeltaVolumeFixedValue;
            }
            else
            {
                // The long cast matches the type boxed into Tag from IaHighDeltaVolumeFixedValue;
                // unboxing needs the exact type.
                StrategiesSettings.IaHighDeltaVolumeFixedValue = (long)iaHighDeltaFixedVolume.Tag;
            }
            // let setting of value throw whatever
            iaHighDeltaFixedVolume.Value = (decimal)(StrategiesSettings.IaHighDeltaVolumeFixedValue);

            if (iaHighDeltaConfiguredDelta.Tag == null)
            {
                iaHighDeltaConfiguredDelta.Tag = StrategiesSettings.IaHighDeltaDelta;
            }
            else
            {
                StrategiesSettings.IaHighDeltaDelta = (int)iaHighDeltaConfiguredDelta.Tag;
            }
            // 0, 1 and 2 check the configured, accepted and strict delta buttons.
            iaHighDeltaConfiguredDelta.Checked = (StrategiesSettings.IaHighDeltaDelta == 0);
            iaHighDeltaAcceptedDelta.Checked = (StrategiesSettings.IaHighDeltaDelta == 1);
            iaHighDeltaStrictDelta.Checked = (StrategiesSettings.IaHighDeltaDelta == 2);

            if (iaHighDeltaIterations.Tag == null)
            {
                iaHighDeltaIterations.Tag = StrategiesSettings.IaHighDeltaSampleIterations;
            }
            else
            {
                StrategiesSettings.IaHighDeltaSampleIterations = (int)iaHighDeltaIterations.Tag;
            }
            // Sample iterations show as a checkbox: a stored 1 shows unchecked and any other value
            // checked, while trapsIterations_CheckedChanged writes only 1 or 2.
            iaHighDeltaIterations.Checked = (StrategiesSettings.IaHighDeltaSampleIterations != 1);

            if (iaHighDeltaInsideVolumeScalerNumericUpDown.Tag == null)
            {
                iaHighDeltaInsideVolumeScalerNumericUpDown.Tag = StrategiesSettings.IaHighDeltaInsideVolumeScaler;
            }
            else
            {
                StrategiesSettings.IaHighDeltaInsideVolumeScaler = (double)iaHighDeltaInsideVolumeScalerNumericUpDown.Tag;
            }
            // let setting of value throw whatever
            iaHighDeltaInsideVolumeScalerNumericUpDown.Value = (decimal)(StrategiesSettings.IaHighDeltaInsideVolumeScaler * 100);

            if (iaCumAbsorptionMarkersPct.Tag == null)
            {
                iaCumAbsorptionMarkersPct.Tag = StrategiesSettings.IaCumVolumePriceAbsorptionMarkerPercent;
            }
            else
            {
                StrategiesSettings.IaCumVolumePriceAbsorptionMarkerPercent = (double)iaCumAbsorptionMarkersPct.Tag;
            }
            iaCumAbsorptionMarkersPct.Value = (decimal)(StrategiesSettings.IaCumVolumePriceAbsorptionMarkerPercent * 100);

            // Computing the readout also reruns UpdateAllTraps, so a revert recalculates the traps
            // with the restored settings.
            updateTrapCurrentVolumeLabel();
            setIaTabEnabled();
            insideAuctionTabPage.Tag = null;
        }

        /// <summary>
        /// Mode 2 enables the fixed volume and any other mode the scaler, so one of the two is
        /// editable at a time.
        /// </summary>
        private void setIaTabEnabled()
        {
            iaTrapBaseVolumeScaler.Enabled = (StrategiesSettings.IaHighDeltaVolumeBase != 2);
            iaHighDeltaFixedVolume.Enabled = (StrategiesSettings.IaHighDeltaVolumeBase == 2);
        }

        #region IA Events

        /// <summary>
        /// CheckedChanged fires for the button losing the check and for the one gaining it; acting
        /// only when Checked is true handles each switch once.
        /// </summary>
        private void iaTrapsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                propertyChangedOnTab(insideAuctionTabPage);
                if (object.ReferenceEquals(rb, iaHighDeltaBaseAvPlusD))
                {
                    StrategiesSettings.IaHighDeltaVolumeBase = 0;
                }
                else if (object.ReferenceEquals(rb, iaHighDeltaBaseLiiApv))
                {
                    StrategiesSettings.IaHighDeltaVolumeBase = 1;
                }
                else if (object.ReferenceEquals(rb, iaHighDeltaFixedRadioButton))
                {
                    StrategiesSettings.IaHighDeltaVolumeBase = 2;
                }
                // The fixed button's separate panel means its check does not clear the other two
                // by itself; unchecking them raises this handler again, which stops at the Checked
                // test.
                iaHighDeltaBaseAvPlusD.Checked = (StrategiesSettings.IaHighDeltaVolumeBase == 0);
                iaHighDeltaBaseLiiApv.Checked = (StrategiesSettings.IaHighDeltaVolumeBase == 1);
                iaHighDeltaFixedRadioButton.Checked = (StrategiesSettings.IaHighDeltaVolumeBase == 2);

                // Same enabled rule as setIaTabEnabled.
                iaTrapBaseVolumeScaler.Enabled = (StrategiesSettings.IaHighDeltaVolumeBase != 2);
                iaHighDeltaFixedVolume.Enabled = (StrategiesSettings.IaHighDeltaVolumeBase == 2); // only one of these is enabled at a time

                updateTrapCurrentVolumeLabel();
                refresh();
            }
        }

        private void iaTrapBaseVolumeScaler_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(insideAuctionTabPage);
            // The scaler is stored unscaled, so a shown 1.25 is stored as 1.25; the readout is
            // recomputed after each change.
            StrategiesSettings.IaHighDeltaVolumeScaler = (double)iaTrapBaseVolumeScaler.Value;
            updateTrapCurrentVolumeLabel();
            refresh();
        }

        private void iaTrapsFixedVolume_ValueChanged(object sender, System.EventArgs e)
        {
            propertyChangedOnTab(insideAuctionTabPage);
            // Casting the decimal to long truncates any fraction toward zero.
            StrategiesSettings.IaHighDeltaVolumeFixedValue = (long)iaHighDeltaFixedVolume.Value;
            updateTrapCurrentVolumeLabel();
            refresh();
        }

        /// <summary>
        /// Clicking the readout recomputes it on demand, since market data keeps moving while the
        /// dialog is open.
        /// </summary>
        private void iaTrapsCurrentVolume_Click(object sender, EventArgs e)
        {
            updateTrapCurrentVolumeLabel();
            refresh();
        }

        /// <summary>
        /// Shows the trap strategy's current minimum volume, or "[Not Enough Data]" when it reports
        /// -1, then recomputes every trap so the chart reflects the settings just written.
        /// </summary>
        private void updateTrapCurrentVolumeLabel()
        {
            long c;
            long currentThreshold = Ad.AdMarketData.AskBidDeltaTrappedStrategy.GetCurrentTrapMinVolumeLevels(out c);
            iaHighDeltaCurrentVolume.Text = (currentThreshold == -1) ? "[Not Enough Data]" : currentThreshold.ToString();

            // this seems a bit hacky, but it seems that we have to cause this update go around the settings UX in order that the chart rendering
            // greys out or whatever as accordingly, since we are going to be largely driven off of cumulative volume and not partIds
            // in order that the adjustments be reflected on the chart right away 

            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                // Taken under MarketDataTreeLock, the same lock every other UpdateAllTraps call in
                // this form takes.
                Ad.AdMarketData.MarketDataManager.UpdateAllTraps();
            }
        }

        /// <summary>
        /// Same checked-only guard as the volume-base handler; the explicit Checked assignments
        /// keep the three delta buttons in line with the stored mode.
        /// </summary>
        private void trapsDelta_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                propertyChangedOnTab(insideAuctionTabPage);
                if (object.ReferenceEquals(rb, iaHighDeltaConfiguredDelta))
                {
                    StrategiesSettings.IaHighDeltaDelta = 0;
                }
                if (object.ReferenceEquals(rb, iaHighDeltaAcceptedDelta))
                {
                    StrategiesSettings.IaHighDeltaDelta = 1;
                }
                if (object.ReferenceEquals(rb, iaHighDeltaStrictDelta))
                {
                    StrategiesSettings.IaHighDeltaDelta = 2;
                }
                iaHighDeltaConfiguredDelta.Checked = (StrategiesSettings.IaHighDeltaDelta == 0);
                iaHighDeltaAcceptedDelta.Checked = (StrategiesSettings.IaHighDeltaDelta == 1);
                iaHighDeltaStrictDelta.Checked = (StrategiesSettings.IaHighDeltaDelta == 2);

                // Recomputes all traps under the market-data lock before the redraw so the chart
                // shows them with the new delta mode.
                lock (Ad.AdMarketData.MarketDataTreeLock)
                {
                    Ad.AdMarketData.MarketDataManager.UpdateAllTraps();
                }
                refresh();
            }
        }

        private void trapsIterations_CheckedChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(insideAuctionTabPage);
            // Checked stores two iterations, unchecked one.
            StrategiesSettings.IaHighDeltaSampleIterations = (iaHighDeltaIterations.Checked) ? 2 : 1;
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                Ad.AdMarketData.MarketDataManager.UpdateAllTraps();
            }
            refresh();
        }

        private void trapInsideVolumeScalerNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(insideAuctionTabPage);
            // Percent to fraction: a shown 150.0 stores 1.5, then traps are recomputed under the
            // lock.
            StrategiesSettings.IaHighDeltaInsideVolumeScaler = (double)iaHighDeltaInsideVolumeScalerNumericUpDown.Value / 100;
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                Ad.AdMarketData.MarketDataManager.UpdateAllTraps();
            }
            refresh();
        }

        private void iaCumAbsorptionMarkersPct_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(insideAuctionTabPage);
            // Percent to fraction, as in the bars handlers.
            StrategiesSettings.IaCumVolumePriceAbsorptionMarkerPercent = (double)iaCumAbsorptionMarkersPct.Value / 100;
            refresh();
        }

        #endregion

        /// <summary>
        /// Loads the level II settings with the same stash-or-restore pattern; the high-volume
        /// method is applied again after both values, for the reason noted there.
        /// </summary>
        private void initializeLiiTab()
        {
            if (liiHighVolumeChangeUsesPercent.Tag == null)
            {
                liiHighVolumeChangeUsesPercent.Tag = StrategiesSettings.LiiHighVolumeChangeMethod;
            }
            else
            {
                StrategiesSettings.LiiHighVolumeChangeMethod = (int)liiHighVolumeChangeUsesPercent.Tag;
            }
            liiHighVolumeChangeUsesPercent.Checked = (StrategiesSettings.LiiHighVolumeChangeMethod == 0);
            liiHighVolumeChangeUsesFixed.Checked = (StrategiesSettings.LiiHighVolumeChangeMethod == 1);

            if (liiHighVolumePercent.Tag == null)
            {
                liiHighVolumePercent.Tag = StrategiesSettings.LiiHighVolumeChangePercent;
            }
            else
            {
                StrategiesSettings.LiiHighVolumeChangePercent = (double)liiHighVolumePercent.Tag;
            }
            // The decimal cast comes before ×100, so the multiplication is done in decimal: a
            // stored 0.25 shows as 25.00.
            liiHighVolumePercent.Value = (decimal)StrategiesSettings.LiiHighVolumeChangePercent * 100;

            if (liiHighVolumeFixedValue.Tag == null)
            {
                liiHighVolumeFixedValue.Tag = StrategiesSettings.LiiHighVolumeChangeFixedValue;
            }
            else
            {
                StrategiesSettings.LiiHighVolumeChangeFixedValue = (long)liiHighVolumeFixedValue.Tag;
            }
            liiHighVolumeFixedValue.Value = (decimal)StrategiesSettings.LiiHighVolumeChangeFixedValue;

            // During a revert, setting the percent or fixed value raises its handler, which checks
            // its own radio button and overwrites the method, so the stashed method is applied
            // again after both values; on the first call Tag was just filled, so nothing changes.
            StrategiesSettings.LiiHighVolumeChangeMethod = (int)liiHighVolumeChangeUsesPercent.Tag;
            liiHighVolumeChangeUsesPercent.Checked = (StrategiesSettings.LiiHighVolumeChangeMethod == 0);
            liiHighVolumeChangeUsesFixed.Checked = (StrategiesSettings.LiiHighVolumeChangeMethod == 1);

            // Refreshed only after the method and both values are settled.
            updateLiiCurrentHighVolumeLabel();

            if (liiHighDeltaValue.Tag == null)
            {
                liiHighDeltaValue.Tag = StrategiesSettings.LiiHighDeltaPercent;
            }
            else
            {
                StrategiesSettings.LiiHighDeltaPercent = (double)liiHighDeltaValue.Tag;
            }
            liiHighDeltaValue.Value = (decimal)StrategiesSettings.LiiHighDeltaPercent;

            if (liiImbalanceRatio.Tag == null)
            {
                liiImbalanceRatio.Tag = StrategiesSettings.LiiImbalanceRatio;
            }
            else
            {
                // LiiImbalanceRatio is a float, so the stash unboxes as float.
                StrategiesSettings.LiiImbalanceRatio = (float)liiImbalanceRatio.Tag;
            }
            liiImbalanceRatio.Value = (decimal)StrategiesSettings.LiiImbalanceRatio;

            liiTabPage.Tag = null;
        }

        #region LII events

        /// <summary>
        /// Both radio buttons share one table, so Windows Forms clears the other when one is
        /// checked; the checked-only guard still keeps this handler to one pass per switch.
        /// </summary>
        private void liiHighVolumeChangeMethod_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                propertyChangedOnTab(liiTabPage);
                if (object.ReferenceEquals(rb, liiHighVolumeChangeUsesPercent))
                {
                    StrategiesSettings.LiiHighVolumeChangeMethod = 0;
                }
                else if (object.ReferenceEquals(rb, liiHighVolumeChangeUsesFixed))
                {
                    StrategiesSettings.LiiHighVolumeChangeMethod = 1;
                }
                liiHighVolumeChangeUsesPercent.Checked = (StrategiesSettings.LiiHighVolumeChangeMethod == 0);
                liiHighVolumeChangeUsesFixed.Checked = (StrategiesSettings.LiiHighVolumeChangeMethod == 1);
                updateLiiCurrentHighVolumeLabel();
                refresh();
            }
        }

        /// <summary>
        /// Editing the percent value also switches the method to percent: checking that radio
        /// button raises liiHighVolumeChangeMethod_CheckedChanged, which stores method 0 and
        /// redraws before this handler stores the value.
        /// </summary>
        private void liiHighVolumePercent_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(liiTabPage);
            if (!liiHighVolumeChangeUsesPercent.Checked)
            {
                liiHighVolumeChangeUsesPercent.Checked = true;
            }
            StrategiesSettings.LiiHighVolumeChangePercent = (double)liiHighVolumePercent.Value / 100;
            updateLiiCurrentHighVolumeLabel();
            refresh();
        }

        /// <summary>
        /// Same as the percent handler, but selecting method 1.
        /// </summary>
        private void liiHighVolumeFixedValue_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(liiTabPage);
            if (!liiHighVolumeChangeUsesFixed.Checked)
            {
                liiHighVolumeChangeUsesFixed.Checked = true;
            }
            // Truncates the decimal to a whole volume.
            StrategiesSettings.LiiHighVolumeChangeFixedValue = (long)liiHighVolumeFixedValue.Value;
            updateLiiCurrentHighVolumeLabel();
            refresh();
        }

        private void liiHighVolumeCurrent_Click(object sender, EventArgs e)
        {
            updateLiiCurrentHighVolumeLabel();
            refresh();
        }

        /// <summary>
        /// Reads the ladder's current level under MarketDataTreeLock so the read does not overlap
        /// other holders of that lock.
        /// </summary>
        private void updateLiiCurrentHighVolumeLabel()
        {
            lock (Ad.AdMarketData.MarketDataTreeLock)
            {
                liiHighVolumeCurrent.Text = Ad.AdMarketData.LiiPriceLadder.HighVolumeChangeCurrentLevel.ToString();
            }
        }

        private void liiHighDeltaValue_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(liiTabPage);
            // Stored as shown, with no /100, unlike the percent fields.
            StrategiesSettings.LiiHighDeltaPercent = (double)liiHighDeltaValue.Value;
            refresh();
        }

        private void liiAskBidImbalanceRatio_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(liiTabPage);
            // Narrowed to float to match LiiImbalanceRatio.
            StrategiesSettings.LiiImbalanceRatio = (float)liiImbalanceRatio.Value;
            refresh();
        }

        #endregion

        /// <summary>
        /// Loads the delta-strength settings: the scale picks a preset or the custom button, and
        /// the coloring sub-options are enabled only while coloring is shown.
        /// </summary>
        private void initializeDeltasTab()
        {
            if (deltasUseTad.Tag == null)
            {
                deltasUseTad.Tag = DeltasSettings.WeightDeltaScale;
            }
            else
            {
                DeltasSettings.WeightDeltaScale = (bool)deltasUseTad.Tag;
            }
            deltasUseTad.Checked = DeltasSettings.WeightDeltaScale;

            if (deltas32x.Tag == null)
            {
                // DeltaScale is stashed on deltas32x's Tag and restored from it for the whole
                // preset group.
                deltas32x.Tag = DeltasSettings.DeltaScale;
            }
            else
            {
                DeltasSettings.DeltaScale = (double)deltas32x.Tag;
            }
            // Exact double comparisons: a scale of 2.5, for example, matches none of the presets
            // and falls through to custom.
            deltas32x.Checked = (DeltasSettings.DeltaScale == 3.2);

            deltas24x.Checked = (DeltasSettings.DeltaScale == 2.4);
            deltas16x.Checked = (DeltasSettings.DeltaScale == 1.6);
            deltasCustom.Checked = !(deltas32x.Checked || deltas24x.Checked || deltas16x.Checked);

            if (deltasCustomScale.Tag == null)
            {
                deltasCustomScale.Tag = DeltasSettings.DeltaScale;
            }
            // allow throw on garbage (due to migrating data from old AD version where we allow any double)
            deltasCustomScale.Value = (decimal)DeltasSettings.DeltaScale;
            // The custom value is editable only while the custom button is checked.
            deltasCustomScale.Enabled = deltasCustom.Checked;

            updateDeltasCustom618();

            if (deltasShowColoring.Tag == null)
            {
                deltasShowColoring.Tag = DeltasSettings.ShowDeltaScale;
            }
            else
            {
                DeltasSettings.ShowDeltaScale = (bool)deltasShowColoring.Tag;
            }
            deltasShowColoring.Checked = DeltasSettings.ShowDeltaScale;

            if (deltasShowDim.Tag == null)
            {
                deltasShowDim.Tag = DeltasSettings.DeltaScaleShowPolicy;
            }
            else
            {
                DeltasSettings.DeltaScaleShowPolicy = (int)deltasShowDim.Tag;
            }
            // DeltaScaleShowPolicy is a two-bit value: 2 is dim, 1 is high-positive, 3 is both and
            // 0 is neither, the same encoding deltasShowDimOrHighPositive_CheckedChanged builds.
            deltasShowDim.Checked = (DeltasSettings.DeltaScaleShowPolicy == 2  ||  DeltasSettings.DeltaScaleShowPolicy == 3 );
            // The sub-options follow the coloring checkbox as loaded just above.
            deltasShowDim.Enabled = deltasShowColoring.Checked;
            deltasShowHighPositive.Checked = (DeltasSettings.DeltaScaleShowPolicy == 1 || DeltasSettings.DeltaScaleShowPolicy == 3);
            deltasShowHighPositive.Enabled = deltasShowColoring.Checked;

            if (deltasUseBoldFont.Tag == null)
            {
                deltasUseBoldFont.Tag = DeltasSettings.DeltaMaxScaleFont;
            }
            else
            {
                DeltasSettings.DeltaMaxScaleFont = (int)deltasUseBoldFont.Tag;
            }
            // DeltaMaxScaleFont uses the same two-bit encoding: 1 is bold, 2 is larger, 3 is both.
            deltasUseBoldFont.Checked = (DeltasSettings.DeltaMaxScaleFont == 1 || DeltasSettings.DeltaMaxScaleFont == 3);
            deltasUseBoldFont.Enabled = deltasShowColoring.Checked;
            deltasUseLargerFont.Checked = (DeltasSettings.DeltaMaxScaleFont == 2  ||  DeltasSettings.DeltaMaxScaleFont == 3 );
            deltasUseLargerFont.Enabled = deltasShowColoring.Checked;

            // Cleared last so the handlers raised by a revert cannot leave the page flagged.
            deltasTabPage.Tag = null;
        }

        #region Deltas Events

        private void deltasUseTad_CheckedChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(deltasTabPage);
            // The checkbox state is stored directly as WeightDeltaScale.
            DeltasSettings.WeightDeltaScale = deltasUseTad.Checked;
            refresh();
        }

        private void deltaRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Presets sit in one layout panel and the custom button in another, so clearing across
            // them is done by hand below; the Checked guard skips the event from the button being
            // cleared.
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                propertyChangedOnTab(deltasTabPage);
                if (object.ReferenceEquals(rb, deltas32x))
                {
                    DeltasSettings.DeltaScale = 3.2;
                }
                else if (object.ReferenceEquals(rb, deltas24x))
                {
                    DeltasSettings.DeltaScale = 2.4;
                }
                else if (object.ReferenceEquals(rb, deltas16x))
                {
                    DeltasSettings.DeltaScale = 1.6;
                }
                else if (object.ReferenceEquals(rb, deltasCustom))
                {
                    // allow throw on garbage (due to migrating data from old AD version where we allow any double)
                    DeltasSettings.DeltaScale = (double)deltasCustomScale.Value;
                }

                // Checking custom clears the presets; checking a preset sets each preset from the
                // stored scale and clears custom.
                if (object.ReferenceEquals(rb, deltasCustom))
                {
                    deltas32x.Checked = false;
                    deltas24x.Checked = false;
                    deltas16x.Checked = false;
                }
                else
                {
                    deltas32x.Checked = (DeltasSettings.DeltaScale == 3.2);
                    deltas24x.Checked = (DeltasSettings.DeltaScale == 2.4);
                    deltas16x.Checked = (DeltasSettings.DeltaScale == 1.6);
                    deltasCustom.Checked = false;
                }

                // The custom value becomes editable only in custom mode.
                deltasCustomScale.Enabled = deltasCustom.Checked;

                // Recomputes the 0.618 value for the new scale.
                updateDeltasCustom618();
            }
        }

        private void deltasCustomScale_ValueChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(deltasTabPage);
            // allow throw on garbage (due to migrating data from old AD version where we allow any double)
            DeltasSettings.DeltaScale = (double)deltasCustomScale.Value;
            deltasCustomScale.Tag = DeltasSettings.DeltaScale;
            updateDeltasCustom618();
            refresh();
        }

        /// <summary>
        /// Clicking the value or its label recomputes it from the current scale.
        /// </summary>
        private void deltasCustom618_Click(object sender, EventArgs e)
        {
            updateDeltasCustom618();
        }

        /// <summary>
        /// Shows the scale moved 61.8% of the way from 1: 3.2 gives (2.2 × 0.618) + 1 = 2.3596,
        /// shown as 2.4 by the one-decimal format, which also groups thousands.
        /// </summary>
        private void updateDeltasCustom618()
        {
            deltasCustom618.Text = (((DeltasSettings.DeltaScale - 1) * 0.618) + 1).ToString("#,##0.0");
        }

        /// <summary>
        /// Turning coloring off disables the dim, high-positive, bold and larger-font options but
        /// leaves their stored values as they are.
        /// </summary>
        private void deltasShowColoring_CheckedChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(deltasTabPage);
            DeltasSettings.ShowDeltaScale = deltasShowColoring.Checked;

            deltasShowDim.Enabled = DeltasSettings.ShowDeltaScale;
            deltasShowHighPositive.Enabled = DeltasSettings.ShowDeltaScale;

            deltasUseBoldFont.Enabled = DeltasSettings.ShowDeltaScale;
            deltasUseLargerFont.Enabled = DeltasSettings.ShowDeltaScale;

            refresh();
        }

        /// <summary>
        /// Both checkboxes share this handler, which rebuilds the policy from both states: dim adds
        /// 2 and high-positive adds 1, so dim alone is 2 and both are 3.
        /// </summary>
        private void deltasShowDimOrHighPositive_CheckedChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(deltasTabPage);

            if (deltasShowDim.Checked)
            {
                if (deltasShowHighPositive.Checked)
                {
                    DeltasSettings.DeltaScaleShowPolicy = 3;
                }
                else
                {
                    DeltasSettings.DeltaScaleShowPolicy = 2;
                }
            }
            else
            {
                if (deltasShowHighPositive.Checked)
                {
                    DeltasSettings.DeltaScaleShowPolicy = 1;
                }
                else
                {
                    DeltasSettings.DeltaScaleShowPolicy = 0;
                }
            }
            refresh();
        }

        /// <summary>
        /// Same encoding for the font: bold adds 1 and larger adds 2, so both are 3.
        /// </summary>
        private void deltasUseFont_CheckedChanged(object sender, EventArgs e)
        {
            propertyChangedOnTab(deltasTabPage);

            if (deltasUseBoldFont.Checked)
            {
                if (deltasUseLargerFont.Checked)
                {
                    DeltasSettings.DeltaMaxScaleFont = 3;
                }
                else
                {
                    DeltasSettings.DeltaMaxScaleFont = 1;
                }
            }
            else
            {
                if (deltasUseLargerFont.Checked)
                {
                    DeltasSettings.DeltaMaxScaleFont = 2;
                }
                else
                {
                    DeltasSettings.DeltaMaxScaleFont = 0;
                }
            }
            refresh();
        }

        #endregion

        #endregion

        #region Windows Forms Designer generated code

        // dispose unmanaged members (resources) here...
        protected override void Dispose(bool disposing)
        {
            // if not finalizing...
            if (disposing)
            {
                // components holds toolTip1, which was created with it as its container.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // Base disposal releases the form and its child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer layout takes texts, sizes and positions from the resource manager; the
        /// constructor then overwrites the numeric ranges wherever a range limit exists, and the
        /// initialize methods assign each Value from the settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = AdResourcesHub.GetComponentResourceManager(typeof(AdStrategySettingsForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.barsTabPage = new System.Windows.Forms.TabPage();
            this.barsTable = new System.Windows.Forms.TableLayoutPanel();
            this.barsTableLeftFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.barTadGroup = new System.Windows.Forms.GroupBox();
            this.barTadFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.barTadImbalanceThresholdFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.barTadImbalanceThresholdLabel = new System.Windows.Forms.Label();
            this.barTadImbalanceThreshold = new System.Windows.Forms.NumericUpDown();
            this.barTadVolumeThresholdFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.barTadVolumeThresholdLabel = new System.Windows.Forms.Label();
            this.barTadVolumeThreshold = new System.Windows.Forms.NumericUpDown();
            this.mvpGroup = new System.Windows.Forms.GroupBox();
            this.barsMvpPercentFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.barsMvpPercentLabel = new System.Windows.Forms.Label();
            this.barsMvpPercent = new System.Windows.Forms.NumericUpDown();
            this.barsTableRightFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.absorptionMarkersGroup = new System.Windows.Forms.GroupBox();
            this.absorptionMarkersFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.priceAbsorptionPctFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.priceAbsorptionPctLabel = new System.Windows.Forms.Label();
            this.priceAbsorptionPct = new System.Windows.Forms.NumericUpDown();
            this.barAbsorptionPctFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.priceAbsorptionVolumeLabel = new System.Windows.Forms.Label();
            this.priceAbsorptionVolumePct = new System.Windows.Forms.NumericUpDown();
            this.insideAuctionTabPage = new System.Windows.Forms.TabPage();
            this.iaFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaGroup = new System.Windows.Forms.GroupBox();
            this.iaHighDeltaFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaLeftFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaBaseLabel = new System.Windows.Forms.Label();
            this.iaHighDeltaBaseAvPlusD = new System.Windows.Forms.RadioButton();
            this.iaHighDeltaBaseLiiApv = new System.Windows.Forms.RadioButton();
            this.iaHighDeltaBaseScalerFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaTrapBaseScalerLabel = new System.Windows.Forms.Label();
            this.iaTrapBaseVolumeScaler = new System.Windows.Forms.NumericUpDown();
            this.iaHighDeltaFixedFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaFixedRadioButton = new System.Windows.Forms.RadioButton();
            this.iaHighDeltaFixedVolume = new System.Windows.Forms.NumericUpDown();
            this.iaHighDeltaCurrentVolumeLabel = new System.Windows.Forms.Label();
            this.iaHighDeltaCurrentVolume = new System.Windows.Forms.Label();
            this.iaHighDeltaRightFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaDeltaLabel = new System.Windows.Forms.Label();
            this.iaHighDeltaDeltaFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaConfiguredDelta = new System.Windows.Forms.RadioButton();
            this.iaHighDeltaAcceptedDelta = new System.Windows.Forms.RadioButton();
            this.iaHighDeltaStrictDelta = new System.Windows.Forms.RadioButton();
            this.iaHighDeltaIterations = new System.Windows.Forms.CheckBox();
            this.iaHighDeltaInsideVolumeScalerFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaHighDeltaInsideVolumeScalerLabel = new System.Windows.Forms.Label();
            this.iaHighDeltaInsideVolumeScalerNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.iaCumAbsorptionMarkersGroup = new System.Windows.Forms.GroupBox();
            this.iaCumAbsorptionMarkersFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iaCumAbsorptionMarkersLabel = new System.Windows.Forms.Label();
            this.iaCumAbsorptionMarkersPct = new System.Windows.Forms.NumericUpDown();
            this.liiTabPage = new System.Windows.Forms.TabPage();
            this.liiFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiHighVolumeGroup = new System.Windows.Forms.GroupBox();
            this.liiHighVolumeFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiHighVolumeChangeLabel = new System.Windows.Forms.Label();
            this.liiHighVolumeChangeTable = new System.Windows.Forms.TableLayoutPanel();
            this.liiHighVolumeChangeUsesFixed = new System.Windows.Forms.RadioButton();
            this.liiHighVolumePercent = new System.Windows.Forms.NumericUpDown();
            this.liiHighVolumeChangeUsesPercent = new System.Windows.Forms.RadioButton();
            this.liiHighVolumeFixedValue = new System.Windows.Forms.NumericUpDown();
            this.liiHighVolumeCurrentLabel = new System.Windows.Forms.Label();
            this.liiHighVolumeCurrent = new System.Windows.Forms.Label();
            this.liiHighDeltaFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiHighDeltaLabel = new System.Windows.Forms.Label();
            this.liiHighDeltaValue = new System.Windows.Forms.NumericUpDown();
            this.liiImbalanceFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.liiImbalanceLabel = new System.Windows.Forms.Label();
            this.liiImbalanceRatio = new System.Windows.Forms.NumericUpDown();
            this.deltasTabPage = new System.Windows.Forms.TabPage();
            this.deltasFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.deltaStrengthGroup = new System.Windows.Forms.GroupBox();
            this.deltaStrengthGroupFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.deltasUseTad = new System.Windows.Forms.CheckBox();
            this.deltasStrengthLabel = new System.Windows.Forms.Label();
            this.deltaStrengthScaleTable = new System.Windows.Forms.TableLayoutPanel();
            this.deltasCustom618Label = new System.Windows.Forms.Label();
            this.deltasPresetStrengthsFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.deltas16x = new System.Windows.Forms.RadioButton();
            this.deltas24x = new System.Windows.Forms.RadioButton();
            this.deltas32x = new System.Windows.Forms.RadioButton();
            this.deltasCustomFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.deltasCustom = new System.Windows.Forms.RadioButton();
            this.deltasCustomScale = new System.Windows.Forms.NumericUpDown();
            this.deltasCustom618 = new System.Windows.Forms.Label();
            this.deltasShowColoring = new System.Windows.Forms.CheckBox();
            this.deltasShowDim = new System.Windows.Forms.CheckBox();
            this.deltasShowHighPositive = new System.Windows.Forms.CheckBox();
            this.deltasUseBoldFont = new System.Windows.Forms.CheckBox();
            this.deltasUseLargerFont = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.acceptButton = new System.Windows.Forms.Button();
            this.revertTabButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.revertAllButton = new System.Windows.Forms.Button();
            this.bottomDockTable = new System.Windows.Forms.TableLayoutPanel();
            this.rightButtonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.tabControlPanel = new System.Windows.Forms.Panel();
            this.mvpFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.barsTabPage.SuspendLayout();
            this.barsTable.SuspendLayout();
            this.barsTableLeftFlow.SuspendLayout();
            this.barTadGroup.SuspendLayout();
            this.barTadFlow.SuspendLayout();
            this.barTadImbalanceThresholdFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barTadImbalanceThreshold)).BeginInit();
            this.barTadVolumeThresholdFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barTadVolumeThreshold)).BeginInit();
            this.mvpGroup.SuspendLayout();
            this.barsMvpPercentFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barsMvpPercent)).BeginInit();
            this.barsTableRightFlow.SuspendLayout();
            this.absorptionMarkersGroup.SuspendLayout();
            this.absorptionMarkersFlow.SuspendLayout();
            this.priceAbsorptionPctFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceAbsorptionPct)).BeginInit();
            this.barAbsorptionPctFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceAbsorptionVolumePct)).BeginInit();
            this.insideAuctionTabPage.SuspendLayout();
            this.iaFlow.SuspendLayout();
            this.iaHighDeltaGroup.SuspendLayout();
            this.iaHighDeltaFlow.SuspendLayout();
            this.iaHighDeltaLeftFlow.SuspendLayout();
            this.iaHighDeltaBaseScalerFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaTrapBaseVolumeScaler)).BeginInit();
            this.iaHighDeltaFixedFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaHighDeltaFixedVolume)).BeginInit();
            this.iaHighDeltaRightFlow.SuspendLayout();
            this.iaHighDeltaDeltaFlow.SuspendLayout();
            this.iaHighDeltaInsideVolumeScalerFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaHighDeltaInsideVolumeScalerNumericUpDown)).BeginInit();
            this.iaCumAbsorptionMarkersGroup.SuspendLayout();
            this.iaCumAbsorptionMarkersFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaCumAbsorptionMarkersPct)).BeginInit();
            this.liiTabPage.SuspendLayout();
            this.liiFlow.SuspendLayout();
            this.liiHighVolumeGroup.SuspendLayout();
            this.liiHighVolumeFlow.SuspendLayout();
            this.liiHighVolumeChangeTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiHighVolumePercent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.liiHighVolumeFixedValue)).BeginInit();
            this.liiHighDeltaFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiHighDeltaValue)).BeginInit();
            this.liiImbalanceFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiImbalanceRatio)).BeginInit();
            this.deltasTabPage.SuspendLayout();
            this.deltasFlow.SuspendLayout();
            this.deltaStrengthGroup.SuspendLayout();
            this.deltaStrengthGroupFlow.SuspendLayout();
            this.deltaStrengthScaleTable.SuspendLayout();
            this.deltasPresetStrengthsFlow.SuspendLayout();
            this.deltasCustomFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deltasCustomScale)).BeginInit();
            this.bottomDockTable.SuspendLayout();
            this.rightButtonFlow.SuspendLayout();
            this.tabControlPanel.SuspendLayout();
            this.mvpFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.barsTabPage);
            this.tabControl.Controls.Add(this.insideAuctionTabPage);
            this.tabControl.Controls.Add(this.liiTabPage);
            this.tabControl.Controls.Add(this.deltasTabPage);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // barsTabPage
            // 
            this.barsTabPage.Controls.Add(this.barsTable);
            resources.ApplyResources(this.barsTabPage, "barsTabPage");
            this.barsTabPage.Name = "barsTabPage";
            this.barsTabPage.UseVisualStyleBackColor = true;
            // 
            // barsTable
            // 
            resources.ApplyResources(this.barsTable, "barsTable");
            this.barsTable.Controls.Add(this.barsTableLeftFlow, 0, 0);
            this.barsTable.Controls.Add(this.barsTableRightFlow, 1, 0);
            this.barsTable.Name = "barsTable";
            // 
            // barsTableLeftFlow
            // 
            resources.ApplyResources(this.barsTableLeftFlow, "barsTableLeftFlow");
            this.barsTableLeftFlow.Controls.Add(this.absorptionMarkersGroup);
            this.barsTableLeftFlow.Controls.Add(this.mvpGroup);
            this.barsTableLeftFlow.Name = "barsTableLeftFlow";
            // 
            // barTadGroup
            // 
            resources.ApplyResources(this.barTadGroup, "barTadGroup");
            this.barTadGroup.Controls.Add(this.barTadFlow);
            this.barTadGroup.Name = "barTadGroup";
            this.barTadGroup.TabStop = false;
            // 
            // barTadFlow
            // 
            resources.ApplyResources(this.barTadFlow, "barTadFlow");
            this.barTadFlow.Controls.Add(this.barTadImbalanceThresholdFlow);
            this.barTadFlow.Controls.Add(this.barTadVolumeThresholdFlow);
            this.barTadFlow.Name = "barTadFlow";
            // 
            // barTadImbalanceThresholdFlow
            // 
            resources.ApplyResources(this.barTadImbalanceThresholdFlow, "barTadImbalanceThresholdFlow");
            this.barTadImbalanceThresholdFlow.Controls.Add(this.barTadImbalanceThresholdLabel);
            this.barTadImbalanceThresholdFlow.Controls.Add(this.barTadImbalanceThreshold);
            this.barTadFlow.SetFlowBreak(this.barTadImbalanceThresholdFlow, true);
            this.barTadImbalanceThresholdFlow.Name = "barTadImbalanceThresholdFlow";
            // 
            // barTadImbalanceThresholdLabel
            // 
            resources.ApplyResources(this.barTadImbalanceThresholdLabel, "barTadImbalanceThresholdLabel");
            this.barTadImbalanceThresholdLabel.Name = "barTadImbalanceThresholdLabel";
            // 
            // barTadImbalanceThreshold
            // 
            resources.ApplyResources(this.barTadImbalanceThreshold, "barTadImbalanceThreshold");
            this.barTadImbalanceThreshold.DecimalPlaces = 3;
            this.barTadImbalanceThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.barTadImbalanceThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.barTadImbalanceThreshold.Name = "barTadImbalanceThreshold";
            this.barTadImbalanceThreshold.Value = new decimal(new int[] {
            1000,
            0,
            0,
            65536});
            // 
            // barTadVolumeThresholdFlow
            // 
            resources.ApplyResources(this.barTadVolumeThresholdFlow, "barTadVolumeThresholdFlow");
            this.barTadVolumeThresholdFlow.Controls.Add(this.barTadVolumeThresholdLabel);
            this.barTadVolumeThresholdFlow.Controls.Add(this.barTadVolumeThreshold);
            this.barTadVolumeThresholdFlow.Name = "barTadVolumeThresholdFlow";
            // 
            // barTadVolumeThresholdLabel
            // 
            resources.ApplyResources(this.barTadVolumeThresholdLabel, "barTadVolumeThresholdLabel");
            this.barTadVolumeThresholdLabel.Name = "barTadVolumeThresholdLabel";
            // 
            // barTadVolumeThreshold
            // 
            resources.ApplyResources(this.barTadVolumeThreshold, "barTadVolumeThreshold");
            this.barTadVolumeThreshold.DecimalPlaces = 1;
            this.barTadVolumeThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.barTadVolumeThreshold.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.barTadVolumeThreshold.Name = "barTadVolumeThreshold";
            this.barTadVolumeThreshold.Value = new decimal(new int[] {
            10000,
            0,
            0,
            65536});
            // 
            // mvpGroup
            // 
            resources.ApplyResources(this.mvpGroup, "mvpGroup");
            this.mvpGroup.Controls.Add(this.mvpFlow);
            this.mvpGroup.Name = "mvpGroup";
            this.mvpGroup.TabStop = false;
            // 
            // barsMvpPercentFlow
            // 
            resources.ApplyResources(this.barsMvpPercentFlow, "barsMvpPercentFlow");
            this.barsMvpPercentFlow.Controls.Add(this.barsMvpPercentLabel);
            this.barsMvpPercentFlow.Controls.Add(this.barsMvpPercent);
            this.barsMvpPercentFlow.Name = "barsMvpPercentFlow";
            // 
            // barsMvpPercentLabel
            // 
            resources.ApplyResources(this.barsMvpPercentLabel, "barsMvpPercentLabel");
            this.barsMvpPercentLabel.Name = "barsMvpPercentLabel";
            // 
            // barsMvpPercent
            // 
            resources.ApplyResources(this.barsMvpPercent, "barsMvpPercent");
            this.barsMvpPercent.DecimalPlaces = 1;
            this.barsMvpPercent.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.barsMvpPercent.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            65536});
            this.barsMvpPercent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.barsMvpPercent.Name = "barsMvpPercent";
            this.toolTip1.SetToolTip(this.barsMvpPercent, resources.GetString("barsMvpPercent.ToolTip"));
            this.barsMvpPercent.Value = new decimal(new int[] {
            999,
            0,
            0,
            65536});
            // 
            // barsTableRightFlow
            // 
            resources.ApplyResources(this.barsTableRightFlow, "barsTableRightFlow");
            this.barsTableRightFlow.Controls.Add(this.barTadGroup);
            this.barsTableRightFlow.Name = "barsTableRightFlow";
            // 
            // absorptionMarkersGroup
            // 
            resources.ApplyResources(this.absorptionMarkersGroup, "absorptionMarkersGroup");
            this.absorptionMarkersGroup.Controls.Add(this.absorptionMarkersFlow);
            this.absorptionMarkersGroup.Name = "absorptionMarkersGroup";
            this.absorptionMarkersGroup.TabStop = false;
            // 
            // absorptionMarkersFlow
            // 
            resources.ApplyResources(this.absorptionMarkersFlow, "absorptionMarkersFlow");
            this.absorptionMarkersFlow.Controls.Add(this.priceAbsorptionPctFlow);
            this.absorptionMarkersFlow.Controls.Add(this.barAbsorptionPctFlow);
            this.absorptionMarkersFlow.Name = "absorptionMarkersFlow";
            // 
            // priceAbsorptionPctFlow
            // 
            resources.ApplyResources(this.priceAbsorptionPctFlow, "priceAbsorptionPctFlow");
            this.priceAbsorptionPctFlow.Controls.Add(this.priceAbsorptionPctLabel);
            this.priceAbsorptionPctFlow.Controls.Add(this.priceAbsorptionPct);
            this.priceAbsorptionPctFlow.Name = "priceAbsorptionPctFlow";
            // 
            // priceAbsorptionPctLabel
            // 
            resources.ApplyResources(this.priceAbsorptionPctLabel, "priceAbsorptionPctLabel");
            this.priceAbsorptionPctLabel.Name = "priceAbsorptionPctLabel";
            // 
            // priceAbsorptionPct
            // 
            resources.ApplyResources(this.priceAbsorptionPct, "priceAbsorptionPct");
            this.priceAbsorptionPct.DecimalPlaces = 1;
            this.priceAbsorptionPct.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.priceAbsorptionPct.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            65536});
            this.priceAbsorptionPct.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.priceAbsorptionPct.Name = "priceAbsorptionPct";
            this.priceAbsorptionPct.Value = new decimal(new int[] {
            999,
            0,
            0,
            65536});
            // 
            // barAbsorptionPctFlow
            // 
            resources.ApplyResources(this.barAbsorptionPctFlow, "barAbsorptionPctFlow");
            this.barAbsorptionPctFlow.Controls.Add(this.priceAbsorptionVolumeLabel);
            this.barAbsorptionPctFlow.Controls.Add(this.priceAbsorptionVolumePct);
            this.barAbsorptionPctFlow.Name = "barAbsorptionPctFlow";
            // 
            // priceAbsorptionVolumeLabel
            // 
            resources.ApplyResources(this.priceAbsorptionVolumeLabel, "priceAbsorptionVolumeLabel");
            this.priceAbsorptionVolumeLabel.Name = "priceAbsorptionVolumeLabel";
            // 
            // priceAbsorptionVolumePct
            // 
            resources.ApplyResources(this.priceAbsorptionVolumePct, "priceAbsorptionVolumePct");
            this.priceAbsorptionVolumePct.DecimalPlaces = 1;
            this.priceAbsorptionVolumePct.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.priceAbsorptionVolumePct.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.priceAbsorptionVolumePct.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.priceAbsorptionVolumePct.Name = "priceAbsorptionVolumePct";
            this.priceAbsorptionVolumePct.Value = new decimal(new int[] {
            10000,
            0,
            0,
            65536});
            // 
            // insideAuctionTabPage
            // 
            this.insideAuctionTabPage.Controls.Add(this.iaFlow);
            resources.ApplyResources(this.insideAuctionTabPage, "insideAuctionTabPage");
            this.insideAuctionTabPage.Name = "insideAuctionTabPage";
            this.insideAuctionTabPage.UseVisualStyleBackColor = true;
            // 
            // iaFlow
            // 
            resources.ApplyResources(this.iaFlow, "iaFlow");
            this.iaFlow.Controls.Add(this.iaHighDeltaGroup);
            this.iaFlow.Controls.Add(this.iaCumAbsorptionMarkersGroup);
            this.iaFlow.Name = "iaFlow";
            // 
            // iaHighDeltaGroup
            // 
            resources.ApplyResources(this.iaHighDeltaGroup, "iaHighDeltaGroup");
            this.iaHighDeltaGroup.Controls.Add(this.iaHighDeltaFlow);
            this.iaHighDeltaGroup.Name = "iaHighDeltaGroup";
            this.iaHighDeltaGroup.TabStop = false;
            // 
            // iaHighDeltaFlow
            // 
            resources.ApplyResources(this.iaHighDeltaFlow, "iaHighDeltaFlow");
            this.iaHighDeltaFlow.Controls.Add(this.iaHighDeltaLeftFlow);
            this.iaHighDeltaFlow.Controls.Add(this.iaHighDeltaRightFlow);
            this.iaHighDeltaFlow.Name = "iaHighDeltaFlow";
            // 
            // iaHighDeltaLeftFlow
            // 
            resources.ApplyResources(this.iaHighDeltaLeftFlow, "iaHighDeltaLeftFlow");
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaBaseLabel);
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaBaseAvPlusD);
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaBaseLiiApv);
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaBaseScalerFlow);
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaFixedFlow);
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaCurrentVolumeLabel);
            this.iaHighDeltaLeftFlow.Controls.Add(this.iaHighDeltaCurrentVolume);
            this.iaHighDeltaLeftFlow.Name = "iaHighDeltaLeftFlow";
            // 
            // iaHighDeltaBaseLabel
            // 
            resources.ApplyResources(this.iaHighDeltaBaseLabel, "iaHighDeltaBaseLabel");
            this.iaHighDeltaBaseLabel.Name = "iaHighDeltaBaseLabel";
            // 
            // iaHighDeltaBaseAvPlusD
            // 
            resources.ApplyResources(this.iaHighDeltaBaseAvPlusD, "iaHighDeltaBaseAvPlusD");
            this.iaHighDeltaBaseAvPlusD.Name = "iaHighDeltaBaseAvPlusD";
            this.iaHighDeltaBaseAvPlusD.TabStop = true;
            this.toolTip1.SetToolTip(this.iaHighDeltaBaseAvPlusD, resources.GetString("iaHighDeltaBaseAvPlusD.ToolTip"));
            this.iaHighDeltaBaseAvPlusD.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaBaseLiiApv
            // 
            resources.ApplyResources(this.iaHighDeltaBaseLiiApv, "iaHighDeltaBaseLiiApv");
            this.iaHighDeltaBaseLiiApv.Name = "iaHighDeltaBaseLiiApv";
            this.iaHighDeltaBaseLiiApv.TabStop = true;
            this.toolTip1.SetToolTip(this.iaHighDeltaBaseLiiApv, resources.GetString("iaHighDeltaBaseLiiApv.ToolTip"));
            this.iaHighDeltaBaseLiiApv.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaBaseScalerFlow
            // 
            resources.ApplyResources(this.iaHighDeltaBaseScalerFlow, "iaHighDeltaBaseScalerFlow");
            this.iaHighDeltaBaseScalerFlow.Controls.Add(this.iaTrapBaseScalerLabel);
            this.iaHighDeltaBaseScalerFlow.Controls.Add(this.iaTrapBaseVolumeScaler);
            this.iaHighDeltaBaseScalerFlow.Name = "iaHighDeltaBaseScalerFlow";
            // 
            // iaTrapBaseScalerLabel
            // 
            resources.ApplyResources(this.iaTrapBaseScalerLabel, "iaTrapBaseScalerLabel");
            this.iaTrapBaseScalerLabel.Name = "iaTrapBaseScalerLabel";
            // 
            // iaTrapBaseVolumeScaler
            // 
            resources.ApplyResources(this.iaTrapBaseVolumeScaler, "iaTrapBaseVolumeScaler");
            this.iaTrapBaseVolumeScaler.DecimalPlaces = 3;
            this.iaTrapBaseVolumeScaler.Increment = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            this.iaTrapBaseVolumeScaler.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.iaTrapBaseVolumeScaler.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.iaTrapBaseVolumeScaler.Name = "iaTrapBaseVolumeScaler";
            this.toolTip1.SetToolTip(this.iaTrapBaseVolumeScaler, resources.GetString("iaTrapBaseVolumeScaler.ToolTip"));
            this.iaTrapBaseVolumeScaler.Value = new decimal(new int[] {
            10000,
            0,
            0,
            131072});
            // 
            // iaHighDeltaFixedFlow
            // 
            resources.ApplyResources(this.iaHighDeltaFixedFlow, "iaHighDeltaFixedFlow");
            this.iaHighDeltaFixedFlow.Controls.Add(this.iaHighDeltaFixedRadioButton);
            this.iaHighDeltaFixedFlow.Controls.Add(this.iaHighDeltaFixedVolume);
            this.iaHighDeltaFixedFlow.Name = "iaHighDeltaFixedFlow";
            // 
            // iaHighDeltaFixedRadioButton
            // 
            resources.ApplyResources(this.iaHighDeltaFixedRadioButton, "iaHighDeltaFixedRadioButton");
            this.iaHighDeltaFixedRadioButton.Name = "iaHighDeltaFixedRadioButton";
            this.iaHighDeltaFixedRadioButton.TabStop = true;
            this.toolTip1.SetToolTip(this.iaHighDeltaFixedRadioButton, resources.GetString("iaHighDeltaFixedRadioButton.ToolTip"));
            this.iaHighDeltaFixedRadioButton.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaFixedVolume
            // 
            resources.ApplyResources(this.iaHighDeltaFixedVolume, "iaHighDeltaFixedVolume");
            this.iaHighDeltaFixedVolume.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.iaHighDeltaFixedVolume.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iaHighDeltaFixedVolume.Name = "iaHighDeltaFixedVolume";
            this.toolTip1.SetToolTip(this.iaHighDeltaFixedVolume, resources.GetString("iaHighDeltaFixedVolume.ToolTip"));
            this.iaHighDeltaFixedVolume.Value = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            // 
            // iaHighDeltaCurrentVolumeLabel
            // 
            resources.ApplyResources(this.iaHighDeltaCurrentVolumeLabel, "iaHighDeltaCurrentVolumeLabel");
            this.iaHighDeltaCurrentVolumeLabel.Name = "iaHighDeltaCurrentVolumeLabel";
            this.toolTip1.SetToolTip(this.iaHighDeltaCurrentVolumeLabel, resources.GetString("iaHighDeltaCurrentVolumeLabel.ToolTip"));
            // 
            // iaHighDeltaCurrentVolume
            // 
            resources.ApplyResources(this.iaHighDeltaCurrentVolume, "iaHighDeltaCurrentVolume");
            this.iaHighDeltaCurrentVolume.Name = "iaHighDeltaCurrentVolume";
            this.toolTip1.SetToolTip(this.iaHighDeltaCurrentVolume, resources.GetString("iaHighDeltaCurrentVolume.ToolTip"));
            // 
            // iaHighDeltaRightFlow
            // 
            resources.ApplyResources(this.iaHighDeltaRightFlow, "iaHighDeltaRightFlow");
            this.iaHighDeltaRightFlow.Controls.Add(this.iaHighDeltaDeltaLabel);
            this.iaHighDeltaRightFlow.Controls.Add(this.iaHighDeltaDeltaFlow);
            this.iaHighDeltaRightFlow.Controls.Add(this.iaHighDeltaIterations);
            this.iaHighDeltaRightFlow.Controls.Add(this.iaHighDeltaInsideVolumeScalerFlow);
            this.iaHighDeltaRightFlow.Name = "iaHighDeltaRightFlow";
            // 
            // iaHighDeltaDeltaLabel
            // 
            resources.ApplyResources(this.iaHighDeltaDeltaLabel, "iaHighDeltaDeltaLabel");
            this.iaHighDeltaDeltaLabel.Name = "iaHighDeltaDeltaLabel";
            // 
            // iaHighDeltaDeltaFlow
            // 
            resources.ApplyResources(this.iaHighDeltaDeltaFlow, "iaHighDeltaDeltaFlow");
            this.iaHighDeltaDeltaFlow.Controls.Add(this.iaHighDeltaConfiguredDelta);
            this.iaHighDeltaDeltaFlow.Controls.Add(this.iaHighDeltaAcceptedDelta);
            this.iaHighDeltaDeltaFlow.Controls.Add(this.iaHighDeltaStrictDelta);
            this.iaHighDeltaDeltaFlow.Name = "iaHighDeltaDeltaFlow";
            // 
            // iaHighDeltaConfiguredDelta
            // 
            resources.ApplyResources(this.iaHighDeltaConfiguredDelta, "iaHighDeltaConfiguredDelta");
            this.iaHighDeltaConfiguredDelta.Name = "iaHighDeltaConfiguredDelta";
            this.iaHighDeltaConfiguredDelta.TabStop = true;
            this.iaHighDeltaConfiguredDelta.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaAcceptedDelta
            // 
            resources.ApplyResources(this.iaHighDeltaAcceptedDelta, "iaHighDeltaAcceptedDelta");
            this.iaHighDeltaAcceptedDelta.Name = "iaHighDeltaAcceptedDelta";
            this.iaHighDeltaAcceptedDelta.TabStop = true;
            this.iaHighDeltaAcceptedDelta.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaStrictDelta
            // 
            resources.ApplyResources(this.iaHighDeltaStrictDelta, "iaHighDeltaStrictDelta");
            this.iaHighDeltaStrictDelta.Name = "iaHighDeltaStrictDelta";
            this.iaHighDeltaStrictDelta.TabStop = true;
            this.iaHighDeltaStrictDelta.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaIterations
            // 
            resources.ApplyResources(this.iaHighDeltaIterations, "iaHighDeltaIterations");
            this.iaHighDeltaIterations.Name = "iaHighDeltaIterations";
            this.toolTip1.SetToolTip(this.iaHighDeltaIterations, resources.GetString("iaHighDeltaIterations.ToolTip"));
            this.iaHighDeltaIterations.UseVisualStyleBackColor = true;
            // 
            // iaHighDeltaInsideVolumeScalerFlow
            // 
            resources.ApplyResources(this.iaHighDeltaInsideVolumeScalerFlow, "iaHighDeltaInsideVolumeScalerFlow");
            this.iaHighDeltaInsideVolumeScalerFlow.Controls.Add(this.iaHighDeltaInsideVolumeScalerLabel);
            this.iaHighDeltaInsideVolumeScalerFlow.Controls.Add(this.iaHighDeltaInsideVolumeScalerNumericUpDown);
            this.iaHighDeltaInsideVolumeScalerFlow.Name = "iaHighDeltaInsideVolumeScalerFlow";
            // 
            // iaHighDeltaInsideVolumeScalerLabel
            // 
            resources.ApplyResources(this.iaHighDeltaInsideVolumeScalerLabel, "iaHighDeltaInsideVolumeScalerLabel");
            this.iaHighDeltaInsideVolumeScalerLabel.Name = "iaHighDeltaInsideVolumeScalerLabel";
            // 
            // iaHighDeltaInsideVolumeScalerNumericUpDown
            // 
            resources.ApplyResources(this.iaHighDeltaInsideVolumeScalerNumericUpDown, "iaHighDeltaInsideVolumeScalerNumericUpDown");
            this.iaHighDeltaInsideVolumeScalerNumericUpDown.DecimalPlaces = 1;
            this.iaHighDeltaInsideVolumeScalerNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.iaHighDeltaInsideVolumeScalerNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iaHighDeltaInsideVolumeScalerNumericUpDown.Name = "iaHighDeltaInsideVolumeScalerNumericUpDown";
            this.toolTip1.SetToolTip(this.iaHighDeltaInsideVolumeScalerNumericUpDown, resources.GetString("iaHighDeltaInsideVolumeScalerNumericUpDown.ToolTip"));
            this.iaHighDeltaInsideVolumeScalerNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // iaCumAbsorptionMarkersGroup
            // 
            resources.ApplyResources(this.iaCumAbsorptionMarkersGroup, "iaCumAbsorptionMarkersGroup");
            this.iaCumAbsorptionMarkersGroup.Controls.Add(this.iaCumAbsorptionMarkersFlow);
            this.iaCumAbsorptionMarkersGroup.Name = "iaCumAbsorptionMarkersGroup";
            this.iaCumAbsorptionMarkersGroup.TabStop = false;
            // 
            // iaCumAbsorptionMarkersFlow
            // 
            resources.ApplyResources(this.iaCumAbsorptionMarkersFlow, "iaCumAbsorptionMarkersFlow");
            this.iaCumAbsorptionMarkersFlow.Controls.Add(this.iaCumAbsorptionMarkersLabel);
            this.iaCumAbsorptionMarkersFlow.Controls.Add(this.iaCumAbsorptionMarkersPct);
            this.iaCumAbsorptionMarkersFlow.Name = "iaCumAbsorptionMarkersFlow";
            // 
            // iaCumAbsorptionMarkersLabel
            // 
            resources.ApplyResources(this.iaCumAbsorptionMarkersLabel, "iaCumAbsorptionMarkersLabel");
            this.iaCumAbsorptionMarkersLabel.Name = "iaCumAbsorptionMarkersLabel";
            // 
            // iaCumAbsorptionMarkersPct
            // 
            resources.ApplyResources(this.iaCumAbsorptionMarkersPct, "iaCumAbsorptionMarkersPct");
            this.iaCumAbsorptionMarkersPct.DecimalPlaces = 1;
            this.iaCumAbsorptionMarkersPct.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.iaCumAbsorptionMarkersPct.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            65536});
            this.iaCumAbsorptionMarkersPct.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.iaCumAbsorptionMarkersPct.Name = "iaCumAbsorptionMarkersPct";
            this.iaCumAbsorptionMarkersPct.Value = new decimal(new int[] {
            999,
            0,
            0,
            65536});
            // 
            // liiTabPage
            // 
            this.liiTabPage.Controls.Add(this.liiFlow);
            resources.ApplyResources(this.liiTabPage, "liiTabPage");
            this.liiTabPage.Name = "liiTabPage";
            this.liiTabPage.UseVisualStyleBackColor = true;
            // 
            // liiFlow
            // 
            resources.ApplyResources(this.liiFlow, "liiFlow");
            this.liiFlow.Controls.Add(this.liiHighVolumeGroup);
            this.liiFlow.Controls.Add(this.liiHighDeltaFlow);
            this.liiFlow.Controls.Add(this.liiImbalanceFlow);
            this.liiFlow.Name = "liiFlow";
            // 
            // liiHighVolumeGroup
            // 
            resources.ApplyResources(this.liiHighVolumeGroup, "liiHighVolumeGroup");
            this.liiHighVolumeGroup.Controls.Add(this.liiHighVolumeFlow);
            this.liiHighVolumeGroup.Name = "liiHighVolumeGroup";
            this.liiHighVolumeGroup.TabStop = false;
            // 
            // liiHighVolumeFlow
            // 
            resources.ApplyResources(this.liiHighVolumeFlow, "liiHighVolumeFlow");
            this.liiHighVolumeFlow.Controls.Add(this.liiHighVolumeChangeLabel);
            this.liiHighVolumeFlow.Controls.Add(this.liiHighVolumeChangeTable);
            this.liiHighVolumeFlow.Name = "liiHighVolumeFlow";
            // 
            // liiHighVolumeChangeLabel
            // 
            resources.ApplyResources(this.liiHighVolumeChangeLabel, "liiHighVolumeChangeLabel");
            this.liiHighVolumeChangeLabel.Name = "liiHighVolumeChangeLabel";
            // 
            // liiHighVolumeChangeTable
            // 
            resources.ApplyResources(this.liiHighVolumeChangeTable, "liiHighVolumeChangeTable");
            this.liiHighVolumeChangeTable.Controls.Add(this.liiHighVolumeChangeUsesFixed, 0, 1);
            this.liiHighVolumeChangeTable.Controls.Add(this.liiHighVolumePercent, 1, 0);
            this.liiHighVolumeChangeTable.Controls.Add(this.liiHighVolumeChangeUsesPercent, 0, 0);
            this.liiHighVolumeChangeTable.Controls.Add(this.liiHighVolumeFixedValue, 1, 1);
            this.liiHighVolumeChangeTable.Controls.Add(this.liiHighVolumeCurrentLabel, 2, 0);
            this.liiHighVolumeChangeTable.Controls.Add(this.liiHighVolumeCurrent, 2, 1);
            this.liiHighVolumeChangeTable.Name = "liiHighVolumeChangeTable";
            // 
            // liiHighVolumeChangeUsesFixed
            // 
            resources.ApplyResources(this.liiHighVolumeChangeUsesFixed, "liiHighVolumeChangeUsesFixed");
            this.liiHighVolumeChangeUsesFixed.Name = "liiHighVolumeChangeUsesFixed";
            this.liiHighVolumeChangeUsesFixed.TabStop = true;
            this.toolTip1.SetToolTip(this.liiHighVolumeChangeUsesFixed, resources.GetString("liiHighVolumeChangeUsesFixed.ToolTip"));
            this.liiHighVolumeChangeUsesFixed.UseVisualStyleBackColor = true;
            // 
            // liiHighVolumePercent
            // 
            resources.ApplyResources(this.liiHighVolumePercent, "liiHighVolumePercent");
            this.liiHighVolumePercent.DecimalPlaces = 2;
            this.liiHighVolumePercent.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.liiHighVolumePercent.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            131072});
            this.liiHighVolumePercent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.liiHighVolumePercent.Name = "liiHighVolumePercent";
            this.liiHighVolumePercent.Value = new decimal(new int[] {
            9999,
            0,
            0,
            131072});
            // 
            // liiHighVolumeChangeUsesPercent
            // 
            resources.ApplyResources(this.liiHighVolumeChangeUsesPercent, "liiHighVolumeChangeUsesPercent");
            this.liiHighVolumeChangeUsesPercent.Name = "liiHighVolumeChangeUsesPercent";
            this.liiHighVolumeChangeUsesPercent.TabStop = true;
            this.toolTip1.SetToolTip(this.liiHighVolumeChangeUsesPercent, resources.GetString("liiHighVolumeChangeUsesPercent.ToolTip"));
            this.liiHighVolumeChangeUsesPercent.UseVisualStyleBackColor = true;
            // 
            // liiHighVolumeFixedValue
            // 
            resources.ApplyResources(this.liiHighVolumeFixedValue, "liiHighVolumeFixedValue");
            this.liiHighVolumeFixedValue.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.liiHighVolumeFixedValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.liiHighVolumeFixedValue.Name = "liiHighVolumeFixedValue";
            this.liiHighVolumeFixedValue.Value = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            // 
            // liiHighVolumeCurrentLabel
            // 
            resources.ApplyResources(this.liiHighVolumeCurrentLabel, "liiHighVolumeCurrentLabel");
            this.liiHighVolumeCurrentLabel.Name = "liiHighVolumeCurrentLabel";
            this.toolTip1.SetToolTip(this.liiHighVolumeCurrentLabel, resources.GetString("liiHighVolumeCurrentLabel.ToolTip"));
            // 
            // liiHighVolumeCurrent
            // 
            resources.ApplyResources(this.liiHighVolumeCurrent, "liiHighVolumeCurrent");
            this.liiHighVolumeCurrent.Name = "liiHighVolumeCurrent";
            this.toolTip1.SetToolTip(this.liiHighVolumeCurrent, resources.GetString("liiHighVolumeCurrent.ToolTip"));
            // 
            // liiHighDeltaFlow
            // 
            resources.ApplyResources(this.liiHighDeltaFlow, "liiHighDeltaFlow");
            this.liiHighDeltaFlow.Controls.Add(this.liiHighDeltaLabel);
            this.liiHighDeltaFlow.Controls.Add(this.liiHighDeltaValue);
            this.liiHighDeltaFlow.Name = "liiHighDeltaFlow";
            // 
            // liiHighDeltaLabel
            // 
            resources.ApplyResources(this.liiHighDeltaLabel, "liiHighDeltaLabel");
            this.liiHighDeltaLabel.Name = "liiHighDeltaLabel";
            // 
            // liiHighDeltaValue
            // 
            resources.ApplyResources(this.liiHighDeltaValue, "liiHighDeltaValue");
            this.liiHighDeltaValue.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.liiHighDeltaValue.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.liiHighDeltaValue.Name = "liiHighDeltaValue";
            this.toolTip1.SetToolTip(this.liiHighDeltaValue, resources.GetString("liiHighDeltaValue.ToolTip"));
            this.liiHighDeltaValue.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // liiImbalanceFlow
            // 
            resources.ApplyResources(this.liiImbalanceFlow, "liiImbalanceFlow");
            this.liiImbalanceFlow.Controls.Add(this.liiImbalanceLabel);
            this.liiImbalanceFlow.Controls.Add(this.liiImbalanceRatio);
            this.liiImbalanceFlow.Name = "liiImbalanceFlow";
            // 
            // liiImbalanceLabel
            // 
            resources.ApplyResources(this.liiImbalanceLabel, "liiImbalanceLabel");
            this.liiImbalanceLabel.Name = "liiImbalanceLabel";
            // 
            // liiImbalanceRatio
            // 
            resources.ApplyResources(this.liiImbalanceRatio, "liiImbalanceRatio");
            this.liiImbalanceRatio.DecimalPlaces = 3;
            this.liiImbalanceRatio.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.liiImbalanceRatio.Minimum = new decimal(new int[] {
            1001,
            0,
            0,
            196608});
            this.liiImbalanceRatio.Name = "liiImbalanceRatio";
            this.toolTip1.SetToolTip(this.liiImbalanceRatio, resources.GetString("liiImbalanceRatio.ToolTip"));
            this.liiImbalanceRatio.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // deltasTabPage
            // 
            this.deltasTabPage.Controls.Add(this.deltasFlow);
            resources.ApplyResources(this.deltasTabPage, "deltasTabPage");
            this.deltasTabPage.Name = "deltasTabPage";
            this.deltasTabPage.UseVisualStyleBackColor = true;
            // 
            // deltasFlow
            // 
            resources.ApplyResources(this.deltasFlow, "deltasFlow");
            this.deltasFlow.Controls.Add(this.deltaStrengthGroup);
            this.deltasFlow.Name = "deltasFlow";
            // 
            // deltaStrengthGroup
            // 
            resources.ApplyResources(this.deltaStrengthGroup, "deltaStrengthGroup");
            this.deltaStrengthGroup.Controls.Add(this.deltaStrengthGroupFlow);
            this.deltaStrengthGroup.Name = "deltaStrengthGroup";
            this.deltaStrengthGroup.TabStop = false;
            // 
            // deltaStrengthGroupFlow
            // 
            resources.ApplyResources(this.deltaStrengthGroupFlow, "deltaStrengthGroupFlow");
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasUseTad);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasStrengthLabel);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltaStrengthScaleTable);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasShowColoring);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasShowDim);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasShowHighPositive);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasUseBoldFont);
            this.deltaStrengthGroupFlow.Controls.Add(this.deltasUseLargerFont);
            this.deltaStrengthGroupFlow.Name = "deltaStrengthGroupFlow";
            // 
            // deltasUseTad
            // 
            resources.ApplyResources(this.deltasUseTad, "deltasUseTad");
            this.deltasUseTad.Name = "deltasUseTad";
            this.toolTip1.SetToolTip(this.deltasUseTad, resources.GetString("deltasUseTad.ToolTip"));
            this.deltasUseTad.UseVisualStyleBackColor = true;
            // 
            // deltasStrengthLabel
            // 
            resources.ApplyResources(this.deltasStrengthLabel, "deltasStrengthLabel");
            this.deltasStrengthLabel.Name = "deltasStrengthLabel";
            // 
            // deltaStrengthScaleTable
            // 
            resources.ApplyResources(this.deltaStrengthScaleTable, "deltaStrengthScaleTable");
            this.deltaStrengthScaleTable.Controls.Add(this.deltasCustom618Label, 1, 0);
            this.deltaStrengthScaleTable.Controls.Add(this.deltasPresetStrengthsFlow, 0, 0);
            this.deltaStrengthScaleTable.Controls.Add(this.deltasCustomFlow, 0, 1);
            this.deltaStrengthScaleTable.Controls.Add(this.deltasCustom618, 1, 1);
            this.deltaStrengthGroupFlow.SetFlowBreak(this.deltaStrengthScaleTable, true);
            this.deltaStrengthScaleTable.Name = "deltaStrengthScaleTable";
            // 
            // deltasCustom618Label
            // 
            resources.ApplyResources(this.deltasCustom618Label, "deltasCustom618Label");
            this.deltasCustom618Label.Name = "deltasCustom618Label";
            this.toolTip1.SetToolTip(this.deltasCustom618Label, resources.GetString("deltasCustom618Label.ToolTip"));
            // 
            // deltasPresetStrengthsFlow
            // 
            resources.ApplyResources(this.deltasPresetStrengthsFlow, "deltasPresetStrengthsFlow");
            this.deltasPresetStrengthsFlow.Controls.Add(this.deltas16x);
            this.deltasPresetStrengthsFlow.Controls.Add(this.deltas24x);
            this.deltasPresetStrengthsFlow.Controls.Add(this.deltas32x);
            this.deltasPresetStrengthsFlow.Name = "deltasPresetStrengthsFlow";
            // 
            // deltas16x
            // 
            resources.ApplyResources(this.deltas16x, "deltas16x");
            this.deltas16x.Name = "deltas16x";
            this.deltas16x.TabStop = true;
            this.toolTip1.SetToolTip(this.deltas16x, resources.GetString("deltas16x.ToolTip"));
            this.deltas16x.UseVisualStyleBackColor = true;
            // 
            // deltas24x
            // 
            resources.ApplyResources(this.deltas24x, "deltas24x");
            this.deltas24x.Name = "deltas24x";
            this.deltas24x.TabStop = true;
            this.toolTip1.SetToolTip(this.deltas24x, resources.GetString("deltas24x.ToolTip"));
            this.deltas24x.UseVisualStyleBackColor = true;
            // 
            // deltas32x
            // 
            resources.ApplyResources(this.deltas32x, "deltas32x");
            this.deltas32x.Name = "deltas32x";
            this.deltas32x.TabStop = true;
            this.toolTip1.SetToolTip(this.deltas32x, resources.GetString("deltas32x.ToolTip"));
            this.deltas32x.UseVisualStyleBackColor = true;
            // 
            // deltasCustomFlow
            // 
            resources.ApplyResources(this.deltasCustomFlow, "deltasCustomFlow");
            this.deltasCustomFlow.Controls.Add(this.deltasCustom);
            this.deltasCustomFlow.Controls.Add(this.deltasCustomScale);
            this.deltasCustomFlow.Name = "deltasCustomFlow";
            // 
            // deltasCustom
            // 
            resources.ApplyResources(this.deltasCustom, "deltasCustom");
            this.deltasCustom.Name = "deltasCustom";
            this.deltasCustom.TabStop = true;
            this.toolTip1.SetToolTip(this.deltasCustom, resources.GetString("deltasCustom.ToolTip"));
            this.deltasCustom.UseVisualStyleBackColor = true;
            // 
            // deltasCustomScale
            // 
            resources.ApplyResources(this.deltasCustomScale, "deltasCustomScale");
            this.deltasCustomScale.DecimalPlaces = 2;
            this.deltasCustomScale.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.deltasCustomScale.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.deltasCustomScale.Minimum = new decimal(new int[] {
            11,
            0,
            0,
            65536});
            this.deltasCustomScale.Name = "deltasCustomScale";
            this.deltasCustomScale.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // deltasCustom618
            // 
            resources.ApplyResources(this.deltasCustom618, "deltasCustom618");
            this.deltasCustom618.Name = "deltasCustom618";
            this.toolTip1.SetToolTip(this.deltasCustom618, resources.GetString("deltasCustom618.ToolTip"));
            // 
            // deltasShowColoring
            // 
            resources.ApplyResources(this.deltasShowColoring, "deltasShowColoring");
            this.deltasShowColoring.Name = "deltasShowColoring";
            this.deltasShowColoring.UseVisualStyleBackColor = true;
            // 
            // deltasShowDim
            // 
            resources.ApplyResources(this.deltasShowDim, "deltasShowDim");
            this.deltasShowDim.Name = "deltasShowDim";
            this.deltasShowDim.UseVisualStyleBackColor = true;
            // 
            // deltasShowHighPositive
            // 
            resources.ApplyResources(this.deltasShowHighPositive, "deltasShowHighPositive");
            this.deltasShowHighPositive.Name = "deltasShowHighPositive";
            this.deltasShowHighPositive.UseVisualStyleBackColor = true;
            // 
            // deltasUseBoldFont
            // 
            resources.ApplyResources(this.deltasUseBoldFont, "deltasUseBoldFont");
            this.deltasUseBoldFont.Name = "deltasUseBoldFont";
            this.deltasUseBoldFont.UseVisualStyleBackColor = true;
            // 
            // deltasUseLargerFont
            // 
            resources.ApplyResources(this.deltasUseLargerFont, "deltasUseLargerFont");
            this.deltasUseLargerFont.Name = "deltasUseLargerFont";
            this.deltasUseLargerFont.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // acceptButton
            // 
            resources.ApplyResources(this.acceptButton, "acceptButton");
            this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.acceptButton.Name = "acceptButton";
            this.toolTip1.SetToolTip(this.acceptButton, resources.GetString("acceptButton.ToolTip"));
            this.acceptButton.UseVisualStyleBackColor = true;
            // 
            // revertTabButton
            // 
            resources.ApplyResources(this.revertTabButton, "revertTabButton");
            this.revertTabButton.Name = "revertTabButton";
            this.toolTip1.SetToolTip(this.revertTabButton, resources.GetString("revertTabButton.ToolTip"));
            this.revertTabButton.UseVisualStyleBackColor = true;
            // 
            // revertAllButton
            // 
            resources.ApplyResources(this.revertAllButton, "revertAllButton");
            this.revertAllButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.revertAllButton.Name = "revertAllButton";
            this.toolTip1.SetToolTip(this.revertAllButton, resources.GetString("revertAllButton.ToolTip"));
            this.revertAllButton.UseVisualStyleBackColor = true;
            // 
            // bottomDockTable
            // 
            resources.ApplyResources(this.bottomDockTable, "bottomDockTable");
            this.bottomDockTable.Controls.Add(this.revertTabButton, 0, 1);
            this.bottomDockTable.Controls.Add(this.rightButtonFlow, 1, 1);
            this.bottomDockTable.Name = "bottomDockTable";
            // 
            // rightButtonFlow
            // 
            resources.ApplyResources(this.rightButtonFlow, "rightButtonFlow");
            this.rightButtonFlow.Controls.Add(this.revertAllButton);
            this.rightButtonFlow.Controls.Add(this.acceptButton);
            this.rightButtonFlow.Name = "rightButtonFlow";
            // 
            // tabControlPanel
            // 
            resources.ApplyResources(this.tabControlPanel, "tabControlPanel");
            this.tabControlPanel.Controls.Add(this.tabControl);
            this.tabControlPanel.Name = "tabControlPanel";
            // 
            // mvpFlow
            // 
            resources.ApplyResources(this.mvpFlow, "mvpFlow");
            this.mvpFlow.Controls.Add(this.barsMvpPercentFlow);
            this.mvpFlow.Controls.Add(this.label1);
            this.mvpFlow.Name = "mvpFlow";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // AdStrategySettingsForm
            // 
            this.AcceptButton = this.acceptButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.acceptButton;
            this.Controls.Add(this.tabControlPanel);
            this.Controls.Add(this.bottomDockTable);
            this.Controls.Add(this.panel1);
            this.Name = "AdStrategySettingsForm";
            this.tabControl.ResumeLayout(false);
            this.barsTabPage.ResumeLayout(false);
            this.barsTabPage.PerformLayout();
            this.barsTable.ResumeLayout(false);
            this.barsTable.PerformLayout();
            this.barsTableLeftFlow.ResumeLayout(false);
            this.barsTableLeftFlow.PerformLayout();
            this.barTadGroup.ResumeLayout(false);
            this.barTadGroup.PerformLayout();
            this.barTadFlow.ResumeLayout(false);
            this.barTadFlow.PerformLayout();
            this.barTadImbalanceThresholdFlow.ResumeLayout(false);
            this.barTadImbalanceThresholdFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barTadImbalanceThreshold)).EndInit();
            this.barTadVolumeThresholdFlow.ResumeLayout(false);
            this.barTadVolumeThresholdFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barTadVolumeThreshold)).EndInit();
            this.mvpGroup.ResumeLayout(false);
            this.mvpGroup.PerformLayout();
            this.barsMvpPercentFlow.ResumeLayout(false);
            this.barsMvpPercentFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barsMvpPercent)).EndInit();
            this.barsTableRightFlow.ResumeLayout(false);
            this.barsTableRightFlow.PerformLayout();
            this.absorptionMarkersGroup.ResumeLayout(false);
            this.absorptionMarkersGroup.PerformLayout();
            this.absorptionMarkersFlow.ResumeLayout(false);
            this.absorptionMarkersFlow.PerformLayout();
            this.priceAbsorptionPctFlow.ResumeLayout(false);
            this.priceAbsorptionPctFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceAbsorptionPct)).EndInit();
            this.barAbsorptionPctFlow.ResumeLayout(false);
            this.barAbsorptionPctFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceAbsorptionVolumePct)).EndInit();
            this.insideAuctionTabPage.ResumeLayout(false);
            this.insideAuctionTabPage.PerformLayout();
            this.iaFlow.ResumeLayout(false);
            this.iaFlow.PerformLayout();
            this.iaHighDeltaGroup.ResumeLayout(false);
            this.iaHighDeltaGroup.PerformLayout();
            this.iaHighDeltaFlow.ResumeLayout(false);
            this.iaHighDeltaFlow.PerformLayout();
            this.iaHighDeltaLeftFlow.ResumeLayout(false);
            this.iaHighDeltaLeftFlow.PerformLayout();
            this.iaHighDeltaBaseScalerFlow.ResumeLayout(false);
            this.iaHighDeltaBaseScalerFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaTrapBaseVolumeScaler)).EndInit();
            this.iaHighDeltaFixedFlow.ResumeLayout(false);
            this.iaHighDeltaFixedFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaHighDeltaFixedVolume)).EndInit();
            this.iaHighDeltaRightFlow.ResumeLayout(false);
            this.iaHighDeltaRightFlow.PerformLayout();
            this.iaHighDeltaDeltaFlow.ResumeLayout(false);
            this.iaHighDeltaDeltaFlow.PerformLayout();
            this.iaHighDeltaInsideVolumeScalerFlow.ResumeLayout(false);
            this.iaHighDeltaInsideVolumeScalerFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaHighDeltaInsideVolumeScalerNumericUpDown)).EndInit();
            this.iaCumAbsorptionMarkersGroup.ResumeLayout(false);
            this.iaCumAbsorptionMarkersGroup.PerformLayout();
            this.iaCumAbsorptionMarkersFlow.ResumeLayout(false);
            this.iaCumAbsorptionMarkersFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iaCumAbsorptionMarkersPct)).EndInit();
            this.liiTabPage.ResumeLayout(false);
            this.liiTabPage.PerformLayout();
            this.liiFlow.ResumeLayout(false);
            this.liiFlow.PerformLayout();
            this.liiHighVolumeGroup.ResumeLayout(false);
            this.liiHighVolumeGroup.PerformLayout();
            this.liiHighVolumeFlow.ResumeLayout(false);
            this.liiHighVolumeFlow.PerformLayout();
            this.liiHighVolumeChangeTable.ResumeLayout(false);
            this.liiHighVolumeChangeTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiHighVolumePercent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.liiHighVolumeFixedValue)).EndInit();
            this.liiHighDeltaFlow.ResumeLayout(false);
            this.liiHighDeltaFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiHighDeltaValue)).EndInit();
            this.liiImbalanceFlow.ResumeLayout(false);
            this.liiImbalanceFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.liiImbalanceRatio)).EndInit();
            this.deltasTabPage.ResumeLayout(false);
            this.deltasTabPage.PerformLayout();
            this.deltasFlow.ResumeLayout(false);
            this.deltasFlow.PerformLayout();
            this.deltaStrengthGroup.ResumeLayout(false);
            this.deltaStrengthGroup.PerformLayout();
            this.deltaStrengthGroupFlow.ResumeLayout(false);
            this.deltaStrengthGroupFlow.PerformLayout();
            this.deltaStrengthScaleTable.ResumeLayout(false);
            this.deltaStrengthScaleTable.PerformLayout();
            this.deltasPresetStrengthsFlow.ResumeLayout(false);
            this.deltasPresetStrengthsFlow.PerformLayout();
            this.deltasCustomFlow.ResumeLayout(false);
            this.deltasCustomFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deltasCustomScale)).EndInit();
            this.bottomDockTable.ResumeLayout(false);
            this.bottomDockTable.PerformLayout();
            this.rightButtonFlow.ResumeLayout(false);
            this.rightButtonFlow.PerformLayout();
            this.tabControlPanel.ResumeLayout(false);
            this.mvpFlow.ResumeLayout(false);
            this.mvpFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Container that owns toolTip1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its four pages are the ones SelectTab and revertTabButton_Click compare against.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage insideAuctionTabPage;
        private System.Windows.Forms.TabPage liiTabPage;
        private System.Windows.Forms.TabPage deltasTabPage;
        /// <summary>
        /// As with the other three pages, its Tag is the dirty flag set by propertyChangedOnTab and
        /// cleared by its initialize method.
        /// </summary>
        private System.Windows.Forms.TabPage barsTabPage;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Closes the form; the settings are already applied.
        /// </summary>
        private System.Windows.Forms.Button acceptButton;
        /// <summary>
        /// Enabled only while the selected page is dirty.
        /// </summary>
        private System.Windows.Forms.Button revertTabButton;
        private System.Windows.Forms.NumericUpDown liiHighVolumePercent;
        private System.Windows.Forms.CheckBox deltasShowHighPositive;
        /// <summary>
        /// Its range comes from the DeltaScale range limit when one exists.
        /// </summary>
        private System.Windows.Forms.NumericUpDown deltasCustomScale;
        private System.Windows.Forms.RadioButton deltasCustom;
        private System.Windows.Forms.RadioButton deltas16x;
        /// <summary>
        /// Its Tag stashes DeltaScale for the whole preset group.
        /// </summary>
        private System.Windows.Forms.RadioButton deltas32x;
        private System.Windows.Forms.RadioButton deltas24x;
        private System.Windows.Forms.Label deltasStrengthLabel;
        private System.Windows.Forms.CheckBox deltasShowColoring;
        private System.Windows.Forms.Label barsMvpPercentLabel;
        private System.Windows.Forms.NumericUpDown barsMvpPercent;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel bottomDockTable;
        private System.Windows.Forms.FlowLayoutPanel rightButtonFlow;
        /// <summary>
        /// Restores every tab and closes; while enabled it is the form's CancelButton.
        /// </summary>
        private System.Windows.Forms.Button revertAllButton;
        private System.Windows.Forms.FlowLayoutPanel liiFlow;
        private System.Windows.Forms.FlowLayoutPanel deltasFlow;
        private System.Windows.Forms.FlowLayoutPanel deltasPresetStrengthsFlow;
        private System.Windows.Forms.FlowLayoutPanel deltasCustomFlow;
        private System.Windows.Forms.TableLayoutPanel barsTable;
        private System.Windows.Forms.FlowLayoutPanel barsTableLeftFlow;
        private System.Windows.Forms.FlowLayoutPanel barsTableRightFlow;
        private System.Windows.Forms.FlowLayoutPanel barsMvpPercentFlow;
        private System.Windows.Forms.Panel tabControlPanel;
        private System.Windows.Forms.Label liiHighVolumeChangeLabel;
        private System.Windows.Forms.TableLayoutPanel liiHighVolumeChangeTable;
        private System.Windows.Forms.RadioButton liiHighVolumeChangeUsesFixed;
        /// <summary>
        /// Its Tag stashes LiiHighVolumeChangeMethod.
        /// </summary>
        private System.Windows.Forms.RadioButton liiHighVolumeChangeUsesPercent;
        private System.Windows.Forms.NumericUpDown liiHighVolumeFixedValue;
        private System.Windows.Forms.Label liiHighVolumeCurrentLabel;
        /// <summary>
        /// Readout of the ladder's current high-volume level; clicking it refreshes the value.
        /// </summary>
        private System.Windows.Forms.Label liiHighVolumeCurrent;
        private System.Windows.Forms.FlowLayoutPanel liiHighDeltaFlow;
        private System.Windows.Forms.Label liiHighDeltaLabel;
        private System.Windows.Forms.NumericUpDown liiHighDeltaValue;
        private System.Windows.Forms.FlowLayoutPanel liiImbalanceFlow;
        private System.Windows.Forms.Label liiImbalanceLabel;
        private System.Windows.Forms.NumericUpDown liiImbalanceRatio;
        private System.Windows.Forms.GroupBox iaHighDeltaGroup;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaLeftFlow;
        private System.Windows.Forms.Label iaHighDeltaBaseLabel;
        /// <summary>
        /// Its Tag stashes the volume-base mode for all three base radio buttons.
        /// </summary>
        private System.Windows.Forms.RadioButton iaHighDeltaBaseAvPlusD;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaBaseScalerFlow;
        private System.Windows.Forms.Label iaTrapBaseScalerLabel;
        private System.Windows.Forms.NumericUpDown iaTrapBaseVolumeScaler;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaFixedFlow;
        /// <summary>
        /// Sits in its own layout panel apart from the other two base buttons.
        /// </summary>
        private System.Windows.Forms.RadioButton iaHighDeltaFixedRadioButton;
        private System.Windows.Forms.NumericUpDown iaHighDeltaFixedVolume;
        private System.Windows.Forms.Label iaHighDeltaCurrentVolumeLabel;
        /// <summary>
        /// Readout label rather than an input; clicking it recomputes the trap volume.
        /// </summary>
        private System.Windows.Forms.Label iaHighDeltaCurrentVolume;
        private System.Windows.Forms.RadioButton iaHighDeltaBaseLiiApv;
        private System.Windows.Forms.GroupBox deltaStrengthGroup;
        private System.Windows.Forms.FlowLayoutPanel deltaStrengthGroupFlow;
        /// <summary>
        /// Its Tag stashes DeltaScaleShowPolicy, which it shares with deltasShowHighPositive.
        /// </summary>
        private System.Windows.Forms.CheckBox deltasShowDim;
        /// <summary>
        /// Its Tag stashes DeltaMaxScaleFont, which it shares with deltasUseLargerFont.
        /// </summary>
        private System.Windows.Forms.CheckBox deltasUseBoldFont;
        private System.Windows.Forms.CheckBox deltasUseLargerFont;
        /// <summary>
        /// Readout of the 0.618-scaled delta strength.
        /// </summary>
        private System.Windows.Forms.Label deltasCustom618;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaFlow;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaRightFlow;
        /// <summary>
        /// Checked maps to two sample iterations.
        /// </summary>
        private System.Windows.Forms.CheckBox iaHighDeltaIterations;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaDeltaFlow;
        private System.Windows.Forms.Label iaHighDeltaDeltaLabel;
        /// <summary>
        /// Its Tag stashes IaHighDeltaDelta for all three delta buttons.
        /// </summary>
        private System.Windows.Forms.RadioButton iaHighDeltaConfiguredDelta;
        private System.Windows.Forms.RadioButton iaHighDeltaAcceptedDelta;
        private System.Windows.Forms.RadioButton iaHighDeltaStrictDelta;
        private System.Windows.Forms.FlowLayoutPanel iaHighDeltaInsideVolumeScalerFlow;
        private System.Windows.Forms.Label iaHighDeltaInsideVolumeScalerLabel;
        private System.Windows.Forms.NumericUpDown iaHighDeltaInsideVolumeScalerNumericUpDown;
        private System.Windows.Forms.GroupBox absorptionMarkersGroup;
        private System.Windows.Forms.GroupBox liiHighVolumeGroup;
        private System.Windows.Forms.FlowLayoutPanel liiHighVolumeFlow;
        private System.Windows.Forms.GroupBox mvpGroup;
        private System.Windows.Forms.TableLayoutPanel deltaStrengthScaleTable;
        private System.Windows.Forms.CheckBox deltasUseTad;
        private System.Windows.Forms.GroupBox barTadGroup;
        private System.Windows.Forms.FlowLayoutPanel barTadFlow;
        private System.Windows.Forms.FlowLayoutPanel barTadImbalanceThresholdFlow;
        private System.Windows.Forms.Label barTadImbalanceThresholdLabel;
        /// <summary>
        /// Shows twice the converted buy/sell multiple.
        /// </summary>
        private System.Windows.Forms.NumericUpDown barTadImbalanceThreshold;
        private System.Windows.Forms.FlowLayoutPanel barTadVolumeThresholdFlow;
        private System.Windows.Forms.Label barTadVolumeThresholdLabel;
        private System.Windows.Forms.NumericUpDown barTadVolumeThreshold;
        private System.Windows.Forms.Label deltasCustom618Label;
        private System.Windows.Forms.FlowLayoutPanel iaFlow;
        private System.Windows.Forms.FlowLayoutPanel absorptionMarkersFlow;
        private System.Windows.Forms.FlowLayoutPanel priceAbsorptionPctFlow;
        private System.Windows.Forms.Label priceAbsorptionPctLabel;
        private System.Windows.Forms.NumericUpDown priceAbsorptionPct;
        private System.Windows.Forms.FlowLayoutPanel barAbsorptionPctFlow;
        private System.Windows.Forms.Label priceAbsorptionVolumeLabel;
        private System.Windows.Forms.NumericUpDown priceAbsorptionVolumePct;
        private System.Windows.Forms.GroupBox iaCumAbsorptionMarkersGroup;
        private System.Windows.Forms.FlowLayoutPanel iaCumAbsorptionMarkersFlow;
        private System.Windows.Forms.Label iaCumAbsorptionMarkersLabel;
        private System.Windows.Forms.NumericUpDown iaCumAbsorptionMarkersPct;
        private System.Windows.Forms.FlowLayoutPanel mvpFlow;
        private System.Windows.Forms.Label label1;

        #endregion
    }
}
