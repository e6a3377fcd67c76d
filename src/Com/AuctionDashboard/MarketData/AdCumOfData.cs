#region Using declarations
using System;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util; 
using Com.CalriNo.Obsolete;
using Com.CalriNo.TickUpDownVolume;
#endregion

namespace Com.AuctionDashboard.MarketData
{
#if NT7
#else
    [Obsolete("Use ; please.")]
#endif
    class AdCumOfData : ISortedPrices<AdCumOfPriceData>
    {
        private IOfPriceDataPair cumMaxOfDataByBar;
        private long cumMaxUnsatisfiedFirstAcceptedDepthByBar;
        private long cumMaxRawVolumeByBar;
        private long cumMaxAbsorptionByBar;
        private double cumMaxAbsTabDeltaPercentByBar;

        private IOfPriceDataPair maxCumOfData;
        private long maxCumUnsatisfiedFirstAcceptedDepth;
        private long maxCumRawVolume;
        private long maxCumAbsorption;
        private double maxCumAbsTabDeltaPercent;

        internal AdCumOfData(NinjaTrader.Data.Bars bars,
           AdBarOfData adBarOfData, BarData barData, AdCumOfData priorAdCumOfData)
        {
            this.Prices = new SortedPrices<AdCumOfPriceData>(bars);
            this.PriorAdCumOfData = priorAdCumOfData;

            if (priorAdCumOfData != null)
            {
                this.cumMaxUnsatisfiedFirstAcceptedDepthByBar = priorAdCumOfData.cumMaxUnsatisfiedFirstAcceptedDepthByBar;
                this.cumMaxRawVolumeByBar = priorAdCumOfData.cumMaxRawVolumeByBar;
                this.cumMaxAbsorptionByBar = priorAdCumOfData.cumMaxAbsorptionByBar;
                this.cumMaxAbsTabDeltaPercentByBar = priorAdCumOfData.cumMaxAbsTabDeltaPercentByBar;

                this.maxCumUnsatisfiedFirstAcceptedDepth = priorAdCumOfData.maxCumUnsatisfiedFirstAcceptedDepth;
                this.maxCumRawVolume = priorAdCumOfData.maxCumRawVolume;
                this.maxCumAbsorption = priorAdCumOfData.maxCumAbsorption;
                this.maxCumAbsTabDeltaPercent = priorAdCumOfData.maxCumAbsTabDeltaPercent;

                priorAdCumOfData.Prices.CopyTo<AdCumOfPriceData>(this.Prices,
					delegate(AdCumOfPriceData priorAdCumOfPriceData) {
                        return new AdCumOfPriceData(priorAdCumOfPriceData.Price,
                            (adBarOfData == null) ? null : adBarOfData.GetValue(priorAdCumOfPriceData.Price),
                            (barData == null) ? null : barData.GetPriceData(priorAdCumOfPriceData.Price), priorAdCumOfPriceData);
                    },
                    true);

            }

            if (adBarOfData != null)
            {
                adBarOfData.CopyTo<AdCumOfPriceData>(this.Prices,
                    delegate(IOfPriceDataPair barOfPriceDataPair) {

                        return new AdCumOfPriceData(barOfPriceDataPair.Price,
                            barOfPriceDataPair,
                            (barData == null) ? null : barData.GetPriceData(barOfPriceDataPair.Price), null);
                    },
                    false);
            }

            if (barData != null)
            {
                foreach (PriceData priceData in barData)
                {
                    if (!this.Prices.ContainsKey(priceData.Price))
                    {
                        this.Prices.Add(priceData.Price,
                            new AdCumOfPriceData(priceData.Price, null, priceData, null));
                    }
                }
            }



            if (!OfPriceDataPair.ImmutableOfPriceDataPair.TryFindSingleMaxOfPriceDataPair(
                CollectionsUtil.ToIEnumerable<IOfPriceDataPair>(
                    new CollectionsUtil.DelegateEnumerator<IOfPriceDataPair, AdCumOfPriceData>(this.Prices.GetEnumerator(),
                       delegate(AdCumOfPriceData adCumOfPriceData) {
                           return adCumOfPriceData.MaxOfPriceDataPairByBar;
                       })),
                out this.cumMaxOfDataByBar))
            {
                this.cumMaxOfDataByBar = new OfPriceDataPair.ImmutableOfPriceDataPair(
                    CollectionsUtil.ToIEnumerable<IOfPriceDataPair>(
                        new CollectionsUtil.DelegateEnumerator<IOfPriceDataPair, AdCumOfPriceData>(this.Prices.GetEnumerator(),
                           delegate(AdCumOfPriceData adCumOfPriceData) {
                               return adCumOfPriceData.MaxOfPriceDataPairByBar;
                           })),
                    0, false);
            }

            if (priorAdCumOfData != null)
            {
                if (!OfPriceDataPair.ImmutableOfPriceDataPair.TryFindSingleMaxOfPriceDataPair(
                    new IOfPriceDataPair[] { priorAdCumOfData.cumMaxOfDataByBar, this.cumMaxOfDataByBar },
                    out this.cumMaxOfDataByBar))
                {
                    this.cumMaxOfDataByBar = new OfPriceDataPair.ImmutableOfPriceDataPair(
                    new IOfPriceDataPair[] { priorAdCumOfData.CumMaxOfDataByBar, this.cumMaxOfDataByBar },
                    0, false);
                }
            }

            if (!OfPriceDataPair.ImmutableOfPriceDataPair.TryFindSingleMaxOfPriceDataPair(
                CollectionsUtil.ToIEnumerable<IOfPriceDataPair>(
                    new CollectionsUtil.DelegateEnumerator<IOfPriceDataPair, AdCumOfPriceData>(this.Prices.GetEnumerator(),
                       delegate(AdCumOfPriceData adCumOfPriceData) {
                           return adCumOfPriceData.CumOfPriceDataPair;
                       })),
                out this.maxCumOfData))
            {
                this.maxCumOfData = new OfPriceDataPair.ImmutableOfPriceDataPair(
                    CollectionsUtil.ToIEnumerable<IOfPriceDataPair>(
                        new CollectionsUtil.DelegateEnumerator<IOfPriceDataPair, AdCumOfPriceData>(this.Prices.GetEnumerator(),
                           delegate(AdCumOfPriceData adCumOfPriceData) {
                               return adCumOfPriceData.CumOfPriceDataPair;
                           })),
                    0, false);
            }

            if (priorAdCumOfData != null)
            {
                if (!OfPriceDataPair.ImmutableOfPriceDataPair.TryFindSingleMaxOfPriceDataPair(
                   new IOfPriceDataPair[] { priorAdCumOfData.maxCumOfData, this.maxCumOfData }, out this.maxCumOfData))
                {
                    this.maxCumOfData = new OfPriceDataPair.ImmutableOfPriceDataPair(
                   new IOfPriceDataPair[] { priorAdCumOfData.MaxCumOfData, this.maxCumOfData }, 0, false);
                }
            }
            foreach (AdCumOfPriceData adCumOfPriceData in this.Prices)
            {
                this.cumMaxUnsatisfiedFirstAcceptedDepthByBar = Math.Max(this.cumMaxUnsatisfiedFirstAcceptedDepthByBar,
                Math.Max(adCumOfPriceData.MaxUnsatisfiedFirstAcceptedDepthByBar(true),
                adCumOfPriceData.MaxUnsatisfiedFirstAcceptedDepthByBar(false)));

                this.cumMaxRawVolumeByBar = Math.Max(this.cumMaxRawVolumeByBar,
                    Math.Max(adCumOfPriceData.MaxRawVolumeByBar(true), adCumOfPriceData.MaxRawVolumeByBar(false)));

                this.cumMaxAbsorptionByBar = Math.Max(this.cumMaxAbsorptionByBar,
                    Math.Max(adCumOfPriceData.MaxAbsorptionByBar(true), adCumOfPriceData.MaxAbsorptionByBar(false)));

                this.cumMaxAbsTabDeltaPercentByBar = Math.Max(this.cumMaxAbsTabDeltaPercentByBar,
                    Math.Max(Math.Abs(adCumOfPriceData.MaxTabDeltaPercentByBar(true)),
                    adCumOfPriceData.MaxTabDeltaPercentByBar(false)));



                this.maxCumUnsatisfiedFirstAcceptedDepth = Math.Max(this.maxCumUnsatisfiedFirstAcceptedDepth,
                    Math.Max(adCumOfPriceData.CumUnsatisfiedFirstAcceptedDepth(true),
                    adCumOfPriceData.CumUnsatisfiedFirstAcceptedDepth(false)));

                this.maxCumRawVolume = Math.Max(this.maxCumRawVolume,
                    Math.Max(adCumOfPriceData.CumRawVolume(true), adCumOfPriceData.CumRawVolume(false)));

                this.maxCumAbsorption = Math.Max(this.maxCumAbsorption,
                    Math.Max(adCumOfPriceData.CumAbsorption(true), adCumOfPriceData.CumAbsorption(false)));

                this.maxCumAbsTabDeltaPercent = Math.Max(this.maxCumAbsTabDeltaPercent,
                    Math.Max(Math.Abs(adCumOfPriceData.CumTabDeltaPercent(true)),
                    adCumOfPriceData.CumTabDeltaPercent(false)));

            }
        }

