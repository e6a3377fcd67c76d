using System;
using System.Collections.Generic;

using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.Strategy;

using Com.CalriNo.Util;
using AdClientDebugger;

namespace Com.AuctionDashboard.NinjaScript
{
    /// <summary>
    /// Static registry that pairs each indicator or strategy consumer with one AdProducer, and
    /// holds series added before that producer can accept them.
    /// </summary>
    public static class AdConsumer
    {
        /// <summary>
        /// Guards both dictionaries and autoUpdateChildIndicators. Every read or write of them goes
        /// through this lock.
        /// </summary>
        private static object StaticLock = new object();

        /// <summary>
        /// Consumer to producer. Keys compare by the wrapped NinjaTrader object, so two wrappers of
        /// the same indicator find the same producer.
        /// </summary>
        private static Dictionary<IAdConsumer, AdProducer> IAdConsumers = new Dictionary<IAdConsumer, AdProducer>(1);

        /// <summary>
        /// Series queued for a consumer whose producer is missing or not alive. removeAdDataSeries
        /// drains an entry and deletes it, so a queued series is handed to at most one producer.
        /// </summary>
        private static Dictionary<IAdConsumer, List<AdDataSeries>> AdDataSeries = new Dictionary<IAdConsumer, List<AdDataSeries>>(1);

        #region AutoUpdateChildIndicators
        private static bool autoUpdateChildIndicators = true; // default to true else child indicators are not initialized if AdProducer is initialized before OnStateChange: DataLoaded
        public static bool AutoUpdateChildIndicators
        {
            get { lock (StaticLock) return autoUpdateChildIndicators; }
            set
            {
                lock (StaticLock)
                {
                    // Setting the same value again is a no-op and notifies nobody.
                    if (autoUpdateChildIndicators == value) return;
                    autoUpdateChildIndicators = value;
                    // Only indicator consumers are notified. The callbacks run while StaticLock is
                    // held.
                    foreach (KeyValuePair<IAdConsumer, AdProducer> iAdConsumer_AdProducer in IAdConsumers)
                        if (iAdConsumer_AdProducer.Key.IsIndicator)
                            iAdConsumer_AdProducer.Value.OnAutoUpdateChildIndicatorsChanged();
                }
            }
        }
        #endregion

        #region OnStartUp
        #region IndicatorBase
        /// <summary>
        /// The returned IAd is the producer and may not be initialized yet. Use the overload with
        /// onAdIsInitialized to learn when it is.
        /// </summary>
        public static IAd OnStartUp(IndicatorBase indicator)
        {
            IAd ad;
            onStartUp(AdConsumerIndicator.New(indicator), null, out ad);
            return ad;
        }

        public static void OnStartUp(IndicatorBase indicator, EventHandler onAdIsInitialized, out IAd ad)
        {
            onStartUp(AdConsumerIndicator.New(indicator), onAdIsInitialized, out ad);
        }
        #endregion

        #region StrategyBase
        public static IAd OnStartUp(StrategyBase strategy)
        {
            IAd ad;
            onStartUp(AdConsumerStrategy.New(strategy), null, out ad);
            return ad;
        }

        public static void OnStartUp(StrategyBase strategy, EventHandler onAdIsInitialized, out IAd ad)
        {
            onStartUp(AdConsumerStrategy.New(strategy), onAdIsInitialized, out ad);
        }
        #endregion

