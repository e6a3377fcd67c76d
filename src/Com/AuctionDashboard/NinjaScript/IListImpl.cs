#region Using declarations
using System;
using System.Collections.Generic;
using System.Linq;
using Com.CalriNo.MarketData.LiiPriceLadder;
using Com.CalriNo.Util;
#endregion
namespace Com.AuctionDashboard.NinjaScript
{
	/// <summary>
	/// Wraps the core Auction Dashboard class library DOMLevelHandler.UnsortedPrices and DOMLevelHandler.SortedPrices, whose internal implementation is a sorted array of prices, by exposing a read-only List&lt;double&gt; interface over the underlying price array. This works even though the sorted prices array can can "transition" from an ascending array to an (inverse) descending array. A minor issue is that CopyTo yields elements in the order of the underlying sorted array.
	/// </summary>
	internal class IListImpl<TPrice, TD> : IEnumerable<TPrice>, IList<TPrice>
	{
		private NinjaTrader.Indicator.AuctionDashboard Ad;
		/// <summary>
		/// Keeps the given array reference. convert maps stored elements to TPrice, and unConvert
		/// maps a TPrice back for lookups.
		/// </summary>
		internal IListImpl(NinjaTrader.Indicator.AuctionDashboard ad, TD[] prices, Func<TD,TPrice> convert, Func<TPrice,TD> unConvert)
		{
			Ad = ad;
			this.prices = prices;
			this.convert = convert;
			this.unConvert = unConvert;
		}

		#region private

		protected object MarketDataTreeLock { get { return Ad.AdMarketData.MarketDataTreeLock; } }
		private TD[] prices;
		private Func<TD, TPrice> convert;
		private Func<TPrice, TD> unConvert;

		#endregion


		#region IEnumerable<TPrice>

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<TPrice> GetEnumerator()
		{
			// as long as prices is an array, and its underlying elements are never changed (only the entire array replaced), we can return a simple enumerator
			// for a list that can be re-sorted, enumerating it should snapshot first.
			return new CollectionsUtil.DelegateEnumerator<TPrice,TD>(((IEnumerable<TD>)prices).GetEnumerator(), convert);
		}
		#endregion

		#region ICollection<TPrice>

		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// All mutators do nothing and Remove returns false, matching IsReadOnly. None of them
		/// throws.
		/// </summary>
		public void Add(TPrice item)
		{
		}

		public int Count
		{
			get { return prices.Length; }
		}

		public void Clear()
		{
		}

		public bool Contains(TPrice item)
		{
			// The item is converted back with unConvert and matched by Array.IndexOf, so equality
			// is that of TD.
			lock (MarketDataTreeLock)
				return Array.IndexOf(prices, unConvert(item)) >= 0;
		}

		public void CopyTo(TPrice[] array, int arrayIndex)
		{
			lock (MarketDataTreeLock)
				foreach (var p in prices)
				{
					// Stops at the end of the destination array instead of throwing, so a short
					// array receives a truncated copy.
					if (arrayIndex >= array.Length)
						break;
					array[arrayIndex++] = convert(p);
				}
		}

		public bool Remove(TPrice item)
		{
			return false;
		}

		#endregion

		#region IList<TPrice>

		public int IndexOf(TPrice item)
		{
			lock (MarketDataTreeLock)
				return Array.IndexOf(prices, unConvert(item));
		}

		public void Insert(int index, TPrice item)
		{
		}

		public void RemoveAt(int index)
		{
		}

		public TPrice this[int index]
		{
			get
			{
				// An out-of-range index throws the array's IndexOutOfRangeException.
				lock (MarketDataTreeLock)
					return convert(prices[index]);
			}
			set
			{
			}
		}
		#endregion
	}
}
