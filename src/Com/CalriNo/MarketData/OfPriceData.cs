using System;
using System.Collections.Generic;
using Com.CalriNo.TickUpDownVolume;

namespace Com.CalriNo.MarketData {
	/// <summary>
	/// Base implementation for order flow price data tracking ask and bid update counts.
	/// </summary>
	internal class OfPriceData : IOfPriceData {
		/// <summary>
		/// Each count only grows, one per quote update, until Reset.
		/// </summary>
		protected int askUpdateCount = 0;
		protected int bidUpdateCount = 0;
		protected OfPriceDataPair parent;
		protected OfPriceData(OfPriceDataPair parent) {
			this.parent = parent;
		}
		
		////////////////////////////////////////////////////////////////////////////////
		internal virtual void Reset() {
			askUpdateCount = 0;
			bidUpdateCount = 0;
		}
		
		/// <summary>
		/// Increment an update for the ask or bid quote at the price level
		/// </summary>
		internal void UpdateUpdateCount(bool ask) {
			if (ask) askUpdateCount++;
			else bidUpdateCount++;
			parent.NotifyChildUpdated();
		}
		
		/// <summary>
		/// Read an update count for the ask or bid quote at the price level
		/// </summary>
		public int UpdateCount(bool ask) {
			return ask ? askUpdateCount : bidUpdateCount;
		}
		
		/// <summary>
		/// Reads the max of ask update count and bid update count
		/// </summary>
		public int MaxUpdateCount {
			get {
				return Math.Max(askUpdateCount, bidUpdateCount);
			}
		}
		
        internal class ImmutableOfPriceData : IOfPriceData {
			private int askUpdateCount;
			private int bidUpdateCount;
			/// <returns>whether the set consists of a single max ImmutableOfPriceData exists in list based on a compound of update counts</returns>
			internal static bool TryFindSingleMaxOfPriceData(IEnumerable<IOfPriceDataPair> list, bool useLevel2, out IOfPriceDataPair maxValues) {
				maxValues = null;
				foreach (IOfPriceDataPair value in list) {
					if (maxValues == null) {
						maxValues = value;
						continue;
					}
					if (useLevel2) {
						// Beating the current maximum on one side while losing on the other makes
						// the result ambiguous.
						if (value.Level2.UpdateCount(true) > maxValues.Level2.UpdateCount(true)) {
							if (value.Level2.UpdateCount(false) < maxValues.Level2.UpdateCount(false)) return false;
							maxValues = value; continue;
						}
						if (value.Level2.UpdateCount(false) > maxValues.Level2.UpdateCount(false)) {
							if (value.Level2.UpdateCount(true) < maxValues.Level2.UpdateCount(true)) return false;
							maxValues = value; continue;
						}
					}
					else {
						if (value.Level1.UpdateCount(true) > maxValues.Level1.UpdateCount(true)) {
							if (value.Level1.UpdateCount(false) < maxValues.Level1.UpdateCount(false)) return false;
							maxValues = value; continue;
						}
						if (value.Level1.UpdateCount(false) > maxValues.Level1.UpdateCount(false)) {
							if (value.Level1.UpdateCount(true) < maxValues.Level1.UpdateCount(true)) return false;
							maxValues = value; continue;
						}
					}
				}
				return true;
			}
			internal ImmutableOfPriceData(int askUpdateCount, int bidUpdateCount) {
				this.askUpdateCount = askUpdateCount;
				this.bidUpdateCount = bidUpdateCount;
            }
			internal ImmutableOfPriceData(IOfPriceData clone) {
				this.askUpdateCount = clone.UpdateCount(true);
				this.bidUpdateCount = clone.UpdateCount(false);
            }
			/// <summary>
			/// With accumulate, the pairs (2,7) and (5,1) give (7,8). Without it, they give (5,7),
			/// taking each side's maximum separately. An empty list gives (0,0).
			/// </summary>
			internal ImmutableOfPriceData(IEnumerable<IOfPriceDataPair> list, bool useLevel2, bool accumulate) {
				if (accumulate) {
					if (useLevel2) {
						foreach (IOfPriceDataPair value in list) {
							this.askUpdateCount += value.Level2.UpdateCount(true);
							this.bidUpdateCount += value.Level2.UpdateCount(false);
						}
					}
					else {
						foreach (IOfPriceDataPair value in list) {
							this.askUpdateCount += value.Level1.UpdateCount(true);
							this.bidUpdateCount += value.Level1.UpdateCount(false);
						}
					}
				}
				// not accumulate
				else if (useLevel2) {
					foreach (IOfPriceDataPair value in list) {
						this.askUpdateCount = Math.Max(this.askUpdateCount, value.Level2.UpdateCount(true));
						this.bidUpdateCount = Math.Max(this.bidUpdateCount, value.Level2.UpdateCount(false));
					}
				}
				else {
					foreach (IOfPriceDataPair value in list) {
						this.askUpdateCount = Math.Max(this.askUpdateCount, value.Level1.UpdateCount(true));
						this.bidUpdateCount = Math.Max(this.bidUpdateCount, value.Level1.UpdateCount(false));
					}
				}
			}
			/// <summary>
			/// Read an update count for the ask or bid quote at the price level
			/// </summary>
			public int UpdateCount(bool ask) {
				return ask ? askUpdateCount : bidUpdateCount;
			}
			
			/// <summary>
			/// Reads the max of ask update count and bid update count
			/// </summary>
			public int MaxUpdateCount {
				get {
					return Math.Max(askUpdateCount, bidUpdateCount);
				}
			}
		}
	}
}
