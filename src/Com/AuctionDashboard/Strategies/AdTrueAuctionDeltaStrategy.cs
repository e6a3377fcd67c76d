/*
 * Tracks a per-bar true auction delta for the dashboard's bars and the transition zones derived
 * from it. Each new bar gets a mutable BarTaDelta tagged onto its BarData. The live bar is
 * refreshed from market-data Last events at most once per throttle window. When the next bar or
 * session begins, the prior bar is finalised, folded into its session's SessionAverages and frozen
 * as an immutable snapshot that the new bar keeps as its predecessor. SessionAverages holds the
 * running mean of absolute delta per price range, the cumulative delta carried from the last
 * closed bar, and the zones; composite bars get a read-only aggregate built from a span of bars.
 * OnInitialize creates the averages and the throttle timer before subscribing the handlers, and
 * OnDispose unsubscribes before clearing the tags on the current and prior sessions and their
 * bars.
 */
#region Using declarations
using System;
using System.Collections.Generic;

using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.Gui.Chart;

using Com.CalriNo.TickUpDownVolume;
using MarketData = Com.CalriNo.MarketData;
using SU = Com.CalriNo.Util;
using TSD = Com.CalriNo.Util.TypedStateTimers;
#endregion
namespace Com.AuctionDashboard.Strategies
    {
    /// <summary>
    /// Holds the settings read from AdProps.Deltas and the current session's SessionAverages;
    /// handleLast, handleUpdateTimer and handleDeltasEvent change state only while holding
    /// Ad.AdMarketData.MarketDataTreeLock.
    /// </summary>
    internal class AdTrueAuctionDeltaStrategy : AbstractAdComponent
        {
        /// <summary>
        /// Read-only view shared by the live BarTaDelta, its frozen snapshots and composite
        /// aggregates, so callers handle all three the same way.
        /// </summary>
        internal interface ITrueAuctionDelta
            {
            long TaDelta { get; }
            double TaDeltaPerPriceRange { get; }
            double PriceRange { get; }
            double BarTrueAuctionValue { get; }
            double AvgTaDeltaPerPriceRange { get; }
            double CumTaDelta { get; }
            /// <summary>
            /// Price at which the cumulative delta changed sign during the bar, or -1 when it has
            /// not; composites average the distinct crossing prices of their bars.
            /// </summary>
            double CumTaDeltaHasTouchedZero { get; }
            /// <summary>
            /// Unscaled running sum of TaDelta over the session's bars up to and including this
            /// one; it restarts at a session's first bar because no predecessor is passed there.
            /// </summary>
            long RawCumTaDelta { get; }
            /// <summary>
            /// Frozen snapshot of the previous bar, or null for a session's first bar; each
            /// snapshot keeps its own predecessor, forming a chain back through the session.
            /// </summary>
            ITrueAuctionDelta PriorBarTaDelta { get; }
            }

        /// <summary>
        /// Live values for one bar, recomputed by UpdateAll on every refresh and frozen with Clone
        /// when the bar closes.
        /// </summary>
        private class BarTaDelta : ITrueAuctionDelta
            {
            /// <summary>
            /// Immutable values: either a snapshot of one bar (copy constructor) or an aggregate
            /// over a span of bars (composite constructor).
            /// </summary>
            private class ImmutableTrueAuctionDelta : ITrueAuctionDelta
                {
                /// <summary>
                /// Copies the values as they are at the call; PriorBarTaDelta is copied as a
                /// reference, so the snapshot still points at the previous snapshot.
                /// </summary>
                internal ImmutableTrueAuctionDelta(ITrueAuctionDelta clone)
                    {
                    TaDelta = clone.TaDelta;
                    TaDeltaPerPriceRange = clone.TaDeltaPerPriceRange;
                    PriceRange = clone.PriceRange;
                    BarTrueAuctionValue = clone.BarTrueAuctionValue;
                    AvgTaDeltaPerPriceRange = clone.AvgTaDeltaPerPriceRange;
                    CumTaDelta = clone.CumTaDelta;
                    CumTaDeltaHasTouchedZero = clone.CumTaDeltaHasTouchedZero;
                    RawCumTaDelta = clone.RawCumTaDelta;
                    PriorBarTaDelta = clone.PriorBarTaDelta;
                    }

                /// <summary>
                /// Aggregates consecutive bars for a composite bar. TaDelta is summed; the first
                /// item supplies the predecessor and the baseline cumulative values, the last item
                /// the end values, so CumTaDelta and RawCumTaDelta are last minus first. The
                /// average per price range is the merged session average times the item count, e.g.
                /// 3 bars at a session average of 50 give 150, so the true auction value is
                /// measured against the whole span.
                /// </summary>
                internal ImmutableTrueAuctionDelta(double tickSize, IEnumerable<ITrueAuctionDelta> composites, SessionAverages sessionAverages, double highestPrice, double lowestPrice)
                    {
                    int compositesCount = 0;
                    long firstRawCumTaDelta = 0;
                    long rawCumTaDelta = 0;
                    bool firstTaDelta = true;
                    double priorBarCumTaDelta = 0;
                    double cumTaDelta = 0;
                    List<double> zeroCrosses = new List<double>();
                    foreach(ITrueAuctionDelta d in composites)
                        {
                        ++compositesCount;
                        if(firstTaDelta)
                            {
                            PriorBarTaDelta = d.PriorBarTaDelta;
                            priorBarCumTaDelta = d.CumTaDelta;
                            firstRawCumTaDelta = d.RawCumTaDelta;
                            firstTaDelta = false;
                            }
                        cumTaDelta = d.CumTaDelta;
                        // Only positive prices count, since -1 marks no crossing; a price already
                        // seen is not added again, so it is weighted once.
                        if(d.CumTaDeltaHasTouchedZero > 0 && !zeroCrosses.Contains(d.CumTaDeltaHasTouchedZero))
                            zeroCrosses.Add(d.CumTaDeltaHasTouchedZero);

                        rawCumTaDelta = d.RawCumTaDelta;

                        TaDelta += d.TaDelta;
                        }

                        // A non-positive high or low gives a zero range; otherwise the range
                        // includes one tick, e.g. high 101, low 100, tick 0.25 gives 1.25.
                        PriceRange = highestPrice <= 0 || lowestPrice <= 0 ? 0 : highestPrice - lowestPrice + tickSize;

                        TaDeltaPerPriceRange = PriceRange == 0 ? 0 : TaDelta / PriceRange;
                        // Max(1, ...) keeps the span average at one bar's worth when no items were
                        // enumerated.
                        AvgTaDeltaPerPriceRange = Math.Max(1, (double)compositesCount) * sessionAverages.AvgTaDeltaPerPriceRange;
                        CumTaDelta = cumTaDelta - priorBarCumTaDelta;
                        // Mean of the distinct crossing prices, e.g. crossings at 100 and 102 give
                        // 101; -1 when there were none.
                        if(zeroCrosses.Count > 0)
                            {
                            foreach(double c in zeroCrosses)
                                {
                                CumTaDeltaHasTouchedZero += c;
                                }
                            CumTaDeltaHasTouchedZero /= zeroCrosses.Count;
                            }
                        else
                            CumTaDeltaHasTouchedZero = -1d;
                        RawCumTaDelta = rawCumTaDelta - firstRawCumTaDelta;
                        // Same rule as BarTaDelta.BarTrueAuctionValue, using the span average and
                        // the given tick size: |TaDelta| over the average, capped at the larger of
                        // four ticks and 1.5 times the range.
                        BarTrueAuctionValue = AvgTaDeltaPerPriceRange == 0 ? 0 : Math.Min(Math.Abs(TaDelta) / AvgTaDeltaPerPriceRange, Math.Max(tickSize * 4, PriceRange * 1.5));
                    }

                public long TaDelta { get; private set; }
                public double TaDeltaPerPriceRange { get; private set; }
                public double PriceRange { get; private set; }
                public double BarTrueAuctionValue { get; private set; }
                public double AvgTaDeltaPerPriceRange { get; private set; }
                public double CumTaDelta { get; private set; }
                public double CumTaDeltaHasTouchedZero { get; private set; }
                public long RawCumTaDelta { get; private set; }
                public ITrueAuctionDelta PriorBarTaDelta { get; private set; }
                }

            /// <summary>
            /// Supplies VolumePolicy and the cumulative-delta rules used by UpdateAll.
            /// </summary>
            private AdTrueAuctionDeltaStrategy strategy;
            /// <summary>
            /// The session averages current when the bar was created; when null, UpdateAll
            /// refreshes only the range values.
            /// </summary>
            private SessionAverages sessionAverages;
            private BarData barData;

            /// <summary>
            /// Lets the outer class build composite values without access to the private immutable
            /// type.
            /// </summary>
            internal static ITrueAuctionDelta CreateCompositeInstance(double tickSize, IEnumerable<ITrueAuctionDelta> composites, SessionAverages sessionAverages, double highestPrice, double lowestPrice)
                {
                return new ImmutableTrueAuctionDelta(tickSize, composites, sessionAverages, highestPrice, lowestPrice);
                }

            private List<double> zeros = new List<double>(2);

            /// <summary>
            /// Starts the raw sum at the predecessor's value so SetCoreBarProperties only has to
            /// add this bar's delta; -1 means no zero crossing recorded yet.
            /// </summary>
            internal BarTaDelta(AdTrueAuctionDeltaStrategy adTrueAuctionDeltaStrategy, SessionAverages sessionAverages, BarData barData, ITrueAuctionDelta priorBarTaDelta)
                {
                this.strategy = adTrueAuctionDeltaStrategy;
                this.sessionAverages = sessionAverages;
                this.barData = barData;
                CumTaDeltaHasTouchedZero = -1;
                PriorBarTaDelta = priorBarTaDelta;
                RawCumTaDelta = priorBarTaDelta == null ? 0 : priorBarTaDelta.RawCumTaDelta;
                }

            /// <summary>
            /// Recomputes the range values, then the cumulative delta from the session's carried
            /// value plus this bar. It can run many times on a live bar without drift, because each
            /// call starts from SessionAverages.CumTaDelta, which only moves when a bar is
            /// accumulated at close.
            /// </summary>
            internal void UpdateAll()
                {
                SetCoreBarProperties();
                if(sessionAverages != null)
                    {
                    bool touchedZero;
                    CumTaDelta = strategy.getCurrentCumTaDelta(barData, this, sessionAverages, out touchedZero);
                    if(touchedZero && barData.ClosePrice != null)
                        {
                        // The crossing is recorded at the close price as of this refresh, which
                        // for a live bar is its latest price.
                        CumTaDeltaHasTouchedZero = barData.ClosePrice.Price;
                        if(zeros.Count > 0)
                            {
                            foreach(double z in zeros)
                                {
                                CumTaDeltaHasTouchedZero += z;
                                }
                            CumTaDeltaHasTouchedZero /= zeros.Count + 1;
                            }
                        }
                    }
                }

            private void SetCoreBarProperties()
                {
                // Takes out the delta added by the previous refresh before adding the new one, so
                // repeated refreshes do not double count; e.g. raw 500, old delta 40, new delta 60
                // gives 500 - 40 + 60 = 520.
                RawCumTaDelta -= TaDelta;
                TaDelta = barData.GetOfDelta(strategy.VolumePolicy);
                RawCumTaDelta += TaDelta;
                // Range includes one tick; zero for an empty bar.
                PriceRange = barData.Count == 0 ? 0 : barData.Highest.Price - barData.Lowest.Price + barData.Bars.Instrument.MasterInstrument.TickSize;
                TaDeltaPerPriceRange = PriceRange == 0 ? 0 : TaDelta / PriceRange;
                }

            #region ITrueAuctionDelta Members

            public long TaDelta { get; private set; }
            public double TaDeltaPerPriceRange { get; private set; }
            public double PriceRange { get; private set; }
            /// <summary>
            /// |TaDelta| divided by the session average delta per price range, giving a price
            /// distance, capped at the larger of four ticks and 1.5 times the bar range. Example:
            /// TaDelta 600, average 50 gives 12; tick 0.25 and range 2 make the cap max(1, 3) = 3,
            /// so the value is 3. Zero while the session has no average.
            /// </summary>
            public double BarTrueAuctionValue
                {
                get
                    {
                    if(sessionAverages.AvgTaDeltaPerPriceRange != 0)
                        return Math.Min(Math.Abs(TaDelta) / sessionAverages.AvgTaDeltaPerPriceRange, Math.Max(barData.Bars.Instrument.MasterInstrument.TickSize * 4, barData.Count == 0 ? 0 : PriceRange * 1.5));
                    else
                        return 0;
                    }
                }
            /// <summary>
            /// Reads the session live, so it moves with the average; snapshots freeze it.
            /// </summary>
            public double AvgTaDeltaPerPriceRange { get { return sessionAverages.AvgTaDeltaPerPriceRange; } }
            public double CumTaDelta { get; private set; }
            public double CumTaDeltaHasTouchedZero { get; private set; }
            public long RawCumTaDelta { get; private set; }
            public ITrueAuctionDelta PriorBarTaDelta { get; private set; }

            #endregion

            /// <summary>
            /// Freezes the current values at bar close so later changes to this object do not alter
            /// what the next bar holds as its predecessor.
            /// </summary>
            internal ITrueAuctionDelta Clone()
                {
                return new ImmutableTrueAuctionDelta(this);
                }
            }

        /// <summary>
        /// Why a zone was opened: first zone of the session, a projected zone added through
        /// TryAddNewTransitionZone, a sign change of the cumulative delta, or a bar covering the
        /// current zone.
        /// </summary>
        internal enum NewZonePredicate { NoPriorZone, UserAddedZone, CumDeltaZeroCross, PriorZoneCovered }

        /// <summary>
        /// Price band around a bar's close price, with its width derived from the delta at creation
        /// and the session average.
        /// </summary>
        internal interface ITransitionZone
            {
            int StartBarId { get; }
            double HighPrice { get; }
            double MidPrice { get; }
            double LowPrice { get; }
            double Delta { get; }
            NewZonePredicate NewZonePredicate { get; }
            }

        /// <summary>
        /// Per-session state: the running mean of |TaDeltaPerPriceRange|, the cumulative delta
        /// carried from the last closed bar, and the transition zones. One instance is current;
        /// prior sessions keep theirs as a tag under SessionAveragesKey.
        /// </summary>
        private class SessionAverages
            {
            /// <summary>
            /// Null on composite instances, so zones added to them raise no TransitionZoneAdded.
            /// </summary>
            private AdTrueAuctionDeltaStrategy parent;

            #region null object constructor

            /// <summary>
            /// Merges several sessions: CumTaDelta is last minus first (0 on empty input, since
            /// both stay at MinValue), and the average is the plain mean of the positive averages,
            /// e.g. 40 and 60 give 50 whatever their bar counts. The result has no parent and no
            /// zones.
            /// </summary>
            internal static SessionAverages CreateCompositeInstance(IEnumerable<SessionAverages> composites)
                {
                SessionAverages newSA = new SessionAverages();
                double firstCumTaDelta = double.MinValue;
                double finalCumTaDelta = double.MinValue;
                foreach(SessionAverages sa in composites)
                    {
                    if(firstCumTaDelta == double.MinValue)
                        firstCumTaDelta = sa.CumTaDelta;
                    finalCumTaDelta = sa.CumTaDelta;
                    if(sa.AvgTaDeltaPerPriceRange > 0)
                        {
                        newSA.AvgTaDeltaPerPriceRange += sa.AvgTaDeltaPerPriceRange;
                        newSA.AvgTaDeltaPerPriceRangeCount += 1;
                        }
                    }
                newSA.CumTaDelta = finalCumTaDelta - firstCumTaDelta;
                if(newSA.AvgTaDeltaPerPriceRangeCount > 0)
                    newSA.AvgTaDeltaPerPriceRange /= newSA.AvgTaDeltaPerPriceRangeCount;
                return newSA;
                }

            /// <summary>
            /// Zones keyed by start bar id, so a second zone for the same bar replaces the first;
            /// ordered by SU.DescendingComparer, and CurrentTransitionZone reads the first entry in
            /// that order.
            /// </summary>
            SortedList<int, TransitionZone> transitionZones =
                new SortedList<int, TransitionZone>(new SU.DescendingComparer<int>());

            private SessionAverages()
                {
                }

            #endregion

            internal SessionAverages(AdTrueAuctionDeltaStrategy parent)
                {
                this.parent = parent;
                }

            /// <summary>
            /// Running mean of |TaDeltaPerPriceRange| over closed bars with a non-zero value; zero
            /// until the first such bar, and several calculations return early on zero.
            /// </summary>
            internal double AvgTaDeltaPerPriceRange;
            /// <summary>
            /// Number of bars in the mean, used to rebuild the sum before adding a bar.
            /// </summary>
            internal double AvgTaDeltaPerPriceRangeCount;
            /// <summary>
            /// Cumulative delta of the last closed bar; the live bar's cumulative delta is computed
            /// from it.
            /// </summary>
            internal double CumTaDelta;

            /// <summary>
            /// Clears values and zones; the instance stays attached to its parent.
            /// </summary>
            internal void Reset()
                {
                AvgTaDeltaPerPriceRange = 0;
                AvgTaDeltaPerPriceRangeCount = 0;
                CumTaDelta = 0;
                transitionZones.Clear();
                }

            /// <summary>
            /// Incremental mean: 40 over 3 bars plus a bar at -80 gives (40 * 3 + 80) / 4 = 50. A
            /// bar with zero per-range delta leaves the mean alone but still sets the carried
            /// cumulative delta.
            /// </summary>
            internal void Accumulate(ITrueAuctionDelta taDelta)
                {
                if(taDelta.TaDeltaPerPriceRange != 0)
                    {
                    AvgTaDeltaPerPriceRange *= AvgTaDeltaPerPriceRangeCount;
                    AvgTaDeltaPerPriceRange += Math.Abs(taDelta.TaDeltaPerPriceRange);
                    AvgTaDeltaPerPriceRange /= ++AvgTaDeltaPerPriceRangeCount;
                    }
                CumTaDelta = taDelta.CumTaDelta;
                }

            /// <summary>
            /// Creates without storing; the mid price is the bar's close, so the bar must have a
            /// ClosePrice.
            /// </summary>
            internal TransitionZone CreateTransitionZone(BarData bar, double delta, NewZonePredicate newZonePredicate)
                {
                return new TransitionZone(bar.BarId, bar.ClosePrice.Price, delta, newZonePredicate, this);
                }

            internal void AddTransitionZone(BarData bar, double delta, NewZonePredicate newZonePredicate)
                {
                AddTransitionZone(CreateTransitionZone(bar, delta, newZonePredicate));
                }

            /// <summary>
            /// Raises TransitionZoneAdded only when this is the parent's current instance.
            /// </summary>
            internal void AddTransitionZone(TransitionZone newZone)
                {
                transitionZones[newZone.StartBarId] = newZone;
                if(parent != null && this == parent.currentSessionAverages)
                    parent.OnTransitionZoneAdded();
                }

            /// <summary>
            /// Band centred on the start bar's close; both its width and the covering test divide
            /// |Delta| by the session average.
            /// </summary>
            internal class TransitionZone : ITransitionZone
                {
                /// <summary>
                /// High and LowPrice are computed once, here; the session average must be non-zero,
                /// which each caller of CreateTransitionZone in this class checks first.
                /// </summary>
                internal TransitionZone(int startBarId, double midPrice, double delta, NewZonePredicate newZonePredicate, SessionAverages sessionAverages)
                    {
                    StartBarId = startBarId;
                    MidPrice = midPrice;
                    Delta = delta;
                    this.NewZonePredicate = newZonePredicate;
                    updateProjection(sessionAverages);
                    }

                #region Clone ctor

                /// <summary>
                /// Copies the computed prices instead of recomputing them, so a clone does not
                /// depend on the session's later average.
                /// </summary>
                private TransitionZone(TransitionZone clone)
                    {
                    StartBarId = clone.StartBarId;
                    HighPrice = clone.HighPrice;
                    MidPrice = clone.MidPrice;
                    LowPrice = clone.LowPrice;
                    Delta = clone.Delta;
                    this.NewZonePredicate = clone.NewZonePredicate;
                    }

                #endregion

                /// <summary>
                /// Half-width is |Delta| / average * 0.5, e.g. delta 600, average 50 gives 6: mid
                /// 100 gives 106 and 94, each then rounded with PriceUtil.Round against the
                /// parent's AdBars.
                /// </summary>
                private void updateProjection(SessionAverages sessionAverages)
                    {
                    double projectedDelta = Math.Abs(Delta) / sessionAverages.AvgTaDeltaPerPriceRange * 0.5;
                    HighPrice = Com.CalriNo.MarketData.PriceUtil.Round(sessionAverages.parent.AdBars, MidPrice + projectedDelta);
                    LowPrice = Com.CalriNo.MarketData.PriceUtil.Round(sessionAverages.parent.AdBars, MidPrice - projectedDelta);
                    }

                /// <summary>
                /// Covered when the bar's furthest excursion from the mid, plus one tick, reaches
                /// the full |Delta| / average width (twice the half-width); e.g. width 12, mid 100,
                /// bar 95 to 111.75, tick 0.25: max(11.75, 5) + 0.25 = 12, covered. Otherwise, with
                /// TranzitionZonesBreakWhenCrossed, trading beyond High or LowPrice also counts.
                /// </summary>
                internal bool IsCoveredBy(BarData bar, SessionAverages sessionAverages)
                    {
                    if(Math.Max(bar.Highest.Price - MidPrice, MidPrice - bar.Lowest.Price) + bar.Bars.Instrument.MasterInstrument.TickSize >= Math.Abs(Delta) / sessionAverages.AvgTaDeltaPerPriceRange)
                        return true;
                    else return sessionAverages.parent.TranzitionZonesBreakWhenCrossed && (bar.Highest.Price > this.HighPrice || bar.Lowest.Price < this.LowPrice);
                    }

                /// <summary>
                /// Same test, but the bar is stretched to span at least barTav: its high is taken
                /// as at least low + barTav and its low as at most high - barTav. Example: bar 100
                /// to 101 with barTav 3 is treated as 98 to 103, so a narrow bar with a strong
                /// value can cover the zone.
                /// </summary>
                internal bool IsCoveredBy(BarData bar, SessionAverages sessionAverages, double barTav)
                    {
                    if(Math.Max(Math.Max(bar.Highest.Price, bar.Lowest.Price + barTav) - MidPrice, MidPrice - Math.Min(bar.Lowest.Price, bar.Highest.Price - barTav)) + bar.Bars.Instrument.MasterInstrument.TickSize >= Math.Abs(Delta) / sessionAverages.AvgTaDeltaPerPriceRange)
                        return true;
                    else return sessionAverages.parent.TranzitionZonesBreakWhenCrossed && (bar.Highest.Price > this.HighPrice || bar.Lowest.Price < this.LowPrice);
                    }

                #region ITransitionZone Members

                public int StartBarId { get; private set; }
                public double HighPrice { get; private set; }
                public double MidPrice { get; private set; }
                public double LowPrice { get; private set; }
                public double Delta { get; private set; }
                public NewZonePredicate NewZonePredicate { get; private set; }

                #endregion

                internal TransitionZone Clone()
                    {
                    return new TransitionZone(this);
                    }

                }

            /// <summary>
            /// Null when the session has no zones.
            /// </summary>
            internal TransitionZone CurrentTransitionZone
                {
                get
                    {
                    if(transitionZones.Count == 0)
                        return null;
                    else return transitionZones.Values[0];
                    }
                }

            /// <summary>
            /// Exposes the zones as ITransitionZone. When the first zone starts at the current
            /// session's LastBarIndex, the constructor advances past it, so callers see only zones
            /// from earlier bars; after Reset that zone is no longer skipped.
            /// </summary>
            internal class TransitionZoneToITransitionZoneEnumerator : IEnumerator<ITransitionZone>
                {
                #region IEnumerator<ITransitionZone> Members
                System.Collections.Generic.IEnumerator<TransitionZone> ienum;

                internal TransitionZoneToITransitionZoneEnumerator(SessionAverages sessionAverages)
                    {
                    ienum = sessionAverages.transitionZones.Values.GetEnumerator();
                    if(sessionAverages.CurrentTransitionZone != null && sessionAverages.CurrentTransitionZone.StartBarId == sessionAverages.parent.Ad.AdMarketData.SessionData.LastBarIndex)
                        ienum.MoveNext();                        
                    }

                public ITransitionZone Current
                    {
                    get { return ienum.Current; }
                    }

                #endregion

                #region IDisposable Members

                public void Dispose()
                    {
                    ienum.Dispose();
                    }

                #endregion

                #region IEnumerator Members

                object System.Collections.IEnumerator.Current
                    {
                    get { return ienum.Current; }
                    }

                public bool MoveNext()
                    {
                    return ienum.MoveNext();
                    }

                public void Reset()
                    {
                    ienum.Reset();
                    }

                #endregion
                }

            /// <summary>
            /// Returns a new enumerator on each call.
            /// </summary>
            internal IEnumerator<ITransitionZone> GetTransitionZones()
                {
                return new TransitionZoneToITransitionZoneEnumerator(this);
                }

            /// <summary>
            /// Copies values and clones every zone; the parent is shared, but as the clone is not
            /// the parent's current instance, zones added to it raise no event.
            /// </summary>
            internal SessionAverages Clone()
                {
                SessionAverages clone = new SessionAverages();
                clone.parent = parent;
                clone.AvgTaDeltaPerPriceRange = AvgTaDeltaPerPriceRange;
                clone.AvgTaDeltaPerPriceRangeCount = AvgTaDeltaPerPriceRangeCount;
                clone.CumTaDelta = CumTaDelta;
                foreach(TransitionZone tz in transitionZones.Values)
                    clone.transitionZones.Add(tz.StartBarId, tz.Clone());
                return clone;
                }
            }

        /// <summary>
        /// Tag keys: bars carry their BarTaDelta or composite value, and sessions their
        /// SessionAverages, under these.
        /// </summary>
        private static string BarTaDeltaKey = "AdTrueAuctionDeltaStrategy.BarTaDeltaKey";
        private static string SessionAveragesKey = "AdTrueAuctionDeltaStrategy.SessionAveragesKey";

        /// <summary>
        /// Throttle timer; idle until checkCanUpdate arms it.
        /// </summary>
        private SU.TypedStateTimers.StateRef<object> updateTimer;
        /// <summary>
        /// Window in milliseconds between throttled refreshes of the live bar.
        /// </summary>
        private static readonly int maxUpdateMsecs = 120;
        /// <summary>
        /// Lower clamp for the scaling factor, the reciprocal of the tolerance, e.g. tolerance 2
        /// gives 0.5.
        /// </summary>
        private double powerToleranceMin;

        /// <summary>
        /// Reads the settings once; handleDeltasEvent reloads them when they change.
        /// </summary>
        internal AdTrueAuctionDeltaStrategy(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
            {
            TrueAuctionDeltaPowerTolerance = AdProps.Deltas.TrueAuctionDeltaPowerTolerance;
            VolumePolicy = AdProps.Deltas.TrueAuctionDeltaVolumePolicy;
            TranzitionZonesBreakWhenCrossed = AdProps.Deltas.TranzitionZonesBreakWhenCrossed;
            powerToleranceMin = 1 / TrueAuctionDeltaPowerTolerance;
            }

        /// <summary>
        /// Resolves Ad.AdMarketData.SessionData on each use, so after a session change it names the
        /// new session.
        /// </summary>
        SessionData SessionData { get { return Ad.AdMarketData.SessionData; } }
        SessionAverages currentSessionAverages;
        internal double TrueAuctionDeltaPowerTolerance { get; private set; }
        internal bool TranzitionZonesBreakWhenCrossed { get; private set; }
        internal AbsorbedVolumePolicy VolumePolicy { get; private set; }
        /// <summary>
        /// True when the next throttled refresh may run; cleared by checkCanUpdate and set again by
        /// the timer.
        /// </summary>
        private bool canUpdate = true;
                
        protected override void OnInitialize()
            {
            // The session is tagged with its averages before any bar is processed, so lookups by
            // SessionAveragesKey find the current session as well.
            currentSessionAverages = new SessionAverages(this);
            SessionData.Tag(SessionAveragesKey, currentSessionAverages);

            if(SessionData.LastBarOfSession != null)
                GetTrueAuctionDeltaForBar(SessionData.LastBarOfSession);

            // Created with due time and period both infinite, so it does not fire until
            // checkCanUpdate arms it.
            updateTimer = AdTypedStateTimers.Create<object>(null, handleUpdateTimer);
            updateTimer.Start(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            SessionData.BeforeNewSession += handleBeforeNewSession;
            SessionData.BeforeNewBar += handleBeforeNewBar;
            Ad.AdMarketData.AdMarketDataPump.Last += handleLast;
            AdEvents.DeltasEvent += handleDeltasEvent;
            }

        /// <summary>
        /// Stops the timer and unsubscribes first, then resets and untags the averages of the
        /// current session and of each prior session that has them, and removes the BarTaDelta tag
        /// from all their bars.
        /// </summary>
        protected override void OnDispose()
            {
            updateTimer.Dispose();
            SessionData.BeforeNewSession -= handleBeforeNewSession;
            SessionData.BeforeNewBar -= handleBeforeNewBar;
            Ad.AdMarketData.AdMarketDataPump.Last -= handleLast;
            AdEvents.DeltasEvent -= handleDeltasEvent;

            SessionData.Tag(SessionAveragesKey, null);
            currentSessionAverages.Reset();
            currentSessionAverages = null;
            foreach(BarData bd in SessionData.BarDataByBar.Values)
                bd.Tag(BarTaDeltaKey, null);
            foreach(SessionData sd in SessionData.PriorSessions)
                {
                if(sd.Tag(SessionAveragesKey) != null)
                    {
                    ((SessionAverages)sd.Tag(SessionAveragesKey)).Reset();
                    sd.Tag(SessionAveragesKey, null);
                    }
                foreach(BarData bd in sd.BarDataByBar.Values)
                    bd.Tag(BarTaDeltaKey, null);
                }
            }

        /// <summary>
        /// Reloads the three settings and the derived lower clamp together under the market data
        /// lock, so work done under that lock sees either the old set or the new one.
        /// </summary>
        private void handleDeltasEvent(object sender, AdDeltasEventArgs e)
            {
            if(e.State == AdDeltasEventArgsState.TrueAuctionDeltaSettingsChanged)
                {
                lock(Ad.AdMarketData.MarketDataTreeLock)
                    {
                    TrueAuctionDeltaPowerTolerance = AdProps.Deltas.TrueAuctionDeltaPowerTolerance;
                    VolumePolicy = AdProps.Deltas.TrueAuctionDeltaVolumePolicy;
                    TranzitionZonesBreakWhenCrossed = AdProps.Deltas.TranzitionZonesBreakWhenCrossed;
                    powerToleranceMin = 1 / TrueAuctionDeltaPowerTolerance;
                    }
                }
            }

        /// <summary>
        /// Reopens the throttle and stops the timer, so each armed window allows one more refresh.
        /// </summary>
        private void handleUpdateTimer(object state)
            {
            lock(Ad.AdMarketData.MarketDataTreeLock)
                {
                canUpdate = true;
                updateTimer.Timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                }
            }

        /// <summary>
        /// Refreshes the live bar on trades, subject to the throttle; a bar with no BarTaDelta tag
        /// is left alone.
        /// </summary>
        private void handleLast(object sender, AdMarketDataPump.MarketDataLastEventArgs e)
            {
            lock(Ad.AdMarketData.MarketDataTreeLock)
                {
                if(checkCanUpdate() && SessionData.LastBarOfSession != null)
                    {
                    BarTaDelta barTaDelta = SessionData.LastBarOfSession.Tag(BarTaDeltaKey) as BarTaDelta;
                    if(barTaDelta != null)
                        barTaDelta.UpdateAll();
                    }
                }
            }

        /// <summary>
        /// The first call after the timer fires returns true and arms the timer for maxUpdateMsecs;
        /// calls before it fires return false. A false result only skips a refresh, because the bar
        /// still gets a full refresh when it closes.
        /// </summary>
        private bool checkCanUpdate()
            {
            if(canUpdate)
                {
                updateTimer.Timer.Change(maxUpdateMsecs, maxUpdateMsecs);
                canUpdate = false;
                return true;
                }
            else
                return false;
            }

        /// <summary>
        /// Finalises the last bar into the ending session's averages, leaves those averages tagged
        /// on SessionData as it stands when the event fires, and starts fresh averages for the next
        /// session.
        /// </summary>
        private void handleBeforeNewSession(object sender, SessionData.BeforeNewSessionEventArgs e)
            {
            if(SessionData.LastBarOfSession != null)
                {
                closeBar(SessionData.LastBarOfSession);
                }
            SessionData.Tag(SessionAveragesKey, currentSessionAverages);
            currentSessionAverages = new SessionAverages(this);
            }

        /// <summary>
        /// Skips bars whose DataType is Append or later, the same filter ResetStrategy uses. The
        /// prior bar is finalised before the new bar's object is built, so the new bar gets the
        /// prior bar's frozen values and the averages already include that bar.
        /// </summary>
        private void handleBeforeNewBar(object sender, SessionData.BeforeNewBarEventArgs e)
            {
            if(e.NewBar.DataType >= DataType.Append)
                return;
            BarData priorBar;
            ITrueAuctionDelta priorBarTaDelta;
            if(e.NewBar.Parent.TryGetPriorBar(e.NewBar.BarId, out priorBar))
                    priorBarTaDelta = closeBar(priorBar);
                else
                    priorBarTaDelta = null;
            if(priorBarTaDelta != null && priorBar.Parent != e.NewBar.Parent)
                priorBarTaDelta = null; // the first bar of a session: its raw cum delta starts afresh, as in ResetStrategy

            e.NewBar.Tag(BarTaDeltaKey, new BarTaDelta(this, currentSessionAverages, e.NewBar, priorBarTaDelta));
            }
        
        /// <summary>
        /// Returns the bar's cumulative delta and opens a zone when one is due. With no session
        /// average yet, the raw delta is returned. Otherwise the scaled delta is added to the
        /// carried value, unless that sum changes sign or the bar covers the current zone, in which
        /// case the count restarts at this bar's scaled delta. Math.Sign(0) is 0, so a carried 0
        /// followed by a non-zero delta counts as a crossing.
        /// </summary>
        private double getCurrentCumTaDelta(BarData bar, BarTaDelta barTaDelta, SessionAverages sessionAverages, out bool touchedZero)
            {
            touchedZero = false;

            if(sessionAverages.AvgTaDeltaPerPriceRange == 0)
                return barTaDelta.TaDelta;

            double delta = scaledTaDelta(barTaDelta, sessionAverages);

            if(sessionAverages.CurrentTransitionZone == null)
                {
                double newCumTaDelta = sessionAverages.CumTaDelta + delta;
                // First zone of the session: its Delta is the whole cumulative value, not just
                // this bar's delta.
                sessionAverages.AddTransitionZone(bar, newCumTaDelta, NewZonePredicate.NoPriorZone);
                return newCumTaDelta;
                }
            else if(Math.Sign(sessionAverages.CumTaDelta) != Math.Sign(sessionAverages.CumTaDelta + delta))
                {
                // Example: carried -300 plus scaled delta 500 gives 200, a sign change, so the
                // count restarts at 500 instead of 200.
                touchedZero = true;
                // Keyed by this bar's id, so later refreshes of the same live bar replace this
                // zone instead of adding more.
                sessionAverages.AddTransitionZone(bar, delta, NewZonePredicate.CumDeltaZeroCross);
                return delta;
                }
            else if(sessionAverages.CurrentTransitionZone.IsCoveredBy(bar, sessionAverages, barTaDelta.BarTrueAuctionValue))
                {
                // The bar's BarTrueAuctionValue stretches its reach in the covering test.
                sessionAverages.AddTransitionZone(bar, delta, NewZonePredicate.PriorZoneCovered);
                return delta;
                }
            else
                return sessionAverages.CumTaDelta + delta;
            }

        /// <summary>
        /// Scales TaDelta by the bar's per-range strength relative to the session average, clamped
        /// to [1/tolerance, tolerance]. With tolerance 2 and average 50: TaDelta 300 at 150 per
        /// range gives ratio 3, clamped to 2, so 600; at 10 per range the ratio 0.2 becomes 0.5, so
        /// 150. The average must be non-zero.
        /// </summary>
        private double scaledTaDelta(ITrueAuctionDelta barTaDelta, SessionAverages sessionAverages)
            {
            return barTaDelta.TaDelta * Math.Max(powerToleranceMin, Math.Min(TrueAuctionDeltaPowerTolerance, Math.Abs(barTaDelta.TaDeltaPerPriceRange) / sessionAverages.AvgTaDeltaPerPriceRange));
            }

        /// <summary>
        /// Finalises a bar with a full refresh regardless of the throttle, folds it into the
        /// averages of its own session (current, or a prior session's tagged averages) and returns
        /// a frozen snapshot for the next bar; null for an untagged bar.
        /// </summary>
        private ITrueAuctionDelta closeBar(BarData closedBar)
            {
            BarTaDelta barTaDelta = closedBar.Tag(BarTaDeltaKey) as BarTaDelta;
            if(barTaDelta == null)
                return null;
            barTaDelta.UpdateAll();
            if(closedBar.Parent == SessionData)
                {
                currentSessionAverages.Accumulate(barTaDelta);
                }
            else
                {
                SessionAverages sa = closedBar.Parent.Tag(SessionAveragesKey) as SessionAverages;
                if(sa != null)
                    sa.Accumulate(barTaDelta);
                }
            return barTaDelta.Clone();
            }

        /// <summary>
        /// Rebuilds the current session's bar values from scratch: Reset clears the averages and
        /// zones, each eligible bar gets a new BarTaDelta chained to the previous snapshot, and
        /// every bar except the session's last is closed so the averages advance bar by bar. The
        /// last bar stays live.
        /// </summary>
        internal void ResetStrategy()
            {
            currentSessionAverages.Reset();
            ITrueAuctionDelta priorBarTaDelta = null;
            foreach(BarData bar in SessionData.BarDataByBar.Values)
                {
                if(bar.DataType < DataType.Append)
                    {
                    BarTaDelta taDelta = new BarTaDelta(this, currentSessionAverages, bar, priorBarTaDelta);
                    bar.Tag(BarTaDeltaKey, taDelta);
                    taDelta.UpdateAll();
                    if(bar != SessionData.LastBarOfSession)
                        priorBarTaDelta = closeBar(bar);
                    }
                }
            }

        /// <summary>
        /// Returns whatever is tagged on the bar, a live BarTaDelta or a composite value; only the
        /// current session's live bar is refreshed, and only when the throttle allows.
        /// </summary>
        internal ITrueAuctionDelta GetTrueAuctionDeltaForBar(BarData bar)
            {
            ITrueAuctionDelta taDelta = bar.Tag(BarTaDeltaKey) as ITrueAuctionDelta;
            if(checkCanUpdate() && taDelta != null && bar.Parent == SessionData && bar == SessionData.LastBarOfSession)
                ((BarTaDelta)taDelta).UpdateAll();
            return taDelta;
            }

        internal ITrueAuctionDelta GetTrueAuctionDeltaForBar(int barId)
            {
            BarData bar;
            if(SessionData.TryGetBar(barId, out bar))
                return GetTrueAuctionDeltaForBar(bar);
            else
                return null;
            }

        /// <summary>
        /// Builds the aggregate for a composite bar spanning startBarId to endBarId. endBarId must
        /// be positive, below the last bar's id and above startBarId; startBarId must be
        /// non-negative and below the last bar's id minus one; otherwise
        /// ArgumentOutOfRangeException. Bars not found, without a value, or whose session has no
        /// tagged averages are left out, and each distinct session's averages are merged once. The
        /// range comes from bar's own high and low; returns false when nothing was gathered.
        /// </summary>
        internal bool CreateTrueAuctionDeltaForCompositeBar(BarData bar, int startBarId, int endBarId)
            {
            if(endBarId > 0 && endBarId < SessionData.LastBarOfSession.BarId && endBarId > startBarId)
                {
                if(startBarId >= 0 && startBarId < (SessionData.LastBarOfSession.BarId - 1))
                    {
                    List<ITrueAuctionDelta> composites = new List<ITrueAuctionDelta>(endBarId - startBarId + 1);
                    List<SessionAverages> sessionAverages = new List<SessionAverages>(endBarId - startBarId + 1);
                    for(int id = startBarId; id <= endBarId; ++id)
                        {
                        BarData compBarData;
                        if(SessionData.TryGetBar(id, out compBarData))
                            {
                            ITrueAuctionDelta compositeMe = GetTrueAuctionDeltaForBar(compBarData);
                            if(compositeMe != null)
                                {
                                if(compBarData.Parent != null)
                                    {
                                    SessionAverages sessionAverage = compBarData.Parent.Tag(SessionAveragesKey) as SessionAverages;
                                    if(sessionAverage != null)
                                        {
                                        composites.Add(compositeMe);
                                        if(!sessionAverages.Contains(sessionAverage))
                                            sessionAverages.Add(sessionAverage);
                                        }
                                    }
                                }
                            }
                        }
                    if(composites.Count > 0 && sessionAverages.Count > 0)
                        {
                        SessionAverages composedSessionAverages = SessionAverages.CreateCompositeInstance(sessionAverages);
                        bar.Tag(BarTaDeltaKey, BarTaDelta.CreateCompositeInstance(Ad.TickSize, composites, composedSessionAverages, bar.Highest.Price, bar.Lowest.Price));
                        return true;
                        }
                    }
                else
                    throw new ArgumentOutOfRangeException("startBarId", "AdTrueAuctionDeltaStrategy.CreateTrueAuctionDeltaForCompositeBar: startBarId is invalid.");
                }
            else
                throw new ArgumentOutOfRangeException("endBarId", "AdTrueAuctionDeltaStrategy.CreateTrueAuctionDeltaForCompositeBar: endBarId is invalid.");
            return false;
            }

        /// <summary>
        /// Current session gives the live averages' zones, a prior session its tagged averages'
        /// zones, and an untagged session an empty enumerator.
        /// </summary>
        internal IEnumerator<ITransitionZone> GetTransitionZones(SessionData session)
            {
            if(session == SessionData)
                return currentSessionAverages.GetTransitionZones();
            else
                {
                SessionAverages sa = session.Tag(SessionAveragesKey) as SessionAverages;
                if(sa == null)
                    {
                    return new List<ITransitionZone>(0).GetEnumerator();
                    }
                else
                    return sa.GetTransitionZones();
                }
            }

        /// <summary>
        /// Same lookup as GetTransitionZones, returning the current zone or null.
        /// </summary>
        internal ITransitionZone GetCurrenTransitionZone(SessionData session)
            {
            if(session == SessionData)
                return currentSessionAverages.CurrentTransitionZone;
            else
                {
                SessionAverages sa = session.Tag(SessionAveragesKey) as SessionAverages;
                if(sa == null)
                    return null;
                else
                    return sa.CurrentTransitionZone;
                }
            }

        /// <summary>
        /// Builds, without storing, the zone the live bar would open now: carried cumulative delta
        /// plus the bar's scaled delta, marked UserAddedZone. Null when there is no live bar, no
        /// average yet or no tag; TryAddNewTransitionZone stores it.
        /// </summary>
        internal ITransitionZone ProjectNewCandidateTransitionZone()
            {
            if(SessionData.LastBarOfSession != null && currentSessionAverages.AvgTaDeltaPerPriceRange != 0)
                {
                BarTaDelta barTaDelta = SessionData.LastBarOfSession.Tag(BarTaDeltaKey) as BarTaDelta;
                if(barTaDelta == null)
                    return null;
                if(checkCanUpdate())
                    barTaDelta.UpdateAll();
                return currentSessionAverages.CreateTransitionZone(SessionData.LastBarOfSession, currentSessionAverages.CumTaDelta + scaledTaDelta(barTaDelta, currentSessionAverages), NewZonePredicate.UserAddedZone);
                }
            return null;
            }

        /// <summary>
        /// Accepts only zones created by this class and stores each in the averages of the session
        /// owning its start bar, found through SessionData by id; a zone with an existing start bar
        /// id replaces that zone. Returns false when the bar is not found or its session has no
        /// tagged averages.
        /// </summary>
        internal bool TryAddNewTransitionZone(ITransitionZone transitionZone)
            {
            SessionAverages.TransitionZone tzToAdd = transitionZone as SessionAverages.TransitionZone;
            BarData bar;
            if(tzToAdd != null && SessionData.TryGetBar(tzToAdd.StartBarId, out bar))
                {
                if(bar.Parent == SessionData)
                    {
                    currentSessionAverages.AddTransitionZone(tzToAdd);
                    return true;
                    }
                else if(bar.Parent != null)
                    {
                    SessionAverages tgsa = bar.Parent.Tag(SessionAveragesKey) as SessionAverages;
                    if(tgsa != null)
                        {
                        tgsa.AddTransitionZone(tzToAdd);
                        return true;
                        }
                    }
                }
            return false;
            }

        #region TransitionZoneAdded
        internal event EventHandler<EventArgs> TransitionZoneAdded;
        /// <summary>
        /// Raised from SessionAverages.AddTransitionZone for the current session only; the handler
        /// is copied to a local so an unsubscribe between the null check and the call cannot leave
        /// it null.
        /// </summary>
        private void OnTransitionZoneAdded()
            {
            EventHandler<EventArgs> handler = TransitionZoneAdded;
            if(handler != null)
                handler(this, EventArgs.Empty);
            }
        #endregion

        }
    }
