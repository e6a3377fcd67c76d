using System;
using Com.CalriNo.Util;
namespace Com.CalriNo.MarketData {
	// Extends TickInfo with the first tick that started the current aggregation and the aggregatingVolume, the total volume of all ticks of the same TickType that 
	// are adjacent to this tick.
	// An AggregatingTick can conveniently be reset with information about the first TickInfo part of the aggregation.
	internal class AggregatingTickInfo : TickInfo {
		/// <summary>
		/// The first tick of the aggregation starts out as this tick itself; aggregatingVolume is
		/// taken as given, not derived from volume.
		/// </summary>
		internal AggregatingTickInfo(TickType tickType, DateTime time, double price, long volume, long aggregatingVolume, bool isAggregating, bool aggregationCaptured) : base(tickType, time, price, volume)
		{
			FirstTickTime = time;
			FirstTickVolume = volume;
			AggregatingVolume = aggregatingVolume;
			IsAggregating = isAggregating;
			AggregationCaptured = aggregationCaptured;
		}
		/// <summary>
		/// Starts a new aggregation: the first tick is reset to the given time and volume, and the
		/// previous first tick is discarded.
		/// </summary>
		protected void SetAggregatingTickInfo(TickType tickType, DateTime time, double price, long volume, long aggregatingVolume, bool isAggregating, bool aggregationCaptured) {
			SetTickInfo(tickType, time, price, volume);
			FirstTickTime = time;
			FirstTickVolume = volume;
			AggregatingVolume = aggregatingVolume;
			IsAggregating = isAggregating;
			AggregationCaptured = aggregationCaptured;
		}
		/// <summary>
		/// Extends the current aggregation with another tick of the same type. The first tick is
		/// kept, the volume is added and the aggregation is reopened for capture. For example,
		/// AggregatingVolume 300 plus a tick of volume 200 gives 500.
		/// </summary>
		protected void SetLast(DateTime time, double price, long volume) {
			Set(time, price, volume);		
			AggregatingVolume += volume;
			IsAggregating = true;
			AggregationCaptured = false;
		}
		protected void SetAggregationCaptured(bool aggregationCaptured) {
			AggregationCaptured = aggregationCaptured;		
		}
		protected void SetFirst(DateTime firstTickTime, long firstTickVolume) {
			FirstTickTime = firstTickTime;
			FirstTickVolume = firstTickVolume;
		}
		// FirstTickTime, FirstTickVolume: The trade information pertaining to the first TickInfo of the current tickType and contiguous with the current
		//   TickInfo trade information. If IsAggregating is false this is equal to the Time and Volume information in the base class (TickInfo).
		//   If IsAggregating is true it does not change with additional ticks of the same TickType: it is the first TickInfo of the aggregation.
		internal DateTime FirstTickTime { get; private set; }
		internal long FirstTickVolume { get; private set; }
		// AggregatingVolume, IsAggregating, AggregationCaptured: 
		//   AggregatingVolume, the total volume of all ticks of type currentTick.TickType, that are contiguous with base (Time and Volume).
		//   IsAggregating is true if AggregatingVolume includes more than one tick.
		//   AggregationCaptured is true once the aggregation has been captured, e.g. because a subsequent tick with TickType other 
		//   than base.TickType occurred, so collection of the ticks that comprise AggregatingVolume is complete.
		//
		internal long AggregatingVolume { get; private set; }
		internal bool IsAggregating { get; private set; }
		internal bool AggregationCaptured { get; private set; }

		/// <summary>
		/// The constructor sets the first tick to Time and Volume, so the initializer has to
		/// restore the real first tick of the aggregation.
		/// </summary>
		internal override VolumeEvent Clone() {
			return new AggregatingTickInfo(TickType, Time, Price, Volume, AggregatingVolume, IsAggregating, AggregationCaptured) { FirstTickTime = FirstTickTime, FirstTickVolume = FirstTickVolume };
		}

		/// <summary>
		/// Hashes every field that Equals compares, so equal objects get equal hashes.
		/// </summary>
		public override int GetHashCode() {
			int hash = HashCodeUtil.Hash(base.GetHashCode(), FirstTickTime);
			hash = HashCodeUtil.Hash(hash, FirstTickVolume);
			hash = HashCodeUtil.Hash(hash, AggregatingVolume);
			hash = HashCodeUtil.Hash(hash, IsAggregating);
			return HashCodeUtil.Hash(hash, AggregationCaptured);
		}

		public override bool Equals(object obj) {
			return Equals(obj as AggregatingTickInfo);
		}
		public bool Equals(AggregatingTickInfo ati) {
			return ati != null 
				&& base.Equals((TickInfo)ati)
				&& ati.FirstTickTime == FirstTickTime
				&& ati.FirstTickVolume == FirstTickVolume
				&& ati.AggregatingVolume == AggregatingVolume
				&& ati.IsAggregating == IsAggregating
				&& ati.AggregationCaptured == AggregationCaptured;
		}
		public override String ToString() {
			return "AggregatingTickInfo[FirstTickTime=" + FirstTickTime.ToShortDateString() + " " + FirstTickTime.ToLongTimeString() 
				+ ", FirstTickVolume=" + FirstTickVolume 
				+ ", AggregatingVolume=" + AggregatingVolume
				+ ", IsAggregating=" + IsAggregating
				+ ", AggregationCaptured=" + AggregationCaptured
				+ " base: " + base.ToString() + "]";
		}
	}
}
