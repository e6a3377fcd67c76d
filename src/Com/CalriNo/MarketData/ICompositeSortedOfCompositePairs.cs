/*
 * A marker interface that adds no members to ISortedOfCompositePairs.
 */
namespace Com.CalriNo.MarketData
{
    internal interface ICompositeSortedOfCompositePairs : ISortedOfCompositePairs
    {
    }
}
