#region Using declarations
using System;
#endregion

namespace	Com.AuctionDashboard									// http://msdn.microsoft.com/en-us/library/aa651011.aspx
{
    // http://msdn.microsoft.com/en-us/library/e3dcb1x4.aspx
    // parameter types are limited to attribute parameter types, i.e. so no generic lists allowed
    // array properties only allow one dimensional arrays with elements of types string, TypeRef, bool, char, byte, double, float, int, long, short, sbyte, uint, ulong, or ushort or object (this allows to mix of these types)

    [AttributeUsage( AttributeTargets.Property )]							// this attribute is only allowed for properties
    internal class	AdChartLinkerAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments and stores nothing, so only the presence of this attribute on a
        /// property carries any meaning.
        /// </summary>
        public	AdChartLinkerAttribute()
        {
        }
    }
}
