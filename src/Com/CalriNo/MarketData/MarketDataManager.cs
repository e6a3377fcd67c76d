/*
 * Keeps one row per price level for a single instrument's level-1 feed and creates rows on demand
 * as ask, bid and trade prices arrive. For each level it tracks displayed depth, several kinds of
 * depth delta, consumed and pulled states, absorption and trapped flags. UpdateAsk, UpdateBid and
 * UpdateLast are the entry points: each moves the current ask, bid or last row, widens or trims
 * the active price window held in iaMin and iaMax, updates the row, then raises first-stage and
 * post events in one batch. The window limits which rows count for totals, trap checks and the
 * CumVolumesView, and rows that leave it have their transient state cleared. Settings such as
 * filter size, aggregation and absorbed volume policy are pushed to every row and followed by a
 * marker refresh.
 */
#region Using declarations
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Com.CalriNo.Util;
using Com.CalriNo.TickUpDownVolume;
#endregion

namespace Com.CalriNo.MarketData
{
/// <summary>
/// Acts as its own marker-strategy provider through priceMarkerHelper and as a log source. Rows
/// reach back into this instance for settings, the row collection and the cumulative-volume view,
/// so one manager owns all of its rows.
/// </summary>
internal class MarketDataManager :IDisposable, IMarkerStrategyProvider<PriceMarkers, MarketDataManager.IaRow, IPriceMarkerStrategyType>, ManagedLogger.Source
	{
	//----------------------------
	private volatile ManagedLogger logger = ManagedLogger.NoOpLogger;

	//----------------------------
	private		bool									isCurrency;

	/// <summary>
	/// Gives each new row its per-price composite inside the IaRow constructor, so it has to be set
	/// before the first price update creates a row.
	/// </summary>
	private		IOfCompositeProducer					OfCompositeProducer;

	//----------------------------
	private		CumVolumesView							privateCumVolumesView;

	//----------------------------
	private		double									iaMin = double.MaxValue;											// iaMin and max are not necessarily the same as Min and Max of unlimitedIa
	private		double									iaMax = double.MinValue;


	//----------------------------
	private 	int  iaResetPolicy =  1;				// 0 = never, 1 = after consumed or pulled, 2 = at interval
	/// <summary>
	/// Compared against DateTime tick differences after multiplying by 10000, the number of
	/// 100-nanosecond ticks per millisecond; the default 3500 becomes 35,000,000 ticks in
	/// ActivityResetStale.
	/// </summary>
	private		long iaResetTimeoutMsecs = 3500;

	//----------------------------
	private		IaRow									lastConsumedBuy;
	/// <summary>
	/// Hold the row whose last trade fully consumed the ask or the bid until the next price on that
	/// side is known. UpdateAsk or an up trade resolves the buy side, UpdateBid or a down trade the
	/// sell side, and the field is then cleared.
	/// </summary>
	private		IaRow									lastConsumedSell;
	
	//----------------------------
	internal 	MarketDataManager(Bars bars, bool isBackFillInstance, int iaRange, long filterSize, bool useAggregation, AbsorbedVolumePolicy absorbedVolumePolicy, IOfCompositeProducer ofCompositeProducer)
		{
		// Validates before touching any state. filterSize has the same floor of 2 as the
		// FilterSize setter, and iaRange the same floor of 0 as the IaRange setter. A null bars
		// raises NullReferenceException rather than ArgumentNullException.
		if (bars == null) throw new NullReferenceException("MarketDataManager(): Bars must not be null.");
		if (iaRange < 0) throw new ArgumentOutOfRangeException("iaRange", iaRange, "MarketDataManager(): iaRange must be >= 0.");
		if (filterSize < 2) throw new ArgumentOutOfRangeException("filterSize", filterSize, "MarketDataManager(): filterSize must be >= 2.");

		isCurrency = BarsUtil.IsCurrencyInstrumentType(bars);

		OfCompositeProducer = ofCompositeProducer;

		// The two callbacks apply a strategy to every row in unlimitedIa, whether it is inside the
		// window or not.
		priceMarkerHelper = new MarkerStrategyProviderHelper<PriceMarkers, IaRow, IPriceMarkerStrategyType>(this, onUpdateStrategyOnAllTargetsImpl, onClearStrategyOnAllTargetsImpl);

		IsBackFillInstance = isBackFillInstance;
		Bars = bars;
		this.filterSize = filterSize;
		this.useAggregation = useAggregation;
		this.absorbedVolumePolicy = absorbedVolumePolicy;
		this.iaRange = iaRange;

		// Each row built by onUnlimitedIaOnFill reads FilterSize, UseAggregation,
		// AbsorbedVolumePolicy, OfCompositeProducer and privateCumVolumesView. All of these are
		// set by the end of this constructor, and no row is filled until a price update or a
		// rewind.
		unlimitedIa = new SortedPrices<IaRow>(bars);
		unlimitedIa.OnFill = this.onUnlimitedIaOnFill;

		privateCumVolumesView = new CumVolumesView(this);

		// All four behaviour flags start true. By default a delta counts only after a trade at the
		// price, the first update after a price move is left out of deltas, and timed resets need
		// a consumed or pulled level.
		IaAcceptedDeltasReadjustOnLiftsLowers = true;
		IaDeltasAwaitAcceptance = true;
		IaDeltasReadjustOnLiftsLowers = true;
		IaAutoResetOnlyAfterConsumedOrPulled = true;
		}

	
	//----------------------------
	internal bool UpdateAsk(double askPrice, long askVolume)
		{
		// Returns true when the ask price is new, either the first ask or a changed one. The steps
		// run in a fixed order: move the current ask row, pulling the old level if the ask rose
		// while depth remained; apply the new depth; resolve a pending consumed buy; re-evaluate
		// traps; then raise all events together so handlers see the finished state.
		AskBidPulledEventArgs askPulledEventArgs = null;
		AskBidLiftLowerEventArgs askLiftLowerEventArgs = null;

		TrappedChangedEventArgs trappedChangedEventArgs = null;

		bool ret;
		if (currentAsk == null)
			{
			insertIa(ref currentAsk, askPrice);
			ret = true;
			}
		else if (PriceUtil.Compare(Bars, askPrice, currentAsk.Price) != 0)
			{
			ret = true;
			// Lifted is true when the new ask is higher. The event is built from the old row's
			// price before currentAsk is replaced.
			askLiftLowerEventArgs = new AskBidLiftLowerEventArgs(MarketDataType.Ask, askPrice, askPrice > currentAsk.Price);

			// Only a rising ask with depth still shown counts as a pull of the old level; a
			// falling ask or an empty level just moves. The spread flag is set when the jump
			// exceeds one tick: with tick size 0.25, 100.00 to 100.50 gives 0.50 > 0.25, true,
			// while 100.00 to 100.25 gives false.
			if (askPrice > currentAsk.Price && currentAsk.Volume(true) > 0)
				{
				currentAsk.Pull(true, askPrice - currentAsk.Price > Bars.Instrument.MasterInstrument.TickSize);
				askPulledEventArgs = currentAsk.LastPulledEventArgs(true);
				}

			// LeaveAsk has to run before insertIa replaces currentAsk. It marks the old row so
			// that the next ask update there is treated as a price-move arrival.
			currentAsk.LeaveAsk();
			insertIa(ref currentAsk, askPrice);
			}
		else
			ret = false;

		// The row reports true only when it booked a depth delta, so NewestAskDeltaChange keeps
		// pointing at the last row with a real change.
		if (currentAsk.UpdateAsk(askVolume))
			NewestAskDeltaChange = currentAsk;

		// A buy that consumed the ask is waiting to learn where the ask went next. The new ask
		// gives the direction as -1, 0 or 1 against the consumed price, and whether it jumped more
		// than a tick. SetNextPrice is ignored if a value is already set, and the pending row is
		// dropped either way.
		if (lastConsumedBuy != null)
			{
			if (!lastConsumedBuy.LastConsumedEventArgs(true).NextPriceSet)
				lastConsumedBuy.LastConsumedEventArgs(true).SetNextPrice(currentAsk.Price.CompareTo(lastConsumedBuy.Price), Math.Abs(currentAsk.Price - lastConsumedBuy.Price) > Bars.Instrument.MasterInstrument.TickSize);
			lastConsumedBuy = null;
			}

		// The ask side of the current row is checked for traps on every ask update; setTrapped
		// returns null unless the stored flag flipped.
		trappedChangedEventArgs = setTrapped(currentAsk, true);

		OnEvents(askPulledEventArgs, askLiftLowerEventArgs, null, trappedChangedEventArgs);

		return ret;
		}

	/// <summary>
	/// Bid twin of UpdateAsk. A falling bid with depth left pulls the old level, with spread true
	/// when the drop exceeds a tick, and the new bid resolves a pending consumed sell.
	/// </summary>
	internal bool UpdateBid(double bidPrice, long bidVolume)
		{
		AskBidPulledEventArgs bidPulledEventArgs = null;
		AskBidLiftLowerEventArgs bidLiftLowerEventArgs = null;

		TrappedChangedEventArgs trappedChangedEventArgs = null;

		bool ret;
		if (currentBid == null)
			{
			insertIa(ref currentBid, bidPrice);
			ret = true;
			}
		else if (PriceUtil.Compare(Bars, bidPrice, currentBid.Price) != 0)
			{
			ret = true;
			bidLiftLowerEventArgs = new AskBidLiftLowerEventArgs(MarketDataType.Bid, bidPrice, bidPrice > currentBid.Price);

			if (bidPrice < currentBid.Price && currentBid.Volume(false) > 0)
				{
				currentBid.Pull(false, currentBid.Price - bidPrice > Bars.Instrument.MasterInstrument.TickSize);
				bidPulledEventArgs = currentBid.LastPulledEventArgs(false);
				}

			currentBid.LeaveBid();
			insertIa(ref currentBid, bidPrice);
			}
		else
			ret = false;

		if (currentBid.UpdateBid(bidVolume))
			NewestBidDeltaChange = currentBid;

		if (lastConsumedSell != null)
			{
			if (!lastConsumedSell.LastConsumedEventArgs(false).NextPriceSet)
				lastConsumedSell.LastConsumedEventArgs(false).SetNextPrice(currentBid.Price.CompareTo(lastConsumedSell.Price), Math.Abs(currentBid.Price - lastConsumedSell.Price) > Bars.Instrument.MasterInstrument.TickSize);
			lastConsumedSell = null;
			}

		trappedChangedEventArgs = setTrapped(currentBid, false);

		OnEvents(bidPulledEventArgs, bidLiftLowerEventArgs, null, trappedChangedEventArgs);

		return ret;
		}

	internal bool UpdateLast(DateTime time, double lastPrice, long lastVolume, AggregatingTick aggregatingTick)
		{
		AskBidConsumedEventArgs askbidConsumedEventArgs = null;

		TrappedChangedEventArgs trappedChangedEventArgs = null;

		// Classification must happen before currentLast moves, because the tick rule compares
		// against the previous trade price and that trade's stored tick type.
		TickType lastTickType = getLastTickType(lastPrice);

		bool ret;
		if (currentLast == null)
			{
			insertIa(ref currentLast, lastPrice);
			ret = true;
			}
		else if (lastPrice != currentLast.Price)
			{
			ret = true;
			currentLast.LeaveLast();
			insertIa(ref currentLast, lastPrice);
			}
		else
			ret = false;

		// Only up and down trades touch the consuming and trap logic. The pending consumed row is
		// resolved before this trade is applied, so a row consumed by this trade is never resolved
		// against itself.
		switch (lastTickType)
			{
			case TickType.Up :
				NewestBuy = currentLast;

				if (lastConsumedBuy != null)
					{
					if (!lastConsumedBuy.LastConsumedEventArgs(true).NextPriceSet)
						lastConsumedBuy.LastConsumedEventArgs(true).SetNextPrice(currentLast.Price.CompareTo(lastConsumedBuy.Price), Math.Abs(currentLast.Price - lastConsumedBuy.Price) > Bars.Instrument.MasterInstrument.TickSize);
					lastConsumedBuy = null;
					}

				// True means this buy took the remaining ask depth at the price. The row then
				// waits in lastConsumedBuy for the next ask or up trade to supply the next price.
				if (currentLast.UpdateLast(lastTickType, time, lastVolume, aggregatingTick))
					{
					askbidConsumedEventArgs = currentLast.LastConsumedEventArgs(true);
					lastConsumedBuy = currentLast;
					}

				trappedChangedEventArgs = setTrapped(currentLast, true);

				break;

			case TickType.Down :
				NewestSell = currentLast;

				if (lastConsumedSell != null)
					{
					if (!lastConsumedSell.LastConsumedEventArgs(false).NextPriceSet)
						lastConsumedSell.LastConsumedEventArgs(false).SetNextPrice(currentLast.Price.CompareTo(lastConsumedSell.Price), Math.Abs(currentLast.Price - lastConsumedSell.Price) > Bars.Instrument.MasterInstrument.TickSize);
					lastConsumedSell = null;
					}

				if (currentLast.UpdateLast(lastTickType, time, lastVolume, aggregatingTick))
					{
					askbidConsumedEventArgs = currentLast.LastConsumedEventArgs(false);
					lastConsumedSell = currentLast;
					}
					
				trappedChangedEventArgs = setTrapped(currentLast, false);
					
				break;

			// A neutral trade only refreshes the row's last-tick record and time; it is not added
			// to the cumulative, inside or trade volumes.
			default :
				currentLast.UpdateLast(lastTickType, time, lastVolume, aggregatingTick);
				break;
			}

		// Markers for the traded row are refreshed on every trade, neutral ones included, before
		// events go out.
		priceMarkerHelper.UpdateAllStrategiesOn(currentLast, lastTickType);

		OnEvents(null, null, askbidConsumedEventArgs, trappedChangedEventArgs);

		return ret;
		}

