/*
 * Computes, per bar, a delta figure read from the bar's value area, keeps running and cumulative
 * totals of it, and projects price transition zones from the cumulative delta. The bar events
 * drive the work: BeforeNewBar closes the live BarTaDelta into an immutable snapshot and carries
 * it onto the new bar, and LastAggregated recomputes the live bar. UpdateAll also decides when
 * cumulative delta restarts, and creates or shifts TransitionZone objects held in a per-session
 * sorted list with the newest start bar first. The settings handlers, LastAggregated and the
 * id-based entry points take MarketDataTreeLock, and OnDispose unhooks what OnInitialize hooked.
 */
using System;
using System.Collections.Generic;

using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.TickUpDownVolume.TaSwingPivots;
using Com.CalriNo.Util;
using Com.CalriNo.Util.CollectionsUtil;
using NinjaTrader.Indicator;
using NinjaTrader.Data;

namespace Com.AuctionDashboard.Strategies
{
  internal class TrueAuctionDeltaStrategy : AbstractAdComponent
  {
    #region Constructor

    #region Backing Field Identifier Candidates

    /// <summary>
    /// Tag keys: the first tags each bar with its delta object, the second tags a session with its
    /// sorted list of zones.
    /// </summary>
    private static String BarTaDeltaKey = "TrueAuctionDeltaStrategy.BarTaDeltaKey";
    private static String TransitionZonesKey = "TrueAuctionDeltaStrategy.TransitionZonesKey";

    #endregion Backing Field Identifier Candidates

    internal TrueAuctionDeltaStrategy(AuctionDashboard ad)
      : base(ad)
    {
      // The settings are read once here and refreshed afterwards only by the two settings events.
      this.ExchangeManagedLogger(ad.AdClientDebugger.MarketDataLogger);
      this.TrueAuctionDeltaVolumePolicy = AdProps.Deltas.TrueAuctionDeltaVolumePolicy;
      this.BarsValueAreaPercent = AdProps.Strategies.BarsValueAreaPercent;
    }

    #endregion Constructor

    #region CurrentStopLossStrategy Implementation

    protected override void OnInitialize()
    {
      lock (this.MarketDataTreeLock) {
        // Tags the current last bar at once so that LastAggregated has a live object to update
        // before the next bar arrives.
        if (this.SessionData.LastBarOfSession != null) {
          this.SessionData.LastBarOfSession.Tag(BarTaDeltaKey, new BarTaDelta());
        }
      }
      // Every subscription here has a matching removal in OnDispose.
      AdEvents.DeltasEvent += this.handleDeltasEvent;
      AdEvents.StrategiesEvent += this.handleStrategiesEvent;
      this.Ad.AdMarketData.AdMarketDataPump.LastAggregated += this.handleLastAggregated;
      this.SessionData.BeforeNewBar += this.handleBeforeNewBar;
    }

    protected override void OnDispose()
    {
      AdEvents.DeltasEvent -= this.handleDeltasEvent;
      AdEvents.StrategiesEvent -= this.handleStrategiesEvent;
      this.Ad.AdMarketData.AdMarketDataPump.LastAggregated -= this.handleLastAggregated;
      this.SessionData.BeforeNewBar -= this.handleBeforeNewBar;
    }

    #endregion

    private Object MarketDataTreeLock
    {
      get {
        return this.Ad.AdMarketData.MarketDataTreeLock;
      }
    }

    private SessionData SessionData
    {
      get {
        return this.Ad.AdMarketData.SessionData;
      }
    }

    private void handleDeltasEvent(Object sender, AdDeltasEventArgs e)
    {
      if (e.State.Equals(AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged)) {
        lock (this.MarketDataTreeLock) {
          this.TrueAuctionDeltaVolumePolicy = AdProps.Deltas.TrueAuctionDeltaVolumePolicy;
        }
      }
    }

    private void handleStrategiesEvent(Object sender, AdStrategiesEventArgs e)
    {
      if (e.State.Equals(AdStrategiesEventArgsState.ValueAreaSettingsChanged)) {
        lock (this.MarketDataTreeLock) {
          this.BarsValueAreaPercent = AdProps.Strategies.BarsValueAreaPercent;
        }
      }
    }

    #region Component Implementation

