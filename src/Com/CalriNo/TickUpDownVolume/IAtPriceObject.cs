namespace Com.CalriNo.TickUpDownVolume
{
    /// <summary>
    /// Base for price-level objects such as IOfCompositePair.
    /// </summary>
    internal interface IAtPriceObject
    {
        /// <summary>
        /// The price at which the object lives.
        /// </summary>
        double Price { get; }
    }
}
