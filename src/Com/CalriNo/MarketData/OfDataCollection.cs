#region Using declarations
using System;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using NinjaTrader.Data;
using Com.CalriNo.Util;
using Com.CalriNo.Obsolete;
#endregion

namespace Com.CalriNo.MarketData
{
#if NT7
#else
    [Obsolete("Use ; please.")]
#endif
    class OfDataCollection : IDisposable, IOfDataProducer
    {
        protected SortedPrices<OfPriceDataPair> Prices; // do not dispose - it's owned by this
        protected ViewedSortedPrices<OfPriceDataPair> currentView; // do not dispose - it's owned by this

        internal OfDataCollection(Bars bars)
        {
            this.Prices = new SortedPrices<OfPriceDataPair>(bars);
            this.currentView = new ViewedSortedPrices<OfPriceDataPair>(this.Prices);
        }

        public virtual void Dispose()
        {
            this.currentView = null;
            this.Prices = null;
        }

        // Used by OfPriceData to notify of updates
        internal void NotifyChildUpdated(OfPriceDataPair child)
        {
            this.currentView.UpdatePriceRange(child.Price);
        }

        public Level1OfPriceData GetOfPriceDataForLevel1(double price)
        {
            OfPriceDataPair foundOfPriceData;
            if (!this.Prices.TryGetValue(price, out foundOfPriceData))
            {
                foundOfPriceData = new OfPriceDataPair(this, price);
                this.Prices.Add(price, foundOfPriceData);
            }
            return foundOfPriceData.Level1OfPriceData;
        }

        internal void Reset()
        {
            foreach (OfPriceDataPair pair in this.currentView)
            {
                pair.Reset();
            }

        }

        internal ViewedSortedPrices<OfPriceDataPair> CurrentView
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.currentView;
            }
        }
    }
}