    internal AbsorbedVolumePolicy TrueAuctionDeltaVolumePolicy { get; private set; }
    internal Double BarsValueAreaPercent { get; private set; }

    #endregion Component Implementation

    #region Bar Data Processing

    private void handleLastAggregated(Object sender, EventArgs e)
    {
      lock (this.MarketDataTreeLock) {
        BarTaDelta barTaDelta;
        // Only a live BarTaDelta is recomputed; a bar tagged with a snapshot, or with no tag, is
        // left alone.
        if (this.SessionData.LastBarOfSession != null && (barTaDelta = this.SessionData.LastBarOfSession.Tag(BarTaDeltaKey) as BarTaDelta) != null) {
          barTaDelta.UpdateAll(this, this.SessionData.LastBarOfSession);
        }
      }
    }

    private void handleBeforeNewBar(Object sender, SessionData.BeforeNewBarEventArgs e)
    {
      // Acts only for data types ordered at or below Last, and only when the new bar becomes the
      // session's last bar.
      if (e.NewBar.DataType <= MarketDataType.Last && e.NewBarIsNewLastBarOfSession) {
        BarData priorBarData;
        if (e.NewBar.Parent.TryGetPriorBar(e.NewBar.BarId, out priorBarData)) {
          ITrueAuctionDelta priorTaDelta = priorBarData.Tag(BarTaDeltaKey) as ITrueAuctionDelta;
          if (priorTaDelta == null) {
            e.NewBar.Tag(BarTaDeltaKey, new BarTaDelta());
          }
          else {
            // A live prior object is closed: its final values are frozen onto the prior bar, and
            // the same object then moves to the new bar with its cumulative totals and average. A
            // new session gets a fresh object instead.
            if (priorTaDelta is BarTaDelta) {
              ((BarTaDelta)priorTaDelta).Close(this, priorBarData);
              e.NewBar.Tag(BarTaDeltaKey, e.NewBarIsFirstBarOfNewSession ? new BarTaDelta() : priorTaDelta);
            }
            else {
              // The prior bar already holds a snapshot, so a new live object is seeded from its
              // cumulative values.
              e.NewBar.Tag(BarTaDeltaKey, e.NewBarIsFirstBarOfNewSession ? new BarTaDelta() : new BarTaDelta(priorTaDelta));
            }
          }
        }
        else {
          // first bar of first session
          e.NewBar.Tag(BarTaDeltaKey, new BarTaDelta());
        }
      }
    }

    internal ITrueAuctionDelta GetTrueAuctionDeltaForBar(BarData bar)
    {
      // A live object is refreshed before it is returned, while a snapshot is returned unchanged.
      ITrueAuctionDelta ta = bar.Tag(BarTaDeltaKey) as ITrueAuctionDelta;
      BarTaDelta upcast;
      if ((upcast = ta as BarTaDelta) != null) {
        upcast.UpdateAll(this, bar);
      }
      return ta;
    }

    internal ITrueAuctionDelta GetTrueAuctionDeltaForBar(Int32 barId)
    {
      BarData barData;
      lock (this.MarketDataTreeLock) {
        return this.SessionData.TryGetBar(barId, out barData) ? GetTrueAuctionDeltaForBar(barData) : null;
      }
    }

