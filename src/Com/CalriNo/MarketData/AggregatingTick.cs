using System;
using System.Collections.Generic;
namespace Com.CalriNo.MarketData {
	/// <summary>
	/// Tick that accumulates consecutive trades of one TickType. Parent and watches link ticks that
	/// follow the aggregation of another tick.
	/// </summary>
	internal class AggregatingTick : OfAggregatingTickInfo {
		private bool lastUpdateBeganAggregation;
		private int beginEndUpdate;
		private long priorAggregatingVolumeOuter;
		private List<AggregatingTick> watches = new List<AggregatingTick>();

		/// <summary>
		/// Carries no trade. UpdateLast treats a default tick as the start of a new aggregation.
		/// </summary>
		internal AggregatingTick() : base(TickType.Total, default(System.DateTime), 0d, 0L, 0L, 0L, false, false) {
			IsDefault = true;
		}

		// copy another AggregatingTick
		protected AggregatingTick(AggregatingTick clone, bool copyParent) 
		: base(clone.TickType, clone.Time, clone.Price, clone.Volume, clone.AbsorbedVolume, clone.AggregatingVolume, clone.IsAggregating, clone.AggregationCaptured) 
		{
			SetFirst(clone.FirstTickTime, clone.FirstTickVolume);
			IsDefault = clone.IsDefault;
			lastUpdateBeganAggregation = clone.lastUpdateBeganAggregation;
			beginEndUpdate = clone.beginEndUpdate;
			priorAggregatingVolumeOuter = clone.priorAggregatingVolumeOuter;
			// Only CloneWatched copies the parent link. The copy registers itself with the parent
			// so Reset and capture reach it.
			if (copyParent) {
				Parent = clone.Parent;
				if(Parent != null) {
					// if our clone has a parent then it is part of the watches list
					Parent.watches.Add(this);
				}
			}
		}

		// copy an AggregatingTick
		internal void SetFromAggregatingTick(AggregatingTick clone) {
			SetAggregatingTickInfo(clone.TickType, clone.Time, clone.Price, clone.Volume, clone.AggregatingVolume, clone.IsAggregating, clone.AggregationCaptured);
			SetFirst(clone.FirstTickTime, clone.FirstTickVolume);
			SetAbsorbedVolume(clone.AbsorbedVolume);
			IsDefault = clone.IsDefault;
			lastUpdateBeganAggregation = clone.lastUpdateBeganAggregation;
			beginEndUpdate = clone.beginEndUpdate;
			priorAggregatingVolumeOuter = clone.priorAggregatingVolumeOuter;
		}

		internal bool IsDefault { get; private set; }

		// Reset, Parent, watches: Keeping track of aggregation when the current aggregation may be the tail end of another aggregation
		internal void Reset() {
			SetAggregatingTickInfo(TickType.Total, default(System.DateTime), 0d, 0L, 0L, false, false);
			SetAbsorbedVolume(0L);
			// Detaches both directions so no tick keeps a Parent that no longer lists it.
			if(watches != null) {
				// tell our watches they no longer have a parent
				foreach(AggregatingTick watch in watches) {
					watch.Parent = null;
				}
				watches.Clear();
			}
			if(Parent != null) {
				// remove this from the parent: it is no longer watching us
				Parent.watches.Remove(this);
				Parent = null;
			}
			lastUpdateBeganAggregation = false;
			IsDefault = true;
		}

		internal void TrimToLast() {
			if(IsDefault) { return; }
			// Collapses to the last trade: aggregating volume becomes Volume, and IsAggregating
			// becomes false.
			SetAggregatingTickInfo(TickType, Time, Price, Volume, Volume, false, AggregationCaptured);
		}

		internal AggregatingTick Parent { get; private set; }

		/// <summary>
		/// The root's AggregatingVolume is the volume of the whole outer aggregation.
		/// </summary>
		internal long AggregatingVolumeOuter() {
			AggregatingTick parent = this;
			while(parent.Parent != null) {
				parent = parent.Parent;
			}
			return parent.AggregatingVolume;
		}

		internal void BeginEndUpdate(bool begin) {
			// States: 0 not in a batch, 1 batch begun, 2 updated inside a batch. Leaving state 2
			// by either call flushes the one held notification.
			if(beginEndUpdate == 2 && priorAggregatingVolumeOuter != -1L) {
				// we are about to set it to "not updating", and we were updating.  Send notifications 
				doOnAggregatingVolumeOuterChanged(priorAggregatingVolumeOuter);
			}
			beginEndUpdate = begin ? 1 : 0;
		}

