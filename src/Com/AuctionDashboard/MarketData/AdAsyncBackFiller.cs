/*
 * Replays historical one-tick ask, bid and last data into a back-fill hub on a background thread.
 * Each last trade is credited to a dashboard bar, and the code decides whether that trade drew
 * down the ask depth or the bid depth. Begin starts the thread, which loads the three series over
 * the back-fill window. It then splits the dashboard's bars into sessions and into groups of
 * same-time bars, and posts ask, bid and last events through TryPostEvent. Shared fields hold the
 * cursor into each series, the current ask and bid price and depth, and the volume credited to the
 * current dashboard bar. Any failure is stored in backFillWorkErrorResult and reported once by
 * handleWorkerCompleted, after the bars are disposed.
 */
namespace Com.AuctionDashboard.MarketData
{

	using System;
	using System.Collections.Generic;
	using System.Media;
	using System.Threading;
	using System.Windows.Forms;
	using Com.AuctionDashboard.Resources;
	using Com.CalriNo.MarketData;
	using Com.CalriNo.Util;
	using NinjaTrader.Data;
	using NinjaTrader.Indicator;

	/// <summary>
	/// Begin is the only entry point and returns at once; all loading and replay happen on the
	/// thread it spawns.
	/// </summary>
	internal class AdAsyncBackFiller : IDisposable, AdBackFillHub.IBackFillWorker
	{


		/// <summary>
		/// Dashboard whose AdBars define the sessions and target bars, and which supplies the
		/// thread, UI and chart-form helpers.
		/// </summary>
		private AuctionDashboard Ad;
		private AdBackFillHub.AdLinearBackFiller adLinearBackFiller;
		private ManagedLogger Logger;
		/// <summary>
		/// Stays null unless a step fails; handleWorkerCompleted reads it to choose between error,
		/// cancellation and completion.
		/// </summary>
		private BackFillWorkErrorResult backFillWorkErrorResult;

		/// <summary>
		/// One-tick series filled by tryLoadBars and disposed in Begin's finally block when the
		/// thread ends.
		/// </summary>
		private Bars askBars;
		private Bars bidBars;
		private Bars lastBars;

		/// <summary>
		/// Upper bound for the tick requests and for the session walk; set once in tryLoadBars.
		/// </summary>
		private DateTime backFillToTime;

		/// <summary>
		/// Cursors pointing at the next unposted ask, bid or last tick, or -1 while the current
		/// session has none of that type yet; adBarId is the dashboard bar that posted trades are
		/// credited to.
		/// </summary>
		private int askBarId = -1;
		private int bidBarId = -1;
		private int lastBarId = -1;
		private int adBarId = -1;

		/// <summary>
		/// Price and depth (bar volume) of the most recently posted ask and bid; each trade
		/// assigned to a side reduces that side's depth, and both start at 0 when a session has no
		/// prior quote.
		/// </summary>
		private double ask;
		private double bid;
		private long askDepth;
		private long bidDepth;
		/// <summary>
		/// Trade volume credited to adBarId so far; postLast uses it to move to the next same-time
		/// dashboard bar.
		/// </summary>
		private long adBarVolume;

		/// <summary>
		/// bar is scratch space for the quote being posted; lastBar is the trade being placed, read
		/// later by postLast and postLastOnAskBid.
		/// </summary>
		private IBar bar;
		private IBar lastBar;

		/// <summary>
		/// progressIncrement first sums the target bars of all sessions and is then turned into
		/// percent per bar; for example, 400 target bars give 0.25, so progress reaches 100 after
		/// the last bar.
		/// </summary>
		private double progress;
		private double progressIncrement;

		/// <summary>
		/// Stores the collaborators and spawns the worker; the caller learns the outcome only
		/// through the hub calls made in handleWorkerCompleted.
		/// </summary>
		public void Begin(AuctionDashboard ad, AdBackFillHub.AdLinearBackFiller adLinearBackFiller, ManagedLogger logger)
		{
			Ad = ad;
			this.adLinearBackFiller = adLinearBackFiller;
			Logger = logger;
			Logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "AdAsyncBackFiller.Begin: adLinearBackFiller=", adLinearBackFiller, ".");

			// Async back-fill thread.
			Ad.AdEvents.SpawnNewBgThread(() =>
			{
				// The inner catch turns any exception escaping tryLoadBars or reconstruct into an
				// error result whose text is shown in the dialog; the outer finally still disposes
				// the bars and reports.
				try
				{
					try
					{
						// reconstruct runs only when all three series loaded non-empty while the
						// hub stayed alive; otherwise tryLoadBars has already stored an error or
						// stopped early.
						if (tryLoadBars())
						{
							reconstruct();
						}
					}
					catch (Exception e)
					{
						backFillWorkErrorResult = new BackFillWorkErrorResult(string.Format(AdResources.BackFill_BackFillError_DialogText, e.Message), e);
					}
				}
				finally
				{
					// Clean up Bars whether completed or error.
					try
					{
						// Each Dispose has its own try, so a failure on one series does not stop
						// the others or the completion report.
						if (askBars != null)
						{
							askBars.Dispose();
						}
					}
					catch (Exception) { }
					try
					{
						if (bidBars != null)
						{
							bidBars.Dispose();
						}
					}
					catch (Exception) { }
					try
					{
						if (lastBars != null)
						{
							lastBars.Dispose();
						}
					}
					catch (Exception) { }
					// When AdIsInitialized is false, nothing is reported to the hub.
					if (Ad.AdIsInitialized)
					{
						handleWorkerCompleted();
					}
				}
			}, "Auction Dashboard[" + Ad.AdGUID + "] AdAsyncBackFiller Thread.", ThreadPriority.Normal);
		}

		// IDisposable members.
		public void Dispose()
		{
		}

		// Private methods.

