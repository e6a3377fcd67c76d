/*
 * Provides a settings dialog with two tabs: keyboard shortcuts for actions and saved views, and
 * modifier keys for chart mouse gestures. Keyboard edits are applied to Ad.AdShortcutKeys at once,
 * and each changed target's original keys are kept in modifiedShortcuts so Undo and Cancel can put
 * them back. Mouse edits live only in the checkboxes until OK validates them and saves them
 * through MouseGestures.SaveModifiers. Each tab page's Tag holds a bool "changed" flag that drives
 * the Undo button when tabs switch. The constructor must fill the Tags and the list before any tab
 * change or checkbox event reads them.
 */
#region Using declarations
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys.MouseGestures;
using MouseGestures = Com.AuctionDashboard.UI.Forms.AdShortcutKeys.MouseGestures;
using Com.AuctionDashboard.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
#endregion

namespace Com.AuctionDashboard.UI.Forms
{
	/// <summary>
	/// Edits keyboard shortcuts and mouse gesture modifiers for one dashboard instance, passed as
	/// Ad.
	/// </summary>
	internal class AdShortcutKeysForm : Form
	{
		/// <summary>
		/// Source of the actions, saved views, shortcut registry and chart form that the dialog
		/// edits.
		/// </summary>
		private readonly NinjaTrader.Indicator.AuctionDashboard Ad;
		/// <summary>
		/// Category name mapped to the shortcut targets listed under it; sorted by key, so the list
		/// groups appear in name order.
		/// </summary>
		private readonly SortedDictionary<string, List<AdShortcutKeys.IShortcutKeysTarget>> shortcutCategories;

		internal AdShortcutKeysForm(NinjaTrader.Indicator.AuctionDashboard ad)
		{
			Ad = ad;
			shortcutCategories = Ad.AdActions.GetAllNestedAdActionInstances();
			var emptyCategories = new List<string>();
			foreach (var category in shortcutCategories)
			{
				// Iterates a copy because targets are removed from the same list inside the loop.
				foreach (AdShortcutKeys.IShortcutKeysTarget target in category.Value.ToArray())
				{
					if (!((AdAction)target).IsShortcutKeysTarget)
						category.Value.Remove(target);
				}
				if (category.Value.Count == 0)
					emptyCategories.Add(category.Key);
			}
			// Empty categories are removed after the outer loop, because the dictionary can't
			// change while it is being enumerated.
			foreach (string category in emptyCategories)
				shortcutCategories.Remove(category);

			// Dictionary.Add throws if an action category already uses the views header text as
			// its name.
			shortcutCategories.Add(AdResources.Views_Category_HeaderText, new List<AdShortcutKeys.IShortcutKeysTarget>(Ad.AdPropertyViews.PropertyViews));

			// Must run before the columns below are built, since their widths come from the list's
			// width. For example, a 500-pixel list gets 500/5*3 = 300 for the action column and
			// 500/5*2-38 = 162 for the shortcut column, with integer division done first.
			InitializeComponent();

			Icon = AdResources.Icon_AdSettings;

			// the shortcut column fills the remaining width of the list
			var extraTextColumn = new ColumnHeader() { Width = shortcutList.Width / 5 * 2 - 38, Text = AdResources.AdShortcutKeys_ShortcutHeader_Text };

			// now add the columns in order
			shortcutList.Columns.AddRange(new ColumnHeader[] { new ColumnHeader() { Text = AdResources.AdShortcutKeys_ActionHeader_Text, Width = shortcutList.Width / 5 * 3 }, extraTextColumn });

			// One ListViewGroup per category. Items within a group are ordered by the list's
			// ascending Sorting.
			foreach (var category in shortcutCategories)
			{
				ListViewGroup listViewGroup = new ListViewGroup(category.Key);
				shortcutList.Groups.Add(listViewGroup);

				foreach (AdShortcutKeys.IShortcutKeysTarget target in category.Value.ToArray())
				{
					ListViewItem listViewItem;
					// Actions show their Text and saved views their Name. Any other target type
					// gets no row.
					if (target is AdAction)
					{
						var action = (AdAction)target;
						listViewItem = new ListViewItem(action.Text, listViewGroup) { ToolTipText = action.ToolTipText };
					}
					else if (target is AdPropertyView)
					{
						var view = (AdPropertyView)target;
						listViewItem = new ListViewItem(view.Name, listViewGroup) { ToolTipText = AdResources.ViewsMenu_SavedView_ToolTipText };
					}
					else
					{
						continue;
					}
					// The Tag maps a row back to its target, for popupEditor and for finding a
					// conflicting owner's row in handleEditor.
					listViewItem.Tag = target;

					// An unassigned target (Keys.None) shows an empty cell rather than converter
					// text.
					if (target.ShortcutKeys == Keys.None)
						listViewItem.SubItems.Add("");
					else
						listViewItem.SubItems.Add(new KeysConverter().ConvertToString(target.ShortcutKeys));

					shortcutList.Items.Add(listViewItem);
				}
			}

			// The Tags must hold bools before handleTabChanged runs, since it casts them directly.
			keysTabPage.Tag = false;

			mouseTabPage.Tag = false;

			// Setting the checkboxes fires mouseGesture_CheckedChanged for each change.
			// initializeMouseTab clears mouseTabPage.Tag afterwards, so loading doesn't count as
			// an edit.
			initializeMouseTab();

			deleteAllShortcutsButton.Enabled = tabControl.SelectedTab == keysTabPage;
			undoTabChangesButton.Enabled = false;
			resetMouseDefaultsButton.Enabled = !isMouseTabAtDefaults();
		}

		/// <summary>
		/// Field initializers run before the constructor body, so these hold the gesture modifiers
		/// as they were when the dialog opened. They are the baseline for Undo and for
		/// isMouseTabAtInitial.
		/// </summary>
		private IMouseGestureModifiers popUpContextModifiers = MouseGestures.GetModifiers(MouseGesture.PopUpContextMenu);
		private IMouseGestureModifiers addElementModifiers = MouseGestures.GetModifiers(MouseGesture.AddElementAtPrice);
		private IMouseGestureModifiers addCompositeElementModifiers = MouseGestures.GetModifiers(MouseGesture.AddCompositeElementAtPrice);
		private IMouseGestureModifiers zoomTimeModifiers = MouseGestures.GetModifiers(MouseGesture.MouseWheelTimeZoom);
		private IMouseGestureModifiers zoomPriceModifiers = MouseGestures.GetModifiers(MouseGesture.MouseWheelPriceZoom);
		private IMouseGestureModifiers shiftPriceModifiers = MouseGestures.GetModifiers(MouseGesture.MouseWheelPriceShift);

