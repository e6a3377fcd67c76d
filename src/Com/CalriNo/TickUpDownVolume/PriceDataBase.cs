/*
 * Keeps the order-flow volume of one price level together with its price, its marker flags and a
 * cached true auction delta that also draws on the neighbouring levels. Every add, remove and
 * clear resets the cache of this level and of the neighbour that reads the changed side, so the
 * next GetTrueAuctionDelta call recomputes from current volumes. Removals run the base update
 * first, then drop marker flags for each side that has been emptied. Neighbours come from
 * GetPriceDirectlyAboveOrBelow, which returns null here, so a plain instance counts only its own
 * volume.
 */
using System;

using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
    {
    internal class PriceDataBase : OfFilteredUpDownVolume, IMarkable<PriceMarkers, PriceDataBase, IPriceMarkerStrategyType>, IAtPriceObject, ITrueAuctionDelta
        {
        #region PriceData Private Variables

        /// <summary>
        /// Bound to this instance; the clone constructor builds a new one rather than copying it,
        /// so a clone always starts with a stale cache.
        /// </summary>
        TrueAuctionDelta trueAuctionDelta;

        #endregion

        #region PriceData Constructors

        internal PriceDataBase(double price, long filterSize, bool useAggregation, AbsorbedVolumePolicy absorbedVolumePolicy)
            : base(filterSize, useAggregation, absorbedVolumePolicy)
            {
            trueAuctionDelta = new TrueAuctionDelta(this);
            Price = price;
            Markers = new PriceMarkers();
            }

        /// <summary>
        /// Volume and absorbed counts are copied by the base clone constructor. Markers are copied
        /// through PriceMarkers.Clone only when copyMarkers is true; otherwise the clone gets an
        /// empty set.
        /// </summary>
        protected PriceDataBase(PriceDataBase clone, bool copyMarkers)
            : base(clone)
            {
            trueAuctionDelta = new TrueAuctionDelta(this);
            Price = clone.Price;
            if (copyMarkers)
                Markers = clone.Markers.Clone();
            else
                Markers = new PriceMarkers();
            }

        #endregion

        #region Bridge.Net

        /// <summary>Gets the price (e.g. 5.06) of this item.</summary>
        public double Price { get; private set; }

        #endregion

        #region Markable Implementation

        /// <summary>
        /// Gets the flags object holding the differing PriceMarkerFlags applied to this object.
        /// </summary>
        public PriceMarkers Markers
            {
            get; private set;
            }

        #endregion

        #region ITrueAuctionDelta Implementation

        /// <summary>
        /// All three overloads delegate to the cache, which recomputes when it has been invalidated
        /// or when the policy differs from the one last computed.
        /// </summary>
        public long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out long totalTrueAuctionDeltaVolume)
            {
            return trueAuctionDelta.GetTrueAuctionDelta(absorbedVolumePolicy, out totalTrueAuctionDeltaVolume);
            }

        public long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out long upVolume, out long downVolume)
            {
            return trueAuctionDelta.GetTrueAuctionDelta(absorbedVolumePolicy, out upVolume, out downVolume);
            }
        public long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out double deltaBuySellPercent)
            {
            return trueAuctionDelta.GetTrueAuctionDelta(absorbedVolumePolicy, out deltaBuySellPercent);
            }


        #endregion

        #region UpDownVolume Adding

        /// <summary>
        /// Invalidates before adding so neither this level nor the affected neighbour can return a
        /// value computed from the old volume; Neutral volume leaves the cache valid because the
        /// calculation never reads it.
        /// </summary>
        internal override void AddVolume(TickType tickType, long volume)
            {
            trueAuctionDelta.Invalidate(tickType);
            base.AddVolume(tickType, volume);
            }
        internal override void AddTick(AggregatingTick aggregatingTick)
            {
            trueAuctionDelta.Invalidate(aggregatingTick.TickType);
            base.AddTick(aggregatingTick);
            }

        /// <summary>
        /// Only a source with raw volume resets the cache. The base call type-checks and may
        /// redispatch to the more specific virtual overload below, which resets again; that is
        /// harmless because resetting only sets a sentinel.
        /// </summary>
        internal override void AddAllVolume(UpDownVolume upDownVolume)
            {
            if (upDownVolume.RawVolume(TickType.Total) > 0)
                trueAuctionDelta.Invalidate(TickType.Total);
            base.AddAllVolume(upDownVolume);
            }
        internal override void AddAllVolume(FilteredUpDownVolume filteredUpDownVolume)
            {
            if (filteredUpDownVolume.RawVolume(TickType.Total) > 0)
                trueAuctionDelta.Invalidate(TickType.Total);
            base.AddAllVolume(filteredUpDownVolume);
            }
        internal override bool AddAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume)
            {
            if (tickInfoFilteredUpDownVolume.RawVolume(TickType.Total) > 0)
                trueAuctionDelta.Invalidate(TickType.Total);
            return base.AddAllVolume(tickInfoFilteredUpDownVolume);
            }
        internal override bool AddAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume)
            {
            if (ofFilteredUpDownVolume.RawVolume(TickType.Total) > 0)
                trueAuctionDelta.Invalidate(TickType.Total);
            return base.AddAllVolume(ofFilteredUpDownVolume);
            }

        #endregion

        #region UpDownVolume Removing

        /// <summary>
        /// The base removal runs first so updateMarkersAfterRemoveAllVolume sees the reduced
        /// volumes; a source with no raw volume changes nothing and is skipped.
        /// </summary>
        internal override void RemoveAllVolume(UpDownVolume upDownVolume)
            {
            base.RemoveAllVolume(upDownVolume);
            if (upDownVolume.RawVolume(TickType.Total) > 0)
                {
                trueAuctionDelta.Invalidate(TickType.Total);
                updateMarkersAfterRemoveAllVolume();
                }
            }
        internal override void RemoveAllVolume(FilteredUpDownVolume filteredUpDownVolume)
            {
            base.RemoveAllVolume(filteredUpDownVolume);
            if (filteredUpDownVolume.RawVolume(TickType.Total) > 0)
                {
                trueAuctionDelta.Invalidate(TickType.Total);
                updateMarkersAfterRemoveAllVolume();
                }
            }
        internal override void RemoveAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume)
            {
            base.RemoveAllVolume(tickInfoFilteredUpDownVolume);
            if (tickInfoFilteredUpDownVolume.RawVolume(TickType.Total) > 0)
                {
                trueAuctionDelta.Invalidate(TickType.Total);
                updateMarkersAfterRemoveAllVolume();
                }
            }
        internal override void RemoveAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume)
            {
            base.RemoveAllVolume(ofFilteredUpDownVolume);
            if (ofFilteredUpDownVolume.RawVolume(TickType.Total) > 0)
                {
                trueAuctionDelta.Invalidate(TickType.Total);
                updateMarkersAfterRemoveAllVolume();
                }
            }

        /// <summary>
        /// Drops all markers once the level has no raw volume; otherwise removes only the flags
        /// tied to each side whose raw volume is now zero, e.g. removing all Down volume while Up
        /// remains clears only the Down-side flags.
        /// </summary>
        void updateMarkersAfterRemoveAllVolume()
            {
            // see if the price has no volume
            if (RawVolume(TickType.Total) == 0)
                Markers.Clear();
            else
                {
                // clear any price facing or auction flags
                if (RawVolume(TickType.Up) == 0)
                    Markers.RemoveAllFlags(PriceMarkers.GetFlagsThatApplyTo(TickType.Up, true));
                if (RawVolume(TickType.Down) == 0)
                    Markers.RemoveAllFlags(PriceMarkers.GetFlagsThatApplyTo(TickType.Down, true));
                if (RawVolume(TickType.Neutral) == 0)
                    Markers.RemoveAllFlags(PriceMarkers.GetFlagsThatApplyTo(TickType.Neutral, true));
                }
            }

        #endregion

        #region Clearing

        /// <summary>
        /// Resets this cache and both neighbours' and drops every marker before the base zeroes the
        /// volumes and absorbed counts.
        /// </summary>
        internal override void Clear()
            {
            trueAuctionDelta.Invalidate(TickType.Total);
            Markers.Clear();
            base.Clear();
            }
        /// <summary>
        /// Clearing Total wipes all markers, while any other side removes only the flags tied to
        /// it; for Neutral the cache stays valid because Invalidate ignores that side.
        /// </summary>
        internal override void Clear(TickType tickType)
            {
            trueAuctionDelta.Invalidate(tickType);
            if (tickType == TickType.Total)
                Markers.Clear();
            else
                // clear any price facing or auction flags
                Markers.RemoveAllFlags(PriceMarkers.GetFlagsThatApplyTo(tickType, true));
            base.Clear(tickType);
            }

        #endregion

        #region Cloning

        /// <summary>
        /// The plain clone drops markers; Clone(true) keeps them.
        /// </summary>
        internal override UpDownVolume Clone()
            {
            return new PriceDataBase(this, false);
            }

        internal virtual PriceDataBase Clone(bool copyMarkers)
            {
            return new PriceDataBase(this, copyMarkers);
            }

        #endregion

        public override string ToString()
            {
            return "PriceDataBase["
                + "Price=" + Price + ", "
                + "Markers=" + Markers + ","
                + Environment.NewLine + "    base: " + base.ToString() + "]";
            }

        #region TrueAuctionDelta

        /// <summary>
        /// Lazily computed true auction delta for the parent level, adding the opposing volume of
        /// the two neighbouring levels to the parent's own buying and selling.
        /// </summary>
        class TrueAuctionDelta
            {
            #region Private Variables

            protected readonly PriceDataBase parent;

            /// <summary>
            /// long.MinValue marks the cache as stale; cacheTrueAuctionDelta overwrites it with a
            /// sum of Math.Abs values.
            /// </summary>
            long totalTrueAuctionDeltaVolume = long.MinValue;
            long tadUpVolume, tadDownVolume;
            /// <summary>
            /// Policy the cached values were computed with; a call with a different policy
            /// recomputes, so alternating policies recompute on every call.
            /// </summary>
            AbsorbedVolumePolicy absorbedVolumePolicy;

            #endregion

            #region Constructor

            internal TrueAuctionDelta(PriceDataBase parent)
                {
                this.parent = parent;
                }

            #endregion

            #region Invalidating

            void invalidate()
                {
                totalTrueAuctionDeltaVolume = long.MinValue;
                }
            /// <summary>
            /// Resets this level, then Up or Total resets the neighbour returned for false and Down
            /// or Total the one returned for true; cacheTrueAuctionDelta reads Up volume from its
            /// true-side neighbour and Down volume from its false-side neighbour.
            /// </summary>
            internal void Invalidate(TickType tickType)
                {
                // Neutral doesn't affect anything
                if (tickType == TickType.Neutral)
                    return;

                // first, invalidate this price
                invalidate();

                // next, invalidate neighbors that depend on this one as well
                if (tickType == TickType.Up || tickType == TickType.Total)
                    {
                    // The cast to PriceData means a neighbour of any other type, or none, is
                    // skipped.
                    var priceAbove = parent.GetPriceDirectlyAboveOrBelow(false) as PriceData;
                    if (priceAbove != null)
                        priceAbove.trueAuctionDelta.invalidate();
                    }
                if (tickType == TickType.Down || tickType == TickType.Total)
                    {
                    var priceBelow = parent.GetPriceDirectlyAboveOrBelow(true) as PriceData;
                    if (priceBelow != null)
                        priceBelow.trueAuctionDelta.invalidate();
                    }
                }

            #endregion

            #region Cache Management

            /// <summary>
            /// Example: own buying 10 and selling 4, Up volume 6 at the true-side neighbour and
            /// Down volume 3 at the false-side neighbour give tadUp 10 + 6 = 16, tadDown 4 + 3 = 7,
            /// delta 9, and total |6 - 4| + |10 - 3| = 9. A missing neighbour counts as 0.
            /// </summary>
            void cacheTrueAuctionDelta()
                {
                // find the absorbed volume
                long absorbedBelow, absorbedAbove;
                IOfFilteredDelta otherPrice;
                // Neighbour and own volumes are all read through GetOfVolume with the same cached
                // policy, so absorbed contracts are treated alike on all three.
                if ((otherPrice = parent.GetPriceDirectlyAboveOrBelow(true)) != null)
                    absorbedBelow = otherPrice.GetOfVolume(TickType.Up, absorbedVolumePolicy);
                else
                    absorbedBelow = 0;
                if ((otherPrice = parent.GetPriceDirectlyAboveOrBelow(false)) != null)
                    absorbedAbove = otherPrice.GetOfVolume(TickType.Down, absorbedVolumePolicy);
                else
                    absorbedAbove = 0;

                // get the total volume at this price
                long thisTotalBuying = parent.GetOfVolume(TickType.Up, absorbedVolumePolicy);
                long thisTotalSelling = parent.GetOfVolume(TickType.Down, absorbedVolumePolicy);

                // get the total volume, adding opposing side to their side
                totalTrueAuctionDeltaVolume = Math.Abs(absorbedBelow - thisTotalSelling) + Math.Abs(thisTotalBuying - absorbedAbove);
                // add to either side
                tadUpVolume = thisTotalBuying + absorbedBelow;
                tadDownVolume = thisTotalSelling + absorbedAbove;
                }
            internal long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out long totalTrueAuctionDeltaVolume)
                {
                // The field is set before recomputing because cacheTrueAuctionDelta reads the
                // stored policy, not the argument.
                if (this.totalTrueAuctionDeltaVolume == long.MinValue || this.absorbedVolumePolicy != absorbedVolumePolicy)
                    {
                    // cache and then return
                    this.absorbedVolumePolicy = absorbedVolumePolicy;
                    cacheTrueAuctionDelta();
                    }
                totalTrueAuctionDeltaVolume = this.totalTrueAuctionDeltaVolume;
                // The delta is the cached up minus down, e.g. 16 - 7 = 9, while the out total
                // comes from the separate absolute-value sum.
                return tadUpVolume - tadDownVolume;
                }
            internal long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out long upVolume, out long downVolume)
                {
                if (totalTrueAuctionDeltaVolume == long.MinValue ||this.absorbedVolumePolicy != absorbedVolumePolicy)
                    {
                    // cache and then return
                    this.absorbedVolumePolicy = absorbedVolumePolicy;
                    cacheTrueAuctionDelta();
                    }
                upVolume = tadUpVolume;
                downVolume = tadDownVolume;
                return tadUpVolume - tadDownVolume;
                }
            internal long GetTrueAuctionDelta(AbsorbedVolumePolicy absorbedVolumePolicy, out double deltaBuySellPercent)
                {
                if (totalTrueAuctionDeltaVolume == long.MinValue || this.absorbedVolumePolicy != absorbedVolumePolicy)
                    {
                    // cache and then return
                    this.absorbedVolumePolicy = absorbedVolumePolicy;
                    cacheTrueAuctionDelta();
                    }
                // The percent is recomputed on each call from the cached delta and the sum of both
                // sides, e.g. 9 and 23 in the example above.
                deltaBuySellPercent = VolumeUtil.GetDeltaBuySellPercent(tadUpVolume - tadDownVolume, tadUpVolume + tadDownVolume);
                return tadUpVolume - tadDownVolume;
                }

            #endregion
            }

        #endregion
        }
    }
