/*
 * Draws dotted, MVP-coloured extended lines at price levels where MVP markers cluster across the
 * prior sessions and the current session, and removes them again. FindAndAddLinesInAllSessions
 * collects every MVP-marked price while holding the market data lock. It groups prices that lie
 * close in ticks and adds one line per group at the group's average price. addLine stores each
 * created line on its PriceData under a tag string, and the remove methods find lines through that
 * same tag, clear it and delete the drawing object. Two separate tags keep current-session lines
 * apart from all-sessions lines.
 */
using System;
using System.Drawing.Drawing2D;

using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;

using Com.AuctionDashboard.UI;

namespace Com.AuctionDashboard.Strategies
{
     /// <summary>
     /// Extend MVPs accumulated on each level in different sessions.
     /// </summary>
     internal class AdAutoExtendMvpLines : AbstractAdComponent
     {
          /// <summary>
          /// Tick average for adding single level lines from all sessions.
          /// </summary>
          internal static int FindAndAddLinesInAllSessionsTickAverage
          {
               get
               {
                    return findAndAddLinesInAllSessionsTickAverage;
               }
               // The backing field is static and volatile, so a new value applies to every
               // instance and is picked up by later comparisons in a grouping pass that is already
               // running.
               set
               {
                    findAndAddLinesInAllSessionsTickAverage = value;
               }
          }
          /// <summary>
          /// Tag for current session auto lines.
          /// </summary>
          private static readonly string currentSessionAutoPriceTag = "AdAutoExtendMvpLine";
          /// <summary>
          /// Tag for all sessions lines.
          /// </summary>
          private static readonly string allSessionsPriceTag = "AdExtendMvpLine";
          /// <summary>
          /// Tick average for adding single level lines from all sessions.
          /// </summary>
          private static volatile int findAndAddLinesInAllSessionsTickAverage = 15;
          /// <summary>
          /// Returns AdPlotElements.
          /// </summary>
          private AdPlotElements AdPlots
          {
               get
               {
                    return Ad.AdPlots;
               }
          }

          //=========================  Constructors ===========================
          internal AdAutoExtendMvpLines(NinjaTrader.Indicator.AuctionDashboard ad)
               : base(ad)
          {
          }

          private void removeAllLines(SessionData sessionData, bool currentSessionAutoLines)
          {
               // Only lines stored under the chosen tag are removed, so the other kind of line
               // survives.
               string tag = currentSessionAutoLines ? currentSessionAutoPriceTag : allSessionsPriceTag;

               // Holding the lock keeps the bar and price tree from changing during iteration;
               // callers that already hold it simply re-enter it.
               lock (Ad.AdMarketData.MarketDataTreeLock)
               {
                    foreach (BarData barData in sessionData.BarDataByBar.Values)
                    {
                         foreach (PriceData priceData in barData.Prices)
                         {
                              object priceTag = priceData.Tag(tag);
                              if (null != priceTag)
                              {
                                   // The tag is cleared before removal, so a price no longer
                                   // refers to the line even if the cast or RemoveDrawObject
                                   // throws.
                                   priceData.Tag(tag, null);
                                   try
                                   {
                                        Ad.RemoveDrawObject(((AdDrawObjectManager.ExtendedLine)priceTag).Tag);
                                   }
                                   catch (Exception e)
                                   {
                                        // A failure is only logged at debug level, and the loop
                                        // goes on to the remaining prices.
                                        LogAndPrint(ManagedLogger.LogLevel.Debug, e, "AdAutoExtendMvpLines: Catching exception in removeAllLines.");
                                   }
                              }
                         }
                    }
               }
          }

          private bool addLine(PriceData target, bool currentSessionAutoLine)
          {
               // The line starts at the bar that owns the target price and is drawn dotted, one
               // unit wide, in the MVP brush colour; a null result means no line was created.
               AdDrawObjectManager.ExtendedLine el = Ad.AdDrawObjectManager.AddNonUserExtendedLine(target.Parent.BarId,
                    target.Price, AdPlots.MvpBrush.Color, DashStyle.Dot, 1);
               if (null != el)
               {
                    // Storing the line under the tag is what lets removeAllLines find and delete
                    // it later.
                    target.Tag(currentSessionAutoLine ? currentSessionAutoPriceTag : allSessionsPriceTag,
                         el);
                    return true;
               }
               return false;
          }

          /// <summary>
          /// Remove lines added due to MVP accumulation in the current session.
          /// </summary>
          internal void RemoveAllLines()
          {
               // Before initialization this does nothing.
               if (IsInitialized)
               {
                    removeAllLines(Ad.AdMarketData.SessionData, true);
               }
          }

          /// <summary>
          /// Holds one entry per distinct price. FirstBarId is the bar where that price was first
          /// seen in the session and bar iteration order.
          /// </summary>
          private class AllSessionsLineAtPrice
          {
               internal bool HasMvpMarker = false;
               internal int FirstBarId = 0;
          }

