/*
 * Tests SortedPrices<string> on the 0.25-tick bars. Added values are "p" plus the price, and
 * OnFill makes "f" plus the price, so the asserts show which entries were added and which were
 * filled. The tests cover tick keying and order, neighbours, inclusive ranges, gap filling and
 * trimming to a window of ticks.
 */
using System.Collections.Generic;
using System.Linq;
using Com.CalriNo.MarketData;
using Xunit;

namespace AuctionDashboard.Tests
{
	public class SortedPricesTests
	{
		private static SortedPrices<string> prices(params double[] at)
		{
			var sp = new SortedPrices<string>(TestMarket.NewBars()) { OnFill = p => "f" + p };
			foreach (double p in at)
				sp.Add(p, "p" + p);
			return sp;
		}

		[Fact]
		public void PricesAreKeyedByTickAndKeptInAscendingOrder()
		{
			var sp = prices(101.0, 100.0, 100.5);
			string v;
			// 100.4999999 rounds to the 100.5 tick.
			Assert.True(sp.TryGetValue(100.4999999, out v));
			Assert.Equal("p100.5", v);
			Assert.Equal(new[] { "p100", "p100.5", "p101" }, sp.ToList());
			Assert.Equal(new[] { 100.0, 100.5, 101.0 }, sp.Keys);
			Assert.Equal("p101", sp.Highest);
			Assert.Equal("p100", sp.Lowest);
		}

		[Fact]
		public void NextAndPriorTickAreTheAdjacentTicksOnlyWhileNextAndPriorSkipGaps()
		{
			var sp = prices(100.0, 100.5, 100.75);
			// 100.25 is missing, so NextTick from 100 and PriorTick from 100.5 find nothing, while
			// Next and Prior step over the gap.
			Assert.Null(sp.NextTick(100.0));
			Assert.Equal("p100.75", sp.NextTick(100.5));
			Assert.Null(sp.PriorTick(100.5));
			Assert.Equal("p100.5", sp.Next(100.0));
			Assert.Equal("p100", sp.Prior(100.5));
		}

		[Fact]
		public void RangeQueriesIncludeBothEnds()
		{
			var sp = prices(100.0, 100.25, 100.75, 101.0);
			Assert.Equal(new[] { "p100.25", "p100.75" }, enumerate(sp.GetRangeEnumerator(100.25, 100.75)));
			Assert.Equal(2, sp.CountInRange(100.25, 100.75));
			Assert.Equal("p100.25", sp.HighestInRange(100.0, 100.5));
			Assert.Equal("p100.75", sp.LowestInRange(100.5, 101.0));
			// No price sits at 100.5, so a range of just that tick is empty.
			Assert.Null(sp.HighestInRange(100.5, 100.5));
		}

		[Fact]
		public void TryFillToFillsTheGapToANewPriceAndKeepsAnExistingOne()
		{
			var sp = prices(100.0);
			string v;
			// Fills 100.25 and 100.5 with OnFill as well, and returns true because 100.75 was new.
			Assert.True(sp.TryFillTo(100.75, out v));
			Assert.Equal("f100.75", v);
			Assert.Equal(new[] { "p100", "f100.25", "f100.5", "f100.75" }, sp.ToList());
			// An existing price returns false and hands back the value it already has.
			Assert.False(sp.TryFillTo(100.25, out v));
			Assert.Equal("f100.25", v);
			Assert.True(sp.HasNoGaps());
		}

		[Fact]
		public void TryAddAndFixRangeKeepsOnlyTheRangeOfTicksEndingAtTheNewPrice()
		{
			var sp = prices(100.0, 100.25, 100.5, 100.75, 101.0);
			string v;
			// Three ticks ending at the new 101.25 keep 100.75, 101 and 101.25.
			Assert.True(sp.TryAddAndFixRange(101.25, 3, out v));
			Assert.Equal(new[] { 100.75, 101.0, 101.25 }, sp.Keys);
			// A new price below the range keeps the three ticks from 100.5 up, so 101.25 is
			// dropped.
			Assert.True(sp.TryAddAndFixRange(100.5, 3, out v));
			Assert.Equal(new[] { 100.5, 100.75, 101.0 }, sp.Keys);
			// 101 is already held, so the call returns false with its value.
			Assert.False(sp.TryAddAndFixRange(101.0, 3, out v));
			Assert.Equal("p101", v);
		}

		/// <summary>
		/// Drains the enumerator from its current position without resetting it.
		/// </summary>
		private static List<string> enumerate(IEnumerator<string> e)
		{
			var list = new List<string>();
			while (e.MoveNext())
				list.Add(e.Current);
			return list;
		}
	}
}
