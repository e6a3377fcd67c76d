/*
 * Shows a dialog that either creates a new user price marker on the AuctionDashboard indicator or
 * edits an existing one in place. The constructor sizes the price spinner to the instrument's
 * tick, prefills the controls from an optional marker, and only then wires the event handlers, so
 * prefilling fires no edits. In edit mode every control change copies all form values onto the
 * marker and refreshes the chart at once. In create mode nothing touches the markers until OK
 * builds a new one. The form disposes itself when it closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Com.CalriNo.UI;
using Com.CalriNo.Util;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.Resources;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using Exception = System.Exception;

namespace Com.AuctionDashboard.UI.Forms
{
    internal class AdUserMarkerForm : Form
    {
        #region Fields
        /// <summary>
        /// Dashboard that supplies the tick size, bars, marker collection and chart to refresh; it
        /// is set once and is non-null after construction.
        /// </summary>
        private readonly NinjaTrader.Indicator.AuctionDashboard Ad;
        /// <summary>
        /// Marker edited live; null means OK creates a new marker instead. A marker passed with
        /// editMarker false only prefills the controls.
        /// </summary>
        private readonly AdPriceMarker editPriceMarker;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel bottomButtonFlow;
        private Button cancelButton;
        private Button okButton;
        private Label priceLabel;
        private NumericUpDown priceNumericUpDown;
        private Label textLabel;
        private TextBox textTextBox;
        private TableLayoutPanel controlsTable;
        private Label iconLabel;
        private FlowLayoutPanel iconFlow;
        private ComboBox iconComboBox;
        private FlowLayoutPanel textFlow;
        private FlowLayoutPanel priceFlow;
        private Label highlightLabel;
        private ComboBox highlightCombo;
        private FlowLayoutPanel mainFlow;
        private FlowLayoutPanel highlightFlow;
        private CheckBox extendPriceZone;
        private CheckBox isGlobal;
        #endregion

        #region Constructor
        /// <summary>
        /// Opens the form in create mode with no prefill.
        /// </summary>
        internal AdUserMarkerForm(NinjaTrader.Indicator.AuctionDashboard ad) : this(ad, null, false)
        {
        }

        internal AdUserMarkerForm(NinjaTrader.Indicator.AuctionDashboard ad, AdPriceMarker priceMarker, bool editMarker)
        {
            // A null dashboard is rejected before any control is built, since nearly every later
            // step reads from it.
            if (ad == null)
                throw new NullReferenceException("AdUserMarkerForm(): AuctionDashboard cannot be null.");
            Ad = ad;

            // Must run first: it builds the controls, and its designer defaults for the spinner's
            // increment and decimal places are overwritten just below.
            InitializeComponent();
            Icon = AdResources.Icon_AdSettings;

            priceNumericUpDown.Increment = (decimal) ad.TickSize;
            // Counts the digits after the decimal point in the tick size so the spinner shows
            // exactly that precision. For example, tick 0.25 formats as "0.25" with the point at
            // index 1, so 4 - 1 - 1 = 2 places; tick 1 formats as "1" with no point, giving 0.
            var decimalPointIndex = ad.TickSize.ToString("0.##############", CultureInfo.InvariantCulture.NumberFormat);
            priceNumericUpDown.DecimalPlaces = decimalPointIndex.IndexOf('.') < 0
                ? 0
                : decimalPointIndex.Length - 1 - decimalPointIndex.IndexOf('.');
            // The latest close seeds the price; if reading it throws, the spinner falls back to
            // 100.
            try
            {
                priceNumericUpDown.Value = (decimal) ad.Close[0];
            }
            catch (Exception)
            {
                priceNumericUpDown.Value = 100;
            }

            // Combo items follow the order of Icons, so the selected index doubles as an index
            // into Icons when the marker is saved.
            iconComboBox.Items.AddRange(ad.AdPriceMarkers.Icons.ToArray());
            iconComboBox.SelectedIndex = 0;

            setupHighlightCombo(priceMarker);

            isGlobal.Text = string.Format(isGlobal.Text, ad.Instrument.MasterInstrument.Name);

            if (priceMarker != null)
            {
                if (editMarker)
                {
                    editPriceMarker = priceMarker;
                }

                // Prefill runs before addHandlers, so these assignments don't write back to the
                // marker.
                SetPrice(priceMarker.Price);
                textTextBox.Text = priceMarker.Text;

                // Finds the marker's icon text among Icons with an invariant-culture comparison;
                // with no match, the first icon selected above stays selected.
                for (int i = 0; i < ad.AdPriceMarkers.Icons.Count; ++i)
                {
                    if (priceMarker.IconText.Equals(ad.AdPriceMarkers.Icons[i], StringComparison.InvariantCulture))
                    {
                        iconComboBox.SelectedIndex = i;
                        break;
                    }
                }

                extendPriceZone.Checked = priceMarker.ExtendPriceZone;
                isGlobal.Checked = priceMarker.IsGlobal;
            }

            addHandlers();
        }

        private void addHandlers()
        {
            // Setup our Form environment.
            Shown += AdUserMarkerForm_Shown;
            FormClosed += AdUserMarkerForm_FormClosed;
            // Handle our OK and CANCEL buttons.
            okButton.Click += okButton_Click;
            cancelButton.Click += cancelButton_Click;
            // Handle our value change handlers for our form's edit controls that will update our marker
            // if we're modifying one.
            priceNumericUpDown.ValueChanged += control_ValueChanged;
            textTextBox.TextChanged += control_ValueChanged;
            highlightCombo.SelectedIndexChanged += control_ValueChanged;
            iconComboBox.SelectedIndexChanged += control_ValueChanged;
            extendPriceZone.CheckedChanged += control_ValueChanged;
            isGlobal.CheckedChanged += control_ValueChanged;
            // Custom drawing of our LinkedChartId combo.
            highlightCombo.DrawItem += highlightCombo_DrawItem;
        }

        /// <summary>
        /// Fills the highlight combo with every LinkedChartId value and selects the marker's
        /// highlight color, or Unlinked when there is no marker. It runs before the prefill block,
        /// so the selection is set even when priceMarker only serves as a template.
        /// </summary>
        private void setupHighlightCombo(AdPriceMarker priceMarker)
        {
            highlightCombo.Items.Clear();
            Array linkedChartIds = Enum.GetValues(typeof(LinkedChartId));
            foreach (object linkedChartId in linkedChartIds)
            {
                highlightCombo.Items.Add(linkedChartId);
            }

            if (priceMarker != null)
            {
                highlightCombo.SelectedItem = priceMarker.HighlightColor;
            }
            else
            {
                highlightCombo.SelectedItem = LinkedChartId.Unlinked;
            }
        }
        #endregion

        #region Methods
        // Handle drawing of the LinkedChartIds in our form.
        private void highlightCombo_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Skips an index of -1 or one out of range, which an owner-drawn combo can pass when
            // no item applies; nothing is drawn then.
            if (e.Index >= 0 && e.Index < highlightCombo.Items.Count)
            {
                LinkedChartId linkedChartId = (LinkedChartId)((ComboBox) sender).Items[e.Index];

                e.DrawBackground();

                // Linked ids are shown as a solid swatch of the chart-link color filling the item;
                // Unlinked has no color, so the text "(None)" is drawn instead.
                if (linkedChartId != LinkedChartId.Unlinked)
                {
                    using (var brush = new SolidBrush(Ad.AdPlots.GetLinkedChartIdColor(linkedChartId)))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }
                else
                {
                    using (var brush = new SolidBrush(e.ForeColor))
                    {
                        e.Graphics.DrawString("(None)", ((Control) sender).Font, brush, e.Bounds.X, e.Bounds.Y);        
                    }
                }

                if (((ComboBox) sender).SelectedIndex == e.Index)
                {
                    e.DrawFocusRectangle();
                }
            }
        }

        /// <summary>
        /// Once handlers are wired, this also triggers live editing in edit mode through the
        /// spinner's ValueChanged event.
        /// </summary>
        internal void SetPrice(double price)
        {
            priceNumericUpDown.Value = (decimal) price;
        }

        private void AdUserMarkerForm_Shown(object sender, EventArgs e)
        {
            textTextBox.Focus();
        }

        /// <summary>
        /// Disposing here releases the form's controls as soon as it closes, so the instance can't
        /// be shown again.
        /// </summary>
        private void AdUserMarkerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clean up our main form.
            Dispose();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (null != editPriceMarker)
            {
                setEditMarkerPropertiesFromForm();
            }
            else
            {
                // Create mode rounds the price to the bars' tick grid before the marker is added,
                // and passes the icon by combo index. Highlight, zone extension and the global
                // flag are applied to the new marker afterwards, the last two only when checked.
                AdPriceMarker priceMarker = Ad.AdPriceMarkers.AddUserMarker(PriceUtil.Round(Ad.Bars, (double) priceNumericUpDown.Value), textTextBox.Text, iconComboBox.SelectedIndex);

                priceMarker.HighlightColor = (LinkedChartId) highlightCombo.SelectedItem;
                if (extendPriceZone.Checked)
                {
                    Ad.AdPriceMarkers.ExtendPriceZoneOnMarker(priceMarker, true);
                }
                if (isGlobal.Checked)
                {
                    Ad.AdPriceMarkers.SetMarkerIsGlobal(priceMarker, true);
                }
            }

            Close();
        }

        // Applies the form's current values to the marker being edited.
        private void setEditMarkerPropertiesFromForm()
        {
            // Rewrites every property from the form, not just the changed one, so
            // control_ValueChanged and OK can share this method.
            Ad.AdPriceMarkers.SetMarkerText(editPriceMarker, textTextBox.Text);
            editPriceMarker.HighlightColor = (LinkedChartId) highlightCombo.SelectedItem;
            editPriceMarker.IconText = Ad.AdPriceMarkers.Icons[iconComboBox.SelectedIndex];
            Ad.AdPriceMarkers.ExtendPriceZoneOnMarker(editPriceMarker, extendPriceZone.Checked);
            // The price changes only when the rounded spinner value differs from the marker's
            // price per PriceUtil.Compare, so edits to other fields leave the marker's position
            // alone.
            if (0 != PriceUtil.Compare(Ad.Bars, editPriceMarker.Price, PriceUtil.Round(Ad.Bars, (double) priceNumericUpDown.Value)))
            {
                Ad.AdPriceMarkers.ChangeUserMarkerPrice(editPriceMarker, PriceUtil.Round(Ad.Bars, (double) priceNumericUpDown.Value));
            }
            Ad.AdPriceMarkers.SetMarkerIsGlobal(editPriceMarker, isGlobal.Checked);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // In edit mode, changes already applied live are not reverted here; Cancel only
            // closes.
            Close();
        }

        /// <summary>
        /// In edit mode each control change applies the whole form and asks the chart to redraw; in
        /// create mode it does nothing.
        /// </summary>
        private void control_ValueChanged(object sender, EventArgs e)
        {
            if (null != editPriceMarker)
            {
                setEditMarkerPropertiesFromForm();
                Ad.AdChart.RefreshNowAsync();
            }
        }
        #endregion

        #region Disposal
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls with resource-driven text and sizes. The table holds
        /// price, text, highlight and icon as label/control rows, with the two checkboxes spanning
        /// both columns below them. OK and Cancel are the form's Accept and Cancel buttons, so
        /// Enter and Escape trigger them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = global::Com.AuctionDashboard.Resources.AdResourcesHub.GetComponentResourceManager(typeof(AdUserMarkerForm));
            this.bottomButtonFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.priceLabel = new System.Windows.Forms.Label();
            this.priceNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.textLabel = new System.Windows.Forms.Label();
            this.textTextBox = new System.Windows.Forms.TextBox();
            this.controlsTable = new System.Windows.Forms.TableLayoutPanel();
            this.iconFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.iconComboBox = new System.Windows.Forms.ComboBox();
            this.iconLabel = new System.Windows.Forms.Label();
            this.priceFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.textFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.extendPriceZone = new System.Windows.Forms.CheckBox();
            this.highlightLabel = new System.Windows.Forms.Label();
            this.highlightFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.highlightCombo = new System.Windows.Forms.ComboBox();
            this.mainFlow = new System.Windows.Forms.FlowLayoutPanel();
            this.isGlobal = new System.Windows.Forms.CheckBox();
            this.bottomButtonFlow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceNumericUpDown)).BeginInit();
            this.controlsTable.SuspendLayout();
            this.iconFlow.SuspendLayout();
            this.priceFlow.SuspendLayout();
            this.textFlow.SuspendLayout();
            this.highlightFlow.SuspendLayout();
            this.mainFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // bottomButtonFlow
            // 
            resources.ApplyResources(this.bottomButtonFlow, "bottomButtonFlow");
            this.bottomButtonFlow.Controls.Add(this.cancelButton);
            this.bottomButtonFlow.Controls.Add(this.okButton);
            this.bottomButtonFlow.Name = "bottomButtonFlow";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // priceLabel
            // 
            resources.ApplyResources(this.priceLabel, "priceLabel");
            this.priceLabel.Name = "priceLabel";
            // 
            // priceNumericUpDown
            // 
            resources.ApplyResources(this.priceNumericUpDown, "priceNumericUpDown");
            this.priceNumericUpDown.DecimalPlaces = 3;
            this.priceNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.priceNumericUpDown.Maximum = new decimal(new int[] {
            276447232,
            23283,
            0,
            0});
            this.priceNumericUpDown.Name = "priceNumericUpDown";
            // 
            // textLabel
            // 
            resources.ApplyResources(this.textLabel, "textLabel");
            this.textLabel.Name = "textLabel";
            // 
            // textTextBox
            // 
            resources.ApplyResources(this.textTextBox, "textTextBox");
            this.textTextBox.Name = "textTextBox";
            // 
            // controlsTable
            // 
            resources.ApplyResources(this.controlsTable, "controlsTable");
            this.controlsTable.Controls.Add(this.textLabel, 0, 1);
            this.controlsTable.Controls.Add(this.iconFlow, 1, 3);
            this.controlsTable.Controls.Add(this.iconLabel, 0, 3);
            this.controlsTable.Controls.Add(this.priceLabel, 0, 0);
            this.controlsTable.Controls.Add(this.priceFlow, 1, 0);
            this.controlsTable.Controls.Add(this.textFlow, 1, 1);
            this.controlsTable.Controls.Add(this.extendPriceZone, 0, 4);
            this.controlsTable.Controls.Add(this.highlightLabel, 0, 2);
            this.controlsTable.Controls.Add(this.highlightFlow, 1, 2);
            this.controlsTable.Controls.Add(this.isGlobal, 0, 5);
            this.controlsTable.Name = "controlsTable";
            // 
            // iconFlow
            // 
            resources.ApplyResources(this.iconFlow, "iconFlow");
            this.iconFlow.Controls.Add(this.iconComboBox);
            this.iconFlow.Name = "iconFlow";
            // 
            // iconComboBox
            // 
            resources.ApplyResources(this.iconComboBox, "iconComboBox");
            this.iconComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.iconComboBox.FormattingEnabled = true;
            this.iconComboBox.Name = "iconComboBox";
            // 
            // iconLabel
            // 
            resources.ApplyResources(this.iconLabel, "iconLabel");
            this.iconLabel.Name = "iconLabel";
            // 
            // priceFlow
            // 
            resources.ApplyResources(this.priceFlow, "priceFlow");
            this.priceFlow.Controls.Add(this.priceNumericUpDown);
            this.priceFlow.Name = "priceFlow";
            // 
            // textFlow
            // 
            resources.ApplyResources(this.textFlow, "textFlow");
            this.textFlow.Controls.Add(this.textTextBox);
            this.textFlow.Name = "textFlow";
            // 
            // extendPriceZone
            // 
            resources.ApplyResources(this.extendPriceZone, "extendPriceZone");
            this.controlsTable.SetColumnSpan(this.extendPriceZone, 2);
            this.extendPriceZone.Name = "extendPriceZone";
            this.extendPriceZone.UseVisualStyleBackColor = true;
            // 
            // highlightLabel
            // 
            resources.ApplyResources(this.highlightLabel, "highlightLabel");
            this.highlightLabel.Name = "highlightLabel";
            // 
            // highlightFlow
            // 
            resources.ApplyResources(this.highlightFlow, "highlightFlow");
            this.highlightFlow.Controls.Add(this.highlightCombo);
            this.highlightFlow.Name = "highlightFlow";
            // 
            // highlightCombo
            // 
            resources.ApplyResources(this.highlightCombo, "highlightCombo");
            this.highlightCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.highlightCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.highlightCombo.FormattingEnabled = true;
            this.highlightCombo.Name = "highlightCombo";
            // 
            // mainFlow
            // 
            resources.ApplyResources(this.mainFlow, "mainFlow");
            this.mainFlow.Controls.Add(this.controlsTable);
            this.mainFlow.Controls.Add(this.bottomButtonFlow);
            this.mainFlow.Name = "mainFlow";
            // 
            // isGlobal
            // 
            resources.ApplyResources(this.isGlobal, "isGlobal");
            this.controlsTable.SetColumnSpan(this.isGlobal, 2);
            this.isGlobal.Name = "isGlobal";
            this.isGlobal.UseVisualStyleBackColor = true;
            // 
            // AdUserMarkerForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainFlow);
            this.Name = "AdUserMarkerForm";
            this.bottomButtonFlow.ResumeLayout(false);
            this.bottomButtonFlow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceNumericUpDown)).EndInit();
            this.controlsTable.ResumeLayout(false);
            this.controlsTable.PerformLayout();
            this.iconFlow.ResumeLayout(false);
            this.priceFlow.ResumeLayout(false);
            this.priceFlow.PerformLayout();
            this.textFlow.ResumeLayout(false);
            this.textFlow.PerformLayout();
            this.highlightFlow.ResumeLayout(false);
            this.mainFlow.ResumeLayout(false);
            this.mainFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
