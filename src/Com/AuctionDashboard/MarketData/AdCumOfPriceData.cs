#region Using declarations
using System;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Com.CalriNo.MarketData;
using Com.CalriNo.Obsolete;
using Com.CalriNo.TickUpDownVolume;
#endregion

namespace Com.AuctionDashboard.MarketData
{
#if NT7
#else
    [Obsolete("Use ; please.")]
#endif
    class AdCumOfPriceData : IAtPriceObject
    {
        private IOfPriceDataPair maxOfPriceDataPairByBar;
        private long maxUnsatisfiedFirstAcceptedAskDepthByBar;
        private long maxUnsatisfiedFirstAcceptedBidDepthByBar;
        private long maxRawSellVolumeByBar;
        private long maxRawBuyVolumeByBar;
        private long maxAbsorbedOffersByBar;
        private long maxAbsorbedBidsByBar;
        private double maxTabSellDeltaPercentByBar;
        private double maxTabBuyDeltaPercentByBar;

        private long cumUnsatisfiedFirstAcceptedAskDepth;
        private long cumUnsatisfiedFirstAcceptedBidDepth;
        private long cumRawSellVolume;
        private long cumRawBuyVolume;
        private long cumAbsorbedOffers;
        private long cumAbsorbedBids;
        private double cumTabSellDeltaPercent;
        private double cumTabBuyDeltaPercent;

        /// <param name="priorAdCumOfPriceData">Must correspond to the same price as the <paramref name="price"/> 
        /// if it is not <see langword="null"/></param>
        internal AdCumOfPriceData(double price, IOfPriceDataPair ofPriceDataPair, PriceData priceData,
            AdCumOfPriceData priorAdCumOfPriceData)
        {
            this.Price = price;

            if( priorAdCumOfPriceData != null)
            {
                this.maxUnsatisfiedFirstAcceptedAskDepthByBar = priorAdCumOfPriceData.maxUnsatisfiedFirstAcceptedAskDepthByBar;
                this.maxUnsatisfiedFirstAcceptedBidDepthByBar = priorAdCumOfPriceData.maxUnsatisfiedFirstAcceptedBidDepthByBar;
                this.maxRawSellVolumeByBar = priorAdCumOfPriceData.maxRawSellVolumeByBar;
                this.maxRawBuyVolumeByBar = priorAdCumOfPriceData.maxRawBuyVolumeByBar;
                this.maxAbsorbedOffersByBar = priorAdCumOfPriceData.maxAbsorbedOffersByBar;
                this.maxAbsorbedBidsByBar = priorAdCumOfPriceData.maxAbsorbedBidsByBar;
                this.maxTabSellDeltaPercentByBar = priorAdCumOfPriceData.maxTabSellDeltaPercentByBar;
                this.maxTabBuyDeltaPercentByBar = priorAdCumOfPriceData.maxTabBuyDeltaPercentByBar;

                this.cumUnsatisfiedFirstAcceptedAskDepth = priorAdCumOfPriceData.cumUnsatisfiedFirstAcceptedAskDepth;
                this.cumUnsatisfiedFirstAcceptedBidDepth = priorAdCumOfPriceData.cumUnsatisfiedFirstAcceptedBidDepth;
                this.cumRawSellVolume = priorAdCumOfPriceData.cumRawSellVolume;
                this.cumRawBuyVolume = priorAdCumOfPriceData.cumRawBuyVolume;
                this.cumAbsorbedOffers = priorAdCumOfPriceData.cumAbsorbedOffers;
                this.cumAbsorbedBids = priorAdCumOfPriceData.cumAbsorbedBids;
                this.cumTabSellDeltaPercent = priorAdCumOfPriceData.cumTabSellDeltaPercent;
                this.cumTabBuyDeltaPercent = priorAdCumOfPriceData.cumTabBuyDeltaPercent;

                if (ofPriceDataPair != null)
                {
                    if (!OfPriceDataPair.ImmutableOfPriceDataPair.TryFindSingleMaxOfPriceDataPair(
                        new IOfPriceDataPair[] { priorAdCumOfPriceData.maxOfPriceDataPairByBar, ofPriceDataPair },
                        out this.maxOfPriceDataPairByBar ))
                    {
                        this.maxOfPriceDataPairByBar = new OfPriceDataPair.ImmutableOfPriceDataPair(
                        new IOfPriceDataPair[] { priorAdCumOfPriceData.maxOfPriceDataPairByBar, ofPriceDataPair },
                        Price, false);
                    }

                    this.CumOfPriceDataPair = new OfPriceDataPair.ImmutableOfPriceDataPair(
                        new IOfPriceDataPair[] { priorAdCumOfPriceData.CumOfPriceDataPair, ofPriceDataPair },
                        Price, true);
                }
                else
                {
                    this.maxOfPriceDataPairByBar = priorAdCumOfPriceData.maxOfPriceDataPairByBar;
                    this.CumOfPriceDataPair = priorAdCumOfPriceData.CumOfPriceDataPair;
                }
            }
            else
            {
                if (ofPriceDataPair != null)
                {
                    this.maxOfPriceDataPairByBar = ofPriceDataPair;

                    this.CumOfPriceDataPair = ofPriceDataPair;

                }
                else
                {
                    this.maxOfPriceDataPairByBar = new OfPriceDataPair.ImmutableOfPriceDataPair(
                        new IOfPriceDataPair[0],
                        Price, false);

                    this.CumOfPriceDataPair = new OfPriceDataPair.ImmutableOfPriceDataPair(
                        new IOfPriceDataPair[0],
                        Price, true);                  
                }
            }


            if((ofPriceDataPair != null) && (priceData != null))
            {
                this.maxUnsatisfiedFirstAcceptedAskDepthByBar = Math.Max(
                    this.maxUnsatisfiedFirstAcceptedAskDepthByBar,
                    ofPriceDataPair.Level1.GetUnsatisfiedCumInitialAcceptedDepth(priceData, true));

                this.maxUnsatisfiedFirstAcceptedBidDepthByBar = Math.Max(
                    this.maxUnsatisfiedFirstAcceptedBidDepthByBar,
                    ofPriceDataPair.Level1.GetUnsatisfiedCumInitialAcceptedDepth(priceData, false));

                this.cumUnsatisfiedFirstAcceptedAskDepth +=
                    ofPriceDataPair.Level1.GetUnsatisfiedCumInitialAcceptedDepth(priceData, true);

                this.cumUnsatisfiedFirstAcceptedBidDepth +=
                    ofPriceDataPair.Level1.GetUnsatisfiedCumInitialAcceptedDepth(priceData, false); 
            }

            if (priceData != null)
            {
                this.maxRawSellVolumeByBar = Math.Max(this.maxRawSellVolumeByBar, priceData.RawVolume(TickType.Down));
                this.maxRawBuyVolumeByBar = Math.Max(this.maxRawBuyVolumeByBar, priceData.RawVolume(TickType.Up));
                this.maxAbsorbedOffersByBar = Math.Max(this.maxAbsorbedOffersByBar, priceData.AbsorbedOffers);
                this.maxAbsorbedBidsByBar = Math.Max(this.maxAbsorbedBidsByBar, priceData.AbsorbedBids);

                if((priceData.Parent != null)
                   && (priceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice) >
                       (double)priceData.Parent.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice) / 
                       priceData.Parent.Count / 2))
                {
                    double deltaBuySellPercent = VolumeUtil.GetDeltaBuySellPercent(
                        priceData.GetOfDelta(AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice),
                        priceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.AddAbsorbedContractsAtPrice));

