/*
 * Ties a price level to a parent collection of sorted prices, so neighbour lookups for auction and
 * true auction deltas go to the parent's adjacent prices, and aggregation changes are reported
 * back to the parent.
 */
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
    {
    internal class PriceDataChild<TParent, TPrice> : PriceDataBase, IOfFilteredDeltaAtPrice<TPrice>
        where TParent : ISortedPrices<TPrice>, IAggregatingFilteredDeltaParent<TPrice>
        where TPrice : PriceDataChild<TParent, TPrice>
        {
        #region Constructors

        internal PriceDataChild(double price , long filterSize, bool useAggregation, AbsorbedVolumePolicy absorbedVolumePolicy)
            : base(price, filterSize, useAggregation, absorbedVolumePolicy)
            {
            }
        protected PriceDataChild(PriceDataChild<TParent,TPrice> clone, bool copyMarkers)
            : base(clone, copyMarkers)
            {
            }

        #endregion

        #region IOfFilteredDeltaAtPrice Implementation

        /// <summary>
        /// Forwards the change as TPrice; with no Parent the change is not reported.
        /// </summary>
        protected override void OnAggregatingVolumeOuterChanged()
            {
            // fire the child aggregating event on the parent
            if (Parent != null)
                Parent.ChildAggregatingVolumeOuterChanged(this as TPrice);
            }

        #endregion

        /// <summary>
        /// true returns Parent.NextTick(Price) and false Parent.PriorTick(Price); with no Parent
        /// there is no neighbour, so deltas count only this level.
        /// </summary>
        public override IOfFilteredDelta GetPriceDirectlyAboveOrBelow(bool above)
            {
            if (Parent == null)
                return null;

            // get the price directly above or below
            var otherPrice = above ? (TPrice)Parent.NextTick(Price) : (TPrice)Parent.PriorTick(Price);
            return otherPrice;
            }

        #region OOP

        internal virtual TParent Parent
            {
            get;
            set;
            }

        #endregion

        #region Cloning

        /// <summary>
        /// Parent is not copied, so a clone has no neighbours until one is assigned.
        /// </summary>
        internal override UpDownVolume Clone()
            {
            return new PriceDataChild<TParent, TPrice>(this, false);
            }

        internal override PriceDataBase Clone(bool copyMarkers)
            {
            return new PriceDataChild<TParent, TPrice>(this, copyMarkers);
            }

        #endregion
        }
    }
