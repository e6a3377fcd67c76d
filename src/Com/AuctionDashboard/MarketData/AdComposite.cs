/*
 * Merges the bars from StartBarId to EndBarId inclusive into one composite bar and links their
 * per-bar order-flow data into one cumulative chain. The constructor does all the work. The first
 * bar found in the session is cloned as the composite, each later bar adds its volume to it, and
 * after each step the running deltas widen the min and max ranges. StartTime and EndTime read the
 * composite's ticks and fall back to bar times.
 */
using System;
using Com.CalriNo.TickUpDownVolume;

namespace Com.AuctionDashboard.MarketData
{
	internal class AdComposite
	{
		internal AdCumOfData AdCumOfData
		{
			get;
			private set;
		}
		
		internal BarData BarData
		{
			get;
			private set;
		}
		
		internal Int32 StartBarId
		{
			get;
			private set;
		}
		
		internal Int32 EndBarId
		{
			get;
			private set;
		}
		
		internal DateTime StartTime
		{
			get
			{
				// With no first tick, the start is one tick after the preceding bar's time, so the
				// span begins just past that bar. A start id of 0 or below uses the start of the
				// whole bar series instead.
				if(this.BarData.FirstTick == null)
				{
					if(this.StartBarId <= 0)
					{
						return this.BarData.Bars.From;
					}
					return this.BarData.Bars.GetTime(this.StartBarId-1).AddTicks(1);
				}
				return this.BarData.FirstTick.Time;
			}
		}
		
		internal DateTime EndTime
		{
			get
			{
				if(this.BarData.LastTick == null)
				{
					if(this.EndBarId <= 0)
					{
						return this.BarData.Bars.To;
					}
					return this.BarData.Bars.GetTime(this.EndBarId);
				}
				return this.BarData.LastTick.Time;
			}
		}
		
		internal Double MinMarketDelta
		{
			get;
			private set;
		}
		
		internal Double MaxMarketDelta
		{
			get;
			private set;
		}
		
		internal Double MinAbsorptionDelta
		{
			get;
			private set;
		}
		
		internal Double MaxAbsorptionDelta
		{
			get;
			private set;
		}
		
		internal AdComposite(Int32 startBarId, Int32 endBarId, SessionData sessionData, AdOfDataCollection adOfDataCollection)
		{
			this.StartBarId = startBarId;
			this.EndBarId = endBarId;
			BarData barData;
			for(Int32 barId = startBarId; barId <= endBarId; barId++)
			{
				if(sessionData.TryGetBar(barId, out barData))
				{
					if(this.BarData == null)
					{
						this.BarData = barData.Clone(sessionData.Bars, false, false);
						this.BarData.SetBarId(-4);
						this.BarData.AbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
					}
					else
					{
						this.BarData.AddAllVolume<BarData, PriceData>(barData);
					}
					// Min and max track the running composite after each bar, not each bar alone,
					// and start from the default of 0. Example: bar deltas of +5 then -8 give
					// composite deltas of 5 and -3, so MaxMarketDelta is 5 and MinMarketDelta is
					// -3.
					this.MinMarketDelta = Math.Min(this.MinMarketDelta, this.BarData.GetOfDelta(AbsorbedVolumePolicy.None));
					this.MaxMarketDelta = Math.Max(this.MaxMarketDelta, this.BarData.GetOfDelta(AbsorbedVolumePolicy.None));
					this.MinAbsorptionDelta = Math.Min(this.MinAbsorptionDelta, (Double)(this.BarData.AbsorbedBids - this.BarData.AbsorbedOffers));
					this.MaxAbsorptionDelta = Math.Max(this.MaxAbsorptionDelta, (Double)(this.BarData.AbsorbedBids - this.BarData.AbsorbedOffers));
					AdBarOfData adBarOfData;
					if(adOfDataCollection.TryGetOfDataForBar(barData, out adBarOfData))
					{
						// Each new cumulative record wraps the previous one, so bars without
						// order-flow data are left out of the chain.
						this.AdCumOfData = new AdCumOfData(sessionData.Bars, adBarOfData, barData, this.AdCumOfData);
					}
				}
			}
			
			// These fallbacks keep both properties non-null when no bar in the range exists or
			// none carries order-flow data.
			if(this.AdCumOfData == null)
			{
				this.AdCumOfData = new AdCumOfData(sessionData.Bars, null, null, null);
			}
			if(this.BarData == null)
			{
				this.BarData = BarData.CreateCompositeBarData(new BarData[0], sessionData.Bars, 2L, true, AbsorbedVolumePolicy.None);
			}
		}
	}
}
