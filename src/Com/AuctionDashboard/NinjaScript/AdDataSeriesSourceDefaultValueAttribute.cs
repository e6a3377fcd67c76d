#region Using declarations
using System;
#endregion
namespace Com.AuctionDashboard.NinjaScript
{
	/// <summary>
	///
	/// These are now used for general setup of AdDataSeries objects, not just exposing series as NT7 plotter objects.
	///
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	internal class AdDataSeriesSourceDefaultValueAttribute : Attribute
	{
		/// <summary>
		/// Only fields can carry this attribute. The value is used when setting up the marked
		/// AdDataSeries.
		/// </summary>
		internal AdDataSeriesSourceDefaultValueAttribute(double defaultValue)
		{
			DefaultValue = defaultValue;
		}

		public double DefaultValue { get; set; }
	}
}
