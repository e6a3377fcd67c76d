/*
 * Extends IOfComposite with one depth query per side, picked by the ask flag.
 */
namespace Com.CalriNo.MarketData
{
    internal interface ILevel1OfComposite : IOfComposite
    {
        double CumInitialAcceptedDepth(bool ask);
    }
}
