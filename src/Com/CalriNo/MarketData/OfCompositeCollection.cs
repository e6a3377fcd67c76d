/*
 * Tracks per-price order-flow composite pairs for the current session and freezes a copy of them
 * onto each bar as it closes. Initialize must run first: it builds one shared, price-keyed
 * collection of mutable pairs, wraps it in a live view bounded by the last bar's high/low, and
 * subscribes to SessionData events. When a new last bar or a new session begins, the view's Close
 * copies the in-range pairs into an immutable snapshot and tags it on the old bar and its price
 * rows. The shared pairs are then reset for the next bar. Lookups answer from the live view for
 * the current bar and from those tags for older bars. The composite classes merge several
 * snapshots price by price, and the bar-range factory also sums volume and delta extremes over the
 * bars.
 */
using System;
using System.Collections.Generic;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Data;

namespace Com.CalriNo.MarketData
{
    /// <summary>
    /// The constructor does nothing, so Initialize must be called before any other member, and
    /// Dispose should be called to detach the SessionData handlers it adds.
    /// </summary>
    internal class OfCompositeCollection : IDisposable, ManagedLogger.Source, IOfCompositePairProvider, IOfCompositeProducer
    {
        /// <summary>
        /// Source of bars and session events; null until Initialize runs.
        /// </summary>
        private SessionData SessionData;
        /// <summary>
        /// One mutable pair per price, shared by every bar of the session; pairs are reset at bar
        /// and session boundaries but never removed, so the collection can hold prices that lie
        /// outside the current bar.
        /// </summary>
        private SortedPrices<OfCompositeCollection.OfCompositePair> composites;
        /// <summary>
        /// The same view instance lives as long as the collection; Close re-points it at the next
        /// bar instead of replacing it, which keeps every pair's parent reference valid.
        /// </summary>
        private OfCompositeCollection.ViewedSortedOfCompositePairs lastBarOfSessionView;

        internal OfCompositeCollection()
        {
        }

        internal void Initialize(SessionData sessionData)
        {
            SessionData = sessionData;
            composites = new SortedPrices<OfCompositeCollection.OfCompositePair>(sessionData.Bars);
            // With a null bar the view's range is empty (low MaxValue, high MinValue), so lookups
            // through it find nothing until a bar is assigned.
            lastBarOfSessionView = new OfCompositeCollection.ViewedSortedOfCompositePairs(null, composites);
            // Each handler is removed in Dispose with a new delegate of the same method and
            // target, which compares equal, so the pairs of lines must stay matched.
            SessionData.BackFilled += new EventHandler<SessionData.BackFilledEventArgs>(this.handleBackFilled);
            SessionData.BeforeNewSession += new EventHandler<SessionData.BeforeNewSessionEventArgs>(this.handleBeforeNewSession);
            SessionData.BeforeNewBar += new EventHandler<SessionData.BeforeNewBarEventArgs>(this.handleBeforeNewBar);
        }

        public void Dispose()
        {
            SessionData.BackFilled -= new EventHandler<SessionData.BackFilledEventArgs>(this.handleBackFilled);
            SessionData.BeforeNewSession -= new EventHandler<SessionData.BeforeNewSessionEventArgs>(this.handleBeforeNewSession);
            SessionData.BeforeNewBar -= new EventHandler<SessionData.BeforeNewBarEventArgs>(this.handleBeforeNewBar);
            // Dispose nulls the view below, so a repeated call skips disposing it.
            if (lastBarOfSessionView != null)
            {
                lastBarOfSessionView.Dispose();
            }
            composites.Clear();
            lastBarOfSessionView = null;
        }

        /// <summary>
        /// Starts as a no-op logger so CreateSortedOfCompositePairsForBars can log even if
        /// ExchangeManagedLogger has never been called.
        /// </summary>
        ManagedLogger Logger = ManagedLogger.NoOpLogger;
        public void ExchangeManagedLogger(ManagedLogger managedLogger)
        {
            Logger = managedLogger;
        }
        
        /// <summary>
        /// Brings the live view's start and end times up to date; does nothing when nothing has
        /// changed since the last refresh.
        /// </summary>
        internal void RefreshCurrentValues()
        {
            lastBarOfSessionView.RefreshValues();
        }

