/*
 * Presents a window of a SortedPrices collection bounded by LowViewPrice and HighViewPrice, so
 * counts, extremes, neighbor lookups and enumeration ignore prices outside it. The window starts
 * empty, because the low bound is double.MaxValue and the high bound is double.MinValue. It is
 * widened price by price through UpdatePriceRange or set outright through SetPriceRange, and until
 * then lookups return default(TPrice).
 */
using System;
using System.Collections.Generic;
using System.Collections;
using NinjaTrader.Data;

namespace Com.CalriNo.MarketData {
	
	internal class ViewedSortedPrices<TPrice> : IEnumerable<TPrice>, ISortedPrices<TPrice> {
		protected SortedPrices<TPrice> Prices; 
		protected double LowViewPrice = double.MaxValue;
		protected double HighViewPrice = double.MinValue;
		
		internal ViewedSortedPrices(SortedPrices<TPrice> prices) {
			Prices = prices;
		}
		internal ViewedSortedPrices(Bars bars) {
			this.Prices = new SortedPrices<TPrice>(bars);
		}
		internal ViewedSortedPrices(Bars bars, int capacity) {
			this.Prices = new SortedPrices<TPrice>(bars, capacity);
		}
		
		/// <summary>
		/// On an empty window the first call makes both bounds equal to the price.
		/// </summary>
		internal void UpdatePriceRange(double updatedPrice) {
			LowViewPrice = Math.Min(LowViewPrice, updatedPrice);
			HighViewPrice = Math.Max(HighViewPrice, updatedPrice);
		}
		internal void SetPriceRange(double min, double max) {
			LowViewPrice = min;
			HighViewPrice = max;
		}
		/// <returns>whether the range was valid or not</returns>
		internal bool TryGetCurrentPriceRange(out double minRangePrice, out double maxRangePrice) {
			minRangePrice = LowViewPrice;
			maxRangePrice = HighViewPrice;
			// This reports false for the initial window, whose high bound is negative, and for any
			// window whose high bound is below its low bound.
			return maxRangePrice > 0 && maxRangePrice >= minRangePrice;
		}
		protected bool PriceIsOutOfRange(double price) {
			return price < LowViewPrice || price > HighViewPrice;
		}
		public int Count { get { return Prices.CountInPriceRange(LowViewPrice, HighViewPrice); } }
		public TPrice Highest { get { return Prices.HighestInPriceRange(LowViewPrice, HighViewPrice); } }
		public TPrice Lowest { get { return Prices.LowestInPriceRange(LowViewPrice, HighViewPrice); } }
		public TPrice NextPrice(double price) {
			double nextPrice;
			TPrice next = Prices.NextPrice(price, out nextPrice);
			// The next stored price may be several ticks away, and it is returned only when it
			// lies inside the window.
			if (!EqualityComparer<TPrice>.Default.Equals(next, default(TPrice)) && !PriceIsOutOfRange(nextPrice)) return next;
			return default(TPrice);
		}
		public TPrice PriorPrice(double price) {
			double priorPrice;
			TPrice prior = Prices.PriorPrice(price, out priorPrice);
			if (!EqualityComparer<TPrice>.Default.Equals(prior, default(TPrice)) && !PriceIsOutOfRange(priorPrice)) return prior;
			return default(TPrice);
		}
		public TPrice NextTick(double price) {
			// Only the price exactly one tick up is looked up, so a gap gives default even when
			// higher prices are stored.
			double nextTick = PriceUtil.AddTicks(Prices.Bars, price, 1);
			TPrice next;
			if (!PriceIsOutOfRange(nextTick) && Prices.TryGetValue(nextTick, out next)) return next;
			return default(TPrice);
		}
		
		public TPrice PriorTick(double price) {
			double priorTick = PriceUtil.AddTicks(Prices.Bars, price, -1);
			TPrice prior;
			if (!PriceIsOutOfRange(priorTick) && Prices.TryGetValue(priorTick, out prior)) return prior;
			return default(TPrice);
		}
		public bool TryGetValue(double price, out TPrice value) {
			if (PriceIsOutOfRange(price)) {
				value = default(TPrice);
				return false;
			}
			return Prices.TryGetValue(price, out value);
		}
		public IEnumerator<TPrice> GetEnumerator() {
			return Prices.GetRangeEnumerator(LowViewPrice, HighViewPrice);
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}
		public IEnumerator<TPrice> GetRangeEnumerator(double min, double max) {
			// The requested range is clipped to the window at both ends.
			return Prices.GetRangeEnumerator(Math.Max(min, LowViewPrice), Math.Min(max, HighViewPrice));
		}
	}
}