                    if (deltaBuySellPercent < 0 && deltaBuySellPercent < this.maxTabSellDeltaPercentByBar)
                    {
                        this.maxTabSellDeltaPercentByBar = deltaBuySellPercent;
                    }
                    if (deltaBuySellPercent > 0 && deltaBuySellPercent > this.maxTabBuyDeltaPercentByBar)
                    {
                        this.maxTabBuyDeltaPercentByBar = deltaBuySellPercent;
                    }
                }


                this.cumRawSellVolume += priceData.RawVolume(TickType.Down);
                this.cumRawBuyVolume += priceData.RawVolume(TickType.Up);
                this.cumAbsorbedOffers += priceData.AbsorbedOffers;
                this.cumAbsorbedBids += priceData.AbsorbedBids;
            }

            double totalDeltaBuySellPercent = VolumeUtil.GetDeltaBuySellPercent(
                (this.cumRawBuyVolume + this.cumAbsorbedBids) - (this.cumRawSellVolume + this.cumAbsorbedOffers),
                (this.cumRawBuyVolume + this.cumAbsorbedBids) + (this.cumRawSellVolume + this.cumAbsorbedOffers));
            this.cumTabSellDeltaPercent = 0;
            this.cumTabBuyDeltaPercent = 0;
            if (totalDeltaBuySellPercent < 0)
            {
                this.cumTabSellDeltaPercent = totalDeltaBuySellPercent;
            }
            else if (totalDeltaBuySellPercent > 0)
            {
                this.cumTabBuyDeltaPercent = totalDeltaBuySellPercent;
            }

        }


        #region Model
        public double Price { get; private set; }
        internal IOfPriceDataPair MaxOfPriceDataPairByBar
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxOfPriceDataPairByBar; }
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal long MaxUnsatisfiedFirstAcceptedDepthByBar(bool ask)
        {
            return ask ? this.maxUnsatisfiedFirstAcceptedAskDepthByBar : this.maxUnsatisfiedFirstAcceptedBidDepthByBar;
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal long MaxRawVolumeByBar(bool sell)
        {
            return sell ? this.maxRawSellVolumeByBar : this.maxRawBuyVolumeByBar;
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal long MaxAbsorptionByBar(bool ask)
        {
            return ask ? this.maxAbsorbedOffersByBar : this.maxAbsorbedBidsByBar;
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal double MaxTabDeltaPercentByBar(bool sell)
        {
            return sell ? this.maxTabSellDeltaPercentByBar : this.maxTabBuyDeltaPercentByBar;
        }

        internal IOfPriceDataPair CumOfPriceDataPair { get; private set; }
        [System.Diagnostics.DebuggerStepThrough] 
        internal long CumUnsatisfiedFirstAcceptedDepth(bool ask)
        {
            return ask ? this.cumUnsatisfiedFirstAcceptedAskDepth : this.cumUnsatisfiedFirstAcceptedBidDepth;
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal long CumRawVolume(bool sell)
        {
            return sell ? this.cumRawSellVolume : this.cumRawBuyVolume;
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal long CumAbsorption(bool ask)
        {
            return ask ? this.cumAbsorbedOffers : this.cumAbsorbedBids;
        }
        [System.Diagnostics.DebuggerStepThrough] 
        internal double CumTabDeltaPercent(bool sell)
        {
            return sell ? this.cumTabSellDeltaPercent : this.cumTabBuyDeltaPercent;
        }
        #endregion
    }
}
