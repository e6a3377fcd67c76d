/*
 * Maps prices to values in a SortedList keyed by integer ticks, converting each double price
 * through PriceUtil against the owning Bars on the way in and out, so ordering and lookup work on
 * exact integers. Besides plain add, lookup and remove, it answers neighbour and range queries,
 * trims or extracts from either end, and creates missing tick entries through the OnFill callback,
 * which must be set before any fill method runs. Two nested enumerators walk either one inclusive
 * key range or the union of several lists' clamped ranges, in ascending tick order.
 */
namespace Com.CalriNo.MarketData {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using NinjaTrader.Data;
	
	internal class SortedPrices<TPrice> : IEnumerable<TPrice>, ISortedPrices<TPrice> {
		/// <summary>
		/// At each tick, the first range in argument order that holds that key supplies the value.
		/// </summary>
		internal static IEnumerator<TPrice> CreateCompositeEnumerator(params CompositeRange[] ranges) {
			return new CompositeEnumerator(ranges);
		}
		/// <summary>
		/// Bars is required because every price conversion depends on it.
		/// </summary>
		internal SortedPrices(Bars bars) {
			if(bars == null)
				throw new ArgumentNullException("bars", "SortedPrices(Bars): bars may not be null.");
					
			Bars = bars;
			prices = new SortedList<int, TPrice>();
		}
		internal SortedPrices(Bars bars, int capacity) {		
			if(bars == null)
				throw new ArgumentNullException("bars", "SortedPrices(Bars): bars may not be null.");
						
			Bars = bars;
			prices = new SortedList<int, TPrice>(capacity);
		}
		/// <summary>
		/// Copies the key/value pairs into a new list; the values themselves are not cloned, so
		/// reference-type values are shared with the source.
		/// </summary>
		internal SortedPrices(SortedPrices<TPrice> sortedPrices) {		
			Bars = sortedPrices.Bars;
			prices = new SortedList<int, TPrice>(sortedPrices.prices);
		}
		
		internal Bars Bars { get; private set; }	
				
		/// <summary>
		/// Prices that round to the same tick share one key, so a second add at that tick throws
		/// from SortedList.Add.
		/// </summary>
		internal void Add(double price, TPrice value) {
			prices.Add(PriceUtil.ToTicks(Bars, price), value);
		}
		/// <summary>
		/// Returns false and keeps the stored value when the tick is already present.
		/// </summary>
		internal bool TryAdd(double price, TPrice value) {
			int key = PriceUtil.ToTicks(Bars, price);
				
			if(prices.IndexOfKey(key) < 0) {
				prices.Add(key, value);
				
				return true;
			}
			
			return false;
		}
		/// <summary>
		/// Returns the replaced value, or default(TPrice) when the tick was new, so a stored
		/// default cannot be told apart from an insert.
		/// </summary>
		internal TPrice Set(double price, TPrice value) {
			int priceInTicks = PriceUtil.ToTicks(Bars, price);
			TPrice priorValue = default(TPrice);
			
			if(prices.TryGetValue(priceInTicks, out priorValue))
				prices[priceInTicks] = value;
			else
				prices.Add(priceInTicks, value);
				
			return priorValue;
		}
		internal bool Remove(double price) {
			return prices.Remove(PriceUtil.ToTicks(Bars, price));
		}
		/// <summary>
		/// Linear search with default equality; only the first match, the lowest-priced one, is
		/// removed.
		/// </summary>
		internal bool Remove(TPrice value) {
			int index = prices.IndexOfValue(value);
			
			if(index < 0)
				return false;
			
			prices.RemoveAt(index);
			return true;
		}
		internal bool TryRemove(double price, out TPrice value) {
			int index = prices.IndexOfKey(PriceUtil.ToTicks(Bars, price));
			
			if(index < 0) {
				value = default(TPrice);
				return false;
			}
			
			value = prices.Values[index];
			
			prices.RemoveAt(index);
			return true;
		}		
		/// <summary>
		/// Walks from the top down so RemoveAt only shifts entries already visited.
		/// </summary>
		internal void RemoveWhere(Func<TPrice, bool> predicate) {
			int index = prices.Count - 1;
			
			while(index >= 0) {
				if(predicate(prices.Values[index]))
					prices.RemoveAt(index);
					
				index--;
			}	
		}
		
