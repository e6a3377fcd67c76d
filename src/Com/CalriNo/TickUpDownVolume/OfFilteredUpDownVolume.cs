using System;
using System.Linq;

using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
    {
    internal class OfFilteredUpDownVolume : TickInfoFilteredUpDownVolume, IOfDelta, IOfFilteredDelta
        {
        #region Bridge.Net

        /// <summary>
        /// Computes buying volume under a policy. For buying, AbsorbedOffers is the same side and
        /// AbsorbedBids is the opposite side. GetOfSellingFor is the exact mirror, so a change here
        /// needs the matching change there. An unknown policy throws.
        /// </summary>
        internal static long GetOfBuyingFor<T>(T iOfDelta, AbsorbedVolumePolicy policy)
            where T : UpDownVolume, IOfDelta
            {
            // first, handle everything that only requires a fast call to UpDownVolume

            if (policy == AbsorbedVolumePolicy.IgnoreAbsorbedContracts)
                // microstructure order flow without any absorption calculations
                return iOfDelta.RawVolume(TickType.Up);
            // Clamped at zero, so raw up 10 with 12 absorbed offers gives 0, not -2.
            if (policy == AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice)
                // remove the absorbed contracts at this price
                return Math.Max(0, iOfDelta.RawVolume(TickType.Up) - iOfDelta.AbsorbedOffers);
            if (policy == AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice)
                // add the absorbed contracts at this price
                return iOfDelta.RawVolume(TickType.Up) + iOfDelta.AbsorbedBids;

            // add the absorbed volume of the neighbouring price
            if (policy == AbsorbedVolumePolicy.AddAbsorbedContractsAtAuction)
                {
                // get the price directly above or below this price depending on buy or sell
                var otherPrice = iOfDelta is IOfFilteredDelta ? ((IOfFilteredDelta)iOfDelta).GetPriceDirectlyAboveOrBelow(false) : null;
                // Null comes both from a missing neighbour and from a type that is not
                // IOfFilteredDelta. Buying asks for the neighbour with false and selling asks with
                // true. With no neighbour, a price object gets raw volume only. Any other object
                // gets the same result as AddAbsorbedContractsAtPrice.
                if (otherPrice != null)
                    {
                    // we found another price, so return the total
                    return iOfDelta.RawVolume(TickType.Up) + otherPrice.AbsorbedBids;
                    }
                else if (iOfDelta is IAtPriceObject)
                    {
                    // has no other price above or below
                    // return the base value, do not add in the absorbed.
                    return iOfDelta.RawVolume(TickType.Up);
                    }
                else
                    {
                    // has no other price, and is not a price object
                    // return the base value with the absorbed.
                    return iOfDelta.RawVolume(TickType.Up) + iOfDelta.AbsorbedBids;
                    }
                }

            // The same side for buying is AbsorbedOffers, the count that up ticks feed.
            if (policy == AbsorbedVolumePolicy.IncreaseImbalance)
                // add the absorbed contracts of the same side
                return iOfDelta.RawVolume(TickType.Up) + iOfDelta.AbsorbedOffers;
            // Returns AbsorbedBids alone and ignores raw volume, so the result can be nonzero
            // where no buying traded.
            if (policy == AbsorbedVolumePolicy.AbsorptionOnly)
                // only the absorbed contracts
                return iOfDelta.AbsorbedBids;
            if (policy == AbsorbedVolumePolicy.AbsorptionOnlyInReverse)
                // only the absorbed contracts of the other side
                return iOfDelta.AbsorbedOffers;

            throw new ArgumentException("OfFilteredUpDownVolume.GetOfBuyingFor: Unsupported AbsorbedVolumePolicy " + policy + ".",
                "absorbedVolumePolicy");
            }

        internal static long GetOfSellingFor<T>(T iOfDelta, AbsorbedVolumePolicy policy)
            where T : UpDownVolume, IOfDelta
            {
            // first, handle everything that only requires a fast call to UpDownVolume

            if (policy == AbsorbedVolumePolicy.IgnoreAbsorbedContracts)
                // microstructure order flow without any absorption calculations
                return iOfDelta.RawVolume(TickType.Down);
            if (policy == AbsorbedVolumePolicy.SubtractAbsorbedContractsAtPrice)
                // remove the absorbed contracts at this price
                return Math.Max(0, iOfDelta.RawVolume(TickType.Down) - iOfDelta.AbsorbedBids);
            if (policy == AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice)
                // add the absorbed contracts at this price
                return iOfDelta.RawVolume(TickType.Down) + iOfDelta.AbsorbedOffers;

            // add the absorbed volume of the neighbouring price
            if (policy == AbsorbedVolumePolicy.AddAbsorbedContractsAtAuction)
                {
                // get the price directly above or below (opposite to what we are adding back)
                var otherPrice = (iOfDelta is IOfFilteredDelta)
                    ? ((IOfFilteredDelta)iOfDelta).GetPriceDirectlyAboveOrBelow(true) : null;

                if (otherPrice != null)
                    {
                    // we found another price, so return the total
                    return iOfDelta.RawVolume(TickType.Down) + otherPrice.AbsorbedOffers;
                    }
                else if (iOfDelta is IAtPriceObject)
                    {
                    // has no other price above or below
                    // return the base value, do not add in the absorbed.
                    return iOfDelta.RawVolume(TickType.Down);
                    }
                else
                    {
                    // has no other price, and is not a price object
                    // return the base value with the absorbed.
                    return iOfDelta.RawVolume(TickType.Down) + iOfDelta.AbsorbedOffers;
                    }}
            if (policy == AbsorbedVolumePolicy.IncreaseImbalance)
                // add the absorbed contracts of the same side
                return iOfDelta.RawVolume(TickType.Down) + iOfDelta.AbsorbedBids;

            if (policy == AbsorbedVolumePolicy.AbsorptionOnly)
                // only the absorbed contracts
                return iOfDelta.AbsorbedOffers;
            if (policy == AbsorbedVolumePolicy.AbsorptionOnlyInReverse)
                // only the absorbed contracts of the other side
                return iOfDelta.AbsorbedBids;

            throw new ArgumentException("OfFilteredUpDownVolume.GetOfSellingFor: Unsupported AbsorbedVolumePolicy " + policy + ".",
                "absorbedVolumePolicy");
            }

        internal static long GetOfVolumeFor<T>(T iOfDelta, TickType tickType, AbsorbedVolumePolicy policy)
            where T : UpDownVolume, IOfDelta
            {
            if (tickType == TickType.Total)
                {
                // Total is rebuilt from neutral plus the policy-adjusted buying and selling, so it
                // can differ from RawVolume(Total). For example, take neutral 2, up 10, down 7, 3
                // absorbed bids and 1 absorbed offer under AddAbsorbedContractsAtPrice: 2 + 13 + 8
                // = 23 against a raw 19.
                return iOfDelta.RawVolume(TickType.Neutral) + GetOfBuyingFor<T>(iOfDelta, policy) + GetOfSellingFor<T>(iOfDelta, policy);
                }
            if (tickType == TickType.Up)
                return GetOfBuyingFor<T>(iOfDelta, policy);
            if (tickType == TickType.Down)
                return GetOfSellingFor<T>(iOfDelta, policy);
            // No policy ever adjusts neutral volume.
            if (tickType == TickType.Neutral)
                return iOfDelta.RawVolume(TickType.Neutral);

            throw new ArgumentException("OfFilteredUpDownVolume.GetOfVolumeFor: Unsupported TickType " + tickType + ".",
                "tickType");
            }

        internal static long GetOfDeltaFor<T>(T iOfDelta, AbsorbedVolumePolicy policy)
            where T : UpDownVolume, IOfDelta
            {
            // With the numbers above, the delta is 13 - 8 = 5 against a raw 10 - 7 = 3.
            return GetOfBuyingFor<T>(iOfDelta, policy) - GetOfSellingFor<T>(iOfDelta, policy);
            }

        #endregion

        #region OfFilteredUpDownVolume Constructors

        internal OfFilteredUpDownVolume(long filterSize, bool useAggregation, AbsorbedVolumePolicy absorbedVolumePolicy)
            : base(filterSize, useAggregation)
            {
            AbsorbedVolumePolicy = absorbedVolumePolicy;
            }

        /// <summary>
        /// Copies the absorbed counts and the policy alongside the base copy, so the clone reads
        /// the same under every policy.
        /// </summary>
        protected OfFilteredUpDownVolume(OfFilteredUpDownVolume clone)
            : base(clone)
            {
            AbsorbedBids = clone.AbsorbedBids;
            AbsorbedOffers = clone.AbsorbedOffers;
            AbsorbedVolumePolicy = clone.AbsorbedVolumePolicy;
            }

        #endregion

        #region UpDownVolume Adding

        /// <summary>
        /// Up ticks count their absorbed volume as absorbed offers and down ticks count theirs as
        /// absorbed bids. Neutral ticks add none. Every policy in GetOfBuyingFor and
        /// GetOfSellingFor depends on this pairing, and Clear(TickType) undoes it one side at a
        /// time.
        /// </summary>
        internal override void AddTick(AggregatingTick aggregatingTick)
            {
            // add the absorbed contracts
            if (aggregatingTick.TickType == TickType.Up)
                AbsorbedOffers += aggregatingTick.AbsorbedVolume;
            else if (aggregatingTick.TickType == TickType.Down)
                AbsorbedBids += aggregatingTick.AbsorbedVolume;
            // call into the base class
            base.AddTick(aggregatingTick);
            }

        /// <summary>
        /// The cast selects the OfFilteredUpDownVolume overload, which also merges the absorbed
        /// counts. Without the cast this call would resolve to itself and recurse. The next two
        /// overloads dispatch the same way, and any other type contributes only its base volume.
        /// </summary>
        internal override void AddAllVolume(UpDownVolume upDownVolume)
            {
            // type check
            if (upDownVolume is OfFilteredUpDownVolume)
                AddAllVolume((OfFilteredUpDownVolume)upDownVolume);
            else
                base.AddAllVolume(upDownVolume);
            }
        internal override void AddAllVolume(FilteredUpDownVolume filteredUpDownVolume)
            {
            // type check
            if (filteredUpDownVolume is OfFilteredUpDownVolume)
                AddAllVolume((OfFilteredUpDownVolume)filteredUpDownVolume);
            else
                base.AddAllVolume(filteredUpDownVolume);
            }
        internal override bool AddAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume)
            {
            // type check
            if (tickInfoFilteredUpDownVolume is OfFilteredUpDownVolume)
                return AddAllVolume((OfFilteredUpDownVolume)tickInfoFilteredUpDownVolume);
            return base.AddAllVolume(tickInfoFilteredUpDownVolume);
            }

        /// <summary>
        /// The absorbed counts are added first, whatever the base merge then returns.
        /// </summary>
        internal virtual bool AddAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume)
            {
            // record the absorbed contracts
            AbsorbedBids += ofFilteredUpDownVolume.AbsorbedBids;
            AbsorbedOffers += ofFilteredUpDownVolume.AbsorbedOffers;

            // record the rest of the volume
            return base.AddAllVolume(ofFilteredUpDownVolume);
            }

        #endregion

        #region UpDownVolume Removing

        internal override void RemoveAllVolume(UpDownVolume upDownVolume)
            {
            // type check
            if (upDownVolume is OfFilteredUpDownVolume)
                RemoveAllVolume((OfFilteredUpDownVolume)upDownVolume);
            else
                base.RemoveAllVolume(upDownVolume);
            }
        internal override void RemoveAllVolume(FilteredUpDownVolume filteredUpDownVolume)
            {
            // type check
            if (filteredUpDownVolume is OfFilteredUpDownVolume)
                RemoveAllVolume((OfFilteredUpDownVolume)filteredUpDownVolume);
            else
                base.RemoveAllVolume(filteredUpDownVolume);
            }
        internal override void RemoveAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume)
            {
            // type check
            if (tickInfoFilteredUpDownVolume is OfFilteredUpDownVolume)
                RemoveAllVolume((OfFilteredUpDownVolume)tickInfoFilteredUpDownVolume);
            else
                base.RemoveAllVolume(tickInfoFilteredUpDownVolume);
            }

        /// <summary>
        /// Each absorbed count is clamped at zero, which keeps the non-negative rule stated on the
        /// properties. For example, 5 offers minus 8 gives 0.
        /// </summary>
        internal virtual void RemoveAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume)
            {
            // remove the data
            base.RemoveAllVolume(ofFilteredUpDownVolume);

            // remove the absorbed contracts
            AbsorbedOffers = Math.Max(0, AbsorbedOffers - ofFilteredUpDownVolume.AbsorbedOffers);
            AbsorbedBids = Math.Max(0, AbsorbedBids - ofFilteredUpDownVolume.AbsorbedBids);
            }

        #endregion

        #region Deltas

        /// <summary>
        /// Volume and Delta always read through the stored AbsorbedVolumePolicy, whereas
        /// GetOfVolume and GetOfDelta take the policy per call.
        /// </summary>
        public override long Volume(TickType tickType)
            {
            return GetOfVolumeFor<OfFilteredUpDownVolume>(this, tickType, AbsorbedVolumePolicy);
            }

        public override long Delta()
            {
            return GetOfDeltaFor<OfFilteredUpDownVolume>(this, AbsorbedVolumePolicy);
            }

        #endregion

        #region IOfDelta Implementation

        /// <summary>Gets the sum of absorbed offers; Not a negative value.</summary>
        public virtual long AbsorbedOffers
            {
            get; private set;
            }
        /// <summary>Gets the sum of absorbed bids; Not a negative value.</summary>
        public virtual long AbsorbedBids
            {
            get; private set;
            }

        /// <summary>Gets/ sets the policy used when getting of.*() getters.</summary>
        public virtual AbsorbedVolumePolicy AbsorbedVolumePolicy
            {
            get;
            // Changing the policy changes every later Volume and Delta result but never the
            // recorded counts.
            internal set;
            }

        public virtual long GetOfVolume(TickType tickType, AbsorbedVolumePolicy absorbedVolumePolicy)
            {
            return GetOfVolumeFor<OfFilteredUpDownVolume>(this, tickType, absorbedVolumePolicy);
            }

        public virtual long GetOfDelta(AbsorbedVolumePolicy absorbedVolumePolicy)
            {
            return GetOfDeltaFor<OfFilteredUpDownVolume>(this, absorbedVolumePolicy);
            }

        /// <summary>
        /// Returning null makes AddAbsorbedContractsAtAuction and the auction deltas treat the
        /// opposite side as absent. Derived types return a neighbouring price, with true and false
        /// selecting opposite neighbours.
        /// </summary>
        public virtual IOfFilteredDelta GetPriceDirectlyAboveOrBelow(bool above)
            {
            // derived classes can implement this
            return null;
            }

        #endregion

        #region IOfDelta / IOfFiltered Implementation

        /// <summary>
        /// Pairs this price's up volume with the down volume of the neighbour returned for false,
        /// and this price's down volume with the up volume of the neighbour returned for true. A
        /// missing neighbour counts as zero, so the down result is then just the negated selling
        /// volume. The neighbour must also implement IFilteredDelta or the cast throws
        /// InvalidCastException.
        /// </summary>
        public long AuctionDelta(TickType tickType, bool filtered)
            {
            if (tickType == TickType.Up)
                {
                // find the other price
                var otherPrice = GetPriceDirectlyAboveOrBelow(false);
                if (otherPrice == null)
                    return Volume(TickType.Up, filtered);
                return Volume(TickType.Up, filtered) - ((IFilteredDelta)otherPrice).Volume(TickType.Down, filtered);
                }
            else if (tickType == TickType.Down)
                {
                // find the other price
                var otherPrice = GetPriceDirectlyAboveOrBelow(true);
                if (otherPrice == null)
                    return -Volume(TickType.Down, filtered);
                return ((IFilteredDelta)otherPrice).Volume(TickType.Up, filtered) - Volume(TickType.Down, filtered);
                }

            throw new ArgumentException("OfFilteredUpDownVolume.AuctionDelta: Unsupported TickType " + tickType + ".",
                "tickType");
            }
        /// <summary>
        /// Returns the same value as the overload above, while the out value adds both sides
        /// instead of subtracting them. For example, up 8 against a neighbour's down 5 gives 3 with
        /// a total of 13.
        /// </summary>
        public long AuctionDelta(TickType tickType, bool filtered, out long totalAutionDeltaVolume)
            {
            if (tickType == TickType.Up)
                {
                // find the other price
                var otherPrice = GetPriceDirectlyAboveOrBelow(false);
                if (otherPrice == null)
                    {
                    totalAutionDeltaVolume = Volume(TickType.Up, filtered);
                    return totalAutionDeltaVolume;
                    }
                totalAutionDeltaVolume = Volume(TickType.Up, filtered) + ((IFilteredDelta)otherPrice).Volume(TickType.Down, filtered);
                return Volume(TickType.Up, filtered) - ((IFilteredDelta)otherPrice).Volume(TickType.Down, filtered);
                }
            else if (tickType == TickType.Down)
                {
                // find the other price
                var otherPrice = GetPriceDirectlyAboveOrBelow(true);
                if (otherPrice == null)
                    {
                    totalAutionDeltaVolume = Volume(TickType.Down, filtered);
                    return -totalAutionDeltaVolume;
                    }
                totalAutionDeltaVolume = ((IFilteredDelta)otherPrice).Volume(TickType.Up, filtered) + Volume(TickType.Down, filtered);
                return ((IFilteredDelta)otherPrice).Volume(TickType.Up, filtered) - Volume(TickType.Down, filtered);
                }

            throw new ArgumentException("OfFilteredUpDownVolume.AuctionDelta: Unsupported TickType " + tickType + ".",
                "tickType");
            }

        /// <summary>
        /// Uses the same pairing as AuctionDelta, but both sides go through GetOfVolume with the
        /// given policy, so the neighbour needs no cast.
        /// </summary>
        public long OfAuctionDelta(TickType tickType, AbsorbedVolumePolicy absorbedVolumePolicy)
            {
            if (tickType == TickType.Up)
                {
                // find the other price
                var otherPrice = GetPriceDirectlyAboveOrBelow(false);
                if (otherPrice == null)
                    return GetOfVolume(TickType.Up, absorbedVolumePolicy);
                return GetOfVolume(TickType.Up, absorbedVolumePolicy) - otherPrice.GetOfVolume(TickType.Down, absorbedVolumePolicy);
                }
            else if (tickType == TickType.Down)
                {
                // find the other price
                var otherPrice = GetPriceDirectlyAboveOrBelow(true);
                if (otherPrice == null)
                    return -GetOfVolume(TickType.Down, absorbedVolumePolicy);
                return otherPrice.GetOfVolume(TickType.Up, absorbedVolumePolicy) - GetOfVolume(TickType.Down, absorbedVolumePolicy);
                }

            throw new ArgumentException("OfFilteredUpDownVolume.OfAuctionDelta: Unsupported TickType " + tickType + ".",
                "tickType");
            }

        #endregion

        #region Clearing

        internal override void Clear()
            {
            AbsorbedBids = AbsorbedOffers = 0;
            base.Clear();
            }
        /// <summary>
        /// Total delegates to Clear() so the absorbed counts reset as well. Neutral resets no
        /// absorbed count.
        /// </summary>
        internal override void Clear(TickType tickType)
            {
            if (tickType == TickType.Total)
                Clear();
            else
                {
                // clear the absorbed tick type
                if (tickType == TickType.Up)
                    AbsorbedOffers = 0;
                else if (tickType == TickType.Down)
                    AbsorbedBids = 0;

                // call into base
                base.Clear(tickType);
                }
            }

        #endregion

        #region Cloning

        internal override UpDownVolume Clone()
            {
            return new OfFilteredUpDownVolume(this);
            }

        #endregion

        public override string ToString()
            {
            return "OfFilteredUpDownVolume[" +
                "AbsorbedOffers=" + AbsorbedOffers + ","
                + "AbsorbedBids=" + AbsorbedBids + ","
                + Environment.NewLine + "    base: " + base.ToString() + "]";
            }
        }
    }