    internal ICompositeTrueAuctionDelta CreateCompositeTrueAuctionDelta(BarData bar, Int32 startBarId, Int32 endBarId)
    {
      lock (this.MarketDataTreeLock) {
        IEnumerable<ITrueAuctionDelta> bars;
        Double priceRange;
        // With last bar id 10, endBarId must lie in 1..9 and above startBarId, and startBarId must
        // lie in 0..8.
        if (endBarId > 0 && endBarId < this.SessionData.LastBarOfSession.BarId && endBarId > startBarId) {
          if (startBarId >= 0 && startBarId < this.SessionData.LastBarOfSession.BarId - 1) {
            List<ITrueAuctionDelta> barTas = new List<ITrueAuctionDelta>(endBarId - startBarId + 1);
            for (Int32 barIdOfComposite = startBarId; barIdOfComposite <= endBarId; barIdOfComposite++) {
              BarData candidate;
              // Bar ids that cannot be found, and bars without a delta tag, are skipped without
              // error.
              if (this.SessionData.TryGetBar(barIdOfComposite, out candidate)) {
                ITrueAuctionDelta candidateTa = GetTrueAuctionDeltaForBar(candidate);
                if (candidateTa != null) {
                  barTas.Add(candidateTa);
                }
              }
            }
            bars = barTas;
            // The range comes from the bar passed in, not from the bars in the composite. For a
            // high of 101.00, a low of 100.00 and a tick of 0.25 it is 1.25.
            priceRange = bar.Count == 0 ? 0 : bar.Highest.Price - bar.Lowest.Price + bar.Bars.Instrument.MasterInstrument.TickSize;
          }
          else {
            throw new ArgumentOutOfRangeException("startBarId", "TrueAuctionDeltaStrategy.CreateTrueAuctionDeltaForCompositeBar: startBarId is invalid.");
          }
        }
        else {
          throw new ArgumentOutOfRangeException("endBarId", "TrueAuctionDeltaStrategy.CreateTrueAuctionDeltaForCompositeBar: endBarId is invalid.");
        }
        return BarTaDelta.CreateCompositeInstance(bars, priceRange);
      }
    }

    internal interface ITrueAuctionDelta
    {
      Int64 TaDelta { get; }
      Int64 TaDeltaVolume { get; }
      Double PriceRange { get; }
      Double BarTrueAuctionValue { get; }
      Double AvgTaDeltaPerPriceRange { get; }
      Int64 CumTaDelta { get; }
      Double CumTaDeltaHasTouchedZero { get; }
      Int64 RawCumTaDelta { get; }
      Int64 RawCumTaDeltaVolume { get; }
      ITrueAuctionDelta PriorBarTaDelta { get; }
    }

    internal interface ICompositeTrueAuctionDelta : ITrueAuctionDelta
    {
      Double[] CumTaDeltaZeroTouches { get; }
    }

    private class BarTaDelta : ITrueAuctionDelta
    {
      /// <summary>
      /// taDelta and taDeltaVolume hold this bar's figures. The count is the number of bars in the
      /// running average, and barTaDeltaPerPriceRange is this bar's current term in it, null until
      /// the bar is first added.
      /// </summary>
      private Int64 taDelta;
      private Int64 taDeltaVolume;
      private Double avgTaDeltaPerPriceRangeCount;
      private Double? barTaDeltaPerPriceRange;

      internal static ICompositeTrueAuctionDelta CreateCompositeInstance(IEnumerable<ITrueAuctionDelta> bars, Double priceRange)
      {
        return new CompositeTrueAuctionDelta(bars, priceRange);
      }

      internal BarTaDelta()
      {
      }

      /// <summary>
      /// Copies only the cumulative values and the average, and links the source as the prior bar;
      /// the per-bar fields start at zero.
      /// </summary>
      internal BarTaDelta(ITrueAuctionDelta priorBarTaDelta)
      {
        this.AvgTaDeltaPerPriceRange = priorBarTaDelta.AvgTaDeltaPerPriceRange;
        this.CumTaDelta = priorBarTaDelta.CumTaDelta;
        this.RawCumTaDelta = priorBarTaDelta.RawCumTaDelta;
        this.RawCumTaDeltaVolume = priorBarTaDelta.RawCumTaDeltaVolume;
        this.PriorBarTaDelta = priorBarTaDelta;
      }

      internal void Close(TrueAuctionDeltaStrategy strategy, BarData closingBar)
      {
        // The order matters: the final update comes first so the snapshot holds final values, and
        // the clone is taken before the per-bar fields are reset.
        this.UpdateAll(strategy, closingBar);
        this.PriorBarTaDelta = this.Clone();
        closingBar.Tag(BarTaDeltaKey, this.PriorBarTaDelta);
        // With taDelta reset to 0, the next UpdateAll subtracts nothing, so the closed bar's share
        // stays in the raw totals. The average count is kept so later bars extend the same
        // average.
        this.zeros.Clear();
        this.barTaDeltaPerPriceRange = null;
        this.taDelta = 0;
        this.taDeltaVolume = 0;
        this.PriceRange = 0;
      }