		internal bool ContainsKey(double price) {
			return prices.IndexOfKey(PriceUtil.ToTicks(Bars, price)) >= 0;
		}			
		public bool TryGetValue(double price, out TPrice value) {
			return prices.TryGetValue(PriceUtil.ToTicks(Bars, price), out value);
		}
		/// <summary>
		/// The getter throws when the tick is absent; the setter adds or replaces.
		/// </summary>
		internal TPrice this[double price] {
			get { 
				return prices[PriceUtil.ToTicks(Bars, price)]; 
			}
			set { 
				prices[PriceUtil.ToTicks(Bars, price)] = value; 
			}
		}
		/// <summary>
		/// Builds a new ascending list of prices on each call, so the result does not track later
		/// changes.
		/// </summary>
		internal IList<double> Keys {
			get { 
				List<double> prices = new List<double>(this.prices.Count); 
				
				foreach(int tickKey in this.prices.Keys)
					prices.Add(PriceUtil.ToPrice(Bars, tickKey));
					
				return prices;
			}
		}
		
		internal int IndexOfPrice(double price) {
			return prices.IndexOfKey(PriceUtil.ToTicks(Bars, price));
		}
		/// <summary>
		/// Exposes the SortedList's live value view, which reflects later changes to this list.
		/// </summary>
		internal IList<TPrice> Values {
			get { return prices.Values; }
		}
		internal int IndexOfValue(TPrice value) {
			return prices.IndexOfValue(value);
		}
		internal double PriceOfValue(TPrice value) {
			int index = prices.IndexOfValue(value);
			
			if(index < 0)
				return double.NaN;
				
			return PriceUtil.ToPrice(Bars, prices.Keys[index]);
		}
		internal TPrice GetValueAt(int index) {
			return prices.Values[index];
		}
		internal double GetPriceAt(int index) {
			if(index < 0 || index >= prices.Count)
				throw new IndexOutOfRangeException("SortedPrices.GetPriceAt(" + index + ") Count == " + prices.Count + ".");
			
			return PriceUtil.ToPrice(Bars, prices.Keys[index]);
		}
		
		public int Count { 
			get { return prices.Count; }
		}
		
		/// <summary>
		/// Counts keys in the inclusive tick range, stopping at the first key above max. Example:
		/// keys 10, 11, 13 with min 11 and max 12 give 1.
		/// </summary>
		internal int CountInRange(double min, double max) {
			int count = 0;
			int tkMin = PriceUtil.ToTicks(Bars, min);
			int tkMax = PriceUtil.ToTicks(Bars, max);
					
			for(int i = 0; i < prices.Count; i++)				
				if(prices.Keys[i] >= tkMin) {
					if(prices.Keys[i] > tkMax)
						break;
						
					count++;
				}
				
			return count;
		}
		internal Dictionary<double, TPrice> GetRange(double min, double max) {
			Dictionary<double, TPrice> prices = new Dictionary<double, TPrice>();
			int tkMin = PriceUtil.ToTicks(Bars, min);
			int tkMax = PriceUtil.ToTicks(Bars, max);
				
			foreach(KeyValuePair<int, TPrice> pair in this.prices)
				if(pair.Key >= tkMin) {
					if(pair.Key > tkMax)
						break;
						
					prices.Add(PriceUtil.ToPrice(Bars, pair.Key), pair.Value);
				}

			return prices;
		}
		/// <summary>
		/// Returns default(TPrice) when empty, the same as a stored default value.
		/// </summary>
		public TPrice Highest {
			get {
				if(prices.Count == 0)
					return default(TPrice);
		
		 		return prices.Values[prices.Count - 1];
			}
		}
		public TPrice Lowest  { 
			get {
				if(prices.Count == 0)
					return default(TPrice);
		
		 		return prices.Values[0];
			}
		}
		
