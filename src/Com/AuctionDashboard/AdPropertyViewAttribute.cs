/*
 * Property attribute holding three flags about how a property is shown, sized and treated by the
 * chart linker; all are set only through a constructor.
 */
using System;

namespace Com.AuctionDashboard {
	[AttributeUsage(AttributeTargets.Property)]
	internal class AdPropertyViewAttribute : Attribute {
		
		/// <summary>
		/// Leaves all three flags false.
		/// </summary>
		internal AdPropertyViewAttribute() {
		}
		
	    // Constructor.
		internal AdPropertyViewAttribute(bool isDisplayProperty, bool isSizesProperty, bool isChartLinkerIgnoreProperty) {
			IsDisplayProperty = isDisplayProperty;
			IsSizesProperty = isSizesProperty;
			IsChartLinkerIgnoreProperty = isChartLinkerIgnoreProperty;
		}

		internal bool IsDisplayProperty         { get; private set; } 
		internal bool IsSizesProperty           { get; private set; } 
		internal bool IsChartLinkerIgnoreProperty { get; private set; } 
	}
}
