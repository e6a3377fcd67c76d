/*
 * Maintains an order book from market depth events: live ask and bid levels sit in price-sorted
 * collections, and a removed level moves to a matching looks collection that keeps its history
 * until the price is quoted again. Insert and Update run handleInsertOrUpdate, which finds,
 * revives or creates the level. It then recomputes the best price and the largest non-best level,
 * applies the volume through LiiPriceData.SetVolume, marks the cached totals stale and raises the
 * high-volume events. Book totals and change deltas are computed lazily and cached until the next
 * change. An optional subscription to MarketDataManager clears cumulative changes when it reports
 * consumed or pulled quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Forms;

using NinjaTrader.Cbi;
using NinjaTrader.Data;

using Com.CalriNo.Util;

namespace Com.CalriNo.MarketData
{
	partial class LiiPriceLadder : IDisposable, ManagedLogger.Source
	{
		/// <summary>
		/// Volatile so that a logger swapped in through ExchangeManagedLogger on one thread is seen
		/// by threads that log afterwards.
		/// </summary>
		volatile private ManagedLogger logger = ManagedLogger.NoOpLogger;
    
		private NinjaTrader.Data.Bars bars;
    
		private MarketDataManager MarketDataManager;
    
    
		/// <summary>
		/// Live levels keyed by price; the best ask is askData.Lowest and the best bid is
		/// bidData.Highest.
		/// </summary>
		private SortedPrices<LiiPriceData> askData;
		private SortedPrices<LiiPriceData> bidData;
    
		/// <summary>
		/// Levels taken off the book are kept here with their history and moved back to the live
		/// collection if their price is quoted again; SetLook records which collection a level is
		/// in.
		/// </summary>
		private SortedPrices<LiiPriceData> askDataLooks;
		private SortedPrices<LiiPriceData> bidDataLooks;


		private long filterSize;
    
    
		/// <summary>
		/// Fraction of total ask plus bid book volume that a change must reach while percent mode
		/// is on.
		/// </summary>
		private double highVolumeChangePercent = 0.01236;//Fibonacci
    
		private long highVolumeChangeFixedValue = 100;
    
    
		/// <summary>
		/// -1 marks a cached total as stale. The change deltas below share this flag, so they are
		/// valid only while the matching total is not -1.
		/// </summary>
		private long totalAskBookVolume = -1;
		private long totalBidBookVolume = -1;
    
		private long askChangeDelta = -1;
		private long bidChangeDelta = -1;
    
		/// <summary>
		/// Running peaks over every level passed to updateMaxAllTimeHighs, including levels later
		/// moved to looks; only ClearLooks and ClearBook lower them.
		/// </summary>
		private long maxAllTimeHigh;
    
		private long maxAllTimeChange;
    
    
		/// <summary>
		/// resetCumVolumeChangesOnSweepsAndPulls is still false here, so the toggle call only
		/// unsubscribes, which does nothing when no handler is attached. Percent mode is the
		/// default threshold.
		/// </summary>
		internal LiiPriceLadder(NinjaTrader.Data.Bars bars, bool isBackFillInstance, MarketDataManager marketDataManager, long filterSize)
		{
			IsBackFillInstance = isBackFillInstance;

			this.bars = bars;
      
			askData = new SortedPrices<LiiPriceData>(bars);
			bidData = new SortedPrices<LiiPriceData>(bars);
      
			askDataLooks = new SortedPrices<LiiPriceData>(bars);
			bidDataLooks = new SortedPrices<LiiPriceData>(bars);
      
			MarketDataManager = marketDataManager;
      
			this.filterSize = filterSize;
      
			toggleLiiUpdateCumPolicyListeners();
			
			HighVolumeChangeUsesPercent = true;
		}


		/// <summary>
		/// Insert and Update share one path, so an insert at a price that is already live acts as
		/// an update. Depth types other than Ask and Bid are ignored and return false.
		/// </summary>
		internal bool Insert(NinjaTrader.Data.MarketDepthEventArgs evt)
		{
			if (evt.MarketDataType != NinjaTrader.Data.MarketDataType.Ask &&
				evt.MarketDataType != NinjaTrader.Data.MarketDataType.Bid)
			{
				return false;
			}
			
			return handleInsertOrUpdate(evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask,
									    evt.Operation, evt.Position, evt.Price, evt.Volume);
		}
  
		internal bool Update(NinjaTrader.Data.MarketDepthEventArgs evt)
		{
			if (evt.MarketDataType != NinjaTrader.Data.MarketDataType.Ask &&
				evt.MarketDataType != NinjaTrader.Data.MarketDataType.Bid)
			{
				return false;
			}
			
			return handleInsertOrUpdate(evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask,
									    evt.Operation, evt.Position, evt.Price, evt.Volume);

		}
  
  
		/// <summary>
		/// Returns true when the price was not live before. The level is found live, else revived
		/// from looks, else created. updateAskPrices or updateBidPrices runs before SetVolume so
		/// that SetVolume already sees whether this level is the best price. A newly created level
		/// skips SetVolume because its constructor stored the volume.
		/// </summary>
		private bool handleInsertOrUpdate(bool isAsk, NinjaTrader.Cbi.Operation operation, int position, double price, long volume)
		{
			HighVolumeChangeEventArgs queuedHighVolumeChangeArgs = null;
			
			LiiPriceData priceData;
			bool wasAdded;
			bool isNewData;
			

			if (isAsk)
			{
				if (!askData.TryGetValue(price, out priceData))
				{
					wasAdded = true;
					
					if (askDataLooks.TryRemove(price, out priceData))
					{
						isNewData = false;
						// A revived level starts its cumulative change afresh but keeps its old
						// volume, so SetVolume below measures the change from the volume it held
						// when it was removed.
						priceData.ResetCumVolumeChangeAtPrice();
					}
					else
					{
						isNewData = true;
						priceData = new LiiPriceData(this, true, price, volume);
					}
	  
					askData.Add(price, priceData);
	
					priceData.SetLook(false);
				}
				else
				{
					wasAdded = false;
					isNewData = false;
				}
	
	
				// The new volume is passed separately because the level still holds its previous
				// volume here; updateAskPrices uses it for the MaxAsk2 candidate.
				bool isAskPrice = updateAskPrices(priceData, wasAdded, false, volume);
	
	
				if (!isNewData)
				{
					// SetVolume reads HighVolumeChangeCurrentLevel before invalidateCache runs, so
					// the threshold comes from totals that do not yet include this change.
					if (priceData.SetVolume(volume))
					{
						queuedHighVolumeChangeArgs = new HighVolumeChangeEventArgs(priceData);
					}
	
					// isAskPrice is true only when this level became the best ask in this call, so
					// its lift-lower peak restarts from the new volume.
					if (isAskPrice)
					{
						priceData.ResetLiftLower();
					}
				}
			}
			else
			{
				if (!bidData.TryGetValue(price, out priceData))
				{
					wasAdded = true;
					
					if (bidDataLooks.TryRemove(price, out priceData))
					{
						isNewData = false;
						priceData.ResetCumVolumeChangeAtPrice();
					}
					else
					{
						isNewData = true;
						priceData = new LiiPriceData(this, false, price, volume);
					}
	  
					bidData.Add(price, priceData);
	
					priceData.SetLook(false);
				}
				else
				{
					wasAdded = false;
					isNewData = false;
				}
	
	
				// Mirrors the ask branch, with the highest live bid as the best bid.
				bool isBidPrice = updateBidPrices(priceData, wasAdded, false, volume);
	
	
				if (!isNewData)
				{
					if (priceData.SetVolume(volume))
					{
						queuedHighVolumeChangeArgs = new HighVolumeChangeEventArgs(priceData);
					}
	
					if (isBidPrice)
					{
						priceData.ResetLiftLower();
					}
				}
			}


			// Invalidated before the event is raised, so handlers that read the totals recompute
			// them with the new volume.
			invalidateCache();
			
			updateMaxAllTimeHighs(priceData);
			
			OnEvents(queuedHighVolumeChangeArgs);
			
			return wasAdded;
		}
  
  
		internal void Remove(NinjaTrader.Data.MarketDepthEventArgs evt)
		{
			if (evt.MarketDataType != NinjaTrader.Data.MarketDataType.Ask &&
				evt.MarketDataType != NinjaTrader.Data.MarketDataType.Bid)
			{
				return;
			}
			
			handleRemove(evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask, evt.Price);
		}
  
  
		/// <summary>
		/// Moves the level into looks instead of dropping it. An unknown price is ignored and
		/// leaves the cache untouched.
		/// </summary>
		private void handleRemove(bool isAsk, double price)
		{
			LiiPriceData priceData;
			if (isAsk)
			{
				if (!askData.TryRemove(price, out priceData))
				{
					return;
				}
	
				askDataLooks[price] = priceData;
				
				priceData.SetLook(true);
	
				updateAskPrices(priceData, false, true, 0);
			}
			else
			{
				if (!bidData.TryRemove(price, out priceData))
				{
					return;
				}
	
				bidDataLooks[price] = priceData;
				
				priceData.SetLook(true);
	
				updateBidPrices(priceData, false, true, 0);
			}
			
			invalidateCache();
		}




		private void invalidateCache()
		{
			totalAskBookVolume = -1;
			totalBidBookVolume = -1;
		}
  
		/// <summary>
		/// The best ask is left out of the delta because SetVolume does not accumulate changes for
		/// it. A level that becomes best after a removal also has its cumulative change reset.
		/// </summary>
		private void cacheAskVolumeAndDelta()
		{
			totalAskBookVolume = 0;
			askChangeDelta = 0;
    
			foreach (LiiPriceData priceData in askData.Values)
			{
				totalAskBookVolume += priceData.Volume(false);
				
				if (priceData != AskPrice)
				{
					askChangeDelta += priceData.CumVolumeChangeAtPrice;
				}
			}
		}
  
		/// <summary>
		/// Same scan as the ask side, leaving out the best bid.
		/// </summary>
		private void cacheBidVolumeAndDelta()
		{
			totalBidBookVolume = 0;
			bidChangeDelta = 0;
    
			foreach (LiiPriceData priceData in bidData.Values)
			{
				totalBidBookVolume += priceData.Volume(false);
				
				if (priceData != BidPrice)
				{
					bidChangeDelta += priceData.CumVolumeChangeAtPrice;
				}
			}
		}
  
  
		/// <summary>
		/// Keeps the signed change with the largest magnitude: with -80 stored, a level whose
		/// largest change is 50 leaves it at -80.
		/// </summary>
		private void updateMaxAllTimeHighs(LiiPriceData priceData)
		{
			maxAllTimeHigh = Math.Max(maxAllTimeHigh, priceData.MaxVolumeAtPriceAllTime);
			
			if (Math.Abs(priceData.MaxVolumeChangeAllTime) > Math.Abs(maxAllTimeChange))
			{
				maxAllTimeChange = priceData.MaxVolumeChangeAllTime;
			}
		}

  
  
		/// <summary>
		/// Returns true when the level was added as the new lowest ask, or when the removed level
		/// was the best ask. In the removal case the next lowest ask, or null on an empty side,
		/// becomes best with its cumulative change cleared.
		/// </summary>
		private bool updateAskPrices(LiiPriceData updatedAskPriceData, bool wasAdded, bool wasRemoved, long updatedVolume)
		{
			bool isAskPrice;

			if (wasAdded)
			{
				if (updatedAskPriceData == askData.Lowest)
				{
					AskPrice = updatedAskPriceData;
					isAskPrice = true;
				}
				else
				{
					isAskPrice = false;
				}
			}
			else if (wasRemoved)
			{
				if (updatedAskPriceData == AskPrice)
				{
					AskPrice = askData.Lowest;
					
					if (AskPrice != null)
					{
						AskPrice.ResetCumVolumeChangeAtPrice();
					}
					
					isAskPrice = true;
				}
				else
				{
					isAskPrice = false;
				}
			}
			else
			{
				isAskPrice = false;
			}



			//Update MaxAsk each update
			if (wasAdded || wasRemoved || updatedAskPriceData != AskPrice)
			{
				long maxVol;
				//The updated data itself might have the max volume, unless it was
				//removed or is the ask price.
				if (!wasRemoved && updatedAskPriceData != AskPrice)
				{
					MaxAsk2 = updatedAskPriceData;
					maxVol = updatedVolume;
				}
				else
				{
					MaxAsk2 = null;
					maxVol = 0;
				}



				// Example: asks at 100 (best, 5), 101 (30) and 102 (20); updating 102 to 40 seeds
				// MaxAsk2 with 102 at 40. The loop skips 102 and 100, and 101's 30 does not beat
				// 40, so MaxAsk2 stays 102. The updated level is skipped because its stored volume
				// is still the old one; ties keep the earlier candidate.
				foreach (LiiPriceData askPriceData in askData.Values)
				{
					if (askPriceData != updatedAskPriceData)
					{
						if (isAskPrice)
						{
							// When the best ask changed, every other live ask restarts its
							// lift-lower peak from its current volume.
							askPriceData.ResetLiftLower();
						}
						
						if (askPriceData != AskPrice)
						{
							if (MaxAsk2 == null || askPriceData.Volume(false) > maxVol)
							{
								MaxAsk2 = askPriceData;
								maxVol = askPriceData.Volume(false);
							}
						}
					}
				}
			}
			
			return isAskPrice;
		}
  
		/// <summary>
		/// Mirror of updateAskPrices, with the highest bid as best and MaxBid2 as the largest
		/// non-best bid.
		/// </summary>
		private bool updateBidPrices(LiiPriceData updatedBidPriceData, bool wasAdded, bool wasRemoved, long updatedVolume)
		{
			bool isBidPrice;

			if (wasAdded)
			{
				if (updatedBidPriceData == bidData.Highest)
				{
					BidPrice = updatedBidPriceData;
					isBidPrice = true;
				}
				else
				{
					isBidPrice = false;
				}
			}
			else if (wasRemoved)
			{
				if (updatedBidPriceData == BidPrice)
				{
					BidPrice = bidData.Highest;
					
					if (BidPrice != null)
					{
						BidPrice.ResetCumVolumeChangeAtPrice();
					}
					
					isBidPrice = true;
				}
				else
				{
					isBidPrice = false;
				}
			}
			else
			{
				isBidPrice = false;
			}


      
			//Update MaxBid each update
			if (wasAdded || wasRemoved || updatedBidPriceData != BidPrice)
			{
				long maxVol;
				//The updated data itself might have the max volume, unless it was
				//removed or is the bid price.
				if (!wasRemoved && updatedBidPriceData != BidPrice)
				{
					MaxBid2 = updatedBidPriceData;
					maxVol = updatedVolume;
				}
				else
				{
					MaxBid2 = null;
					maxVol = 0;
				}


				foreach (LiiPriceLadder.LiiPriceData bidPriceData in bidData.Values)
				{
					if (bidPriceData != updatedBidPriceData)
					{
						if (isBidPrice)
						{
							bidPriceData.ResetLiftLower();
						}
						
						if (bidPriceData != BidPrice)
						{
							if (MaxBid2 == null || bidPriceData.Volume(false) > maxVol)
							{
								MaxBid2 = bidPriceData;
								maxVol = bidPriceData.Volume(false);
							}
						}
					}
				}
			}
			
			return isBidPrice;
		}
		
		
		
	
		internal long FilterSize
		{
			get
			{
				return filterSize;
			}
			
			// Setting the same value does nothing; any change is passed to every live and look
			// level on both sides.
			set
			{
				if (filterSize == value)
				{
					return;
				}
				
				bool newFilterSizeIsLarger = value > filterSize;
				
				filterSize = value;
				
				foreach(LiiPriceData priceData in askData.Values)
				{
					priceData.FilterSizeChanged(newFilterSizeIsLarger);
				}
				
				foreach(LiiPriceData priceData in bidData.Values)
				{
					priceData.FilterSizeChanged(newFilterSizeIsLarger);
				}
				
				foreach(LiiPriceData priceData in askDataLooks.Values)
				{
					priceData.FilterSizeChanged(newFilterSizeIsLarger);
				}
				
				foreach(LiiPriceData priceData in bidDataLooks.Values)
				{
					priceData.FilterSizeChanged(newFilterSizeIsLarger);
				}
			}
		}
	

		internal bool IsBackFillInstance { get; private set; }



		internal IList<LiiPriceData> AskData
		{
			get
			{
				return askData.Values;
			}
		}
		
		internal IEnumerator<LiiPriceData> GetAskDataRangeEnumerator(double min, double max)
		{
			return askData.GetRangeEnumerator(min, max);
		}



		internal IList<LiiPriceData> BidData
		{
			get
			{
				return bidData.Values;
			}
		}
		
		internal IEnumerator<LiiPriceData> GetBidDataRangeEnumerator(double min, double max)
		{
			return bidData.GetRangeEnumerator(min, max);
		}
		
		
	
		internal IList<LiiPriceData> AskDataLooks
		{
			get
			{
				return askDataLooks.Values;
			}
		}
		
		internal IEnumerator<LiiPriceData> GetAskDataLooksRangeEnumerator(double min, double max)
		{
			return askDataLooks.GetRangeEnumerator(min, max);
		}



		internal IList<LiiPriceData> BidDataLooks
		{
			get
			{
				return bidDataLooks.Values;
			}
		}
		
		internal IEnumerator<LiiPriceData> GetBidDataLooksRangeEnumerator(double min, double max)
		{
			return bidDataLooks.GetRangeEnumerator(min, max);
		}
		
		
		/// <summary>
		/// Builds one enumerator over live bids up to the current bid and live asks from the
		/// current ask up. When looks are included, it adds bid looks no higher than the current
		/// bid or ask, and ask looks no lower than either. Example with min 95, max 110, bid 100,
		/// ask 101: live bids run from max(95, lowest bid) to 100, live asks from 101 to min(110,
		/// highest ask). Bounds come from MarketDataManager's current quotes, not this ladder's
		/// BidPrice and AskPrice. An empty live collection gets the requested min and max.
		/// </summary>
		internal IEnumerator<LiiPriceData> GetCompositeRangeEnumerator(double min, double max, bool includeLooks)
		{
			//These can be null when looking up charts in the past
			double maxBidPrice = MarketDataManager.CurrentBid != null ? Math.Min(max, MarketDataManager.CurrentBid.Price) : max;
			double minAskPrice = MarketDataManager.CurrentAsk != null ? Math.Max(min, MarketDataManager.CurrentAsk.Price) : min;
			
			if (includeLooks)
			{
				double bidLooksMaxCompositeRangePrice = getBidDataLooksMaxCompositeRangePrice(max, maxBidPrice, minAskPrice);
				double askLooksMinCompositeRangePrice = getAskDataLooksMinCompositeRangePrice(min, maxBidPrice, minAskPrice);

				return SortedPrices<LiiPriceData>.CreateCompositeEnumerator(
					new SortedPrices<LiiPriceData>.CompositeRange(bidData, bidData.Count == 0 ? min : Math.Min(maxBidPrice, Math.Max(min, bidData.LowestPrice)),
						bidData.Count == 0 ? max : Math.Max(min, Math.Min(max, maxBidPrice))),
					
					new SortedPrices<LiiPriceData>.CompositeRange(askData, askData.Count == 0 ? min : Math.Min(max, Math.Max(min, minAskPrice)),
						askData.Count == 0 ? max : Math.Max(minAskPrice, Math.Min(max, askData.HighestPrice))),
					
					new SortedPrices<LiiPriceData>.CompositeRange(bidDataLooks, bidDataLooks.Count == 0 ? min : Math.Min(bidLooksMaxCompositeRangePrice, Math.Max(min, bidDataLooks.LowestPrice)),
						bidLooksMaxCompositeRangePrice),
					
					new SortedPrices<LiiPriceData>.CompositeRange(askDataLooks, askLooksMinCompositeRangePrice,
						askDataLooks.Count == 0 ? max : Math.Max(askLooksMinCompositeRangePrice, Math.Min(max, askDataLooks.HighestPrice))));
			}
			else
			{
				return SortedPrices<LiiPriceData>.CreateCompositeEnumerator(
					new SortedPrices<LiiPriceData>.CompositeRange(bidData, bidData.Count == 0 ? min : Math.Min(maxBidPrice, Math.Max(min, bidData.LowestPrice)),
						bidData.Count == 0 ? max : Math.Max(min, Math.Min(max, maxBidPrice))),
					
					new SortedPrices<LiiPriceData>.CompositeRange(askData, askData.Count == 0 ? min : Math.Min(max, Math.Max(min, minAskPrice)),
						askData.Count == 0 ? max : Math.Max(minAskPrice, Math.Min(max, askData.HighestPrice))));
			}
		}
		
		
		/// <summary>
		/// Upper bound for bid looks: the smallest of the current bid, the current ask, and the
		/// highest bid look, or max when there are no bid looks.
		/// </summary>
		private double getBidDataLooksMaxCompositeRangePrice(double max, double maxBid, double minAsk)
		{
			if (bidDataLooks.Count == 0)
			{
				return Math.Min(maxBid, Math.Min(minAsk, max));
			}
			
			else
			{
				return Math.Min(maxBid, Math.Min(minAsk, bidDataLooks.HighestPrice));
			}
		}
		
		
		/// <summary>
		/// Lower bound for ask looks: the largest of the current bid, the current ask, and the
		/// lowest ask look, or min when there are no ask looks.
		/// </summary>
		private double getAskDataLooksMinCompositeRangePrice(double min, double maxBid, double minAsk)
		{
			if (askDataLooks.Count == 0)
			{
				return Math.Max(maxBid, Math.Max(minAsk, min));
			}
			
			else
			{
				return Math.Max(maxBid, Math.Max(minAsk, askDataLooks.LowestPrice));
			}
			
		}




		internal LiiPriceData AskPrice { get; private set; }
		internal LiiPriceData BidPrice { get; private set; }
		
		/// <summary>
		/// Distance from best bid to best ask in ticks via PriceUtil.ToTicks; 0 when either side is
		/// empty.
		/// </summary>
		internal int Spread
		{
			get
			{
				if (AskPrice != null && BidPrice != null)
				{
					return PriceUtil.ToTicks(bars, AskPrice.Price - BidPrice.Price);
				}
				else
				{
					return 0;
				}
			}
		}
		
		
		/// <summary>
		/// The far end of the ask side, where AskPrice is the near end; LowestBidPrice below is the
		/// bid-side counterpart.
		/// </summary>
		internal LiiPriceData HighestAskPrice
		{
			get
			{
				return askData.Highest;
			}
		}
		
		
		internal LiiPriceData LowestBidPrice
		{
			get
			{
				return bidData.Lowest;
			}
		}
		
		
		internal LiiPriceData MaxAsk2 { get; private set; }
		internal LiiPriceData MaxBid2 { get; private set; }



		internal LiiPriceData GetPriceData(double price, bool askSide)
		{
			LiiPriceData result = null;
	
			if (askSide)
			{
				askData.TryGetValue(price, out result);
			}
			else
			{
				bidData.TryGetValue(price, out result);
			}
	
			return result;
		}
		
		internal LiiPriceData GetLook(double price, bool askSide)
		{
			LiiPriceData result = null;
	
			if (askSide)
			{
				askDataLooks.TryGetValue(price, out result);
			}
			else
			{
				bidDataLooks.TryGetValue(price, out result);
			}
	
			return result;
		}
	
		/// <summary>
		/// Looks at the live level first and the look at that price second; null when neither
		/// exists.
		/// </summary>
		internal LiiPriceData GetPriceOrLook(double price, bool askSide)
		{
			LiiPriceData result = null;
	
			if (askSide)
			{
				if (!askData.TryGetValue(price, out result))
				{
					askDataLooks.TryGetValue(price, out result);
				}
			}
			else
			{
				if (!bidData.TryGetValue(price, out result))
				{
					bidDataLooks.TryGetValue(price, out result);
				}
			}
				
			return result;
		}
		
		
		/// <summary>
		/// Computed lazily; the same scan also refreshes askChangeDelta.
		/// </summary>
		internal long TotalAskBookVolume
		{
			get
			{
				if (totalAskBookVolume == -1)
				{
					cacheAskVolumeAndDelta();
				}
				
				return totalAskBookVolume;
			}
		}
		
		internal long TotalBidBookVolume
		{
			get
			{
				if (totalBidBookVolume == -1)
				{
					cacheBidVolumeAndDelta();
				}
				
				return totalBidBookVolume;
			}
		}
		
		
		/// <summary>
		/// These scans cover only live levels, cost a full pass on every read, and return 0 on an
		/// empty book.
		/// </summary>
		internal long MaxVolume
		{
			get
			{
				long ret = 0;
	
				foreach (LiiPriceData priceData in askData.Values)
				{
					ret = Math.Max(ret, priceData.Volume(false));
				}
	
				foreach (LiiPriceData priceData in bidData.Values)
				{
					ret = Math.Max(ret, priceData.Volume(false));
				}
				
				return ret;
			}
		}
		
		internal long MaxMaxVolumeAtPrice
		{
			get
			{
				long ret = 0;
	
				foreach (LiiPriceData priceData in askData.Values)
				{
					ret = Math.Max(ret, priceData.MaxVolumeAtPrice);
				}
	
				foreach (LiiPriceData priceData in bidData.Values)
				{
					ret = Math.Max(ret, priceData.MaxVolumeAtPrice);
				}
				
				return ret;
			}
		}
		
		
		internal long MaxMaxVolumeSinceLiftLower
		{
			get
			{
				long ret = 0;
	
				foreach (LiiPriceData priceData in askData.Values)
				{
					ret = Math.Max(ret, priceData.MaxVolumeSinceLiftLower);
				}
	
				foreach (LiiPriceData priceData in bidData.Values)
				{
					ret = Math.Max(ret, priceData.MaxVolumeSinceLiftLower);
				}
				
				return ret;
			}
		}
		
		
		
		/// <summary>
		/// Rounded mean volume per live level over the chosen sides; 0 when no side is chosen or
		/// the chosen sides are empty. Example: asks totalling 300 over 4 levels and bids totalling
		/// 250 over 3 give 550 / 7 = 78.57, which rounds to 79. Math.Round by default rounds an
		/// exact .5 to the nearest even number.
		/// </summary>
		internal long GetAverageVolume(bool includeAskSide, bool includeBidSide)
		{
			if (includeAskSide)
			{
				if (includeBidSide)
				{
					if (askData.Count == 0 && bidData.Count == 0)
					{
						return 0;
					}

					return (long)Math.Round(((double)TotalAskBookVolume + TotalBidBookVolume) / (askData.Count + bidData.Count)); 
				}
				else if (askData.Count == 0)
				{
					return 0;
				}
				else
				{
					return (long)Math.Round((double)TotalAskBookVolume / askData.Count);
				}
			}
			else
			{
				if (includeBidSide)
				{
					if (bidData.Count == 0)
					{
						return 0;
					}

					return (long)Math.Round((double)TotalBidBookVolume / bidData.Count); 
				}
				else
				{
					return 0;
				}
			}
		}

		
		/// <summary>
		/// Builds one pair per price in the range, since a price can appear in more than one of the
		/// four collections. The out values are the largest all-time peak and the signed largest
		/// all-time change among the chosen levels. Bid looks go in first without matching; the
		/// other three collections are merged by addAllTimeHighs.
		/// </summary>
		internal List<HighPricePair> GetAllTimeHighs(double minPrice, double maxPrice,
													out long highestMaxVolumeAtPriceInRange, out long largestMaxVolumeChangeInRange)
		{
			highestMaxVolumeAtPriceInRange = 0;
			largestMaxVolumeChangeInRange = 0;
			
			List<HighPricePair> allTimeHighs = new List<HighPricePair>();
			
			using (IEnumerator<LiiPriceData> enumerator = bidDataLooks.GetRangeEnumerator(minPrice, maxPrice))
			{
				while (enumerator.MoveNext())
				{
					allTimeHighs.Add(new HighPricePair(enumerator.Current, enumerator.Current));
					
					highestMaxVolumeAtPriceInRange = Math.Max(highestMaxVolumeAtPriceInRange,
															  enumerator.Current.MaxVolumeAtPriceAllTime);
							
					if ((Math.Abs(enumerator.Current.MaxVolumeChangeAllTime) > Math.Abs(largestMaxVolumeChangeInRange)))
					{
						largestMaxVolumeChangeInRange = enumerator.Current.MaxVolumeChangeAllTime;
					}
				}
			}
			

			addAllTimeHighs(allTimeHighs, bidData, minPrice, maxPrice, ref highestMaxVolumeAtPriceInRange, ref largestMaxVolumeChangeInRange);
			addAllTimeHighs(allTimeHighs, askData, minPrice, maxPrice, ref highestMaxVolumeAtPriceInRange, ref largestMaxVolumeChangeInRange);
			addAllTimeHighs(allTimeHighs, askDataLooks, minPrice, maxPrice, ref highestMaxVolumeAtPriceInRange, ref largestMaxVolumeChangeInRange);


			return allTimeHighs;
		}
		
		
		/// <summary>
		/// Searches the list linearly for each level, so the cost grows with the square of the
		/// level count. For a matching price, the pair keeps the level with the higher all-time
		/// peak and, separately, the level with the larger-magnitude change.
		/// </summary>
		private void addAllTimeHighs(List<HighPricePair> allTimeHighs, SortedPrices<LiiPriceData> list,
									 double minPrice, double maxPrice,
									 ref long highestMaxVolumeAtPriceInRange,
									 ref long largestMaxVolumeChangeInRange)
		{
			using (IEnumerator<LiiPriceData> enumerator = list.GetRangeEnumerator(minPrice, maxPrice))
			{
				while (enumerator.MoveNext())
				{
					bool added = false;
					
					foreach (HighPricePair pair in allTimeHighs)
					{
						if (pair.AllTimeHighVolume.Price == enumerator.Current.Price)
						{
							if (enumerator.Current.MaxVolumeAtPriceAllTime > pair.AllTimeHighVolume.MaxVolumeAtPriceAllTime)
							{
								pair.AllTimeHighVolume = enumerator.Current;
								
								// The out values need updating only on replacement, because the
								// pair's previous level was counted when it was added.
								highestMaxVolumeAtPriceInRange = Math.Max(highestMaxVolumeAtPriceInRange,
																		  enumerator.Current.MaxVolumeAtPriceAllTime);
							}
							
							
							
							if (Math.Abs(enumerator.Current.MaxVolumeChangeAllTime) > Math.Abs(pair.AllTimeMaxChange.MaxVolumeChangeAllTime))
							{
								pair.AllTimeMaxChange = enumerator.Current;
	
								if ((Math.Abs(enumerator.Current.MaxVolumeChangeAllTime) > Math.Abs(largestMaxVolumeChangeInRange)))
								{
									largestMaxVolumeChangeInRange = enumerator.Current.MaxVolumeChangeAllTime;
								}
							}
							
							
							added = true;
							break;
						}
					}
					
					if (!added)
					{
						allTimeHighs.Add(new HighPricePair(enumerator.Current, enumerator.Current));
						
						highestMaxVolumeAtPriceInRange = Math.Max(highestMaxVolumeAtPriceInRange,
																  enumerator.Current.MaxVolumeAtPriceAllTime);
						
						if (Math.Abs(enumerator.Current.MaxVolumeChangeAllTime) > Math.Abs(largestMaxVolumeChangeInRange))
						{
							largestMaxVolumeChangeInRange = enumerator.Current.MaxVolumeChangeAllTime;
						}
					}
				}
			}
		}
		
		
		internal void GetAllTimeHighVolumes(out long highestMaxVolumeAtPriceAllTime, out long lergestMaxVolumeChangeAllTime)
		{
			highestMaxVolumeAtPriceAllTime = maxAllTimeHigh;
			lergestMaxVolumeChangeAllTime = maxAllTimeChange;
		}
		
		
		internal long AskChangeDelta
		{
			get
			{
				// Checks the total rather than the delta because both are filled by the same lazy
				// scan.
				if (totalAskBookVolume == -1)
				{
					cacheAskVolumeAndDelta();
				}
				
				return askChangeDelta;
			}
		}
		
		internal long BidChangeDelta
		{
			get
			{
				if (totalBidBookVolume == -1)
				{
					cacheBidVolumeAndDelta();
				}
				
				return bidChangeDelta;
			}
		}
		
		
		/// <summary>
		/// Ratio of bid volume plus bid delta to ask volume plus ask delta, filling both caches
		/// first. A side counts as empty only when both its total and its delta are ≤ 0. Empty bids
		/// give double.Epsilon, which is tiny but above 0; empty asks give double.MaxValue.
		/// Example: bids 600 with delta 60 against asks 300 with delta -30 give 660 / 270 ≈ 2.44.
		/// </summary>
		internal double GetBidSideImbalance()
		{
			if (totalBidBookVolume == -1)
			{
				cacheBidVolumeAndDelta();
			}
			
			if (totalAskBookVolume == -1)
			{
				cacheAskVolumeAndDelta();
			}
			
			if (totalBidBookVolume <= 0 && bidChangeDelta <= 0)
			{
				if (totalAskBookVolume <= 0 && askChangeDelta <= 0)
				{
					return 1;  //No volume on either side, so we'll call it balanced.
				}
				else
				{
					return double.Epsilon;
				}
			}
			else if (totalAskBookVolume <= 0 && askChangeDelta <= 0)
			{
				return double.MaxValue;
			}
			else
			{
				return ((double)totalBidBookVolume + bidChangeDelta)/((double)totalAskBookVolume + askChangeDelta);
			}
		}
		
		
		internal bool HighVolumeChangeUsesPercent
		{
			get;
			set;
		}
		
		//Filters out changes which are less than some percentage of total
		//book volume.
		internal double HighVolumeChangePercent
		{
			get
			{
				return highVolumeChangePercent;
			}
			
			set
			{
				// value < double.Epsilon rejects zero and negatives; 1 and above also throw.
				if (value < double.Epsilon || value >= 1)
				{
					throw new ArgumentOutOfRangeException("HighVolumeChangePercent", value, "LiiPriceLadder.HighVolumeChangePercent: value must be > 0, < 1.");
				}
				
				highVolumeChangePercent = value;
			}
		}
		
		//Filters out changes which are less than some specified value.
		internal long HighVolumeChangeFixedValue
		{
			get
			{
				return highVolumeChangeFixedValue;
			}
			
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("HighVolumeChangeFixedValue", value, "LiiPriceLadder.HighVolumeChangeFixedValue: value must be > 0.");
				}
				
				highVolumeChangeFixedValue = value;
			}
		}
		
		/// <summary>
		/// Percent mode returns ceil(percent × (ask total + bid total)); with 0.01236 and a total
		/// of 10,000 that is ceil(123.6) = 124. Reading it can trigger the lazy total scans, and on
		/// an empty book it is 0.
		/// </summary>
		internal long HighVolumeChangeCurrentLevel
		{
			get
			{
				if (HighVolumeChangeUsesPercent)
				{
					return (long)Math.Ceiling(((double)highVolumeChangePercent) * (TotalAskBookVolume + TotalBidBookVolume));
				}
				else
				{
					return highVolumeChangeFixedValue;
				}
			}
		}
		
		
		
		/// <summary>
		/// Setting true subscribes to MarketDataManager's AskBidConsumed and AskBidPulled events;
		/// setting false unsubscribes.
		/// </summary>
		internal bool ResetCumVolumeChangesOnSweepsAndPulls
		{
			get
			{
				return resetCumVolumeChangesOnSweepsAndPulls;
			}
			
			set
			{
				resetCumVolumeChangesOnSweepsAndPulls = value;
				toggleLiiUpdateCumPolicyListeners();
			}
		}
		
		private bool resetCumVolumeChangesOnSweepsAndPulls;
		
		private void toggleLiiUpdateCumPolicyListeners()
		{
			if (resetCumVolumeChangesOnSweepsAndPulls)
			{
				addMarketDataManagerListeners();
			}
			else
			{
				removeMarketDataManagerListeners();
			}
		}
		
		private void addMarketDataManagerListeners()
		{
			MarketDataManager.AskBidConsumed += handleAskBidConsumed;
			MarketDataManager.AskBidPulled += handleAskBidPulled;
		}
		
		private void removeMarketDataManagerListeners()
		{
			MarketDataManager.AskBidConsumed -= handleAskBidConsumed;
			MarketDataManager.AskBidPulled -= handleAskBidPulled;
		}
		
		
		
		/// <summary>
		/// Both handlers clear cumulative changes on live levels only and leave looks as they are.
		/// </summary>
		private void handleAskBidConsumed(object sender, MarketDataManager.AskBidConsumedEventArgs e)
		{
			ResetCumVolumeChanges(false);
		}
		
		private void handleAskBidPulled(object sender, MarketDataManager.AskBidPulledEventArgs e)
		{
			ResetCumVolumeChanges(false);
		}
		
		
		/// <summary>
		/// Brings MaxVolumeAtPrice and MaxVolumeSinceLiftLower down to each level's current volume;
		/// all-time peaks are left as they are.
		/// </summary>
		internal void ResetMaxVolumes(bool includeLooks)
		{
			foreach (LiiPriceData priceData in askData.Values)
			{
				priceData.ResetMaxVolumes();
			}
    
			foreach (LiiPriceData priceData in bidData.Values)
			{
				priceData.ResetMaxVolumes();
			}
			
			
			if (includeLooks)
			{
				foreach (LiiPriceData priceData in askDataLooks.Values)
				{
					priceData.ResetMaxVolumes();
				}
	
				foreach (LiiPriceData priceData in bidDataLooks.Values)
				{
					priceData.ResetMaxVolumes();
				}
			}
		}
		
		
		internal void ResetCumVolumeChanges(bool includeLooks)
		{
			foreach (LiiPriceData priceData in askData.Values)
			{
				priceData.ResetCumVolumeChangeAtPrice();
			}
    
			foreach (LiiPriceData priceData in bidData.Values)
			{
				priceData.ResetCumVolumeChangeAtPrice();
			}


			// The cached deltas are set to 0 directly, which matches the now-zero live levels
			// without forcing a rescan.
			askChangeDelta = 0;
			bidChangeDelta = 0;


			if (includeLooks)
			{
				foreach (LiiPriceData priceData in askDataLooks.Values)
				{
					priceData.ResetCumVolumeChangeAtPrice();
				}
	
				foreach (LiiPriceData priceData in bidDataLooks.Values)
				{
					priceData.ResetCumVolumeChangeAtPrice();
				}
			}
		}
		
		
		
		
		
		/// <summary>
		/// Works on a copy because handleRemove takes levels out of the live collection during the
		/// loop. Every live level moves to looks with its history, and each removal moves the best
		/// price along as it goes.
		/// </summary>
		internal void ResetAskBidData()
		{
			List<LiiPriceData> temp = new List<LiiPriceData>(askData.Values);
			
			foreach(LiiPriceData removeCandidate in temp)
			{
				handleRemove(true, removeCandidate.Price);
			}


			temp.Clear();
			
			temp.AddRange(bidData.Values);
			
			foreach(LiiPriceData removeCandidate in temp)
			{
				handleRemove(false, removeCandidate.Price);
			}
    
			AskPrice = null;
			BidPrice = null;
      
			MaxAsk2 = null;
			MaxBid2 = null;
			
			invalidateCache();
		}
  
		/// <summary>
		/// Drops the looks and rebuilds the all-time peaks from live levels only, so peaks reached
		/// only by removed levels no longer count.
		/// </summary>
		internal void ClearLooks()
		{
			askDataLooks.Clear();
			bidDataLooks.Clear();
			
			maxAllTimeHigh = 0;
			maxAllTimeChange = 0;
			
			foreach (LiiPriceData priceData in askData.Values)
			{
				updateMaxAllTimeHighs(priceData);
			}
			
			foreach (LiiPriceData priceData in bidData.Values)
			{
				updateMaxAllTimeHighs(priceData);
			}
		}
  
		/// <summary>
		/// Unlike ResetAskBidData, discards every level together with its history, then records
		/// when that happened.
		/// </summary>
		internal void ClearBook()
		{
			askData.Clear();
			bidData.Clear();
    
			askDataLooks.Clear();
			bidDataLooks.Clear();
    
			AskPrice = null;
			BidPrice = null;
			
			MaxAsk2 = null;
			MaxBid2 = null;
			
			invalidateCache();
			
			
			maxAllTimeHigh = 0;
			maxAllTimeChange = 0;
			LastClearBookTime = DateTime.Now;
		}
		
		
		internal DateTime LastClearBookTime { get; private set; }
		

		/// <summary>
		/// Swaps the logger that the Log and Print methods below forward to.
		/// </summary>
		public void ExchangeManagedLogger(ManagedLogger managedLogger)
		{
			logger = managedLogger;
		}   

		internal ManagedLogger Logger
		{
			get
			{
				return logger;
			}
		}
	
		internal void Log(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message)
		{
			logger.Log(logLevel, ex, message);
		}
	
		internal void Log(ManagedLogger.LogLevel logLevel, params object[] message)
		{
			logger.Log(logLevel, message);
		}

		internal void LogAndPrint(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message)
		{
			logger.LogAndPrint(logLevel, ex, message);
		}

		internal void LogAndPrint(ManagedLogger.LogLevel logLevel, params object[] message)
		{
			logger.LogAndPrint(logLevel, message);
		}

		internal void Print(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message)
		{
			logger.Print(logLevel, ex, message);
		}
	
		internal void Print(ManagedLogger.LogLevel logLevel, params object[] message)
		{
			logger.Print(logLevel, message);
		}
		
		
		internal event EventHandler<HighVolumeChangeEventArgs> HighVolumeChange;
		
		internal event EventHandler<HighVolumeChangeEventArgs> HighVolumeChangePost;
		
		/// <summary>
		/// Nothing is raised for null args. Each delegate is copied into a local before its null
		/// check, and HighVolumeChange handlers run before HighVolumeChangePost handlers.
		/// </summary>
		protected void OnEvents(HighVolumeChangeEventArgs highVolumeChangeEventArgs)
		{
			if (highVolumeChangeEventArgs != null)
			{
				EventHandler<HighVolumeChangeEventArgs> handler = HighVolumeChange;
				
				if (handler != null)
				{
					handler(this, highVolumeChangeEventArgs);
				}
				
				handler = HighVolumeChangePost;
				
				if (handler != null)
				{
					handler(this, highVolumeChangeEventArgs);
				}
			}
		}
		
		
		/// <summary>
		/// Copies the level's volumes, last change and lift-lower peak at construction, so later
		/// updates to the level do not change what handlers see.
		/// </summary>
		internal class HighVolumeChangeEventArgs : MarketDataTypeEventArgs
		{
			private long volume;
			private long filteredVolume;
			
			internal HighVolumeChangeEventArgs(LiiPriceData liiPriceData) :
				base(liiPriceData.IsAsk ? MarketDataType.Ask : MarketDataType.Bid, liiPriceData.Price)
			{
				volume = liiPriceData.Volume(false);
				filteredVolume = liiPriceData.Volume(true);

				LastVolumeChange = liiPriceData.LastVolumeChange;
				MaxVolumeSinceLiftLower = liiPriceData.MaxVolumeSinceLiftLower;
			}

			internal long Volume(bool filtered)
			{
				if (!filtered)
				{
					return volume;
				}
				else
				{
					return filteredVolume;
				}
			}
			
			internal long LastVolumeChange { get; private set; }
			
			internal long MaxVolumeSinceLiftLower { get; private set; }
		}
		
		internal class HighSentimentChangeEventArgs : TimeStampedEventArgs
		{
			internal HighSentimentChangeEventArgs(bool isCleared, bool isAsk,
				long totalAskBookVolume, long totalBidBookVolume) : base()
			{
				IsCleared = isCleared;
				IsAsk = isAsk;
				TotalAskBookVolume = totalAskBookVolume;
				TotalBidBookVolume = totalBidBookVolume;
			}
			
			internal HighSentimentChangeEventArgs(DateTime createdAt, bool isCleared, bool isAsk,
				long totalAskBookVolume, long totalBidBookVolume) : base(createdAt)
			{
				IsCleared = isCleared;
				IsAsk = isAsk;
				TotalAskBookVolume = totalAskBookVolume;
				TotalBidBookVolume = totalBidBookVolume;
			}
			
			internal bool IsCleared { get; private set; }
			internal bool IsAsk { get; private set; }
			internal long TotalAskBookVolume { get; private set; }
			internal long TotalBidBookVolume { get; private set; }
		}
		
		
		internal class AskBidImbalancedEventArgs : MarketDataTypeEventArgs
		{
			internal AskBidImbalancedEventArgs(MarketDataType marketDataType, bool isCleared, int type) :
				base(marketDataType, -1)
			{
				IsCleared = isCleared;
				Type = type;
			}
			
			internal AskBidImbalancedEventArgs(DateTime createdAt, MarketDataType marketDataType, bool isCleared, int type) :
				base(marketDataType, -1, createdAt)
			{
				IsCleared = isCleared;
				Type = type;
			}
			
			internal bool IsCleared { get; private set; }
			
			internal int Type { get; private set; }
		}
		
		
		
		
		
		/// <summary>
		/// The two references can point at different levels sharing one price: one holds the larger
		/// all-time volume, the other the larger all-time change.
		/// </summary>
		internal class HighPricePair
		{
			internal LiiPriceData AllTimeHighVolume;
			internal LiiPriceData AllTimeMaxChange;
			
			internal HighPricePair(LiiPriceData allTimeHighVolume, LiiPriceData allTimeMaxChange)
			{
				AllTimeHighVolume = allTimeHighVolume;
				AllTimeMaxChange = allTimeMaxChange;
			}
		}
		
		
		
		/// <summary>
		/// Unsubscribes from MarketDataManager, drops all event handlers, then empties the book.
		/// </summary>
		public void Dispose()
		{
			removeMarketDataManagerListeners();
			
			HighVolumeChange = null;
			HighVolumeChangePost = null;
			
			ClearBook();
		}
	}
}