		public double HighestPrice {
			get {
				if(prices.Count == 0)
					return double.NaN;
		
		 		return PriceUtil.ToPrice(Bars, prices.Keys[prices.Count - 1]);
			}
		}
		public double LowestPrice  { 
			get {
				if(prices.Count == 0)
					return double.NaN;
		
		 		return PriceUtil.ToPrice(Bars, prices.Keys[0]);
			}
		}
		/// <summary>
		/// Scans down to the greatest key at or below the price's tick. Example: keys 10, 12, 15
		/// and tick 13 return the value at 12; a tick below every key returns default.
		/// </summary>
		public TPrice Max(double price) {
			int key = PriceUtil.ToTicks(Bars, price);
			int index = prices.Count - 1;
			
			while(index >= 0) {
				if(prices.Keys[index] <= key)
					break;

				index--;				 
			}
			
			if(index < 0)
				return default(TPrice);
					
			return prices.Values[index];
		}
		/// <summary>
		/// Scans up to the smallest key at or above the price's tick, or returns default when every
		/// key is lower.
		/// </summary>
		public TPrice Min(double price) {
			int key = PriceUtil.ToTicks(Bars, price);
			int index = 0;
			
			while(index < prices.Count) {
				if(prices.Keys[index] >= key)
					break;

				index++;				 
			}
			
			if(index >= prices.Count)
				return default(TPrice);
					
			return prices.Values[index];
		}
		/// <summary>
		/// Skips keys above max from the top, returns the first key still at or above min, and
		/// stops once keys fall below min.
		/// </summary>
		internal TPrice HighestInRange(double min, double max) {
			int tkMin = PriceUtil.ToTicks(Bars, min);
			int tkMax = PriceUtil.ToTicks(Bars, max);
			int index = prices.Count - 1;
			
			while(index >= 0) {
				if(prices.Keys[index] <= tkMax) {
					if(prices.Keys[index] <= tkMax && prices.Keys[index] >= tkMin)
						return prices.Values[index];
					
					if(prices.Keys[index] < tkMin)
						break;
				}
				
				index--;				 
			}
			
			return default(TPrice);
		}
		internal TPrice LowestInRange(double min, double max) {
			int tkMin = PriceUtil.ToTicks(Bars, min);
			int tkMax = PriceUtil.ToTicks(Bars, max);
			int index = 0;
			
			while(index < prices.Count) {
				if(prices.Keys[index] >= tkMin) {
					if(prices.Keys[index] >= tkMin && prices.Keys[index] <= tkMax)
						return prices.Values[index];
					
					if(prices.Keys[index] > tkMax)
						break;
				}
				
				index++;				 
			}
			
			return default(TPrice);
		}
		/// <summary>
		/// Requires the price's exact tick to be stored: a missing key makes IndexOfKey return -1,
		/// so index becomes 0 and default is returned.
		/// </summary>
		internal TPrice Next(double price) {					
			int index = prices.IndexOfKey(PriceUtil.ToTicks(Bars, price)) + 1;
			
			if(index > 0 && index < prices.Count)
				return prices.Values[index];
			
			return default(TPrice);
		}
		/// <summary>
		/// A missing tick gives index -2 and the first entry gives -1; both return default.
		/// </summary>
		internal TPrice Prior(double price) {
			int index = prices.IndexOfKey(PriceUtil.ToTicks(Bars, price)) - 1;
			
			if(index < 0)
				return default(TPrice);
				
			return prices.Values[index];				
		}
		/// <summary>
		/// Looks only at the key exactly one above, returning default when that tick is absent even
		/// if higher keys exist.
		/// </summary>
		public TPrice NextTick(double price) {
			TPrice nextTickPrice;
			
			prices.TryGetValue(PriceUtil.ToTicks(Bars, price) + 1, out nextTickPrice);
			
			return nextTickPrice;			
		}
		public TPrice PriorTick(double price) {
			TPrice nextTickPrice;
			
			prices.TryGetValue(PriceUtil.ToTicks(Bars, price) - 1, out nextTickPrice);
			
			return nextTickPrice;			
		}
		/// <summary>
		/// Strict means exactly one tick beyond either end; non-strict means anywhere outside the
		/// stored span. An empty list accepts any price.
		/// </summary>
		internal bool IsNewHeadOrTail(double price, bool strict) {
			if(prices.Count == 0)
				return true;
				
			int priceInTicks = PriceUtil.ToTicks(Bars, price);
			
			if(strict)
				return priceInTicks == prices.Keys[0] - 1 || priceInTicks == prices.Keys[prices.Count - 1] + 1;
			else
				return priceInTicks < prices.Keys[0] || priceInTicks > prices.Keys[prices.Count - 1];
		}
		internal bool IsNewHead(double price, bool strict) {
			if(prices.Count == 0)
				return true;
				
			int priceInTicks = PriceUtil.ToTicks(Bars, price);
			
			if(strict)
				return priceInTicks == prices.Keys[0] - 1;
			else
				return priceInTicks < prices.Keys[0];
		}
		internal bool IsNewTail(double price, bool strict) {
			if(prices.Count == 0)
				return true;
				
			int priceInTicks = PriceUtil.ToTicks(Bars, price);
			
			if(strict)
				return priceInTicks == prices.Keys[prices.Count - 1] + 1;
			else
				return priceInTicks > prices.Keys[prices.Count - 1];
		}
		/// <summary>
		/// True when each key is one above the previous one, including when there are zero or one
		/// entries.
		/// </summary>
		internal bool HasNoGaps() {
			for(int count = 1; count < prices.Count; count++)
				if(prices.Keys[count] != prices.Keys[count - 1] + 1)
					return false;
					
			return true;
		}	
		/// <summary>
		/// Validates that the price would land at position index, then adds it by key, so index
		/// only gates the checks. In strict mode with index above zero, the tick distance from the
		/// head must equal index: with head 100 and index 3, only tick 103 passes. noGaps also
		/// requires the key at index-1 to be exactly one below. Non-strict mode only checks that
		/// the tick falls between the neighbours at index-1 and index. An empty list takes any
		/// price when index is not negative.
		/// </summary>
		internal bool TryInsertAtTick(double price, TPrice value, int index, bool strict, bool noGaps) {
			if(index < 0)
				return false;
			
			if(prices.Count == 0) {
				prices.Add(PriceUtil.ToTicks(Bars, price), value);
				return true;
			}
			
			int priceInTicks = PriceUtil.ToTicks(Bars, price);
				
			if(strict) {
				if(index == 0) {
					if(noGaps) {
						if(priceInTicks != prices.Keys[0] - 1)
							return false;
							
					} else if(priceInTicks >= prices.Keys[0]) 
						return false;
					
				} else {
					if(priceInTicks <= prices.Keys[0]) 
						return false;
						
					if(priceInTicks - prices.Keys[0] != index)
						return false;
						
					if(noGaps) {
						if(index > prices.Count || prices.Keys[index - 1] != priceInTicks - 1)
							return false;
						
					} else if(prices.IndexOfKey(priceInTicks) >= 0)
						return false;
				}
				
			} else if(index == 0) { 
				if(priceInTicks >= prices.Keys[0]) 
				 	return false;
				
			} else if(index >= prices.Count) {
				if(priceInTicks <= prices.Keys[index - 1])
				 	return false;
				
			} else if(priceInTicks <= prices.Keys[index - 1] || priceInTicks >= prices.Keys[index])
				return false; 
							
			prices.Add(PriceUtil.ToTicks(Bars, price), value);

			return true;
		}
		/// <summary>
		/// Removes keys strictly below the price's tick; a key equal to it stays.
		/// </summary>
		internal void RemoveBelow(double price) {
			int key = PriceUtil.ToTicks(Bars, price);
			
			while(prices.Count > 0) {
				if(prices.Keys[0] >= key)
					break;	
					
				prices.RemoveAt(0);
			}
		}
		internal void RemoveAbove(double price) {
			int key = PriceUtil.ToTicks(Bars, price);
			int index;
			
			while((index = prices.Count - 1) >= 0) {
				if(prices.Keys[index] <= key)
					break;	
					
				prices.RemoveAt(index);
			}
		}
		internal List<TPrice> ExtractBelow(double price) {
			List<TPrice> extracted = new List<TPrice>();
			int key = PriceUtil.ToTicks(Bars, price);
			
			while(prices.Count > 0) {
				if(prices.Keys[0] >= key)
					break;	
					
				extracted.Add(prices.Values[0]);
				prices.RemoveAt(0);
			}
			
			return extracted;
		}
		/// <summary>
		/// Values are removed from the top but inserted at the front, so the result stays
		/// ascending.
		/// </summary>
		internal List<TPrice> ExtractAbove(double price) {
			List<TPrice> extracted = new List<TPrice>();
			int key = PriceUtil.ToTicks(Bars, price);
			int index;
			
			while((index = prices.Count - 1) >= 0) {
				if(prices.Keys[index] <= key)
					break;
				
				extracted.Insert(0, prices.Values[index]);
				prices.RemoveAt(index);
			}
			
			return extracted;
		}
		/// <summary>
		/// Creates the value for a missing tick from that tick's price; a null callback throws
		/// NullReferenceException as soon as any fill method needs a new entry.
		/// </summary>
		internal Func<double, TPrice> OnFill { get; set; }
		