      internal void UpdateAll(TrueAuctionDeltaStrategy strategy, BarData bar)
      {
        // The bar's previous share is removed before it is recomputed, so repeated updates do not
        // count it twice. For example, a raw total of 500 with an old bar delta of 40 and a new
        // one of 60 becomes 520.
        this.RawCumTaDelta -= this.taDelta;
        this.RawCumTaDeltaVolume -= this.taDeltaVolume;
        PriceData vahHigh, vahLow;
        bar.GetOfValueAreaHighLow(strategy.BarsValueAreaPercent, strategy.TrueAuctionDeltaVolumePolicy, out vahHigh, out vahLow, out this.taDelta, out this.taDeltaVolume);
        this.RawCumTaDelta += this.taDelta;
        this.RawCumTaDeltaVolume += this.taDeltaVolume;

        this.PriceRange = bar.Count == 0 ? 0 : bar.Highest.Price - bar.Lowest.Price + bar.Bars.Instrument.MasterInstrument.TickSize;

        if (this.PriceRange > 0) {
          // The average is updated without keeping a sum: it is scaled back to a total, this bar's
          // old term is swapped for the new one, and the count rises only on the bar's first term.
          // For example, an average of 2.0 over 4 bars and a first term of 30/5 gives 2.8. A later
          // 40/5 for the same bar gives (14 + 8 − 6) / 5 = 3.2.
          this.AvgTaDeltaPerPriceRange *= this.avgTaDeltaPerPriceRangeCount;
          this.AvgTaDeltaPerPriceRange += Math.Abs(this.taDelta) / this.PriceRange - (this.barTaDeltaPerPriceRange ?? 0);
          this.AvgTaDeltaPerPriceRange /= (this.avgTaDeltaPerPriceRangeCount += this.barTaDeltaPerPriceRange.HasValue ? 0 : 1.0);
          this.barTaDeltaPerPriceRange = Math.Abs(this.taDelta) / this.PriceRange;
        }

        // Zone logic runs only with a positive average, a positive range and a non-empty bar;
        // otherwise the bar delta is simply accumulated.
        if (this.AvgTaDeltaPerPriceRange > 0 && this.PriceRange > 0 && bar.Count != 0) {
          ITransitionZone ptz = strategy.GetCurrenTransitionZone(bar.Parent);
          // When the session has no zone yet, the first zone is tried from the accumulated
          // cumulative delta.
          if (ptz == null) {
            this.CumTaDelta += this.taDelta;
            TransitionZone pursuant;
            if (TransitionZone.TryCreateTransitionZone(bar, this, this.CumTaDelta, NewZonePredicate.NoPriorZone, out pursuant)) {
              strategy.TryAddNewTransitionZone(pursuant);
            }
          }
          else {
            // When adding this bar's delta would flip the sign of the cumulative delta, the close
            // price is recorded as a zero touch. A zone is then tried from this bar's delta alone.
            // Only if that zone is created and stored does the cumulative delta restart from the
            // bar's delta.
            if (Math.Sign(this.CumTaDelta) != Math.Sign(this.CumTaDelta + this.taDelta)) {
              this.zeros.Add(bar.ClosePrice.Price);
              TransitionZone crossover;
              if (!(TransitionZone.TryCreateTransitionZone(bar, this, this.taDelta, NewZonePredicate.CumDeltaZeroCross, out crossover) && strategy.TryAddNewTransitionZone(crossover))) {
                this.CumTaDelta += this.taDelta;
              }
              else {
                this.CumTaDelta = this.taDelta;
              }
            }
            else {
              Boolean isReprojected;
              // When the bar covers the current zone, the cumulative delta restarts. Only a plain
              // cover, not a reprojection, tries a new zone from the restarted value.
              if (ptz is TransitionZone && ((TransitionZone)ptz).IsCoveredBy(bar, this, this.CumTaDelta, out isReprojected)) {
                this.CumTaDelta = this.taDelta;
                if (!isReprojected) {
                  TransitionZone relative;
                  if (TransitionZone.TryCreateTransitionZone(bar, this, this.CumTaDelta, NewZonePredicate.PriorZoneCovered, out relative)) {
                    strategy.TryAddNewTransitionZone(relative);
                  }
                }
              }
              else {
                this.CumTaDelta += this.taDelta;
              }
            }
          }
        }
        else {
          this.CumTaDelta += this.taDelta;
        }
      }

