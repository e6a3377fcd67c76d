/*
 * A flag holder that tests, adds and removes whole flag sets and checks whether it applies to a
 * TickType.
 */
using System;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IMarkers<TMarker>
    {
        bool HasAllFlags(TMarker flags);
        void AddAllFlags(TMarker flags);
        void RemoveAllFlags(TMarker flags);
        TMarker Flags { get; }

        bool AppliesTo(MarketData.TickType appliesTo);
    }
}
