/*
 * Rebuilds an approximate up/down volume profile for historical bars on a background thread and
 * posts it, trade by trade, to the linear back-filler. The bars from the begin time to the end
 * bar, or to the last loaded bar, are cut into sessions. Sessions are processed newest first, and
 * the back-filler merges and resets its session data between them. Each bar's volume is spread
 * over a modeled open-to-close price path plus weighted prices from recent bars, split into up and
 * down volume, and posted in small chunks. An end bar that already has recorded data gets only its
 * unrecorded volume, and when the thread ends it reports completion or abort.
 */
namespace Com.AuctionDashboard
{
    #region Using declarations
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Com.CalriNo.MarketData;
	using ManagedLogger = Com.CalriNo.Util.ManagedLogger;
	using PriceData = Com.CalriNo.TickUpDownVolume.PriceData;
	using BarData = Com.CalriNo.TickUpDownVolume.BarData;
	using AbsorbedVolumePolicy = Com.CalriNo.TickUpDownVolume.AbsorbedVolumePolicy;
	using TickType = Com.CalriNo.MarketData.TickType;
	using IBar = NinjaTrader.Data.IBar;
	using MarketDataType = NinjaTrader.Data.MarketDataType;
    #endregion

	internal class AdHistoricalBackFiller : AbstractAdComponent
	{
		#region Private data.
		/// <summary>
		/// Guards the start of the worker thread and the final choice between reporting completion
		/// and reporting abort.
		/// </summary>
		private readonly object ThreadLock = new object();

		/// <summary>
		/// Receives every reconstructed event and status update, and answers whether the run was
		/// cancelled or aborted.
		/// </summary>
		private AdBackFillHub.AdLinearBackFiller AdLinearBackFiller;

		/// <summary>
		/// Per-bar working state, reused from bar to bar on the worker thread instead of being
		/// allocated for each bar.
		/// </summary>
		private IBar bar;
		private double path1;
		private double path2;
		private double path3;
		private double upVolPct;
		private double insidePrice;
		private int path1Ticks;
		private int path2Ticks;
		private int path3Ticks;
		private int lookBackBar;
		private long priceVolume;
		private long closeRemVolume;
		private long tradeSize;
		private long upVol;
		private long downVol;
		private DateTime tickTime;
		/// <summary>
		/// Running percent complete: progressIncrement is added per bar, and progressMod sets how
		/// many bars pass between status updates.
		/// </summary>
		private double progress;
		private double progressIncrement;
		private int progressMod;
		/// <summary>
		/// Index of the final bar to reconstruct, set in doBackFillWork before any session runs.
		/// </summary>
		private int lastBarIndex = -1;
		private bool ocDown;
		//The max number of contracts per trade.
		private long maxTradeSize = 5;
		/// <summary>
		/// Synthetic trade events for the current bar, rebuilt for each bar before being split into
		/// up and down posts.
		/// </summary>
		private List<Com.CalriNo.MarketData.VolumeEvent> ticks = new List<Com.CalriNo.MarketData.VolumeEvent>();
		/// <summary>
		/// Extra volume keyed by price: the close, plus prior-bar closes, highs and lows that fall
		/// inside the current bar.
		/// </summary>
		private Dictionary<double, long> weights = new Dictionary<double, long>();
		#endregion

		#region Construction and configuration.
		internal AdHistoricalBackFiller(NinjaTrader.Indicator.AuctionDashboard ad, AdBackFillHub.AdLinearBackFiller adLinearBackFiller)
			: base(ad)
		{
			this.AdLinearBackFiller = adLinearBackFiller;
		}
		#endregion