		/// <summary>
		/// Trims the list to a window of range ticks around the key, then adds the key if it is
		/// missing. At or below the head, keys at or above key+range are dropped; at or above the
		/// tail, keys at or below key-range are dropped.
		/// </summary>
		internal bool TryAddAndFixRange(double price, int range, out TPrice nowCurrentValue) {
			if(range <= 0)
				throw new ArgumentOutOfRangeException("range", range, "SortedPrices.TryAddAndFixRange: range must be > 0.");
				
			int key = PriceUtil.ToTicks(Bars, price);
			int index;
			
			if(prices.Count > 0) {
				if(key <= prices.Keys[0]) {
					int max = key + range;
					
					while((index = prices.Count - 1) >= 0) {
						if(prices.Keys[index] < max)
							break;
							
						prices.RemoveAt(index);
					}
					
				} else if(key >= prices.Keys[prices.Count - 1]) {
					int min = key - range;
						
					while(prices.Count > 0) {
						if(prices.Keys[0] > min)
							break;
							
						prices.RemoveAt(0);
					}
					
				} else {
					int key2;
					// Inside the span, the window is centred using integer halving. Example: key
					// 100 and range 5 drop keys above 102 and then at or below 97, keeping
					// 98..102. The key itself always lies inside the window and is never trimmed.
					int diff = (key + range / 2);
					
					while((key2 = prices.Count - 1) >= 0) {
						if(prices.Keys[key2] <= diff)
							break;
							
						prices.RemoveAt(key2);
					}
					
					diff -= range;
					
					while(prices.Count > 0) {
						if(prices.Keys[0] > diff)
							break;
							
						prices.RemoveAt(0);
					}
				}
				
				// An existing entry is returned unchanged with false; gaps are never filled here.
				if(prices.TryGetValue(key, out nowCurrentValue))
					return false;
			}
			
			nowCurrentValue = OnFill(PriceUtil.ToPrice(Bars, key));
			prices[key] = nowCurrentValue;
				
			return true;
		}	
		
