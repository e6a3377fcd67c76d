#region Using declarations
using System;
using System.Linq;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.MarketData;
using Com.CalriNo.NumberAlgorithms;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
#endregion

namespace Com.AuctionDashboard.MarketData
{
	/// <summary>
	/// The BackFillHub component incrementally loads historical ticks from the upstream market data provider.  The user
	/// requests the Hub to BackFill; the Hub incrementally loads the ticks through the client's SessionData.TickCollection
	/// until it meets in the middle with data received from the market data provider.  Since both data feeds are against the
	/// same SessionData, with aggregation, the feeds 'just match up'.
	/// 
	/// Three types of BackFills are supported: Synchronous, Asynchronous and Historical.  The Hub currently uses an
	/// AdLinearBackFiller instance to handle the mechanics of backfilling.  Inside the backfiller, the BackFillType selects
	/// the appropriate strategy to do the work.
	/// 
	/// The Hub class must be Disposed when the Ad is destroyed, but the backfiller is self-cleaning.
	/// </summary>
	internal class AdBackFillHub : AbstractAdComponent
	{
		#region Member fields

		/// <summary>
		/// Guards isBackFilling, previousBackFillType and backFiller.
		/// </summary>
		private object ThreadLock = new object();

		private bool isBackFilling = false;
		private BackFillType previousBackFillType = BackFillType.Undefined;

		private AdLinearBackFiller backFiller = null;

		#endregion

		internal AdBackFillHub(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
		{
			ExchangeManagedLogger(AdClientDebugger.CreateNewLoggerFromTemplate(Ad.AdClientDebugger.MarketDataLogger, "BackFill"));
		}

		#region Dispose

		/// <summary>
		/// The reference is swapped out under the lock and disposed outside it, so ThreadLock is
		/// not held while the worker tears down and the Disposed handler runs.
		/// </summary>
		protected override void OnDispose()
		{
			// Disposes the backfiller; we want to make sure the backfiller has been closed.
			AdLinearBackFiller localBackFiller;
			lock (ThreadLock)
			{
				localBackFiller = backFiller;
				backFiller = null;
			}

			if (localBackFiller != null)
			{
				try { localBackFiller.Dispose(); }
				catch (Exception ex)
				{
					LogAndPrintIfDebug(ManagedLogger.LogLevel.Debug, ex,
							"AdBackFillHub.Dispose: catching exception disposing AdLinearBackFiller: ", ex.Message);
				}
			}
		}

		#endregion

		#region BackFill state

		/// <summary>
		/// True if BackFilling is in progress.
		/// </summary>
		internal bool IsBackFilling
		{
			get { lock (ThreadLock) return isBackFilling; }
		}

		/// <summary>
		/// Returns BackFillType.Undefined if no BackFills have occurred.
		/// </summary>
		internal BackFillType PreviousBackFillType
		{
			get { lock (ThreadLock) return previousBackFillType; }
		}

		/// <summary>
		/// Starts a backfill operation.
		/// </summary>
		/// <param name="priorSessionsCount">Specify 0 to backfill to the most recent session; 1 to the second most recent, etc.</param>
		/// <param name="backFillType"></param>
		internal bool BackFill(int priorSessionsCount, BackFillType backFillType)
		{
			// Only one backfill at a time; a request made while one runs returns false and is not
			// queued.
			if (!IsInitialized || IsBackFilling || IsDisposed)
				return false;

			// Every type except Asynchronous, Historical included, maps to SynchronousBackFill.
			AdLinearBackFiller localBackFiller = new AdLinearBackFiller(
			    Ad,
			    priorSessionsCount,
			    backFillType == BackFillType.Asynchronous
				    ? DataType.AsynchronousBackFill
				    : DataType.SynchronousBackFill);

			// Attached before any exit path, so every later Dispose of this backfiller, including
			// the early returns below, clears the hub state. It runs on whichever thread disposes
			// the backfiller, which may be the pumping thread, so the property change is raised
			// with BeginInvoke.
			localBackFiller.Disposed += delegate
			{
				lock (ThreadLock)
				{
					backFiller = null;
					isBackFilling = false;
				}

				AdPlatformHub.RequestGC();
				BeginInvokePropertyChanged("IsBackFilling");
			};

			if (AdBars.Count <= 0)
			{
				new object(); // stop resharper from complaining about empty resource block
				// The message has to be posted before Dispose, because status setters drop
				// messages once hasDisposed is set; Dispose then schedules the message's removal.
				localBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_NoDataToLoad, 100);
				try { localBackFiller.Dispose(); }
				catch (Exception) { }

				return false;
			}

			// The check runs under the tree lock because FirstPrintedBar belongs to the shared
			// master session. A first printed bar of 0 means nothing earlier exists for a
			// historical load.
			lock (Ad.AdMarketData.MarketDataTreeLock)
			{
				// Past this check we've either asked the provider or not, and we don't check as a result
				if ((backFillType == BackFillType.Historical) && (Ad.AdMarketData.SessionData.FirstPrintedBar != null) && (Ad.AdMarketData.SessionData.FirstPrintedBar.BarId == 0))
				{
					localBackFiller.SetFormattedStatusMessage(AdResources.BackFill_Status_NoDataToLoad, 100);
					try { localBackFiller.Dispose(); }
					catch (Exception) { }

					return false;
				}
			}

			IBackFillWorker backFillWorker;
			ManagedLogger logger;

			// The three fields change together under the lock, so readers never see a running flag
			// without a backfiller. Historical and Synchronous both use the historical worker;
			// only Asynchronous uses the async one.
			lock (ThreadLock)
			{
				isBackFilling = true;
				previousBackFillType = backFillType;
				backFiller = localBackFiller;

				switch (backFillType)
				{
					case BackFillType.Asynchronous:
						backFillWorker = new AdAsyncBackFiller();
						logger = AdClientDebugger.CreateNewLoggerFromTemplate(Logger, "AdAsyncBackFiller-" + backFiller.BackFillGuid);
						break;

					default:
						backFillWorker = new AdHistoricalBackFiller();
						logger = AdClientDebugger.CreateNewLoggerFromTemplate(Logger, "AdHistoricalBackFiller-" + backFiller.BackFillGuid);
						break;
				}

				backFiller.BackFillWorker = backFillWorker;
			}

			OnPropertyChanged("IsBackFilling");

			try
			{
				backFillWorker.Begin(Ad, backFiller, logger);
				return true;
			}
			catch (Exception ex)
			{
				LogAndPrint(ManagedLogger.LogLevel.Error, ex,
						"AdBackFillHub.BackFill: Exception starting BackFiller. AdGUID=", Ad.AdGUID,
						", AdLinearBackFiller.BackFillGuid=", backFiller.BackFillGuid);

				// The message is set before Dispose, for the same reason as above. Dispose then
				// fires the handler, which clears backFiller and isBackFilling.
				localBackFiller.SetStatusMessage(AdResources.BackFill_Status_UnexpectedErrorStarting);
				try { localBackFiller.Dispose(); }
				catch (Exception) { }
				return false;
			}
		}

