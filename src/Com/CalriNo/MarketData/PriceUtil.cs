/*
 * Converts and rounds prices on a bar series' instrument tick grid, delegating rounding to
 * Round2TickSize and comparison to the MasterInstrument.
 */
using System;

using NinjaTrader.Data;

namespace Com.CalriNo.MarketData {
    internal static class PriceUtil {
        internal static int ToTicks(Bars bars, double price) {
            // Rounds to the nearest whole tick: with a 0.25 tick, 100.25 gives 401; Math.Round's
            // default midpoint rule rounds exact halves to the even count.
            return (int)System.Math.Round(price / bars.Instrument.MasterInstrument.TickSize);
        }

        internal static double ToPrice(Bars bars, int priceTicks) {
            return bars.Instrument.MasterInstrument.Round2TickSize(priceTicks * bars.Instrument.MasterInstrument.TickSize);
        }

        internal static double AddTicks(Bars bars, double price, int ticks) {
            return bars.Instrument.MasterInstrument.Round2TickSize(price + (ticks * bars.Instrument.MasterInstrument.TickSize));
        }

        internal static double SubtractTicks(Bars bars, double price, int ticks) {
            return bars.Instrument.MasterInstrument.Round2TickSize(price - (ticks * bars.Instrument.MasterInstrument.TickSize));
        }

        internal static int Compare(Bars bars, double price1, double price2) {
            return bars.Instrument.MasterInstrument.Compare(price1, price2);
        }

        internal static double Round(Bars bars, double price) {
            return bars.Instrument.MasterInstrument.Round2TickSize(price);
        }

        internal static double Ceil(Bars bars, double price) {
            // The quotient is rounded to 9 decimals first, so floating error such as
            // 400.0000000001 isn't raised a whole tick. With a 0.25 tick, 100.10 gives 400.4,
            // ceiling 401, result 100.25.
            return bars.Instrument.MasterInstrument.Round2TickSize(System.Math.Ceiling(System.Math.Round(price / bars.Instrument.MasterInstrument.TickSize, 9)) * bars.Instrument.MasterInstrument.TickSize);
        }

        internal static double Floor(Bars bars, double price) {
            // Same as Ceil but rounding down: 100.10 with a 0.25 tick gives 400, result 100.00.
            return bars.Instrument.MasterInstrument.Round2TickSize(System.Math.Floor(System.Math.Round(price / bars.Instrument.MasterInstrument.TickSize, 9)) * bars.Instrument.MasterInstrument.TickSize);
        }
    }
}
