/*
 * Keeps, beside the base filtered up/down volume, the first and last TickInfo seen for each
 * TickType, plus an overall FirstTick and LastTick chosen from those per-type entries. AddTick
 * feeds one aggregating tick at a time, AddAllVolume merges another instance by keeping the
 * earlier first and later last per type, and RemoveAllVolume and both Clear methods drop per-type
 * entries and recompute the overall pair. FirstTick and LastTick are set to entries held in the
 * dictionaries, so SetFrom on an entry also changes the overall value that refers to it.
 */
using System;
using System.Collections.Generic;
using Com.CalriNo.MarketData;
namespace Com.CalriNo.TickUpDownVolume {
	// Adds FirstTick and LastTick information as well as AddTick and AddAtllVolume and RemoveAllVolume for compatability with TickInfo
	internal class TickInfoFilteredUpDownVolume : FilteredUpDownVolume, ITickInfo {
		// First and last ticks by tickType
		private Dictionary<TickType, TickInfo> firstTicks = new Dictionary<TickType, TickInfo>(3);
		private Dictionary<TickType, TickInfo> lastTicks = new Dictionary<TickType, TickInfo>(3);
		internal TickInfoFilteredUpDownVolume(long filterSize, bool useAggregation) : base(filterSize, useAggregation) {
		}
		/// <summary>
		/// Each entry is cloned so the copy shares no mutable TickInfo with the source, and
		/// FirstTick and LastTick are re-pointed at the copied entry whose original was the same
		/// object as the source's.
		/// </summary>
		protected TickInfoFilteredUpDownVolume(TickInfoFilteredUpDownVolume clone) : base(clone) {
			// copy the firstTicks and lastTicks
			foreach(KeyValuePair<TickType, TickInfo> pair in clone.firstTicks) {
				firstTicks.Add(pair.Key, (TickInfo)pair.Value.Clone());
				if(pair.Value == clone.FirstTick) {
					FirstTick = firstTicks[pair.Key];
				}
			}
			foreach(KeyValuePair<TickType, TickInfo> pair in clone.lastTicks) {
				lastTicks.Add(pair.Key, (TickInfo)pair.Value.Clone());
				if(pair.Value == clone.LastTick) {
					LastTick = lastTicks[pair.Key];
				}
			}
		}
		/// <summary>
		/// The per-type last entry is overwritten on every add regardless of time, so call order
		/// decides LastTick; the per-type first entry only moves to an earlier time, e.g. a first
		/// Up at 10:05 becomes 10:02 when a 10:02 Up tick arrives later.
		/// </summary>
		internal override void AddTick(AggregatingTick aggregatingTick) {
			base.AddTick(aggregatingTick);
			if(LastTick == null) {
				// this is first add.  Everything is first
				FirstTick = new TickInfo(aggregatingTick);
				LastTick = new TickInfo(aggregatingTick);
				firstTicks[aggregatingTick.TickType] = FirstTick;
				lastTicks[aggregatingTick.TickType] = LastTick;
				return;
			}
			// there is an existing LastTick
			TickInfo ti;
			if(lastTicks.TryGetValue(aggregatingTick.TickType, out ti)) {
				// first LastTick at that aggregatingTick's tickType.  Update it
				ti.SetFrom(aggregatingTick);
				LastTick = ti;
			} else {
				LastTick = new TickInfo(aggregatingTick);
				lastTicks[aggregatingTick.TickType] = LastTick;
			}
			if(firstTicks.TryGetValue(aggregatingTick.TickType, out ti)) {
				// Update the first trade for this TickType if the passed trade information is earlier
				if(aggregatingTick.Time.CompareTo(ti.Time) < 0) {
					ti.SetFrom(aggregatingTick);
					// When ti is already FirstTick, the in-place SetFrom has moved the overall
					// first, so only a different entry needs the comparison.
					if(ti != FirstTick && ti.Time.CompareTo(FirstTick.Time) < 0) {
						// there is a new overall first tick
						FirstTick = ti;
					}
				}
			} else {
				// FirstTick of this type - put it in the dictionary
				firstTicks[aggregatingTick.TickType] = new TickInfo(aggregatingTick);
				if(aggregatingTick.Time.CompareTo(FirstTick.Time) < 0) { FirstTick = firstTicks[aggregatingTick.TickType]; }
			}
		}
		internal override void AddAllVolume(UpDownVolume upDownVolume) {
			if(upDownVolume is TickInfoFilteredUpDownVolume) {
				AddAllVolume((TickInfoFilteredUpDownVolume)upDownVolume);
			} else {
				base.AddAllVolume(upDownVolume);
			}
		}
		internal override void AddAllVolume(FilteredUpDownVolume filteredUpDownVolume) {
			if(filteredUpDownVolume is TickInfoFilteredUpDownVolume) {
				AddAllVolume((TickInfoFilteredUpDownVolume)filteredUpDownVolume);
			} else {
				base.AddAllVolume(filteredUpDownVolume);
			}
		}
		/// <summary>
		/// Returns true when the overall FirstTick changed. The old value is cloned because SetFrom
		/// below mutates entries in place, which would otherwise change the snapshot too; with no
		/// prior FirstTick, any resulting first tick counts as a change.
		/// </summary>
		internal virtual bool AddAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume) {
			base.AddAllVolume(tickInfoFilteredUpDownVolume);
			TickInfo oldFirstTick = FirstTick == null ? null : (TickInfo)FirstTick.Clone();
			TickInfo ti;
			foreach(TickInfo otherTickInfo in tickInfoFilteredUpDownVolume.firstTicks.Values) {
				// no TickInfo types are TickType.Total
				if(!firstTicks.TryGetValue(otherTickInfo.TickType, out ti)) {
					// no ti yet at this level
					firstTicks[otherTickInfo.TickType] = (TickInfo)otherTickInfo.Clone();
				} else {
					// there is already a ti at this level -- update it if the otherTickInfo trade is earlier
					if(otherTickInfo.Time.CompareTo(ti.Time) < 0) {
						ti.SetFrom(otherTickInfo);
					}
				}

			}
			foreach(TickInfo otherTickInfo in tickInfoFilteredUpDownVolume.lastTicks.Values) {
				if(!lastTicks.TryGetValue(otherTickInfo.TickType, out ti)) {
					// no ti yet at this level
					lastTicks[otherTickInfo.TickType] = (TickInfo)otherTickInfo.Clone();
				} else {
					// there is already a ti at this level -- update it if the otherTickInfo trade is later
					if(otherTickInfo.Time.CompareTo(ti.Time) > 0) {
						ti.SetFrom(otherTickInfo);
					}
				}
			}
			// Both are cleared so that updateFirstLastTickFromTicks picks from the merged entries
			// rather than comparing against stale values.
			FirstTick = null;
			LastTick = null;
			updateFirstLastTickFromTicks();
			if(oldFirstTick != null) { return !FirstTick.Equals(oldFirstTick); }
			return FirstTick == null ? false : true;
		}
		/// <summary>
		/// Compares the two last-tick times: if this instance's LastTick is 10:01 and the other's
		/// is 10:00, the result is 1; if this instance's is 09:59, the result is 2. Equal times
		/// give 1.
		/// </summary>
		protected override int OnAddAllVolumeWithAggregatingTick(FilteredUpDownVolume filteredUpDownVolume) {
			if(!(filteredUpDownVolume is TickInfoFilteredUpDownVolume)) { return base.OnAddAllVolumeWithAggregatingTick(filteredUpDownVolume); }
			if(LastTick == null) { return 2; } // see at a minimum
			TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume = (TickInfoFilteredUpDownVolume)filteredUpDownVolume;
			if(tickInfoFilteredUpDownVolume.LastTick == null) { return 1; } // add none
			return LastTick.Time.CompareTo(tickInfoFilteredUpDownVolume.LastTick.Time) >= 0 ? 1 : 2; // keep the later of the two filters
		}
		internal override void RemoveAllVolume(UpDownVolume upDownVolume) {
			if(upDownVolume is TickInfoFilteredUpDownVolume) {
				RemoveAllVolume((TickInfoFilteredUpDownVolume)upDownVolume);
			} else {
				base.RemoveAllVolume(upDownVolume);
			}
		}
		internal override void RemoveAllVolume(FilteredUpDownVolume filteredUpDownVolume) {
			if(filteredUpDownVolume is TickInfoFilteredUpDownVolume) {
				RemoveAllVolume((TickInfoFilteredUpDownVolume)filteredUpDownVolume);
			} else {
				base.RemoveAllVolume(filteredUpDownVolume);
			}
		}
		/// <summary>
		/// Only types whose raw volume has dropped to zero lose their entries; types with volume
		/// left keep their first and last ticks unchanged, even if those ticks came from the
		/// removed volume.
		/// </summary>
		internal virtual void RemoveAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume) {
			base.RemoveAllVolume(tickInfoFilteredUpDownVolume);
			if(RawVolume(TickType.Up) == 0L) {
				firstTicks.Remove(TickType.Up);
				lastTicks.Remove(TickType.Up);
			}
			if(RawVolume(TickType.Down) == 0L) {
				firstTicks.Remove(TickType.Down);
				lastTicks.Remove(TickType.Down);
			}
			if(RawVolume(TickType.Neutral) == 0L) {
				firstTicks.Remove(TickType.Neutral);
				lastTicks.Remove(TickType.Neutral);
			}
			FirstTick = null;
			LastTick = null;
			updateFirstLastTickFromTicks();
		}
		public TickInfo FirstTick { get; private set; }
		/// <summary>
		/// TickType.Total maps to the overall first tick; a type with no entry yields null.
		/// </summary>
		public TickInfo FirstTickOfType(TickType tickType) {
			if(tickType == TickType.Total) {
				return FirstTick;
			}
			TickInfo ret;
			firstTicks.TryGetValue(tickType, out ret);
			return ret;
		}
		public TickInfo LastTick { get; private set; }
		public TickInfo LastTickOfType(TickType tickType) {
			if(tickType == TickType.Total) {
				return LastTick;
			}
			TickInfo ret;
			lastTicks.TryGetValue(tickType, out ret);
			return ret;
		}

		/// <summary>
		/// Callers null FirstTick and LastTick first, so the scan starts fresh. Because equal times
		/// are skipped, a tie keeps whichever entry the dictionary enumerates first; with empty
		/// dictionaries both remain null.
		/// </summary>
		private void updateFirstLastTickFromTicks() {
			foreach(TickInfo ti in firstTicks.Values) {
				if(FirstTick != null && ti.Time.CompareTo(FirstTick.Time) >= 0) { continue; }
				FirstTick = ti;
			}
			foreach(TickInfo ti in lastTicks.Values) {
				if(LastTick != null && ti.Time.CompareTo(LastTick.Time) <= 0) { continue; }
				LastTick = ti;
			}
		}
		internal override void Clear() {
			FirstTick = null;
			LastTick = null;
			firstTicks.Clear();
			lastTicks.Clear();
			base.Clear();
		}
		/// <summary>
		/// Total delegates to the full Clear; any other type loses only its own entries, and the
		/// overall pair is rebuilt from what remains before the base volume for that type is
		/// cleared.
		/// </summary>
		internal override void Clear(TickType tickType) {
			if(tickType == TickType.Total) {
				Clear();
				return;
			}
			firstTicks.Remove(tickType);
			lastTicks.Remove(tickType);
			FirstTick = null;
			LastTick = null;
			updateFirstLastTickFromTicks();
			base.Clear(tickType);
		}
		internal override UpDownVolume Clone() {
			return new TickInfoFilteredUpDownVolume(this);
		}
		public override String ToString() {
			return "TickInfoOfFilteredUpDownVolume[FirstTick=" + FirstTick + ",LastTick=" + LastTick + "," + Environment.NewLine + "    base: " + base.ToString() + "]";
		}
	}
}
