/*
 * Stores and returns one MarkerStrategy per strategy-type key, using the same three type
 * parameters as the markable objects it serves.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IMarkerStrategyProvider<TMarkers, TMarkable, TStrategy>
        where TMarkable : IMarkable<TMarkers, TMarkable, TStrategy>
    {
        MarkerStrategy<TMarkers, TMarkable, TStrategy> GetMarkerStrategy(TStrategy markerStrategyType);

        void SetMarkerStrategy(TStrategy markerStrategyType, MarkerStrategy<TMarkers, TMarkable, TStrategy> markerStrategy);
    }
}
