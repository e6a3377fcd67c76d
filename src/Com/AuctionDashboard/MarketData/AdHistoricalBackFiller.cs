/*
 * Turns historical bars, which carry only open, high, low, close and volume, into synthetic up and
 * down trades and posts them to a linear back-filler as TPO events. Begin stores the dashboard,
 * back-filler and logger, then runs doBackFillWork on a background thread whose finally block
 * reports either abort or completion. doBackFillWork splits the bar range into sessions and
 * reconstructs them newest first, merging session data between them. For each bar,
 * reconstructSession reserves weighted volume at the close and at nearby earlier prices, spreads
 * the rest along three price paths, and splits each price's volume into up and down trades of
 * bounded size. The per-bar values live in fields shared by the helper methods, and progress and
 * cancellation are checked after every bar.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.Threading;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.AuctionDashboard.Resources;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using Com.CalriNo.Util;
#endregion


//
// AdHistoricalBackFiller reconstructs historical prices and volume from OHLC and Volume in existing NT futures bars.
//
namespace Com.AuctionDashboard.MarketData
{
internal class AdHistoricalBackFiller : IDisposable, AdBackFillHub.IBackFillWorker { 
    
    /// <summary>
    /// Upper bound on the size of each posted trade when a price's volume is split into up and down
    /// trades.
    /// </summary>
    private long maxTradeSize = 5;

    /// <summary>
    /// Scratch list holding one bar's synthetic price events before they are split into up and down
    /// trades; it is cleared for each bar.
    /// </summary>
    private List<VolumeEvent> ticks = new List<VolumeEvent>();
    /// <summary>
    /// Price to reserved volume for the current bar, built from its close and the closes, highs and
    /// lows of up to three earlier bars that fall inside its range.
    /// </summary>
    private Dictionary<double, long> weights = new Dictionary<double, long>();

    
    /// <summary>
    /// Set by doBackFillWork and read by reconstructSession to recognise the final bar, which may
    /// already hold real-time volume.
    /// </summary>
    private int lastBarIndex = -1;
    
    
    //  Variables
    //  ---------
    private NinjaTrader.Indicator.AuctionDashboard Ad;
    private AdBackFillHub.AdLinearBackFiller AdLinearBackFiller = null;
    private Com.CalriNo.Util.ManagedLogger Logger = null;
    
    private NinjaTrader.Data.IBar bar;
    private double path1;
    private double path2;
    private double path3;
    /// <summary>
    /// Share of each price's volume posted as up trades, clamped to the range 0.34 to 0.66.
    /// </summary>
    private double upVolPct;
    private double insidePrice;
    
    private int path1Ticks;
    private int path2Ticks;
    private int path3Ticks;
    
    private int lookBackBar;

    /// <summary>
    /// Volume given to each tick along the three paths; it also sets the trade size.
    /// </summary>
    private long priceVolume;
    /// <summary>
    /// Volume still left to place. After the path split it holds the division remainder, which is
    /// posted at the close.
    /// </summary>
    private long closeRemVolume;
    private long tradeSize;
    
    private long upVol;
    private long downVol;
    
    private DateTime tickTime;
    
    private bool ocDown;
    
    /// <summary>
    /// Progress is accumulated across every session, while progressMod limits how often the status
    /// is refreshed.
    /// </summary>
    private double progress;
    private double progressIncrement;
    private int progressMod;
    
    
    public void Begin(NinjaTrader.Indicator.AuctionDashboard ad, AdBackFillHub.AdLinearBackFiller adLinearBackFiller, ManagedLogger logger)
    {
        Ad = ad;
        AdLinearBackFiller = adLinearBackFiller;
        Logger = logger;
        
        Ad.AdEvents.SpawnNewBgThread(
            delegate
            {
                Exception AdExceptionOrNull = null;
                try
                {
                    doBackFillWork();
                }
                catch (Exception AdExc)
                {
                    AdExceptionOrNull = AdExc;
                }
                finally
                {
                    // Any of these cases counts as an abort: the dashboard is no longer
                    // initialized, the back-filler is no longer alive, or the work threw an
                    // exception.
                    if (!Ad.AdIsInitialized || !AdLinearBackFiller.IsAlive || AdExceptionOrNull != null)
                    {
                        if (AdExceptionOrNull != null)
                        {
                            Logger.LogAndPrint(ManagedLogger.LogLevel.Error, "AdHistoricalBackFiller: Back-Fill error: ", AdExceptionOrNull.Message, ".");
                            AdLinearBackFiller.SetStatusMessage(AdResources.BackFill_Status_BackFillError);
                        }

                        AdLinearBackFiller.SetStatusMessage(AdResources.BackFill_Status_Cancelled);
                        AdLinearBackFiller.BackFillIsAborted();
                    }
                    else
                    {
                        // Reached only when the work ended with the dashboard initialized, the
                        // back-filler alive and no exception.
                        AdLinearBackFiller.BackFillIsComplete();
                    }
                }
            },
            "Auction Dashboard[" + Ad.AdGUID + "] AdHistoricalBackFiller Thread.",
            ThreadPriority.Normal);
    }



    public void Dispose()
    {
    }
    
    
    private void doBackFillWork()
    {
        // Shows the reconstruction status at 0% before any bar is processed.
        AdLinearBackFiller.SetFormattedStatusMessage(String.Format(AdResources.BackFill_Status_Reconstructing, AdLinearBackFiller.GetDataTypeResourceString()), 0);
        
        int startBarIndex = SessionLengthUtil.GetFirstBarOfSession(Ad.AdBars, AdLinearBackFiller.SessionData.SessionLength, AdLinearBackFiller.BeginTime); 
        // A default EndTime means back-filling up to the last loaded bar; otherwise the back-fill
        // stops at the bar for EndTime.
        lastBarIndex = DateTime.Equals(AdLinearBackFiller.EndTime, default(DateTime))
            ? Ad.AdBars.Count - 1
            : AdLinearBackFiller.EndTimeBarId;

        // Example: 200 bars gives an increment of 0.5 and progressMod 2, so the status is
        // refreshed every second bar; 50 bars gives an increment of 2, and (int)0.5 is 0, so
        // progressMod becomes 1.
        progressIncrement = 100d / ((lastBarIndex - startBarIndex) + 1d);
        progressMod = Math.Max(1, (int)(1 / progressIncrement));
     
        
        // 
        // Partition bars into slices of 1-day sessions, using the existing market "session-length" setting
        // 
        SortedList<int, int> Sessions = new SortedList<int, int>();
        
        // The first session's end is clipped to lastBarIndex, so a session that is still running
        // ends at the back-fill limit.
        int R_EndBarIndex = Math.Min(lastBarIndex, SessionLengthUtil.GetLastBarOfSession(Ad.AdBars, AdLinearBackFiller.SessionData.SessionLength, startBarIndex));

        Sessions[startBarIndex] = R_EndBarIndex;
        if (R_EndBarIndex < lastBarIndex)
        {
            // Each later session starts at the first session bar after the previous end. The loop
            // stops once a session reaches lastBarIndex or the next start lies beyond it.
            int NextBarIndex = SessionLengthUtil.GetFirstBarOfSession(Ad.AdBars, AdLinearBackFiller.SessionData.SessionLength, R_EndBarIndex + 1);
            while (NextBarIndex <= lastBarIndex)
            {
                R_EndBarIndex = Math.Min(lastBarIndex, SessionLengthUtil.GetLastBarOfSession(Ad.AdBars, AdLinearBackFiller.SessionData.SessionLength, NextBarIndex));
                Sessions[NextBarIndex] = R_EndBarIndex;
                if (R_EndBarIndex >= lastBarIndex)
                {
                    break;
                }
                NextBarIndex = SessionLengthUtil.GetFirstBarOfSession(Ad.AdBars, AdLinearBackFiller.SessionData.SessionLength, R_EndBarIndex + 1);
            }
        }
        
        // Sessions run from newest to oldest. Data is merged and reset between sessions but not
        // after the oldest one, and the loop stops early once the back-filler is no longer alive.
        for (int n = Sessions.Count - 1; n >= 0; n--)
        {
            reconstructSession(Sessions.Keys[n], Sessions.Values[n]);
            if (!AdLinearBackFiller.IsAlive) return;
            
            if (n > 0)
            {
                AdLinearBackFiller.MergeSessionDataAndReset();
            }
        }
    }


    /// <summary>
    /// Returns false when a post is refused or cancellation is seen during a progress check;
    /// otherwise it returns true after the last bar.
    /// </summary>
    private bool reconstructSession(int startBarIndex, int endBarIndex)
    {
        for (int barIndex = startBarIndex; barIndex <= endBarIndex; barIndex++)
        {
            bar = Ad.AdBars.Get(barIndex);

            // A bar with zero volume posts nothing but still counts toward progress.
            if (bar.Volume == 0L)
            {
                if (!updateProgressAndCheckCancel(barIndex, startBarIndex)) return false;
                continue;
            }

            //
            // The last bar may already hold real-time volume: only the remaining volume is distributed.
            //
            if (barIndex == AdLinearBackFiller.EndTimeBarId || barIndex == lastBarIndex)
            {
                BarData existingBar;
                // The existing bar is cloned while the market-data lock is held, so the later
                // reads work on a copy that other threads do not change.
                lock (Ad.AdMarketData.MarketDataTreeLock)
                {
                    if (Ad.AdMarketData.SessionData.TryGetBar(barIndex, out existingBar))
                    {
                        existingBar = existingBar.Clone(false);
                    }
                }

                // If no data exists for this bar yet, control falls through to the full
                // reconstruction below.
                if (existingBar != null)
                {
                    // Only the part of the bar's volume that is not already recorded as total
                    // volume is distributed.
                    closeRemVolume = bar.Volume - existingBar.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
                    if (closeRemVolume <= 0L)
                    {
                        if (!updateProgressAndCheckCancel(barIndex, startBarIndex)) return false;
                        continue;
                    }

                    setTickTime(barIndex);
                    int rangeTicks = PriceUtil.ToTicks(Ad.AdBars, bar.High - bar.Low + Ad.TickSize);
                    long remainder;
                    // When the range holds prices not yet in the existing bar, the remaining
                    // volume goes only to those missing prices. Example: a range of 6 ticks, 4
                    // existing prices and 11 remaining gives 5 at each of the 2 missing prices and
                    // a remainder of 1.
                    if (rangeTicks > existingBar.Count)
                    {
                        long missingPriceVolume = Math.DivRem(closeRemVolume, (long)(rangeTicks - existingBar.Count), out remainder);
                        for (double price = bar.Low; price <= bar.High; price = PriceUtil.AddTicks(Ad.AdBars, price, 1))
                        {
                            if (!existingBar.ContainsPrice(price)
                                && !AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, price, missingPriceVolume, barIndex))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        long perPriceVolume = Math.DivRem(closeRemVolume, (long)existingBar.Count, out remainder);
                        foreach (PriceData priceData in existingBar)
                        {
                            if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, priceData.Price, perPriceVolume, barIndex))
                            {
                                return false;
                            }
                        }
                    }

                    // The division remainder goes to the existing bar's close price.
                    if (remainder > 0L
                        && !AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, existingBar.ClosePrice.Price, remainder, barIndex))
                    {
                        return false;
                    }

                    if (!updateProgressAndCheckCancel(barIndex, startBarIndex)) return false;
                    continue;
                }
            }

            //
            // Weight the close and the closes, highs and lows of the previous bars inside this bar's range.
            //
            closeRemVolume = bar.Volume;
            weights.Clear();
            // With a volume of 1000, the close reserves 160, each earlier close inside the range
            // adds 40, and each earlier high or low adds 20. Three earlier bars can reserve at
            // most 400, which leaves at least 600 for the paths.
            weights.Add(bar.Close, (long)(0.16 * closeRemVolume));
            // Looks back at most three bars and never goes below bar 0.
            lookBackBar = Math.Max(0, barIndex - 3);
            for (int prevBarIndex = barIndex - 1; prevBarIndex >= lookBackBar; prevBarIndex--)
            {
                insidePrice = Ad.AdBars.GetClose(prevBarIndex);
                if (insidePrice <= bar.High && insidePrice >= bar.Low)
                {
                    if (weights.ContainsKey(insidePrice))
                        weights[insidePrice] += (long)(0.04 * closeRemVolume);
                    else
                        weights.Add(insidePrice, (long)(0.04 * closeRemVolume));
                }

                insidePrice = Ad.AdBars.GetHigh(prevBarIndex);
                if (insidePrice <= bar.High && insidePrice >= bar.Low)
                {
                    if (weights.ContainsKey(insidePrice))
                        weights[insidePrice] += (long)(0.02 * closeRemVolume);
                    else
                        weights.Add(insidePrice, (long)(0.02 * closeRemVolume));
                }

                insidePrice = Ad.AdBars.GetLow(prevBarIndex);
                if (insidePrice <= bar.High && insidePrice >= bar.Low)
                {
                    if (weights.ContainsKey(insidePrice))
                        weights[insidePrice] += (long)(0.02 * closeRemVolume);
                    else
                        weights.Add(insidePrice, (long)(0.02 * closeRemVolume));
                }
            }

            // The reserved weights are subtracted so that the paths share only what is left.
            foreach (long weight in weights.Values)
            {
                closeRemVolume -= weight;
            }

            //
            // The range of a bar is divided into three paths: starting at open, covering the range, and ending at close.
            //
            ocDown = bar.Close < bar.Open;
            // On a down bar the paths run from the open up to the high, from the high down to the
            // low, and from the low up to the close. On an up bar they run from the open down to
            // the low, from the low up to the high, and from the high down to the close. Adding
            // TickSize makes each path count both of its ends.
            if (ocDown)
            {
                path1 = bar.High - bar.Open + Ad.TickSize;
                path2 = bar.High - bar.Low + Ad.TickSize;
                path3 = bar.Close - bar.Low + Ad.TickSize;
                // On a down bar the rising paths are the first and the third, so their share of
                // the total length sets upVolPct.
                upVolPct = Math.Max(0.34, Math.Min(0.66, (path1 + path3) / (path1 + path2 + path3)));
            }
            else
            {
                path1 = bar.Open - bar.Low + Ad.TickSize;
                path2 = bar.High - bar.Low + Ad.TickSize;
                path3 = bar.High - bar.Close + Ad.TickSize;
                // On an up bar only the middle path rises. Example with a tick of 0.25: open 100,
                // low 99, high 102 and close 101.5 give paths of 1.25, 3.25 and 0.75, so 3.25 /
                // 5.25 is about 0.62.
                upVolPct = Math.Max(0.34, Math.Min(0.66, path2 / (path1 + path2 + path3)));
            }

            path1Ticks = PriceUtil.ToTicks(Ad.AdBars, path1);
            path2Ticks = PriceUtil.ToTicks(Ad.AdBars, path2);
            path3Ticks = PriceUtil.ToTicks(Ad.AdBars, path3);

            // Example: 600 left over 5 + 13 + 3 = 21 ticks gives 28 per tick, and the remainder of
            // 12 is kept in closeRemVolume for the close.
            priceVolume = Math.DivRem(closeRemVolume, (long)(path1Ticks + path2Ticks + path3Ticks), out closeRemVolume);

            setTickTime(barIndex);
            ticks.Clear();

            for (int i = 0; i < path1Ticks; i++)
            {
                ticks.Add(new VolumeEvent(MarketDataType.Last, tickTime,
                    ocDown ? PriceUtil.AddTicks(Ad.AdBars, bar.Open, i) : PriceUtil.SubtractTicks(Ad.AdBars, bar.Open, i),
                    priceVolume));
            }

            for (int i = 0; i < path2Ticks; i++)
            {
                insidePrice = ocDown ? PriceUtil.SubtractTicks(Ad.AdBars, bar.High, i) : PriceUtil.AddTicks(Ad.AdBars, bar.Low, i);
                ticks.Add(new VolumeEvent(MarketDataType.Last, tickTime, insidePrice, priceVolume));
                // A reserved weight is added when the middle path reaches its price and is then
                // removed, so it is emitted at most once.
                if (weights.ContainsKey(insidePrice))
                {
                    ticks.Add(new VolumeEvent(MarketDataType.Last, tickTime, insidePrice, weights[insidePrice]));
                    weights.Remove(insidePrice);
                }
            }

            for (int i = 0; i < path3Ticks; i++)
            {
                ticks.Add(new VolumeEvent(MarketDataType.Last, tickTime,
                    ocDown ? PriceUtil.AddTicks(Ad.AdBars, bar.Low, i) : PriceUtil.SubtractTicks(Ad.AdBars, bar.High, i),
                    priceVolume));
            }

            if (closeRemVolume > 0L)
            {
                ticks.Add(new VolumeEvent(MarketDataType.Last, tickTime, bar.Close, closeRemVolume));
            }

            //
            // Split each price's volume into up and down trades.
            //
            tradeSize = (long)Math.Max(1d, Math.Min((double)maxTradeSize, priceVolume / 3d));
            foreach (VolumeEvent tick in ticks)
            {
                // Example: a volume of 28 with upVolPct 0.62 gives 17 up and 11 down, posted as 5,
                // 5, 5, 2 and 5, 5, 1.
                upVol = (long)Math.Round(tick.Volume * upVolPct);
                downVol = tick.Volume - upVol;

                while (upVol >= tradeSize)
                {
                    if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Up, tick.Time, tick.Price, tradeSize, barIndex)) return false;
                    upVol -= tradeSize;
                }
                upVol = Math.Abs(upVol);
                if (upVol > 0L && !AdLinearBackFiller.TryPostTpoEvent(TickType.Up, tick.Time, tick.Price, upVol, barIndex)) return false;

                while (downVol >= tradeSize)
                {
                    if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Down, tick.Time, tick.Price, tradeSize, barIndex)) return false;
                    downVol -= tradeSize;
                }
                downVol = Math.Abs(downVol);
                if (downVol > 0L && !AdLinearBackFiller.TryPostTpoEvent(TickType.Down, tick.Time, tick.Price, downVol, barIndex)) return false;
            }

            if (!updateProgressAndCheckCancel(barIndex, startBarIndex)) return false;
        }
        return true;
    }


    /// <summary>
    /// Uses the earlier of the bar's start and end times, minus one DateTime tick (100 ns), so
    /// synthetic events fall just before that time.
    /// </summary>
    private void setTickTime(int barId)
    {
        tickTime = Ad.AdBars.GetTime(barId);
        if (Ad.AdBars.GetTimeEnd(barId).CompareTo(tickTime) < 0)
        {
            tickTime = Ad.AdBars.GetTimeEnd(barId);
        }
        tickTime = tickTime.AddTicks(-1L);
    }


    private bool updateProgressAndCheckCancel(int barIndex, int startBarIndex)
    {
        progress += progressIncrement;
        // The status is refreshed and cancellation checked only every progressMod bars, counted
        // from the session start, so a cancel can take effect up to progressMod - 1 bars late.
        if ((barIndex - startBarIndex + 1) % progressMod == 0)
        {
            AdLinearBackFiller.SetFormattedStatusMessage(String.Format(AdResources.BackFill_Status_Reconstructing, AdLinearBackFiller.GetDataTypeResourceString()), (int)progress);
            if (AdLinearBackFiller.IsCancelled)
            {
                return false;
            }
        }
        return true;
    }


    public override string ToString()
    {
        // Prints "null" for the dashboard GUID when Begin has not been called.
        return "AdHistoricalBackFiller[AdGUID="
            + (Ad == null ? "null" : "" + Ad.AdGUID)
            + ",BackFillGUID="
            + AdLinearBackFiller.BackFillGuid + "]";
    }

    }
}
