/*
 * Builds a running cumulative order-flow composite for each completed bar and attaches it to that
 * bar. A NewBar market data event is the trigger: handleNewBar holds the market data tree lock and
 * passes the bar before the current one to createCompositeForBar. That method merges the prior
 * bar's cumulative composite with the target bar's own composite pairs and builds matching
 * composite bar data through createCompositeBarData. The result is wrapped in a CumOfComposite and
 * stored on the bar under a fixed tag key. TryGetCumOfCompositeForBarData reads the stored
 * composite back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.MarketData;

namespace Com.AuctionDashboard
{
    /// <summary>
    /// Contains methods for calculating and fetching data used for establishing cum composites of composite level-by-level
    /// elemental market data SortedPrices objects.
    /// </summary>
    internal class AdCumOfComposites : AbstractAdComponent
    {
        /// <summary>
        /// Required by contract.
        /// </summary>
        internal AdCumOfComposites(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) {}

        #region required implementations

        /// <summary>
        /// Required by contract.
        /// </summary>
        protected override void OnInitialize()
        {
            // Composites are only built while this handler is subscribed, which lasts from
            // OnInitialize until the matching unsubscribe in OnDispose.
            AdEvents.MarketDataEvent += handleNewBar;
        }

        /// <summary>
        /// Required by contract.
        /// </summary>
        protected override void OnDispose()
        {
            AdEvents.MarketDataEvent -= handleNewBar;
        }
        #endregion

        #region data access and processing

        /// <summary>
        /// The same key both writes a bar's CumOfComposite and reads it back, either from the prior
        /// bar to extend the chain or in TryGetCumOfCompositeForBarData, so all three uses must
        /// agree on it.
        /// </summary>
        private static readonly string BarDataCumOfCompositeTagKey = "AdCumOfComposites.BarDataCumOfCompositeTagKey";
        private void handleNewBar(object sender, AdMarketDataEventArgs e)
        {
            // Other event states are ignored, so each bar gets its composite at most once per
            // NewBar event, after the bar has finished.
            if ( e.State == AdMarketDataEventArgsState.NewBar )
            {
                // A negative CurrentBar means there is no bar yet, so there is no prior bar to
                // process.
                if ( e.CurrentBar < 0 )
                    return;

                // Session data and bar tags are read and written inside this lock, so the chain is
                // built in step with any other code that takes the same lock.
                lock ( Ad.AdMarketData.MarketDataTreeLock )
                {
                    BarData priorBar;
                    if ( Ad.AdMarketData.SessionData.TryGetPriorBar(e.CurrentBar, out priorBar) )
                        createCompositeForBar(priorBar);
                }
            }
        }

        private void createCompositeForBar(BarData targetBar)
        {
            BarData priorBar;
            // A chain continues only while consecutive bars share the same Parent. For bars A, B
            // and C under one parent, A starts the chain, B holds A+B and C holds A+B+C. If C had
            // a different parent, it would start a new chain from its own pairs.
            if ( Ad.AdMarketData.SessionData.TryGetPriorBar(targetBar.BarId, out priorBar) &&priorBar.Parent == targetBar.Parent )
            {
                // This is null when the prior bar was never tagged, for example when neither it
                // nor its predecessors had composite pairs.
                CumOfComposite priorCumOfComposite = priorBar.Tag(BarDataCumOfCompositeTagKey) as CumOfComposite;
                ISortedOfCompositePairs ofCompositePairs;
                if ( Ad.AdMarketData.OfCompositeCollection.TryGetSortedCompositePairsForBarData(targetBar, out ofCompositePairs) )
                {
                    ISortedOfCompositePairs cumOfComposite;
                    if ( priorCumOfComposite != null )
                    {
                        // The prior cumulative composite and this bar's pairs are merged, and the
                        // prior CumOfComposite is passed on so that its running maxima carry
                        // forward.
                        cumOfComposite = Ad.AdMarketData.OfCompositeCollection.CreateCompositeSortedOfCompositePairs(new ISortedOfCompositePairs[] { priorCumOfComposite.Composite, ofCompositePairs }, AdBars);
                        CumOfComposite nextCumOfComposite = new CumOfComposite(this, cumOfComposite, createCompositeBarData(priorCumOfComposite.BarData, targetBar), priorCumOfComposite);
                        targetBar.Tag(BarDataCumOfCompositeTagKey, nextCumOfComposite);
                    }
                    else
                    {
                        // The prior bar shares the parent but has no cumulative composite, so a
                        // new chain starts here. Note that the prior bar's raw BarData, not a
                        // cumulative one, is passed as the prior bar data.
                        cumOfComposite = Ad.AdMarketData.OfCompositeCollection.CreateCompositeSortedOfCompositePairs(new ISortedOfCompositePairs[] { ofCompositePairs }, AdBars);
                        CumOfComposite nextCumOfComposite = new CumOfComposite(this, cumOfComposite, createCompositeBarData(priorBar, targetBar), null);
                        targetBar.Tag(BarDataCumOfCompositeTagKey, nextCumOfComposite);
                    }
                }
                else
                {
                    // When this bar has no pairs of its own, the prior cumulative composite is
                    // carried forward alone so the chain does not break. If the prior bar has no
                    // composite either, this bar gets no tag and a later bar restarts the chain.
                    if ( priorCumOfComposite != null )
                    {
                        ISortedOfCompositePairs cumOfComposite = Ad.AdMarketData.OfCompositeCollection.CreateCompositeSortedOfCompositePairs(new ISortedOfCompositePairs[] { priorCumOfComposite.Composite }, AdBars);
                        CumOfComposite nextCumOfComposite = new CumOfComposite(this, cumOfComposite, createCompositeBarData(priorCumOfComposite.BarData, targetBar), priorCumOfComposite);
                        targetBar.Tag(BarDataCumOfCompositeTagKey, nextCumOfComposite);
                    }
                }
            }
            else
            {
                // There is no same-parent predecessor, so the bar starts a fresh chain with no
                // prior link. If it has no pairs, it stays untagged.
                ISortedOfCompositePairs ofCompositePairs;
                if ( Ad.AdMarketData.OfCompositeCollection.TryGetSortedCompositePairsForBarData(targetBar, out ofCompositePairs) )
                {
                    ISortedOfCompositePairs cumOfComposite = Ad.AdMarketData.OfCompositeCollection.CreateCompositeSortedOfCompositePairs(new ISortedOfCompositePairs[] { ofCompositePairs }, AdBars);
                    CumOfComposite nextCumOfComposite = new CumOfComposite(this, cumOfComposite, createCompositeBarData(null, targetBar), null);
                    targetBar.Tag(BarDataCumOfCompositeTagKey, nextCumOfComposite);
                }
            }
        }
        
        /// <summary>
        /// Combines the prior bar data and the target bar's data into one composite BarData, using
        /// the current filter size and aggregation settings.
        /// </summary>
        private BarData createCompositeBarData(BarData priorBarData, BarData barData)
        {
            // Prior data counts only when it exists and its DataType is below Append. In both
            // branches the target bar is added only if its DataType is below Append. When there is
            // no usable prior and the target is at or above Append, the composite is built from an
            // empty input array.
            if (priorBarData  != null && priorBarData.DataType< DataType.Append )
            {
                // non-cumulative bar data gets composite-aggregated to include the prior bar data
                if (barData.DataType >= DataType.Append)
                    return BarData.CreateCompositeBarData(new BarData[] { priorBarData }, AdBars, AdProps.Filter.FilterSize, AdProps.Filter.UseAggregation, AbsorbedVolumePolicy.None);
                else
                    return BarData.CreateCompositeBarData(new BarData[] { priorBarData, barData }, AdBars, AdProps.Filter.FilterSize, AdProps.Filter.UseAggregation, AbsorbedVolumePolicy.None);
            }
            else
            {
                // without usable prior bar data, bar data is produced from the current bar alone
                if (barData.DataType >= DataType.Append)
                    return BarData.CreateCompositeBarData(new BarData[] { }, AdBars, AdProps.Filter.FilterSize, AdProps.Filter.UseAggregation, AbsorbedVolumePolicy.None);
                else
                    return BarData.CreateCompositeBarData(new BarData[] { barData }, AdBars, AdProps.Filter.FilterSize, AdProps.Filter.UseAggregation, AbsorbedVolumePolicy.None);
            }
        }

        /// <summary>
        /// Returns false with a null result for a null bar, for a bar not yet processed, and for a
        /// bar that was left untagged because no pairs were available.
        /// </summary>
        internal bool TryGetCumOfCompositeForBarData(BarData barData, out CumOfComposite cumOfComposite)
        {
            if (barData == null)
                cumOfComposite = null;
            else
                cumOfComposite = barData.Tag(BarDataCumOfCompositeTagKey) as CumOfComposite;

            return cumOfComposite != null;
        }
        #endregion

        #region innner classes

        /// <summary>
        /// Per-price view of a cumulative composite, pairing the composite pair with the matching
        /// price data from the cumulative bar data.
        /// </summary>
        internal interface ICumOfCompositePrice
        {
            double Price { get; }
            IOfCompositePair CompositePair { get; }
            PriceData PriceData { get; }
            /// <summary>
            /// Ask or bid cumulative initial accepted depth left after subtracting the volume
            /// traded on that side, never below zero.
            /// </summary>
            double UnsatisfiedCumFirstAcceptedDepth(bool ask);
            double MarketDeltaPercent { get; }
        }

        /// <summary>
        /// Price-ordered set of per-price entries, plus maxima that grow along the chain and can
        /// serve as scaling bounds.
        /// </summary>
        internal class CumOfComposite : ISortedPrices<ICumOfCompositePrice>
        {
            // consists of cumulative pair for each price over each historical bar up to the targeted bar

            private SortedPrices<ICumOfCompositePrice> prices;

            internal CumOfComposite(AdCumOfComposites adCumOfComposites, ISortedOfCompositePairs composite, BarData barData, CumOfComposite priorCumOfComposite)
            {
                Composite = composite;
                BarData = barData;
                prices = new SortedPrices<ICumOfCompositePrice>(adCumOfComposites.AdBars);

                if ( priorCumOfComposite != null )
                {
                    // Starting from the prior values means the maxima never decrease along a
                    // chain. For example, a prior maximum of 40 followed by prices yielding 25 and
                    // 55 gives 55.
                    CumMaxUnsatisfiedCumFirstAcceptedDepth = priorCumOfComposite.CumMaxUnsatisfiedCumFirstAcceptedDepth;
                    CumMaxUpdateCount = priorCumOfComposite.CumMaxUpdateCount;
                    CumMaxAbsMarketDeltaPercent = priorCumOfComposite.CumMaxAbsMarketDeltaPercent;
                }

                foreach ( IOfCompositePair compositePair in composite )
                {
                    // The price data may be null when the composite bar data has no entry at this
                    // price; CumOfCompositePrice handles that case.
                    CumOfCompositePrice cop = new CumOfCompositePrice(compositePair, barData.GetPriceData(compositePair.Price));
                    prices.Add(compositePair.Price, cop);

                    CumMaxUnsatisfiedCumFirstAcceptedDepth = Math.Max(CumMaxUnsatisfiedCumFirstAcceptedDepth, Math.Max(cop.UnsatisfiedCumFirstAcceptedDepth(true), cop.UnsatisfiedCumFirstAcceptedDepth(false)));
                    // The larger of the ask and bid update counts at this price feeds the running
                    // maximum.
                    CumMaxUpdateCount = Math.Max(CumMaxUpdateCount, Math.Max(compositePair.Level1Composite.UpdateCount(true), compositePair.Level1Composite.UpdateCount(false)));
                    // The absolute value makes strong selling delta raise the maximum as much as
                    // buying delta does.
                    CumMaxAbsMarketDeltaPercent = Math.Max(CumMaxAbsMarketDeltaPercent, Math.Abs(cop.MarketDeltaPercent));
                }
            }

            internal ISortedOfCompositePairs Composite { get; private set; }
            internal BarData BarData { get; private set; }
            internal double CumMaxUnsatisfiedCumFirstAcceptedDepth { get; private set; }
            internal double CumMaxUpdateCount { get; private set; }
            internal double CumMaxAbsMarketDeltaPercent { get; private set; }

            #region ISortedPrices<ICumOfCompositePrice>

            /// <summary>
            /// Every ISortedPrices member delegates to the inner sorted collection, which was
            /// filled once in the constructor and is never changed afterwards.
            /// </summary>
            public int Count
            {
                get { return prices.Count; }
            }

            public ICumOfCompositePrice Highest
            {
                get { return prices.Highest; }
            }

            public ICumOfCompositePrice Lowest
            {
                get { return prices.Lowest; }
            }

            public bool TryGetValue(double price, out ICumOfCompositePrice value)
            {
                return prices.TryGetValue(price, out value);
            }

            public ICumOfCompositePrice NextTick(double price)
            {
                return prices.NextTick(price);
            }

            public ICumOfCompositePrice PriorTick(double price)
            {
                return prices.PriorTick(price);
            }

            public IEnumerator<ICumOfCompositePrice> GetRangeEnumerator(double min, double max)
            {
                return prices.GetRangeEnumerator(min,max);
            }

            public IEnumerator<ICumOfCompositePrice> GetEnumerator()
            {
                return prices.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return prices.GetEnumerator();
            }

            #endregion

            private class CumOfCompositePrice : ICumOfCompositePrice
            {
                /// <summary>
                /// These values are fixed at construction and returned by
                /// UnsatisfiedCumFirstAcceptedDepth according to its ask flag.
                /// </summary>
                private double unsatisfiedCumFirstAcceptedAskDepth, unsatisfiedCumFirstAcceptedBidDepth;
                internal CumOfCompositePrice(IOfCompositePair compositePair, PriceData priceData)
                {
                    CompositePair = compositePair;
                    PriceData = priceData;

                    // With no price data, nothing has traded at this price, so the whole initial
                    // accepted depth counts as unsatisfied and MarketDeltaPercent stays at its
                    // default of zero.
                    if ( priceData == null )
                    {
                        unsatisfiedCumFirstAcceptedAskDepth = compositePair.Level1Composite.CumInitialAcceptedDepth(true);
                        unsatisfiedCumFirstAcceptedBidDepth = compositePair.Level1Composite.CumInitialAcceptedDepth(false); 
                    }
                    else
                    {
                        // Up-tick volume reduces the ask depth and down-tick volume reduces the
                        // bid depth, clamped at zero. For example, ask depth 120 with up volume 30
                        // gives 90, and with up volume 150 gives 0.
                        unsatisfiedCumFirstAcceptedAskDepth = Math.Max(0, compositePair.Level1Composite.CumInitialAcceptedDepth(true) - priceData.GetOfVolume(TickType.Up, AbsorbedVolumePolicy.None));
                        unsatisfiedCumFirstAcceptedBidDepth = Math.Max(0, compositePair.Level1Composite.CumInitialAcceptedDepth(false) - priceData.GetOfVolume(TickType.Down, AbsorbedVolumePolicy.None));
                        // The buy/sell delta percent is taken from this price's order-flow delta
                        // and its total volume, with absorbed volume excluded.
                        MarketDeltaPercent = VolumeUtil.GetDeltaBuySellPercent(PriceData.GetOfDelta(AbsorbedVolumePolicy.None), PriceData.GetOfVolume(TickType.Total, AbsorbedVolumePolicy.None));
                    }
                }

                public double Price
                {
                    get { return CompositePair.Price; }
                }

                public IOfCompositePair CompositePair
                {
                    get; 
                    private set;
                }

                public PriceData PriceData
                {
                    get; 
                    private set;
                }

                public double UnsatisfiedCumFirstAcceptedDepth(bool ask)
                {
                    return ask ? unsatisfiedCumFirstAcceptedAskDepth : unsatisfiedCumFirstAcceptedBidDepth;
                }

                public double MarketDeltaPercent
                {
                    get; 
                    private set;
                }
            }
        }
        #endregion
    }
}
