using System;

namespace Com.CalriNo.TickUpDownVolume
{
    /// <summary>
    /// Define the marker flags that can be placed on a price directly to indicate a notable region or transition.
    /// </summary>
    [Flags]
    internal enum BarMarker
    {
        /// <summary>
        /// No marker.
        /// </summary>
        None = 0,
    }
}
