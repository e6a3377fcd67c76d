namespace Com.CalriNo.Util {

    // (Extends EventArgs to provide data about the event) 
    internal class TimeStampedEventArgs : System.EventArgs {

        // CONSTRUCTORS

        /// <summary> (Convenience constructor)
        /// Constructor providing the current date and time as the creation time.
        /// </summary>
        internal TimeStampedEventArgs() {
            // DateTime.Now gives local time with Kind Local, so stamps can jump when daylight
            // saving time changes.
            CreatedAt = System.DateTime.Now;
        }

        /// <summary>
        /// Constructor providing <paramref name="createdAt" />.
        /// </summary>
        /// <param name="createdAt">the date and time for this time-stamped event.</param>
        internal TimeStampedEventArgs(System.DateTime createdAt) {
            // The value is stored as given, and its Kind is not converted.
            CreatedAt = createdAt;
        }

        // PROPERTIES

        /// <summary>
        /// The date and time for this time-stamped event.
        /// </summary>
        internal System.DateTime CreatedAt {
            get;
            private set;
        }
    } // End of class

} // End of namespace
