using System;
using System.Diagnostics.Contracts;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using NinjaTrader.Strategy;
using Com.AuctionDashboard;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;

namespace Com.AuctionDashboard.NinjaScript
{
  public class AdDataSeries : IDisposable
  {
    private NinjaTrader.Indicator.AuctionDashboard Ad;
    private GetDataAtBarIndex constructorDelegate;
    private IAdConsumer iAdConsumer;

    private AdSettings AdProps {
      get { return Ad.AdProps; }
    }

    private object MarketDataTreeLock {
      get { return Ad.AdMarketData.MarketDataTreeLock; }
    }

    private SessionData SessionData {
      get { return Ad.AdMarketData.SessionData; }
    }

    /// <summary>
    /// Constructs an AdDataSeries for the AdDataSeriesSource in the given IndicatorBase.
    /// </summary>
    /// <param name="indicator">the IndicatorBase owning this newly constructed AdDataSeries.</param>
    /// <param name="adDataSeriesSource">the AdDataSeriesSource to use.</param>
    public AdDataSeries(AdDataSeriesSource adDataSeriesSource, IndicatorBase indicator) {
      ConstructFor(null, adDataSeriesSource, AdConsumer.AdConsumerIndicator.New(indicator), int.MaxValue);
    }

    /// <summary>
    /// Constructs an AdDataSeries for the AdDataSeriesSource in the given StrategyBase.
    /// </summary>
    /// <param name="strategy">the StrategyBase owning this newly constructed AdDataSeries.</param>
    /// <param name="adDataSeriesSource">the AdDataSeriesSource to use.</param>
    public AdDataSeries(AdDataSeriesSource adDataSeriesSource, StrategyBase strategy) {
      ConstructFor(null, adDataSeriesSource, AdConsumer.AdConsumerStrategy.New(strategy), int.MaxValue);
    }

    /// <summary>
    /// Constructs a custom AdDataSeries to acquire the data for each bar using the given GetDataAtBarIndex
    /// delegate.
    /// </summary>
    /// <param name="indicator">the IndicatorBase owning this newly constructed AdDataSeries.</param>
    /// <param name="getDataAtBarIndex">a delegate that returns the data for a given bar.</param>
    public AdDataSeries(GetDataAtBarIndex getDataAtBarIndex, IndicatorBase indicator) {
      ConstructFor(getDataAtBarIndex, AdDataSeriesSource.Custom, AdConsumer.AdConsumerIndicator.New(indicator), int.MaxValue);
    }

    /// <summary>
    /// Constructs a custom AdDataSeries to acquire the data for each bar using the given GetDataAtBarIndex
    /// delegate.
    /// </summary>
    /// <param name="strategy">the StrategyBase owning this newly constructed AdDataSeries.</param>
    /// <param name="getDataAtBarIndex">a delegate that returns the data for a given bar.</param>
    public AdDataSeries(GetDataAtBarIndex getDataAtBarIndex, StrategyBase strategy) {
      ConstructFor(getDataAtBarIndex, AdDataSeriesSource.Custom, AdConsumer.AdConsumerStrategy.New(strategy), int.MaxValue);
    }

    /// <summary>
    /// Constructs an AdDataSeries for the AdDataSeriesSource in the indicator to supersede the indicator's
    /// default DataSeries with the given values index.
    /// </summary>
    /// <param name="indicator">the IndicatorBase owning this newly constructed AdDataSeries.</param>
    /// <param name="adDataSeriesSource">the AdDataSeriesSource to use.</param>
    /// <param name="valuesIndex">the values index of the DataSeries to use for this AdDataSeries.</param>
    public AdDataSeries(AdDataSeriesSource adDataSeriesSource, IndicatorBase indicator, int valuesIndex) {
      ConstructFor(null, adDataSeriesSource, AdConsumer.AdConsumerIndicator.New(indicator), valuesIndex);
    }

    /// <summary>
    /// Constructs a custom AdDataSeries to acquire the data for each bar using the given GetDataAtBarIndex
    /// delegate for the indicator to supersede the indicator's default DataSeries with the given values index.
    /// </summary>
    /// <param name="indicator">the IndicatorBase owning this newly constructed AdDataSeries.</param>
    /// <param name="getDataAtBarIndex">a delegate that returns the data for a given bar.</param>
    /// <param name="valuesIndex">the values index of the DataSeries to use for this AdDataSeries.</param>
    public AdDataSeries(GetDataAtBarIndex getDataAtBarIndex, IndicatorBase indicator, int valuesIndex) {
      ConstructFor(getDataAtBarIndex, AdDataSeriesSource.Custom, AdConsumer.AdConsumerIndicator.New(indicator), valuesIndex);
    }

