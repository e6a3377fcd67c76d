/*
 * A self-referencing contract for objects that carry a TMarkers value.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IMarkable<TMarkers, TMarkable, TStrategy>
        where TMarkable : IMarkable<TMarkers, TMarkable, TStrategy>
    {
        TMarkers Markers { get; }
    }
}
