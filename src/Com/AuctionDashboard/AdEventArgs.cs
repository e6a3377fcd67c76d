/*
 * Event argument types for the dashboard. A shared base carries a UI-refresh flag and a tag list
 * that handlers can mark as the args pass through them, and a generic layer adds one read-only
 * State value set at construction. Each concrete subclass only fixes the State type, and the
 * market data variant also records the bar index it refers to.
 */
using System;
using System.Collections.Generic;

namespace Com.AuctionDashboard {
	public class AdEventArgsBase : EventArgs {
		
		/// <summary>
		/// This is a one-way switch: nothing in this class clears the flag once it is set, so a
		/// request made by any handler stays visible to every later reader of the same args.
		/// </summary>
		internal void RequestUiRefresh() {
			UiRefreshRequested = true;
		}
	
		internal bool UiRefreshRequested { get; private set; }
		/// <summary>
		/// Stays null until the first non-null tag is added, so readers must check for null before
		/// enumerating.
		/// </summary>
		internal List<object> Tags     { get; private set; }
		
		/// <summary>
		/// Null tags are ignored, and a tag already present by List.Contains (that is, by Equals)
		/// is not added again, so tagging the same object twice leaves one entry.
		/// </summary>
		internal void Tag(object tag) {
			if(tag == null) {
				return;
			}
			if(Tags != null) {
				if(Tags.Contains(tag)) {
					// A NOOP to avoid endless loops.
					return;
				}
			} else {
				Tags = new List<object>();
			}
			Tags.Add(tag);
		}
	} // end of class AdEventArgsBase.
	
	public abstract class AbstractAdEventArgs<T> : AdEventArgsBase {

		protected AbstractAdEventArgs(T state) {
			State = state;
		}

		internal T State { get; private set; }

		/// <summary>
		/// Tags are not included in this text, only State and the refresh flag.
		/// </summary>
		public override string ToString() {
			return "AbstractAdEventArgs[State=" + State + 
				", UiRefreshRequested=" + UiRefreshRequested + "]";
		}
	} // end of class AbstractAdEventArgs<T>.
	
	internal class AdPropertyChangedEventArgs : AbstractAdEventArgs<string> { // Property name
		internal AdPropertyChangedEventArgs(string propertyName) : base(propertyName) {
		}
	}
	
	internal class AdEventArgs : AbstractAdEventArgs<AdEventArgsState> { // AdEventArgsState
		internal AdEventArgs(AdEventArgsState state) : base(state) {
		}
	}
	
	internal class AdMarketDataEventArgs : AbstractAdEventArgs<AdMarketDataEventArgsState> {
	
		/// <summary>
		/// currentBar is stored as given, with no range check.
		/// </summary>
		internal AdMarketDataEventArgs(AdMarketDataEventArgsState state, int currentBar)
			: base(state) {
			CurrentBar = currentBar;
		}
		
		// Properties
		internal int CurrentBar { get; private set; }
	}

	internal class AdAvEventArgs : AbstractAdEventArgs<AdAvEventArgsState> { // AdAvEventArgsState
		internal AdAvEventArgs(AdAvEventArgsState state) : base(state) {
		}
	}

	internal class AdFilterEventArgs : AbstractAdEventArgs<AdFilterEventArgsState> { // AdFilterEventArgsState
		internal AdFilterEventArgs(AdFilterEventArgsState state) : base(state) {
		}
	}
	
	internal class AdStrategiesEventArgs : AbstractAdEventArgs<AdStrategiesEventArgsState> {
		internal AdStrategiesEventArgs(AdStrategiesEventArgsState state) : base(state) {
		}
	}
	
	internal class AdDeltasEventArgs : AbstractAdEventArgs<AdDeltasEventArgsState> {
		internal AdDeltasEventArgs(AdDeltasEventArgsState state) : base(state) {
		}
	}
	
	internal class AdBarsEventArgs : AbstractAdEventArgs<AdBarsEventArgsState> {
		internal AdBarsEventArgs(AdBarsEventArgsState state) : base(state) {
		}
	}
	
	internal class AdSessionProfilesEventArgs : AbstractAdEventArgs<AdSessionProfilesEventArgsState> {
		internal AdSessionProfilesEventArgs(AdSessionProfilesEventArgsState state) : base(state) {
		}
	}
	
	internal class AdChartEventArgs : AbstractAdEventArgs<AdChartEventArgsState> {
		internal AdChartEventArgs(AdChartEventArgsState state) : base(state) {
		}
	}
	
	internal class AdOneClickChartTradingEventArgs : AbstractAdEventArgs<AdOneClickChartTradingEventArgsState> {
		internal AdOneClickChartTradingEventArgs(AdOneClickChartTradingEventArgsState state) : base(state) {
		}
	}
	
	internal class AdChartControlEventArgs : AbstractAdEventArgs<AdChartControlEventArgsState> {
		internal AdChartControlEventArgs(AdChartControlEventArgsState state) : base(state) {
		}
	}
	
	internal class AdPlotElementsEventArgs : AbstractAdEventArgs<AdPlotElementsEventArgsState> {
		internal AdPlotElementsEventArgs(AdPlotElementsEventArgsState state) : base(state) {
		}
	}
} // end of namespace Com.AuctionDashboard.