	/// <summary>
	/// Callback from unlimitedIa that builds the row for a price the collection has to create.
	/// </summary>
	private	IaRow onUnlimitedIaOnFill(double price)		{ return new IaRow(this, price); }

	/// <summary>
	/// Makes sure a row exists at price and stores it in the caller's current field, then widens
	/// the window to include price. When iaRange is positive and the window would exceed iaRange
	/// ticks, the opposite edge is pulled in, but never past the current ask, bid or last, and rows
	/// that leave the window are cleared. With iaRange 0 the window only grows.
	/// </summary>
	private void insertIa(ref IaRow newCurrent, double price)
		{
		unlimitedIa.TryFillTo(price, out newCurrent);

		if (price >= iaMin && price <= iaMax)							// If iaMin and iaMax is a range that is already there, just return
			return;

		// Empty window: the first price becomes both bounds.
		if (iaMin == double.MaxValue)
			{
			iaMin = price;
			iaMax = price;
			return;
			}

		if (price > iaMax)												// If overshooting iaMax
			{
			iaMax = price;												// no trimming below iaRange; but will trim iaMin so iaMin.CompareTo(iaMax) = iaRange - 1

			// Example with tick 0.25 and iaRange 10: the window 100.00 to 102.25 spans 10 ticks,
			// and a price at 102.50 makes it 11. iaMin becomes the lower of the lowest current
			// price and 102.50 minus 9 ticks, which is 100.25, and the row at 100.00 is cleared.
			if (iaRange > 0)
				if (PriceUtil.ToTicks(Bars, iaMax - iaMin) + 1 > iaRange)
					{
					double prevIaMin = iaMin;
					double newBidMin, newAskMax;

					findIaBidAskRange(out newBidMin, out newAskMax);

					iaMin = Math.Min(newBidMin, PriceUtil.SubtractTicks(Bars, iaMax, iaRange - 1));
					// Only a raised lower bound needs clearing. The scan runs in ascending price,
					// skips rows already below the old bound and stops at the new one, clearing
					// both sides including cumulative volume. If a current price holds iaMin at or
					// below its old value, nothing is cleared and the window may stay wider than
					// iaRange.
					if (iaMin > prevIaMin)
						foreach (IaRow iaRow in unlimitedIa.Values)
							{
							if (iaRow.Price < prevIaMin)
								continue;

							if (iaRow.Price >= iaMin)
								break;

							iaRow.ClearTransientState(true, true);
							iaRow.ClearTransientState(false, true);
							}

					}
			}
		else if (price < iaMin)											// else if undershooting iaMin
			{
			iaMin = price;												// no trimming above iaMin; but will trim iaMax so iaMin.CompareTo(iaMax) = iaRange - 1

			if (iaRange > 0)
				if (PriceUtil.ToTicks(Bars, iaMax - iaMin) + 1 > iaRange)
					{
					double prevIaMax = iaMax;
					double newBidMin, newAskMax;

					findIaBidAskRange(out newBidMin, out newAskMax);

					// Mirror of the upper case: iaMax becomes the higher of the highest current
					// price and iaMin plus iaRange-1 ticks, and rows between the new and the old
					// upper bound are cleared.
					iaMax = Math.Max(newAskMax, PriceUtil.AddTicks(Bars, iaMin, iaRange - 1));
					if (iaMax < prevIaMax)
						foreach (IaRow iaRow in unlimitedIa.Values)
							{
							if (iaRow.Price <= iaMax)
								continue;

							if (iaRow.Price > prevIaMax)
								break;

							iaRow.ClearTransientState(true, true);
							iaRow.ClearTransientState(false, true);
							}

					}
			}
		}

	/// <summary>
	/// Asks the strategy whether the ask or bid side of the row is trapped and stores the answer.
	/// Event args come back only when the stored flag flipped, carrying the strategy's alert levels
	/// and volumes and the current bar count. Without a strategy nothing is evaluated.
	/// </summary>
	private TrappedChangedEventArgs setTrapped(IaRow row, bool ask)
		{
		if (TrappedStrategy == null)
			return null;

		long deltaAlertLevel;
		long deltaVolume;

		long volumeDeltaAlertLevel;
		long volume;

		if (row.SetTrapped(TrappedStrategy.IsTrapped(row, ask, out deltaAlertLevel, out deltaVolume, out volumeDeltaAlertLevel, out volume), ask))
			return new TrappedChangedEventArgs(row, ask ? MarketDataType.Ask : MarketDataType.Bid, deltaAlertLevel, deltaVolume, volumeDeltaAlertLevel, volume, Bars.Count);
		else
			return null;
		}



	
	//-------------------
	private TickType getLastTickType(double last)
		{
		// Picks the tick type of a trade. With no ask or bid yet, or with UseUptickDowntick set,
		// the tick rule applies: higher than the previous trade is up, lower is down, equal
		// repeats the previous type, and the very first trade is neutral. Otherwise a trade at or
		// above the ask is up and one at or below the bid is down; inside the spread only currency
		// instruments fall back to the tick rule, and others are neutral. Example: bid 99.75, ask
		// 100.00, trade at 100.00 is up.
		TickType tickType;
		if (currentAsk == null || currentBid == null || UseUptickDowntick)
			{
			if (currentLast == null)
				tickType = TickType.Neutral;
			else
				if (last > currentLast.Price)
					tickType = TickType.Up;
				else if (last < currentLast.Price)
					tickType = TickType.Down;
				else
					tickType = currentLast.LastLast.TickType;
			}
		else
			{
			// Rows are unique per price, so ask and bid being the same row means a locked quote.
			// Then only trades strictly beyond that price are classified by the quote, and a trade
			// at it uses the tick rule.
			if (ReferenceEquals(currentAsk, currentBid))
				if (last > currentAsk.Price)
					tickType = TickType.Up;
				else if (last < currentBid.Price)
					tickType = TickType.Down;
				else if (currentLast == null)
					tickType = TickType.Neutral;
				else
					if (last > currentLast.Price)
						tickType = TickType.Up;
					else if (last < currentLast.Price)
						tickType = TickType.Down;
					else
						tickType = currentLast.LastLast.TickType;
			else
				if (last >= currentAsk.Price)
					tickType = TickType.Up;
				else if (last <= currentBid.Price)
					tickType = TickType.Down;
				else if (isCurrency)
					if (currentLast == null)
						tickType = TickType.Neutral;
					else
						if (last > currentLast.Price)
							tickType = TickType.Up;
						else if (last < currentLast.Price)
							tickType = TickType.Down;
						else
							tickType = currentLast.LastLast.TickType;
				else
					tickType = TickType.Neutral;
			}

		return tickType;
		}


	//----------------------------
	internal bool IsBackFillInstance { get; private set; }

	/// <summary>
	/// Forces the tick rule in getLastTickType even when both ask and bid are known.
	/// </summary>
	internal bool UseUptickDowntick { get; set; }


	//----------------------------
	
	internal Bars Bars { get; private set; }

	//--------
	private long filterSize;

	/// <summary>
	/// Setting the same value does nothing. Otherwise the value is checked, pushed to every row
	/// including rows outside the window, and every marker strategy is then re-applied to all rows.
	/// </summary>
	internal long FilterSize
		{
		get { return filterSize; }

		set
			{
			if (filterSize == value)
				return;

			if (value < 2)
				throw new ArgumentOutOfRangeException("FilterSize", value, "MarketDataManager.FilterSize must be >= 2.");

			filterSize = value;

			foreach (IaRow iaRow in unlimitedIa.Values)
				iaRow.FilterSize = value;

			priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
			}
		}

	//--------
	private	bool useAggregation;

	/// <summary>
	/// Same pattern as FilterSize: a change is copied into each row's three volume views, and
	/// markers are then re-applied.
	/// </summary>
	public bool UseAggregation
		{
		get { return useAggregation; }

		set
			{
			if (useAggregation == value)
				return;

			useAggregation = value;

			foreach (IaRow iaRow in unlimitedIa.Values)
				iaRow.UseAggregation = value;

			priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
			}
		}

	//--------
	private	AbsorbedVolumePolicy absorbedVolumePolicy;

	/// <summary>
	/// Only each row's CumVolume receives the new policy here; rows created later take it in their
	/// constructors.
	/// </summary>
	internal AbsorbedVolumePolicy AbsorbedVolumePolicy
		{
		get { return absorbedVolumePolicy; }

		set
			{
			if (absorbedVolumePolicy == value)
				return;

			absorbedVolumePolicy = value;

			foreach (IaRow iaRow in unlimitedIa.Values)
				iaRow.CumVolume.AbsorbedVolumePolicy = value;

			priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
			}
		}


	//----------------------------
	internal IaRow CurrentAsk 			{ get { return currentAsk; } }						private	IaRow currentAsk;

	/// <summary>
	/// The current ask, bid and last rows are replaced only through insertIa in the Update methods
	/// and are nulled by Dispose. They can be the same row when prices coincide.
	/// </summary>
	internal IaRow CurrentBid 			{ get { return currentBid; } }						private	IaRow currentBid;

	internal IaRow CurrentLast			{ get { return currentLast; } }						private	IaRow currentLast;


	//--------
	internal IaRow NewestBuy			{ get; private set; }

	/// <summary>
	/// NewestBuy and NewestSell follow the latest up and down trades. The two delta-change
	/// properties follow the latest row whose ask or bid update booked a delta. None of them is
	/// cleared when rows leave the window.
	/// </summary>
	internal IaRow NewestSell			{ get; private set; }

	internal IaRow NewestAskDeltaChange	{ get; private set; }

	internal IaRow NewestBidDeltaChange	{ get; private set; }


	//----------------------------
	private	SortedPrices<IaRow>	unlimitedIa;

	/// <summary>
	/// Every row ever created, sorted by price, including rows outside the window; the window
	/// bounds are what restrict the other queries.
	/// </summary>
	internal IList<IaRow> UnlimitedIa																{ get { return unlimitedIa.Values; } }

	internal IEnumerator<IaRow> GetUnlimitedIaRangeEnumerator(double min, double max)				{ return unlimitedIa.GetRangeEnumerator(min, max); }

	/// <summary>
	/// Enumerates only the window. With an empty window the sentinels are passed as the range.
	/// </summary>
	internal IEnumerator<IaRow> GetUnlimitedIaRangeEnumerator()										{ return unlimitedIa.GetRangeEnumerator(iaMin, iaMax); }

	//--------
	internal void GetIaRangeMinMax(out double min, out double max)									{ min = iaMin; max = iaMax; }

	internal IaRow IaRangeHigh
		{
		get
			{
			return iaMax == double.MinValue ? null : unlimitedIa[iaMax];
			}
		}

	internal IaRow IaRangeLow
		{
		get
			{
			return iaMin == double.MaxValue ? null : unlimitedIa[iaMin];
			}
		}

