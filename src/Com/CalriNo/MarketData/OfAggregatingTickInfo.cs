using System;
using Com.CalriNo.Util;
namespace Com.CalriNo.MarketData {
	// Extends AggregatingTickInfo to retain the aggregate volume of all ticks adjacent to the current trade
	internal class OfAggregatingTickInfo : AggregatingTickInfo {
		/// <summary>
		/// The first tick starts out as this tick itself, as in the base constructor.
		/// </summary>
		internal OfAggregatingTickInfo(TickType tickType, DateTime time, double price, long volume, long absorbedVolume, long aggregatingVolume, bool isAggregating, bool aggregationCaptured) 
		: base(tickType, time, price, volume, aggregatingVolume, isAggregating, aggregationCaptured)
		{
			AbsorbedVolume = absorbedVolume;
		}
		protected void SetAbsorbedVolume(long absorbedVolume) {
			AbsorbedVolume = absorbedVolume;
		}
		// AbsorbedVolume: The sum of the volume of all ticks with TickType.Neutral that are adjacent to the last tick and the other ticks involved in the
		// current aggregation.
		internal long AbsorbedVolume { get; private set; }

		/// <summary>
		/// The constructor resets the first tick to Time and Volume. SetFirst restores it so the
		/// clone keeps the start of the aggregation.
		/// </summary>
		internal override VolumeEvent Clone() {
			OfAggregatingTickInfo ret = new OfAggregatingTickInfo(TickType, Time, Price, Volume, AbsorbedVolume, AggregatingVolume, IsAggregating, AggregationCaptured);
			ret.SetFirst(FirstTickTime, FirstTickVolume);
			return ret;
		}

		public override int GetHashCode() {
			return HashCodeUtil.Hash(base.GetHashCode(), AbsorbedVolume);
		}

		public override bool Equals(object obj) {
			// Only another OfAggregatingTickInfo can compare equal here, and AbsorbedVolume must
			// match as well.
			return Equals(obj as OfAggregatingTickInfo);
		}
		public bool Equals(OfAggregatingTickInfo ofati) {
			return ofati != null && base.Equals((AggregatingTickInfo)ofati) && ofati.AbsorbedVolume == AbsorbedVolume;
		}
		public override String ToString() {
			return "OfAggregatingTickInfo[AbsorbedVolume=" + AbsorbedVolume + " base: " + base.ToString() + "]";
		}
	}
}