        /// <summary>
        /// Repeated calls for the same NinjaTrader object reuse one wrapper and one producer,
        /// because New looks up existing wrappers first.
        /// </summary>
        private static void onStartUp(IAdConsumer iAdConsumer, EventHandler onAdIsInitialized, out IAd ad)
        {
            // NOTE:
            // calling AddAdDataSeries before AD.Initialize:
            // --  AdDataSeries[IAdConsumer] is set to an empty List<AdDataSeries>
            // --- added AdDataSeries to List if not already added
            // ----- next step
            // --------- if null == AD:
            // ------------- will attempt to find the AD via calls to: tryFindAuctionDashboardFor(IAdConsumer, out AD)
            // ------------- this will work *only* if IAdConsumer.Input != null
            // ------------- calls to all AuctionDashboard.AdGetAllInstances() to find the AD that has IAdConsumer.Input == AD.Input
            // --------- if still == null:
            // ------------- next check if the AD is already initialize but is disposed: if true then we should set AdDataSeries[IAdConsumer] to null and do not initialize the AdProducer
            // ------------- AdProducer will be the waiting chamber
            // ------------- AD will be initialized when AD.AdIsInitialized
            // --------- if != null:
            // ------------- AdProducer.Initialize will be called as soon as IAdConsumer is Historical && LifeTime == NtAdTypes.LifeTimeStatus.Started
            // ------------- AdProducer.Initialize will remove AdDataSeries in the List<AdDataSeries> from AdDataSeries[IAdConsumer]
            // ----- see AdNinjaScriptInterfaceIsInitialized for how AdDataSeries will be initialized in AdProducer
            
            // NOTE:
            // calling AddAdDataSeries after AD.Initialize
            // --- sets AdDataSeries[IAdConsumer] to null
            // ------- calls AdProducer.AddAdDataSeries(AdDataSeries) which redirects call to AdProducer.AddAdDataSeriesInternal(AddAdDataSeries)
            // ------- AddAdDataSeriesInternal does little, it simply adds to PendingAdInitialization
            // ---------- foreach(IAdDataSeries adDataSeries in AdInitializationQueue) ==> this is processed in the next OnBarUpdate in first flush
        
            lock (StaticLock) ;

            // The search runs outside StaticLock. It reflects over chart, indicator and strategy
            // collections and can recurse deeply.
            AuctionDashboard ad_;
            tryFindAuctionDashboardFor(iAdConsumer, out ad_); // need to do this here and also in AdNinjaScriptInterfaceIsInitialized, because needing to get AD is also used to decided to initialize or not initailze (if AD.IsDisposed then should not initailze)

            bool haveNinjaScriptInterface;
            AdProducer iAdPoducer_;
            AdDataSeries[] addAdDataSerieses;
            lock (StaticLock)
            {
                // A second start-up for the same consumer keeps the existing producer and only
                // drains newly queued series.
                if (!IAdConsumers.TryGetValue(iAdConsumer, out iAdPoducer_)) // only need to add AdProducer if not already added
                {
                    #region add this code block
                    iAdPoducer_ = new AdProducer(iAdConsumer);
                    IAdConsumers[iAdConsumer] = iAdPoducer_;
                    
                    // Registered for each newly created producer, so termination reaches every
                    // consumer still in IAdConsumers.
                    AuctionDashboard.AdStaticDisposeOnTermination(StaticDispose, true);
                    #endregion
                }

                // True only when an AD was found and both it and its NinjaScript interface are
                // initialized. Otherwise queued series stay in AdDataSeries until
                // AdNinjaScriptInterfaceIsInitialized drains them.
                if (haveNinjaScriptInterface = (null != ad_ && ad_.AdIsInitialized && ad_.AdNinjaScriptInterface.IsInitialized))
                {
                    addAdDataSerieses = removeAdDataSeries(iAdConsumer);

                    if (!iAdPoducer_.IsInitialized) // this should always be true if we reach this line
                        ad_.AdDisposeOnTermination(new DisposableInvoker(() => disposeFor(iAdConsumer)), true);
                    // If the indicator was loaded in a template, the AuctionDashboard will not catch it's OnTermination so dispose will not be called
                    // so move the AdDispose code to the AD indicator so that it gets called there
                }
                else
                    addAdDataSerieses = null;
            }

            // ad is set before any initialization, so the caller always gets a non-null IAd.
            ad = iAdPoducer_;
            if (iAdPoducer_.IsInitialized)
            {
                // In this branch the producer was initialized earlier, so queued series go
                // straight to it and the callback fires synchronously, with the producer as
                // sender.
                StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning, "AdConsumer.onStartUp: AdProducer is already Initialized. Adding DataSeries.\r\n\tAdProducer = ", iAdPoducer_,
                    "\r\n\t IAdConsumer = ", iAdConsumer, "\r\n\t  AdDataSeries[] = ", (null == addAdDataSerieses ? "null" : addAdDataSerieses.ToString()), "\r\n\tonAdIsInitialized = ", onAdIsInitialized);
                if (null != addAdDataSerieses) // adding the null check seems safer
                    foreach (AdDataSeries adDataSeries in addAdDataSerieses)
                        iAdPoducer_.AddAdDataSeries(adDataSeries);
                if (null != onAdIsInitialized)
                    onAdIsInitialized.Invoke(iAdPoducer_, EventArgs.Empty);
            }
            else
            {
                // The handler is subscribed before Initialize, so an AdIsInitialized raised during
                // Initialize still reaches it.
                if (null != onAdIsInitialized)
                    iAdPoducer_.AdIsInitialized += onAdIsInitialized;
                if (haveNinjaScriptInterface)
                    iAdPoducer_.Initialize(ad_, addAdDataSerieses);
            }
        }

