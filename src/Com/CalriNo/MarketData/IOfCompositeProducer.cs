/*
 * Supplies a Level1OfComposite for a given price value.
 */
namespace Com.CalriNo.MarketData
{
    internal interface IOfCompositeProducer
    {
        Level1OfComposite GetOfCompositeForLevel1(double price);
    }
}
