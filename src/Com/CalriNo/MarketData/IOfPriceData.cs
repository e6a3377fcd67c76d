/*
 * Declares per-price contracts: update counts by side with a maximum, a level-1 variant adding
 * cumulative accepted depth, a pair of level-1 and level-2 views, and a lookup by price.
 */
#pragma warning disable 1591



namespace Com.CalriNo.MarketData {
    using Com.CalriNo.TickUpDownVolume;

    internal interface IOfPriceData {
        int UpdateCount(bool ask);
        int MaxUpdateCount { get; }
    }

    internal interface ILevel1OfPriceData : IOfPriceData {
        long CumInitialAcceptedDepth(bool ask);
        long MaxCumInitialAcceptedDepth { get; }
    }

    internal interface IOfPriceDataPair : IAtPriceObject {
        ILevel1OfPriceData Level1 { get; }
        ILevel2OfPriceData Level2 { get; }
    }

    internal interface IOfDataProducer {
        /// <summary>
        /// Returns the concrete level-1 type rather than the interface.
        /// </summary>
        Level1OfPriceData GetOfPriceDataForLevel1(double price);
    }
}
