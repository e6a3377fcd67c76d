namespace Com.CalriNo.MarketData
{
    /// <summary>
    /// Define the length of a session or calendar time measure.
    /// </summary>
    internal enum SessionLength
    {
        /// <summary>
        /// Zero is the default, so an unset value reads as Unknown; the others rise from shortest
        /// to longest period.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A session is a trading session.
        /// </summary>
        Session = 1,
        /// <summary>
        /// A week is a week.
        /// </summary>
        Week = 2,
        /// <summary>
        /// A month is a month.
        /// </summary>
        Month = 3,
        /// <summary>
        /// A quarter is a three months.
        /// </summary>
        Quarter = 4,
        /// <summary>
        /// A year is a year.
        /// </summary>
        Year = 5
    }
}
