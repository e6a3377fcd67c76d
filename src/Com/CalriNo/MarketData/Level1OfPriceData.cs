using System;
using System.Collections.Generic;

namespace Com.CalriNo.MarketData {
	/// <summary>
	/// Adds cumulative initial accepted depth in addition to update counts.
	/// </summary>
	internal class Level1OfPriceData : OfPriceData, IOfPriceData, ILevel1OfPriceData {
		/// <summary>
		/// These depths only grow; they return to zero only in Reset.
		/// </summary>
		private long cumInitialAcceptedAskDepth = 0;
		private long cumInitialAcceptedBidDepth = 0;
		internal Level1OfPriceData(OfPriceDataPair parent) : base(parent) {
		}
		////////////////////////////////////////////////////////////////////////////////
		internal override void Reset() {
			base.Reset();
			cumInitialAcceptedAskDepth = 0;
			cumInitialAcceptedBidDepth = 0;
		}
		internal void UpdateInitialAcceptedDepth(bool ask, long depth) {
			if (ask) cumInitialAcceptedAskDepth += depth;
			else cumInitialAcceptedBidDepth += depth;
			// The pair forwards this to its collection only once until it is reset.
			parent.NotifyChildUpdated();
		}
		/// <returns>the cumulative initial accepted depth on the specified bid-ask</returns>
		public long CumInitialAcceptedDepth(bool ask) {
			return ask ? cumInitialAcceptedAskDepth : cumInitialAcceptedBidDepth;
		}
		
		/// <summary>
		/// Reads the max of ask acceptable initial depth and bid acceptable initial depth
		/// </summary>
		public long MaxCumInitialAcceptedDepth {
			get {
				return Math.Max(cumInitialAcceptedAskDepth, cumInitialAcceptedBidDepth);
			}
		}
		
        internal class ImmutableLevel1OfPriceData : OfPriceData.ImmutableOfPriceData, IOfPriceData, ILevel1OfPriceData {
			private long cumInitialAcceptedAskDepth;
			private long cumInitialAcceptedBidDepth;
			/// <returns>whether the set consists of a single max ImmutableLevel1OfPriceData exists in list based on a compound of update counts and cum initial accepted depth</returns>
			internal static bool TryFindSingleMaxLevel1OfPriceData(IEnumerable<IOfPriceDataPair> list, out IOfPriceDataPair maxValues) {
				if (!OfPriceData.ImmutableOfPriceData.TryFindSingleMaxOfPriceData(list, false, out maxValues))
					return false;
				// This starts from the update-count winner. An element with more depth on one side
				// and no less on the other replaces it. Equal depths keep the earlier element.
				foreach (IOfPriceDataPair value in list) {
					if (value.Level1.CumInitialAcceptedDepth(true) > maxValues.Level1.CumInitialAcceptedDepth(true)) {
						// More depth on one side but less on the other means no single maximum
						// exists.
						if (value.Level1.CumInitialAcceptedDepth(false) < maxValues.Level1.CumInitialAcceptedDepth(false)) return false;
						maxValues = value; continue;
					}
					if (value.Level1.CumInitialAcceptedDepth(false) > maxValues.Level1.CumInitialAcceptedDepth(false)) {
						if (value.Level1.CumInitialAcceptedDepth(true) < maxValues.Level1.CumInitialAcceptedDepth(true)) return false;
						maxValues = value; continue;
					}
				}
				return true;
			}
			internal ImmutableLevel1OfPriceData(int askUpdateCount, int bidUpdateCount, long cumInitialAcceptedAskDepth, long cumInitialAcceptedBidDepth) : base(askUpdateCount, bidUpdateCount) {
				this.cumInitialAcceptedAskDepth = cumInitialAcceptedAskDepth;
				this.cumInitialAcceptedBidDepth = cumInitialAcceptedBidDepth;
            }
			internal ImmutableLevel1OfPriceData(ILevel1OfPriceData clone) : base(clone) {
				this.cumInitialAcceptedAskDepth = clone.CumInitialAcceptedDepth(true);
				this.cumInitialAcceptedBidDepth = clone.CumInitialAcceptedDepth(false);
            }
			/// <summary>
			/// With accumulate, depths are summed over the list. Otherwise the largest depth per
			/// side is kept, and ask and bid may come from different elements. An empty list gives
			/// zeros.
			/// </summary>
			internal ImmutableLevel1OfPriceData(IEnumerable<IOfPriceDataPair> list, bool accumulate) : base(list, false, accumulate) {
				if (accumulate) {
					foreach (IOfPriceDataPair value in list) {
						this.cumInitialAcceptedAskDepth += value.Level1.CumInitialAcceptedDepth(true);
						this.cumInitialAcceptedBidDepth += value.Level1.CumInitialAcceptedDepth(false);
					}
				}
				// not accumulate
				else {
					foreach (IOfPriceDataPair value in list) {
						cumInitialAcceptedAskDepth = Math.Max(cumInitialAcceptedAskDepth, value.Level1.CumInitialAcceptedDepth(true));
						cumInitialAcceptedBidDepth = Math.Max(cumInitialAcceptedBidDepth, value.Level1.CumInitialAcceptedDepth(false));
					}
				}
			}
			/// <returns>the cumulative initial accepted depth on the specified bid-ask</returns>
			public long CumInitialAcceptedDepth(bool ask) {
				return ask ? cumInitialAcceptedAskDepth : cumInitialAcceptedBidDepth;
			}
			/// <summary>
			/// Reads the max of ask acceptable initial depth and bid acceptable initial depth
			/// </summary>
			public long MaxCumInitialAcceptedDepth {
				get {
					return Math.Max(cumInitialAcceptedAskDepth, cumInitialAcceptedBidDepth);
				}
			}
		}
	}
}
