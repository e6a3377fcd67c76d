/*
 * Adds the Auction Dashboard's own items to the chart's existing tool strip and takes them off
 * again when the component is disposed. OnInitialize calls InitializeToolStrip, which first runs
 * the same removal routine as OnDispose, then finds the host strip and appends a separator, a main
 * drop-down menu, a filter button and a one-click chart trading drop-down. Most menu entries come
 * from AdActions lookups, so their text, checked state and click behavior belong to those action
 * objects. Some menus subscribe to dashboard events to refresh an icon, a color or the saved-view
 * list, and some of those subscriptions are dropped when a Disposed notification arrives. A hidden
 * holder nested under the About menu keeps one item per shortcut-key action and is changed only
 * through calls routed by AdEvents.InvokeOrBeginInvokeOnUi.
 */
#region Using declarations
using System;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using Com.AuctionDashboard.Resources;
#endregion

namespace Com.AuctionDashboard.UI.Forms
{
    // ReSharper disable AccessToDisposedClosure

    /// <summary>
    /// <para>This is a chart control helper class that handles Auction Dashboard ToolStrip
    /// functions and related event handlers.</para>
    /// <para>This class handles initialization and disposal.</para>
    /// </summary>
    internal class AdToolStripHelper : AbstractAdUiComponent
    {
        #region Private Member Variables

        // ToolStrip Menu objects
        //
        private ToolStrip ninjaToolStrip;
        /// <summary>
        /// Each tracked item below is added to ninjaToolStrip by InitializeToolStrip and is
        /// removed, disposed and set to null by removeAdToolStripItems.
        /// </summary>
        private ToolStripSeparator adToolStripSeparator;
        private ToolStripDropDownButton adToolStripDropDownButton;


        /// <summary>
        /// Created by createFilterButton; its Name is assigned afterwards in InitializeToolStrip so
        /// the fallback Find in removeAdToolStripItems can locate it.
        /// </summary>
        private ToolStripButton adToolStripFilterButton;
        /// <summary>
        /// Created by createOneClickChartTradingDropDownButton; its image follows the Enabled state
        /// of Ad.AdOneClickChartTrading.
        /// </summary>
        private ToolStripDropDownButton adToolStripOneClickChartTradingDropDownButton;

