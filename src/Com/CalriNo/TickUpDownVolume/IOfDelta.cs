/*
 * Adds absorption counts to delta, with volume and delta reads that take an AbsorbedVolumePolicy.
 */
using Com.CalriNo.MarketData;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface IOfDelta : IDelta, IAbsorption
    {
        long GetOfVolume(TickType tickType, AbsorbedVolumePolicy absorbedVolumePolicy);
        long GetOfDelta(AbsorbedVolumePolicy absorbedVolumePolicy);
    }  
}