		/// <summary>
		/// Trims exactly as the overload above, but returns only whether a new entry was created.
		/// </summary>
		internal bool TryAddAndFixRange(double price, int range) {
			if(range <= 0)
				throw new ArgumentOutOfRangeException("range", range, "SortedPrices.TryAddAndFixRange: range must be > 0.");
				
			int key = PriceUtil.ToTicks(Bars, price);
			int index;
			
			if(prices.Count > 0) {
				if(key <= prices.Keys[0]) {
					int max = key + range;
					
					while((index = prices.Count - 1) >= 0) {
						if(prices.Keys[index] < max)
							break;
							
						prices.RemoveAt(index);
					}
					
				} else if(key >= prices.Keys[prices.Count - 1]) {
					int min = key - range;
						
					while(prices.Count > 0) {
						if(prices.Keys[0] > min)
							break;
							
						prices.RemoveAt(0);
					}
					
				} else {
					int key2;
					int diff = (key + range / 2);
					
					while((key2 = prices.Count - 1) >= 0) {
						if(prices.Keys[key2] <= diff)
							break;
							
						prices.RemoveAt(key2);
					}
					
					diff -= range;
					
					while(prices.Count > 0) {
						if(prices.Keys[0] > diff)
							break;
							
						prices.RemoveAt(0);
					}
				}
				
				if(prices.IndexOfKey(key) >= 0)
					return false;
			}
			
			prices[key] = OnFill(PriceUtil.ToPrice(Bars, key));
				
			return true;
		}
		/// <summary>
		/// When the tick is missing, first fills each missing tick between the nearer end and the
		/// key, so the list stays contiguous. Example: head 100 with key 97 fills 99 and 98, then
		/// 97. A missing key between head and tail gets only its own entry.
		/// </summary>
		internal bool TryFillTo(double price, out TPrice nowCurrentValue) {
			int key = PriceUtil.ToTicks(Bars, price);
			
			if(prices.TryGetValue(key, out nowCurrentValue))
				return false;
				
			if(prices.Count > 0) {
				// are under the head?
				if(key < prices.Keys[0]) {
					for(int k = prices.Keys[0] - 1; k > key; k--)
						prices[k] = OnFill(PriceUtil.ToPrice(Bars, k));
					
				// fill between tail and us?
				} else if(key > prices.Keys[prices.Count - 1]) {
					for(int k = prices.Keys[prices.Count - 1] + 1; k < key; k++)
						prices[k] = OnFill(PriceUtil.ToPrice(Bars, k));	
				}
			}
			
			nowCurrentValue = OnFill(PriceUtil.ToPrice(Bars, key));
			prices[key] = nowCurrentValue;
			
			return true;
		}
		
