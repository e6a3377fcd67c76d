/*
 * Draws the inside-activity ladder of the auction visualizer. For each price row returned by a
 * sorted cumulative-volume view, it paints bid and ask delta cells, trade cells, inside-volume
 * cells and consumed or pulled event markers. It also hosts a cumulative-volume profile child, a
 * sentiment display, reset buttons and context-menu buttons. Construction adds the children.
 * OnInitialize measures marker strings, caches settings, builds the lingering lift/lower event
 * queue and subscribes to events. SetBoundsCore lays out column X positions from the right edge
 * leftward, while OnPlot places Y positions every frame from the rows it draws. Highlight borders
 * are gathered while cells are filled and are stroked only after every row is done.
 */
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using static Com.AuctionDashboard.UI.Forms.AdActions;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml.XPath;

namespace Com.AuctionDashboard.UI
{
	/// <summary>
	/// Chart component for the inside-activity ladder. It shares one priceRect and one IaPlot row
	/// cursor across all cell drawing, so each cell must set priceRect.X and Width before calling
	/// its draw helper.
	/// </summary>
	internal class AdIa : AbstractAdUiComponent
	{
		#region Properties

		/// <summary>
		/// Settings snapshots refreshed by cacheIaVisibilityProperties, cacheAvProperties and
		/// cacheFilterProperties. Layout and plot code read these fields, so they are stale until
		/// one of those methods runs again.
		/// </summary>
		private bool adPropsShowIaCumVolumes = false;

		private bool avShowIaTradeVolume = false;
		private bool avDimIaActivityResets = false;
		private bool avUnderlineIaDeltaMaxChanges = false;
		private bool filterUnderlineFilterVolume = false;
		private bool avIaTradesAccumulate = false;
		/// <summary>
		/// 0 selects separate trade and inside columns per side. Any other value selects the merged
		/// center-column layout, and the value 1 also shows the separate sell and buy reset buttons
		/// and sets the preferred width from bidDeltaColumnX.
		/// </summary>
		private int avIaDisplayMode;
		private int avIaDeltaDigits;
		private int avIaInsideVolumeDigits;
		private int avIaTradeVolumeDigits;
		private int avIaCumVolumeDigits;
		private long filterFilterSize;

		#endregion Properties

		#region Child Components

		/// <summary>
		/// Profile child drawn to the left of the ladder. Its bounds are set by setXCoords, and it
		/// supplies the visible price range and row enumeration that OnPlot walks.
		/// </summary>
		private CumVolumesComponent cumVolumesComponent;

		/// <summary>
		/// Created in SetVisibility only while this component is visible, and disposed and set to
		/// null when it is hidden. Every use checks it for null first.
		/// </summary>
		internal AdSentimentDisplay AdSentimentDisplay { get; private set; }

		/// <summary>
		/// Row of reset buttons placed above the top plotted row. Their Y is updated in OnPlot and
		/// their X in SetBoundsCore.
		/// </summary>
		private IaResetButton resetSellButton;
		private IaResetButton resetBuyButton;
		private IaResetButton resetSellBuyAllButton;
		private IaResetButton resetSellBuyDownButton;
		private IaResetButton resetSellBuyUpButton;

		private IaResetButton resetCumsAllButton;
		private IaResetButton resetCumsDownButton;
		private IaResetButton resetCumsUpButton;

		private CumsContextMenuButton cumsContextMenuButton;
		private CumsRewindContextMenuButton cumsRewindContextMenuButton;
		private DeltasContextMenuButton deltasContextMenuButton;
		private AdChartButton activityResetToggleButton;

		/// <summary>
		/// Button that clears part of the inside-activity state. resetTarget selects the side: 0
		/// bid/sell, 1 ask/buy, 2 both, 3 below bid, 4 above ask. resetCum chooses whether the
		/// cumulative figures or the regular ones are reset.
		/// </summary>
		private class IaResetButton : AdChartButton
		{
			private int resetTarget;
			private bool resetCum;

			internal IaResetButton(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder, int resetTarget, bool resetCum)
				: base(ad, plotZOrder, ad.AdPlots.ChartButtonHorizontalSize)
			{
				// Values outside 0..4 throw here, so the icon chain below and the click handler
				// always find a matching branch.
				if (resetTarget < 0 || resetTarget > 4)
				{
					throw new ArgumentOutOfRangeException("resetTarget", resetTarget, "IaResetButton: resetTarget must be >= 0 & <= 4");
				}
				this.resetTarget = resetTarget;
				this.resetCum = resetCum;
				// Targets 0, 1 and 2 share the plain reset icon, and only the below and above
				// targets get directional icons.
				if (resetTarget < 3)
				{
					SetIcons(AdResources.Image_IaReset, null, null, true);
				}
				else if (resetTarget == 3)
				{
					SetIcons(AdResources.Image_IaResetDown, null, null, true);
				}
				else if (resetTarget == 4)
				{
					SetIcons(AdResources.Image_IaResetUp, null, null, true);
				}
			}

			protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
			{
				// The market data tree is changed under MarketDataTreeLock, the same lock that
				// SetVisibility and the rewind handler take before they touch market data.
				lock (Ad.AdMarketData.MarketDataTreeLock)
				{
					if (resetTarget == 0)
					{
						Ad.AdMarketData.MarketDataManager.ResetIaBidSell(resetCum);
					}
					else if (resetTarget == 1)
					{
						Ad.AdMarketData.MarketDataManager.ResetIaAskBuy(resetCum);
					}
					else if (resetTarget == 2)
					{
						// Target 2 differs by mode. With resetCum it clears every cumulative
						// volume in one call. Without it, it runs the non-cumulative ask/buy and
						// bid/sell resets one after the other.
						if (resetCum)
						{
							Ad.AdMarketData.MarketDataManager.ResetIaCumVolumes();
						}
						else
						{
							Ad.AdMarketData.MarketDataManager.ResetIaAskBuy(false);
							Ad.AdMarketData.MarketDataManager.ResetIaBidSell(false);
						}
					}
					else if (resetTarget == 3)
					{
						Ad.AdMarketData.MarketDataManager.ResetIaBelowBid(resetCum);
					}
					else if (resetTarget == 4)
					{
						Ad.AdMarketData.MarketDataManager.ResetIaAboveAsk(resetCum);
					}
					// Returns true for every target, so a click on any reset button is always
					// consumed and never passed to components underneath.
					return true;
				}
			}
		}

		/// <summary>
		/// Square button that pops up the inside-deltas menu. Its highlight shows when the ladder
		/// is not in the default delta mode or when absorption-only display is on.
		/// </summary>
		private class DeltasContextMenuButton : AdChartButton
		{
			private ContextMenuStrip contextMenuStrip;

			/// <summary>
			/// Resolves the owning AdIa through the visualizer on each access instead of holding a
			/// reference, so it works only after the visualizer exposes this AdIa.
			/// </summary>
			private AdIa AdIa { get { return Ad.AdAuctionVisualizer.AdIa; } }

