/*
 * Edits a working copy of the dashboard's color palette, shows each change live on the plots, and
 * manages named palette presets. The constructor keeps the palette in effect at open time as the
 * Revert/Cancel target and clones it into editPalette, which every edit handler changes. Each
 * handler detaches all event handlers, changes editPalette, calls propertyChanged to mark the
 * selected preset modified and push editPalette to Ad.AdPlots, then reattaches. Cancel reapplies
 * the opening palette before closing, while Accept just closes and leaves the last applied palette
 * in place. Saved presets are wrapped in Preset objects in the combo, and loading one swaps in a
 * clone of it for editing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using static Com.AuctionDashboard.AdPropertyView;
using static Com.AuctionDashboard.UI.AdPlotElements;
using Com.CalriNo.Util;

namespace Com.AuctionDashboard.UI.Forms
{
    /// <summary>
    /// A form for configuring AdColorPalettes
    /// </summary>
    internal class AdColorPaletteForm : Form
    {
        /// <summary>
        /// Order matters: presets load first, then the incoming palette is cloned, and handlers are
        /// attached last so that populatePalette setting the radio buttons and track bars does not
        /// count as a user edit.
        /// </summary>
        internal AdColorPaletteForm(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;
            InitializeComponent();
            DoubleBuffered = true;
            Icon = AdResources.Icon_AdSettings;
            // Measures a short string of dots and spaces to get the swatch width used in
            // paletteList_DrawSubItem; the item text is padded with leading spaces so the label
            // starts to the right of that swatch.
            using (Graphics g = paletteList.CreateGraphics())
                iconWidth = g.MeasureString(".   .", paletteList.Font).Width;
            populatePresets();
            incomingColorPalette = Ad.AdPlots.GetColorPalette();
            editPalette = incomingColorPalette.Clone();
            editPropertySet = editPalette.GetPropertySet();
            deleteSelectedPreset.Enabled = false;
            populatePalette();
            addHandlers();
        }

        /// <summary>
        /// Owning dashboard; its AdPlots receives every palette applied from this form.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard Ad = null;
        private float iconWidth = 0;
        /// <summary>
        /// Maps track bar positions 0–14 to scale factors 0.3–1.7 in steps of 0.1, so the designer
        /// default position 7 gives 1.0.
        /// </summary>
        private double[] spreads = new double[] { 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0, 1.1, 1.2, 1.3, 1.4, 1.5, 1.6, 1.7 };
        /// <summary>
        /// Palette in effect when the form opened; Revert and Cancel reapply it, and this form only
        /// ever clones it rather than editing it.
        /// </summary>
        private ColorPalette incomingColorPalette = null;
        /// <summary>
        /// Working copy that all edits change and that is applied to the plots after each edit.
        /// </summary>
        private ColorPalette editPalette = null;
        /// <summary>
        /// Built from editPalette and must be rebuilt whenever editPalette is replaced, because the
        /// list items' Tags are this set's ColorPropertyValue objects.
        /// </summary>
        private PropertySet<ColorPalette> editPropertySet = null;
        /// <summary>
        /// Combo preset that editPalette was loaded from; null after Load Defaults, Revert, or when
        /// nothing is selected.
        /// </summary>
        private Preset selectedPreset = null;

        /// <summary>
        /// Must stay balanced with removeHandlers; calling it twice without a removal subscribes
        /// each handler twice.
        /// </summary>
        private void addHandlers()
        {
            FormClosed += AdColorPaletteForm_FormClosed;
            loadDefaults.Click += loadDefaults_Click;
            revertButton.Click += revertButton_Click;
            okButton.Click += okButton_Click;
            cancelButton.Click += cancelButton_Click;
            restorePresetCombo.SelectedIndexChanged += restorePresetCombo_SelectedIndexChanged;
            deleteSelectedPreset.Click += deleteSelectedPreset_Click;
            savePreset.Click += savePreset_Click;
            paletteList.DrawColumnHeader += paletteList_DrawColumnHeader;
            paletteList.DrawSubItem += paletteList_DrawSubItem;
            paletteList.ItemActivate += paletteList_ItemActivate;
            hsl.CheckedChanged += hsl_CheckedChanged;
            hsb.CheckedChanged += hsb_CheckedChanged;
            brightnessSpread.Scroll += brightnessSpread_Scroll;
            alphaSpread.Scroll += alphaSpread_Scroll;
        }

        /// <summary>
        /// Mirrors addHandlers so programmatic changes to Checked, SelectedItem or the combo
        /// contents do not re-enter the edit handlers.
        /// </summary>
        private void removeHandlers()
        {
            FormClosed -= AdColorPaletteForm_FormClosed;
            loadDefaults.Click -= loadDefaults_Click;
            revertButton.Click -= revertButton_Click;
            okButton.Click -= okButton_Click;
            cancelButton.Click -= cancelButton_Click;
            restorePresetCombo.SelectedIndexChanged -= restorePresetCombo_SelectedIndexChanged;
            deleteSelectedPreset.Click -= deleteSelectedPreset_Click;
            savePreset.Click -= savePreset_Click;
            paletteList.DrawColumnHeader -= paletteList_DrawColumnHeader;
            paletteList.DrawSubItem -= paletteList_DrawSubItem;
            paletteList.ItemActivate -= paletteList_ItemActivate;
            hsl.CheckedChanged -= hsl_CheckedChanged;
            hsb.CheckedChanged -= hsb_CheckedChanged;
            brightnessSpread.Scroll -= brightnessSpread_Scroll;
            alphaSpread.Scroll -= alphaSpread_Scroll;
        }

        /// <summary>
        /// Replaces the working copy with a freshly constructed palette and applies it at once;
        /// Revert is enabled because the plots no longer show the incoming palette.
        /// </summary>
        private void loadDefaults_Click(object sender, EventArgs e)
        {
            removeHandlers();

            editPalette = new ColorPalette();
            Ad.AdPlots.SetColorPalette(editPalette);
            editPropertySet = editPalette.GetPropertySet();
            populatePalette();

            // clear all of the modified markers
            selectedPreset = null;
            foreach (Preset preset in restorePresetCombo.Items)
                preset.IsModified = false;
            // Re-adding the items makes the combo redraw their text without the modified marker,
            // and leaves nothing selected.
            resetPresetsCombo();
            deleteSelectedPreset.Enabled = false;
            revertButton.Enabled = true;

            addHandlers();
        }

        /// <summary>
        /// Applies the incoming palette and edits a new clone of it, so later edits never alter the
        /// revert target; Revert is disabled because nothing differs from the opening state.
        /// </summary>
        private void revertButton_Click(object sender, EventArgs e)
        {
            removeHandlers();

            Ad.AdPlots.SetColorPalette(incomingColorPalette);
            editPalette = incomingColorPalette.Clone();
            editPropertySet = editPalette.GetPropertySet();
            populatePalette();

            // clear all of the modified markers
            selectedPreset = null;
            foreach (Preset preset in restorePresetCombo.Items)
                preset.IsModified = false;
            resetPresetsCombo();
            deleteSelectedPreset.Enabled = false;
            revertButton.Enabled = false;

            addHandlers();
        }

        /// <summary>
        /// Undoes the live preview by reapplying the incoming palette; Esc reaches this too because
        /// the form's CancelButton is this button.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Ad.AdPlots.SetColorPalette(incomingColorPalette);
            Close();
        }

        /// <summary>
        /// Nothing needs committing here, since propertyChanged has already applied editPalette to
        /// the plots.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the form itself on close, so an instance cannot be shown again; colorDialog is
        /// not in the components container, so it is disposed explicitly.
        /// </summary>
        private void AdColorPaletteForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            colorDialog.Dispose();
            Dispose();
        }

        /// <summary>
        /// Rebuilds the list from editPropertySet, keeping only color values that carry a localized
        /// view attribute, grouped by category with culture-aware sorting of categories and names.
        /// Two values with the same category and name leave only the later one. The column is 48
        /// pixels narrower than the list to leave room for the scroll bar and margin.
        /// </summary>
        private void populatePalette()
        {
            paletteList.Items.Clear();
            paletteList.Groups.Clear();
            paletteList.Columns.Clear();

            ColumnHeader header = new ColumnHeader();
            header.Text = AdResources.AdColorPaletteForm_ColorListHeader_Text;
            header.Width = paletteList.Width - 48;
            paletteList.Columns.AddRange(new ColumnHeader[] { header, });

            SortedDictionary<string, SortedDictionary<string, ColorPropertyValue>> sortedValues
                = new SortedDictionary<string, SortedDictionary<string, ColorPropertyValue>>(StringComparer.CurrentCulture);
            foreach (PropertyValue propertyValue in editPropertySet.Settings)
            {
                if (!(propertyValue is ColorPropertyValue)) continue;

                AdLocalizedPropertyViewAttribute attribute
                    = propertyValue.GetAdLocalizedPropertyViewAttribute(typeof(ColorPalette));
                if (attribute == null) continue;

                SortedDictionary<string, ColorPropertyValue> categoryDictionary;
                if (!sortedValues.TryGetValue(attribute.GetCategory(), out categoryDictionary))
                {
                    categoryDictionary = new SortedDictionary<string, ColorPropertyValue>(StringComparer.CurrentCulture);
                    sortedValues[attribute.GetCategory()] = categoryDictionary;
                }

                categoryDictionary[attribute.GetName()] = propertyValue as ColorPropertyValue;
            }

            foreach (KeyValuePair<string, SortedDictionary<string, ColorPropertyValue>> categoryKvp in sortedValues)
            {
                ListViewGroup group = new ListViewGroup(categoryKvp.Key);
                paletteList.Groups.Add(group);
                foreach (KeyValuePair<string, ColorPropertyValue> propertyKvp in categoryKvp.Value)
                {
                    // The leading spaces reserve room for the swatch; the Tag is the property
                    // value that ItemActivate edits and DrawSubItem paints.
                    ListViewItem item = new ListViewItem("       " + propertyKvp.Key, group);
                    item.Tag = propertyKvp.Value;
                    item.IndentCount = 1;
                    paletteList.Items.Add(item);
                }
            }

            setAuxControls();
        }

        /// <summary>
        /// Mode 0 checks HSL and mode 1 checks HSB; any other value leaves both unchecked. Every
        /// caller runs this with handlers detached, so these assignments are not taken as edits.
        /// </summary>
        private void setAuxControls()
        {
            hsl.Checked  = editPalette.ColorTransformMode == 0;
            hsb.Checked  = editPalette.ColorTransformMode == 1;
            setTrackBarFromSpread(editPalette.BrightnessScale, brightnessSpread);
            setTrackBarFromSpread(editPalette.AlphaScale,      alphaSpread);
        }

        /// <summary>
        /// The track bars' Maximum is 14, so Value always indexes within the 15 entries of spreads.
        /// </summary>
        private double getSpread(TrackBar trackBar)
        {
            return spreads[trackBar.Value];
        }

        /// <summary>
        /// Inverts getSpread and clamps to 0–14: 0.8 gives 8 - 3 = 5, which maps back to spreads[5]
        /// = 0.8, and 2.0 gives 17, clamped to 14 (1.7).
        /// </summary>
        private void setTrackBarFromSpread(double spread, TrackBar trackBar)
        {
            trackBar.Value = Math.Max(0, Math.Min(14, (int)Math.Round((spread * 10.0) - 3.0)));
        }

        /// <summary>
        /// Shared tail of every edit. resetPresetsCombo clears the selection so the preset can show
        /// its modified text, and it is reselected afterward. All callers have detached handlers,
        /// so that reselection does not reload the preset and discard the edit.
        /// </summary>
        private void propertyChanged()
        {
            if (selectedPreset != null)
            {
                selectedPreset.IsModified = true;
                resetPresetsCombo();
                restorePresetCombo.SelectedItem = selectedPreset;
            }
            revertButton.Enabled = true;
            Ad.AdPlots.SetColorPalette(editPalette);
        }

        /// <summary>
        /// Loads saved presets sorted by culture-aware name and wraps each in a Preset. It clears
        /// the combo selection and disables Delete but leaves selectedPreset as it was, so callers
        /// reset that themselves.
        /// </summary>
        private void populatePresets()
        {
            restorePresetCombo.Items.Clear();
            restorePresetCombo.SelectedIndex = -1;
            restorePresetCombo.ResetText();
            List<ColorPalette> presets = ColorPalette.GetSavedPresets(out int errorCode);
            presets.Sort((a, b) =>
            {
                return StringComparer.CurrentCulture.Compare(a.PresetName, b.PresetName);
            });
            foreach (ColorPalette palette in presets)
            {
                Preset preset = new Preset();
                preset.ColorPalette = palette;
                restorePresetCombo.Items.Add(preset);
            }
            deleteSelectedPreset.Enabled = false;
        }

        /// <summary>
        /// Copies the items out, clears the combo and adds them back, which forces the displayed
        /// text to be recomputed from Preset.ToString; as a side effect the selection and text are
        /// cleared, so callers reselect.
        /// </summary>
        private void resetPresetsCombo()
        {
            object[] tmpPresets = new object[restorePresetCombo.Items.Count];
            restorePresetCombo.Items.CopyTo(tmpPresets, 0);
            restorePresetCombo.Items.Clear();
            restorePresetCombo.SelectedIndex = -1;
            restorePresetCombo.ResetText();
            restorePresetCombo.Items.AddRange(tmpPresets);
        }

        /// <summary>
        /// Opens the color dialog on the activated item's value. On OK it writes the color into
        /// that property value, applies the property set to editPalette through InvokeAllProperties
        /// with the UI logger, and then runs propertyChanged. Cancelling the dialog changes
        /// nothing.
        /// </summary>
        private void paletteList_ItemActivate(object sender, EventArgs e)
        {
            if (paletteList.SelectedItems.Count <= 0) return;

            removeHandlers();
            ColorPropertyValue propertyValue = (ColorPropertyValue)paletteList.SelectedItems[0].Tag;
            colorDialog.Tag = propertyValue;
            colorDialog.Color = propertyValue.GetColorValue();
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                propertyValue.Value = colorDialog.Color;
                editPropertySet.InvokeAllProperties(editPalette, Ad.AdClientDebugger.UiLogger);
                propertyChanged();
            }
            
            addHandlers();
        }

        /// <summary>
        /// Radio buttons raise CheckedChanged for the button being cleared as well, so that call
        /// returns early and the mode is set once.
        /// </summary>
        private void hsl_CheckedChanged(object sender, EventArgs e)
        {
            if (!hsl.Checked) return;

            removeHandlers();

            editPalette.ColorTransformMode = (int)(ColorTransformMode.HSL);
            propertyChanged();

            addHandlers();
        }

        /// <summary>
        /// Same pattern as hsl_CheckedChanged, selecting the HSB transform mode.
        /// </summary>
        private void hsb_CheckedChanged(object sender, EventArgs e)
        {
            if (!hsb.Checked) return;

            removeHandlers();

            editPalette.ColorTransformMode = (int)(ColorTransformMode.HSB);
            propertyChanged();

            addHandlers();
        }

        /// <summary>
        /// The track bar position is converted through the spreads table before being stored on the
        /// palette.
        /// </summary>
        private void brightnessSpread_Scroll(object sender, EventArgs e)
        {
            removeHandlers();

            editPalette.BrightnessScale = getSpread(brightnessSpread);
            propertyChanged();

            addHandlers();
        }

        /// <summary>
        /// Same mapping as brightnessSpread_Scroll, applied to the alpha scale.
        /// </summary>
        private void alphaSpread_Scroll(object sender, EventArgs e)
        {
            removeHandlers();

            editPalette.AlphaScale = getSpread(alphaSpread);
            propertyChanged();

            addHandlers();
        }

        /// <summary>
        /// Loading a preset edits a clone, so the Preset in the combo is untouched until saved.
        /// Because resetPresetsCombo clears the selection, the preset is reselected right after it.
        /// With no Preset selected, the combo and selectedPreset are simply cleared.
        /// </summary>
        private void restorePresetCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            removeHandlers();

            Preset preset = restorePresetCombo.SelectedItem as Preset;
            if (preset != null)
            {
                selectedPreset = preset;
                editPalette = preset.ColorPalette.Clone();
                editPropertySet = editPalette.GetPropertySet();
                Ad.AdPlots.SetColorPalette(editPalette);

                // clear all of the modified markers
                foreach (Preset aPreset in restorePresetCombo.Items)
                    aPreset.IsModified = false;
                resetPresetsCombo();
                restorePresetCombo.SelectedItem = selectedPreset;

                populatePalette();
                deleteSelectedPreset.Enabled = true;
                revertButton.Enabled = true;
            }
            else
            {
                restorePresetCombo.SelectedIndex = -1;
                restorePresetCombo.ResetText();
                selectedPreset = null;
                deleteSelectedPreset.Enabled = false;
            }

            addHandlers();
        }

        /// <summary>
        /// Delete is normally disabled with no selected preset, so that branch only beeps and
        /// disables it again. The confirmation defaults to No. After a successful delete the list
        /// reloads but editPalette is kept, so the plots still show the deleted preset's colors.
        /// </summary>
        private void deleteSelectedPreset_Click(object sender, EventArgs e)
        {
            if (selectedPreset == null)
            {
                System.Media.SystemSounds.Beep.Play();
                deleteSelectedPreset.Enabled = false;
                return;
            }

            System.Media.SystemSounds.Beep.Play();
            if (MessageBox.Show(
                this,
                string.Format(AdResources.AdColorPaletteForm_DeletePresetDialog_Text,
                              selectedPreset.ColorPalette.PresetName),
                AdResources.AdColorPaletteForm_DeletePresetDialog_Caption,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2)
                != DialogResult.Yes)
                return;

            if (!ColorPalette.DeletePreset(selectedPreset.ColorPalette.PresetName))
            { 
                MessageBox.Show(
                    this,
                    AdResources.AdColorPaletteForm_SavePresetError_Text,
                    AdResources.AdColorPaletteForm_SavePresetError_Caption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            removeHandlers();
            populatePresets();
            addHandlers();
        }

        /// <summary>
        /// Offers the current preset name, or an empty one. The validator returns false for an
        /// empty name, and for a name that already exists it returns true only if the user confirms
        /// the overwrite; No is the default button.
        /// </summary>
        private void savePreset_Click(object sender, EventArgs e)
        {
            string presetName = selectedPreset != null
                              ? selectedPreset.ColorPalette.PresetName
                              : "";

            if (DialogBoxes.ShowTextInputDialog(this,
                                                AdResources.Icon_AdSettings,
                                                AdResources.AdColorPaletteForm_SavePresetDialog_Caption,
                                                AdResources.AdColorPaletteForm_SavePresetDialog_TextBoxLabel,
                                                ref presetName,
                                                AdResources.Button_OK_Text,
                                                AdResources.Button_Cancel_Text,
                                                (string s) =>
                                                {
                                                    if (String.IsNullOrEmpty(s))
                                                    {
                                                        System.Media.SystemSounds.Beep.Play();
                                                        MessageBox.Show(
                                                            this,
                                                            AdResources.AdColorPaletteForm_SavePresetDialog_InvalidPresetNameError,
                                                            AdResources.AdColorPaletteForm_SavePresetError_Caption,
                                                            MessageBoxButtons.OK,
                                                            MessageBoxIcon.Error);
                                                        return false;
                                                    }

                                                    if (ColorPalette.FindPresetName(s, out int errorCode))
                                                    {
                                                        System.Media.SystemSounds.Beep.Play();
                                                        return MessageBox.Show(
                                                            this,
                                                            string.Format(AdResources.AdColorPaletteForm_SavePresetDialog_PresetNameExistsError_Text, s),
                                                            AdResources.AdColorPaletteForm_SavePresetError_Caption,
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Warning,
                                                            MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                                                    }

                                                    return true;
                                                })
                == DialogResult.OK && !String.IsNullOrEmpty(presetName))
            {
                // The name is set before saving so the stored preset carries it, and the old name
                // is put back on failure so the working copy is left as it was.
                string oldPresetName = editPalette.PresetName;
                editPalette.PresetName = presetName;
                if (!ColorPalette.SavePreset(editPalette))
                {
                    editPalette.PresetName = oldPresetName;
                    MessageBox.Show(
                        this,
                        AdResources.AdColorPaletteForm_SavePresetError_Text,
                        AdResources.AdColorPaletteForm_SavePresetError_Caption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // Reloads the presets and looks up the saved one by exact name comparison, then
                // switches editing to a fresh clone of it and selects it with handlers detached.
                // If no name matches, selectedPreset stays null and Delete stays disabled.
                removeHandlers();
                populatePresets();
                selectedPreset = null;
                foreach (Preset preset in restorePresetCombo.Items)
                {
                    if (preset.ColorPalette.PresetName == presetName)
                    {
                        editPalette = preset.ColorPalette.Clone();
                        editPropertySet = editPalette.GetPropertySet();
                        populatePalette();
                        selectedPreset = preset;
                        restorePresetCombo.SelectedItem = selectedPreset;
                        break;
                    }
                }
                deleteSelectedPreset.Enabled = selectedPreset != null;
                addHandlers();
            }
        }

        /// <summary>
        /// Owner-draws column 0: background, a focus rectangle when selected, then the text. The
        /// swatch is inset 3 pixels. It is filled first with the palette's BackColor and then with
        /// the property color, so a translucent color shows as it would over that background, and
        /// it gets a black outline.
        /// </summary>
        private void paletteList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                e.DrawBackground();
                if ((e.ItemState & ListViewItemStates.Selected) == ListViewItemStates.Selected)
                    e.DrawFocusRectangle(e.Item.Bounds);
                e.DrawText();

                using (SolidBrush brush = new SolidBrush(editPalette.BackColor))
                {
                    e.Graphics.FillRectangle(brush,
                                             e.Bounds.X + 3,
                                             e.Bounds.Y + 3,
                                             iconWidth,
                                             e.Bounds.Height - 6);
                    brush.Color = ((ColorPropertyValue)e.Item.Tag).GetColorValue();
                    e.Graphics.FillRectangle(brush,
                                             e.Bounds.X + 3,
                                             e.Bounds.Y + 3,
                                             iconWidth,
                                             e.Bounds.Height - 6);
                }
                using (Pen p = new Pen(Color.Black, 1.0f))
                    e.Graphics.DrawRectangle(p,
                                             e.Bounds.X + 3,
                                             e.Bounds.Y + 3,
                                             iconWidth,
                                             e.Bounds.Height - 6);
            }
        }

        /// <summary>
        /// Draws only the header text over the default header area.
        /// </summary>
        private void paletteList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawText();
        }

        /// <summary>
        /// Combo item wrapper whose ToString is the displayed text: "[ ]" for an unnamed palette,
        /// the modified format when IsModified is set, otherwise the name. Changing IsModified
        /// changes nothing on screen until resetPresetsCombo re-adds the items.
        /// </summary>
        private class Preset
        {
            internal ColorPalette ColorPalette { get; set; }
            internal bool IsModified { get; set; }

            public override string ToString()
            {
                return String.IsNullOrEmpty(ColorPalette.PresetName)
                     ? "[ ]"
                     : IsModified
                     ? String.Format(AdResources.AdColorPaletteForm_Preset_Modified, ColorPalette.PresetName)
                     : ColorPalette.PresetName;
            }
        }

        /// <summary>
        /// InitializeComponent never assigns this container, so Dispose(bool) has nothing from it
        /// to dispose.
        /// </summary>
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the presets bar on top, the owner-drawn list and the mode and spread
        /// controls in a two-column table, and the buttons at the bottom flowing right to left.
        /// Both track bars run 0–14 with a default of 7 to match spreads, and Enter and Esc map to
        /// Accept and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            colorDialog = new ColorDialog();
            restorePresetLabel = new Label();
            presetsGroup = new GroupBox();
            presetsFlow = new FlowLayoutPanel();
            restorePresetCombo = new ComboBox();
            deleteSelectedPreset = new Button();
            savePreset = new Button();
            paletteList = new ListView();
            buttonFlow = new FlowLayoutPanel();
            cancelButton = new Button();
            okButton = new Button();
            revertButton = new Button();
            loadDefaults = new Button();
            centerTable = new TableLayoutPanel();
            auxControlFlow = new FlowLayoutPanel();
            transformFlow = new FlowLayoutPanel();
            transformLabel = new Label();
            hsl = new RadioButton();
            hsb = new RadioButton();
            brightnessSpreadLabel = new Label();
            brightnessSpread = new TrackBar();
            alphaSpreadLabel = new Label();
            alphaSpread = new TrackBar();
            presetsGroup.SuspendLayout();
            presetsFlow.SuspendLayout();
            buttonFlow.SuspendLayout();
            centerTable.SuspendLayout();
            auxControlFlow.SuspendLayout();
            transformFlow.SuspendLayout();
            ((ISupportInitialize)brightnessSpread).BeginInit();
            ((ISupportInitialize)alphaSpread).BeginInit();
            SuspendLayout();
            // 
            // colorDialog
            // 
            colorDialog.AnyColor = true;
            colorDialog.FullOpen = true;
            // 
            // restorePresetLabel
            // 
            restorePresetLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            restorePresetLabel.AutoSize = true;
            restorePresetLabel.Location = new Point(3, 8);
            restorePresetLabel.Name = "restorePresetLabel";
            restorePresetLabel.Size = new Size(107, 13);
            restorePresetLabel.TabIndex = 0;
            restorePresetLabel.Text = "Load a saved preset:";
            // 
            // presetsGroup
            // 
            presetsGroup.AutoSize = true;
            presetsGroup.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            presetsGroup.Controls.Add(presetsFlow);
            presetsGroup.Dock = DockStyle.Top;
            presetsGroup.Location = new Point(6, 6);
            presetsGroup.Name = "presetsGroup";
            presetsGroup.Size = new Size(651, 48);
            presetsGroup.TabIndex = 0;
            presetsGroup.TabStop = false;
            presetsGroup.Text = "Preset Palettes";
            // 
            // presetsFlow
            // 
            presetsFlow.AutoSize = true;
            presetsFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            presetsFlow.Controls.Add(restorePresetLabel);
            presetsFlow.Controls.Add(restorePresetCombo);
            presetsFlow.Controls.Add(deleteSelectedPreset);
            presetsFlow.Controls.Add(savePreset);
            presetsFlow.Dock = DockStyle.Fill;
            presetsFlow.Location = new Point(3, 16);
            presetsFlow.Name = "presetsFlow";
            presetsFlow.Size = new Size(645, 29);
            presetsFlow.TabIndex = 0;
            // 
            // restorePresetCombo
            // 
            restorePresetCombo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            restorePresetCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            restorePresetCombo.FormattingEnabled = true;
            restorePresetCombo.Location = new Point(116, 4);
            restorePresetCombo.MaxDropDownItems = 100;
            restorePresetCombo.Name = "restorePresetCombo";
            restorePresetCombo.Size = new Size(190, 21);
            restorePresetCombo.TabIndex = 1;
            // 
            // deleteSelectedPreset
            // 
            deleteSelectedPreset.AutoSize = true;
            deleteSelectedPreset.Location = new Point(312, 3);
            deleteSelectedPreset.Name = "deleteSelectedPreset";
            deleteSelectedPreset.Size = new Size(160, 23);
            deleteSelectedPreset.TabIndex = 2;
            deleteSelectedPreset.Text = "Delete Selected Preset ...";
            deleteSelectedPreset.UseVisualStyleBackColor = true;
            // 
            // savePreset
            // 
            savePreset.AutoSize = true;
            savePreset.Location = new Point(478, 3);
            savePreset.Name = "savePreset";
            savePreset.Size = new Size(132, 23);
            savePreset.TabIndex = 3;
            savePreset.Text = "Save Current Settings ...";
            savePreset.UseVisualStyleBackColor = true;
            // 
            // paletteList
            // 
            paletteList.Dock = DockStyle.Fill;
            paletteList.FullRowSelect = true;
            paletteList.GridLines = true;
            paletteList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            paletteList.Location = new Point(3, 12);
            paletteList.MultiSelect = false;
            paletteList.Name = "paletteList";
            paletteList.OwnerDraw = true;
            paletteList.Size = new Size(480, 406);
            paletteList.TabIndex = 0;
            paletteList.UseCompatibleStateImageBehavior = false;
            paletteList.View = View.Details;
            // 
            // buttonFlow
            // 
            buttonFlow.AutoSize = true;
            buttonFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonFlow.Controls.Add(cancelButton);
            buttonFlow.Controls.Add(okButton);
            buttonFlow.Controls.Add(revertButton);
            buttonFlow.Controls.Add(loadDefaults);
            buttonFlow.Dock = DockStyle.Bottom;
            buttonFlow.FlowDirection = FlowDirection.RightToLeft;
            buttonFlow.Location = new Point(6, 484);
            buttonFlow.Name = "buttonFlow";
            buttonFlow.Size = new Size(651, 29);
            buttonFlow.TabIndex = 2;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            cancelButton.AutoSize = true;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(573, 3);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            okButton.AutoSize = true;
            okButton.Location = new Point(492, 3);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 2;
            okButton.Text = "Accept";
            okButton.UseVisualStyleBackColor = true;
            // 
            // revertButton
            // 
            revertButton.AutoSize = true;
            revertButton.Location = new Point(399, 3);
            revertButton.Margin = new Padding(3, 3, 15, 3);
            revertButton.Name = "revertButton";
            revertButton.Size = new Size(75, 23);
            revertButton.TabIndex = 1;
            revertButton.Text = "Revert";
            revertButton.UseVisualStyleBackColor = true;
            // 
            // loadDefaults
            // 
            loadDefaults.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            loadDefaults.AutoSize = true;
            loadDefaults.Location = new Point(298, 3);
            loadDefaults.Margin = new Padding(3, 3, 15, 3);
            loadDefaults.Name = "loadDefaults";
            loadDefaults.Size = new Size(83, 23);
            loadDefaults.TabIndex = 0;
            loadDefaults.Text = "Load Defaults";
            loadDefaults.UseVisualStyleBackColor = true;
            // 
            // centerTable
            // 
            centerTable.AutoSize = true;
            centerTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            centerTable.ColumnCount = 2;
            centerTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            centerTable.ColumnStyles.Add(new ColumnStyle());
            centerTable.Controls.Add(paletteList, 0, 0);
            centerTable.Controls.Add(auxControlFlow, 1, 0);
            centerTable.Dock = DockStyle.Fill;
            centerTable.Location = new Point(6, 54);
            centerTable.Name = "centerTable";
            centerTable.Padding = new Padding(0, 9, 0, 9);
            centerTable.RowCount = 1;
            centerTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            centerTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            centerTable.Size = new Size(651, 430);
            centerTable.TabIndex = 1;
            // 
            // auxControlFlow
            // 
            auxControlFlow.AutoSize = true;
            auxControlFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            auxControlFlow.Controls.Add(transformFlow);
            auxControlFlow.Controls.Add(brightnessSpreadLabel);
            auxControlFlow.Controls.Add(brightnessSpread);
            auxControlFlow.Controls.Add(alphaSpreadLabel);
            auxControlFlow.Controls.Add(alphaSpread);
            auxControlFlow.FlowDirection = FlowDirection.TopDown;
            auxControlFlow.Location = new Point(495, 12);
            auxControlFlow.Margin = new Padding(9, 3, 3, 3);
            auxControlFlow.Name = "auxControlFlow";
            auxControlFlow.Size = new Size(153, 194);
            auxControlFlow.TabIndex = 1;
            auxControlFlow.WrapContents = false;
            // 
            // transformFlow
            // 
            transformFlow.AutoSize = true;
            transformFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            transformFlow.Controls.Add(transformLabel);
            transformFlow.Controls.Add(hsl);
            transformFlow.Controls.Add(hsb);
            transformFlow.Location = new Point(3, 9);
            transformFlow.Margin = new Padding(3, 9, 3, 15);
            transformFlow.Name = "transformFlow";
            transformFlow.Size = new Size(147, 36);
            transformFlow.TabIndex = 0;
            // 
            // transformLabel
            // 
            transformLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            transformLabel.AutoSize = true;
            transformFlow.SetFlowBreak(transformLabel, true);
            transformLabel.Location = new Point(3, 0);
            transformLabel.Name = "transformLabel";
            transformLabel.Size = new Size(141, 13);
            transformLabel.TabIndex = 0;
            transformLabel.Text = "Color transformation method:";
            // 
            // hsl
            // 
            hsl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            hsl.AutoSize = true;
            hsl.Location = new Point(15, 16);
            hsl.Margin = new Padding(15, 3, 3, 3);
            hsl.Name = "hsl";
            hsl.Size = new Size(46, 17);
            hsl.TabIndex = 1;
            hsl.TabStop = true;
            hsl.Text = "HSL";
            hsl.UseVisualStyleBackColor = true;
            // 
            // hsb
            // 
            hsb.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            hsb.AutoSize = true;
            hsb.Location = new Point(67, 16);
            hsb.Name = "hsb";
            hsb.Size = new Size(47, 17);
            hsb.TabIndex = 2;
            hsb.TabStop = true;
            hsb.Text = "HSB";
            hsb.UseVisualStyleBackColor = true;
            // 
            // brightnessSpreadLabel
            // 
            brightnessSpreadLabel.AutoSize = true;
            brightnessSpreadLabel.Location = new Point(3, 60);
            brightnessSpreadLabel.Name = "brightnessSpreadLabel";
            brightnessSpreadLabel.Size = new Size(94, 13);
            brightnessSpreadLabel.TabIndex = 1;
            brightnessSpreadLabel.Text = "Brightness spread:";
            // 
            // brightnessSpread
            // 
            brightnessSpread.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            brightnessSpread.LargeChange = 1;
            brightnessSpread.Location = new Point(15, 76);
            brightnessSpread.Margin = new Padding(15, 3, 15, 9);
            brightnessSpread.Maximum = 14;
            brightnessSpread.Name = "brightnessSpread";
            brightnessSpread.Size = new Size(123, 45);
            brightnessSpread.TabIndex = 2;
            brightnessSpread.TickFrequency = 7;
            brightnessSpread.TickStyle = TickStyle.TopLeft;
            brightnessSpread.Value = 7;
            // 
            // alphaSpreadLabel
            // 
            alphaSpreadLabel.AutoSize = true;
            alphaSpreadLabel.Location = new Point(3, 130);
            alphaSpreadLabel.Name = "alphaSpreadLabel";
            alphaSpreadLabel.Size = new Size(72, 13);
            alphaSpreadLabel.TabIndex = 3;
            alphaSpreadLabel.Text = "Alpha spread:";
            // 
            // alphaSpread
            // 
            alphaSpread.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            alphaSpread.LargeChange = 1;
            alphaSpread.Location = new Point(15, 146);
            alphaSpread.Margin = new Padding(15, 3, 15, 3);
            alphaSpread.Maximum = 14;
            alphaSpread.Name = "alphaSpread";
            alphaSpread.Size = new Size(123, 45);
            alphaSpread.TabIndex = 4;
            alphaSpread.TickFrequency = 7;
            alphaSpread.TickStyle = TickStyle.TopLeft;
            alphaSpread.Value = 7;
            // 
            // AdColorPaletteForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(663, 519);
            Controls.Add(centerTable);
            Controls.Add(buttonFlow);
            Controls.Add(presetsGroup);
            Name = "AdColorPaletteForm";
            Padding = new Padding(6);
            Text = "Color Palette Editor";
            presetsGroup.ResumeLayout(false);
            presetsGroup.PerformLayout();
            presetsFlow.ResumeLayout(false);
            presetsFlow.PerformLayout();
            buttonFlow.ResumeLayout(false);
            buttonFlow.PerformLayout();
            centerTable.ResumeLayout(false);
            centerTable.PerformLayout();
            auxControlFlow.ResumeLayout(false);
            auxControlFlow.PerformLayout();
            transformFlow.ResumeLayout(false);
            transformFlow.PerformLayout();
            ((ISupportInitialize)brightnessSpread).EndInit();
            ((ISupportInitialize)alphaSpread).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private ColorDialog colorDialog;
        private Label restorePresetLabel;
        private GroupBox presetsGroup;
        private FlowLayoutPanel presetsFlow;
        private ComboBox restorePresetCombo;
        private Button deleteSelectedPreset;
        private Button savePreset;
        private ListView paletteList;
        private FlowLayoutPanel buttonFlow;
        private Button cancelButton;
        private Button okButton;
        private TableLayoutPanel centerTable;
        private FlowLayoutPanel auxControlFlow;
        private Label brightnessSpreadLabel;
        private TrackBar brightnessSpread;
        private Label alphaSpreadLabel;
        private TrackBar alphaSpread;
        private FlowLayoutPanel transformFlow;
        private Label transformLabel;
        private RadioButton hsl;
        private RadioButton hsb;
        private Button revertButton;
        private Button loadDefaults;
    }
}
