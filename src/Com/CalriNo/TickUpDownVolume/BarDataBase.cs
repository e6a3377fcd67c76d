/*
 * Keeps one bar's traded volume broken into per-price levels in a sorted collection, alongside the
 * bar-wide up/down totals held by the base class. From those levels it derives open, close, high
 * and low, the highest-volume level, the value area, VWAP and several delta totals. Ticks enter
 * through AddTick, whole bars are merged or subtracted through AddAllVolume and RemoveAllVolume,
 * and time slices are copied out with GetPricesFrom and GetPricesFromTo. Mutating methods update
 * the levels and max-volume references, mark the derived caches dirty with a -1 marker, and then
 * raise the high/low and max-volume hooks. A small counter defers aggregation-change notifications
 * that arrive in the middle of an update.
 */
namespace Com.CalriNo.TickUpDownVolume {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Com.CalriNo.MarketData;
    using NinjaTrader.Data;

    /// <summary>
    /// TBar is the concrete subclass itself and TPrice is its price-level type. This lets the
    /// factory methods, the clone constructor and the Parent links stay strongly typed, with no
    /// casts in subclasses.
    /// </summary>
    internal abstract class BarDataBase<TBar, TPrice> : OfFilteredUpDownVolume,
            ITickInfoSortedPrices<TPrice>, ISortedOhlcPrices<TPrice>, IAggregatingFilteredDeltaParent<TPrice>
            where TBar : BarDataBase<TBar, TPrice>
            where TPrice : PriceDataChild<TBar, TPrice> {

        /// <summary>
        /// Price levels keyed by price. Index order runs from low to high, which ValueArea relies
        /// on when it steps up or down from the point of control.
        /// </summary>
        protected SortedPrices<TPrice> prices;
        /// <summary>
        /// Level of the most recent tick. It is written directly as the out target of TryGetValue
        /// in AddTick, and it is recomputed by scanning tick times after removals.
        /// </summary>
        private TPrice closePrice;

        private ValueArea valueArea;
        /// <summary>
        /// Is 0 when idle and is set to 1 by the bulk mutators while they run. An
        /// aggregation-change notification that arrives during that window sets it to 2 instead of
        /// being handled. AddTick reads the 2 to force the filtered path, and each mutator resets
        /// it to 0 before raising events.
        /// </summary>
        private byte suppressAggregatingVolumeOuterChanged;

        /// <summary>
        /// Creates an empty bar of the concrete type. GetPricesFrom and GetPricesFromTo fill it
        /// with copied levels.
        /// </summary>
        protected abstract TBar NewBarDataBase();

        /// <summary>
        /// Creates a level owned by this bar. AddTick and AddAllVolume call it when a price has no
        /// level yet.
        /// </summary>
        protected abstract TPrice NewPriceForThisBar(double price);

        /// <summary>
        /// Creates a level whose parent is a different bar, so that slices do not point back at the
        /// source bar.
        /// </summary>
        protected abstract TPrice NewPriceForNewBar(TBar parent, double price);

        internal abstract override UpDownVolume Clone();

        internal abstract TBar Clone(bool copyAllMarkers);

        /// <summary>
        /// Averages computed over one collection. apv is total volume divided by the number of
        /// price levels. aad is the mean size of the counted auction deltas. Both are 0 when the
        /// collection is empty or nothing was counted. Math.Round uses banker's rounding, so 3.5
        /// becomes 4 and 2.5 becomes 2.
        /// </summary>
        internal static void GetPriceVolumeAndAuctionDeltaAverages<T, TP>(T sortedPrices,
                AbsorbedVolumePolicy absorbedVolumePolicy, out long apv, out long aad)
                where T : ISortedPrices<TP>, IOfFilteredDelta where TP : IOfFilteredDelta {
            if (sortedPrices.Count == 0) {
                apv = 0L;
                aad = 0L;
                return;
            }
            int priceCount = 0;
            int adCount = 0;
            double totalPriceVolume = 0.0;
            double totalAdVolume = 0.0;
            // The accumulation is split into its own method with ref totals so that callers can
            // pool several collections before dividing.
            BarDataBase<TBar, TPrice>.AccumulatePriceVolumeAndAuctionDeltaAverages<T, TP>(sortedPrices,
                    absorbedVolumePolicy, ref priceCount, ref totalPriceVolume, ref adCount, ref totalAdVolume);
            apv = priceCount == 0 ? 0L : (long)Math.Round(totalPriceVolume / priceCount);
            aad = adCount == 0 ? 0L : (long)Math.Round(totalAdVolume / adCount);
        }

        /// <summary>
        /// Adds this collection's level count and volume to the running totals. It also counts
        /// auction deltas. The up delta is counted at every level, but at the lowest level only
        /// when it is positive. The highest level also contributes its down delta, but only when
        /// that delta is negative. Example: up deltas L=+5, M=-3, H=+4 and H down=-2 give adCount 4
        /// and a total of 14.
        /// </summary>
        internal static void AccumulatePriceVolumeAndAuctionDeltaAverages<T, TP>(T sortedPrices,
                AbsorbedVolumePolicy absorbedVolumePolicy, ref int priceCount, ref double totalPriceVolume,
                ref int adCount, ref double totalAdVolume)
                where T : ISortedPrices<TP>, IOfFilteredDelta where TP : IOfFilteredDelta {
            if (sortedPrices.Count == 0) {
                return;
            }
            priceCount += sortedPrices.Count;
            totalPriceVolume += sortedPrices.GetOfVolume(TickType.Total, absorbedVolumePolicy);
            long auctionDelta;
            foreach (TP price in sortedPrices) {
                // At the lowest level a non-positive up delta is skipped rather than taken as an
                // absolute value.
                if (EqualityComparer<TP>.Default.Equals(price, sortedPrices.Lowest)) {
                    auctionDelta = price.OfAuctionDelta(TickType.Up, absorbedVolumePolicy);
                    if (auctionDelta > 0L) {
                        ++adCount;
                        totalAdVolume += auctionDelta;
                    }
                }
                else {
                    ++adCount;
                    totalAdVolume += Math.Abs(price.OfAuctionDelta(TickType.Up, absorbedVolumePolicy));
                }
                // No level exists above the highest one, so the down auction delta is taken here.
                // It is counted only when it is negative.
                if (EqualityComparer<TP>.Default.Equals(price, sortedPrices.Highest)) {
                    auctionDelta = price.OfAuctionDelta(TickType.Down, absorbedVolumePolicy);
                    if (auctionDelta < 0L) {
                        ++adCount;
                        totalAdVolume += Math.Abs(auctionDelta);
                    }
                }
            }
        }

        /// <summary>
        /// Volume-weighted average price: the sum of price times level volume, divided by the
        /// collection's total volume. Example: 2 at 100 and 1 at 101 give 301/3 = 100.333. When
        /// total volume is zero it returns 0 before any division.
        /// </summary>
        internal static double GetVwap<T, TP>(T sortedPrices, AbsorbedVolumePolicy absorbedVolumePolicy)
                where T : IOfFilteredDelta, ISortedPrices<TP> where TP : IOfFilteredDelta, IAtPriceObject {
            if (sortedPrices.GetOfVolume(TickType.Total, absorbedVolumePolicy) == 0L) {
                return 0.0;
            }
            double priceVolumeSum = 0.0;
            foreach (TP price in sortedPrices) {
                priceVolumeSum += price.Price * price.GetOfVolume(TickType.Total, absorbedVolumePolicy);
            }
            return priceVolumeSum / sortedPrices.GetOfVolume(TickType.Total, absorbedVolumePolicy);
        }

        /// <summary>
        /// Lazily computed values, where -1 means dirty. aadCached has no reset of its own: it is
        /// only trusted together with apvCached, because both are filled in one call.
        /// </summary>
        private long apvCached = -1L;
        private long aadCached = -1L;
        private double vwapCached = -1.0;
        private long maxUpDownVolumeCached = -1L;
        private long maxUpDownVolumeFilteredCached = -1L;

        /// <summary>
        /// Starts an empty bar. The Bars reference is handed to the sorted price collection, and
        /// the Bars accessor reads it back from there.
        /// </summary>
        internal BarDataBase(Bars bars, long filterSize, bool useAggregation,
                AbsorbedVolumePolicy absorbedVolumePolicy) : base(filterSize, useAggregation, absorbedVolumePolicy) {
            if (bars == null) {
                throw new NullReferenceException("BarDataBase(Bars, long, bool, AbsorbedVolumePolicy): the Bars is null.");
            }
            this.prices = new SortedPrices<TPrice>(bars);
            this.valueArea = new ValueArea(this);
        }

        /// <summary>
        /// Deep copy. The caches are taken as they are, and each level is cloned and re-parented to
        /// this bar. Open, close and the two max-volume references are re-pointed at the cloned
        /// levels by matching references in the source. Without this they would still point into
        /// the source bar.
        /// </summary>
        protected BarDataBase(TBar clone, Bars bars, bool copyAllMarkers) : base(clone) {
            if (bars == null) {
                throw new NullReferenceException("BarDataBase(Bars, long, bool, AbsorbedVolumePolicy): the Bars is null.");
            }
            this.prices = new SortedPrices<TPrice>(bars);
            this.valueArea = new ValueArea(this);
            this.apvCached = clone.apvCached;
            this.aadCached = clone.aadCached;
            this.vwapCached = clone.vwapCached;
            this.maxUpDownVolumeCached = clone.maxUpDownVolumeCached;
            this.maxUpDownVolumeFilteredCached = clone.maxUpDownVolumeFilteredCached;
            foreach (TPrice price in clone.prices) {
                TPrice priceClone = price.Clone(copyAllMarkers) as TPrice;
                priceClone.Parent = this as TBar;
                this.prices.Add(priceClone.Price, priceClone);
                if (price == clone.closePrice) {
                    this.closePrice = priceClone;
                }
                if (price == clone.OpenPrice) {
                    this.OpenPrice = priceClone;
                }
                if (price == clone.MaxVolumePrice) {
                    this.MaxVolumePrice = priceClone;
                }
                if (price == clone.MaxVolumePriceFiltered) {
                    this.MaxVolumePriceFiltered = priceClone;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses. It is called only through checkOnHighLowChanged, so at least one
        /// flag is always true.
        /// </summary>
        protected virtual void OnHighLowChanged(bool highChanged, bool lowChanged) {}

        private void checkOnHighLowChanged(bool highChanged, bool lowChanged) {
            if (highChanged || lowChanged) {
                this.OnHighLowChanged(highChanged, lowChanged);
            }
        }

        /// <summary>
        /// Hook for subclasses. The flags say which of MaxVolumePrice and MaxVolumePriceFiltered
        /// may have moved.
        /// </summary>
        protected virtual void OnMaxVolumePriceChanged(bool unfiltered, bool filtered) {}

        /// <summary>
        /// The base raises this when the aggregating outer volume changes. Outside a bulk update
        /// this affects only filtered figures, so every level is rescanned for the filtered
        /// maximum. Inside a bulk update the notification is only recorded as 2.
        /// </summary>
        protected override void OnAggregatingVolumeOuterChanged() {
            base.OnAggregatingVolumeOuterChanged();
            if (this.suppressAggregatingVolumeOuterChanged == 0) {
                this.dirtyCaches(false, true);
                if (this.updateMaxVolumePriceFilteredAllPrices()) {
                    this.OnMaxVolumePriceChanged(false, true);
                }
            }
            else {
                this.suppressAggregatingVolumeOuterChanged = 2;
            }
        }

        /// <summary>
        /// Called by a single level when its aggregating outer volume changes. Only that level can
        /// have gained filtered volume, so it alone is checked against the current filtered
        /// maximum.
        /// </summary>
        public virtual void ChildAggregatingVolumeOuterChanged(TPrice price) {
            if (this.suppressAggregatingVolumeOuterChanged == 0) {
                this.dirtyCaches(false, true);
                if (this.updateMaxVolumePriceFiltered(price)) {
                    this.OnMaxVolumePriceChanged(false, true);
                }
            }
            else {
                this.suppressAggregatingVolumeOuterChanged = 2;
            }
        }

        /// <summary>
        /// Two groups of caches. The unfiltered group covers the value area, apv/aad, VWAP and the
        /// unfiltered max up/down volume. The filtered group covers only the filtered max up/down
        /// volume.
        /// </summary>
        private void dirtyCaches(bool unfiltered, bool filtered) {
            if (unfiltered) {
                this.valueArea.Invalidate();
                this.apvCached = -1L;
                this.maxUpDownVolumeCached = -1L;
                this.vwapCached = -1.0;
            }
            if (filtered) {
                this.maxUpDownVolumeFilteredCached = -1L;
            }
        }

        /// <summary>
        /// Volume must arrive with a price so that it lands in a level, so price-less additions are
        /// rejected.
        /// </summary>
        internal override void AddVolume(TickType tickType, long volume) {
            throw new InvalidOperationException("BarDataBase.AddVolume(TickType, long) is not supported.");
        }

        /// <summary>
        /// Records one tick. The suppress flag is set before base.AddTick so that aggregation
        /// notifications raised by the base or the level during this tick are deferred and folded
        /// into the filtered check below.
        /// </summary>
        internal override void AddTick(AggregatingTick aggregatingTick) {
            this.suppressAggregatingVolumeOuterChanged = 1;
            base.AddTick(aggregatingTick);
            bool unfilteredChanged;
            bool filteredChanged;
            bool closePriceIsNew;
            if (!this.prices.TryGetValue(aggregatingTick.Price, out this.closePrice)) {
                this.closePrice = this.NewPriceForThisBar(aggregatingTick.Price);
                this.prices.Add(aggregatingTick.Price, this.closePrice);
                // The first level ever created becomes the open. Later new levels leave it
                // unchanged.
                if (this.OpenPrice == null) {
                    this.OpenPrice = this.closePrice;
                }
                closePriceIsNew = true;
            }
            else {
                closePriceIsNew = false;
            }
            this.closePrice.AddTick(aggregatingTick);
            unfilteredChanged = this.updateMaxVolumePrice(this.closePrice);
            // A tick smaller than FilterSize cannot alter filtered figures, so only the unfiltered
            // caches are dirtied. The size is the aggregated outer volume when aggregation is on,
            // and the raw tick volume otherwise. Example: with FilterSize 10 and a tick volume of
            // 3, the filtered maximum is untouched. If a deferred notification set the flag to 2,
            // the filtered path runs regardless of size.
            if (this.suppressAggregatingVolumeOuterChanged != 2 && (this.UseAggregation ?
                    aggregatingTick.AggregatingVolumeOuter() : aggregatingTick.Volume) < this.FilterSize) {
                filteredChanged = false;
                this.dirtyCaches(true, false);
            }
            else {
                filteredChanged = this.updateMaxVolumePriceFiltered(this.closePrice);
                this.dirtyCaches(true, true);
            }
            // The flag is cleared before the hooks run, so that handlers which trigger
            // notifications are processed normally.
            this.suppressAggregatingVolumeOuterChanged = 0;
            // Only a newly created level can extend the range. It is a new high or low exactly
            // when it is now the extreme level.
            if (closePriceIsNew) {
                this.checkOnHighLowChanged(object.ReferenceEquals(this.closePrice, this.Highest),
                        object.ReferenceEquals(this.closePrice, this.Lowest));
            }
            if (unfilteredChanged || filteredChanged) {
                this.OnMaxVolumePriceChanged(unfilteredChanged, filteredChanged);
            }
        }
        
        /// <summary>
        /// Only ever promotes a candidate; it never demotes the current maximum. Ties go to the
        /// candidate, via &gt;=, so the most recently updated of equal levels wins. A zero-volume
        /// level is never taken as the first maximum.
        /// </summary>
        private bool updateMaxVolumePrice(TPrice priceData) {
            if (this.MaxVolumePrice == null ?
                    priceData.Volume(TickType.Total) > 0L :
                    priceData.Volume(TickType.Total) >= this.MaxVolumePrice.Volume(TickType.Total)) {
                this.MaxVolumePrice = priceData;
                return true;
            }
            else {
                return false;
            }
        }

        private bool updateMaxVolumePriceFiltered(TPrice priceData) {
            if (this.MaxVolumePriceFiltered == null ?
                    priceData.Volume(TickType.Total, true) > 0L :
                    priceData.Volume(TickType.Total, true) >= this.MaxVolumePriceFiltered.Volume(TickType.Total, true)) {
                this.MaxVolumePriceFiltered = priceData;
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// The |= operator does not short-circuit, so every level is visited even after a change is
        /// found.
        /// </summary>
        private bool updateMaxVolumePriceFilteredAllPrices() {
            bool changed = false;
            foreach (TPrice priceData in this.prices) {
                changed |= this.updateMaxVolumePriceFiltered(priceData);
            }
            return changed;
        }

        /// <summary>
        /// The AddAllVolume overrides accept only bars of the same TBar/TPrice shape, because
        /// merging needs per-price levels. Any other volume type throws.
        /// </summary>
        internal override void AddAllVolume(UpDownVolume upDownVolume) {
            BarDataBase<TBar, TPrice> barData = upDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.AddAllVolume(UpDownVolume) is not supported.");
            }
            else {
                this.AddAllVolume(barData);
            }
        }

        internal override void AddAllVolume(FilteredUpDownVolume filteredUpDownVolume) {
            BarDataBase<TBar, TPrice> barData = filteredUpDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.AddAllVolume(FilteredUpDownVolume) is not supported.");
            }
            else {
                this.AddAllVolume(barData);
            }
        }

        internal override bool AddAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume) {
            BarDataBase<TBar, TPrice> barData = tickInfoFilteredUpDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.AddAllVolume(TickInfoFilteredUpDownVolume) is not supported.");
            }
            else {
                return this.AddAllVolume(barData);
            }
        }
        
        internal override bool AddAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume) {
            BarDataBase<TBar, TPrice> barData = ofFilteredUpDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.AddAllVolume(OfFilteredUpDownVolume) is not supported.");
            }
            else {
                return this.AddAllVolume(barData);
            }
        }