        /// <summary>
        /// Called when an AD's NinjaScript interface becomes ready. It initializes every waiting
        /// producer whose AD can now be found.
        /// </summary>
        internal static void AdNinjaScriptInterfaceIsInitialized(AuctionDashboard ad)
        {
            Dictionary<IAdConsumer, AdProducer> iAdConsumers;
            // Snapshot under the lock, then iterate the copy. Initialize and AddAdDataSeries may
            // change IAdConsumers, and changing a Dictionary during enumeration throws.
            lock (StaticLock)
                iAdConsumers = new Dictionary<IAdConsumer, AdProducer>(IAdConsumers);

            foreach (KeyValuePair<IAdConsumer, AdProducer> iAdConsumer_AdProducer in iAdConsumers)
            {
                AuctionDashboard ad_;
                AuctionDashboard adFor = ad;

                // A consumer whose Input is a different AD is resolved by search. When none is
                // found it stays pending and a later call can pick it up.
                if (!ad.EqualsInput(iAdConsumer_AdProducer.Key.Input))
                {
                    if (!tryFindAuctionDashboardFor(iAdConsumer_AdProducer.Key, out ad_))
                        continue;
                    else
                        adFor = ad_;
                }

                IAdConsumer iAdConsumer = iAdConsumer_AdProducer.Key;
                AdDataSeries[] addAdDataSerieses;
                lock (StaticLock)
                    addAdDataSerieses = removeAdDataSeries(iAdConsumer);

                // A producer that is already initialized only receives the drained series. Its
                // dispose registration was made when it was initialized.
                if (iAdConsumer_AdProducer.Value.IsInitialized)
                {
                    if (null != addAdDataSerieses)
                        foreach (AdDataSeries adDataSeries in addAdDataSerieses)
                            iAdConsumer_AdProducer.Value.AddAdDataSeries(adDataSeries);
                }
                else
                {
                    // If the indicator was loaded in a template, the AuctionDashboard will not catch it's OnTermination so dispose will not be called
                    // so move the AdDispose code to the AD indicator so that it gets called there
                    adFor.AdDisposeOnTermination(new DisposableInvoker(() => disposeFor(iAdConsumer)), true);

                    // Dispose is registered on adFor before Initialize. adFor can be an AD other
                    // than the one that raised this call.
                    iAdConsumer_AdProducer.Value.Initialize(adFor, addAdDataSerieses);
                }
            }
        }
        #endregion

