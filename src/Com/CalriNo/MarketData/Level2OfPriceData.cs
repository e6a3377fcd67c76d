using System.Collections.Generic;

namespace Com.CalriNo.MarketData {
	/// <summary>
	/// Level 2 order flow price data tracking ask and bid update counts.
	/// </summary>
	internal class Level2OfPriceData : OfPriceData, IOfPriceData, ILevel2OfPriceData {
		internal Level2OfPriceData(OfPriceDataPair parent) : base(parent) {
		}
		////////////////////////////////////////////////////////////////////////////////
		internal override void Reset() {
			base.Reset();
		}
        internal class ImmutableLevel2OfPriceData : OfPriceData.ImmutableOfPriceData, IOfPriceData, ILevel2OfPriceData {
			/// <returns>whether the set consists of a single max ImmutableLevel2OfPriceData exists in list based on a compound of update counts</returns>
			internal static bool TryFindSingleMaxLevel2OfPriceData(IEnumerable<IOfPriceDataPair> list, out IOfPriceDataPair maxValues) {
				// Level2 has no depth, so only its update counts decide.
				return OfPriceData.ImmutableOfPriceData.TryFindSingleMaxOfPriceData(list, true, out maxValues);
			}
			internal ImmutableLevel2OfPriceData(int askUpdateCount, int bidUpdateCount) : base(askUpdateCount, bidUpdateCount) {
            }
			internal ImmutableLevel2OfPriceData(ILevel2OfPriceData clone) : base(clone)  {
            }
			/// <summary>
			/// Passing true makes the base read Level2 counts from each pair.
			/// </summary>
			internal ImmutableLevel2OfPriceData(IEnumerable<IOfPriceDataPair> list, bool accumulate) : base(list, true, accumulate) {
            }
		}
	}
}