			internal DeltasContextMenuButton(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
				: base(ad, plotZOrder, ad.AdPlots.ChartButtonSquareSize)
			{
				SetIcons(AdResources.Image_SquareDeltaPopup, null, null, true);
			}

			protected override void OnInitialize()
			{
				// The menu is built before the property handler is attached, so the handler never
				// runs while contextMenuStrip is still null.
				createContextMenuStrip();
				AdIa.PropertyChanged += handleIaPropertyChanged;
			}

			private void createContextMenuStrip()
			{
				contextMenuStrip = new ContextMenuStrip();
				AdContextMenuStripHelper.InsertHeaderLabel(AdResources.Ia_ContextMenu_InsideDeltas_Text, contextMenuStrip.Items);
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowSelectedDeltas)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowStrictDeltas)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowAcceptedDeltas)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(new ToolStripSeparator());
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowAllTimeDeltasSinceReset)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowAllTimeDeltas)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(new ToolStripSeparator());
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowSelectedDeltaAbsorption)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(new ToolStripSeparator());
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaDeltas_ShowCumVolumeAbsorption)).CreateToolStripMenuItem());
				// Each item is wired through the helper with popUpContextMenuStrip as its
				// callback, which reopens the menu at the position stored in Tag.
				AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(contextMenuStrip.Items, popUpContextMenuStrip);
			}

			protected override void OnDispose()
			{
				// Detaches from AdIa before disposing the menu, so a later property change cannot
				// reach a disposed strip.
				AdIa.PropertyChanged -= handleIaPropertyChanged;
				if (contextMenuStrip != null) contextMenuStrip.Dispose();
			}

			private void handleIaPropertyChanged(object sender, AdPropertyChangedEventArgs e)
			{
				// Reacts only to the two names raised by the ShowDeltasMode and
				// ShowSelectedDeltaAbsorptionOnly setters at the end of this class. For example,
				// mode 3 with absorption off gives Highlighted true, and mode 0 with absorption
				// off gives false.
				if (e.State == "ShowDeltasMode" || e.State == "ShowSelectedDeltaAbsorptionOnly")
				{
					Highlighted = (AdIa.ShowDeltasMode != 0 || AdIa.ShowSelectedDeltaAbsorptionOnly);
					e.RequestUiRefresh();
				}
			}

			internal void popUpContextMenuStrip()
			{
				// Tag holds an optional popup location. Null opens the menu at the default place,
				// as for a button click. A Point opens it where a context-menu gesture occurred on
				// the ladder.
				if (contextMenuStrip.Tag == null) PopupContextMenuStrip(contextMenuStrip);
				else PopupContextMenuStrip(contextMenuStrip, (Point)contextMenuStrip.Tag);
			}

			/// <summary>
			/// Called by the ladder's gesture handlers just before popUpContextMenuStrip, so the
			/// menu opens at the mouse position rather than at the button.
			/// </summary>
			internal void setupContextMenuStrip(Point location)
			{
				contextMenuStrip.Tag = location;
			}

			protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
			{
				// Clears any location left by an earlier gesture, so a direct button click always
				// pops up at the default place.
				contextMenuStrip.Tag = null;
				popUpContextMenuStrip();
				return true;
			}
		}

		/// <summary>
		/// Square button that pops up the cumulative-volumes menu. It holds the volume and display
		/// submenus so it can enable or disable them as a group.
		/// </summary>
		private class CumsContextMenuButton : AdChartButton
		{
			private ContextMenuStrip contextMenuStrip;
			private ToolStripMenuItem volumeMenu;
			private ToolStripMenuItem displayMenu;
			private AdIa AdIa { get { return Ad.AdAuctionVisualizer.AdIa; } }

			internal CumsContextMenuButton(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
				: base(ad, plotZOrder, ad.AdPlots.ChartButtonSquareSize)
			{
				SetIcons(AdResources.Image_SquareProfile, null, null, true);
			}

			protected override void OnInitialize()
			{
				createContextMenuStrip();
				setProperties();
				AdEvents.AvEvent += handleAdAvEvent;
			}

			private void createContextMenuStrip()
			{
				contextMenuStrip = new ContextMenuStrip();

				// Volume submenu: market and TAB volume and delta, absorption choices, and
				// trade-size statistics. Separators group the three kinds.
				volumeMenu = new ToolStripMenuItem(AdResources.ContextMenu_Volume_Text, null, new ToolStripItem[] {
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_MarketVolume)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_MarketDelta)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_TabVolume)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_TabDelta)).CreateToolStripMenuItem(),
					new ToolStripSeparator(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_Absorption)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_AbsorptionDelta)).CreateToolStripMenuItem(),
					new ToolStripSeparator(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_WeightedAverageTradeSize)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_AverageTradeSize)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_VolumeDisplay_MaxTradeSize)).CreateToolStripMenuItem(),
				});

				// Display submenu: text, profile, or both; the profile orientation; and absorption
				// markers. Separators split these groups.
				displayMenu = new ToolStripMenuItem(AdResources.ContextMenu_Display_Text, null, new ToolStripItem[] {
					AdActions.GetAction(typeof(IaCumVolumes_BarDisplayMode_TextAndProfiles)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_BarDisplayMode_Profiles)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_BarDisplayMode_Text)).CreateToolStripMenuItem(),
					new ToolStripSeparator(),
					AdActions.GetAction(typeof(IaCumVolumes_ProfileDisplay_Normal)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_ProfileDisplay_HighVolumeOnTips)).CreateToolStripMenuItem(),
					AdActions.GetAction(typeof(IaCumVolumes_ProfileDisplay_Centered)).CreateToolStripMenuItem(),
					new ToolStripSeparator(),
					AdActions.GetAction(typeof(IaCumVolumes_ShowAbsorptionMarkers)).CreateToolStripMenuItem(),
				});

				AdContextMenuStripHelper.InsertHeaderLabel(AdResources.Ia_ContextMenu_CumVolumes_Text, contextMenuStrip.Items);
				contextMenuStrip.Items.Add(AdActions.GetAction(typeof(IaCumVolumes_ShowCumVolumes)).CreateToolStripMenuItem());
				contextMenuStrip.Items.Add(volumeMenu);
				contextMenuStrip.Items.Add(displayMenu);

				AdContextMenuStripHelper.SimulateDoNotDismissWhenClickedEveryItem(contextMenuStrip.Items, popUpContextMenuStrip);
			}

			protected override void OnDispose()
			{
				AdEvents.AvEvent -= handleAdAvEvent;
				if (contextMenuStrip != null) contextMenuStrip.Dispose();
			}

			private void setProperties()
			{
				// Both submenus are disabled, and the highlight is cleared, whenever cumulative
				// volumes are hidden.
				volumeMenu.Enabled = displayMenu.Enabled = AdProps.Av.ShowIaCumVolumes;
				if (volumeMenu.Enabled)
				{
					// BarDisplayMode is tested as flags, and Text is checked first. With Text plus
					// Profiles, the button highlights for a non-Volume display or the
					// true-auction-balance option. With Profiles only, it highlights for
					// true-auction-balance alone.
					if ((AdProps.Av.IaCumVolumesBarDisplayMode & AdSettings.BarDisplayMode.Text) == AdSettings.BarDisplayMode.Text)
					{
						Highlighted = (AdProps.Av.IaCumVolumesDisplay != AdSettings.VolumeDisplayMode.Volume) || AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
					}
					else if ((AdProps.Av.IaCumVolumesBarDisplayMode & AdSettings.BarDisplayMode.Profiles) == AdSettings.BarDisplayMode.Profiles)
					{
						Highlighted = AdProps.Av.IaCumVolumesUseTrueAuctionBalance;
					}
					else Highlighted = false;
				}
				else Highlighted = false;
			}

			private void handleAdAvEvent(object sender, AdAvEventArgs e)
			{
				// Recomputes the enabled state and highlight when the ladder settings or the
				// visibility change.
				if ((e.State == AdAvEventArgsState.IaSettingsChanged) | (e.State == AdAvEventArgsState.VisibilityChanged)) setProperties();
			}

			internal void popUpContextMenuStrip()
			{
				if (contextMenuStrip.Tag == null) PopupContextMenuStrip(contextMenuStrip);
				else PopupContextMenuStrip(contextMenuStrip, (Point)contextMenuStrip.Tag);
			}

			internal void setupContextMenuStrip(Point location)
			{
				contextMenuStrip.Tag = location;
			}

			protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
			{
				contextMenuStrip.Tag = null;
				popUpContextMenuStrip();
				return true;
			}
		}

		/// <summary>
		/// Square button whose menu rewinds the cumulative volumes to a point the user then clicks
		/// on the chart. It is shown only while cumulative volumes are on.
		/// </summary>
		private class CumsRewindContextMenuButton : AdChartButton
		{
			private ContextMenuStrip contextMenuStrip;
			private AdIa AdIa { get { return Ad.AdAuctionVisualizer.AdIa; } }

			internal CumsRewindContextMenuButton(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
				: base(ad, plotZOrder, ad.AdPlots.ChartButtonSquareSize)
			{
				SetIcons(AdResources.Image_SquareRewind, null, null, true);
			}

			protected override void OnInitialize()
			{
				createContextMenuStrip();
				// Sets the initial visibility only. Afterwards setRowComponentsVisible controls
				// it, and it also requires the rows to be visible.
				Visible = AdProps.Av.ShowIaCumVolumes;
			}

			private void createContextMenuStrip()
			{
				contextMenuStrip = new ContextMenuStrip();

				// The single menu item shows a help tooltip next to this button. The tooltip
				// callback receives later tooltip events, and it acts on a mouse click that lands
				// on a bar and a price.
				contextMenuStrip.Items.Add(new ToolStripMenuItem(AdResources.Ia_RewindCumVolumes_Text, null, delegate (object sender, EventArgs e)
				{
					Ad.AdHelp.ShowToolTip(new Point((int)Math.Round(Bounds.Right), (int)Math.Round(Bounds.Y)), AdResources.Ia_RewindCumVolumes_ToolTipTitle, AdResources.Ia_RewindCumVolumes_ToolTipText, 20000, delegate(AdHelp.ToolTipCallbackState state, AdEventManager.AdMouseEventArgs evt)
					{
						int barIndex;
						double price;
						// Both lookups must succeed on a click callback. Otherwise nothing is
						// rewound, yet the callback still returns true.
						if ((state == AdHelp.ToolTipCallbackState.MouseClickCallback &&
							Ad.AdChart.TryGetBarClicked(evt.Location, out barIndex)) &&
							Ad.AdChart.TryGetPriceClicked(evt.Location, out price))
						{
							BarData bar;
							PriceData priceData;
							BarData sessionDataBar;
							int i;
							lock (Ad.AdMarketData.MarketDataTreeLock)
							{
								if (Ad.AdMarketData.SessionData.TryGetBar(barIndex, out bar))
								{
									// The clicked price must have data in that bar with a first
									// tick. Otherwise the click is ignored.
									if (((priceData = bar.GetPriceData(price)) != null) && (priceData.FirstTick != null))
									{
										// Builds volume since the clicked moment. It takes the
										// clicked bar's prices from the first tick at that price
										// onward, then adds each later bar up to LastBarIndex. For
										// example, a click on bar 10 adds bars 11 through the last
										// whole before RewindCumVolumes receives the result.
										sessionDataBar = bar.GetPricesFrom(priceData.FirstTick.Time, false);
										for (i = barIndex + 1; i <= Ad.AdMarketData.SessionData.LastBarIndex; i++)
										{
											if (Ad.AdMarketData.SessionData.TryGetBar(i, out bar))
											{
												sessionDataBar.AddAllVolume(bar);
											}
										}
										Ad.AdMarketData.MarketDataManager.RewindCumVolumes<BarData, PriceData>(sessionDataBar);
									}
								}
							}
						}
						return true;
					}, true);
				}));
			}

			protected override void OnDispose()
			{
				if (contextMenuStrip != null) contextMenuStrip.Dispose();
			}

			internal void popUpContextMenuStrip()
			{
				if (contextMenuStrip.Tag == null) PopupContextMenuStrip(contextMenuStrip);
				else PopupContextMenuStrip(contextMenuStrip, (Point)contextMenuStrip.Tag);
			}

			internal void setupContextMenuStrip(Point location)
			{
				contextMenuStrip.Tag = location;
			}

			protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
			{
				contextMenuStrip.Tag = null;
				popUpContextMenuStrip();
				return true;
			}
		}

		#endregion Child Components

		#region Layout

		/// <summary>
		/// Shortcut to the market data manager that supplies rows, resets and lift/lower events.
		/// </summary>
		private MarketDataManager MarketDataManager { get { return Ad.AdMarketData.MarketDataManager; } }

		/// <summary>
		/// One rectangle reused for every cell. OnPlot sets Y and Height per row, and each column
		/// sets X and Width before its draw helper runs.
		/// </summary>
		private RectangleF priceRect = new RectangleF();
		/// <summary>
		/// Borders gathered during a plot pass. The newest highlights are added at the end and
		/// older lingering ones at the front, so when the list is stroked in order the newest
		/// borders are drawn last and show on top.
		/// </summary>
		private LinkedList<HighlightRect> highlightRects = new LinkedList<HighlightRect>();

		/// <summary>
		/// Pen and rectangle pair stored for a deferred border.
		/// </summary>
		private class HighlightRect
		{
			internal Pen Pen;
			internal RectangleF Rect;
			internal HighlightRect(Pen pen, RectangleF rect)
			{
				Pen = pen;
				// Stores the rectangle's values at the moment of the call. priceRect moves on to
				// other cells before the borders are drawn.
				Rect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
			}
		}

		/// <summary>
		/// Adds the children with rising z-order numbers: cumulative profile 0, menu buttons 5 to
		/// 7, auto-reset toggle 8, and reset buttons 9 to 16. The sentiment display uses 4 when it
		/// is created later.
		/// </summary>
		internal AdIa(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
		{
			cumVolumesComponent = new CumVolumesComponent(ad, 0);
			AddChild(cumVolumesComponent);
			cumsContextMenuButton = new CumsContextMenuButton(ad, 5);
			AddChild(cumsContextMenuButton);
			cumsRewindContextMenuButton = new CumsRewindContextMenuButton(ad, 6);
			AddChild(cumsRewindContextMenuButton);
			deltasContextMenuButton = new DeltasContextMenuButton(ad, 7);
			AddChild(deltasContextMenuButton);
			// Toggles the auto-reset setting and consumes the click. Its highlight is refreshed
			// when handleAvEvent receives IaPolicyChanged.
			activityResetToggleButton = new AdChartButton(ad, 8, ad.AdPlots.ChartButtonSquareSize, delegate(AdEventManager.AdMouseEventArgs evt) { AdProps.Av.IaUseAutoReset = !AdProps.Av.IaUseAutoReset; return true; }, AdResources.Image_Edit_Clear, null, null);
			AddChild(activityResetToggleButton);

			// Top-row resets: sell (0), buy (1), both (2), below (3) and above (4) for the regular
			// figures. The cumulative variants use targets 2, 3 and 4 with resetCum set.
			resetSellButton = new IaResetButton(ad, 9, 0, false);
			resetBuyButton = new IaResetButton(ad, 10, 1, false);
			resetSellBuyAllButton = new IaResetButton(ad, 11, 2, false);
			resetSellBuyDownButton = new IaResetButton(ad, 12, 3, false);
			resetSellBuyUpButton = new IaResetButton(ad, 13, 4, false);
			resetCumsAllButton = new IaResetButton(ad, 14, 2, true);
			resetCumsDownButton = new IaResetButton(ad, 15, 3, true);
			resetCumsUpButton = new IaResetButton(ad, 16, 4, true);
			AddChild(resetSellButton);
			AddChild(resetBuyButton);
			AddChild(resetSellBuyAllButton);
			AddChild(resetSellBuyDownButton);
			AddChild(resetSellBuyUpButton);
			AddChild(resetCumsAllButton);
			AddChild(resetCumsDownButton);
			AddChild(resetCumsUpButton);
			plot = new IaPlot(this);
		}

		#endregion Layout

		#region Event Handling

		protected override void OnInitialize()
		{
			// Builds the pull and sweep marker strings from arrow glyphs and measures them once
			// with PlainFont. OnPlot can then right-align them by subtraction instead of measuring
			// each frame.
			PullDown = "(" + AdPlots.DownArrow + ")";
			PullDownSpread = "(" + AdPlots.UpDownArrow + AdPlots.DownArrow + ")";
			PullUp = "(" + AdPlots.UpArrow + ")";
			PullUpSpread = "(" + AdPlots.UpArrow + AdPlots.UpDownArrow + ")";
			SweepDownSpread = AdPlots.UpDownArrow + AdPlots.DownArrow;
			SweepRightSpread = AdPlots.UpDownArrow + AdPlots.RightArrow;
			SweepUpSpread = AdPlots.UpArrow + AdPlots.UpDownArrow;
			SweepLeftSpread = AdPlots.LeftArrow + AdPlots.UpDownArrow;
			using (var g = AdChartPanel.CreateGraphics())
			{
				PullDownWidth = g.MeasureString(PullDown, AdPlots.PlainFont).Width;
				PullDownSpreadWidth = g.MeasureString(PullDownSpread, AdPlots.PlainFont).Width;
				PullUpWidth = g.MeasureString(PullUp, AdPlots.PlainFont).Width;
				PullUpSpreadWidth = g.MeasureString(PullUpSpread, AdPlots.PlainFont).Width;
				SweepDownSpreadWidth = g.MeasureString(SweepDownSpread, AdPlots.PlainFont).Width;
				SweepRightSpreadWidth = g.MeasureString(SweepRightSpread, AdPlots.PlainFont).Width;
				SweepUpSpreadWidth = g.MeasureString(SweepUpSpread, AdPlots.PlainFont).Width;
				SweepLeftSpreadWidth = g.MeasureString(SweepLeftSpread, AdPlots.PlainFont).Width;
			}
			// Caches the settings before anything below reads the cached fields, such as
			// setPreferredSize through setXCoords.
			cacheIaVisibilityProperties();
			cacheAvProperties();
			cacheFilterProperties();

			activityResetToggleButton.Highlighted = AdProps.Av.IaUseAutoReset;

			// Expiry is set in ticks, which are 100 ns units. A linger of 500 ms becomes 5,000,000
			// ticks. The replay adjuster's value replaces the setting while it is adjusting.
			askBidLiftLowerEvents = new TimeStampedEventArgsQueue<MarketDataManager.AskBidLiftLowerEventArgs>((Ad.AdMarketData.AdReplayTimingAdjuster.IsAdjusting ? Ad.AdMarketData.AdReplayTimingAdjuster.AdjustedEventLingerMsecs : AdProps.Av.EventLingerMsecs) * TimeSpan.TicksPerMillisecond);

			// Decides whether a new event n supersedes a queued e. A different market data type
			// never does, and the same price always does. Otherwise, for an ask, a higher n
			// returns !n.Lifted and a lower one returns n.Lifted. For a bid, a lower n returns
			// n.Lifted and a higher one returns !n.Lifted. Example: an ask lowered at 101 after an
			// event at 100 returns true.
			askBidLiftLowerEvents.Supercede = delegate(MarketDataManager.AskBidLiftLowerEventArgs n, MarketDataManager.AskBidLiftLowerEventArgs e)
			{
				return n.MarketDataType != e.MarketDataType
				? false
				: PriceUtil.Compare(AdBars, n.Price, e.Price) == 0
				? true
				: n.MarketDataType == MarketDataType.Ask
				? (n.Price > e.Price ? !n.Lifted : n.Lifted)
				: (n.Price < e.Price ? n.Lifted : !n.Lifted);
			};

			setMargins();
			setPreferredSize();

			// SetVisibility also recaches the settings, creates or drops the sentiment display,
			// and repeats the layout steps run just above.
			SetVisibility(AdProps.Av.ShowIa);

			// Subscriptions come last, so handleAskBidLiftLower never runs before
			// askBidLiftLowerEvents exists.
			MarketDataManager.AskBidLiftLower += handleAskBidLiftLower;
			AdEvents.AvEvent += handleAvEvent;
			Ad.AdMarketData.AdReplayTimingAdjuster.PropertyChanged += handleAdReplayTimingAdjuster;
		}

		protected override void OnDispose()
		{
			// Unsubscribes before the queue is nulled, so no market-data callback reaches a null
			// queue after disposal.
			MarketDataManager.AskBidLiftLower -= handleAskBidLiftLower;
			Ad.AdMarketData.AdReplayTimingAdjuster.PropertyChanged -= handleAdReplayTimingAdjuster;
			AdEvents.AvEvent -= handleAvEvent;
			askBidLiftLowerEvents = null;
			plot.Dispose();
			sellBuyFont = null;
			highlightRects.Clear();
		}

		void handleAskBidLiftLower(object sender, MarketDataManager.AskBidLiftLowerEventArgs e)
		{
			// Events arrive from the market data manager. The queue applies its expiry and the
			// Supercede rule, and OnPlot reads CurrentEvents.
			askBidLiftLowerEvents.TryEnqueue(e);
		}

		void handleAvEvent(object sender, AdAvEventArgs e)
		{
			if (e.State == AdAvEventArgsState.EventLingerChanged)
			{
				// Uses the settings value even while the replay adjuster is active. The adjuster
				// handler below replaces it on its next AdjustedValues change.
				askBidLiftLowerEvents.ExpireAfterTicks = AdProps.Av.EventLingerMsecs * TimeSpan.TicksPerMillisecond;
			}
			else if (e.State == AdAvEventArgsState.IaPolicyChanged)
			{
				activityResetToggleButton.Highlighted = AdProps.Av.IaUseAutoReset;
				// Only the toggle's highlight depends on the policy, and a redraw is requested so
				// it shows at once.
				e.RequestUiRefresh();
			}
			else if (e.State == AdAvEventArgsState.IaSettingsChanged)
			{
				cacheAvProperties();
			}
		}
		void handleAdReplayTimingAdjuster(object sender, AdPropertyChangedEventArgs e)
		{
			// Adjusted linger values matter only while replay timing is adjusting. Otherwise the
			// settings value set elsewhere stays in force.
			if (Ad.AdMarketData.AdReplayTimingAdjuster.IsAdjusting)
			{
				if (e.State == "AdjustedValues")
				{
					askBidLiftLowerEvents.ExpireAfterTicks = Ad.AdMarketData.AdReplayTimingAdjuster.AdjustedEventLingerMsecs * TimeSpan.TicksPerMillisecond;
				}
			}
		}
		void handleSentimentDisplayPreferredSize(object sender, AdPropertyChangedEventArgs e)
		{
			if (e.State == "PreferredSize")
			{
				// The sentiment display's new size changes the margins and bottom row, so bounds
				// are reapplied. BeginInvokeOnUi defers this to the UI thread.
				AdEvents.BeginInvokeOnUi(delegate() { SetBounds(Bounds); });
			}
		}

		void handleFilterEvent(object sender, AdFilterEventArgs e)
		{
			// Refreshes the cached filter underline flag and filter size on size or settings
			// changes, then asks for a repaint.
			if (e.State == AdFilterEventArgsState.SizeChanged || e.State == AdFilterEventArgsState.FilterSettingsChanged)
			{
				cacheFilterProperties();
				e.RequestUiRefresh();
			}
		}

		private void cacheIaVisibilityProperties()
		{
			adPropsShowIaCumVolumes = AdProps.Av.ShowIaCumVolumes;
			avShowIaTradeVolume = AdProps.Av.ShowIaTradeVolume;
		}
		private void cacheAvProperties()
		{
			avDimIaActivityResets = AdProps.Av.DimIaActivityResets;
			avUnderlineIaDeltaMaxChanges = AdProps.Av.UnderlineIaDeltaMaxChanges;
			avIaTradesAccumulate = AdProps.Av.IaTradesAccumulate;
			avIaDisplayMode = AdProps.Av.IaDisplayMode;
			avIaDeltaDigits = AdProps.Av.IaDeltaDigits;
			avIaInsideVolumeDigits = AdProps.Av.IaInsideVolumeDigits;
			avIaTradeVolumeDigits = AdProps.Av.IaTradeVolumeDigits;
			avIaCumVolumeDigits = AdProps.Av.IaCumVolumeDigits;
		}

		private void cacheFilterProperties()
		{
			filterUnderlineFilterVolume = AdProps.Filter.UnderlineFilterVolume;
			filterFilterSize = AdProps.Filter.FilterSize;
		}

		/// <summary>
		/// Shows or hides the ladder and rebuilds everything that depends on visibility. It
		/// recaches settings first because the checks below read them.
		/// </summary>
		internal void SetVisibility(bool visible)
		{
			cacheIaVisibilityProperties();
			cacheAvProperties();

			// Compares the current effective visibility with the request. The current state needs
			// own Visible, the visualizer visible, and no quick-hide. For example, going from
			// hidden to visible compares false with true, so trade volumes are reset under the
			// tree lock.
			if (((Visible && Ad.AdAuctionVisualizer.Visible && !AdProps.Av.QuickHide) != visible))
			{
				lock (Ad.AdMarketData.MarketDataTreeLock)
				{
					MarketDataManager.ResetIaTradeVolumes();
				}
			}
			Visible = visible;

			// Runs after Visible and the cached cum-volume flag are updated, because the child's
			// visibility rule reads that flag.
			cumVolumesComponent.SetVisible();

			// The sentiment display exists only while visible. On hide, the handler is detached
			// before Dispose so no size notification reaches a dropped instance.
			if (Visible && AdSentimentDisplay == null)
			{
				AdSentimentDisplay = new AdSentimentDisplay(Ad, 4);
				AddChild(AdSentimentDisplay);
				AdSentimentDisplay.Initialize();
				AdSentimentDisplay.PropertyChanged += handleSentimentDisplayPreferredSize;
			}
			else if (!Visible && AdSentimentDisplay != null)
			{
				AdSentimentDisplay.PropertyChanged -= handleSentimentDisplayPreferredSize;
				AdSentimentDisplay.Dispose();
				AdSentimentDisplay = null;
			}

			// Order matters: row components first, then bottom-row placement, then margins, which
			// read the sentiment height, then the preferred width.
			setRowComponentsVisible();
			setBottomDisplayCoordinates();
			setMargins();
			setPreferredSize();
		}

		private void setRowComponentsVisible()
		{
			// Row-bound controls follow isRowsVisible, which OnPlot sets true after drawing rows
			// and false when there are none. Buttons therefore never show over an empty ladder.
			if (AdSentimentDisplay != null) AdSentimentDisplay.Visible = isRowsVisible;
			cumsContextMenuButton.Visible = isRowsVisible;
			cumsRewindContextMenuButton.Visible = adPropsShowIaCumVolumes && isRowsVisible;
			deltasContextMenuButton.Visible = isRowsVisible;
			activityResetToggleButton.Visible = isRowsVisible;
			// Separate sell and buy resets appear only in display mode 1. The cumulative resets
			// and the rewind button also need cumulative volumes on.
			resetSellButton.Visible = (isRowsVisible && avIaDisplayMode == 1);
			resetBuyButton.Visible = (isRowsVisible && avIaDisplayMode == 1);
			resetSellBuyAllButton.Visible = (isRowsVisible);
			resetSellBuyDownButton.Visible = (isRowsVisible);
			resetSellBuyUpButton.Visible = (isRowsVisible);
			resetCumsAllButton.Visible = (isRowsVisible && adPropsShowIaCumVolumes);
			resetCumsDownButton.Visible = (isRowsVisible && adPropsShowIaCumVolumes);
			resetCumsUpButton.Visible = (isRowsVisible && adPropsShowIaCumVolumes);
		}

		/// <summary>
		/// Called when plot sizes change. It resizes the sentiment display first, because
		/// setMargins reads its preferred height.
		/// </summary>
		internal void SizesChanged()
		{
			if (AdSentimentDisplay != null) AdSentimentDisplay.SizesChanged();
			setMargins();
			setPreferredSize();
		}

		#endregion Event Handling

		#region Margins & PreferredSize

		/// <summary>
		/// Vertical space kept free above and below the plotted rows. CumVolumesComponent.SetRange
		/// reads IaTopMargin and IaBottomMargin to narrow the price range.
		/// </summary>
		private float topMargin, topButtonsBottomMargin, bottomRowTopMargin, bottomRowMaxHeight;
		internal float IaTopMargin { get { return topMargin; } }
		internal float IaBottomMargin { get { return bottomRowMaxHeight; } }
		private void setMargins()
		{
			topButtonsBottomMargin = 2;
			// The top margin is the gutter top plus one button height plus a 2 px gap, which
			// leaves room for the reset buttons above the rows.
			topMargin = AdChartLayouManager.TopGutterTop + AdPlots.ChartButtonHorizontalSize.Height + topButtonsBottomMargin;
			bottomRowTopMargin = AdPlots.GetDpiScaledHeight(4);
			// The bottom height is the largest of the DPI-scaled gap, the sentiment display
			// height, two stacked square buttons with a 3 px gap, and the cumulative delta box
			// height.
			bottomRowMaxHeight = bottomRowTopMargin;
			if (AdSentimentDisplay != null) bottomRowMaxHeight = AdSentimentDisplay.PreferredSize.Height;
			bottomRowMaxHeight = Math.Max(bottomRowMaxHeight, deltasContextMenuButton.Bounds.Height + 3 + activityResetToggleButton.Bounds.Height);
			bottomRowMaxHeight = Math.Max(bottomRowMaxHeight, cumVolumesComponent.DeltaHeight);
		}

		private void setPreferredSize()
		{
			if (Visible)
			{
				// X coords require Bounds.Width nonzero.
				setXCoords(Bounds.Right);
				// Width runs from the leftmost visible column to the right edge. Because
				// liftLowerX + IaLiftLowerColumnWidth + 3 equals Bounds.Right, the result is
				// Bounds.Right minus the leftmost X plus 3. With cumulative volumes shown, the
				// leftmost X is cumSellColumnX - 1.
				preferredSize.Width = (liftLowerX + AdPlots.IaLiftLowerColumnWidth + 3 - (adPropsShowIaCumVolumes ? cumSellColumnX - 1 : avIaDisplayMode == 1 ? bidDeltaColumnX : insideSellColumnX) + 3);
			}
			else preferredSize.Width = 0;
		}
		#endregion Margins & PreferredSize

		#region Layout Helper

		/// <summary>
		/// Column left edges, computed right to left by setXCoords from the right edge of the
		/// bounds.
		/// </summary>
		private float liftLowerX, askDeltaColumnX, insideBuyColumnX, centerX, insideSellColumnX, bidDeltaColumnX;
		private float tradeBuyColumnX, tradeSellColumnX, cumSellColumnX, cumBuyColumnX, totalCenterColumnWidth;

		private void setXCoords(float boundsRight)
		{
			// Lift/lower column at the far right with a 3 px margin, ask delta column 1 px to its
			// left. Example: right edge 500 and lift/lower width 10 give 487. A delta width of 40
			// then gives askDeltaColumnX 446.
			liftLowerX = boundsRight - 3 - AdPlots.IaLiftLowerColumnWidth;
			askDeltaColumnX = liftLowerX - 1 - AdPlots.IaDeltaColumnWidth;
			if (avIaDisplayMode == 0)
			{
				// Mode 0 runs from right to left: ask delta, bid delta, trade buy, trade sell,
				// inside buy, inside sell. Groups are separated by 3 px and columns within a group
				// by 1 px.
				bidDeltaColumnX = askDeltaColumnX - 1 - AdPlots.IaDeltaColumnWidth;
				// The trade cell width includes the trade volume text only when it is shown.
				// Otherwise it is just the event column.
				totalCenterColumnWidth = avShowIaTradeVolume ? (AdPlots.IaTradeVolumeWidth + AdPlots.SpaceWidth + AdPlots.IaEventColumnWidth) : AdPlots.IaEventColumnWidth;
				tradeBuyColumnX = bidDeltaColumnX - 3 - totalCenterColumnWidth;
				tradeSellColumnX = tradeBuyColumnX - 1 - totalCenterColumnWidth;
				insideBuyColumnX = tradeSellColumnX - 3 - AdPlots.IaInsideVolumeWidth;
				insideSellColumnX = insideBuyColumnX - 1 - AdPlots.IaInsideVolumeWidth;
				cumBuyColumnX = insideSellColumnX - 8 - AdPlots.IaCumVolumeWidth;
				// centerX is the midpoint between insideSellColumnX - 1 and liftLowerX - 1. It
				// anchors the shared reset button and splits buy and sell clicks.
				centerX = insideSellColumnX - 1 + ((liftLowerX - 1 - (insideSellColumnX - 1)) * .5f);
			}
			else
			{
				// Merged mode puts inside volume, optional trade volume and the event marker into
				// one center cell per side.
				totalCenterColumnWidth = avShowIaTradeVolume ? (AdPlots.IaInsideVolumeWidth + AdPlots.SpaceWidth + AdPlots.IaTradeVolumeWidth + AdPlots.IaEventColumnWidth)
					: (AdPlots.IaInsideVolumeWidth + AdPlots.SpaceWidth + AdPlots.IaEventColumnWidth);
				insideBuyColumnX = askDeltaColumnX - 1 - totalCenterColumnWidth;
				// centerX sits 2 px left of the buy center cell, and the sell center cell ends 1
				// px further left, so the divider lies between the two sides.
				centerX = insideBuyColumnX - 2;
				insideSellColumnX = centerX - 1 - totalCenterColumnWidth;
				bidDeltaColumnX = insideSellColumnX - 1 - AdPlots.IaDeltaColumnWidth;
				cumBuyColumnX = bidDeltaColumnX - 8 - AdPlots.IaCumVolumeWidth;
			}
			// Cumulative columns lie left of the ladder with an 8 px gap. The profile child spans
			// both columns plus 3 px of borders starting at cumSellColumnX - 1.
			cumSellColumnX = cumBuyColumnX - 1 - AdPlots.IaCumVolumeWidth;
			cumVolumesComponent.SetBounds(cumSellColumnX - 1, cumVolumesComponent.Bounds.Y, AdPlots.IaCumVolumeWidth * 2 + 3);
		}

		protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
		{
			// Passes the inclusive right edge (x + width - 1). Margins and bottom-row positions
			// are refreshed before the top buttons are placed from the new column positions.
			setXCoords(x + width - 1);
			setMargins();
			setBottomDisplayCoordinates();

			// Sell and buy resets are centered on the left borders of the inside sell and ask
			// delta columns. The all-sides reset is centered on centerX, and the down and up
			// resets sit 6 px to each side of it.
			resetSellButton.SetBounds(insideSellColumnX - 1 - resetSellButton.Bounds.Width * .5f, topButtonsY);
			resetBuyButton.SetBounds(askDeltaColumnX - 1 - resetBuyButton.Bounds.Width * .5f, topButtonsY);
			resetSellBuyAllButton.SetBounds(centerX - resetSellBuyAllButton.Bounds.Width * .5f, topButtonsY);
			resetSellBuyDownButton.SetBounds(resetSellBuyAllButton.Bounds.X - 6 - resetSellBuyDownButton.Bounds.Width, topButtonsY);
			resetSellBuyUpButton.SetBounds(resetSellBuyAllButton.Bounds.Right + 6, topButtonsY);
			// The cumulative resets repeat the same three-button pattern, centered on the left
			// border of the cumulative buy column.
			resetCumsAllButton.SetBounds(cumBuyColumnX - 1 - resetCumsAllButton.Bounds.Width * .5f, topButtonsY);
			resetCumsDownButton.SetBounds(resetCumsAllButton.Bounds.X - 6 - resetCumsDownButton.Bounds.Width, topButtonsY);
			resetCumsUpButton.SetBounds(resetCumsAllButton.Bounds.Right + 6, topButtonsY);

			// Applied last, after all children have been placed from the new geometry.
			base.SetBoundsCore(x, y, width, height, specified);
		}

		private void setBottomDisplayCoordinates()
		{
			if (AdSentimentDisplay != null)
			{
				var sz = AdSentimentDisplay.PreferredSize;
				// Right-aligns the sentiment display with the ask delta column's right edge, just
				// below the bottom row.
				AdSentimentDisplay.SetBounds(askDeltaColumnX + AdPlots.IaDeltaColumnWidth - sz.Width, bottomRowBottom + bottomRowTopMargin, sz.Width, sz.Height);
			}
			// The cumulative menu button starts at the ladder's left border: inside sell in mode
			// 0, bid delta otherwise. The other bottom buttons are placed relative to it.
			cumsContextMenuButton.SetBounds(
				(avIaDisplayMode == 0 ? insideSellColumnX : bidDeltaColumnX) - 1,
				bottomRowBottom + bottomRowTopMargin
				);
			cumsRewindContextMenuButton.SetBounds(cumsContextMenuButton.Bounds.X, cumsContextMenuButton.Bounds.Bottom + 3);
			deltasContextMenuButton.SetBounds(cumsContextMenuButton.Bounds.Right + 6, cumsContextMenuButton.Bounds.Y);
			activityResetToggleButton.SetBounds(deltasContextMenuButton.Bounds.X, cumsRewindContextMenuButton.Bounds.Y);
		}

		/// <summary>
		/// Price range actually plotted, as found by CumVolumesComponent.SetRange. The candidate
		/// pair below is the range that was requested.
		/// </summary>
		internal double MaxPlotPrice { get { return cumVolumesComponent.MaxPlotPrice; } }
		internal double MinPlotPrice { get { return cumVolumesComponent.MinPlotPrice; } }
		internal double MaxCandidatePlotPrice { get { return cumVolumesComponent.MaxCandidatePlotPrice; } }
		internal double MinCandidatePlotPrice { get { return cumVolumesComponent.MinCandidatePlotPrice; } }

		#endregion Layout Helper

		#region Plot

		/// <summary>
		/// Per-frame drawing state. bottomRowBottom and topButtonsY remember earlier positions, so
		/// children move only when the row geometry changes.
		/// </summary>
		private bool isRowsVisible = false;
		private float bottomRowBottom = 0, centerY, textY;
		private float topButtonsY;
		private Font sellBuyFont;
		private string plotString;
		private float plotTextWidth;
		/// <summary>
		/// Output of setDisplayedDelta for the current cell. The flag decides whether the delta
		/// text is underlined.
		/// </summary>
		private long displayedDelta;
		private bool displayedDeltaIsFiltered;

		#region Plot Helper

		/// <summary>
		/// Marker strings and their PlainFont widths, filled in OnInitialize and used for
		/// right-alignment in OnPlot.
		/// </summary>
		internal string PullDown { get; private set; }
		internal float PullDownWidth { get; private set; }
		internal string PullDownSpread { get; private set; }
		internal float PullDownSpreadWidth { get; private set; }
		internal string PullUp { get; private set; }
		internal float PullUpWidth { get; private set; }
		internal string PullUpSpread { get; private set; }
		internal float PullUpSpreadWidth { get; private set; }

		internal string SweepDownSpread { get; private set; }
		internal float SweepDownSpreadWidth { get; private set; }
		internal string SweepRightSpread { get; private set; }
		internal float SweepRightSpreadWidth { get; private set; }
		internal string SweepUpSpread { get; private set; }
		internal float SweepUpSpreadWidth { get; private set; }
		internal string SweepLeftSpread { get; private set; }
		internal float SweepLeftSpreadWidth { get; private set; }

		#endregion Plot Helper

		protected override void OnPlot()
		{
			// With no rows, hides the row controls only on the visible-to-hidden transition and
			// skips the rest of the plot.
			if (!setupRangeAndDrawOutlines())
			{
				if (isRowsVisible)
				{
					isRowsVisible = false;
					setRowComponentsVisible();
				}
				return;
			}

			priceRect.Height = Args.PriceRectHeight;
			// Per-frame price-scale maxima rebuilt from the rows below. Index 0 uses the plain
			// volume overloads and index 1 the overloads called with true.
			cumVolumesComponent.PriceScaleVolumes[0] = 0;
			cumVolumesComponent.PriceScaleVolumes[1] = 0;
			cumVolumesComponent.PriceScaleDownUpVolumes[0] = 0;
			cumVolumesComponent.PriceScaleDownUpVolumes[1] = 0;
			using (IEnumerator<MarketDataManager.IaRow> e = cumVolumesComponent.GetIaRowEnumerator())
			{
				// The first row enumerated fixes the bottom row position. Later rows only advance
				// priceRect, so after the loop priceRect.Y belongs to the last row drawn.
				bool first = true;
				while (e.MoveNext())
				{
					// Points the shared IaPlot at this row. Every draw helper and linger test
					// below reads plot.Row.
					plot.PlotFor(e.Current);
					centerY = AdChartControl.GetYByValue(AdBars, plot.Row.Price);
					priceRect.Y = centerY - Args.PriceRectHeightHalf;
					textY = centerY - AdPlots.HalfFontHeight;
					cumVolumesComponent.PriceScaleVolumes[0] = Math.Max(cumVolumesComponent.PriceScaleVolumes[0], plot.Row.CumVolume.Volume(TickType.Total));
					cumVolumesComponent.PriceScaleDownUpVolumes[0] = Math.Max(cumVolumesComponent.PriceScaleDownUpVolumes[0], Math.Max(plot.Row.CumVolume.Volume(TickType.Down), plot.Row.CumVolume.Volume(TickType.Up)));
					cumVolumesComponent.PriceScaleVolumes[1] = Math.Max(cumVolumesComponent.PriceScaleVolumes[1], plot.Row.CumVolume.Volume(TickType.Total, true));
					cumVolumesComponent.PriceScaleDownUpVolumes[1] = Math.Max(cumVolumesComponent.PriceScaleDownUpVolumes[1], Math.Max(plot.Row.CumVolume.Volume(TickType.Down, true), plot.Row.CumVolume.Volume(TickType.Up, true)));

					// The bottom controls go just below the first row's price rectangle and move
					// only when that bottom edge changes, which avoids resetting child bounds
					// every frame.
					if (first)
					{
						if (bottomRowBottom != priceRect.Bottom)
						{
							bottomRowBottom = priceRect.Bottom;
							if (AdSentimentDisplay != null) AdSentimentDisplay.SetY(priceRect.Bottom + bottomRowTopMargin);
							cumsContextMenuButton.SetY(priceRect.Bottom + bottomRowTopMargin);
							cumsRewindContextMenuButton.SetY(cumsContextMenuButton.Bounds.Bottom + 3);
							deltasContextMenuButton.SetY(cumsContextMenuButton.Bounds.Y);
							activityResetToggleButton.SetY(cumsRewindContextMenuButton.Bounds.Y);
						}
						first = false;
					}

					// The bid delta text is right-aligned and the ask delta text left-aligned, so
					// the two values meet at the divider between the columns.
					priceRect.Width = AdPlots.IaDeltaColumnWidth;

					priceRect.X = bidDeltaColumnX;
					drawDeltaRect(false);
					if (Args.PixPerTickFitsText)
					{
						setDisplayedDelta(false);

						// Dims stale rows only in delta mode 0 with the dimming option on. The
						// other delta modes always use full brightness.
						bool isColored = (avDimIaActivityResets && ShowDeltasMode == 0 && plot.Row.ActivityResetStale(false, Args.PlotTime));
						if (displayedDelta != 0)
						{
							plotString = getDeltaText(displayedDelta);
							// Underlined only when filter underlining and max-change underlining
							// are both on and setDisplayedDelta marked the delta as filtered. A
							// positive delta uses the normal brush and a negative one the negative
							// brush.
							Args.G.DrawString(
								plotString,
								AdProps.Filter.UnderlineFilterVolume && avUnderlineIaDeltaMaxChanges && displayedDeltaIsFiltered ? AdPlots.UnderlineFont : AdPlots.PlainFont,
								displayedDelta > 0 ? (isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush) : (isColored ? AdPlots.NegativeTextDimBrush : AdPlots.NegativeTextBrush),
								priceRect.Right - Args.G.MeasureString(plotString, AdPlots.PlainFont).Width,
								textY);
						}
						// The trapped marker sits at the left edge of the bid cell and the right
						// edge of the ask cell, away from the delta text.
						if (plot.Row.IsTrapped(false))
						{
							Args.G.DrawString(AdPlots.DoubleBang, AdPlots.PlainFont,
								isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
								, priceRect.X, textY);
						}
					}

					priceRect.X = askDeltaColumnX;
					drawDeltaRect(true);
					if (Args.PixPerTickFitsText)
					{
						setDisplayedDelta(true);

						bool isColored = (avDimIaActivityResets && ShowDeltasMode == 0 && plot.Row.ActivityResetStale(true, Args.PlotTime));
						if (displayedDelta != 0)
						{
							Args.G.DrawString(
								getDeltaText(displayedDelta),
								AdProps.Filter.UnderlineFilterVolume && avUnderlineIaDeltaMaxChanges && displayedDeltaIsFiltered ? AdPlots.UnderlineFont : AdPlots.PlainFont,
								displayedDelta > 0 ? (isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush) : (isColored ? AdPlots.NegativeTextDimBrush : AdPlots.NegativeTextBrush),
								priceRect.X + 1,
								textY);
						}
						if (plot.Row.IsTrapped(true))
						{
							Args.G.DrawString(AdPlots.DoubleBang, AdPlots.PlainFont,
								isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
								, priceRect.Right + 1 - AdPlots.DoubleBangWidth, textY);
						}
					}

					// Mode 0 draws four cells per row after the deltas: trade buy, trade sell,
					// inside buy and inside sell.
					if (avIaDisplayMode == 0)
					{
						priceRect.Width = totalCenterColumnWidth;
						priceRect.X = tradeBuyColumnX;
						drawTradeRect(true);
						if (Args.PixPerTickFitsText)
						{
							bool isColored = (avDimIaActivityResets && plot.Row.ActivityResetStale(true, Args.PlotTime));
							if (avShowIaTradeVolume)
							{
								long vol;
								// Accumulate mode shows the total Up volume. Otherwise it shows
								// the size of the last Up tick, or 0 when there is none, which
								// draws nothing.
								if (avIaTradesAccumulate) vol = plot.Row.TradeVolume.Volume(TickType.Up);
								else vol = plot.Row.TradeVolume.LastTickOfType(TickType.Up) == null ? 0 : plot.Row.TradeVolume.LastTickOfType(TickType.Up).Volume;
								if (vol > 0)
								{
									Args.G.DrawString(
										getTradeText(vol),
										AdProps.Filter.UnderlineFilterVolume && plot.Row.TradeVolume.HasFilteredVolume(TickType.Up) ? AdPlots.UnderlineFont : AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
										priceRect.X + 1,
										textY);
									// Once the trade's highlight window has passed, the Up trade
									// volume is handed to ClearWithNextUpdate.
									if (!plot.HilightBuySellLast(true)) plot.Row.TradeVolume.ClearWithNextUpdate(TickType.Up);
								}
							}
							// Consumed takes priority over pulled. The arrow follows the sign of
							// NextPriceUpDown: above zero gives up, zero gives left, below zero
							// gives down. A spread selects the sweep variant. The marker is
							// right-aligned in the buy cell.
							if (plot.DrawConsumed(true))
							{
								if (plot.Row.LastConsumedEventArgs(true).NextPriceSet)
								{
									if (plot.Row.LastConsumedEventArgs(true).NextPriceUpDown > 0)
									{
										if (plot.Row.LastConsumedEventArgs(true).NextPriceSpread)
										{
											plotString = SweepUpSpread;
											plotTextWidth = SweepUpSpreadWidth;
										}
										else
										{
											plotString = AdPlots.UpArrow;
											plotTextWidth = AdPlots.UpArrowWidth;
										}
									}
									else if (plot.Row.LastConsumedEventArgs(true).NextPriceUpDown == 0)
									{
										if (plot.Row.LastConsumedEventArgs(true).NextPriceSpread)
										{
											plotString = SweepLeftSpread;
											plotTextWidth = SweepLeftSpreadWidth;
										}
										else
										{
											plotString = AdPlots.LeftArrow;
											plotTextWidth = AdPlots.LeftArrowWidth;
										}
									}
									else
									{
										if (plot.Row.LastConsumedEventArgs(true).NextPriceSpread)
										{
											plotString = SweepDownSpread;
											plotTextWidth = SweepDownSpreadWidth;
										}
										else
										{
											plotString = AdPlots.DownArrow;
											plotTextWidth = AdPlots.DownArrowWidth;
										}
									}
									Args.G.DrawString(plotString, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - plotTextWidth, textY);
								}
								else
								{
									// A consumed event with no next price draws an em dash in
									// place of a direction arrow.
									Args.G.DrawString(AdPlots.EmDash, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - AdPlots.EmDashWidth, textY);
								}
							}
							else if (plot.DrawPulled(true))
							{
								if (plot.Row.LastPulledEventArgs(true).NextPriceSpread)
								{
									Args.G.DrawString(PullUpSpread, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - PullUpSpreadWidth, textY);
								}
								else
								{
									Args.G.DrawString(PullUp, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - PullUpWidth, textY);
								}
							}
						}

						priceRect.X = tradeSellColumnX;
						drawTradeRect(false);
						if (Args.PixPerTickFitsText)
						{
							bool isColored = (avDimIaActivityResets && plot.Row.ActivityResetStale(false, Args.PlotTime));
							// Reset for the sell side. In this layout the width only serves to
							// measure the trade text, because sell markers are left-aligned.
							plotTextWidth = 0;
							if (avShowIaTradeVolume)
							{
								long vol;
								if (avIaTradesAccumulate) vol = plot.Row.TradeVolume.Volume(TickType.Down);
								else vol = plot.Row.TradeVolume.LastTickOfType(TickType.Down) == null ? 0 : plot.Row.TradeVolume.LastTickOfType(TickType.Down).Volume;
								if (vol > 0)
								{
									plotString = getTradeText(vol);
									sellBuyFont = AdProps.Filter.UnderlineFilterVolume && plot.Row.TradeVolume.HasFilteredVolume(TickType.Down) ? AdPlots.UnderlineFont : AdPlots.PlainFont;
									plotTextWidth = Args.G.MeasureString(plotString, sellBuyFont).Width;
									Args.G.DrawString(
										plotString,
										sellBuyFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
										priceRect.Right - plotTextWidth,
										textY);
									if (!plot.HilightBuySellLast(false)) plot.Row.TradeVolume.ClearWithNextUpdate(TickType.Down);
								}
							}
							if (plot.DrawConsumed(false))
							{
								if (plot.Row.LastConsumedEventArgs(false).NextPriceSet)
								{
									// The sell side mirrors the buy side: a zero move points right
									// instead of left, and markers are left-aligned at X + 1.
									if (plot.Row.LastConsumedEventArgs(false).NextPriceUpDown < 0)
									{
										plotString = plot.Row.LastConsumedEventArgs(false).NextPriceSpread ?
											SweepDownSpread : AdPlots.DownArrow;
									}
									else if (plot.Row.LastConsumedEventArgs(false).NextPriceUpDown == 0)
									{
										plotString = plot.Row.LastConsumedEventArgs(false).NextPriceSpread ?
											SweepRightSpread : AdPlots.RightArrow;
									}
									else
									{
										plotString = plot.Row.LastConsumedEventArgs(false).NextPriceSpread ?
											SweepUpSpread : AdPlots.UpArrow;
									}
									Args.G.DrawString(plotString, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1, textY);
								}
								else
								{
									Args.G.DrawString(AdPlots.EmDash, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1, textY);
								}
							}
							else if (plot.DrawPulled(false))
							{
								if (plot.Row.LastPulledEventArgs(false).NextPriceSpread)
								{
									Args.G.DrawString(PullDownSpread, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1, textY);
								}
								else
								{
									Args.G.DrawString(PullDown, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1, textY);
								}
							}
						}

						priceRect.Width = AdPlots.IaInsideVolumeWidth;
						priceRect.X = insideBuyColumnX;
						drawInsideRect(true);
						// Inside volumes are drawn only when positive. Buy is left-aligned and
						// sell right-aligned, measured with the font actually chosen.
						if (Args.PixPerTickFitsText && plot.Row.InsideVolume.Volume(TickType.Up) > 0)
						{
							Args.G.DrawString(
								getInsideText(plot.Row.InsideVolume.Volume(TickType.Up)),
								AdProps.Filter.UnderlineFilterVolume && plot.Row.InsideVolume.HasFilteredVolume(TickType.Up) ? AdPlots.UnderlineFont : AdPlots.PlainFont,
								avDimIaActivityResets && plot.Row.ActivityResetStale(true, Args.PlotTime) ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
								priceRect.X + 1,
								textY);
						}

						priceRect.X = insideSellColumnX;
						drawInsideRect(false);
						if (Args.PixPerTickFitsText && plot.Row.InsideVolume.Volume(TickType.Down) > 0)
						{
							plotString = getInsideText(plot.Row.InsideVolume.Volume(TickType.Down));
							sellBuyFont = AdProps.Filter.UnderlineFilterVolume && plot.Row.InsideVolume.HasFilteredVolume(TickType.Down) ? AdPlots.UnderlineFont : AdPlots.PlainFont;
							Args.G.DrawString(
								plotString,
								sellBuyFont,
								avDimIaActivityResets && plot.Row.ActivityResetStale(false, Args.PlotTime) ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
								priceRect.Right - Args.G.MeasureString(plotString, sellBuyFont).Width,
								textY);
						}
					}
					else
					{
						// Merged layout, sell cell: trade volume left, then the event marker just
						// after it (offset by plotTextWidth), and inside volume right-aligned.
						priceRect.Width = totalCenterColumnWidth;
						priceRect.X = insideSellColumnX;
						drawCenterRect(false);
						if (Args.PixPerTickFitsText)
						{
							bool isColored = (avDimIaActivityResets && plot.Row.ActivityResetStale(false, Args.PlotTime));
							// Stays 0 when no trade text is drawn, so the event marker starts at
							// the cell's left edge.
							plotTextWidth = 0;
							if (avShowIaTradeVolume)
							{
								long vol;
								if (avIaTradesAccumulate) vol = plot.Row.TradeVolume.Volume(TickType.Down);
								else vol = plot.Row.TradeVolume.LastTickOfType(TickType.Down) == null ? 0 : plot.Row.TradeVolume.LastTickOfType(TickType.Down).Volume;
								if (vol > 0)
								{
									plotString = getTradeText(vol);
									sellBuyFont = AdProps.Filter.UnderlineFilterVolume && plot.Row.TradeVolume.HasFilteredVolume(TickType.Down) ? AdPlots.UnderlineFont : AdPlots.PlainFont;
									plotTextWidth = Args.G.MeasureString(plotString, sellBuyFont).Width;
									Args.G.DrawString(
										plotString,
										sellBuyFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
										priceRect.X + 1,
										textY);
									if (!plot.HilightBuySellLast(false)) plot.Row.TradeVolume.ClearWithNextUpdate(TickType.Down);
								}
							}
							if (plot.DrawConsumed(false))
							{
								if (plot.Row.LastConsumedEventArgs(false).NextPriceSet)
								{
									if (plot.Row.LastConsumedEventArgs(false).NextPriceUpDown < 0)
									{
										plotString = plot.Row.LastConsumedEventArgs(false).NextPriceSpread ?
											SweepDownSpread : AdPlots.DownArrow;
									}
									else if (plot.Row.LastConsumedEventArgs(false).NextPriceUpDown == 0)
									{
										plotString = plot.Row.LastConsumedEventArgs(false).NextPriceSpread ?
											SweepRightSpread : AdPlots.RightArrow;
									}
									else
									{
										plotString = plot.Row.LastConsumedEventArgs(false).NextPriceSpread ?
											SweepUpSpread : AdPlots.UpArrow;
									}
									Args.G.DrawString(plotString, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1 + plotTextWidth, textY);
								}
								else
								{
									Args.G.DrawString(AdPlots.EmDash, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1 + plotTextWidth, textY);
								}
							}
							else if (plot.DrawPulled(false))
							{
								if (plot.Row.LastPulledEventArgs(false).NextPriceSpread)
								{
									Args.G.DrawString(PullDownSpread, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1 + plotTextWidth, textY);
								}
								else
								{
									Args.G.DrawString(PullDown, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.X + 1 + plotTextWidth, textY);
								}
							}
							if (plot.Row.InsideVolume.Volume(TickType.Down) > 0)
							{
								plotString = getInsideText(plot.Row.InsideVolume.Volume(TickType.Down));
								sellBuyFont = AdProps.Filter.UnderlineFilterVolume && plot.Row.InsideVolume.HasFilteredVolume(TickType.Down) ? AdPlots.UnderlineFont : AdPlots.PlainFont;
								Args.G.DrawString(
									plotString,
									sellBuyFont,
									isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
									priceRect.Right - Args.G.MeasureString(plotString, sellBuyFont).Width,
									textY);
							}
						}

						// Merged layout, buy cell: inside volume left-aligned, trade volume
						// right-aligned, and the event marker placed left of the trade text.
						priceRect.X = insideBuyColumnX;
						drawCenterRect(true);
						if (Args.PixPerTickFitsText)
						{
							bool isColored = (avDimIaActivityResets && plot.Row.ActivityResetStale(true, Args.PlotTime));
							if (plot.Row.InsideVolume.Volume(TickType.Up) > 0)
							{
								Args.G.DrawString(
									getInsideText(plot.Row.InsideVolume.Volume(TickType.Up)),
									AdProps.Filter.UnderlineFilterVolume && plot.Row.InsideVolume.HasFilteredVolume(TickType.Up) ? AdPlots.UnderlineFont : AdPlots.PlainFont,
									isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
									priceRect.X + 1,
									textY);
							}
							// Width used from the right edge. The consumed marker adds its own
							// width. Example: trade text 20 px and an up arrow 8 px give 28, so
							// the arrow is drawn at Right - 28.
							plotTextWidth = 0;
							if (avShowIaTradeVolume)
							{
								long vol;
								if (avIaTradesAccumulate) vol = plot.Row.TradeVolume.Volume(TickType.Up);
								else vol = plot.Row.TradeVolume.LastTickOfType(TickType.Up) == null ? 0 : plot.Row.TradeVolume.LastTickOfType(TickType.Up).Volume;
								if (vol > 0)
								{
									plotString = getTradeText(vol);
									sellBuyFont = AdProps.Filter.UnderlineFilterVolume && plot.Row.TradeVolume.HasFilteredVolume(TickType.Up) ? AdPlots.UnderlineFont : AdPlots.PlainFont;
									plotTextWidth = Args.G.MeasureString(plotString, sellBuyFont).Width;
									Args.G.DrawString(
										plotString,
										sellBuyFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush,
										priceRect.Right - plotTextWidth,
										textY);
									if (!plot.HilightBuySellLast(true)) plot.Row.TradeVolume.ClearWithNextUpdate(TickType.Up);
								}
							}
							if (plot.DrawConsumed(true))
							{
								if (plot.Row.LastConsumedEventArgs(true).NextPriceSet)
								{
									if (plot.Row.LastConsumedEventArgs(true).NextPriceUpDown > 0)
									{
										if (plot.Row.LastConsumedEventArgs(true).NextPriceSpread)
										{
											plotString = SweepUpSpread;
											plotTextWidth += SweepUpSpreadWidth;
										}
										else
										{
											plotString = AdPlots.UpArrow;
											plotTextWidth += AdPlots.UpArrowWidth;
										}
									}
									else if (plot.Row.LastConsumedEventArgs(true).NextPriceUpDown == 0)
									{
										if (plot.Row.LastConsumedEventArgs(true).NextPriceSpread)
										{
											plotString = SweepLeftSpread;
											plotTextWidth += SweepLeftSpreadWidth;
										}
										else
										{
											plotString = AdPlots.LeftArrow;
											plotTextWidth += AdPlots.LeftArrowWidth;
										}
									}
									else
									{
										if (plot.Row.LastConsumedEventArgs(true).NextPriceSpread)
										{
											plotString = SweepDownSpread;
											plotTextWidth += SweepDownSpreadWidth;
										}
										else
										{
											plotString = AdPlots.DownArrow;
											plotTextWidth += AdPlots.DownArrowWidth;
										}
									}
									Args.G.DrawString(plotString, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - plotTextWidth, textY);
								}
								else
								{
									// The em dash adds its width in the same way, so it lands just
									// left of the trade text.
									plotTextWidth += AdPlots.EmDashWidth;
									Args.G.DrawString(AdPlots.EmDash, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - plotTextWidth, textY);
								}
							}
							else if (plot.DrawPulled(true))
							{
								// The pulled marker subtracts its width separately instead of
								// adding it to plotTextWidth, with the same result of sitting left
								// of the trade text.
								if (plot.Row.LastPulledEventArgs(true).NextPriceSpread)
								{
									Args.G.DrawString(PullUpSpread, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - plotTextWidth - PullUpSpreadWidth, textY);
								}
								else
								{
									Args.G.DrawString(PullUp, AdPlots.PlainFont,
										isColored ? AdPlots.MediumTextBrush : AdPlots.BrightTextBrush
										, priceRect.Right - plotTextWidth - PullUpWidth, textY);
								}
							}
						}
					}
				}
			}

			// Borders are stroked after all fills, so no later cell fill covers them. The list
			// order puts the newest borders on top.
			foreach (HighlightRect r in highlightRects) DrawRectInset(r.Rect.X, r.Rect.Y, r.Rect.Width, r.Rect.Height, r.Pen);

			if (Args.PixPerTickFitsText)
			{
				// Lift/lower arrows are drawn in the far-right column only for prices inside the
				// plotted range. An empty range, with Min at MaxValue, rejects every price.
				foreach (var e in askBidLiftLowerEvents.CurrentEvents)
				{
					if (e.Price < cumVolumesComponent.MinPlotPrice || e.Price > cumVolumesComponent.MaxPlotPrice)
					{
						continue;
					}
					// Up arrow when lifted, down when lowered. The brush direction is -1 for ask
					// events and 1 for bid events.
					Args.G.DrawString(e.Lifted ? AdPlots.UpArrow : AdPlots.DownArrow, AdPlots.PlainFont, AdPlots.BuySellBrush(e.MarketDataType == MarketDataType.Ask ? -1 : 1, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), liftLowerX, AdChartControl.GetYByValue(AdBars, e.Price) - AdPlots.HalfFontHeight);
				}
			}

			// The row controls appear only after rows have been drawn at least once, matching the
			// hide step at the top of OnPlot.
			if (!isRowsVisible)
			{
				isRowsVisible = true;
				setRowComponentsVisible();
			}

			{
				// Top buttons sit above the last drawn row's rectangle by the 2 px gap plus one
				// button height, and move only when that Y changes.
				float computedY = priceRect.Y - topButtonsBottomMargin - AdPlots.ChartButtonHorizontalSize.Height;
				if (topButtonsY != computedY)
				{
					topButtonsY = computedY;
					resetSellButton.SetY(computedY);
					resetBuyButton.SetY(computedY);
					resetSellBuyAllButton.SetY(computedY);
					resetSellBuyDownButton.SetY(computedY);
					resetSellBuyUpButton.SetY(computedY);
					resetCumsAllButton.SetY(computedY);
					resetCumsDownButton.SetY(computedY);
					resetCumsUpButton.SetY(computedY);
				}
			}
		}

		/// <summary>
		/// Clears the highlight list and refreshes the plotted range, and returns false when no
		/// rows fall in range. Otherwise it draws the filled outline boxes: three in mode 0
		/// (inside, trade, delta) and two in merged mode. Each box has a divider between its sell
		/// and buy columns.
		/// </summary>
		private bool setupRangeAndDrawOutlines()
		{
			highlightRects.Clear();

			cumVolumesComponent.SetRange();
			if (cumVolumesComponent.Count == 0) return false;

			// The boxes extend half a tick beyond the highest and lowest plotted prices, so they
			// enclose each row's price rectangle.
			float topY = AdChartControl.GetYByValue(AdBars, cumVolumesComponent.MaxPlotPrice) - Args.PixPerTickHalf;
			float bottomY = AdChartControl.GetYByValue(AdBars, cumVolumesComponent.MinPlotPrice) + Args.PixPerTickHalf;
			if (avIaDisplayMode == 0)
			{
				DrawFilledRectInset(insideSellColumnX - 1, topY, insideBuyColumnX + AdPlots.IaInsideVolumeWidth - (insideSellColumnX - 1) + 1, bottomY - topY + 1, AdPlots.BackColorOverBrush, AdPlots.ControlDimPen);
				Args.G.DrawLine(AdPlots.ControlDimPen, insideBuyColumnX - 1, topY + 1, insideBuyColumnX - 1, bottomY - 1);
				DrawFilledRectInset(tradeSellColumnX - 1, topY, tradeBuyColumnX + totalCenterColumnWidth - (tradeSellColumnX - 1) + 1, bottomY - topY + 1, AdPlots.BackColorOverBrush, AdPlots.ControlDimPen);
				Args.G.DrawLine(AdPlots.ControlDimPen, tradeBuyColumnX - 1, topY + 1, tradeBuyColumnX - 1, bottomY - 1);
				DrawFilledRectInset(bidDeltaColumnX - 1, topY, askDeltaColumnX + AdPlots.IaDeltaColumnWidth - (bidDeltaColumnX - 1) + 1, bottomY - topY + 1, AdPlots.BackColorOverBrush, AdPlots.ControlDimPen);
				Args.G.DrawLine(AdPlots.ControlDimPen, askDeltaColumnX - 1, topY + 1, askDeltaColumnX - 1, bottomY - 1);
			}
			else
			{
				DrawFilledRectInset(bidDeltaColumnX - 1, topY, insideSellColumnX + totalCenterColumnWidth - (bidDeltaColumnX - 1) + 1, bottomY - topY + 1, AdPlots.BackColorOverBrush, AdPlots.ControlDimPen);
				Args.G.DrawLine(AdPlots.ControlDimPen, insideSellColumnX - 1, topY + 1, insideSellColumnX - 1, bottomY - 1);
				DrawFilledRectInset(insideBuyColumnX - 1, topY, askDeltaColumnX + AdPlots.IaDeltaColumnWidth - (insideBuyColumnX - 1) + 1, bottomY - topY + 1, AdPlots.BackColorOverBrush, AdPlots.ControlDimPen);
				Args.G.DrawLine(AdPlots.ControlDimPen, askDeltaColumnX - 1, topY + 1, askDeltaColumnX - 1, bottomY - 1);
			}

			return true;
		}

		/// <summary>
		/// Delta cell. The newest changed row gets a bright border added last. Other rows still
		/// lingering get a dim border added first. A negative last change selects the negative pen
		/// and dims the fill. Example: a change of -5 uses NegativeDeltaPen and the MediumDim2
		/// fill.
		/// </summary>
		private void drawDeltaRect(bool drawAsk)
		{
			bool filled;
			if (plot.HilightNewestDeltaChange(drawAsk))
			{
				filled = plot.Row.LastDeltaChange(drawAsk) < 0;
				highlightRects.AddLast(new HighlightRect(
						filled ? AdPlots.NegativeDeltaPen : AdPlots.BuySellPen(drawAsk ? -1 : 1, AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Opaque), priceRect));
			}
			else if (plot.HilightDeltaChange(drawAsk))
			{
				filled = plot.Row.LastDeltaChange(drawAsk) < 0;
				highlightRects.AddFirst(new HighlightRect(
					filled ? AdPlots.NegativeDeltaDimPen : AdPlots.BuySellPen(drawAsk ? -1 : 1, AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Opaque), priceRect));
			}
			else filled = false;
			fillAskBidRect(drawAsk, filled);
		}
		/// <summary>
		/// Trade cell. The newest trade row gets a bright side-colored border. A lingering trade or
		/// a lingering consumed or pulled event gets the control pen border and a dimmed fill.
		/// </summary>
		private void drawTradeRect(bool drawAsk)
		{
			bool cellIsHighlighted = false;
			if (plot.HilightNewestBuySellLast(drawAsk))
			{
				highlightRects.AddLast(new HighlightRect(AdPlots.BuySellPen(drawAsk ? 1 : -1, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), priceRect));
				cellIsHighlighted = true;
			}
			else if (plot.HilightBuySellLast(drawAsk) || plot.HilightEvent(drawAsk))
			{
				highlightRects.AddFirst(new HighlightRect(AdPlots.ControlPen, priceRect));
				cellIsHighlighted = true;
			}
			fillAskBidRect(drawAsk, cellIsHighlighted);
		}
		/// <summary>
		/// Inside cell. It follows the trade cell rule but ignores lingering events, because inside
		/// cells draw no event markers.
		/// </summary>
		private void drawInsideRect(bool drawAsk)
		{
			bool cellIsHighlighted = false;
			if (plot.HilightNewestBuySellLast(drawAsk))
			{
				highlightRects.AddLast(new HighlightRect(AdPlots.BuySellPen(drawAsk ? 1 : -1, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), priceRect));
				cellIsHighlighted = true;
			}
			else if (plot.HilightBuySellLast(drawAsk))
			{
				highlightRects.AddFirst(new HighlightRect(AdPlots.ControlPen, priceRect));
				cellIsHighlighted = true;
			}
			fillAskBidRect(drawAsk, cellIsHighlighted);
		}
		/// <summary>
		/// Merged center cell. It uses the trade cell rule because it shows both trade volume and
		/// event markers.
		/// </summary>
		private void drawCenterRect(bool drawAsk)
		{
			bool cellIsHighlighted = false;
			if (plot.HilightNewestBuySellLast(drawAsk))
			{
				highlightRects.AddLast(new HighlightRect(AdPlots.BuySellPen(drawAsk ? 1 : -1, AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), priceRect));
				cellIsHighlighted = true;
			}
			else if (plot.HilightBuySellLast(drawAsk) || plot.HilightEvent(drawAsk))
			{
				highlightRects.AddFirst(new HighlightRect(AdPlots.ControlPen, priceRect));
				cellIsHighlighted = true;
			}
			fillAskBidRect(drawAsk, cellIsHighlighted);
		}

		/// <summary>
		/// Only the row's own side is filled: ask rows in ask cells and bid rows in bid cells.
		/// Highlighted cells use the dimmer fill so their borders stand out.
		/// </summary>
		private void fillAskBidRect(bool drawAsk, bool cellIsHighlighted)
		{
			if (plot.Row.IsAsk && drawAsk)
			{
				FillRect(priceRect, AdPlots.SellBrush(
					cellIsHighlighted ? AdPlotElements.Brightness.MediumDim2 : AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Medium));
			}
			else if (plot.Row.IsBid && !drawAsk)
			{
				FillRect(priceRect, AdPlots.BuyBrush(cellIsHighlighted ? AdPlotElements.Brightness.MediumDim2 : AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Medium));
			}
		}

		/// <summary>
		/// Chooses the delta shown in each delta cell. Mode 0 is the selected delta, or absorption
		/// when absorption-only is on. Mode 1 is accepted, 2 strict, 3 all-time, 4 cumulative
		/// absorbed offers or bids, and 5 all-time since reset.
		/// </summary>
		private void setDisplayedDelta(bool ask)
		{
			if (showDeltasMode == 0)
			{
				if (showSelectedDeltaAbsorptionOnly)
				{
					displayedDeltaIsFiltered = false;
					displayedDelta = plot.Row.Absorption(ask);
				}
				else
				{
					// Only mode 0 can mark a delta as filtered: the row's max delta change must
					// reach FilterSize. Example: FilterSize 50 and a max change of 60 give an
					// underline.
					displayedDeltaIsFiltered = plot.Row.MaxDeltaChange(ask) >= AdProps.Filter.FilterSize;
					displayedDelta = plot.Row.Delta(ask);
				}
			}
			else if (showDeltasMode == 1)
			{
				if (showSelectedDeltaAbsorptionOnly)
				{
					displayedDeltaIsFiltered = false;
					displayedDelta = plot.Row.AcceptedAbsorption(ask);
				}
				else
				{
					displayedDeltaIsFiltered = false;
					displayedDelta = plot.Row.AcceptedDelta(ask);
				}
			}
			else if (showDeltasMode == 2)
			{
				displayedDeltaIsFiltered = false;
				displayedDelta = plot.Row.StrictDelta(ask);
			}
			else if (showDeltasMode == 3)
			{
				displayedDeltaIsFiltered = false;
				displayedDelta = plot.Row.AllTimeDelta(ask);
			}
			else if (showDeltasMode == 4)
			{
				displayedDeltaIsFiltered = false;
				displayedDelta = ask ? plot.Row.CumVolume.AbsorbedOffers : plot.Row.CumVolume.AbsorbedBids;
			}
			else if (showDeltasMode == 5)
			{
				displayedDeltaIsFiltered = false;
				displayedDelta = plot.Row.AllTimeDeltaSinceReset(ask);
			}
		}

		/// <summary>
		/// Delta text keeps its minus sign. The volume formatters below drop it. Each formatter
		/// uses its own cached digit count.
		/// </summary>
		private string getDeltaText(long delta)
		{
			return AdPlots.FormatMinusToDigits(delta, avIaDeltaDigits);
		}

		private string getInsideText(long volume)
		{
			return AdPlots.FormatNoMinusToDigits(volume, avIaInsideVolumeDigits);
		}

		private string getTradeText(long volume)
		{
			return AdPlots.FormatNoMinusToDigits(volume, avIaTradeVolumeDigits);
		}

		private string getCumText(long volume)
		{
			return AdPlots.FormatNoMinusToDigits(volume, avIaCumVolumeDigits);
		}

		#endregion Plot

		#region IaPlot

		/// <summary>
		/// Cursor over the row being drawn. It answers the highlight and marker questions using the
		/// plot args' linger window.
		/// </summary>
		private class IaPlot : IDisposable
		{
			private AdIa AdIa;
			private MarketDataManager MarketDataManager { get { return AdIa.Ad.AdMarketData.MarketDataManager; } }

			internal IaPlot(AdIa adIa)
			{
				AdIa = adIa;
			}


			internal void PlotFor(MarketDataManager.IaRow row)
			{
				Row = row;
			}

			internal MarketDataManager.IaRow Row { get; private set; }

			internal bool HilightDeltaChange(bool ask)
			{
				// True while the row's last delta change on that side is recent enough to linger.
				return AdIa.Args.TicksShouldLinger(Row.LastDeltaChangeTime(ask).Ticks);
			}

			internal bool HilightNewestDeltaChange(bool ask)
			{
				// Casting to object forces reference comparison, so only the exact row instance
				// the manager reports as newest matches, whatever equality IaRow defines.
				return (ask ? (object)Row == (object)MarketDataManager.NewestAskDeltaChange : (object)Row == (object)MarketDataManager.NewestBidDeltaChange) && HilightDeltaChange(ask);
			}

			internal bool HilightBuySellLast(bool ask)
			{
				// Ask maps to Up ticks and bid to Down ticks, the same mapping the trade and
				// inside cells use.
				return AdIa.Args.TicksShouldLinger(Row.LastLastRealTime(ask == true ? TickType.Up : TickType.Down).Ticks);
			}

			internal bool HilightNewestBuySellLast(bool ask)
			{
				return (ask ? (object)Row == (object)MarketDataManager.NewestBuy : (object)Row == (object)MarketDataManager.NewestSell) && HilightBuySellLast(ask);
			}

			/// <summary>
			/// Checks the consumed event first and falls back to the pulled event. Either one
			/// lingering is enough to highlight.
			/// </summary>
			internal bool HilightEvent(bool ask)
			{
				if (Row.LastConsumedEventArgs(ask) != null)
				{
					if (AdIa.Args.TicksShouldLinger(Row.LastConsumedEventArgs(ask).CreatedAt.Ticks)) return true;
				}
				if (Row.LastPulledEventArgs(ask) != null)
				{
					return AdIa.Args.TicksShouldLinger(Row.LastPulledEventArgs(ask).CreatedAt.Ticks);
				}
				return false;
			}

			internal bool DrawConsumed(bool ask)
			{
				// Draws the consumed marker while the row is consumed, or for the linger window
				// after its last consumed event.
				return Row.IsConsumed(ask) || (Row.LastConsumedEventArgs(ask) != null && AdIa.Args.TicksShouldLinger(Row.LastConsumedEventArgs(ask).CreatedAt.Ticks));
			}

			internal bool DrawPulled(bool ask)
			{
				return Row.IsPulled(ask) || (Row.LastPulledEventArgs(ask) != null && AdIa.Args.TicksShouldLinger(Row.LastPulledEventArgs(ask).CreatedAt.Ticks));
			}

			// IDisposable implementation

			public void Dispose()
			{
				// Drops both references when the ladder is disposed.
				Row = null;
				AdIa = null;
			}
		}

		IaPlot plot;
		#endregion IaPlot

		#region CumVolumesComponent

		/// <summary>
		/// Cumulative-volume profile shown left of the ladder. It also decides which price range
		/// the ladder plots and supplies the rows OnPlot enumerates.
		/// </summary>
		private class CumVolumesComponent : AdSortedPricesComponent<MarketDataManager.CumVolumesView, MarketDataManager.IaRow.CumVolumeImpl>
			, IEnumerable<MarketDataManager.IaRow.CumVolumeImpl>
		{
			private MarketDataManager.CumVolumesView cumVolumesView;

			protected override long AbsorbedOffers { get { return PriceData.AbsorbedOffers; } }
			protected override long AbsorbedBids { get { return PriceData.AbsorbedBids; } }

			protected override bool CheckPriceDataAbsorptionLevel(bool checkAsk)
			{
				// The absorption level check is delegated to the trapped-delta strategy for the
				// current row's data.
				return Ad.AdMarketData.AskBidDeltaTrappedStrategy.CheckIaRowAbsorptionLevel(PriceData, checkAsk);
			}

			internal CumVolumesComponent(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder) { }

			protected override void OnIsInitialized()
			{
				base.OnIsInitialized();
				// The sorted view is created only after initialization and bound with PlotFor.
				// Count, range and enumeration need it, so they are valid only after this.
				cumVolumesView = Ad.AdMarketData.MarketDataManager.CreateCumVolumesSortedPricesView();
				PlotFor(cumVolumesView);

				setAllPoperties();
				AdEvents.AvEvent += handleAvEvent;
			}

			protected override void OnDispose()
			{
				AdEvents.AvEvent -= handleAvEvent;
				cumVolumesView = null;
				base.OnDispose();
			}

			void handleAvEvent(object sender, AdAvEventArgs e)
			{
				// Settings and size changes both reapply every display property, because digit
				// counts and modes feed the profile layout.
				if (e.State == AdAvEventArgsState.IaSettingsChanged || e.State == AdAvEventArgsState.SizesChanged) setAllPoperties();
			}

			protected override void HandleAdFilterEvent(object sender, AdFilterEventArgs e)
			{
				base.HandleAdFilterEvent(sender, e);
				// Calls the base handler first, then reapplies properties on filter changes and on
				// the filter's Initialize state.
				if (e.State == AdFilterEventArgsState.FilterSettingsChanged || e.State == AdFilterEventArgsState.Initialize) setAllPoperties();
			}

			private void setAllPoperties()
			{
				// DrawProfile follows the Profiles flag. VolumeDisplay is forced Off when the Text
				// flag is absent, so profile-only mode shows no numbers.
				DrawProfile = (AdProps.Av.IaCumVolumesBarDisplayMode & AdSettings.BarDisplayMode.Profiles) == AdSettings.BarDisplayMode.Profiles;
				Filtered = AdProps.Filter.FilterOn && AdProps.Filter.FilterIa;
				ProfileStyle = AdProps.Av.IaCumVolumesProfileStyle;
				VolumeDisplay = (AdProps.Av.IaCumVolumesBarDisplayMode & AdSettings.BarDisplayMode.Text) != AdSettings.BarDisplayMode.Text ? AdSettings.VolumeDisplayMode.Off : AdProps.Av.IaCumVolumesDisplay;
				MaxDigitsBeforeRounding = AdProps.Av.IaCumVolumeDigits;
				ShowDeltaScale = AdProps.Av.ShowIaCumVolumeDeltaStrength;
				DrawAbsorptionMarkers = AdProps.Av.ShowIaCumVolumeAbsorptionMarkers;
			}

			internal void SetVisible()
			{
				// Visible only when initialized, not disposed, enabled in settings and holding at
				// least one row.
				Visible = IsInitialized && !IsDisposed && Ad.AdAuctionVisualizer.AdIa.adPropsShowIaCumVolumes && Count > 0;
			}

			internal void SetRange()
			{
				if (IsInitialized && !IsDisposed)
				{
					// Narrows the chart's visible range by the ladder margins, converted from
					// pixels to price. Example: Max 100, top margin 30 px, half tick 5 px, 10 px
					// per tick and tick size 0.25 give 100 - 3.5 × 0.25 = 99.125. That value then
					// goes to PriceUtil.Floor.
					MaxCandidatePlotPrice = PriceUtil.Floor(AdBars, Args.Max - (Ad.AdAuctionVisualizer.AdIa.IaTopMargin + Args.PixPerTickHalf) / Args.PixPerTick * Ad.TickSize);
					MinCandidatePlotPrice = PriceUtil.Ceil(AdBars, Args.Min + (Ad.AdAuctionVisualizer.AdIa.IaBottomMargin + Args.PixPerTickHalf) / Args.PixPerTick * Ad.TickSize);
					cumVolumesView.SetRange(MinCandidatePlotPrice, MaxCandidatePlotPrice);
					// An empty view sets Min to MaxValue and Max to MinValue, so every range check
					// on prices fails.
					if (cumVolumesView.Lowest != null) MinPlotPrice = cumVolumesView.Lowest.Price;
					else MinPlotPrice = double.MaxValue;
					if (cumVolumesView.Highest != null) MaxPlotPrice = cumVolumesView.Highest.Price;
					else MaxPlotPrice = double.MinValue;
					// Visibility is rechecked after each range change because it depends on Count.
					SetVisible();
				}
			}

			internal double MaxCandidatePlotPrice { get; set; }
			internal double MinCandidatePlotPrice { get; set; }

			internal int Count { get { return cumVolumesView.Count; } }
			public IEnumerator<MarketDataManager.IaRow.CumVolumeImpl> GetEnumerator() { return cumVolumesView.GetEnumerator(); }
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return cumVolumesView.GetEnumerator(); }

			internal IEnumerator<MarketDataManager.IaRow> GetIaRowEnumerator()
			{
				return cumVolumesView.GetIaRowEnumerator();
			}

			/// <summary>
			/// Height of the delta box drawn under the profile: a DPI-scaled 6 px gap, the delta
			/// rectangle, 1 px and one line of PlainFont. setMargins reserves this height.
			/// </summary>
			internal float DeltaHeight { get { return AdPlots.GetDpiScaledHeight(6) + AdPlots.DeltaRectHeight + 1 + AdPlots.PlainFont.Height; } }

			private long sellVolume = 0, buyVolume = 0;
			protected override void OnPlot()
			{
				// Updates the height and draws the border before the base profile drawing. The
				// totals box is drawn below Bounds.Bottom afterwards.
				UpdateHeight();
				DrawRectInset(Bounds, AdPlots.ControlDimPen);
				base.OnPlot();

				Ad.AdMarketData.MarketDataManager.GetCumVolumeTotals(Filtered, out sellVolume, out buyVolume);
				// Absolute buy/sell delta percent of the combined cumulative volume. A value at or
				// above .67 sets the emphasis flag for the delta box.
				double pctOfBal = Math.Abs(VolumeUtil.GetDeltaBuySellPercent(buyVolume - sellVolume, buyVolume + sellVolume));
				DrawDeltaAndVolume(buyVolume - sellVolume, pctOfBal >= .67, buyVolume + sellVolume, true,
					Bounds.X, Bounds.Bottom + AdPlots.GetDpiScaledHeight(6), Bounds.Width, AdPlots.DeltaRectHeight,
					true, true, MaxDigitsBeforeRounding * 2, -1);
			}

			protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
			{
				// A context-menu gesture on the profile opens the cumulative menu at the mouse.
				// Any other click is left unconsumed.
				if (AdShortcutKeys.MouseGestures.IsGestureModifiers(AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu, evt.Control, evt.Shift, evt.Alt, false))
				{
					Ad.AdAuctionVisualizer.AdIa.cumsContextMenuButton.setupContextMenuStrip(evt.Location);
					Ad.AdAuctionVisualizer.AdIa.cumsContextMenuButton.popUpContextMenuStrip();
					return true;
				}
				return false;
			}
		}
		#endregion CumVolumesComponent

		#region Hit Testing

		/// <summary>
		/// A context-menu gesture on the ladder itself opens the deltas menu at the mouse position.
		/// </summary>
		protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt)
		{
			if (AdShortcutKeys.MouseGestures.IsGestureModifiers(AdShortcutKeys.MouseGestures.MouseGesture.PopUpContextMenu, evt.Control, evt.Shift, evt.Alt, false))
			{
				deltasContextMenuButton.setupContextMenuStrip(evt.Location);
				deltasContextMenuButton.popUpContextMenuStrip();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Buy side spans from the bid delta border up to centerX. The sell check uses its own span
		/// from the inside buy border to the lift/lower column, and both require the Y to lie
		/// within Bounds.
		/// </summary>
		internal bool IsBuyClick(Point location)
		{
			return location.X >= bidDeltaColumnX - 1 && location.X < centerX && location.Y >= Bounds.Y && location.Y <= Bounds.Bottom;
		}
		internal bool IsSellClick(Point location)
		{
			return location.X >= insideBuyColumnX - 1 && location.X < liftLowerX && location.Y >= Bounds.Y && location.Y <= Bounds.Bottom;
		}
		#endregion Hit Testing

		#region Visualizer Settings
		#region Visualizer Behaviors
		/// <summary>
		/// Lift/lower events kept for the linger window. It is created in OnInitialize, fed by
		/// handleAskBidLiftLower and null after OnDispose.
		/// </summary>
		private TimeStampedEventArgsQueue<MarketDataManager.AskBidLiftLowerEventArgs> askBidLiftLowerEvents;

		private int showDeltasMode;
		private bool showSelectedDeltaAbsorptionOnly;

		/// <summary>
		/// The setter raises ShowDeltasMode only on an actual change. DeltasContextMenuButton
		/// listens for it to update its highlight.
		/// </summary>
		internal int ShowDeltasMode
		{
			get { return showDeltasMode; }
			set
			{
				if (showDeltasMode == value) return;
				showDeltasMode = value;
				OnPropertyChanged("ShowDeltasMode");
			}
		}

		/// <summary>
		/// Raises ShowSelectedDeltaAbsorptionOnly only on change. The flag matters only in delta
		/// modes 0 and 1 of setDisplayedDelta.
		/// </summary>
		internal bool ShowSelectedDeltaAbsorptionOnly
		{
			get { return showSelectedDeltaAbsorptionOnly; }
			set
			{
				if (showSelectedDeltaAbsorptionOnly == value) return;
				showSelectedDeltaAbsorptionOnly = value;
				OnPropertyChanged("ShowSelectedDeltaAbsorptionOnly");
			}
		}
		#endregion Visualizer Behaviors
		#endregion Visualizer Settings
	}
}