		/// <summary>
		/// Cancels the current BackFill operation, if any.
		/// </summary>
		internal void CancelBackFill()
		{
			AdLinearBackFiller localBackFiller;
			// Cancel only sets a flag. The worker notices it through IsAlive and the TryPost
			// methods returning false.
			lock (ThreadLock) localBackFiller = backFiller;
			if (localBackFiller != null) localBackFiller.Cancel();
		}

		/// <summary>
		/// True if a user-requested cancel is in progress.
		/// </summary>
		internal bool IsCancelled
		{
			get
			{
				AdLinearBackFiller localBackFiller;
				lock (ThreadLock)
				{
					// Also false once a cancelled backfill has been disposed, because its handler
					// has cleared the reference.
					if (backFiller == null)
						return false;
					localBackFiller = backFiller;
				}

				return localBackFiller.IsCancelled;
			}
		}
		#endregion

		#region AdLinearBackFiller : abstract base class encapsulating incremental BackFill strategies

		internal class AdLinearBackFiller : IAdIsThreadSafe, IDisposable
		{
			/// <summary>
			/// Guards the four state flags read by IsAlive.
			/// </summary>
			private object ThreadLock = new object();

			private bool isBackFillComplete = false;
			private bool isBackFillAborted = false;
			private bool hasDisposed = false;
			private bool userCancelled = false;

			private DateTime endTime = new DateTime();
			private int endTimeBarId = -1;
			private bool isEndTimeSet = false;

			private NinjaTrader.Indicator.AuctionDashboard Ad;


			private TimingTicks backFillTimingTicks = new TimingTicks();