    /// <summary>
    /// Until Initialize, and again after Dispose, every bar yields PositiveInfinity. Update then
    /// leaves the series untouched instead of calling an Impl method while Ad is null.
    /// </summary>
    private GetDataAtBarIndex getDataAtBarIndex = delegate { return double.PositiveInfinity; };
    private double defaultBarsRequiredValue     = double.PositiveInfinity;
    private bool autoUpdate                     = true;
    private bool autoUpdateAllAfterBackFill     = true;
    private int valuesIndex                     = int.MaxValue;

    /// <summary>
    /// int.MaxValue in valuesIndex means "no values index": the series then gets its own DataSeries
    /// on the indicator or strategy. Any other index is allowed only for an indicator consumer,
    /// because the casts below assume AdConsumerIndicator.
    /// </summary>
    private void ConstructFor(GetDataAtBarIndex getDataAtBarIndex, AdDataSeriesSource adDataSeriesSource,
                              IAdConsumer iAdConsumer, int valuesIndex) {
      // Custom has no Impl method to bind to, so it needs a delegate.
      if (getDataAtBarIndex == null && adDataSeriesSource == AdDataSeriesSource.Custom) {
        throw new ArgumentException("AdDataSeries(): AdDataSeriesSource may not be Custom.", "adDataSeriesSource");
      }
      if (iAdConsumer == null) {
        throw new ArgumentNullException("iAdConsumer");
      }
      if (valuesIndex < 0) {
        throw new ArgumentOutOfRangeException("valuesIndex", valuesIndex.ToString());
      }
      if (valuesIndex != int.MaxValue && !iAdConsumer.IsIndicator) {
        throw new ArgumentException("AdDataSeries(): IAdConsumer is not an Indicator.", "iAdConsumer");
      }

      this.iAdConsumer      = iAdConsumer;
      // Passing a delegate forces Custom whatever source was given.
      AdDataSeriesSource    = (getDataAtBarIndex == null) ? adDataSeriesSource : AdDataSeriesSource.Custom;
      DataSeries            = valuesIndex != int.MaxValue ? ((AdConsumer.AdConsumerIndicator)iAdConsumer).Values[valuesIndex]
                                                          : iAdConsumer.IsIndicator ? new DataSeries(((AdConsumer.AdConsumerIndicator)iAdConsumer).Indicator)
                                                          : new DataSeries(((AdConsumer.AdConsumerStrategy)iAdConsumer).Strategy);
      this.valuesIndex      = valuesIndex;
      // The delegate is bound to this instance, but the Impl methods read Ad, which stays null
      // until Initialize. So it is parked here and only moved into getDataAtBarIndex there. For a
      // custom delegate, defaultBarsRequiredValue keeps its PositiveInfinity initializer, because
      // field initializers run before this body.
      constructorDelegate   = (getDataAtBarIndex != null) ? getDataAtBarIndex : GetDelegateFor(adDataSeriesSource, out defaultBarsRequiredValue);

      // Registered with the consumer last, after every field is set.
      AdConsumer.AddAdDataSeries(iAdConsumer, this);
    }

    /// <summary>
    /// Must run before any Update or Dispose, since both depend on Ad or on the delegate installed
    /// here. The values-indexed DataSeries is fetched again, so it refers to the Values entry
    /// present now rather than the one taken at construction.
    /// </summary>
    internal void Initialize(NinjaTrader.Indicator.AuctionDashboard ad) {
      Ad              = ad;
      getDataAtBarIndex   = constructorDelegate;
      constructorDelegate = null;

      if (valuesIndex != int.MaxValue) {
        DataSeries = ((AdConsumer.AdConsumerIndicator)iAdConsumer).Values[valuesIndex];
      }

      // AutoUpdateAllAfterBackFill is read only here. Changing it after Initialize neither adds
      // nor removes the subscription.
      if (autoUpdateAllAfterBackFill) {
        ad.AdNinjaScriptInterface.AdBackFill.BackFillComplete += handleBackFillComplete;
      }
    }

