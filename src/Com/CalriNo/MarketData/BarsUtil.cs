/*
 * Static helpers over NinjaTrader Bars: instrument and period equality checks, connection and
 * provider tests, debug strings, and two scans that measure earlier session ranges. The
 * session-range methods walk bars backwards from the newest, skip the session still in progress,
 * and measure each earlier session as its high minus low plus one tick, rounding the result to the
 * tick grid through PriceUtil.Round. Their ref sessionCount is both the number of sessions asked
 * for and, on return, the number actually used.
 */
using System;
using System.Text;

using NinjaTrader.Cbi;
using NinjaTrader.ConnectionPoint.NinjaScript;
using NinjaTrader.Data;

using Com.CalriNo.Util;

namespace Com.CalriNo.MarketData {
    internal static class BarsUtil {
        internal static bool IsCurrencyInstrumentType(Bars bars) {
            return bars.Instrument.MasterInstrument.InstrumentType == InstrumentType.Currency;
        }

        internal static bool InstrumentsEqual(Bars bars1, Bars bars2) {
            // Returns false if either argument is null; otherwise equal only when both share the
            // master instrument Id and the same expiry, so two expiries of one master instrument
            // compare unequal.
            return bars1 != null && bars2 != null && bars1.Instrument.MasterInstrument.Id.Equals(bars2.Instrument.MasterInstrument.Id) && bars1.Instrument.Expiry == bars2.Instrument.Expiry;
        }

        internal static bool BarsPeriodsEqual(Bars bars1, Bars bars2) {
            // Compares seven BarsType.Period fields one by one; both arguments must be non-null.
            // BarsPeriodFieldsString prints the same fields in the same order.
            return (bars1.BarsType.Period.BasePeriodType == bars2.BarsType.Period.BasePeriodType && bars1.BarsType.Period.BasePeriodValue == bars2.BarsType.Period.BasePeriodValue && bars1.BarsType.Period.MarketDataType == bars2.BarsType.Period.MarketDataType && bars1.BarsType.Period.PointAndFigurePriceType == bars2.BarsType.Period.PointAndFigurePriceType && bars1.BarsType.Period.ReversalType == bars2.BarsType.Period.ReversalType && bars1.BarsType.Period.Value == bars2.BarsType.Period.Value && bars1.BarsType.Period.Value2 == bars2.BarsType.Period.Value2);
        }

        /// <summary>
        /// sessionCount in: 0 returns 0 at once, a negative value means every complete session
        /// available, a positive value caps the count. Out: the number of sessions averaged, or 0
        /// when there is nothing to average.
        /// </summary>
        internal static double ComputeAverageSessionRange(Bars bars, ref int sessionCount) {
            if (bars.Count > 0 && sessionCount != 0) {
                int index = bars.Count - 1;
                // Finds the first bar of the newest session; that session is still forming and is
                // left out.
                for (; index > 0; index--) {
                    if (bars.IsFirstBarOfSession(index)) {
                        break;
                    }
                }
                // No session start above bar 0 means only one session is loaded, so there is no
                // earlier session to measure.
                if (index == 0) {
                    sessionCount = 0;
                    return 0;
                }
                // Steps onto the last bar of the previous session.
                --index;
                double totalSessionRange = 0;
                int loopCount = 0;
                do {
                    double high = double.MinValue;
                    double low = double.MaxValue;
                    while (index >= 0) {
                        high = System.Math.Max(high, bars.GetHigh(index));
                        low = System.Math.Min(low, bars.GetLow(index));
                        index--;
                        // index + 1 is the bar just read, so the inner loop stops right after
                        // including a session's first bar.
                        if (bars.IsFirstBarOfSession(index + 1)) {
                            break;
                        }
                    }
                    if (index < 0 && !bars.IsFirstBarOfSession(0)) {
                        break; // at end of segment, and missing one or more bars from first session
                    }
                    // Adding one tick counts the range inclusively: a high of 100.25 and a low of
                    // 99.00 with a 0.25 tick gives 1.50.
                    totalSessionRange += high - low + bars.Instrument.MasterInstrument.TickSize;
                    loopCount++; //    << -- including this partially available session since it improves accuracy
                    // Continues while bars remain and either no cap was given or fewer than
                    // sessionCount sessions are done; asking for 2 with ranges 1.50 and 2.00 stops
                    // after two and returns 1.75.
                    if (index >= 0 && (sessionCount <= 0 || loopCount < sessionCount)) {
                        continue;
                    }
                    break;
                } while (true);
                sessionCount = loopCount;
                // Reached when the only earlier session was cut off at bar 0.
                if (loopCount == 0) {
                    return 0;
                }
                return PriceUtil.Round(bars, totalSessionRange / loopCount);
            }
            sessionCount = 0;
            return 0;
        }

