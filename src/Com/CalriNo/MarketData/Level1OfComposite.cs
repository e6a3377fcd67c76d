/*
 * Keeps a running total of initial accepted depth for each side, on top of the shared OfComposite
 * state, and produces immutable snapshots of it. The mutable instance adds to its totals through
 * UpdateInitialAcceptedDepth until Reset clears them. Clone freezes the current totals into a
 * private immutable type. CreateCompositeFrom builds one immutable instance whose totals are the
 * sums of a set of pairs' Level1Composite values.
 */
#region using

using System.Collections.Generic;

using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

#endregion

// ReSharper disable once CheckNamespace
namespace Com.CalriNo.MarketData {
    internal class Level1OfComposite : OfComposite, ILevel1OfComposite {
        #region Constructors

        internal Level1OfComposite(IOfCompositePair parent, OfCompositeCollection.ISortedOfCompositePairsParent sortedPairsParent) : base(parent, sortedPairsParent) {}

        internal static ILevel1OfComposite CreateCompositeFrom(IOfCompositePair parent, IEnumerable<IOfCompositePair> composites) {
            return new ImmutableLevel1OfComposite(parent, composites);
        }

        #endregion

        /// <summary>
        /// The totals are zeroed before the base reset runs, so both sides restart at zero along
        /// with the inherited state.
        /// </summary>
        internal override void Reset() {
            cumInitialAcceptedAskDepth = 0;
            cumInitialAcceptedBidDepth = 0;
            base.Reset();
        } // Reset

        /// <summary>
        /// Adds to the ask total when ask is true and to the bid total otherwise; depth is not
        /// checked, so a negative value lowers the total.
        /// </summary>
        internal void UpdateInitialAcceptedDepth(bool ask, long depth) {
            if(ask) {
                cumInitialAcceptedAskDepth += depth;
                return;
            } 
            cumInitialAcceptedBidDepth += depth;
        } // UpdateInitialAcceptedDepth

        #region Properties 

        public double CumInitialAcceptedDepth(bool ask) {
            return ask ? cumInitialAcceptedAskDepth : cumInitialAcceptedBidDepth;
        }

        #endregion Properties

        #region Clone, ImmutableOfComposite

        /// <summary>
        /// Copies the current totals by value, so later updates or a Reset on this instance leave
        /// the copy's totals unchanged.
        /// </summary>
        internal ILevel1OfComposite Clone(IOfCompositePair parent) {
            return new ImmutableLevel1OfComposite(parent, this);
        } // Clone


        private class ImmutableLevel1OfComposite : ImmutableOfComposite, ILevel1OfComposite {
            #region Constructors

            /// <summary>
            /// Reads both sides through the interface, so any ILevel1OfComposite can be
            /// snapshotted.
            /// </summary>
            internal ImmutableLevel1OfComposite(IOfCompositePair parent, ILevel1OfComposite clone) : base(parent, clone) {
                cumInitialAcceptedAskDepth = clone.CumInitialAcceptedDepth(true);
                cumInitialAcceptedBidDepth = clone.CumInitialAcceptedDepth(false);
            } // ImmutableLevel1OfComposite


            /// <summary>
            /// Sums each pair's totals per side; for example, ask totals of 3 and 5 give 8. An
            /// empty sequence leaves both totals at zero. Passes false to the base constructor,
            /// where the level 2 merge passes true.
            /// </summary>
            internal ImmutableLevel1OfComposite(IOfCompositePair parent, IEnumerable<IOfCompositePair> composites) : base(parent, composites, false) {
                foreach(var pair in composites) {
                    cumInitialAcceptedAskDepth += pair.Level1Composite.CumInitialAcceptedDepth(true);
                    cumInitialAcceptedBidDepth += pair.Level1Composite.CumInitialAcceptedDepth(false);
                }
            }

            #endregion

            #region Properties

            public double CumInitialAcceptedDepth(bool ask) {
                return ask ? cumInitialAcceptedAskDepth : cumInitialAcceptedBidDepth;
            }

            #endregion // Properties

            #region Fields

            /// <summary>
            /// These are separate from the outer class's fields and are set only in the
            /// constructors.
            /// </summary>
            private double cumInitialAcceptedAskDepth;
            private double cumInitialAcceptedBidDepth;

            #endregion
        } // ImmutableLevel1OfComposite

        #endregion Clone, ImmutableOfComposite

        #region Fields

        private double cumInitialAcceptedAskDepth;
        private double cumInitialAcceptedBidDepth;

        #endregion
    } // class Level1OfComposite
} // Com.CalriNo.MarketData