    /// <summary>
    /// Ad is dereferenced, so Initialize must have run first. Removing a handler that was never
    /// added leaves the event unchanged. The swapped delegate makes later updates no-ops.
    /// </summary>
    public void Dispose() {
      Ad.AdNinjaScriptInterface.AdBackFill.BackFillComplete -= handleBackFillComplete;
      getDataAtBarIndex  = delegate { return double.PositiveInfinity; };
    }

    /// <summary>
    /// Once back fill completes, earlier bars may have new data, so every slot is recomputed.
    /// </summary>
    private void handleBackFillComplete(object sender, AdBackFillCompleteEventArgs e) {
      UpdateAll();
    }

    public delegate double GetDataAtBarIndex(int barIndex);

    /// <summary>
    /// Binds an AdDataSeriesSource member to a private instance method named after it plus "Impl",
    /// so BarClose resolves to BarCloseImpl. Every source except Custom needs such a method
    /// declared on this class with the signature double(int); otherwise this throws
    /// MissingMethodException, or CreateDelegate throws on a signature mismatch.
    /// </summary>
    internal GetDataAtBarIndex GetDelegateFor(AdDataSeriesSource adDataSeriesSource, out double defaultValue) {
      string memberInfoName       = Enum.GetName(typeof(AdDataSeriesSource), adDataSeriesSource);
      string memberInfoMethodName = memberInfoName + "Impl";
      var memberInfoMethod        = typeof(AdDataSeries).GetMethod(memberInfoMethodName,
                                                                   System.Reflection.BindingFlags.NonPublic |
                                                                   System.Reflection.BindingFlags.Instance |
                                                                   System.Reflection.BindingFlags.DeclaredOnly);
      if (memberInfoMethod == null) {
        throw new MissingMethodException(typeof(AdDataSeries).Name, memberInfoMethodName);
      }
      var memberInfoField         = typeof(AdDataSeriesSource).GetField(memberInfoName,
                                                                        System.Reflection.BindingFlags.NonPublic |
                                                                        System.Reflection.BindingFlags.Public    |
                                                                        System.Reflection.BindingFlags.Instance  |
                                                                        System.Reflection.BindingFlags.Static);
      if (memberInfoField == null) {
        throw new MissingFieldException(typeof(AdDataSeriesSource).Name, memberInfoName);
      }

      var customAttributes = memberInfoField.GetCustomAttributes(typeof(AdDataSeriesSourceDefaultValueAttribute), false);
      // The last AdDataSeriesSourceDefaultValueAttribute on the enum member wins. A member without
      // one gets PositiveInfinity.
      defaultValue = customAttributes == null || customAttributes.Length == 0 ? double.PositiveInfinity :
                     ((AdDataSeriesSourceDefaultValueAttribute)customAttributes[customAttributes.Length - 1]).DefaultValue;
      return (GetDataAtBarIndex)Delegate.CreateDelegate(typeof(GetDataAtBarIndex), this,
                                                        memberInfoMethodName, false, true);
    }

    internal double DefaultBarsRequiredValue {
      get { return defaultBarsRequiredValue; }
      private set { defaultBarsRequiredValue = value; }
    }

    public AdDataSeriesSource AdDataSeriesSource { get; private set; }
    public DataSeries DataSeries { get; private set; }

    public bool AutoUpdate             { get { return autoUpdate; }                  set { autoUpdate = value; } }
    public bool AutoUpdateAllAfterBackFill
                                       { get { return autoUpdateAllAfterBackFill; }   set { autoUpdateAllAfterBackFill = value; } }

    /// <summary>
    /// Replaces the default derived from the source attribute, or the PositiveInfinity kept for a
    /// custom delegate.
    /// </summary>
    public void SetDefaultBarsRequiredValue(double value) {
      DefaultBarsRequiredValue = value;
    }

    /// <summary>
    /// Sentinels from the delegate: PositiveInfinity leaves the current slot as it is,
    /// NegativeInfinity resets it, and any other value is stored.
    /// </summary>
    public void Update() {
      double value = getDataAtBarIndex(iAdConsumer.CurrentBar);
      if   (value == double.NegativeInfinity) DataSeries.Reset();
      else if (value != double.PositiveInfinity) DataSeries.Set(value);
    }

