/*
 * Checks the last bar of the session held by a chart host: its total up and down tick volumes and
 * its volumes at two prices.
 */
using System.Linq;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Xunit;

namespace AuctionDashboard.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheIndicatorOnTheChartBuildsTheBarAndSessionVolumesFromThePlayedData()
		{
			using (var host = new ChartHost())
			{
				lock (host.Ad.AdMarketData.MarketDataTreeLock)
				{
					SessionData session = host.Ad.AdMarketData.SessionData;
					BarData bar = session.LastBarOfSession;
					// Expects 4 up ticks in all: the 3 checked at 100.25 plus 1 more.
					Assert.Equal(3 + 1, bar.Volume(TickType.Up));
					Assert.Equal(2, bar.Volume(TickType.Down));
					Assert.Equal(3, bar.GetPriceData(100.25).Volume(TickType.Up));
					Assert.Equal(2, bar.GetPriceData(100.0).Volume(TickType.Down));
				}
			}
		}
	}
}