      public Int64 TaDelta
      {
        get {
          return this.taDelta;
        }
      }

      public Int64 TaDeltaVolume
      {
        get {
          return this.taDeltaVolume;
        }
      }

      public Double PriceRange { get; private set; }

      public Double BarTrueAuctionValue
      {
        get {
          // The bar's absolute delta divided by the running average gives a price distance. For
          // example, 60 / 3 = 20.
          return this.AvgTaDeltaPerPriceRange == 0 ? 0 : Math.Abs(this.taDelta) / this.AvgTaDeltaPerPriceRange;
        }
      }

      public Double AvgTaDeltaPerPriceRange { get; private set; }
      public Int64 CumTaDelta { get; private set; }

      public Double CumTaDeltaHasTouchedZero
      {
        get {
          // Returns -1 when nothing was recorded, otherwise the mean of the recorded close prices.
          if (this.zeros.Count == 0) {
            return -1;
          }
          else {
            Double average = 0;
            foreach (Double zero in this.zeros) {
              average += zero;
            }
            average /= this.zeros.Count;
            return average;
          }
        }
      }

      public Int64 RawCumTaDelta { get; private set; }
      public Int64 RawCumTaDeltaVolume { get; private set; }
      public ITrueAuctionDelta PriorBarTaDelta { get; private set; }

      internal ITrueAuctionDelta Clone()
      {
        // The snapshot copies values through the interface, so the computed properties are frozen
        // as they stand at this moment.
        return new ImmutableTrueAuctionDelta(this);
      }

      /// <summary>
      /// Holds close prices where the cumulative delta changed sign during the current bar; Close
      /// clears it.
      /// </summary>
      private List<Double> zeros = new List<double>(2);

      /// <summary>
      /// Holds fixed values; the protected setters exist so that the composite subclass can fill
      /// them in.
      /// </summary>
      private class ImmutableTrueAuctionDelta : ITrueAuctionDelta
      {
        protected ImmutableTrueAuctionDelta()
        {
        }

        internal ImmutableTrueAuctionDelta(ITrueAuctionDelta clone)
        {
          this.TaDelta = clone.TaDelta;
          this.TaDeltaVolume = clone.TaDeltaVolume;
          this.PriceRange = clone.PriceRange;
          this.BarTrueAuctionValue = clone.BarTrueAuctionValue;
          this.AvgTaDeltaPerPriceRange = clone.AvgTaDeltaPerPriceRange;
          this.CumTaDelta = clone.CumTaDelta;
          this.CumTaDeltaHasTouchedZero = clone.CumTaDeltaHasTouchedZero;
          this.RawCumTaDelta = clone.RawCumTaDelta;
          this.RawCumTaDeltaVolume = clone.RawCumTaDeltaVolume;
          this.PriorBarTaDelta = clone.PriorBarTaDelta;
        }

        public Int64 TaDelta { get; protected set; }
        public Int64 TaDeltaVolume { get; protected set; }
        public Double PriceRange { get; protected set; }
        public Double BarTrueAuctionValue { get; protected set; }
        public Double AvgTaDeltaPerPriceRange { get; protected set; }
        public Int64 CumTaDelta { get; protected set; }
        public Double CumTaDeltaHasTouchedZero { get; protected set; }
        public Int64 RawCumTaDelta { get; protected set; }
        public Int64 RawCumTaDeltaVolume { get; protected set; }
        public ITrueAuctionDelta PriorBarTaDelta { get; protected set; }
      }

