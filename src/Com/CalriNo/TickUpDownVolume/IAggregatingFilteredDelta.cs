/*
 * Extends filtered delta with an aggregation switch and a per-side maximum penetrated tick size; a
 * parent gets change notices from a child through the generic callback.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IAggregatingFilteredDeltaParent<TPrice>
        where TPrice :
        IAggregatingFilteredDelta
    {
        void ChildAggregatingVolumeOuterChanged(TPrice child); 
    }

    internal interface IAggregatingFilteredDelta : IFilteredDelta
    {
        bool UseAggregation { get; set; }
        long MaxPenetratedTickSize(bool buyVolume);
    }
}