        /// <summary>
        /// Same backward walk and sessionCount rules as ComputeAverageSessionRange, keeping the
        /// largest range instead of a sum; with no session counted it returns the rounded starting
        /// value 0.
        /// </summary>
        internal static double ComputeMaxSessionRange(Bars bars, ref int sessionCount) {
            if (bars.Count > 0 && sessionCount != 0) {
                int index = bars.Count - 1;
                for (; index > 0; index--) {
                    if (bars.IsFirstBarOfSession(index)) {
                        break;
                    }
                }
                if (index == 0) {
                    sessionCount = 0;
                    return 0;
                }
                --index;
                double sessionRange = 0;
                double maxSessionRange = 0;
                int loopCount = 0;
                do {
                    double high = double.MinValue;
                    double low = double.MaxValue;
                    while (index >= 0) {
                        high = System.Math.Max(high, bars.GetHigh(index));
                        low = System.Math.Min(low, bars.GetLow(index));
                        index--;
                        if (bars.IsFirstBarOfSession(index + 1)) {
                            break;
                        }
                    }
                    if (index < 0 && !bars.IsFirstBarOfSession(0)) {
                        break; // at end of segment, and missing one or more bars from first session
                    }
                    sessionRange = high - low + bars.Instrument.MasterInstrument.TickSize;
                    maxSessionRange = System.Math.Max(maxSessionRange, sessionRange);
                    loopCount++; //    << -- including this partially available session since it improves accuracy
                    if (index >= 0 && (sessionCount <= 0 || loopCount < sessionCount)) {
                        continue;
                    }
                    break;
                } while (true);
                sessionCount = loopCount;
                return PriceUtil.Round(bars, maxSessionRange);
            }
            sessionCount = 0;
            return 0;
        }

        internal static bool IsProviderReplay(Bars bars) {
            return bars.MarketData.Connection.Options.Provider == Provider.ReplayProvider;
        }

        internal static bool IsConnectionConnected(Bars bars) {
            // Checks only the price-feed status of the connection.
            return bars.MarketData.Connection.PriceStatus == ConnectionStatus.Connected;
        }

        internal static bool IsProviderLive(Bars bars) {
            // Live means any provider other than replay, historic or unknown.
            return bars.MarketData.Connection.Options.Provider != Provider.ReplayProvider && bars.MarketData.Connection.Options.Provider != Provider.Historic && bars.MarketData.Connection.Options.Provider != Provider.Unknown;
        }

        internal static string IBarString(IBar bar) {
            // Debug text; the time uses the current culture's short-date and long-time formats.
            return "IBar[Time=" + bar.Time.ToShortDateString() + "-" + bar.Time.ToLongTimeString() + ",Volume=" + bar.Volume + ",FirstBarOfSession=" + bar.FirstBarOfSession + ",Open=" + bar.Open + ",High=" + bar.High + ",Low=" + bar.Low + ",Close=" + bar.Close + "]";
        }

        internal static string IBarString(IBar bar, int index) {
            return "IBar[index=" + index + ",Time=" + bar.Time.ToShortDateString() + "-" + bar.Time.ToLongTimeString() + ",Volume=" + bar.Volume + ",FirstBarOfSession=" + bar.FirstBarOfSession + ",Open=" + bar.Open + ",High=" + bar.High + ",Low=" + bar.Low + ",Close=" + bar.Close + "]";
        }

        internal static string BarsPeriodFieldsString(Bars bars) {
            string delim = "\t";
            StringBuilder stb = new StringBuilder();
            stb.Append(bars.BarsType.Period.BasePeriodType).Append(delim);
            stb.Append(bars.BarsType.Period.BasePeriodValue).Append(delim);
            stb.Append(bars.BarsType.Period.MarketDataType).Append(delim);
            stb.Append(bars.BarsType.Period.PointAndFigurePriceType).Append(delim);
            stb.Append(bars.BarsType.Period.ReversalType).Append(delim);
            stb.Append(bars.BarsType.Period.Value).Append(delim);
            stb.Append(bars.BarsType.Period.Value2);
            return stb.ToString();
        }
    }
}