		/// <summary>
		/// Defaults used by the reset button and by isMouseTabAtDefaults.
		/// </summary>
		private IMouseGestureModifiers popUpContextDefaultModifiers = MouseGestures.GetDefaultModifiers(MouseGesture.PopUpContextMenu);
		private IMouseGestureModifiers addElementDefaultModifiers = MouseGestures.GetDefaultModifiers(MouseGesture.AddElementAtPrice);
		private IMouseGestureModifiers addCompositeElementDefaultModifiers = MouseGestures.GetDefaultModifiers(MouseGesture.AddCompositeElementAtPrice);
		private IMouseGestureModifiers zoomTimeDefaultModifiers = MouseGestures.GetDefaultModifiers(MouseGesture.MouseWheelTimeZoom);
		private IMouseGestureModifiers zoomPriceDefaultModifiers = MouseGestures.GetDefaultModifiers(MouseGesture.MouseWheelPriceZoom);
		private IMouseGestureModifiers shiftPriceDefaultModifiers = MouseGestures.GetDefaultModifiers(MouseGesture.MouseWheelPriceShift);

		/// <summary>
		/// Keyboard targets changed in this session, each with the keys it had before its first
		/// change. At most one entry per target, enforced by modifiedActionsContainsAction.
		/// </summary>
		readonly List<ModifiedShortcut> modifiedShortcuts = new List<ModifiedShortcut>();

		/// <summary>
		/// Unsubscribes every entry's PropertyChanged handler without restoring keys. Restoring
		/// happens in cancelButton_Click before Close.
		/// </summary>
		private void AdShortcutKeysForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			clearModifiedActions();
			Dispose();
		}

		/// <summary>
		/// Asks for confirmation, removes every shortcut, then drops the undo records so neither
		/// Undo nor Cancel can bring them back. Every row's shortcut cell is blanked to match.
		/// </summary>
		private void deleteAllShortcutsButton_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(this, $"Please confirm: permanently delete all Auction Dashboard™ shortcuts? This cannot be cancelled or undone.", "Confirm Remove All Shortcuts", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
				return;

			Ad.AdShortcutKeys.RemoveAllShortcuts();
			clearModifiedActions();
			foreach (ListViewItem item in shortcutList.Items)
				item.SubItems[1].Text = "";
			keysTabPage.Tag = false;
			undoTabChangesButton.Enabled = false;
		}

		/// <summary>
		/// Undo acts only on the visible tab. The keys tab restores the recorded originals; the
		/// mouse tab reloads the opening snapshot into the checkboxes.
		/// </summary>
		private void undoTabChangesButton_Click(object sender, EventArgs e)
		{
			if (tabControl.SelectedTab == keysTabPage)
			{
				undoModifiedActions();
			}
			else if (tabControl.SelectedTab == mouseTabPage)
			{
				initializeMouseTab();
			}
			undoTabChangesButton.Enabled = false;
		}

		/// <summary>
		/// Restores keyboard shortcuts. Mouse checkbox changes are simply dropped, since they were
		/// never saved.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			undoModifiedActions();

			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// If validation fails the dialog stays open. Keyboard changes were already applied when
		/// made, so only the mouse settings are saved here.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (!validateMouseTab())
				return;

			saveMouseKeys();

