/*
 * Tests the trade classification and bookkeeping outside any chart. TestMarket wires one Bars, one
 * SessionData and one MarketDataManager around a shared composites collection. Trade lets the
 * manager classify a trade against the current quotes before SessionData adds it to bar 0. Add
 * hands SessionData a trade that is already classified, for any bar and time. The tests cover
 * classification by quote and by uptick, volume and delta per price, per bar and cumulative,
 * session rollover, and POC and value area.
 */
using System;
using System.Linq;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;

namespace AuctionDashboard.Tests
{
	/// <summary>The market data chain of the indicator's pump: ask/bid/last into MarketDataManager, the classified trade into SessionData.</summary>
	internal class TestMarket
	{
		/// <summary>
		/// Monday 10:00 falls inside the 08:30 to 15:15 session built by NewBars.
		/// </summary>
		internal static readonly DateTime Monday = new DateTime(2026, 12, 7, 10, 0, 0);

		internal static Bars NewBars()
		{
			// A future with a tick size of 0.25, on one-minute bars of last trades.
			return new Bars(new Instrument(new MasterInstrument("ES", InstrumentType.Future, 0.25), new DateTime(2026, 12, 18)),
				new Period(PeriodType.Minute, 1, MarketDataType.Last), new Session(new TimeSpan(8, 30, 0), new TimeSpan(15, 15, 0)));
		}

		internal readonly SessionData Session;
		internal readonly MarketDataManager Ia;
		internal readonly AggregatingTick Tick = new AggregatingTick();

		internal TestMarket()
		{
			Bars bars = NewBars();
			var composites = new OfCompositeCollection();
			Session = new SessionData(bars, 2, true, AbsorbedVolumePolicy.None, AbsorbedVolumePolicy.None, 10, false, composites);
			// The composites collection is initialized with the session, so it can only be done
			// once that session exists.
			composites.Initialize(Session);
			Ia = new MarketDataManager(bars, false, 0, 2, true, AbsorbedVolumePolicy.None, composites);
		}

		internal void AskBid(double ask, double bid)
		{
			// The book sizes are always 100; only the prices matter to these tests.
			Ia.UpdateAsk(ask, 100);
			Ia.UpdateBid(bid, 100);
			Tick.CaptureAggregation();
		}

		/// <summary>A trade as the pump plays it; returns how it was classified.</summary>
		internal TickType Trade(double price, long volume)
		{
			// UpdateLast classifies the trade into the shared Tick between the two BeginEndUpdate
			// calls. Every trade goes to bar 0 at Monday 10:00.
			Tick.BeginEndUpdate(true);
			Ia.UpdateLast(Monday, price, volume, Tick);
			Session.AddTick(0, Tick);
			Tick.BeginEndUpdate(false);
			return Tick.TickType;
		}

		/// <summary>An already classified trade into SessionData.</summary>
		internal bool Add(int barId, DateTime time, TickType tickType, double price, long volume)
		{
			// The given TickType is set on the tick directly, so the manager's classification is
			// bypassed.
			Tick.UpdateLast(tickType, time, price, volume, 0);
			return Session.AddTick(barId, Tick);
		}
	}

	public class SessionDataTests
	{
		[Fact]
		public void TradesAtTheAskAreBuysAtTheBidSellsAndInsideTheSpreadNeutral()
		{
			var m = new TestMarket();
			// With the bid at 100 and the ask at 100.25, a trade at 100.25 is a buy and one at 100
			// a sell. After the ask moves to 100.5, a trade at 100.25 falls inside the spread and
			// is neutral.
			m.AskBid(100.25, 100.0);
			Assert.Equal(TickType.Up, m.Trade(100.25, 3));
			Assert.Equal(TickType.Down, m.Trade(100.0, 2));
			m.AskBid(100.5, 100.0);
			Assert.Equal(TickType.Neutral, m.Trade(100.25, 1));
			Assert.Equal(100.0, m.Ia.NewestSell.Price);
			BarData bar = m.Session.LastBarOfSession;
			Assert.Equal(3, bar.Volume(TickType.Up));
			Assert.Equal(2, bar.Volume(TickType.Down));
			Assert.Equal(1, bar.Volume(TickType.Neutral));
		}

		[Fact]
		public void UptickDowntickClassifiesByTheMoveFromTheLastTradeAndRepeatsOnAnEqualPrice()
		{
			var m = new TestMarket();
			m.Ia.UseUptickDowntick = true;
			m.AskBid(100.25, 100.0);
			// The first trade has no earlier price to compare with, so it is neutral even though
			// it is at the bid.
			Assert.Equal(TickType.Neutral, m.Trade(100.0, 1));
			Assert.Equal(TickType.Up, m.Trade(100.25, 1));
			Assert.Equal(TickType.Down, m.Trade(100.0, 1));
			// An equal price repeats the last direction.
			Assert.Equal(TickType.Down, m.Trade(100.0, 1));
		}

