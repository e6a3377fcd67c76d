namespace Com.AuctionDashboard.UI
{
    /// <summary>
    /// The AdChartControl properties saved and restored by AdPropertyView.
    /// </summary>
    public interface IAdChartControl
    {
        /// <summary>
        /// Must stay both readable and writable, because the saved value is written back on
        /// restore.
        /// </summary>
        int BarSpace { get; set; }
    }
}