          internal void FindAndAddLinesInAllSessions()
          {
               lock (Ad.AdMarketData.MarketDataTreeLock)
               {
                    SortedPrices<AllSessionsLineAtPrice> sortedPrices =
                         new SortedPrices<AllSessionsLineAtPrice>(Ad.AdBars);
                    // The prior sessions are copied first and the current session goes last, so
                    // FirstBarId comes from the earliest session in that order that has an MVP at
                    // the price.
                    SessionData[] sessions = new SessionData[Ad.AdMarketData.SessionData.PriorSessions.Count + 1];
                    Ad.AdMarketData.SessionData.PriorSessions.CopyTo(sessions, 0);
                    sessions[sessions.Length - 1] = Ad.AdMarketData.SessionData;

                    foreach (SessionData sessionData in sessions)
                    {
                         foreach (BarData barData in sessionData.BarDataByBar.Values)
                         {
                              foreach (PriceData priceData in barData.Prices)
                              {
                                   if (priceData.Markers.HasAllFlags(PriceMarker.MvpPercent))
                                   {
                                        AllSessionsLineAtPrice lineAtPrice;
                                        // A later sighting of a price that is already stored
                                        // leaves its FirstBarId unchanged.
                                        if (sortedPrices.TryGetValue(priceData.Price, out lineAtPrice))
                                        {
                                             lineAtPrice.HasMvpMarker = true;
                                        }
                                        else
                                        {
                                             lineAtPrice = new AllSessionsLineAtPrice();
                                             lineAtPrice.HasMvpMarker = true;
                                             lineAtPrice.FirstBarId = barData.BarId;
                                             sortedPrices[priceData.Price] = lineAtPrice;
                                        }
                                   }
                              }
                         }
                    }
                    // If no price has an MVP marker, nothing is drawn.
                    if (0 == sortedPrices.Count)
                    {
                         return;
                    }

                    AllSessionsLineAtPrice prior = sortedPrices.GetValueAt(0);
                    // Each MVP price adds 2. Since only marked prices are stored, every group
                    // reaches at least 2 and passes the 1 < check.
                    int mvpPercentAccumulated = prior.HasMvpMarker ? 2 : 0;
                    int priceCount = 1;
                    int firstBarId = prior.FirstBarId;

                    // priorPrice is the group's first price and is reset only when a new group
                    // starts. Distance is therefore measured from the start of the group, not from
                    // the neighbouring price.
                    double priorPrice = sortedPrices.GetPriceAt(0);
                    double runningPrice = priorPrice;
                    for (int i = 1; i < sortedPrices.Count; ++i)
                    {
                         AllSessionsLineAtPrice current = sortedPrices.GetValueAt(i);
                         double currentPrice = sortedPrices.GetPriceAt(i);
                         // With the default of 15, a price 3 ticks past the group start gives
                         // 3+1=4 and joins the group. A price 14 ticks past gives 15, which is not
                         // below 15, so it starts a new group.
                         if ((PriceUtil.ToTicks(Ad.AdBars,
                              currentPrice - priorPrice) + 1) < findAndAddLinesInAllSessionsTickAverage)
                         {
                              if (current.HasMvpMarker) mvpPercentAccumulated += 2;
                              ++priceCount;
                              runningPrice += currentPrice;
                         }
                         else
                         {
                              // The group is closed here: its line is added before the new price
                              // starts the next group.
                              if (1 < mvpPercentAccumulated)
                              {
                                   // The average of the group's prices is rounded with
                                   // PriceUtil.Round and looked up in the current session data
                                   // from the group's FirstBarId. If no PriceData is found, no
                                   // line is drawn.
                                   PriceData addData = Ad.AdMarketData.SessionData.TryGetFirstPriceData(
                                        PriceUtil.Round(Ad.AdBars, runningPrice / priceCount),
                                        firstBarId, true);
                                   if (null != addData)
                                   {
                                        addLine(addData, false);
                                   }
                              }
                              // The current price becomes the first member of the new group.
                              mvpPercentAccumulated = current.HasMvpMarker ? 2 : 0;
                              priceCount = 1;
                              firstBarId = current.FirstBarId;

                              priorPrice = currentPrice;
                              runningPrice = currentPrice;
                         }
                    }
                    // The loop only closes a group when a distant price appears, so the last group
                    // is closed here.
                    if (1 < mvpPercentAccumulated)
                    {
                         PriceData addData = Ad.AdMarketData.SessionData.TryGetFirstPriceData(
                              PriceUtil.Round(Ad.AdBars, runningPrice / priceCount),
                              firstBarId, true);
                         if (null != addData)
                         {
                              addLine(addData, false);
                         }
                    }
               }
          }

          internal void RemoveFoundLinesInAllSessions()
          {
               // The lock is held across all sessions so the lines are removed as one consistent
               // pass.
               lock (Ad.AdMarketData.MarketDataTreeLock)
               {
                    // Only lines stored under the all-sessions tag are removed; current-session
                    // auto lines stay in place.
                    foreach (SessionData sessionData in Ad.AdMarketData.SessionData.PriorSessions)
                    {
                         removeAllLines(sessionData, false);
                    }
                    removeAllLines(Ad.AdMarketData.SessionData, false);
               }
          }
     }
}
