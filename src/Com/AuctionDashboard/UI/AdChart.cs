/*
 * Takes over a NinjaTrader chart while the dashboard runs. OnInitialize saves the chart control
 * settings and bar style colors, moves the indicators' ZOrders to either side of the dashboard,
 * and hides candles by painting them a transparent copy of the background. It then starts an
 * InvalidateTimer whose callback flushes the market data pump, and subscribes to dashboard events.
 * OnDispose unsubscribes and writes back only what was cached successfully, so OnInitialize must
 * run first. The nested auto-scaler builds the price axis min and max from the visible bars, the
 * Level II ladder and keyed prices, padded to a preferred scale size.
 */
#region Using declarations
using Com.AuctionDashboard.Resources;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Gui.Chart;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Color = System.Drawing.Color;
#endregion

namespace Com.AuctionDashboard.UI
{
  /// <summary>
  /// Chart-level UI component. Its scroll and hit-test helpers translate between painted bar
  /// indices, pixel positions and prices.
  /// </summary>
  internal class AdChart : AbstractAdUiComponent
  {
    /// <summary>
    /// Starts disabled and invisible, and creates and registers the auto-scaler child with plot
    /// ZOrder 0.
    /// </summary>
    internal AdChart(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
    {
      Enabled = false;
      Visible = false;
      AutoScale = new AdAutoScaler(ad, 0);
      AddChild(AutoScale);
    }

    internal AdAutoScaler AutoScale
    { get; private set; }

    /// <summary>
    /// Lower bound applied to the chart's RefreshSeconds during initialize. Also used in every
    /// display mode other than 2.
    /// </summary>
    private static readonly double AdRefreshSeconds = 2.0;
    #region CachedProperties
    /// <summary>
    /// Original chart settings read in OnInitialize and written back in OnDispose.
    /// </summary>
    private bool toolbarEnabledCached;
    private bool chartObjectSelectionCached;
    private bool horizontalGridLinesCached;
    private bool verticalGridLinesCached;
    private Icon chartFormIconCached;
    private double refreshSecondsCached;

    private Color chartStyleUpColorCached;
    private Color chartStyleDownColorCached;
    private Color chartStylePenColorCached;
    private Color chartStylePen2ColorCached;

    /// <summary>
    /// Each flag is set only after its whole cache block ran without an exception. A failed read
    /// therefore never leads OnDispose to write default values onto the chart.
    /// </summary>
    private bool isChartControlPropertiesCached;
    private bool isChartStyleColorsCached;
    #endregion

    #region Initialize/Dispose
    /// <summary>
    /// Caching comes before any change, so the originals are what gets saved. Each step has its own
    /// try block, so a failure in one step does not skip the ones after it.
    /// </summary>
    protected override void OnInitialize()
    {
      #region Cache Properties
      try
      {
        toolbarEnabledCached = AdChartControl.ToolBarEnabled;
        chartObjectSelectionCached = AdChartControl.ChartObjectSelection;
        horizontalGridLinesCached = AdChartControl.HorizontalGridLines;
        verticalGridLinesCached = AdChartControl.VerticalGridLines;
        chartFormIconCached = AdChartForm.Icon;
        refreshSecondsCached = AdChartControl.RefreshSeconds;
        isChartControlPropertiesCached = true;
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdChart.Initialize: Caught Exception getting ChartControl properties.");
      }
      try
      {
        // When Pen or Pen2 is null, its cached color stays the default Color, and OnDispose skips
        // restoring it.
        chartStyleUpColorCached = AdBars.BarsData.ChartStyle.UpColor;
        chartStyleDownColorCached = AdBars.BarsData.ChartStyle.DownColor;
        if (!Equals(AdBars.BarsData.ChartStyle.Pen, null))
          chartStylePenColorCached = AdBars.BarsData.ChartStyle.Pen.Color;
        if (!Equals(AdBars.BarsData.ChartStyle.Pen2, null))
          chartStylePen2ColorCached = AdBars.BarsData.ChartStyle.Pen2.Color;
        isChartStyleColorsCached = true;
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdChart.Initialize: Caught Exception getting ChartStyle Colors.");
      }
      #endregion Cache Properties

      #region Initialize ZOrders
      try
      {
        initializeZOrders();
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdChart.Initialize: Caught Exception initializing ZOrders.");
      }
      #endregion Initialize ZOrders

      #region Configure ChartControl UI
      try
      {
        AdChartControl.ToolBarEnabled = true;
        AdChartControl.ChartObjectSelection = false;
        AdChartControl.HorizontalGridLines = false;
        AdChartControl.VerticalGridLines = false;
        AdChartForm.Icon = AdResources.Icon_Adfavicon;
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdChart.Initialize: Caught Exception setting ChartControl properties.");
      }
      #endregion Configure ChartControl UI

      #region Configure ChartStyle colors
      try
      {
        // Alpha 0 with the panel background's RGB makes the bar bodies and outlines fully
        // transparent.
        AdBars.BarsData.ChartStyle.UpColor = Color.FromArgb(0, AdPlots.BackColorBrush.Color);
        AdBars.BarsData.ChartStyle.DownColor = Color.FromArgb(0, AdPlots.BackColorBrush.Color);
        if (!Equals(AdBars.BarsData.ChartStyle.Pen, null))
          AdBars.BarsData.ChartStyle.Pen.Color = Color.FromArgb(0, AdPlots.BackColorBrush.Color);
        if (!Equals(AdBars.BarsData.ChartStyle.Pen2, null))
          AdBars.BarsData.ChartStyle.Pen2.Color = Color.FromArgb(0, AdPlots.BackColorBrush.Color);
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.setChartStyleColors: Caught Exception setting ChartStyle Colors.");
      }
      #endregion Configure ChartStyle colors

      hideAllCandles();

      setVisibleScroll();

      #region Initialize Update Timer
      // Only raises the value. For example, 0.5 becomes 2.0, while 5.0 stays 5.0.
      AdChartControl.RefreshSeconds = Math.Max(AdChartControl.RefreshSeconds, AdRefreshSeconds);
      // Uses the refresh rate and event linger; handleAvEvent later keeps these in sync as
      // Interval and CleanupInterval. CheckInvalidate is the callback.
      invalidateTimer = new InvalidateTimer(AdChartPanel, AdProps.Av.RefreshRate, (int)AdProps.Av.EventLingerMsecs, true, CheckInvalidate);
      setCheckInvalidateIntervalLag();
      #endregion
      #region Subscribe
      // Subscribing comes after the timer is created because the handlers use invalidateTimer.
      AdEvents.AvEvent += handleAvEvent;
      AdEvents.ChartEvent += handleChartEvent;
      AdEvents.ChartControlEvent += handleChartControlEvent;
      AdEvents.MarketDataEvent += handleMarketDataEvent;
      #endregion
    }

    private InvalidateTimer invalidateTimer;

    /// <summary>
    /// The timer is stopped first, then the handlers are removed, then the cached chart state is
    /// written back.
    /// </summary>
    protected override void OnDispose()
    {
      #region Unsubscribe
      invalidateTimer.Dispose();
      AdEvents.AvEvent -= handleAvEvent;
      AdEvents.ChartEvent -= handleChartEvent;
      AdEvents.ChartControlEvent -= handleChartControlEvent;
      AdEvents.MarketDataEvent -= handleMarketDataEvent;
      #endregion

      #region Restore ChartControl UI
      if (isChartControlPropertiesCached)
      {
        try
        {
          // Undoes the RefreshSeconds raise made in OnInitialize.
          AdChartControl.RefreshSeconds = refreshSecondsCached;
          AdChartControl.ToolBarEnabled = toolbarEnabledCached;
          AdChartControl.ChartObjectSelection = chartObjectSelectionCached;
          AdChartControl.HorizontalGridLines = horizontalGridLinesCached;
          AdChartControl.VerticalGridLines = verticalGridLinesCached;
          if (!Equals(chartFormIconCached, null))
            AdChartForm.Icon = chartFormIconCached;
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdChart.Dispose: Caught Exception resetting ChartControl properties.");
        }
      }
      #endregion Restore ChartControl UI

      if (isChartStyleColorsCached)
      {
        try
        {
          // A value still equal to new Color() was never read, so it is not written back.
          if (!Equals(chartStyleUpColorCached, new Color()))
            AdBars.BarsData.ChartStyle.UpColor = chartStyleUpColorCached;
          if (!Equals(chartStyleDownColorCached, new Color()))
            AdBars.BarsData.ChartStyle.DownColor = chartStyleDownColorCached;
          if (!Equals(AdBars.BarsData.ChartStyle.Pen, null)
            && !Equals(chartStylePenColorCached, new Color()))
          {
            AdBars.BarsData.ChartStyle.Pen.Color = chartStylePenColorCached;
          }
          if (!Equals(AdBars.BarsData.ChartStyle.Pen2, null)
            && !Equals(chartStylePen2ColorCached, new Color()))
          {
            AdBars.BarsData.ChartStyle.Pen2.Color = chartStylePen2ColorCached;
          }
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.Dispose: Caught Exception resetting ChartStyle Colors.");
        }
      }
    }

    /// <summary>
    /// Forwards changes to the event linger or refresh rate onto the running timer. A refresh rate
    /// change also recomputes the flush budget lag.
    /// </summary>
    private void handleAvEvent(object sender, AdAvEventArgs e)
    {
      if (e.State == AdAvEventArgsState.EventLingerChanged)
      {
        invalidateTimer.CleanupInterval = (int)AdProps.Av.EventLingerMsecs;
        return;
      }

      if (e.State == AdAvEventArgsState.RefreshRateChanged)
      {
        invalidateTimer.Interval = AdProps.Av.RefreshRate;
        setCheckInvalidateIntervalLag();
        return;
      }
    }

    /// <summary>
    /// Display mode 2 uses the chart's original RefreshSeconds; the other modes use exactly 2.0.
    /// For example, an original of 0.5 gives 0.5 in mode 2 and 2.0 otherwise.
    /// </summary>
    private void handleChartEvent(object sender, AdChartEventArgs e)
    {
      if (e.State == AdChartEventArgsState.DisplayModeChanged)
      {
        if (AdProps.Chart.DisplayMode == 2)
          AdChartControl.RefreshSeconds = refreshSecondsCached;
        else AdChartControl.RefreshSeconds = AdRefreshSeconds;
        return;
      }
    }

    private void handleChartControlEvent(object sender, AdChartControlEventArgs e)
    {
      if (e.State == AdChartControlEventArgsState.ChartVisibleBarsChanged)
      {
        setVisibleScroll();
        return;
      }
    }

    /// <summary>
    /// hideAllCandles resumes after lastHiddenBarId, so only bars added since its previous call are
    /// recolored.
    /// </summary>
    private void handleMarketDataEvent(object sender, AdMarketDataEventArgs e)
    {
      if (e.State == AdMarketDataEventArgsState.Cleared)
      {
        hideAllCandles();
        return;
      }
    }
    #endregion

    #region RefreshChart
    /// <summary>
    /// Time budget for flushing, in milliseconds: at least 650, or the refresh rate if that is
    /// larger. A refresh rate of 250 gives 650; 1000 gives 1000.
    /// </summary>
    private int checkInvalidateIntervalLag;
    private void setCheckInvalidateIntervalLag()
    {
      checkInvalidateIntervalLag = Math.Max(650, AdProps.Av.RefreshRate);
    }

    /// <summary>
    /// Timer callback that drains queued market data events before the repaint. It returns 0 when a
    /// flush reports success and 16 otherwise. With a nonzero throttle it does a short 16 ms flush
    /// and returns 0 whatever the result.
    /// </summary>
    private int CheckInvalidate(int elapsedInterval, int requestedInterval, int throttle)
    {
      if (throttle == 0)
      {
        int eventsCount = Ad.AdMarketData.AdMarketDataPump.GetEventsCount();
        // The remaining budget is the lag minus the time already elapsed, floored at 100. For
        // example, a lag of 650 with 500 elapsed gives 150.
        int tryDurtationMsecsMaxRemaining = Math.Max(100, checkInvalidateIntervalLag - elapsedInterval);
        // Normal flush when there are up to 300 events, or up to 600 when only the 100 ms floor
        // remains. For example, 400 events with 150 ms left, or any count above 600, goes to
        // FlushElevated.
        if (eventsCount <= 600 && (tryDurtationMsecsMaxRemaining <= 100 || eventsCount <= 300))
        {
          if (Ad.AdMarketData.AdMarketDataPump.Flush(tryDurtationMsecsMaxRemaining))
            return 0;
        }
        else
        {
          Ad.AdClientDebugger.PerformanceLogger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Information,
            "AdChart.CheckInvalidate: will elevate EventPump. Events=", eventsCount, ", flush timeout = ", tryDurtationMsecsMaxRemaining);

          if (Ad.AdMarketData.AdMarketDataPump.FlushElevated(tryDurtationMsecsMaxRemaining))
            return 0;
        }
        return 16;
      }
      else
      {
        Ad.AdMarketData.AdMarketDataPump.Flush(16);
        return 0;
      }
    }

