/*
 * An empty interface that declares no members of its own.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IBarMarkerStrategyType
    {
    }
}
