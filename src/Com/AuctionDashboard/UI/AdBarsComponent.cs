/*
 * Drives the bars area of the chart: a nested plotter draws each painted bar's volume, profiles
 * and heat columns, and a left-strip chart button opens a context menu of bar display actions. The
 * constructor creates the plotter and button, and OnInitialize builds the menu, reads the pin
 * settings and subscribes to chart, bars, plot-element, chart-control and cache events; OnDispose
 * removes those subscriptions. The pinning state kept here (shouldPinCurrentBars,
 * barsPinCurrentBarsCount, addedPinMargin) is read directly by the nested plotter, which draws the
 * forming bar, and optionally the bar before it, in a right margin reserved through the layout
 * manager. Clicks either open the menu with details of the clicked price and bar, add a price
 * marker, or are passed on to the composites. The internal members give other code OHLC values and
 * several bar widths.
 */
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;
using Com.AuctionDashboard.UI.Forms;
using Com.AuctionDashboard.Strategies;
using Com.CalriNo.Util;
using System.Windows.Forms;

namespace Com.AuctionDashboard.UI
{
  // AdBarsComponent is the controller for the bars display, combining the bar plotter with
  // the chart button and context menu
  internal class AdBarsComponent : AbstractAdUiComponent
  {
    /// <summary>
    /// Child component that does the per-bar drawing; created in the constructor and registered
    /// with AddChild. setShouldPinCurrentBars reads its IsAboveLimitedTextBarSpace, which
    /// recomputes its width as a side effect.
    /// </summary>
    private AdBarDataPlotter adBarDataPlotter;
    
    // controller pop up UI for displaying bar volume and other information
    private AdChartButton popUpButton;
    /// <summary>
    /// Created in OnInitialize, not in the constructor, so the button callback only touches it once
    /// initialization has run. Its Tag holds the last popup location as a boxed Point, or null to
    /// open at the button's default position.
    /// </summary>
    private ContextMenuStrip popUpContextMenuStrip;

    // clicked price/bar information, when available, for the context menu
    private ToolStripMenuItem clickedPriceMenuItem;
    /// <summary>
    /// Both clicked items are reused: their text and drop-downs are rebuilt on each detailed popup,
    /// and every popup overload removes them before showing the menu again.
    /// </summary>
    private ToolStripMenuItem clickedBarMenuItem;

    // pinned bar settings
    private bool barsPinCurrentBars;
    /// <summary>
    /// True only when pinning is enabled, the last painted bar is the last bar, and the plotter is
    /// narrower than LimitedTextWidth; the nested plotter reads it to decide whether to draw the
    /// pinned bars.
    /// </summary>
    private bool shouldPinCurrentBars;
    /// <summary>
    /// Cached from AdProps on init and on BarsSettingsChanged; a value above 1 makes the plotter
    /// split the pinned margin and draw the bar before the forming bar as well.
    /// </summary>
    private int barsPinCurrentBarsCount;
    /// <summary>
    /// Pixel width last reserved at the right of the chart for pinned bars; the plotter derives the
    /// pinned bars' bounds from it.
    /// </summary>
    private int addedPinMargin;

    // event queues for temporary user events - see plot of highlights in OnPlot() below
    private TimeStampedEventArgsQueue<HighlightBarEventArgs> highlightBarEvents;
    
    #region Component initialization and disposal
    
    /// <summary>
    /// The plotter is added as a child at z-order 0 and the button is created at int.MaxValue. The
    /// button's click callback runs only after OnInitialize has created the menu strip it refers
    /// to.
    /// </summary>
    internal AdBarsComponent( NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder ) : base( ad, plotZOrder )
    {
      // create component for plotting bar data, parented to this

      adBarDataPlotter = new AdBarDataPlotter( Ad, 0 );
      AddChild( adBarDataPlotter );

      popUpButton = new AdChartButton( Ad,
                                        int.MaxValue,
                                        AdPlots.ChartButtonSquareSize,
                                        ( AdEventManager.AdMouseEventArgs evt ) =>
                                                                              {
                                                                                // Clearing Tag makes the no-argument overload open
                                                                                // the menu at the button's default position instead
                                                                                // of the last clicked point; returning true reports
                                                                                // the click as handled.
                                                                                popUpContextMenuStrip.Tag = null;
                                                                                popUpPopUpContextMenuStrip();
                                                                                return true;
                                                                              },
                                        AdResources.Image_BarsPopUp_3, null, null );

      // Here the items only get their unformatted resource text; buildClickedPriceMenuItem and
      // buildClickedBarMenuItem replace it with formatted text before each use.
      clickedPriceMenuItem = new ToolStripMenuItem( AdResources.BuySellPrint_ClickedPrice_Text );
      clickedBarMenuItem = new ToolStripMenuItem( AdResources.BuySellPrint_ClickedBar_Text );

      #region Bar inspect and other user events

      // bar highlight events - these events are time stamped and queued in order to insure they
      // persist at least the linger time

      highlightBarEvents = new TimeStampedEventArgsQueue<HighlightBarEventArgs>( AdPlots.UserItemLingerTicks );
      
      #endregion

      // Places the pop-up button in the layout manager's left button strip, owned by this
      // component.
      AdChartLayouManager.AddLeftButtonStripButton( popUpButton, this, 10 );
    }
    
    /// <summary>
    /// The menu and button state are set up first, then the pin fields are cached before
    /// setShouldPinCurrentBars runs. Passing true forces setAddedPinMargin, so the right margin is
    /// added or removed even though shouldPinCurrentBars starts false and may not change.
    /// </summary>
    protected override void OnInitialize()
    {
      createPopUpContextMenuStrip();

      setPopUpButtonState();

      barsPinCurrentBars = AdProps.Bars.PinCurrentBars;
      barsPinCurrentBarsCount = AdProps.Bars.PinCurrentBarsCount;
      setShouldPinCurrentBars( true );
      
      AdEvents.ChartEvent += handleChartEvent;
      AdEvents.BarsEvent += handleBarsEvent;
      AdEvents.PlotElementsEvent += handlePlotElementsEvent;
      AdEvents.ChartControlEvent += handleChartControlEvent;

      // Cache rebuilds can change the largest volumes, which feed WideBarSpace and therefore the
      // pinned margin.
      Ad.AdMarketData.PriceScaleVolumeCache.PropertyChanged += handlePriceScaleVolumeCache;

      // The component shows only for display modes 0 and 2; handleChartEvent applies the same rule
      // when the mode changes.
      Visible = AdProps.Chart.DisplayMode == 0 || AdProps.Chart.DisplayMode == 2;
    }
    
    private void setPopUpButtonState()
    {
      // Chosen again on every BarsSettingsChanged, so toggling UseTrueAuctionBalance resizes the
      // button between the double-tall size with the tab icon and the square size with the plain
      // icon.
      if ( AdProps.Bars.UseTrueAuctionBalance )
      {
        popUpButton.SetSize( AdPlots.ChartButtonDoubleTallSquareSize );
        popUpButton.SetIcons( AdResources.Image_BarsPopUp_3_Tab, null, null, true );
      }
      else
      {
        popUpButton.SetSize( AdPlots.ChartButtonSquareSize );
        popUpButton.SetIcons( AdResources.Image_BarsPopUp_3, null, null, true );
      }
    }

