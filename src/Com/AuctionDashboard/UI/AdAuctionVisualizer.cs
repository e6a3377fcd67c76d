/*
 * Hosts two child panels, AdLii and AdIa, stacked right to left, and draws a tick-direction arrow
 * at the last traded price in the strip to their left. Handlers on AdEvents recompute visibility
 * and preferred width when display settings, sizes or plot elements change. setVisibility always
 * finishes through setPreferredSize, which raises a PreferredSize change so the parent can re-lay
 * out. Handlers are attached in OnInitialize and detached in OnDispose, so the two lists must stay
 * paired.
 */
#region Using declarations
using System.ComponentModel;
using System.Windows.Forms;
using NinjaTrader.Data;
using Com.CalriNo.MarketData;
#endregion
namespace Com.AuctionDashboard.UI
{	
	internal class AdAuctionVisualizer : AbstractAdUiComponent
	{
		#region Properties
		internal AdLii AdLii { get; private set; }
		
		internal AdIa AdIa { get; private set; }
		
	   	private MarketDataManager MarketDataManager { 
			get { return Ad.AdMarketData.MarketDataManager; }
		}
		
 		private LiiPriceLadder LiiPriceLadder { 
			get { return Ad.AdMarketData.LiiPriceLadder; }
		}
		#endregion
		
		#region Construction
		internal AdAuctionVisualizer(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : 
			base(ad,plotZOrder) {
			// Height is never recomputed here; only the width is derived, in setPreferredSize.
			preferredSize.Height = float.MaxValue;
	
			// The second argument is the child's plot z-order: AdLii gets 0, AdIa gets 1.
			AdLii = new AdLii(ad,0);
			AddChild(AdLii);
			
			AdIa = new AdIa(ad,1);
			AddChild(AdIa);
		}
		#endregion
		#region Component Construction
		#region Init/Dispose
		protected override void OnInitialize() {
			AdEvents.AvEvent += handleAvEvent;			
			AdEvents.ChartEvent += handleChartEvent;			
			AdEvents.PlotElementsEvent += handlePlotElementsEvent;			
		}
		
		protected override void OnIsInitialized() {
			setVisibility();
		}
		
		protected override void OnDispose() {
			AdEvents.AvEvent -= handleAvEvent;			
			AdEvents.ChartEvent -= handleChartEvent;			
			AdEvents.PlotElementsEvent -= handlePlotElementsEvent;			
		}
		
		#endregion
		#endregion
		#region Event handling		
		private void handleAvEvent(object sender, AdAvEventArgs e) {
			switch (e.State) {
				case AdAvEventArgsState.VisibilityChanged:
				case AdAvEventArgsState.ShowLiiChanged:
				case AdAvEventArgsState.IaDisplayModeChanged:
					setVisibility();
					break;
				case AdAvEventArgsState.SizesChanged:
					AdLii.SizesChanged();
					AdIa.SizesChanged();
					setPreferredSize();
					break;
			}
		}
		
		private void handleChartEvent(object sender, AdChartEventArgs e) {
			switch (e.State) {
				case AdChartEventArgsState.DisplayModeChanged:
					// A display mode switch always clears QuickHide, so a hidden panel reappears
					// after the switch.
					AdProps.Av.QuickHide = false;
					// Outside Chart mode, if both children are switched off, both are turned back
					// on so the panel is not left empty.
					if (AdProps.Chart.DisplayMode != AdChartDisplayMode.Chart && !AdProps.Av.ShowIa && !AdProps.Av.ShowLii) {
						AdProps.Av.ShowIa = AdProps.Av.ShowLii = true;
					}
					setVisibility();
					break;
			}
		}
		
		private void handlePlotElementsEvent(object sender, AdPlotElementsEventArgs e) {
			switch (e.State) {
				case AdPlotElementsEventArgsState.PlotElementAdded:
					AdLii.SizesChanged();
					AdIa.SizesChanged();
					setPreferredSize();
					break;
				default:
					break;
			}
		}		
		#endregion
		#region Privates		
		#region visibility	
		private void setVisibility() {
			// The panel shows only in Ad or Strike mode with at least one child enabled; each
			// child additionally needs its own flag and QuickHide off.
			Visible = ((AdProps.Chart.DisplayMode == AdChartDisplayMode.Ad || AdProps.Chart.DisplayMode == AdChartDisplayMode.Strike) &&
						(AdProps.Av.ShowIa || AdProps.Av.ShowLii));
			AdLii.SetVisibility(Visible && !AdProps.Av.QuickHide && AdProps.Av.ShowLii);			
			AdIa.SetVisibility(Visible && !AdProps.Av.QuickHide && AdProps.Av.ShowIa);
			
			setPreferredSize();
		}
		#endregion
		#region size	
		private void setPreferredSize() {
			// Example: AvLastTickWidth 12, AdLii 80 and AdIa 60 give 12+80+60+5 = 157; QuickHide
			// or both children off gives 0.
			if (AdProps.Av.QuickHide || (!AdProps.Av.ShowLii && !AdProps.Av.ShowIa)) {
				preferredSize.Width = 0;
			}
			else {
				preferredSize.Width = AdPlots.AvLastTickWidth + AdLii.PreferredSize.Width + AdIa.PreferredSize.Width + 5;
			}
			OnPropertyChanged("PreferredSize");
		}
		
		protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified) {
			// Example: x=100, width=200, AdLii width 80 puts AdLii at 220; AdIa width 60 then goes
			// at 160, since its x is read from AdLii's bounds.
			float newWidth = AdLii.PreferredSize.Width;
			AdLii.SetBounds(new float[]{x + width - newWidth, y, newWidth, height});
			newWidth = AdIa.PreferredSize.Width;
			// AdLii must be placed first because AdIa's position is taken from AdLii.Bounds.X.
			AdIa.SetBounds(new float[]{AdLii.Bounds.X - newWidth, y, newWidth, height});
			base.SetBoundsCore (x, y, width, height, specified);
		}
		#endregion
		#region plots
		private float LeftBorderWidth {
			get { return 3f; }
		}
		
