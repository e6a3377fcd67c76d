/*
 * A marker interface that adds no members to IOfComposite.
 */
namespace Com.CalriNo.MarketData
{
    internal interface ILevel2OfComposite : IOfComposite
    {
    }
}
