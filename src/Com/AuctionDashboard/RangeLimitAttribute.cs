/*
 * Property attribute that records a numeric minimum and maximum; the constructor stores them as
 * given, without checking that min is not above max.
 */
using System;

using NinjaTrader.Cbi;

using Com.AuctionDashboard;

namespace Com.AuctionDashboard {
	[AttributeUsage(AttributeTargets.Property)]
	internal class RangeLimitAttribute : Attribute {
		
		// Constructor.
		internal RangeLimitAttribute(double min, double max) {
			Min = min;
			Max = max;
		}
		
		internal double Min { get; private set; }
		internal double Max { get; private set; }
	}
}