			internal AdLinearBackFiller(NinjaTrader.Indicator.AuctionDashboard ad, int priorSessionsToLoad, DataType dataType)
			{
				// TpoBackFill is accepted here, although the hub only ever passes the synchronous
				// or asynchronous type.
				if (dataType != DataType.SynchronousBackFill && dataType != DataType.AsynchronousBackFill && dataType != DataType.TpoBackFill)
					throw new ArgumentException("AdLinearBackFiller(): invalid DataType:" + dataType + ".");

				Ad = ad;

				// A random int, used to tell loggers and log lines apart; nothing checks it for
				// uniqueness.
				BackFillGuid = NinjaTrader.Indicator.AuctionDashboard.AdRandom.Next();
				Logger = AdClientDebugger.CreateNewLoggerFromTemplate(Ad.AdMarketData.AdBackFillHub.Logger, "AdLinearBackFiller-" + BackFillGuid);

				PriorSessionsToLoad = priorSessionsToLoad;
				DataType = dataType;

				// 0 counts back one session (the current one) and 2 counts back three. BeginTime
				// is the session start of that bar.
				if (priorSessionsToLoad >= 0)
				{
					FirstTargetAdBar = SessionLengthUtil.CountBackSessions(
					    Ad.AdBars, Ad.AdMarketData.SessionData.SessionLength, priorSessionsToLoad + 1);
					BeginTime = SessionLengthUtil.GetSessionBegin(Ad.AdBars, Ad.AdMarketData.SessionData.SessionLength, FirstTargetAdBar);
				}
				else
				{
					// -1 and other negative values signals an incremental, whole-file backfill
					BeginTime = Ad.AdBars.From;
					FirstTargetAdBar = 0;
				}

				BackFillMarketDataThreadLock = new object();

				// If the Ad refuses registration, the instance disposes itself before any market
				// data objects exist, and IsAlive stays false.
				if (!Ad.AdNotifyIsThreadSafe(this))
				{
					Dispose();
					return;
				}

				backFillTimingTicks.New(Convert.ToString(dataType));

				lock (Ad.AdMarketData.MarketDataTreeLock)
				{
					endTime = Ad.AdMarketData.SessionData.FindLastBackFillTick(DataType, out endTimeBarId);
				}

				// An unset DateTime means the master session has no backfilled tick yet; EndTime
				// is then found on the first posted event.
				if (endTime != new DateTime())
					isEndTimeSet = true;

				initializeMarketData();
				Logger.LogAndPrint(ManagedLogger.LogLevel.Debug,
						"AdLinearBackFiller(): AdGUID=", ad.AdGUID, ", BackFillGuid=", BackFillGuid,
						", BeginTime=", BeginTime, ", PriorSessionsToLoad=", PriorSessionsToLoad,
						", DataType=", DataType, ".");
			}

			#region IAdIsThreadSafe

			public void AdIsThreadSafe(bool adIsThreadSafe)
			{
				if (!adIsThreadSafe)
					Cancel();
			}

			#endregion

			#region Dispose

			/// <summary>
			/// hasDisposed is tested and set under the lock so teardown runs once. The lock is
			/// re-entrant, so the Cancel call inside it is allowed.
			/// </summary>
			public void Dispose()
			{
				lock (ThreadLock)
				{
					if (hasDisposed)
						return;

					hasDisposed = true;
					Cancel();
				}

				// Teardown order: the worker first, then the market data objects, then scheduling
				// the status removal. The Disposed event fires last, so handlers see a finished
				// teardown.
				try
				{
					if (BackFillWorker is IDisposable)
						(BackFillWorker as IDisposable).Dispose();
				}
				catch (Exception ex)
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, ex, "AdLinearBackFiller.OnDispose: caught exception while disposing the AdBackFillWorker:", ex.Message);
				}

				disposeMarketData();
				clearStatusMessageAsync();

				// The delegate is copied to a local so a concurrent remove cannot null it between
				// the check and the call.
				EventHandler localDisposedEvent = disposedHandler;
				if (localDisposedEvent != null)
					localDisposedEvent(this, EventArgs.Empty);
			}

			#endregion

			#region Properties

			internal ManagedLogger Logger { get; private set; }

			internal DataType DataType { get; private set; }

			internal AdBackFillHub.IBackFillWorker BackFillWorker { get; set; }

			internal int BackFillGuid { get; private set; }

			internal DateTime BeginTime { get; private set; }

			internal int PriorSessionsToLoad { get; private set; }

			internal int FirstTargetAdBar { get; private set; }

			internal DateTime EndTime { get { return endTime; } }

			internal int EndTimeBarId { get { return endTimeBarId; } }

			internal object BackFillMarketDataThreadLock { get; private set; }

			internal AdOfDataCollection AdOfDataCollection { get; private set; }

			internal SessionData SessionData { get; private set; }

			internal MarketDataManager MarketDataManager { get; private set; }

			internal AggregatingTick AggregatingTick { get; private set; }

			internal LiiPriceLadder LiiPriceLadder { get; private set; }