    /// <summary>
    /// Unlike Update(), this always resets the slot first, so a PositiveInfinity result leaves it
    /// reset rather than keeping the old value. barIndex counts from the first bar; with CurrentBar
    /// 100 and barIndex 97 the slot is 3 bars ago. An index past CurrentBar changes nothing.
    /// </summary>
    public void Update(int barIndex) {
      if (barIndex > iAdConsumer.CurrentBar) return;
      DataSeries.Reset(iAdConsumer.CurrentBar - barIndex);
      double value = getDataAtBarIndex(barIndex);
      if (value != double.PositiveInfinity) DataSeries.Set(iAdConsumer.CurrentBar - barIndex, value);
    }

    /// <summary>
    /// Walks from the oldest bar to the current one, recomputing each slot. Does nothing while
    /// CurrentBar is below 0.
    /// </summary>
    public void UpdateAll() {
      for (int barIndex = 0; barIndex <= iAdConsumer.CurrentBar; ++barIndex) Update(barIndex);
    }

    /// <summary>
    /// Clears barsAgo CurrentBar down to 0, that is, every bar the consumer has.
    /// </summary>
    public void ResetAll() {
      for (int barIndex = 0; barIndex <= iAdConsumer.CurrentBar; ++barIndex) DataSeries.Reset(iAdConsumer.CurrentBar - barIndex);
    }

    public int Count {
      get { return DataSeries.Count; }
    }

    /// <summary>
    /// barsAgo counts back from the current bar, 0 being the current bar, as in DataSeries.
    /// </summary>
    public double this[int barsAgo] {
      get { return DataSeries[barsAgo]; }
      set { DataSeries[barsAgo] = value; }
    }

    public void Set(double value) {
      DataSeries.Set(value);
    }

    public void Set(int barsAgo, double value) {
      DataSeries.Set(barsAgo, value);
    }

    public void Reset() {
      DataSeries.Reset();
    }

    public void Reset(int barsAgo) {
      DataSeries.Reset(barsAgo);
    }

    public bool IsValidPlot(int barIndex) {
      return DataSeries.IsValidPlot(barIndex);
    }

    /// <summary>
    /// Returns the count of trades for the period of time represented by this bar representation for the given barIndex.
    /// </summary>
    private double BarCountImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.Count : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the open price for the period of time represented by this bar representation.
    /// </summary>
    private double BarOpenImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.OpenPrice.Price : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the high price for the period of time represented by this bar representation.
    /// </summary>
    private double BarHighImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.Highest.Price : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the low price for the period of time represented by this bar representation.
    /// </summary>
    private double BarLowImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.Lowest.Price : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the close price for the period of time represented by this bar representation.
    /// </summary>
    private double BarCloseImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.ClosePrice.Price : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the raw volume for the period of time represented by this bar representation.
    /// </summary>
    private double BarVolumeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.RawVolume(TickType.Total) : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the raw up volume for the period of time represented by this bar representation.
    /// </summary>
    private double BarBuyVolumeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.RawVolume(TickType.Up) : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the raw down volume for the period of time represented by this bar representation.
    /// </summary>
    private double BarSellVolumeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.RawVolume(TickType.Down) : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the (up volume - down volume) for the period of time represented by this bar representation.
    /// </summary>
    private double BarDeltaImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.RawDelta() : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the absorbed volume at the bid prices for the period of time represented by this bar representation.
    /// </summary>
    private double BarAbsorbedBidsImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.AbsorbedBids : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the absorbed volume at the offer prices for the period of time represented by this bar representation.
    /// </summary>
    private double BarAbsorbedOffersImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.AbsorbedOffers : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the absorbed (delta = bids - offers) volume for the period of time represented by this bar representation.
    /// </summary>
    private double BarAbsorptionDeltaImpl(int barIndex) {
      BarData bar; double value;
      // Bids minus offers, so 120 absorbed at the bid and 80 at the offer give 40.
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.AbsorbedBids - bar.AbsorbedOffers : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the point of control for the period of time represented by this bar representation.
    /// </summary>
    private double BarPocImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.GetOfMaxVolumePrice(AbsorbedVolumePolicy.None).Price : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the value area high for the period of time represented by this bar representation.
    /// </summary>
    private double BarVaHighImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) {
        // Returning inside the lock still releases it.
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        long highVolume, lowVolume;
        PriceData high, low;
        // BarsValueAreaPercent is read on each call, so a changed setting applies to the next
        // update, not to stored values.
        bar.GetOfValueAreaHighLow(AdProps.Strategies.BarsValueAreaPercent, AbsorbedVolumePolicy.None,
                                  out high, out low, out highVolume, out lowVolume);
        value = high.Price;
      }
      return value;
    }