	internal IaRow IaNextTick(double price)															{ return unlimitedIa.NextTick(price); }	// no NESW in C#

	internal IaRow IaPriorTick(double price)														{ return unlimitedIa.PriorTick(price); }	// no NESW in C#

	internal bool TryGetIaPrice(double price, out IaRow iaRow)										{ return unlimitedIa.TryGetValue(price, out iaRow); }


	//--------
	private int iaRange;

	/// <summary>
	/// A negative value throws and an equal one does nothing. With no rows the window is emptied,
	/// and with 0 it spans all rows. Otherwise, if the span exceeds the new range, the side with
	/// more room beyond the current prices shrinks first, the other side is fitted next without
	/// cutting a current price, and trimIaRange finishes. Example with tick 1 and range 5: window
	/// 90 to 110, bid 99, ask and last 100; 10 above beats 9 below, so iaMax becomes 100 and iaMin
	/// becomes 96.
	/// </summary>
	internal int IaRange
		{
		get { return iaRange; }

		set
			{
			if (iaRange == value)
				return;

			if (value < 0)
				throw new ArgumentOutOfRangeException("IaRange", value, "MarketDataManager.IaRange: value must be >= 0.");

			iaRange = value;

			if (unlimitedIa.Count == 0)
				{
				iaMax = double.MinValue;
				iaMin = double.MaxValue;
				return;
				}

			if (iaRange == 0)
				{
				iaMax = unlimitedIa.Highest.Price;
				iaMin = unlimitedIa.Lowest.Price;
				return;
				}

			if (unlimitedIa.Count > iaRange)							// There's more IAs than desired range - if not, then there's no trimming.
				if (PriceUtil.ToTicks(Bars, iaMax - iaMin) + 1 > iaRange)
					{
					double newBidMin, newAskMax;

					findIaBidAskRange(out newBidMin, out newAskMax);

					if (iaMax - newAskMax > newBidMin - iaMin)
						{
						iaMax = Math.Max(newAskMax, PriceUtil.AddTicks(Bars, iaMin, iaRange - 1));
						iaMin = Math.Min(newBidMin, PriceUtil.SubtractTicks(Bars, iaMax, iaRange - 1));
						}
					else
						{
						iaMin = Math.Min(newBidMin, PriceUtil.SubtractTicks(Bars, iaMax, iaRange - 1));
						iaMax = Math.Max(newAskMax, PriceUtil.AddTicks(Bars, iaMin, iaRange - 1));
						}

					trimIaRange();
					}
			}
		}


	//----------------------------
	internal CumVolumesView CreateCumVolumesSortedPricesView()		{ return new CumVolumesView(this); }														// view includes all if minIndex = -1 && maxIndex = -1

	/// <summary>
	/// Sums down (sell) and up (buy) cumulative volume over rows inside the window only. Rows are
	/// walked in ascending price, so the loop stops at the first row above iaMax. filtered selects
	/// the Volume overload that takes the extra true argument. An empty window leaves both totals
	/// at 0.
	/// </summary>
	internal void GetCumVolumeTotals(bool filtered, out long totalCumSellVolume, out long totalCumBuyVolume)
		{
		totalCumSellVolume = 0;
		totalCumBuyVolume = 0;

		if (iaMin == double.MaxValue)
			return;

		if (filtered)
			foreach (IaRow ia in unlimitedIa.Values)
				{
				if (ia.Price < iaMin)
					continue;

				if (ia.Price > iaMax)
					break;

				totalCumSellVolume += ia.CumVolume.Volume(TickType.Down, true);
				totalCumBuyVolume += ia.CumVolume.Volume(TickType.Up, true);
				}
		else
			foreach (IaRow ia in unlimitedIa.Values)
				{
				if (ia.Price < iaMin)
					continue;

				if (ia.Price > iaMax)
					break;

				totalCumSellVolume += ia.CumVolume.Volume(TickType.Down);
				totalCumBuyVolume += ia.CumVolume.Volume(TickType.Up);
				}
		}

	/// <summary>
	/// Averages the displayed depth of up to depthPerSide levels on each chosen side, by position
	/// in the sorted rows: the bid row and rows below it, the ask row and rows above it. Example:
	/// bid at index 10, ask at 11 and depth 3 give indexes 8 to 13, three bid and three ask
	/// volumes, count 6. If no side applies, the loop is skipped and 0 is returned. The mean is
	/// rounded with Math.Round's default to-even rule for midpoints.
	/// </summary>
	internal long GetAverageAskBidVolume(int depthPerSide, bool includeBidSide, bool includeAskSide)
		{
		int start = int.MaxValue;
		int end = int.MinValue;

		int leftSideMax = int.MinValue;
		int rightSideMin = int.MaxValue;

		if (includeBidSide && currentBid != null)
			{
			leftSideMax = unlimitedIa.IndexOfValue(currentBid);
			end = leftSideMax;
			start = Math.Max(0, end - (depthPerSide - 1));
			}

		if (includeAskSide && currentAsk != null)
			{
			rightSideMin = unlimitedIa.IndexOfValue(currentAsk);
			end = Math.Min(unlimitedIa.Count - 1, rightSideMin + (depthPerSide - 1));
			if (start == int.MaxValue)
				start = rightSideMin;
			}

		
		double sum = 0;
		double count = 0;

		for (int i = start; i <= end; ++i)
			{
			if (i <= leftSideMax)
				{
				sum += unlimitedIa.GetValueAt(i).Volume(false);
				count += 1;
				}
			
			if (i >= rightSideMin)
				{
				sum += unlimitedIa.GetValueAt(i).Volume(true);
				count += 1;
				}
			}

		if (count == 0)
			return 0;

		return (long) Math.Round(sum / count);
		}



	/// <summary>
	/// Rebuilds every row's cumulative volume from another sorted price set; empty input changes
	/// nothing. The window widens to cover that set, and a positive iaRange is raised directly,
	/// bypassing its setter, so nothing is cut. Example: tick 0.25, range 10, window 100.00 to
	/// 102.25 and data 99.00 to 101.00 give a window of 99.00 to 102.25, which is 13 ticks plus
	/// one, so the range becomes 14. Rows are then filled across the window and cumulative volumes
	/// are cleared, replayed and rebased before trimming.
	/// </summary>
	internal void RewindCumVolumes<TParent, TPrice>(ISortedPrices<TPrice> sortedPrices) where TPrice : PriceDataChild<TParent, TPrice> where TParent : ISortedPrices<TPrice>, IAggregatingFilteredDeltaParent<TPrice>
		{
		if (sortedPrices.Count == 0)
			return;

		iaMin = Math.Min(iaMin, sortedPrices.Lowest.Price);
		iaMax = Math.Max(iaMax, sortedPrices.Highest.Price);

		if (iaRange > 0)
			iaRange = Math.Max(iaRange, PriceUtil.ToTicks(Bars, iaMax - iaMin) + 1);

		unlimitedIa.FillRange(iaMin, iaMax);

		// The begin pass clears every row, not only rows in the window, while the cached deltas
		// keep their pending gains. The end pass then rebases them so that the replayed volume
		// does not show up as new activity.
		foreach (IaRow ia in unlimitedIa.Values)
			ia.CumVolume.BeginEndRewind(true);


		IaRow iaRow;

		foreach (TPrice pdc in sortedPrices)
			if (unlimitedIa.TryGetValue(pdc.Price, out iaRow))
				iaRow.CumVolume.AddRewindVolume<TParent, TPrice>(pdc);


		foreach (IaRow ia in unlimitedIa.Values)
			ia.CumVolume.BeginEndRewind(false);


		trimIaRange();

		priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
		}

	/// <summary>
	/// Clears the ask-side transient state of every row, and its cumulative up volume when resetCum
	/// is true, then trims the window because rows may now be idle.
	/// </summary>
	internal void ResetIaAskBuy(bool resetCum)
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			iaRow.ClearTransientState(true, resetCum);

		trimIaRange();

		priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
		}

	/// <summary>
	/// Bid-side twin of ResetIaAskBuy.
	/// </summary>
	internal void ResetIaBidSell(bool resetCum)
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			iaRow.ClearTransientState(false, resetCum);
		
		trimIaRange();

		priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
		}

	/// <summary>
	/// Clears only trade volume and, unlike the other resets, leaves the window and markers
	/// untouched.
	/// </summary>
	internal void ResetIaTradeVolumes()
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			iaRow.TradeVolume.Clear();
		}

	internal void ResetIaCumVolumes()
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			iaRow.CumVolume.Clear();

		trimIaRange();

		priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
		}

	/// <summary>
	/// Resets rows strictly above the current ask. With resetCum only their cumulative volume is
	/// cleared; otherwise the transient state of both sides is cleared without cumulative volume.
	/// The whole list is scanned because the qualifying rows sit at the top. Does nothing before
	/// the first ask.
	/// </summary>
	internal void ResetIaAboveAsk(bool resetCum)
		{
		if (currentAsk == null)
			return;

		foreach (IaRow iaRow in unlimitedIa.Values)
			if (iaRow.Price > currentAsk.Price)
				if (resetCum)
					iaRow.CumVolume.Clear();
				else
					{
					iaRow.ClearTransientState(false, false);
					iaRow.ClearTransientState(true, false);
					}

		trimIaRange();

		priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
		}

	/// <summary>
	/// Resets rows strictly below the current bid; because rows are in ascending order, the scan
	/// stops at the bid.
	/// </summary>
	internal void ResetIaBelowBid(bool resetCum)
		{
		if (currentBid == null)
			return;

		foreach (IaRow iaRow in unlimitedIa.Values)
			{
			if (iaRow.Price >= currentBid.Price)
				break;

			if (resetCum)
				iaRow.CumVolume.Clear();
			else
				{
				iaRow.ClearTransientState(false, false);
				iaRow.ClearTransientState(true, false);
				}
			}

		trimIaRange();
		
		priceMarkerHelper.UpdateMarkersOnAllTargetsAllStrategies();
		}

	/// <summary>
	/// Shrinks the window to the span of the current ask, bid and last, plus any row inside the
	/// window that still has a nonzero delta or any inside or cumulative volume. Idle rows at
	/// either edge drop out, and everything outside is cleared. Example: window 95 to 105, bid 99,
	/// ask 100, and only row 97 has volume gives a new window of 97 to 100. With no current prices
	/// and no active rows, the bounds stay as they are.
	/// </summary>
	private void trimIaRange()
		{
		if (iaMin == double.MaxValue)
			return;

		double min;
		double max;
		findIaBidAskRange(out min, out max);

		
		foreach (IaRow iaRow in unlimitedIa.Values)
			{
			if (iaRow.Price < iaMin)
				continue;

			if (iaRow.Price > iaMax)
				break;

			// Volumes are read under AbsorbedVolumePolicy.None whatever the manager's setting, so
			// the activity test does not depend on that policy.
			if (	   iaRow.Delta(false) != 0
					|| iaRow.InsideVolume.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) > 0 
					|| iaRow.CumVolume.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None) > 0 
					|| iaRow.CumVolume.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) > 0 
					|| iaRow.InsideVolume.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None) > 0 
					|| iaRow.Delta(true) != 0
				)
				{
				min = Math.Min(min, iaRow.Price);
				max = Math.Max(max, iaRow.Price);
				}
			}


		if (min != double.MaxValue)
			iaMin = min;

		if (max != double.MinValue)
			iaMax = max;

		clearTransientOutsideMinMax();
		}

	/// <summary>
	/// Clears both sides, cumulative volume included, of every row outside the window, so those
	/// rows carry no old delta or trap state if the window reaches them again.
	/// </summary>
	private void clearTransientOutsideMinMax()
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			if (iaRow.Price < iaMin || iaRow.Price > iaMax)
				{
				iaRow.ClearTransientState(true, true);
				iaRow.ClearTransientState(false, true);
				}
		}

	/// <summary>
	/// Span of whichever of ask, bid and last exist. It stays at the MaxValue/MinValue sentinels if
	/// none do, which the Math.Min and Math.Max calls in insertIa then ignore.
	/// </summary>
	private void findIaBidAskRange(out double low, out double high)
		{
		low = double.MaxValue;
		high = double.MinValue;

		if (currentAsk != null)
			{
			low = currentAsk.Price;
			high = currentAsk.Price;
			}

		if (currentBid != null)
			{
			low = Math.Min(low, currentBid.Price);
			high = Math.Max(high, currentBid.Price);
			}

		if (currentLast != null)
			{
			low = Math.Min(low, currentLast.Price);
			high = Math.Max(high, currentLast.Price);
			}

		}
	
	internal void ResetAllTimeDeltas()
		{
		foreach (IaRow ia in unlimitedIa.Values)
			ia.ResetAllTimeDeltas();
		}


	//----------------------------
	internal bool IaAcceptedDeltasReadjustOnLiftsLowers				{ get;	set; }
	internal bool IaDeltasAwaitAcceptance							{ get;	set; }
	internal bool IaDeltasReadjustOnLiftsLowers						{ get;	set; }

	/// <summary>
	/// Read by every row's ActivityResetStale on each update. Values outside 0 to 2 throw, and the
	/// field starts at 1.
	/// </summary>
	internal int IaAutoResetPolicy
		{
		get { return iaResetPolicy; }
		set
			{
			if (value < 0 || value > 2)
				throw new ArgumentOutOfRangeException("IaAutoResetPolicy", value, "MarketDataManager.IaResetPolicy: must be >= 0 <= 2.");

			iaResetPolicy = value;
			}
		}

	internal long IaAutoResetTimeoutMsecs
		{
		get { return iaResetTimeoutMsecs; }
		set
			{
			if (value <= 0)
				throw new ArgumentOutOfRangeException("IaResetTimeoutMsecs", value, "MarketDataManager.IaResetTimeoutMsecs: must be > 0.");

			iaResetTimeoutMsecs = value;
			}
		}

	/// <summary>
	/// Used only with policy 2: when true, a timed reset also needs the side to be consumed or
	/// pulled.
	/// </summary>
	internal bool IaAutoResetOnlyAfterConsumedOrPulled								{ get;	set; }


	//--------
	internal interface ITrappedStrategy
		{
		/// <summary>
		/// Returns whether the given side of the row is trapped and reports the thresholds and
		/// volumes behind the decision, which setTrapped copies into TrappedChangedEventArgs.
		/// </summary>
		bool IsTrapped(IaRow row, bool ask, out long deltaAlertLevel, out long deltaVolume, out long buySellVolumeAlertLevel, out long buySellVolume);
		}
	
	internal ITrappedStrategy TrappedStrategy			{ get;	set; }
	
	/// <summary>
	/// Re-evaluates both sides of each row inside the window. The returned event args are
	/// discarded, so flags can change here without raising any TrappedChanged event.
	/// </summary>
	internal void UpdateAllTraps()
		{
		foreach (IaRow ia in unlimitedIa.Values)
			{
			if (ia.Price < iaMin)
				continue;

			if (ia.Price > iaMax)
				break;

			setTrapped(ia, true);
			setTrapped(ia, false);
			}
		}

	
	//----------------------------
	private		MarkerStrategyProviderHelper<PriceMarkers, IaRow, IPriceMarkerStrategyType>	priceMarkerHelper;

	public MarkerStrategy<PriceMarkers, IaRow, IPriceMarkerStrategyType> GetMarkerStrategy(IPriceMarkerStrategyType strategyType)
		{ return priceMarkerHelper.GetMarkerStrategy(strategyType); }

	public void SetMarkerStrategy(IPriceMarkerStrategyType strategyType, MarkerStrategy<PriceMarkers, IaRow, IPriceMarkerStrategyType> strategy)
		{ priceMarkerHelper.SetMarkerStrategy(strategyType, strategy); }

	/// <summary>
	/// Applies a strategy to every row, inside the window or not, using TickType.Total.
	/// </summary>
	private void onUpdateStrategyOnAllTargetsImpl(MarkerStrategy<PriceMarkers, IaRow, IPriceMarkerStrategyType> strategy)
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			strategy.UpdateMarkersFor(iaRow, TickType.Total);
		}

	private void onClearStrategyOnAllTargetsImpl(MarkerStrategy<PriceMarkers, IaRow, IPriceMarkerStrategyType> strategy)
		{
		foreach (IaRow iaRow in unlimitedIa.Values)
			strategy.ClearMarkersFor(iaRow);
		}


	//----------------------------
	public void ExchangeManagedLogger(ManagedLogger managedLogger)		{ logger = managedLogger; }

	internal	ManagedLogger Logger														{ get { return logger; } }

	internal	void Log(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message) 	{ logger.Log(logLevel, ex, message); }

	internal	void Log(ManagedLogger.LogLevel logLevel, params object[] message)					{ logger.Log(logLevel, message); }

	internal	void LogAndPrint(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message)	{ logger.LogAndPrint(logLevel, ex, message); }

	internal	void LogAndPrint(ManagedLogger.LogLevel logLevel, params object[] message)			{ logger.LogAndPrint(logLevel, message); }

	internal	void Print(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message)	{ logger.Print(logLevel, ex, message); }

	internal	void Print(ManagedLogger.LogLevel logLevel, params object[] message)				{ logger.Print(logLevel, message); }
	

	//----------------------------
	internal	class NextPriceEventArgs : MarketDataTypeEventArgs
		{
		/// <summary>
		/// The next-price fields start unset at 0 and false. InitialDepth is the depth when the
		/// level was first quoted or first quoted again after a consume or pull. FirstAcceptedDepth
		/// is the depth just before the first trade that hit the level while it was not yet
		/// accepted.
		/// </summary>
		protected			NextPriceEventArgs(MarketDataType marketDataType, double price, long initialDepth, long firstAcceptedDepth)
			: base (marketDataType, price)
			{
			NextPriceUpDown = 0;
			NextPriceSpread = false;

			InitialDepth = initialDepth;
			FirstAcceptedDepth = firstAcceptedDepth;
			}

		protected			NextPriceEventArgs(MarketDataType marketDataType, double price, long initialDepth, long firstAcceptedDepth, DateTime createdAt)
			: base (marketDataType, price, createdAt)
			{
			NextPriceUpDown = 0;
			NextPriceSpread = false;

			InitialDepth = initialDepth;
			FirstAcceptedDepth = firstAcceptedDepth;
			}

		
		/// <summary>
		/// Set once: later calls are ignored, so the first price seen after the event decides.
		/// nextPriceUpDown is a CompareTo result of -1, 0 or 1. For example, a consumed ask at
		/// 100.00 followed by an ask at 100.50, with tick 0.25, records 1 and spread true.
		/// </summary>
		internal			void												SetNextPrice(int nextPriceUpDown, bool wasSpread)
			{
			if (NextPriceSet)
				return;

			NextPriceUpDown = nextPriceUpDown;
			NextPriceSpread = wasSpread;

			NextPriceSet = true;
			}

		internal			bool												NextPriceSet							{ get; private set; }
		internal			int													NextPriceUpDown							{ get; private set; }
		internal			bool												NextPriceSpread							{ get; private set; }

		internal			long												InitialDepth							{ get; private set; }

		internal			long												FirstAcceptedDepth						{ get; private set; }
		}



	//----

	internal class AskBidConsumedEventArgs : NextPriceEventArgs
		{
		
		internal			AskBidConsumedEventArgs(MarketDataType marketDataType, double price, long initialDepth, long firstAcceptedDepth)
			: base (marketDataType, price, initialDepth, firstAcceptedDepth)
			{}

		internal			AskBidConsumedEventArgs(MarketDataType marketDataType, double price, long initialDepth, long firstAcceptedDepth, DateTime createdAt)
			: base (marketDataType, price, initialDepth, firstAcceptedDepth, createdAt)
			{}
		}


	//----

	internal class AskBidPulledEventArgs : NextPriceEventArgs
		{
		
		/// <summary>
		/// In UpdateAsk and UpdateBid a pulled ask has always moved up and a pulled bid down, so
		/// the direction is fixed at construction, and the set-once rule turns any later
		/// SetNextPrice into a no-op.
		/// </summary>
		internal			AskBidPulledEventArgs(MarketDataType marketDataType, double price, long volume, long initialDepth, long firstAcceptedDepth, bool nextPriceSpread)
			: base (marketDataType, price, initialDepth, firstAcceptedDepth)
			{
			Volume = volume;

			SetNextPrice(marketDataType == MarketDataType.Ask ? 1 : -1, nextPriceSpread);
			}

		internal			long												Volume									{ get; private set; }
		}



	//----

	internal class AskBidLiftLowerEventArgs : MarketDataTypeEventArgs
		{
		
		internal			AskBidLiftLowerEventArgs(MarketDataType marketDataType, double price, bool lifted)
			: base (marketDataType, price)
			{
			Lifted = lifted;
			}

		internal			bool												Lifted									{ get; private set; }
		}



	//----

	internal class TrappedChangedEventArgs : MarketDataTypeEventArgs
		{
		/// <summary>
		/// Snapshots both trap flags of the row at creation, so handlers see the state of that
		/// moment even if the row changes later.
		/// </summary>
		internal			TrappedChangedEventArgs(IaRow iaRow, MarketDataType marketDataType, long deltaAlertLevel, long deltaVolume, long buySellVolumeAlertLevel, long buySellVolume, int barsCount)
			: base(marketDataType, iaRow.Price)
			{
			isTrappedAsk = iaRow.IsTrapped(true);
			isTrappedBid = iaRow.IsTrapped(false);

			DeltaAlertLevel = deltaAlertLevel;
			DeltaVolume = deltaVolume;
			BuySellVolumeAlertLevel = buySellVolumeAlertLevel;
			BuySellVolume = buySellVolume;
			BarsCount = barsCount;
			}

		internal bool IsTrapped(bool ask)
			{
			return ask ? isTrappedAsk : isTrappedBid;
			}

		internal long DeltaAlertLevel { get; private set; }

		internal long DeltaVolume { get; private set; }

		internal long BuySellVolumeAlertLevel { get; private set; }

		internal long BuySellVolume { get; private set; }

		internal int BarsCount { get; private set; }

		private		bool							isTrappedAsk;
		private		bool							isTrappedBid;
		}



	//----------------------------
	internal class IaRow : IMarkable<PriceMarkers, IaRow, IPriceMarkerStrategyType>
		{

		/// <summary>
		/// CumVolume has to exist before the CachedDelta objects, because each one takes its
		/// starting baseline from the row's cumulative volume in its constructor. The composite for
		/// this price comes from the parent's producer.
		/// </summary>
		internal															IaRow(MarketDataManager parent, double price)
			{
			Parent = parent;

			Price = price;

			LastLast = new AggregatingTick();

			ofComposite = parent.OfCompositeProducer.GetOfCompositeForLevel1(price);

			CumVolume = new CumVolumeImpl(this);

			InsideVolume = new InsideVolumeImpl(this);

			TradeVolume = new TradeVolumeImpl(this);

			askDeltaCached = new CachedDelta(true, this);
			bidDeltaCached = new CachedDelta(false, this);

			acceptedAskDeltaCached = new CachedDelta(true, this);
			acceptedBidDeltaCached = new CachedDelta(false, this);

			strictAskDeltaCached = new CachedDelta(true, this);
			strictBidDeltaCached = new CachedDelta(false, this);
			}

		//----------------------------
		internal	bool										UpdateAsk(long volume)
			{
			// Books a new displayed ask depth. Strict and all-time deltas take every depth change
			// after the first update. The accepted delta takes a change only after a buy hit this
			// level, and not on a price-move arrival when the parent asks for that. The first
			// update after a consume or pull instead caches and zeroes the strict and accepted
			// deltas and starts a new initial depth. Returns true only when askDelta changed; for
			// example, depth 50 then 65 after a buy adds 15.
			DateTime now = DateTime.Now;

			if (!IsAsk)
				{
				IsAsk = true;
				wasAskLiftLower = true;
				}

			// Checked before the consumed and pulled flags are cleared below, because policy 1
			// keys on those flags; checking later would stop those resets from firing.
			bool activityResetStale = ActivityResetStale(true, now);

			if (!isConsumedAsk && !isPulledAsk)		// Normal update, not after Consumed or Pulled - delta equals cumulative change, but only notify if delta actually changed
				{
				// The first ever ask update at this price only records the initial depth, since
				// there is no earlier depth to compare against.
				if (lastAskUpdateTime != default(DateTime))
					{
					strictAskDelta += volume - askVolume;
					allTimeAskDelta += volume - askVolume;

					if (buyUpdated)
						if (!wasAskLiftLower || !Parent.IaAcceptedDeltasReadjustOnLiftsLowers)
							acceptedAskDelta += volume - askVolume;

					ofComposite.UpdateUpdateCount(true);
					}
				else
					initialAskDepth = volume;
				}
			else
				{
				isConsumedAsk = false;
				isPulledAsk = false;

				strictAskDeltaCached.Capture(strictAskDelta);
				acceptedAskDeltaCached.Capture(acceptedAskDelta);

				strictAskDelta = 0;			// After Consumed or Pulled, accumulation takes a fresh start
				acceptedAskDelta = 0;
				acceptedAbsorbedOffers = 0;

				initialAskDepth = volume;
				}


			bool ret;
			// A stale side is reset instead of booking a delta on this update. Otherwise the delta
			// needs acceptance by a buy unless the parent turns off waiting, is skipped on a
			// price-move arrival when readjusting is on, and needs an earlier update with a
			// different depth.
			if (activityResetStale)
				{
				resetActivity(true, now);
				ret = false;
				}
			else
				if (!Parent.IaDeltasAwaitAcceptance || buyUpdated)
					if (!wasAskLiftLower || !Parent.IaDeltasReadjustOnLiftsLowers)
						if (lastAskUpdateTime != default(DateTime) && volume != askVolume)			// Don't create delta IaRow after lift to new price or only because of county change
							{
							lastAskDeltaChange = volume - askVolume;
							askDelta += lastAskDeltaChange;

							maxAskDeltaChange = Math.Max(maxAskDeltaChange, Math.Abs(lastAskDeltaChange));

							lastAskDeltaChangeTime = now;

							ret = true;
							}
						else
							ret = false;
					else
						ret = false;
				else
					ret = false;

			// Depth, the lift flag and the update time are stored whatever branch ran, so the next
			// update compares against this one.
			askVolume = volume;

			wasAskLiftLower = false;

			lastAskUpdateTime = now;

			return ret;
			}	

		/// <summary>
		/// Bid twin of UpdateAsk, with sells accepting the level.
		/// </summary>
		internal	bool										UpdateBid(long volume)
			{
			DateTime now = DateTime.Now;

			if (!IsBid)
				{
				IsBid = true;
				wasBidLiftLower = true;
				}

			bool activityResetStale = ActivityResetStale(false, now);

			if (!isConsumedBid && !isPulledBid)		// Normal update, not after Consumed or Pulled - delta equals cumulative change, but only notify if delta actually changed
				{
				if (lastBidUpdateTime != default(DateTime))
					{
					strictBidDelta += volume - bidVolume;
					allTimeBidDelta += volume - bidVolume;

					if (sellUpdated)
						if (!wasBidLiftLower || !Parent.IaAcceptedDeltasReadjustOnLiftsLowers)
							acceptedBidDelta += volume - bidVolume;

					ofComposite.UpdateUpdateCount(false);
					}
				else
					initialBidDepth = volume;
				}
			else
				{
				isConsumedBid = false;
				isPulledBid = false;

				strictBidDeltaCached.Capture(strictBidDelta);
				acceptedBidDeltaCached.Capture(acceptedBidDelta);

				strictBidDelta = 0;			// After Consumed or Pulled, accumulation takes a fresh start
				acceptedBidDelta = 0;
				acceptedAbsorbedBids = 0;

				initialBidDepth = volume;
				}


			bool ret;
			if (activityResetStale)
				{
				resetActivity(false, now);
				ret = false;
				}
			else
				if (!Parent.IaDeltasAwaitAcceptance || sellUpdated)
					if (!wasBidLiftLower || !Parent.IaDeltasReadjustOnLiftsLowers)
						if (lastBidUpdateTime != default(DateTime) && volume != bidVolume)			// Don't create delta IaRow after lift to new price or only because of county change
							{
							lastBidDeltaChange = volume - bidVolume;
							bidDelta += lastBidDeltaChange;

							maxBidDeltaChange = Math.Max(maxBidDeltaChange, Math.Abs(lastBidDeltaChange));

							lastBidDeltaChangeTime = now;

							ret = true;
							}
						else
							ret = false;
					else
						ret = false;
				else
					ret = false;

			bidVolume = volume;

			wasBidLiftLower = false;

			lastBidUpdateTime = now;

			return ret;
			}	

		/// <summary>
		/// Applies one trade at this price. A neutral trade only refreshes LastLast and its time
		/// and returns false before touching the volume views. Up trades eat into ask depth and
		/// down trades into bid depth, and the method returns true when that depth reached zero and
		/// marked the side consumed.
		/// </summary>
		internal	bool										UpdateLast(TickType tickType, DateTime time, long volume, AggregatingTick aggregatingTick)
			{
			IsLast = true;

			switch (tickType)
				{
				case TickType.Neutral :
					aggregatingTick.UpdateLast(tickType, time, Price, volume, 0);
					LastLast.SetFromAggregatingTick(aggregatingTick);

					lastNeutralLastTime = DateTime.Now;

					return false;

				default :
					bool ret;
					DateTime now = DateTime.Now;

					switch (tickType)
						{
						case TickType.Up :
							bool activityResetStale = ActivityResetStale(true, now);

							long activitySinceResetVolumeConsumed = 0;

							// Only a level that has had an ask quote has depth to eat. Otherwise
							// the buy just drops acceptance, but it is still added to the volume
							// views.
							if (lastAskUpdateTime != default(DateTime))
								{
								isPulledAsk = false;

								// The first buy since acceptance was dropped records the depth it
								// hit as the accepted initial depth and reports it to the
								// composite.
								if (!buyUpdated)
									{
									acceptedAskDeltaInitialDepth = askVolume;
									ofComposite.UpdateInitialAcceptedDepth(true, acceptedAskDeltaInitialDepth);
									}

								askVolume -= volume;
								
								// Depth at or below zero means consumed. Any overshoot is hidden
								// size: depth 20 and a 30-lot buy leave -10, so 10 is added to
								// every ask delta as a positive change and depth is set to 0.
								if (askVolume <= 0)
									{
									isConsumedAsk = true;
									lastAskConsumedEventArgs = new AskBidConsumedEventArgs(MarketDataType.Ask, Price, initialAskDepth, acceptedAskDeltaInitialDepth, now);

									buyUpdated = false;

									ret = true;

									if (askVolume < 0)
										{
										lastAskDeltaChange = Math.Abs(askVolume);

										allTimeAskDelta += lastAskDeltaChange;
										strictAskDelta += lastAskDeltaChange;
										acceptedAskDelta += lastAskDeltaChange;
										askDelta += lastAskDeltaChange;

										if (lastAskDeltaChange > maxAskDeltaChange)
											maxAskDeltaChange = lastAskDeltaChange;

										lastAskDeltaChangeTime = now;

										askVolume = 0;

										ofComposite.UpdateUpdateCount(true);
										}
									}
								else
									{
									isConsumedAsk = false;

									buyUpdated = true;

									ret = false;
									}

								// Accepted delta beyond the remaining depth counts as absorbed,
								// and only the part not booked before goes into this tick.
								// Example: accepted 40, depth 25 and 5 already absorbed give 10
								// more, for a total of 15.
								if (acceptedAskDelta > askVolume)
									{
									activitySinceResetVolumeConsumed = Math.Max(0, acceptedAskDelta - askVolume - acceptedAbsorbedOffers);
									acceptedAbsorbedOffers = acceptedAbsorbedOffers + activitySinceResetVolumeConsumed;
									}

								if (askDelta > askVolume)
									absorbedOffers = askDelta - askVolume;
								}
							else
								{
								buyUpdated = false;

								ret = false;
								}

							aggregatingTick.UpdateLast(tickType, time, Price, volume, activitySinceResetVolumeConsumed);
							LastLast.SetFromAggregatingTick(aggregatingTick);

							lastBuyTime = now;

							// The stale reset runs after depth was updated and before the volume
							// views receive this tick at the end, so it clears older inside and
							// trade volume but keeps this trade.
							if (activityResetStale)
								resetActivity(true, now);
								
							break;

						case TickType.Down :
							bool bideActivityResetStale = ActivityResetStale(false, now);

							long bidActivitySinceResetVolumeConsumed = 0;

							if (lastBidUpdateTime != default(DateTime))
								{
								isPulledBid = false;

								if (!sellUpdated)
									{
									acceptedBidDeltaInitialDepth = bidVolume;
									ofComposite.UpdateInitialAcceptedDepth(false, acceptedBidDeltaInitialDepth);
									}

								bidVolume -= volume;
								
								if (bidVolume <= 0)
									{
									isConsumedBid = true;
									lastBidConsumedEventArgs = new AskBidConsumedEventArgs(MarketDataType.Bid, Price, initialBidDepth, acceptedBidDeltaInitialDepth, now);

									sellUpdated = false;

									ret = true;

									if (bidVolume < 0)
										{
										lastBidDeltaChange = Math.Abs(bidVolume);

										allTimeBidDelta += lastBidDeltaChange;
										strictBidDelta += lastBidDeltaChange;
										acceptedBidDelta += lastBidDeltaChange;
										bidDelta += lastBidDeltaChange;

										if (lastBidDeltaChange > maxBidDeltaChange)
											maxBidDeltaChange = lastBidDeltaChange;

										lastBidDeltaChangeTime = now;

										bidVolume = 0;

										ofComposite.UpdateUpdateCount(false);
										}
									}
								else
									{
									isConsumedBid = false;

									sellUpdated = true;

									ret = false;
									}

								if (acceptedBidDelta > bidVolume)
									{
									bidActivitySinceResetVolumeConsumed = Math.Max(0, acceptedBidDelta - bidVolume - acceptedAbsorbedBids);
									acceptedAbsorbedBids = acceptedAbsorbedBids + bidActivitySinceResetVolumeConsumed;
									}

								if (bidDelta > bidVolume)
									absorbedBids = bidDelta - bidVolume;
								}
							else
								{
								sellUpdated = false;

								ret = false;
								}

							aggregatingTick.UpdateLast(tickType, time, Price, volume, bidActivitySinceResetVolumeConsumed);
							LastLast.SetFromAggregatingTick(aggregatingTick);

							lastSellTime = now;

							if (bideActivityResetStale)
								resetActivity(false, now);

							break;

						default :
							ret = false;
							break;
						}

					CumVolume.AddTick(aggregatingTick);

					InsideVolume.AddTick(aggregatingTick);

					TradeVolume.AddTick(aggregatingTick);

					return ret;
				}
			}

		/// <summary>
		/// Closes one side's activity period. The current delta goes into the cached delta together
		/// with the cumulative volume since the last capture, then delta, absorption, change stats
		/// and inside and trade volume are zeroed. Unlike ClearTransientState, it keeps trap flags,
		/// cumulative volume and the all-time baseline.
		/// </summary>
		private				void										resetActivity(bool ask, DateTime now)
			{
			if (ask)
				{
				askDeltaCached.Capture(askDelta);
				askDelta = 0;
				absorbedOffers = 0;

				lastAskDeltaChange = 0;
				maxAskDeltaChange = 0;

				InsideVolume.Clear(TickType.Up);

				TradeVolume.Clear(TickType.Up);

				lastAskResetTime = now;
				}
			else
				{
				bidDeltaCached.Capture(bidDelta);
				bidDelta = 0;
				absorbedBids = 0;

				lastBidDeltaChange = 0;
				maxBidDeltaChange = 0;

				InsideVolume.Clear(TickType.Down);

				TradeVolume.Clear(TickType.Down);

				lastBidResetTime = now;
				}
			}

		/// <summary>
		/// Records that the level left with depth still shown. The remaining depth is always
		/// removed from the all-time delta, from the accepted delta under the same rules as
		/// UpdateAsk, and from askDelta when the level is accepted or waiting is off, except on a
		/// price-move arrival. Example: 30 left gives a change of -30. Depth goes to 0, the side is
		/// marked pulled, and acceptance is dropped.
		/// </summary>
		internal	void										Pull(bool ask, bool nextPriceSpread)
			{
			if (ask)
				{
				lastAskPulledEventArgs = new AskBidPulledEventArgs(MarketDataType.Ask, Price, askVolume, initialAskDepth, acceptedAskDeltaInitialDepth, nextPriceSpread);

				if (askVolume > 0)
					{
					allTimeAskDelta -= askVolume;

					if (buyUpdated)
						if (!wasAskLiftLower || !Parent.IaAcceptedDeltasReadjustOnLiftsLowers)
							acceptedAskDelta -= askVolume;

					if (buyUpdated || !Parent.IaDeltasAwaitAcceptance)
						if (!wasAskLiftLower || !Parent.IaDeltasReadjustOnLiftsLowers)
							{
							lastAskDeltaChange = -askVolume;
							askDelta -= askVolume;

							maxAskDeltaChange = Math.Max(maxAskDeltaChange, Math.Abs(lastAskDeltaChange));

							lastAskDeltaChangeTime = lastAskPulledEventArgs.CreatedAt;
							}
					}

				askVolume = 0;

				isPulledAsk = true;
				isConsumedAsk = false;

				buyUpdated = false;
				}
			else
				{
				lastBidPulledEventArgs = new AskBidPulledEventArgs(MarketDataType.Bid, Price, bidVolume, initialBidDepth, acceptedBidDeltaInitialDepth, nextPriceSpread);

				if (bidVolume > 0)
					{
					allTimeBidDelta -= bidVolume;

					if (sellUpdated)
						if (!wasBidLiftLower || !Parent.IaAcceptedDeltasReadjustOnLiftsLowers)
							acceptedBidDelta -= bidVolume;

					if (sellUpdated || !Parent.IaDeltasAwaitAcceptance)
						if (!wasBidLiftLower || !Parent.IaDeltasReadjustOnLiftsLowers)
							{
							lastBidDeltaChange = -bidVolume;
							bidDelta -= bidVolume;

							maxBidDeltaChange = Math.Max(maxBidDeltaChange, Math.Abs(lastBidDeltaChange));

							lastBidDeltaChangeTime = lastBidPulledEventArgs.CreatedAt;
							}
					}

				bidVolume = 0;

				isPulledBid = true;
				isConsumedBid = false;

				sellUpdated = false;
				}
			}

		
		/// <summary>
		/// Neighbour lookups use the parent's NextTick or PriorTick and return that row's inside
		/// volume, or null when there is no such row.
		/// </summary>
		internal	class InsideVolumeImpl : PriceDataBase
			{
			internal			InsideVolumeImpl(IaRow iaRow)
				: base(iaRow.Price, iaRow.Parent.FilterSize, iaRow.Parent.UseAggregation, iaRow.Parent.AbsorbedVolumePolicy)
				{ this.iaRow = iaRow; }

			public override IOfFilteredDelta GetPriceDirectlyAboveOrBelow(bool above)	{ IaRow iaRow = above ? this.iaRow.Parent.unlimitedIa.NextTick(Price) : this.iaRow.Parent.unlimitedIa.PriorTick(Price); return  iaRow == null ? null : iaRow.InsideVolume; }

			private				IaRow							iaRow;
			}

		/// <summary>
		/// Trade volume always uses AbsorbedVolumePolicy.None, whatever the manager's policy.
		/// </summary>
		internal	class TradeVolumeImpl : OfFilteredUpDownVolume
			{
			internal			TradeVolumeImpl(IaRow iaRow)
				: base(iaRow.Parent.FilterSize, iaRow.Parent.UseAggregation, AbsorbedVolumePolicy.None)
				{ this.iaRow = iaRow; }

			public override IOfFilteredDelta GetPriceDirectlyAboveOrBelow(bool above)	{ IaRow iaRow = above ? this.iaRow.Parent.unlimitedIa.NextTick(this.iaRow.Price) : this.iaRow.Parent.unlimitedIa.PriorTick(this.iaRow.Price); return  iaRow == null ? null : iaRow.TradeVolume; }

			/// <summary>
			/// A side marked by ClearWithNextUpdate is cleared just before the next tick of that
			/// side is added, so the old period stays visible until new trading starts. Only one
			/// side can match a given tick.
			/// </summary>
			internal override void AddTick(AggregatingTick aggregatingTick)
				{
				if (resetUp && aggregatingTick.TickType == TickType.Up)
					{
					Clear(TickType.Up);
					resetUp = false;
					}
				else if (resetDown && aggregatingTick.TickType == TickType.Down)
					{
					Clear(TickType.Down);
					resetDown = false;
					}

				base.AddTick(aggregatingTick);
				}

			internal			void										ClearWithNextUpdate(TickType tickType)
				{
				switch (tickType)
					{
					case TickType.Up :
						resetUp = true;
						break;

					case TickType.Down :
						resetDown = true;
						break;
					}
				}

			/// <summary>
			/// Explicit clears cancel any deferred clear, so a later tick does not clear a second
			/// time.
			/// </summary>
			internal override void												Clear()
				{
				resetUp = false;
				resetDown = false;
				
				base.Clear();
				}
				
			internal override void												Clear(TickType tickType)
				{
				if (tickType == TickType.Total)
					{
					Clear();
					return;
					}

				if (tickType == TickType.Up)
					resetUp = false;
				else if (tickType == TickType.Down)
					resetDown = false;

				base.Clear(tickType);
				}

			private IaRow													iaRow;

			private bool													resetUp;
			private bool													resetDown;
			}

		/// <summary>
		/// Each cumulative volume reports to the manager's private view as its parent.
		/// </summary>
		internal	class CumVolumeImpl : PriceDataChild<CumVolumesView, CumVolumeImpl>
			{
			internal			CumVolumeImpl(IaRow iaRow)
				: base(iaRow.Price, iaRow.Parent.FilterSize, iaRow.Parent.UseAggregation, iaRow.Parent.AbsorbedVolumePolicy)
				{
				this.iaRow = iaRow;
				Parent = iaRow.Parent.privateCumVolumesView;
				}

			public override IOfFilteredDelta GetPriceDirectlyAboveOrBelow(bool above)	{ IaRow iaRow = above ? this.iaRow.Parent.unlimitedIa.NextTick(Price) : this.iaRow.Parent.unlimitedIa.PriorTick(Price); return  iaRow == null ? null : iaRow.CumVolume; }

			private void													clearCachedDeltas(bool ask)
				{
				if (ask)
					{
					iaRow.askDeltaCached.OnCumVolumeClear();
					iaRow.acceptedAskDeltaCached.OnCumVolumeClear();
					iaRow.strictAskDeltaCached.OnCumVolumeClear();
					}
				else
					{
					iaRow.bidDeltaCached.OnCumVolumeClear();
					iaRow.acceptedBidDeltaCached.OnCumVolumeClear();
					iaRow.strictBidDeltaCached.OnCumVolumeClear();
					}
				}

			/// <summary>
			/// Begin clears the same way as Clear; end rebases the cached deltas after the replayed
			/// volume has been added.
			/// </summary>
			internal			void										BeginEndRewind(bool begin)
				{
				if (begin)
					Clear();
				else
					{
					iaRow.askDeltaCached.OnAfterCumVolumeRewind();
					iaRow.acceptedAskDeltaCached.OnAfterCumVolumeRewind();
					iaRow.strictAskDeltaCached.OnAfterCumVolumeRewind();

					iaRow.bidDeltaCached.OnAfterCumVolumeRewind();
					iaRow.acceptedBidDeltaCached.OnAfterCumVolumeRewind();
					iaRow.strictBidDeltaCached.OnAfterCumVolumeRewind();
					}
				}

			internal			void										AddRewindVolume<TParent, TPrice>(PriceDataChild<TParent, TPrice> priceDataChild) where TParent : ISortedPrices<TPrice>, IAggregatingFilteredDeltaParent<TPrice> where TPrice : PriceDataChild<TParent, TPrice>
				{ AddAllVolume(priceDataChild); }

			internal override void												Clear()
				{
				// Order matters: the cached deltas read the volume before base.Clear resets it, so
				// each can keep its gain since the last capture.
				clearCachedDeltas(true);
				clearCachedDeltas(false);

				base.Clear();
				}

			internal override void												Clear(TickType tickType)
				{
				if (tickType == TickType.Total)
					{
					Clear();
					return;
					}

				if (tickType == TickType.Up)
					clearCachedDeltas(true);
				else if (tickType == TickType.Down)
					clearCachedDeltas(false);

				base.Clear(tickType);
				}

			private IaRow													iaRow;
			}


		internal	interface ICachedDelta
			{
			long Delta { get; }
			long Volume { get; }
			}

		/// <summary>
		/// Snapshot of one side's delta plus the cumulative volume traded since the previous
		/// snapshot, tracked against a baseline in cumVolume. Capture sets Volume to the current
		/// reading minus the baseline and then moves the baseline to the current reading; baseline
		/// 100 and current 130 give 30.
		/// </summary>
		private class CachedDelta : ICachedDelta
			{
			internal			CachedDelta(bool ask, IaRow iaRow)
				{
				tickType = ask ? TickType.Up : TickType.Down;
				this.iaRow = iaRow;
				cumVolume = getCumVolume();
				}

			private long getCumVolume()						{ return iaRow.CumVolume.GetOfVolume(tickType, AbsorbedVolumePolicy.None); }					// Are there Volumes set outside IaRange? Buy/Sell - yes; Ask/Bid - no

			internal			void										Capture(long delta)
				{
				Delta = delta;
				Volume = getCumVolume() - cumVolume;
				cumVolume = getCumVolume();
				}

			/// <summary>
			/// Turns the baseline into the negative of the gain so far: baseline 100 and current
			/// 130 become -30, so a later Capture reports the later reading plus 30.
			/// </summary>
			internal			void										OnCumVolumeClear()
				{ cumVolume = -(getCumVolume() - cumVolume); }

			/// <summary>
			/// After a rewind adds volume R, the baseline becomes R minus the pending gain, so the
			/// replayed R is not counted. With -30 and R at 500 the baseline is 470, and a later
			/// reading of 520 captures 50, which is the 30 plus 20 new.
			/// </summary>
			internal			void										OnAfterCumVolumeRewind()
				{ cumVolume = getCumVolume() + cumVolume; }

			public				long										Delta									{ get; private set; }

			public				long										Volume									{ get; private set; }

			private				TickType									tickType;
			private				IaRow										iaRow;

			private				long										cumVolume;
			}


		public override string ToString()					{ return "IaRow[IsAsk=" + IsAsk + ",IsBid=" + IsBid + ",IsLast=" + IsLast + ",askVolume=" + askVolume + ",bidVolume=" + bidVolume + ",askDelta=" + askDelta + ",bidDelta=" + bidDelta + ",absorbedOffers=" + absorbedOffers + ",absorbedBids=" + absorbedBids + ",isConsumedAsk=" + isConsumedAsk + ",isConsumedBid=" + isConsumedBid + ",isPulledAsk=" + isPulledAsk + ",isPulledBid=" + isPulledBid + ",acceptedAskDelta" + acceptedAskDelta + ",acceptedBidDelta" + acceptedBidDelta + ",strictAskDelta" + strictAskDelta + ",strictBidDelta" + strictBidDelta + ",allTimeAskDelta=" + allTimeAskDelta + ",allTimeBidDelta=" + allTimeBidDelta + "]"; }

		//----------------------------
		internal	MarketDataManager											Parent { get; set; }

		internal	double														Price { get; private set; }

		/// <summary>
		/// Per-price composite from the parent's producer; the row feeds it depth-update counts and
		/// accepted initial depths.
		/// </summary>
		internal	ILevel1OfComposite											Level1OfComposite											{ get { return ofComposite; } }				private	Level1OfComposite	ofComposite;

		internal	CumVolumeImpl												CumVolume { get; private set; }

		internal	PriceDataBase												InsideVolume { get; private set; }

		internal	TradeVolumeImpl												TradeVolume { get; private set; }

		//----------------------------
		internal	bool														IsTrapped(bool ask)			{ return ask ? isTrappedAsk : isTrappedBid; }		private		bool isTrappedAsk;
		private		bool														isTrappedBid;
		//--------

		internal	bool														IsAsk { get; private set; }

		internal bool														IsBid { get; private set; }

		internal bool														IsLast { get; private set; }

		/// <summary>
		/// Displayed depth per side; a trade reduces it, and a consume or pull sets it to 0.
		/// </summary>
		internal long														Volume(bool ask)			{ return ask ? askVolume : bidVolume; }				private		long															askVolume;			private		long		bidVolume;
		internal long														InitialDepth(bool ask)		{ return ask ? initialAskDepth : initialBidDepth; }	private		long															initialAskDepth;	private		long		initialBidDepth;
		/// <summary>
		/// askDelta and bidDelta are the activity deltas that resetActivity and ClearTransientState
		/// clear; the strict, accepted and all-time deltas below follow other reset rules.
		/// </summary>
		internal long														Delta(bool ask)				{ return ask ? askDelta : bidDelta; }				private		long															askDelta;			private		long		bidDelta;
		internal ICachedDelta												DeltaCached(bool ask)		{ return ask ? askDeltaCached : bidDeltaCached; }	private		CachedDelta														askDeltaCached;		private		CachedDelta	bidDeltaCached;
		/// <summary>
		/// Accepted deltas count only depth changes after a trade hit the level, and restart after
		/// a consume or pull.
		/// </summary>
		internal long														AcceptedDelta(bool ask)		{ return ask ? acceptedAskDelta : acceptedBidDelta; }private		long															acceptedAskDelta;	private		long		acceptedBidDelta;
		internal ICachedDelta												AcceptedDeltaCached(bool ask){return ask ? acceptedAskDeltaCached : acceptedBidDeltaCached; }	private		CachedDelta							acceptedAskDeltaCached;		private		CachedDelta	acceptedBidDeltaCached;
		internal long														AcceptedDeltaInitialDepth(bool ask){return ask ? acceptedAskDeltaInitialDepth : acceptedBidDeltaInitialDepth; }	private		long															acceptedAskDeltaInitialDepth;	private		long		acceptedBidDeltaInitialDepth;
		/// <summary>
		/// Strict deltas count every depth change after the first update and restart after a
		/// consume or pull.
		/// </summary>
		internal long														StrictDelta(bool ask)		{ return ask ? strictAskDelta : strictBidDelta; }	private		long															strictAskDelta;		private		long		strictBidDelta;
		internal ICachedDelta												StrictDeltaCached(bool ask)	{ return ask ? strictAskDeltaCached : strictBidDeltaCached; }private		CachedDelta														strictAskDeltaCached;		private		CachedDelta	strictBidDeltaCached;
		/// <summary>
		/// All-time deltas are zeroed only by ResetAllTimeDeltas. ClearTransientState stores a
		/// baseline so that AllTimeDeltaSinceReset measures from it.
		/// </summary>
		internal long														AllTimeDelta(bool ask)		{ return ask ? allTimeAskDelta : allTimeBidDelta; }	private		long															allTimeAskDelta;	private		long		allTimeBidDelta;
		internal long														AllTimeDeltaSinceReset(bool ask)	{ return ask ? allTimeAskDelta - allTimeAskDeltaAtReset : allTimeBidDelta - allTimeBidDeltaAtReset; }	private		long															allTimeAskDeltaAtReset;	private		long		allTimeBidDeltaAtReset;
		/// <summary>
		/// Absorption is the activity delta beyond the remaining depth at the last trade. Accepted
		/// absorption grows in steps and restarts after a consume or pull.
		/// </summary>
		internal long														Absorption(bool ask)		{ return ask ? absorbedOffers : absorbedBids; }		private		long															absorbedOffers;		private		long		absorbedBids;
		internal long														AcceptedAbsorption(bool ask){return ask ? acceptedAbsorbedOffers : acceptedAbsorbedBids; }	private		long															acceptedAbsorbedOffers;	private		long		acceptedAbsorbedBids;
		internal bool														IsConsumed(bool ask)		{ return ask ? isConsumedAsk : isConsumedBid; }		private		bool															isConsumedAsk;		private		bool		isConsumedBid;
		internal bool														IsPulled(bool ask)			{ return ask ? isPulledAsk : isPulledBid; }			private		bool															isPulledAsk;		private		bool		isPulledBid;
		/// <summary>
		/// The last change can be negative after a pull; the max tracks the largest absolute change
		/// since the last reset.
		/// </summary>
		internal long														LastDeltaChange(bool ask)	{ return ask ? lastAskDeltaChange : lastBidDeltaChange; }	private		long														lastAskDeltaChange;			private		long		lastBidDeltaChange;
		internal long														MaxDeltaChange(bool ask)	{ return ask ? maxAskDeltaChange : maxBidDeltaChange; }	private		long														maxAskDeltaChange;			private		long		maxBidDeltaChange;
		internal DateTime													LastDeltaChangeTime(bool ask){ return ask ? lastAskDeltaChangeTime : lastBidDeltaChangeTime; }	private		DateTime													lastAskDeltaChangeTime;		private		DateTime	lastBidDeltaChangeTime;

		/// <summary>
		/// Copy of the aggregating tick after the latest trade here; getLastTickType reuses its
		/// TickType when a trade repeats this price.
		/// </summary>
		internal AggregatingTick											LastLast { get; private set; }
																			
		/// <summary>
		/// Times are the wall-clock DateTime.Now at processing, not the trade time passed to
		/// UpdateLast. Other tick types give default(DateTime).
		/// </summary>
		internal DateTime													LastLastRealTime(TickType tickType)
			{
			switch (tickType)
				{
				case TickType.Down : return lastSellTime;
				case TickType.Up : return lastBuyTime;
				case TickType.Neutral : return lastNeutralLastTime;
				default : return default(DateTime);
				}
			}

		internal AskBidPulledEventArgs										LastPulledEventArgs(bool ask)	{ return ask ? lastAskPulledEventArgs : lastBidPulledEventArgs; }		private		AskBidPulledEventArgs	lastAskPulledEventArgs;		private		AskBidPulledEventArgs	lastBidPulledEventArgs;
		internal AskBidConsumedEventArgs									LastConsumedEventArgs(bool ask)	{ return ask ? lastAskConsumedEventArgs : lastBidConsumedEventArgs; }		private		AskBidConsumedEventArgs	lastAskConsumedEventArgs;	private		AskBidConsumedEventArgs	lastBidConsumedEventArgs;

		private		DateTime	lastAskUpdateTime;			private		DateTime	lastBidUpdateTime;
		private		DateTime	lastBuyTime;				private		DateTime	lastSellTime;
		private		DateTime	lastNeutralLastTime;
		private		DateTime	lastAskResetTime;			private		DateTime	lastBidResetTime;
		internal DateTime													LastResetTime(bool ask)			{ return ask ? lastAskResetTime : lastBidResetTime; }

		/// <summary>
		/// Decides whether a side's activity period has ended. Policy 1 ends it as soon as the side
		/// is consumed or pulled. Policy 2 ends it when both the last quote update and the last
		/// trade on that side are at least the timeout old, and, with
		/// IaAutoResetOnlyAfterConsumedOrPulled, the side is also consumed or pulled; a side never
		/// quoted or never traded is not stale. For example, 3500 ms needs 35,000,000 ticks. Policy
		/// 0 gives false.
		/// </summary>
		internal bool														ActivityResetStale(bool ask, DateTime now)
			{
			if (ask)
				{
				if (Parent.IaAutoResetPolicy == 1)
					if (isConsumedAsk || isPulledAsk)
						return true;

				if (Parent.IaAutoResetPolicy == 2)
					if (!Parent.IaAutoResetOnlyAfterConsumedOrPulled || isConsumedAsk || isPulledAsk)
						if (lastAskUpdateTime != default(DateTime) && now.Ticks - lastAskUpdateTime.Ticks >= 10000 * Parent.IaAutoResetTimeoutMsecs)
							return lastBuyTime != default(DateTime) && now.Ticks - lastBuyTime.Ticks >= 10000 * Parent.IaAutoResetTimeoutMsecs;

				return false;
				}
			else
				{
				if (Parent.IaAutoResetPolicy == 1)
					if (isConsumedBid || isPulledBid)
						return true;

				if (Parent.IaAutoResetPolicy == 2)
					if (!Parent.IaAutoResetOnlyAfterConsumedOrPulled || isConsumedBid || isPulledBid)
						if (lastBidUpdateTime != default(DateTime) && now.Ticks - lastBidUpdateTime.Ticks >= 10000 * Parent.IaAutoResetTimeoutMsecs)
							return lastSellTime != default(DateTime) && now.Ticks - lastSellTime.Ticks >= 10000 * Parent.IaAutoResetTimeoutMsecs;

				return false;
				}
			}

		/// <summary>
		/// Wipes one side's transient activity: delta, absorption, trap flag, change stats, trade
		/// and inside volume, plus cumulative volume when resetCum is set. It stamps the reset time
		/// and rebases the all-time delta since reset. Strict and accepted deltas and depth stay as
		/// they are.
		/// </summary>
		internal void ClearTransientState(bool ask, bool resetCum)
			{
			if (ask)
				{
				askDelta = 0;
				absorbedOffers = 0;

				isTrappedAsk = false;

				lastAskDeltaChange = 0;
				maxAskDeltaChange = 0;

				lastAskDeltaChangeTime = default(DateTime);

				TradeVolume.Clear(TickType.Up);

				InsideVolume.Clear(TickType.Up);

				if (resetCum)
					CumVolume.Clear(TickType.Up);

				lastAskResetTime = DateTime.Now;

				allTimeAskDeltaAtReset = allTimeAskDelta;
				}
			else
				{
				bidDelta = 0;
				absorbedBids = 0;

				isTrappedBid = false;

				lastBidDeltaChange = 0;
				maxBidDeltaChange = 0;

				lastBidDeltaChangeTime = default(DateTime);

				TradeVolume.Clear(TickType.Down);

				InsideVolume.Clear(TickType.Down);

				if (resetCum)
					CumVolume.Clear(TickType.Down);

				lastBidResetTime = DateTime.Now;

				allTimeBidDeltaAtReset = allTimeBidDelta;
				}
			}

		internal void ResetAllTimeDeltas()
			{
			allTimeAskDelta = 0;
			allTimeBidDelta = 0;

			allTimeAskDeltaAtReset = allTimeAskDelta;
			allTimeBidDeltaAtReset = allTimeBidDelta;
			}

		//----------------------------
		public		PriceMarkers												Markers { get { return InsideVolume.Markers; } }
		/// <summary>
		/// Write-only; pushes the value into all three volume views.
		/// </summary>
		internal	long														FilterSize
			{
			set
				{
				CumVolume.FilterSize = value;
				InsideVolume.FilterSize = value;
				TradeVolume.FilterSize = value;
				}
			}

		internal	bool														UseAggregation
			{
			set
				{
				CumVolume.UseAggregation = value;
				InsideVolume.UseAggregation = value;
				TradeVolume.UseAggregation = value;
				}
			}

		//----------------------------
		private	bool	buyUpdated;
		/// <summary>
		/// buyUpdated and sellUpdated mark a level as accepted. They are set by a trade that left
		/// depth, and cleared by a consume, a pull, or a trade at a level that was never quoted on
		/// that side.
		/// </summary>
		private	bool	sellUpdated;

		/// <summary>
		/// LeaveAsk marks the next ask update here as a price-move arrival, which the delta rules
		/// can skip.
		/// </summary>
		internal void LeaveAsk()	{ wasAskLiftLower = true; IsAsk = false; }									private	bool	wasAskLiftLower;

		internal void LeaveBid()	{ wasBidLiftLower = true; IsBid = false; }									private	bool	wasBidLiftLower;

		internal void LeaveLast()	{ IsLast = false; }

		/// <summary>
		/// Returns true only when the stored flag changed, which is why setTrapped emits events on
		/// flips only.
		/// </summary>
		internal bool SetTrapped(bool isTrapped, bool ask)
			{
			if (ask)
				{
				if (isTrappedAsk == isTrapped)
					return false;

				isTrappedAsk = isTrapped;

				return true;
				}
			else
				{
				if (isTrappedBid == isTrapped)
					return false;

				isTrappedBid = isTrapped;

				return true;
				}
			}
		}

	
	//----------------------------
	internal class CumVolumesView : ISortedPrices<IaRow.CumVolumeImpl>, IAggregatingFilteredDeltaParent<IaRow.CumVolumeImpl>
		{
		/// <summary>
		/// A min and max of -1 make the view follow the manager's window; SetRange narrows it, and
		/// the result is always intersected with the current window.
		/// </summary>
		internal			CumVolumesView(MarketDataManager marketDataManager)
			{
			this.marketDataManager = marketDataManager;
			}

		internal	void												SetRangeToIaRange()							{ min = -1; max = -1; }
		internal	void												SetRange(double min, double max)			{ this.min = min; this.max = max; }

		/// <summary>
		/// Counts tick steps across the effective range, whether or not a row exists at every step:
		/// 100.00 to 101.00 with tick 0.25 gives 4 + 1 = 5. An empty window gives 0.
		/// </summary>
		public		int													Count
			{
			get
				{
				double t, b;
				if (min == -1)
					{
					t = marketDataManager.iaMin;
					b = marketDataManager.iaMax;
					}
				else
					{
					t = Math.Max(min, marketDataManager.iaMin);
					b = Math.Min(max, marketDataManager.iaMax);
					}

				return t == double.MaxValue || b == double.MinValue ? 0 : PriceUtil.ToTicks(marketDataManager.Bars, b - t) + 1;
				}
			}


		/// <summary>
		/// Looks up any row, inside or outside the view's range.
		/// </summary>
		public		bool												TryGetValue(double price, out IaRow.CumVolumeImpl value)	// no NESW in C#
			{
			IaRow iaRow;
			if (marketDataManager.unlimitedIa.TryGetValue(price, out iaRow))
				{
				value = iaRow.CumVolume;
				return true;
				}

			value = null;
			return false;
			}

		public		IaRow.CumVolumeImpl									Highest
			{
			get
				{
				IaRow iaRow = IaRowAtHighest;

				return (iaRow == null) ? null : iaRow.CumVolume;
				}
			}

		/// <summary>
		/// Uses max == -1 to detect window mode. Otherwise it clamps max into the window and looks
		/// for a row at exactly that price, returning null if there is none.
		/// </summary>
		private		IaRow												IaRowAtHighest
			{
			get
				{
				if (max == -1)
					return marketDataManager.IaRangeHigh;

				IaRow iaRow;
				if (marketDataManager.unlimitedIa.TryGetValue(Math.Max(Math.Min(max, marketDataManager.iaMax), marketDataManager.iaMin), out iaRow))
					return iaRow;

				return null;
				}
			}

		public		IaRow.CumVolumeImpl									Lowest
			{
			get
				{
				IaRow iaRow = IaRowAtLowest;

				return (iaRow == null) ? null : iaRow.CumVolume;
				}
			}

		private		IaRow												IaRowAtLowest
			{
			get
				{
				if (max == -1)
					return marketDataManager.IaRangeLow;

				IaRow iaRow;
				if (marketDataManager.unlimitedIa.TryGetValue(Math.Max(Math.Min(min, marketDataManager.iaMax), marketDataManager.iaMin), out iaRow))
					return iaRow;

				return null;
				}
			}
				
		/// <summary>
		/// Takes the neighbour from the full row list and returns it only if it lies inside the
		/// effective range, else null, so walking by neighbour stops at the range edge.
		/// </summary>
		public		IaRow.CumVolumeImpl									NextTick(double price)						// no NESW in C#
			{
			IaRow iaRow = marketDataManager.IaNextTick(price);
				
			if (iaRow == null)
				return null;

			if (min == -1)
				return PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, marketDataManager.iaMax) <= 0 && PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, marketDataManager.iaMin) >= 0 ? iaRow.CumVolume : null;
			else
				return PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, Math.Min(max, marketDataManager.iaMax)) <= 0 && PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, Math.Max(min, marketDataManager.iaMin)) >= 0 ? iaRow.CumVolume : null;
			}

		public		IaRow.CumVolumeImpl									PriorTick(double price)						// no NESW in C#
			{
			IaRow iaRow = marketDataManager.IaPriorTick(price);
				
			if (iaRow == null)
				return null;

			if (min == -1)
				return PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, marketDataManager.iaMax) <= 0 && PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, marketDataManager.iaMin) >= 0 ? iaRow.CumVolume : null;
			else
				return PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, Math.Min(max, marketDataManager.iaMax)) <= 0 && PriceUtil.Compare(marketDataManager.Bars, iaRow.Price, Math.Max(min, marketDataManager.iaMin)) >= 0 ? iaRow.CumVolume : null;
			}

		public		IEnumerator<IaRow.CumVolumeImpl>					GetEnumerator()								{ return new CumVolumesEnumerator(marketDataManager, this); }

		IEnumerator															IEnumerable.GetEnumerator()					{ return new CumVolumesEnumerator(marketDataManager, this); }

		public		IEnumerator<IaRow.CumVolumeImpl>					GetRangeEnumerator(double min, double max)	{ return new CumVolumesEnumerator(marketDataManager, this, min, max); }

		public		IEnumerator<IaRow>									GetIaRowEnumerator()													{ return new IaRowEnumerator(marketDataManager, this); }

		internal	IEnumerator<IaRow>									GetIaRowRangeEnumerator(double min, double max)							{ return new IaRowEnumerator(marketDataManager, this, min, max); }

		//----------------------------
		private class CumVolumesEnumerator : IEnumerator<IaRow.CumVolumeImpl>
			{
			internal CumVolumesEnumerator(MarketDataManager marketDataManager, CumVolumesView cumVolumesView)
				{
				iaRowEnumerator = new IaRowEnumerator(marketDataManager, cumVolumesView);
				}

			internal CumVolumesEnumerator(MarketDataManager marketDataManager, CumVolumesView cumVolumesView, double rangeMin, double rangeMax)
				{
				iaRowEnumerator = new IaRowEnumerator(marketDataManager, cumVolumesView, rangeMin, rangeMax);
				}

			public bool			MoveNext()		{ return iaRowEnumerator.MoveNext(); }

			public IaRow.CumVolumeImpl		Current					{ get { return iaRowEnumerator.Current == null ? null : iaRowEnumerator.Current.CumVolume; } }

			object IEnumerator.Current			{ get { return Current; } }

			public void Reset()		{ iaRowEnumerator.Reset(); }
			
			public void Dispose()		{ iaRowEnumerator.Dispose(); }

			//----
			private IaRowEnumerator iaRowEnumerator;
			}

		//----------------------------
		private class IaRowEnumerator : IEnumerator<IaRow>
			{
			internal IaRowEnumerator(MarketDataManager marketDataManager, CumVolumesView cumVolumesView)
				{
				this.marketDataManager = marketDataManager;
				this.cumVolumesView = cumVolumesView;
				Reset();
				}

			internal IaRowEnumerator(MarketDataManager marketDataManager, CumVolumesView cumVolumesView, double rangeMin, double rangeMax)
				{
				this.marketDataManager = marketDataManager;
				this.cumVolumesView = cumVolumesView;
				this.rangeMin = rangeMin;
				this.rangeMax = rangeMax;
				Reset();
				}


			/// <summary>
			/// curIndex starts one before the first index, so the first MoveNext lands on it. With
			/// nothing to show, both indexes are -1 and the first call returns false.
			/// </summary>
			public bool MoveNext()
				{
				if (++curIndex > maxIndex)
					return false;

				curIaRow = marketDataManager.unlimitedIa.GetValueAt(curIndex);

				return true;
				}

			public IaRow Current			{ get { return curIaRow; } }

			object IEnumerator.Current			{ get { return Current; } }

			/// <summary>
			/// Recomputes the index span from the view's current lowest and highest rows, so a
			/// Reset picks up window changes. rangeMin still at double.MaxValue means no extra
			/// range; otherwise the span is intersected with rangeMin and rangeMax, and the lowest
			/// and highest rows inside it are used.
			/// </summary>
			public void Reset()
				{
				curIaRow = null;
				IaRow lowest = cumVolumesView.IaRowAtLowest;
				IaRow highest = cumVolumesView.IaRowAtHighest;

				if (lowest != null && highest != null)
					{
					if (rangeMin == double.MaxValue)
						{
						curIndex = marketDataManager.unlimitedIa.IndexOfValue(lowest) - 1;
						maxIndex = marketDataManager.unlimitedIa.IndexOfValue(highest);
						}
					else
						{
						double low = Math.Max(lowest.Price, rangeMin);
						double high = Math.Min(highest.Price, rangeMax);

						lowest = marketDataManager.unlimitedIa.LowestInRange(low, high);
						highest = marketDataManager.unlimitedIa.HighestInRange(low, high);

						if (lowest != null && highest != null)
							{
							curIndex = marketDataManager.unlimitedIa.IndexOfValue(lowest) - 1;
							maxIndex = marketDataManager.unlimitedIa.IndexOfValue(highest);
							}
						else
							{
							curIndex = -1;
							maxIndex = -1;
							}
						}
					}
				else
					{
					curIndex = -1;
					maxIndex = -1;
					}
				}
			
			public void Dispose()
				{
				marketDataManager = null;
				cumVolumesView = null;
				curIaRow = null;
				}

			//----
			private		MarketDataManager					marketDataManager;
			private		CumVolumesView						cumVolumesView;
			private		int									curIndex;
			private		int									maxIndex;
			private		IaRow								curIaRow;
			private		double								rangeMin			= double.MaxValue;
			private		double								rangeMax			= double.MinValue;
			}

		//----------------------------
		private		MarketDataManager							marketDataManager;

		private		double										min					= -1;
		private		double										max					= -1;

		public void ChildAggregatingVolumeOuterChanged(IaRow.CumVolumeImpl child) {}
		}

	/// <summary>
	/// Drops every event subscriber, the marker helper, the row references and the trap strategy,
	/// and empties the row collection; Bars is nulled last.
	/// </summary>
	public void Dispose()
		{
		AskBidConsumed = null;
		AskBidConsumedPost = null;

		AskBidPulled = null;
		AskBidPulledPost = null;

		AskBidLiftLower = null;
		AskBidLiftLowerPost = null;

		TrappedChanged = null;
		TrappedChangedPost = null;

		priceMarkerHelper.Dispose();

		currentAsk = null;
		currentBid = null;
		currentLast = null;

		NewestBuy = null;
		NewestSell = null;
		NewestAskDeltaChange = null;
		NewestBidDeltaChange = null;

		TrappedStrategy = null;

		unlimitedIa.Clear();
		Bars = null;
		}

	//----------------------------
	internal event EventHandler<AskBidConsumedEventArgs>		AskBidConsumed;

	/// <summary>
	/// Each event has a Post twin that OnEvents raises after all first-stage events of the same
	/// update.
	/// </summary>
	internal event EventHandler<AskBidConsumedEventArgs>		AskBidConsumedPost;

	internal event EventHandler<AskBidPulledEventArgs>			AskBidPulled;

	internal event EventHandler<AskBidPulledEventArgs>			AskBidPulledPost;

	internal event EventHandler<AskBidLiftLowerEventArgs>		AskBidLiftLower;

	internal event EventHandler<AskBidLiftLowerEventArgs>		AskBidLiftLowerPost;

	internal event EventHandler<TrappedChangedEventArgs>		TrappedChanged;

	internal event EventHandler<TrappedChangedEventArgs>		TrappedChangedPost;

	/// <summary>
	/// Raises the first-stage events in the order pulled, lift/lower, consumed, trapped, then the
	/// Post events in the same order, so every first-stage handler has run before any Post handler.
	/// A null args value skips that event.
	/// </summary>
	protected void OnEvents(AskBidPulledEventArgs askBidPulledEventArgs, AskBidLiftLowerEventArgs askBidLiftLowerEventArgs, AskBidConsumedEventArgs askBidConsumedEventArgs, TrappedChangedEventArgs trappedChangedEventArgs)
		{
		if (askBidPulledEventArgs != null)
			if (AskBidPulled != null) AskBidPulled(this, askBidPulledEventArgs);

		if (askBidLiftLowerEventArgs != null)
			if (AskBidLiftLower != null) AskBidLiftLower(this, askBidLiftLowerEventArgs);

		if (askBidConsumedEventArgs != null)
			if (AskBidConsumed != null) AskBidConsumed(this, askBidConsumedEventArgs);

		if (trappedChangedEventArgs != null)
			if (TrappedChanged != null) TrappedChanged(this, trappedChangedEventArgs);


		if (askBidPulledEventArgs != null)
			if (AskBidPulledPost != null) AskBidPulledPost(this, askBidPulledEventArgs);

		if (askBidLiftLowerEventArgs != null)
			if (AskBidLiftLowerPost != null) AskBidLiftLowerPost(this, askBidLiftLowerEventArgs);
			
		if (askBidConsumedEventArgs != null)
			if (AskBidConsumedPost != null) AskBidConsumedPost(this, askBidConsumedEventArgs);

		if (trappedChangedEventArgs != null)
			if (TrappedChangedPost != null) TrappedChangedPost(this, trappedChangedEventArgs);
		}
	}
}
