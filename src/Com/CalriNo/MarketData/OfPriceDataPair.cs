/*
 * Holds the level 1 and level 2 order-flow counts for one price and relays their first change to
 * the owning collection. Both children get this pair as their parent and call NotifyChildUpdated
 * on each update. The nested immutable pair either copies another pair or combines a list of pairs
 * side by side, summing when accumulate is true and taking the maximum otherwise.
 */
using System.Collections.Generic;
using Com.CalriNo.TickUpDownVolume;

namespace Com.CalriNo.MarketData {
	/// <summary>
	/// Stores order flow data including update counts at bid/ask and cumulative initial accepted depth at level1 and level2 for a single tick price.
	/// </summary>
	internal class OfPriceDataPair : IAtPriceObject, IOfPriceDataPair {
		protected Level1OfPriceData level1;
		protected Level2OfPriceData level2;
		private bool hasNotifiedParent = false;
		internal OfPriceDataPair(OfDataCollection parent, double price) {
			this.Parent = parent;
			this.Price = price;
			level1 = new Level1OfPriceData(this);
			level2 = new Level2OfPriceData(this);
		}
		internal void Reset() {
			level1.Reset();
			level2.Reset();
			hasNotifiedParent = false;
		}
		
		/// <summary>
		/// Only the first child update after construction or Reset reaches the collection; later
		/// updates are dropped until Reset clears the flag.
		/// </summary>
		internal void NotifyChildUpdated() {
			if (!hasNotifiedParent) {
				Parent.NotifyChildUpdated(this);
				hasNotifiedParent = true;
			}
		}
		
		internal Level1OfPriceData Level1OfPriceData {
			get {
				return this.level1;
			}
		}
		
		internal Level2OfPriceData Level2OfPriceData {
			get {
				return this.level2;
			}
		}
		public OfDataCollection Parent { get; private set; }
		public double Price { get; private set; }
		public ILevel1OfPriceData Level1 { get { return level1; } }
		public ILevel2OfPriceData Level2 { get { return level2; } }
		
        internal class ImmutableOfPriceDataPair : IAtPriceObject, IOfPriceDataPair {
			/// <returns>whether the set consists of a single max ImmutableOfPriceDataPair exists in list based on a compound of update counts and cum initial accepted depth</returns>
			internal static bool TryFindSingleMaxOfPriceDataPair(IEnumerable<IOfPriceDataPair> list, out IOfPriceDataPair maxValues) {
				// This returns true only when the level 1 search, over update counts and then
				// accepted depth, and the level 2 search each find a single maximum, and both pick
				// the same pair instance.
				if (!Com.CalriNo.MarketData.Level1OfPriceData.ImmutableLevel1OfPriceData.TryFindSingleMaxLevel1OfPriceData(list, out maxValues))
					return false;
				IOfPriceDataPair maxValues2;
				if (Com.CalriNo.MarketData.Level2OfPriceData.ImmutableLevel2OfPriceData.TryFindSingleMaxLevel2OfPriceData(list, out maxValues2))  {
					if (maxValues == maxValues2)
						return true;
				}
				return false;
			}
			internal ImmutableOfPriceDataPair(IOfPriceDataPair clone) {
				this.Price = clone.Price;
				this.Level1 = new Level1OfPriceData.ImmutableLevel1OfPriceData(clone.Level1);
				this.Level2 = new Level2OfPriceData.ImmutableLevel2OfPriceData(clone.Level2);
            }
			/// <summary>
			/// Example: level 2 ask counts of 3 and 5 give 8 when accumulating and 5 otherwise; the
			/// price comes from the argument, not from the list.
			/// </summary>
			internal ImmutableOfPriceDataPair(IEnumerable<IOfPriceDataPair> list, double price, bool accumulate) {
				this.Price = price;
				this.Level1 = new Level1OfPriceData.ImmutableLevel1OfPriceData(list, accumulate);
				this.Level2 = new Level2OfPriceData.ImmutableLevel2OfPriceData(list, accumulate);
            }
			public double Price { get; private set; }
			public ILevel1OfPriceData Level1 { get; private set; }
			public ILevel2OfPriceData Level2 { get; private set; }
		}
	}
}
