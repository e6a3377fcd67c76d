/*
 * Rebuilds a tick-by-tick stream of ask, bid and trade events for the chart's historical bars on a
 * background thread and hands each event to the linear back-filler's TryPostEvent. OnInitialize
 * starts the worker, which loads one-tick ask, bid and last series covering the back-fill range.
 * It then cuts that range into sessions, and each session into AdTargetBar groups of chart bars
 * together with the tick index ranges that fall under them, and replays the ticks session by
 * session from newest to oldest. During replay each trade is matched against the current or
 * upcoming bid and ask quotes to choose the side it is posted against, and that side's depth is
 * reduced by the trade's volume. Cursors, quote values and depths live in fields shared by the
 * reconstruction methods, so those methods must run on the one worker thread, in the order
 * reconstructSession calls them. When the worker ends it disposes the tick series and reports
 * completion, cancellation or the recorded error back on the main thread.
 */
#region using statements
using System;
using System.Collections.Generic;
using System.Threading;
using System.Media;
using NinjaTrader.Data;
using System.Text;
using Com.CalriNo.MarketData;
using NinjaTrader.Core;
using Com.AuctionDashboard.Resources;
using System.Windows.Forms;
using Com.CalriNo.Util;
#endregion

namespace Com.AuctionDashboard
{
    /// <summary>
    /// Owns one back-fill run: the worker thread writes backFillWorkErrorResult and the loop
    /// fields, and handleWorkerCompleted reads the error result afterwards on the main thread.
    /// </summary>
    internal class AdAsyncBackFiller : AbstractAdComponent
    {
        #region Member and properties

        /// <summary>
        /// Supplies the time range, session length, cancellation flag and status display, and
        /// receives every reconstructed event through TryPostEvent; at the end it is told whether
        /// the run completed or aborted.
        /// </summary>
        private AdBackFillHub.AdLinearBackFiller adLinearBackFiller;

        /// <summary>
        /// Stays null while the run succeeds or is cancelled; tryLoadBars sets it when a series is
        /// missing or empty, and the catch blocks set it for exceptions. A non-null value makes
        /// handleWorkerCompleted report an error and abort, even if cancellation was also
        /// requested.
        /// </summary>
        private BackFillWorkErrorResult backFillWorkErrorResult;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the linear back-filler; no loading starts until OnInitialize runs.
        /// </summary>
        internal AdAsyncBackFiller(NinjaTrader.Indicator.AuctionDashboard ad, AdBackFillHub.AdLinearBackFiller adLinearBackFiller)
            : base(ad)
        {
            this.adLinearBackFiller = adLinearBackFiller;
        }

        #endregion

        /**
        * Kicks off back-fill loading and reconstruction.
        */
        protected override void OnInitialize()
        {
            Logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "AdAsyncBackFiller.OnInitialize: adLinearBackFiller=", adLinearBackFiller, ".");

            // The worker is a background thread, so it does not keep the process alive; loading
            // and reconstruction both run on it rather than on the UI thread.
            Thread backFillThread = new Thread(new ThreadStart(
                delegate()
                {
                    try
                    {
                        // Reconstruction runs only when all three tick series came back with data
                        // and no cancellation was seen; otherwise tryLoadBars has already recorded
                        // an error, or recorded nothing for a cancellation.
                        if (tryLoadBars())
                        {
                            reconstruct();
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception reaching this catch is recorded with its message formatted
                        // into the dialog text, so the main thread can show it.
                        backFillWorkErrorResult = new BackFillWorkErrorResult(String.Format(AdResources.BackFill_BackFillError_DialogText, 
                            exception.Message), exception);
                    }
                    finally
                    {
                        // The finally runs after success, failure and cancellation alike, so the
                        // three tick series are released once reconstruction no longer reads them.
                        // Each Dispose has its own try, so one failing dispose cannot skip the
                        // others or the completion callback.
                        try
                        {
                            if (askBars != null) 
                            {
                                askBars.Dispose();
                            }
                        }
                        catch (Exception) 
                        {
                            // ignore
                        }

                        try
                        {
                            if (bidBars != null)
                            {
                                bidBars.Dispose();
                            }
                        }
                        catch (Exception)
                        {
                            // ignore
                        }

                        try
                        {
                            if (lastBars != null)
                            {
                                lastBars.Dispose();
                            }
                        }
                        catch (Exception)
                        {
                            // ignore
                        }
                        
                        // Completion is marshalled to the main thread only while this component
                        // and its indicator are still live; otherwise no status, dialog or
                        // complete/abort call is made.
                        if (!IsDisposed && Ad != null && Ad.AdIsInitialized)
                        {
                            AdEvents.BeginInvokeOnMainThread(handleWorkerCompleted);
                        }
                    }
                }));
            // The dashboard GUID in the name lets workers of different dashboard instances be told
            // apart in a debugger or log.
            backFillThread.Name = "Auction Dashboard[" + Ad.AdGUID + "] AdAsyncBackFiller Thread.";
            backFillThread.IsBackground = true;
            backFillThread.Priority = ThreadPriority.Normal;
            backFillThread.Start();
        }

