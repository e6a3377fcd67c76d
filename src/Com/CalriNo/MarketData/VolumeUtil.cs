/*
 * Converts a bar's delta (buy minus sell volume) and total volume into a buy and sell split, a
 * signed share of the dominant side (the percent), or a signed ratio of the dominant side to the
 * other (the multiple), and converts percent and multiple into each other. Positive values mean
 * buying dominates and negative mean selling does. Balance reads as 0 in the percent form and 1 in
 * the multiple form. The methods are independent and share no state.
 */
using System;
using System.Linq;

// This file holds volume utility methods for Auction Dashboard.

namespace Com.CalriNo.MarketData {
    internal static class VolumeUtil {

        // This computes DeltaBuySellPercent from delta and totalDeltaVolume.

        internal static double GetDeltaBuySellPercent(long delta, long totalDeltaVolume) {
            // The result is the dominant side's share of total, signed by delta: total 100 and
            // delta 20 give (80*0.5+20)/100 = 0.6, and delta -20 gives -0.6.
            if ((delta == 0) || (totalDeltaVolume <= 0)) {
                return 0.0;
            } else if (delta > 0) {
                return Math.Min(1, ((double)(totalDeltaVolume - delta) * .5d + delta) / totalDeltaVolume);
            }
            return Math.Max(-1, ((double)(totalDeltaVolume + delta) * -.5d + delta) / totalDeltaVolume);
        }

        // Inverse of GetDeltaBuySellPercent().

        internal static long GetDeltaFromDeltaBuySellPercent(double totalDeltaVolume, double deltaBuySellPct) {
            // Reverses the share into 2*p*T - T, then rounds: total 100 and 0.6 give 60 - 40 = 20,
            // and -0.6 gives 100 - 60 - 60 = -20.
            if ((deltaBuySellPct == 0) || (totalDeltaVolume <= 0)) {
                return 0;
            } else if (deltaBuySellPct > 0) {
                deltaBuySellPct *= totalDeltaVolume;
                return (long)Math.Round(deltaBuySellPct - (totalDeltaVolume - deltaBuySellPct));
            }
            deltaBuySellPct *= -totalDeltaVolume;
            return (long)Math.Round(totalDeltaVolume - deltaBuySellPct - deltaBuySellPct);
        }

        internal static void GetDeltaBuySellVolume(long delta, long totalDeltaVolume, out long buyVolume, out long sellVolume) {
            // The smaller side is half of total minus |delta|, truncated, and the larger side
            // takes the rest, so any odd unit goes to the larger side: total 101 and delta -20
            // give buy 40, sell 61.
            if (delta < 0) {
                buyVolume = (long)((totalDeltaVolume - Math.Abs(delta)) * .5);
                sellVolume = buyVolume + totalDeltaVolume - buyVolume - buyVolume;
                return;
            }
            sellVolume = (long)((totalDeltaVolume - delta) * .5);
            buyVolume = sellVolume + totalDeltaVolume - sellVolume - sellVolume;
        }

        internal static double GetDeltaBuySellMultiple(long delta, long totalDeltaVolume) {
            if ((delta == 0) || (totalDeltaVolume <= 0)) {
                return 1.0;
            } else if (delta < 0) {
                // Once |delta| reaches total the smaller side would be zero, so infinity is
                // returned instead of dividing; otherwise total 100 and delta -20 give -(60/40) =
                // -1.5.
                if (Math.Abs(delta) >= totalDeltaVolume) {
                    return Double.NegativeInfinity;
                }
                double sv = (totalDeltaVolume - Math.Abs(delta)) * .5;
                return -((sv + totalDeltaVolume - sv - sv) / sv);
            }
            if (delta >= totalDeltaVolume) {
                return Double.PositiveInfinity;
            }
            double bv = (totalDeltaVolume - delta) * .5;
            return (bv + totalDeltaVolume - bv - bv) / bv;
        }

        // This converts a DeltaBuySellPercent to a Multiple (Buy-Sell, or Sell-Buy).
        // If passed DeltaBuySellPercent of zero, this returns 1.0 indicating buyVolume == sellVolume.

        internal static double ConverDeltaBuySellPercentToMultiple(double deltaPct) {
            if (deltaPct == 0.0) {
                return 1.0;
            } else if (deltaPct >= 1.0) {
                return Double.PositiveInfinity;
            } else if (deltaPct <= -1.0) {
                return Double.NegativeInfinity;
            }
            // A share p maps to p/(1-|p|), for example 0.6/0.4 = 1.5.
            return deltaPct / (1.0 - Math.Abs(deltaPct));
        }

        // This converts a DeltaBuySellMultiple to a Percent (Buy-Sell, or Sell-Buy).
        // If passed DeltaBuySellMultiple of zero, this returns 0.0.
        // Note: Limited to range of 1 to -1 where zero indicates Buy volume equals Sell volume.

        internal static double ConverDeltaMultipleToBuySellPercent(double deltaMultiple) {
            // Any multiple from -1 to 1 counts as balanced; otherwise m/(|m|+1) recovers the
            // share, so 1.5 gives 0.6.
            if ((deltaMultiple <= 1) && (deltaMultiple >= -1)) {
                return 0.0;
            } else if (Double.IsPositiveInfinity(deltaMultiple)) {
                return 1.0;
            } else if (Double.IsNegativeInfinity(deltaMultiple)) {
                return -1.0;
            } else if (deltaMultiple > 0) {
                return deltaMultiple / (deltaMultiple + 1);
            }
            return deltaMultiple / (Math.Abs(deltaMultiple) + 1);
        }
    }
}