        #region Prices and Related
        internal SortedPrices<AdCumOfPriceData> Prices { get; private set; }

        internal AdCumOfData PriorAdCumOfData { get; private set; }

        internal AdCumOfPriceData GetPriceData(double price)
        {
            AdCumOfPriceData foundAdCumOfPriceData;
            if (this.Prices.TryGetValue(price, out foundAdCumOfPriceData))
            {
                return foundAdCumOfPriceData;
            }

            return null;
        }
        #endregion


        #region Model


        internal IOfPriceDataPair CumMaxOfDataByBar
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.cumMaxOfDataByBar; }
        }
        internal long CumMaxUnsatisfiedFirstAcceptedDepthByBar
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.cumMaxUnsatisfiedFirstAcceptedDepthByBar; }
        }
        internal long CumMaxRawVolumeByBar
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.cumMaxRawVolumeByBar; }
        }
        internal long CumMaxAbsorptionByBar
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.cumMaxAbsorptionByBar; }
        }
        internal double CumMaxAbsTabDeltaPercentByBar
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.cumMaxAbsTabDeltaPercentByBar; }
        }

        internal IOfPriceDataPair MaxCumOfData
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxCumOfData; }
        }
        internal long MaxCumUnsatisfiedFirstAcceptedDepth
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxCumUnsatisfiedFirstAcceptedDepth; }
        }
        internal long MaxCumRawVolume
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxCumRawVolume; }
        }
        internal long MaxCumAbsorption
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxCumAbsorption; }
        }
        internal double MaxCumAbsTabDeltaPercent
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.maxCumAbsTabDeltaPercent; }
        }
        #endregion

        #region ISortedPrices implementations
        public int Count
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.Prices.Count; }
        }

        public AdCumOfPriceData Highest
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.Prices.Highest; }
        }

        public AdCumOfPriceData Lowest
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.Prices.Lowest; }
        }

        public bool TryGetValue(double price, out AdCumOfPriceData value)
        {
            return this.Prices.TryGetValue(price, out value);
        }

        public AdCumOfPriceData NextPrice(double price)
        {
            return this.Prices.NextPrice(price);
        }

        public AdCumOfPriceData PriorPrice(double price)
        {
            return this.Prices.PriorPrice(price);
        }

        public AdCumOfPriceData NextTick(double price)
        {
            return this.Prices.NextTick(price);
        }

        public AdCumOfPriceData PriorTick(double price)
        {
            return this.Prices.PriorTick(price);
        }

        public IEnumerator<AdCumOfPriceData> GetRangeEnumerator(double min, double max)
        {
            return this.Prices.GetRangeEnumerator(min, max);
        }

        public IEnumerator<AdCumOfPriceData> GetEnumerator()
        {
            return this.Prices.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
}
}