		/// <summary>
		/// Creates only missing entries, with both ends inclusive; existing values are kept.
		/// </summary>
		internal void FillRange(double lowPrice, double highPrice) {
			int lowKey = PriceUtil.ToTicks(Bars, lowPrice);
			int highKey = PriceUtil.ToTicks(Bars, highPrice);
					
			for(int key = lowKey; key <= highKey; key++)
				if(prices.IndexOfKey(key) < 0)
					prices[key] = OnFill(PriceUtil.ToPrice(Bars, key));
		}
		/// <summary>
		/// Ends are exclusive. Example: ticks 10 and 14 fill 11..13.
		/// </summary>
		internal void FillRangeInside(double lowPriceExclusive, double highPriceExclusive) {
			int lowKey = PriceUtil.ToTicks(Bars, lowPriceExclusive) + 1;
			int highKey = PriceUtil.ToTicks(Bars, highPriceExclusive) - 1;
					
			for(int key = lowKey; key <= highKey; key++)
				if(prices.IndexOfKey(key) < 0)
					prices[key] = OnFill(PriceUtil.ToPrice(Bars, key));
		}
		/// <summary>
		/// Afterwards the keys are exactly lowKey..highKey, and values already inside that range
		/// are kept.
		/// </summary>
		internal void TrimAndFill(double lowPrice, double highPrice) {
			int lowKey = PriceUtil.ToTicks(Bars, lowPrice);
			int highKey = PriceUtil.ToTicks(Bars, highPrice);
			int key;
			
			while(prices.Count > 0) {
				if(prices.Keys[0] >= lowKey)
					break;	
					
				prices.RemoveAt(0);
			}
			
			while((key = prices.Count - 1) >= 0) {
				if(prices.Keys[key] <= highKey)
					break;	
				
				prices.RemoveAt(key);
			}
										
			for(key = lowKey; key <= highKey; key++)
				if(prices.IndexOfKey(key) < 0)
					prices[key] = OnFill(PriceUtil.ToPrice(Bars, key));
		}	
		/// <summary>
		/// Moves every entry below the price into destination; an entry whose tick already exists
		/// there is left out, removed from this list anyway, and returned. The captured destination
		/// bounds skip the key search for ticks outside its span; for an empty destination the
		/// MaxValue/MinValue sentinels make that check always false.
		/// </summary>
		internal List<TPrice> TryTransferBelow(SortedPrices<TPrice> destination, double price) {
			if(prices.Count == 0)
				return new List<TPrice>(0);
	
			List<TPrice> extracted = new List<TPrice>();	
			int key = PriceUtil.ToTicks(Bars, price);
			int destinationMinKey;
			int destinationMaxKey;
			
			if(destination.prices.Count > 0) {
				destinationMinKey = destination.prices.Keys[0];
				destinationMaxKey = destination.prices.Keys[destination.prices.Count - 1];
				
			} else {
				destinationMinKey = int.MaxValue;
				destinationMaxKey = int.MinValue;
			}
						
			while(prices.Count > 0) {
				int newKey;
				
				if((newKey = prices.Keys[0]) >= key)
					break;	
				
				if(newKey >= destinationMinKey && newKey <= destinationMaxKey && destination.prices.IndexOfKey(newKey) >= 0)
					extracted.Add(prices.Values[0]);
				else
					destination.prices.Add(newKey, prices.Values[0]);
				
				prices.RemoveAt(0);
			}
			
			return extracted;
		}
		
