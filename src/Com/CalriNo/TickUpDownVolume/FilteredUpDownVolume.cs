/*
 * Tracks up, down and neutral trade volume and also splits it into buckets keyed by trade size, so
 * that volume from trades at or above a filter size can be reported on its own. Two bucket maps
 * are kept: a raw one fed by each added trade, and an aggregated one where a group of trades built
 * by an AggregatingTick is booked once, at the group's outer size, when the group is captured. The
 * nested FAggregatingTick holds the group still being built and writes into its owner's aggregated
 * map. Queries that use aggregation add that pending group on top of the stored buckets. Filtered
 * totals are cached and recomputed after any change invalidates them.
 */
using Com.CalriNo.MarketData;
using NinjaTrader.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Com.CalriNo.TickUpDownVolume
{
    internal class FilteredUpDownVolume: UpDownVolume, IDelta, IFilteredDelta, IAggregatingFilteredDelta
    {
        /// <summary>
        /// Every added trade, keyed by its own volume as the tick size, so each bucket's volume is
        /// a multiple of its key.
        /// </summary>
        private Dictionary<long, VolumeAtTickSize> volumeByTickSizeRaw = new Dictionary<long, VolumeAtTickSize>();
        /// <summary>
        /// Aggregated view: single trades from AddVolume plus each captured aggregating group at
        /// its outer size.
        /// </summary>
        private Dictionary<long, VolumeAtTickSize> volumeByTickSizeAggregated = new Dictionary<long, VolumeAtTickSize>();
        /// <summary>
        /// The group still being built; until captured it is absent from the aggregated map and is
        /// added on the fly by the query methods.
        /// </summary>
        private FAggregatingTick fAggregatingTick;
        private long filterSize;
        private bool useAggregation;
        /// <summary>
        /// Largest outer size of a captured group in that direction whose outer size exceeded its
        /// own volume; merges keep the maximum and RemoveAllVolume can lower it.
        /// </summary>
        private long maxPenetratedUpTickSize;
        private long maxPenetratedDownTickSize;
        /// <summary>
        /// A value of -1 here marks all three filtered totals as stale; only this field is checked
        /// and reset.
        /// </summary>
        private long neutralVolumeFiltered = -1;
        private long upVolumeFiltered = -1;
        private long downVolumeFiltered = -1;

        internal FilteredUpDownVolume(long filterSize, bool useAggregation)
        {
            fAggregatingTick = new FAggregatingTick(this);
            // Stored as given; the FilterSize setter's range check does not run here.
            this.filterSize = filterSize;
            this.useAggregation = useAggregation;
        }

        /// <summary>
        /// Deep copy: the buckets are cloned so the copy and the original share no mutable bucket.
        /// The pending group is cloned and bound to the new owner, so its captures land in the
        /// copy's map.
        /// </summary>
        protected FilteredUpDownVolume(FilteredUpDownVolume clone) : base(clone)
        {
            foreach (VolumeAtTickSize vol in clone.volumeByTickSizeRaw.Values)
            {
                volumeByTickSizeRaw.Add(vol.TickSize, vol.Clone() as VolumeAtTickSize);
            }
            foreach (VolumeAtTickSize vol in clone.volumeByTickSizeAggregated.Values)
            {
                volumeByTickSizeAggregated.Add(vol.TickSize, vol.Clone() as VolumeAtTickSize);
            }
            fAggregatingTick = clone.fAggregatingTick.Clone(this);
            filterSize = clone.filterSize;
            useAggregation = clone.useAggregation;
            neutralVolumeFiltered = clone.neutralVolumeFiltered;
            upVolumeFiltered = clone.upVolumeFiltered;
            downVolumeFiltered = clone.downVolumeFiltered;
            maxPenetratedUpTickSize = clone.maxPenetratedUpTickSize;
            maxPenetratedDownTickSize = clone.maxPenetratedDownTickSize;
        }

        /// <summary>
        /// Books a single trade into both maps at the bucket for its size, so it counts in the raw
        /// and the aggregated view alike. Example: an up trade of 5 adds 5 up volume to bucket 5 in
        /// each map.
        /// </summary>
        internal override void AddVolume(TickType tickType, long volume)
        {
            base.AddVolume(tickType, volume);
            VolumeAtTickSize vol;
            if (!volumeByTickSizeRaw.TryGetValue(volume, out vol))
            {
                vol = new VolumeAtTickSize(volume);
                volumeByTickSizeRaw.Add(volume, vol);
            }
            vol.AddVolume(tickType, volume);
            if (!volumeByTickSizeAggregated.TryGetValue(volume, out vol))
            {
                vol = new VolumeAtTickSize(volume);
                volumeByTickSizeAggregated.Add(volume, vol);
            }
            vol.AddVolume(tickType, volume);
            invalidateCaches();
        }
    
        internal virtual void AddTick(AggregatingTick aggregatingTick)
        {
            // Calls the base directly, skipping this class's AddVolume, so the trade is not booked
            // into the aggregated map as a single trade.
            base.AddVolume(aggregatingTick.TickType, aggregatingTick.Volume);
            VolumeAtTickSize vol;
            if (!volumeByTickSizeRaw.TryGetValue(aggregatingTick.Volume, out vol))
            {
                vol = new VolumeAtTickSize(aggregatingTick.Volume);
                volumeByTickSizeRaw.Add(aggregatingTick.Volume, vol);
            }
            vol.AddVolume(aggregatingTick.TickType, aggregatingTick.Volume);
            // The aggregated map is left to the pending group, which books into it through
            // OnCaptureAggregation.
            aggregatingTick.UpdateAndWatch(fAggregatingTick);
            invalidateCaches();
        }

        private void invalidateCaches()
        {
            // Clears only the sentinel; GetFilteredVolume recomputes all three totals on its next
            // call.
            neutralVolumeFiltered = -1;
        }

        /// <summary>
        /// Hook for subclasses, called when the pending group's outer size first reaches the filter
        /// size while aggregation is on.
        /// </summary>
        protected virtual void OnAggregatingVolumeOuterChanged()
        {
        }

        internal override void AddAllVolume(UpDownVolume upDownVolume)
        {
            FilteredUpDownVolume filteredUpDownVolume = upDownVolume as FilteredUpDownVolume;
            if (filteredUpDownVolume == null)
            {
                // A plain UpDownVolume carries no size buckets, so only the base totals are
                // merged.
                base.AddAllVolume(upDownVolume);
                return;
            }
            AddAllVolume(filteredUpDownVolume);
        }

        internal virtual void AddAllVolume(FilteredUpDownVolume filteredUpDownVolume)
        {
            base.AddAllVolume(filteredUpDownVolume);
            // Penetrated maxima merge as running maxima.
            maxPenetratedUpTickSize = Math.Max(maxPenetratedUpTickSize, filteredUpDownVolume.maxPenetratedUpTickSize);
            maxPenetratedDownTickSize = Math.Max(maxPenetratedDownTickSize, filteredUpDownVolume.maxPenetratedDownTickSize);
            VolumeAtTickSize vol;
            foreach (VolumeAtTickSize pvol in filteredUpDownVolume.volumeByTickSizeRaw.Values)
            {
                if (!volumeByTickSizeRaw.TryGetValue(pvol.TickSize, out vol))
                {
                    vol = new VolumeAtTickSize(pvol.TickSize);
                    volumeByTickSizeRaw.Add(pvol.TickSize, vol);
                }
                vol.AddAllVolume(pvol);
            }
            foreach (VolumeAtTickSize pvol in filteredUpDownVolume.volumeByTickSizeAggregated.Values)
            {
                if (!volumeByTickSizeAggregated.TryGetValue(pvol.TickSize, out vol))
                {
                    vol = new VolumeAtTickSize(pvol.TickSize);
                    volumeByTickSizeAggregated.Add(pvol.TickSize, vol);
                }
                vol.AddAllVolume(pvol);
            }
            // Only a source group that is still pending needs extra handling; captured groups are
            // already in the source's aggregated map.
            if (!filteredUpDownVolume.fAggregatingTick.IsDefault &&
                !filteredUpDownVolume.fAggregatingTick.AggregationCaptured)
            {
                // Status 1 books the source's pending group as finished volume at its outer size.
                // Status 2 captures this instance's own pending group and continues the source's
                // group here. Any other value leaves the source's group out.
                int status = OnAddAllVolumeWithAggregatingTick(filteredUpDownVolume);
                if (status == 1)
                {
                    if (!volumeByTickSizeAggregated.TryGetValue(filteredUpDownVolume.fAggregatingTick.AggregatingVolumeOuter(), out vol))
                    {
                        vol = new VolumeAtTickSize(filteredUpDownVolume.fAggregatingTick.AggregatingVolumeOuter());
                        volumeByTickSizeAggregated.Add(vol.TickSize, vol);
                    }
                    vol.AddVolume(filteredUpDownVolume.fAggregatingTick.TickType, filteredUpDownVolume.fAggregatingTick.AggregatingVolume);
                }
                else if (status == 2)
                {
                    fAggregatingTick.CaptureAggregation();
                    // The clone is bound to this instance, so a later capture writes into this
                    // aggregated map.
                    fAggregatingTick = filteredUpDownVolume.fAggregatingTick.Clone(this);
                }
            }
            invalidateCaches();
        }

        protected virtual int OnAddAllVolumeWithAggregatingTick(FilteredUpDownVolume filteredUpDownVolume)
        {
            // The default of 1 treats the source's pending group as finished volume.
            return 1;
        }

        internal override void RemoveAllVolume(UpDownVolume upDownVolume)
        {
            FilteredUpDownVolume filteredUpDownVolume = upDownVolume as FilteredUpDownVolume;
            if (filteredUpDownVolume == null)
            {
                // Removal needs per-size buckets to subtract from, which a plain UpDownVolume does
                // not have.
                throw new InvalidOperationException("FilteredUpDownVolume.RemoveAllVolume(UpDownVolume) is not supported.");
            }
            RemoveAllVolume(filteredUpDownVolume);
        }

        internal virtual void RemoveAllVolume(FilteredUpDownVolume filteredUpDownVolume)
        {
            // Reverses AddAllVolume by subtracting the source's buckets size by size and dropping
            // buckets whose total reaches zero.
            base.RemoveAllVolume(filteredUpDownVolume);
            VolumeAtTickSize vol;
            foreach (VolumeAtTickSize pvol in filteredUpDownVolume.volumeByTickSizeRaw.Values)
            {
                // Sizes missing here are skipped rather than treated as errors.
                if (volumeByTickSizeRaw.TryGetValue(pvol.TickSize, out vol))
                {
                    vol.RemoveAllVolume(pvol);
                    // Empty buckets are removed so they no longer count as present sizes in maxima
                    // and averages.
                    if (vol.RawVolume(TickType.Total) == 0)
                    {
                        volumeByTickSizeRaw.Remove(vol.TickSize);
                    }
                }
            }
            foreach (VolumeAtTickSize pvol in filteredUpDownVolume.volumeByTickSizeAggregated.Values)
            {
                if (volumeByTickSizeAggregated.TryGetValue(pvol.TickSize, out vol))
                {
                    vol.RemoveAllVolume(pvol);
                    if (vol.RawVolume(TickType.Total) == 0)
                    {
                        volumeByTickSizeAggregated.Remove(vol.TickSize);
                    }
                }
            }
            // Reverses the status-1 merge, where the source's pending group was booked into the
            // bucket at its outer size.
            if (!filteredUpDownVolume.fAggregatingTick.IsDefault &&
                !filteredUpDownVolume.fAggregatingTick.AggregationCaptured &&
                volumeByTickSizeAggregated.TryGetValue(filteredUpDownVolume.fAggregatingTick.AggregatingVolumeOuter(), out vol))
            {
                VolumeAtTickSize aggregatingVol = new VolumeAtTickSize(vol.TickSize);
                aggregatingVol.AddVolume(filteredUpDownVolume.fAggregatingTick.TickType, filteredUpDownVolume.fAggregatingTick.AggregatingVolume);
                vol.RemoveAllVolume(aggregatingVol);
                if (vol.RawVolume(TickType.Total) == 0)
                {
                    volumeByTickSizeAggregated.Remove(vol.TickSize);
                }
            }

            long maxUpTickSize, maxDownTickSize, maxNeutralTickSize;
            // The penetrated maxima cannot be rebuilt from buckets, so they are capped at the
            // largest aggregated size still holding volume in each direction. Example: a max
            // penetrated up of 20 with a largest remaining up bucket of 12 becomes 12.
            GetMts(true, out maxUpTickSize, out maxDownTickSize, out maxNeutralTickSize);
            maxPenetratedUpTickSize = Math.Min(maxPenetratedUpTickSize, maxUpTickSize);
            maxPenetratedDownTickSize = Math.Min(maxPenetratedDownTickSize, maxDownTickSize);
            invalidateCaches();
        }

        public virtual bool UseAggregation
        {
            get { return useAggregation; }
            set 
            {
                // Toggling switches every query between the two maps, so cached filtered totals
                // are dropped; setting the same value keeps the cache.
                if (useAggregation == value)
                {
                    return;
                }
                useAggregation = value;
                invalidateCaches();
            }
        }

        public long MaxPenetratedTickSize(bool buyVolume)
        {
            // true selects the up side and false the down side.
            return buyVolume ? maxPenetratedUpTickSize : maxPenetratedDownTickSize;
        }

        public virtual long FilterSize
        {
            get { return filterSize; }
            set 
            {
                // Equality is checked first, so assigning the current value never throws, even if
                // that value is below 2.
                if (filterSize == value)
                {
                    return;
                }
                if (value < 2)
                {
                    throw new ArgumentOutOfRangeException(("FilterSize"), value, "FilteredUpDownVolume.FilterSize: value must be > 1.");
                }
                filterSize = value;
                invalidateCaches();
            }
        }

        public bool HasFilteredVolume(TickType tickType)
        {
            // True when some bucket, or the pending group with aggregation on, reaches the filter
            // size for the type. Total and any other non-directional value use the largest size
            // across all three directions.
            return MaxTickSize(tickType) >= filterSize;
        }

        // Returns volume to be filtered based on TickType.
        public virtual long Volume(TickType tickType, bool filtered)
        {
            // Unfiltered values come from the base totals; filtered ones come from the cached
            // bucket sums.
            return filtered ? GetFilteredVolume(tickType) : Volume(tickType);
        }

        protected long GetFilteredVolume(TickType tickType)
        {
             // Sums bucket volume for sizes at or above FilterSize from the map chosen by
             // UseAggregation and caches the per-direction sums until the next invalidation.
             // Example: FilterSize 10 with up buckets 5 (volume 10) and 12 (volume 24) gives 24
             // filtered up volume.
             if (neutralVolumeFiltered == -1)
            {
                neutralVolumeFiltered = 0;
                upVolumeFiltered = 0;
                downVolumeFiltered = 0;

                foreach (VolumeAtTickSize vol in useAggregation ?
                    volumeByTickSizeAggregated.Values : volumeByTickSizeRaw.Values)
                {
                    if (vol.TickSize >= FilterSize)
                    {
                        neutralVolumeFiltered += vol.Volume(TickType.Neutral);
                        upVolumeFiltered += vol.Volume(TickType.Up);
                        downVolumeFiltered += vol.Volume(TickType.Down);
                    }
                }
                // With aggregation on, the pending group counts once its outer size reaches the
                // filter size, and its volume goes to its own direction.
                if (useAggregation && !fAggregatingTick.AggregationCaptured && !fAggregatingTick.IsDefault &&
                    fAggregatingTick.AggregatingVolumeOuter() >= FilterSize)
                {
                    if (fAggregatingTick.TickType == TickType.Up)
                    {
                        upVolumeFiltered += fAggregatingTick.AggregatingVolume;
                    }
                    else if (fAggregatingTick.TickType == TickType.Down)
                    {
                        downVolumeFiltered += fAggregatingTick.AggregatingVolume;
                    }
                    else if (fAggregatingTick.TickType == TickType.Neutral)
                    {
                        neutralVolumeFiltered += fAggregatingTick.AggregatingVolume;
                    }
                }
            }
            // Only the three directions and Total are accepted; Total is the sum of the cached
            // parts, and other values throw.
            if (tickType == TickType.Neutral)
            {
                return neutralVolumeFiltered;
            }
            else if (tickType == TickType.Up)
            {
                return upVolumeFiltered;
            }
            else if (tickType == TickType.Down)
            {
                return downVolumeFiltered;
            }
            else if (tickType != TickType.Total)
            {

                throw new ArgumentException(("FilteredUpDownVolume.getFilteredVolume: Unsupported TickType " + tickType + "."), ("tickType"));
            }
            return neutralVolumeFiltered + upVolumeFiltered + downVolumeFiltered;
        }

        public virtual long Delta(bool filtered)
        {
            // GetFilteredVolume runs first in this left-to-right expression and refreshes the
            // cache, so downVolumeFiltered is current when it is read.
            return filtered ? GetFilteredVolume(TickType.Up) - downVolumeFiltered : Delta();
        }

        // Returns maximum tick size for up ticks, down ticks, neutral ticks, or overall.
        public long MaxTickSize(TickType tickType)
        {
            // Values follow the map chosen by UseAggregation and include the pending group when
            // aggregation is on.
            long upMts, downMts, neutMts;
            GetMts(useAggregation, out upMts, out downMts, out neutMts);
            switch (tickType)
            {
                case TickType.Up:
                    return upMts;
                case TickType.Down:
                    return downMts;
                case TickType.Neutral:
                    return neutMts;
                default:
                    return Math.Max(upMts, Math.Max(downMts, neutMts));
            }
        }

        // Gets average tick size, rounded.
        public void GetAverageTickSize(out long upAts, out long downAts)
        {
            GetAts(useAggregation, out upAts, out downAts);
        }

        // Gets weighted average tick size, rounded.
        public void GetWeightedAverageTickSize(out long upWats, out long downWats)
        {
            GetWats(useAggregation, out upWats, out downWats);
        }
        
        internal void GetMts(bool useAggregation, out long maxUpTickSize, out long maxDownTickSize,
            out long maxNeutralTickSize)
        {
            // A size counts for a direction only if its bucket has volume in that direction, and
            // directions without volume report 0. Example: buckets 3 (up only) and 8 (down only)
            // give up 3, down 8 and neutral 0.
            maxUpTickSize = 0;
            maxDownTickSize = 0;
            maxNeutralTickSize = 0;
            foreach (VolumeAtTickSize vol in useAggregation ? volumeByTickSizeAggregated.Values : volumeByTickSizeRaw.Values)
            {
                if (vol.Volume(TickType.Up) > 0 && vol.TickSize > maxUpTickSize)
                {
                    maxUpTickSize = vol.TickSize;
                }
                if (vol.Volume(TickType.Down) > 0 && vol.TickSize > maxDownTickSize)
                {
                    maxDownTickSize = vol.TickSize;
                }
                if (vol.Volume(TickType.Neutral) > 0 && vol.TickSize > maxNeutralTickSize)
                {
                    maxNeutralTickSize = vol.TickSize;
                }
            }
            // With aggregation on, the pending group's outer size can exceed the stored maximum
            // for its own direction.
            if (useAggregation && !fAggregatingTick.AggregationCaptured && !fAggregatingTick.IsDefault)
            {
                long volumeOuter;
                if (fAggregatingTick.TickType == TickType.Up &&
                    (volumeOuter = fAggregatingTick.AggregatingVolumeOuter()) > maxUpTickSize)
                {
                    maxUpTickSize = volumeOuter;
                }
                else if (fAggregatingTick.TickType == TickType.Down &&
                    (volumeOuter = fAggregatingTick.AggregatingVolumeOuter()) > maxDownTickSize)
                {
                    maxDownTickSize = volumeOuter;
                }
                if (fAggregatingTick.TickType == TickType.Neutral &&
                    (volumeOuter = fAggregatingTick.AggregatingVolumeOuter()) > maxNeutralTickSize)
                {
                    maxNeutralTickSize = volumeOuter;
                }
            }
        }

        // Gets average tick size.
        internal void GetAts(bool useAggregation, out long upAts, out long downAts)
        {
            // Computes the unweighted mean of the distinct sizes that carry volume in each
            // direction; a size with both up and down volume counts on both sides. Example: up
            // buckets 5 and 10 give (5+10)/2 = 7.5, which Math.Round rounds to the even value 8.
            upAts = 0;
            downAts = 0;
            double upDividor = 0;
            double downDividor = 0;
            if (useAggregation)
            {
                // True while the pending group still has to be counted; a stored bucket of the
                // same size and direction clears it, so that size is not counted twice.
                bool upNeced = !fAggregatingTick.AggregationCaptured && !fAggregatingTick.IsDefault;
                foreach (VolumeAtTickSize vol in volumeByTickSizeAggregated.Values)
                {
                    if (vol.Volume(TickType.Up) > 0)
                    {
                        upAts += vol.TickSize;
                        upDividor++;

                        if (vol.Volume(TickType.Down) > 0)
                        {
                            downAts += vol.TickSize;
                            downDividor++;
                        }
                        if (upNeced && vol.TickSize == fAggregatingTick.AggregatingVolumeOuter() && fAggregatingTick.TickType == TickType.Up)
                        {
                            upNeced = false;
                        }
                    }
                    else if (vol.Volume(TickType.Down) > 0)
                    {
                        downDividor++;
                        downAts += vol.TickSize;
                        if (vol.Volume(TickType.Up) > 0)
                        {
                            upAts += vol.TickSize;
                            upDividor++;
                        }
                        if (upNeced && vol.TickSize == fAggregatingTick.AggregatingVolumeOuter() && fAggregatingTick.TickType == TickType.Down)
                        {
                            upNeced = false;
                        }
                    }
                }
                if (upNeced)
                {

                    if (fAggregatingTick.TickType == TickType.Up)
                    {
                        upAts += fAggregatingTick.AggregatingVolumeOuter();
                        upDividor++;
                    }
                    else if (fAggregatingTick.TickType == TickType.Down)
                    {
                        downAts += fAggregatingTick.AggregatingVolumeOuter();
                        downDividor++;
                    }
                }
            }
            else
            {
                foreach (VolumeAtTickSize vol in volumeByTickSizeRaw.Values)
                {
                    if (vol.Volume(TickType.Up) > 0)
                    {
                        upAts += vol.TickSize;
                        upDividor++;

                        if (vol.Volume(TickType.Down) > 0)
                        {
                            downAts += vol.TickSize;
                            downDividor++;
                        }
                    }
                    else if (vol.Volume(TickType.Down) > 0)
                    {
                        downDividor++;
                        downAts += vol.TickSize;
                        if (vol.Volume(TickType.Up) > 0)
                        {
                            upAts += vol.TickSize;
                            upDividor++;
                        }
                    }
                }
            }
            // The long sums are divided by double counters, so the division is not truncated
            // before rounding; a side with no sizes gives 0.
            upAts = upDividor == 0 ? 0 : (long)Math.Round(upAts / upDividor);
            downAts = downDividor == 0 ? 0 : (long)Math.Round(downAts / downDividor);
        }

        // Gets weighted average tick size.
        internal void GetWats(bool useAggregation, out long upWats, out long downWats)
        {
            // Weights each size by its volume's share of the base RawVolume(Total), so neutral
            // volume enlarges the divisor without adding to either result. Example: up buckets 5
            // (volume 10) and 10 (volume 10) with a total of 20 give 5*0.5 + 10*0.5 = 7.5, rounded
            // to 8.
            double totalVolume = RawVolume(TickType.Total);
            if (totalVolume == 0)
            {
                // With no volume there is nothing to weight, and returning here avoids dividing by
                // zero.
                upWats = 0;
                downWats = 0;
                return;
            }
            double upWatsDouble = 0;
            double downWatsDouble = 0;

            if (useAggregation)
            {
                bool upNeeded = !fAggregatingTick.AggregationCaptured && !fAggregatingTick.IsDefault;
                foreach (VolumeAtTickSize vol in volumeByTickSizeAggregated.Values)
                {
                    if (vol.Volume(TickType.Up) > 0)
                    {
                        // When the pending group's outer size matches a stored bucket of its
                        // direction, its volume joins that bucket's weight, and only once.
                        if (upNeeded && fAggregatingTick.TickType == TickType.Up && vol.TickSize == fAggregatingTick.AggregatingVolumeOuter())
                        {
                            upWatsDouble += vol.TickSize * ((vol.Volume(TickType.Up) + fAggregatingTick.AggregatingVolume) / totalVolume);
                            upNeeded = false;
                        }
                        else
                        {
                            upWatsDouble += vol.TickSize * (vol.Volume(TickType.Up) / totalVolume);
                        }
                    }
                    if (vol.Volume(TickType.Down) > 0)
                    {
                        if (upNeeded && fAggregatingTick.TickType == TickType.Down && vol.TickSize == fAggregatingTick.AggregatingVolumeOuter())
                        {
                            downWatsDouble += vol.TickSize * ((vol.Volume(TickType.Down) + fAggregatingTick.AggregatingVolume) / totalVolume);
                            upNeeded = false;
                        }
                        else
                        {
                            downWatsDouble += vol.TickSize * (vol.Volume(TickType.Down) / totalVolume);
                        }
                    }
                }
                // No matching bucket was found, so the pending group contributes at its own outer
                // size.
                if (upNeeded)
                {
                    if (fAggregatingTick.TickType == TickType.Up)
                    {
                        upWatsDouble += fAggregatingTick.AggregatingVolumeOuter() * (fAggregatingTick.AggregatingVolume / totalVolume);
                    }
                    else if (fAggregatingTick.TickType == TickType.Down)
                    {
                        downWatsDouble += fAggregatingTick.AggregatingVolumeOuter() * (fAggregatingTick.AggregatingVolume / totalVolume);
                    }
                }
            }
            else
            {
                foreach (VolumeAtTickSize vol in volumeByTickSizeRaw.Values)
                {
                    if (vol.Volume(TickType.Up) > 0)
                    {
                        upWatsDouble += vol.TickSize * (vol.Volume(TickType.Up) / totalVolume);
                    }
                    if (vol.Volume(TickType.Down) > 0)
                    {
                        downWatsDouble += vol.TickSize * (vol.Volume(TickType.Down) / totalVolume);
                    }
                }
            }
            upWats = (long)Math.Round(upWatsDouble);
            downWats = (long)Math.Round(downWatsDouble);
        }

        internal override void Clear()
        {
            volumeByTickSizeRaw.Clear();
            volumeByTickSizeAggregated.Clear();
            // Resets the pending group as well, so no stale group is added to later queries.
            fAggregatingTick.Reset();
            invalidateCaches();
            maxPenetratedDownTickSize = 0;
            maxPenetratedUpTickSize = 0;
            base.Clear();
        }

        internal override void Clear(TickType tickType)
        {
            if (tickType == TickType.Total)
            {
                Clear();
                return;
            }

            // Empty sizes are collected first and removed after the loop, because a Dictionary
            // cannot be changed while its values are being enumerated.
            List<long> emptyTicks = new List<long>();
            foreach (VolumeAtTickSize vol in volumeByTickSizeRaw.Values)
            {
                vol.Clear(tickType);
                if (vol.Volume(TickType.Total) == 0)
                {
                    emptyTicks.Add(vol.TickSize);
                }
            }
            foreach (long ticks in emptyTicks)
            {
                volumeByTickSizeRaw.Remove(ticks);
            }
            emptyTicks.Clear();
            foreach (VolumeAtTickSize vol in volumeByTickSizeAggregated.Values)
            {
                vol.Clear(tickType);
                if (vol.Volume(TickType.Total) == 0)
                {
                    emptyTicks.Add(vol.TickSize);
                }
            }
            foreach (long ticks in emptyTicks)
            {
                volumeByTickSizeAggregated.Remove(ticks);
            }
            // The pending group is discarded only when it belongs to the cleared direction.
            if (fAggregatingTick.TickType == tickType)
            {
                fAggregatingTick.Reset();
            }
            base.Clear(tickType);
            // A penetrated maximum resets only when its direction has no volume left.
            if (Volume(TickType.Down) == 0)
            {
                maxPenetratedDownTickSize = 0;
            }
            if (Volume(TickType.Up) == 0)
            {
                maxPenetratedUpTickSize = 0;
            }
            invalidateCaches();
        }

        internal override UpDownVolume Clone()
        {
            return new FilteredUpDownVolume(this);
        }

        public override string ToString()
        {
            // Lists the sizes of the map chosen by UseAggregation, followed by the pending group's
            // outer size when aggregation is on.
            StringBuilder builder = new StringBuilder("AggregatingFilteredUpDownVolume[FilterSize=");
            builder.Append(filterSize).Append(",UseAggregation=").Append(useAggregation).
                Append(", MaxPenetratedTickSize(Up)=").Append(maxPenetratedUpTickSize).
                Append(", MaxPenetratedTickSize(Down)=").Append(maxPenetratedDownTickSize).
                Append(" TickSizes=[");
            // cnt starts at 1 so that separators go only between entries.
            int cnt = 1;
            foreach (long volume in (useAggregation ? volumeByTickSizeAggregated : volumeByTickSizeRaw).Keys)
            {
                if (cnt > 1)
                {
                    builder.Append(", ");
                }
                builder.Append(volume.ToString());
                ++cnt;
            }
            if (useAggregation && !fAggregatingTick.AggregationCaptured && !fAggregatingTick.IsDefault)
            {
                if (cnt > 1)
                {
                    builder.Append(", ");
                }
                builder.Append(fAggregatingTick.AggregatingVolumeOuter().ToString());
            }
            return builder.Append("],").Append(Environment.NewLine).Append("    base: ").
                Append(base.ToString()).Append("]").ToString();
        }

        /// <summary>
        /// One bucket of up, down and neutral volume for a single tick size; the size is fixed at
        /// construction and serves as the dictionary key.
        /// </summary>
        internal class VolumeAtTickSize : UpDownVolume
        {
            private long tickSize;

            internal VolumeAtTickSize(long tickSize)
            {
                this.tickSize = tickSize;
            }

            protected VolumeAtTickSize(VolumeAtTickSize clone) : base(clone)
            {
                tickSize = clone.tickSize;
            }

            internal long TickSize
            {
                get { return tickSize; }
            }

            internal override UpDownVolume Clone()
            {
                return new VolumeAtTickSize(this);
            }

            public override string ToString()
            {
                return "VolumeAtTickSize[TickSize=" + tickSize + ", base: " + base.ToString() + "]";
            }
        }

        /// <summary>
        /// The pending aggregating group, bound to one FilteredUpDownVolume whose aggregated map
        /// and penetrated maxima it updates.
        /// </summary>
        private class FAggregatingTick : AggregatingTick
        {
            FilteredUpDownVolume filteredUpDownVolume;

            internal FAggregatingTick(FilteredUpDownVolume filteredUpDownVolume)
            {
                this.filteredUpDownVolume = filteredUpDownVolume;
            }

            protected FAggregatingTick(FilteredUpDownVolume filteredUpDownVolume, FAggregatingTick clone, bool copyParent) :
                base(clone, copyParent)
            {
                this.filteredUpDownVolume = filteredUpDownVolume;
            }

            protected override void OnCaptureAggregation()
            {
                // On capture, the finished group is booked into the owner's aggregated map at its
                // outer size with its full volume. Example: a non-default up group of volume 6
                // with outer size 15 adds 6 up volume to bucket 15 and, since 15 > 6, raises
                // maxPenetratedUpTickSize to at least 15.
                long volumeOuter = AggregatingVolumeOuter();
                VolumeAtTickSize vol;
                if (!filteredUpDownVolume.volumeByTickSizeAggregated.TryGetValue(volumeOuter, out vol))
                {
                    vol = new VolumeAtTickSize(volumeOuter);
                    filteredUpDownVolume.volumeByTickSizeAggregated.Add(volumeOuter, vol);
                }
                vol.AddVolume(TickType, AggregatingVolume);
                if (!IsDefault && volumeOuter > AggregatingVolume)
                {
                    if (TickType == TickType.Up)
                    {
                        filteredUpDownVolume.maxPenetratedUpTickSize = Math.Max(filteredUpDownVolume.maxPenetratedUpTickSize, volumeOuter);
                    }
                    else if (TickType == TickType.Down)
                    {
                        filteredUpDownVolume.maxPenetratedDownTickSize = Math.Max(filteredUpDownVolume.maxPenetratedDownTickSize, volumeOuter);
                    }
                }
            }

            protected override void OnAggregatingVolumeOuterChanged(long priorAggregatingVolumeOuter)
            {
                // Changes in outer size matter only in aggregated mode, where the pending group
                // feeds the filtered totals.
                if (filteredUpDownVolume.UseAggregation)
                {
                    filteredUpDownVolume.invalidateCaches();
                    // Fires the hook only when the outer size crosses the filter size upward, not
                    // on every later growth.
                    if (AggregatingVolumeOuter() >= filteredUpDownVolume.FilterSize &&
                        priorAggregatingVolumeOuter < filteredUpDownVolume.FilterSize)
                    {
                        filteredUpDownVolume.OnAggregatingVolumeOuterChanged();
                    }
                }
            }

            internal FAggregatingTick Clone(FilteredUpDownVolume filteredUpDownVolume)
            {
                // Copy bound to the given owner; it passes true to the base copy constructor,
                // while CloneUnWatched passes false.
                return new FAggregatingTick(filteredUpDownVolume, this, true);
            }

            internal FAggregatingTick CloneUnWatched(FilteredUpDownVolume filteredUpDownVolume)
            {
                return new FAggregatingTick(filteredUpDownVolume, this, false);
            }
        }
            
    }
}