        #region AddAdDataSeries
        /// <summary>
        /// A live producer takes the series at once. Otherwise the series waits in AdDataSeries
        /// until the producer is initialized.
        /// </summary>
        internal static void AddAdDataSeries(IAdConsumer iAdConsumer, AdDataSeries adDataSeries)
        {
            AdProducer iAdPoducer_;
            List<AdDataSeries> adDataSeriesList;
            lock (StaticLock)
            {
                if (IAdConsumers.TryGetValue(iAdConsumer, out iAdPoducer_) && iAdPoducer_.IsAlive)
                {
                    iAdPoducer_.AddAdDataSeries(adDataSeries);
                }
                else
                {
                    if (!AdDataSeries.TryGetValue(iAdConsumer, out adDataSeriesList))
                    {
                        adDataSeriesList = new List<AdDataSeries>(1);
                        AdDataSeries[iAdConsumer] = adDataSeriesList;
                    }

                    // The same series queued twice is kept once.
                    if (!adDataSeriesList.Contains(adDataSeries))
                        adDataSeriesList.Add(adDataSeries);

                    AuctionDashboard.AdStaticDisposeOnTermination(StaticDispose, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Removes the consumer from both dictionaries under the lock and disposes outside it, so
        /// the lock is not held during tear-down. A second call for the same consumer finds nothing
        /// and does nothing.
        /// </summary>
        private static void disposeFor(IAdConsumer iAdConsumer)
        {
            AdProducer iAdPoducer_;
            List<AdDataSeries> adDataSeriesList;
            lock (StaticLock)
            {
                if (IAdConsumers.TryGetValue(iAdConsumer, out iAdPoducer_))
                    IAdConsumers.Remove(iAdConsumer);
                else
                    iAdPoducer_ = null;

                if (AdDataSeries.TryGetValue(iAdConsumer, out adDataSeriesList))
                    AdDataSeries.Remove(iAdConsumer);
                else
                    adDataSeriesList = null;
            }
            if (null != iAdPoducer_)
                iAdPoducer_.Dispose();
            if (null != adDataSeriesList)
                foreach (AdDataSeries adDataSeries in adDataSeriesList)
                    adDataSeries.Dispose();
        }

        /// <summary>
        /// The caller must hold StaticLock. Returns null when nothing is queued, and every caller
        /// checks for that. Otherwise it returns a copy and deletes the entry.
        /// </summary>
        private static AdDataSeries[] removeAdDataSeries(IAdConsumer iAdConsumer)
        {
            List<AdDataSeries> adDataSeriesList;
            if (!AdDataSeries.TryGetValue(iAdConsumer, out adDataSeriesList)) return null;

            AdDataSeries.Remove(iAdConsumer);
            return adDataSeriesList.ToArray();
        }

        #region helper functions: tryGetIndicatorsOn, tryFindAuctionDashboardFor, tryFindIAdConsumerIn, tryFindAuctionDashboardFrom
        /// <summary>
        /// Reads the "Indicators" property by reflection, public or not. A null result or any
        /// exception is logged, leaves indicators null and returns false.
        /// </summary>
        private static bool tryGetIndicatorsOn(object indicator, out IndicatorCollection indicators)
        {
            try
            {
                if (null == (indicators = indicator.GetType().InvokeMember(
                        "Indicators", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, indicator, null) as IndicatorCollection))
                {
                    StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, "AdConsumer.tryGetIndicatorsOn: cannot reflect property.");
                    return false;
                }
                return true;
            }
            catch (Exception exception)
            {
                StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Error, exception, "AdConsumer.tryGetIndicatorsOn: cannot reflect property.");
                indicators = null;
                return false;
            }
        }

        /// <summary>
        /// Phase one checks each AD: whether its Input equals the consumer's Input, or whether the
        /// consumer sits in a collection reachable from it. Phase two walks outward from the
        /// consumer itself. With no AD instances phase one is skipped.
        /// </summary>
        private static bool tryFindAuctionDashboardFor(IAdConsumer iAdConsumer, out AuctionDashboard ad)
        { // if ad is found and out ad is set to that ad then true is returned
            AuctionDashboard[] allAds = AuctionDashboard.AdGetAllInstances();

            List<object> searchedCollections = new List<object>();

            foreach (AuctionDashboard ad_ in allAds)
            {
                ad = ad_;
                // Cleared per AD so that one AD's search does not hide collections from the next.
                searchedCollections.Clear();
                if (ad.EqualsInput(iAdConsumer.Input) || tryFindIAdConsumerIn(ad, iAdConsumer, ref searchedCollections))
                    return true;
            }

            // Phase two starts with an empty visited list, so collections seen in phase one are
            // searched again from the consumer's side.
            searchedCollections.Clear();

            // The casts depend on IsIndicator matching the concrete wrapper: true only for
            // AdConsumerIndicator, false only for AdConsumerStrategy.
            if (iAdConsumer.IsIndicator)
            {
                if (tryFindAuctionDashboardFrom(((AdConsumerIndicator)iAdConsumer).Indicator, allAds, out ad, ref searchedCollections))
                    return true;
            }
            else
            {
                if (tryFindAuctionDashboardFrom(((AdConsumerStrategy)iAdConsumer).Strategy, allAds, out ad, ref searchedCollections))
                    return true;
            }
            ad = null;
            return false;
        }

        /// <summary>
        /// Matches by reference against NtConsumerObject. Order: the chart's indicators, the
        /// indicator's own Indicators, its Strategy, that strategy's chart, then the strategy's
        /// Indicators. searchedCollections records every collection entered, so collections that
        /// reach each other cannot recurse forever.
        /// </summary>
        private static bool tryFindIAdConsumerIn(IndicatorBase indicator, IAdConsumer iAdConsumer, ref List<object> searchedCollections)
        { // for searching collections for any IndicatorBase (not just an AuctionDashboard)
            // this function will check for duplicates! can use it for a general function that finds any variable of inheriting type IndicatorBase
            if (null == indicator) return false;

            IndicatorCollection indicators;

            if (null != indicator.ChartControl && !searchedCollections.Contains(indicator.ChartControl.Indicators))
            {
                searchedCollections.Add(indicator.ChartControl.Indicators);
                foreach (IndicatorBase indicato in indicator.ChartControl.Indicators)
                {
                    if (object.ReferenceEquals(indicato, iAdConsumer.NtConsumerObject)) return true;
                    if (tryFindIAdConsumerIn(indicato, iAdConsumer, ref searchedCollections)) return true;
                }
            }

            if (tryGetIndicatorsOn(indicator, out indicators) && !searchedCollections.Contains(indicators))
            {
                searchedCollections.Add(indicators);
                foreach (IndicatorBase indicator_ in indicators)
                {
                    if (object.ReferenceEquals(indicator_, iAdConsumer.NtConsumerObject)) return true;
                    if (tryFindIAdConsumerIn(indicator_, iAdConsumer, ref searchedCollections)) return true;
                }
            }

            if (null == indicator.Strategy) return false;

            if (object.ReferenceEquals(indicator.Strategy, iAdConsumer.NtConsumerObject)) return true;

            if (null != indicator.Strategy.ChartControl && !searchedCollections.Contains(indicator.Strategy.ChartControl.Indicators))
            {
                searchedCollections.Add(indicator.Strategy.ChartControl.Indicators);
                foreach (IndicatorBase indicato in indicator.Strategy.ChartControl.Indicators)
                {
                    if (object.ReferenceEquals(indicato, iAdConsumer.NtConsumerObject)) return true;
                    if (tryFindIAdConsumerIn(indicato, iAdConsumer, ref searchedCollections)) return true;
                }
            }

            if (searchedCollections.Contains(indicator.Strategy.Indicators)) return false;

            searchedCollections.Add(indicator.Strategy.Indicators);
            foreach (IndicatorBase indicator_ in indicator.Strategy.Indicators)
            {
                if (object.ReferenceEquals(indicator_, iAdConsumer.NtConsumerObject)) return true;
                if (tryFindIAdConsumerIn(indicator_, iAdConsumer, ref searchedCollections)) return true;
            }

            return false;
        }
        
        /// <summary>
        /// For each indicator in a collection, the first of these wins: it is itself an
        /// AuctionDashboard; some AD's Input equals its Input; a recursive search below it finds
        /// one. With several candidates, the visit order decides which AD is returned.
        /// </summary>
        private static bool tryFindAuctionDashboardFrom(IndicatorBase indicator, AuctionDashboard[] allAds, out AuctionDashboard ad, ref List<object> searchedCollections)
        { // if ad is found and out ad is set to that ad then true is returned
            if (null == indicator)
            {
                ad = null;
                return false;
            }
            
            IndicatorCollection indicators;

            if (null != indicator.ChartControl && !searchedCollections.Contains(indicator.ChartControl.Indicators))
            {
                searchedCollections.Add(indicator.ChartControl.Indicators);
                foreach (IndicatorBase indicator_ in indicator.ChartControl.Indicators)
                {
                    if (indicator_ is AuctionDashboard)
                    {
                        ad = (AuctionDashboard)indicator_;
                        return true;
                    }

                    foreach (AuctionDashboard ad_ in allAds)
                    {
                        ad = ad_;
                        if (ad.EqualsInput(indicator_.Input))
                            return true;
                    }

                    if (tryFindAuctionDashboardFrom(indicator_, allAds, out ad, ref searchedCollections))
                        return true;
                }
            }

            // tryFindAuctionDashboardFor has a problem with templates
            // it will not find a template based indicator because it will not search all collections
            // ..
            // if a template contains a child indicator that uses an AD as Input, and a DataSeries of the AD on another Strategy and that strategy has parent indicators that use an AD, etc.
            // then that's third order deep
            // so only call tryFindAuctionDashboardFrom when it cannot find an AD 
            if (tryGetIndicatorsOn(indicator, out indicators) && !searchedCollections.Contains(indicators))
            { // does not handle templates! indicator.ChartControl == null for whatever reason when loaded as a template so the above section is erroneous
                searchedCollections.Add(indicators);
                foreach (IndicatorBase indicator_ in indicators)
                {
                    if (indicator_ is AuctionDashboard)
                    {
                        ad = (AuctionDashboard)indicator_;
                        return true;
                    }

                    foreach (AuctionDashboard ad_ in allAds)
                    {
                        ad = ad_;
                        if (ad.EqualsInput(indicator_.Input))
                            return true;
                    }

                    if (tryFindAuctionDashboardFrom(indicator_, allAds, out ad, ref searchedCollections))
                        return true;
                }
            }

            if (null != indicator.Strategy)
                return tryFindAuctionDashboardFrom(indicator.Strategy, allAds, out ad, ref searchedCollections);

            ad = null;
            return false;
        }

        /// <summary>
        /// Same search as the indicator overload. StrategyBase exposes Indicators directly, so no
        /// reflection is needed.
        /// </summary>
        private static bool tryFindAuctionDashboardFrom(StrategyBase strategy, AuctionDashboard[] allAds, out AuctionDashboard ad, ref List<object> searchedCollections)
        {
            if (null == strategy)
            {
                ad = null;
                return false;
            }

            if (null != strategy.ChartControl && !searchedCollections.Contains(strategy.ChartControl.Indicators))
            {
                searchedCollections.Add(strategy.ChartControl.Indicators);

                foreach (IndicatorBase indicator_ in strategy.ChartControl.Indicators)
                {
                    if (indicator_ is AuctionDashboard)
                    {
                        ad = (AuctionDashboard)indicator_;
                        return true;
                    }

                    foreach (AuctionDashboard ad_ in allAds)
                    {
                        ad = ad_;
                        if (ad.EqualsInput(indicator_.Input))
                            return true;
                    }

                    if (tryFindAuctionDashboardFrom(indicator_, allAds, out ad, ref searchedCollections))
                        return true;
                }
            }

            // usually the ChartControl route returns an AD or null, but until I verify that if the AD is the last indicator on a chart
            // BarsPeriod event is triggerd and the AD is still part of the chart.Indicators collection then I will need this set of code
            // to cover cases when the AD is the last addition to the chart's Indicators collection
            // what would cause this event not to trigger: when the AD is removed! *that* will attempt to populate from an Indicators.IndexOf(BarsPeriod) or might even be called from a BarsPeriodCollectionChanged event, not sure
            // so the issue is not with the addition of BarsPeriods but with the subsequent Remove of a BarsPeriod without the AD's knowledge and then a check on the ChartControl.Indicators collection to try and find it or another AD
            if (!searchedCollections.Contains(strategy.Indicators))
            {
                searchedCollections.Add(strategy.Indicators);
                foreach (IndicatorBase indicator_ in strategy.Indicators)
                {
                    if (indicator_ is AuctionDashboard)
                    {
                        ad = (AuctionDashboard)indicator_;
                        return true;
                    }

                    foreach (AuctionDashboard ad_ in allAds)
                    {
                        ad = ad_;
                        if (ad.EqualsInput(indicator_.Input))
                            return true;
                    }

                    if (tryFindAuctionDashboardFrom(indicator_, allAds, out ad, ref searchedCollections))
                        return true;
                }
            }

            ad = null;
            return false;
        }
        #endregion

        #region IAdConsumer
        internal class AdConsumerIndicator : IAdConsumer
        {
            #region equality
            /// <summary>
            /// Returns false whenever either side is null, including when both are null. Test for
            /// null with object.ReferenceEquals, not ==.
            /// </summary>
            public static bool operator ==(AdConsumerIndicator a, AdConsumerIndicator b)
            {
                return !object.ReferenceEquals(null, a) && !object.ReferenceEquals(null, b) && object.ReferenceEquals(a.NtConsumerObject, b.NtConsumerObject);
            }
            public static bool operator !=(AdConsumerIndicator a, AdConsumerIndicator b)
            {
                return !(a == b);
            }
            #endregion

            #region static
            /// <summary>
            /// Returns the wrapper already stored in either dictionary for this indicator. A new
            /// wrapper is created only when neither holds one, so one indicator keeps one key.
            /// </summary>
            internal static AdConsumerIndicator New(IndicatorBase indicator)
            {
                lock (StaticLock)
                {
                    foreach (IAdConsumer iAdConsumer_ in IAdConsumers.Keys)
                    {
                        if (object.ReferenceEquals(iAdConsumer_.NtConsumerObject, indicator))
                            return iAdConsumer_ as AdConsumerIndicator;
                    }
                    foreach (IAdConsumer iAdConsumer_ in AdDataSeries.Keys)
                    {
                        if (object.ReferenceEquals(iAdConsumer_.NtConsumerObject, indicator))
                            return iAdConsumer_ as AdConsumerIndicator;
                    }
                }
                return new AdConsumerIndicator(indicator);
            }
            #endregion

            #region internal
            private AdConsumerIndicator(IndicatorBase indicator)
            {
                // A null indicator throws at construction, so every member below may assume
                // Indicator is set.
                if (null == indicator)
                    throw new NullReferenceException("indicator");
                Indicator = indicator;
            }

            internal IndicatorBase Indicator { get; private set; }
            internal DataSeries[] Values { get { return Indicator.Values; } }
            #endregion

            #region IAdConsumer
            public object NtConsumerObject { get { return Indicator; } }
            public bool IsIndicator { get { return true; } }
            public LifeTimeStatus LifeTime { get { return Indicator.LifeTime; } }
            public IDataSeries Input { get { return Indicator.Input; } }
            public ChartControl ChartControl { get { return Indicator.ChartControl; } }
            public int BarsRequired { get { return Indicator.BarsRequired; } }
            public bool Historical { get { return Indicator.Historical; } }
            public int CurrentBar { get { return Indicator.CurrentBar; } }
            #endregion

            /// <summary>
            /// Hash and equality follow the wrapped object, so wrappers of the same indicator act
            /// as the same dictionary key.
            /// </summary>
            public override int GetHashCode()
            {
                return NtConsumerObject.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (object.ReferenceEquals(this, obj)) return true;
                return obj is AdConsumerIndicator && object.ReferenceEquals(NtConsumerObject, ((AdConsumerIndicator)obj).NtConsumerObject);
            }

            public override string ToString()
            {
                return "AdConsumerIndicator[" + NtConsumerObject.ToString() + "]";
            }
        }

        internal class AdConsumerStrategy : IAdConsumer
        {
            #region equality
            public static bool operator ==(AdConsumerStrategy a, AdConsumerStrategy b)
            {
                return !object.ReferenceEquals(null, a) && !object.ReferenceEquals(null, b) && object.ReferenceEquals(a.NtConsumerObject, b.NtConsumerObject);
            }
            public static bool operator !=(AdConsumerStrategy a, AdConsumerStrategy b)
            {
                return !(a == b);
            }
            #endregion

            #region static
            /// <summary>
            /// Same lookup as AdConsumerIndicator.New, so one strategy keeps one key.
            /// </summary>
            internal static AdConsumerStrategy New(StrategyBase strategy)
            {
                lock (StaticLock)
                {
                    foreach (IAdConsumer iAdConsumer_ in IAdConsumers.Keys)
                    {
                        if (object.ReferenceEquals(iAdConsumer_.NtConsumerObject, strategy))
                            return iAdConsumer_ as AdConsumerStrategy;
                    }
                    foreach (IAdConsumer iAdConsumer_ in AdDataSeries.Keys)
                    {
                        if (object.ReferenceEquals(iAdConsumer_.NtConsumerObject, strategy))
                            return iAdConsumer_ as AdConsumerStrategy;
                    }
                }
                return new AdConsumerStrategy(strategy);
            }
            #endregion

            #region internal
            private AdConsumerStrategy(StrategyBase strategy)
            {
                // A null strategy throws at construction.
                if (null == strategy)
                    throw new NullReferenceException("strategy");
                Strategy = strategy;
            }

            internal StrategyBase Strategy { get; private set; }
            #endregion

            #region IAdConsumer
            public object NtConsumerObject { get { return Strategy; } }
            public bool IsIndicator { get { return false; } }
            public LifeTimeStatus LifeTime { get { return Strategy.LifeTime; } }
            public IDataSeries Input { get { return Strategy.Input; } }
            public ChartControl ChartControl { get { return Strategy.ChartControl; } }
            public int BarsRequired { get { return Strategy.BarsRequired; } }
            public bool Historical { get { return Strategy.Historical; } }
            public int CurrentBar { get { return Strategy.CurrentBar; } }
            #endregion

            public override int GetHashCode()
            {
                return NtConsumerObject.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (object.ReferenceEquals(this, obj)) return true;
                return obj is AdConsumerStrategy && object.ReferenceEquals(NtConsumerObject, ((AdConsumerStrategy)obj).NtConsumerObject);
            }

            public override string ToString()
            {
                return "AdConsumerStrategy[" + NtConsumerObject.ToString() + "]";
            }
        }
        #endregion IAdConsumer

        /// <summary>
        /// Adapts an Action to IDisposable so it can be handed to the AD's dispose-on-termination
        /// lists. Each Dispose call runs the action again.
        /// </summary>
        internal class DisposableInvoker : IDisposable
        {
            private Action dispose;

            internal DisposableInvoker(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                dispose();
            }
        }

        #region StaticDispose
        /// <summary>
        /// Snapshot the keys under the lock, then call disposeFor on each outside it. disposeFor
        /// removes keys, so enumerating IAdConsumers directly would throw. When IAdConsumers is
        /// empty it does nothing.
        /// </summary>
        private static DisposableInvoker StaticDispose = new DisposableInvoker(() =>
        {
            IAdConsumer[] iAdConsumers;
            lock (StaticLock)
                if (0 == IAdConsumers.Count) iAdConsumers = null;
                else
                {
                    iAdConsumers = new IAdConsumer[IAdConsumers.Count];
                    IAdConsumers.Keys.CopyTo(iAdConsumers, 0);
                }
            if (null != iAdConsumers)
                foreach (IAdConsumer iAdConsumer in iAdConsumers)
                    disposeFor(iAdConsumer);

        });
        #endregion
    }
}