			DialogResult = DialogResult.OK;
			Close();
		}

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			handleTabChanged();
		}

		/// <summary>
		/// Re-derives button states for the newly selected tab from its Tag flag.
		/// </summary>
		private void handleTabChanged()
		{
			deleteAllShortcutsButton.Enabled = tabControl.SelectedTab == keysTabPage;
			undoTabChangesButton.Enabled = (bool)tabControl.SelectedTab.Tag;
		}

		/// <summary>
		/// Entries are disposed only after all keys are restored, so their handlers are still
		/// subscribed to any PropertyChanged raised by SetShortcutKeys and can refresh their rows.
		/// </summary>
		private void undoModifiedActions()
		{
			foreach (var action in modifiedShortcuts)
			{
				Ad.AdShortcutKeys.SetShortcutKeys(action.ShortcutKeysTarget, action.OriginalKeys);
			}

			clearModifiedActions();
			keysTabPage.Tag = false;
		}

		private void clearModifiedActions()
		{
			foreach (ModifiedShortcut action in modifiedShortcuts)
				action.Dispose();

			modifiedShortcuts.Clear();
		}

		/// <summary>
		/// Compares by reference, target against each recorded target.
		/// </summary>
		private bool modifiedActionsContainsAction(AdShortcutKeys.IShortcutKeysTarget target)
		{
			foreach (var action in modifiedShortcuts)
			{
				if (action.ShortcutKeysTarget == target)
					return true;
			}
			return false;
		}

		private void shortcutList_ItemActivate(object sender, EventArgs e)
		{
			popupEditor();
		}

		/// <summary>
		/// Nothing happens without a selection. Otherwise the first selected row's target and
		/// shortcut cell go to the editor.
		/// </summary>
		private void popupEditor()
		{
			if (shortcutList.SelectedItems == null || shortcutList.SelectedItems.Count == 0 || shortcutList.SelectedItems[0].SubItems == null || shortcutList.SelectedItems[0].SubItems.Count == 0)
				return;

			var item = shortcutList.SelectedItems[0];
			var shortcutItem = item.SubItems[1];
			var target = (AdShortcutKeys.IShortcutKeysTarget)item.Tag;

			handleEditor(target.ShortcutKeys, target, shortcutItem);
		}

		/// <summary>
		/// The keys argument is the selection the editor starts from: the target's current keys, or
		/// the conflicting keys when the editor reopens. Keys.None opens an empty editor.
		/// </summary>
		private void handleEditor(Keys keys, AdShortcutKeys.IShortcutKeysTarget target, ListViewItem.ListViewSubItem shortcutItem)
		{
			AdShortcutKeyEditorForm editor;
			if (keys != Keys.None)
				editor = new AdShortcutKeyEditorForm(keys, AdResources.Icon_AdSettings);
			else
				editor = new AdShortcutKeyEditorForm(AdResources.Icon_AdSettings);

			// If registering the editor with the dashboard fails, the editor is not shown and
			// nothing changes.
			if (!Ad.AdDisposeOnTermination(editor, true)) return;
			var result = editor.ShowDialog(this);
			var chosenKeys = editor.ChosenKeys;
			// ChosenKeys is read before the editor is unregistered.
			Ad.AdDisposeOnTermination(editor, false);

			if (result == DialogResult.OK)
			{
				// Picking the keys the target already has is a no-op.
				if (target.ShortcutKeys == chosenKeys)
					return;

				// detect assignment conflict before assignment
				if (chosenKeys != Keys.None
					&& Ad.AdShortcutKeys.TryGetOwner(chosenKeys, out AdShortcutKeys.IShortcutKeysTarget owner))
				{
					// Keys already owned by this same target need no reassignment.
					if (owner == target)
						return;

					// The placeholders are category and item name. An action owner shows its
					// category from AdActions; a saved view owner shows the views header.
					string message = "This shortcut is already assigned to: {0} / {1}. Do you want to remove it from that action and assign it to this one?";
					if (owner is AdAction ownerAction)
					{
						message = string.Format(message, Ad.AdActions.GetAdActionCategoryName(owner.GetType()), ownerAction.Text);
					}
					else if (owner is AdPropertyView ownerView)
					{
						message = string.Format(message, AdResources.Views_Category_HeaderText, ownerView.Name);
					}
					// Yes reassigns and goes on below. No reopens the editor. Cancel drops the
					// choice.
					var subResult = MessageBox.Show(this, message, "Confirm Reassign Shortcut", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
					if (subResult == DialogResult.Cancel)
					{
						return;
					}
					else if (subResult == DialogResult.No)
					{
						// reopen the editor to choose another shortcut, then return
						BeginInvoke((MethodInvoker)(()=>handleEditor(chosenKeys, target, shortcutItem)));
						// Returning here keeps the conflicting keys unassigned. The queued call
						// reopens the editor with them preselected once this call has unwound.
						return;
					}

					// The owner is recorded with its current keys so Undo or Cancel gives them
					// back. Its row is found through the Tag, and an owner with no row is not
					// recorded.
					if (!modifiedActionsContainsAction(owner))
					{
						foreach (ListViewItem ownerItem in shortcutList.Items)
						{
							if (ownerItem.Tag == owner)
								modifiedShortcuts.Add(new ModifiedShortcut(owner.ShortcutKeys, owner, ownerItem.SubItems[1], Ad));
						}
					}
				}

				// commit the new shortcut for saving
				shortcutItem.Text = chosenKeys == Keys.None ? "" : (new KeysConverter().ConvertToString(chosenKeys));

				// Only the first change per target is recorded. For example, Ctrl+A changed to
				// Ctrl+B and then to Ctrl+C still undoes to Ctrl+A.
				if (!modifiedActionsContainsAction(target))
					modifiedShortcuts.Add(new ModifiedShortcut(target.ShortcutKeys, target, shortcutItem, Ad));
				// Applied at once. The owner loses these keys through the registry, and its
				// recorded entry refreshes its row.
				Ad.AdShortcutKeys.SetShortcutKeys(target, chosenKeys);

				undoTabChangesButton.Enabled = true;
				// Marks the keys tab as changed, so returning to it re-enables Undo.
				keysTabPage.Tag = true;
			}
		}

		/// <summary>
		/// Keeps one target's original keys and its list cell. It subscribes to registry changes
		/// when constructed and must be disposed to unsubscribe.
		/// </summary>
		private class ModifiedShortcut : IDisposable
		{
			private readonly NinjaTrader.Indicator.AuctionDashboard Ad;
			readonly internal Keys OriginalKeys;
			readonly internal AdShortcutKeys.IShortcutKeysTarget ShortcutKeysTarget;
			readonly internal ListViewItem.ListViewSubItem ShortcutItem;

			internal ModifiedShortcut(Keys originalKeys, AdShortcutKeys.IShortcutKeysTarget shortcutKeysTarget, ListViewItem.ListViewSubItem shortcutItem, NinjaTrader.Indicator.AuctionDashboard ad)
			{
				OriginalKeys = originalKeys;
				ShortcutKeysTarget = shortcutKeysTarget;
				ShortcutItem = shortcutItem;
				Ad = ad;
				ad.AdShortcutKeys.PropertyChanged += handleShortcutKeysChanged;
			}

			private void handleShortcutKeysChanged(object sender, AdPropertyChangedEventArgs e)
			{
				// Ignores other property changes. The cast relies on "ShortcutKeys" notifications
				// carrying ShortcutKeysEventArgs.
				if (e.State != "ShortcutKeys")
					return;
				var shortcutKeysEventArgs = (AdShortcutKeys.ShortcutKeysEventArgs)e;
				// Refreshes the cell when this target gains or loses keys, for example when a
				// reassignment takes keys from it. The update is marshalled to the UI thread.
				if (shortcutKeysEventArgs.AddedOwner == ShortcutKeysTarget || shortcutKeysEventArgs.RemovedOwner == ShortcutKeysTarget)
					Ad.AdEvents.InvokeOrBeginInvokeOnUi(()=> ShortcutItem.Text = (ShortcutKeysTarget.ShortcutKeys == Keys.None) ? "" : (new KeysConverter().ConvertToString(ShortcutKeysTarget.ShortcutKeys)));
			}

			/// <summary>
			/// Detaches the handler that the constructor attached.
			/// </summary>
			public void Dispose()
			{
				Ad.AdShortcutKeys.PropertyChanged -= handleShortcutKeysChanged;
			}
		}

		/// <summary>
		/// Loads the opening snapshot, not the defaults. Each Checked change fires
		/// mouseGesture_CheckedChanged, so the Tag is cleared last.
		/// </summary>
		private void initializeMouseTab()
		{
			popUpContextControl.Checked = popUpContextModifiers.Control;
			popUpContextShift.Checked = popUpContextModifiers.Shift;
			popUpContextAlt.Checked = popUpContextModifiers.Alt;

			addElementControl.Checked = addElementModifiers.Control;
			addElementShift.Checked = addElementModifiers.Shift;
			addElementAlt.Checked = addElementModifiers.Alt;

			addCompositeElementControl.Checked = addCompositeElementModifiers.Control;
			addCompositeElementShift.Checked = addCompositeElementModifiers.Shift;
			addCompositeElementAlt.Checked = addCompositeElementModifiers.Alt;

			zoomTimeControl.Checked = zoomTimeModifiers.Control;
			zoomTimeShift.Checked = zoomTimeModifiers.Shift;
			zoomTimeAlt.Checked = zoomTimeModifiers.Alt;

			zoomPriceControl.Checked = zoomPriceModifiers.Control;
			zoomPriceShift.Checked = zoomPriceModifiers.Shift;
			zoomPriceAlt.Checked = zoomPriceModifiers.Alt;

			shiftPriceControl.Checked = shiftPriceModifiers.Control;
			shiftPriceShift.Checked = shiftPriceModifiers.Shift;
			shiftPriceAlt.Checked = shiftPriceModifiers.Alt;

			resetMouseDefaultsButton.Enabled = !isMouseTabAtDefaults();
			mouseTabPage.Tag = false;
		}

		/// <summary>
		/// Only the checkboxes change. Nothing is saved until OK passes validation.
		/// </summary>
		private void resetMouseTabToDefaults()
		{
			popUpContextControl.Checked = popUpContextDefaultModifiers.Control;
			popUpContextShift.Checked = popUpContextDefaultModifiers.Shift;
			popUpContextAlt.Checked = popUpContextDefaultModifiers.Alt;

			addElementControl.Checked = addElementDefaultModifiers.Control;
			addElementShift.Checked = addElementDefaultModifiers.Shift;
			addElementAlt.Checked = addElementDefaultModifiers.Alt;

			addCompositeElementControl.Checked = addCompositeElementDefaultModifiers.Control;
			addCompositeElementShift.Checked = addCompositeElementDefaultModifiers.Shift;
			addCompositeElementAlt.Checked = addCompositeElementDefaultModifiers.Alt;

			zoomTimeControl.Checked = zoomTimeDefaultModifiers.Control;
			zoomTimeShift.Checked = zoomTimeDefaultModifiers.Shift;
			zoomTimeAlt.Checked = zoomTimeDefaultModifiers.Alt;

			zoomPriceControl.Checked = zoomPriceDefaultModifiers.Control;
			zoomPriceShift.Checked = zoomPriceDefaultModifiers.Shift;
			zoomPriceAlt.Checked = zoomPriceDefaultModifiers.Alt;

			shiftPriceControl.Checked = shiftPriceDefaultModifiers.Control;
			shiftPriceShift.Checked = shiftPriceDefaultModifiers.Shift;
			shiftPriceAlt.Checked = shiftPriceDefaultModifiers.Alt;

			resetMouseDefaultsButton.Enabled = false;
		}

		// Take the keys from the mouse tab and make a mouse gestures keys.
		private Keys getSelectedMouseKeys(bool control, bool shift, bool alt)
		{
			// Builds a flag set from the three boxes. For example, Control and Alt checked give
			// Keys.Control | Keys.Alt, and none checked gives Keys.None.
			return (control ? Keys.Control : Keys.None)
				| (shift ? Keys.Shift : Keys.None)
				| (alt ? Keys.Alt : Keys.None);
		}

		// Does the mouse tab match the defaults?
		private bool isMouseTabAtDefaults()
		{
			// Stops at the first gesture whose boxes differ from its default.
			bool isDefault = true;
			if (getSelectedMouseKeys(popUpContextControl.Checked, popUpContextShift.Checked, popUpContextAlt.Checked) != popUpContextDefaultModifiers.Keys)
				isDefault = false;
			else if (getSelectedMouseKeys(addElementControl.Checked, addElementShift.Checked, addElementAlt.Checked) != addElementDefaultModifiers.Keys)
				isDefault = false;
			else if (getSelectedMouseKeys(addCompositeElementControl.Checked, addCompositeElementShift.Checked, addCompositeElementAlt.Checked) != addCompositeElementDefaultModifiers.Keys)
				isDefault = false;
			else if (getSelectedMouseKeys(zoomTimeControl.Checked, zoomTimeShift.Checked, zoomTimeAlt.Checked) != zoomTimeDefaultModifiers.Keys)
				isDefault = false;
			else if (getSelectedMouseKeys(zoomPriceControl.Checked, zoomPriceShift.Checked, zoomPriceAlt.Checked) != zoomPriceDefaultModifiers.Keys)
				isDefault = false;
			else if (getSelectedMouseKeys(shiftPriceControl.Checked, shiftPriceShift.Checked, shiftPriceAlt.Checked) != shiftPriceDefaultModifiers.Keys)
				isDefault = false;
			return isDefault;
		}

		// Does the mouse tab match the initial state?
		private bool isMouseTabAtInitial()
		{
			// Same check as isMouseTabAtDefaults, but against the snapshot taken when the dialog
			// opened.
			bool isInitial = true;
			if (getSelectedMouseKeys(popUpContextControl.Checked, popUpContextShift.Checked, popUpContextAlt.Checked) != popUpContextModifiers.Keys)
				isInitial = false;
			else if (getSelectedMouseKeys(addElementControl.Checked, addElementShift.Checked, addElementAlt.Checked) != addElementModifiers.Keys)
				isInitial = false;
			else if (getSelectedMouseKeys(addCompositeElementControl.Checked, addCompositeElementShift.Checked, addCompositeElementAlt.Checked) != addCompositeElementModifiers.Keys)
				isInitial = false;
			else if (getSelectedMouseKeys(zoomTimeControl.Checked, zoomTimeShift.Checked, zoomTimeAlt.Checked) != zoomTimeModifiers.Keys)
				isInitial = false;
			else if (getSelectedMouseKeys(zoomPriceControl.Checked, zoomPriceShift.Checked, zoomPriceAlt.Checked) != zoomPriceModifiers.Keys)
				isInitial = false;
			else if (getSelectedMouseKeys(shiftPriceControl.Checked, shiftPriceShift.Checked, shiftPriceAlt.Checked) != shiftPriceModifiers.Keys)
				isInitial = false;
			return isInitial;
		}

		// Are the mouse tab states valid?
		private bool validateMouseTab()
		{
			// cheeck for multiple mouse click gestures with indentical selection of modifier keys
			if (!isClickMutuallyExclusive())
			{
				// Issue a warning for assignment conflict.
				System.Media.SystemSounds.Exclamation.Play();
				// A click conflict blocks OK outright. The later checks run only after this one
				// passes.
				MessageBox.Show(Ad.AdChartForm, "The modifier keys for the mouse click gestures conflict. Each gesture must have a unique selection of modifier keys.",
					AdResources.OneClickChartTradingSettingsForm_Invalid_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// Checks the pop-up gesture against the three one-click order gestures as currently
			// stored. A false result is treated as a conflict.
			var ambiguousWithOcct = new ModifierKeys(
				popUpContextControl.Checked, popUpContextShift.Checked, popUpContextAlt.Checked)
				.IsMutuallyExclusive(
					MouseGestures.GetModifiers(MouseGesture.OcctLimitOrder),
					MouseGestures.GetModifiers(MouseGesture.OcctStopOrder),
					MouseGestures.GetModifiers(MouseGesture.OcctStopLimitOrder));

			// The default button is No, so pressing Enter backs out. Only an explicit Yes keeps
			// the conflicting pop-up setting.
			if (!ambiguousWithOcct)
			{
				// Issue a "friendly" warning but allow the user to back up if this was a mistake.
				System.Media.SystemSounds.Exclamation.Play();
				if (MessageBox.Show(Ad.AdChartForm, "The modifier keys for the PopUp mouse click gesture conflicts with the One Click Chart Trading settings. You can " +
					"leave the settings this way; but the Chart Trading will override: the PopUp feature will not function on the Inside Auction while One Click Chart Trading is enabled. " +
					"Do you want to keep these settings?",
					AdResources.OneClickChartTradingSettingsForm_Invalid_Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return false;
			}

			// cheeck for multiple mouse wheel gestures with indentical selection of modifier keys
			bool ambiguousMouseWheel = new ModifierKeys(zoomTimeControl.Checked, zoomTimeShift.Checked, zoomTimeAlt.Checked)
				.IsMutuallyExclusive(
					new ModifierKeys(zoomPriceControl.Checked, zoomPriceShift.Checked, zoomPriceAlt.Checked),
					new ModifierKeys(shiftPriceControl.Checked, shiftPriceShift.Checked, shiftPriceAlt.Checked));

			// A wheel conflict is reported, and returning false keeps the dialog open.
			if (!ambiguousMouseWheel)
			{
				System.Media.SystemSounds.Exclamation.Play();
				MessageBox.Show(Ad.AdChartForm, "The modifier keys for the mouse wheel gestures conflict. Each gesture must have a unique selection of modifier keys.",
					AdResources.OneClickChartTradingSettingsForm_Invalid_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return ambiguousMouseWheel;
		}

		/// <summary>
		/// Covers only the three click gestures among themselves. The one-click trading conflict is
		/// checked separately in validateMouseTab.
		/// </summary>
		private bool isClickMutuallyExclusive()
		{
			// cheeck for multiple mouse click gestures with indentical selection of modifier keys
			return new ModifierKeys(popUpContextControl.Checked, popUpContextShift.Checked, popUpContextAlt.Checked)
				.IsMutuallyExclusive(
					new ModifierKeys(addElementControl.Checked, addElementShift.Checked, addElementAlt.Checked),
					new ModifierKeys(addCompositeElementControl.Checked, addCompositeElementShift.Checked, addCompositeElementAlt.Checked));
		}

		// Save the mouse keys from the mouse tab.
		private void saveMouseKeys()
		{
			// Writes each of the six gestures from its checkboxes. It is called only after
			// validateMouseTab succeeds.
			MouseGestures.SaveModifiers(
				MouseGesture.PopUpContextMenu,
				popUpContextControl.Checked, popUpContextShift.Checked, popUpContextAlt.Checked);
			MouseGestures.SaveModifiers(
				MouseGesture.AddElementAtPrice,
				addElementControl.Checked, addElementShift.Checked, addElementAlt.Checked);
			MouseGestures.SaveModifiers(
				MouseGesture.AddCompositeElementAtPrice,
				addCompositeElementControl.Checked, addCompositeElementShift.Checked, addCompositeElementAlt.Checked);
			MouseGestures.SaveModifiers(
				MouseGesture.MouseWheelTimeZoom,
				zoomTimeControl.Checked, zoomTimeShift.Checked, zoomTimeAlt.Checked);
			MouseGestures.SaveModifiers(
				MouseGesture.MouseWheelPriceZoom,
				zoomPriceControl.Checked, zoomPriceShift.Checked, zoomPriceAlt.Checked);
			MouseGestures.SaveModifiers(
				MouseGesture.MouseWheelPriceShift,
				shiftPriceControl.Checked, shiftPriceShift.Checked, shiftPriceAlt.Checked);
		}

		/// <summary>
		/// Shared by all 18 gesture checkboxes. The Tag mirrors the Undo state so handleTabChanged
		/// can restore it when the user returns to this tab.
		/// </summary>
		private void mouseGesture_CheckedChanged(object sender, EventArgs e)
		{
			resetMouseDefaultsButton.Enabled = !isMouseTabAtDefaults();
			undoTabChangesButton.Enabled = !isMouseTabAtInitial();
			mouseTabPage.Tag = undoTabChangesButton.Enabled;
		}

		/// <summary>
		/// Setting the defaults fires the checkbox handler. Undo is then recomputed against the
		/// opening snapshot, not the defaults.
		/// </summary>
		private void resetMouseDefaultsButton_Click(object sender, EventArgs e)
		{
			resetMouseTabToDefaults();
			undoTabChangesButton.Enabled = !isMouseTabAtInitial();
			mouseTabPage.Tag = undoTabChangesButton.Enabled;
		}

		/// <summary>
		/// Opens the one-click chart trading settings, where the conflicts warned about in
		/// validateMouseTab can be changed.
		/// </summary>
		private void occtButtom_Click(object sender, EventArgs e)
		{
			AdAction action = Ad.AdActions.GetAction(typeof(AdActions.OneClickChartTrading_Settings));
			action.Run();
		}

		/// <summary>
		/// Releases designer components when disposing. The base Form disposes the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private IContainer components;
		private ListView shortcutList;
		private Label infoLabel;
		private TableLayoutPanel mainTable;
		private FlowLayoutPanel buttonFlow;
		private Button cancelButton;
		private Button okButton;
		private Button deleteAllShortcutsButton;
		private TabControl tabControl;
		private TabPage keysTabPage;
		private TabPage mouseTabPage;
		private GroupBox chartClicksGroup;
		private TableLayoutPanel chartClicksTable;
		private FlowLayoutPanel chartClicksKeysFlow;
		private Label popUpContextLabel;
		private FlowLayoutPanel popUpContextFlow;
		private CheckBox popUpContextControl;
		private CheckBox popUpContextShift;
		private CheckBox popUpContextAlt;
		private Label addElementLabel;
		private FlowLayoutPanel addElementFlow;
		private CheckBox addElementControl;
		private CheckBox addElementShift;
		private CheckBox addElementAlt;
		private Label addCompositeElementLabel;
		private FlowLayoutPanel addCompositeElementFlow;
		private CheckBox addCompositeElementControl;
		private Label chartClicksInfoLabel;
		private CheckBox addCompositeElementShift;
		private CheckBox addCompositeElementAlt;
		private TableLayoutPanel mouseTable;
		private Button occtButtom;
		private GroupBox mouseWheelGroup;
		private TableLayoutPanel mouseWheelTable;
		private Label mouseWheelInfoLabel;
		private FlowLayoutPanel mouseWheelKeysFlow;
		private Label zoomTimeLabel;
		private FlowLayoutPanel zoomTimeFlow;
		private CheckBox zoomTimeControl;
		private CheckBox zoomTimeShift;
		private CheckBox zoomTimeAlt;
		private Label zoomPriceLabel;
		private FlowLayoutPanel zoomPriceFlow;
		private CheckBox zoomPriceControl;
		private CheckBox zoomPriceShift;
		private CheckBox zoomPriceAlt;
		private Button resetMouseDefaultsButton;
		private Button undoTabChangesButton;
		private Label shiftPriceLabel;
		private FlowLayoutPanel shiftPriceFlow;
		private CheckBox shiftPriceControl;
		private CheckBox shiftPriceShift;
		private CheckBox shiftPriceAlt;

		/// <summary>
		/// Builds the layout from the form's resources and wires all handlers. Because
		/// CheckedChanged is wired here, every later programmatic Checked change runs
		/// mouseGesture_CheckedChanged. AcceptButton and CancelButton make Enter and Esc run
		/// okButton_Click and cancelButton_Click.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = AdResourcesHub.GetComponentResourceManager(typeof(AdShortcutKeysForm));
			shortcutList = new ListView();
			infoLabel = new Label();
			mainTable = new TableLayoutPanel();
			tabControl = new TabControl();
			keysTabPage = new TabPage();
			mouseTabPage = new TabPage();
			mouseTable = new TableLayoutPanel();
			chartClicksGroup = new GroupBox();
			chartClicksTable = new TableLayoutPanel();
			chartClicksKeysFlow = new FlowLayoutPanel();
			popUpContextLabel = new Label();
			popUpContextFlow = new FlowLayoutPanel();
			popUpContextControl = new CheckBox();
			popUpContextShift = new CheckBox();
			popUpContextAlt = new CheckBox();
			addElementLabel = new Label();
			addElementFlow = new FlowLayoutPanel();
			addElementControl = new CheckBox();
			addElementShift = new CheckBox();
			addElementAlt = new CheckBox();
			addCompositeElementLabel = new Label();
			addCompositeElementFlow = new FlowLayoutPanel();
			addCompositeElementControl = new CheckBox();
			addCompositeElementShift = new CheckBox();
			addCompositeElementAlt = new CheckBox();
			occtButtom = new Button();
			chartClicksInfoLabel = new Label();
			mouseWheelGroup = new GroupBox();
			mouseWheelTable = new TableLayoutPanel();
			mouseWheelInfoLabel = new Label();
			mouseWheelKeysFlow = new FlowLayoutPanel();
			zoomTimeLabel = new Label();
			zoomTimeFlow = new FlowLayoutPanel();
			zoomTimeControl = new CheckBox();
			zoomTimeShift = new CheckBox();
			zoomTimeAlt = new CheckBox();
			zoomPriceLabel = new Label();
			zoomPriceFlow = new FlowLayoutPanel();
			zoomPriceControl = new CheckBox();
			zoomPriceShift = new CheckBox();
			zoomPriceAlt = new CheckBox();
			shiftPriceLabel = new Label();
			shiftPriceFlow = new FlowLayoutPanel();
			shiftPriceControl = new CheckBox();
			shiftPriceShift = new CheckBox();
			shiftPriceAlt = new CheckBox();
			resetMouseDefaultsButton = new Button();
			buttonFlow = new FlowLayoutPanel();
			cancelButton = new Button();
			okButton = new Button();
			undoTabChangesButton = new Button();
			deleteAllShortcutsButton = new Button();
			mainTable.SuspendLayout();
			tabControl.SuspendLayout();
			keysTabPage.SuspendLayout();
			mouseTabPage.SuspendLayout();
			mouseTable.SuspendLayout();
			chartClicksGroup.SuspendLayout();
			chartClicksTable.SuspendLayout();
			chartClicksKeysFlow.SuspendLayout();
			popUpContextFlow.SuspendLayout();
			addElementFlow.SuspendLayout();
			addCompositeElementFlow.SuspendLayout();
			mouseWheelGroup.SuspendLayout();
			mouseWheelTable.SuspendLayout();
			mouseWheelKeysFlow.SuspendLayout();
			zoomTimeFlow.SuspendLayout();
			zoomPriceFlow.SuspendLayout();
			shiftPriceFlow.SuspendLayout();
			buttonFlow.SuspendLayout();
			SuspendLayout();
			// 
			// shortcutList
			// 
			resources.ApplyResources(shortcutList, "shortcutList");
			shortcutList.FullRowSelect = true;
			shortcutList.GridLines = true;
			shortcutList.MultiSelect = false;
			shortcutList.Name = "shortcutList";
			shortcutList.ShowItemToolTips = true;
			shortcutList.Sorting = SortOrder.Ascending;
			shortcutList.UseCompatibleStateImageBehavior = false;
			shortcutList.View = View.Details;
			shortcutList.ItemActivate += new EventHandler(shortcutList_ItemActivate);
			// 
			// infoLabel
			// 
			resources.ApplyResources(infoLabel, "infoLabel");
			infoLabel.BackColor = SystemColors.Info;
			infoLabel.BorderStyle = BorderStyle.FixedSingle;
			infoLabel.FlatStyle = FlatStyle.Flat;
			infoLabel.ForeColor = SystemColors.InfoText;
			infoLabel.Name = "infoLabel";
			// 
			// mainTable
			// 
			resources.ApplyResources(mainTable, "mainTable");
			mainTable.Controls.Add(tabControl, 0, 1);
			mainTable.Controls.Add(infoLabel, 0, 0);
			mainTable.Name = "mainTable";
			// 
			// tabControl
			// 
			tabControl.Controls.Add(keysTabPage);
			tabControl.Controls.Add(mouseTabPage);
			resources.ApplyResources(tabControl, "tabControl");
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);
			// 
			// keysTabPage
			// 
			keysTabPage.Controls.Add(shortcutList);
			resources.ApplyResources(keysTabPage, "keysTabPage");
			keysTabPage.Name = "keysTabPage";
			keysTabPage.UseVisualStyleBackColor = true;
			// 
			// mouseTabPage
			// 
			mouseTabPage.Controls.Add(mouseTable);
			resources.ApplyResources(mouseTabPage, "mouseTabPage");
			mouseTabPage.Name = "mouseTabPage";
			mouseTabPage.UseVisualStyleBackColor = true;
			// 
			// mouseTable
			// 
			resources.ApplyResources(mouseTable, "mouseTable");
			mouseTable.Controls.Add(chartClicksGroup, 0, 0);
			mouseTable.Controls.Add(mouseWheelGroup, 0, 1);
			mouseTable.Controls.Add(resetMouseDefaultsButton, 0, 2);
			mouseTable.Name = "mouseTable";
			// 
			// chartClicksGroup
			// 
			resources.ApplyResources(chartClicksGroup, "chartClicksGroup");
			chartClicksGroup.Controls.Add(chartClicksTable);
			chartClicksGroup.Name = "chartClicksGroup";
			chartClicksGroup.TabStop = false;
			// 
			// chartClicksTable
			// 
			resources.ApplyResources(chartClicksTable, "chartClicksTable");
			chartClicksTable.Controls.Add(chartClicksKeysFlow, 0, 1);
			chartClicksTable.Controls.Add(chartClicksInfoLabel, 0, 0);
			chartClicksTable.Name = "chartClicksTable";
			// 
			// chartClicksKeysFlow
			// 
			resources.ApplyResources(chartClicksKeysFlow, "chartClicksKeysFlow");
			chartClicksKeysFlow.Controls.Add(popUpContextLabel);
			chartClicksKeysFlow.Controls.Add(popUpContextFlow);
			chartClicksKeysFlow.Controls.Add(addElementLabel);
			chartClicksKeysFlow.Controls.Add(addElementFlow);
			chartClicksKeysFlow.Controls.Add(addCompositeElementLabel);
			chartClicksKeysFlow.Controls.Add(addCompositeElementFlow);
			chartClicksKeysFlow.Controls.Add(occtButtom);
			chartClicksKeysFlow.Name = "chartClicksKeysFlow";
			// 
			// popUpContextLabel
			// 
			resources.ApplyResources(popUpContextLabel, "popUpContextLabel");
			popUpContextLabel.Name = "popUpContextLabel";
			// 
			// popUpContextFlow
			// 
			resources.ApplyResources(popUpContextFlow, "popUpContextFlow");
			popUpContextFlow.Controls.Add(popUpContextControl);
			popUpContextFlow.Controls.Add(popUpContextShift);
			popUpContextFlow.Controls.Add(popUpContextAlt);
			popUpContextFlow.Name = "popUpContextFlow";
			// 
			// popUpContextControl
			// 
			resources.ApplyResources(popUpContextControl, "popUpContextControl");
			popUpContextControl.Name = "popUpContextControl";
			popUpContextControl.UseVisualStyleBackColor = true;
			popUpContextControl.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// popUpContextShift
			// 
			resources.ApplyResources(popUpContextShift, "popUpContextShift");
			popUpContextShift.Name = "popUpContextShift";
			popUpContextShift.UseVisualStyleBackColor = true;
			popUpContextShift.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// popUpContextAlt
			// 
			resources.ApplyResources(popUpContextAlt, "popUpContextAlt");
			popUpContextAlt.Name = "popUpContextAlt";
			popUpContextAlt.UseVisualStyleBackColor = true;
			popUpContextAlt.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// addElementLabel
			// 
			resources.ApplyResources(addElementLabel, "addElementLabel");
			addElementLabel.Name = "addElementLabel";
			// 
			// addElementFlow
			// 
			resources.ApplyResources(addElementFlow, "addElementFlow");
			addElementFlow.Controls.Add(addElementControl);
			addElementFlow.Controls.Add(addElementShift);
			addElementFlow.Controls.Add(addElementAlt);
			addElementFlow.Name = "addElementFlow";
			// 
			// addElementControl
			// 
			resources.ApplyResources(addElementControl, "addElementControl");
			addElementControl.Name = "addElementControl";
			addElementControl.UseVisualStyleBackColor = true;
			addElementControl.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// addElementShift
			// 
			resources.ApplyResources(addElementShift, "addElementShift");
			addElementShift.Name = "addElementShift";
			addElementShift.UseVisualStyleBackColor = true;
			addElementShift.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// addElementAlt
			// 
			resources.ApplyResources(addElementAlt, "addElementAlt");
			addElementAlt.Name = "addElementAlt";
			addElementAlt.UseVisualStyleBackColor = true;
			addElementAlt.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// addCompositeElementLabel
			// 
			resources.ApplyResources(addCompositeElementLabel, "addCompositeElementLabel");
			addCompositeElementLabel.Name = "addCompositeElementLabel";
			// 
			// addCompositeElementFlow
			// 
			resources.ApplyResources(addCompositeElementFlow, "addCompositeElementFlow");
			addCompositeElementFlow.Controls.Add(addCompositeElementControl);
			addCompositeElementFlow.Controls.Add(addCompositeElementShift);
			addCompositeElementFlow.Controls.Add(addCompositeElementAlt);
			addCompositeElementFlow.Name = "addCompositeElementFlow";
			// 
			// addCompositeElementControl
			// 
			resources.ApplyResources(addCompositeElementControl, "addCompositeElementControl");
			addCompositeElementControl.Name = "addCompositeElementControl";
			addCompositeElementControl.UseVisualStyleBackColor = true;
			addCompositeElementControl.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// addCompositeElementShift
			// 
			resources.ApplyResources(addCompositeElementShift, "addCompositeElementShift");
			addCompositeElementShift.Name = "addCompositeElementShift";
			addCompositeElementShift.UseVisualStyleBackColor = true;
			addCompositeElementShift.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// addCompositeElementAlt
			// 
			resources.ApplyResources(addCompositeElementAlt, "addCompositeElementAlt");
			addCompositeElementAlt.Name = "addCompositeElementAlt";
			addCompositeElementAlt.UseVisualStyleBackColor = true;
			addCompositeElementAlt.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// occtButtom
			// 
			resources.ApplyResources(occtButtom, "occtButtom");
			occtButtom.Name = "occtButtom";
			occtButtom.UseVisualStyleBackColor = true;
			occtButtom.Click += new EventHandler(occtButtom_Click);
			// 
			// chartClicksInfoLabel
			// 
			resources.ApplyResources(chartClicksInfoLabel, "chartClicksInfoLabel");
			chartClicksInfoLabel.BackColor = SystemColors.Info;
			chartClicksInfoLabel.BorderStyle = BorderStyle.FixedSingle;
			chartClicksInfoLabel.FlatStyle = FlatStyle.Flat;
			chartClicksInfoLabel.ForeColor = SystemColors.InfoText;
			chartClicksInfoLabel.Name = "chartClicksInfoLabel";
			// 
			// mouseWheelGroup
			// 
			resources.ApplyResources(mouseWheelGroup, "mouseWheelGroup");
			mouseWheelGroup.Controls.Add(mouseWheelTable);
			mouseWheelGroup.Name = "mouseWheelGroup";
			mouseWheelGroup.TabStop = false;
			// 
			// mouseWheelTable
			// 
			resources.ApplyResources(mouseWheelTable, "mouseWheelTable");
			mouseWheelTable.Controls.Add(mouseWheelInfoLabel, 0, 0);
			mouseWheelTable.Controls.Add(mouseWheelKeysFlow, 0, 1);
			mouseWheelTable.Name = "mouseWheelTable";
			// 
			// mouseWheelInfoLabel
			// 
			resources.ApplyResources(mouseWheelInfoLabel, "mouseWheelInfoLabel");
			mouseWheelInfoLabel.BackColor = SystemColors.Info;
			mouseWheelInfoLabel.BorderStyle = BorderStyle.FixedSingle;
			mouseWheelInfoLabel.FlatStyle = FlatStyle.Flat;
			mouseWheelInfoLabel.ForeColor = SystemColors.InfoText;
			mouseWheelInfoLabel.Name = "mouseWheelInfoLabel";
			// 
			// mouseWheelKeysFlow
			// 
			resources.ApplyResources(mouseWheelKeysFlow, "mouseWheelKeysFlow");
			mouseWheelKeysFlow.Controls.Add(zoomTimeLabel);
			mouseWheelKeysFlow.Controls.Add(zoomTimeFlow);
			mouseWheelKeysFlow.Controls.Add(zoomPriceLabel);
			mouseWheelKeysFlow.Controls.Add(zoomPriceFlow);
			mouseWheelKeysFlow.Controls.Add(shiftPriceLabel);
			mouseWheelKeysFlow.Controls.Add(shiftPriceFlow);
			mouseWheelKeysFlow.Name = "mouseWheelKeysFlow";
			// 
			// zoomTimeLabel
			// 
			resources.ApplyResources(zoomTimeLabel, "zoomTimeLabel");
			zoomTimeLabel.Name = "zoomTimeLabel";
			// 
			// zoomTimeFlow
			// 
			resources.ApplyResources(zoomTimeFlow, "zoomTimeFlow");
			zoomTimeFlow.Controls.Add(zoomTimeControl);
			zoomTimeFlow.Controls.Add(zoomTimeShift);
			zoomTimeFlow.Controls.Add(zoomTimeAlt);
			zoomTimeFlow.Name = "zoomTimeFlow";
			// 
			// zoomTimeControl
			// 
			resources.ApplyResources(zoomTimeControl, "zoomTimeControl");
			zoomTimeControl.Name = "zoomTimeControl";
			zoomTimeControl.UseVisualStyleBackColor = true;
			zoomTimeControl.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// zoomTimeShift
			// 
			resources.ApplyResources(zoomTimeShift, "zoomTimeShift");
			zoomTimeShift.Name = "zoomTimeShift";
			zoomTimeShift.UseVisualStyleBackColor = true;
			zoomTimeShift.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// zoomTimeAlt
			// 
			resources.ApplyResources(zoomTimeAlt, "zoomTimeAlt");
			zoomTimeAlt.Name = "zoomTimeAlt";
			zoomTimeAlt.UseVisualStyleBackColor = true;
			zoomTimeAlt.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// zoomPriceLabel
			// 
			resources.ApplyResources(zoomPriceLabel, "zoomPriceLabel");
			zoomPriceLabel.Name = "zoomPriceLabel";
			// 
			// zoomPriceFlow
			// 
			resources.ApplyResources(zoomPriceFlow, "zoomPriceFlow");
			zoomPriceFlow.Controls.Add(zoomPriceControl);
			zoomPriceFlow.Controls.Add(zoomPriceShift);
			zoomPriceFlow.Controls.Add(zoomPriceAlt);
			mouseWheelKeysFlow.SetFlowBreak(zoomPriceFlow, true);
			zoomPriceFlow.Name = "zoomPriceFlow";
			// 
			// zoomPriceControl
			// 
			resources.ApplyResources(zoomPriceControl, "zoomPriceControl");
			zoomPriceControl.Name = "zoomPriceControl";
			zoomPriceControl.UseVisualStyleBackColor = true;
			zoomPriceControl.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// zoomPriceShift
			// 
			resources.ApplyResources(zoomPriceShift, "zoomPriceShift");
			zoomPriceShift.Name = "zoomPriceShift";
			zoomPriceShift.UseVisualStyleBackColor = true;
			zoomPriceShift.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// zoomPriceAlt
			// 
			resources.ApplyResources(zoomPriceAlt, "zoomPriceAlt");
			zoomPriceAlt.Name = "zoomPriceAlt";
			zoomPriceAlt.UseVisualStyleBackColor = true;
			zoomPriceAlt.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// shiftPriceLabel
			// 
			resources.ApplyResources(shiftPriceLabel, "shiftPriceLabel");
			shiftPriceLabel.Name = "shiftPriceLabel";
			// 
			// shiftPriceFlow
			// 
			resources.ApplyResources(shiftPriceFlow, "shiftPriceFlow");
			shiftPriceFlow.Controls.Add(shiftPriceControl);
			shiftPriceFlow.Controls.Add(shiftPriceShift);
			shiftPriceFlow.Controls.Add(shiftPriceAlt);
			mouseWheelKeysFlow.SetFlowBreak(shiftPriceFlow, true);
			shiftPriceFlow.Name = "shiftPriceFlow";
			// 
			// shiftPriceControl
			// 
			resources.ApplyResources(shiftPriceControl, "shiftPriceControl");
			shiftPriceControl.Name = "shiftPriceControl";
			shiftPriceControl.UseVisualStyleBackColor = true;
			shiftPriceControl.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// shiftPriceShift
			// 
			resources.ApplyResources(shiftPriceShift, "shiftPriceShift");
			shiftPriceShift.Name = "shiftPriceShift";
			shiftPriceShift.UseVisualStyleBackColor = true;
			shiftPriceShift.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// shiftPriceAlt
			// 
			resources.ApplyResources(shiftPriceAlt, "shiftPriceAlt");
			shiftPriceAlt.Name = "shiftPriceAlt";
			shiftPriceAlt.UseVisualStyleBackColor = true;
			shiftPriceAlt.CheckedChanged += new EventHandler(mouseGesture_CheckedChanged);
			// 
			// resetMouseDefaultsButton
			// 
			resources.ApplyResources(resetMouseDefaultsButton, "resetMouseDefaultsButton");
			resetMouseDefaultsButton.Name = "resetMouseDefaultsButton";
			resetMouseDefaultsButton.UseVisualStyleBackColor = true;
			resetMouseDefaultsButton.Click += new EventHandler(resetMouseDefaultsButton_Click);
			// 
			// buttonFlow
			// 
			resources.ApplyResources(buttonFlow, "buttonFlow");
			buttonFlow.Controls.Add(cancelButton);
			buttonFlow.Controls.Add(okButton);
			buttonFlow.Controls.Add(undoTabChangesButton);
			buttonFlow.Controls.Add(deleteAllShortcutsButton);
			buttonFlow.Name = "buttonFlow";
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new EventHandler(cancelButton_Click);
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new EventHandler(okButton_Click);
			// 
			// undoTabChangesButton
			// 
			resources.ApplyResources(undoTabChangesButton, "undoTabChangesButton");
			undoTabChangesButton.Name = "undoTabChangesButton";
			undoTabChangesButton.UseVisualStyleBackColor = true;
			undoTabChangesButton.Click += new EventHandler(undoTabChangesButton_Click);
			// 
			// deleteAllShortcutsButton
			// 
			resources.ApplyResources(deleteAllShortcutsButton, "deleteAllShortcutsButton");
			deleteAllShortcutsButton.Name = "deleteAllShortcutsButton";
			deleteAllShortcutsButton.UseVisualStyleBackColor = true;
			deleteAllShortcutsButton.Click += new EventHandler(deleteAllShortcutsButton_Click);
			// 
			// AdShortcutKeysForm
			// 
			AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(mainTable);
			Controls.Add(buttonFlow);
			Name = "AdShortcutKeysForm";
			FormClosed += new FormClosedEventHandler(AdShortcutKeysForm_FormClosed);
			mainTable.ResumeLayout(false);
			mainTable.PerformLayout();
			tabControl.ResumeLayout(false);
			keysTabPage.ResumeLayout(false);
			mouseTabPage.ResumeLayout(false);
			mouseTabPage.PerformLayout();
			mouseTable.ResumeLayout(false);
			mouseTable.PerformLayout();
			chartClicksGroup.ResumeLayout(false);
			chartClicksGroup.PerformLayout();
			chartClicksTable.ResumeLayout(false);
			chartClicksTable.PerformLayout();
			chartClicksKeysFlow.ResumeLayout(false);
			chartClicksKeysFlow.PerformLayout();
			popUpContextFlow.ResumeLayout(false);
			popUpContextFlow.PerformLayout();
			addElementFlow.ResumeLayout(false);
			addElementFlow.PerformLayout();
			addCompositeElementFlow.ResumeLayout(false);
			addCompositeElementFlow.PerformLayout();
			mouseWheelGroup.ResumeLayout(false);
			mouseWheelGroup.PerformLayout();
			mouseWheelTable.ResumeLayout(false);
			mouseWheelTable.PerformLayout();
			mouseWheelKeysFlow.ResumeLayout(false);
			mouseWheelKeysFlow.PerformLayout();
			zoomTimeFlow.ResumeLayout(false);
			zoomTimeFlow.PerformLayout();
			zoomPriceFlow.ResumeLayout(false);
			zoomPriceFlow.PerformLayout();
			shiftPriceFlow.ResumeLayout(false);
			shiftPriceFlow.PerformLayout();
			buttonFlow.ResumeLayout(false);
			buttonFlow.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