		private void handleWorkerCompleted() // Called on Back-Fill thread.
		{
			// Handle any unexpected errors on the Back-Fill thread.
			if (backFillWorkErrorResult != null)
			{
				// An error outranks cancellation. Missing-data results carry no exception and are
				// logged without a stack trace.
				if (backFillWorkErrorResult.Exception == null)
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Error, "AdAsyncBackFiller: Back-Fill error: ", backFillWorkErrorResult.Message, ".");
				}
				else
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Error, backFillWorkErrorResult.Exception, "AdAsyncBackFiller: Back-Fill error: ", backFillWorkErrorResult.Message, ".");
				}
				adLinearBackFiller.SetStatusMessage(AdResources.BackFill_Status_BackFillError);
				// The dialog is queued onto the UI thread because this runs on the back-fill
				// thread; BackFillIsAborted is called without waiting for the dialog.
				Ad.AdEvents.BeginInvokeOnUi(() =>
				{
					SystemSounds.Exclamation.Play();
					MessageBox.Show(Ad.AdChartForm, backFillWorkErrorResult.Message, AdResources.BackFill_BackFillError_DialogCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				});
				adLinearBackFiller.BackFillIsAborted();
			}
			else if (adLinearBackFiller.IsCancelled)
			{
				Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdAsyncBackFiller: Back-Fill was cancelled.");
				adLinearBackFiller.SetStatusMessage(AdResources.BackFill_Status_Cancelled);
				adLinearBackFiller.BackFillIsAborted();
			}
			else
			{
				// Also reached when reconstruct found no sessions, because that case only logs a
				// warning.
				adLinearBackFiller.BackFillIsComplete();
			}
		}

		// Private Methods.

		private void logBars(ManagedLogger.LogLevel logLevel, Bars bars, string prefix) // Called on multiple threads.
		{
			// The Count guard keeps GetTime(0) and TimeLastBar from being read on an empty series.
			Logger.LogAndPrintIfDebug(logLevel, prefix, bars, ", From = ", bars.From.ToShortDateString(), " ", bars.From.ToLongTimeString()
				, ", To = ", bars.To.ToShortDateString(), " ", bars.To.ToLongTimeString()
				, ", Count = ", bars.Count
				, (bars.Count <= 0 ? "" : (", Time(0) = " + bars.GetTime(0) + ", TimeLastBar = " + bars.TimeLastBar))
				, "."
			);
		}

		/// <summary>
		/// Puts combined results in askBars, bidBars and lastBars.
		/// </summary>
		private bool tryLoadBars() // Called on Back-Fill thread.
		{
			// Loads run in order ask, bid, last, with status at 0, 33, 66 and 100 percent. Each
			// later load is attempted only if the earlier series came back non-empty. Only the
			// path where all three succeed returns true; every other path falls through to the
			// final return false.
			try
			{
				// Targeted back-fill time.
				if (adLinearBackFiller.EndTime == default(DateTime))
				{
					// Beyond the last loaded bar.
					backFillToTime = Ad.AdBars.GetTime(Ad.AdBars.Count - 1);
					// With no EndTime, the later of the last bar's time and To is taken, and one
					// minute is added; for example, last bar 10:15:00 and To 10:16:00 give
					// 10:17:00.
					if (Ad.AdBars.To.CompareTo(backFillToTime) > 0)
					{
						// NinjaTrader's To is at least one minute beyond the latest historical bar, so back-fill through that.
						backFillToTime = Ad.AdBars.To;
					}
					backFillToTime = backFillToTime.AddMinutes(1.0);
				}
				else
				{
					// Targeted back-fill time.
					backFillToTime = adLinearBackFiller.EndTime;
				}

				// Load Bars

				// Ask Bars
				adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_RequestingAsk, 0);
				// One-tick Ask series over BeginTime..backFillToTime, requested with a clone of
				// the dashboard's session rather than the session object itself.
				askBars = Bars.GetBars(Ad.AdBars.Instrument, new NinjaTrader.Data.Period(PeriodType.Tick, 1, MarketDataType.Ask), adLinearBackFiller.BeginTime, backFillToTime, (Session)Ad.AdBars.Session.Clone(), Bars.SplitAdjust, Bars.DividendAdjust);
				// Each load can block, so the hub is checked after each one; returning false here
				// stores no error, which leaves the outcome to the cancellation check.
				if (!adLinearBackFiller.IsAlive)
				{
					return false;
				}
				if ((askBars != null) && (askBars.Count > 0))
				{
					logBars(ManagedLogger.LogLevel.Debug, askBars, "AdAsyncBackFiller.doBackFillWork: got Ask Bars: ");

					// Bid Bars
					adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_RequestingBid, 33);
					bidBars = Bars.GetBars(Ad.AdBars.Instrument, new NinjaTrader.Data.Period(PeriodType.Tick, 1, MarketDataType.Bid), adLinearBackFiller.BeginTime, backFillToTime, (Session)Ad.AdBars.Session.Clone(), Bars.SplitAdjust, Bars.DividendAdjust);
					if (!adLinearBackFiller.IsAlive)
					{
						return false;
					}
					if ((bidBars != null) && (bidBars.Count > 0))
					{
						logBars(ManagedLogger.LogLevel.Debug, bidBars, "AdAsyncBackFiller.doBackFillWork: got Bid Bars: ");

						// Last Bars
						adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_RequestingTick, 66);
						lastBars = Bars.GetBars(Ad.AdBars.Instrument, new NinjaTrader.Data.Period(PeriodType.Tick, 1, MarketDataType.Last), adLinearBackFiller.BeginTime, backFillToTime, (Session)Ad.AdBars.Session.Clone(), Bars.SplitAdjust, Bars.DividendAdjust);
						if (!adLinearBackFiller.IsAlive)
						{
							return false;
						}
						if ((lastBars != null) && (lastBars.Count > 0))
						{
							logBars(ManagedLogger.LogLevel.Debug, lastBars, "AdAsyncBackFiller.doBackFillWork: got Last Bars: ");
							adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_TickDataLoaded, 100);
							return true;
						}
						else
						{
							Logger.LogAndPrint(ManagedLogger.LogLevel.Information, ((lastBars == null) ? "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned null for Last Bars!" : "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned empty Last Bars.") + " Tried for: fromTime=" + adLinearBackFiller.BeginTime.ToShortDateString() + " " + adLinearBackFiller.BeginTime.ToLongTimeString() + ", toTime=" + backFillToTime.ToShortDateString() + " " + backFillToTime.ToLongTimeString() + ".");
							if (lastBars != null)
							{
								logBars(ManagedLogger.LogLevel.Information, lastBars, "Last Bars: ");
							}
							adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_DidNotRun_NoTick, 100);
							// Missing data is stored with a null exception, so it is reported as a
							// dialog and an abort without a stack trace.
							backFillWorkErrorResult = new BackFillWorkErrorResult(AdResources.BackFill_Status_DidNotRun_NoTick, null);
						}
					}
					else
					{
						Logger.LogAndPrint(ManagedLogger.LogLevel.Information, ((bidBars == null) ? "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned null for Bid Bars!" : "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned empty Bid Bars.") + " Tried for: fromTime=" + adLinearBackFiller.BeginTime.ToShortDateString() + " " + adLinearBackFiller.BeginTime.ToLongTimeString() + ", backFillToTime=" + backFillToTime.ToShortDateString() + " " + backFillToTime.ToLongTimeString() + ".");
						if (bidBars != null)
						{
							logBars(ManagedLogger.LogLevel.Information, bidBars, "Bid Bars: ");
						}
						adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_DidNotRun_NoBid, 100);
						backFillWorkErrorResult = new BackFillWorkErrorResult(AdResources.BackFill_Status_DidNotRun_NoBid, null);
					}
				}
				else
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Information, ((askBars == null) ? "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned null for Ask Bars!" : "AdAsyncBackFiller.doBackFillWork: NinjaTrader returned empty Ask Bars.") + " Tried for: fromTime=" + adLinearBackFiller.BeginTime.ToShortDateString() + " " + adLinearBackFiller.BeginTime.ToLongTimeString() + ", backFillToTime=" + backFillToTime.ToShortDateString() + " " + backFillToTime.ToLongTimeString() + ".");
					if (askBars != null)
					{
						logBars(ManagedLogger.LogLevel.Information, askBars, "Ask Bars: ");
					}
					adLinearBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_DidNotRun_NoAsk, 100);
					backFillWorkErrorResult = new BackFillWorkErrorResult(AdResources.BackFill_Status_DidNotRun_NoAsk, null);
				}
			}
			catch (Exception e)
			{
				// Exceptions from GetBars are caught here rather than in Begin, so the user sees
				// the loading-specific message.
				backFillWorkErrorResult = new BackFillWorkErrorResult(string.Format(AdResources.BackFill_Status_DidNotRun_EnexpectedErrorLoading, e.Message), e);
			}
			return false;
		}

		private void reconstruct() // Called on Back-Fill thread.
		{
			// The session list is built oldest first but replayed from its last entry down to
			// index 0. After each entry except index 0, the hub merges and resets its session
			// data, so the first-built session stays in SessionData.
			try
			{
				adLinearBackFiller.SetFormattedStatusMessage(string.Format(AdResources.BackFill_Status_Reconstructing, adLinearBackFiller.GetDataTypeResourceString()), 0);
				List<AdTargetSession> sessionList = getSessionList();
				if (sessionList.Count == 0)
				{
					Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdAsyncBackFiller.reconstruct: returning with no sessions to load.", " adLinearBackFiller=" + adLinearBackFiller + ".");
				}
				else
				{
					foreach (AdTargetSession targetSession in sessionList)
					{
						// Summed first so progress can be spread evenly; for example, sessions
						// with 150 and 250 target bars give 400 bars and 0.25 percent each.
						progressIncrement += targetSession.AdBars.Count;
					}
					// When every session has zero target bars, nothing is replayed and the
					// division by zero is never reached.
					if (progressIncrement > 0)
					{
						progressIncrement = 100.0 / progressIncrement;
						for (int sessionListIndex = sessionList.Count - 1; sessionListIndex >= 0; sessionListIndex--)
						{
							reconstructSession(sessionList[sessionListIndex]);
							if (!adLinearBackFiller.IsAlive)
							{
								// Aborted.
								return;
							}
							// Don't merge the current session (this is SessionData, that was readied for this back-fill).
							if (sessionListIndex > 0)
							{
								adLinearBackFiller.MergeSessionDataAndReset();
							}
						}
						adLinearBackFiller.SetFormattedStatusMessage(string.Format(AdResources.BackFill_Status_Reconstructing, adLinearBackFiller.GetDataTypeResourceString()), 100);
					}
					else
					{
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdAsyncBackFiller.reconstruct: returning with no sessions to load.", " adLinearBackFiller=" + adLinearBackFiller + ".");
					}
				}
			}
			catch (Exception e)
			{
				// SessionData is formatted for the log while holding the hub's
				// BackFillMarketDataThreadLock.
				lock (adLinearBackFiller.BackFillMarketDataThreadLock)
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Error, e, "AdAsyncBackFiller.doBackFillWork: reconstruction is exiting with an exception. backFillSession=", adLinearBackFiller.SessionData, ".");
				}
				backFillWorkErrorResult = new BackFillWorkErrorResult(string.Format(AdResources.BackFill_Status_UnexpectedErrorReconstructing, e.Message), e);
			}
		}

		private List<AdTargetSession> getSessionList() // Called on Back-Fill thread.
		{
			// The capacity is only a size hint: PriorSessionsToLoad + 1 when that value is
			// non-negative, otherwise 10.
			List<AdTargetSession> sessionList = new List<AdTargetSession>(adLinearBackFiller.PriorSessionsToLoad >= 0 ? (adLinearBackFiller.PriorSessionsToLoad + 1) : 10);
			Bars bars = Ad.AdBars;
			SessionLength sessionLength = adLinearBackFiller.SessionData.SessionLength;
			// Each boundary lookup is made one tick past a known time, so the next session begin
			// is sought just after the previous session end.
			DateTime sessionBegin = SessionLengthUtil.GetSessionBegin(bars, sessionLength, adLinearBackFiller.BeginTime.AddTicks(1));
			DateTime sessionEnd = SessionLengthUtil.GetSessionEnd(Ad.AdBars, adLinearBackFiller.SessionData.SessionLength, sessionBegin.AddTicks(1));
			// Sessions are added while their begin is before backFillToTime, so the final session
			// is included whole even if it ends beyond that time.
			while (sessionBegin.CompareTo(backFillToTime) < 0)
			{
				sessionList.Add(new AdTargetSession(this, sessionBegin, sessionEnd));
				sessionBegin = SessionLengthUtil.GetSessionBegin(Ad.AdBars, adLinearBackFiller.SessionData.SessionLength, sessionEnd.AddTicks(1));
				sessionEnd = SessionLengthUtil.GetSessionEnd(Ad.AdBars, adLinearBackFiller.SessionData.SessionLength, sessionBegin.AddTicks(1));
				// If SessionLengthUtil returns a begin no later than the one just added, the walk
				// stops rather than looping forever.
				if ((sessionList.Count > 0) && (sessionBegin.CompareTo(sessionList[sessionList.Count - 1].BeginTime) <= 0))
				{
					// Avoid an inifinite loop.
					Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, "AdAsyncBackFiller.getSessionList: halting list creation with duplicate SessionBegin.");
					break;
				}
			}
			Logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "AdAsyncBackFiller.getSessionList: SessionList=", sessionListToString(sessionList), ".");
			return sessionList;
		}

		private string sessionListToString(List<AdTargetSession> sessionList)
		{
			var buffer = new System.Text.StringBuilder();
			if (sessionList.Count == 0)
			{
				buffer.Append("[Empty]");
			}
			else
			{
				foreach (AdTargetSession targetSession in sessionList)
				{
					// The buffer is empty only before the first entry, so that entry opens with
					// "[" and later ones are joined by a comma and a newline.
					if (buffer.Length > 0)
					{
						buffer.Append(",").Append(Environment.NewLine);
					}
					else
					{
						buffer.Append("[");
					}
					buffer.Append(targetSession);
				}
				buffer.Append("]");
			}
			return buffer.ToString();
		}

		private void reconstructSession(AdTargetSession targetSession) // Called on Back-Fill thread.
		{
			Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdAsyncBackFiller.reconstructSession: targetSession=", targetSession, ".");

			// A session with no target bars is skipped, leaving cursors and quote state as the
			// previous session left them.
			if (targetSession.AdBars.Count == 0)
			{
				return;
			}

			// The ask just before the session's first ask tick is posted first, so the session
			// opens with a known price and depth. PriorAskBarId is -1 when the session has no ask
			// ticks or its first ask is tick 0, and then ask and depth start at 0.
			if (targetSession.PriorAskBarId >= 0)
			{
				// Post prior Ask Bid.
				bar = askBars.Get(targetSession.PriorAskBarId);
				if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Ask, bar.Time, bar.Close, bar.Volume, 0))
				{
					// Aborted.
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

			if (targetSession.PriorBidBarId >= 0)
			{
				// Post prior Bid Bid.
				bar = bidBars.Get(targetSession.PriorBidBarId);
				if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Bid, bar.Time, bar.Close, bar.Volume, 0))
				{
					// Aborted.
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

			// Cursors reset per session. Each ask, bid and last cursor is then taken from the
			// first target bar that has ticks of that type, and afterwards only moves forward.
			askBarId = bidBarId = lastBarId = adBarId = -1;
			foreach (AdTargetBar targetBar in targetSession.AdBars)
			{
				if (!adLinearBackFiller.IsAlive)
				{
					// Aborted.
					return;
				}
				// progress is never reset, so it accumulates across sessions toward 100.
				progress += progressIncrement;
				adLinearBackFiller.SetFormattedStatusMessage(string.Format(AdResources.BackFill_Status_Reconstructing, adLinearBackFiller.GetDataTypeResourceString()), (int)progress);
				if ((askBarId < 0) && (targetBar.FirstAskBarId >= 0))
				{
					askBarId = targetBar.FirstAskBarId;
				}
				if ((bidBarId < 0) && (targetBar.FirstBidBarId >= 0))
				{
					bidBarId = targetBar.FirstBidBarId;
				}
				if ((lastBarId < 0) && (targetBar.FirstLastBarId >= 0))
				{
					lastBarId = targetBar.FirstLastBarId;
				}
				// Each target bar starts crediting trades at its first dashboard bar with zero
				// volume.
				adBarId = targetBar.FirstAdBarId;
				adBarVolume = 0;
				// DateTime.MaxValue makes every remaining ask and bid in the target bar's range
				// count as earlier, so they are all posted.
				if (lastBarId < 0)
				{
					// Post remaining prior Ask and Bid Bids, and ignore the rest of this bar because there is no last bar.
					if (!postEarlierAskBids(targetBar, DateTime.MaxValue))
					{
						// Aborted.
						return;
					}
				}
				else
				{
					if (!reconstructBar(targetBar))
					{
						// Aborted.
						return;
					}
				}
			}
		}

		private bool reconstructBar(AdTargetBar targetBar) // Called on Back-Fill thread.
		{
			// lastBarId is the shared cursor, so on success it ends one past LastLastBarId, which
			// is where the next target bar's last range begins. For each trade, quotes strictly
			// earlier than the trade are posted first, and then a side is chosen.
			for (; lastBarId <= targetBar.LastLastBarId; lastBarId++)
			{
				lastBar = lastBars.Get(lastBarId);
				if (!postEarlierAskBids(targetBar, lastBar.Time))
				{
					// Aborted.
					return false;
				}
				// First rule: the current bid at the trade price with enough depth takes the
				// trade. Bid is checked before ask, so when both qualify the bid wins.
				if (bid.CompareTo(lastBar.Close) == 0)
				{
					if (bidDepth >= lastBar.Volume)
					{
						if (!postLastOnAskBid(targetBar, false /* bid */))
						{
							// Aborted.
							return false;
						}
						continue;
					}
				}
				if (ask.CompareTo(lastBar.Close) == 0)
				{
					if (askDepth >= lastBar.Volume)
					{
						if (!postLastOnAskBid(targetBar, true /* ask */))
						{
							// Aborted
							return false;
						}
						continue;
					}
				}
				int bidBarIdMatch = int.MaxValue; // First bid to have the exact or would-be closest larger depth, otherwise int.MaxValue.
				int askBarIdMatch = int.MaxValue; // First ask to have the exact or would-be closest larger depth, otherwise int.MaxValue.
				bool bidMatchGreaterOrEqual = false;
				bool askMatchGreaterOrEqual = false;
				if (bidBarId >= 0)
				{
					// Searches this target bar's unposted bids at the trade price and not later
					// than the trade. The first bid with depth at least the trade volume wins and
					// is flagged; otherwise the first same-price bid is kept.
					for (int barId = (int)bidBarId; barId <= targetBar.LastBidBarId; barId++)
					{
						double close = bidBars.GetClose(barId);
						if (close.CompareTo(lastBar.Close) == 0)
						{
							DateTime time = bidBars.GetTime(barId);
							if (time.CompareTo(lastBar.Time) <= 0)
							{
								if (bidBars.GetVolume(barId) >= lastBar.Volume)
								{
									bidBarIdMatch = barId;
									bidMatchGreaterOrEqual = true;
									break;
								}
								if (bidBarIdMatch == int.MaxValue)
								{
									bidBarIdMatch = barId;
								}
							}
						}
					}
				}
				if (askBarId >= 0)
				{
					for (int barId = (int)askBarId; barId <= targetBar.LastAskBarId; barId++)
					{
						double close = askBars.GetClose(barId);
						if (close.CompareTo(lastBar.Close) == 0)
						{
							DateTime time = askBars.GetTime(barId);
							if (time.CompareTo(lastBar.Time) <= 0)
							{
								if (askBars.GetVolume(barId) >= lastBar.Volume)
								{
									askBarIdMatch = barId;
									askMatchGreaterOrEqual = true;
									break;
								}
								if (askBarIdMatch == int.MaxValue)
								{
									askBarIdMatch = barId;
								}
							}
						}
					}
				}
				// No unposted quote on either side matches the price. The current bid, then the
				// current ask, takes the trade if its price matches; otherwise the trade is posted
				// with no depth change.
				if (bidBarIdMatch == int.MaxValue)
				{
					if (askBarIdMatch == int.MaxValue)
					{
						if (bid.CompareTo(lastBar.Close) == 0)
						{
							if (!postLastOnAskBid(targetBar, false /* bid */))
							{
								// Aborted.
								return false;
							}
							continue;
						}
						if (ask.CompareTo(lastBar.Close) == 0)
						{
							if (!postLastOnAskBid(targetBar, true /* ask */))
							{
								// Aborted
								return false;
							}
							continue;
						}
						if (!postLast(targetBar))
						{
							// Aborted.
							return false;
						}
						continue;
					}
					// Only an ask candidate exists. If it lacks enough depth but its volume is at
					// least that of the next unposted ask, a current ask or bid already at the
					// trade price is used instead of jumping ahead; ask is tried first here.
					if ((!askMatchGreaterOrEqual) && (askBars.GetVolume(askBarIdMatch) >= askBars.GetVolume((int)askBarId)))
					{
						if ((bid.CompareTo(lastBar.Close) == 0) || (ask.CompareTo(lastBar.Close) == 0))
						{
							// Continue with current bid or ask, their volumes are likely more aligned.
							if (ask.CompareTo(lastBar.Close) == 0)
							{
								if (!postLastOnAskBid(targetBar, true /* ask */))
								{
									// Aborted
									return false;
								}
								continue;
							}
							if (bid.CompareTo(lastBar.Close) == 0)
							{
								if (!postLastOnAskBid(targetBar, false /* bid */))
								{
									// Aborted.
									return false;
								}
								continue;
							}
						}
					}
					// Asks up to and including the candidate are posted, then the trade is taken
					// from the new ask depth.
					if (advanceAskBid(targetBar, true /* ask */, askBarIdMatch))
					{
						if (!postLastOnAskBid(targetBar, true /* ask */))
						{
							// Aborted
							return false;
						}
						continue;
					}
					// Aborted.
					return false;
				}
				if (askBarIdMatch == int.MaxValue)
				{
					// Mirror of the ask-only case for a bid-only candidate, with bid tried before
					// ask.
					if ((!bidMatchGreaterOrEqual) && (bidBars.GetVolume(bidBarIdMatch) >= bidBars.GetVolume((int)bidBarId)))
					{
						if ((bid.CompareTo(lastBar.Close) == 0) || (ask.CompareTo(lastBar.Close) == 0))
						{
							// Continue with current bid or ask, their volumes are likely more aligned.
							if (bid.CompareTo(lastBar.Close) == 0)
							{
								if (!postLastOnAskBid(targetBar, false /* bid */))
								{
									// Aborted.
									return false;
								}
								continue;
							}
							if (ask.CompareTo(lastBar.Close) == 0)
							{
								if (!postLastOnAskBid(targetBar, true /* ask */))
								{
									// Aborted
									return false;
								}
								continue;
							}
						}
					}
					if (advanceAskBid(targetBar, false /* bid */, bidBarIdMatch))
					{
						if (!postLastOnAskBid(targetBar, false /* bid */))
						{
							// Aborted.
							return false;
						}
						continue;
					}
					// Aborted.
					return false;
				}
				// Matching prices have volume match possibilities.
				if (bidMatchGreaterOrEqual) // Ask prices may match too.
				{
					if (askMatchGreaterOrEqual) // We have depths for 'bid' and for 'ask'.
					{
						// Go with the prices that are closer, may be running out of price levels.
						if (targetBar.LastBidBarId - bidBarIdMatch <= targetBar.LastAskBarId - askBarIdMatch)
						{
							if ((targetBar.LastBidBarId - bidBarIdMatch != targetBar.LastAskBarId - askBarIdMatch) || (bidBars.GetVolume(bidBarIdMatch) > askBars.GetVolume(askBarIdMatch)))
							{
								if (advanceAskBid(targetBar, true /* ask */, askBarIdMatch))
								{
									if (!postLastOnAskBid(targetBar, true /* ask */))
									{
										// Aborted
										return false;
									}
									continue;
								}
								// Aborted.
								return false;
							}
						}
						if (advanceAskBid(targetBar, false /* bid */, bidBarIdMatch))
						{
							if (!postLastOnAskBid(targetBar, false /* bid */))
							{
								// Aborted.
								return false;
							}
							continue;
						}
						// Aborted.
						return false;
					}
					// We have depths for 'bid' but not for 'ask'.
					if (advanceAskBid(targetBar, false /* bid */, bidBarIdMatch))
					{
						if (!postLastOnAskBid(targetBar, false /* bid */))
						{
							// Aborted.
							return false;
						}
						continue;
					}
					// Aborted.
					return false;
				}
				if (askMatchGreaterOrEqual) // We have depths for 'ask' but not for 'bid'.
				{
					if (advanceAskBid(targetBar, true /* ask */, askBarIdMatch))
					{
						if (!postLastOnAskBid(targetBar, true /* ask */))
						{
							// Aborted
							return false;
						}
						continue;
					}
					// Aborted.
					return false;
				}
				// We do not have matching price volume depths for either the bid or the ask.
				if (bid.CompareTo(lastBar.Close) == 0)
				{
					if (!postLastOnAskBid(targetBar, false /* bid */))
					{
						// Aborted.
						return false;
					}
					continue;
				}
				if (ask.CompareTo(lastBar.Close) == 0)
				{
					if (!postLastOnAskBid(targetBar, true /* ask */))
					{
						// Aborted
						return false;
					}
					continue;
				}
				// Check for match of old and new depths.
				if (bidBars.GetVolume(bidBarIdMatch) == (bidDepth - lastBar.Volume))
				{
					if (!postLastOnAskBid(targetBar, false /* bid */))
					{
						// Aborted.
						return false;
					}
					continue;
				}
				if (askBars.GetVolume(askBarIdMatch) == (askDepth - lastBar.Volume))
				{
					if (!postLastOnAskBid(targetBar, true /* ask */))
					{
						// Aborted.
						return false;
					}
					continue;
				}
				// Not the same, use the depths closest.
				if (bidBars.GetVolume(bidBarIdMatch) <= askBars.GetVolume(askBarIdMatch))
				{
					if (!postLastOnAskBid(targetBar, false /* bid */))
					{
						// Aborted.
						return false;
					}
					continue;
				}
				if (!postLastOnAskBid(targetBar, true /* ask */))
				{
					// Aborted.
					return false;
				}
			}
			// Every trade in the target bar was posted without an abort.
			return true;
		}

		/// <summary>
		/// Posts all earlier ask and bid bars with preceding times.
		/// Advances id of each such bar until either the end of the corresponding bars object or there are no more with preceeding times.
		/// </summary>
		/// <returns>true if there was not an error while posting, false if there was an error and we should abort.</returns>
		private bool postEarlierAskBids(AdTargetBar targetBar, DateTime time)  // Called on Back-Fill thread.
		{
			// All qualifying asks are posted before any bid, so earlier asks and bids are not
			// interleaved by time.
			if (askBarId >= 0)
			{
				for (; askBarId <= targetBar.LastAskBarId; askBarId++)
				{
					bar = askBars.Get((int)askBarId);
					// The comparison is strict: quotes stamped at the trade's own time are held
					// back, so reconstructBar can still weigh them as candidates.
					if (bar.Time.CompareTo(time) < 0)
					{
						if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Ask, bar.Time, bar.Close, bar.Volume, 0))
						{
							// Aborted.
							return false;
						}
						ask = bar.Close;
						askDepth = bar.Volume;
					}
					else
					{
						// Stop until later.
						break;
					}
				}
			}

			if (bidBarId >= 0)
			{
				for (; bidBarId <= targetBar.LastBidBarId; bidBarId++)
				{
					bar = bidBars.Get((int)bidBarId);
					if (bar.Time.CompareTo(time) < 0)
					{
						if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Bid, bar.Time, bar.Close, bar.Volume, 0))
						{
							// Aborted.
							return false;
						}
						bid = bar.Close;
						bidDepth = bar.Volume;
					}
					else
					{
						// Stop until later.
						break;
					}
				}
			}

			// No error.
			return true;
		}

		/// <summary>
		/// Posts ask innermost ask bids, taking bids that get skipped along the way.
		/// </summary>
		/// <returns>true if there was not an error while posting, false if there was an error and we should abort.</returns>
		private bool advanceAskBid(AdTargetBar targetBar, bool isAsk, int targetAskBidBarId)  // Called on Back-Fill thread.
		{
			// Posts quotes from the cursor up to and including the target, updating price and
			// depth; the cursor ends at target + 1.
			if (isAsk)
			{
				for (; askBarId <= targetAskBidBarId; askBarId++)
				{
					bar = askBars.Get((int)askBarId);
					if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Ask, bar.Time, bar.Close, bar.Volume, 0))
					{
						// Aborted.
						return false;
					}
					ask = bar.Close;
					askDepth = bar.Volume;
				}
				// If the new ask equals the current bid, bids are advanced up to the first one
				// priced below the ask. The recursive call can bounce back to asks if the book
				// locks again, and its result is returned.
				if (ask.CompareTo(bid) == 0)
				{
					for (int bidBarIdIndex = (int)bidBarId; bidBarIdIndex <= targetBar.LastBidBarId; bidBarIdIndex++)
					{
						double priceTest = bidBars.GetClose(bidBarIdIndex);
						if (priceTest.CompareTo(ask) < 0)
						{
							// Continue through the bid bids until we get to the current ask.
							return advanceAskBid(targetBar, false /* bid */, bidBarIdIndex);
						}
					}
				}
			}
			else
			{
				for (; bidBarId <= targetAskBidBarId; bidBarId++)
				{
					bar = bidBars.Get((int)bidBarId);
					if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Bid, bar.Time, bar.Close, bar.Volume, 0))
					{
						// Aborted.
						return false;
					}
					bid = bar.Close;
					bidDepth = bar.Volume;
				}
				// Mirror case: after bids lock with the ask, asks are advanced up to the first one
				// priced above the new bid.
				if (ask.CompareTo(bid) == 0)
				{
					for (int askBarIdIndex = (int)askBarId; askBarIdIndex <= targetBar.LastAskBarId; askBarIdIndex++)
					{
						double priceTest = askBars.GetClose(askBarIdIndex);
						if (priceTest.CompareTo(bid) > 0)
						{
							// Continue through the ask bids until we get to the current bid.
							return advanceAskBid(targetBar, true /* ask */, askBarIdIndex);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Posts the last bar and adjusts ask or bid depth accordingly.
		/// </summary>
		/// <returns>true if there was not an error while posting, false if there was an error and we should abort.</returns>
		private bool postLastOnAskBid(AdTargetBar targetBar, bool isAsk) // Called on Back-Fill thread.
		{
			// Post the Last bar.
			if (!postLast(targetBar))
			{
				// Aborted.
				return false;
			}
			// Depth is reduced by the full trade volume and can go below zero when a side was
			// picked without enough depth; for example, bid depth 2 and a trade of 5 leave -3.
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

		/// <summary>
		/// Posts the last bar and rolls over to the next DataPoint when its Volume has been met.
		/// </summary>
		/// <returns>true if there was not an error while posting, false if there was an error and we should abort.</returns>
		private bool postLast(AdTargetBar targetBar) // Called on Back-Fill thread.
		{
			// Every trade is posted with the current adBarId, so that is the dashboard bar it is
			// credited to.
			if (!adLinearBackFiller.TryPostEvent(AdInstrument.AdInstrumentData.Type.Last, lastBar.Time, lastBar.Close, lastBar.Volume, adBarId))
			{
				// Aborted.
				return false;
			}
			// When a group spans several same-time dashboard bars, trades fill them in order by
			// volume. For example, with bars 40 to 42 of volumes 5, 3 and 4, trades of 2 and 3
			// reach 5 and move on to bar 41. The group's last bar absorbs any excess.
			adBarVolume += lastBar.Volume;
			// Multiple DataPointIds per AdBar?
			if ((targetBar.LastAdBarId > targetBar.FirstAdBarId) && (adBarId < targetBar.LastAdBarId) && (adBarVolume >= Ad.AdBars.GetVolume(adBarId)))
			{
				// Last Bar Id count has been met, advance to the next DataPointId.
				adBarId++;
				adBarVolume = 0;
			}
			return true;
		}

		// Private Types.

		private class BackFillWorkErrorResult
		{
			/// <summary>
			/// Message is the text shown to the user; Exception is null for missing-data results.
			/// </summary>
			internal BackFillWorkErrorResult(string message, Exception exception)
			{
				this.Message = message;
				this.Exception = exception;
			}

			internal string Message
			{
				get;
				private set;
			}

			internal Exception Exception
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Bounds for one session, computed once: the dashboard bar range, the tick range of each
		/// series, the prior quote indexes, and the same-time target bars.
		/// </summary>
		private class AdTargetSession
		{

			internal DateTime BeginTime;
			internal DateTime EndTime;
			/// <summary>
			/// All ids index their own series; -1 means the series has no ticks overlapping this
			/// session.
			/// </summary>
			internal int FirstAdBarId;
			internal int LastAdBarId;
			internal int FirstAskBarId;
			internal int LastAskBarId;
			internal int FirstBidBarId;
			internal int LastBidBarId;
			internal int FirstLastBarId;
			internal int LastLastBarId;
			internal int PriorAskBarId;
			internal int PriorBidBarId;
			internal List<AdTargetBar> AdBars;

			internal AdTargetSession(AdAsyncBackFiller backFiller, DateTime sessionBegin, DateTime sessionEnd)
			{
				BeginTime = sessionBegin;
				EndTime = sessionEnd;
				// Bars are located one tick after the session begin, matching how getSessionList
				// found the boundaries.
				DateTime whenBegin = sessionBegin.AddTicks(1);

				FirstAdBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.Ad.AdBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				LastAdBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.Ad.AdBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);

				FirstAskBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.askBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				LastAskBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.askBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				DateTime lastAskTime = backFiller.askBars.GetTime(LastAskBarId);
				// The ask range is kept only if it overlaps the session, meaning the last ask is
				// at or after begin and the first ask is at or before end; otherwise all ask ids
				// become -1 and no ask is replayed.
				if ((lastAskTime.CompareTo(BeginTime) >= 0) && (backFiller.askBars.GetTime(FirstAskBarId).CompareTo(EndTime) <= 0))
				{
					PriorAskBarId = FirstAskBarId - 1;
				}
				else
				{
					PriorAskBarId = LastAskBarId = FirstAskBarId = -1;
				}

				FirstBidBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.bidBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				LastBidBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.bidBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				DateTime lastBidTime = backFiller.bidBars.GetTime(LastBidBarId);
				if ((lastBidTime.CompareTo(BeginTime) >= 0) && (backFiller.bidBars.GetTime(FirstBidBarId).CompareTo(EndTime) <= 0))
				{
					PriorBidBarId = FirstBidBarId - 1;
				}
				else
				{
					PriorBidBarId = LastBidBarId = FirstBidBarId = -1;
				}

				FirstLastBarId = SessionLengthUtil.GetFirstBarOfSession(backFiller.lastBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				LastLastBarId = SessionLengthUtil.GetLastBarOfSession(backFiller.lastBars, backFiller.adLinearBackFiller.SessionData.SessionLength, whenBegin);
				DateTime lastLastTime = backFiller.lastBars.GetTime(LastLastBarId);
				// Same overlap test for trades, without a prior index.
				if ((lastLastTime.CompareTo(BeginTime) < 0) || (backFiller.lastBars.GetTime(FirstLastBarId).CompareTo(EndTime) > 0))
				{
					LastLastBarId = FirstLastBarId = -1;
				}
				// Scan sessions to determine candidate AdTargetBar bounds.
				int candidateFirstAskBarId = FirstAskBarId;
				// Each target bar's tick search starts where the previous one stopped.
				int candidateFirstBidBarId = FirstBidBarId;
				int candidateFirstLastBarId = FirstLastBarId;

				AdBars = new List<AdTargetBar>(LastAdBarId - FirstAdBarId + 1);

				for (int adBarId = FirstAdBarId; adBarId <= LastAdBarId; adBarId++)
				{
					AdTargetBar targetBar = new AdTargetBar(backFiller, adBarId, candidateFirstAskBarId, candidateFirstBidBarId, candidateFirstLastBarId);
					AdBars.Add(targetBar);
					// The next search begins just past this bar's range. It is -1 when this bar
					// had none of that type or reached the series end, and from then on every
					// later target bar in the session gets none of that type.
					candidateFirstAskBarId = ((targetBar.LastAskBarId == -1) || (targetBar.LastAskBarId == (backFiller.askBars.Count - 1))) ? -1 : (targetBar.LastAskBarId + 1);
					candidateFirstBidBarId = ((targetBar.LastBidBarId == -1) || (targetBar.LastBidBarId == (backFiller.bidBars.Count - 1))) ? -1 : (targetBar.LastBidBarId + 1);
					candidateFirstLastBarId = ((targetBar.LastLastBarId == -1) || (targetBar.LastLastBarId == (backFiller.lastBars.Count - 1))) ? -1 : (targetBar.LastLastBarId + 1);
					// Jumps to the group's last dashboard bar, so the loop increment lands on the
					// first bar after the group.
					adBarId = targetBar.LastAdBarId;
				}
			}

			public override string ToString()
			{
				return "AdTargetSession [BeginTime=" + BeginTime + ", EndTime=" + EndTime + ", FirstAdBarId=" + FirstAdBarId + ", LastAdBarId=" + LastAdBarId + ", FirstAskBarId=" + FirstAskBarId + ", LastAskBarId=" + LastAskBarId + ", FirstBidBarId=" + FirstBidBarId + ", LastBidBarId=" + LastBidBarId + ", FirstLastBarId=" + FirstLastBarId + ", LastLastBarId=" + LastLastBarId + ", PriorAskBarId=" + PriorAskBarId + ", PriorBidBarId=" + PriorBidBarId + ", AdBars.Count=" + AdBars.Count;
			}
		}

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

			/// <summary>
			/// Groups the dashboard bars that share adBarId's time. Each tick range starts at its
			/// candidate, which is always included even if later, and extends while the next tick
			/// is not after that time. For example, asks at 09:59:59, 10:00:00 and 10:00:02
			/// starting at candidate 7 against a 10:00:00 group give the range 7 to 8.
			/// </summary>
			internal AdTargetBar(AdAsyncBackFiller backFiller, int adBarId, int firstCandidateAskBarId, int firstCandidateBidBarId, int firstCandidateLastBarId)
			{
				FirstAdBarId = LastAdBarId = adBarId;
				DateTime beginTime = backFiller.Ad.AdBars.GetTime(adBarId);
				// Extends the group while the next dashboard bar's time is not after the first
				// bar's time.
				while (LastAdBarId < (backFiller.Ad.AdBars.Count - 1))
				{
					DateTime nextTime = backFiller.Ad.AdBars.GetTime(LastAdBarId + 1);
					if (nextTime.CompareTo(beginTime) > 0)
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
					FirstAskBarId = LastAskBarId = firstCandidateAskBarId;
					while (LastAskBarId < (backFiller.askBars.Count - 1))
					{
						DateTime nextTime = backFiller.askBars.GetTime(LastAskBarId + 1);
						if (nextTime.CompareTo(beginTime) > 0)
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
					while (LastBidBarId < (backFiller.bidBars.Count - 1))
					{
						DateTime nextTime = backFiller.bidBars.GetTime(LastBidBarId + 1);
						if (nextTime.CompareTo(beginTime) > 0)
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
					while (LastLastBarId < (backFiller.lastBars.Count - 1))
					{
						DateTime nextTime = backFiller.lastBars.GetTime(LastLastBarId + 1);
						if (nextTime.CompareTo(beginTime) > 0)
						{
							break;
						}
						LastLastBarId++;
					}
				}


			}

			public override string ToString()
			{
				return "AdTargetBar [FirstAdBarId=" + FirstAdBarId + ", LastAdBarId=" + LastAdBarId + ", FirstAskBarId=" + FirstAskBarId + ", LastAskBarId=" + LastAskBarId + ", FirstBidBarId=" + FirstBidBarId + ", LastBidBarId=" + LastBidBarId + ", FirstLastBarId=" + FirstLastBarId + ", LastLastBarId=" + LastLastBarId;
			}
		}


		/// <summary>
		/// Reports the three loaded series, which are null before tryLoadBars reaches them.
		/// </summary>
		public override string ToString()
		{
			return "AdAsyncBackFiller [askBars=" + askBars + ", bidBars" + bidBars + ", lastBars=" + lastBars + "].";
		}
	}
}
