/*
 * Classifies ticks; None, Buy and Sell alias Neutral, Up and Down.
 */
namespace Com.CalriNo.MarketData
{
    internal enum TickType
    {
        Neutral = 0,
        Up = 1,
        Down = 2,
        Total = 3,
        None = Neutral,
        Buy = Up,
        Sell = Down
    }
}
