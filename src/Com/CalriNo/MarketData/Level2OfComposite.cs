/*
 * Mirrors the level 1 composite without any totals of its own: the mutable class relies entirely
 * on OfComposite state. Clone wraps an instance in a private immutable type bound to a new parent,
 * and CreateCompositeFrom merges several pairs into one immutable instance.
 */
#region using

using System.Collections.Generic;

using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

#endregion

// ReSharper disable once CheckNamespace
namespace Com.CalriNo.MarketData {
    internal class Level2OfComposite : OfComposite, ILevel2OfComposite {
        #region Constructors

        internal Level2OfComposite(IOfCompositePair parent, OfCompositeCollection.ISortedOfCompositePairsParent sortedPairsParent) : base(parent, sortedPairsParent) {}

        internal static ILevel2OfComposite CreateCompositeFrom(IOfCompositePair parent, IEnumerable<IOfCompositePair> composites) {
            return new ImmutableLevel2OfComposite(parent, composites);
        }

        #endregion

        /// <summary>
        /// Adds nothing to the base reset, since this class holds no state of its own to clear.
        /// </summary>
        internal override void Reset() {
            base.Reset();
        } // Reset

        #region Clone, ImmutableOfComposite

        /// <summary>
        /// Wraps this instance in an immutable object tied to the given parent rather than to this
        /// instance's parent.
        /// </summary>
        internal ILevel2OfComposite Clone(IOfCompositePair parent) {
            return new ImmutableLevel2OfComposite(parent, this);
        } // Clone


        private class ImmutableLevel2OfComposite : ImmutableOfComposite, ILevel2OfComposite {
            #region Constructors

            internal ImmutableLevel2OfComposite(IOfCompositePair parent, ILevel2OfComposite clone) : base(parent, clone) {
            } // ImmutableLevel2OfComposite


            /// <summary>
            /// Unlike the level 1 merge, passes true to the base constructor and sums nothing
            /// itself; all merging is left to ImmutableOfComposite.
            /// </summary>
            internal ImmutableLevel2OfComposite(IOfCompositePair parent, IEnumerable<IOfCompositePair> composites) : base(parent, composites, true) {
            }

            #endregion
        } // ImmutableLevel2OfComposite

        #endregion Clone, ImmutableOfComposite
    } // class Level2OfComposite
} // Com.CalriNo.MarketData
