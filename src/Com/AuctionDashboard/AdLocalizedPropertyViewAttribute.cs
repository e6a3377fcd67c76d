/*
 * Property attribute that adds two resource keys to the display flags and looks up the category
 * and name text from the dashboard resources on each call, so the strings follow the UI culture
 * current at lookup time.
 */
using System;

using Com.AuctionDashboard;
using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard {
	[AttributeUsage(AttributeTargets.Property)]
	internal class AdLocalizedPropertyViewAttribute : AdPropertyViewAttribute {	
	    // Constructor.
		internal AdLocalizedPropertyViewAttribute(string adResourcesCategoryKey, string adResourcesNameKey,
				bool isDisplayProperty, bool isSizesProperty, bool isChartLinkerIgnoreProperty)
				: base(isDisplayProperty, isSizesProperty, isChartLinkerIgnoreProperty) {
			
			AdResourcesCategoryKey = adResourcesCategoryKey;
			AdResourcesNameKey = adResourcesNameKey;
		}
		
		internal string AdResourcesCategoryKey { get; private set; } 
		internal string AdResourcesNameKey     { get; private set; } 
		
		/// <summary>
		/// ResourceManager.GetString returns null when the key has no entry.
		/// </summary>
		internal string GetCategory() {
			return AdResources.ResourceManager.GetString(AdResourcesCategoryKey);
		}
		
		internal string GetName() {
			return AdResources.ResourceManager.GetString(AdResourcesNameKey);
		}
	}
}