			internal AdMarketDataPump AdMarketDataPump { get; private set; }

			#endregion

			#region Managing MarketData stuff
			/// <summary>
			/// Allocate and initialize the MarketData objects needed to operate this instance.
			/// </summary>
			private bool initializeMarketData()
			{
				if (!IsAlive)
					return false;

				lock (Ad.AdMarketData.MarketDataTreeLock)
				{
					// A separate backfill copy is created under the tree lock, so ticks are
					// collected apart from the master session until they are merged.
					SessionData = Ad.AdMarketData.SessionData.CreateBackFillInstance(DataType);
				}

				SessionData.ExchangeManagedLogger(Logger);

				SessionData.BeforeNewSession += delegate
				{
					try
					{
						// Trim AggregatingTick to the last tick; no cross-session data allowed.
						AggregatingTick.TrimToLast();

						// Do not use in TPO backfill, the LiiPriceLadder is not used in TPO backfill, and we don't want to touch it,
						// even though it's currently allocated.
						if (DataType != DataType.TpoBackFill)
						{
							if (MarketDataManager != null)
							{
								MarketDataManager.ResetAllTimeDeltas();
							}

							if (LiiPriceLadder != null)
							{
								LiiPriceLadder.ClearBook();
							}
						}
					}
					catch (Exception) { }
				};

				// Assigned after the BeforeNewSession subscription. The handler reads the property
				// when it fires, so it sees this instance, and on a reset it sees the newly
				// created one.
				AggregatingTick = new AggregatingTick();

				if (DataType != DataType.TpoBackFill)
				{
					AdOfDataCollection = new AdOfDataCollection(Ad);
					AdOfDataCollection.Initialize(SessionData, BackFillMarketDataThreadLock);

					MarketDataManager = new MarketDataManager(Ad.AdBars,
					                                          /* isBackFill */ true, 0, 2, /* secondsForOfRange */ true, AbsorbedVolumePolicy.None,
					                                          AdOfDataCollection);

					MarketDataManager.ExchangeManagedLogger(Logger);
					MarketDataManager.IaAcceptedDeltasReadjustOnLiftsLowers = Ad.AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;
					MarketDataManager.UseUptickDowntick = Ad.AdMarketData.UseUptickDowntick;

					LiiPriceLadder = new LiiPriceLadder(Ad.AdBars, /* isBackFill */ true, MarketDataManager, /* liiFilter */ Ad.AdProps.Filter.LiiFilterSize);
					LiiPriceLadder.ExchangeManagedLogger(Logger);

					AdMarketDataPump = new AdMarketDataPump(Ad, BackFillMarketDataThreadLock, SessionData, MarketDataManager, AggregatingTick, LiiPriceLadder);
					AdMarketDataPump.ExchangeManagedLogger(Logger);
					AdMarketDataPump.Initialize();
				}

				return true;
			}

			/// <summary>
			/// Merges SessionData into the master session.  Not idempotent.
			/// </summary>
			/// <returns>true if the merge succeeds, false otherwise.</returns>
			private bool mergeSessionData()
			{
				if (!IsAlive)
					return false;

				// The pump is flushed first so queued ticks reach SessionData before it is merged.
				if (AdMarketDataPump != null)
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Debug,
							"AdLinearBackFiller.mergeSessionData: Flushing AdMarketDataPump: ", AdMarketDataPump);

					SetStatusMessage(string.Format(AdResources.BackFill_Status_Synchronizing, GetDataTypeResourceString()));

					try { AdMarketDataPump.FlushSynchronously(); }
					catch (Exception ex)
					{
						Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
								"AdLinearBackFiller.mergeSessionData: caught exception while merging BackFill data: ", ex.Message);

