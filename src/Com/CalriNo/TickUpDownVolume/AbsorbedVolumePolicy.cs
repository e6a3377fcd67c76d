/*
 * Chooses how absorbed contracts enter volume and delta figures; IgnoreAbsorbedContracts and
 * NoChange both share None's value 0.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    public enum AbsorbedVolumePolicy
    {
        None = 0,

        IgnoreAbsorbedContracts = None,

        NoChange = None,

        SubtractAbsorbedContractsAtPrice = 1,

        AddAbsorbedContractsAtPrice = 2,

        AddAbsorbedContractsAtAuction = 3,

        IncreaseImbalance = 4,

        AbsorptionOnly = 5,

        AbsorptionOnlyInReverse = 6,
    }
}