      /// <summary>
      /// Sums TaDelta and TaDeltaVolume over the bars. It takes the cumulative values and the
      /// average from the last bar, takes the prior link from the first bar, and averages the
      /// zero-touch prices. For example, touches at 100.5 and 101.5 give 101.0, and both are kept
      /// in the array.
      /// </summary>
      private class CompositeTrueAuctionDelta : ImmutableTrueAuctionDelta, ITrueAuctionDelta, ICompositeTrueAuctionDelta
      {
        internal CompositeTrueAuctionDelta(IEnumerable<ITrueAuctionDelta> bars, Double priceRange)
        {
          List<Double> flips = new List<Double>();

          foreach (ITrueAuctionDelta bar in bars) {
            if (this.PriorBarTaDelta == null) {
              this.PriorBarTaDelta = bar.PriorBarTaDelta;
            }
            this.TaDelta += bar.TaDelta;
            this.TaDeltaVolume += bar.TaDeltaVolume;
            this.AvgTaDeltaPerPriceRange = bar.AvgTaDeltaPerPriceRange;
            this.CumTaDelta = bar.CumTaDelta;
            this.RawCumTaDelta = bar.RawCumTaDelta;
            this.RawCumTaDeltaVolume = bar.RawCumTaDeltaVolume;
            // Only positive values are taken, so the -1 "no touch" value of a bar is never summed.
            if (bar.CumTaDeltaHasTouchedZero > 0) {
              flips.Add(bar.CumTaDeltaHasTouchedZero);
              this.CumTaDeltaHasTouchedZero += bar.CumTaDeltaHasTouchedZero;
            }
          }

          this.PriceRange = priceRange;
          this.BarTrueAuctionValue = this.AvgTaDeltaPerPriceRange == 0 ? 0 : Math.Abs(this.TaDelta) / this.AvgTaDeltaPerPriceRange;
          if (flips.Count > 0) {
            this.CumTaDeltaHasTouchedZero /= flips.Count;
            this.CumTaDeltaZeroTouches = flips.ToArray();
          }
          else {
            this.CumTaDeltaHasTouchedZero = -1;
            this.CumTaDeltaZeroTouches = new Double[0];
          }
        }

        public Double[] CumTaDeltaZeroTouches { get; private set; }
      }
    }

    #endregion Bar Data Processing

    #region Transition Zone Projection

    internal enum NewZonePredicate
    {
      NoPriorZone,
      UserAddedZone,
      CumDeltaZeroCross,
      PriorZoneCovered
    }

    private class TransitionZone : ITransitionZone
    {
      /// <summary>
      /// projection is the zone's half-width in price, and delta is the delta the zone was last
      /// sized from.
      /// </summary>
      private Double projection;
      private Int64 delta;

      /// <summary>
      /// Builds a zone centred on the bar's close, extending one projection above and one below,
      /// with both edges rounded through PriceUtil.Round. It fails when there is no positive
      /// average, the bar is empty, or the projection is too small.
      /// </summary>
      internal static Boolean TryCreateTransitionZone(BarData barData, ITrueAuctionDelta barTaDelta, Int64 delta, NewZonePredicate newZonePredicate, out TransitionZone transitionZone)
      {
        if (barTaDelta.AvgTaDeltaPerPriceRange > 0 && barData.Count > 0) {
          Double newProjection;
          if (tryProject(delta, barTaDelta, tickSize(barData), out newProjection)) {
            transitionZone = new TransitionZone();
            transitionZone.projection = newProjection;
            transitionZone.delta = delta;
            transitionZone.StartBarId = barData.BarId;
            transitionZone.MidPrice = barData.ClosePrice.Price;
            transitionZone.NewZonePredicate = newZonePredicate;
            transitionZone.HighPrice = PriceUtil.Round(barData.Bars, transitionZone.MidPrice + transitionZone.projection);
            transitionZone.LowPrice = PriceUtil.Round(barData.Bars, transitionZone.MidPrice - transitionZone.projection);
            return true;
          }
          else {
            transitionZone = null;
            return false;
          }
        }
        else {
          transitionZone = null;
          return false;
        }
      }

      private static Double tickSize(BarData barData)
      {
        return barData.Bars.Instrument.MasterInstrument.TickSize;
      }

      private static Boolean tryProject(Int64 delta, ITrueAuctionDelta barTaDelta, Double tickSize, out Double projection)
      {
        // Half of |delta| divided by the average. For example, a delta of 1200 and an average of
        // 40 give 15, which with a 0.25 tick passes the 6.5 × 0.25 = 1.625 floor.
        projection = Math.Abs(delta) / barTaDelta.AvgTaDeltaPerPriceRange * 0.5;
        return projection >= 6.5 * tickSize;
      }

