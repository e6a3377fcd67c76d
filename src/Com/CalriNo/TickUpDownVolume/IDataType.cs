namespace Com.CalriNo.TickUpDownVolume
{
    /// <summary>
    /// Define an interface for objects capable of being marked as a specific DataType.
    /// </summary>
    internal interface IDataType
    {
        /// <summary>
        /// Returns the DataType.
        /// </summary>
        DataType DataType { get; }
    }
}