		#region Startup of the parser.
		/// <summary>
		/// Initialize all of the parser routine specific data.
		/// </summary>
		protected override void OnInitialize()
		{
			lock (ThreadLock)
			{
				// The work runs on a background thread so the caller returns at once, and the
				// finally block always reports either completion or abort to the back-filler.
				new Thread(delegate()
				{
					Exception startException = null;
					try
					{
						doBackFillWork();
					}
					catch (Exception e)
					{
						startException = e;
					}
					finally
					{
						bool startFailed;
						lock (ThreadLock)
						{
							if (IsDisposed || Ad == null || !Ad.AdIsInitialized || AdLinearBackFiller.IsCancelled || AdLinearBackFiller.IsBackFillAborted)
							{
								// If the component has been disposed we shouldn't throw errors.
								// If the Ad has been disposed some other component is handling it.
								// If the backfiller is cancelled or aborted some other component is handling it.
								startFailed = true;
								startException = null;
							}
							else
							{
								// With no thrown error and the component still live, the run is
								// reported complete.
								startFailed = (startException != null);
							}
						}
						if (startFailed)
						{
							if (startException != null)
							{
								LogAndPrint(ManagedLogger.LogLevel.Error, "AdHistoricalBackFiller: Back-Fill error: ", startException.Message, ".");
								AdLinearBackFiller.SetStatusMessage(Com.AuctionDashboard.Resources.AdResources.BackFill_BackFillError_StatusMessage);
							}
							// The cancelled status is set in every failure case, after the error
							// status when there was an exception.
							AdLinearBackFiller.SetStatusMessage(Com.AuctionDashboard.Resources.AdResources.BackFill_Cancelled);
							AdLinearBackFiller.BackFillIsAborted();
						}
						else
						{
							AdLinearBackFiller.BackFillIsComplete();
						}
					}
				})
				{
					Name = "Auction Dashboard[" + Ad.AdGUID + "] AdHistoricalBackFiller Thread.",
					IsBackground = true,
					Priority = ThreadPriority.Normal
				}.Start();
			}
		}
		#endregion

		#region Private data parser methods.
		private void doBackFillWork()
		{
			// Status starts at zero percent; later updates come from updateProgressAndCheckCancel.
			AdLinearBackFiller.SetFormattedStatusMessage(string.Format(Com.AuctionDashboard.Resources.AdResources.BackFill_Reconstructing, AdLinearBackFiller.GetDataTypeResourceString()), 0);
			int firstBarOfSession = SessionLengthUtil.GetFirstBarOfSession(AdBars, AdLinearBackFiller.SessionData.SessionLength, AdLinearBackFiller.BeginTime);
			lastBarIndex = (AdLinearBackFiller.EndTime == default(DateTime)) ? AdBars.Count - 1 : AdLinearBackFiller.EndTimeBarId;
			// Each bar adds an equal share of 100 percent. For example, 500 bars give 0.2 per bar
			// and a progressMod of 5, so the status is refreshed about once per percent; with
			// fewer than 100 bars progressMod is 1.
			progressIncrement = 100.0D / (lastBarIndex - firstBarOfSession + 1);
			progressMod = Math.Max(1, (int)(1.0D / progressIncrement));
			//Fill SortedList with the date range where the bar indexes are anchor dates. Each
			//anchor date date range to the next anchor date less one bar. The last anchor date range
			//to the target ending bar time.
			SortedList<int, int> dateRanges = new SortedList<int, int>();
            // The first session runs from its first bar to its last bar, cut off at lastBarIndex.
            // Each further session is the one starting after the previous end, until one reaches
            // lastBarIndex.
            int end = Math.Min(lastBarIndex, SessionLengthUtil.GetLastBarOfSession(AdBars, AdLinearBackFiller.SessionData.SessionLength, firstBarOfSession));
			dateRanges[firstBarOfSession] = end;
			if (end < lastBarIndex)
			{
				int start = SessionLengthUtil.GetFirstBarOfSession(AdBars, AdLinearBackFiller.SessionData.SessionLength, end + 1);
				while (start <= lastBarIndex)
				{
                    end = Math.Min(lastBarIndex, SessionLengthUtil.GetLastBarOfSession(AdBars, AdLinearBackFiller.SessionData.SessionLength, start));
					dateRanges[start] = end;
					if (end >= lastBarIndex)
						break;
					start = SessionLengthUtil.GetFirstBarOfSession(AdBars, AdLinearBackFiller.SessionData.SessionLength, end + 1);
				}
			}
			// Sessions are reconstructed from the newest back to the oldest, and the merge and
			// reset is skipped after the oldest one (m == 0).
			for (int m = dateRanges.Count - 1; m >= 0; m--)
			{
				reconstructSession(dateRanges.Keys[m], dateRanges.Values[m]);
				// Stops after any session once the component is disposed or the back-filler is
				// cancelled, complete or aborted.
				if (IsDisposed || AdLinearBackFiller.IsBackFillCompleteOrAborted || AdLinearBackFiller.IsCancelled)
					return;
				if (m > 0)
					AdLinearBackFiller.MergeSessionDataAndReset();
			}
		}