      /// <summary>
      /// Returns true when the bar reaches far enough from the zone. isReprojected is true when the
      /// zone was moved instead, in which case the zone's own fields change.
      /// </summary>
      internal Boolean IsCoveredBy(BarData barData, ITrueAuctionDelta barTaDelta, Int64 newCandidateCumTaDelta, out Boolean isReprojected)
      {
        if (barTaDelta.AvgTaDeltaPerPriceRange > 0 && barData.Count > 0) {
          // The bar's span is widened, when needed, to at least 0.559 × BarTrueAuctionValue. The
          // distance is then taken from the farther end to MidPrice, plus one tick.
          Double barLowestAccountingForVAVariance = Math.Min(barData.Lowest.Price, barData.Highest.Price - barTaDelta.BarTrueAuctionValue * 0.559);
          Double barHighestAccountingForVAVariance = Math.Max(barData.Highest.Price, barData.Lowest.Price + barTaDelta.BarTrueAuctionValue * 0.559);
          Double barDistanceFromMid = Math.Max(Math.Abs(barHighestAccountingForVAVariance - this.MidPrice), Math.Abs(this.MidPrice - barLowestAccountingForVAVariance)) + tickSize(barData);

          // The bound |delta| / average is twice the projection the zone was first created with.
          if (barDistanceFromMid >= Math.Abs(this.delta) / barTaDelta.AvgTaDeltaPerPriceRange) {
            isReprojected = false;
            return true;
          }
          else {
            if (barData.Highest.Price > this.HighPrice) {
              if (barData.Highest.Price > this.MidPrice + this.projection * 0.14) {
                isReprojected = false;
                return true;
              }
              else if (this.delta > 0 ? newCandidateCumTaDelta >= this.delta * 1.14 : newCandidateCumTaDelta <= this.delta * 1.14) {
                Double newProjection;
                if (tryProject(newCandidateCumTaDelta, barTaDelta, tickSize(barData), out newProjection)) {
                  this.delta = (Int64)(this.delta * 1.14);
                  this.projection = Math.Min(this.projection * 1.14, newProjection);
                  Double priorHighPrice = this.HighPrice;
                  this.HighPrice = PriceUtil.Round(barData.Bars, this.HighPrice + this.projection);
                  this.LowPrice = this.MidPrice;
                  this.MidPrice = priorHighPrice;
                  isReprojected = true;
                  return true;
                }
              }
              else if (Math.Abs(newCandidateCumTaDelta) < Math.Abs(this.delta) * 0.86) {
                Double newProjection;
                if (tryProject(newCandidateCumTaDelta, barTaDelta, tickSize(barData), out newProjection)) {
                  this.delta = newCandidateCumTaDelta;
                  this.projection = newProjection;
                  this.MidPrice = this.HighPrice;
                  this.HighPrice = PriceUtil.Round(barData.Bars, this.MidPrice + this.projection);
                  this.LowPrice = PriceUtil.Round(barData.Bars, this.MidPrice - this.projection);
                  isReprojected = true;
                  return true;
                }
              }
            }
            else if (barData.Lowest.Price < this.LowPrice) {
              if (barData.Lowest.Price < this.MidPrice - this.projection * 0.14) {
                isReprojected = false;
                return true;
              }
              else if (this.delta > 0 ? newCandidateCumTaDelta >= this.delta * 1.14 : newCandidateCumTaDelta <= this.delta * 1.14) {
                Double newProjection;
                if (tryProject(newCandidateCumTaDelta, barTaDelta, tickSize(barData), out newProjection)) {
                  this.delta = (Int64)(this.delta * 1.14);
                  this.projection = Math.Min(this.projection * 1.14, newProjection);
                  Double priorLowPrice = this.LowPrice;
                  this.LowPrice = PriceUtil.Round(barData.Bars, this.LowPrice - this.projection);
                  this.HighPrice = this.MidPrice;
                  this.MidPrice = priorLowPrice;
                  isReprojected = true;
                  return true;
                }
              }
              else if (Math.Abs(newCandidateCumTaDelta) < Math.Abs(this.delta) * 0.86) {
                Double newProjection;
                if (tryProject(newCandidateCumTaDelta, barTaDelta, tickSize(barData), out newProjection)) {
                  this.delta = newCandidateCumTaDelta;
                  this.projection = newProjection;
                  this.MidPrice = this.LowPrice;
                  this.HighPrice = PriceUtil.Round(barData.Bars, this.MidPrice + this.projection);
                  this.LowPrice = PriceUtil.Round(barData.Bars, this.MidPrice - this.projection);
                  isReprojected = true;
                  return true;
                }
              }
            }
            // Reached when the bar breaks neither edge or no reprojection applied, including when
            // tryProject rejects the new size.
            isReprojected = false;
            return false;
          }
        }
        else {
          isReprojected = false;
          return false;
        }
      }