        /// <summary>
        /// Lets a different instance of this class, namely the slice built in GetPricesFrom, run
        /// the base merge on itself with a price level. This bypasses the override here, which
        /// would throw for a non-bar argument.
        /// </summary>
        protected void BaseAddAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume) {
            base.AddAllVolume(ofFilteredUpDownVolume);
        }

        /// <summary>
        /// Decides whether the merged bar's close should take over. It does when this bar has no
        /// ticks. It does not when the other bar has none. Otherwise it does only when the other
        /// bar's last tick is strictly later; equal times keep the current close.
        /// </summary>
        internal virtual bool AddAllVolume<B, P>(BarDataBase<B, P> barData)
                where B : BarDataBase<B, P> where P : PriceDataChild<B, P> {
            if (this.LastTick == null) {
                return this.AddAllVolume(barData, true);
            }
            else if (barData.LastTick == null) {
                return this.AddAllVolume(barData, false);
            }
            else {
                return this.AddAllVolume(barData, barData.LastTick.Time.CompareTo(this.LastTick.Time) > 0);
            }
        }

        /// <summary>
        /// Merges another bar level by level, creating missing levels. The base result says whether
        /// the open moved, and only then is OpenPrice re-pointed. Both the max-volume and filtered
        /// max-volume references are offered every touched level. The old high and low are captured
        /// first so that range changes can be reported afterwards.
        /// </summary>
        internal virtual bool AddAllVolume<B, P>(BarDataBase<B, P> barData, bool setClose)
                where B : BarDataBase<B, P> where P : PriceDataChild<B, P> {
            this.suppressAggregatingVolumeOuterChanged = 1;
            bool unfilteredChanged = false;
            bool filteredChanged = false;
            TPrice oldHighest = this.Highest;
            TPrice oldLowest = this.Lowest;
            bool openPriceChanged = base.AddAllVolume(barData);
            foreach (P price in barData.prices) {
                TPrice thisPrice;
                if (!this.prices.TryGetValue(price.Price, out thisPrice)) {
                    thisPrice = this.NewPriceForThisBar(price.Price);
                    this.prices.Add(price.Price, thisPrice);
                }
                thisPrice.AddAllVolume(price);
                // Identity comparison against the source bar's close maps it to the matching level
                // in this bar.
                if (setClose && price == barData.closePrice) {
                    this.closePrice = thisPrice;
                }
                if (openPriceChanged && price == barData.OpenPrice) {
                    this.OpenPrice = thisPrice;
                }
                unfilteredChanged |= this.updateMaxVolumePrice(thisPrice);
                filteredChanged |= this.updateMaxVolumePriceFiltered(thisPrice);
            }
            this.dirtyCaches(true, true);
            this.suppressAggregatingVolumeOuterChanged = 0;
            this.checkOnHighLowChanged(!object.ReferenceEquals(this.Highest, oldHighest),
                    !object.ReferenceEquals(this.Lowest, oldLowest));
            if (unfilteredChanged || filteredChanged) {
                this.OnMaxVolumePriceChanged(unfilteredChanged, filteredChanged);
            }
            return openPriceChanged;
        }

        internal override void RemoveAllVolume(UpDownVolume upDownVolume) {
            BarDataBase<TBar, TPrice> barData = upDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.RemoveAllVolume(UpDownVolume) is not supported.");
            }
            else {
                this.RemoveAllVolume(barData);
            }
        }

        internal override void RemoveAllVolume(FilteredUpDownVolume filteredUpDownVolume) {
            BarDataBase<TBar, TPrice> barData = filteredUpDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.RemoveAllVolume(FilteredUpDownVolume) is not supported.");
            }
            else {
                this.RemoveAllVolume(barData);
            }
        }

        internal override void RemoveAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume) {
            BarDataBase<TBar, TPrice> barData = tickInfoFilteredUpDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.RemoveAllVolume(TickInfoFilteredUpDownVolume) is not supported.");
            }
            else {
                this.RemoveAllVolume(barData);
            }
        }
        
        internal override void RemoveAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume) {
            BarDataBase<TBar, TPrice> barData = ofFilteredUpDownVolume as BarDataBase<TBar, TPrice>;
            if (barData == null) {
                throw new InvalidOperationException("BarDataBase.RemoveAllVolume(OfFilteredUpDownVolume) is not supported.");
            }
            else {
                this.RemoveAllVolume(barData);
            }
        }

        /// <summary>
        /// Subtracts another bar level by level. Prices not present here are ignored, and a level
        /// whose raw total drops to zero is removed. Open and close are then rebuilt by scanning:
        /// open is the level with the earliest first tick, close the level with the latest last
        /// tick. Ties keep the level met first in enumeration order.
        /// </summary>
        internal virtual void RemoveAllVolume<B, P>(BarDataBase<B, P> barData)
                where B : BarDataBase<B, P> where P : PriceDataChild<B, P> {
            this.suppressAggregatingVolumeOuterChanged = 1;
            bool unfilteredChanged = false;
            bool filteredChanged = false;
            TPrice oldHighest = this.Highest;
            TPrice oldLowest = this.Lowest;
            base.RemoveAllVolume(barData);
            foreach (P price in barData.prices) {
                TPrice thisPrice;
                if (this.prices.TryGetValue(price.Price, out thisPrice)) {
                    thisPrice.RemoveAllVolume(price);
                    if (thisPrice.RawVolume(TickType.Total) == 0L) {
                        this.prices.Remove(thisPrice);
                    }
                }
            }
            // Open and close are cleared before the rescan so that references to removed levels do
            // not survive it.
            this.OpenPrice = null;
            this.closePrice = null;
            foreach (TPrice price in this.prices) {
                unfilteredChanged |= this.updateMaxVolumePrice(price);
                filteredChanged |= this.updateMaxVolumePriceFiltered(price);
                if (this.OpenPrice == null || price.FirstTick.Time.CompareTo(this.OpenPrice.FirstTick.Time) < 0) {
                    this.OpenPrice = price;
                }
                if (this.closePrice == null || price.LastTick.Time.CompareTo(this.closePrice.LastTick.Time) > 0) {
                    this.closePrice = price;
                }
            }
            this.dirtyCaches(true, true);
            this.suppressAggregatingVolumeOuterChanged = 0;
            this.checkOnHighLowChanged(!object.ReferenceEquals(this.Highest, oldHighest),
                    !object.ReferenceEquals(this.Lowest, oldLowest));
            if (unfilteredChanged || filteredChanged) {
                this.OnMaxVolumePriceChanged(unfilteredChanged, filteredChanged);
            }
        }

        // Accessors:
        internal Bars Bars {
            get {
                return this.prices.Bars;
            }
        }

        /// <summary>
        /// Changing the filter size pushes the new value to every level and rebuilds the filtered
        /// maximum from scratch. Setting the same value again does nothing and raises no event.
        /// </summary>
        public override long FilterSize {
            get {
                return base.FilterSize;
            }
            set {
                if (base.FilterSize == value) {
                    return;
                }
                base.FilterSize = value;
                this.invalidateFilteredCache(false);
            }
        }

        public override bool UseAggregation {
            get {
                return base.UseAggregation;
            }
            set {
                if (base.UseAggregation == value) {
                    return;
                }
                base.UseAggregation = value;
                this.invalidateFilteredCache(true);
            }
        }

        /// <summary>
        /// Rebuilds filtered state after a filter setting changed. The flag selects which setting
        /// is copied down to the levels. The filtered maximum is cleared first, because
        /// updateMaxVolumePriceFiltered can only promote. The max-volume hook is then raised even
        /// if the same level wins again.
        /// </summary>
        private void invalidateFilteredCache(bool setUseAggregation) {
            this.dirtyCaches(false, true);
            this.MaxVolumePriceFiltered = null;
            foreach (TPrice price in this.prices) {
                if (setUseAggregation) {
                    price.UseAggregation = this.UseAggregation;
                }
                else {
                    price.FilterSize = base.FilterSize;
                }
                this.updateMaxVolumePriceFiltered(price);
            }
            this.OnMaxVolumePriceChanged(false, true);
        }

        /// <summary>
        /// Same pattern for the unfiltered side. The policy is copied to every level, the
        /// unfiltered caches are dirtied, and MaxVolumePrice is rebuilt from null.
        /// </summary>
        public override AbsorbedVolumePolicy AbsorbedVolumePolicy {
            get {
                return base.AbsorbedVolumePolicy;
            }
            internal set {
                if (base.AbsorbedVolumePolicy == value) {
                    return;
                }
                base.AbsorbedVolumePolicy = value;
                this.dirtyCaches(true, false);
                this.MaxVolumePrice = null;
                foreach (TPrice price in this.prices) {
                    price.AbsorbedVolumePolicy = value;
                    this.updateMaxVolumePrice(price);
                }
                this.OnMaxVolumePriceChanged(true, false);
            }
        }

        /// <summary>
        /// Sums the absolute delta of each level rather than netting them. Example: levels at +5
        /// and -3 give 8, not 2.
        /// </summary>
        internal long TotalDeltaVolume(bool filtered) {
            long total = 0L;
            foreach (TPrice price in this.prices) {
                total += Math.Abs(price.Delta(filtered));
            }
            return total;
        }

        /// <summary>
        /// Sums the absolute up auction delta of every level, then adds the highest level's down
        /// auction delta, for which no level above exists. The Count check guards Highest on an
        /// empty bar.
        /// </summary>
        internal long TotalAuctionDeltaVolume(bool filtered) {
            long total = 0L;
            foreach (TPrice price in this.prices) {
                total += Math.Abs(price.AuctionDelta(TickType.Up, filtered));
            }
            if (this.prices.Count > 0) {
                total += Math.Abs(this.Highest.AuctionDelta(TickType.Down, filtered));
            }
            return total;
        }

        internal long TotalDeltaVolume(AbsorbedVolumePolicy absorbedVolumePolicy) {
            long total = 0L;
            foreach (TPrice price in this.prices) {
                total += Math.Abs(price.GetOfDelta(absorbedVolumePolicy));
            }
            return total;
        }

        /// <summary>
        /// Policy-based variant. Unlike the filtered overload above, the highest level's down delta
        /// is added only when it is negative.
        /// </summary>
        internal long TotalAuctionDeltaVolume(AbsorbedVolumePolicy absorbedVolumePolicy) {
            long total = 0L;
            foreach (TPrice price in this.prices) {
                total += Math.Abs(price.OfAuctionDelta(TickType.Up, absorbedVolumePolicy));
            }
            if (this.prices.Count > 0 && this.Highest.OfAuctionDelta(TickType.Down, absorbedVolumePolicy) < 0L) {
                total += Math.Abs(this.Highest.OfAuctionDelta(TickType.Down, absorbedVolumePolicy));
            }
            return total;
        }

        /// <summary>
        /// Sums, across levels, the absolute difference between absorbed bids and absorbed offers.
        /// </summary>
        internal long TotalAbsorptionDeltaVolume() {
            long total = 0L;
            foreach (TPrice price in this.prices) {
                total += Math.Abs(price.AbsorbedBids - price.AbsorbedOffers);
            }
            return total;
        }

        /// <summary>
        /// True when the top level has raw down volume. It is false for an empty bar.
        /// </summary>
        internal bool IsLiftedAuction {
            get {
                if (this.prices.Count > 0) {
                    return this.Highest.RawVolume(TickType.Down) > 0L;
                }
                return false;
            }
        }

        /// <summary>
        /// True when the bottom level has raw up volume. It is false for an empty bar.
        /// </summary>
        internal bool IsLoweredAuction {
            get {
                if (this.prices.Count > 0) {
                    return this.Lowest.RawVolume(TickType.Up) > 0L;
                }
                return false;
            }
        }

        internal IList<TPrice> Prices {
            get {
                return this.prices.Values;
            }
        }

        internal bool ContainsPrice(double price) {
            return this.prices.ContainsKey(price);
        }

        /// <summary>
        /// Returns null rather than throwing when the price has no level.
        /// </summary>
        internal TPrice GetPriceData(double price) {
            TPrice priceData;
            if (this.prices.TryGetValue(price, out priceData)) {
                return priceData;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Copies whole levels, with all their volume, into a new bar. With biasBack a level is
        /// kept if its last tick is at or after fromTime. Without it, a level is kept only if its
        /// first tick is at or after fromTime. An empty bar is returned when there are no ticks or
        /// fromTime is after the last tick.
        /// </summary>
        internal TBar GetPricesFrom(DateTime fromTime, bool biasBack) {
            TBar newData = this.NewBarDataBase();
            if (this.LastTick == null || fromTime.CompareTo(this.LastTick.Time) > 0) {
                return newData;
            }
            TPrice newPrice;
            foreach (TPrice price in this.prices) {
                if (biasBack ? price.LastTick.Time.CompareTo(fromTime) < 0 : price.FirstTick.Time.CompareTo(fromTime) < 0) {
                    continue;
                }
                newPrice = this.NewPriceForNewBar(newData, price.Price);
                newPrice.AddAllVolume(price);
                newData.prices.Add(newPrice.Price, newPrice);
                // Feeds each copied level into the new bar's own totals. The new bar's max-volume
                // references are set directly, because the new bar raises no events yet.
                newData.BaseAddAllVolume(price);
                newData.updateMaxVolumePrice(newPrice);
                newData.updateMaxVolumePriceFiltered(newPrice);
            }
            // Open and close of the slice are picked by tick time, as in RemoveAllVolume.
            foreach (TPrice price in newData.prices) {
                if (newData.OpenPrice == null || price.FirstTick.Time.CompareTo(newData.OpenPrice.FirstTick.Time) < 0) {
                    newData.OpenPrice = price;
                }
                if (newData.closePrice == null || price.LastTick.Time.CompareTo(newData.closePrice.LastTick.Time) > 0) {
                    newData.closePrice = price;
                }
            }
            return newData;
        }

        /// <summary>
        /// Window variant. With biasOut a level is kept if its activity overlaps from–to at all:
        /// last tick at or after from, and first tick at or before to. Without it the level must
        /// lie fully inside. Example: a level traded 10:00–10:05 with a window of 10:03–10:10 is
        /// kept only with biasOut.
        /// </summary>
        internal TBar GetPricesFromTo(DateTime fromTime, DateTime toTime, bool biasOut) {
            TBar newData = this.NewBarDataBase();
            if (this.LastTick == null || fromTime.CompareTo(this.LastTick.Time) > 0 ||
                    toTime.CompareTo(this.FirstTick.Time) < 0) {
                return newData;
            }
            TPrice newPrice;
            foreach (TPrice price in this.prices) {
                if ((biasOut ? price.LastTick.Time.CompareTo(fromTime) < 0 : price.FirstTick.Time.CompareTo(fromTime) < 0)
                        || (biasOut ? price.FirstTick.Time.CompareTo(toTime) > 0 : price.LastTick.Time.CompareTo(toTime) > 0)
                        ) {
                    continue;
                }
                newPrice = this.NewPriceForNewBar(newData, price.Price);
                newPrice.AddAllVolume(price);
                newData.prices.Add(newPrice.Price, newPrice);
                newData.BaseAddAllVolume(price);
                newData.updateMaxVolumePrice(newPrice);
                newData.updateMaxVolumePriceFiltered(newPrice);
            }
            foreach (TPrice price in newData.prices) {
                if (newData.OpenPrice == null || price.FirstTick.Time.CompareTo(newData.OpenPrice.FirstTick.Time) < 0) {
                    newData.OpenPrice = price;
                }
                if (newData.closePrice == null || price.LastTick.Time.CompareTo(newData.closePrice.LastTick.Time) > 0) {
                    newData.closePrice = price;
                }
            }
            return newData;
        }

        /// <summary>
        /// Maintained incrementally by updateMaxVolumePrice, by unfiltered total volume under the
        /// bar's own policy.
        /// </summary>
        internal TPrice MaxVolumePrice {
            get;
            private set;
        }

        internal TPrice MaxVolumePriceFiltered {
            get;
            private set;
        }

        /// <summary>
        /// Computed fresh on each call under the given policy. Ties go to the level with the later
        /// last tick, and null is returned when no level has positive volume.
        /// </summary>
        internal TPrice GetOfMaxVolumePrice(AbsorbedVolumePolicy absorbedVolumePolicy) {
            TPrice max = null;
            foreach (TPrice price in this.prices) {
                if (max == null) {
                    if (price.GetOfVolume(TickType.Total, absorbedVolumePolicy) > 0L) {
                        max = price;
                    }
                    continue;
                }
                int comp = price.GetOfVolume(TickType.Total, absorbedVolumePolicy).CompareTo(
                        max.GetOfVolume(TickType.Total, absorbedVolumePolicy));
                if (comp > 0 || comp == 0 && price.LastTick.Time.CompareTo(max.LastTick.Time) > 0) {
                    max = price;
                }
            }
            return max;
        }

        /// <summary>
        /// Largest single up or down volume at any level, cached per filter mode. Example: levels
        /// with up 4/down 7 and up 9/down 2 give 9. An empty bar caches 0, which is distinct from
        /// the -1 dirty marker.
        /// </summary>
        internal long GetMaxUpDownVolume(bool filtered) {
            if (filtered) {
                if (this.maxUpDownVolumeFilteredCached != -1L) {
                    return this.maxUpDownVolumeFilteredCached;
                }
                this.maxUpDownVolumeFilteredCached = 0L;
                foreach (TPrice price in this.prices) {
                    this.maxUpDownVolumeFilteredCached = Math.Max(this.maxUpDownVolumeFilteredCached,
                            price.Volume(TickType.Up, true));
                    this.maxUpDownVolumeFilteredCached = Math.Max(this.maxUpDownVolumeFilteredCached,
                            price.Volume(TickType.Down, true));
                }
                return this.maxUpDownVolumeFilteredCached;
            }
            else {
                if (this.maxUpDownVolumeCached != -1L) {
                    return this.maxUpDownVolumeCached;
                }
                this.maxUpDownVolumeCached = 0L;
                foreach (TPrice price in this.prices) {
                    this.maxUpDownVolumeCached = Math.Max(this.maxUpDownVolumeCached, price.Volume(TickType.Up));
                    this.maxUpDownVolumeCached = Math.Max(this.maxUpDownVolumeCached, price.Volume(TickType.Down));
                }
                return this.maxUpDownVolumeCached;
            }
        }

        /// <summary>
        /// vaPercent must lie strictly between 0 and 100. This overload uses the bar's own policy
        /// and discards the delta percentage.
        /// </summary>
        internal void GetValueAreaHighLow(double vaPercent, out TPrice vaHigh, out TPrice vaLow) {
            if (vaPercent <= 0 || vaPercent >= 100) {
                throw new ArgumentOutOfRangeException("vaPercent", vaPercent,
                        "BarDataBase.GetValueAreaHighLow: vaPercent must be > 0 and < 100.");
            }
            double ignore;
            this.valueArea.GetValueAreaHighLow(vaPercent, this.AbsorbedVolumePolicy, out vaHigh, out vaLow, out ignore);
        }

        internal void GetOfValueAreaHighLow(double vaPercent, AbsorbedVolumePolicy absorbedVolumePolicy,
                out TPrice vaHigh, out TPrice vaLow, out double marketDeltaPct) {
            if (vaPercent <= 0 || vaPercent >= 100) {
                throw new ArgumentOutOfRangeException("vaPercent", vaPercent,
                        "BarDataBase.GetValueAreaHighLow: vaPercent must be > 0 and < 100.");
            }
            this.valueArea.GetValueAreaHighLow(vaPercent, absorbedVolumePolicy, out vaHigh, out vaLow, out marketDeltaPct);
        }

        /// <summary>
        /// Cached only for the bar's own policy. A stored apv other than -1 means both apv and aad
        /// are valid.
        /// </summary>
        internal void GetPriceVolumeAndAuctionDeltaAverages(out long apv, out long aad) {
            if (this.apvCached != -1) {
                apv = this.apvCached;
                aad = this.aadCached;
                return;
            }
            BarDataBase<TBar, TPrice>.GetPriceVolumeAndAuctionDeltaAverages<BarDataBase<TBar, TPrice>, TPrice>(this,
                    this.AbsorbedVolumePolicy, out this.apvCached, out this.aadCached);
            apv = this.apvCached;
            aad = this.aadCached;
        }

        /// <summary>
        /// Only the bar's own policy is cached. Any other policy is recomputed on each call. A
        /// computed VWAP of 0 for an empty bar is cached like any other value.
        /// </summary>
        internal double GetVwap(AbsorbedVolumePolicy absorbedVolumePolicy) {
            if (absorbedVolumePolicy != this.AbsorbedVolumePolicy) {
                return BarDataBase<TBar, TPrice>.GetVwap<BarDataBase<TBar, TPrice>, TPrice>(this,
                        absorbedVolumePolicy);
            }
            if (this.vwapCached == -1.0) {
                this.vwapCached = BarDataBase<TBar, TPrice>.GetVwap<BarDataBase<TBar, TPrice>, TPrice>(this,
                        absorbedVolumePolicy);
            }
            return this.vwapCached;
        }

        public TPrice OpenPrice {
            get;
            private set;
        }

        public TPrice ClosePrice {
            get {
                return this.closePrice;
            }
        }

        /// <summary>
        /// Compares the close level's price to the open level's through PriceUtil with the bar's
        /// Bars. It returns 0 while either reference is missing.
        /// </summary>
        public int PriceOCUpDown {
            get {
                if (this.closePrice != null && this.OpenPrice != null) {
                    return PriceUtil.Compare(this.prices.Bars, this.closePrice.Price, this.OpenPrice.Price);
                }
                else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// This member and those that follow up to GetRangeEnumerator expose the sorted price
        /// collection for the sorted-prices interfaces, without extra logic.
        /// </summary>
        public int Count {
            get {
                return this.prices.Count;
            }
        }

        public bool TryGetValue(double price, out TPrice value) {
            return this.prices.TryGetValue(price, out value);
        }

        public TPrice Highest {
            get {
                return this.prices.Highest;
            }
        }

        public TPrice Lowest {
            get {
                return this.prices.Lowest;
            }
        }

        public TPrice NextTick(double price) {
            return this.prices.NextTick(price);
        }

        public TPrice PriorTick(double price) {
            return this.prices.PriorTick(price);
        }

        public IEnumerator<TPrice> GetEnumerator() {
            return this.prices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.prices.GetEnumerator();
        }

        public IEnumerator<TPrice> GetRangeEnumerator(double min, double max) {
            return this.prices.GetRangeEnumerator(min, max);
        }

        /// <summary>
        /// Full reset, including the suppression flag and every cache, before the base totals are
        /// cleared.
        /// </summary>
        internal override void Clear() {
            this.prices.Clear();
            this.OpenPrice = null;
            this.closePrice = null;
            this.MaxVolumePrice = null;
            this.MaxVolumePriceFiltered = null;
            this.dirtyCaches(true, true);
            this.suppressAggregatingVolumeOuterChanged = 0;
            base.Clear();
        }

        /// <summary>
        /// Clearing Total is a full reset. Clearing one side empties that side at every level,
        /// drops levels left with no raw volume, and rebuilds open, close and the max references as
        /// in RemoveAllVolume.
        /// </summary>
        internal override void Clear(TickType tickType) {
            if (tickType == TickType.Total) {
                this.Clear();
                return;
            }
            this.suppressAggregatingVolumeOuterChanged = 1;
            bool unfilteredChanged = false;
            bool filteredChanged = false;
            TPrice oldHighest = this.Highest;
            TPrice oldLowest = this.Lowest;
            base.Clear(tickType);
            // The values are copied into a list first so that removing levels does not disturb the
            // enumeration.
            foreach (TPrice price in new List<TPrice>(this.prices.Values)) {
                price.Clear(tickType);
                if (price.RawVolume(TickType.Total) == 0L) {
                    this.prices.Remove(price);
                }
            }
            this.OpenPrice = null;
            this.closePrice = null;
            foreach (TPrice price in this.prices) {
                unfilteredChanged |= this.updateMaxVolumePrice(price);
                filteredChanged |= this.updateMaxVolumePriceFiltered(price);
                if (this.OpenPrice == null || price.FirstTick.Time.CompareTo(this.OpenPrice.FirstTick.Time) < 0) {
                    this.OpenPrice = price;
                }
                if (this.closePrice == null || price.LastTick.Time.CompareTo(this.closePrice.LastTick.Time) > 0) {
                    this.closePrice = price;
                }
            }
            this.dirtyCaches(true, true);
            this.suppressAggregatingVolumeOuterChanged = 0;
            this.checkOnHighLowChanged(!object.ReferenceEquals(this.Highest, oldHighest),
                    !object.ReferenceEquals(this.Lowest, oldLowest));
            if (unfilteredChanged || filteredChanged) {
                this.OnMaxVolumePriceChanged(unfilteredChanged, filteredChanged);
            }
        }

        public override string ToString() {
            return "BarDataBase[OpenPrice=" + this.OpenPrice + ',' + Environment.NewLine +
                    "    Highest=" + this.Highest + ',' + Environment.NewLine +
                    "    Lowest=" + this.Lowest + ',' + Environment.NewLine +
                    "    ClosePrice=" + this.closePrice + ',' + Environment.NewLine +
                    "    base: " + base.ToString() + ']';
        }

        
        /// <summary>
        /// Caches the last computed value area together with the percentage and policy that
        /// produced it. Invalidate sets the percentage to -1, which can never match a valid
        /// request, so the next read recomputes.
        /// </summary>
        private class ValueArea {
            private BarDataBase<TBar, TPrice> parent;
            private double vaPercent = -1;
            private TPrice vaHigh = null;
            private TPrice vaLow = null;
            private double marketDeltaPct;
            private AbsorbedVolumePolicy absorbedVolumePolicy;

            internal ValueArea(BarDataBase<TBar, TPrice> parent) {
                this.parent = parent;
            }

            internal void Invalidate() {
                this.vaPercent = -1;
            }

            /// <summary>
            /// Starts at the unfiltered MaxVolumePrice and widens one level at a time toward the
            /// neighbour with more volume, adding both neighbours on a tie. It stops once the
            /// accumulated volume reaches the target share of the bar total. Example: volumes
            /// 10,30,50,20,5 at 70% give a target of 80.5. From 50 it takes 30 (80), then 20 (100),
            /// so the area spans the 30 and 20 levels.
            /// </summary>
            private void cacheValueAreaHighLow() {
                if (this.parent.MaxVolumePrice == null) {
                    this.vaHigh = null;
                    this.vaLow = null;
                    this.marketDeltaPct = 0;
                    return;
                }
                this.vaHigh = this.parent.MaxVolumePrice;
                this.vaLow = this.parent.MaxVolumePrice;
                this.marketDeltaPct = 0.0;
                // The target is the bar's total volume under the requested policy, scaled by
                // vaPercent.
                double volume = parent.GetOfVolume(TickType.Total, absorbedVolumePolicy)
                        * (this.vaPercent / 100.0);
                double tmpVolume = this.parent.MaxVolumePrice.GetOfVolume(TickType.Total, absorbedVolumePolicy);
                // The delta and volume sums for the market delta percentage always use no
                // absorbed-volume policy, whatever policy drives the widening.
                long deltaSum = this.parent.MaxVolumePrice.GetOfDelta(AbsorbedVolumePolicy.None);
                long volumeSum = this.parent.MaxVolumePrice.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                double nextHVol;
                double nextLVol;
                int hIndex = this.parent.prices.IndexOfValue(this.parent.MaxVolumePrice);
                int lIndex = hIndex;
                while (tmpVolume < volume) {
                    // -1 marks a side that has run out of levels. Any real level, even one with
                    // zero volume, then wins the comparison.
                    nextHVol = hIndex + 1 >= this.parent.prices.Count ? -1 :
                            this.parent.prices.GetValueAt(hIndex + 1).GetOfVolume(TickType.Total, absorbedVolumePolicy);
                    nextLVol = lIndex - 1 < 0 ? -1 :
                            this.parent.prices.GetValueAt(lIndex - 1).GetOfVolume(TickType.Total, absorbedVolumePolicy);
                    if (nextHVol > nextLVol) {
                        tmpVolume += nextHVol;
                        ++hIndex;
                        this.vaHigh = this.parent.prices.GetValueAt(hIndex);
                        deltaSum += this.vaHigh.GetOfDelta(AbsorbedVolumePolicy.None);
                        volumeSum += this.vaHigh.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                    }
                    else if (nextLVol > nextHVol) {
                        tmpVolume += nextLVol;
                        --lIndex;
                        this.vaLow = this.parent.prices.GetValueAt(lIndex);
                        deltaSum += this.vaLow.GetOfDelta(AbsorbedVolumePolicy.None);
                        volumeSum += this.vaLow.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                    }
                    else {  // next up == next down
                        // Equal -1 values mean both sides are exhausted. Without this break the
                        // loop would never end when the target cannot be reached.
                        if (nextHVol == -1) { //  reached max bounds of parent?
                            break;
                        }
                        tmpVolume += nextHVol;
                        tmpVolume += nextLVol;
                        ++hIndex;
                        --lIndex;
                        this.vaHigh = this.parent.prices.GetValueAt(hIndex);
                        this.vaLow = this.parent.prices.GetValueAt(lIndex);
                        deltaSum += this.vaHigh.GetOfDelta(AbsorbedVolumePolicy.None);
                        volumeSum += this.vaHigh.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                        deltaSum += this.vaLow.GetOfDelta(AbsorbedVolumePolicy.None);
                        volumeSum += this.vaLow.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                    }
                }
                this.marketDeltaPct = VolumeUtil.GetDeltaBuySellPercent(deltaSum, volumeSum);
            }

            /// <summary>
            /// Recomputes only when the percentage or policy differs from the cached pair, or after
            /// Invalidate. Otherwise it returns the stored high, low and delta percentage.
            /// </summary>
            internal void GetValueAreaHighLow(double vaPercent, AbsorbedVolumePolicy absorbedVolumePolicy,
                    out TPrice vaHigh, out TPrice vaLow, out double marketDeltaPct) {
                if (!this.vaPercent.Equals(vaPercent) || this.absorbedVolumePolicy != absorbedVolumePolicy) {
                    this.vaPercent = vaPercent;
                    this.absorbedVolumePolicy = absorbedVolumePolicy;
                    this.cacheValueAreaHighLow();
                }
                vaHigh = this.vaHigh;
                vaLow = this.vaLow;
                marketDeltaPct = this.marketDeltaPct;
            }
        }
    }
}