		/// <summary>
		/// Fills missing ticks here, then copies each value into destination only where destination
		/// lacks that tick, so the same value objects end up in both lists.
		/// </summary>
		internal void FillAndTryCopyTo(double lowPrice, double highPrice, SortedPrices<TPrice> destination) {
			int lowKey = PriceUtil.ToTicks(Bars, lowPrice);
			int highKey = PriceUtil.ToTicks(Bars, highPrice);
					
			for(int key = lowKey; key <= highKey; key++) {
				TPrice value;
				
				if(!prices.TryGetValue(key, out value)) {
					value = OnFill(PriceUtil.ToPrice(Bars, key));
					prices[key] = value;
				}
				
				
				if(destination.prices.IndexOfKey(key) < 0)
					destination.prices[key] = value;
			}
		}
		/// <summary>
		/// The copy keeps the same Bars and tick keys with transformed values.
		/// </summary>
		internal SortedPrices<T2> MakeCopy<T2>(Func<TPrice, T2> transform) {
			SortedPrices<T2> copy = new SortedPrices<T2>(Bars, prices.Count);
			
			foreach(KeyValuePair<int, TPrice> pair in prices)
				copy.prices.Add(pair.Key, transform(pair.Value));
				
			return copy;
		}
		internal SortedPrices<T2> MakeCopy<T2>(Func<double, TPrice, T2> transform) {
			SortedPrices<T2> copy = new SortedPrices<T2>(Bars, prices.Count);
			
			foreach(KeyValuePair<int, TPrice> pair in prices)
				copy.prices.Add(pair.Key, transform(PriceUtil.ToPrice(Bars, pair.Key), pair.Value));
				
			return copy;
		}
		/// <summary>
		/// Copies only entries inside the inclusive tick range.
		/// </summary>
		internal SortedPrices<T2> MakeCopy<T2>(double lowPrice, double highPrice, Func<TPrice, T2> transform) {
			int lowKey = PriceUtil.ToTicks(Bars, lowPrice);
			int highKey = PriceUtil.ToTicks(Bars, highPrice);
			SortedPrices<T2> copy = new SortedPrices<T2>(Bars, Math.Max(0, lowKey - highKey + 1));
			
			foreach(KeyValuePair<int, TPrice> pair in prices)
				if(pair.Key >= lowKey) {
					if(pair.Key > highKey)
						break;
						
					copy.prices.Add(pair.Key, transform(pair.Value));
				}
				
			return copy;
		}
		/// <summary>
		/// Stops as soon as onEach returns false.
		/// </summary>
		internal void Iterate(Func<double, TPrice, bool> onEach) {	
			foreach(KeyValuePair<int, TPrice> pair in prices)
				if(!onEach(PriceUtil.ToPrice(Bars, pair.Key), pair.Value))
					break;
					
		}
		/// <summary>
		/// Without inclusive, both ends are exclusive; inclusive widens the bounds by one tick each
		/// way. Example: ticks 10 and 13 visit 11 and 12, or 10..13 when inclusive. Iteration also
		/// stops when onEach returns false.
		/// </summary>
		internal void Iterate(double min, double max, bool inclusive, Func<double, TPrice, bool> onEach) {	
			int tkMin = PriceUtil.ToTicks(Bars, min);
			int tkMax = PriceUtil.ToTicks(Bars, max);
			
			if(inclusive) {
				tkMin--;
				tkMax++;
			}
			
			foreach(KeyValuePair<int, TPrice> pair in prices)
				if(pair.Key > tkMin && (pair.Key >= tkMax || !onEach(PriceUtil.ToPrice(Bars, pair.Key), pair.Value)))
					break;					
		}
							
		#region IEnumerable<TPrice> Members (Plus also Count, Highest, Lowest, HighestPrice, LowestPrice, Next, Prior)
		