    /// <summary>
    /// These three wrappers give other components access to the timer without exposing it.
    /// </summary>
    internal void RefreshAsync()
    {
      invalidateTimer.InvalidateAsync();
    }

    internal void RefreshNowAsync()
    {
      invalidateTimer.InvalidateNowAsync();
    }

    internal void NotifyRefresh()
    {
      invalidateTimer.NotifyRefresh();
    }
    #endregion RefreshChart

    #region ZOrders
    /// <summary>
    /// Splits the chart's indicators into two lists. BarTimer, RangeCounter, TickCounter and
    /// VolumeCounter go after the dashboard; all others go before it. Both lists are ordered by
    /// ZOrder through DuplicateComparer.Ascending. Dashboard instances go in neither list; the
    /// first one found is used only when Ad is null.
    /// </summary>
    private void initializeZOrders()
    {
      #region Categorize Indicators by ZOrder
      SortedList<int, NinjaTrader.Indicator.IndicatorBase> indicatorsBeforeBarsAutoScale = new SortedList<int, NinjaTrader.Indicator.IndicatorBase>(DuplicateComparer.Ascending<int>());
      SortedList<int, NinjaTrader.Indicator.IndicatorBase> indicatorsAfterBarsAutoScale = new SortedList<int, NinjaTrader.Indicator.IndicatorBase>(DuplicateComparer.Ascending<int>());
      NinjaTrader.Indicator.AuctionDashboard ad = Ad;
      StringBuilder sb = new StringBuilder("AdChart.initializeZOrders(): ChartControl.Indicators=[");
      foreach (NinjaTrader.Indicator.IndicatorBase indicator in AdChartControl.Indicators)
      {
        if (indicator is NinjaTrader.Indicator.AuctionDashboard)
        {
          if (Equals(ad, null))
            ad = (NinjaTrader.Indicator.AuctionDashboard)indicator;
        }
        else if (indicator.GetType().FullName == "NinjaTrader.Indicator.BarTimer"
          || indicator.GetType().FullName == "NinjaTrader.Indicator.RangeCounter"
          || indicator.GetType().FullName == "NinjaTrader.Indicator.TickCounter"
          || indicator.GetType().FullName == "NinjaTrader.Indicator.VolumeCounter")
        {
          indicatorsAfterBarsAutoScale.Add(indicator.ZOrder, indicator);
        }
        else indicatorsBeforeBarsAutoScale.Add(indicator.ZOrder, indicator);

        sb.Append(indicator.GetType().Name).Append("[ZOrder=").Append(indicator.ZOrder).Append("], ");
      }
      LogAndPrint(ManagedLogger.LogLevel.Debug, sb.Append("]").ToString());
      #endregion Categorize Indicators by ZOrder

      #region Rearrange ZOrders
      // i ends at the number of leading "before" indicators with a negative ZOrder. For example,
      // keys [-5, -2, 3] give i = 2.
      int i = 0;
      for (; i < indicatorsBeforeBarsAutoScale.Count; i++)
      {
        if (indicatorsBeforeBarsAutoScale.Keys[i] >= 0)
          break;
      }

      // Final order: the "before" indicators, then the dashboard, then the counter and timer
      // indicators.
      List<NinjaTrader.Indicator.IndicatorBase> indicators = new List<NinjaTrader.Indicator.IndicatorBase>(indicatorsBeforeBarsAutoScale.Values);
      indicators.Add(ad);
      indicators.AddRange(indicatorsAfterBarsAutoScale.Values);

      ArrangeZOrders(indicators, i);
      #endregion Rearrange ZOrders
    }