    /// <summary>
    /// Builds the whole menu once. Most entries are menu items created by AdActions for an action
    /// type; the heat threshold combo box and the pin count pair are built by hand with their own
    /// handlers.
    /// </summary>
    private void createPopUpContextMenuStrip()
    {
      popUpContextMenuStrip = new ContextMenuStrip();
      
      AdContextMenuStripHelper.InsertHeaderLabel( AdResources.BuySellPrint_ContextMenu_Bars_Text, popUpContextMenuStrip.Items );

      popUpContextMenuStrip.Items.Add( new ToolStripMenuItem( AdResources.ContextMenu_Volume_Text, null, new ToolStripItem[]
      {
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_MarketVolume ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_MarketDelta ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_TabVolume ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_TabDelta ) ).CreateToolStripMenuItem(),
        new ToolStripSeparator(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_TrueAuctionDelta ) ).CreateToolStripMenuItem(),
        new ToolStripSeparator(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_Absorption ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_AbsorptionDelta ) ).CreateToolStripMenuItem(),
        new ToolStripSeparator(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_WeightedAverageTradeSize ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_AverageTradeSize ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_VolumeDisplay_MaxTradeSize ) ).CreateToolStripMenuItem()
      } ) );

      popUpContextMenuStrip.Items.Add( new ToolStripMenuItem( AdResources.Bars_ContextMenu_WideDisplay_Text, null, new ToolStripItem[]
      {
        AdActions.GetAction( typeof( AdActions.Bars_WideDisplay_TextAndTrueAuctionDelta ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_WideDisplay_TextAndProfiles ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_WideDisplay_Text ) ).CreateToolStripMenuItem(),
        AdActions.GetAction( typeof( AdActions.Bars_WideDisplay_Profiles ) ).CreateToolStripMenuItem(),
        new ToolStripSeparator(),
        new ToolStripMenuItem( AdResources.ContextMenu_Profiles_Text, null, new ToolStripItem[]
        {
          AdActions.GetAction( typeof( AdActions.Bars_ProfileDisplay_Normal ) ).CreateToolStripMenuItem(),
          AdActions.GetAction( typeof( AdActions.Bars_ProfileDisplay_HighVolumeOnTips ) ).CreateToolStripMenuItem(),
          AdActions.GetAction( typeof( AdActions.Bars_ProfileDisplay_Centered ) ).CreateToolStripMenuItem()
        } ),
        new ToolStripMenuItem( AdResources.ContextMenu_ProfileScaling_Text, null, new ToolStripItem[]
        {
          AdActions.GetAction( typeof( AdActions.Bars_ProfileDisplay_ScaleProfilesEntireSession ) ).CreateToolStripMenuItem(),
          AdActions.GetAction( typeof( AdActions.Bars_ProfileDisplay_ScaleProfilesVisibleBars ) ).CreateToolStripMenuItem(),
          AdActions.GetAction( typeof( AdActions.Bars_ProfileDisplay_ScaleProfilesIndividually ) ).CreateToolStripMenuItem()
        })
      } ) );

      ToolStripMenuItem markup = new ToolStripMenuItem( AdResources.ContextMenu_Markup_Text );
      popUpContextMenuStrip.Items.Add( markup );

      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowValueArea ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowPoc ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( new ToolStripSeparator() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_BarsHeat_ShowHeat ) ).CreateToolStripMenuItem() );
      
      ToolStripMenuItem barsHeatSubMenu = new ToolStripMenuItem( AdResources.BuySellPrint_ContextMenu_Heat_Text );
      
      barsHeatSubMenu.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_BarsHeat_HeatShowsUnsatisfiedVolume ) ).CreateToolStripMenuItem() );
      barsHeatSubMenu.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_BarsHeat_HeatShowsFrequency ) ).CreateToolStripMenuItem() );
      barsHeatSubMenu.DropDownItems.Add( new ToolStripSeparator() );
      
      // The Graphics from the chart panel is only used to size the threshold label and is disposed
      // by the using block.
      using ( Graphics graphics = AdChartPanel.CreateGraphics() )
        barsHeatSubMenu.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( graphics, AdResources.Strategies_BarsHeatThreshold_Text ) );

      // The five entries are in index order, and the selected index is stored directly as
      // AdProps.Strategies.BarsHeatThreshold, which GetBarsHeatBrush reads as 0 to 4. The initial
      // SelectedIndex is set before SelectedIndexChanged is subscribed, so it does not write back
      // or refresh.
      ToolStripComboBox heatThreshold = new ToolStripComboBox();
      heatThreshold.Items.Add( new ToolStripMenuItem( AdResources.Strategies_BarsHeatThresholdVeryLow_Text ) );
      heatThreshold.Items.Add( new ToolStripMenuItem( AdResources.Strategies_BarsHeatThresholdLow_Text ) );
      heatThreshold.Items.Add( new ToolStripMenuItem( AdResources.Strategies_BarsHeatThresholdMedium_Text ) );
      heatThreshold.Items.Add( new ToolStripMenuItem( AdResources.Strategies_BarsHeatThresholdHigh_Text ) );
      heatThreshold.Items.Add( new ToolStripMenuItem( AdResources.Strategies_BarsHeatThresholdVeryHigh_Text ) );
      heatThreshold.SelectedIndex = AdProps.Strategies.BarsHeatThreshold;
      heatThreshold.DropDownStyle = ComboBoxStyle.DropDownList;
      
      // Keeps the combo box in step when strategy settings change elsewhere. Setting SelectedIndex
      // raises SelectedIndexChanged only when the index actually differs; in that case it writes
      // back the same property value and refreshes.
      EventHandler<AdStrategiesEventArgs> barsHeatChanged = Ad.AdEvents.UiHandler<AdStrategiesEventArgs>( false,  ( sender, e ) =>
      {
        heatThreshold.SelectedIndex = AdProps.Strategies.BarsHeatThreshold;
        
        e.RequestUiRefresh();
      });

      // Writes the user's choice to the property and asks for an immediate asynchronous chart
      // refresh.
      EventHandler heatThresholdChanged = ( sender, e ) =>
      {
        AdProps.Strategies.BarsHeatThreshold = heatThreshold.SelectedIndex;
        AdChart.RefreshNowAsync();
      };
      
      // Declared as null first so that the lambda below can refer to itself when it unsubscribes.
      EventHandler heatThresholdDisposed = null;
      
      // Once the combo box is disposed, all three handlers are removed; detaching from
      // AdEvents.StrategiesEvent drops the event's reference to the closure over the combo box.
      heatThresholdDisposed = ( sender, e ) =>
      {
        AdEvents.StrategiesEvent -= barsHeatChanged;
        heatThreshold.SelectedIndexChanged -= heatThresholdChanged;
        heatThreshold.Disposed -= heatThresholdDisposed;
      };

      AdEvents.StrategiesEvent += barsHeatChanged;
      heatThreshold.SelectedIndexChanged += heatThresholdChanged;
      heatThreshold.Disposed += heatThresholdDisposed;
      
      barsHeatSubMenu.DropDownItems.Add( heatThreshold );

      markup.DropDownItems.Add( barsHeatSubMenu );

      markup.DropDownItems.Add( new ToolStripSeparator() );
      
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowPenetrations ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowAbsorptionMarkers ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowCumTrueAuctionDeltaZeros ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowBarTav ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowMvp ) ).CreateToolStripMenuItem() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowLiftedLoweredAuctions ) ).CreateToolStripMenuItem() );

      markup.DropDownItems.Add( new ToolStripSeparator() );
      markup.DropDownItems.Add( AdActions.GetAction( typeof( AdActions.Bars_Markup_ShowMarkersWhenNarrow ) ).CreateToolStripMenuItem() );

      // Both submenus are kept in locals because they are passed separately to the helper call at
      // the end of this method.
      ToolStripMenuItem adverseSubMenu = AdActions.GetAction( typeof( AdActions.Bars_ApvsDisplayed ) ).CreateToolStripMenuItem();
      popUpContextMenuStrip.Items.Add( adverseSubMenu );
      
      ToolStripMenuItem barDeltaDisplaySubMenu = AdActions.GetAction( typeof( AdActions.Bars_BarDeltaDisplaySettings ) ).CreateToolStripMenuItem();
      popUpContextMenuStrip.Items.Add( barDeltaDisplaySubMenu );

      popUpContextMenuStrip.Items.Add( new ToolStripSeparator() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_DrawBarsUsingTrueAuctionDelta ) ).CreateToolStripMenuItem() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_ToggleBarTrueAuctionDeltaDisplayWhenNarrow ) ).CreateToolStripMenuItem() );

      popUpContextMenuStrip.Items.Add( new ToolStripSeparator() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_PinCurrentBars ) ).CreateToolStripMenuItem() );
      
      // Declared as null first so that each click handler can uncheck the other item. The two
      // items act as a radio pair writing PinCurrentBarsCount 1 or 2; neither starts checked if
      // the stored count is some other value.
      ToolStripMenuItem pinOne = null;
      ToolStripMenuItem pinTwo = null;

      pinOne = new ToolStripMenuItem( AdResources.Ordinal_One, null, ( sender, e ) =>
      {
        pinOne.Checked = true;
        pinTwo.Checked = false;
        AdProps.Bars.PinCurrentBarsCount = 1;
      });
      pinOne.Checked = AdProps.Bars.PinCurrentBarsCount == 1;

      pinTwo = new ToolStripMenuItem( AdResources.Ordinal_Two, null, ( sender, e ) =>
      {
        pinOne.Checked = false;
        pinTwo.Checked = true;
        AdProps.Bars.PinCurrentBarsCount = 2;
      });
      pinTwo.Checked = AdProps.Bars.PinCurrentBarsCount == 2;

      popUpContextMenuStrip.Items.Add( new ToolStripMenuItem( AdResources.Bars_PinCurrentBars_Select_Text, null, new ToolStripItem[]
      {
        pinOne,
        pinTwo
      }));

      popUpContextMenuStrip.Items.Add( new ToolStripSeparator() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_ZoomWide ) ).CreateToolStripMenuItem() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_ZoomMedium ) ).CreateToolStripMenuItem() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_ZoomNarrow ) ).CreateToolStripMenuItem() );
      popUpContextMenuStrip.Items.Add( AdActions.GetAction( typeof( AdActions.Bars_ZoomOut ) ).CreateToolStripMenuItem() );

      popUpContextMenuStrip.Items.Add( new ToolStripSeparator() );

      // display a tips menu
      popUpContextMenuStrip.Items.Add( new ToolStripMenuItem( AdResources.ContextMenu_Tips_Text, null, new ToolStripItem[]
      {
        AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_Tip_ShiftClick, AdShortcutKeys.MouseGestures.GetModifierKeysString( AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice ) ) ),
        new ToolStripSeparator(),
        AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_Tip_AltClick, AdShortcutKeys.MouseGestures.GetModifierKeysString( AdShortcutKeys.MouseGestures.MouseGesture.AddCompositeElementAtPrice ) ) )
      } ) );

      // The reopen callback uses the no-argument overload, which reopens at the Tag location but
      // strips the clicked price and bar items, so a reopened menu lacks those details.
      AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem( popUpContextMenuStrip.Items, () => popUpPopUpContextMenuStrip(), adverseSubMenu, barDeltaDisplaySubMenu );
    }

    /// <summary>
    /// Before showing, each clicked item is removed along with the separator inserted beneath it.
    /// With both present the order is price, bar, separator: removing the price leaves the bar on
    /// top, so no separator goes; removing the bar then exposes the separator, which is removed.
    /// The menu opens at Tag if it is set, otherwise at the button.
    /// </summary>
    private void popUpPopUpContextMenuStrip()
    {
      // remove clicked menu items if showing
      if ( popUpContextMenuStrip.Items.Contains( clickedPriceMenuItem ) )
      {
        popUpContextMenuStrip.Items.Remove( clickedPriceMenuItem );
        
        if ( popUpContextMenuStrip.Items[ 0 ] as ToolStripSeparator != null )
          popUpContextMenuStrip.Items.RemoveAt( 0 );
      }

      if ( popUpContextMenuStrip.Items.Contains( clickedBarMenuItem ) )
      {
        popUpContextMenuStrip.Items.Remove( clickedBarMenuItem );

        if ( popUpContextMenuStrip.Items[ 0 ] as ToolStripSeparator != null )
          popUpContextMenuStrip.Items.RemoveAt( 0 );
      }
      
      if ( popUpContextMenuStrip.Tag != null )
        popUpButton.PopupContextMenuStrip( popUpContextMenuStrip, ( Point ) popUpContextMenuStrip.Tag );
      else
        popUpButton.PopupContextMenuStrip( popUpContextMenuStrip );
    }
    
    /// <summary>
    /// Same removal as the no-argument overload, but the location is stored in Tag so that a later
    /// reopen through the no-argument overload appears at the same point.
    /// </summary>
    private void popUpPopUpContextMenuStrip( Point location )
    {
      // remove clicked menu items if showing
      if ( popUpContextMenuStrip.Items.Contains( clickedPriceMenuItem ) )
      {
        popUpContextMenuStrip.Items.Remove( clickedPriceMenuItem );
        
        if ( popUpContextMenuStrip.Items[ 0 ] as ToolStripSeparator != null )
          popUpContextMenuStrip.Items.RemoveAt( 0 );
      }

      if ( popUpContextMenuStrip.Items.Contains( clickedBarMenuItem ) )
      {
        popUpContextMenuStrip.Items.Remove( clickedBarMenuItem );

        if ( popUpContextMenuStrip.Items[ 0 ] as ToolStripSeparator != null )
          popUpContextMenuStrip.Items.RemoveAt( 0 );
      }
      
      popUpContextMenuStrip.Tag = location;

      popUpButton.PopupContextMenuStrip( popUpContextMenuStrip, location );
    }
        
    /// <summary>
    /// After clearing old details, inserts at index 0 a separator, then the bar item, then the
    /// price item if there is one, leaving the order price, bar, separator, then the fixed items. A
    /// null clickedPrice, meaning no price data at the clicked level, shows only the bar item.
    /// </summary>
    private void popUpPopUpContextMenuStrip( Point location, PriceData clickedPrice, BarData clickedBar )
    {
      // remove clicked menu items if showing
      if ( popUpContextMenuStrip.Items.Contains( clickedPriceMenuItem ) )
      {
        popUpContextMenuStrip.Items.Remove( clickedPriceMenuItem );
        
        if ( popUpContextMenuStrip.Items[ 0 ] as ToolStripSeparator != null )
          popUpContextMenuStrip.Items.RemoveAt( 0 );
      }

      if ( popUpContextMenuStrip.Items.Contains( clickedBarMenuItem ) )
      {
        popUpContextMenuStrip.Items.Remove( clickedBarMenuItem );
        
        if ( popUpContextMenuStrip.Items[ 0 ] as ToolStripSeparator != null )
          popUpContextMenuStrip.Items.RemoveAt( 0 );
      }
      
      // reinsert clicked bar at top of context menu strip
      popUpContextMenuStrip.Items.Insert( 0, new ToolStripSeparator() );

      // build the clicked bar menu item
      buildClickedBarMenuItem( clickedBar );
      popUpContextMenuStrip.Items.Insert( 0, clickedBarMenuItem );

      if ( clickedPrice != null )
      {
        // build the clicked price menu item and insert it above the clicked bar item
        buildClickedPriceMenuItem( clickedPrice );
        popUpContextMenuStrip.Items.Insert( 0, clickedPriceMenuItem );
      }

      popUpContextMenuStrip.Tag = location;

      popUpButton.PopupContextMenuStrip( popUpContextMenuStrip, location );
    }
    
    /// <summary>
    /// Reads PriceData fields under MarketDataTreeLock because the same tree is read elsewhere
    /// under that lock. The drop-down is cleared and rebuilt with max buy and sell tick sizes, max
    /// penetrated sizes (true for the buy side), absorbed offers and bids, and first and last touch
    /// times with side and volume.
    /// </summary>
    private void buildClickedPriceMenuItem( PriceData clickedPrice )
    {
      lock ( Ad.AdMarketData.MarketDataTreeLock )
      {
        clickedPriceMenuItem.DropDownItems.Clear();

        clickedPriceMenuItem.Text = string.Format( AdResources.BuySellPrint_ClickedPrice_Text, clickedPrice.Price );

        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_MaxBuy, clickedPrice.MaxTickSize( TickType.Up ) ) ) );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_MaxSell, clickedPrice.MaxTickSize( TickType.Down ) ) ) );
        clickedPriceMenuItem.DropDownItems.Add( new ToolStripSeparator() );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_MaxPenetratedBuy, clickedPrice.MaxPenetratedTickSize( true ) ) ) );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_MaxPenetratedSell, clickedPrice.MaxPenetratedTickSize( false ) ) ) );
        clickedPriceMenuItem.DropDownItems.Add( new ToolStripSeparator() );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_AbsorbedOffers, clickedPrice.AbsorbedOffers ) ) );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_AbsorbedBids, clickedPrice.AbsorbedBids ) ) );
        clickedPriceMenuItem.DropDownItems.Add( new ToolStripSeparator() );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_FirstTouch_Time, clickedPrice.FirstTick.Time ), string.Format( AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString( clickedPrice.FirstTick.TickType ), clickedPrice.FirstTick.Volume ) ) );
        clickedPriceMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_LastTouch_Time, clickedPrice.LastTick.Time ), string.Format( AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString( clickedPrice.LastTick.TickType ), clickedPrice.LastTick.Volume ) ) );
      }
    }
    
    /// <summary>
    /// Same layout as the price item without the penetration rows; the title uses the bar's time
    /// from AdBars.GetTime.
    /// </summary>
    private void buildClickedBarMenuItem( BarData clickedBar )
    {
      lock ( Ad.AdMarketData.MarketDataTreeLock )
      {
        clickedBarMenuItem.DropDownItems.Clear();

        clickedBarMenuItem.Text = string.Format( AdResources.BuySellPrint_ClickedBar_Text, AdBars.GetTime( clickedBar.BarId ) );

        clickedBarMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_MaxBuy, clickedBar.MaxTickSize( TickType.Up ) ) ) );
        clickedBarMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_MaxSell, clickedBar.MaxTickSize( TickType.Down ) ) ) );
        clickedBarMenuItem.DropDownItems.Add( new ToolStripSeparator() );
        clickedBarMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_AbsorbedOffers, clickedBar.AbsorbedOffers ) ) );
        clickedBarMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_AbsorbedBids, clickedBar.AbsorbedBids ) ) );
        clickedBarMenuItem.DropDownItems.Add( new ToolStripSeparator() );
        clickedBarMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_FirstTouch_Time, clickedBar.FirstTick.Time ), string.Format( AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString( clickedBar.FirstTick.TickType ), clickedBar.FirstTick.Volume ) ) );
        clickedBarMenuItem.DropDownItems.Add( AdContextMenuStripHelper.CreateSizedToolStripLabel( Args.G, string.Format( AdResources.BuySellPrint_ClickedItem_LastTouch_Time, clickedBar.LastTick.Time ), string.Format( AdResources.BuySellPrint_ClickedItem_Touch_TypeAndVolume, AdResourcesHub.GetBuySellString( clickedBar.LastTick.TickType ), clickedBar.LastTick.Volume ) ) );
      } 
    }
    
    /// <summary>
    /// Removes the five handlers added in OnInitialize and disposes the menu strip. The heat
    /// threshold combo box removes its own subscriptions from its Disposed handler.
    /// </summary>
    protected override void OnDispose()
    {
      AdEvents.ChartEvent -= handleChartEvent;
      AdEvents.BarsEvent -= handleBarsEvent;
      AdEvents.PlotElementsEvent -= handlePlotElementsEvent;
      AdEvents.ChartControlEvent -= handleChartControlEvent;

      Ad.AdMarketData.PriceScaleVolumeCache.PropertyChanged -= handlePriceScaleVolumeCache;
      
      adBarDataPlotter = null;

      if ( popUpContextMenuStrip != null )
        popUpContextMenuStrip.Dispose();
    }
    
    #endregion Component initialization and disposal
    
    #region Event handlers

    /// <summary>
    /// A display mode change can show or hide the bars, so pinning is recomputed with a forced
    /// margin reset.
    /// </summary>
    private void handleChartEvent( object sender, AdChartEventArgs e )
    {
      if ( e.State == AdChartEventArgsState.DisplayModeChanged )
      {
        Visible = AdProps.Chart.DisplayMode == 0 || AdProps.Chart.DisplayMode == 2;
        setShouldPinCurrentBars( true );
      }
    }

    /// <summary>
    /// The cached pin fields are refreshed first because the plotter reads them directly, then the
    /// button shape and pin state follow the new settings before a UI refresh is requested.
    /// </summary>
    private void handleBarsEvent( object sender, AdBarsEventArgs e )
    {
      if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
      {
        barsPinCurrentBars = AdProps.Bars.PinCurrentBars;
        barsPinCurrentBarsCount = AdProps.Bars.PinCurrentBarsCount;
        
        setPopUpButtonState();
        
        setShouldPinCurrentBars( true );
        
        e.RequestUiRefresh();
      }
    }
        
    /// <summary>
    /// Font or element changes alter the text measured in WideBarSpace, so the reserved margin is
    /// remeasured, but only while pinning is active.
    /// </summary>
    private void handlePlotElementsEvent( object sender, AdPlotElementsEventArgs e )
    {
      if ( e.State == AdPlotElementsEventArgsState.SettingChanged )
        if ( shouldPinCurrentBars )
          setAddedPinMargin(); // reset if fonts are adjusted
    }

    /// <summary>
    /// Scrolling or rescaling can move the last bar off screen or widen the bars. Passing false
    /// recomputes the margin only when pinning flips: for example, scrolling back so the last bar
    /// is no longer painted turns pinning off and removes the margin.
    /// </summary>
    private void handleChartControlEvent( object sender, AdChartControlEventArgs e )
    {
      if ( e.State == AdChartControlEventArgsState.ChartVisibleBarsChanged
           || e.State == AdChartControlEventArgsState.ChartXScaleChanged )
      {
        setShouldPinCurrentBars( false );
      }
    }
    
    /// <summary>
    /// Only the "Cache" state matters, since a rebuilt cache can change the largest volumes behind
    /// WideBarSpace.
    /// </summary>
    private void handlePriceScaleVolumeCache( object sender, AdPropertyChangedEventArgs e )
    {
      if ( e.State == "Cache" )
        if ( shouldPinCurrentBars )
          setAddedPinMargin(); // reset if cache rebuilds
    }

    /// <summary>
    /// All three conditions must hold. The plotter test is negated, so pinned wide copies appear
    /// only while normal bars are too narrow for limited text. The margin is reset when forced or
    /// when the pin state changes.
    /// </summary>
    private void setShouldPinCurrentBars( bool resetPinMargin )
    {
      bool wasShouldPinCurrentBars = shouldPinCurrentBars;

      shouldPinCurrentBars = AdProps.Bars.PinCurrentBars
                               && Ad.LastBarIndexPainted == AdBars.Count - 1
                               && ! adBarDataPlotter.IsAboveLimitedTextBarSpace;

      if ( resetPinMargin || wasShouldPinCurrentBars != shouldPinCurrentBars )
        setAddedPinMargin();
    }
    
    /// <summary>
    /// Margin is min(bars in session, pin count) × WideBarSpace plus the outline spacing; for
    /// example, count 2, one bar so far, WideBarSpace 90 and spacing 4 give 1 × 90 + 4 = 94.
    /// WideBarSpace takes the same lock again, which C# lock allows on the same thread. If pinning
    /// is off, this component's margin is removed.
    /// </summary>
    private void setAddedPinMargin()
    {
      if ( shouldPinCurrentBars )
      {
        lock ( Ad.AdMarketData.MarketDataTreeLock )
          addedPinMargin = Math.Min( Ad.AdMarketData.SessionData.BarDataByBar.Count, AdProps.Bars.PinCurrentBarsCount ) * WideBarSpace + (int) AdPlots.BarOutlineSpacing;
        
        // reserve the pinned bars margin at the right of the chart
        AdChartLayouManager.AddToBarMarginRight( this, addedPinMargin );
      }
      else
        AdChartLayouManager.RemoveFromBarMarginRight( this );
    }

    #endregion Event handlers
    
    #region Custom drawing
    
    /// <summary>
    /// Each queued highlight for a painted bar is drawn as a full-height vertical gradient band
    /// centred on the bar. The band width is the larger of a DPI-scaled 20 and BarSpace; with
    /// BarSpace 8, a 20-pixel band starts 10 pixels left of the bar centre.
    /// </summary>
    protected override void OnPlot()
    {
      // plot highlighted and other user events
      float width;
      float x;
      
      foreach ( HighlightBarEventArgs hba in highlightBarEvents.CurrentEvents )
      {
        if ( hba.BarId >= Ad.FirstBarIndexPainted
             && hba.BarId <= Ad.LastBarIndexPainted )
        {
          width = Math.Max( AdPlots.GetDpiScaledWidth( 20f ), AdChartLayouManager.BarSpace );
          x = AdChartControl.GetXByBarIdx( AdBars, hba.BarId ) - width * 0.5f;
          
          DrawVerticalGradientRectInset( x,
                                         Bounds.Y,
                                         width,
                                         Bounds.Height,
                                         AdPlots.InfoHighlightBrush,
                                         AdPlots.InfoHighlightDimBrush,
                                         AdPlots.ControlDimPen );
        }
      }
    }
    
    #endregion
    
    #region User interaction
    
    // Consume a click event on the bars, returning false if not handled
    protected override bool OnTryConsumeClick( AdEventManager.AdMouseEventArgs evt )
    {
      // Gestures are tested in order: the context-menu gesture first, then the add-marker gesture,
      // and otherwise the click goes to the composites.
      if ( AdShortcutKeys.MouseGestures.IsGestureModifiers( AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu, evt.Control, evt.Shift, evt.Alt, false ) )
      {
        double price;
        int barIdx;
        float barCenterX;
        float barWidth;
        
        // display context menu at clicked position, with clicked price/bar details when available
        if ( ! AdChart.TryGetPriceClicked( evt.Location, out price ) || ! AdChart.TryGetBarClicked( evt.Location, out barIdx, out barCenterX, out barWidth ) )
        {
          // Reached when the click resolves to no price or no bar; short-circuiting skips the bar
          // lookup if the price fails. The plain menu opens at the click point.
          popUpPopUpContextMenuStrip( evt.Location );
          return true;
        }
        
        BarData barDataClicked = null;
        PriceData priceDataClicked = null;
        
        // The bar is looked up under the market data lock; the price lookup may return null when
        // that bar has no data at the clicked price.
        lock ( Ad.AdMarketData.MarketDataTreeLock )
        {
          if ( Ad.AdMarketData.SessionData.TryGetBar( barIdx, out barDataClicked ) )
            priceDataClicked = barDataClicked.GetPriceData( price );
        }
        
        // The chart had a bar at that index but the session held no bar data for it, so no details
        // can be shown.
        if ( barDataClicked == null )
        {
          popUpPopUpContextMenuStrip( evt.Location );
          return true;
        }
      
        popUpPopUpContextMenuStrip( evt.Location, priceDataClicked, barDataClicked );
        return true;
      }
      else if ( AdShortcutKeys.MouseGestures.IsGestureModifiers( AdShortcutKeys.MouseGestures.MouseGesture.AddElementAtPrice, evt.Control, evt.Shift, evt.Alt, false ) )
      {
        double price;
        int barIdx;
      
        // A marker is added only when both price and bar resolve; false is returned if either
        // lookup fails or AddUserMarker returns null.
        return AdChart.TryGetPriceClicked( evt.Location, out price ) && AdChart.TryGetBarClicked( evt.Location, out barIdx )
                 && Ad.AdPriceMarkers.AddUserMarker( price, barIdx ) != null;
      }
      else
        return Ad.AdComposites.TryHandleClick( evt );
    }

    #endregion User interaction
    
    #region Internal interface - method and property implementation

    /// <summary>
    /// The time-stamped event is queued for OnPlot to draw, and an asynchronous refresh is
    /// requested so the band appears without waiting for new data.
    /// </summary>
    internal void HighlightBar( int barId )
    {
      highlightBarEvents.TryEnqueue( new HighlightBarEventArgs( barId ) );

      AdChart.RefreshAsync();
    }
    
    /// <summary>
    /// ChartingOhlcSource 1 or below uses MaxHigh/MinLow, 2 uses the bar OHLC high and low, and
    /// other values use the highest and lowest price nodes. The first two succeed only when both
    /// values are positive, but still return the values when they fail; missing price nodes yield
    /// -1 and -1.
    /// </summary>
    internal bool GetHighLow( BarData barData, out double high, out double low )
    {
      bool result = false;
      
      lock ( Ad.AdMarketData.MarketDataTreeLock )
      {
        // client may favor actual trade session or chart hlc min-max
        
        if ( AdProps.Bars.ChartingOhlcSource <= 1 )
        {
          high = barData.MaxHigh;
          low = barData.MinLow;
          result = high > 0 && low > 0;
        }
        else if ( AdProps.Bars.ChartingOhlcSource == 2 )
        {
          high = barData.BarOhlcHigh;
          low = barData.BarOhlcLow;
          result = high > 0 && low > 0;
        }
        else if ( barData.Highest != null && barData.Lowest != null  )
        {
          high = barData.Highest.Price;
          low = barData.Lowest.Price;
          result = true;
        }
        else
        {
          high = -1;
          low = -1;
        }
      }

      return result;
    }

    /// <summary>
    /// Sources 0 and 2 take open and close from the bar OHLC, and any other value, including 1,
    /// takes them from the open and close price nodes. So source 0 pairs MaxHigh/MinLow with OHLC
    /// open and close, while source 1 pairs them with price-node open and close. Missing nodes
    /// yield -1 and false.
    /// </summary>
    internal bool GetOc( BarData barData, out double open, out double close )
    {
      bool result;

      lock ( Ad.AdMarketData.MarketDataTreeLock )
      {
        if ( AdProps.Bars.ChartingOhlcSource == 0
             || AdProps.Bars.ChartingOhlcSource == 2 )
        {
          open = barData.BarOhlcOpen;
          close = barData.BarOhlcClose;
          result = open > 0 && close > 0;
        }
        else if ( barData.OpenPrice != null && barData.ClosePrice != null )
        {
          open = barData.OpenPrice.Price;
          close = barData.ClosePrice.Price;
          result = true;
        }
        else
        {
          open = -1;
          close = -1;
          result = false;
        }
      }

      return result;
    }

    /// <summary>
    /// Each of these pass-through properties makes the plotter recompute plotterWidth and drawHeat,
    /// so reading them changes plotter state.
    /// </summary>
    internal bool IsAboveLimitedTextBarSpace
    {
      get { return adBarDataPlotter.IsAboveLimitedTextBarSpace; }
    }

    internal bool IsAboveMinTextBarSpace
    {
      get { return adBarDataPlotter.IsAboveMinTextBarSpace; }
    }

    internal float BarOutlineSpacing
    {
      get { return adBarDataPlotter.BarOutlineSpacing; }
    }

    /// <summary>
    /// Takes the largest up/down volume of this session and its prior sessions, with a floor of
    /// 199, and measures it in the plain font. Width is max(MinBuySellTextWidth + 1, twice the text
    /// width + the MVP marker width), plus outline spacing, plus 3, plus two heat columns when heat
    /// is shown, rounded up. For example, text 20, marker 6, minimum 30 and spacing 4 give max(31,
    /// 46) + 4 + 3 = 53.
    /// </summary>
    internal int WideBarSpace
    {
      get
      {
        Graphics graphics;
        
        float wide;
        int result;

        long max;
        long sessionLargest;

        lock ( Ad.AdMarketData.MarketDataTreeLock )
        {
          max = Math.Max( 199, Ad.AdMarketData.SessionData.GetMaxUpDownVolume( false ) );
          
          foreach ( SessionData priorSession in Ad.AdMarketData.SessionData.PriorSessions )
            if ( ( sessionLargest = priorSession.GetMaxUpDownVolume( false ) ) > max )
              max = sessionLargest;
        }
        
        // The panel Graphics is created outside the lock and disposed in finally, even if
        // measuring throws.
        graphics = AdChartPanel.CreateGraphics();

        try
        {
          wide = Math.Max( AdPlots.MinBuySellTextWidth + 1f, graphics.MeasureString( AdPlots.FormatNoMinus( max, false ), AdPlots.PlainFont ).Width * 2f + AdPlots.MaxBarMvpMarkerSize.Width );

          wide = wide + AdPlots.BarOutlineSpacing + ( AdProps.Bars.ShowHeat ? AdPlots.BarsHeatWidth * 2f + 3f : 3f );

          result = (int) Math.Ceiling( wide );
        }
        finally
        {
          graphics.Dispose();
        }
        
        return result;
      }
    }

    internal int MediumBarSpace
    {
      get
      {
        // Truncated to int; for example, LimitedTextWidth 40 and spacing 4 give 43.
        return (int) ( Ad.AdPlots.LimitedTextWidth + Ad.AdPlots.BarOutlineSpacing - 1 );
      }
    }

    internal int NarrowBarSpace
    {
      get
      {
        // For example, MicroWidth 3, MinTextWidth 20 and MinTextBarOutlineSpacing 2 give max(3,
        // 10) + 2 = 12, then 16 after adding 4.
        return (int) ( Math.Max( AdPlots.MicroWidth, AdPlots.MinTextWidth * 0.5f ) + Ad.AdPlots.MinTextBarOutlineSpacing ) + 4;
      }
    }

    internal int MinTextBarSpace
    {
      // Rounded up rather than truncated, so a fractional total such as 24.2 gives 25.
      get { return (int) ( Math.Ceiling( AdPlots.MinTextWidth + AdPlots.BarOutlineSpacing) ); }
    }

    #endregion internal interface
      
    #region Private Helper Classes
    
    // Private class for timestamp event helpers
    private class HighlightBarEventArgs : TimeStampedEventArgs
    {
      /// <summary>
      /// Carries the highlighted bar id; the time stamp comes from the base class and the queue
      /// uses it.
      /// </summary>
      internal HighlightBarEventArgs( int barId )
      {
        BarId = barId;
      }

      internal int BarId { get; private set; }
    }
    
    // Private class for bar plotting
    private class AdBarDataPlotter : AdBarDataComponent
    {
      /// <summary>
      /// Set by setDrawHeat and read in OnPriceLoop, so heat columns follow whichever width was
      /// last checked.
      /// </summary>
      private bool drawHeat;
      /// <summary>
      /// Room for two heat columns, one on each side of the bar.
      /// </summary>
      private float heatWidth;
      private float plotterWidth;
      private bool barsShowHeat;
      /// <summary>
      /// Cached heat settings, refreshed on BarsHeatSettingsChanged and read by GetBarsHeatBrush.
      /// </summary>
      private int strategiesBarsHeatMode;
      /// <summary>
      /// 0 scales profiles per session, 1 over the painted range, and 2 per bar; OnPlot and
      /// setPriceScaleVolumesFor branch on it.
      /// </summary>
      private int barsScaleProfiles;
      private double strategiesBarsHeatThreshold;
      /// <summary>
      /// Set per bar in OnPlot's main loop before base.OnPlot. The pinned bars drawn afterwards use
      /// the value left from the last bar in that loop.
      /// </summary>
      private double apvAtBar;
      
      protected override bool CheckPriceDataAbsorptionLevel( bool checkAsk )
      {
        return Ad.AdMarketData.AskBidDeltaTrappedStrategy.CheckPriceDataAbsorptionLevel( PriceData, checkAsk, apvAtBar );
      }
      
      // field is set back to invalid when no prior bar is available
      private long priorBarDelta = long.MinValue;
      protected override long BarDataDeltaPriorBarDataDelta
      {
        // The change from the prior bar's delta, or 0 when there is no SortedPrices or the prior
        // value is still the long.MinValue marker. For example, a current delta of 150 after 100
        // gives 50.
        get { return SortedPrices != null && priorBarDelta != long.MinValue ? SortedPrices.Delta( Filtered ) - priorBarDelta : 0; }
      }

      /// <summary>
      /// Absorbed bids minus absorbed offers of the previous plotted bar, with long.MinValue when
      /// there is none.
      /// </summary>
      private long priorAbsorptionrDelta = long.MinValue;
      protected override long BarDataAbsorptionDeltaPriorBarDataAbsorptionDelta
      {
        // For example, 40 bids and 10 offers absorbed with a prior value of 20 give 40 − 10 − 20 =
        // 10.
        get { return SortedPrices != null && priorAbsorptionrDelta != long.MinValue ? SortedPrices.AbsorbedBids - SortedPrices.AbsorbedOffers - priorAbsorptionrDelta : 0; }
      }
      
      internal AdBarDataPlotter( NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder )
        : base( BarDataType.BarData, ad, plotZOrder )
      {
        Enabled = false;

        UsePropertyListeners = true;

        WatchHighLow = false;
      }

      /// <summary>
      /// The base is initialized first, then the settings are cached so the first plot uses current
      /// values.
      /// </summary>
      protected override void OnInitialize()
      {
        base.OnInitialize();
        
        heatWidth = AdPlots.BarsHeatWidth * 2;

        // bars heat watch
        barsShowHeat = AdProps.Bars.ShowHeat;
         
        barsScaleProfiles = AdProps.Bars.ScaleProfiles;
        
        strategiesBarsHeatMode = AdProps.Strategies.BarsHeatMode;
        strategiesBarsHeatThreshold = AdProps.Strategies.BarsHeatThreshold;
        
        AdEvents.PlotElementsEvent += handlePlotElementsEvent;
        AdEvents.ChartControlEvent += handleChartControlEvent;
      }
      
      protected override void OnDispose()
      {
        AdEvents.PlotElementsEvent -= handlePlotElementsEvent;
        AdEvents.ChartControlEvent -= handleChartControlEvent;
        base.OnDispose();
      }

      /// <summary>
      /// Heat columns take width, so toggling heat invalidates the layout and the next OnPlot
      /// recomputes the width; a profile scaling change alone takes effect on the next plot without
      /// invalidating.
      /// </summary>
      protected override void HandleAdBarsEvent( object sender, AdBarsEventArgs e )
      {
        base.HandleAdBarsEvent( sender, e );
        
        if ( e.State == AdBarsEventArgsState.BarsSettingsChanged )
        {
          barsScaleProfiles = AdProps.Bars.ScaleProfiles;
          
          if ( barsShowHeat != AdProps.Bars.ShowHeat )
          {
            barsShowHeat = AdProps.Bars.ShowHeat;

            Invalidate();
          }
        }
      }
      
      /// <summary>
      /// The new heat mode and threshold take effect at the next plot; the width does not change,
      /// so no invalidation is needed.
      /// </summary>
      protected override void HandleStrategiesEvent( object sender, AdStrategiesEventArgs e )
      {
        base.HandleStrategiesEvent( sender, e );
        
        if ( e.State == AdStrategiesEventArgsState.BarsHeatSettingsChanged )
        {
          strategiesBarsHeatMode = AdProps.Strategies.BarsHeatMode;
          strategiesBarsHeatThreshold = AdProps.Strategies.BarsHeatThreshold;
        }
      }
      
      /// <summary>
      /// Heat width depends on plot element settings, so it is recomputed and the layout is
      /// invalidated.
      /// </summary>
      private void handlePlotElementsEvent( object sender, AdPlotElementsEventArgs e )
      {
        if ( e.State == AdPlotElementsEventArgsState.SettingChanged )
        {
          heatWidth = AdPlots.BarsHeatWidth * 2;
          
          Invalidate();
        }
      }
      
      /// <summary>
      /// A new x-scale changes BarSpace, so the plotter width must be recomputed on the next plot.
      /// </summary>
      private void handleChartControlEvent( object sender, AdChartControlEventArgs e )
      {
        if ( e.State == AdChartControlEventArgsState.ChartXScaleChanged )
        {
          Invalidate();
        }
      }
      
      internal bool IsAboveLimitedTextBarSpace
      {
        get
        {
          setPlotterWidth();

          return plotterWidth >= AdPlots.LimitedTextWidth;
        }
      }
      
      internal bool IsAboveMinTextBarSpace
      {
        get
        {
          setPlotterWidth();

          return plotterWidth >= AdPlots.MinTextWidth;
        }
      }
      
      /// <summary>
      /// The gap between BarSpace and the plotter width, never negative; it includes the heat
      /// columns when heat is drawn. For example, BarSpace 50 and plotter width 38 give 12.
      /// </summary>
      internal float BarOutlineSpacing
      {
        get
        {
          setPlotterWidth();

          return Math.Max( 0f, AdChartLayouManager.BarSpace - plotterWidth );
        }
      }
      
      /// <summary>
      /// Three tiers, each with its own spacing. With MicroWidth 3, micro spacing 1, MinTextWidth
      /// 20, min-text spacing 2 and spacing 4: BarSpace 3 gives 2, 15 gives 13, and 50 gives 46. If
      /// heat fits, the heat width is then subtracted, so with heat width 8 the 46 becomes 38.
      /// </summary>
      private void setPlotterWidth()
      {
        if ( AdChartLayouManager.BarSpace < AdPlots.MicroWidth + AdPlots.MicroBarOutlineSpacing )
          plotterWidth = Math.Max( 0f, AdChartLayouManager.BarSpace - AdPlots.MicroBarOutlineSpacing );
        else if ( AdChartLayouManager.BarSpace < AdPlots.MinTextWidth + AdPlots.MinTextBarOutlineSpacing )
          plotterWidth = AdChartLayouManager.BarSpace - AdPlots.MinTextBarOutlineSpacing;
        else
          plotterWidth = AdChartLayouManager.BarSpace - AdPlots.BarOutlineSpacing;
        
        if ( setDrawHeat( plotterWidth ) )
          plotterWidth -= heatWidth;
      }

      private bool setDrawHeat( float width )
      {
        // Assigns the field and returns it. Heat is drawn only when the width still leaves
        // LimitedTextWidth after both heat columns are taken out.
        return drawHeat = barsShowHeat && width >= AdPlots.LimitedTextWidth + heatWidth;
      }

      protected override void OnPlot()
      {
        // Resetting to the marker makes the first painted bar report a change of 0.
        priorBarDelta = long.MinValue;
        priorAbsorptionrDelta = long.MinValue;
        
        // Width and layout are redone only after invalidation, which the pinned drawing below also
        // forces.
        if ( IsInvalidated )
        {
          // adjust area for frame drawing below
          setPlotterWidth();

          SetWidth( plotterWidth );

          FinishLayout();
        }

        // iterate over the painted bars
        int firstBarPainted = Math.Max( 0, Ad.FirstBarIndexPainted ); // FirstBarIndexPainted can be off screen
           int lastBarPainted = Math.Max( 0, Ad.LastBarIndexPainted ); // LastBarIndexPainted can be off screen
           
           // With range scaling, a single cache lookup covers the whole painted range, and
           // setPriceScaleVolumesFor leaves it untouched, so pinned bars share that scale too.
           if ( barsScaleProfiles == 1
                && Ad.AdMarketData.SessionData.FirstTickAllSesions != null )
           {
             if ( ProfileStyle == 2 )
               PriceScaleDownUpVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleDownUpVolumesForRange( firstBarPainted, lastBarPainted );
             else
               PriceScaleVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleVolumesForRange( firstBarPainted, lastBarPainted );
           }
           
           BarData barData;
           SessionData priorSession = null;
           
           for ( int barIdx = firstBarPainted; barIdx <= lastBarPainted; barIdx++ )
           {
             // Bars without session data are drawn as plain candles and do not update the prior
             // deltas.
             if ( ! Ad.AdMarketData.SessionData.TryGetBar( barIdx, out barData ) )
             {
               DrawNtCandle( barIdx, true );
               continue;
             }
             
             if ( barsScaleProfiles == 0 )
             {
               // Per-session scaling fetches new maxima only when the bar's parent session
               // changes, so all bars of one session share a scale.
               if ( priorSession != barData.Parent )
               {
                 priorSession = barData.Parent;
                 setPriceScaleVolumesFor( barData );
               }
             }
             else if ( barsScaleProfiles == 2 )
               setPriceScaleVolumesFor( barData );
             
             PlotFor( barData ); // sets relative MaxVolume, Price, ValueAreaHighest/Lowest, etc. for PriceData

             // Centres the plotter on the bar's x coordinate using its current width.
             SetBounds( AdChartControl.GetXByBarIdx( AdBars, barIdx ) - Bounds.Width * 0.5f );
             
             // Bars covered by a composite get a bare candle and skip apvAtBar and the base plot,
             // but still update the prior deltas below.
             if ( Ad.AdComposites.IsBarCovered( barIdx ) )
               DrawAdBareCandle();
             else
             {
               apvAtBar = SessionAverageCache.GetRawApvAtBar( SortedPrices );

               base.OnPlot();
             }
             
             priorBarDelta = barData.Delta( Filtered );
             priorAbsorptionrDelta = barData.AbsorbedBids - barData.AbsorbedOffers;
           }
           
           BarData forming;

           if ( Ad.AdBarsComponent.shouldPinCurrentBars
                  && Ad.AdMarketData.SessionData.LastBarOfSession != null )
           {
             // With a count above 1, the left half of the margin holds the bar before the forming
             // bar. For example, right edge 1000, margin 120, BarSpace 10, spacing 4, heat off and
             // addedPinMargin 94: x = 1000 − 120 + 5 + 6 + 1.5 = 892.5 and width = 45 − 4 − 3 =
             // 38.
             if ( Ad.AdBarsComponent.barsPinCurrentBarsCount > 1 )
             {
               // place the bar before the forming bar in the left half of the pinned margin
               SetBounds( Args.Bounds.Right - AdChartControl.BarMarginRight + AdChartLayouManager.BarSpace * 0.5f + AdPlots.BarOutlineSpacing * 1.5f + ( barsShowHeat ? AdPlots.BarsHeatWidth + 1.5f : 1.5f ),
                               Bounds.Y,
                               ( Ad.AdBarsComponent.addedPinMargin - AdPlots.BarOutlineSpacing ) * 0.5f - AdPlots.BarOutlineSpacing - ( barsShowHeat ? heatWidth + 3f : 3f ) ); // antialias compensation

               // Heat is re-evaluated for the narrower half-width bounds.
               setDrawHeat( Bounds.Width );

               // The prior deltas come from the bar before this one; without such a bar they reset
               // to the marker so the change reads 0.
               if ( Ad.AdMarketData.SessionData.TryGetBar( Ad.AdMarketData.SessionData.LastBarOfSession.BarId - 1, out barData ) )
               {
                 if ( Ad.AdMarketData.SessionData.TryGetPriorBar( barData.BarId, out forming ) )
                 {
                   priorBarDelta = forming.Delta( Filtered );
                   priorAbsorptionrDelta = forming.AbsorbedBids - forming.AbsorbedOffers;
                 }
                 else
                 {
                   priorBarDelta = long.MinValue;
                   priorAbsorptionrDelta = long.MinValue;
                 }

                 setPriceScaleVolumesFor( barData );

                 PlotFor( barData );
                 base.OnPlot();
               }
               
               // Shifts right by half of the margin minus spacing; in the example, 892.5 + 45 =
               // 937.5 for the forming bar.
               SetBounds( Bounds.X + ( Ad.AdBarsComponent.addedPinMargin - AdPlots.BarOutlineSpacing ) * 0.5f );
             }
             else
               SetBounds( Args.Bounds.Right - AdChartControl.BarMarginRight + AdChartLayouManager.BarSpace * 0.5f + AdPlots.BarOutlineSpacing * 1.5f + ( barsShowHeat ? AdPlots.BarsHeatWidth + 1.5f : 1.5f ),
                               Bounds.Y,
                               Ad.AdBarsComponent.addedPinMargin - AdPlots.BarOutlineSpacing - AdPlots.BarOutlineSpacing - ( barsShowHeat ? heatWidth + 3f : 3f ) ); // antialias compensation

             // The forming bar's change is measured against its own prior bar, not against the
             // last bar of the main loop.
             if ( Ad.AdMarketData.SessionData.TryGetPriorBar( Ad.AdMarketData.SessionData.LastBarOfSession.BarId, out forming ) )
             {
               priorBarDelta = forming.Delta( Filtered );
               priorAbsorptionrDelta = forming.AbsorbedBids - forming.AbsorbedOffers;
             }
             else
             {
               priorBarDelta = long.MinValue;
               priorAbsorptionrDelta = long.MinValue;
             }

             setPriceScaleVolumesFor( Ad.AdMarketData.SessionData.LastBarOfSession );
             
             PlotFor( Ad.AdMarketData.SessionData.LastBarOfSession );
             base.OnPlot();
             // The pinned bounds differ from the normal bar width, so invalidating makes the next
             // OnPlot restore the width through SetWidth.
             Invalidate();
           }
      }

      /// <summary>
      /// Per-session scaling fetches the cached session maxima; per-bar scaling writes the bar's
      /// own maxima into the arrays already assigned, so they must be non-null. Index 0 holds the
      /// down or unfiltered value and index 1 the up or filtered value. Range scaling (1) does
      /// nothing here.
      /// </summary>
      private void setPriceScaleVolumesFor( BarData barData )
      {
        if ( barsScaleProfiles == 0 )
        {
          if ( ProfileStyle == 2 )
            PriceScaleDownUpVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleDownUpVolumes( barData );
          else
            PriceScaleVolumes = Ad.AdMarketData.PriceScaleVolumeCache.GetBarDataPriceScaleVolumes( barData );
        }
        else if ( barsScaleProfiles == 2 )
        {
          if ( ProfileStyle == 2 )
          {
            PriceScaleDownUpVolumes[ 0 ] = barData.GetMaxUpDownVolume( false );
            PriceScaleDownUpVolumes[ 1 ] = barData.GetMaxUpDownVolume( true );
          }
          else
          {
            PriceScaleVolumes[ 0 ] = barData.MaxVolumePrice == null ? 0 : barData.MaxVolumePrice.Volume( TickType.Total );
            PriceScaleVolumes[ 1 ] = barData.MaxVolumePriceFiltered == null ? 0 : barData.MaxVolumePriceFiltered.Volume( TickType.Total, true );
          }
        }
      }
      
      protected override void OnPriceLoop()
      {
        IOfCompositePair priceCompositePair;

        // Heat is drawn only when the last width check allowed it and the price has a composite
        // pair.
        if ( drawHeat
              && Ad.AdMarketData.OfCompositeCollection.TryGetCompositesForPriceData( PriceData, out priceCompositePair ) )
        {
          // The sell-side column goes just left of the bar and the buy-side column just right;
          // each is BarsHeatWidth − 2 wide, leaving a 1-pixel gap on each side.
          Brush heatBrush = GetBarsHeatBrush( PriceData, true, priceCompositePair.Level1Composite );

          if ( heatBrush != null )
            FillRect( Bounds.X - AdPlots.BarsHeatWidth + 1, SegmentRect.Y, AdPlots.BarsHeatWidth - 2, SegmentRect.Height, heatBrush );

          heatBrush = GetBarsHeatBrush( PriceData, false, priceCompositePair.Level1Composite );

          if ( heatBrush != null )
            FillRect( Bounds.Right + 1, SegmentRect.Y, AdPlots.BarsHeatWidth - 2, SegmentRect.Height, heatBrush );
        }
        
        // let base plot volume/text
        base.OnPriceLoop();
      }

      /// <summary>
      /// Mode 0 weight is (accepted depth − traded volume) / volume × 0.5, or 0 if either is zero;
      /// depth 300 against volume 100 gives 1.0. Mode 1 uses the ask update percentage, negated for
      /// the sell side. Other modes give no brush.
      /// </summary>
      protected Brush GetBarsHeatBrush( PriceData priceData, bool asSell, ILevel1OfComposite priceDataLevel1Composite )
      {
        double weight;

        if ( strategiesBarsHeatMode == 0 )
        {
          if ( asSell )
          {
            if ( priceDataLevel1Composite.CumInitialAcceptedDepth( false ) == 0 || priceData.GetOfVolume( TickType.Down, AbsorbedVolumePolicy.None ) == 0 )
              weight = 0;
            else
              weight = (  priceDataLevel1Composite.CumInitialAcceptedDepth( false ) - priceData.GetOfVolume( TickType.Down, AbsorbedVolumePolicy.None ) ) / priceData.GetOfVolume( TickType.Down, AbsorbedVolumePolicy.None ) * 0.5;
          }
          else
          {
            if ( priceDataLevel1Composite.CumInitialAcceptedDepth( true ) == 0 || priceData.GetOfVolume( TickType.Up, AbsorbedVolumePolicy.None ) == 0 )
              weight = 0;
            else
              weight = ( priceDataLevel1Composite.CumInitialAcceptedDepth( true ) - priceData.GetOfVolume( TickType.Up, AbsorbedVolumePolicy.None ) ) / priceData.GetOfVolume( TickType.Up, AbsorbedVolumePolicy.None ) * 0.5;
          }
        }
        else if ( strategiesBarsHeatMode == 1 )
        {
          weight = priceDataLevel1Composite.TrueAuctionAskUpdateCountPct;

          if ( asSell )
            weight = -weight;
        }
        else
          return null;

        // scale weight by the selected threshold
        if ( strategiesBarsHeatThreshold == 2 )
        {
        }
        else if ( strategiesBarsHeatThreshold == 0 )
        {
          // Thresholds 0 and 1 scale the weight up, 3 and 4 scale it down, and 2 or any other
          // value leaves it unchanged.
          weight *= 1.236;
        }
        else if ( strategiesBarsHeatThreshold == 1 )
        {
          weight *= 1.118;
        }
        else if ( strategiesBarsHeatThreshold == 3 )
        {
          weight *= .882;
        }
        else if ( strategiesBarsHeatThreshold == 4 )
        {
          weight *= .764;
        }

        // For example, weight 0.7 at threshold 0 becomes 0.8652, which gets the medium brush.
        // Negative weights never reach either cut-off, so in mode 1 the sell side is coloured only
        // when the percentage is negative.
        if ( weight >= .882 )
          return AdPlots.BuySellBrush( asSell ? 1 : -1, AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Medium );
        else if ( weight >= .764 )
          return AdPlots.BuySellBrush( asSell ? 1 : -1, AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium );
        else
          return null;
      }
    }
    
    #endregion Private Helper Classes
  }
}