		[Fact]
		public void VolumeAndDeltaAddUpPerPricePerBarAndCumulativelyOverBars()
		{
			var m = new TestMarket();
			DateTime t = TestMarket.Monday;
			m.Add(0, t, TickType.Up, 100.25, 5);
			m.Add(0, t, TickType.Down, 100.0, 2);
			m.Add(0, t, TickType.Up, 100.0, 1);
			m.Add(0, t, TickType.Neutral, 100.0, 4);
			Assert.True(m.Add(1, t.AddMinutes(1), TickType.Down, 100.0, 3));

			BarData bar0 = m.Session.BarDataByBar[0];
			PriceData at100;
			Assert.True(bar0.TryGetValue(100.0, out at100));
			// At 100 in bar 0: 1 up, 2 down and 4 neutral make 7, with a delta of 1 - 2 = -1.
			Assert.Equal(new long[] { 1, 2, 4, 7, -1 }, new[] { at100.Volume(TickType.Up), at100.Volume(TickType.Down), at100.Volume(TickType.Neutral), at100.Volume(TickType.Total), at100.Delta() });
			// Bar 0 has 5 + 1 = 6 up and 2 down; the total of 12 includes the neutral 4, and the
			// delta is 6 - 2 = 4.
			Assert.Equal(new long[] { 6, 2, 12, 4 }, new[] { bar0.Volume(TickType.Up), bar0.Volume(TickType.Down), bar0.Volume(TickType.Total), bar0.Delta() });
			Assert.Equal(-3, m.Session.BarDataByBar[1].Delta());
			// The cumulative delta at bar 1 is 4 + (-3) = 1.
			Assert.Equal(1, m.Session.CumDeltasByBar[1].Delta());
			Assert.Equal(15, m.Session.SessionBar.Volume(TickType.Total));
		}

		[Fact]
		public void ATickAfterTheSessionEndStartsANewSessionAndRestartsTheCumulativeDelta()
		{
			var m = new TestMarket();
			int newSessions = 0;
			m.Session.NewSession += (s, e) => newSessions++;
			DateTime monday = TestMarket.Monday;
			m.Add(0, monday, TickType.Up, 100.0, 5);
			// 15:00 is still before the 15:15 session end, so no new session starts.
			m.Add(1, monday.AddHours(5), TickType.Up, 100.0, 2);
			Assert.Equal(0, newSessions);
			// The next day's 10:00 is past the end, so this tick opens a new session.
			m.Add(2, monday.AddDays(1), TickType.Down, 100.0, 1);

			Assert.Equal(1, newSessions);
			Assert.Equal(new[] { 0, 1 }, m.Session.PriorSessions.Single().BarDataByBar.Keys);
			Assert.Equal(new[] { 2 }, m.Session.BarDataByBar.Keys);
			Assert.Equal(1, m.Session.SessionBar.Volume(TickType.Total));
			// The cumulative delta restarts with the new session's own -1.
			Assert.Equal(-1, m.Session.CumDeltasByBar[2].Delta());
		}

		[Fact]
		public void PocIsThePriceOfMostVolumeAndTheValueAreaGrowsTowardTheLargerNeighbour()
		{
			var m = new TestMarket();
			// The volumes are 5, 30, 50, 20 and 5, 110 in all.
			foreach (var pv in new[] { Tuple.Create(100.0, 5L), Tuple.Create(100.25, 30L), Tuple.Create(100.5, 50L), Tuple.Create(100.75, 20L), Tuple.Create(101.0, 5L) })
				m.Add(0, TestMarket.Monday, TickType.Up, pv.Item1, pv.Item2);
			BarData bar = m.Session.LastBarOfSession;
			Assert.Equal(100.5, bar.MaxVolumePrice.Price);

			PriceData vaHigh, vaLow;
			// 70% of 110 is 77. From the POC's 50, the larger neighbour, 30 at 100.25, brings the
			// area to 80, so it stops there; taking 20 at 100.75 instead would give only 70.
			bar.GetValueAreaHighLow(70, out vaHigh, out vaLow);
			Assert.Equal(100.5, vaHigh.Price);
			Assert.Equal(100.25, vaLow.Price);

			// 100 now holds 5 + 45 = 50, tying 100.5, and the tie goes to 100.
			m.Add(0, TestMarket.Monday, TickType.Down, 100.0, 45);
			Assert.Equal(100.0, bar.MaxVolumePrice.Price);
		}
	}
}