		// UpdateLast: update this aggregatingTick with information from another trade
		// if aggregationCaptured is not true and the tickType of the update is the same as the tickType of this ican just update the SetLast information
		// otherwise capture the aggregation info, reset and then set tickType, time, price, etc.
		internal void UpdateLast(TickType tickType, DateTime time, double price, long volume, long absorbedVolume) {
			// An update inside a begun batch moves to state 2, which defers the notification at
			// the end. Outside a batch the state is forced to 0.
			if(beginEndUpdate == 1) {
				beginEndUpdate = 2;
			} else {
				beginEndUpdate = 0;
			}
			// A type change ends the running aggregation before the new trade starts one.
			if(!IsDefault && !AggregationCaptured && this.TickType != tickType) {
				CaptureAggregation();	// We were aggregating and this tick called for a capture and removal
			}
			// Now see if the new tick is different and, if so, need to start a new aggregation
			if(!AggregationCaptured && this.TickType == tickType && !IsDefault) {
				// This is a case of adding a tick to the aggregation
				priorAggregatingVolumeOuter = Parent == null ? AggregatingVolume : -1L;
				lastUpdateBeganAggregation = false;
				SetLast(time, price, volume);
			} else {
				// This is a case of initializing the aggregation with a single TickInfo
				priorAggregatingVolumeOuter = -1L;
				lastUpdateBeganAggregation = true;
				SetAggregatingTickInfo(tickType, time, price, volume, volume, false, false);
				IsDefault = false;
			}
			SetAbsorbedVolume(absorbedVolume);
			if(priorAggregatingVolumeOuter != -1L && beginEndUpdate != 2) {
				doOnAggregatingVolumeOuterChanged(priorAggregatingVolumeOuter);
			}
		}

		private void doOnAggregatingVolumeOuterChanged(long priorAggregatingVolumeOuter) {
			// Depth-first over the whole watch tree. Iterates a copy so watches may change during
			// notification.
			foreach(AggregatingTick watch in watches.ToArray()) {
				watch.OnAggregatingVolumeOuterChanged(priorAggregatingVolumeOuter);
				watch.doOnAggregatingVolumeOuterChanged(priorAggregatingVolumeOuter);
			}
		}

		// encapsulates a call to updateLast on aggregatingTick unless this.IsDefault is true in which case it does nothing giving a portable way to watch
		// an aggregation.
		internal void UpdateAndWatch(AggregatingTick aggregatingTick) {
			// A tick is added to watches only once, however often this is called.
			if(!watches.Contains(aggregatingTick)) {
				aggregatingTick.Parent = this;
				watches.Add(aggregatingTick);
			}

			// A default source has no trade to forward.
			if(!IsDefault) {
				// When this tick just started an aggregation, the watch's own aggregation is
				// captured first, keeping its links, so UpdateLast starts a new one instead of
				// appending.
				if(lastUpdateBeganAggregation) {
					// Need a peer aggregatingTick (with its own lastUpdateBeganAggregation) for a continuing aggregation
					aggregatingTick.captureAggregationImpl(false);
				}			
				aggregatingTick.UpdateLast(TickType, Time, Price, Volume, AbsorbedVolume);
			}
		}

		// CaptureAggregation: The aggregatiion for this instance has ended, this operation allows the underlying base (Time, TickType, Volume) to be overwritten by 
		// a call on the UpdateLast(TickType, ...) function and copies
		internal void CaptureAggregation() {
			captureAggregationImpl(true);
		}
		// removeWatches: if true this method will remove any trades that were happening "around" this trade as being the same as this type.  If this
		// instance is being tracked as a peer aggregation with another AggregatingTick then this argument should be false to allow for both peers to
		// be captured appropriately. Defaults to be true.
		private void captureAggregationImpl(bool removeWatches) {
            // OnCaptureAggregation fires once per aggregation. Default or already captured ticks
            // skip it but still pass the capture to their watches.
            if (!IsDefault && !AggregationCaptured) {
                SetAggregationCaptured(true);
                OnCaptureAggregation();
            }
			foreach(AggregatingTick watch in watches.ToArray()) {
				watch.captureAggregationImpl(removeWatches);
			}
			// With removeWatches the recursion has already cleared each watch's Parent. This
			// clears this tick's side.
			if(removeWatches) {
				watches.Clear();
				Parent = null;
			}
		}
		// override in order to capture base (Time, TickType, Volume) with AggregationInfo and also to potentially watch other AggregatingTicks with that
		// same information.
		protected virtual void OnCaptureAggregation() { }
		// fires when watched OuterAggregationVolume changes
		protected virtual void OnAggregatingVolumeOuterChanged(long priorAggregatingVolumeOuter) { }
		/// <summary>
		/// Omits the parent link so the copy is not added to any watches list.
		/// </summary>
		internal override VolumeEvent Clone() { return new AggregatingTick(this, false); }
		internal AggregatingTick CloneWatched() { return new AggregatingTick(this, true); }
	}
}