		protected override void OnPlot() {
			// Paints the background, then a 3-pixel left border: two dim lines at offsets 2 and 1,
			// and a normal-pen line at offset 0.
			FillRect(Bounds, AdPlots.BackColorBrush);
			Args.G.DrawLine(AdPlots.ControlDimPen, Bounds.X + (LeftBorderWidth -1), Bounds.Top, Bounds.X + (LeftBorderWidth-1), Bounds.Bottom); 
			Args.G.DrawLine(AdPlots.ControlDimPen, Bounds.X + (LeftBorderWidth -2), Bounds.Top, Bounds.X + (LeftBorderWidth-2), Bounds.Bottom); 
			Args.G.DrawLine(AdPlots.ControlPen, 	Bounds.X + (LeftBorderWidth -3), Bounds.Top, Bounds.X + (LeftBorderWidth-3), Bounds.Bottom); 
			
			if (!AdProps.Av.QuickHide) {
				// With AdIa shown, the arrow is limited to AdIa's candidate price range; otherwise
				// the chart's min and max are used.
				double min = AdProps.Av.ShowIa ? AdIa.MinCandidatePlotPrice : Args.Min;
				double max = AdProps.Av.ShowIa ? AdIa.MaxCandidatePlotPrice : Args.Max;
				// No arrow is drawn without a current last trade, when its LastLast is default, or
				// when the price equals or lies outside the range.
				if (MarketDataManager.CurrentLast != null && !MarketDataManager.CurrentLast.LastLast.IsDefault &&
					MarketDataManager.CurrentLast.Price > min && MarketDataManager.CurrentLast.Price < max) {
					if (MarketDataManager.CurrentLast.LastLast.TickType == TickType.Up) {
						// The arrow's y is the price's chart y minus half the font height,
						// centring the glyph on the price level.
						Args.G.DrawString(AdPlots.UpArrow, AdPlots.PlainFont, 
							AdPlots.BuyBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), 
							Bounds.X + LeftBorderWidth, AdChartControl.GetYByValue(AdBars, MarketDataManager.CurrentLast.Price) - AdPlots.HalfFontHeight);
					}
					if (MarketDataManager.CurrentLast.LastLast.TickType == TickType.Down) {
						Args.G.DrawString(AdPlots.DownArrow, AdPlots.PlainFont, 
							AdPlots.SellBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), 
							Bounds.X + LeftBorderWidth, AdChartControl.GetYByValue(AdBars, MarketDataManager.CurrentLast.Price) - AdPlots.HalfFontHeight);
					}
					if (MarketDataManager.CurrentLast.LastLast.TickType == TickType.Neutral) {
						Args.G.DrawString(AdPlots.UpDownArrow, AdPlots.PlainFont, 
							AdPlots.NeutralBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), 
							Bounds.X + LeftBorderWidth, AdChartControl.GetYByValue(AdBars, MarketDataManager.CurrentLast.Price) - AdPlots.HalfFontHeight);
					}				
				}
			}			
		}
		#endregion
		#endregion
	}
}