        /**
        * Handles back-filling thread competition on the UI thread.
        */
        private void handleWorkerCompleted()
        {
            // Checked again on the main thread because the component may be disposed, or the
            // indicator torn down, between queueing this callback and running it.
            if (!IsDisposed && Ad.AdIsInitialized)
            {
                if (backFillWorkErrorResult != null)
                {
                    // Failures caused by missing data carry no exception, so they are logged with
                    // the message alone.
                    if (backFillWorkErrorResult.Exception == null)
                    {
                        LogAndPrint(ManagedLogger.LogLevel.Error, "AdAsyncBackFiller: Back-Fill error: ", 
                            backFillWorkErrorResult.Message, ".");
                    }
                    else
                    {
                        LogAndPrint(ManagedLogger.LogLevel.Error, backFillWorkErrorResult.Exception, "AdAsyncBackFiller: Back-Fill error: ",
                            backFillWorkErrorResult.Message, ".");
                    }

                    adLinearBackFiller.SetStatusMessage(AdResources.BackFill_BackFillError_StatusMessage);
                    // The sound and dialog are queued onto the UI thread separately; this method
                    // does not wait for the user to close the dialog before aborting the
                    // back-fill.
                    AdEvents.BeginInvokeOnUi(delegate()
                        {
                            SystemSounds.Exclamation.Play();
                            MessageBox.Show(Ad.AdChartForm, backFillWorkErrorResult.Message, AdResources.BackFill_BackFillError_DialogCaption, 
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        });

                    adLinearBackFiller.BackFillIsAborted();
                    return;
                }

                // Cancellation leaves no error result, so it is only noticed here and reported
                // with its own status text.
                if (adLinearBackFiller.IsCancelled)
                {
                    LogAndPrint(ManagedLogger.LogLevel.Debug, "AdAsyncBackFiller: Back-Fill was cancelled.");
                    adLinearBackFiller.SetStatusMessage(AdResources.BackFill_Cancelled);
                    adLinearBackFiller.BackFillIsAborted();
                    return;
                }

                // Reached only with no error and no cancellation, including the case where
                // reconstruct found no sessions and posted nothing.
                adLinearBackFiller.BackFillIsComplete();
            }
        }

        #region Loading Implementation

        /**
        * Force-loads all our bars required for tick reconstruction.
        */
        private Bars askBars;
        /// <summary>
        /// These three one-tick series are read by AdTargetSession and AdTargetBar when they build
        /// index ranges, and by the reconstruction methods while replaying; the worker's finally
        /// block disposes them.
        /// </summary>
        private Bars bidBars;
        private Bars lastBars;

        /// <summary>
        /// End of the requested tick range and the stop point for session enumeration in
        /// getSessionList.
        /// </summary>
        private DateTime backFillToTime;

        /// <summary>
        /// Time(0) and TimeLastBar are read only when the series has bars, so an empty series can
        /// be logged without indexing into it.
        /// </summary>
        private void logBars(ManagedLogger.LogLevel logLevel, Bars bars, string prefix)
        {
             Logger.LogAndPrintIfDebug(logLevel, prefix, bars, ", From = ", bars.From.ToShortDateString(), " ", bars.From.ToLongTimeString(),
                ", To = ", bars.To.ToShortDateString(), " ", bars.To.ToLongTimeString(), 
                    ", Count = ", bars.Count,
                        bars.Count <= 0 ? "" : ", Time(0) = " + bars.GetTime(0) + ", TimeLastBar = " + bars.TimeLastBar, ".");
        }


        /**
        * Tries to load from our from-time to all the way to our to-time. In other words, this DOESN'T
        * respect PriorSessionsToLoad, so it may load up too many bars.
        * 
        * Returns true if successfully loaded all our old bar data, false otherwise.
        */
        private Boolean tryLoadBars()
        {
            try
            {
                // With no end time given, the range runs to the later of the last chart bar's time
                // and AdBars.To, plus one minute; e.g. a last bar at 10:15:00 and To at 10:14:00
                // give 10:16:00.
                if (adLinearBackFiller.EndTime == default(DateTime))
                {
                    backFillToTime = AdBars.GetTime(AdBars.Count - 1);

                    if (AdBars.To.CompareTo(backFillToTime) > 0)
                    {
                        backFillToTime = AdBars.To;
                    }

                    backFillToTime = backFillToTime.AddMinutes(1);
                }
                else
                {
                    backFillToTime = adLinearBackFiller.EndTime;
                }

                // Progress is reported in thirds while the series load: 0 before the ask request,
                // 33 before bid, 66 before last, and 100 once all three have data.
                adLinearBackFiller.SetFormattedStatusMessage(Resources.AdResources.BackFill_RequestingAsk, 0);
                // Each request passes a clone of AdBars.Session, so the request does not share
                // that object, together with the Bars.SplitAdjust and Bars.DividendAdjust flags.
                askBars = 
                    Bars.GetBars(AdBars.Instrument, new Period(PeriodType.Tick, 1, MarketDataType.Ask), adLinearBackFiller.BeginTime, backFillToTime,
                        AdBars.Session.Clone(), Bars.SplitAdjust, Bars.DividendAdjust);

                // A cancel returns false without setting an error, so handleWorkerCompleted
                // reports it as a cancellation; any series already loaded is still disposed by the
                // worker's finally.
                if (adLinearBackFiller.IsCancelled)
                {
                    return false;
                }

                // Each series must be non-null and non-empty before the next one is requested; the
                // first one missing ends loading with its own DidNotRun status and error message,
                // carrying no exception.
                if (askBars != null && askBars.Count > 0)
                {
                    logBars(ManagedLogger.LogLevel.Debug, askBars, "AdAsyncBackFiller.doBackFillWork: got Ask Bars: ");

                    adLinearBackFiller.SetFormattedStatusMessage(Resources.AdResources.BackFill_RequestingBid, 33);
                    bidBars =
                        Bars.GetBars(AdBars.Instrument, new Period(PeriodType.Tick, 1, MarketDataType.Bid), adLinearBackFiller.BeginTime, backFillToTime,
                            AdBars.Session.Clone(), Bars.SplitAdjust, Bars.DividendAdjust);

                    if (adLinearBackFiller.IsCancelled)
                    {
                        return false;
                    }

                    if (bidBars != null && bidBars.Count > 0)
                    {
                        logBars(ManagedLogger.LogLevel.Debug, bidBars, "AdAsyncBackFiller.doBackFillWork: got Bid Bars: ");

                        adLinearBackFiller.SetFormattedStatusMessage(Resources.AdResources.BackFill_RequestingTick, 66);
                        lastBars = Bars.GetBars(AdBars.Instrument, new Period(PeriodType.Tick, 1, MarketDataType.Last), adLinearBackFiller.BeginTime, backFillToTime,
                                    AdBars.Session.Clone(), Bars.SplitAdjust, Bars.DividendAdjust);

                        if (adLinearBackFiller.IsCancelled)
                        {
                            return false;
                        }

                        if (lastBars != null && lastBars.Count > 0)
                        {
                            logBars(ManagedLogger.LogLevel.Debug, lastBars, "AdAsyncBackFiller.doBackFillWork: got Last Bars: ");

                            adLinearBackFiller.SetFormattedStatusMessage(Resources.AdResources.BackFill_TickDataLoaded, 100);
                            return true;
                        }
                        else
                        {
                            LogAndPrint(ManagedLogger.LogLevel.Information,
                                lastBars == null ? "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned null for Last Bars!" : "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned empty Last Bars.",
                                " Tried for: fromTime=", adLinearBackFiller.BeginTime.ToShortDateString(), " ", adLinearBackFiller.BeginTime.ToLongTimeString(),
                            ", toTime=", backFillToTime.ToShortDateString(), " ", backFillToTime.ToLongTimeString(), ".");

                            if (lastBars != null)
                            {
                                logBars(ManagedLogger.LogLevel.Information, lastBars, "Last Bars: ");
                            }

                            adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_DidNotRun_NoTick, 100);
                            backFillWorkErrorResult = new BackFillWorkErrorResult(AdResources.BackFill_DidNotRun_NoTick, null);
                            return false;
                        }
                    }
                    else
                    {
                        LogAndPrint(ManagedLogger.LogLevel.Information,
                            bidBars == null ? "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned null for Bid Bars!" : "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned empty Bid Bars.",
                            " Tried for: fromTime=", adLinearBackFiller.BeginTime.ToShortDateString(), " ", adLinearBackFiller.BeginTime.ToLongTimeString(),
                        ", backFillToTime=", backFillToTime.ToShortDateString(), " ", backFillToTime.ToLongTimeString(), ".");

                        if (bidBars != null)
                        {
                            logBars(ManagedLogger.LogLevel.Information, bidBars, "Bid Bars: ");
                        }

                        adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_DidNotRun_NoBid, 100);
                        backFillWorkErrorResult = new BackFillWorkErrorResult(AdResources.BackFill_DidNotRun_NoBid, null);
                        return false;
                    }
                }
                else
                {
                    LogAndPrint(ManagedLogger.LogLevel.Information,
                        askBars == null ? "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned null for Ask Bars!" : "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned empty Ask Bars.",
                        " Tried for: fromTime=", adLinearBackFiller.BeginTime.ToShortDateString(), " ", adLinearBackFiller.BeginTime.ToLongTimeString(),
                        ", backFillToTime=", backFillToTime.ToShortDateString(), " ", backFillToTime.ToLongTimeString(), ".");

                    if (askBars != null)
                    {
                        logBars(ManagedLogger.LogLevel.Information, askBars, "Ask Bars: ");
                    }

                    adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_DidNotRun_NoAsk, 100);
                    backFillWorkErrorResult = new BackFillWorkErrorResult(AdResources.BackFill_DidNotRun_NoAsk, null);
                    return false;
                }
            }
            catch (Exception unexpectedError)
            {
                // Exceptions from GetBars or from the logging calls become an error result here
                // and do not propagate, so the worker's outer catch never sees them.
                backFillWorkErrorResult = new BackFillWorkErrorResult(String.Format(AdResources.BackFill_DidNotRun_EnexpectedErrorLoading, unexpectedError.Message), unexpectedError);
                return false;
            }
        }

        #endregion

        #region Reconstruction Implementation

        /**
        * Our entry point for bar-reconstruction.
        */
        private void reconstruct()
        {
            try
            {
                adLinearBackFiller.SetFormattedStatusMessage(String.Format(AdResources.BackFill_Reconstructing, adLinearBackFiller.GetDataTypeResourceString()), 0);
                // Sessions come back oldest first, because getSessionList steps forward in time
                // from BeginTime.
                List<AdTargetSession> sessionList = getSessionList();
                // With no sessions nothing is posted and no error is set, so the run is still
                // reported as complete.
                if (sessionList.Count == 0)
                {
                    Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdAsyncBackFiller.reconstruct: returning with no sessions to load.",
                        " adLinearBackFiller=", adLinearBackFiller, ".");
                    return;
                }

                // progressIncrement first holds the total number of target bars across all
                // sessions, then the percentage each one is worth; e.g. sessions of 100, 150 and
                // 250 groups give 500 and then 0.2.
                foreach (AdTargetSession targetSession in sessionList)
                {
                    progressIncrement += targetSession.AdBars.Count;
                }

                if (progressIncrement > 0)
                {
                    // Both operands are doubles here, so the division is not truncated to an
                    // integer.
                    progressIncrement = 100 / progressIncrement;

                    //iterate backwards so that we post the oldest data last into the BackFillQueue
                    for (int sessionIndex = sessionList.Count - 1; sessionIndex >= 0; sessionIndex--)
                    {
                        // reconstructSession has no return value; after an early return caused by
                        // a failed post, only the checks below decide whether the loop stops.
                        reconstructSession(sessionList[sessionIndex]);

                        // Stops as soon as the component is disposed or the linear back-filler has
                        // finished, aborted or been cancelled; the remaining older sessions are
                        // then not replayed.
                        if (IsDisposed || adLinearBackFiller.IsBackFillCompleteOrAborted || adLinearBackFiller.IsCancelled)
                        {
                            return;
                        }

                        //if reconstruction was successful, merge all session data into the main BackFillSession, and start a new vanilla BackFillSession
                        //ignore the last iteration, since our normal DoWork() will merge that session in
                        if (sessionIndex > 0)
                        {
                            adLinearBackFiller.MergeSessionDataAndReset();
                        }
                    }

                    adLinearBackFiller.SetFormattedStatusMessage(String.Format(AdResources.BackFill_Reconstructing, adLinearBackFiller.GetDataTypeResourceString()), 100);
                }
                else
                {
                    Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdAsyncBackFiller.reconstruct: returning with no sessions to load.", 
                        " adLinearBackFiller=", adLinearBackFiller, ".");
                }
            }
            catch (Exception unexpectedError)
            {
                // The log message reads SessionData, so it is formatted while holding the
                // back-filler's market-data lock.
                lock (adLinearBackFiller.BackFillMarketDataThreadLock)
                {
                    LogAndPrint(ManagedLogger.LogLevel.Error, unexpectedError, 
                        "AdAsyncBackFiller.doBackFillWork: reconstruction is exiting with an exception. backFillSession=",
                            adLinearBackFiller.SessionData, ".");
                }

                backFillWorkErrorResult = new BackFillWorkErrorResult(String.Format(AdResources.BackFill_UnexpectedErrorReconstructing, unexpectedError.Message), unexpectedError);
            }
        }

        /**
        * Puts together a list of sessions that we need to reconstruct.
        */
        private List<AdTargetSession> getSessionList()
        {
            // This is a capacity hint only: PriorSessionsToLoad plus one when that setting is
            // non-negative, else 10. The list can still grow to hold every session in the range.
            List<AdTargetSession> answer = new List<AdTargetSession>(adLinearBackFiller.PriorSessionsToLoad >= 0 ? adLinearBackFiller.PriorSessionsToLoad + 1 : 10);

            // Each lookup is made one tick after a known time (BeginTime, a session begin or the
            // previous session end), so the time passed in lies strictly after that boundary.
            DateTime sessionBegin = SessionLengthUtil.GetSessionBegin(AdBars, adLinearBackFiller.SessionData.SessionLength, adLinearBackFiller.BeginTime.AddTicks(1));
            DateTime sessionEnd = SessionLengthUtil.GetSessionEnd(AdBars, adLinearBackFiller.SessionData.SessionLength, sessionBegin.AddTicks(1));
            // Sessions are added while their begin is before backFillToTime, so a session that
            // starts before that time and ends after it is still included.
            while (sessionBegin.CompareTo(backFillToTime) < 0)
            {
                answer.Add(new AdTargetSession(this, sessionBegin, sessionEnd));

                sessionBegin = SessionLengthUtil.GetSessionBegin(AdBars, adLinearBackFiller.SessionData.SessionLength, sessionEnd.AddTicks(1));
                sessionEnd = SessionLengthUtil.GetSessionEnd(AdBars, adLinearBackFiller.SessionData.SessionLength, sessionBegin.AddTicks(1));

                // Guards against a session lookup that does not move forward, which would
                // otherwise add the same session forever.
                if (answer.Count > 0 && sessionBegin.CompareTo(answer[answer.Count - 1].BeginTime) <= 0)
                {
                    Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, 
                        "AdAsyncBackFiller.getSessionList: halting list creation with duplicate SessionBegin.");
                    break;
                }
            }

            Logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "AdAsyncBackFiller.getSessionList: SessionList=", sessionListToString(answer), ".");
            return answer;
        }

        /// <summary>
        /// Produces "[Empty]" or "[s1,&lt;newline&gt;s2]"; the builder's length shows whether the
        /// opening bracket has been written yet.
        /// </summary>
        private string sessionListToString(List<AdTargetSession> sessionList)
        {
            StringBuilder answer = new StringBuilder();

            if (sessionList.Count == 0)
            {
                answer.Append("[Empty]");
            }
            else
            {
                foreach (AdTargetSession targetSession in sessionList)
                {
                    if (answer.Length > 0)
                    {
                        answer.Append(",").Append(Environment.NewLine);
                    }
                    else
                    {
                        answer.Append("[");
                    }
                    answer.Append(targetSession);
                }

                answer.Append("]");
            }

            return answer.ToString();
        }

        private void reconstructSession(AdTargetSession targetSession)
        {
            Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdAsyncBackFiller.reconstructSession: targetSession=", targetSession, ".");

            // A session without chart bars has nothing to attribute ticks to, so none of its ticks
            // are posted.
            if (targetSession.AdBars.Count == 0)
            {
                return;
            }

            #region reconstruction loop vars

            // The quote tick just before the session's first ask tick is posted first, so the
            // session starts with a known ask. PriorAskBarId is -1 when the session has no ask
            // ticks or its first ask tick is index 0, and ask and depth then start at 0.
            if (targetSession.PriorAskBarId > -1)
            {
                bar = askBars.Get(targetSession.PriorAskBarId);
                if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Ask, bar.Time, bar.Close, bar.Volume, 0))
                {
                    return;
                }

                ask = bar.Close;
                askDepth = bar.Volume;
            }
            else
            {
                ask = 0;
                askDepth = 0;
            }

            // Same seeding for the bid side; a failed post ends the session before any trade is
            // replayed.
            if (targetSession.PriorBidBarId > -1)
            {
                bar = bidBars.Get(targetSession.PriorBidBarId);
                if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Bid, bar.Time, bar.Close, bar.Volume, 0))
                {
                    return;
                }

                bid = bar.Close;
                bidDepth = bar.Volume;
            }
            else
            {
                bid = 0;
                bidDepth = 0;
            }

            // Cursors start unset and are taken from the first target bar that has ticks of each
            // kind. After that they keep running across target bars, each pointing at the next
            // tick not yet posted.
            askBarId = -1;
            bidBarId = -1;
            lastBarId = -1;
            adBarId = -1;
            #endregion

            #region reconstruction loop
            foreach (AdTargetBar targetBar in targetSession.AdBars)
            {
                // progress is a double so fractional increments add up; it is cast to an int
                // percentage for display.
                progress += progressIncrement;
                adLinearBackFiller.SetFormattedStatusMessage(String.Format(AdResources.BackFill_Reconstructing, adLinearBackFiller.GetDataTypeResourceString()), (int)progress);

                if (askBarId < 0)
                {
                    askBarId = targetBar.FirstAskBarId;
                }

                if (bidBarId < 0)
                {
                    bidBarId = targetBar.FirstBidBarId;
                }

                if (lastBarId < 0)
                {
                    lastBarId = targetBar.FirstLastBarId;
                }

                // Trades in each group start at the group's first chart bar; postLast moves this
                // cursor forward as bar volumes fill.
                adBarId = targetBar.FirstAdBarId;

                adBarVolume = 0;
                // Until a trade tick has been reached in this session, no trade needs ordering
                // among the quotes, so DateTime.MaxValue as the cutoff posts every remaining quote
                // tick in the group's ranges.
                if (lastBarId < 0)
                {
                    if (!postEarlierAskBids(targetBar, DateTime.MaxValue))
                    {
                        return;
                    }
                    continue;
                }

                // reconstructBar leaves lastBarId one past this group's last trade, which is where
                // the next group's trade range starts.
                if (!reconstructBar(targetBar))
                {
                    return;
                }
            }
            #endregion
        }

        /**
        * Our main private back-fill recreation routine that's called for each last bar after we know the last bar
        * has at least one tick from NinjaTrader!
        * 
        * Note that we don't make any contract to post only during session begin and end.
        */
        private Boolean reconstructBar(AdTargetBar targetBar)
        {
            // lastBarId carries on from the previous group; if it is already past LastLastBarId,
            // e.g. when the group's range is -1, the loop does not run and the group counts as
            // done.
            for (; lastBarId <= targetBar.LastLastBarId; lastBarId++)
            {
                // lastBar is the field read by postLast and postLastOnAskBid, so it must be set
                // before any post in this iteration.
                lastBar = lastBars.Get(lastBarId);

                // Quotes stamped strictly before the trade are posted first, so the trade is
                // judged against the book as it stood at that moment; a false result means a post
                // failed.
                if (postEarlierAskBids(targetBar, lastBar.Time))
                {
                    #region bid match 1
                    Boolean isBidMatchFor, isAskMatchFor;
                    // If the current bid equals the trade price and shows at least the trade's
                    // volume, the trade is posted against the bid; e.g. bid 100.25 with depth 10
                    // and a 3-lot trade at 100.25 leave bidDepth 7. The bid is tested before the
                    // ask, so it wins when both qualify.
                    if (bid.CompareTo(lastBar.Close) == 0)
                    {
                        if (bidDepth >= lastBar.Volume)
                        {
                            if (!postLastOnAskBid(targetBar, false)) 
                            {
                                return false;
                            } 
                            continue;
                        }
                        else
                        {
                            // The price matches but the depth is short; this is remembered as a
                            // fallback for the cases below.
                            isBidMatchFor = true;
                        }
                    }
                    else
                    {
                        isBidMatchFor = false;
                    }
                    #endregion

                    #region ask match 2
                    // Same test on the current ask, reached only when the bid did not take the
                    // trade.
                    if (ask.CompareTo(lastBar.Close) == 0)
                    {
                        if (askDepth >= lastBar.Volume)
                        {
                            if (!postLastOnAskBid(targetBar, true))
                            {
                                return false;
                            }
                            continue;
                        }
                        else
                        {
                            isAskMatchFor = true;
                        }
                    }
                    else
                    {
                        isAskMatchFor = false;
                    }
                    #endregion

                    // int.MaxValue marks that no match was found.
                    int bidMatch = int.MaxValue;
                    int askMatch = int.MaxValue;
                    bool isBidCompleteMatch = false;
                    bool isAskCompleteMatch = false;
                    if (bidBarId >= 0)
                    {
                        #region bid match 3
                        // Scans the group's bid ticks not yet posted for one at the trade price
                        // stamped no later than the trade; the earlier ones were already posted,
                        // so in a time-ordered series the remaining candidates share the trade's
                        // timestamp. The first with at least the trade's volume is a complete
                        // match and ends the scan; otherwise the first price match is kept.
                        for (int bidId = bidBarId; bidId <= targetBar.LastBidBarId; bidId++)
                        {
                            double bidClose = bidBars.GetClose(bidId);
                            if (bidClose.CompareTo(lastBar.Close) == 0)
                            {
                                DateTime bidBarTime = bidBars.GetTime(bidId);
                                if (bidBarTime.CompareTo(lastBar.Time) <= 0)
                                {
                                    if (bidBars.GetVolume(bidId) >= lastBar.Volume)
                                    {
                                        bidMatch = bidId;
                                        isBidCompleteMatch = true;
                                        break;
                                    }
                                    
                                    if (bidMatch == int.MaxValue)
                                    {
                                        bidMatch = bidId;
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                    if (askBarId >= 0)
                    {
                        #region ask match 3
                        // Same scan over the group's ask ticks.
                        for (int askId = askBarId; askId <= targetBar.LastAskBarId; askId++)
                        {
                            if (askBars.GetClose(askId).CompareTo(lastBar.Close) == 0)
                            {
                                if (askBars.GetTime(askId).CompareTo(lastBar.Time) <= 0)
                                {
                                    if (askBars.GetVolume(askId) >= lastBar.Volume)
                                    {
                                        askMatch = askId;
                                        isAskCompleteMatch = true;
                                        break;
                                    }

                                    if (askMatch == int.MaxValue)
                                    {
                                        askMatch = askId;
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                    // The two scan results select one of four branches: neither side found, only
                    // the ask found, only the bid found, or both found.
                    if (bidMatch == int.MaxValue)
                    {
                        if (askMatch == int.MaxValue)
                        {
                            #region none match 4
                            // No upcoming quote matches, so the code falls back to a current quote
                            // at the trade price with short depth, bid first. Otherwise it posts
                            // the trade without touching either depth.
                            if (isBidMatchFor)
                            {
                                if (postLastOnAskBid(targetBar, false))
                                {
                                    continue;
                                }
                            }
                            else if (isAskMatchFor)
                            {
                                if (postLastOnAskBid(targetBar, true))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (postLast(targetBar))
                                {
                                    continue;
                                }
                            }

                            // Reached only when the post failed.
                            return false;
                            #endregion
                        }
                        else
                        {
                            #region ask complete match or not 1/2 size but AskBarVolume is 1/2, 5
                            // An incomplete ask match is treated as belonging to the current quote
                            // when its volume is at least that of the next unposted ask tick and a
                            // current quote already sits at the trade price. The trade is then
                            // posted there without advancing the ask cursor.
                            if (!isAskCompleteMatch && askBars.GetVolume(askMatch) >= askBars.GetVolume(askBarId) && (isBidMatchFor || isAskMatchFor))
                            {
                                if (isAskMatchFor)
                                {
                                    if (postLastOnAskBid(targetBar, true))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (postLastOnAskBid(targetBar, false)) 
                                    {
                                        continue;
                                    }
                                }

                                return false;
                            }
                            else if (advanceAskBid(targetBar, true, askMatch))
                            {
                                if (postLastOnAskBid(targetBar, true))
                                {
                                    continue;
                                }
                            }
                            return false;

                            #endregion
                        }
                    }
                    else
                    {
                        if (askMatch == int.MaxValue)
                        {
                            #region bid complete match or not 1/2 size but BidBarVolume is 1/2, 5
                            // Mirror of the ask-only branch, for the bid side.
                            if (!isBidCompleteMatch && bidBars.GetVolume(bidMatch) >= bidBars.GetVolume(bidBarId) && (isBidMatchFor || isAskMatchFor))
                            {
                                if (isBidMatchFor)
                                {
                                    if (postLastOnAskBid(targetBar, false))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (postLastOnAskBid(targetBar, true))
                                    {
                                        continue;
                                    }
                                }

                                return false;
                            }
                            else if (advanceAskBid(targetBar, false, bidMatch))
                            {
                                if (postLastOnAskBid(targetBar, false))
                                {
                                    continue;
                                }
                            }
                            return false;
                            
                            #endregion
                        }
                        else
                        {
                            // Both sides found a price match; complete matches take precedence
                            // over partial ones.
                            if (isBidCompleteMatch)
                            {
                                if (isAskCompleteMatch)
                                {
                                    #region 6
                                    // With two complete matches the ask wins when fewer bid ticks
                                    // than ask ticks remain after the matches in this group, or on
                                    // a tie when the bid tick has more volume. E.g. LastBidBarId
                                    // 20 with bidMatch 18 leaves 2, and LastAskBarId 30 with
                                    // askMatch 25 leaves 5, so the ask side is advanced.
                                    if ((targetBar.LastBidBarId - bidMatch < targetBar.LastAskBarId - askMatch) ||
                                            (targetBar.LastBidBarId - bidMatch == targetBar.LastAskBarId - askMatch && bidBars.GetVolume(bidMatch) > askBars.GetVolume(askMatch)))
                                    {
                                        if (advanceAskBid(targetBar, true, askMatch))
                                        {
                                            if (postLastOnAskBid(targetBar, true))
                                            {
                                                continue;
                                            }
                                        }
                                        return false;
                                    }
                                    else
                                    {
                                        if (advanceAskBid(targetBar, false, bidMatch))
                                        {
                                            if (postLastOnAskBid(targetBar, false))
                                            {
                                                continue;
                                            }
                                        }
                                        return false;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region 4
                                    if (advanceAskBid(targetBar, false, bidMatch))
                                    {
                                        if (postLastOnAskBid(targetBar, false))
                                        {
                                            continue;
                                        }
                                    }
                                    return false;
                                    #endregion
                                }
                            }
                            else if (isAskCompleteMatch)
                            {
                                #region 3
                                if (advanceAskBid(targetBar, true, askMatch))
                                {
                                    if (postLastOnAskBid(targetBar, true))
                                    {
                                        continue;
                                    }
                                }
                                return false;
                                #endregion
                            }
                            else if (isBidMatchFor)
                            {
                                #region current 3, NT7 1/2 size 4
                                // Neither match is complete, so a current quote at the trade price
                                // takes the trade without either cursor moving, bid before ask.
                                if (postLastOnAskBid(targetBar, false))
                                {
                                    continue;
                                }
                                return false;
                                #endregion
                            }
                            else if (isAskMatchFor)
                            {
                                #region current 4, NT7 1/2 size 3
                                if (postLastOnAskBid(targetBar, true))
                                {
                                    continue;
                                }
                                return false;
                                #endregion
                            }
                            else if (bidBars.GetVolume(bidMatch) == bidDepth - lastBar.Volume)
                            {
                                #region current 5
                                // The matched bid tick shows exactly the current bid depth less
                                // this trade, e.g. depth 10, trade 4 and matched volume 6, so the
                                // trade is posted against the bid without advancing.
                                if (postLastOnAskBid(targetBar, false))
                                {
                                    continue;
                                }
                                return false;
                                #endregion
                            }
                            else if (askBars.GetVolume(askMatch) == askDepth - lastBar.Volume)
                            {
                                #region current 6
                                if (postLastOnAskBid(targetBar, true))
                                {
                                    continue;
                                }
                                return false;
                                #endregion
                            }
                            else if (bidBars.GetVolume(bidMatch) <= askBars.GetVolume(askMatch))
                            {
                                #region current 7, NT7 1/2 size 5
                                // No volume relation fits, so the side whose matched tick shows
                                // less volume takes the trade, with the bid winning a tie; neither
                                // cursor moves.
                                if (postLastOnAskBid(targetBar, false))
                                {
                                    continue;
                                }
                                return false;
                                #endregion
                            }
                            else
                            {
                                #region current 8, NT7 1/2 size 6
                                if (postLastOnAskBid(targetBar, true))
                                {
                                    continue;
                                }
                                return false;
                                #endregion
                            }
                        }
                    }
                }
                // Reached only when postEarlierAskBids failed to post, because every branch above
                // either continues or returns.
                return false;
            }

            // Every trade in the group was posted.
            return true;
        }


        /**
        * Checks if we should advance the ask/bid pointer.
        * 
        * Assumptions: we're always given at least one ask bar & one bid bar.
        */
        private Boolean advanceAskBid(AdTargetBar targetBar, Boolean isAsk, int targetAskBidBarId)
        {
            // Posts ask ticks from the cursor through targetAskBidBarId inclusive, so afterwards
            // askBarId is one past the target and ask and askDepth hold the target tick's values.
            if (isAsk)
            {
                while (askBarId <= targetAskBidBarId)
                {
                    bar = askBars.Get(askBarId);
                    if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Ask, bar.Time, bar.Close, bar.Volume, 0))
                    {
                        return false;
                    }

                    ask = bar.Close;
                    askDepth = bar.Volume;
                    askBarId++;
                }

                // If the new ask equals the current bid the quote is locked, so the bid is
                // advanced through the first upcoming bid tick in the group that is priced below
                // the ask. That nested call ends with a bid below the ask and does not recurse
                // again. With no such tick the locked quote stays.
                if (ask.CompareTo(bid) == 0)
                {
                    for (int bidId = bidBarId; bidId <= targetBar.LastBidBarId; bidId++)
                    {
                        double nextClose = bidBars.GetClose(bidId);
                        if (nextClose.CompareTo(ask) < 0)
                        {
                            return advanceAskBid(targetBar, false, bidId);
                        }
                    }
                }
            }
            else
            {
                // Bid-side mirror: a locked quote is resolved by advancing the ask through the
                // first upcoming ask tick priced above the bid.
                while (bidBarId <= targetAskBidBarId)
                {
                    bar = bidBars.Get(bidBarId);
                    if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Bid, bar.Time, bar.Close, bar.Volume, 0))
                    {
                        return false;
                    }

                    bid = bar.Close;
                    bidDepth = bar.Volume;
                    bidBarId++;
                }

                if (ask.CompareTo(bid) == 0)
                {
                    for (int askId = askBarId; askId <= targetBar.LastAskBarId; askId++)
                    {
                        double nextClose = askBars.GetClose(askId);
                        if (nextClose.CompareTo(bid) > 0)
                        {
                            return advanceAskBid(targetBar, true, askId);
                        }
                    }
                }
            }

            return true;
        }


        /**
        * Checks to update ask/bid if necessary, then posts lastBar, ignoring add bar boundaries if possible.
        */
        private Boolean postLastOnAskBid(AdTargetBar targetBar, Boolean isAsk)
        {
            // The depth is reduced only after a successful post. It can drop below zero when the
            // trade outsizes the shown depth, e.g. depth 2 and a 5-lot trade leave -3.
            if (!postLast(targetBar))
            {
                return false;
            }

            if (isAsk)
            {
                askDepth -= lastBar.Volume;
            }
            else
            {
                bidDepth -= lastBar.Volume;
            }

            return true;
        }

        /**
        * Ignores ask/bid bar boundaries and populates Ad Bars entirely with src volume information.
        */
        private Boolean postLast(AdTargetBar targetBar)
        {
            // The trade is posted against adBarId, the chart bar in the current group that is
            // being filled.
            if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Last, lastBar.Time, lastBar.Close, lastBar.Volume, adBarId))
            {
                return false;
            } 

            // With several chart bars in one group, the cursor moves on once the posted volume
            // reaches the current bar's own volume, and any excess is not carried over. E.g. bars
            // of volume 5 and 3 with trades of 4 then 3: after 7 the cursor moves to the second
            // bar with 0 counted. The group's last bar takes all remaining trades.
            adBarVolume += lastBar.Volume;
            if (targetBar.LastAdBarId > targetBar.FirstAdBarId && adBarId < targetBar.LastAdBarId && adBarVolume >= AdBars.GetVolume(adBarId))
            {
                adBarId++;
                adBarVolume = 0;
            }

            return true;
        }


        /**
        * Iterates through ask and bid ticks up to the lastBarTime.
        */
        private Boolean postEarlierAskBids(AdTargetBar targetBar, DateTime time)
        {
            // Within the group's ranges, posts every ask tick stamped strictly before time and
            // then every such bid tick, so asks and bids are not interleaved by time with each
            // other. A tick at or after time stays for later.
            if (askBarId >= 0)
            {
                while (askBarId <= targetBar.LastAskBarId)
                {
                    bar = askBars.Get(askBarId);
                    DateTime barTime = bar.Time;
                    if (barTime.CompareTo(time) >= 0)
                    {
                        break;
                    }

                    if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Ask, bar.Time, bar.Close, bar.Volume, 0))
                    {
                        return false;
                    }
                    ask = bar.Close;
                    askDepth = bar.Volume;

                    askBarId++;
                }
            }

            if (bidBarId >= 0)
            {
                while (bidBarId <= targetBar.LastBidBarId)
                {
                    bar = bidBars.Get(bidBarId);
                    if (bar.Time.CompareTo(time) >= 0)
                    {
                        break;
                    }

                    if (!adLinearBackFiller.TryPostEvent(AdMarketDataType.Bid, bar.Time, bar.Close, bar.Volume, 0))
                    {
                        return false;
                    }
                    bid = bar.Close;
                    bidDepth = bar.Volume;

                    bidBarId++;
                }
            }

            return true;
        }



        #endregion

        #region Reconstruction Loop Vars
        /// <summary>
        /// Reconstruction state shared by reconstructSession and the methods it calls; the ids are
        /// indexes into askBars, bidBars, lastBars and AdBars, with -1 meaning not set yet.
        /// </summary>
        private int askBarId = -1, bidBarId = -1, lastBarId = -1, adBarId = -1;
        /// <summary>
        /// The last posted ask and bid prices and their remaining depths; a depth starts at the
        /// quote tick's volume and shrinks as trades are posted against that side.
        /// </summary>
        private double ask, bid;
        private long askDepth, bidDepth;
        /// <summary>
        /// Volume posted so far to the current chart bar; it is reset for each group and whenever
        /// postLast moves to the next chart bar.
        /// </summary>
        private long adBarVolume;
        /// <summary>
        /// bar is scratch space for the quote tick being posted; lastBar is the trade tick being
        /// classified.
        /// </summary>
        private IBar bar, lastBar;
        /// <summary>
        /// progressIncrement starts at 0 and is turned from a total group count into a per-group
        /// percentage in reconstruct.
        /// </summary>
        private double progress, progressIncrement;

        #endregion





        #region private classes


        /**
         * Works as a struct for errors that are returned to back-fill client.
         */
        private class BackFillWorkErrorResult
        {
            internal BackFillWorkErrorResult(string message, Exception exception)
            {
                this.Message = message;
                this.Exception = exception;
            }

            internal string Message { get; private set; }

            internal Exception Exception { get; set; }
        }


        /// <summary>
        /// Index ranges of one session in the chart and tick series, plus the AdTargetBar groups
        /// that split the session's chart bars; -1 in any tick id means that series has no ticks in
        /// the session.
        /// </summary>
        private class AdTargetSession
        {
            internal DateTime BeginTime;
            internal DateTime EndTime;

            internal int FirstAdBarId;
            internal int LastAdBarId;
            internal int FirstAskBarId;
            internal int LastAskBarId;
            internal int FirstBidBarId;
            internal int LastBidBarId;
            internal int FirstLastBarId;
            internal int LastLastBarId;

            /// <summary>
            /// Index of the quote tick just before the session's first ask or bid tick, which
            /// reconstructSession posts to seed the quote; -1 when there is none.
            /// </summary>
            internal int PriorAskBarId;
            internal int PriorBidBarId;

            internal List<AdTargetBar> AdBars;

            #region constructors

            internal AdTargetSession(AdAsyncBackFiller backFiller, DateTime sessionBegin, DateTime sessionEnd)
            {
                BeginTime = sessionBegin;
                EndTime = sessionEnd;

                // All range lookups use the session begin plus one tick, so the time given falls
                // inside the session rather than on its starting boundary.
                DateTime beginTimePlus = sessionBegin.AddTicks(1);
                FirstAdBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.AdBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                LastAdBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.AdBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);

                FirstAskBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.askBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                LastAskBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.askBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                // If the last ask tick of the found range lies before the session begins, or its
                // first lies after the session ends, the session has no ask ticks and all three
                // ask ids become -1.
                DateTime barTime = backFiller.askBars.GetTime(LastAskBarId);
                if (barTime.CompareTo(BeginTime) >= 0)
                {
                   barTime = backFiller.askBars.GetTime(FirstAskBarId);
                    if (barTime.CompareTo(EndTime) <= 0)
                    {
                        PriorAskBarId = FirstAskBarId - 1;
                    }
                    else
                    {
                        PriorAskBarId = -1;
                        LastAskBarId = -1;
                        FirstAskBarId = -1;
                    }
                }
                else
                {
                    PriorAskBarId = -1;
                    LastAskBarId = -1;
                    FirstAskBarId = -1;
                }

                FirstBidBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.bidBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                LastBidBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.bidBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                barTime = backFiller.bidBars.GetTime(LastBidBarId);
                if (barTime.CompareTo(BeginTime) >= 0)
                {
                    barTime = backFiller.bidBars.GetTime(FirstBidBarId);
                    if (barTime.CompareTo(EndTime) <= 0)
                    {
                        PriorBidBarId = FirstBidBarId - 1;
                    }
                    else
                    {
                        PriorBidBarId = -1;
                        LastBidBarId = -1;
                        FirstBidBarId = -1;
                    }
                }
                else
                {
                    PriorBidBarId = -1;
                    LastBidBarId = -1;
                    FirstBidBarId = -1;
                }

                // Trade ticks use the same test but keep no prior tick, since only quotes are
                // seeded.
                FirstLastBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.lastBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                LastLastBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.lastBars, backFiller.adLinearBackFiller.SessionData.SessionLength, beginTimePlus);
                barTime = backFiller.lastBars.GetTime(LastLastBarId);
                if (barTime.CompareTo(BeginTime) >= 0)
                {
                    barTime = backFiller.lastBars.GetTime(FirstLastBarId);
                    if (barTime.CompareTo(EndTime) > 0)
                    {
                        LastLastBarId = -1;
                        FirstLastBarId = -1;
                    }
                }
                else
                {
                    LastLastBarId = -1;
                    FirstLastBarId = -1;
                }

                // The candidates give the first tick index the next group may use, starting from
                // the session's first ticks.
                int firstAskBarCandidate = FirstAskBarId;
                int firstBidBarCandidate = FirstBidBarId;
                int firstLastBarCandidate = FirstLastBarId;

                AdBars = new List<AdTargetBar>(LastAdBarId - FirstAdBarId + 1);
                for (int adBarId = FirstAdBarId; adBarId <= LastAdBarId; adBarId++)
                {
                    AdTargetBar adBar = new AdTargetBar(backFiller, adBarId, firstAskBarCandidate, firstBidBarCandidate, firstLastBarCandidate);
                    AdBars.Add(adBar);

                    // The next group starts one past this group's last tick. The value becomes -1
                    // when this group had none or reached the end of the series, and then stays -1
                    // for the rest of the session.
                    firstAskBarCandidate = adBar.LastAskBarId == -1 || adBar.LastAskBarId == backFiller.askBars.Count - 1
                                                ? -1 : adBar.LastAskBarId + 1;
                    firstBidBarCandidate = adBar.LastBidBarId == -1 || adBar.LastBidBarId == backFiller.bidBars.Count - 1
                                                ? -1 : adBar.LastBidBarId + 1;
                    firstLastBarCandidate = adBar.LastLastBarId == -1 || adBar.LastLastBarId == backFiller.lastBars.Count - 1
                                                ? -1 : adBar.LastLastBarId + 1;
                    // Skips the chart bars absorbed into this group; the for loop's increment then
                    // moves to the first bar after it.
                    adBarId = adBar.LastAdBarId;
                }
            }
            #endregion

            public override string ToString()
            {
                return "AdTargetSession [BeginTime=" + BeginTime + ", EndTime=" + EndTime + ", FirstAdBarId=" + FirstAdBarId + ", LastAdBarId=" + LastAdBarId + ", FirstAskBarId=" + FirstAskBarId
                        + ", LastAskBarId=" + LastAskBarId + ", FirstBidBarId=" + FirstBidBarId + ", LastBidBarId=" + LastBidBarId + ", FirstLastBarId=" + FirstLastBarId + ", LastLastBarId="
                        + LastLastBarId + ", PriorAskBarId=" + PriorAskBarId + ", PriorBidBarId=" + PriorBidBarId + ", AdBars.Count=" + AdBars.Count;
            }
        }


        /// <summary>
        /// One group of consecutive chart bars sharing a timestamp, with the ask, bid and trade
        /// tick ranges assigned to it.
        /// </summary>
        private class AdTargetBar
        {
            internal int FirstAdBarId;
            internal int LastAdBarId;
            internal int FirstAskBarId;
            internal int LastAskBarId;
            internal int FirstBidBarId;
            internal int LastBidBarId;
            internal int FirstLastBarId;
            internal int LastLastBarId;

            #region constructors

            internal AdTargetBar(AdAsyncBackFiller backFiller, int adBarId, int firstCandidateAskBarId, int firstCandidateBidBarId, int firstCandidateLastBarId)
            {
                FirstAdBarId = LastAdBarId = adBarId;

                DateTime adBarTime = backFiller.AdBars.GetTime(adBarId);
                // Extends over following chart bars stamped no later than the first one; e.g. bars
                // at 09:30:01, 09:30:01 and 09:30:02 starting at index 0 give the range 0 to 1.
                while (LastAdBarId < backFiller.AdBars.Count - 1)
                {
                    DateTime nextBarTime = backFiller.AdBars.GetTime(LastAdBarId + 1);
                    if (nextBarTime.CompareTo(adBarTime) > 0)
                    {
                        break;
                    }

                    LastAdBarId++;
                }

                if (firstCandidateAskBarId == -1)
                {
                    FirstAskBarId = LastAskBarId = -1;
                }
                else
                {
                    // A non-negative candidate is always included, even when its tick is stamped
                    // after the group's time; the range then grows over every following tick
                    // stamped no later than that time.
                    FirstAskBarId = LastAskBarId = firstCandidateAskBarId;

                    while (LastAskBarId < backFiller.askBars.Count - 1)
                    {
                        DateTime nextBarTime = backFiller.askBars.GetTime(LastAskBarId + 1);
                        if (nextBarTime.CompareTo(adBarTime) > 0)
                        {
                            break;
                        }

                        LastAskBarId++;
                    }
                }

                if (firstCandidateBidBarId == -1)
                {
                    FirstBidBarId = LastBidBarId = -1;
                }
                else
                {
                    FirstBidBarId = LastBidBarId = firstCandidateBidBarId;

                    while (LastBidBarId < backFiller.bidBars.Count - 1)
                    {
                        DateTime nextBarTime = backFiller.bidBars.GetTime(LastBidBarId + 1);
                        if (nextBarTime.CompareTo(adBarTime) > 0)
                        {
                            break;
                        }

                        LastBidBarId++;
                    }
                }

                if (firstCandidateLastBarId == -1)
                {
                    FirstLastBarId = LastLastBarId = -1;
                }
                else
                {
                    FirstLastBarId = LastLastBarId = firstCandidateLastBarId;

                    while (LastLastBarId < backFiller.lastBars.Count - 1)
                    {
                        DateTime nextBarTime = backFiller.lastBars.GetTime(LastLastBarId + 1);
                        if (nextBarTime.CompareTo(adBarTime) > 0)
                        {
                            break;
                        }

                        LastLastBarId++;
                    }
                }
            }
            #endregion

            public override string ToString()
            {
                return "AdTargetBar [FirstAdBarId=" + FirstAdBarId + ", LastAdBarId=" + LastAdBarId + ", FirstAskBarId=" + FirstAskBarId + ", LastAskBarId=" + LastAskBarId + ", FirstBidBarId="
                        + FirstBidBarId + ", LastBidBarId=" + LastBidBarId + ", FirstLastBarId=" + FirstLastBarId + ", LastLastBarId=" + LastLastBarId;
            }
        }
        #endregion



        public override string ToString()
        {
            return "AdAsyncBackFiller [backFillWorkResult=" + backFillWorkErrorResult + ", askBars=" + askBars + ", bidBars" + bidBars + ", lastBars=" + lastBars + "].";
        }
    }
}
