/*
 * Builds a read-only display string from the dashboard's version text and its short-date version
 * date. The date comes first when the current culture reads right to left, and last otherwise.
 */
#region Using declarations
using System.Globalization;
using System.Xml.Serialization;

using Com.CalriNo.Util;
#endregion

namespace Com.AuctionDashboard
{
    class	AdVersionOneWayConverter : OneWayConverter<string>
    {
        // Properties
        // ----------
        protected override string			GetValue()							{ return CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? NinjaTrader.Indicator.AuctionDashboard.AdVersionDate.ToShortDateString() + " - " + NinjaTrader.Indicator.AuctionDashboard.AdVersionString : NinjaTrader.Indicator.AuctionDashboard.AdVersionString + " - " + NinjaTrader.Indicator.AuctionDashboard.AdVersionDate.ToShortDateString(); }
    }
}
