/*
 * BarData stores the per-price volume of a single chart bar, or of a session or composite when its
 * bar id is negative, and builds PriceData entries that point back to it. The data type it reports
 * only rises, taking the largest value among the volume sources added to it. A parent SessionData
 * supplies the filter size, the aggregation flag and the absorbed volume policy, and the bar
 * reports aggregation changes back to that parent. High/low and max-volume-price change events
 * either fire at once or, while a caller-supplied list is attached, are merged into one queued
 * entry per event type.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using NinjaTrader.Data;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;

namespace Com.CalriNo.TickUpDownVolume {
	internal class BarData : BarDataBase<BarData, PriceData>, IDisposable, IBarOhlc, IDataType, ISuspendEvents, ITaggable {
		
		/// <summary>
		/// The result is built with bar id 0 so that each AddAllVolume call raises DataType from
		/// its composite. Only then is the id set to -4, so OHLC values come from the merged prices
		/// and not from a chart bar.
		/// </summary>
		internal static BarData CreateCompositeBarData(IEnumerable<BarData> composites, Bars bars, long filterSize, bool useAggregation, AbsorbedVolumePolicy absorbedVolumePolicy) {
			var result = new BarData(0, bars, filterSize, useAggregation, absorbedVolumePolicy);
			foreach (var composite in composites)
				result.AddAllVolume<BarData, PriceData>(composite);
			result.SetBarId(-4);
			return result;
		}
		
		private ITaggableHelper tags = new ITaggableHelper();

		/// <summary>
		/// A negative barId marks a session-level bar, which takes the session-bars absorbed volume
		/// policy instead of the per-bar one.
		/// </summary>
		internal BarData(int barId, SessionData parentSession) : base(parentSession.Bars, parentSession.FilterSize, parentSession.UseAggregation, barId < 0 ? parentSession.SessionBarsAbsorbedVolumePolicy : parentSession.BarsAbsorbedVolumePolicy) {
			DataType = parentSession.DataType;
			parent = parentSession;
			this.barId = barId;
		}
		
		protected BarData(int barId, Bars bars, long filterSize, bool useAggregation, AbsorbedVolumePolicy absorbedVolumePolicy) : base(bars, filterSize, useAggregation, absorbedVolumePolicy) {
			DataType = DataType.RealTime;
			this.barId = barId;
		}
		
		/// <summary>
		/// With copyAllTags, bar tags and per-price tags are copied. Price tags are matched by
		/// position, so this depends on this bar's prices enumerating in the same order, and with
		/// no more entries, than clone.prices.ToArray().
		/// </summary>
		protected BarData(BarData clone, Bars bars, bool copyAllMarkers, bool copyAllTags) : base(clone, bars, copyAllMarkers) {
			DataType = clone.DataType;
			barId = clone.barId;
			if (copyAllTags) {
				tags.CopyTagsFrom(clone.tags);
				PriceData[] clonePriceArray = clone.prices.ToArray();
				int i = 0;
				foreach (PriceData priceData in prices)
					priceData.CopyTagsFrom(clonePriceArray[i++]);
			}
		}
		
		/// <summary>
		/// The new bar has the same settings and DataType but no parent and no volume.
		/// </summary>
		protected override BarData NewBarDataBase() {
			return new BarData(BarId, prices.Bars, FilterSize, UseAggregation, AbsorbedVolumePolicy) { DataType = DataType };
		}
		
		protected override PriceData NewPriceForThisBar(double price) {
			return new PriceData(this, price);
		}
		
		protected override PriceData NewPriceForNewBar(BarData parent, double price) {
			return new PriceData(parent, price);
		}
		
		/// <summary>
		/// The parent session is told after the base handling, so it sees the updated value.
		/// </summary>
		protected override void OnAggregatingVolumeOuterChanged() {
			base.OnAggregatingVolumeOuterChanged();
			if (Parent != null)
				Parent.ChildAggregatingVolumeOuterChanged(this);
		}

		#region UpDownVolume methods for adding volume that update barId DataType
		
		/// <summary>
		/// DataType is raised only for chart bars (barId &gt;= 0), only when the added source
		/// carries nonzero total raw volume, and only if that source reports a DataType. Empty
		/// sources leave it unchanged.
		/// </summary>
		internal override void AddAllVolume(UpDownVolume upDownVolume) {
			base.AddAllVolume(upDownVolume);
			if (barId >= 0 && upDownVolume.RawVolume(TickType.Total) > 0 && upDownVolume is IDataType)
				updateDataTypeFromAddedIDataType((IDataType)upDownVolume);
		}
			
		internal override void AddAllVolume(FilteredUpDownVolume filteredUpDownVolume) {
			base.AddAllVolume(filteredUpDownVolume);
			if (barId >= 0 && filteredUpDownVolume.RawVolume(TickType.Total) > 0 && filteredUpDownVolume is IDataType)
				updateDataTypeFromAddedIDataType((IDataType)filteredUpDownVolume);
		}
		
		internal override bool AddAllVolume(TickInfoFilteredUpDownVolume tickInfoFilteredUpDownVolume) {
			bool result = base.AddAllVolume(tickInfoFilteredUpDownVolume);
			if (barId >= 0 && tickInfoFilteredUpDownVolume.RawVolume(TickType.Total) > 0 && tickInfoFilteredUpDownVolume is IDataType)
				updateDataTypeFromAddedIDataType((IDataType)tickInfoFilteredUpDownVolume);
			return result;
		}
		
		internal override bool AddAllVolume(OfFilteredUpDownVolume ofFilteredUpDownVolume) {
			bool result = base.AddAllVolume(ofFilteredUpDownVolume);
			if (barId >= 0 && ofFilteredUpDownVolume.RawVolume(TickType.Total) > 0 && ofFilteredUpDownVolume is IDataType)
				updateDataTypeFromAddedIDataType((IDataType)ofFilteredUpDownVolume);
			return result;
		}
		#endregion UpDownVolume methods for adding volume that update barId DataType
		
		/// <summary>
		/// Unlike the single-volume overloads above, these update DataType before the base merge.
		/// The decision rests on the source's own volume, not on what the merge adds.
		/// </summary>
		internal override bool AddAllVolume<B, P>(BarDataBase<B, P> barData) {
			if (barId >= 0 && barData.RawVolume(TickType.Total) > 0 && barData is IDataType)
				updateDataTypeFromAddedIDataType((IDataType)barData);
			return base.AddAllVolume(barData);
		}
		
		internal override bool AddAllVolume<B, P>(BarDataBase<B, P> barData, bool setClose) {
			if (barId >= 0 && barData.RawVolume(TickType.Total) > 0 && barData is IDataType)
				updateDataTypeFromAddedIDataType((IDataType)barData);
			return base.AddAllVolume(barData, setClose);
		}
		
		/// <summary>
		/// The larger numeric enum value wins, so DataType never goes down through this path.
		/// </summary>
		private void updateDataTypeFromAddedIDataType(IDataType iDataType) {
			DataType = (DataType)Math.Max((int)DataType, (int)iDataType.DataType);
		}

		public DataType DataType { get; protected set; }
		internal void SetDataType(DataType value) { DataType = value; }
		

		#region managing parent SessionData

		internal virtual SessionData Parent {
			get { return parent; }
			// Assigning the same parent is a no-op. A new non-null parent overwrites filter size,
			// aggregation and policy, but DataType is taken from it only while the bar holds no
			// volume. Setting null keeps the current settings.
			set {
				if (parent == value)
					return;
				parent = value;
				
				if (value != null) {
					// copy in values from parent
					
					if (RawVolume(TickType.Total) == 0)
						DataType = value.DataType;
					FilterSize = parent.FilterSize;
					UseAggregation = parent.UseAggregation;
					AbsorbedVolumePolicy = barId < 0 ? parent.SessionBarsAbsorbedVolumePolicy : parent.BarsAbsorbedVolumePolicy;
				}
			}
		}
		
		private SessionData parent;

		internal int BarId { get { return barId; } }
		internal void SetBarId(int barId) { this.barId = barId; }
		private int barId;

		/// <summary>
		/// Session and composite bars (negative id) read OHLC from their own prices and give -1
		/// when empty. Chart bars read NinjaTrader Bars at index barId.
		/// </summary>
		public virtual double BarOhlcOpen { get { return barId < 0 ? OpenPrice != null ? OpenPrice.Price : -1 : prices.Bars.GetOpen(barId); } }
		public virtual double BarOhlcHigh { get { return barId < 0 ? prices.Count > 0 ? prices.Highest.Price : -1 : prices.Bars.GetHigh(barId); } }
		public virtual double BarOhlcLow { get { return barId < 0 ? prices.Count > 0 ? prices.Lowest.Price : -1 : prices.Bars.GetLow(barId); } }
		public virtual double BarOhlcClose { get { return barId < 0 ? ClosePrice != null ? ClosePrice.Price : -1 : prices.Bars.GetClose(barId); } }
		/// <summary>
		/// Compares close with open through the bars' price comparison, giving the bar's up/down
		/// direction.
		/// </summary>
		public virtual int BarOhlcUpDown { get { return PriceUtil.Compare(prices.Bars, BarOhlcClose, BarOhlcOpen); } }
		internal virtual double MaxHigh {
			get {
				// For chart bars this is the larger of the traded-volume high and the chart high,
				// e.g. prices up to 101.5 against a bar high of 101.25 gives 101.5. It reads
				// Parent.Bars, so a chart bar needs a parent here.
				return barId >= 0 ? prices.Count > 0 ? Math.Max(prices.Highest.Price, Parent.Bars.GetHigh(barId)) : Parent.Bars.GetHigh(barId) :
					prices.Count > 0 ? prices.Highest.Price : -1;
			}
		}
		
		internal virtual double MinLow {
			get {
				// Mirror of MaxHigh using the lower of the two lows. It also needs a parent for
				// barId >= 0 and gives -1 for an empty negative-id bar.
				return barId >= 0 ? prices.Count > 0 ? Math.Min(prices.Lowest.Price, Parent.Bars.GetLow(barId)) : Parent.Bars.GetLow(barId) :
					prices.Count > 0 ? prices.Lowest.Price : -1;
			}
		}

		#endregion managing parent SessionData

		#region HighLowChanged
		
		internal class HighLowChangedEventArgs : EventArgs {
			internal HighLowChangedEventArgs(bool highChanged, bool lowChanged) {
				HighChanged = highChanged;
				LowChanged = lowChanged;
			}
			internal bool HighChanged { get; private set; }
			internal bool LowChanged { get; private set; }
		}
		
		internal event EventHandler<HighLowChangedEventArgs> HighLowChanged;
		
		/// <summary>
		/// While suspended, an already queued HighLowChanged entry is removed and replaced at the
		/// end by one whose flags are OR-ed, e.g. pending (true,false) plus (false,true) gives
		/// (true,true). Returning right after the change avoids continuing the enumeration of the
		/// modified list. With no subscribers, nothing is logged or queued.
		/// </summary>
		protected override void OnHighLowChanged(bool highChanged, bool lowChanged) {
			if (HighLowChanged != null) {
				if (parent != null && Parent.Logger.IsDebugVerbose)
					parent.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "BarData.OnHighLowChanged: BarId=", BarId, ", highChanged=", highChanged, ", lowChanged=", lowChanged,
						suspendedEvents != null ? " [Enqueueing suspended event]." : ".");

				if (suspendedEvents != null) {
					foreach (EventInvoker ei in suspendedEvents)
						if (ei.Event is HighLowChangedEventArgs) {
							suspendedEvents.Remove(ei);
							HighLowChangedEventArgs combinedHighLowChangedEventArgs = (HighLowChangedEventArgs)ei.Event;
							suspendedEvents.Add(EventInvoker.Create(this, new HighLowChangedEventArgs(highChanged || combinedHighLowChangedEventArgs.HighChanged, lowChanged || combinedHighLowChangedEventArgs.LowChanged), HighLowChanged));
							return;
						}
					suspendedEvents.Add(EventInvoker.Create(this, new HighLowChangedEventArgs(highChanged, lowChanged), HighLowChanged));
				}
				else
					HighLowChanged(this, new HighLowChangedEventArgs(highChanged, lowChanged));
			}
		}
		#endregion HighLowChanged
		
		#region MaxVolumePriceChanged
		
		internal class MaxVolumePriceChangedEventArgs : EventArgs {
			internal MaxVolumePriceChangedEventArgs(bool unfiltered, bool filtered) {
				Unfiltered = unfiltered;
				Filtered = filtered;
			}
			internal bool Unfiltered { get; private set; }
			internal bool Filtered { get; private set; }
		}
		
		internal event EventHandler<MaxVolumePriceChangedEventArgs> MaxVolumePriceChanged;
		
		/// <summary>
		/// Same merging as OnHighLowChanged: at most one queued max-volume-price entry per bar,
		/// with its flags OR-ed together.
		/// </summary>
		protected override void OnMaxVolumePriceChanged(bool unfiltered, bool filtered) {
			if (MaxVolumePriceChanged != null) {
				if (parent != null && Parent.Logger.IsDebugVerbose)
					parent.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "BarData.OnMaxVolumePriceChanged(", unfiltered, ", ", filtered, ")",
						suspendedEvents != null ? " [Enqueueing suspended event]." : ".");

				if (suspendedEvents != null) {
					foreach (EventInvoker ei in suspendedEvents)
						if (ei.Event is MaxVolumePriceChangedEventArgs) {
							suspendedEvents.Remove(ei);
							MaxVolumePriceChangedEventArgs combinedMaxVolumePriceChangedEventArgs = (MaxVolumePriceChangedEventArgs)ei.Event;
							suspendedEvents.Add(EventInvoker.Create(this, new MaxVolumePriceChangedEventArgs(combinedMaxVolumePriceChangedEventArgs.Unfiltered || unfiltered, combinedMaxVolumePriceChangedEventArgs.Filtered || filtered), MaxVolumePriceChanged));
							return;
						}
					suspendedEvents.Add(EventInvoker.Create(this, new MaxVolumePriceChangedEventArgs(unfiltered, filtered), MaxVolumePriceChanged));
				}
				else
					MaxVolumePriceChanged(this, new MaxVolumePriceChangedEventArgs(unfiltered, filtered));
			}
		}
		#endregion MaxVolumePriceChanged
		#region ISuspendEvents, Suspending and resuming events without side effects

		/// <summary>
		/// The list belongs to the caller and may collect entries from several objects. Events
		/// raised from now on are appended to it instead of firing.
		/// </summary>
		public void SuspendEvents(List<EventInvoker> suspendedEvents) {
			this.suspendedEvents = suspendedEvents;
		}

		/// <summary>
		/// Only detaches the list. Queued entries are not invoked here, so the caller must run
		/// them.
		/// </summary>
		public void ResumeEvents() {
			suspendedEvents = null;
		}
		
		private List<EventInvoker> suspendedEvents = null;
		#endregion

		#region ITaggable.Tag methods
		
		public object Tag(object key, object value) { return tags.Tag(key, value); }
		public object Tag(object key) { return tags.Tag(key); }
		
		#endregion
		
		internal void CopyTagsFrom(BarData source) { tags.CopyTagsFrom(source.tags); }

		#region MGF methods
		
		/// <summary>
		/// PriceData entries that still point to this bar are detached first, so they do not keep a
		/// reference to the emptied bar.
		/// </summary>
		internal override void Clear() {
			foreach (PriceData pd in prices.Values)
				if (pd.Parent == this)
					pd.Parent = null;
			
			base.Clear();
		}
		
		/// <summary>
		/// Clearing one tick type on its own is rejected for bars.
		/// </summary>
		internal override void Clear(TickType tickType) {
			throw new InvalidOperationException("BarData.Clear(TickType) is not supported.");
		}
		
		/// <summary>
		/// These clones copy no tags. Only the three-argument overload can copy them.
		/// </summary>
		internal override UpDownVolume Clone() {
			return new BarData(this, prices.Bars, false, false);
		}
		
		internal override BarData Clone(bool copyAllMarkers) {
			return new BarData(this, prices.Bars, copyAllMarkers, false);
		}
		
		internal virtual BarData Clone(Bars bars, bool copyAllMarkers, bool copyAllTags) {
			return new BarData(this, bars, copyAllMarkers, copyAllTags);
		}
		#endregion
		
		/// <summary>
		/// Besides clearing volume and tags, it drops every subscriber of both events.
		/// </summary>
		public void Dispose() {
			Clear();
			HighLowChanged = null;
			MaxVolumePriceChanged = null;
			tags.Clear();
		}
		
		public override String ToString() {
			return "BarData[BarId=" + BarId + ", DataType=" + DataType + ", base: " + base.ToString() + "]";
		}
	}
}
