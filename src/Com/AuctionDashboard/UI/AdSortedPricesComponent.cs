/*
 * Draws the volume number at each price of a sorted-price profile, plus optional triangle markers
 * where a price shows absorption. Settings are copied from AdProps at initialization and refreshed
 * only by the filter and delta event handlers. OnPlot reads the bounds and the display mode to
 * choose between split sell/buy columns, one centered total, or no text, and then calls the base.
 * OnPriceLoop uses those flags to pair markers with text. GetPriceText picks the number, and
 * DrawPriceText chooses its font and brush and places it left, right or centered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using Com.CalriNo;

namespace Com.AuctionDashboard.UI
{
  /// <summary>
  /// Base class for AdSortedPrices, sharing common code with AdPriceBar.
  /// </summary>
  internal abstract class AdSortedPricesComponent<TSortedPrices, TPrice> : AdProfileComponent<TSortedPrices, TPrice> where TSortedPrices : ISortedPrices<TPrice> where TPrice : PriceDataBase, IMarkable<PriceMarkers, PriceDataBase, IPriceMarkerStrategyType>
  {
    protected override PriceMarkers PriceMarkers
    {
      // TPrice cast required to get correct enum constant set.
      get { TPrice priceData = PriceData; return priceData.Markers; }
    }

    /// <summary>
    /// Filtered chooses between the filtered and unfiltered volume of the current price data.
    /// </summary>
    protected override long GetVolume(TickType tickType)
    {
      // TPrice needed to get enum (and therefore accessor) values for specific class; otherwise code must be written separately per class.
      TPrice priceData = PriceData; return priceData.Volume(tickType, Filtered);
    }

    protected override bool PriceDataHasFilteredVolume(TickType tickType)
    {
      // DrawPriceText uses this to decide whether a column's text is underlined.
      TPrice priceData = PriceData; return priceData.HasFilteredVolume(tickType);
    }

    //------------------------------------------------------------------
    // Initialization.

    internal AdSortedPricesComponent(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
    {
      ManageAlpha = true;
      MaxDigitsBeforeRounding = -1;
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();

      // These values are snapshots, so later AdProps changes reach this component only through the
      // event handlers below.
      UnderlineFilterVolume = AdProps.Filter.UnderlineFilterVolume;
      AtPriceDeltasDisplay = AdProps.Deltas.AtPriceDeltasDisplay;
      DeltaMaxScaleFont = AdProps.Deltas.DeltaMaxScaleFont;
      UseAuctionDeltas = AdProps.Deltas.UseAuctionDeltas;
      ShowDeltaScale = AdProps.Deltas.ShowDeltaScale;
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      // Only the references are dropped: the font and brush come from AdPlots and are not disposed
      // here.
      priceTextFont = null;
      PriceTextBrush = null;
    }

    protected override void HandleAdFilterEvent(object sender, AdFilterEventArgs e)
    {
      base.HandleAdFilterEvent(sender, e);
      // Other filter states leave the underline setting as it was.
      if (e.State == AdFilterEventArgsState.FilterSettingsChanged)
      {
        UnderlineFilterVolume = AdProps.Filter.UnderlineFilterVolume;
      }
    }

    protected override void HandleAdDeltasEvent(object sender, AdDeltasEventArgs e)
    {
      base.HandleAdDeltasEvent(sender, e);
      // DeltaDisplayChanged refreshes the display settings and Algorithm refreshes only
      // UseAuctionDeltas, while other delta states change nothing here.
      if (e.State == AdDeltasEventArgsState.DeltaDisplayChanged)
      {
        ShowDeltaScale = AdProps.Deltas.ShowDeltaScale;
        DeltaMaxScaleFont = AdProps.Deltas.DeltaMaxScaleFont;
        AtPriceDeltasDisplay = AdProps.Deltas.AtPriceDeltasDisplay;
      }
      else if (e.State == AdDeltasEventArgsState.Algorithm)
      {
        UseAuctionDeltas = AdProps.Deltas.UseAuctionDeltas;
      }
    }

    //------------------------------------------------------------------
    // Settings.

    internal bool WatchPenetratedVolume { get; set; }
    internal bool UnderlineFilterVolume { get; set; }

    internal int AtPriceDeltasDisplay { get; set; }

    internal int DeltaMaxScaleFont { get; set; }

    internal bool UseAuctionDeltas { get; set; }
    protected bool ShowDeltaScale { get; set; }

    /// <summary>
    /// This is true when watching is on and that side's largest penetrated trade reaches the filter
    /// size. For example, with a filter of 50 and a maximum of 60, DrawPriceText drops the
    /// underline for that side.
    /// </summary>
    protected bool ShowsPenetration(TPrice priceData, bool buyVolume)
    {
      return WatchPenetratedVolume && priceData.MaxPenetratedTickSize(buyVolume) >= priceData.FilterSize;
    }

    /// <summary>
    /// NoVolumeDisplay makes OnPlot turn all text off, and every other mode selects the number
    /// GetPriceText returns.
    /// </summary>
    internal AdSettings.VolumeDisplayMode VolumeDisplay { get; set; }

    /// <summary>
    /// When this is false, OnPlot leaves UseAlpha alone.
    /// </summary>
    internal bool ManageAlpha { get; set; }

    internal int MaxDigitsBeforeRounding { get; set; }

    //------------------------------------------------------------------
    // Layout.

    private Font priceTextFont;
    protected Font PriceTextFont { get { return priceTextFont; } }
    protected Brush PriceTextBrush { get; private set; }

    /// <summary>
    /// This is the gap between the center line and the nearer edge of the sell or buy text.
    /// </summary>
    internal static float TextPadding
    {
      get { return 2f; }
    }

    protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
    {
      base.SetBoundsCore(x, y, width, height, specified);

      // This is recomputed on each bounds change, so OnPlot reads a current width check.
      BoundsWidthFitsText = Bounds.Width >= AdPlots.MinTextWidth;
    }

    protected bool BoundsWidthFitsText { get; private set; }
    protected bool IsDrawingText { get; private set; }
    protected bool IsDrawingTotal { get; private set; }

    /// <summary>
    /// The flags must be set before base.OnPlot, because OnPriceLoop and GetPriceText read them
    /// during plotting. A width of at least MinBuySellTextWidth gives two columns, and a width
    /// between MinTextWidth and that gives a single total.
    /// </summary>
    protected override void OnPlot()
    {
      if (VolumeDisplay != AdSettings.VolumeDisplayMode.NoVolumeDisplay && Args.PixPerTickFitsText && BoundsWidthFitsText)
      {
        if (ManageAlpha) UseAlpha = true;

        if (Bounds.Width >= AdPlots.MinBuySellTextWidth)
        {
          IsDrawingText = true;
          IsDrawingTotal = false;
        }
        else
        {
          IsDrawingText = false;
          IsDrawingTotal = true;
        }
      }
      else
      {
        IsDrawingText = false;
        IsDrawingTotal = false;
        if (ManageAlpha) UseAlpha = false;
      }

      base.OnPlot();
    }

    //------------------------------------------------------------------
    // Derived price bar class must override this to provide absorption state.

    protected virtual long AbsorbedOffers { get { return 0; } }
    /// <summary>
    /// These zero defaults make GetPriceText return null for the absorption and true-auction modes
    /// unless a subclass overrides them, since zero text is never drawn.
    /// </summary>
    protected virtual long AbsorbedBids { get { return 0; } }
    protected virtual long TrueAuctionDelta { get { return 0; } }
    /// <summary>
    /// Both out values are zeroed so callers always receive defined numbers.
    /// </summary>
    protected virtual long TrueAuctionDeltaPercent(out long trueAuctionDeltaUpVolume, out long trueAuctionDeltaDownVolume) { trueAuctionDeltaUpVolume = 0; trueAuctionDeltaDownVolume = 0; return 0; }

    protected bool DrawAbsorptionMarkers { get; set; }

    //------------------------------------------------------------------
    // Draw volume text. Backs up base to allow absorption marking of text.

    private PointF[] polygon = new PointF[3];

    /// <summary>
    /// With the default of false, no absorption triangle is drawn even when DrawAbsorptionMarkers
    /// is set.
    /// </summary>
    protected virtual bool CheckPriceDataAbsorptionLevel(bool checkAsk) { return false; }

    /// <summary>
    /// Each marker is drawn before its text so the number stays on top. In total mode DrawPriceText
    /// runs only once, so the centered total is not drawn twice, but the ask-side marker is still
    /// drawn afterwards.
    /// </summary>
    protected override void OnPriceLoop()
    {
      if (IsDrawingText)
      {
        DrawUnderPriceText(true);
        DrawPriceText(true);
        DrawUnderPriceText(false);
        DrawPriceText(false);
      }
      else if (IsDrawingTotal)
      {
        DrawUnderPriceText(true);
        DrawPriceText(true);
        DrawUnderPriceText(false);
      }
    }

    /// <summary>
    /// The shared polygon buffer is overwritten on each call. The sell pass draws an upward
    /// triangle left of center in the buy color when the bid side is absorbed. The buy pass draws a
    /// downward triangle right of center in the sell color when the ask side is absorbed.
    /// </summary>
    protected virtual void DrawUnderPriceText(bool asSell)
    {
      if (DrawAbsorptionMarkers)
      {
        if (asSell && CheckPriceDataAbsorptionLevel(false))
        {
          // The marker is clamped to half the profile width and the row height. For example, a
          // half width of 5 against a maximum of 8 gives 5.
          float markerWidth = Math.Min(ProfileWidthHalf, AdPlots.MaxBarTrapMarkerSize.Width);
          float markerHeight = Math.Min(Args.PriceRectHeight, AdPlots.MaxBarTrapMarkerSize.Height);

          {
            polygon[0].X = CenterX;
            polygon[0].Y = PriceCenterY + AdPlots.FontBaseLineFromCenterY + markerHeight - 3;

            polygon[1].X = CenterX - markerWidth;
            polygon[1].Y = polygon[0].Y;

            polygon[2].X = CenterX - (markerWidth / 2);
            polygon[2].Y = polygon[0].Y - markerHeight;
          }
          // A 2-pixel outset outline in the background color goes down first, leaving a halo
          // between the marker and what lies under it.
          using (Pen pen = new Pen(AdPlots.BackColorOverBrush.Color, 2))
          {
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Outset;
            Args.G.DrawPolygon(pen, polygon);
          }
          Args.G.FillPolygon(AdPlots.BuyBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), polygon);
          Args.G.DrawPolygon(AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), polygon);
        }
        else if (!asSell && CheckPriceDataAbsorptionLevel(true))
        {
          float markerWidth = Math.Min(ProfileWidthHalf, AdPlots.MaxBarTrapMarkerSize.Width);
          float markerHeight = Math.Min(Args.PriceRectHeight, AdPlots.MaxBarTrapMarkerSize.Height);

          {
            polygon[0].X = CenterX - 1;
            polygon[0].Y = PriceCenterY + AdPlots.FontBaseLineFromCenterY - AdPlots.FontEmHeightMinusDescent - markerHeight + 2;

            polygon[1].X = CenterX - 1 + markerWidth;
            polygon[1].Y = polygon[0].Y;

            polygon[2].X = CenterX - 1 + (markerWidth / 2);
            polygon[2].Y = polygon[0].Y + markerHeight;
          }
          using (Pen pen = new Pen(AdPlots.BackColorOverBrush.Color, 2))
          {
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Outset;
            Args.G.DrawPolygon(pen, polygon);
          }
          Args.G.FillPolygon(AdPlots.SellBrush(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), polygon);
          Args.G.DrawPolygon(AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), polygon);
        }
      }
    }

    // Text at the price for the VolumeDisplay mode: the total, or the sell (bid) or buy (ask) side; null when there is none.
    protected string GetPriceText(bool asSell)
    {
      TPrice priceData = PriceData;
      // These totals are the defaults for modes the switch does not handle, and the cases below
      // may replace them.
      long up = (long)UpVolume, down = (long)DownVolume, total = (long)TotalVolume;
      switch (VolumeDisplay)
      {
        case AdSettings.VolumeDisplayMode.Delta:
          // Auction deltas pair the buys at the price with the sells a tick below, as the delta strength markers do.
          TPrice sells = UseAuctionDeltas ? SortedPrices.PriorTick(priceData.Price) : priceData;
          // With buys of 120 and paired sells of 80, the text is +40. If the prior tick has no
          // data, its sells count as 0 and the text is +120.
          return getDeltaText(up - (sells == null ? 0 : sells.Volume(TickType.Down, Filtered)), asSell);
        case AdSettings.VolumeDisplayMode.TrueAuctionDelta:
          return getDeltaText(TrueAuctionDelta, asSell);
        case AdSettings.VolumeDisplayMode.AbsorptionDelta:
          return getDeltaText(AbsorbedBids - AbsorbedOffers, asSell);
        case AdSettings.VolumeDisplayMode.Absorption:
          // Absorbed offers fill the buy column and absorbed bids fill the sell column.
          up = AbsorbedOffers; down = AbsorbedBids; total = up + down;
          break;
        case AdSettings.VolumeDisplayMode.MaxTradeSize:
          up = priceData.MaxTickSize(TickType.Up); down = priceData.MaxTickSize(TickType.Down); total = priceData.MaxTickSize(TickType.Total);
          break;
        case AdSettings.VolumeDisplayMode.AverageTradeSize:
          // Integer division truncates here, so averages of 7 and 4 give a total of 5.
          priceData.GetAverageTickSize(out up, out down); total = (up + down) / 2;
          break;
        case AdSettings.VolumeDisplayMode.WeightedAverageTradeSize:
          priceData.GetWeightedAverageTickSize(out up, out down); total = (up + down) / 2;
          break;
      }
      // In total mode the total is returned whichever side is asked for. A zero result yields
      // null, and DrawPriceText then draws nothing.
      long volume = IsDrawingTotal ? total : asSell ? down : up;
      return volume != 0 ? AdPlots.FormatNoMinus(volume, false) : null;
    }

    // A delta has one value a price: it is drawn on the side of its sign, as DrawDelta aligns a delta, or as the total.
    private string getDeltaText(long delta, bool asSell)
    {
      // A delta of -30 appears only in the sell pass in split mode, and in total mode it appears
      // whatever its sign.
      return delta != 0 && (IsDrawingTotal || asSell == delta < 0) ? AdPlots.FormatPlusMinus(delta, false) : null;
    }

    protected void DrawPriceText(bool asSell)
    {
      string priceText = GetPriceText(asSell);
      if (priceText == null) return;
      if (IsDrawingTotal)
      {
        PriceTextBrush = AdPlots.BrightTextBrush;
        // Underlining marks prices that hold filtered volume, and only while the unfiltered view
        // is shown with the underline setting on.
        priceTextFont = Filtered || !UnderlineFilterVolume || !PriceDataHasFilteredVolume(TickType.Total) ? AdPlots.PlainFont : AdPlots.UnderlineFont;
        Args.G.DrawString(priceText, priceTextFont, PriceTextBrush, CenterX - ((Args.G.MeasureString(priceText, priceTextFont).Width) / 2), PriceCenterY - AdPlots.HalfFontHeight);
      }
      else
      {
        if (ShowDeltaScale)
        {
          // Passing !asSell checks penetration on the same side as the text, so a penetrated side
          // is never underlined. The delta-scale call also returns the font through its out
          // parameter.
          PriceTextBrush = GetDeltaImbalanceTextBrush(PriceMarkers, DeltaScaleShowPolicy, asSell, DeltaMaxScaleFont, (!Filtered && UnderlineFilterVolume && PriceDataHasFilteredVolume(asSell ? TickType.Sell : TickType.Buy) && !ShowsPenetration(PriceData, !asSell)), out priceTextFont);
        }
        else
        {
          PriceTextBrush = AdPlots.BrightTextBrush;
          priceTextFont = !Filtered && UnderlineFilterVolume && PriceDataHasFilteredVolume(asSell ? TickType.Sell : TickType.Buy) && !ShowsPenetration(PriceData, !asSell) ? AdPlots.UnderlineFont : AdPlots.PlainFont;
        }

        // Sell text is right-aligned to end TextPadding left of center, and buy text starts
        // TextPadding right of it.
        if (asSell)
          Args.G.DrawString(priceText, priceTextFont, PriceTextBrush, CenterX - TextPadding - Args.G.MeasureString(priceText, priceTextFont).Width, PriceCenterY - AdPlots.HalfFontHeight);
        else
          Args.G.DrawString(priceText, priceTextFont, PriceTextBrush, CenterX + TextPadding, PriceCenterY - AdPlots.HalfFontHeight);
      }
    }
  }
}