    /// <summary>
    /// Assigns consecutive ZOrders starting at -1000 - barsPositionInList, jumping to 1000 when
    /// -1000 is reached. For example, with barsPositionInList 2 and five indicators the values are
    /// -1002, -1001, 1000, 1001, 1002. With 0, the numbering starts at 1000.
    /// </summary>
    internal void ArrangeZOrders(List<NinjaTrader.Indicator.IndicatorBase> indicators, int barsPositionInList)
    {
      #region Set ZOrders
      int zOrder = -1000 - barsPositionInList;               // Remember which indicators are before & after Bars.
      bool wasChartObjectSelection = AdChartControl.ChartObjectSelection;
      // ChartObjectSelection, and each indicator's AllowRemovalOfDrawObjects, is switched on only
      // around the ZOrder writes and then set back to its earlier value.
      AdChartControl.ChartObjectSelection = true;
      foreach (NinjaTrader.Indicator.IndicatorBase indicator in indicators)
      {
        if (zOrder == -1000)                                 // Put Bars-ZOrder in this position.
          zOrder = 1000;
        bool wasALRODO = indicator.AllowRemovalOfDrawObjects;
        indicator.AllowRemovalOfDrawObjects = true;
        indicator.ZOrder = zOrder;
        indicator.AllowRemovalOfDrawObjects = wasALRODO;
        zOrder++;
      }
      AdChartControl.ChartObjectSelection = wasChartObjectSelection;
      #endregion Set ZOrders

      #region Print to Output Log
      StringBuilder sb = new StringBuilder("AdChart.arrangeZOrders(): ChartControl.Indicators=[");
      foreach (NinjaTrader.Indicator.IndicatorBase indicator in AdChartControl.Indicators)
        sb.Append(indicator.GetType().Name).Append("[ZOrder=").Append(indicator.ZOrder).Append("]; ");
      LogAndPrint(ManagedLogger.LogLevel.Debug, sb.Append("]").ToString());
      #endregion

      // Skipped during initialize. Afterwards it posts to the UI thread a one-pixel height shrink
      // and restore of the form, then an immediate refresh.
      if (!Initializing)
      {
        #region Recalculate Bars & refresh
        AdEvents.BeginInvokeOnUi(() =>
          {
            FormWindowState wasWindowState = AdChartForm.WindowState;
            Rectangle restoreBounds = AdChartForm.RestoreBounds;
            Rectangle bounds = AdChartForm.Bounds;
            // A maximized or minimized form is first set to Normal so its restore bounds can be
            // resized, and then its previous state is put back.
            if (wasWindowState != FormWindowState.Normal)
            {
              AdChartForm.WindowState = FormWindowState.Normal;

              AdChartForm.SetBounds(restoreBounds.X, restoreBounds.Y, restoreBounds.Width, restoreBounds.Height - 1);
              AdChartForm.SetBounds(restoreBounds.X, restoreBounds.Y, restoreBounds.Width, restoreBounds.Height);

              AdChartForm.WindowState = wasWindowState;
            }
            else
            {
              AdChartForm.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
              AdChartForm.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            RefreshNowAsync();
          });
        #endregion Recalculate Bars & refresh
      }
    }
    #endregion ZOrders

    #region ChartControl-Interaction
    /// <summary>
    /// Highest bar index already recolored; -1 means none.
    /// </summary>
    private int lastHiddenBarId = -1;

    /// <summary>
    /// Colors only the new bars transparent. For example, with lastHiddenBarId 9 and 12 bars it
    /// sets 10 and 11, then stores 11. With no bars it stores -1.
    /// </summary>
    private void hideAllCandles()
    {
      for (int i = lastHiddenBarId + 1; i < AdBars.Count; i++)
      {
        Ad.BarColorSeries.Set(i, Color.FromArgb(0, AdPlots.BackColorBrush.Color));
        Ad.CandleOutlineColorSeries.Set(i, Color.FromArgb(0, AdPlots.BackColorBrush.Color));
      }
      lastHiddenBarId = AdBars.Count - 1;
    }

    /// <summary>
    /// In display modes 0 and 2 it jumps to the last bar only when FirstBarPainted is outside
    /// 0..Count-1. Mode 1 pins to the last bar on every call, and other modes do nothing. The chart
    /// and the indicator are set in separate try blocks, so one failure does not skip the other.
    /// </summary>
    private void setVisibleScroll()
    {
      if ((AdProps.Chart.DisplayMode == 0 || AdProps.Chart.DisplayMode == 2)
        && (AdChartControl.FirstBarPainted > AdBars.Count - 1
          || AdChartControl.FirstBarPainted < 0))
      {
        try
        {
          AdChartControl.LastBarPainted = AdBars.Count - 1;
        }
        catch (Exception ex)
        {
          Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Debug, ex, "AdChart.setVisibleScroll catching exception setting ChartControl.");
        }
        try
        {
          Ad.LastBarIndexPainted = AdBars.Count - 1;
        }
        catch (Exception ex)
        {
          Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Debug, ex, "AdChart.setVisibleScroll catching exception setting Indicator.");
        }
      }
      else if (AdProps.Chart.DisplayMode == 1)
      {
        try
        {
          AdChartControl.LastBarPainted = AdBars.Count - 1;
        }
        catch (Exception ex)
        {
          Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Debug, ex, "AdChart.setVisibleScroll catching exception setting ChartControl.");
        }
        try
        {
          Ad.LastBarIndexPainted = AdBars.Count - 1;
        }
        catch (Exception ex)
        {
          Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Debug, ex, "AdChart.setVisibleScroll catching exception setting Indicator.");
        }
      }
    }

    /// <summary>
    /// Does nothing in display mode 1. It keeps the current visible width and places barId in the
    /// middle. For example, with 100..140 painted (width 40) and barId 50, the last painted bar
    /// becomes 70. With a width of 1 or less it simply makes barId the last bar.
    /// </summary>
    internal void ScrollBarToCenter(double barId)
    {
      if (AdProps.Chart.DisplayMode == 1)
        return;

      double numberOfVisibleBars = AdChartControl.LastBarPainted - AdChartControl.FirstBarPainted;
      if (numberOfVisibleBars <= 1)
      {
        try
        {
          AdChartControl.LastBarPainted = (int)Math.Round(barId);
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.ScrollBarToCenter catching exception setting ChartControl.");
        }
        try
        {
          Ad.LastBarIndexPainted = (int)Math.Round(barId);
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.ScrollBarToCenter catching exception setting Indicator.");
        }
      }
      else
      {
        try
        {
          AdChartControl.LastBarPainted = (int)Math.Round(barId + numberOfVisibleBars * .5);
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.ScrollBarToCenter catching exception setting ChartControl.");
        }
        try
        {
          Ad.LastBarIndexPainted = (int)Math.Round(barId + numberOfVisibleBars * .5);
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.ScrollBarToCenter catching exception setting Indicator.");
        }
      }
    }

    /// <summary>
    /// Midpoint of the painted range; for example 100 and 140 give 120.0.
    /// </summary>
    internal double GetCenterBarId()
    {
      return Ad.FirstBarIndexPainted + (Ad.LastBarIndexPainted - Ad.FirstBarIndexPainted) * .5;
    }

    /// <summary>
    /// Does nothing in display mode 1. It sets barId as the last painted bar on both the chart and
    /// the indicator.
    /// </summary>
    internal void ScrollBarToEnd(int barId)
    {
      if (AdProps.Chart.DisplayMode == 1)
        return;

      try
      {
        AdChartControl.LastBarPainted = barId;
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.ScrollBarToEnd catching exception setting ChartControl.");
      }
      try
      {
        Ad.LastBarIndexPainted = barId;
      }
      catch (Exception ex)
      {
        LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdChart.ScrollBarToEnd catching exception Indicator.");
      }
    }

    /// <summary>
    /// Linear map from pixel Y to price, with Max at the top edge and Min at the bottom, rounded by
    /// PriceUtil. For example, Y 50 in bounds with Y 0 and height 200, between 100 and 110, gives
    /// 110 - 10 * 0.25 = 107.5. It returns false with price 0 when the UI is not alive or the point
    /// is outside.
    /// </summary>
    internal bool TryGetPriceClicked(Point loc, out double price)
    {
      if (Ad.AdIsUiAlive)
      {
        Rectangle bounds = Args.Bounds;
        if (bounds.Contains(loc))
        {
          price = PriceUtil.Round(AdBars, (Args.Max - (Args.Max - Args.Min) * ((loc.Y - Args.Bounds.Y) / (double)Args.Bounds.Height)));
          return true;
        }
      }
      price = 0;
      return false;
    }

    /// <summary>
    /// Scans the painted bars from the first and returns the first one whose center lies within
    /// half a BarSpace of loc.X, edges included. For example, with BarSpace 10 and a center at 300,
    /// X 295..305 hits. Negative painted indices are clamped to 0.
    /// </summary>
    internal bool TryGetBarClicked(Point loc, out int barId)
    {
      if (!Args.Bounds.Contains(loc.X, loc.Y))
      {
        barId = 0;
        return false;
      }

      float barWidthHalf = AdChartControl.BarSpace / 2.0f;
      int firstPainted = Math.Max(0, Ad.FirstBarIndexPainted);
      int i = firstPainted;
      for (; i <= Math.Max(0, Ad.LastBarIndexPainted); i++)
      {
        float xVal = AdChartControl.GetXByBarIdx(AdBars, i);
        if (loc.X > xVal + barWidthHalf || loc.X < xVal - barWidthHalf)
          continue;
        barId = i;
        return true;
      }
      barId = 0;
      return false;
    }

    /// <summary>
    /// Same scan, but also returns the hit bar's center X. barSpace is filled in even when nothing
    /// is hit.
    /// </summary>
    internal bool TryGetBarClicked(Point loc, out int barId, out float barCenterX, out float barSpace)
    {
      barSpace = AdChartControl.BarSpace;
      if (!Args.Bounds.Contains(loc.X, loc.Y))
      {
        barId = 0;
        barCenterX = 0;
        return false;
      }

      float barWidthHalf = barSpace / 2.0f;
      int firstPainted = Math.Max(0, Ad.FirstBarIndexPainted);
      int i = firstPainted;
      for (; i <= Math.Max(0, Ad.LastBarIndexPainted); i++)
      {
        barCenterX = AdChartControl.GetXByBarIdx(AdBars, i);
        if (loc.X > barCenterX + barWidthHalf || loc.X < barCenterX - barWidthHalf)
          continue;
        barId = i;
        return true;
      }
      barId = 0;
      barCenterX = 0;
      return false;
    }
    #endregion ChartControl-Interaction

    #region AdAutoScaler
    /// <summary>
    /// Computes the price axis range for the chart and controls the bars' own AutoScale flag, the
    /// axis range type and the fixed panel bounds.
    /// </summary>
    internal class AdAutoScaler : AbstractAdUiComponent
    {
      #region Initialize/Dispose
      internal AdAutoScaler(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
      {
        Enabled = false;
        Visible = false;
      }

      /// <summary>
      /// Caches the bars' AutoScale for restoring on dispose before overwriting it. tickTolerance
      /// is a quarter tick less 3 * double.Epsilon; a tick of 0.25 gives about 0.0625.
      /// </summary>
      protected override void OnInitialize()
      {
        barsDataAutoScaleCached = AdBars.BarsData.AutoScale;
        BarsDataAutoScale = BarsShouldAutoScale;
        halfTick = Ad.TickSize / 2.0;
        tickTolerance = halfTick / 2 - 3 * double.Epsilon;

        AdEvents.ChartEvent += handleChartEvent;
        AdEvents.PlotElementsEvent += handleAdPlotElementsEvent;
      }

      protected override void OnDispose()
      {
        AdEvents.ChartEvent -= handleChartEvent;
        AdEvents.PlotElementsEvent -= handleAdPlotElementsEvent;

        #region Restore BarsData.AutoScale
        try
        {
          AdBars.BarsData.AutoScale = barsDataAutoScaleCached;
        }
        catch (Exception ex)
        {
          LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdAutoScaler.Dispose(): caught exception resetting Bars AutoScale.");
        }
        #endregion Restore BarsData.AutoScale
      }

      private bool barsDataAutoScaleCached;
      /// <summary>
      /// A change to the display mode or the auto-scale mode recomputes the bars' AutoScale flag
      /// and the scale sizes.
      /// </summary>
      private void handleChartEvent(object sender, AdChartEventArgs e)
      {
        if (e.State == AdChartEventArgsState.DisplayModeChanged
          || e.State == AdChartEventArgsState.AutoScaleChanged)
        {
          BarsDataAutoScale = BarsShouldAutoScale;
          setMinMaxProperties();
          return;
        }
      }

      private void handleAdPlotElementsEvent(object sender, AdPlotElementsEventArgs e)
      {
        if (e.State == AdPlotElementsEventArgsState.Cleared)
        {
          setMinMaxProperties();
        }
      }

      /// <summary>
      /// The setter writes and raises PropertyChanged only when the value actually changes.
      /// </summary>
      internal bool BarsDataAutoScale
      {
        get { return AdBars.BarsData.AutoScale; }
        set
        {
          if (AdBars.BarsData.AutoScale == value)
            return;
          AdBars.BarsData.AutoScale = value;
          OnPropertyChanged("BarsDataAutoScale");
        }
      }

      /// <summary>
      /// False in display mode 1. Otherwise true for auto-scale mode 1, for mode 3 when bars are
      /// narrower than NarrowBarSpace, and for mode 2 when bars are not above the minimum text
      /// spacing. All other cases are false.
      /// </summary>
      private bool BarsShouldAutoScale
      {
        get
        {
          if (AdProps.Chart.DisplayMode == 1)
            return false;

          if ((AdProps.Chart.BarsAutoScaleMode == 3 && Ad.AdChartLayouManager.BarSpace < Ad.AdBarsComponent.NarrowBarSpace)
            || (AdProps.Chart.BarsAutoScaleMode == 2 && !Ad.AdBarsComponent.IsAboveMinTextBarSpace))
          {
            return true;
          }

          return AdProps.Chart.BarsAutoScaleMode == 1;
        }
      }
      #endregion Initialize/Dispose

      #region AddAutoScale, RemoveAutoScale
      /// <summary>
      /// Adds or overwrites the price held under key, then rescans the extremes under the lock. A
      /// null key throws NullReferenceException.
      /// </summary>
      internal void SetAutoScale(object key, double price)
      {
        if (key == null)
          throw new NullReferenceException(GetType().Name + ".SetAutoScale: key must not be null.");

        lock (ThreadLock)
        {
          autoScalePrices[key] = price;
          updateAutoScaleCache();
        }
      }

      internal void SetAutoScale(object key1, double price1, object key2, double price2)
      {
        if (key1 == null)
          throw new NullReferenceException(GetType().Name + ".SetAutoScale: key1 must not be null.");
        if (key2 == null)
          throw new NullReferenceException(GetType().Name + ".SetAutoScale: key2 must not be null.");
        lock (ThreadLock)
        {
          autoScalePrices[key1] = price1;
          autoScalePrices[key2] = price2;
          updateAutoScaleCache();
        }
      }

      /// <summary>
      /// Removing a key that is not present leaves the dictionary unchanged, but the extremes are
      /// still rescanned.
      /// </summary>
      internal void RemoveAutoScale(object key, bool lastBarOnly)
      {
        if (key == null)
          throw new NullReferenceException(GetType().Name + ".RemoveAutoScale: key must not be null.");

        lock (ThreadLock)
        {
          autoScalePrices.Remove(key);
          updateAutoScaleCache();
        }
      }

      internal void RemoveAutoScale(object key1, object key2)
      {
        if (key1 == null)
          throw new NullReferenceException(GetType().Name + ".RemoveAutoScale: key1 must not be null.");
        if (key2 == null)
          throw new NullReferenceException(GetType().Name + ".RemoveAutoScale: key2 must not be null.");
        lock (ThreadLock)
        {
          autoScalePrices.Remove(key1);
          autoScalePrices.Remove(key2);
          updateAutoScaleCache();
        }
      }

      /// <summary>
      /// Guards autoScalePrices and its cached extremes while they are written.
      /// </summary>
      private object ThreadLock = new object();
      private Dictionary<object, double> autoScalePrices = new Dictionary<object, double>();
      private double autoScaleHigh = double.MinValue;
      private double autoScaleLow = double.MaxValue;
      /// <summary>
      /// Full rescan after every change. For example, prices 101 and 99.5 give a high of 101 and a
      /// low of 99.5. An empty dictionary leaves the sentinels MinValue and MaxValue, which do not
      /// change the range in getMinMaxValues.
      /// </summary>
      private void updateAutoScaleCache()
      {
        autoScaleHigh = double.MinValue;
        autoScaleLow = double.MaxValue;
        foreach (object obj in autoScalePrices.Values)
        {
          double price = (double)obj;
          autoScaleHigh = Math.Max(autoScaleHigh, price);
          autoScaleLow = Math.Min(autoScaleLow, price);
        }
      }
      #endregion AddAutoScale, RemoveAutoScale

      #region MinMax fields
      /// <summary>
      /// The preferred scale is at least 16 ticks. The Level II adjustment step is at most 8 ticks.
      /// </summary>
      private int minPreferredScaleSizeTicks = 16;
      private int minMaxMaxAdjustTicks = 8;
      /// <summary>
      /// MaxValue and MinValue mark the Level II band as unset; dirtyMinMaxCache puts them back.
      /// </summary>
      private double liiLow = double.MaxValue;
      private double liiHigh = double.MinValue;
      private double autoScaleMarginUpperRightCached = -1;
      private double autoScaleMarginLowerRightCached = -1;
      private bool lastMinMaxHighWasCloser = true;
      private AutoScaleMarginType autoScaleMarginTypeRightCached;
      #endregion MinMax fields

      #region MinMaxCache Properties
      /// <summary>
      /// Last observed chart geometry. checkMinMaxCache compares against these values to detect
      /// changes.
      /// </summary>
      private int minMaxBarSpaceCached;
      private int minMaxFirstBarIndexPaintedCached;
      private int minMaxLastBarIndexPaintedCached;
      private int minMaxLastVisibleBarCached;
      private Rectangle minMaxBoundsCached;
      private bool isLiiVisibleCached;

      /// <summary>
      /// Raises the chart control events queued by checkMinMaxCache and clears each flag as it
      /// goes. The order is bounds, then Y scale (only on request), then X scale, then visible
      /// bars.
      /// </summary>
      internal void CheckChartControlEvents(AdPlotArgs args, bool raiseYScaleChanged)
      {
        if (Logger.IsDebugVerbose)
          LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, GetType().Name, ".CheckChartControlEvents.");

        if (minMaxRaiseBounds)
        {
          minMaxRaiseBounds = false;
          Ad.AdEvents.InvokeEvent(args, new AdChartControlEventArgs(AdChartControlEventArgsState.ChartBoundsChanged));
        }
        if (raiseYScaleChanged)
        {
          Ad.AdEvents.InvokeEvent(this, new AdChartControlEventArgs(AdChartControlEventArgsState.ChartYScaleChanged));
        }
        if (minMaxRaiseXScale)
        {
          minMaxRaiseXScale = false;
          Ad.AdEvents.InvokeEvent(this, new AdChartControlEventArgs(AdChartControlEventArgsState.ChartXScaleChanged));
        }
        if (minMaxRaiseVisibleBars)
        {
          minMaxRaiseVisibleBars = false;
          Ad.AdEvents.InvokeEvent(this, new AdChartControlEventArgs(AdChartControlEventArgsState.ChartVisibleBarsChanged));
        }
      }

      /// <summary>
      /// Set in checkMinMaxCache and cleared in CheckChartControlEvents.
      /// </summary>
      private bool minMaxRaiseXScale;
      private bool minMaxRaiseVisibleBars;
      private bool minMaxRaiseBounds;
      #endregion MinMaxCache Properties

      #region MinMax Calculations
      /// <summary>
      /// For a live, non-headless instance it uses the instance calculation while holding
      /// MarketDataTreeLock. Otherwise it scans the painted bars' raw high and low, starting from
      /// the last close and ignoring lows of 0 or below. With no bars at all it falls back to the
      /// default range.
      /// </summary>
      internal static void GetMinMaxValuesFor(NinjaTrader.Indicator.AuctionDashboard ad, out double min, out double max)
      {
        if (ad.AdIsInitialized && !ad.AdIsHeadlessInstance)
        {
          lock (ad.AdMarketData.MarketDataTreeLock)
            ad.AdChart.AutoScale.getMinMaxValues(out min, out max);
        }
        else if (ad.AdBars != null && ad.AdBars.Count > 0)
        {
          int first = getFirstMinMaxBar(ad);
          int last = getLastMinMaxBar(ad);
          min = ad.AdBars.GetClose(last);
          max = min;
          for (; last >= first; last--)
          {
            double low = ad.AdBars.GetLow(last);
            if (low > 0)
              min = Math.Min(min, low);
            max = Math.Max(max, ad.AdBars.GetHigh(last));
          }
        }
        else GetDefaultMinMax(out min, out max, ad.TickSize);
      }

      /// <summary>
      /// From 100 to 200 ticks; for example, a tick of 0.25 gives 25..50.
      /// </summary>
      internal static void GetDefaultMinMax(out double min, out double max, double tickSize)
      {
        min = tickSize * 100;
        max = tickSize * 200;
      }

      /// <summary>
      /// Clamps the painted index to the last bar, and uses the last bar when the index is
      /// negative. For example, with 50 bars, -1 and 60 both give 49. With no bars the result is
      /// -1.
      /// </summary>
      private static int getFirstMinMaxBar(NinjaTrader.Indicator.AuctionDashboard ad)
      {
        return (ad.FirstBarIndexPainted >= 0 ? Math.Min(ad.FirstBarIndexPainted, ad.AdBars.Count - 1) : ad.AdBars.Count - 1);
      }

      private static int getLastMinMaxBar(NinjaTrader.Indicator.AuctionDashboard ad)
      {
        return (ad.LastBarIndexPainted >= 0 ? Math.Min(ad.LastBarIndexPainted, ad.AdBars.Count - 1) : ad.AdBars.Count - 1);
      }

      /// <summary>
      /// Each call compares the current geometry with the cache. A BarSpace change queues an
      /// X-scale event and recomputes the bars' AutoScale flag. A new painted range or last visible
      /// bar queues a visible-bars event and resets the Level II band, as does a change in Level II
      /// visibility.
      /// </summary>
      private void checkMinMaxCache()
      {
        if (AdChartControl.BarSpace != minMaxBarSpaceCached)
        {
          minMaxBarSpaceCached = AdChartControl.BarSpace;
          minMaxRaiseXScale = true;
          BarsDataAutoScale = BarsShouldAutoScale;
        }

        bool wasLiiVisibleCached = isLiiVisibleCached;
        isLiiVisibleCached = isLevel2Visible();

        if ((Ad.FirstBarIndexPainted != minMaxFirstBarIndexPaintedCached
            || Ad.LastBarIndexPainted != minMaxLastBarIndexPaintedCached)
          || (Ad.LastVisibleBar != minMaxLastVisibleBarCached))
        {
          minMaxFirstBarIndexPaintedCached = Ad.FirstBarIndexPainted;
          minMaxLastBarIndexPaintedCached = Ad.LastBarIndexPainted;
          minMaxLastVisibleBarCached = Ad.LastVisibleBar;
          minMaxRaiseVisibleBars = true;
          dirtyMinMaxCache();
        }
        else if (isLiiVisibleCached != wasLiiVisibleCached)
          dirtyMinMaxCache();

        if (AdChartControl.CanvasBottom == minMaxBoundsCached.Bottom
          && AdChartControl.CanvasRight == minMaxBoundsCached.Right
          && AdChartControl.CanvasTop == minMaxBoundsCached.Top
          && AdChartControl.CanvasLeft == minMaxBoundsCached.Left)
        {
          // With unchanged canvas bounds, the scale sizes are rebuilt only when the chart's
          // right-axis margin settings changed.
          if (isAutoScaleMarginChanged())
            setMinMaxProperties();
          return;
        }

        // Refresh BoundsCache
        minMaxBoundsCached.X = AdChartControl.CanvasLeft;
        // New canvas bounds queue a bounds event and rebuild the scale sizes from the new height.
        minMaxBoundsCached.Y = AdChartControl.CanvasTop;
        minMaxBoundsCached.Width = AdChartControl.CanvasRight - AdChartControl.CanvasLeft;
        minMaxBoundsCached.Height = AdChartControl.CanvasBottom - AdChartControl.CanvasTop;
        minMaxRaiseBounds = true;
        setMinMaxProperties();
      }

      /// <summary>
      /// The next setForcedLevel2Prices call takes its band directly, and the closer side resets to
      /// the high.
      /// </summary>
      private void dirtyMinMaxCache()
      {
        liiLow = double.MaxValue;
        liiHigh = double.MinValue;
        lastMinMaxHighWasCloser = true;
      }
      #endregion MinMax Calculations

      #region MinMaxProperties
      private double preferredScaleSize;
      private double minMaxAdjustSize;
      private double minMaxAdjustSizeHalf;
      private double liiAutoAdjust;
      private double halfTick;
      private double tickTolerance;
      private double autoScaleMarginUpperRightPrice;
      private double autoScaleMarginLowerRightPrice;

      /// <summary>
      /// Rebuilds the preferred scale size and the margin prices. With Price margins and height
      /// 400, line spacing 20 and tick 0.25, the height term is 20 ticks = 5.0. Margins of 0.5 +
      /// 0.5 take that to 4.0, and the result is the larger of that and 16 ticks, which is 4.0.
      /// </summary>
      private void setMinMaxProperties()
      {
        autoScaleMarginTypeRightCached = AdChartControl.AutoScaleMarginTypeRight;
        autoScaleMarginUpperRightCached = AdChartControl.AutoScaleMarginUpperRight;
        autoScaleMarginLowerRightCached = AdChartControl.AutoScaleMarginLowerRight;

        if (autoScaleMarginTypeRightCached == AutoScaleMarginType.Price)
        {
          autoScaleMarginUpperRightPrice = autoScaleMarginUpperRightCached;
          autoScaleMarginLowerRightPrice = autoScaleMarginLowerRightCached;
          preferredScaleSize = Math.Max(minPreferredScaleSizeTicks * Ad.TickSize,
              minMaxBoundsCached.Height / AdPlots.PreferredLineSpacing * Ad.TickSize - autoScaleMarginUpperRightPrice - autoScaleMarginLowerRightPrice);
        }
        else
        {
          // Every margin type other than Price is treated as percent. With 10% and 10%: 16 * 0.25
          // * 1.2 * 1.2 = 5.76 beats 5.0, the margins are 0.576 each, and the preferred size is
          // 4.608.
          double percent = autoScaleMarginUpperRightCached * .01;
          double percentLower = autoScaleMarginLowerRightCached * .01;
          double percentRelative = 1.0 + percent + percentLower;
          preferredScaleSize = Math.Max(minPreferredScaleSizeTicks * Ad.TickSize * percentRelative * percentRelative,
            minMaxBoundsCached.Height / AdPlots.PreferredLineSpacing * Ad.TickSize);
          autoScaleMarginUpperRightPrice = preferredScaleSize * percent;
          autoScaleMarginLowerRightPrice = preferredScaleSize * percentLower;
          preferredScaleSize = preferredScaleSize - autoScaleMarginUpperRightPrice - autoScaleMarginLowerRightPrice;
        }

        // Continuing that example: the adjust size is min(2.0, 0.9216) = 0.9216, half of it is
        // 0.4608, and liiAutoAdjust is 4.608 * 0.38 = 1.751.
        minMaxAdjustSize = Math.Min(minMaxMaxAdjustTicks * Ad.TickSize, preferredScaleSize * .2);
        minMaxAdjustSizeHalf = minMaxAdjustSize / 2;
        liiAutoAdjust = preferredScaleSize * 0.38;
        dirtyMinMaxCache();
      }

      private bool isAutoScaleMarginChanged()
      {
        return AdChartControl.AutoScaleMarginTypeRight != autoScaleMarginTypeRightCached
          || AdChartControl.AutoScaleMarginUpperRight != autoScaleMarginUpperRightCached
          || AdChartControl.AutoScaleMarginLowerRight != autoScaleMarginLowerRightCached;
      }

      /// <summary>
      /// Requires display mode 0, the current bar painted, the Level II visual visible, and both
      /// inside ask and bid present. setForcedLevel2Prices reads those prices only after this
      /// check.
      /// </summary>
      private bool isLevel2Visible()
      {
        return AdProps.Chart.DisplayMode == 0
          && Ad.LastBarIndexPainted >= Ad.CurrentBar
          && Ad.AdAuctionVisualizer.AdLii.Visible
          && Ad.AdMarketData.LiiPriceLadder.AskPrice != null
          && Ad.AdMarketData.LiiPriceLadder.BidPrice != null;
      }
      #endregion MinMaxProperties

      #region getMinMaxValues()
      /// <summary>
      /// Negative when the range is narrower than preferred. For example, 100..103 against 4.608
      /// gives -1.608.
      /// </summary>
      private double compareToPreferredScaleSize(double min, double max)
      {
        return max - min - preferredScaleSize;
      }

      /// <summary>
      /// Positive when close lies nearer the max. For example, 100..104 with close 103 gives 3 - 1
      /// = 2.
      /// </summary>
      private double getCloseOffset(double min, double max, double close)
      {
        return close - min - (max - close);
      }

      /// <summary>
      /// Hysteresis of one tick. While the high is the closer side it stays so until the offset
      /// drops below -tick. Once the low is closer, it switches back only when the offset exceeds
      /// +tick. With a 0.25 tick, an offset of 0.2 changes neither state.
      /// </summary>
      private void setIsHighCloser(double min, double max, double close)
      {
        lastMinMaxHighWasCloser = (lastMinMaxHighWasCloser
          ? getCloseOffset(min, max, close) >= -Ad.TickSize
          : getCloseOffset(min, max, close) > Ad.TickSize);
      }

      /// <summary>
      /// Starts at the last close and widens with the bars. Bars mode takes the full visible range;
      /// otherwise the range is capped near the preferred size. It then adds the Level II band,
      /// pads up to the preferred size, snaps to ticks and finally includes the keyed prices.
      /// </summary>
      private void getMinMaxValues(out double min, out double max)
      {
        checkMinMaxCache();

        double close = AdBars.GetClose(getLastMinMaxBar(Ad));
        min = close;
        max = close;
        if (BarsDataAutoScale)
          getMinMaxFromBars(ref min, ref max, getFirstMinMaxBar(Ad), getLastMinMaxBar(Ad));
        else getMinMaxFromBarsToPreferredScaleSize(ref min, ref max, getFirstMinMaxBar(Ad), getLastMinMaxBar(Ad));

        setIsHighCloser(min, max, close);

        if (isLiiVisibleCached)
        {
          setForcedLevel2Prices(close);
          min = Math.Min(min, liiLow);
          max = Math.Max(max, liiHigh);
        }

        double delta = compareToPreferredScaleSize(min, max);
        // Pads each side by half the shortfall. For example, 100..103 with delta -1.608 gives
        // 99.196..103.804, which is then snapped outward by PriceUtil.
        if (delta <= -tickTolerance)
        {
          min = min - delta * -.5;
          max = max + delta * -.5;
        }
        min = PriceUtil.Floor(AdBars, min);
        max = PriceUtil.Ceil(AdBars, max);
        min = Math.Min(min, autoScaleLow);
        max = Math.Max(max, autoScaleHigh);
      }

      /// <summary>
      /// Level II band, always covering close and the inside bid and ask. The lower margin is added
      /// to the far bid bound and the upper margin subtracted from the far ask bound. Depth 0 uses
      /// the whole ladder. A positive depth N uses N levels, for example bid 100, N 5, tick 0.25
      /// reaching max(lowest bid, 99.0). A negative depth uses liiAutoAdjust around the mid.
      /// </summary>
      private void setForcedLevel2Prices(double close)
      {
        double lowPrice, highPrice;
        if (AdProps.Chart.LevelIIForceVisibleDepth == 0)
        {
          lowPrice = Math.Min(Math.Min(close, Ad.AdMarketData.LiiPriceLadder.BidPrice.Price),
            Ad.AdMarketData.LiiPriceLadder.LowestBidPrice.Price + autoScaleMarginLowerRightPrice);
          highPrice = Math.Max(Math.Max(close, Ad.AdMarketData.LiiPriceLadder.AskPrice.Price),
            Ad.AdMarketData.LiiPriceLadder.HighestAskPrice.Price - autoScaleMarginUpperRightPrice);
        }
        else if (AdProps.Chart.LevelIIForceVisibleDepth > 0)
        {
          lowPrice = Math.Min(Math.Min(close, Ad.AdMarketData.LiiPriceLadder.BidPrice.Price),
            Math.Max(Ad.AdMarketData.LiiPriceLadder.LowestBidPrice.Price,
              Ad.AdMarketData.LiiPriceLadder.BidPrice.Price - (AdProps.Chart.LevelIIForceVisibleDepth - 1) * Ad.TickSize) + autoScaleMarginLowerRightPrice);
          highPrice = Math.Max(Math.Max(close, Ad.AdMarketData.LiiPriceLadder.AskPrice.Price),
            Math.Min(Ad.AdMarketData.LiiPriceLadder.HighestAskPrice.Price,
              Ad.AdMarketData.LiiPriceLadder.AskPrice.Price + (AdProps.Chart.LevelIIForceVisibleDepth - 1) * Ad.TickSize) - autoScaleMarginUpperRightPrice);
        }
        else
        {
          // Spread is counted in ticks. For example, bid 100 with spread 2 and tick 0.25 gives a
          // mid of 100.25.
          double mid = Ad.AdMarketData.LiiPriceLadder.BidPrice.Price + Ad.AdMarketData.LiiPriceLadder.Spread * Ad.TickSize * .5;
          lowPrice = Math.Min(Math.Min(close, Ad.AdMarketData.LiiPriceLadder.BidPrice.Price),
            Math.Max(mid - liiAutoAdjust, Ad.AdMarketData.LiiPriceLadder.LowestBidPrice.Price) + autoScaleMarginLowerRightPrice);
          highPrice = Math.Max(Math.Max(close, Ad.AdMarketData.LiiPriceLadder.AskPrice.Price),
            Math.Min(mid + liiAutoAdjust, Ad.AdMarketData.LiiPriceLadder.HighestAskPrice.Price) - autoScaleMarginUpperRightPrice);
        }

        // The band moves only on the side nearer close, and only when the new bound leaves a
        // window of minMaxAdjustSize. For example, with adjust 1.0 and liiHigh 105: a high of
        // 105.25 gives 105.5, 104.5 changes nothing, and 103.75 gives 104.25. Each move re-centers
        // the other side with half an adjust of padding.
        if (liiLow == double.MaxValue)
        {
          liiLow = lowPrice;
          liiHigh = highPrice;
        }
        else if (lastMinMaxHighWasCloser)
        {
          if (highPrice > liiHigh)
          {
            liiHigh = Math.Max(highPrice, liiHigh + minMaxAdjustSizeHalf);
            liiLow = lowPrice - minMaxAdjustSizeHalf;
          }
          else if (highPrice < liiHigh - minMaxAdjustSize)
          {
            liiHigh = highPrice + minMaxAdjustSizeHalf;
            liiLow = lowPrice - minMaxAdjustSizeHalf;
          }
        }
        else if (lowPrice < liiLow)
        {
          liiLow = Math.Min(lowPrice, liiLow - minMaxAdjustSizeHalf);
          liiHigh = highPrice + minMaxAdjustSizeHalf;
        }
        else if (lowPrice > liiLow + minMaxAdjustSize)
        {
          liiHigh = highPrice + minMaxAdjustSizeHalf;
          liiLow = lowPrice - minMaxAdjustSizeHalf;
        }

      }

      /// <summary>
      /// Walks from last to first. It prefers the session bar's high and low from the bars
      /// component and falls back to the raw bars, where lows of 0 or below are ignored.
      /// </summary>
      private void getMinMaxFromBars(ref double min, ref double max, int first, int last)
      {
        for (; last >= first; last--)
        {
          BarData bar;
          double high, low;
          if (Ad.AdMarketData.SessionData.TryGetBar(last, out bar)
            && Ad.AdBarsComponent.GetHighLow(bar, out high, out low))
          {
            min = Math.Min(min, low);
            max = Math.Max(max, high);
          }
          else
          {
            low = AdBars.GetLow(last);
            if (low > 0)
              min = Math.Min(min, low);
            max = Math.Max(max, AdBars.GetHigh(last));
          }
        }
      }

      /// <summary>
      /// Walks back from the last bar, taking each bar whole while the range stays within preferred
      /// + tolerance, and stops once the range is within tolerance of preferred. A bar that does
      /// not fit splits the remaining room evenly, and any half that bar does not use goes to the
      /// other side. For example, with preferred 4, range 100..102 and a bar from 98 to 102.5, the
      /// result is 98.5..102.5.
      /// </summary>
      private void getMinMaxFromBarsToPreferredScaleSize(ref double min, ref double max, int first, int last)
      {
        double low;
        double high;
        double delta;
        for (; last >= first; last--)
        {
          BarData bar;
          if (!Ad.AdMarketData.SessionData.TryGetBar(last, out bar)
            || !Ad.AdBarsComponent.GetHighLow(bar, out high, out low))
          {
            low = AdBars.GetLow(last);
            high = AdBars.GetHigh(last);
            // A fallback bar with a low or high of 0 or below is skipped entirely.
            if (low <= 0 || high <= 0)
              continue;
          }

          delta = compareToPreferredScaleSize(Math.Min(min, low), Math.Max(max, high));
          if (delta < tickTolerance)
          {
            min = Math.Min(min, low);
            max = Math.Max(max, high);
            if (delta > -tickTolerance)
              break;
          }
          else
          {
            // Half of the room left below the preferred size. In the example, (102 - 100 - 4) *
            // -0.5 = 1.
            delta = compareToPreferredScaleSize(min, max) * -.5;
            if (low <= min - delta)
            {
              min = min - delta;
              if (high >= max + delta)
              {
                max = max + delta;
                return;
              }
              else
              {
                if (high >= max)
                {
                  delta -= (high - max);
                  max = high;
                }
                min = Math.Max(low, min - delta);
                return;
              }
            }
            else
            {
              max = max + delta;
              if (low <= min - delta)
              {
                min = min - delta;
                return;
              }
              if (low <= min)
              {
                delta -= (min - low);
                min = low;
              }
              max = Math.Min(high, max + delta);
              return;
            }
          }
        }
      }
      #endregion getMinMaxValues()

      #region Chart Scaling
      /// <summary>
      /// True only while FixChartScale has switched the axis from Auto to Custom. Only then does
      /// unfixing switch it back.
      /// </summary>
      private bool fixChartScaleCached;

      /// <summary>
      /// Fixing changes the axis only when it is currently Auto. Unfixing restores Auto only if
      /// this method set Custom and the axis is still Custom. A refresh follows in both cases while
      /// the UI is alive.
      /// </summary>
      internal void FixChartScale(bool fix)
      {
        if (!Ad.AdIsUiAlive)
          return;
        if (fix)
        {
          if (!fixChartScaleCached && AdChartControl.YAxisRangeTypeRight == YAxisRangeType.Auto)
          {
            fixChartScaleCached = true;
            AdChartControl.YAxisRangeTypeRight = YAxisRangeType.Custom;
          }
        }
        else
        {
          if (fixChartScaleCached && AdChartControl.YAxisRangeTypeRight == YAxisRangeType.Custom)
            AdChartControl.YAxisRangeTypeRight = YAxisRangeType.Auto;
          fixChartScaleCached = false;
        }
        AdChart.RefreshNowAsync();
      }

      internal void SetAutoScaleTrue()
      {
        if (!Ad.AdIsUiAlive)
          return;
        fixChartScaleCached = false;
        AdChartControl.YAxisRangeTypeRight = YAxisRangeType.Auto;
        AdChart.RefreshNowAsync();
      }

      internal void ScalePriceAxis(double lines)
      {
        if (!Ad.AdIsUiAlive)
          return;
        if (Math.Abs(lines) >= 1)
        {
          fixChartScaleCached = false;
          double width = AdChartControl.FixedPanelMaxRight - AdChartControl.FixedPanelMinRight;
          double widthHalfNew = Math.Max(5 * Ad.TickSize, (width - lines * Ad.TickSize) / 2);
          double middle = AdChartControl.FixedPanelMaxRight - width / 2;
          AdChartControl.FixedPanelMaxRight = middle + widthHalfNew;
          AdChartControl.FixedPanelMinRight = middle - widthHalfNew;
          AdChartControl.YAxisRangeTypeRight = YAxisRangeType.Custom;
          AdChart.RefreshNowAsync();
        }
      }

      /// <summary>
      /// Moves both bounds by lines ticks, upward for positive lines. For example, 4 lines at a
      /// 0.25 tick shifts the axis by 1.0, which also switches it to Custom.
      /// </summary>
      internal void ShiftPriceAxis(double lines)
      {
        if (!Ad.AdIsUiAlive)
          return;
        if (Math.Abs(lines) >= 1)
        {
          fixChartScaleCached = false;
          AdChartControl.FixedPanelMaxRight = AdChartControl.FixedPanelMaxRight + lines * Ad.TickSize;
          AdChartControl.FixedPanelMinRight = AdChartControl.FixedPanelMinRight + lines * Ad.TickSize;
          AdChartControl.YAxisRangeTypeRight = YAxisRangeType.Custom;
          AdChart.RefreshNowAsync();
        }
      }
      #endregion Chart Scaling
    }
    #endregion AdAutoScaler
  }
}