						SetStatusMessage(string.Format(AdResources.BackFill_Status_UnexpectedErrorMerging, ex.Message));
						return false;
					}
				}

				// Checked again because the flush can take long and a cancel may arrive meanwhile.
				if (!IsAlive)
					return false;

				// An empty session has no printed bar. It is not merged, and that is not treated
				// as a failure.
				if (SessionData != null && SessionData.FirstPrintedBar != null)
				{
					Logger.LogAndPrint(ManagedLogger.LogLevel.Debug,
						"AdLinearBackFiller.mergeSessionData: Merging SessionData: ", SessionData);

					SetStatusMessage(string.Format(AdResources.BackFill_Status_Merging, GetDataTypeResourceString()));

					try
					{
						lock (Ad.AdMarketData.MarketDataTreeLock)
						{
							Ad.AdMarketData.SessionData.MergeBackFilledSession(SessionData);
						}
					}
					catch (Exception ex)
					{
						Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, ex, "AdLinearBackFiller.mergeSessionData: caught exception while merging BackFill data: ", ex.Message);
						SetStatusMessage(string.Format(AdResources.BackFill_Status_UnexpectedErrorMerging, ex.Message));
						return false;
					}
				}

				// A cancel or dispose that arrives during the merge still returns false, even
				// though the data has already reached the master session.
				return IsAlive;
			}

			private void disposeMarketData()
			{
				// AdMarketDataPump uses AggregatingTick and LiiPriceLadder so we want to dispose this first.
				if (AdMarketDataPump != null)
					AdMarketDataPump.Dispose();

				if (LiiPriceLadder != null)
					LiiPriceLadder.Dispose();

				if (MarketDataManager != null)
					MarketDataManager.Dispose();

				// Last: SessionData was the underlying store for all the other objects, and may have Tags that point
				// to resources managed here
				if (SessionData != null)
					SessionData.Dispose();

				if (AdOfDataCollection != null)
					AdOfDataCollection.Dispose();
			}

			#endregion

			#region Tick processing

			internal bool TryPostEvent(int eventType, DateTime time, double price, long volume, int barId)
			{
				if (DataType == DataType.TpoBackFill)
					throw new InvalidOperationException("AdLinearBackFiller.TryPostEvent: DataType=" + DataType);

				if (!IsAlive)
					return false;

				// Ticks before BeginTime, or of an event type outside Last..Ask, are skipped but
				// return true. A false return means stop feeding: either this instance is no
				// longer alive or the end boundary was reached.
				if (time.CompareTo(BeginTime) >= 0 && eventType >= (int)AdEventType.Last && eventType <= (int)AdEventType.Ask)
				{
					// The end boundary is resolved lazily, because the master session may have had
					// no backfill tick when this instance was constructed.
					if (!isEndTimeSet)
					{
						DateTime findLast;

						lock (Ad.AdMarketData.MarketDataTreeLock)
						{
							findLast = Ad.AdMarketData.SessionData.FindLastBackFillTick(DataType, out endTimeBarId);

							if (findLast != new DateTime())
							{
								endTime = findLast;
								isEndTimeSet = true;

								if (time.CompareTo(endTime) >= 0)
								{
									// Critical path:  end of events to enqueue; we no longer need to BeginTime/EndTime check
									// subsequent events
									return false;
								}
							}
						}
					}
					else if (time.CompareTo(endTime) >= 0)
					{
						return false;
					}

					// Bid and Ask both go to PostAskBidEvent and are told apart by the flag.
					if ((int)AdEventType.Last == eventType)
					{
						AdMarketDataPump.PostLastEvent(time, price, volume, barId);
					}
					else
					{
						AdMarketDataPump.PostAskBidEvent((int)AdEventType.Bid == eventType, time, price, volume);
					}

					return true;
				}

				return true;
			}

			internal bool TryPostTpoEvent(TickType tickType, DateTime time, double price, long volume, int barId)
			{
				if (DataType != DataType.TpoBackFill)
					throw new InvalidOperationException("AdLinearBackFiller.TryPostTpoEvent: DataType=" + DataType);

				if (!IsAlive)
					return false;

				// Ticks before BeginTime are skipped without stopping the feed.
				if (time.CompareTo(BeginTime) < 0)
					return true;

				// Can't fail out early on last because we need to first aggregate, then check for past end of data,
				// then send that potential edge case to SessionData.
				if (!isEndTimeSet)
				{
					DateTime findLast;

					lock (Ad.AdMarketData.MarketDataTreeLock)
					{
						findLast = Ad.AdMarketData.SessionData.FindLastBackFillTick(DataType, out endTimeBarId);

						if (findLast != new DateTime())
						{
							endTime = findLast;
							isEndTimeSet = true;

							if (time.CompareTo(endTime) >= 0)
							{
								// Critical path:  end of events to enqueue; we no longer need to BeginTime/EndTime check
								// subsequent events
								return false;
							}
						}
					}
				}
				else if (time.CompareTo(endTime) >= 0)
				{
					return false;
				}

				// This is a straight-through path; we have the TickType, no pumping is necessary.  The TPO
				// construction is sensitive to bar breaks, so we need to make sure that aggregation and bar
				// creation occur synchronously; otherwise, bar attribution is offset by up to num. threads.

				lock (BackFillMarketDataThreadLock)
				{
					try
					{
						// Update mode is closed in the finally block, so a throwing AddTick cannot
						// leave AggregatingTick open for the next tick.
						AggregatingTick.BeginEndUpdate(true);
						AggregatingTick.UpdateLast(tickType, time, price, volume, 0);

						// Create the intermediate TickData structure to move data to SessionData
						SessionData.AddTick(barId, AggregatingTick);
						// Called only after the tick has been copied into SessionData.
						AggregatingTick.CaptureAggregation();
					}
					finally
					{
						AggregatingTick.BeginEndUpdate(false);
					}
				}

				return true;
			}

			/// <summary>
			/// If everything has gone well, merges this instance with the master session, resets many member fields,
			/// and initializes new backfill objects.  As long as the backfiller has not been notified of a Dispose, the
			/// same basic object will continue to function (in a more restricted fashion).
			/// </summary>
			/// <returns>true if the merge succeeds, false otherwise.</returns>
			internal bool MergeSessionDataAndReset()
			{
				if (!mergeSessionData())
					return false;

				// After a merge, the end boundary moves back to the session start of the first bar
				// just loaded, so the next pass only takes earlier data. The bar id is clamped at
				// 0: BarId 57 gives 56, BarId 0 stays 0.
				if (SessionData.FirstPrintedBar != null)
				{
					endTime = SessionLengthUtil.GetSessionBegin(SessionData.Bars, SessionData.SessionLength, SessionData.FirstPrintedBar.BarId);
					endTimeBarId = Math.Max(0, SessionData.FirstPrintedBar.BarId - 1);
					isEndTimeSet = true;
				}

				// May be an empty session, and no data was transferred to the master session:
				disposeMarketData();

				return initializeMarketData();
			}

			/// <summary>
			/// Notification method for the AdBackFillWorker to signal that backfilling is complete.  This
			/// method will call Dispose().
			/// </summary>
			internal void BackFillIsComplete()
			{
				// The merge result does not change the outcome; the instance is marked complete
				// and disposed either way.
				mergeSessionData();

				Logger.LogAndPrint(ManagedLogger.LogLevel.Debug,
						TimingTicks.GetString(backFillTimingTicks.GetTimers()));

				SetStatusMessage(string.Format(AdResources.BackFill_Status_BackFillComplete, GetDataTypeResourceString()));

				lock (ThreadLock)
					isBackFillComplete = true;

				Dispose();
			}

			internal void BackFillIsAborted()
			{
				Logger.LogAndPrint(ManagedLogger.LogLevel.Debug,
						TimingTicks.GetString(backFillTimingTicks.GetTimers()));

				lock (ThreadLock)
					isBackFillAborted = true;

				Dispose();
			}


			/// <summary>
			/// Never disposes by itself; it only makes IsAlive false.
			/// </summary>
			internal void Cancel()
			{
				lock (ThreadLock)
					userCancelled = true;
			}

			/// <summary>
			/// Also turns false once the Ad is no longer initialized.
			/// </summary>
			internal bool IsAlive
			{
				get
				{
					lock (ThreadLock)
						return !isBackFillComplete && !isBackFillAborted && !hasDisposed && !userCancelled && Ad.AdIsInitialized;
				}
			}

			internal bool IsBackFillComplete
			{
				get { lock (ThreadLock) return isBackFillComplete; }
			}

			internal bool IsBackFillAborted
			{
				get { lock (ThreadLock) return isBackFillAborted; }
			}

			internal bool IsCancelled
			{
				get { lock (ThreadLock) return userCancelled; }
			}

			#endregion

			#region Status message handling

			/// <summary>
			/// Nothing is shown for a headless or uninitialized Ad, or after dispose.
			/// </summary>
			internal void SetStatusMessage(string message)
			{
				// AdStatusMessages is not exactly Disposed, but it's hidden and shouldn't be polled.
				if (Ad.AdIsInitialized && !Ad.AdIsHeadlessInstance)
				{
					lock (ThreadLock)
					{
						if (hasDisposed)
							return;
					}

					Ad.AdStatusMessages.EnqueueStatusMessage(this, message);
				}
			}

			internal void SetFormattedStatusMessage(string message, int progressPercentage)
			{
				// AdStatusMessages is not exactly Disposed, but it's hidden and shouldn't be polled.
				if (Ad.AdIsInitialized && !Ad.AdIsHeadlessInstance)
				{
					lock (ThreadLock)
					{
						if (hasDisposed)
							return;
					}

					Ad.AdStatusMessages.EnqueueStatusMessage(this,
					                                         string.Format(AdResources.BackFill_Status_ProgressFormat, message, progressPercentage));
				}
			}

			private void clearStatusMessageAsync()
			{
				if (Ad.AdIsHeadlessInstance)
					return;

				// The final status message stays visible for 10 seconds after disposal.
				Ad.AdEvents.TypedStateTimers.InvokeAndDispose(10000 /* ms */, this,
				    delegate(TypedStateTimers.StateRef<AdLinearBackFiller> sr)
				    {
					    Ad.AdStatusMessages.RemoveStatusMessage(sr.State);
				    });
			}

			internal string GetDataTypeResourceString()
			{
				switch (DataType)
				{
					case DataType.SynchronousBackFill:
						return AdResources.BackFill_Type_Synchronous;

					case DataType.AsynchronousBackFill:
						return AdResources.BackFill_Type_Asynchronous;

					default:
						return AdResources.BackFill_Type_Tpo;
				}
			}

			#endregion

			#region SynchronousBackFillFile : Disk file interface for SessionData post-session persistence

			private EventHandler disposedHandler;
			/// <summary>
			/// Warning: the public event is fired on the same thread as this AdLinearBackFiller is pumping ticks.
			/// </summary>
			internal event EventHandler Disposed
			{
				// Synchronized on an instance accessor locks on this object, not on ThreadLock.
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				add { disposedHandler += value; }
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
				remove { disposedHandler -= value; }
			}

			public override string ToString()
			{
				return new System.Text.StringBuilder()
						.Append("AdLinearBackFiller[AdGUID=").Append(Ad.AdGUID)
						.Append(", BackFillGuid=").Append(BackFillGuid)
						.Append(", IsBackFillComplete=").Append(IsBackFillComplete)
						.Append(", IsBackFillAborted=").Append(IsBackFillAborted)
						.Append(", IsCancelled=").Append(IsCancelled)
						.Append(", PriorSessionsToLoad=").Append(PriorSessionsToLoad)
						.Append(", DataType=").Append(DataType)
						.Append(", BeginTime=").Append(BeginTime)
						.Append(", FirstTargetAdBar=").Append(FirstTargetAdBar)
						.Append(", EndTime=").Append(EndTime)
						.Append(", EndTimeBarId=").Append(EndTimeBarId)
						.Append(", AdBackFillWorker=").Append(BackFillWorker == null ? "null" : BackFillWorker.GetType().ToString())
						.Append("]").ToString();
			}

			/// <summary>
			/// This is the legacy way of communicating events from the HistoricalBackFiller to the SessionData
			/// class.  The ticks were written to a binary file, indexed, to be read back by the SessionData
			/// in a S-L-O-W index method.  This implementation allows the backfill to be somewhat paused;
			/// interim ticks are saved, eating unlimited disk space (in principle).
			/// 
			/// Major problem:  TickType is not serialized.  This means that this implementation does not support
			/// TpoBackFill.
			/// </summary>
			private class SynchronousBackFillFile : ManagedLogger.Source, ISynchronousBackFillFile
			{
				/// <summary>
				/// 102400 bytes = 100 KiB buffer for each stream.
				/// </summary>
				private static int streamBufferSize = 102400;
				private ManagedLogger Logger;

				private string tempFilename;
				private System.IO.BinaryWriter tempFileWriter;
				private System.IO.BinaryReader tempFileReader;

				// serializing 1 int, 1 double and 2 longs
				private static long eventLength = sizeof(int) + sizeof(long) + sizeof(double) + sizeof(long);

				internal SynchronousBackFillFile()
				{
					// GetTempFileName creates an empty file right away, so EventCount starts at 0.
					tempFilename = System.IO.Path.GetTempFileName();
				}

				public void ExchangeManagedLogger(ManagedLogger managedLogger)
				{
					Logger = managedLogger;
				}

				public bool IsOpenWrite { get; private set; }

				public bool IsOpenRead { get; private set; }

				public void Close()
				{
					if (tempFileWriter != null)
					{
						try { if (IsOpenWrite) tempFileWriter.Flush(); }
						catch (Exception ex) { Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, ex, "AdLinearBackFiller.SynchronousBackFillFile.Close: caught exception closing temp file."); }
						finally
						{
							try { tempFileWriter.Close(); }
							catch (Exception ex) { Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, ex, "AdLinearBackFiller.SynchronousBackFillFile.Close: caught exception closing temp file."); }
							finally { tempFileWriter = null; }
						}
					}
					else if (tempFileReader != null)
					{
						try { tempFileReader.Close(); }
						catch (Exception ex) { Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, ex, "AdLinearBackFiller.SynchronousBackFillFile.Close: caught exception closing temp file."); }
						finally { tempFileReader = null; }
					}

					IsOpenWrite = false;
					IsOpenRead = false;
				}

				public void OpenWrite()
				{
					// Closing first means only one of writer or reader is ever open.
					Close();

					if (tempFilename == null)
						throw new InvalidOperationException("AdLinearBackFiller.SynchronousBackFillFile.OpenWrite: this instance is Disposed.");

					try
					{
						tempFileWriter = new System.IO.BinaryWriter(
						    new System.IO.BufferedStream(new System.IO.FileStream(tempFilename,
						                                                           System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None), streamBufferSize));

						IsOpenWrite = true;
					}
					catch (Exception ex)
					{
						Close();
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, ex, "AdLinearBackFiller.SynchronousBackFillFile.OpenWrite: caught exception opening temp file.");
						throw;
					}
				}

				public void OpenRead()
				{
					Close();

					if (tempFilename == null)
						throw new InvalidOperationException("AdLinearBackFiller.SynchronousBackFillFile.OpenRead: this instance is Disposed.");

					try
					{
						tempFileReader = new System.IO.BinaryReader(
						    new System.IO.BufferedStream(new System.IO.FileStream(tempFilename,
						                                                           System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.None), streamBufferSize));

						IsOpenRead = true;
					}
					catch (Exception ex)
					{
						Close();
						Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, ex, "AdLinearBackFiller.SynchronousBackFillFile.OpenRead: caught exception opening temp file.");
						throw;
					}
				}

				public void WriteEvent(int eventType, DateTime time, double price, long volume)
				{
					if (!IsOpenWrite)
						throw new InvalidOperationException("AdLinearBackFiller.SynchronousBackFillFile.WriteEvent: this instance is not open for Writing.");

					if (eventType < (int)AdEventType.Last || eventType > (int)AdEventType.Ask)
						throw new ArgumentOutOfRangeException("eventType", eventType, "AdLinearBackFiller.SynchronousBackFillFile.WriteEvent: invalid eventType.");

					// The write order must match the read order in ReadNextEvent exactly.
					tempFileWriter.Write(eventType);
					tempFileWriter.Write(time.Ticks);
					tempFileWriter.Write(price);
					tempFileWriter.Write(volume);
				}

				public bool ReadNextEvent(out int eventType, out DateTime time, out double price, out long volume)
				{
					if (!IsOpenRead)
						throw new InvalidOperationException("AdLinearBackFiller.SynchronousBackFillFile.ReadNextEvent: this instance is not open for Reading.");

					try
					{
						eventType = tempFileReader.ReadInt32();
						time = new DateTime(tempFileReader.ReadInt64());
						price = tempFileReader.ReadDouble();
						volume = tempFileReader.ReadInt64();

						return true;
					}
					catch (System.IO.EndOfStreamException)
					{
						eventType = 0;
						time = new DateTime();
						price = 0;
						volume = 0;

						return false;
					}
				}

				public long EventCount
				{
					get
					{
						// The count comes from the file size: 2800 bytes / 28 gives 100 events.
						if (tempFilename != null)
							return (new System.IO.FileInfo(tempFilename).Length / eventLength);

						return 0;
					}
				}

				public object Tag { get; set; }

				/// <summary>
				/// A null tempFilename marks this instance as disposed; OpenWrite and OpenRead then
				/// throw.
				/// </summary>
				public void Dispose()
				{
					Close();

					if (tempFilename != null)
						System.IO.File.Delete(tempFilename);

					tempFilename = null;
					Tag = null;
				}
			}

			#endregion
		}

		#endregion

		#region IBackFillWorker interface

		/// <summary>
		/// Historical and Synchronous share the same DataType and worker; Undefined is only the
		/// value before any backfill.
		/// </summary>
		internal enum BackFillType { Undefined = 0, Historical = 1, Asynchronous = 2, Synchronous = 3 };

		/// <summary>
		/// All AdBackFillHub workers must implement this interface.
		/// </summary>
		internal interface IBackFillWorker : IDisposable
		{
			void Begin(NinjaTrader.Indicator.AuctionDashboard ad, AdLinearBackFiller adLinearBackFiller, ManagedLogger logger);
		}

		/// <summary>
		/// Considered for backfill pause/interupt implementations.
		/// </summary>
		internal interface ISynchronousBackFillFile
		{
			bool IsOpenWrite { get; }

			bool IsOpenRead { get; }

			void Close();

			void OpenWrite();

			void OpenRead();

			void WriteEvent(int eventType, DateTime time, double price, long volume);

			bool ReadNextEvent(out int eventType, out DateTime time, out double price, out long volume);

			long EventCount { get; }

			object Tag { get; set; }
		}
		#endregion
	}
}
