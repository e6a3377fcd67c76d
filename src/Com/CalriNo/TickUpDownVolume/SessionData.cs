/*
 * Keeps tick data grouped by bar for the current session of a NinjaTrader Bars series, plus a list
 * of earlier sessions. Each earlier session is its own instance in priorSessions, ordered oldest
 * first. AddTick sends each tick into this session's BarData, its running CumDelta and the
 * session-wide bar, or into a matching earlier session. When a tick reaches the next session's
 * start, the finished data is cloned into priorSessions and this instance is emptied. Back-fill
 * copies from CreateBackFillInstance collect older ticks on their own, and MergeBackFilledSession
 * later folds them in, reordering priorSessions and rebuilding the totals. Maxima, averages and
 * marker strategies are cached, reset whenever data or settings change, and reported through
 * events that can be queued while a merge runs.
 */
using System;
using System.Collections.Generic;

using NinjaTrader.Data;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;

namespace Com.CalriNo.TickUpDownVolume
{
    // Collects the tick data for one NinjaTrader.Data.Bars instance. As the UpDownVolumeBar
    // aggregates from multiple sessions, this class separates out the individual sessions
    // and creates an instance of this class for each session. It maintains the data
    // separately for each one, including the BarData for each bar, the session average prices
    // needed by the Ad line indicator, etc.
    //
    // These are the grains of nearly all of the indicators and bar types, and accordingly
    // this code has perhaps the most critical role in the whole package.
    internal class SessionData : IDisposable, ManagedLogger.Source,
                                IMarkerStrategyProvider<PriceMarkers, PriceData, IPriceMarkerStrategyType>,
                                IOfCompositePairProvider, ISuspendEvents, Util.ITaggable {
        // Cached volume values and data used for periodic calls
        private List<EventInvoker> suspendedEvents;
        /// <summary>
        /// Holds one queued-event list per BarData, one for the SessionBar and one for this
        /// instance while suspendEventsImpl is in effect. resumeEventsImpl fires these lists in the
        /// order they were added and then sets this field back to null.
        /// </summary>
        private List<List<EventInvoker>> suspendedEventsList;
        /// <summary>
        /// Minimum gap, in seconds of wall-clock UTC time, between recomputations of the cached
        /// averages. It applies only once SessionBar holds at least apvsMincacheVolume contracts.
        /// </summary>
        private static readonly double apvsUpdateMinSeconds = .9;
        /// <summary>
        /// Raw session volume below which apvsShouldWaitForInterval never asks callers to wait. For
        /// example, at 499 contracts every call after an invalidation recomputes the averages. At
        /// 500 or more, recomputations are spaced at least 0.9 s apart.
        /// </summary>
        private static readonly long apvsMincacheVolume = 500L;
        /// <summary>
        /// Tag key placed on a target BarData to store a Clone(false) copy of the back-fill bar
        /// whose volume was added to it. primeTargetMergeBarData and tryFindLastBackFillTick use
        /// that copy to subtract the back-fill volume again.
        /// </summary>
        private static readonly string clonedIncomingBackFillBarTag = "SessionData.clonedIncomingBackFillBarTag";
        /// <summary>
        /// Tag key stored next to the incoming copy, holding a DataType. primeTargetMergeBarData
        /// reads it to decide which DataType the bar takes once the incoming volume is removed.
        /// </summary>
        private static readonly string clonedIncomingBackFillBarSessionDataTypeTag = "SessionData.clonedIncomingBackFillBarSessionDataTypeTag";
        /// <summary>
        /// Tag key holding a Clone(false) snapshot of a target bar taken when a merge kept that
        /// bar. The snapshot's DataType tells later merges and tryFindLastBackFillTick what kind of
        /// data the bar held before.
        /// </summary>
        private static readonly string clonedMergedBackFillBarDataTypeTag = "SessionData.clonedMergedBackFillBarDataTypeTag";
        /// <summary>
        /// Starts as the no-op logger, so logging calls do nothing until ExchangeManagedLogger
        /// supplies a real one. It is volatile so that a logger swapped on one thread is seen by
        /// reads on another.
        /// </summary>
        private volatile ManagedLogger logger = ManagedLogger.NoOpLogger;
        /// <summary>
        /// Holds the marker strategies for this instance. Its two callbacks, passed in the
        /// constructors, apply or clear one strategy across every PriceData in this session's bars,
        /// the SessionBar and the overlay bars.
        /// </summary>
        private MarkerStrategyProviderHelper<PriceMarkers, PriceData, IPriceMarkerStrategyType> priceMarkerStrategyProviderHelper;
        private IOfCompositePairProvider iOfCompositePairProvider;
        /// <summary>
        /// Backing field for DataType. The private property setter also stamps the value on
        /// SessionBar and on any overlay bars; assigning this field directly does not.
        /// </summary>
        private DataType dataType;
        /// <summary>
        /// Bars of this session keyed and sorted by BarId, so Values[0] is the first bar and
        /// Values[Count-1] is the last. FirstBarOfSession, LastBarOfSession and the index-based
        /// scans all depend on this ordering.
        /// </summary>
        private SortedList<int, BarData> barDataByBar = new SortedList<int, BarData>();
        /// <summary>
        /// Running totals keyed by BarId. Each entry holds its own bar's volume plus that of every
        /// earlier bar in this session. The last entry therefore equals the session total that
        /// DailyVolume can fall back on.
        /// </summary>
        private SortedList<int, CumDelta> cumDeltasByBar = new SortedList<int, CumDelta>();
        /// <summary>
        /// Earlier sessions, oldest at index 0 and most recent at the end. FirstPrintedBar and
        /// FirstTickAllSesions read index 0, and most searches walk the list backward from the end.
        /// </summary>
        private List<SessionData> priorSessions = new List<SessionData>();
        /// <summary>
        /// Number of trailing prior sessions summed into priorOverlayBar. GetPriorOverlayBar
        /// replaces the value whenever a different count is requested.
        /// </summary>
        private int priorOverlayBarCount = 5;
        /// <summary>
        /// Number of trailing prior sessions that createCurrentOverlayBar adds to this session's
        /// own SessionBar.
        /// </summary>
        private int currentOverlayBarCount = 5;
        private long filterSize;
        private bool useAggregation;
        private AbsorbedVolumePolicy barsAbsorbedVolumePolicy;
        private AbsorbedVolumePolicy sessionBarsAbsorbedVolumePolicy;
        /// <summary>
        /// Composite of the most recent prior sessions' SessionBars, using BarId -2. It stays null
        /// until GetPriorOverlayBar is first called, and once it exists it is rebuilt on every
        /// session rollover and merge.
        /// </summary>
        private BarData priorOverlayBar;
        /// <summary>
        /// Composite of recent prior sessions plus this session, using BarId -3. Once it is
        /// created, AddTick adds each live tick to it directly, so it stays current without being
        /// rebuilt.
        /// </summary>
        private BarData currentOverlayBar;
        private int apvPeriod;
        private bool apvsCrossSessions;
        private bool apvsUseMinutes;
        /// <summary>
        /// UTC time before which apvsShouldWaitForInterval tells callers to reuse the cached
        /// averages. DateTime.MinValue means there is no wait, so it is reset to MinValue whenever
        /// the cache is invalidated.
        /// </summary>
        private DateTime rawApvsNextUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Set after getApvsImpl fills the three cached results. It is cleared by every tick added
        /// to this session and by any setting change that alters the averages.
        /// </summary>
        private bool rawApvsCacheValid;
        /// <summary>
        /// The three cached results start at -1 and hold the last values computed by
        /// GetRawPriceVolumeAndAuctionDeltaAverages. That method returns them unchanged while the
        /// cache is valid or the throttle is active.
        /// </summary>
        private long rawApvCached = -1;
        private long rawAadCached = -1;
        private long rawAbvCached = -1;
        private bool includeTpoBackFillInMaxPriceVolumeBars;
        /// <summary>
        /// -1 means the next GetMaxUpDownVolume call must scan all bars. Any other value is the
        /// maximum found by the last full scan, which is then combined with the live last bar on
        /// each call.
        /// </summary>
        private long maxUpDownVolumeCached = -1;
        private long maxUpDownVolumeFilteredCached = -1;
        /// <summary>
        /// While true, ChildAggregatingVolumeOuterChanged returns at once. AddTick and
        /// mergeSessions set it while they update the maxima themselves, so calls arriving from
        /// bars during that work add nothing extra.
        /// </summary>
        private bool suppressChildAggregatingVolumeOuterChanged;
        private bool isDailyVolumeClosed;
        /// <summary>
        /// Set once in the constructor. It is true only for full-session length with a feed that
        /// exposes daily volume. When false, DailyVolume falls back to this instance's own summed
        /// volume.
        /// </summary>
        private bool isDailyVolumeAvailable;
        private long dailyVolume;
		/// <summary>
		/// Key/value store behind the Tag methods. The full cloning constructor copies it and
		/// Dispose clears it.
		/// </summary>
		private Util.ITaggableHelper tags = new Util.ITaggableHelper();

        /// <summary>
        /// Builds an empty real-time session for the given bars. The argument checks guarantee that
        /// any instance built here has filterSize of at least 2, apvPeriod of at least 1, and
        /// non-null bars and provider.
        /// </summary>
        internal SessionData(Bars bars, long filterSize, bool useAggregation,
                            AbsorbedVolumePolicy barsAbsorbedVolumePolicy,
                            AbsorbedVolumePolicy sessionBarsAbsorbedVolumePolicy,
                            int apvPeriod, bool apvsUseMinutes,
                            IOfCompositePairProvider iOfCompositePairProvider) {
            if (bars == null)
                throw new ArgumentNullException("bars", "SessionData(): Bars may not be null.");
            if (iOfCompositePairProvider == null)
                throw new ArgumentNullException("iOfCompositePairProvider",
                    "SessionData(): iOfCompositePairProvider may not be null.");
            if (filterSize < 2)
                throw new ArgumentOutOfRangeException("filterSize", (object)filterSize,
                    "SessionData(): filterSize must be > 1.");
            if (apvPeriod <= 0)
                throw new ArgumentOutOfRangeException("apvPeriod", (object)apvPeriod,
                    "SessionData(): apvPeriod must be > 0.");

            this.Bars = bars;
            // The helper gets callbacks into this instance, so a strategy set on it reaches every
            // PriceData in this instance's bars, SessionBar and overlays.
            priceMarkerStrategyProviderHelper =
                new MarkerStrategyProviderHelper<PriceMarkers, PriceData, IPriceMarkerStrategyType>(
                    this,
                    onUpdateStrategyOnAllTargetsImpl,
                    onClearStrategyOnAllTargetsImpl);
            this.iOfCompositePairProvider = iOfCompositePairProvider;
            this.filterSize = filterSize;
            this.useAggregation = useAggregation;
            this.barsAbsorbedVolumePolicy = barsAbsorbedVolumePolicy;
            this.sessionBarsAbsorbedVolumePolicy = sessionBarsAbsorbedVolumePolicy;
            this.apvPeriod = apvPeriod;
            this.apvsUseMinutes = apvsUseMinutes;
            // Fixed for the instance's lifetime. Every CompareSessions, GetSessionBegin and
            // FindNextSessionBegin call in this class passes it, so it defines which bars and
            // times belong to the same session.
            this.SessionLength = SessionLengthUtil.GetSessionLengthFor(bars);
            // BarId -1 sets the session-wide aggregate apart from real bars, whose ids start at 0.
            // ChildAggregatingVolumeOuterChanged relies on that sign to skip it when updating the
            // per-bar maximum.
            this.SessionBar = new BarData(-1, this);
            // With the default true, a back-fill instance drops ticks that would need a brand-new
            // prior session, as addTickInPriorSession shows. A real-time instance creates such
            // sessions regardless.
            this.AllowNewPriorSessionTicksOnlyInBackFill = true;

            // New instances start as real-time. Only CreateBackFillInstance moves a copy to one of
            // the three back-fill kinds.
            dataType = DataType.RealTime;
            // Make sure that NinjaTrader supports asking for the entire day's volume.
            isDailyVolumeAvailable =
                (SessionLength == SessionLength.Session) &&
                    (this.Bars.MarketData != null) && (this.Bars.MarketData.DailyVolume != null);
        }

        /// <summary>
        /// Copies settings from clone. With createShallowCloneOnly, the copy gets a fresh empty
        /// SessionBar and no bars. Otherwise every BarData and CumDelta is cloned and reparented to
        /// the copy, along with caches, strategies, tags and session times. Prior sessions, overlay
        /// bars and event subscribers are never copied.
        /// </summary>
        private SessionData(SessionData clone, bool createShallowCloneOnly) {
            this.Bars = clone.Bars;
            priceMarkerStrategyProviderHelper =
                new MarkerStrategyProviderHelper<PriceMarkers, PriceData, IPriceMarkerStrategyType>(
                    this,
                    onUpdateStrategyOnAllTargetsImpl,
                    onClearStrategyOnAllTargetsImpl);
            this.iOfCompositePairProvider = clone.iOfCompositePairProvider;
            this.filterSize = clone.filterSize;
            this.useAggregation = clone.useAggregation;
            this.barsAbsorbedVolumePolicy = clone.barsAbsorbedVolumePolicy;
            this.sessionBarsAbsorbedVolumePolicy = clone.sessionBarsAbsorbedVolumePolicy;
            this.apvPeriod = clone.apvPeriod;
            this.apvsCrossSessions = clone.apvsCrossSessions;
            this.apvsUseMinutes = clone.apvsUseMinutes;
            this.IsPriorSession = clone.IsPriorSession;
            dataType = clone.DataType;
            this.SessionLength = clone.SessionLength;
            this.AllowNewPriorSessionTicksOnlyInBackFill = clone.AllowNewPriorSessionTicksOnlyInBackFill;
            this.includeTpoBackFillInMaxPriceVolumeBars = clone.includeTpoBackFillInMaxPriceVolumeBars;

            // The shallow path stops here, so caches keep their field defaults, no marker
            // strategies are set and the session window is empty.
            if (createShallowCloneOnly) {
                this.SessionBar = new BarData(-1, this);
                return;
            }

            // The copy becomes Parent of its cloned bars, so later updates raised by those bars
            // reach the copy instead of the source.
            this.SessionBar = clone.SessionBar.Clone(Bars, true, /*keepPrices*/true);
            this.SessionBar.Parent = this;
            foreach (BarData origBarData in clone.barDataByBar.Values) {
                BarData newBarData = origBarData.Clone(Bars, true, /*keepPrices*/true);
                newBarData.Parent = this;
                barDataByBar.Add(newBarData.BarId, newBarData);

                // The source's Max* and FirstNonTpoBar references point into the source's own bar
                // list, so they are remapped by identity to the matching cloned bar. A reference
                // with no match stays null.
                if (object.ReferenceEquals(origBarData, clone.MaxVolumeBar))
                    MaxVolumeBar = newBarData;
                if (object.ReferenceEquals(origBarData, clone.MaxPriceVolumeBar))
                    MaxPriceVolumeBar = newBarData;
                if (object.ReferenceEquals(origBarData, clone.MaxPriceVolumeBarFiltered))
                    MaxPriceVolumeBarFiltered = newBarData;
                if (object.ReferenceEquals(origBarData, clone.FirstNonTpoBar))
                    FirstNonTpoBar = newBarData;
            }
            // Each running total is cloned with the same BarId and this copy as its parent, so
            // later lookups by id keep working.
            foreach (CumDelta origCumDelta in clone.cumDeltasByBar.Values) {
                cumDeltasByBar.Add(origCumDelta.BarId, origCumDelta.Clone(origCumDelta.BarId, this));
            }
            // Cached results and the throttle time are copied, so a fresh clone can answer
            // GetRawPriceVolumeAndAuctionDeltaAverages and GetMaxUpDownVolume without scanning
            // again.
            rawApvsCacheValid = clone.rawApvsCacheValid;
            rawApvsNextUpdateTime = clone.rawApvsNextUpdateTime;
            rawApvCached = clone.rawApvCached;
            rawAadCached = clone.rawAadCached;
            rawAbvCached = clone.rawAbvCached;
            maxUpDownVolumeCached = clone.maxUpDownVolumeCached;
            maxUpDownVolumeFilteredCached = clone.maxUpDownVolumeFilteredCached;
            // Strategies are copied into the clone's own helper, so markers keep updating on the
            // clone after it moves into priorSessions.
            clone.priceMarkerStrategyProviderHelper.CopyTo(priceMarkerStrategyProviderHelper);
            tags.CopyTagsFrom(clone.tags);
            sessionBegin = clone.sessionBegin;
            sessionEnd = clone.sessionEnd;
            nextSessionBegin = clone.nextSessionBegin;
        }

        /// <summary>
        /// Moves the finished session into priorSessions as a full clone marked IsPriorSession,
        /// then empties this instance for the next one. The clone must be built before the bars are
        /// disposed, because cloning reads their data. The caller, AddTick, must call
        /// setSessionBeginEnd right after this, because the session times are reset to default
        /// here.
        /// </summary>
        private void startNewSession() {
            SessionData clone = new SessionData(this, false);
            clone.IsPriorSession = true;
            priorSessions.Add(clone);
            SessionBar.Clear();
            foreach (BarData barData in barDataByBar.Values) {
                barData.Dispose();
            }
            barDataByBar.Clear();
            cumDeltasByBar.Clear();
            MaxVolumeBar = null;
            MaxPriceVolumeBar = null;
            MaxPriceVolumeBarFiltered = null;
            FirstNonTpoBar = null;

            // All cached maxima and averages described the ending session, so they are dropped and
            // will be recomputed from the new session's bars.
            rawApvsCacheValid = false;
            rawApvsNextUpdateTime = DateTime.MinValue;
            maxUpDownVolumeCached = -1;
            maxUpDownVolumeFilteredCached = -1;

            // Overlay bars that already exist are rebuilt for the new session arrangement.
            // Note that count of prior sessions will always be >= 1 at this point.
            if (currentOverlayBar != null)
                createCurrentOverlayBar();
            if (priorOverlayBar != null)
                createPriorOverlayBar();

            // An empty window means no session boundaries are known. AddTick sets them from the
            // first tick of the new session immediately after this method returns.
            sessionBegin = new DateTime();
            sessionEnd = new DateTime();
            nextSessionBegin = new DateTime();
        }

        /// <summary>
        /// A back-fill session is not a prior session, and yes, it may contain prior sessions.
        /// </summary>
        internal bool AllowNewPriorSessionTicksOnlyInBackFill { get; set; }
        /// <summary>
        /// Returns an empty shallow copy carrying the given back-fill DataType and provider, so
        /// older ticks can be collected apart from the live data. The copy is later passed to
        /// MergeBackFilledSession. Only the three back-fill kinds are accepted, and only a
        /// non-prior instance may create a copy.
        /// </summary>
        internal SessionData CreateBackFillInstance(IOfCompositePairProvider iOfCompositePairProvider,
                                                    DataType dataType) {
            if (this.IsPriorSession)
                throw new InvalidOperationException(
                    "SessionData.CreateBackFillInstance: this instance is a PriorSession.");
            if (iOfCompositePairProvider == null)
                throw new ArgumentNullException("iOfCompositePairProvider",
                    "SessionData.CreateBackFillInstance: iOfCompositePairProvider may not be null.");
            if ((dataType != DataType.SynchronousBackFill) && (dataType != DataType.AsynchronousBackFill) &&
                (dataType != DataType.TpoBackFill))
                throw new ArgumentException("SessionData.CreateBackFillInstance: invalid DataType: " +
                        dataType + ".", "dataType");

            SessionData newInstance = new SessionData(this, true);
            newInstance.iOfCompositePairProvider = iOfCompositePairProvider;
            // Both absorbed-volume policies are set to None on the copy, whatever this instance
            // uses. The copy's bars are built without the live settings, and
            // cloneBackFilledSessionToAddToPriors later restores those settings.
            newInstance.BarsAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
            newInstance.SessionBarsAbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
            // Setting DataType through the property also stamps the copy's empty SessionBar with
            // the back-fill kind.
            newInstance.DataType = dataType;
            newInstance.ExchangeManagedLogger(logger);

            return newInstance;
        }

        /// <summary>
        /// Carries the back-fill bar and the live bar it was summed into when the two shared one
        /// BarId and primeTargetMergeBarData kept the live bar. Both are null when no such bar was
        /// merged by volume.
        /// </summary>
        internal class BackFilledEventArgs : EventArgs {
            internal BackFilledEventArgs(BarData sourceMergedBar, BarData targetMergedBar) {
                this.SourceMergedBar = sourceMergedBar;
                this.TargetMergedBar = targetMergedBar;
            }
            internal BarData SourceMergedBar { get; private set; }
            internal BarData TargetMergedBar { get; private set; }
        }

        /// <summary>
        /// Folds a back-fill instance into this live session. If the back fill ends at or after
        /// this session's first bar, or in the same session, its bars go into this instance and its
        /// own prior sessions replace the overlapping tail of priorSessions. Otherwise the back
        /// fill becomes one or more prior sessions placed in time order. Events are queued for the
        /// whole merge and fired in the finally block. Exceptions are logged, not rethrown.
        /// </summary>
        internal void MergeBackFilledSession(SessionData backFilledSession) {
            if (this.IsPriorSession)
                throw new InvalidOperationException(
                    "SessionData.MergeBackFilledSession: this instance is a PriorSession.");
            if (this.DataType != DataType.RealTime)
                throw new InvalidOperationException(
                    "SessionData.MergeBackFilledSession: this instance has invalid DataType: " + 
                        this.DataType + ".");
            if ((backFilledSession.DataType != DataType.SynchronousBackFill) &&
                (backFilledSession.DataType != DataType.AsynchronousBackFill) &&
                (backFilledSession.DataType != DataType.TpoBackFill))
                throw new ArgumentException("SessionData.MergeBackFilledSession: backFilledSession has " +
                        "invalid DataType: " + backFilledSession.DataType + ".", "backFilledSession");
            if (backFilledSession.FirstBarOfSession == null)
                throw new ArgumentException("SessionData.MergeBackFilledSession: the backFilledSession " +
                        "has null FirstBarOfSession.", "backFilledSession");
            if (!object.ReferenceEquals(Bars, backFilledSession.Bars))
                throw new ArgumentException("SessionData.MergeBackFilledSession: the backFilledSession " +
                        "Bars != this.Bars.", "backFilledSession");
            // A back fill whose last bar falls in a later session than this session's first bar is
            // refused, so every accepted back fill ends no later than this session.
            if ((FirstBarOfSession != null) &&
                (SessionLengthUtil.CompareSessions(Bars, SessionLength,
                                                backFilledSession.LastBarOfSession.BarId,
                                                FirstBarOfSession.BarId) > 0))
                throw new ArgumentException("SessionData.MergeBackFilledSession: the backFilledSession " +
                        "is in a following session.", "backFilledSession");

            try {
                if (FirstBarOfSession == null) {
                    LogAndPrint(ManagedLogger.LogLevel.Debug,
                                "SessionData.MergeBackFilledSession() Current session: FirstBarOfSession=null");
                } else {
                    LogAndPrint(ManagedLogger.LogLevel.Debug,
                                "SessionData.MergeBackFilledSession() Current session: FirstBarOfSession=",
                                FirstBarOfSession.BarId, "[", FirstBarOfSession.FirstTick, "].");
                    LogAndPrint(ManagedLogger.LogLevel.Debug,
                                "SessionData.MergeBackFilledSession() Current session: LastBarOfSession=",
                                LastBarOfSession.BarId, "[", LastBarOfSession.FirstTick, "].");
                }
                if (FirstPrintedBar == null) {
                    LogAndPrint(ManagedLogger.LogLevel.Debug,
                                "SessionData.MergeBackFilledSession() Current session: FirstPrintedBar=null.");
                } else {
                    LogAndPrint(ManagedLogger.LogLevel.Debug,
                                "SessionData.MergeBackFilledSession() Current session: FirstPrintedBar=",
                                FirstPrintedBar.BarId, "[", FirstPrintedBar.FirstTick, "].");
                }
                LogAndPrint(ManagedLogger.LogLevel.Debug,
                            "SessionData.MergeBackFilledSession() backFilledSession: FirstBarOfSession=",
                            backFilledSession.FirstBarOfSession.BarId,
                            "[", backFilledSession.FirstBarOfSession.FirstTick, "].");
                LogAndPrint(ManagedLogger.LogLevel.Debug,
                            "SessionData.MergeBackFilledSession() backFilledSession: LastBarOfSession=",
                            backFilledSession.LastBarOfSession.BarId,
                            "[", backFilledSession.LastBarOfSession.FirstTick, "].");
                LogAndPrint(ManagedLogger.LogLevel.Debug,
                            "SessionData.MergeBackFilledSession() backFilledSession.priorSessions.Count=",
                            backFilledSession.priorSessions.Count);
                LogAndPrint(ManagedLogger.LogLevel.Debug,
                            "SessionData.MergeBackFilledSession() backFilledSession: FirstPrintedBar=",
                            backFilledSession.FirstPrintedBar.BarId,
                            "[", backFilledSession.FirstPrintedBar.FirstTick, "].");


                // Prevent events from firing until we're totally done.
                suspendEventsImpl();

                // hasNewPriorSession decides whether NewSession fires afterward. The two
                // merged-bar references are filled by mergeSessions when a shared bar is combined,
                // and are passed to BackFilled.
                bool hasNewPriorSession = false;
                BarData sourceMergedBar = null;
                BarData targetMergedBar = null;

                // Bookmark current MarkerStrategies prior to messing around with the session
                // arrangement, and remove them from this session and all prior sessions.
                var markerStrategies =
                    new Dictionary<IPriceMarkerStrategyType, MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType>>(
                            priceMarkerStrategyProviderHelper.Strategies);
                // The saved dictionary is reapplied with SetAll once the session list is final.
                // Removing strategies here keeps clones and removed sessions from carrying
                // strategies that would otherwise be applied twice.
                priceMarkerStrategyProviderHelper.RemoveAllStrategies(/*updateTargets*/false);
                foreach (SessionData priorSession in priorSessions) {
                    priorSession.priceMarkerStrategyProviderHelper.RemoveAllStrategies(/*updateTargets*/false);
                }

                // True when this session is empty, when the back fill's last bar id is at or after
                // this session's first bar, or when both lie in the same session. For example, if
                // this session starts at bar 500 and the back fill ends at bar 480 of the same
                // session, it merges here. If bar 480 belongs to the previous session, the
                // prior-session branch is taken.
                bool mergeIntoCurrentSession =
                    (FirstBarOfSession == null) || (backFilledSession.LastBarOfSession.BarId >= FirstBarOfSession.BarId) ||
                    (SessionLengthUtil.CompareSessions(Bars, SessionLength,
                        backFilledSession.LastBarOfSession.BarId, FirstBarOfSession.BarId) == 0);
                if (mergeIntoCurrentSession) {
                    // A back fill that spans several sessions brings its own prior sessions. Its
                    // data counts from its first printed bar onward, so existing prior sessions
                    // covering that range are replaced by the back fill's versions.
                    if (backFilledSession.priorSessions.Count > 0) {
                        hasNewPriorSession = true;
                        int firstPrintedBarId = backFilledSession.FirstPrintedBar.BarId;
                        // Drops prior sessions from the end until the newest remaining one ends
                        // before, and in an earlier session than, the back fill's first printed
                        // bar. For example, with priors ending at bars 100, 200 and 300 and a back
                        // fill starting at bar 250 in the session ending at 300, only the 300
                        // entry is removed.
                        while (priorSessions.Count > 0) {
                            if ((firstPrintedBarId > priorSessions[priorSessions.Count - 1].LastBarOfSession.BarId) &&
                                (SessionLengthUtil.CompareSessions(Bars, SessionLength,
                                            firstPrintedBarId,
                                            priorSessions[priorSessions.Count - 1].LastBarOfSession.BarId) > 0))
                                break;
                            priorSessions.RemoveAt(priorSessions.Count - 1);
                        }
                        // The back fill's priors are appended in their oldest-first order, each
                        // cloned with this instance's settings.
                        foreach (SessionData backPrior in backFilledSession.priorSessions) {
                            priorSessions.Add(cloneBackFilledSessionToAddToPriors(backPrior));
                        }
                        // We don't need to invalidate our cumDeltasByBar etc. because they're
                        // already correct from our current session.
                    }
                } else {
                    // The back fill lies wholly in earlier sessions. The loop walks priors newest
                    // first. firstPriorSessionAfter ends up as the index where the back fill's
                    // last session already sits, or would be inserted. lastPriorSessionBefore is
                    // the newest prior ending in a session before the back fill's first printed
                    // bar. Priors strictly between the two indexes are replaced by the back fill.
                    int lastPriorSessionBefore = -1;
                    int firstPriorSessionAfter = -1;
                    bool equalsPriorSession = false;
                    for (int i = priorSessions.Count - 1; i >= 0; i--) {
                        if (firstPriorSessionAfter == -1) {
                            int compareLastBackFilledSessionToPrior =
                                SessionLengthUtil.CompareSessions(Bars, SessionLength,
                                        backFilledSession.LastBarIndex,
                                        priorSessions[i].FirstBarOfSession.BarId);
                            if (compareLastBackFilledSessionToPrior >= 0) {
                                equalsPriorSession = compareLastBackFilledSessionToPrior == 0;
                                firstPriorSessionAfter = equalsPriorSession ? i : i + 1;
                                // With no nested priors the back fill covers a single session, so
                                // the lower bound is not needed and the search stops here.
                                if (backFilledSession.PriorSessions.Count == 0)
                                    break;
                            }
                        }
                        // Checked on the same pass as the upper bound, so one prior can set both
                        // indexes. The first prior found ending before the back fill ends the
                        // loop.
                        if (lastPriorSessionBefore == -1) {
                            int compareFirstBackFilledSessionToPrior =
                                SessionLengthUtil.CompareSessions(Bars, SessionLength,
                                    priorSessions[i].LastBarOfSession.BarId,
                                    backFilledSession.FirstPrintedBar.BarId);
                            if (compareFirstBackFilledSessionToPrior < 0) {
                                lastPriorSessionBefore = i;
                                break;
                            }
                        }
                    }
                    if (firstPriorSessionAfter >= 0) {
                        // When the back fill's last session is already held as a prior session,
                        // its bars are merged by volume into that existing instance instead of
                        // inserting a duplicate.
                        if (equalsPriorSession) {
                            mergeSessions(backFilledSession,
                                      priorSessions[firstPriorSessionAfter],
                                      false, ref sourceMergedBar, ref targetMergedBar);
                        } else {
                            priorSessions.Insert(firstPriorSessionAfter,
                                cloneBackFilledSessionToAddToPriors(backFilledSession));
                        }
                        // Inserting each one at the same index, newest first, leaves the nested
                        // priors oldest first just ahead of the back fill's last session. For
                        // example, nested A and B inserted at index k end as A at k, B at k+1, and
                        // the last session at k+2.
                        for (int i = backFilledSession.priorSessions.Count - 1; i >= 0; i--) {
                            priorSessions.Insert(firstPriorSessionAfter,
                                cloneBackFilledSessionToAddToPriors(backFilledSession.priorSessions[i]));
                        }


                        // Original priors strictly between lastPriorSessionBefore and
                        // firstPriorSessionAfter are removed and disposed. Both indexes were found
                        // before any insertion, and inserting at firstPriorSessionAfter leaves
                        // lower indexes unchanged. For example, before=1 and after=4 remove the
                        // two sessions at indexes 2 and 3.
                        if ((lastPriorSessionBefore >= 0) &&
                            (lastPriorSessionBefore < firstPriorSessionAfter - 1)) {
                            // Disconnect and properly dispose of pre-existing PriorSession instances
                            // which are between the back-fill ones just added.
                            SessionData[] sessionsSown =
                                new SessionData[firstPriorSessionAfter - lastPriorSessionBefore - 1];
                            priorSessions.CopyTo(lastPriorSessionBefore + 1, sessionsSown, 0, sessionsSown.Length);
                            priorSessions.RemoveRange(lastPriorSessionBefore + 1, sessionsSown.Length);
                            foreach (SessionData sessionSown in sessionsSown) {
                                sessionSown.Dispose();
                            }
                        }
                    } else {
                        // Disconnect and properly dispose of pre-existing PriorSession instances
                        // which follow the last prior session before the back-filled one.
                        if ((lastPriorSessionBefore >= 0) && (lastPriorSessionBefore < priorSessions.Count - 1)) {
                            SessionData[] sessionsSown =
                                new SessionData[priorSessions.Count - lastPriorSessionBefore - 1];
                            priorSessions.CopyTo(lastPriorSessionBefore + 1, sessionsSown, 0, sessionsSown.Length);
                            priorSessions.RemoveRange(lastPriorSessionBefore + 1, sessionsSown.Length);
                            foreach (SessionData sessionSown in sessionsSown) {
                                sessionSown.Dispose();
                            }
                        }

                        // Backfilled session is prior to (and doesn't overlap) first existing
                        // prior session.
                        if (lastPriorSessionBefore >= 0) {
                            for (int i = backFilledSession.priorSessions.Count - 1; i >= 0; i--) {
                                priorSessions.Add(cloneBackFilledSessionToAddToPriors(
                                                    backFilledSession.priorSessions[i]));
                            }
                            priorSessions.Add(cloneBackFilledSessionToAddToPriors(backFilledSession));
                        } else {
                            // With no earlier prior, including an empty list, the back fill goes
                            // to the front. Its own priors are then each inserted at index 0,
                            // newest first, so index 0 ends up the oldest.
                            priorSessions.Insert(0, cloneBackFilledSessionToAddToPriors(backFilledSession));
                            for (int i = backFilledSession.priorSessions.Count - 1; i >= 0; i--) {
                                priorSessions.Insert(0,
                                    cloneBackFilledSessionToAddToPriors(backFilledSession.priorSessions[i]));
                            }
                        }
                    }
                }
                
                // Runs on both branches. When the back fill belongs to this session its bars are
                // merged here. Otherwise setupStateOnly makes mergeSessions rebuild only this
                // session's max bars and overlays for the new list of prior sessions.
                mergeSessions(backFilledSession, this, !mergeIntoCurrentSession,
                              ref sourceMergedBar, ref targetMergedBar);

                // Restore the bookmarked strategies on this session and on all prior sessions.
                LogAndPrint(ManagedLogger.LogLevel.Debug,
                    "SessionData.MergeBackFilledSession: Adding strategies.");
                // The same strategy instances go back onto this session and onto every prior
                // session, including the newly inserted clones.
                priceMarkerStrategyProviderHelper.SetAll(markerStrategies);
                foreach (SessionData sessionData in priorSessions) {
                    sessionData.priceMarkerStrategyProviderHelper.SetAll(markerStrategies);
                }

                // NewSession is raised only when the back fill brought its own prior sessions into
                // the current-session branch. Events are suspended at this point, so it is queued
                // and fires from resumeEventsImpl in the finally block.
                if (hasNewPriorSession)
                    OnNewSession();
                // BackFilled does not check the suspension list, so it reaches handlers now,
                // before any of the queued events.
                OnBackFilled(sourceMergedBar, targetMergedBar);
            } catch (Exception ex) {
                LogAndPrint(ManagedLogger.LogLevel.Error, ex,
                            "SessionData.MergeBackFilledSession: " +
                            "caught exception merging: ", ex.Message, ".");
            } finally {
                // Adhere to contract of suspendEvents()
                resumeEventsImpl();
            }
        }

        /// <summary>
        /// Makes a full clone, strips its strategies, and pushes this live session's filter,
        /// aggregation, policy and average settings onto it. Setters that see a different value
        /// refresh the clone's own bars and caches. IsPriorSession is set last, so the clone is
        /// treated as a prior session whatever the source was.
        /// </summary>
        private SessionData cloneBackFilledSessionToAddToPriors(SessionData sessionData) {
            SessionData result = sessionData.Clone();
            // Prevent stale cache when one of the prior SessionData instances goes away.
            result.priceMarkerStrategyProviderHelper.RemoveAllStrategies(/*updateTargets*/false);
            // Restore the settings of this instance on the clone.
            result.FilterSize = filterSize;
            result.UseAggregation = useAggregation;
            result.BarsAbsorbedVolumePolicy = barsAbsorbedVolumePolicy;
            result.SessionBarsAbsorbedVolumePolicy = sessionBarsAbsorbedVolumePolicy;
            result.ApvPeriod = apvPeriod;
            result.ApvsCrossSessions = apvsCrossSessions;
            result.ApvsUseMinutes = apvsUseMinutes;
            result.IsPriorSession = true;

            return result;
        }

        /// <summary>
        /// Adds source's bars into target, then rebuilds target's SessionBar, running totals,
        /// maxima and overlays from the resulting bar list. Target bars with ids below the source's
        /// last bar are discarded first, so source supplies everything up to its last bar and
        /// target keeps the rest. Only that last bar can share an id with a kept target bar, and
        /// primeTargetMergeBarData decides how the two combine. With setupStateOnly or an empty
        /// source, no bars move.
        /// </summary>
        private void mergeSessions(SessionData source, SessionData target, bool setupStateOnly,
            ref BarData sourceMergedBar, ref BarData targetMergedBar) {
            target.suppressChildAggregatingVolumeOuterChanged = true;

            // Tell the target session to invalidate its other cached stuff.
            target.rawApvsCacheValid = false;
            target.rawApvsNextUpdateTime = DateTime.MinValue;
            target.maxUpDownVolumeCached = -1;
            target.maxUpDownVolumeFilteredCached = -1;
            target.MaxVolumeBar = null;
            target.MaxPriceVolumeBar = null;
            target.MaxPriceVolumeBarFiltered = null;
            target.FirstNonTpoBar = null;

            // Recorded before anything changes, so that only overlays which already existed are
            // rebuilt at the end.
            bool hadPriorOverlayBar = target.priorOverlayBar != null;
            bool hadCurrentOverlayBar = target.currentOverlayBar != null;

            if (!setupStateOnly && source.LastBarOfSession != null) {
                LogAndPrint(ManagedLogger.LogLevel.Debug, "SessionData.mergeSessions: merging session: ",
                            source, " to session: ", target, ".");

                // Drop the target bars that precede the last bar of the source.
                while (target.barDataByBar.Count > 0) {
                    // For example, source bars 10 to 14 and target bars 12 to 20 remove target
                    // bars 12 and 13 and keep 14 to 20. Bar 14 from both sides then meets in
                    // primeTargetMergeBarData.
                    if (source.LastBarOfSession.BarId <= target.barDataByBar.Keys[0])
                        break;
                    target.barDataByBar.Values[0].Dispose();
                    target.barDataByBar.RemoveAt(0);
                }

                // A target left with no bars loses its session window, and it is derived again
                // below from its newest merged bar.
                if (target.barDataByBar.Count == 0) {
                    target.sessionBegin = new DateTime();
                    target.sessionEnd = new DateTime();
                    target.nextSessionBegin = new DateTime();
                }
                // Running totals and SessionBar are cleared and rebuilt from the final list,
                // because bars may now be inserted ahead of existing ones.
                target.cumDeltasByBar.Clear();
                target.SessionBar.Clear();
                foreach (BarData sessionBarData in source.barDataByBar.Values) {
                    BarData newBarData;
                    bool primedTargetMerge;
                    // Only the source's last bar can collide with a kept target bar; every earlier
                    // source bar has an id below all kept target ids.
                    if (object.ReferenceEquals(sessionBarData, source.LastBarOfSession)) {
                        if (target.barDataByBar.TryGetValue(sessionBarData.BarId, out newBarData)) {
                            primedTargetMerge = primeTargetMergeBarData(target, sessionBarData, ref newBarData);
                        } else {
                            // No target bar uses this id. The clone is tagged with a copy of the
                            // incoming bar and the source's DataType, so a later merge can
                            // subtract this volume or tell what it was.
                            newBarData = sessionBarData.Clone(target.Bars, true, /*keepPrices*/true);
                            // We intentionally leave the newBarData's price values set up with non-adjusted prices.
                            newBarData.Tag(clonedIncomingBackFillBarTag, sessionBarData.Clone(false));
                            newBarData.Tag(clonedIncomingBackFillBarSessionDataTypeTag, source.DataType);
                            primedTargetMerge = false;
                        }
                    } else {
                        newBarData = sessionBarData.Clone(target.Bars, true, /*keepPrices*/true);
                        primedTargetMerge = false;
                    }
                    // On true, the existing target bar stays in the list and gains the source's
                    // volume. On false, the new or re-cloned bar is added and given the target's
                    // settings.
                    if (primedTargetMerge) {
                        newBarData.AddAllVolume<BarData, PriceData>(sessionBarData);
                        sourceMergedBar = sessionBarData;
                        targetMergedBar = newBarData;
                    } else {
                        // Parent, policy, filter size and aggregation are set after the add, so
                        // the clone follows the target's settings instead of those copied from the
                        // source.
                        target.barDataByBar.Add(newBarData.BarId, newBarData);
                        newBarData.Parent = target;
                        newBarData.AbsorbedVolumePolicy = target.BarsAbsorbedVolumePolicy;
                        newBarData.FilterSize = target.FilterSize;
                        newBarData.UseAggregation = target.UseAggregation;
                    }
                }

                // If the target had no session begin yet, derive it from its last bar.
                if (object.Equals(target.sessionBegin, new DateTime()) && (target.barDataByBar.Count > 0)) {
                    // The window comes from the last tick of the newest bar, so the rebuilt
                    // session times match the data the target now holds.
                    target.setSessionBeginEnd(target.LastBarOfSession.LastTick.Time);
                }

                // As we're merging bar data directly rather than ticks, we need to manage things
                // explicitly and cannot just rely on the parent recomputing stuff automatically.
                CumDelta prevCumDelta = null;
                // Each CumDelta is the previous total plus this bar. For bar volumes 5, 3 and 7
                // the entries become 5, 8 and 15.
                foreach (BarData barData in target.barDataByBar.Values) {
                    target.SessionBar.AddAllVolume<BarData, PriceData>(barData);
                    var cumDelta = new CumDelta(barData.BarId, target);
                    target.cumDeltasByBar.Add(barData.BarId, cumDelta);
                    if (prevCumDelta != null)
                        cumDelta.AddAllVolume(prevCumDelta);
                    cumDelta.AddAllVolume(barData);
                    prevCumDelta = cumDelta;
                    target.updateMaxVolumeBars(barData);
                    target.updateMaxPriceVolumeBarFiltered(barData);
                    // The first bar in id order whose DataType ranks below TpoBackFill becomes
                    // FirstNonTpoBar.
                    if (target.FirstNonTpoBar == null && barData.DataType < DataType.TpoBackFill) {
                        target.FirstNonTpoBar = barData;
                    }
                }
            } else {
                // Just update the various indicator bookkeeping stuff.
                foreach (BarData barData in target.barDataByBar.Values) {
                    target.updateMaxVolumeBars(barData);
                    target.updateMaxPriceVolumeBarFiltered(barData);
                    if (target.FirstNonTpoBar == null && barData.DataType < DataType.TpoBackFill) {
                        target.FirstNonTpoBar = barData;
                    }
                }
            }

            // Overlays are rebuilt from the final session list, so they reflect the merged bars
            // and any newly inserted prior sessions.
            if (hadCurrentOverlayBar) {
                target.createCurrentOverlayBar();
            }
            if (hadPriorOverlayBar) {
                target.createPriorOverlayBar();
            }

            target.suppressChildAggregatingVolumeOuterChanged = false;
            // Both flags are reported as changed whatever the rebuild picked, because either
            // maximum may now point at a different bar.
            target.OnMaxPriceVolumeBarChanged(true, true);
        }

        /// <summary>
        /// Decides how an incoming back-fill bar combines with the target bar that has the same id.
        /// It returns true when the target bar is kept and the caller adds the source volume to it.
        /// It returns false after removing and disposing the target bar and replacing targetBarData
        /// with a fresh tagged clone of the source, which the caller then inserts. The comparisons
        /// rely on DataType ordering.
        /// </summary>
        private bool primeTargetMergeBarData(SessionData target, BarData sourceBarData, ref BarData targetBarData) {
            // The target ranks at or below the source. The target bar is kept; if it has volume, a
            // snapshot of it is saved under the merged tag. A source with volume is recorded under
            // the incoming tag, together with target's DataType.
            if (targetBarData.DataType <= sourceBarData.DataType) {
                // There is NO need to remerge merged backFillBarData to the targetBarData, as the
                // targetBarData already incorporates it. Just set the merged tag info.
                if (targetBarData.RawVolume(TickType.Total) > 0) {
                    targetBarData.Tag(clonedMergedBackFillBarDataTypeTag,
                                        targetBarData.Clone(false));
                }
                // However, the targetBarData may have a different copy of clonedIncomingBackFillBarTag data
                // than what the sourceBarData does, as it is not an original instance from the target.
                if (sourceBarData.RawVolume(TickType.Total) > 0) {
                    targetBarData.Tag(clonedIncomingBackFillBarTag, sourceBarData.Clone(false));
                    targetBarData.Tag(clonedIncomingBackFillBarSessionDataTypeTag, target.DataType);
                }
                return true;
            } else {
                // The target ranks above the source and was merged before. If the earlier snapshot
                // ranks at or below the source, the previously added incoming volume is subtracted
                // and the bar's DataType reverts to the snapshot's. The new source copy is then
                // recorded, so the caller's add swaps one back fill's volume for the other.
                var mergedBackFillBarData = targetBarData.Tag(clonedMergedBackFillBarDataTypeTag) as BarData;
                if (mergedBackFillBarData != null) {        // A back-fill bar data that has been merged before
                    if (mergedBackFillBarData.DataType <= sourceBarData.DataType) {
                        var incomingBackFillBarData = targetBarData.Tag(clonedIncomingBackFillBarTag) as BarData;
                        if (incomingBackFillBarData != null) {
                            targetBarData.RemoveAllVolume<BarData, PriceData>(incomingBackFillBarData);
                            targetBarData.SetDataType(mergedBackFillBarData.DataType);
                            // We intentionally leave the newBarData's price values set up with non-adjusted prices.
                            targetBarData.Tag(clonedIncomingBackFillBarTag, sourceBarData.Clone(false));
                            targetBarData.Tag(clonedIncomingBackFillBarSessionDataTypeTag, target.DataType);
                            return true;
                        }
                    }
                    // Otherwise, fall into default. Remove the old stuff, and get tags properly set
                    // from the primary source of whatever the backFillBarData is intended to be merged with.
                    target.barDataByBar.Remove(targetBarData.BarId);
                    targetBarData.Dispose();
                    targetBarData = sourceBarData.Clone(target.Bars, true, /*keepPrices*/true);
                    targetBarData.Tag(clonedIncomingBackFillBarTag, sourceBarData.Clone(false));
                    targetBarData.Tag(clonedIncomingBackFillBarSessionDataTypeTag, target.DataType);
                    return false;
                } else {                            // A back-fill bar data that may be merged next time.
                    var incomingBackFillBarData = targetBarData.Tag(clonedIncomingBackFillBarTag) as BarData;
                    if (incomingBackFillBarData != null) {
                        targetBarData.RemoveAllVolume<BarData, PriceData>(incomingBackFillBarData);
                        var newDataType = targetBarData.Tag(clonedIncomingBackFillBarSessionDataTypeTag);
                        // The remainder is kept only if the recorded DataType ranks at or below
                        // the source and some volume is left. The bar then takes that DataType and
                        // becomes its own merged snapshot.
                        if ((newDataType is DataType) && ((DataType)newDataType <= sourceBarData.DataType) &&
                            (targetBarData.RawVolume(TickType.Total) > 0)) {
                            targetBarData.SetDataType((DataType)newDataType);
                            targetBarData.Tag(clonedMergedBackFillBarDataTypeTag, targetBarData.Clone(false));
                            // As the clonedIncomingBackFillBarTag data may not be correct from ourselves,
                            // rebuild from the sourceBarData.
                            targetBarData.Tag(clonedIncomingBackFillBarTag, sourceBarData.Clone(false));

                            return true;
                        }
                    }
                    // Fall into default
                    target.barDataByBar.Remove(targetBarData.BarId);
                    targetBarData.Dispose();
                    targetBarData = sourceBarData.Clone(target.Bars, true, /*keepPrices*/true);
                    targetBarData.Tag(clonedIncomingBackFillBarTag, sourceBarData.Clone(false));
                    targetBarData.Tag(clonedIncomingBackFillBarSessionDataTypeTag, target.DataType);
                    return false;
                }
            }
        }
        
        /// <summary>
        /// Returns the time from which ticks of the given back-fill kind should be requested, and
        /// sets barId to the bar holding it. This session is searched first, then prior sessions
        /// newest first. With no bars anywhere, the result is the default DateTime with barId -1.
        /// If no bar qualifies, the values left are the oldest searched session's first tick and
        /// first bar.
        /// </summary>
        internal DateTime FindLastBackFillTick(DataType backFillDataType, out int barId) {
            if (this.IsPriorSession)
                throw new InvalidOperationException(
                    "SessionData.FindLastNonRealTimeTick: this instance is a PriorSession.");
            if (this.DataType != DataType.RealTime)
                throw new InvalidOperationException(
                    "SessionData.FindLastNonRealTimeTick: this instance has invalid DataType: " +
                        this.DataType + ".");
            if ((backFillDataType != DataType.SynchronousBackFill) &&
                (backFillDataType != DataType.AsynchronousBackFill) &&
                (backFillDataType != DataType.TpoBackFill))
                throw new ArgumentException("SessionData.FindLastBackFillBar: backFillDataType is invalid: " +
                        backFillDataType + ".", "backFillDataType");

            DateTime result = new DateTime();
            barId = -1;
            SessionData definingSessionData = null;

            // definingSessionData records which session supplied the answer, for the one-tick
            // step-back below.
            if (FirstPrintedBar != null) {
                if (!tryFindLastBackFillTick(backFillDataType, ref result, ref barId)) {
                    for (int i = priorSessions.Count - 1; i >= 0; i--) {
                        if (priorSessions[i].tryFindLastBackFillTick(backFillDataType, ref result, ref barId)) {
                            definingSessionData = priorSessions[i];
                            break;
                        }
                    }
                } else {
                    definingSessionData = this;
                }
            }

            // If the result's at the beginning of the first bar of the session, get back one tick.
            // This is done because FindLastBackFillTick contemplates that the caller will want
            // to ask for new ticks starting after the one found. In this case, we want new tick data
            // starting with the first tick from NinjaTrader Bars, and not a "nothing tick" returned
            // by NT if we specified the first tick time exactly.
            if ((definingSessionData != null) && (barId == definingSessionData.FirstBarOfSession.BarId) &&
                    (definingSessionData.FirstBarOfSession.DataType > DataType.RealTime) &&
                    object.Equals(result, definingSessionData.FirstBarOfSession.FirstTick.Time) && (barId > 0)) {
                // Example: a request landing exactly on the first tick of bar 40, the first bar of
                // a back-filled session, becomes barId 39 with bar 39's time plus one 100 ns tick.
                barId--;
                result = definingSessionData.Bars.GetTime(barId).AddTicks(1);
            }

            return result;
        }

        /// <summary>
        /// Scans this session's bars newest first and picks the newest bar whose DataType ranks
        /// above backFillDataType. The request point is then placed from that bar's tags. Bars
        /// ranking at or below the kind are passed over. It returns false only when every bar is
        /// passed over, and then leaves the session's first tick and first bar as the result.
        /// </summary>
        private bool tryFindLastBackFillTick(DataType backFillDataType, ref DateTime lastBackFillTick,
                                              ref int barId) {
            for (int i = barDataByBar.Values.Count - 1; i >= 0; i--) {
                if (barDataByBar.Values[i].DataType <= backFillDataType)
                    continue;

                BarData mergedBarData = barDataByBar.Values[i].Tag(clonedMergedBackFillBarDataTypeTag) as BarData;
                // With a merged snapshot that also ranks above the kind, the request starts one
                // tick after this bar's time. On the newest bar the caller's values are left as
                // they were. A snapshot at or below the kind puts the start at the snapshot's
                // first tick.
                if (mergedBarData != null) {
                    if (mergedBarData.DataType > backFillDataType) {
                        // We need to shift to the next bar if the merged BarData has a higher DataType.
                        if (i < barDataByBar.Values.Count - 1) {
                            lastBackFillTick = Bars.GetTime(barDataByBar.Keys[i]).AddTicks(1);
                            barId = barDataByBar.Keys[i];
                        }
                    } else {
                        lastBackFillTick = mergedBarData.FirstTick.Time;
                        barId = barDataByBar.Keys[i];
                    }
                    return true;
                }

                // With an incoming copy of a qualifying kind, that copy is subtracted from a
                // throwaway clone of the bar. If any ticks remain, the first of them is the start
                // point.
                BarData incomingBarData = barDataByBar.Values[i].Tag(clonedIncomingBackFillBarTag) as BarData;
                if (incomingBarData != null) {
                    object incomingBarDataType = barDataByBar.Values[i].Tag(clonedIncomingBackFillBarSessionDataTypeTag);
                    if ((incomingBarDataType is DataType) && ((DataType)incomingBarDataType <= backFillDataType)) {
                        // We need to go still get back to the incomingBarData's first tick. Since we can't
                        // remove it easily from the merged bar, clone and see if we can get something by
                        // removing all of the incomingBarData.
                        BarData clonedBarData = barDataByBar.Values[i].Clone(false);
                        clonedBarData.RemoveAllVolume<BarData, PriceData>(incomingBarData);
                        if (clonedBarData.FirstTick != null) {
                            lastBackFillTick = clonedBarData.FirstTick.Time;
                            barId = barDataByBar.Keys[i];
                            clonedBarData.Dispose();
                            return true;
                        } else {
                            clonedBarData.Dispose();
                        }
                    }
                }

                // Ask for the ticks after the start of the following bar rather than for the
                // first tick time of this bar.
                if (i < barDataByBar.Values.Count - 1) {
                    // Skipped for the newest bar. There, true is returned while the caller's
                    // result and barId stay unchanged.
                    lastBackFillTick = Bars.GetTime(barDataByBar.Keys[i]).AddTicks(1);
                    barId = barDataByBar.Keys[i];
                }
                return true;
            }
            // Every bar ranked at or below the kind, so the whole session counts and the request
            // falls back to its first tick.
            lastBackFillTick = FirstBarOfSession.FirstTick.Time;
            barId = FirstBarOfSession.BarId;
            return false;
        }

        /// <summary>
        /// Chosen from the bars in the public constructor and copied to every clone. All
        /// comparisons between bars and sessions depend on it.
        /// </summary>
        internal SessionLength SessionLength { get; private set; }

        /// <summary>
        /// Window of the current session, computed from one tick time by setSessionBeginEnd. A
        /// default value means it is not yet known. AddTick compares out-of-range tick times
        /// against sessionBegin and nextSessionBegin.
        /// </summary>
        private DateTime sessionBegin;
        private DateTime sessionEnd;
        private DateTime nextSessionBegin;

        /// <summary>
        /// All three values come from one time inside the session, so any tick of that session
        /// gives the same window.
        /// </summary>
        private void setSessionBeginEnd(DateTime inSessionTime) {
            sessionBegin = SessionLengthUtil.GetSessionBegin(Bars, SessionLength, inSessionTime);
            sessionEnd = SessionLengthUtil.GetSessionEnd(Bars, SessionLength, inSessionTime);
            nextSessionBegin = SessionLengthUtil.FindNextSessionBegin(Bars, SessionLength, inSessionTime);
        }

        /// <summary>
        /// Scans prior sessions oldest first for the one in the same session as barId, remembering
        /// the first later session as an insertion point. If none matches, a new empty prior
        /// session is created and inserted in time order. The tick then goes through that prior
        /// session's own AddTick. newSession reports only that a prior session was created; it
        /// never triggers a rollover of this session.
        /// </summary>
        private bool addTickInPriorSession(int barId, AggregatingTick aggregatingTick, out bool newSession) {
            newSession = false;
            SessionData insertBeforeSession = null;
            SessionData sessionContainingTick = null;
            foreach (SessionData priorSession in priorSessions) {
                int comparison = SessionLengthUtil.CompareSessions(Bars, SessionLength, barId,
                                                priorSession.LastBarOfSession.BarId);
                if (comparison == 0) {
                    sessionContainingTick = priorSession;
                    break;
                }
                if (comparison < 0) {
                    insertBeforeSession = priorSession;
                    break;
                }
            }
            if (sessionContainingTick == null) {
                // When AllowNewPriorSessionTicksOnlyInBackFill is true and this instance is not
                // real-time, the tick is logged as a warning and dropped, and nothing is created.
                if (AllowNewPriorSessionTicksOnlyInBackFill && (this.DataType != DataType.RealTime)) {
                    Logger.Log(ManagedLogger.LogLevel.Warning,
                                       "SessionData: Tick attempted for prior session will NOT be added ",
                                       "(DataType=", this.DataType, ", AllowNewPriorSessionTicksOnlyInBackFill=true). ",
                                       "Tick = ", aggregatingTick, ", BarId=", barId, ", First tick current session = ",
                                       FirstBarOfSession == null ? "(Empty)" : FirstBarOfSession.FirstTick.ToString(),
                                       ".");
                    return false;
                }
                newSession = true;
                // The new prior session is a shallow copy carrying this instance's settings and
                // strategies, so its markers behave like the others.
                sessionContainingTick = new SessionData(this, true);
                sessionContainingTick.IsPriorSession = true;
                priceMarkerStrategyProviderHelper.CopyTo(sessionContainingTick.priceMarkerStrategyProviderHelper);
                if (insertBeforeSession == null) {
                    priorSessions.Add(sessionContainingTick);
                } else {
                    // Example: with priors for Monday and Wednesday, a Tuesday tick makes
                    // Wednesday the insertion point, so the new session goes at index 1.
                    priorSessions.Insert(priorSessions.IndexOf(insertBeforeSession), sessionContainingTick);
                }
            }

            Logger.Log(ManagedLogger.LogLevel.Information,
                       "SessionData: Adding tick in prior session. Tick = ",
                       aggregatingTick, ", BarId=", barId, ", First tick in target session = ",
                       sessionContainingTick.FirstBarOfSession == null ? "(Empty)" :
                            sessionContainingTick.FirstBarOfSession.FirstTick + " (BarId=" +
                            sessionContainingTick.FirstBarOfSession.BarId + ")", 
                       ", First tick in current session = ",
                       FirstBarOfSession == null ? "(Empty)" :
                            FirstBarOfSession.FirstTick + " (BarId=" + FirstBarOfSession.BarId + ")",
                       ".");

            // The prior session records the tick in its own bar, running total and maxima. Its
            // result becomes this call's result.
            return sessionContainingTick.AddTick(barId, aggregatingTick);
        }

        /// <summary>
        /// Records one tick for bar barId and returns true when a new bar had to be created for it,
        /// here or in a prior session. A tick outside this session's bar range whose time reaches
        /// nextSessionBegin starts a new session. One timed before sessionBegin goes to a prior
        /// session. Anything else lands in this session. Events are raised only at the end, once
        /// the tick is fully recorded.
        /// </summary>
        internal bool AddTick(int barId, AggregatingTick aggregatingTick) {
            suppressChildAggregatingVolumeOuterChanged = true;
            bool addedTick = false;
            bool newSession = false;
            bool addedInPriorSession = false;
            bool maxPriceVolBarChanged = false;
            bool maxPriceVolBarFilteredChanged = false;
            if (LastBarOfSession != null) {
                // Only ids outside the current first-to-last range are tested against the session
                // window. Ids inside the range stay in this session whatever their time.
                if ((barId > LastBarOfSession.BarId) || (barId < FirstBarOfSession.BarId)) {
                    DateTime tickTime = aggregatingTick.Time;
                    // FindNextSessionBegin alone is insufficient to use for testing against
                    // out-of-order ticks, so ticks before the session begin go to a prior session.
                    if (tickTime.CompareTo(nextSessionBegin) >= 0) {
                        newSession = true;
                    } else if (aggregatingTick.Time.CompareTo(sessionBegin) < 0) {
                        addedTick = addTickInPriorSession(barId, aggregatingTick, out newSession);
                        addedInPriorSession = true;
                    }
                }
            } else if (priorSessions.Count > 0 &&
                SessionLengthUtil.CompareSessions(Bars, SessionLength, aggregatingTick.Time,
                    priorSessions[priorSessions.Count-1].LastBarOfSession.LastTick.Time) <= 0) {
                // With this session still empty, a tick in or before the newest prior session's
                // session is sent there instead of starting the current session.
                addedTick = addTickInPriorSession(barId, aggregatingTick, out newSession);
                addedInPriorSession = true;
            }

            if (!addedInPriorSession) {
                BarData barData;
                CumDelta cumDelta;
                // An existing bar is reused unless a rollover is pending. In that case a fresh bar
                // is created after the old data moves to priorSessions.
                if (barDataByBar.TryGetValue(barId, out barData) && !newSession) {
                    cumDelta = cumDeltasByBar[barId];
                } else {
                    addedTick = true;
                    bool newLastBarOfSession;
                    // The first bar of an empty session fixes the session window from this tick.
                    if (barDataByBar.Count == 0) {
                        setSessionBeginEnd(aggregatingTick.Time);
                        newLastBarOfSession = true;
                    } else if (newSession) {
                        // BeforeNewSession fires before startNewSession clears the data, so
                        // handlers still see the ending session's bars.
                        OnBeforeNewSession(barId, aggregatingTick.Time);
                        startNewSession();
                        setSessionBeginEnd(aggregatingTick.Time);
                        newLastBarOfSession = true;
                    } else {
                        // Tells whether the new bar extends the session or fills a gap. For
                        // example, bar 12 added to bars 10 and 15 gives false.
                        newLastBarOfSession = barId > barDataByBar.Keys[barDataByBar.Count - 1];
                    }
                    barData = new BarData(barId, this);
                    // Raised before the bar is inserted and before it has any ticks, so handlers
                    // see the session without it.
                    OnBeforeNewBar(barData, aggregatingTick.Time, newLastBarOfSession, newSession);
                    barDataByBar.Add(barId, barData);
                    cumDelta = new CumDelta(barId, this);
                    CumDelta priorCumDelta;
                    // The new running total starts from the nearest earlier total in this session,
                    // or from zero for the first bar. Totals do not carry over from prior
                    // sessions.
                    if (TryGetPriorCumDelta(barId, out priorCumDelta)) {
                        cumDelta.AddAllVolume(priorCumDelta);
                    }
                    cumDeltasByBar.Add(barId, cumDelta);
                }

                // Important to call BarData.AddTick first, because if the aggregatingTick is PriceForVol,
                // it matters whether we create a new price data or not! For NuTick vs Tick, we were
                // invoking cumDelta.AddTick first which always resulted in the nutick volume being added
                // to a PriceData, because the nutick volume >= the tick's volume.
                barData.AddTick(aggregatingTick);
                cumDelta.AddTick(aggregatingTick);
                SessionBar.AddTick(aggregatingTick);
                // The current overlay receives live ticks directly, so it stays current without
                // being rebuilt.
                if (currentOverlayBar != null)
                    currentOverlayBar.AddTick(aggregatingTick);

                if (addedTick) {
                    // When we add a new bar, adding the bar itself may invalidate our max up and
                    // down volume per bar. Other events, eg. when we add a new price to the current
                    // bar, do not.
                    maxUpDownVolumeCached = -1;
                    maxUpDownVolumeFilteredCached = -1;
                    if (FirstNonTpoBar == null && barData.DataType < DataType.TpoBackFill) {
                        FirstNonTpoBar = barData;
                    }
                }
                // Checked on every tick, since one tick can push an existing bar's busiest price
                // past the current maximum.
                maxPriceVolBarChanged = updateMaxVolumeBars(barData);
                // Any added tick can change the averages, so the cache is dropped. The throttle in
                // apvsShouldWaitForInterval still limits how often they are recomputed.
                rawApvsCacheValid = false;

                // No point in doing the filter if a child has just used the filter size to reset
                // the outer volume, which obviously hasn't happened if we see fewer than FilterSize
                // contracts.
                if (!suppressChildAggregatingVolumeOuterChanged || 
                    ((useAggregation ? aggregatingTick.AggregatingVolumeOuter() : aggregatingTick.Volume) >=
                        filterSize)) {
                    // Suppression is always on at this point, so the filtered maximum is rechecked
                    // only for ticks whose volume reaches filterSize. That volume is the outer
                    // aggregated volume when useAggregation is set. For example, with filterSize
                    // 10, a 7-contract tick skips this step.
                    maxPriceVolBarFilteredChanged = updateMaxPriceVolumeBarFiltered(barData);
                }

                // Markers are refreshed on the closing price of the bar, of SessionBar and of the
                // current overlay, since this tick changed the volume at each of them.
                priceMarkerStrategyProviderHelper.UpdateAllStrategiesOn(barData.ClosePrice, aggregatingTick.TickType);
                priceMarkerStrategyProviderHelper.UpdateAllStrategiesOn(SessionBar.ClosePrice, aggregatingTick.TickType);
                if (currentOverlayBar != null) {
                    priceMarkerStrategyProviderHelper.UpdateAllStrategiesOn(currentOverlayBar.ClosePrice, aggregatingTick.TickType);
                }
            }

            suppressChildAggregatingVolumeOuterChanged = false;
            // Suppression is lifted first, then NewSession and MaxPriceVolumeBarChanged fire, so
            // handlers see a fully consistent instance.
            if (newSession)
                OnNewSession();
            if (maxPriceVolBarChanged || maxPriceVolBarFilteredChanged)
                OnMaxPriceVolumeBarChanged(maxPriceVolBarChanged, maxPriceVolBarFilteredChanged);
            return addedTick;
        }

        /// <summary>
        /// Tests one bar against both unfiltered maxima. MaxVolumeBar moves to any bar whose total
        /// ties or beats the current one, so on a tie the bar checked later wins. MaxPriceVolumeBar
        /// compares the bars' busiest single prices, so a bar at 120 displaces a current maximum of
        /// 120. It returns true only when MaxPriceVolumeBar changed; a MaxVolumeBar change alone is
        /// not reported.
        /// </summary>
        private bool updateMaxVolumeBars(BarData barData) {
            if (!object.ReferenceEquals(MaxVolumeBar, barData) &&
                ((MaxVolumeBar == null) ?
                    (barData.Volume(TickType.Total) > 0) :
                    (barData.Volume(TickType.Total) >= MaxVolumeBar.Volume(TickType.Total)))) {
                MaxVolumeBar = barData;
            }
            // A bar qualifies if its DataType ranks below TpoBackFill, if
            // IncludeTpoBackFillInMaxPriceVolumeBars is set, or if this whole instance is
            // TpoBackFill or higher.
            if (!object.ReferenceEquals(MaxPriceVolumeBar, barData)) {
                if (((barData.DataType < DataType.TpoBackFill) || includeTpoBackFillInMaxPriceVolumeBars) || (this.DataType >= DataType.TpoBackFill)) {
                    if ((MaxPriceVolumeBar == null) ?
                            (barData.RawVolume(TickType.Total) > 0) :
                            ((barData.MaxVolumePrice != null) &&
                                (barData.MaxVolumePrice.Volume(TickType.Total) >=
                                    MaxPriceVolumeBar.MaxVolumePrice.Volume(TickType.Total)))) {
                        MaxPriceVolumeBar = barData;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as MaxPriceVolumeBar, but using filtered volumes and each bar's
        /// MaxVolumePriceFiltered. It returns true when the filtered maximum moved.
        /// </summary>
        private bool updateMaxPriceVolumeBarFiltered(BarData barData) {
            if (!object.ReferenceEquals(MaxPriceVolumeBarFiltered, barData)) {
                if (((barData.DataType < DataType.TpoBackFill) || includeTpoBackFillInMaxPriceVolumeBars) || (this.DataType >= DataType.TpoBackFill)) {
                    if ((MaxPriceVolumeBarFiltered == null) ?
                            (barData.Volume(TickType.Total, /*filtered*/true) > 0) :
                            ((barData.MaxVolumePriceFiltered != null) &&
                                (barData.MaxVolumePriceFiltered.Volume(TickType.Total, /*filtered*/true) >=
                                    MaxPriceVolumeBarFiltered.MaxVolumePriceFiltered.Volume(TickType.Total,
                                        /*filtered*/true)))) {
                        MaxPriceVolumeBarFiltered = barData;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Offers every bar to the filtered maximum without resetting it first. Callers that need a
        /// fresh maximum set MaxPriceVolumeBarFiltered to null beforehand.
        /// </summary>
        internal bool updateMaxPriceVolumeBarFilteredAllBars() {
            bool maxPriceVolumeBarFilteredChanged = false;
            foreach (var barData in barDataByBar.Values) {
                maxPriceVolumeBarFilteredChanged |= updateMaxPriceVolumeBarFiltered(barData);
            }
            return maxPriceVolumeBarFilteredChanged;
        }

        /// <summary>
        /// Called with a bar whose filtered volume may have changed outside AddTick and
        /// mergeSessions. It drops the filtered up/down cache, rechecks the filtered maximum for
        /// real bars, and refreshes markers on that bar's prices.
        /// </summary>
        public void ChildAggregatingVolumeOuterChanged(BarData barData) {
            // Recompute our stuff too - for example, back filling ticks and changing our session
            // price tying, want this to be updated, and currently this is the only external way to
            // cause such an update.
            if (suppressChildAggregatingVolumeOuterChanged)
                return;

            maxUpDownVolumeFilteredCached = -1;
            // Negative ids mark SessionBar (-1) and the overlays (-2, -3), which never compete for
            // the per-bar maximum.
            bool maxPriceVolumeBarFilteredChanged = (barData.BarId >= 0) ? updateMaxPriceVolumeBarFiltered(barData) : false;
            UpdateAllMarkerStrategiesOnBarData(barData);
            if (maxPriceVolumeBarFilteredChanged)
                OnMaxPriceVolumeBarChanged(false, true);
        }

        /// <summary>
        /// Setting it also stamps SessionBar and any overlays, so session-wide aggregates report
        /// the same kind as the instance.
        /// </summary>
        internal DataType DataType {
            get {
                return dataType;
            }
            private set {
                dataType = value;
                SessionBar.SetDataType(value);
                if (priorOverlayBar != null)
                    priorOverlayBar.SetDataType(value);
                if (currentOverlayBar != null)
                    currentOverlayBar.SetDataType(value);
            }
        }

        internal class MaxPriceVolumeBarChangedEventArgs : EventArgs {
            internal MaxPriceVolumeBarChangedEventArgs(bool unfiltered, bool filtered) {
                Unfiltered = unfiltered;
                Filtered = filtered;
            }
            internal bool Unfiltered { get; private set; }
            internal bool Filtered { get; private set; }
        }

        /// <summary>
        /// A change is pushed to every bar, SessionBar, the overlays and each prior session, and
        /// the filtered maximum is then rescanned. Assigning the current value does nothing.
        /// </summary>
        public long FilterSize {
            get {
                return filterSize;
            }
            set {
                if (filterSize == value)
                    return;
                filterSize = value;
                invalidateFilteredCache(false);
            }
        }

        /// <summary>
        /// Shares invalidateFilteredCache with FilterSize. Only the flag passed there differs,
        /// choosing which of the two settings is pushed down.
        /// </summary>
        public bool UseAggregation {
            get {
                return useAggregation;
            }
            set {
                if (useAggregation == value)
                    return;
                useAggregation = value;
                invalidateFilteredCache(true);
            }
        }

        /// <summary>
        /// Pushes the changed setting to all bars, overlays and prior sessions, rescans the
        /// filtered maximum and redraws this session's markers. The change event fires only if the
        /// rescan picked a bar. The max-up/down cache is dropped first, because each bar recomputes
        /// its own value on the next request.
        /// </summary>
        private void invalidateFilteredCache(bool setUseAggregation) {
            // We have to invalidate maxUpDownVolume because BarData.GetMaxUpDownVolume recomputes
            // with a filter changed value, the next time it is called, which could be after updateAllStrategiesAllTargetsThisSession.
            maxUpDownVolumeFilteredCached = -1;
            if (setUseAggregation) {
                SessionBar.UseAggregation = useAggregation;
            } else {
                SessionBar.FilterSize = filterSize;
            }
            foreach (BarData barData in barDataByBar.Values) {
                if (setUseAggregation)
                    barData.UseAggregation = useAggregation;
                else
                    barData.FilterSize = filterSize;
            }
            if (priorOverlayBar != null)
                if (setUseAggregation) {
                    priorOverlayBar.UseAggregation = useAggregation;
                } else {
                    priorOverlayBar.FilterSize = filterSize;
                }
            if (currentOverlayBar != null)
                if (setUseAggregation)
                    currentOverlayBar.UseAggregation = useAggregation;
                else
                    currentOverlayBar.FilterSize = filterSize;

            // Reset before the rescan because updateMaxPriceVolumeBarFiltered only moves the
            // maximum upward. Without the reset, a bar ranked highest under the old setting would
            // keep its place.
            MaxPriceVolumeBarFiltered = null;
            bool filterChanged = updateMaxPriceVolumeBarFilteredAllBars();
            foreach (SessionData priorSession in priorSessions) {
                if (setUseAggregation)
                    priorSession.UseAggregation = useAggregation;
                else
                    priorSession.FilterSize = filterSize;
            }
            updateAllStrategiesAllTargetsThisSession();
            if (filterChanged)
                OnMaxPriceVolumeBarChanged(/*unfiltered*/false, /*filtered*/true);
        }

        /// <summary>
        /// A change triggers barsAbsorbedVolumePolicyChanged, which recomputes the unfiltered
        /// maxima and averages. Assigning the current value does nothing.
        /// </summary>
        internal AbsorbedVolumePolicy BarsAbsorbedVolumePolicy {
            get {
                return barsAbsorbedVolumePolicy;
            }
            set {
                if (barsAbsorbedVolumePolicy == value)
                    return;
                barsAbsorbedVolumePolicy = value;
                barsAbsorbedVolumePolicyChanged();
            }
        }

        /// <summary>
        /// Drops the unfiltered maxima and the averages, applies the policy to every bar while
        /// rescanning, and passes it to prior sessions. The filtered maximum is not reset. The
        /// event is raised only for the unfiltered side.
        /// </summary>
        private void barsAbsorbedVolumePolicyChanged() {
            // We have to invalidate maxUpDownVolume because BarData.GetMaxUpDownVolume recomputes
            // with volume policy changed value, the next time it is called, which could be after
            // updateAllStrategiesAllTargetsThisSession.
            maxUpDownVolumeCached = -1;
            MaxVolumeBar = null;
            MaxPriceVolumeBar = null;
            rawApvsCacheValid = false;
            rawApvsNextUpdateTime = DateTime.MinValue;
            // nullOut becomes true if any bar took MaxPriceVolumeBar during the rescan, which
            // happens whenever at least one qualifying bar has volume.
            bool nullOut = false;
            foreach (BarData barData in barDataByBar.Values) {
                barData.AbsorbedVolumePolicy = barsAbsorbedVolumePolicy;
                nullOut |= updateMaxVolumeBars(barData);
            }
            // Each prior session applies the policy through its own setter, so it runs the same
            // rescan and raises its own event.
            foreach (SessionData priorSession in priorSessions) {
                priorSession.BarsAbsorbedVolumePolicy = barsAbsorbedVolumePolicy;
            }
            updateAllStrategiesAllTargetsThisSession();
            if (nullOut)
                OnMaxPriceVolumeBarChanged(true, false);
        }

        /// <summary>
        /// Applies only to SessionBar and the overlays, not to individual bars. No maxima are
        /// recomputed here; markers are refreshed on those aggregates' prices instead.
        /// </summary>
        internal AbsorbedVolumePolicy SessionBarsAbsorbedVolumePolicy {
            get {
                return sessionBarsAbsorbedVolumePolicy;
            }
            set {
                if (sessionBarsAbsorbedVolumePolicy == value)
                    return;
                sessionBarsAbsorbedVolumePolicy = value;
                SessionBar.AbsorbedVolumePolicy = sessionBarsAbsorbedVolumePolicy;
                if (priorOverlayBar != null)
                    priorOverlayBar.AbsorbedVolumePolicy = sessionBarsAbsorbedVolumePolicy;
                if (currentOverlayBar != null)
                    currentOverlayBar.AbsorbedVolumePolicy = sessionBarsAbsorbedVolumePolicy;
                foreach (SessionData priorSession in priorSessions) {
                    priorSession.SessionBarsAbsorbedVolumePolicy = sessionBarsAbsorbedVolumePolicy;
                }
                UpdateAllMarkerStrategiesOnBarData(SessionBar);
                if (priorOverlayBar != null)
                    UpdateAllMarkerStrategiesOnBarData(priorOverlayBar);
                if (currentOverlayBar != null)
                    UpdateAllMarkerStrategiesOnBarData(currentOverlayBar);
            }
        }
        /// <summary>
        /// Changing it alters which bars can hold the price-volume maxima, so both are reset and
        /// every bar is rescanned. The value is then passed to prior sessions and the markers are
        /// redrawn.
        /// </summary>
        internal bool IncludeTpoBackFillInMaxPriceVolumeBars {
            get {
                return includeTpoBackFillInMaxPriceVolumeBars;
            }
            set {
                if (includeTpoBackFillInMaxPriceVolumeBars == value)
                    return;
                includeTpoBackFillInMaxPriceVolumeBars = value;

                // Invalidate everything.
                rawApvsCacheValid = false;
                rawApvsNextUpdateTime = DateTime.MinValue;
                MaxPriceVolumeBar = null;
                MaxPriceVolumeBarFiltered = null;

                bool maxPriceVolumeBarsChanged = false;
                bool maxPriceVolumeBarFilteredChanged = false;

                // The loop also moves MaxVolumeBar, which was not reset, but only
                // MaxPriceVolumeBar changes are counted.
                foreach (BarData barData in barDataByBar.Values) {
                    maxPriceVolumeBarsChanged |= updateMaxVolumeBars(barData);
                }
                maxPriceVolumeBarFilteredChanged |= updateMaxPriceVolumeBarFilteredAllBars();

                foreach (SessionData priorSession in priorSessions) {
                    priorSession.IncludeTpoBackFillInMaxPriceVolumeBars = value;
                }

                updateAllStrategiesAllTargetsThisSession();

                if (maxPriceVolumeBarsChanged || maxPriceVolumeBarFilteredChanged)
                    OnMaxPriceVolumeBarChanged(maxPriceVolumeBarsChanged, maxPriceVolumeBarFilteredChanged);
            }
        }

        /// <summary>
        /// Returns, in order: the stored dailyVolume once it is marked closed, the feed's daily
        /// volume when available, and otherwise this session's own count. That count is the last
        /// running total, or SessionBar's raw volume when no bar exists yet.
        /// </summary>
        internal long DailyVolume {
            get {
                // Note that we check isDailyVolumeClosed first. This behavior is important for back fills!
                if (isDailyVolumeClosed)
                    return dailyVolume;

                // The feed figure is used only for full-session length with a feed that exposes
                // daily volume, as set in the constructor.
                if (!isDailyVolumeAvailable) {
                    if (cumDeltasByBar.Values.Count > 0) {
                        return cumDeltasByBar.Values[cumDeltasByBar.Values.Count - 1].Volume(TickType.Total);
                    } else {
                        return SessionBar.RawVolume(TickType.Total);
                    }
                }
                return Bars.MarketData.DailyVolume.Volume;
            }
        }

        /// <summary>
        /// Aggregate of every tick in this session, with BarId -1. It is cleared at each rollover
        /// and rebuilt after merges, never replaced, so holders of the reference keep seeing the
        /// current session.
        /// </summary>
        internal BarData SessionBar { get; private set; }

        /// <summary>
        /// Exposes the live sorted list, not a copy. Adding or removing entries through it skips
        /// the running-total and maximum bookkeeping.
        /// </summary>
        internal IDictionary<int, BarData> BarDataByBar {
            get {
                return barDataByBar;
            }
        }

        /// <summary>
        /// Linear search by reference that returns the position in id order, or -1 when the bar is
        /// not in this session.
        /// </summary>
        internal int IndexOfBar(BarData barData) {
            return barDataByBar.IndexOfValue(barData);
        }

        /// <summary>
        /// Looks in this session first, then in prior sessions newest first, so an id is found
        /// wherever it is stored.
        /// </summary>
        internal bool TryGetBar(int barId, out BarData barData) {
            if (barDataByBar.TryGetValue(barId, out barData)) {
                return true;
            }
            for (int i = priorSessions.Count - 1; i >= 0; i--) {
                if (priorSessions[i].barDataByBar.TryGetValue(barId, out barData)) {
                    return true;
                }
            }
            barData = null;
            return false;
        }

        /// <summary>
        /// Prior sessions are searched oldest first, and only when the current session has no bar
        /// containing time.
        /// </summary>
        internal bool TryGetBar(DateTime time, bool searchPriorSessions, out BarData barData) {
            if (tryGetBar(time, out barData)) {
                return true;
            }
            if (searchPriorSessions) {
                foreach (SessionData priorSession in priorSessions) {
                    if (priorSession.tryGetBar(time, out barData)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the bar whose first-to-last tick times contain time, scanning oldest first. The
        /// scan stops at the first bar whose last tick is at or after time, so a time in a gap
        /// returns false. For example, with bars spanning 9:30:00–9:30:59 and 9:31:05–9:31:59, a
        /// time of 9:31:02 returns false.
        /// </summary>
        private bool tryGetBar(DateTime time, out BarData barData) {
            if ((barDataByBar.Count > 0) &&
                (time.CompareTo(barDataByBar.Values[barDataByBar.Count - 1].LastTick.Time) <= 0)) {
                foreach (var bar in barDataByBar.Values) {
                    if (time.CompareTo(bar.LastTick.Time) <= 0) {
                        if (time.CompareTo(bar.FirstTick.Time) >= 0) {
                            barData = bar;
                            return true;
                        } else {
                            barData = null;
                            return false;
                        }
                    }
                }
            }
            barData = null;
            return false;
        }

        internal bool TryGetFirstBar(DateTime time, bool searchPriorSessions, out BarData barData) {
            if (tryGetFirstBar(time, out barData)) {
                return true;
            }
            if (searchPriorSessions) {
                foreach (SessionData priorSession in priorSessions) {
                    if (priorSession.tryGetFirstBar(time, out barData)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the series' bar timestamps instead of tick times. It takes the first stored bar
        /// whose timestamp is at or after time, and accepts it only if the previous series bar's
        /// timestamp is before time. Bar 0 has no previous bar and is always accepted.
        /// </summary>
        private bool tryGetFirstBar(DateTime time, out BarData barData) {
            if ((barDataByBar.Count > 0) &&
                (time.CompareTo(Bars.GetTime(barDataByBar.Keys[barDataByBar.Count - 1])) <= 0)) {
                foreach (int thisBarId in barDataByBar.Keys) {
                    if (time.CompareTo(Bars.GetTime(thisBarId)) <= 0) {
                        if ((thisBarId == 0) ||
                            (time.CompareTo(Bars.GetTime(thisBarId - 1)) > 0)) {
                            barData = barDataByBar[thisBarId];
                            return true;
                        } else {
                            barData = null;
                            return false;
                        }
                    }
                }
            }
            barData = null;
            return false;
        }

        internal bool TryGetLastBar(DateTime time, bool searchPriorSessions, out BarData barData) {
            if (tryGetLastBar(time, out barData)) {
                return true;
            }
            if (searchPriorSessions) {
                for (int i = priorSessions.Count - 1; i >= 0; i--) {
                    if (priorSessions[i].tryGetLastBar(time, out barData)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts from the first matching bar and moves forward over following ids that share its
        /// series timestamp, ending on the last stored one.
        /// </summary>
        private bool tryGetLastBar(DateTime time, out BarData barData) {
            if (!tryGetFirstBar(time, out barData)) {
                return false;
            }
            if (object.ReferenceEquals(barData, barDataByBar.Values[barDataByBar.Values.Count - 1])) {
                return true;
            }
            DateTime barTimeKey = Bars.GetTime(barData.BarId);
            // For example, ids 20, 21 and 22 with one shared timestamp and 21 not stored give bar
            // 22. The walk stops at the first id whose timestamp differs.
            for (int thisBarId = barData.BarId + 1; thisBarId <= barDataByBar.Keys[barDataByBar.Count - 1];
                    thisBarId++) {
                if (barTimeKey.CompareTo(Bars.GetTime(thisBarId)) != 0) {
                    break;
                } else if (barDataByBar.ContainsKey(thisBarId)) {
                    barData = barDataByBar[thisBarId];
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the nearest stored bar with a smaller id in the session that holds barId. When
        /// barId is a session's first bar, the test moves to the previous session, so its last bar
        /// is returned.
        /// </summary>
        internal bool TryGetPriorBar(int barId, out BarData barData) {
            SessionData containingSession = null;
            if ((FirstBarOfSession != null) && (barId > FirstBarOfSession.BarId)) {
                containingSession = this;
            } else {
                for (int i = priorSessions.Count - 1; i >= 0; i--) {
                    if (barId > priorSessions[i].FirstBarOfSession.BarId) {
                        containingSession = priorSessions[i];
                        break;
                    }
                }
            }
            if (containingSession != null) {
                for (int j = containingSession.barDataByBar.Count - 1; j >= 0; j--) {
                    if (containingSession.barDataByBar.Keys[j] < barId) {
                        barData = containingSession.barDataByBar.Values[j];
                        return true;
                    }
                }
            }
            barData = null;
            return false;
        }

        /// <summary>
        /// True when barId is not stored. That covers ids past the last bar, gaps inside this
        /// session, and ids below it that no prior session holds.
        /// </summary>
        internal bool IsNewBarId(int barId) {
            if (LastBarOfSession != null) {
                if (barId > LastBarOfSession.BarId)
                    return true;
                if (barId == LastBarOfSession.BarId)
                    return false;
                if (barId == FirstBarOfSession.BarId)
                    return false;
                if (barId > FirstBarOfSession.BarId) {
                    return !barDataByBar.ContainsKey(barId);
                }
            }
            foreach (SessionData priorSession in priorSessions) {
                if (priorSession.barDataByBar.ContainsKey(barId)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks back from startBarId, where -1 means the newest bar, to the most recent bar
        /// holding a PriceData at price. With searchPriorSessions the walk can reach the first
        /// printed bar across all sessions. Otherwise it stays inside this session and clamps
        /// startBarId to the last bar.
        /// </summary>
        internal PriceData TryGetMostRecentPriceData(double price, int startBarId, bool searchPriorSessions) {
            if (startBarId == -1) {
                if (LastBarOfSession != null) {
                    startBarId = LastBarOfSession.BarId;
                } else if (searchPriorSessions) {
                    if (priorSessions.Count > 0) {
                        startBarId = priorSessions[priorSessions.Count - 1].LastBarOfSession.BarId;
                    } else {
                        return null;
                    }
                } else {
                    return null;
                }
            }
            if (searchPriorSessions) {
                if (FirstPrintedBar != null) {
                    // TryGetBar checks every session for each id, so ids missing from all of them,
                    // such as gaps between sessions, are simply skipped.
                    for (; startBarId >= FirstPrintedBar.BarId; startBarId--) {
                        BarData barData;
                        if (TryGetBar(startBarId, out barData)) {
                            PriceData priceData = barData.GetPriceData(price);
                            if (priceData != null) {
                                return priceData;
                            }
                        }
                    }
                }
                return null;
            }
            if ((FirstBarOfSession != null) && (startBarId >= FirstBarOfSession.BarId)) {
                BarData barData;
                startBarId = Math.Min(LastBarOfSession.BarId, startBarId); // Sanity - hard to break
                for (; startBarId >= FirstBarOfSession.BarId; startBarId--) {
                    if (barDataByBar.TryGetValue(startBarId, out barData)) {
                        PriceData priceData = barData.GetPriceData(price);
                        if (priceData != null) {
                            return priceData;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks forward from startBarId to the first bar holding price. With
        /// searchFollowingSessions, the walk may cross into later sessions up to the newest bar
        /// held. Otherwise it stays in the session owning startBarId, and a startBarId with no
        /// stored bar returns null at once.
        /// </summary>
        internal PriceData TryGetFirstPriceData(double price, int startBarId, bool searchFollowingSessions) {
            if (searchFollowingSessions) {
                int lastBarId = -1;
                if (LastBarOfSession != null) {
                    lastBarId = LastBarOfSession.BarId;
                } else {
                    if (priorSessions.Count == 0)
                        return null;
                    for (int i = priorSessions.Count - 1; i >= 0; i--) {
                        if (priorSessions[i].LastBarOfSession != null) {
                            lastBarId = priorSessions[i].LastBarOfSession.BarId;
                            break;
                        } else if (i == 0) {
                            // We're out of luck here - no prior session either. This
                            // is typically the case when we fire a ValueObserver that recomputes
                            // a value for a newly created instance that hasn't received any
                            // data.
                            return null;
                        }
                    }
                }
                for (; startBarId <= lastBarId; startBarId++) {
                    BarData barData;
                    if (TryGetBar(startBarId, out barData)) {
                        PriceData priceData = barData.GetPriceData(price);
                        if (priceData != null) {
                            return priceData;
                        }
                    }
                }
                return null;
            }
            BarData barDataForBarId;
            if (!TryGetBar(startBarId, out barDataForBarId)) {
                return null;
            }
            // The owning session may be a prior one, and the walk ends at that session's last bar.
            SessionData parentSession = barDataForBarId.Parent;
            for (; startBarId <= parentSession.LastBarOfSession.BarId; startBarId++) {
                if (parentSession.barDataByBar.TryGetValue(startBarId, out barDataForBarId)) {
                    PriceData priceData = barDataForBarId.GetPriceData(price);
                    if (priceData != null) {
                        return priceData;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Live list of this session's running totals. Totals of prior sessions are reached through
        /// TryGetCumDelta.
        /// </summary>
        internal IDictionary<int, CumDelta> CumDeltasByBar {
            get {
                return cumDeltasByBar;
            }
        }

        /// <summary>
        /// Returns false when there is no data anywhere. Ids at or past this session's first bar
        /// are looked up here. Smaller ids go to the oldest prior session whose last bar is not
        /// below barId, and a miss there ends the search.
        /// </summary>
        internal bool TryGetCumDelta(int barId, out CumDelta cumDelta) {
            if (FirstTickAllSesions == null) {
                cumDelta = null;
                return false;
            }
            if ((FirstBarOfSession != null) && (barId >= FirstBarOfSession.BarId)) {
                return cumDeltasByBar.TryGetValue(barId, out cumDelta);
            }
            foreach (SessionData priorSession in priorSessions) {
                if (barId <= priorSession.LastBarOfSession.BarId) {
                    if (priorSession.cumDeltasByBar.TryGetValue(barId, out cumDelta)) {
                        return true;
                    }
                    cumDelta = null;
                    return false;
                }
            }
            cumDelta = null;
            return false;
        }

        /// <summary>
        /// Searches only this session, so a session's first bar has no predecessor and its total
        /// starts from zero.
        /// </summary>
        internal bool TryGetPriorCumDelta(int barId, out CumDelta cumDelta) {
            for (int i = cumDeltasByBar.Values.Count - 1; i >= 0; i--) {
                if (cumDeltasByBar.Values[i].BarId < barId) {
                    cumDelta = cumDeltasByBar.Values[i];
                    return true;
                }
            }
            cumDelta = null;
            return false;
        }

        /// <summary>
        /// Smallest stored id, because barDataByBar is sorted. Empty sessions give null, which many
        /// members treat as "no current session".
        /// </summary>
        internal BarData FirstBarOfSession {
            get {
                if (barDataByBar.Count != 0)
                    return barDataByBar.Values[0];
                return null;
            }
        }

        internal BarData LastBarOfSession {
            get {
                if (barDataByBar.Count != 0)
                    return barDataByBar.Values[barDataByBar.Count - 1];
                return null;
            }
        }

        internal int LastBarIndex {
            get {
                if (barDataByBar.Count != 0)
                    return barDataByBar.Values[barDataByBar.Count - 1].BarId;
                return -1;
            }
        }

        internal PriceData ClosePrice {
            get {
                if (barDataByBar.Count != 0) {
                    return barDataByBar.Values[barDataByBar.Count - 1].ClosePrice;
                }
                return null;
            }
        }

        /// <summary>
        /// The first bar across all sessions: the oldest prior session's first bar, or this
        /// session's first bar when there are no priors.
        /// </summary>
        internal BarData FirstPrintedBar {
            get {
                if (priorSessions.Count > 0) {
                    return priorSessions[0].FirstBarOfSession;
                }
                return FirstBarOfSession;
            }
        }

        /// <summary>
        /// First tick across all sessions. TryGetCumDelta treats null here as "no data anywhere".
        /// </summary>
        internal TickInfo FirstTickAllSesions {
            get {
                if (priorSessions.Count > 0) {
                    return priorSessions[0].SessionBar.FirstTick;
                }
                return SessionBar.FirstTick;
            }
        }

        // MaxBarVolume but for the whole session (cleared at session close).
        internal BarData MaxVolumeBar { get; private set; }
        /// <summary>
        /// Bar whose busiest single price has the most volume in this session, subject to the
        /// TpoBackFill rule. It is null until a qualifying bar has volume.
        /// </summary>
        internal BarData MaxPriceVolumeBar { get; private set; }
        /// <summary>
        /// Filtered counterpart of MaxPriceVolumeBar. It is reset and rescanned whenever the filter
        /// size or aggregation changes.
        /// </summary>
        internal BarData MaxPriceVolumeBarFiltered { get; private set; }
        /// <summary>
        /// First bar in id order whose DataType ranks below TpoBackFill, or null if every bar is
        /// TpoBackFill or higher.
        /// </summary>
        internal BarData FirstNonTpoBar { get; private set; }

        /// <summary>
        /// A full scan fills the cache. Later calls return the cache raised by the newest bar's
        /// current value, since that bar can keep growing after the scan. For example, a cache of
        /// 300 with the last bar now at 340 returns 340 and leaves the cache at 300. The filtered
        /// scan applies the TpoBackFill rule; the unfiltered scan counts every bar.
        /// </summary>
        internal long GetMaxUpDownVolume(bool filtered) {
            if (filtered) {
                if (maxUpDownVolumeFilteredCached != -1) {
                    // Include the current computation of the last bar when it qualifies
                    // (as max up & down volume is a monotonically increasing function).
                    if (LastBarOfSession != null &&
                            ((LastBarOfSession.DataType < DataType.TpoBackFill) ||
                                    includeTpoBackFillInMaxPriceVolumeBars ||
                                    (this.DataType >= DataType.TpoBackFill)))
                        return Math.Max(maxUpDownVolumeFilteredCached, LastBarOfSession.GetMaxUpDownVolume(filtered));
                    return maxUpDownVolumeFilteredCached;
                } else {
                    // Zero seeds the scan, so an empty session caches and returns 0 instead of -1.
                    maxUpDownVolumeFilteredCached = 0;
                    foreach (BarData barData in BarDataByBar.Values) {
                        if (((barData.DataType < DataType.TpoBackFill) || includeTpoBackFillInMaxPriceVolumeBars) || (this.DataType >= DataType.TpoBackFill))
                            maxUpDownVolumeFilteredCached = Math.Max(maxUpDownVolumeFilteredCached,
                                barData.GetMaxUpDownVolume(filtered));
                    }
                    return maxUpDownVolumeFilteredCached;
                }
            } else if (maxUpDownVolumeCached != -1) {
                // Include the current computation of the last bar when it qualifies
                // (as max up & down volume is a monotonically increasing function).
                if (LastBarOfSession != null && 
                        ((LastBarOfSession.DataType < DataType.TpoBackFill) ||
                                includeTpoBackFillInMaxPriceVolumeBars ||
                                (this.DataType >= DataType.TpoBackFill)))
                    return Math.Max(maxUpDownVolumeCached, LastBarOfSession.GetMaxUpDownVolume(filtered));
                return maxUpDownVolumeCached;
            } else {
                maxUpDownVolumeCached = 0;
                foreach (BarData barData in BarDataByBar.Values) {
                    maxUpDownVolumeCached = Math.Max(maxUpDownVolumeCached,
                            barData.GetMaxUpDownVolume(filtered));
                }
                return maxUpDownVolumeCached;
            }
        }

        /// <summary>
        /// Builds a new composite bar with policy None holding all volume from fromTime onward. It
        /// walks bars newest first and stops at the first bar ending before fromTime. The bar
        /// straddling fromTime contributes only its part from fromTime, with biasBack passed
        /// through. The result's BarId is the oldest bar used.
        /// </summary>
        internal BarData GetPricesFrom(DateTime fromTime, bool biasBack, bool searchPriorSessions) {
            var pricesFrom = new BarData(0, this);
            pricesFrom.AbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
            if (searchPriorSessions) {
                int sessionIx = priorSessions.Count - 1;
                SessionData session;
                if (LastBarOfSession != null) {
                    session = this;
                } else {
                    if (priorSessions.Count == 0)
                        return pricesFrom;
                    session = priorSessions[priorSessions.Count - 1];
                }
                // barId counts down through series ids. When it drops below the current session's
                // first bar, the walk switches to the next older prior session, so ids between
                // sessions are skipped.
                for (int barId = session.LastBarOfSession.BarId; barId >= 0; barId--) {
                    BarData barData;
                    if (!session.barDataByBar.TryGetValue(barId, out barData)) {
                        if (barId < session.FirstBarOfSession.BarId) {
                            if (sessionIx < 0) {
                                break;
                            } else {
                                session = priorSessions[sessionIx--];
                                // The increment cancels the loop's decrement, so the same id is
                                // tried again in the older session.
                                barId++;
                            }
                        }
                        continue;
                    }
                    DateTime lastTime = barData.LastTick.Time;
                    if (lastTime.CompareTo(fromTime) < 0) {
                        break;
                    }
                    DateTime firstTime = barData.FirstTick.Time;
                    if (firstTime.CompareTo(fromTime) < 0) {
                        pricesFrom.AddAllVolume<BarData, PriceData>(barData.GetPricesFrom(fromTime, biasBack));
                        pricesFrom.SetBarId(barId);
                        break;
                    }
                    pricesFrom.AddAllVolume<BarData, PriceData>(barData);
                    pricesFrom.SetBarId(barId);
                }
            } else {
                if (LastBarOfSession == null)
                    return pricesFrom;
                for (int barId = LastBarOfSession.BarId; barId >= 0; barId--) {
                    BarData barData;
                    if (barDataByBar.TryGetValue(barId, out barData)) {
                        DateTime lastTime = barData.LastTick.Time;
                        if (lastTime.CompareTo(fromTime) < 0) {
                            break;
                        }
                        DateTime firstTime = barData.FirstTick.Time;
                        if (firstTime.CompareTo(fromTime) < 0) {
                            pricesFrom.AddAllVolume<BarData, PriceData>(barData.GetPricesFrom(fromTime, biasBack));
                            pricesFrom.SetBarId(barId);
                            break;
                        }
                        pricesFrom.AddAllVolume<BarData, PriceData>(barData);
                        pricesFrom.SetBarId(barId);
                    }
                }
            }
            // -1 marks an empty result, so callers can tell it apart from a composite whose oldest
            // bar is 0.
            if (pricesFrom.RawVolume(TickType.Total) == 0) {
                pricesFrom.SetBarId(-1);
            }
            return pricesFrom;
        }

        /// <summary>
        /// Same walk as GetPricesFrom, but bars whose last tick is after toTime contribute only
        /// their fromTime-to-toTime part, with biasOut passed through.
        /// </summary>
        internal BarData GetPricesFromTo(DateTime fromTime, DateTime toTime, bool biasOut, bool searchPriorSessions) {
            var pricesFromTo = new BarData(0, this);
            pricesFromTo.AbsorbedVolumePolicy = AbsorbedVolumePolicy.None;
            if (searchPriorSessions) {
                int sessionIx = priorSessions.Count - 1;
                SessionData session;
                if (LastBarOfSession != null) {
                    session = this;
                } else {
                    if (priorSessions.Count == 0)
                        return pricesFromTo;
                    session = priorSessions[priorSessions.Count - 1];
                }
                for (int barId = session.LastBarOfSession.BarId; barId >= 0; barId--) {
                    BarData barData;
                    if (!session.barDataByBar.TryGetValue(barId, out barData)) {
                        if (barId < session.FirstBarOfSession.BarId) {
                            if (sessionIx < 0) {
                                break;
                            } else {
                                session = priorSessions[sessionIx--];
                                barId++;
                            }
                        }
                        continue;
                    }
                    DateTime lastTime = barData.LastTick.Time;
                    if (lastTime.CompareTo(fromTime) < 0) {
                        break;
                    }
                    DateTime firstTime = barData.FirstTick.Time;
                    // This bar holds fromTime. It is trimmed at the front, or at both ends when it
                    // also runs past toTime, and the walk stops here.
                    if (firstTime.CompareTo(fromTime) < 0) {
                        DateTime lastTime2 = barData.LastTick.Time;
                        if (lastTime2.CompareTo(toTime) <= 0) {
                            pricesFromTo.AddAllVolume<BarData, PriceData>(barData.GetPricesFrom(fromTime, biasOut));
                        } else {
                            pricesFromTo.AddAllVolume<BarData, PriceData>(barData.GetPricesFromTo(fromTime, toTime, biasOut));
                        }
                        pricesFromTo.SetBarId(barId);
                        break;
                    }
                    DateTime lastTime3 = barData.LastTick.Time;
                    if (lastTime3.CompareTo(toTime) <= 0) {
                        pricesFromTo.AddAllVolume<BarData, PriceData>(barData);
                    } else {
                        pricesFromTo.AddAllVolume<BarData, PriceData>(barData.GetPricesFromTo(fromTime, toTime, biasOut));
                    }
                    pricesFromTo.SetBarId(barId);
                }
            } else {
                if (LastBarOfSession == null)
                    return pricesFromTo;
                for (int barId = LastBarOfSession.BarId; barId >= 0; barId--) {
                    BarData barData;
                    if (barDataByBar.TryGetValue(barId, out barData)) {
                        DateTime lastTime = barData.LastTick.Time;
                        if (lastTime.CompareTo(fromTime) < 0) {
                            break;
                        }
                        DateTime firstTime = barData.FirstTick.Time;
                        if (firstTime.CompareTo(fromTime) < 0) {
                            DateTime lastTime2 = barData.LastTick.Time;
                            if (lastTime2.CompareTo(toTime) <= 0) {
                                pricesFromTo.AddAllVolume<BarData, PriceData>(barData.GetPricesFrom(fromTime, biasOut));
                            } else {
                                pricesFromTo.AddAllVolume<BarData, PriceData>(barData.GetPricesFromTo(fromTime, toTime, biasOut));
                            }
                            pricesFromTo.SetBarId(barId);
                            break;
                        }
                        DateTime lastTime3 = barData.LastTick.Time;
                        if (lastTime3.CompareTo(toTime) <= 0) {
                            pricesFromTo.AddAllVolume<BarData, PriceData>(barData);
                        } else {
                            pricesFromTo.AddAllVolume<BarData, PriceData>(barData.GetPricesFromTo(fromTime, toTime, biasOut));
                        }
                        pricesFromTo.SetBarId(barId);
                    }
                }
            }
            if (pricesFromTo.RawVolume(TickType.Total) == 0) {
                pricesFromTo.SetBarId(-1);
            }
            return pricesFromTo;
        }

        /// <summary>
        /// Set on clones placed in priorSessions. Back-fill creation and merging refuse to run on
        /// an instance where it is set.
        /// </summary>
        internal bool IsPriorSession { get; private set; }
        /// <summary>
        /// Live list, oldest first. Changing it directly bypasses the overlay rebuilds and strategy
        /// handling done by the merge code.
        /// </summary>
        internal IList<SessionData> PriorSessions {
            get {
                return priorSessions;
            }
        }

        /// <summary>
        /// Returns the cached composite of the last priorSessionsCount prior sessions, rebuilding
        /// it when missing or when the count differs. Counts below 2 are refused. For example, with
        /// 7 priors and a count of 5, the sessions at indexes 2 to 6 are summed; with 3 priors, all
        /// three are.
        /// </summary>
        internal BarData GetPriorOverlayBar(int priorSessionsCount) {
            if (priorSessionsCount <= 1) {
                throw new ArgumentOutOfRangeException(
                    "priorSessionsCount", "SessionData.CreatePriorOverlayBar(int): priorSessionsCount must be > 1");
            }
            if ((priorOverlayBar == null) || (priorOverlayBarCount != priorSessionsCount)) {
                priorOverlayBarCount = priorSessionsCount;
                createPriorOverlayBar();
            }
            return priorOverlayBar;
        }

        /// <summary>
        /// With no prior sessions, any existing overlay is disposed and set to null. Otherwise the
        /// overlay is parented to the oldest included session, and that session's SessionBar and
        /// every later one are added.
        /// </summary>
        private void createPriorOverlayBar() {
            if (priorSessions.Count == 0) {
                if (priorOverlayBar != null) {
                    priorOverlayBar.Dispose();
                    priorOverlayBar = null;
                }
                return;
            }

            if (priorOverlayBar == null) {
                // Math.Max keeps the index at 0 when there are fewer priors than requested, so
                // every existing prior is then included.
                priorOverlayBar = new BarData(-2, priorSessions[Math.Max(0, priorSessions.Count - priorOverlayBarCount)]);
            } else {
                priorOverlayBar.Clear();
                priorOverlayBar.Parent = priorSessions[Math.Max(0, priorSessions.Count - priorOverlayBarCount)];
            }
            bool merge = false;
            foreach (var priorSession in priorSessions) {
                if (object.ReferenceEquals(priorSession, priorOverlayBar.Parent))
                    merge = true;
                if (merge) {
                    priorOverlayBar.AddAllVolume<BarData, PriceData>(priorSession.SessionBar, true);
                }
            }
            UpdateAllMarkerStrategiesOnBarData(priorOverlayBar);
        }

        /// <summary>
        /// A count of 1 or more is allowed here, unlike the prior overlay. The overlay is rebuilt
        /// only when it is missing or the count changes.
        /// </summary>
        internal BarData GetCurrentOverlayBar(int priorSessionsCount) {
            if (priorSessionsCount < 1) {
                throw new ArgumentOutOfRangeException(
                    "priorSessionsCount", "SessionData.GetCurrentOverlayBar(int): priorSessionsCount must be > 0");
            }
            if ((currentOverlayBar == null) || (currentOverlayBarCount != priorSessionsCount)) {
                currentOverlayBarCount = priorSessionsCount;
                createCurrentOverlayBar();
            }
            return currentOverlayBar;
        }

        /// <summary>
        /// Sums the last currentOverlayBarCount prior SessionBars plus this session's own. For
        /// example, a count of 1 adds only the newest prior. With no priors, the overlay is
        /// parented to this instance and holds just this session.
        /// </summary>
        private void createCurrentOverlayBar() {
            if (currentOverlayBar == null) {
                currentOverlayBar = new BarData(-3, (priorSessions.Count > 0) ?
                                        priorSessions[Math.Max(0, priorSessions.Count - currentOverlayBarCount)] : this);
            } else {
                currentOverlayBar.Clear();
                currentOverlayBar.Parent = (priorSessions.Count > 0) ?
                                        priorSessions[Math.Max(0, priorSessions.Count - currentOverlayBarCount)] : this;
            }
            for (int i = Math.Max(0, priorSessions.Count - currentOverlayBarCount); i < priorSessions.Count; i++) {
                currentOverlayBar.AddAllVolume<BarData, PriceData>(priorSessions[i].SessionBar, true);
            }
            currentOverlayBar.AddAllVolume<BarData, PriceData>(SessionBar, true);
            UpdateAllMarkerStrategiesOnBarData(currentOverlayBar);
        }

        /// <summary>
        /// Number of bars, or of minutes when ApvsUseMinutes is set, covered by the averages. A
        /// change invalidates the averages and is applied to each prior session through its own
        /// setter.
        /// </summary>
        internal int ApvPeriod {
            get {
                return apvPeriod;
            }
            set {
                if (apvPeriod == value) {
                    return;
                }
                if (value < 1) {
                    throw new ArgumentOutOfRangeException("value", (object)value, "ApvPeriod must be > 0");
                }
                apvPeriod = value;
                apvPropertyChanged();
                foreach (SessionData priorSession in priorSessions) {
                    priorSession.ApvPeriod = apvPeriod;
                }
            }
        }

        /// <summary>
        /// Prior sessions get the new value by direct field assignment, so their own cached
        /// averages are not invalidated by this setter.
        /// </summary>
        internal bool ApvsCrossSessions {
            get {
                return apvsCrossSessions;
            }
            set {
                if (apvsCrossSessions == value) {
                    return;
                }
                apvsCrossSessions = value;
                apvPropertyChanged();
                foreach (SessionData priorSession in priorSessions) {
                    priorSession.apvsCrossSessions = apvsCrossSessions;
                }
            }
        }
		
        /// <summary>
        /// Like ApvsCrossSessions, it writes the prior sessions' fields directly instead of going
        /// through their setters.
        /// </summary>
        internal bool ApvsUseMinutes {
            get {
                return apvsUseMinutes;
            }
            set {
                if (apvsUseMinutes == value) {
                    return;
                }
                apvsUseMinutes = value;
                apvPropertyChanged();
                foreach (SessionData priorSession in priorSessions) {
                    priorSession.apvsUseMinutes = apvsUseMinutes;
                }
            }
        }
        
        /// <summary>
        /// Drops the cached averages and the throttle, then refreshes markers on the last bar and
        /// on SessionBar.
        /// </summary>
        private void apvPropertyChanged() {
            rawApvsCacheValid = false;
            rawApvsNextUpdateTime = DateTime.MinValue;
            if (LastBarOfSession != null)
                UpdateAllMarkerStrategiesOnBarData(LastBarOfSession);
            UpdateAllMarkerStrategiesOnBarData(SessionBar);
        }

        /// <summary>
        /// With fewer than 500 contracts in SessionBar it never waits. Otherwise it waits until the
        /// next update time, and once that time has passed it sets the next one 0.9 s ahead and
        /// lets this call recompute. For example, a call at 10.0 s sets 10.9 s, and a call at 10.5
        /// s then reuses the cache.
        /// </summary>
        private bool apvsShouldWaitForInterval() {
            if (SessionBar.RawVolume(TickType.Total) < apvsMincacheVolume) {
                return false;
            }
            DateTime currTime = DateTime.UtcNow;
            if (currTime.CompareTo(rawApvsNextUpdateTime) < 0) {
                return true;
            }
            rawApvsNextUpdateTime = currTime.AddSeconds(apvsUpdateMinSeconds);
            return false;
        }

        /// <summary>
        /// Returns false when cached values were handed out, and true when they were computed now
        /// or defaulted to zero. The window ends at this session's last bar. With ApvsCrossSessions
        /// and an empty session, it ends at the newest prior session's last bar instead. The zero
        /// default is not cached.
        /// </summary>
        internal bool GetRawPriceVolumeAndAuctionDeltaAverages(out long apv, out long aad, out long abv) {
            if (rawApvsCacheValid || apvsShouldWaitForInterval()) {
                apv = rawApvCached;
                aad = rawAadCached;
                abv = rawAbvCached;
                return false;
            }
            if (LastBarOfSession != null) {
                getApvsImpl(LastBarOfSession.BarId, out apv, out aad, out abv);
                rawApvCached = apv;
                rawAadCached = aad;
                rawAbvCached = abv;
                rawApvsCacheValid = true;
                if (SessionBar.RawVolume(TickType.Total) >= apvsMincacheVolume) {
                    rawApvsNextUpdateTime = DateTime.UtcNow.AddSeconds(apvsUpdateMinSeconds);
                }
                return true;
            }
            if ((priorSessions.Count != 0) && apvsCrossSessions) {
                getApvsImpl(priorSessions[priorSessions.Count - 1].LastBarOfSession.BarId, out apv, out aad, out abv);
                rawApvCached = apv;
                rawAadCached = aad;
                rawAbvCached = abv;
                rawApvsCacheValid = true;
                if (SessionBar.RawVolume(TickType.Total) >= apvsMincacheVolume) {
                    rawApvsNextUpdateTime = DateTime.UtcNow.AddSeconds(apvsUpdateMinSeconds);
                }
                return true;
            }
            apv = 0L;
            aad = 0L;
            abv = 0L;
            return true;
        }

        /// <summary>
        /// An end at or past the last bar goes through the cached, throttled path. An earlier end
        /// is computed directly each time and never cached.
        /// </summary>
        internal bool GetRawPriceVolumeAndAuctionDeltaAveragesFromEndBarId(int endBarId, out long apv, out long aad, out long abv) {
            if (LastBarOfSession != null) {
                if (endBarId >= LastBarOfSession.BarId) {
                    return GetRawPriceVolumeAndAuctionDeltaAverages(out apv, out aad, out abv);
                } else {
                    getApvsImpl(endBarId, out apv, out aad, out abv);
                    return true;
                }
            }
            if (apvsCrossSessions && (priorSessions.Count != 0)) {
                getApvsImpl(endBarId, out apv, out aad, out abv);
                return true;
            }
            apv = 0L;
            aad = 0L;
            abv = 0L;
            return true;
        }

        /// <summary>
        /// Gathers bars back from endBarId, newest first, then averages them. In minute mode the
        /// window covers apvPeriod minutes before the newest bar's last tick, and the bar
        /// straddling the start is cut at that time. In bar mode the window is the newest apvPeriod
        /// stored bars. With ApvsCrossSessions either window can reach into prior sessions;
        /// otherwise it stops at this session's first bar.
        /// </summary>
        private void getApvsImpl(int endBarId, out long apv, out long aad, out long abv) {
            var barDatas = new List<BarData>(apvPeriod);
            if (apvsUseMinutes) {
                DateTime fromTime = new DateTime();
                if (apvsCrossSessions) {
                    int sessionIx = priorSessions.Count - 1;
                    SessionData session;
                    if (FirstBarOfSession != null) {
                        session = this;
                    } else {
                        session = (sessionIx >= 0) ? priorSessions[sessionIx--] : null;
                    }
                    if (session != null) {
                        for (int barId = endBarId; barId >= FirstPrintedBar.BarId; barId--) {
                            BarData barData;
                            if (!session.barDataByBar.TryGetValue(barId, out barData)) {
                                if (barId < session.FirstBarOfSession.BarId) {
                                    if (sessionIx < 0) {
                                        break;
                                    } else {
                                        session = priorSessions[sessionIx--];
                                        barId++;
                                    }
                                }
                                continue;
                            }
                            // fromTime is fixed by the first bar found, which is the newest in the
                            // window. For example, a last tick at 14:30 with apvPeriod 15 gives
                            // 14:15.
                            if (fromTime == new DateTime()) {
                                fromTime = barData.LastTick.Time.AddMinutes(-apvPeriod);
                            }
                            DateTime firstTime = barData.FirstTick.Time;
                            if (firstTime.CompareTo(fromTime) < 0) {
                                DateTime lastTime = barData.LastTick.Time;
                                if (lastTime.CompareTo(fromTime) >= 0) {
                                    var partialBarData = barData.GetPricesFrom(fromTime, /*biasBack*/true);
                                    barDatas.Add(partialBarData);
                                }
                                break;
                            }
                            barDatas.Add(barData);
                        }
                    }
                } else {
                    if (FirstBarOfSession != null) {
                        for (int barId = endBarId; barId >= FirstBarOfSession.BarId; barId--) {
                            BarData barData;
                            if (barDataByBar.TryGetValue(barId, out barData)) {
                                if (fromTime == new DateTime()) {
                                    fromTime = barData.LastTick.Time.AddMinutes(-apvPeriod);
                                }
                                DateTime firstTime = barData.FirstTick.Time;
                                if (firstTime.CompareTo(fromTime) < 0) {
                                    DateTime lastTime = barData.LastTick.Time;
                                    if (lastTime.CompareTo(fromTime) >= 0) {
                                        barDatas.Add(barData.GetPricesFrom(fromTime, /*biasBack*/true));
                                    }
                                    break;
                                }
                                barDatas.Add(barData);
                            }
                        }
                    }
                }
            } else if (apvsCrossSessions) {
                // When this session is empty, the walk starts in the newest prior session, and
                // sessionIx is decremented so that session is not visited twice.
                int sessionIx = priorSessions.Count - 1;
                SessionData session;
                if (FirstBarOfSession != null) {
                    session = this;
                } else {
                    session = (sessionIx >= 0) ? priorSessions[sessionIx--] : null;
                }
                if (session != null) {
                    for (int barId = endBarId; barId >= 0; barId--) {
                        BarData barData;
                        if (!session.barDataByBar.TryGetValue(barId, out barData)) {
                            if (barId < session.FirstBarOfSession.BarId) {
                                if (sessionIx < 0) {
                                    break;
                                } else {
                                    session = priorSessions[sessionIx--];
                                    barId++;
                                }
                            }
                            continue;
                        }
                        barDatas.Add(barData);
                        if (barDatas.Count == apvPeriod) {
                            break;
                        }
                    }
                }
            } else {
                if (FirstBarOfSession != null) {
                    for (int barId = endBarId; barId >= FirstBarOfSession.BarId; barId--) {
                        BarData barData;
                        if (barDataByBar.TryGetValue(barId, out barData)) {
                            barDatas.Add(barData);
                            if (barDatas.Count == apvPeriod) {
                                break;
                            }
                        }
                    }
                }
            }
            // apv and aad are averaged only over bars that pass the TpoBackFill rule, with bar
            // counts kept by AccumulatePriceVolumeAndAuctionDeltaAverages. abv divides total raw
            // volume by every collected bar, unfiltered. For example, bars of 100, 200 and 330
            // contracts give abv 210.
            int rawApvBarCount = 0;
            int rawAadBarCount = 0;
            double rawApvSum = 0.0;
            double rawAadSum = 0.0;
            double rawAbvTotalVolume = 0.0;
            foreach (var priceData in barDatas) {
                if (((priceData.DataType < DataType.TpoBackFill) || includeTpoBackFillInMaxPriceVolumeBars) || (this.DataType >= DataType.TpoBackFill))
                    BarDataBase<BarData, PriceData>.AccumulatePriceVolumeAndAuctionDeltaAverages<BarData, PriceData>(
                                priceData, AbsorbedVolumePolicy.None,
                                ref rawApvBarCount, ref rawApvSum,
                                ref rawAadBarCount, ref rawAadSum);
                rawAbvTotalVolume += priceData.RawVolume(TickType.Total);
            }
            // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            // Empty counts give 0 instead of dividing by zero.
            apv = (rawApvBarCount == 0) ? 0 : (long)Math.Round(rawApvSum / rawApvBarCount);
            aad = (rawAadBarCount == 0) ? 0 : (long)Math.Round(rawAadSum / rawAadBarCount);
            abv = (barDatas.Count == 0) ? 0 : (long)Math.Round(rawAbvTotalVolume / barDatas.Count);
        }

        /// <summary>
        /// At or past the last bar, SessionBar's VWAP is returned. For an earlier bar, a composite
        /// of bars up to and including barId is built and its VWAP returned. A barId before this
        /// session returns 0.
        /// </summary>
        internal double GetVwapAtBarId(int barId, AbsorbedVolumePolicy absorbedVolumePolicy) {
            if ((FirstBarOfSession != null) && (barId >= FirstBarOfSession.BarId)) {
                if (barId >= LastBarOfSession.BarId) {
                    return SessionBar.GetVwap(absorbedVolumePolicy);
                }
                var vwapBarData = BarData.CreateCompositeBarData(new BarData[0], Bars,
                    filterSize, useAggregation, absorbedVolumePolicy);
                foreach (BarData barData in barDataByBar.Values) {
                    if (barData.BarId > barId)
                        break;
                    vwapBarData.AddAllVolume<BarData, PriceData>(barData);
                }
                return vwapBarData.GetVwap(absorbedVolumePolicy);
            }
            return 0L;
        }

        public MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType> GetMarkerStrategy(
                                               IPriceMarkerStrategyType strategyType) {
            return priceMarkerStrategyProviderHelper.GetMarkerStrategy(strategyType);
        }

        /// <summary>
        /// Sets the strategy here and then recursively on every prior session, so all sessions
        /// share the same strategy instance.
        /// </summary>
        public void SetMarkerStrategy(IPriceMarkerStrategyType strategyType,
            MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType> priceStrategy) {
            priceMarkerStrategyProviderHelper.SetMarkerStrategy(strategyType, priceStrategy);
            foreach (SessionData priorSession in priorSessions) {
                priorSession.SetMarkerStrategy(strategyType, priceStrategy);
            }
        }

        /// <summary>
        /// Same propagation as SetMarkerStrategy, but through the helper's non-updating setter.
        /// </summary>
        internal void SetMarkerStrategyWithoutUpdating(IPriceMarkerStrategyType strategyType,
            MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType> priceStrategy) {
            priceMarkerStrategyProviderHelper.SetMarkerStrategyWithoutUpdating(strategyType, priceStrategy);
            foreach (SessionData priorSession in priorSessions) {
                priorSession.SetMarkerStrategyWithoutUpdating(strategyType, priceStrategy);
            }
        }

        /// <summary>
        /// Applies every strategy to each price of one bar using total volume. Setting changes use
        /// it to redraw only the aggregates they affect.
        /// </summary>
        internal void UpdateAllMarkerStrategiesOnBarData(BarData barData) {
            foreach (PriceData priceData in barData.Prices) {
                priceMarkerStrategyProviderHelper.UpdateAllStrategiesOn(priceData, TickType.Total);
            }
        }

        /// <summary>
        /// Reapplies every strategy through the helper for this session only. Prior sessions are
        /// updated by their own setters when a setting cascades to them.
        /// </summary>
        private void updateAllStrategiesAllTargetsThisSession() {
            priceMarkerStrategyProviderHelper.UpdateMarkersOnAllTargetsAllStrategies();
        }

        private void updateAllStrategiesAllTargetsAllSessions() {
            updateAllStrategiesAllTargetsThisSession();
            foreach (SessionData sessionData in priorSessions) {
                sessionData.updateAllStrategiesAllTargetsAllSessions();
            }
        }

        /// <summary>
        /// Callback given to the helper. It applies one strategy to every PriceData in this
        /// session's bars, SessionBar and overlays. Prior sessions have their own helpers and are
        /// not visited.
        /// </summary>
        private void onUpdateStrategyOnAllTargetsImpl(
                    MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType> strategy) {
            LogAndPrint(ManagedLogger.LogLevel.Debug, "SessionData.UpdatePriceStrategyOnAllTargets.");
            foreach (BarData barData in barDataByBar.Values) {
                foreach (PriceData priceData in barData) {
                    strategy.UpdateMarkersFor(priceData, TickType.Total);
                }
            }
            foreach (PriceData priceData in SessionBar) {
                strategy.UpdateMarkersFor(priceData, TickType.Total);
            }
            if (priorOverlayBar != null) {
                foreach (PriceData priceData in priorOverlayBar) {
                    strategy.UpdateMarkersFor(priceData, TickType.Total);
                }
            }
            if (currentOverlayBar != null) {
                foreach (PriceData priceData in currentOverlayBar) {
                    strategy.UpdateMarkersFor(priceData, TickType.Total);
                }
            }
        }

        /// <summary>
        /// Clearing counterpart of the update callback, visiting the same bars, SessionBar and
        /// overlays.
        /// </summary>
        private void onClearStrategyOnAllTargetsImpl(
                    MarkerStrategy<PriceMarkers, PriceData, IPriceMarkerStrategyType> strategy) {
            LogAndPrint(ManagedLogger.LogLevel.Debug, "SessionData.ClearPriceStrategyOnAllTargets.");
            foreach (BarData barData in barDataByBar.Values) {
                foreach (PriceData priceData in barData) {
                    strategy.ClearMarkersFor(priceData);
                }
            }
            foreach (PriceData priceData in SessionBar) {
                strategy.ClearMarkersFor(priceData);
            }
            if (priorOverlayBar != null) {
                foreach (PriceData priceData in priorOverlayBar) {
                    strategy.ClearMarkersFor(priceData);
                }
            }
            if (currentOverlayBar != null) {
                foreach (PriceData priceData in currentOverlayBar) {
                    strategy.ClearMarkersFor(priceData);
                }
            }
        }

        /// <summary>
        /// Both composite lookups go straight to the provider supplied at construction, or to the
        /// one CreateBackFillInstance set on a back-fill copy.
        /// </summary>
        public bool TryGetCompositesForPriceData(PriceData priceData, out IOfCompositePair ofCompositePair) {
            return iOfCompositePairProvider.TryGetCompositesForPriceData(priceData, out ofCompositePair);
        }

        public bool TryGetSortedCompositePairsForBarData(BarData barData, out ISortedOfCompositePairs compositePairs) {
            return iOfCompositePairProvider.TryGetSortedCompositePairsForBarData(barData, out compositePairs);
        }

        // BackFilled fires after a back-filled session has been merged.
        internal event EventHandler<BackFilledEventArgs> BackFilled;
        /// <summary>
        /// Does not check the suspension list, so it fires at once even during a merge.
        /// </summary>
        private void OnBackFilled(BarData sourceMergedBar, BarData targetMergedBar) {
            EventHandler<BackFilledEventArgs> backFilled = BackFilled;
            if (backFilled != null) {
                backFilled(this, new BackFilledEventArgs(sourceMergedBar, targetMergedBar));
            }
        }

        // NewSession fires after the new session's first tick. See also BeforeNewSession.
        internal event EventHandler<EventArgs> NewSession;
        /// <summary>
        /// Copies the handler to a local before use, so an unsubscribe between the null check and
        /// the call cannot leave it null. While suspended, the call is queued with the handler as
        /// it stands now.
        /// </summary>
        private void OnNewSession() {
            EventHandler<EventArgs> newSession = NewSession;
            if (newSession != null) {
                if (logger.IsDebugVerbose) {
                    logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "SessionData.OnNewSession().");
                }
				if (suspendedEvents != null) {
                    suspendedEvents.Add(EventInvoker.Create<EventArgs>(this, EventArgs.Empty, newSession));
                } else {
					newSession(this, EventArgs.Empty);
				}
            }
        }

        // BeforeNewSession fires before the new session's first tick, and hence is a
        // good time for notifying ValueObservers, since the BarData passed has the
        // session-ending BarData prior to being cleared.
        //
        internal class BeforeNewSessionEventArgs : EventArgs {
            internal BeforeNewSessionEventArgs(int barId, DateTime time) {
                BarId = barId;
                Time = time;
            }
            internal int BarId { get; private set; }
            internal DateTime Time { get; private set; }
        }
        internal event EventHandler<BeforeNewSessionEventArgs> BeforeNewSession;
        /// <summary>
        /// While suspended, the event is dropped instead of queued, and only a verbose log records
        /// it.
        /// </summary>
        private void OnBeforeNewSession(int barId, DateTime time) {
            EventHandler<BeforeNewSessionEventArgs> beforeNewSession = BeforeNewSession;
            if (beforeNewSession != null) {
                if (suspendedEvents == null) {
                    if (logger.IsDebugVerbose) {
                        logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "SessionData.BeforeNewSession.");
                    }
                    beforeNewSession(this, new BeforeNewSessionEventArgs(barId, time));
                } else {
                    if (logger.IsDebugVerbose) {
                        logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, 
                            "SessionData.BeforeNewSession: eliding suspended event.");
                    }
                }
            }
        }

        // BeforeNewBar fires when a new bar is created, before it is added and receives its first tick.
        //
        internal class BeforeNewBarEventArgs : EventArgs {
            internal BeforeNewBarEventArgs(BarData newBar, DateTime time, bool newBarIsNewLastBarOfSession, bool newBarIsFirstBarOfNewSession) {
                NewBar = newBar;
                Time = time;
                NewBarIsNewLastBarOfSession = newBarIsNewLastBarOfSession;
                NewBarIsFirstBarOfNewSession = newBarIsFirstBarOfNewSession;
            }
            internal BarData NewBar { get; private set; }
            internal DateTime Time { get; private set; }
            internal bool NewBarIsNewLastBarOfSession { get; private set; }
            internal bool NewBarIsFirstBarOfNewSession { get; private set; }
        }
        internal event EventHandler<BeforeNewBarEventArgs> BeforeNewBar;
        /// <summary>
        /// Follows the same rule as BeforeNewSession: delivered at once, or dropped while events
        /// are suspended.
        /// </summary>
        private void OnBeforeNewBar(BarData newBar, DateTime time, bool isNewLastBar,
                                    bool isNewSession) {
            EventHandler<BeforeNewBarEventArgs> beforeNewBar = BeforeNewBar;
            if (beforeNewBar != null) {
                if (suspendedEvents == null) {
                    if (logger.IsDebugVerbose) {
                        logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose,
                            "SessionData.BeforeNewBar: isNewLastBar=", isNewLastBar, ", isNewSession=", isNewSession,
                            ", time=", time, ", BarData=", newBar);
                    }
                    beforeNewBar(this, new BeforeNewBarEventArgs(newBar, time, isNewLastBar, isNewSession));
                } else {
                    if (logger.IsDebugVerbose) {
                        logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose,
                            "SessionData.BeforeNewBar: eliding suspended event. isNewLastBar=", isNewLastBar, ", isNewSession=", isNewSession,
                            ", time=", time, ", BarData=", newBar);
                    }
                }
            }
        }

        internal event EventHandler<MaxPriceVolumeBarChangedEventArgs> MaxPriceVolumeBarChanged;

        /// <summary>
        /// While suspended, at most one instance of this event is queued. A queued one is replaced
        /// by a new invoker whose flags combine old and new with OR. For example, a queued (true,
        /// false) plus (false, true) becomes (true, true) and moves to the end of the queue. The
        /// method returns right after changing the list, so the loop does not continue over the
        /// modified list.
        /// </summary>
        private void OnMaxPriceVolumeBarChanged(bool unfiltered, bool filtered) {
            var handler = MaxPriceVolumeBarChanged;
            if (handler != null) {
                logger.LogAndPrint(ManagedLogger.LogLevel.DebugVerbose,
                                    "SessionData.OnMaxPriceVolumeBarChanged().");
                if (suspendedEvents != null) {
                    foreach (var suspendedEvent in suspendedEvents) {
                        if (suspendedEvent.Event is MaxPriceVolumeBarChangedEventArgs) {
                            suspendedEvents.Remove(suspendedEvent);
                            var suspendedPriceVolumeArgs = (MaxPriceVolumeBarChangedEventArgs)suspendedEvent.Event;
                            suspendedEvents.Add(EventInvoker.Create<MaxPriceVolumeBarChangedEventArgs>(this,
                                    new MaxPriceVolumeBarChangedEventArgs(
                                            suspendedPriceVolumeArgs.Unfiltered || unfiltered,
                                            suspendedPriceVolumeArgs.Filtered || filtered),
                                    handler));
                            return;
                        }
                    }
                    suspendedEvents.Add(EventInvoker.Create<MaxPriceVolumeBarChangedEventArgs>(
                                            this, new MaxPriceVolumeBarChangedEventArgs(unfiltered, filtered), handler));
                } else {
                    handler(this, new MaxPriceVolumeBarChangedEventArgs(unfiltered, filtered));
                }
            }
        }

        /// <summary>
        /// While a list is set, the On* methods queue or drop events into it. ResumeEvents only
        /// clears the reference, so whoever supplied the list is responsible for invoking what was
        /// queued.
        /// </summary>
        public void SuspendEvents(List<EventInvoker> suspendedEvents) {
            this.suspendedEvents = suspendedEvents;
        }

        /// <summary>
        /// Only stops queuing. Events already placed in the list are not fired here.
        /// </summary>
        public void ResumeEvents() {
            this.suspendedEvents = null;
        }

        /// <summary>
        /// Gives each current bar, SessionBar and this instance its own fresh queue and records
        /// each queue in suspendedEventsList, then recurses into prior sessions. Only bars present
        /// at this moment are suspended; bars created later raise their events directly.
        /// </summary>
        private void suspendEventsImpl() {
            suspendedEventsList = new List<List<EventInvoker>>();
            foreach (BarData barData in barDataByBar.Values) {
                try {
                    var suspendedEventsBD = new List<EventInvoker>();
                    barData.SuspendEvents(suspendedEventsBD);
                    suspendedEventsList.Add(suspendedEventsBD);
                } catch (Exception ex) {
                    logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                        "SessionData.suspendEventsImpl: caught exception suspending events on BarData:", barData);
                }
            }
            var suspendedEventsBD2 = new List<EventInvoker>();
            try {
                SessionBar.SuspendEvents(suspendedEventsBD2);
                suspendedEventsList.Add(suspendedEventsBD2);
            } catch (Exception ex) {
                logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                    "SessionData.suspendEventsImpl: caught exception suspending events on SessionBar.");
            }
            var suspendedEventsBD3 = new List<EventInvoker>();
            try {
                SuspendEvents(suspendedEventsBD3);
                suspendedEventsList.Add(suspendedEventsBD3);
            } catch (Exception ex) {
                logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                    "SessionData.suspendEventsImpl: caught exception suspending events.");
            }
            foreach (SessionData priorSession in priorSessions) {
                priorSession.suspendEventsImpl();
            }
        }

        /// <summary>
        /// Prior sessions resume and fire their queues first. This instance then lifts suspension
        /// on its bars, SessionBar and itself before firing its queued events, so handlers run with
        /// normal delivery restored. Queues fire in recorded order: bars by id, then SessionBar,
        /// then this instance. A throwing handler is logged and the rest still run.
        /// </summary>
        private void resumeEventsImpl() {
            foreach (SessionData priorSession in priorSessions) {
                priorSession.resumeEventsImpl();
            }
            foreach (BarData barData in barDataByBar.Values) {
                try {
                    barData.ResumeEvents();
                } catch (Exception ex) {
                    logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                        "SessionData.resumeEventsImpl: caught exception resuming events on BarData:", barData);
                }
            }
            try {
                SessionBar.ResumeEvents();
            } catch (Exception ex) {
                logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                    "SessionData.resumeEventsImpl: caught exception resuming events on SessionBar.");
            }
            try {
                ResumeEvents();
            } catch (Exception ex) {
                logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                    "SessionData.resumeEventsImpl: caught exception resuming events.");
            }
            if (suspendedEventsList != null) {
                foreach (List<EventInvoker> suspendedBarDataEvents in suspendedEventsList) {
                    foreach (var suspendedEvent in suspendedBarDataEvents) {
                        try {
                            suspendedEvent.InvokeEvent();
                        } catch (Exception ex) {
                            logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, ex,
                                "SessionData.resumeEventsImpl: caught exception invoking suspended event: ",
                                suspendedEvent.Event);
                        }
                    }
                }
            }
            suspendedEventsList = null;
        }

        /// <summary>
        /// Replaces the logger used from now on. CreateBackFillInstance passes the current one to
        /// each back-fill copy.
        /// </summary>
        public void ExchangeManagedLogger(ManagedLogger managedLogger) {
            this.logger = managedLogger;
        }

        internal ManagedLogger Logger {
            get {
                return logger;
            }
        }

        internal void Log(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message) {
            logger.Log(logLevel, ex, message);
        }

        internal void Log(ManagedLogger.LogLevel logLevel, params object[] message) {
            logger.Log(logLevel, message);
        }

        internal void LogAndPrint(ManagedLogger.LogLevel logLevel, Exception ex, params object[] message) {
            logger.LogAndPrint(logLevel, ex, message);
        }

        internal void LogAndPrint(ManagedLogger.LogLevel logLevel, params object[] message) {
            logger.LogAndPrint(logLevel, message);
        }

        internal Bars Bars { get; private set; }

        public object Tag(object key, object value) {
            return tags.Tag(key, value);
        }

        public object Tag(object key) {
            return tags.Tag(key);
        }

        internal void CopyTagsFrom(SessionData source) {
            this.tags.CopyTagsFrom(source.tags);
        }

        /// <summary>
        /// Full copy of this session's bars, totals, caches, strategies and tags. Prior sessions,
        /// overlays and event subscribers are not included.
        /// </summary>
        internal SessionData Clone() {
            return new SessionData(this, false);
        }

        /// <summary>
        /// Clears queued events and the NewSession and MaxPriceVolumeBarChanged handlers. It then
        /// disposes prior sessions recursively, the overlays, SessionBar and every bar, and sets
        /// Bars to null, so the instance is not meant to be used afterward.
        /// </summary>
        public void Dispose() {
            NewSession = null;
            MaxPriceVolumeBarChanged = null;
            if (suspendedEvents != null)
                suspendedEvents.Clear();
            suspendedEvents = null;
            if (suspendedEventsList != null)
                suspendedEventsList.Clear();
            suspendedEventsList = null;
            foreach (SessionData priorSession in priorSessions) {
                priorSession.Dispose();
            }
            priorSessions.Clear();
            if (priorOverlayBar != null)
                priorOverlayBar.Dispose();
            priorOverlayBar = null;
            if (currentOverlayBar != null)
                currentOverlayBar.Dispose();
            currentOverlayBar = null;
            SessionBar.Dispose();
            foreach (BarData barData in barDataByBar.Values) {
                barData.Dispose();
            }
            barDataByBar.Clear();
            cumDeltasByBar.Clear();
            priceMarkerStrategyProviderHelper.Dispose();
            MaxVolumeBar = null;
            MaxPriceVolumeBar = null;
            MaxPriceVolumeBarFiltered = null;
            FirstNonTpoBar = null;
            rawApvsCacheValid = false;
            rawApvsNextUpdateTime = DateTime.MinValue;
            maxUpDownVolumeCached = -1;
            maxUpDownVolumeFilteredCached = -1;
            sessionBegin = sessionEnd = nextSessionBegin = new DateTime();
            Bars = null;
            tags.Clear();
        }

        /// <summary>
        /// Reads Bars.ToString, so it needs Bars to be set, which is no longer true after Dispose.
        /// </summary>
        public override string ToString() {
            return "SessionData [Bars=" + Bars.ToString() + ", IsPriorSession=" + IsPriorSession +
                   ", SessionLength=" + SessionLength + ", DataType=" + this.DataType +
                   ", BarDataByBar.Count=" + barDataByBar.Count +
                   ((FirstBarOfSession != null) ?
                        ", FirstBarOfSession.BarId=" + FirstBarOfSession.BarId +
                        ", LastBarOfSession.BarId=" + LastBarOfSession.BarId + "]" :
                        "]");
        }

        /// <summary>
        /// Running up/down volume plus absorbed offers and bids for one bar id. Volume enters only
        /// through AddTick, AddAllVolume and the cloning constructors; AddVolume throws so that
        /// absorbed totals cannot be skipped.
        /// </summary>
        internal class CumDelta : UpDownVolume, IDelta, IAbsorption, IOfDelta {
            internal CumDelta(int barId, SessionData parent) {
                BarId = barId;
                Parent = parent;
            }
            private CumDelta(CumDelta clone, int barId, SessionData parent)
                : base(clone) {
                BarId = barId;
                Parent = parent;
                AbsorbedOffers = clone.AbsorbedOffers;
                AbsorbedBids = clone.AbsorbedBids;
            }
            internal SessionData Parent { get; set; }
            internal int BarId { get; private set; }
            internal override void AddVolume(TickType tickType, long volume) {
                throw new InvalidOperationException("CumDelta does not support AddVolume.");
            }
            /// <summary>
            /// Up ticks add their absorbed volume to AbsorbedOffers and down ticks to AbsorbedBids.
            /// Other tick types add volume but nothing absorbed.
            /// </summary>
            internal virtual void AddTick(AggregatingTick aggregatingTick) {
                base.AddVolume(aggregatingTick.TickType, aggregatingTick.Volume);
                if (aggregatingTick.TickType == TickType.Up) {
                    AbsorbedOffers += aggregatingTick.AbsorbedVolume;
                } else if (aggregatingTick.TickType == TickType.Down) {
                    AbsorbedBids += aggregatingTick.AbsorbedVolume;
                }
            }
            internal override void AddAllVolume(UpDownVolume upDownVolume) {
                base.AddAllVolume(upDownVolume);
                var absVol = upDownVolume as IAbsorption;
                if (absVol != null) {
                    this.AbsorbedOffers += absVol.AbsorbedOffers;
                    this.AbsorbedBids += absVol.AbsorbedBids;
                }
            }
            /// <summary>
            /// Absorbed counts never go below zero. For example, 5 minus 8 gives 0, not -3.
            /// </summary>
            internal override void RemoveAllVolume(UpDownVolume upDownVolume) {
                base.RemoveAllVolume(upDownVolume);
                var absVol = upDownVolume as IAbsorption;
                if (absVol != null) {
                    this.AbsorbedOffers = Math.Max(0, this.AbsorbedOffers - absVol.AbsorbedOffers);
                    this.AbsorbedBids = Math.Max(0, this.AbsorbedBids - absVol.AbsorbedBids);
                }
            }
            public long GetOfVolume(TickType tickType, AbsorbedVolumePolicy absorbedVolumePolicy) {
                return OfFilteredUpDownVolume.GetOfVolumeFor(this, tickType, absorbedVolumePolicy);
            }
            public long GetOfDelta(AbsorbedVolumePolicy absorbedVolumePolicy) {
                return OfFilteredUpDownVolume.GetOfDeltaFor(this, absorbedVolumePolicy);
            }
            public long AbsorbedOffers { get; private set; }
            public long AbsorbedBids { get; private set; }
            internal override void Clear() {
                this.AbsorbedOffers = 0L;
                this.AbsorbedBids = 0L;
                base.Clear();
            }
            internal override void Clear(TickType tickType) {
                if ((tickType == TickType.Up) || (tickType == TickType.Total))
                    this.AbsorbedOffers = 0L;
                if ((tickType == TickType.Down) || (tickType == TickType.Total))
                    this.AbsorbedBids = 0L;
                base.Clear(tickType);
            }
            /// <summary>
            /// Keeps the same id and parent. The overload below lets the full cloning constructor
            /// reparent the copy to the new session.
            /// </summary>
            internal override UpDownVolume Clone() {
                return new CumDelta(this, BarId, Parent);
            }
            internal CumDelta Clone(int barId, SessionData parent) {
                return new CumDelta(this, barId, parent);
            }
        }
    }
}