		/// <summary>
		/// Reconstructs bars startBarIndex through endBarIndex inclusive. It returns false as soon
		/// as a post is refused or a cancel is seen; true means every bar was handled.
		/// </summary>
		private bool reconstructSession(int startBarIndex, int endBarIndex)
		{
			for (int barIndex = startBarIndex; barIndex <= endBarIndex; barIndex++)
			{
				bar = AdBars.Get(barIndex);
				// Bars with no volume post nothing but still count toward progress.
				if (bar.Volume == 0)
				{
					if (updateProgressAndCheckCancel(barIndex, startBarIndex))
						continue;
					return false;
				}
				// The end bar may already hold recorded data in the session tree, so a clone is
				// taken under the tree lock and used after the lock is released.
				if (barIndex == AdLinearBackFiller.EndTimeBarId || barIndex == lastBarIndex)
				{
					BarData barData;
					lock (Ad.AdMarketData.MarketDataTreeLock)
					{
						if (Ad.AdMarketData.SessionData.TryGetBar(barIndex, out barData))
							barData = barData.Clone(false);
					}
					// When the end bar has no recorded data, it falls through to the full
					// synthetic reconstruction below.
					if (barData != null)
					{
						// Only volume beyond what was already recorded is posted, all of it as
						// neutral; nothing is posted when the recorded total covers the bar.
						closeRemVolume = bar.Volume - barData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None);
						if (closeRemVolume <= 0)
						{
							if (updateProgressAndCheckCancel(barIndex, startBarIndex))
								continue;
							return false;
						}
						setTickTime(barIndex);
						//Size of a closing bar.
						int barSizeTicks = PriceUtil.ToTicks(AdBars, bar.High - bar.Low + Ad.TickSize);
						// Example: 10 unrecorded contracts over a 5-tick bar with 2 recorded
						// prices give 3 to each of the 3 unrecorded prices, and the leftover 1
						// goes to the recorded close price.
						if (barSizeTicks > barData.Count)
						{
							//If there are ticks that the barData doesn't know about, then they
							//are neutral and should count in its volume profile.
							long remVol = Math.DivRem(closeRemVolume, barSizeTicks - barData.Count, out closeRemVolume);
							for (double price = bar.Low; price <= bar.High; price = PriceUtil.AddTicks(AdBars, price, 1))
							{
								if (!barData.ContainsPrice(price))
								{
									if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, price, remVol, barIndex))
										return false;
								}
							}
							if (closeRemVolume > 0)
							{
								if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, barData.ClosePrice.Price, closeRemVolume, barIndex))
									return false;
							}
						}
						else
						{
							//No new tick price data, just post the tick data at every price.
							long remVol = Math.DivRem(closeRemVolume, barData.Count, out closeRemVolume);
							foreach (PriceData priceData in barData)
							{
								if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, priceData.Price, remVol, barIndex))
									return false;
							}
							if (closeRemVolume > 0)
							{
								if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Neutral, tickTime, barData.ClosePrice.Price, closeRemVolume, barIndex))
									return false;
							}
						}
						if (updateProgressAndCheckCancel(barIndex, startBarIndex))
							continue;
						return false;
					}
				}
				// Synthetic path: the whole bar volume is distributed.
				closeRemVolume = bar.Volume;
				//MarketData that took effect at the high price normally moves to the close.
				weights.Clear();
				// The close takes 16 percent of the volume. Each of up to three prior bars adds 4
				// percent at its close and 2 percent at its high and low when those prices lie
				// inside this bar, and shares add up when prices coincide.
				weights.Add(bar.Close, (long)(0.16 * closeRemVolume));
				lookBackBar = Math.Max(0, barIndex - 3);
				if (lookBackBar < barIndex)
				{
					for (int lookBackIdx = barIndex - 1; lookBackIdx >= lookBackBar; lookBackIdx--)
					{
						insidePrice = AdBars.GetClose(lookBackIdx);
						if (insidePrice <= bar.High && insidePrice >= bar.Low)
						{
							if (weights.ContainsKey(insidePrice))
							{
								weights[insidePrice] += (long)(0.04 * closeRemVolume);
							}
							else
							{
								weights.Add(insidePrice, (long)(0.04 * closeRemVolume));
							}
						}
						insidePrice = AdBars.GetHigh(lookBackIdx);
						if (insidePrice <= bar.High && insidePrice >= bar.Low)
						{
							if (weights.ContainsKey(insidePrice))
							{
								weights[insidePrice] += (long)(0.02 * closeRemVolume);
							}
							else
							{
								weights.Add(insidePrice, (long)(0.02 * closeRemVolume));
							}

						}
						insidePrice = AdBars.GetLow(lookBackIdx);
						if (insidePrice <= bar.High && insidePrice >= bar.Low)
						{
							if (weights.ContainsKey(insidePrice))
							{
								weights[insidePrice] += (long)(0.02 * closeRemVolume);
							}
							else
							{
								weights.Add(insidePrice, (long)(0.02 * closeRemVolume));
							}

						}
					}
				}
				// The weighted shares are subtracted first; they are posted at their own prices
				// along the middle leg below.
				foreach (long w in weights.Values)
				{
					closeRemVolume -= w;
				}
				// The bar is modeled as three legs. A down bar goes open up to high, high down to
				// low, then low up to close, so its up share is the two rising legs over all
				// three. An up bar goes open down to low, low up to high, then high down to close,
				// so only the middle leg rises. Each leg counts both ends, hence the added tick
				// size, and the share is clamped to 0.34..0.66.
				ocDown = bar.Close < bar.Open;
				if (ocDown)
				{
					path1 = bar.High - bar.Open + Ad.TickSize;
					path2 = bar.High - bar.Low + Ad.TickSize;
					path3 = bar.Close - bar.Low + Ad.TickSize;
					upVolPct = Math.Max(0.34, Math.Min(0.66, (path1 + path3) / (path1 + path2 + path3)));
				}
				else
				{
					path1 = bar.Open - bar.Low + Ad.TickSize;
					path2 = bar.High - bar.Low + Ad.TickSize;
					path3 = bar.High - bar.Close + Ad.TickSize;
					upVolPct = Math.Max(0.34, Math.Min(0.66, (path2) / (path1 + path2 + path3)));
				}
				// Example: an up bar with O=100, L=99, H=102, C=101 and a tick of 1 gives legs of
				// 2, 4 and 2 ticks and an up share of 0.5; 83 contracts left give 10 per tick,
				// with 3 posted at the close.
				path1Ticks = PriceUtil.ToTicks(AdBars, path1);
				path2Ticks = PriceUtil.ToTicks(AdBars, path2);
				path3Ticks = PriceUtil.ToTicks(AdBars, path3);
				priceVolume = Math.DivRem(closeRemVolume, path1Ticks + path2Ticks + path3Ticks, out closeRemVolume);
				// All events of the bar share one time, just before the bar's time.
				setTickTime(barIndex);
				ticks.Clear();
				for (int i = 0; i < path1Ticks; i++)
				{
					ticks.Add(new Com.CalriNo.MarketData.VolumeEvent(MarketDataType.Last, tickTime,
						ocDown ? PriceUtil.AddTicks(AdBars, bar.Open, i) : PriceUtil.SubtractTicks(AdBars, bar.Open, i),
						priceVolume));
				}
				for (int i = 0; i < path2Ticks; i++)
				{
					// The middle leg spans the full range, so each weighted price is added as its
					// own event when this leg reaches it, then removed from weights.
					insidePrice = ocDown ? PriceUtil.SubtractTicks(AdBars, bar.High, i) : PriceUtil.AddTicks(AdBars, bar.Low, i);
					ticks.Add(new Com.CalriNo.MarketData.VolumeEvent(MarketDataType.Last, tickTime, insidePrice, priceVolume));
					if (weights.ContainsKey(insidePrice))
					{
						ticks.Add(new Com.CalriNo.MarketData.VolumeEvent(MarketDataType.Last, tickTime, insidePrice, weights[insidePrice]));
						weights.Remove(insidePrice);
					}
				}
				for (int i = 0; i < path3Ticks; i++)
				{
					ticks.Add(new Com.CalriNo.MarketData.VolumeEvent(MarketDataType.Last, tickTime,
						ocDown ? PriceUtil.AddTicks(AdBars, bar.Low, i) : PriceUtil.SubtractTicks(AdBars, bar.High, i),
						priceVolume));
				}
				if (closeRemVolume > 0)
				{
					ticks.Add(new Com.CalriNo.MarketData.VolumeEvent(MarketDataType.Last, tickTime, bar.Close, closeRemVolume));
				}
				// Trade size is a third of the per-tick volume, limited to 1..maxTradeSize; for
				// example, 10 per tick gives 3.
				tradeSize = (long)Math.Max(1.0D, Math.Min((double)maxTradeSize, priceVolume / 3.0));
				// Each event is split by upVolPct into up and down volume, each posted in
				// trade-size chunks plus a smaller remainder. For example, 10 at 0.5 with size 3
				// posts up 3 and 2, then down 3 and 2.
				foreach (Com.CalriNo.MarketData.VolumeEvent t in ticks)
				{
					upVol = (long)Math.Round(t.Volume * upVolPct);
					downVol = t.Volume - upVol;
					while (upVol >= tradeSize)
					{
						if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Up, t.Time, t.Price, tradeSize, barIndex))
							return false;
						upVol -= tradeSize;
					}
					upVol = Math.Abs(upVol);
					if (upVol > 0)
					{
						if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Up, t.Time, t.Price, upVol, barIndex))
							return false;
					}
					while (downVol >= tradeSize)
					{
						if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Down, t.Time, t.Price, tradeSize, barIndex))
							return false;
						downVol -= tradeSize;
					}
					downVol = Math.Abs(downVol);
					if (downVol > 0)
					{
						if (!AdLinearBackFiller.TryPostTpoEvent(TickType.Down, t.Time, t.Price, downVol, barIndex))
							return false;
					}
				}
				// Reached only when the bar was fully posted; false here means the run was
				// cancelled.
				if (!updateProgressAndCheckCancel(barIndex, startBarIndex))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Stamps events at the earlier of the bar's start and end time, less one DateTime tick of
		/// 100 ns.
		/// </summary>
		private void setTickTime(int barId)
		{
			tickTime = AdBars.GetTime(barId);
			if (AdBars.GetTimeEnd(barId).CompareTo(tickTime) < 0)
				tickTime = AdBars.GetTimeEnd(barId);
			tickTime = tickTime.AddTicks(-1);
		}

		/// <summary>
		/// Adds this bar's share to progress. On every progressMod-th bar of the session it
		/// refreshes the status and returns false if the back-filler is cancelled; on other bars it
		/// never reports a cancel.
		/// </summary>
		private bool updateProgressAndCheckCancel(int barIndex, int startBarIndex)
		{
			progress += progressIncrement;
			if ((barIndex - startBarIndex + 1) % progressMod == 0)
			{
				AdLinearBackFiller.SetFormattedStatusMessage(string.Format(Com.AuctionDashboard.Resources.AdResources.BackFill_Reconstructing, AdLinearBackFiller.GetDataTypeResourceString()), (int)progress);
				if (AdLinearBackFiller.IsCancelled)
					return false;
			}
			return true;
		}
		#endregion
		
		//Mocks the class name for log file identification.
		public override string ToString()
		{
			return "AdHistoricalBackFiller[AdGUID=" + (Ad == null ? "null" : Ad.AdGUID.ToString()) + ",BackFillGUID=" + AdLinearBackFiller.BackFillGuid + "]";
		}
	}
}