      internal Boolean CanReproject(BarData barData, ITrueAuctionDelta barTaDelta)
      {
        return true;
      }

      public Int32 StartBarId { get; private set; }
      public Double HighPrice { get; private set; }
      public Double MidPrice { get; private set; }
      public Double LowPrice { get; private set; }

      public NewZonePredicate NewZonePredicate { get; private set; }
    }

    internal interface ITransitionZone
    {
      // 0-based
      Int32 StartBarId { get; }
      Double HighPrice { get; }
      Double MidPrice { get; }
      Double LowPrice { get; }

      NewZonePredicate NewZonePredicate { get; }
    }

    internal IEnumerator<ITransitionZone> GetTransitionZones(SessionData session)
    {
      SortedList<Int32, TransitionZone> zones = session.Tag(TransitionZonesKey) as SortedList<Int32, TransitionZone>;
      // Enumerates in the list's descending order of start bar id, so the newest zone comes first.
      return zones == null ? new EmptyEnumerator<ITransitionZone>() : new CovariantEnumerator<ITransitionZone, TransitionZone>(zones.Values.GetEnumerator());
    }

    internal ITransitionZone GetCurrenTransitionZone(SessionData session)
    {
      SortedList<Int32, TransitionZone> zones = session.Tag(TransitionZonesKey) as SortedList<Int32, TransitionZone>;
      // Index 0 of the descending list is the zone with the highest start bar id.
      return zones == null ? null : zones.Values[0];
    }

    /// <summary>
    /// Builds a candidate zone from the last bar's cumulative delta without storing it;
    /// TryAddNewTransitionZone stores it.
    /// </summary>
    internal ITransitionZone ProjectNewCandidateTransitionZone()
    {
      lock (this.MarketDataTreeLock) {
        if (this.SessionData.LastBarOfSession == null) {
          return null;
        }
        ITrueAuctionDelta cumTaDeltaForBar = this.SessionData.LastBarOfSession.Tag(BarTaDeltaKey) as ITrueAuctionDelta;
        if (cumTaDeltaForBar == null) {
          return null;
        }
        if (cumTaDeltaForBar is BarTaDelta) {
          ((BarTaDelta)cumTaDeltaForBar).UpdateAll(this, this.SessionData.LastBarOfSession);
        }
        TransitionZone tz;
        if (TransitionZone.TryCreateTransitionZone(this.SessionData.LastBarOfSession, cumTaDeltaForBar, cumTaDeltaForBar.CumTaDelta, NewZonePredicate.UserAddedZone, out tz)) {
          return tz;
        }
        else {
          return null;
        }
      }
    }

    internal Boolean TryAddNewTransitionZone(ITransitionZone transitionZone)
    {
      TransitionZone upcast;
      // Only TransitionZone instances are stored. The method returns false when the start bar id
      // cannot be found.
      if ((upcast = transitionZone as TransitionZone) != null) {
        BarData startBarOfNewTransitionZone;
        lock (this.MarketDataTreeLock) {
          if (this.SessionData.TryGetBar(upcast.StartBarId, out startBarOfNewTransitionZone)) {
            SortedList<Int32, TransitionZone> transitionZones = startBarOfNewTransitionZone.Parent.Tag(TransitionZonesKey) as SortedList<Int32, TransitionZone>;
            if (transitionZones == null) {
              // The descending comparer keeps the newest start bar at index 0, which
              // GetCurrenTransitionZone relies on.
              transitionZones = new SortedList<Int32, TransitionZone>(DescendingComparer.Get<Int32>());
              startBarOfNewTransitionZone.Parent.Tag(TransitionZonesKey, transitionZones);
            }
            // Keyed by start bar id, so a second zone starting on the same bar replaces the first.
            transitionZones[upcast.StartBarId] = upcast; // replace existing
            return true;
          }
        }
      }
      return false;
    }

    #endregion Transition Zone Projection
  }
}