        /// <summary>
        /// Runs when a source bar is merged into a target bar. If the target is the live bar, only
        /// its view is refreshed. Otherwise the target's tag is replaced by a composite of the
        /// source snapshot and, when present, the target's own snapshot. If the source has no
        /// snapshot, nothing changes.
        /// </summary>
        private void handleBackFilled(object sender, SessionData.BackFilledEventArgs e)
        {
            if (e.SourceMergedBar != null
                && e.TargetMergedBar != null)
            {
                // Reference comparison: the live bar's pairs are read straight from the shared
                // collection, so only the view's times need refreshing.
                if (e.TargetMergedBar == lastBarOfSessionView.BarData)
                {
                    lastBarOfSessionView.RefreshValues();
                }
                else
                {
                    ISortedOfCompositePairs sacp1;
                    if (TryGetSortedCompositePairsForBarData(e.SourceMergedBar, out sacp1))
                    {
                        ISortedOfCompositePairs sacp2;
                        if (TryGetSortedCompositePairsForBarData(e.TargetMergedBar, out sacp2))
                        {
                            // Start and end bar ids are both forced to the target's BarId; the
                            // default times are treated as unset, so the merged times come from
                            // the two sources.
                            e.TargetMergedBar.Tag(BarDataSortedOfCompositePairsTag, new OfCompositeCollection.CompositeSortedOfCompositePairs(new ISortedOfCompositePairs[] { sacp1, sacp2 }, SessionData.Bars, e.TargetMergedBar.BarId, e.TargetMergedBar.BarId, default(DateTime), default(DateTime)));
                        }
                        else
                        {
                            // The target had no snapshot of its own, so the composite holds only
                            // the source's pairs but still carries the target's bar id.
                            e.TargetMergedBar.Tag(BarDataSortedOfCompositePairsTag, new OfCompositeCollection.CompositeSortedOfCompositePairs(new ISortedOfCompositePairs[] { sacp1 }, SessionData.Bars, e.TargetMergedBar.BarId, e.TargetMergedBar.BarId, default(DateTime), default(DateTime)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// At a session boundary the last bar is snapshotted and tagged, the view is detached (bar
        /// set to null), and every shared pair is cleared so the new session starts from zero.
        /// </summary>
        private void handleBeforeNewSession(object sender, SessionData.BeforeNewSessionEventArgs e)
        {
            // Close must run before the reset loop: the snapshot copies the pairs' current values,
            // which ResetComposites then clears.
            lastBarOfSessionView.Close(null, true);
            foreach (OfCompositeCollection.OfCompositePair ofcs in composites)
            {
                ofcs.ResetComposites();
            }
        }

        /// <summary>
        /// Only reacts when the new bar becomes the last bar of the session; other new bars leave
        /// the view and pairs alone.
        /// </summary>
        private void handleBeforeNewBar(object sender, SessionData.BeforeNewBarEventArgs e)
        {
            if (e.NewBarIsNewLastBarOfSession)
            {
                // When the view has no bar (right after Initialize or a new session), there is
                // nothing to snapshot and the pairs were already reset, so the reset is skipped.
                bool closeComposites = (lastBarOfSessionView.BarData != null);
                // Snapshots and tags the outgoing bar, then points the view at the new bar; this
                // has to happen before the pairs are reset below.
                lastBarOfSessionView.Close(e.NewBar, false);
                if (closeComposites)
                {
                    foreach (OfCompositeCollection.OfCompositePair ofcs in composites)
                    {
                        ofcs.ResetComposites();
                    }
                }
            }
        }

        /// <summary>
        /// Orders snapshots by StartBarId, forward or reversed. Negative ids are pushed to the end
        /// in forward order and to the front in reverse order, and the comparer never returns 0,
        /// even for equal ids.
        /// </summary>
        internal class SortedOfCompositePairsComparer<T> : IComparer<T>
            where T : ISortedOfCompositePairs
        {
            private bool reverseSort;
            /// <summary>
            /// Forward order: a is checked first, so a negative a always returns 1. Example: ids 3
            /// and 5 give a negative result (3 first); ids -4 and 2 give 1 (-4 last); equal ids
            /// give 1.
            /// </summary>
            internal static int CompareStartBarId<TS>(TS a, TS b)
                where TS : ISortedOfCompositePairs
            {
                if (a.StartBarId < 0)
                {
                    return 1;
                }
                else if (b.StartBarId < 0)
                {
                    return -1;
                }
                else
                {
                    int compareResult = a.StartBarId.CompareTo(b.StartBarId);
                    if (compareResult == 0)
                    {
                        return 1;
                    }
                    else
                    {
                        return compareResult;
                    }
                }
            }
            /// <summary>
            /// Mirror of the forward rule. Example: ids 3 and 5 give a positive result, so 5 comes
            /// first; a negative a returns -1 and goes first; equal ids give -1.
            /// </summary>
            internal static int CompareStartBarIdInReverse<TS>(TS a, TS b)
                where TS : ISortedOfCompositePairs
            {
                if (a.StartBarId < 0)
                {
                    return -1;
                }
                else if (b.StartBarId < 0)
                {
                    return 1;
                }
                else
                {
                    int compareResult = a.StartBarId.CompareTo(b.StartBarId);
                    if (compareResult == 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return -compareResult;
                    }
                }
            }

            internal SortedOfCompositePairsComparer(bool reverseSort)
            {
                this.reverseSort = reverseSort;
            }

            /// <summary>
            /// The direction is fixed when the comparer is constructed.
            /// </summary>
            public int Compare(T a, T b)
            {
                if (!reverseSort)
                {
                    return CompareStartBarId<T>(a, b);
                }
                else
                {
                    return CompareStartBarIdInReverse<T>(a, b);
                }
            }

        }

        /// <summary>
        /// Mutable per-price pair of level 1 and level 2 composites. Pairs created by
        /// GetOfCompositeForLevel1 get the live view as their parent, and both composites are
        /// handed that parent as well.
        /// </summary>
        private class OfCompositePair : IAtPriceObject, IOfCompositePair
        {
            internal Level1OfComposite Level1OfComposite;
            internal Level2OfComposite Level2OfComposite;

            internal OfCompositePair(double price, ISortedOfCompositePairsParent sortedPairsParent)
            {
                this.Parent = sortedPairsParent;
                this.Price = price;
                this.Level1OfComposite = new Level1OfComposite(this, sortedPairsParent);
                this.Level2OfComposite = new Level2OfComposite(this, sortedPairsParent);
            }

            public ISortedOfCompositePairs Parent { get; private set; }
            public double Price { get; private set; }

            public ILevel1OfComposite Level1Composite { get { return Level1OfComposite; } }
            public ILevel2OfComposite Level2Composite { get { return Level2OfComposite; } }

            /// <summary>
            /// Clears both levels in place; the collection calls it on every pair when a bar or
            /// session closes.
            /// </summary>
            internal void ResetComposites()
            {
                Level1OfComposite.Reset();
                Level2OfComposite.Reset();
            }

            /// <summary>
            /// Produces a frozen copy whose parent is the snapshot passed in;
            /// ImmutableSortedOfCompositePairs passes itself.
            /// </summary>
            internal IOfCompositePair Clone(ISortedOfCompositePairs parent)
            {
                return new OfCompositeCollection.OfCompositePair.ImmutableOfCompositePair(this, parent);
            }

            internal class ImmutableOfCompositePair : IAtPriceObject, IOfCompositePair
            {
                /// <summary>
                /// Copy constructor: the level composites are cloned with this immutable pair as
                /// their owner, so the copy does not refer back to the mutable pair.
                /// </summary>
                internal ImmutableOfCompositePair(OfCompositeCollection.OfCompositePair clone, ISortedOfCompositePairs parent)
                {
                    this.Parent = parent;
                    this.Price = clone.Price;
                    this.Level1Composite = clone.Level1OfComposite.Clone(this);
                    this.Level2Composite = clone.Level2OfComposite.Clone(this);
                }

                /// <summary>
                /// Merge constructor: builds both levels from all pairs found at one price across
                /// several snapshots; CompositeSortedOfCompositePairs supplies the grouped list.
                /// </summary>
                internal ImmutableOfCompositePair(IEnumerable<IOfCompositePair> composites, ISortedOfCompositePairs sortedPairsParent, double price)
                {
                    this.Parent = sortedPairsParent;
                    this.Price = price;
                    this.Level1Composite = MarketData.Level1OfComposite.CreateCompositeFrom(this, composites);
                    this.Level2Composite = MarketData.Level2OfComposite.CreateCompositeFrom(this, composites);
                }

                public ISortedOfCompositePairs Parent { get; private set; }

                public double Price { get; private set; }

                public ILevel1OfComposite Level1Composite { get; private set; }
                public ILevel2OfComposite Level2Composite { get; private set; }
            }
        }

        /// <summary>
        /// Gives, per side, the largest level 1 CumInitialAcceptedDepth across a set of pairs; the
        /// mutable form computes it on demand and the immutable form stores it.
        /// </summary>
        private abstract class MaxOfCompositeData
        {
            public abstract double MaxLevel1CumInitialAcceptedDepth(bool ask);

            /// <summary>
            /// Starts from 0, so an empty set yields 0 and the result is never negative. Example:
            /// depths 4, 9 and 2 give 9.
            /// </summary>
            internal static double GetMaxLevel1CumInitialAcceptedDepth(ISortedOfCompositePairs pairs, bool ask)
            {
                double maxAcceptedDepth = 0;
                foreach (IOfCompositePair ofp in pairs)
                {
                    maxAcceptedDepth = Math.Max(maxAcceptedDepth, ofp.Level1Composite.CumInitialAcceptedDepth(ask));
                }
                return maxAcceptedDepth;
            }

            protected MaxOfCompositeData()
            {
            }

            internal class ImmutableMaxOfCompositeData : MaxOfCompositeData
            {
                private double maxLevel1CumInitialAskAcceptedDepth;
                private double maxLevel1CumInitialBidAcceptedDepth;

                /// <summary>
                /// Freezes the current ask and bid maxima of another instance, normally the live
                /// view's mutable one at bar close.
                /// </summary>
                internal ImmutableMaxOfCompositeData(MaxOfCompositeData clone)
                {
                    this.maxLevel1CumInitialAskAcceptedDepth = clone.MaxLevel1CumInitialAcceptedDepth(true);
                    this.maxLevel1CumInitialBidAcceptedDepth = clone.MaxLevel1CumInitialAcceptedDepth(false);
                }

                /// <summary>
                /// Takes the maximum over all sources for each side; the fields start at 0, so no
                /// sources give 0 for both.
                /// </summary>
                internal ImmutableMaxOfCompositeData(IEnumerable<ISortedOfCompositePairs> sourceComposites)
                {
                    foreach (ISortedOfCompositePairs scp in sourceComposites)
                    {
                        this.maxLevel1CumInitialAskAcceptedDepth = Math.Max(this.maxLevel1CumInitialAskAcceptedDepth, scp.MaxLevel1CumInitialAcceptedDepth(true));
                        this.maxLevel1CumInitialBidAcceptedDepth = Math.Max(this.maxLevel1CumInitialBidAcceptedDepth, scp.MaxLevel1CumInitialAcceptedDepth(false));
                    }
                }


                public override double MaxLevel1CumInitialAcceptedDepth(bool ask)
                {
                    if (ask)
                    {
                        return this.maxLevel1CumInitialAskAcceptedDepth;

                    }
                    else
                    {
                        return this.maxLevel1CumInitialBidAcceptedDepth;
                    }
                }
            }

            /// <summary>
            /// Stores nothing: each call rescans the parent view's in-range pairs, so the answer
            /// follows the live data and costs time in proportion to the pairs in range.
            /// </summary>
            internal class MutableMaxOfCompositeData : MaxOfCompositeData
            {
                private ViewedSortedOfCompositePairs Parent;
                internal MutableMaxOfCompositeData(ViewedSortedOfCompositePairs parent)
                {
                    this.Parent = parent;
                }

                /// <summary>
                /// There is no cached state to clear; Dispose and session Close still call it.
                /// </summary>
                internal void ResetAll()
                {
                }

                public override double MaxLevel1CumInitialAcceptedDepth(bool ask)
                {
                    return MaxOfCompositeData.GetMaxLevel1CumInitialAcceptedDepth(this.Parent, ask);
                }

                /// <summary>
                /// Snapshot taken at bar close, so later resets of the shared pairs do not change
                /// it.
                /// </summary>
                internal MaxOfCompositeData Clone()
                {
                    MaxOfCompositeData.ImmutableMaxOfCompositeData clone = new MaxOfCompositeData.ImmutableMaxOfCompositeData(this);
                    return clone;
                }
            }
        }

        /// <summary>
        /// Live window on the shared pairs limited to the current last bar's low to high price
        /// range. It is also the parent given to newly created pairs, and Close turns it into an
        /// immutable per-bar snapshot.
        /// </summary>
        private class ViewedSortedOfCompositePairs : IDisposable, ISortedPrices<IOfCompositePair>, IEnumerable<IOfCompositePair>, System.Collections.IEnumerable, ISortedOfCompositePairs, OfCompositeCollection.ISortedOfCompositePairsParent
        {
            private SortedPrices<OfCompositeCollection.OfCompositePair> prices;
            private MaxOfCompositeData.MutableMaxOfCompositeData maxOfCompositeData;
            private BarData barData;
            /// <summary>
            /// True once StartTime comes from a real tick; a bar assigned before its first tick
            /// gets its start time later in RefreshValues.
            /// </summary>
            private bool isStartTimeSet;
            /// <summary>
            /// Cleared by a bar change, a range change or an in-range NotifyUpdated; set again by
            /// RefreshValues.
            /// </summary>
            private bool isRefreshed;
            /// <summary>
            /// These sentinels make the range empty until updatePriceRange sees the bar's high and
            /// low; every price counts as out of range until then.
            /// </summary>
            private double lowViewPrice = double.MaxValue;
            private double highViewPrice = double.MinValue;

            internal ViewedSortedOfCompositePairs(BarData barData, SortedPrices<OfCompositeCollection.OfCompositePair> composites)
            {
                this.prices = composites;
                maxOfCompositeData = new OfCompositeCollection.MaxOfCompositeData.MutableMaxOfCompositeData(this);
                BarData = barData;
            }

            private void handleBarDataHighLowChanged(object sender, BarData.HighLowChangedEventArgs e)
            {
                updatePriceRange(e.HighChanged, e.LowChanged);
            }

            /// <summary>
            /// Unhooks from the bar and drops the shared collection; after this the members that
            /// read prices must not be used.
            /// </summary>
            public void Dispose()
            {
                if (barData != null)
                {
                    barData.HighLowChanged -= new EventHandler<BarData.HighLowChangedEventArgs>(this.handleBarDataHighLowChanged);
                }
                barData = null;
                prices = null;
                maxOfCompositeData.ResetAll();
                maxOfCompositeData = null;
            }

            /// <summary>
            /// The setter unhooks the old bar, resets the range and the refreshed flag, takes ids
            /// and times from the new bar, hooks its HighLowChanged event, and widens the range to
            /// the bar's current high and low.
            /// </summary>
            internal BarData BarData
            {
                get
                { return barData; }
                set
                {
                    if (this.barData != null)
                    {
                        this.barData.HighLowChanged -= new EventHandler<BarData.HighLowChangedEventArgs>(this.handleBarDataHighLowChanged);
                    }

                    this.barData = value;
                    // The range is reset so that the previous bar's prices do not stay visible
                    // through the new bar's view.
                    this.lowViewPrice = double.MaxValue;
                    this.highViewPrice = double.MinValue;
                    this.isRefreshed = false;

                    if (value == null)
                    {
                        // With no bar, ids become 0 and times default.
                        StartBarId = 0;
                        EndBarId = 0;
                        StartTime = default(DateTime);
                        isStartTimeSet = false;
                        EndTime = default(DateTime);
                    }
                    else
                    {
                        StartBarId = value.BarId;
                        EndBarId = value.BarId;

                        // A bar with no ticks yet gets default times here; RefreshValues fills
                        // them once ticks arrive. When FirstTick is set, LastTick is read as well.
                        if (value.FirstTick != null)
                        {
                            StartTime = value.FirstTick.Time;
                            isStartTimeSet = true;
                            EndTime = value.LastTick.Time;
                        }
                        else
                        {
                            StartTime = default(DateTime);
                            isStartTimeSet = false;
                            EndTime = default(DateTime);
                        }
                        // Keeps the range following the bar as its high or low moves.
                        value.HighLowChanged += new EventHandler<BarData.HighLowChangedEventArgs>(this.handleBarDataHighLowChanged);
                        // The refresh marks the view as refreshed again after the range update
                        // cleared the flag.
                        updatePriceRange(true, true);
                        this.RefreshValues();
                    }
                }
            }

            /// <summary>
            /// If a bar is attached, its range and times are updated first, then an immutable copy
            /// of the in-range pairs is tagged on the bar and on each of its price rows. Then the
            /// view moves to the new bar or to null. The snapshot must come first, because the
            /// BarData setter resets the range and ids.
            /// </summary>
            internal void Close(BarData newLastBarOfSession, bool closeSession)
            {
                if (this.barData != null)
                {
                    updatePriceRange(true, true);
                    this.RefreshValues();
                    // The copy holds only prices inside the current view range, each cloned with
                    // the snapshot as its parent.
                    ISortedOfCompositePairs sacp = new OfCompositeCollection.ViewedSortedOfCompositePairs.ImmutableSortedOfCompositePairs(this);
                    this.barData.Tag(OfCompositeCollection.BarDataSortedOfCompositePairsTag, sacp);
                    IOfCompositePair ofp;
                    // Rows whose price has no pair in the snapshot get no tag, so
                    // TryGetCompositesForPriceData returns false for them later.
                    foreach (PriceData pd in this.barData)
                    {
                        if (sacp.TryGetValue(pd.Price, out ofp))
                        {
                            pd.Tag(OfCompositeCollection.PriceDataOfCompositePairTag, ofp);
                        }
                    }
                }

                this.BarData = newLastBarOfSession;

                if (closeSession)
                {
                    // Only the max data is reset here; the shared pairs are reset by the
                    // collection's event handlers.
                    this.maxOfCompositeData.ResetAll();
                }
            }

            /// <summary>
            /// Can only widen the range, never narrow it. Example: range 100 to 102 and a new bar
            /// high of 103 give 103 to 102 → 100 to 103. Callers only reach it with a bar attached,
            /// since barData is dereferenced.
            /// </summary>
            private void updatePriceRange(bool highChanged, bool lowChanged)
            {
                if (highChanged
                    && barData.Highest != null)
                {
                    this.highViewPrice = Math.Max(this.highViewPrice, barData.Highest.Price);
                }
                if (lowChanged
                    && barData.Lowest != null)
                {
                    this.lowViewPrice = Math.Min(this.lowViewPrice, barData.Lowest.Price);
                }
                // Cleared even when neither bound moved.
                this.isRefreshed = false;
            }

            /// <summary>
            /// Only the view's times change here; pair values are always read live. Once StartTime
            /// is set, just EndTime advances to the last tick. Otherwise StartTime is taken from
            /// FirstTick, which must be present whenever LastTick is.
            /// </summary>
            internal void RefreshValues()
            {
                if (!this.isRefreshed)
                {
                    if (barData != null
                        && barData.LastTick != null)
                    {
                        if (isStartTimeSet)
                        {
                            EndTime = barData.LastTick.Time;
                        }
                        else
                        {
                            StartTime = barData.FirstTick.Time;
                            isStartTimeSet = true;
                            EndTime = barData.LastTick.Time;
                        }
                    }
                    this.isRefreshed = true;
                }
            }

            /// <summary>
            /// Updates at prices outside the view's range leave the refreshed flag unchanged.
            /// </summary>
            public void NotifyUpdated(double price)
            {
                if (!priceIsOutOfRange(price))
                {
                    this.isRefreshed = false;
                }
            }

            public double MaxLevel1CumInitialAcceptedDepth(bool ask)
            {
                return maxOfCompositeData.MaxLevel1CumInitialAcceptedDepth(ask);
            }

            /// <summary>
            /// The bounds are inclusive. Example: with range 100 to 102, 102 is in range and 102.25
            /// is out; with the sentinel range every price is out.
            /// </summary>
            private bool priceIsOutOfRange(double price)
            {
                return (price < lowViewPrice || price > highViewPrice);
            }

            public int StartBarId { get; private set; }

            public int EndBarId { get; private set; }

            public DateTime StartTime { get; private set; }

            public DateTime EndTime { get; private set; }

            /// <summary>
            /// Counts only the pairs inside the range, not the whole shared collection.
            /// </summary>
            public int Count { get { return this.prices.CountInRange(this.lowViewPrice, this.highViewPrice); } }

            /// <summary>
            /// Prices outside the range report false even when the shared collection has a pair for
            /// them.
            /// </summary>
            public bool TryGetValue(double price, out IOfCompositePair value)
            {
                OfCompositePair ofc;
                if (!priceIsOutOfRange(price) && prices.TryGetValue(price, out ofc))
                {
                    value = ofc;
                    return true;
                }
                else
                {
                    value = null;
                    return false;
                }
            }

            /// <summary>
            /// The highest and lowest existing pairs inside the range, which may differ from the
            /// bar's own high and low if no pair exists there.
            /// </summary>
            public IOfCompositePair Highest { get { return prices.HighestInRange(this.lowViewPrice, this.highViewPrice); } }

            public IOfCompositePair Lowest { get { return prices.LowestInRange(this.lowViewPrice, this.highViewPrice); } }

            /// <summary>
            /// The neighbour is looked up in the whole shared collection and returned as null,
            /// rather than skipped, when it lies outside the view's range.
            /// </summary>
            public IOfCompositePair NextTick(double price)
            {
                OfCompositePair ofc = prices.NextTick(price);
                if (ofc != null
                    && !priceIsOutOfRange(ofc.Price))
                {
                    return ofc;
                }
                else
                {
                    return null;
                }
            }

            public IOfCompositePair PriorTick(double price)
            {
                OfCompositePair ofc = prices.PriorTick(price);
                if (ofc != null
                    && !priceIsOutOfRange(ofc.Price))
                {
                    return ofc;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Enumerates only the in-range pairs, in the collection's own order.
            /// </summary>
            public IEnumerator<IOfCompositePair> GetEnumerator()
            {
                return new OfToIofEnumerator(prices.GetRangeEnumerator(lowViewPrice, highViewPrice));
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// The caller's bounds are passed straight through, so this can yield pairs outside the
            /// view's own range.
            /// </summary>
            public IEnumerator<IOfCompositePair> GetRangeEnumerator(double min, double max)
            {
                return new OfToIofEnumerator(prices.GetRangeEnumerator(min, max));
            }

            /// <summary>
            /// Wraps an enumerator of the concrete pair type and forwards every call to it,
            /// exposing the items as IOfCompositePair.
            /// </summary>
            private class OfToIofEnumerator : IDisposable, IEnumerator<IOfCompositePair>, System.Collections.IEnumerator
            {
                private IEnumerator<OfCompositePair> ienum;
                internal OfToIofEnumerator(IEnumerator<OfCompositePair> ienum)
                {
                    this.ienum = ienum;
                }

                public IOfCompositePair Current { get { return ienum.Current; } }

                object System.Collections.IEnumerator.Current { get { return ienum.Current; } }

                public void Dispose()
                {
                    ienum.Dispose();
                }

                public bool MoveNext()
                {
                    return ienum.MoveNext();
                }

                public void Reset()
                {
                    ienum.Reset();
                }
            }

            /// <summary>
            /// Frozen per-bar copy made by Close. It keeps the view's ids and times, its in-range
            /// pairs as immutable clones, and its max data as fixed values.
            /// </summary>
            private class ImmutableSortedOfCompositePairs : ISortedPrices<IOfCompositePair>, IEnumerable<IOfCompositePair>, System.Collections.IEnumerable, ISortedOfCompositePairs
            {
                private SortedPrices<IOfCompositePair> prices;
                private MaxOfCompositeData maxOfCompositeData;

                internal ImmutableSortedOfCompositePairs(ViewedSortedOfCompositePairs clone)
                {
                    this.StartBarId = clone.StartBarId;
                    this.EndBarId = clone.EndBarId;
                    this.StartTime = clone.StartTime;
                    this.EndTime = clone.EndTime;
                    // The lambda captures the snapshot under construction, so every cloned pair
                    // gets it as its parent.
                    prices = clone.prices.MakeCopy(clone.lowViewPrice, clone.highViewPrice, (OfCompositePair p) => { return p.Clone(this); });
                    this.maxOfCompositeData = clone.maxOfCompositeData.Clone();
                }

                public double MaxLevel1CumInitialAcceptedDepth(bool ask)
                {
                    return maxOfCompositeData.MaxLevel1CumInitialAcceptedDepth(ask);
                }

                public int StartBarId { get; private set; }

                public int EndBarId { get; private set; }

                public DateTime StartTime { get; private set; }

                public DateTime EndTime { get; private set; }

                public int Count { get { return this.prices.Count; } }

                public bool TryGetValue(double price, out IOfCompositePair value)
                {
                    return prices.TryGetValue(price, out value);
                }

                public IOfCompositePair Highest { get { return prices.Highest; } }

                public IOfCompositePair Lowest { get { return prices.Lowest; } }

                public IOfCompositePair NextTick(double price)
                {
                    return prices.NextTick(price);
                }

                public IOfCompositePair PriorTick(double price)
                {
                    return prices.PriorTick(price);
                }

                public IEnumerator<IOfCompositePair> GetEnumerator()
                {
                    return prices.GetEnumerator();
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }

                public IEnumerator<IOfCompositePair> GetRangeEnumerator(double min, double max)
                {
                    return prices.GetRangeEnumerator(min, max);
                }
            }
        }

        /// <summary>
        /// Merges several snapshots into one immutable set: pairs at the same price are grouped and
        /// combined, bar ids span the sources unless given explicitly, and times take the earliest
        /// start and latest end.
        /// </summary>
        private class CompositeSortedOfCompositePairs : ISortedPrices<IOfCompositePair>, IEnumerable<IOfCompositePair>, System.Collections.IEnumerable, ISortedOfCompositePairs
        {
            private SortedPrices<IOfCompositePair> prices;
            private MaxOfCompositeData maxOfCompositeData;

            /// <summary>
            /// MaxValue and MinValue act as "not given" markers, so the ids and times are taken
            /// entirely from the sources.
            /// </summary>
            internal CompositeSortedOfCompositePairs(IEnumerable<ISortedOfCompositePairs> composites, Bars bars)
                : this(composites, bars, int.MaxValue, int.MinValue, DateTime.MaxValue, DateTime.MinValue)
            {
            }

            /// <summary>
            /// The composites sequence is enumerated twice, here and by
            /// ImmutableMaxOfCompositeData, so it must yield the same items both times.
            /// </summary>
            internal CompositeSortedOfCompositePairs(IEnumerable<ISortedOfCompositePairs> composites, Bars bars, int startBarId, int endBarId, DateTime includeStartTime, DateTime includeEndTime)
            {
                int compositeCount = 0;
                SortedPrices<List<IOfCompositePair>> mergedComposites = new SortedPrices<List<IOfCompositePair>>(bars);
                List<IOfCompositePair> matchedPairs;

                this.StartBarId = startBarId;
                this.EndBarId = endBarId;
                this.StartTime = includeStartTime;
                this.EndTime = includeEndTime;

                // Example with sentinel ids: sources with bar ids 5..5 and 7..7 give StartBarId
                // min(MaxValue, 5, 7) = 5 and EndBarId max(MinValue, 5, 7) = 7.
                foreach (ISortedOfCompositePairs comp in composites)
                {
                    compositeCount++;
                    this.StartBarId = Math.Min(StartBarId, comp.StartBarId);
                    this.EndBarId = Math.Max(EndBarId, comp.EndBarId);
                    // A default StartTime counts as unset and is replaced by the next source. A
                    // source whose start time is default therefore only sticks when no later
                    // source follows it.
                    if (StartTime == default(DateTime) || comp.StartTime.CompareTo(StartTime) < 0)
                    {
                        StartTime = comp.StartTime;
                    }
                    if (EndTime == default(DateTime) || comp.EndTime.CompareTo(EndTime) > 0)
                    {
                        EndTime = comp.EndTime;
                    }

                    // Groups every pair of every source by price, creating one list per new price.
                    foreach (IOfCompositePair ofcs in comp)
                    {
                        if (!mergedComposites.TryGetValue(ofcs.Price, out matchedPairs))
                        {
                            matchedPairs = new List<IOfCompositePair>();
                            mergedComposites.Add(ofcs.Price, matchedPairs);
                        }
                        matchedPairs.Add(ofcs);
                    }
                }

                // With no sources the MaxValue and MinValue markers would remain, so they become 0
                // unless explicit ids were given.
                if (compositeCount == 0)
                {
                    if (startBarId != int.MaxValue)
                    {
                        this.StartBarId = startBarId;
                    }
                    else
                    {
                        this.StartBarId = 0;
                    }
                    if (endBarId != int.MinValue)
                    {
                        this.EndBarId = endBarId;
                    }
                    else
                    {
                        this.EndBarId = 0;
                    }
                }
                else
                {
                    // Explicit ids win over the ones gathered from the sources; handleBackFilled
                    // uses this to pin both to the target bar.
                    if (startBarId != int.MaxValue)
                    {
                        this.StartBarId = startBarId;
                    }
                    if (endBarId != int.MinValue)
                    {
                        this.EndBarId = endBarId;
                    }
                }
                // A marker time only survives when there were no sources; it is turned back into
                // default.
                if (StartTime == DateTime.MaxValue)
                {
                    StartTime = default(DateTime);
                }
                if (EndTime == DateTime.MinValue)
                {
                    EndTime = default(DateTime);
                }

                // Each price's list becomes one immutable merged pair whose parent is this
                // composite.
                this.prices = mergedComposites.MakeCopy<IOfCompositePair>((double price, List<IOfCompositePair> list) => { return new OfCompositePair.ImmutableOfCompositePair(list, this, price); });
                this.maxOfCompositeData = new MaxOfCompositeData.ImmutableMaxOfCompositeData(composites);
            }

            public double MaxLevel1CumInitialAcceptedDepth(bool ask)
            {
                return maxOfCompositeData.MaxLevel1CumInitialAcceptedDepth(ask);
            }

            public int StartBarId { get; private set; }

            public int EndBarId { get; private set; }

            public DateTime StartTime { get; private set; }

            public DateTime EndTime { get; private set; }

            public int Count { get { return this.prices.Count; } }

            public bool TryGetValue(double price, out IOfCompositePair value)
            {
                return prices.TryGetValue(price, out value);
            }

            public IOfCompositePair Highest { get { return prices.Highest; } }

            public IOfCompositePair Lowest { get { return prices.Lowest; } }

            public IOfCompositePair NextTick(double price)
            {
                return prices.NextTick(price);
            }

            public IOfCompositePair PriorTick(double price)
            {
                return prices.PriorTick(price);
            }

            public IEnumerator<IOfCompositePair> GetEnumerator()
            {
                return prices.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public IEnumerator<IOfCompositePair> GetRangeEnumerator(double min, double max)
            {
                return prices.GetRangeEnumerator(min, max);
            }

        }

        /// <summary>
        /// A merged snapshot over a bar range that also carries a bar built by summing the volume
        /// of those bars, plus the lowest and highest running market and absorption deltas seen
        /// while adding them bar by bar.
        /// </summary>
        private class BarDataCompositeSortedOfCompositePairs : CompositeSortedOfCompositePairs, ISortedPrices<IOfCompositePair>, IEnumerable<IOfCompositePair>, System.Collections.IEnumerable, ISortedOfCompositePairs, ICompositeSortedOfCompositePairs, IBarDataCompositeSortedOfCompositePairs
        {
            /// <summary>
            /// Bars are added in list order and the extremes are taken after each addition. They
            /// start at 0, so 0 is always included. Example: bar deltas +3, -5, +7 give running
            /// values 3, -2, 5, so min -2 and max 5.
            /// </summary>
            internal static BarDataCompositeSortedOfCompositePairs CreateForBars(IEnumerable<ISortedOfCompositePairs> composites, List<BarData> compositeBars, Bars bars, int startBarId, int endBarId, ManagedLogger logger)
            {
                double minMarketDelta = 0;
                double maxMarketDelta = 0;
                double minAbsorptionDelta = 0;
                double maxAbsorptionDelta = 0;

                BarData compositeBarData = null;
                foreach (BarData bd in compositeBars)
                {
                    if (compositeBarData == null)
                    {
                        // The first bar is cloned rather than changed in place; the clone's id is
                        // set to -4 and its absorbed volume policy to None before later bars are
                        // added to it.
                        compositeBarData = bd.Clone(bars, false, false);
                        compositeBarData.SetBarId(-4);
                        compositeBarData.AbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
                    }
                    else
                    {
                        compositeBarData.AddAllVolume(bd);
                    }
                    minMarketDelta = Math.Min(minMarketDelta, compositeBarData.GetOfDelta(AbsorbedVolumePolicy.None));
                    maxMarketDelta = Math.Max(maxMarketDelta, compositeBarData.GetOfDelta(AbsorbedVolumePolicy.None));
                    minAbsorptionDelta = Math.Min(minAbsorptionDelta, compositeBarData.AbsorbedBids - compositeBarData.AbsorbedOffers);
                    maxAbsorptionDelta = Math.Max(maxAbsorptionDelta, compositeBarData.AbsorbedBids - compositeBarData.AbsorbedOffers);
                }

                // compositeBars needs at least one bar here, since compositeBarData is read
                // directly. With no ticks in the merged bar, the times come from the bars series
                // instead.
                if (compositeBarData.FirstTick == null)
                {
                    DateTime StartTime;
                    try
                    {
                        if (startBarId == 0)
                        {
                            StartTime = bars.From;
                        }
                        else
                        {
                            // The window starts one tick (100 ns) after the prior bar's timestamp,
                            // so it begins just after that bar.
                            StartTime = bars.GetTime(startBarId - 1).AddTicks(1);
                        }
                    }
                    catch (Exception e)
                    {
                        // On failure the MaxValue marker is passed on; the base constructor resets
                        // it to default only when there are no sources.
                        StartTime = DateTime.MaxValue;
                        logger.LogAndPrint(ManagedLogger.LogLevel.Warning, e, "OfCompositeCollection.CreateSortedOfCompositePairsForBars: caught exception trying to get StartTime from prior bar: startBarId=", startBarId, ", endBarId=", endBarId);
                    }

                    DateTime EndTime;
                    try
                    {
                        EndTime = bars.GetTime(endBarId);
                    }
                    catch (Exception e)
                    {
                        // The MinValue marker behaves like the start-time marker; it is also equal
                        // to default, so the base constructor treats it as unset.
                        EndTime = DateTime.MinValue;
                        logger.LogAndPrint(ManagedLogger.LogLevel.Warning, e, "OfCompositeCollection.CreateSortedOfCompositePairsForBars: caught exception trying to get EndTime from bars: startBarId=", startBarId, ", endBarId=", endBarId);
                    }

                    return new BarDataCompositeSortedOfCompositePairs(composites, compositeBarData,
                        bars,
                        minMarketDelta,
                        maxMarketDelta,
                        minAbsorptionDelta,
                        maxAbsorptionDelta,
                        startBarId,
                        endBarId,
                        StartTime,
                        EndTime);
                }
                else
                {
                    // With ticks present, the merged bar's first and last tick times set the
                    // window.
                    return new BarDataCompositeSortedOfCompositePairs(composites, compositeBarData,
                        bars,
                        minMarketDelta,
                        maxMarketDelta,
                        minAbsorptionDelta,
                        maxAbsorptionDelta,
                        startBarId,
                        endBarId,
                        compositeBarData.FirstTick.Time,
                        compositeBarData.LastTick.Time);
                }
            }

            /// <summary>
            /// Uses the base constructor's marker overload, so bar ids and times come only from the
            /// sources.
            /// </summary>
            private BarDataCompositeSortedOfCompositePairs(IEnumerable<ISortedOfCompositePairs> composites, BarData compositeBarData, Bars bars,
                double minMarketDelta,
                double maxMarketDelta,
                double minAbsorptionDelta,
                double maxAbsorptionDelta)
                : base(composites, bars)
            {
                this.MinMarketDelta = minMarketDelta;
                this.MaxMarketDelta = maxMarketDelta;
                this.MinAbsorptionDelta = minAbsorptionDelta;
                this.MaxAbsorptionDelta = maxAbsorptionDelta;
                this.CompositeBarData = compositeBarData;
            }

            private BarDataCompositeSortedOfCompositePairs(IEnumerable<ISortedOfCompositePairs> composites, BarData compositeBarData, Bars bars,
                double minMarketDelta,
                double maxMarketDelta,
                double minAbsorptionDelta,
                double maxAbsorptionDelta,
                int startBarId,
                int endBarId,
                DateTime includeStartTime,
                DateTime includeEndTime)
                : base(composites, bars, startBarId, endBarId, includeStartTime, includeEndTime)
            {
                this.MinMarketDelta = minMarketDelta;
                this.MaxMarketDelta = maxMarketDelta;
                this.MinAbsorptionDelta = minAbsorptionDelta;
                this.MaxAbsorptionDelta = maxAbsorptionDelta;
                this.CompositeBarData = compositeBarData;
            }

            /// <summary>
            /// Lowest running market delta across the range, never above 0.
            /// </summary>
            public double MinMarketDelta { get; private set; }

            public double MaxMarketDelta { get; private set; }

            /// <summary>
            /// Absorption delta is AbsorbedBids minus AbsorbedOffers of the running merged bar.
            /// </summary>
            public double MinAbsorptionDelta { get; private set; }

            public double MaxAbsorptionDelta { get; private set; }

            /// <summary>
            /// The summed bar with id -4, separate from any bar in the session.
            /// </summary>
            public BarData CompositeBarData { get; private set; }
        }

        /// <summary>
        /// Adds the NotifyUpdated hook to the sorted-pairs contract; the live view implements it
        /// and is the parent given to new mutable pairs.
        /// </summary>
        internal interface ISortedOfCompositePairsParent : ISortedPrices<IOfCompositePair>, IEnumerable<IOfCompositePair>, System.Collections.IEnumerable, ISortedOfCompositePairs
        {
            void NotifyUpdated(double price);
        }

        /// <summary>
        /// Key under which Close stores each bar's snapshot and under which handleBackFilled
        /// replaces it.
        /// </summary>
        private static readonly string BarDataSortedOfCompositePairsTag = "OfCompositeCollection.BarDataSortedOfCompositePairs";

        /// <summary>
        /// Returns the live view itself, not a copy, so its contents change as the bar and the
        /// shared pairs change.
        /// </summary>
        internal ISortedOfCompositePairs GetSortedCompositePairsForCurrentBar()
        {
            return this.lastBarOfSessionView;
        }

        /// <summary>
        /// Null rows give false. Rows of the live bar are looked up through the view, limited to
        /// its range; older rows use the tag Close set, and untagged rows give false.
        /// </summary>
        public bool TryGetCompositesForPriceData(PriceData priceData, out IOfCompositePair ofCompositePair)
        {
            if (priceData == null)
            {
                ofCompositePair = null;
            }
            else
            {
                if (priceData.Parent == lastBarOfSessionView.BarData)
                {
                    lastBarOfSessionView.TryGetValue(priceData.Price, out ofCompositePair);
                }
                else
                {
                    ofCompositePair = priceData.Tag(PriceDataOfCompositePairTag) as IOfCompositePair;
                }
            }
            return (ofCompositePair != null);
        }

        /// <summary>
        /// Null gives false; the live bar returns the view itself; older bars return their snapshot
        /// tag, or false if they were never closed through the view.
        /// </summary>
        public bool TryGetSortedCompositePairsForBarData(BarData barData, out ISortedOfCompositePairs compositePairs)
        {
            if (barData == null)
            {
                compositePairs = null;
            }
            else
            {
                if (barData == lastBarOfSessionView.BarData)
                {
                    compositePairs = lastBarOfSessionView;
                }
                else
                {
                    compositePairs = barData.Tag(BarDataSortedOfCompositePairsTag) as ISortedOfCompositePairs;
                }
            }
            return (compositePairs != null);
        }

        /// <summary>
        /// Valid ranges need 0 &lt;= start &lt; LastBarIndex - 1 and start &lt; end &lt;
        /// LastBarIndex. Example: with LastBarIndex 10, start can be 0..8 and end start+1..9, so at
        /// least two bars are always covered.
        /// </summary>
        internal IBarDataCompositeSortedOfCompositePairs CreateSortedOfCompositePairsForBars(int startBarId, int endBarId)
        {
            List<ISortedOfCompositePairs> composites;
            List<BarData> compositeBars;
            if (startBarId >= 0
                && startBarId < this.SessionData.LastBarIndex - 1)
            {
                if (endBarId > 0
                    && endBarId < this.SessionData.LastBarIndex
                    && endBarId > startBarId)
                {
                    composites = new List<ISortedOfCompositePairs>(endBarId - startBarId + 1);
                    compositeBars = new List<BarData>(endBarId - startBarId + 1);
                    BarData bd;
                    ISortedOfCompositePairs scp;
                    for (int i = startBarId; i <= endBarId; i++)
                    {
                        // Bars that cannot be fetched are left out of the volume sum, and bars
                        // with no snapshot are left out of the merge.
                        if (this.SessionData.TryGetBar(i, out bd))
                        {
                            compositeBars.Add(bd);
                        }
                        if (this.TryGetSortedCompositePairsForBarData(bd, out scp))
                        {
                            composites.Add(scp);
                        }
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException("endBarId", "OfCompositeCollection.CreateSortedOfCompositePairsForBars: endBarId is invalid.");
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("startBarId", "OfCompositeCollection.CreateSortedOfCompositePairsForBars: startBarId is invalid.");
            }

            // The logger is passed along so failures to read bar times are logged and not thrown.
            var compositeSortedPairs = OfCompositeCollection.BarDataCompositeSortedOfCompositePairs.CreateForBars(composites, compositeBars, this.SessionData.Bars, startBarId, endBarId, Logger);
            return compositeSortedPairs;
        }

        /// <summary>
        /// Merges arbitrary snapshots, with ids and times taken entirely from them.
        /// </summary>
        internal ISortedOfCompositePairs CreateCompositeSortedOfCompositePairs(System.Collections.Generic.IEnumerable<ISortedOfCompositePairs> composites, Bars bars)
        {
            return new OfCompositeCollection.CompositeSortedOfCompositePairs(composites, bars);
        }

        /// <summary>
        /// Get-or-create: a new pair is added for an unseen price, parented to the live view, and
        /// stays in the shared collection for the collection's lifetime, being reset rather than
        /// removed.
        /// </summary>
        public Level1OfComposite GetOfCompositeForLevel1(double price)
        {
            OfCompositeCollection.OfCompositePair operandPair;
            if (!composites.TryGetValue(price, out operandPair))
            {
                operandPair = new OfCompositeCollection.OfCompositePair(price, this.lastBarOfSessionView);
                composites.Add(price, operandPair);
            }
            return operandPair.Level1OfComposite;
        }

        /// <summary>
        /// Key under which Close tags each price row of a closed bar with its pair from the
        /// snapshot.
        /// </summary>
        private static readonly string PriceDataOfCompositePairTag = "OfCompositeCollection.PriceDataOfCompositePair";
    }
}
