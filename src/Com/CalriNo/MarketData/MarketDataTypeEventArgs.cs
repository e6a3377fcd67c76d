using NinjaTrader.Data; // For MarketDataType

namespace Com.CalriNo.MarketData {

    // (Extends TimeStampedEventArgs to provide data about the event) 
    internal class MarketDataTypeEventArgs : Com.CalriNo.Util.TimeStampedEventArgs {

        /// <summary>
        /// (Convenience constructor)
        /// Constructor providing the <paramref name="price" />, and <paramref name="marketDataType" />.
        /// </summary>
        /// <param name="marketDataType">the market data type</param>
        /// <param name="price">the price</param>
        internal MarketDataTypeEventArgs(MarketDataType marketDataType, double price) {
            // This constructor stamps CreatedAt with the local time at construction, through the
            // base class's parameterless constructor.
            MarketDataType = marketDataType;
            Price = price;
        }

        /// <summary>
        /// (Convenience constructor)
        /// Constructor providing <paramref name="price" />, <paramref name="marketDataType" />, and <paramref name="createdAt" />.
        /// </summary>
        /// <param name="marketDataType">the market data type</param>
        /// <param name="price">the price</param>
        /// <param name="createdAt">the date and time for this tick event</param>
        protected MarketDataTypeEventArgs(MarketDataType marketDataType, double price, System.DateTime createdAt) : base(createdAt) {
            // Only derived classes can supply the timestamp, for example to keep the time of the
            // tick itself instead of the time the event object was built.
            MarketDataType = marketDataType;
            Price = price;
        }

        // PROPERTIES

        /// <summary>
        /// The <see cref="MarketDataType"/> for this event.
        /// </summary>
        internal MarketDataType MarketDataType {
            // The value and Price are set only in the constructors, so the event cannot change
            // after it is raised.
            get;
            private set;
        }

        /// <summary>
        /// The price for this event.
        /// </summary>
        internal double Price {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>
        /// <returns>a string representation of this instance.</returns>
        public override string ToString() {
            // Price is formatted with the current culture, so the decimal separator can vary
            // between machines.
            return "MarketDataTypeEventArgs[MarketDataType=" + MarketDataType + ", Price=" + Price + "]";
        }
    } // End of class

} // End of namespace