    /// <summary>
    /// Returns the value area low for the period of time represented by this bar representation.
    /// </summary>
    private double BarVaLowImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) {
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        long highVolume, lowVolume;
        PriceData high, low;
        bar.GetOfValueAreaHighLow(AdProps.Strategies.BarsValueAreaPercent, AbsorbedVolumePolicy.None,
                                  out high, out low, out highVolume, out lowVolume);
        value = low.Price;
      }
      return value;
    }

    /// <summary>
    /// Returns the true auction delta point of control for the period of time represented by this bar representation.
    /// </summary>
    private double BarTavPocImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.GetOfMaxVolumePrice(AdProps.Deltas.TrueAuctionDeltaVolumePolicy).Price : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the true auction delta value area high for the period of time represented by this bar representation.
    /// </summary>
    private double BarTavVaHighImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) {
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        long highVolume, lowVolume;
        PriceData high, low;
        // Same value area as BarVaHighImpl, but volume is counted under
        // TrueAuctionDeltaVolumePolicy instead of AbsorbedVolumePolicy.None.
        bar.GetOfValueAreaHighLow(AdProps.Strategies.BarsValueAreaPercent, AdProps.Deltas.TrueAuctionDeltaVolumePolicy,
                                  out high, out low, out highVolume, out lowVolume);
        value = high.Price;
      }
      return value;
    }

    /// <summary>
    /// Returns the true auction delta value area low for the period of time represented by this bar representation.
    /// </summary>
    private double BarTavVaLowImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) {
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        long highVolume, lowVolume;
        PriceData high, low;
        bar.GetOfValueAreaHighLow(AdProps.Strategies.BarsValueAreaPercent, AdProps.Deltas.TrueAuctionDeltaVolumePolicy,
                                  out high, out low, out highVolume, out lowVolume);
        value = low.Price;
      }
      return value;
    }

    /// <summary>
    /// Returns the maximum trade size (lots) for the period of time represented by this bar representation.
    /// </summary>
    private double BarMaxTradeSizeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.MaxTickSize(TickType.Total) : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the maximum up trade size for the period of time represented by this bar representation.
    /// </summary>
    private double BarMaxBuyTradeSizeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.MaxTickSize(TickType.Up) : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns the maximum down trade size (lots) for the period of time represented by this bar representation.
    /// </summary>
    private double BarMaxSellTradeSizeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) { value = SessionData.TryGetBar(barIndex, out bar) ? bar.MaxTickSize(TickType.Down) : double.PositiveInfinity; }
      return value;
    }

    /// <summary>
    /// Returns tthe weighted average trade size (lots) for the period of time represented by this bar representation.
    /// </summary>
    private double BarWeightedAverageTradeSizeImpl(int barIndex) {
      BarData bar; double value;
      lock (MarketDataTreeLock) {
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        long v, t;
        bar.GetWeightedAverageTickSize(out v, out t);
        // Plain mean of the buy (v) and sell (t) averages, not weighted by their volumes: v 4 and
        // t 6 give 5.
        value = ((double)v + (double)t) * 0.5d;
      }
      return value;
    }

    /// <summary>
    /// Returns the weighted average buy trade size (lots) for the period of time represented by this bar representation.
    /// </summary>
    private double BarWeightedAverageBuyTradeSizeImpl(int barIndex) {
      BarData bar; long v, t; double value;
      lock (MarketDataTreeLock) {
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        bar.GetWeightedAverageTickSize(out v, out t);
        // v is the buy side, as the mean above uses it.
        value = v;
      }
      return value;
    }

    /// <summary>
    /// Returns the weighted average sell trade size (lots) for the period of time represented by this bar representation.
    /// </summary>
    private double BarWeightedAverageSellTradeSizeImpl(int barIndex) {
      BarData bar; long v, t; double value;
      lock (MarketDataTreeLock) {
        if (!SessionData.TryGetBar(barIndex, out bar)) { value = double.PositiveInfinity; return value; }
        bar.GetWeightedAverageTickSize(out v, out t);
        // t is the sell side.
        value = t;
      }
      return value;
    }
  }
}