        /// <summary>
        /// Holder for shortcut-key menu items, each tagged with its AdAction. It starts with a
        /// single-space caption, is replaced by a fresh instance every time removeAdToolStripItems
        /// runs, and is attached under the About menu by InitializeToolStrip.
        /// </summary>
        private ToolStripMenuItem adActionShortcutItems = new ToolStripMenuItem(" ");

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Visible is cleared at construction; the tool strip items are built later in OnInitialize
        /// and removed in OnDispose.
        /// </summary>
        internal AdToolStripHelper(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            Visible = false;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// InitializeToolStrip clears any earlier items first, so a repeated initialization does
        /// not leave a second set of items on the host strip.
        /// </summary>
        protected override void OnInitialize()
        {
            InitializeToolStrip();
        }

        protected override void OnDispose()
        {
            // Also empties and replaces the shortcut holder, so items added after disposal go to a
            // detached holder.
            removeAdToolStripItems();
        }

        /// <summary>
        /// Works in two passes: first the items still referenced by fields, then a search by Name
        /// for any item with the same names left on the host strip. The shortcut holder is reset
        /// even when no host strip is known.
        /// </summary>
        private void removeAdToolStripItems()
        {
            // The items are copied to an array before disposal because disposing a ToolStripItem
            // detaches it from its owner's collection, which would change DropDownItems while the
            // loop walked it.
            ToolStripItem[] l = new ToolStripItem[adActionShortcutItems.DropDownItems.Count];
            adActionShortcutItems.DropDownItems.CopyTo(l, 0);

            foreach (ToolStripItem i in l)
            {
                i.Dispose();
            }

            // Clear runs after the disposals so the old holder is empty before it is disposed
            // itself.
            adActionShortcutItems.DropDownItems.Clear();
            adActionShortcutItems.Dispose();

            // A new empty holder keeps AddAdActionShortcutItem calls working between disposal and
            // the next initialization; InitializeToolStrip nests this instance under the About
            // menu.
            adActionShortcutItems = new ToolStripMenuItem(" ");

            // ninjaToolStrip is null on the first initialization and after an earlier removal, so
            // the host strip is left alone in those cases.
            if (ninjaToolStrip == null)
            {
                return;
            }

            // Each field is handled the same way: remove from the host collection, dispose, then
            // set the field to null whether or not it held an item.
            if (adToolStripSeparator != null)
            {
                ninjaToolStrip.Items.Remove(adToolStripSeparator);
                adToolStripSeparator.Dispose();
            }

            adToolStripSeparator = null;

            if (adToolStripDropDownButton != null)
            {
                ninjaToolStrip.Items.Remove(adToolStripDropDownButton);
                adToolStripDropDownButton.Dispose();
            }

            adToolStripDropDownButton = null;

            if (adToolStripFilterButton != null)
            {
                ninjaToolStrip.Items.Remove(adToolStripFilterButton);
                adToolStripFilterButton.Dispose();
            }

            adToolStripFilterButton = null;

            if (adToolStripOneClickChartTradingDropDownButton != null)
            {
                ninjaToolStrip.Items.Remove(adToolStripOneClickChartTradingDropDownButton);
                adToolStripOneClickChartTradingDropDownButton.Dispose();
            }

            adToolStripOneClickChartTradingDropDownButton = null;

            // just in case we missed any ToolStrip items poke around . . .
            //
            ToolStripItem[] aa = ninjaToolStrip.Items.Find("adToolStripSeparator", true);
            // Items.Find returns an empty array when no item matches, so Length > 0 is what gates
            // the removal. Only the first match of each name is removed, and the names match those
            // set in InitializeToolStrip.
            if (aa != null && aa.Length > 0)
            {
                ninjaToolStrip.Items.Remove(aa[0]);
                aa[0].Dispose();
            }

            aa = ninjaToolStrip.Items.Find("adToolStripDropDownButton", true);
            if (aa != null && aa.Length > 0)
            {
                ninjaToolStrip.Items.Remove(aa[0]);
                aa[0].Dispose();
            }

            aa = ninjaToolStrip.Items.Find("adToolStripFilterButton", true);
            if (aa != null && aa.Length > 0)
            {
                ninjaToolStrip.Items.Remove(aa[0]);
                aa[0].Dispose();
            }

            aa = ninjaToolStrip.Items.Find("adToolStripOneClickChartTradingDropDownButton", true);
            if (aa != null && aa.Length > 0)
            {
                ninjaToolStrip.Items.Remove(aa[0]);
                aa[0].Dispose();
            }

            // Dropping the host reference makes a second call skip everything after the shortcut
            // holder reset.
            ninjaToolStrip = null;
        }

        /// <summary>
        /// Order matters: old items are cleared, the host strip is located, then separator, main
        /// menu, filter button and trading button are appended in that order, which is their
        /// left-to-right order on the strip.
        /// </summary>
        private void InitializeToolStrip()
        {
            // Clears anything left from an earlier initialization and gives a fresh, empty
            // shortcut holder for the About menu below.
            removeAdToolStripItems();

            // The chart control must have a direct child named tsrTool (searchAllChildren is
            // false) that is a ToolStrip. If none is found, indexing [0] throws
            // IndexOutOfRangeException before any item is added.
            ninjaToolStrip = (ToolStrip)((Control)AdChartControl).Controls.Find("tsrTool", false)[0];

            adToolStripSeparator = new ToolStripSeparator();
            // Names are what the fallback Find in removeAdToolStripItems searches for, so they
            // must stay in step with the strings used there.
            adToolStripSeparator.Name = "adToolStripSeparator";
            ninjaToolStrip.Items.Add(adToolStripSeparator);

            adToolStripDropDownButton = new ToolStripDropDownButton();
            adToolStripDropDownButton.Name = "adToolStripDropDownButton";
            adToolStripDropDownButton.ToolTipText = AdResources.AuctionDashboard_MainMenu_ToolTipText;
            adToolStripDropDownButton.Image = AdResources.Image_Adfavicon_16;
            adToolStripDropDownButton.TextImageRelation = TextImageRelation.Overlay;

            // Items appear in the order added: Filter, Delta markup, Chart display and Views, then
            // settings, shortcut keys, back fill, tips and About, with separators between the
            // groups.
            adToolStripDropDownButton.DropDownItems.Add(createFilterMenu());
            adToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            adToolStripDropDownButton.DropDownItems.Add(createDeltaMarkupMenu());
            adToolStripDropDownButton.DropDownItems.Add(createChartDisplayMenu());
            adToolStripDropDownButton.DropDownItems.Add(createViewsMenu());

            adToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            adToolStripDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Settings_AvSettings)).CreateToolStripMenuItem());
            adToolStripDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Settings_ShowMarkupAndAlertStrategiesSettings)).CreateToolStripMenuItem());

            adToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            adToolStripDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Settings_ShowShortcutKeysSettings)).CreateToolStripMenuItem());

            adToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            adToolStripDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.BackFill_ShowDialog)).CreateToolStripMenuItem());

            adToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            adToolStripDropDownButton.DropDownItems.Add(createTipsMenu());

            // The About menu is kept in a local so the shortcut holder can be nested inside it
            // after it has been built.
            ToolStripMenuItem a = createAboutMenu();
            adToolStripDropDownButton.DropDownItems.Add(a);
            a.DropDownItems.Add(adActionShortcutItems);

            ninjaToolStrip.Items.Add(adToolStripDropDownButton);

            // createFilterButton assigns adToolStripFilterButton, so the Name can only be set
            // after this call.
            createFilterButton();
            adToolStripFilterButton.Name = "adToolStripFilterButton";

            ninjaToolStrip.Items.Add(adToolStripFilterButton);

            // createOneClickChartTradingDropDownButton assigns the field that the next line names.
            createOneClickChartTradingDropDownButton();
            adToolStripOneClickChartTradingDropDownButton.Name = "adToolStripOneClickChartTradingDropDownButton";

            ninjaToolStrip.Items.Add(adToolStripOneClickChartTradingDropDownButton);

            // The holder is hidden. Its child items still carry the shortcut keys of their
            // actions.
            adActionShortcutItems.Visible = false;
            // Goes through the same routed add path as any other caller, so the action is added
            // only if it has shortcut keys and is a shortcut-keys target.
            AddAdActionShortcutItem(AdActions.GetAction(typeof(AdActions.NinjaTrader_RestoreAutoScale)));
        }

        /// <summary>
        /// Entry point for other components. The add runs through AdEvents.InvokeOrBeginInvokeOnUi
        /// rather than touching the holder's collection directly.
        /// </summary>
        internal void AddAdActionShortcutItem(AdAction action)
        {
            AdEvents.InvokeOrBeginInvokeOnUi(() => addAdActionShortcutItemImpl(action));
        }

        /// <summary>
        /// Keeps the holder in step with one action. When the action has keys and is a target, it
        /// adds one tagged item unless one exists; otherwise it removes any existing item. For
        /// example, an action with Ctrl+R is added on the first call and ignored on the second, and
        /// once its keys become Keys.None the next call removes it.
        /// </summary>
        private void addAdActionShortcutItemImpl(AdAction action)
        {
            if (action.ShortcutKeys != Keys.None && action.IsShortcutKeysTarget)
            {
                foreach (ToolStripItem item in adActionShortcutItems.DropDownItems)
                {
                    // Tag is typed object, so == is reference equality: the item must carry this
                    // same AdAction instance.
                    if (item.Tag == action)
                    {
                        return;
                    }
                }

                ToolStripMenuItem m = action.CreateToolStripMenuItem();
                // The Tag is the key that both the duplicate check and
                // removeAdActionShortcutItemImpl match on.
                m.Tag = action;
                adActionShortcutItems.DropDownItems.Add(m);
                return;
            }

            removeAdActionShortcutItemImpl(action);
        }

        /// <summary>
        /// Same routing as AddAdActionShortcutItem, for callers that want the item gone whatever
        /// the action's current keys.
        /// </summary>
        internal void RemoveAdActionShortcutItem(AdAction action)
        {
            AdEvents.InvokeOrBeginInvokeOnUi(() => removeAdActionShortcutItemImpl(action));
        }

        /// <summary>
        /// Removes the first item tagged with this action and returns at once, so the foreach never
        /// continues over the collection it has just changed. If no item matches, nothing happens.
        /// </summary>
        private void removeAdActionShortcutItemImpl(AdAction action)
        {
            foreach (ToolStripItem item in adActionShortcutItems.DropDownItems)
            {
                if (item.Tag == action)
                {
                    adActionShortcutItems.DropDownItems.Remove(item);
                    // Clearing Tag before Dispose leaves the disposed item with no reference to
                    // the action.
                    item.Tag = null;
                    item.Dispose();
                    return;
                }
            }
        }

        /// <summary>
        /// The button comes from the Filter_OnOffVerbose action. Its check-mark image is shown only
        /// while the filter is on: DisplayStyle switches between ImageAndText and Text.
        /// </summary>
        private void createFilterButton()
        {
            adToolStripFilterButton = AdActions.GetAction(typeof(AdActions.Filter_OnOffVerbose)).CreateToolStripButton();
            adToolStripFilterButton.Image = AdResources.Image_CheckMark;
            adToolStripFilterButton.TextImageRelation = TextImageRelation.ImageBeforeText;

            // Sets the starting style from the current filter setting, since CheckedChanged only
            // fires on later changes.
            adToolStripFilterButton.DisplayStyle = (AdProps.Filter.FilterOn ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text);

            // Re-reads AdProps.Filter.FilterOn on every CheckedChanged rather than using the
            // button's own Checked value.
            EventHandler filterButtonIconHandler =
            (sender, e) =>
            {
                adToolStripFilterButton.DisplayStyle = (AdProps.Filter.FilterOn ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text);
            };
            adToolStripFilterButton.CheckedChanged += filterButtonIconHandler;

            // Declared as null first so the lambda can refer to itself and unsubscribe itself.
            EventHandler filterButtonDisposedHandler = null;
            filterButtonDisposedHandler =
            (sender, e) =>
            {
                // When the button is disposed, both handlers are removed from it.
                adToolStripFilterButton.CheckedChanged -= filterButtonIconHandler;
                adToolStripFilterButton.Disposed -= filterButtonDisposedHandler;
            };
            adToolStripFilterButton.Disposed += filterButtonDisposedHandler;
        }

        /// <summary>
        /// Builds an image-only drop-down whose icon shows whether one-click chart trading is
        /// enabled. The icon is set once the dashboard is initialized and refreshed on later
        /// property changes; the menu holds an enable toggle, settings and a reference link.
        /// </summary>
        private void createOneClickChartTradingDropDownButton()
        {
            adToolStripOneClickChartTradingDropDownButton = new ToolStripDropDownButton();

            adToolStripOneClickChartTradingDropDownButton.Text = AdResources.OneClickChartTrading_OneClickChartTradingMenu_Text;
            adToolStripOneClickChartTradingDropDownButton.ToolTipText = AdResources.OneClickChartTrading_OneClickChartTradingMenu_ToolTipText;
            adToolStripOneClickChartTradingDropDownButton.TextImageRelation = TextImageRelation.Overlay;
            adToolStripOneClickChartTradingDropDownButton.DisplayStyle = ToolStripItemDisplayStyle.Image;

            // Picks the highlighted or plain 16-pixel icon from Ad.AdOneClickChartTrading.Enabled;
            // shared by the initialization and property-change paths.
            Action setPropertiesAction = () =>
            {
                adToolStripOneClickChartTradingDropDownButton.Image = (Ad.AdOneClickChartTrading.Enabled ? AdResources.Image_OneClickChartTrading_Highlighted_16 : AdResources.Image_OneClickChartTrading_16);
            };


            // Declared as null first so the wrapped lambda can unsubscribe itself by reference.
            EventHandler<AdPropertyChangedEventArgs> propertyChangedHandler = null;
            propertyChangedHandler =
            AdEvents.UiHandler<AdPropertyChangedEventArgs>(false,
            (sender, e) =>
            {
                // Only the "Enabled" and "IsOneClickChartTradingEnabled" states refresh the icon,
                // and "Disposed" unsubscribes; any other state string is ignored.
                if (e.State == "Enabled" || e.State == "IsOneClickChartTradingEnabled")
                {
                    setPropertiesAction();
                    return;
                }

                if (e.State == "Disposed")
                {
                    Ad.AdOneClickChartTrading.PropertyChanged -= propertyChangedHandler;
                }
            });

            // A one-shot handler: on the first Initialized event it removes itself from
            // AdEvents.AdEvent, sets the icon, and only then starts listening to
            // Ad.AdOneClickChartTrading.PropertyChanged.
            EventHandler<AdEventArgs> initializedHandler = null;
            initializedHandler =
            AdEvents.UiHandler<AdEventArgs>(false,
            (sender, e) =>
            {
                if (e.State == AdEventArgsState.Initialized)
                {
                    AdEvents.AdEvent -= initializedHandler;

                    setPropertiesAction();

                    Ad.AdOneClickChartTrading.PropertyChanged += propertyChangedHandler;
                }
            });

            // If the dashboard is already initialized, the handler is called directly with a
            // made-up Initialized event; otherwise it waits on AdEvents.AdEvent. Either way its
            // body runs once.
            if (Ad.AdIsInitialized)
            {
                initializedHandler(this, new AdEventArgs(AdEventArgsState.Initialized));
            }
            else
            {
                AdEvents.AdEvent += initializedHandler;
            }

            adToolStripOneClickChartTradingDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.OneClickChartTrading_IsUserOneClickChartTradingEnabled)).CreateToolStripMenuItem());
            adToolStripOneClickChartTradingDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.OneClickChartTrading_Settings)).CreateToolStripMenuItem());

            adToolStripOneClickChartTradingDropDownButton.DropDownItems.Add(new ToolStripSeparator());
            adToolStripOneClickChartTradingDropDownButton.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Url_Reference_OneClickChartTrading)).CreateToolStripMenuItem());
        }

        /// <summary>
        /// Builds a read-only tips submenu. Each mouse gesture gets a header label followed by a
        /// sized label, and each text is formatted with that gesture's current modifier-key string,
        /// read once when the menu is built.
        /// </summary>
        private ToolStripMenuItem createTipsMenu()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(AdResources.Tips_Text);
            menuItem.CheckOnClick = false;

            // The Graphics from the chart panel is passed to every CreateSizedToolStripLabel call
            // and disposed when the block ends.
            using (Graphics g = AdChartPanel.CreateGraphics())
            {
                // InsertHeaderLabel takes the target collection and adds the header itself, rather
                // than returning an item to add.
                AdContextMenuStripHelper.InsertHeaderLabel(string.Format(AdResources.Tip_ShiftClick_Text, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice)), menuItem.DropDownItems);

                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ShiftClick_BarsProfiles_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice))));
                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ShiftClick_Markers_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice))));
                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ShiftClick_Alerts_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice))));

                menuItem.DropDownItems.Add(new ToolStripSeparator());
                AdContextMenuStripHelper.InsertHeaderLabel(string.Format(AdResources.Tip_AltClick_Text, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddCompositeElementAtPrice)), menuItem.DropDownItems);

                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_AltClick_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.AddCompositeElementAtPrice))));

                menuItem.DropDownItems.Add(new ToolStripSeparator());
                AdContextMenuStripHelper.InsertHeaderLabel(string.Format(AdResources.Tip_ControlClick_Text, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu)), menuItem.DropDownItems);

                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ControlClick_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu))));

                menuItem.DropDownItems.Add(new ToolStripSeparator());
                AdContextMenuStripHelper.InsertHeaderLabel(string.Format(AdResources.Tip_ControlMouseWheel_Text, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.MouseWheelTimeZoom)), menuItem.DropDownItems);

                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ControlMouseWheel_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.MouseWheelTimeZoom))));

                menuItem.DropDownItems.Add(new ToolStripSeparator());
                AdContextMenuStripHelper.InsertHeaderLabel(string.Format(AdResources.Tip_ShiftMouseWheel_Text, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.MouseWheelPriceShift)), menuItem.DropDownItems);

                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ShiftMouseWheel_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.MouseWheelPriceShift))));

                menuItem.DropDownItems.Add(new ToolStripSeparator());
                AdContextMenuStripHelper.InsertHeaderLabel(string.Format(AdResources.Tip_ControlShiftMouseWheel_Text, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.MouseWheelPriceZoom)), menuItem.DropDownItems);

                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.Tip_ControlShiftMouseWheel_ToolTipText, AdShortcutKeys.MouseGestures.GetModifierKeysString(AdShortcutKeys.MouseGestures.MouseGesture.MouseWheelPriceZoom))));
            }

            // The closing separator and user-guide link need no Graphics, so they are added after
            // it has been disposed.
            menuItem.DropDownItems.Add(new ToolStripSeparator());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Url_UserGuide)).CreateToolStripMenuItem());

            return menuItem;
        }

        /// <summary>
        /// Filter submenu: the on/off and LII on/off toggles, then filter settings after a
        /// separator.
        /// </summary>
        private ToolStripMenuItem createFilterMenu()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = AdResources.Filter_Menu_Text;
            menuItem.ToolTipText = AdResources.Filter_Menu_ToolTipText;

            menuItem.CheckOnClick = false;

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Filter_OnOff)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Filter_LiiFilterOnOff)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(new ToolStripSeparator());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Filter_Settings)).CreateToolStripMenuItem());

            return menuItem;
        }

        /// <summary>
        /// Delta submenu: the two delta-type actions, a separator, then display and strategy
        /// settings.
        /// </summary>
        private ToolStripMenuItem createDeltaMarkupMenu()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = AdResources.DeltaDisplayMenu_Text;
            menuItem.CheckOnClick = false;

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Deltas_UseAuctionDeltas)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Deltas_UseAtPriceDeltas)).CreateToolStripMenuItem());

            menuItem.DropDownItems.Add(new ToolStripSeparator());

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Deltas_DisplaySettings)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Deltas_StrategiesSettings)).CreateToolStripMenuItem());

            return menuItem;
        }

        /// <summary>
        /// Chart display submenu, built top to bottom: font, volume-profile options, palette, scale
        /// and margin settings, then plot toggles, a display-mode submenu and a special-charting
        /// submenu.
        /// </summary>
        private ToolStripMenuItem createChartDisplayMenu()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = AdResources.ChartDisplayMenu_Text;
            menuItem.ToolTipText = AdResources.ChartDisplayMenu_ToolTipText;
            menuItem.CheckOnClick = false;

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Chart_ChartFontForm)).CreateToolStripMenuItem());

            // Uses the ToolStripMenuItem constructor that takes text, image and child items,
            // building the volume-profiles submenu in one expression.
            menuItem.DropDownItems.Add(
                new ToolStripMenuItem(AdResources.VolumeProfiles_Menu_Text, null,
                    AdActions.GetAction(typeof(AdActions.VolumeProfiles_UseBuySellColors)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(AdActions.VolumeProfiles_DrawBackgroundProfilesHollow)).CreateToolStripMenuItem(),
                    AdActions.GetAction(typeof(AdActions.VolumeProfiles_DrawBarProfilesHollow)).CreateToolStripMenuItem()
                )
            );

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Settings_ColorPaletteSettings)).CreateToolStripMenuItem());

            menuItem.DropDownItems.Add(new ToolStripSeparator());

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Settings_ChartScaleSettings)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Chart_AddedBarMarginRight)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Chart_ChangeZOrder)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(new ToolStripSeparator());

            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Chart_ShowCumVolumesForm)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Settings_ApvsSettings)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Chart_ShowPriceMarkers)).CreateToolStripMenuItem());
            menuItem.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Chart_ShowAlerts)).CreateToolStripMenuItem());

            menuItem.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem displayMode = new ToolStripMenuItem();
            displayMode.Text = AdResources.ChartModeMenu_Text;
            displayMode.ToolTipText = AdResources.ChartModeMenu_ToolTipText;
            displayMode.CheckOnClick = false;
            displayMode.Checked = false;

            // Back-fill state is read once, at build time, so the display-mode submenu stays
            // disabled if the menu was built during a back fill.
            displayMode.Enabled = !Ad.AdMarketData.AdBackFillHub.IsBackFilling;

            displayMode.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartMode_Full)).CreateToolStripMenuItem());
            displayMode.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartMode_AvOnly)).CreateToolStripMenuItem());
            displayMode.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartMode_HideAv)).CreateToolStripMenuItem());

            menuItem.DropDownItems.Add(displayMode);

            menuItem.DropDownItems.Add(new ToolStripSeparator());

            // Nested two levels deep: Special, then Bars charting, then the three charting-mode
            // actions.
            ToolStripMenuItem specialMenu = new ToolStripMenuItem();
            specialMenu.Text = AdResources.ChartDisplayMenu_SpecialSubMenu_Text;
            specialMenu.ToolTipText = AdResources.ChartDisplayMenu_SpecialSubMenu_ToolTipText;
            specialMenu.CheckOnClick = false;

            ToolStripMenuItem subMenu = new ToolStripMenuItem();
            subMenu.Text = AdResources.Bars_ChartingMenu_Text;
            subMenu.ToolTipText = AdResources.Bars_ChartingMenu_ToolTipText;
            subMenu.CheckOnClick = false;

            subMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Charting_Synchronous)).CreateToolStripMenuItem());
            subMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Charting_NtOhlc)).CreateToolStripMenuItem());
            subMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.Charting_NtOhlcExtended)).CreateToolStripMenuItem());

            specialMenu.DropDownItems.Add(subMenu);

            menuItem.DropDownItems.Add(specialMenu);

            return menuItem;
        }

        /// <summary>
        /// Builds the Views submenu: a chart-link submenu whose background shows the linked chart
        /// id, save and delete actions, then one item per saved view after a recall header. The
        /// saved-view items are rebuilt whenever the view list or shortcut keys change.
        /// </summary>
        private ToolStripMenuItem createViewsMenu()
        {
            ToolStripMenuItem viewsMenu = new ToolStripMenuItem();
            viewsMenu.Text = AdResources.ViewsMenu_Text;

            ToolStripMenuItem linkSubMenu = new ToolStripMenuItem();
            // At build time an unlinked chart keeps the default background. The change handler
            // below recolors for every id, Unlinked included.
            if (AdProps.Chart.LinkedChartId != LinkedChartId.Unlinked)
            {
                linkSubMenu.BackColor = AdPlots.GetLinkedChartIdColor(AdProps.Chart.LinkedChartId);
            }
            linkSubMenu.Text = AdResources.ChartLinkMenu_Text;
            linkSubMenu.ToolTipText = AdResources.ChartLinkMenu_ToolTipText;
            linkSubMenu.CheckOnClick = false;
            linkSubMenu.Checked = false;

            // Recolors only on LinkedChartIdChanged; other chart events are ignored.
            EventHandler<AdChartEventArgs> updateLinkedMenuHandler =
            AdEvents.UiHandler<AdChartEventArgs>(false,
            (sender, e) =>
            {
                if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
                {
                    linkSubMenu.BackColor = AdPlots.GetLinkedChartIdColor(AdProps.Chart.LinkedChartId);
                }
            });
            AdEvents.ChartEvent += updateLinkedMenuHandler;

            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Unlinked)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_One)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Two)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Three)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Four)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Five)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Six)).CreateToolStripMenuItem());
            linkSubMenu.DropDownItems.Add(AdActions.GetAction(typeof(AdActions.ChartLink_Seven)).CreateToolStripMenuItem());

            viewsMenu.DropDownItems.Add(linkSubMenu);

            viewsMenu.DropDownItems.Add(new ToolStripSeparator());
            ToolStripMenuItem saveViewMenuItem = AdActions.GetAction(typeof(AdActions.Views_SaveView)).CreateToolStripMenuItem();
            viewsMenu.DropDownItems.Add(saveViewMenuItem);
            ToolStripMenuItem deleteViewMenuItem = AdActions.GetAction(typeof(AdActions.Views_DeleteView)).CreateToolStripMenuItem();
            viewsMenu.DropDownItems.Add(deleteViewMenuItem);
            ToolStripMenuItem deleteAllViewsMenuItem = AdActions.GetAction(typeof(AdActions.Views_DeleteAllViews)).CreateToolStripMenuItem();
            viewsMenu.DropDownItems.Add(deleteAllViewsMenuItem);
            viewsMenu.DropDownItems.Add(new ToolStripSeparator());

            // The saved-view items are appended after this header. The rebuild handler relies on
            // them staying at the end of the collection.
            AdContextMenuStripHelper.InsertHeaderLabel(AdResources.ViewsMenu_RecallViewLabel_Text, viewsMenu.DropDownItems);

            foreach (AdPropertyView v in Ad.AdPropertyViews.PropertyViews)
            {
                ToolStripMenuItem savedViewsMenu = new ToolStripMenuItem();
                // The view is kept in Tag so the click handler reads it from the sender rather
                // than from the loop variable, and so the rebuild handler can tell view items
                // apart from the rest.
                savedViewsMenu.Tag = v;
                savedViewsMenu.Text = v.Name;
                savedViewsMenu.ToolTipText = v.IsDefault ? AdResources.Views_DefaultView_ToolTipText : AdResources.ViewsMenu_SavedView_ToolTipText;
                savedViewsMenu.CheckOnClick = false;
                savedViewsMenu.Checked = false;

                if (v.ShortcutKeys != Keys.None)
                {
                    savedViewsMenu.ShowShortcutKeys = true;
                    savedViewsMenu.ShortcutKeys = v.ShortcutKeys;
                }

                // Sets SetAdChartLinkerIgnoreProperties to true on the view before
                // InvokeAllProperties applies it.
                savedViewsMenu.Click += new EventHandler((sender, e) =>
                {
                    ((AdPropertyView)((ToolStripMenuItem)sender).Tag).SetAdChartLinkerIgnoreProperties = true;
                    ((AdPropertyView)((ToolStripMenuItem)sender).Tag).InvokeAllProperties();
                });

                viewsMenu.DropDownItems.Add(savedViewsMenu);
            }

            // Shared by two sources. Events from AdPropertyViews pass only for "Initialized" or
            // "PropertyViews", and events from AdShortcutKeys pass only for "ShortcutKeys"; events
            // from any other sender fall through and rebuild.
            EventHandler<AdPropertyChangedEventArgs> updateNamedViewsHandler =
            AdEvents.UiHandler<AdPropertyChangedEventArgs>(false,
            (sender, e) =>
            {
                if (sender == Ad.AdPropertyViews)
                {
                    if (e.State != "Initialized" && e.State != "PropertyViews")
                    {
                        return;
                    }
                }

                if (sender == Ad.AdShortcutKeys)
                {
                    if (e.State != "ShortcutKeys")
                    {
                        return;
                    }
                }

                // Walks back from the end, removing and disposing view-tagged items. With the menu
                // ending in the header, View1 and View2, it removes View2, then View1, and stops
                // at the first earlier item that is a separator or lacks a view Tag. The
                // separators added above mean the walk stops before the collection is empty.
                ToolStripItem p = viewsMenu.DropDownItems[viewsMenu.DropDownItems.Count - 1];
                while (!(p is ToolStripSeparator))
                {
                    if (!(p.Tag is AdPropertyView))
                    {
                        break;
                    }

                    viewsMenu.DropDownItems.Remove(p);
                    p.Dispose();
                    p = viewsMenu.DropDownItems[viewsMenu.DropDownItems.Count - 1];
                }

                // Recreates the items from the current PropertyViews with the same settings and
                // click behavior as the initial build, so new names and shortcut keys appear.
                foreach (AdPropertyView v in Ad.AdPropertyViews.PropertyViews)
                {
                    ToolStripMenuItem savedViewsMenu = new ToolStripMenuItem();
                    savedViewsMenu.Tag = v;
                    savedViewsMenu.Text = v.Name;
                    savedViewsMenu.ToolTipText = v.IsDefault ? AdResources.Views_DefaultView_ToolTipText : AdResources.ViewsMenu_SavedView_ToolTipText;
                    savedViewsMenu.CheckOnClick = false;
                    savedViewsMenu.Checked = false;

                    if (v.ShortcutKeys != Keys.None)
                    {
                        savedViewsMenu.ShowShortcutKeys = true;
                        savedViewsMenu.ShortcutKeys = v.ShortcutKeys;
                    }

                    savedViewsMenu.Click += new EventHandler((m, n) =>
                    {
                        ((AdPropertyView)((ToolStripMenuItem)m).Tag).SetAdChartLinkerIgnoreProperties = true;
                        ((AdPropertyView)((ToolStripMenuItem)m).Tag).InvokeAllProperties();
                    });

                    viewsMenu.DropDownItems.Add(savedViewsMenu);
                }
            });

            // The same handler is attached to both sources. Its sender checks are what decide
            // which states trigger a rebuild.
            Ad.AdPropertyViews.PropertyChanged += updateNamedViewsHandler;
            Ad.AdShortcutKeys.PropertyChanged += updateNamedViewsHandler;

            // On this component's own "Disposed" notification, the views handler is detached from
            // both sources.
            PropertyChanged += new EventHandler<AdPropertyChangedEventArgs>((sender, e) =>
            {
                if (e.State == "Disposed")
                {
                    Ad.AdPropertyViews.PropertyChanged -= updateNamedViewsHandler;
                    Ad.AdShortcutKeys.PropertyChanged -= updateNamedViewsHandler;
                }
            });

            return viewsMenu;
        }

        /// <summary>
        /// Holds one sized label with the version string and the build date in short format.
        /// InitializeToolStrip later nests the hidden shortcut holder under this menu.
        /// </summary>
        private ToolStripMenuItem createAboutMenu()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = AdResources.AboutMenu_Text;
            menuItem.ToolTipText = AdResources.AboutMenu_ToolTipText;
            menuItem.CheckOnClick = false;

            // This Graphics comes from AdChartControl, not from the chart panel used by the tips
            // menu, and is disposed once the label has been created.
            using (Graphics g = AdChartControl.CreateGraphics())
            {
                menuItem.DropDownItems.Add(AdContextMenuStripHelper.CreateSizedToolStripLabel(g, string.Format(AdResources.AboutMenu_VersionText, NinjaTrader.Indicator.AuctionDashboard.AdVersionString, NinjaTrader.Indicator.AuctionDashboard.AdVersionDate.ToShortDateString())));
            }

            return menuItem;
        }

        #endregion
    }
}