		/// <summary>
		/// Both ends of the range are inclusive.
		/// </summary>
		public IEnumerator<TPrice> GetRangeEnumerator(double min, double max) {
			return new RangeEnumerator(prices, PriceUtil.ToTicks(Bars, min), PriceUtil.ToTicks(Bars, max));
		}		

		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification="Internal class.")]	
		public IEnumerator<TPrice> GetEnumerator() {
			return prices.Values.GetEnumerator();
		}	

		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification="Internal class.")]
		IEnumerator IEnumerable.GetEnumerator() {
			return prices.Values.GetEnumerator();
		}
		
		internal TPrice[] ToArray() {
			TPrice[] to = new TPrice[prices.Count];
			
			prices.Values.CopyTo(to, 0);
			
			return to;
		}
		#endregion

		#region ICollection<TPrice> Members

		internal void TrimExcess() {
			prices.TrimExcess();
		}
		
		internal void Clear() {
			prices.Clear();
		}
		#endregion
	
		public override string ToString() {
			return prices.ToString();
		}	
		
		// fields
		private SortedList<int, TPrice> prices;
		
		// inner classes
		internal class CompositeRange {
			private SortedPrices<TPrice> list;
			
			/// <summary>
			/// Clamps the requested range to the list's stored key span. Example: keys 100..110
			/// with ticks 90 and 105 give Min 100 and Max 105. An empty list or a range missing the
			/// span gets Min int.MaxValue and Max int.MinValue, so it matches nothing and does not
			/// widen the composite bounds.
			/// </summary>
			internal CompositeRange(SortedPrices<TPrice> list, double min, double max) {
				this.list = list;
				
				if(list.prices.Keys.Count > 0) {
					this.Min = Math.Max(list.prices.Keys[0], PriceUtil.ToTicks(list.Bars, min));
					this.Max = Math.Min(list.prices.Keys[list.prices.Keys.Count - 1], PriceUtil.ToTicks(list.Bars, max));
					
					if(this.Min > list.prices.Keys[list.prices.Keys.Count - 1] || Max < list.prices.Keys[0]) {
						Min = int.MaxValue;
						Max = int.MinValue;
					}
					
				} else {
					this.Min = int.MaxValue;
					this.Max = int.MinValue;
				}	
			}
			
			internal bool TryGetPrice(int priceKey, out TPrice price) {
				if(priceKey >= Min && priceKey <= Max && list.prices.TryGetValue(priceKey, out price))
					return true;
				else {
					price = default(TPrice);
						
					return false;
				}	
			}	
			
			internal int Min { get; private set; }
			internal int Max { get; private set; }
		}
		
		/// <summary>
		/// Steps through every integer tick from the smallest Min to the largest Max, so its cost
		/// grows with the tick span rather than the entry count. When every range is empty, max
		/// stays int.MinValue and MoveNext returns false at once.
		/// </summary>
		private class CompositeEnumerator : IDisposable, IEnumerator<TPrice> {
			private CompositeRange[] ranges;
			private int current;
			private TPrice currentPrice;
			private int min = int.MaxValue;
			private int max = int.MinValue;
			
			internal CompositeEnumerator(CompositeRange[] ranges) {
				this.ranges = ranges;
				
				foreach(CompositeRange range in ranges) {
					min = Math.Min(min, range.Min);
					max = Math.Max(max, range.Max);
				}
				
				Reset();	
			}
    		public TPrice Current {
				get { return currentPrice; }					
			} 
			
			object IEnumerator.Current {
				get { return currentPrice; }					
			} 
			
			/// <summary>
			/// Increments before probing, so Reset's start of min-1 makes min the first tick tried.
			/// </summary>
			public bool MoveNext() {					
				while(current < max) {	
					current++;

					foreach(CompositeRange range in ranges)
						if(range.TryGetPrice(current, out currentPrice))
							return true;
				}

				currentPrice = default(TPrice);
				
				return false;
			}
						
			public void Reset() {	
				current = min - 1;
				currentPrice = default(TPrice);
			} 

			/// <summary>
			/// Setting current to max makes any later MoveNext return false.
			/// </summary>
			public void Dispose() {
				current = max;
				currentPrice = default(TPrice);
				ranges = null;
			} 
		}

		/// <summary>
		/// The constructor advances to the first key at or above min and caches whether that move
		/// succeeded. The first MoveNext returns that cached result instead of advancing, so the
		/// first in-range entry is not skipped. Enumeration ends at the first key above max.
		/// </summary>
		private class RangeEnumerator : IDisposable, IEnumerator<TPrice> {
			private IEnumerator<KeyValuePair<int, TPrice>> enumerator;
			private int max;
			private bool firstMoveNext;		
			private bool isFirstmoveNext = true;
			
			internal RangeEnumerator(SortedList<int, TPrice> prices, int min, int max) {
				enumerator = prices.GetEnumerator();
				this.max = max;
				
				for(;;) {
					firstMoveNext = enumerator.MoveNext();
					
					if(!firstMoveNext || enumerator.Current.Key >= min)
						break;
				}
			}
			
    		public TPrice Current {
				get { return enumerator.Current.Value; }					
			} 
			
			object IEnumerator.Current {
				get { return enumerator.Current.Value; }					
			} 
			
			public bool MoveNext() {
				if(isFirstmoveNext) {
					isFirstmoveNext = false;
					return firstMoveNext && enumerator.Current.Key <= max;
				}
				
				return enumerator.MoveNext() && enumerator.Current.Key <= max;
			}
						
			public void Reset() {
				this.enumerator.Reset();
			}
			
			public void Dispose() {
				enumerator.Dispose();
			}
		}
	}	
}
