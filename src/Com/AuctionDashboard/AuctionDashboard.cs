/*
 * Hosts a NinjaTrader chart indicator that owns a set of dashboard components and manages their
 * lifetime. Initialize resets state and builds the components that do not need a chart. OnStartUp
 * captures the calling thread and the chart's UI thread and removes duplicate instances on the
 * same chart. On a chart it also builds and lays out the chart components. It then hands on
 * AdIndicators and AdStrategies queued before startup and raises the Initialized event. Data,
 * scaling and plot callbacks reach the components only while the instance is initialized, and all
 * teardown goes through terminationImpl under ntLifeTimeLock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using Com.AuctionDashboard;
using Com.AuctionDashboard.NinjaScript;
using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.SuperDom;
using AdAlerts = Com.AuctionDashboard.UI.AdAlerts;
using AdCumDeltas = Com.AuctionDashboard.UI.AdCumDeltas;
using AdSessionProfiles = Com.AuctionDashboard.UI.AdSessionProfiles;
using AdSettings = Com.AuctionDashboard.AdSettings;

namespace NinjaTrader.Indicator
{
    /// <summary>
    /// AuctionDashboard<span style="vertical-align:super;font-size:xx-small;">TM</span> --- TrueAuction<span style="vertical-align:super;font-size:xx-small;">TM</span> Price Discovery
    /// </summary>
    [Description("The Auction Dashboard™ indicator. See www.chart-addon.example for more.")]
    public class AuctionDashboard : Indicator, OverridesToString
    {
        #region Version
        /// <summary>
        /// Returns the class's constant version string, which AdGetAdVersionInfo parses in the same
        /// four-part dotted form that AdVersionsAreEqual expects.
        /// </summary>
        internal static string AdVersionString
        {
            get
            {
                return adVersionString;
            }
        }

        internal static DateTime AdVersionDate
        {
            get
            {
                return adVersionDate;
            }
        }

        /// <summary>
        /// Splits the class's own version string into four numbers. The boolean result is
        /// discarded, so a parse failure shows up only as all four outputs being zero.
        /// </summary>
        internal static void AdGetAdVersionInfo(out int major, out int minor, out int build, out int revision)
        {
            AdTryParseVersionString(adVersionString, out major, out minor, out build, out revision);
        }

        internal static bool AdTryParseVersionString(string versionString, out int major, out int minor, out int build, out int revision)
        {
            try
            {
                string[] parts = versionString.Split(new char[] { '.' });
                // Throwing here sends the wrong-part-count case into the same catch block as the
                // parse errors, so every failure resets the outputs the same way.
                if (parts.Length != 4)
                {
                    throw new ApplicationException();
                }

                // int.Parse accepts leading zeros, a sign and surrounding white space in each
                // part, so "01" parses as 1. Non-numeric text or a value beyond int range throws
                // and is handled below.
                major = int.Parse(parts[0]);
                minor = int.Parse(parts[1]);
                build = int.Parse(parts[2]);
                revision = int.Parse(parts[3]);
                return true;
            }
            catch (Exception)
            {
                // Reached for a null string, a wrong part count, non-numeric text or overflow. Out
                // parameters must be assigned on this path too, so all four are zeroed.
                major = 0;
                minor = 0;
                build = 0;
                revision = 0;
                return false;
            }
        }

        internal static bool AdVersionsAreEqual(string versionString1, string versionString2)
        {
            int major1, major2, minor1, minor2, build1, build2, revision1, revision2;
            return AdTryParseVersionString(versionString1, out major1, out minor1, out build1, out revision1)
                && AdTryParseVersionString(versionString2, out major2, out minor2, out build2, out revision2)
                && (major1 == major2 && minor1 == minor2 && build1 == build2 && revision1 == revision2);
        }
        #endregion Version

        #region Static Dispose On Termination
        /// <summary>
        /// One generator shared by every instance; each instance's adGuid field initializer draws
        /// from it at construction.
        /// </summary>
        internal static Random AdRandom
        {
            get
            {
                return adRandom;
            }
        }

        /// <summary>
        /// Adds (add = true) or removes (add = false) an IDisposable that is Disposed when the last AuctionDashboard instance terminates. Adding fails and returns false when no instance is alive.
        /// </summary>
        internal static bool AdStaticDisposeOnTermination(IDisposable iDisposable, bool add)
        {
            if (iDisposable == null)
            {
                throw new NullReferenceException("AuctionDashboard.AdStaticDisposeOnTermination: iDisposable is null.");
            }

            lock (adStaticDisposeOnTermination)
            {
                if (add)
                {
                    // With no live owner nobody would ever dispose the item, so registration is
                    // refused. Unlike the per-instance AdDisposeOnTermination, the refused item is
                    // not disposed here and remains the caller's to dispose.
                    if (adStaticDisposeOnTerminationOwners.Count == 0)
                    {
                        return false;
                    }

                    // Contains uses Equals, so adding an item equal to one already registered
                    // changes nothing but still reports success.
                    if (!adStaticDisposeOnTermination.Contains(iDisposable))
                    {
                        adStaticDisposeOnTermination.Add(iDisposable);
                    }

                    return true;
                }

                // Removal never disposes the item and returns false whether or not the item was
                // registered.
                adStaticDisposeOnTermination.Remove(iDisposable);
                return false;
            }
        }

        /// <summary>
        /// Returns the registered IDisposable equal to the given one, or null.
        /// </summary>
        internal static IDisposable AdStaticDisposeOnTerminationFind(IDisposable iDisposable)
        {
            lock (adStaticDisposeOnTermination)
            {
                // IndexOf matches by Equals, so the object returned is the registered one. That
                // can be a different instance from the argument when the type overrides Equals.
                int index = adStaticDisposeOnTermination.IndexOf(iDisposable);
                if (index >= 0)
                {
                    return adStaticDisposeOnTermination[index];
                }

                return null;
            }
        }
        #endregion Static Dispose On Termination

        #region State Properties
        /// <summary>
        /// Random id assigned when the instance is constructed and printed by GetToString to tell
        /// instances apart in logs.
        /// </summary>
        internal int AdGUID
        {
            get
            {
                return adGuid;
            }
        }

        /// <summary>
        /// Becomes true in OnStartUp once the chart, if any, has been captured. It goes back to
        /// false only at the end of terminationImpl, after every registered disposable has been
        /// disposed.
        /// </summary>
        internal bool AdIsAlive
        {
            get
            {
                lock (ntLifeTimeLock)
                {
                    return adIsAlive;
                }
            }
        }

        /// <summary>
        /// False for a headless instance, once any chart handle is destroyed or the chart is
        /// disposed, or once termination begins. The UI check delegate of the typed state timers
        /// reads it.
        /// </summary>
        internal bool AdIsUiAlive
        {
            get
            {
                lock (ntLifeTimeLock)
                {
                    return !AdIsHeadlessInstance && !isUiDisposed;
                }
            }
        }

        /// <summary>
        /// True only from the end of OnStartUp's component initialization to the start of
        /// terminationImpl. The market data, bar, depth and Plot callbacks forward work only while
        /// it is true.
        /// </summary>
        internal bool AdIsInitialized
        {
            get
            {
                lock (ntLifeTimeLock)
                {
                    return adIsInitialized;
                }
            }
        }

        /// <summary>
        /// Stays true when OnStartUp finds no NinjaTrader ChartControl, in which case none of the
        /// chart components are created.
        /// </summary>
        internal bool AdIsHeadlessInstance { get; private set; }

        /// <summary>
        /// The thread that ran OnStartUp, captured for headless and chart instances alike and
        /// cleared by termination.
        /// </summary>
        internal Thread AdMainThread { get; private set; }

        /// <summary>
        /// The chart form's thread, captured inside the synchronous Invoke in OnStartUp; null for a
        /// headless instance.
        /// </summary>
        internal Thread AdUiThread { get; private set; }

        /// <summary>
        /// Stored only after the duplicate-instance check passes; null when headless, for an
        /// aborted startup and after termination.
        /// </summary>
        internal ChartControl AdChartControl { get; private set; }

        internal System.Windows.Forms.Panel AdChartPanel { get; private set; }

        internal Form AdChartForm { get; private set; }

        /// <summary>
        /// Always the primary series BarsArray[0], whichever series is currently being updated.
        /// </summary>
        internal Bars AdBars
        {
            get
            {
                return BarsArray[0];
            }
        }
        #endregion State Properties

        #region Public Methods            
        /// <summary>
        /// This allows a client to remove (add = false) and add (add = true) an IDisposable from/to this AuctionDashboardIndicator that will automatically be Disposed when this Indicator is no longer alive. In the case of adding, if this Indicator is not alive, the IDisposable is Disposed right away and false is returned.
        /// </summary>
        /// <param name="iDisposable">The IDisposable to add or remove.</param>
        /// <param name="add">If true, the IDisposable will be added to this AuctionDashboardIndicator. Otherwise, the IDisposable will be removed from this AuctionDashboardIndicator.</param>
        /// <returns>If true, then the IDisposable was added. If false, then the IDisposable was either removed or was never added because this AuctionDashboardIndicator is not alive.</returns>
        internal bool AdDisposeOnTermination(IDisposable iDisposable, bool add)
        {
            if (iDisposable == null)
            {
                throw new NullReferenceException("AuctionDashboard.AdDisposeOnTermination: iDisposable is null.");
            }

            lock (ntLifeTimeLock)
            {
                // Only a live instance that is not terminating accepts items. adIsAlive is set
                // early in OnStartUp, so components built there can register themselves. Anything
                // offered before OnStartUp or during termination is disposed at once.
                if (add && adIsAlive && !adIsTerminating)
                {
                    if (!adDisposeOnTermination.Contains(iDisposable))
                    {
                        adDisposeOnTermination.Add(iDisposable);
                    }

                    return true;
                }

                // A remove request and a refused add both reach this point, so removing an item
                // also disposes it.
                adDisposeOnTermination.Remove(iDisposable);
            }

            // Dispose runs after ntLifeTimeLock is released, so work done inside Dispose does not
            // run while the instance lock is held.
            iDisposable.Dispose();
            return false;
        }

        /// <summary>
        /// This allows a client to get and set arbitrary tags on this AuctionDashboardIndicator.
        /// </summary>
        /// <param name="key">The key for the tag.</param>
        /// <param name="value">If not null, the value is set as the tag. Otherwise, any existing tag is removed. The previous value is returned.</param>
        /// <returns>If this AuctionDashboardIndicator is not alive, returns null. Otherwise, the previous value is returned.</returns>
        internal object AdTag(object key, object value)
        {
            object previous;
            lock (ntLifeTimeLock)
            {
                // While the instance is not alive or is terminating, nothing is stored and null is
                // returned. disposeDisposables also clears every tag.
                if (adIsAlive && !adIsTerminating)
                {
                    // A null value removes an existing tag and returns the old value. Otherwise
                    // the key is set to value, and previous holds the old value, or null for a new
                    // key because TryGetValue sets the out value to its default.
                    if (adTags.TryGetValue(key, out previous) && (value == null))
                    {
                        adTags.Remove(key);
                        return previous;
                    }

                    adTags[key] = value;
                    return previous;
                }
            }

            return null;
        }

        /// <summary>
        /// This allows a client to read arbitrary tags on this AuctionDashboardIndicator.
        /// </summary>
        /// <param name="key">The key for the tag.</param>
        /// <returns>The tag.</returns>
        internal object AdTag(object key)
        {
            object tag;
            lock (ntLifeTimeLock)
            {
                // Reads are allowed in any lifecycle state, and a missing key gives null. The
                // dictionary throws ArgumentNullException for a null key here and in the setter
                // above.
                adTags.TryGetValue(key, out tag);
            }
            return tag;
        }
        #endregion //Public Methods

        #region Components
        internal TypedStateTimers AdTypedStateTimers
        {
            get
            {
                return adTypedStateTimers;
            }
        }

        internal AdClientDebugger AdClientDebugger
        {
            get
            {
                return adClientDebugger;
            }
        }

        internal AdSettings AdProps
        {
            get
            {
                return adProps;
            }
        }

        internal AdPlotElements AdPlots
        {
            get
            {
                return adPlots;
            }
        }

        /// <summary>
        /// AdEvents, AdMarketData, AdPropertyViews and AdNinjaScriptInterface are built in
        /// Initialize for every instance. The chart components listed between them are built in
        /// OnStartUp only when a chart exists. terminationImpl sets most of these properties back
        /// to null.
        /// </summary>
        internal AdEventManager AdEvents { get; private set; }

        internal AdMarketData AdMarketData { get; private set; }

        internal AdPropertyViews AdPropertyViews { get; private set; }

        internal AdShortcutKeys AdShortcutKeys { get; private set; }

        internal AdChartLayouManager AdChartLayouManager { get; private set; }

        internal AdDrawObjectManager AdDrawObjectManager { get; private set; }

        internal AdToolStripHelper AdToolStripHelper { get; private set; }

        internal AdActions AdActions { get; private set; }

        internal AdChart AdChart { get; private set; }

        internal AdTrueAuctionHistoryPlotter AdTrueAuctionHistoryPlotter { get; private set; }

        internal AdPriceZones AdPriceZones { get; private set; }

        internal AdChartLinker AdChartLinker { get; private set; }

        internal AdBarsComponent AdBarsComponent { get; private set; }

        internal AdCumDeltas AdCumDeltas { get; private set; }

        internal AdAlerts AdAlerts { get; private set; }

        internal AdPriceMarkers AdPriceMarkers { get; private set; }

        internal AdComposites AdComposites { get; private set; }

        internal AdSessionProfiles AdSessionProfiles { get; private set; }

        internal AdAuctionVisualizer AdAuctionVisualizer { get; private set; }

        internal AdOneClickChartTrading AdOneClickChartTrading { get; private set; }

        internal AdApvs AdApvs { get; private set; }

        internal AdStatusMessages AdStatusMessages { get; private set; }

        internal AdHelp AdHelp { get; private set; }

        internal AdNinjaScriptInterface AdNinjaScriptInterface { get; private set; }
        #endregion Components

        #region Typed State Timers Checks
        /// <summary>
        /// The typed state timers call this check before running work. Once the instance is not
        /// alive or is terminating, it returns false and sets disposeAll. Before OnStartUp sets
        /// adIsAlive, the answer is also false.
        /// </summary>
        bool adTypedStateTimersCheckInvokeAll(ref bool disposeAll)
        {
            lock (ntLifeTimeLock)
            {
                disposeAll = !adIsAlive || adIsTerminating;
            }

            return !disposeAll;
        }

        /// <summary>
        /// UI-side check, separate from the one above. It returns false and sets disposeAllUiOnly
        /// for a headless instance or once the UI is gone, so UI work can stop while non-UI work
        /// continues.
        /// </summary>
        bool adTypedStateTimersCheckInvokeUi(ref bool disposeAllUiOnly)
        {
            disposeAllUiOnly = !AdIsUiAlive;
            return !disposeAllUiOnly;
        }
        #endregion Typed State Timers Checks

        #region NinjaTrader Event Handlers
        /// <summary>
        /// AuctionDashboardIndicator is Initializing.
        /// </summary>
        protected override void Initialize()
        {
            // Disposes whatever an earlier Initialize registered and drops this instance from the
            // static owners before state is reset. A repeated Initialize therefore starts from an
            // empty disposal list instead of stacking a second set of components on the first.
            disposeDisposables();

            lock (ntLifeTimeLock)
            {
                // Every flag returns to its pre-startup value; only OnStartUp makes the instance
                // alive.
                adIsAlive = false;
                adIsInitialized = false;
                adIsTerminating = false;
                isUiDisposed = false;
                isAbortingMultipleInstance = false;

                // Assumed headless until OnStartUp finds a chart.
                AdIsHeadlessInstance = true;
                AdMainThread = null;
                AdUiThread = null;

                #region Typed State Timers: Check Invoke and Dispose
                // The timers call these delegates to decide whether to run work, and both read the
                // lifecycle flags reset just above.
                adTypedStateTimers.CheckInvokeAllDelegate = adTypedStateTimersCheckInvokeAll;
                adTypedStateTimers.CheckInvokeUiDelegate = adTypedStateTimersCheckInvokeUi;
                // Registered first, so disposeDisposables, which walks the list in insertion
                // order, disposes the timers before the other components.
                adDisposeOnTermination.Add(adTypedStateTimers);
                #endregion Typed State Timers: Check Invoke and Dispose

                #region AdClientDebugger
                // The debugger is initialized inside the lock before any component is built, so
                // the components created below can log through it.
                AdClientDebugger.Initialize(this);
                AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "Nt Event: Initialize()");
                #endregion AdClientDebugger

                #region AdSettings and AdPlotElements
                // Both objects come from field initializers and are only registered for disposal
                // here. adProps is initialized in OnStartUp for every instance, adPlots only when
                // a chart exists.
                adDisposeOnTermination.Add(adProps);
                adDisposeOnTermination.Add(adPlots);
                #endregion AdSettings and AdPlotElements

                #region AdTrading and AdOrders
                // Each of these components is registered for disposal as soon as it is built;
                // their Initialize calls wait until OnStartUp.
                AdEvents = new AdEventManager(this);
                adDisposeOnTermination.Add(AdEvents);
                #endregion AdTrading and AdOrders

                #region AdMarketData
                AdMarketData = new AdMarketData(this);
                adDisposeOnTermination.Add(AdMarketData);
                #endregion AdMarketData

                #region Enhanced PropertyGrid
                AdPropertyViews = new AdPropertyViews(this);
                adDisposeOnTermination.Add(AdPropertyViews);
                #endregion Enhanced PropertyGrid

                #region AdStrategyAssist and NinjaScript Interface
                AdNinjaScriptInterface = new AdNinjaScriptInterface(this);
                adDisposeOnTermination.Add(AdNinjaScriptInterface);
                #endregion AdStrategyAssist and NinjaScript Interface
            }

            // NinjaTrader indicator settings: updates on every tick instead of at bar close,
            // drawing as an overlay on the price panel, no data box output, and auto-scaling
            // through GetMinMaxValues below.
            CalculateOnBarClose = false;
            AllowRemovalOfDrawObjects = true;
            AutoScale = true;
            Displacement = 0;
            DisplayInDataBox = false;
            DrawOnPricePanel = true;
            MultiThreadSupport = true;
            Overlay = true;
            PriceTypeSupported = false;
            ScaleJustification = NinjaTrader.Gui.Chart.ScaleJustification.Right;
        }

        /// <summary>
        /// AuctionDashboardIndicator is starting up.
        /// </summary>
        protected override void OnStartUp()
        {
            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "Nt Event: OnStartUp(): Strategy=", Strategy, " ChartControl=", ChartControl, " Input=", Input, " Bars=", Bars);
            // Set again at startup, overriding any value assigned between construction and
            // OnStartUp, such as the copy made by AdStrategy.AuctionDashboard().
            CalculateOnBarClose = false;

            // Registers this instance as an owner of the static disposal list, which is what lets
            // AdStaticDisposeOnTermination accept items. This lock is released before
            // ntLifeTimeLock is taken, so the two are not held together here.
            lock (adStaticDisposeOnTermination)
            {
                // While the static list is still empty, this instance's debugger becomes the
                // handler for static log printing. disposeDisposables hands that role to the first
                // remaining owner when this instance goes.
                if (adStaticDisposeOnTermination.Count == 0)
                {
                    AdClientDebugger.SetStaticLoggerPrintHandler(this);
                }

                if (!adStaticDisposeOnTerminationOwners.Contains(this))
                {
                    adStaticDisposeOnTerminationOwners.Add(this);
                }
            }

            lock (ntLifeTimeLock)
            {
                // ResetDefaults is read from the current settings object, which SerSettings may
                // have replaced before startup. When it is set, that object is disposed and
                // swapped for a fresh default AdSettings, and the disposal list is updated so it
                // tracks the object now in use.
                if (adProps.ResetDefaults)
                {
                    adProps.Dispose();
                    adDisposeOnTermination.Remove(adProps);
                    adProps = new AdSettings();
                    adDisposeOnTermination.Add(adProps);
                }

                AdMainThread = Thread.CurrentThread;
                AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "Got AdMainThread: ", Thread.CurrentThread.ManagedThreadId, " ", Thread.CurrentThread.Name, ".");
            }

            #region Find Ui and Invoke onStartUpUi()
            if (ChartControl != null)  //this is NinjaTrader's chart control --- not to be confused with AdChartControl. This is not null, we are a Ui instance!
            {
                #region Find Ui and Invoke onStartUpUi()
                lock (ntLifeTimeLock)
                {
                    // From here on the instance counts as a chart instance, even if a step below
                    // aborts startup.
                    AdIsHeadlessInstance = false;
                }

                // Only a warning: the code below reaches the UI thread through Invoke and does not
                // depend on already running there.
                if (ChartControl.InvokeRequired)
                {
                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, "AuctionDashboard.OnStartUp: ChartControl is InvokeRequired! --- CurrentThread is not Ui Thread! ", Thread.CurrentThread.ManagedThreadId, " ", Thread.CurrentThread.Name, ".");
                }

                try
                {
                    // Invoke is synchronous, so this thread waits until the chart form's thread
                    // has run the delegate and AdUiThread is set. A null form, or a form whose
                    // handle does not exist, makes the call throw, which aborts startup below.
                    Form form = ChartControl.FindForm();
                    form.Invoke
                    (
                        (MethodInvoker)(() =>
                        {
                            try
                            {
                                // Reading Handle on a WinForms control creates the handle if
                                // needed. These checks only log, and their exceptions are trapped
                                // so the UI thread is still captured.
                                if (ChartControl.FindForm().Handle == default(System.IntPtr))
                                {
                                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, "AuctionDashboard.OnStartUp: ChartControl.FindForm().Handle is default.");
                                }

                                if (ChartControl.Handle == default(System.IntPtr))
                                {
                                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, "AuctionDashboard.OnStartUp: ChartControl.Handle is default.");
                                }

                                if (ChartControl.ChartPanel.Handle == default(System.IntPtr))
                                {
                                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, "AuctionDashboard.OnStartUp: ChartControl.ChartPanel.Handle is default.");
                                }
                            }
                            catch (Exception e)
                            {
                                AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Error, e, "Trapping exception while getting UI handles: ", e.Message);
                            }

                            // This delegate runs on the chart form's thread, so
                            // Thread.CurrentThread here is the UI thread.
                            lock (ntLifeTimeLock)
                            {
                                AdUiThread = Thread.CurrentThread;
                            }

                            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "Got AdUiThread: ", Thread.CurrentThread.ManagedThreadId, " ", Thread.CurrentThread.Name, ".");
                        })
                    );
                }
                catch (Exception e)
                {
                    // Startup stops before adIsAlive is set. terminationImpl marks the instance as
                    // terminating, so a later OnTermination returns at once.
                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Error, e, "Exception while getting UI Thread: Aborting OnStartUp. ChartControl.FindForm().Invoke threw: ", e.Message);
                    terminationImpl(); //This is the onTermination() path. i.e. NinjaTrader will not call OnTermination.
                    return;
                }

                #region Multiple Instance Removal
                // Scans the chart's indicators in order: the first AuctionDashboard found is the
                // master and has its abort flag cleared, and every later one is flagged to abort.
                // Example: with A, B and C on the chart, B's startup keeps A as master and flags B
                // and C, so B terminates and removes itself.
                bool multipleInstancesFound = false;
                AuctionDashboard firstIndicator = null;
                foreach (IndicatorBase indicator in ChartControl.Indicators)
                {
                    if (indicator is AuctionDashboard)
                    {
                        if (firstIndicator == null)
                        {
                            firstIndicator = (AuctionDashboard)indicator;

                            lock (firstIndicator.ntLifeTimeLock)
                            {
                                firstIndicator.isAbortingMultipleInstance = false;
                            }
                        }
                        else
                        {
                            multipleInstancesFound = true;

                            lock (ntLifeTimeLock)
                            {
                                ((AuctionDashboard)indicator).isAbortingMultipleInstance = true;
                            }
                        }
                    }
                }

                if (multipleInstancesFound && (Strategy == null)) //If this instance belongs to a Strategy, we don't notify.
                {
                    // BeginInvoke queues the message box on the UI thread and returns at once, so
                    // startup does not wait on the modal dialog.
                    Form form = ChartControl.FindForm();
                    form.BeginInvoke
                    (
                        (MethodInvoker)(() =>
                        {
                            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, "Multiple instances found: notifying user.");
                            SystemSounds.Exclamation.Play();
                            MessageBox.Show
                            (
                                owner: ChartControl.FindForm(),
                                text: AdResources.AuctionDashboard_RemovingMultipleInstances_Text,
                                caption: AdResources.AuctionDashboard_RemovingMultipleInstances_Caption,
                                buttons: MessageBoxButtons.OK,
                                icon: MessageBoxIcon.Error
                            );
                        })
                    );
                }

                if (isAbortingMultipleInstance == true) //This happens if there are multiple instances of the AuctionDashboard on one chart. The first is the master.
                {
                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Warning, "Multiple instances found: removing from ChartControl.");
                    terminationImpl(); //This is the onTermination() path. i.e. NinjaTrader will not call OnTermination.
                    // Removal from the chart is queued with BeginInvoke, so OnStartUp does not
                    // wait for it.
                    Form form = ChartControl.FindForm();
                    form.BeginInvoke
                    (
                        (MethodInvoker)(() =>
                        {
                            ChartControl.Remove(this);
                        })
                    );
                    // Returning here leaves adIsAlive false, so this instance never builds its
                    // components.
                    return;
                }
                #endregion Multiple Instance Removal

                // Captured only after the duplicate check, so an aborted instance never holds
                // chart references.
                lock (ntLifeTimeLock)
                {
                    AdChartControl = ChartControl;
                    AdChartPanel = ChartControl.ChartPanel;
                    AdChartForm = ChartControl.FindForm();
                    // The chart form becomes the UI control of the typed state timers.
                    adTypedStateTimers.UiControl = AdChartForm;
                }

                //Do not access this.ChartControl directly after here. Use AdChartControl.
                #endregion Find Ui and Invoke onStartUpUi()
            }
            else 
            {
                lock (ntLifeTimeLock)
                {
                    // Without a chart, isUiDisposed is set at once, so AdIsUiAlive is false and
                    // the UI timer check refuses UI work.
                    AdIsHeadlessInstance = true;
                    isUiDisposed = true;
                }
            }
            #endregion Find Ui and Invoke onStartUpUi()

            lock (ntLifeTimeLock)
            {
                // Marked alive before the components are built, while the lock is still held.
                // Monitor locks are re-entrant, so a component constructor on this thread can call
                // AdDisposeOnTermination, which requires adIsAlive.
                adIsAlive = true;

                if (!AdIsHeadlessInstance)
                {
                    #region Plots
                    // Plot elements are initialized only when there is a chart to draw on.
                    AdPlots.Initialize(this);
                    #endregion Plots

                    #region AdShortcutKeys
                    // Shortcut keys are registered for disposal like the core components. The
                    // layout manager is not in that list; terminationImpl disposes it explicitly.
                    AdShortcutKeys = new AdShortcutKeys(this);
                    adDisposeOnTermination.Add(AdShortcutKeys);
                    #endregion AdShortcutKeys

                    #region AdChartLayouManager
                    // The layout manager receives each chart component built below. A component is
                    // added as unmanaged or center UI, or placed in a top or bottom gutter or a
                    // left or right margin at an index.
                    AdChartLayouManager = new AdChartLayouManager(this);
                    #endregion AdChartLayouManager

                    #region AdDrawObjectManager
                    // Each chart component gets its priority constant from the Fields region,
                    // where the constants ascend from this one to helpPriority.
                    AdDrawObjectManager = new AdDrawObjectManager(this, drawObjectManagerPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdDrawObjectManager);
                    #endregion AdDrawObjectManager

                    #region AdToolStripHelper
                    AdToolStripHelper = new AdToolStripHelper(this, toolStripHelperPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdToolStripHelper);
                    #endregion AdToolStripHelper

                    #region AdActions
                    AdActions = new AdActions(this, actionsPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdActions);
                    #endregion AdActions

                    #region AdChart
                    AdChart = new AdChart(this, chartPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdChart);
                    #endregion AdChart

                    #region AdChartLinker
                    AdChartLinker = new AdChartLinker(this, chartLinkerPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdChartLinker);
                    #endregion AdChartLinker

                    #region AdTrueAuctionHistoryPlotter
                    AdTrueAuctionHistoryPlotter = new AdTrueAuctionHistoryPlotter(this, trueAuctionHistoryPlotterPriority);
                    AdChartLayouManager.AddCenterUiComponent(AdTrueAuctionHistoryPlotter);
                    #endregion AdTrueAuctionHistoryPlotter

                    #region AdPriceZones
                    AdPriceZones = new AdPriceZones(this, priceZonesPriority);
                    AdChartLayouManager.AddCenterUiComponent(AdPriceZones);
                    #endregion AdPriceZones

                    #region AdBarsComponent                    
                    AdBarsComponent = new AdBarsComponent(this, barsComponentPriority);
                    AdChartLayouManager.AddCenterUiComponent(AdBarsComponent);
                    #endregion AdBarsComponent

                    #region AdCumDeltas
                    // The second argument is the position within a gutter or margin. The bottom
                    // gutter gets cum deltas at 0 and composites at 2, and the right margin gets
                    // the auction visualizer at 0, alerts at 1 and price markers at 2.
                    AdCumDeltas = new AdCumDeltas(this, cumDeltasPriority);
                    AdChartLayouManager.AddBottomGutterComponent(AdCumDeltas, 0);
                    #endregion AdCumDeltas

                    #region AdComposites
                    AdComposites = new AdComposites(this, compositesPriority);
                    AdChartLayouManager.AddBottomGutterComponent(AdComposites, 2);
                    #endregion AdComposites

                    #region AdSessionProfiles
                    AdSessionProfiles = new AdSessionProfiles(this, sessionProfilesPriority);
                    AdChartLayouManager.AddLeftMarginComponent(AdSessionProfiles, 0);
                    #endregion AdSessionProfiles

                    #region AdApvs
                    AdApvs = new AdApvs(this, apvsPriority);
                    AdChartLayouManager.AddTopGutterComponent(AdApvs, 0);
                    #endregion AdApvs

                    #region AdAlerts
                    AdAlerts = new AdAlerts(this, alertsPriority);
                    AdChartLayouManager.AddRightMarginComponent(AdAlerts, 1);
                    #endregion AdAlerts

                    #region AdPriceMarkers
                    AdPriceMarkers = new AdPriceMarkers(this, priceMarkersPriority);
                    AdChartLayouManager.AddRightMarginComponent(AdPriceMarkers, 2);
                    #endregion AdPriceMarkers

                    #region AdAuctionVisualizer
                    AdAuctionVisualizer = new AdAuctionVisualizer(this, auctionVisualizerPriority);
                    AdChartLayouManager.AddRightMarginComponent(AdAuctionVisualizer, 0);
                    #endregion AdAuctionVisualizer

                    #region AdStatusMessages
                    AdStatusMessages = new AdStatusMessages(this, statusMessagesPriority);
                    AdChartLayouManager.AddCenterUiComponent(AdStatusMessages);
                    #endregion AdStatusMessages

                    #region AdOneClickChartTrading
                    // The trading and help components use the two largest priorities, just below
                    // int.MaxValue.
                    AdOneClickChartTrading = new AdOneClickChartTrading(this, oneClickChartTradingPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdOneClickChartTrading);
                    #endregion AdOneClickChartTrading

                    #region AdHelp
                    AdHelp = new AdHelp(this, helpPriority);
                    AdChartLayouManager.AddUnmanagedComponent(AdHelp);
                    #endregion AdHelp
                }
            }

            #region Initialize All
            // Initialization runs outside ntLifeTimeLock, and the core components go first for
            // every instance: settings, then events, then market data, then property views.
            AdProps.Initialize(this);
            AdEvents.Initialize();
            AdMarketData.Initialize();
            AdPropertyViews.Initialize();

            // The start-up and UI-disposed handlers are attached only after the layout and its
            // components have been initialized.
            if (!AdIsHeadlessInstance)
            {
                AdChartLayouManager.Initialize();   //This initializes all AdBaseComponent.
                AdShortcutKeys.Initialize();
                addUiStartUpHandlers();
                addUiDisposedHandlers();
            }
            #endregion Initialize All

            AdIndicator[] indicatorsCopy;
            AdStrategy[] strategiesCopy;
            // adIsInitialized is set and the deferred lists are emptied in one lock block. An
            // AddAdIndicator or AddAdStrategy call therefore either lands in a list before it is
            // copied or sees adIsInitialized true and forwards directly, so no queued item is
            // lost.
            lock (ntLifeTimeLock)
            {
                adIsInitialized = true;
                indicatorsCopy = adIndicators.ToArray();
                adIndicators.Clear();
                strategiesCopy = adStrategies.ToArray();
                adStrategies.Clear();
            }

            #region Task: AdNinjaScriptInterface
            // The copied items are handed to the NinjaScript interface after the lock is released.
            AdNinjaScriptInterface.Initialize();
            AdNinjaScriptInterface.AddAdIndicators(indicatorsCopy);
            AdNinjaScriptInterface.AddAdStrategies(strategiesCopy);
            #endregion Task

            // Listeners hear of initialization only after the components and the queued items are
            // in place.
            AdEvents.InvokeEvent<AdEventArgsState>(this, new AdEventArgs(AdEventArgsState.Initialized));

            #region Back Fill
            // Schedules a callback on the UI through the typed state timers, which also consult
            // the check delegates set in Initialize. The callback re-checks AdIsInitialized
            // because termination can happen before it runs.
            AdTypedStateTimers.InvokeAndDisposeOnUi<object>(2500, null, (TypedStateTimers.StateRef<object> s) =>
                {
                    if (AdIsInitialized)
                    {
                        AdMarketData.AdBackFillHub.BackFill(5, AdBackFillHub.BackFillType.Historical);
                    }
                }
            );
            #endregion Back Fill
        }

        /// <summary>
        /// This is used internally to defer initialization of the AuctionDashboard's graph objects until after OnStartUp() is called --- i.e. when we are fully Initialized. AdIndicators do not get OnStartUp() called, so if they are constructed before AuctionDashboard's OnStratUp() is called, they would be initialized too soon.
        /// </summary>
        /// <param name="adIndicator"></param>
        internal void AddAdIndicator(AdIndicator adIndicator)
        {
            lock (ntLifeTimeLock)
            {
                if (adIsInitialized) //No need to defer the initializing of the AdDrawObjects. We can add them as soon as we get here. 
                {
                    AdNinjaScriptInterface.AddAdIndicators(adIndicator);
                }
                else if(!adIndicators.Contains(adIndicator))  //OnStartUp() has not been called. Defer initializing the AdDrawObjects. IndicatorBase instances are constructed within the context of the DrawObject.IndicatorRender. This makes tracing an exception difficult. We defer the launching of the AdDrawObjects until after out OnStartUp() is called.
                {
                    // Contains keeps repeated calls before startup from queuing the same indicator
                    // twice.
                    adIndicators.Add(adIndicator);
                }
            }
        }

        /// <summary>
        /// This is used internally to defer initialization of the AuctionDashboard's graph objects until after OnStartUp() is called --- i.e. when we are fully Initialized. AdStrategies do not get OnStartUp() called, so if they are constructed before AuctionDashboard's OnStratUp() is called, they would be initialized too soon.
        /// </summary>
        /// <param name="adStrategy"></param>
        internal void AddAdStrategy(AdStrategy adStrategy)
        {
            lock (ntLifeTimeLock)
            {
                if (adIsInitialized) //No need to defer the initializing of the AdDrawObjects. We can add them as soon as we get here.
                {
                    AdNinjaScriptInterface.AddAdStrategies(adStrategy);
                }
                else if(!adStrategies.Contains(adStrategy)) //OnStartUp() has not been called. Defer initializing the AdDrawObjects. IndicatorBase instances are constructed within the context of the DrawObject.IndicatorRender. This makes tracing an exception difficult. We defer the launching of the AdDrawObjects until after out OnStartUp() is called.
                {
                    // The same duplicate guard as for indicators; OnStartUp flushes this queue
                    // into the NinjaScript interface.
                    adStrategies.Add(adStrategy);
                }
            }
        }

        #region AddUiStartUpHandlers
        /// <summary>
        /// Shows a waiting-for-tick-data message in the chart center and subscribes three handlers.
        /// The first one to see data removes the message and unsubscribes all three through
        /// removeUiStartUpHandlers.
        /// </summary>
        void addUiStartUpHandlers()
        {
            // If a first tick already exists there is nothing to wait for, and no message is
            // shown. This check uses the market data tree lock, which is released before
            // ntLifeTimeLock is taken.
            lock (AdMarketData.MarketDataTreeLock)
            {
                if (AdMarketData.SessionData.FirstTickAllSesions != null)
                {
                    return;
                }
            }

            lock (ntLifeTimeLock)
            {
                // The message and the three subscriptions are set up under ntLifeTimeLock, the
                // same lock removeUiStartUpHandlers takes. A handler firing on another thread
                // therefore cannot unsubscribe before all three are attached.
                AdStatusMessages.EnqueueCenterStatusMessage(ntLifeTimeLock, AdResources.AuctionDashboard_WaitingForTickData_Text);
                AdMarketData.AdBackFillHub.PropertyChanged += handleWaitingForTickDataBackFilling;
                AdEvents.MarketDataEvent += handleWaitingForTickDataNewBar;
                AdMarketData.SessionData.BackFilled += handleWaitingForTickDataBackFilled;
            }
        }

        void handleWaitingForTickDataBackFilling(object sender, AdPropertyChangedEventArgs e)
        {
            // Only the IsBackFilling property change is acted on, and only once a first tick
            // exists. Other changes, and back fills that found no tick, leave the message up.
            if (e.State == "IsBackFilling") //Latest AdBackFillHub.
            {
                lock (AdMarketData.MarketDataTreeLock)
                {
                    if (AdMarketData.SessionData.FirstTickAllSesions == null)
                    {
                        return;
                    }
                }

                lock (ntLifeTimeLock)
                {
                    // Termination sets AdStatusMessages to null, so a late event must not assume
                    // it still exists.
                    if (AdStatusMessages != null)
                    {
                        AdStatusMessages.RemoveCenterStatusMessage(ntLifeTimeLock);
                    }
                }

                removeUiStartUpHandlers();
            }
        }

        void handleWaitingForTickDataNewBar(object sender, AdMarketDataEventArgs e)
        {
            // A new bar removes the message whatever the session data holds.
            if (e.State == AdMarketDataEventArgsState.NewBar)
            {
                lock (ntLifeTimeLock)
                {
                    if (AdStatusMessages != null)
                    {
                        AdStatusMessages.RemoveCenterStatusMessage(ntLifeTimeLock);
                    }
                }

                removeUiStartUpHandlers();
            }
        }

        /// <summary>
        /// Completion of the session back fill removes the message unconditionally.
        /// </summary>
        void handleWaitingForTickDataBackFilled(object sender, EventArgs e)
        {
            lock (ntLifeTimeLock)
            {
                if (AdStatusMessages != null)
                {
                    AdStatusMessages.RemoveCenterStatusMessage(ntLifeTimeLock);
                }
            }

            removeUiStartUpHandlers();
        }
        #endregion AddUiStartUpHandlers

        #region RemoveUiStartUpHandlers
        /// <summary>
        /// Safe to call repeatedly and from termination: unsubscribing a handler that is not
        /// attached does nothing, and the null checks cover components already cleared.
        /// </summary>
        void removeUiStartUpHandlers()
        {
            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AuctionDashboard.removeUiStartUpHandlers(): LifeTime=" + LifeTime);

            lock (ntLifeTimeLock)
            {
                if (AdMarketData != null) 
                {
                    if (AdMarketData.AdBackFillHub != null) 
                    {
                        AdMarketData.AdBackFillHub.PropertyChanged -= handleWaitingForTickDataBackFilling;
                    }

                    if (AdMarketData.SessionData != null) 
                    {
                        AdMarketData.SessionData.BackFilled -= handleWaitingForTickDataBackFilled;
                    }
                }

                if (AdEvents != null)
                {
                    AdEvents.MarketDataEvent -= handleWaitingForTickDataNewBar;
                }
            }
        }
        #endregion RemoveUiStartUpHandlers

        #region AddUiDisposedHandlers
        /// <summary>
        /// Handle destruction or disposal of the chart control, its panel or its form, six events
        /// in all, each triggers termination.
        /// </summary>
        void addUiDisposedHandlers()
        {
            lock (ntLifeTimeLock)
            {
                AdChartControl.HandleDestroyed += handleUiDisposed;
                AdChartPanel.HandleDestroyed += handleUiDisposed;
                AdChartForm.HandleDestroyed += handleUiDisposed;
                AdChartControl.Disposed += handleUiDisposed;
                AdChartPanel.Disposed += handleUiDisposed;
                AdChartForm.Disposed += handleUiDisposed;
            }
        }

        /// <summary>
        /// Several of these events can fire for one window close. The adIsTerminating guard in
        /// terminationImpl turns every call after the first into a no-op.
        /// </summary>
        void handleUiDisposed(object sender, EventArgs e)
        {
            lock (ntLifeTimeLock)
            {
                // Set before terminating so the UI timer check stops UI work at once.
                isUiDisposed = true;
            }

            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AuctionDashboard.handleUiDisposed(", e, "). Will Terminate.");
            terminationImpl();
        }
        #endregion AddUiDisposedHandlers

        #region RemoveUiDisposedHandlers
        /// <summary>
        /// The null checks matter because a headless instance, or one aborted before capturing the
        /// chart, never stored these references.
        /// </summary>
        void removeUiDisposedHandlers()
        {
            lock (ntLifeTimeLock)
            {
                if (AdChartControl != null)
                {
                    AdChartControl.HandleDestroyed -= handleUiDisposed;
                    AdChartControl.Disposed -= handleUiDisposed;
                }

                if (AdChartPanel != null)
                {
                    AdChartPanel.HandleDestroyed -= handleUiDisposed;
                    AdChartPanel.Disposed -= handleUiDisposed;
                }

                if (AdChartForm != null)
                {
                    AdChartForm.HandleDestroyed -= handleUiDisposed;
                    AdChartForm.Disposed -= handleUiDisposed;
                }
            }
        }
        #endregion RemoveUiDisposedHandlers

        /// <summary>
        /// AuctionDashboardIndicator is changing its LifeTime status.
        /// </summary>
        protected override void OnLifeTimeStatus()
        {
            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "Nt Event: OnLifeTimeStatus(): LifeTime=", LifeTime, " Strategy=", Strategy); 
            // Removal from the chart is handled as termination; other lifetime changes are only
            // logged.
            if (LifeTime == LifeTimeStatus.Removed)
            {
                AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "OnLifeTimeStatus: Will Terminate.");
                terminationImpl();
            }
        }

        /// <summary>
        /// AuctionDashboardIndicator is terminating.
        /// </summary>
        protected override void OnTermination()
        {
            AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "Nt Event: OnTermination(): Will Terminate. LifeTime=", LifeTime, " Strategy=", Strategy);
            // The same path as removal and UI disposal, and whichever arrives first does the work.
            terminationImpl();
        }

        /// <summary>
        /// The single teardown path, and its order matters. Flags are set first so the callbacks,
        /// AdTag and AdDisposeOnTermination stop taking work. Handlers are then detached and the
        /// layout manager and every registered disposable are disposed. Only then are adIsAlive and
        /// the component references cleared.
        /// </summary>
        void terminationImpl()
        {
            lock (ntLifeTimeLock)
            {
                if(adIsTerminating) //Make sure we get called only once.
                {
                    return;
                }

                adIsTerminating = true;
                // Clearing adIsInitialized before any disposal makes OnMarketData, OnMarketDepth,
                // OnBarUpdate and Plot stop forwarding to components that are about to be
                // disposed.
                adIsInitialized = false;
                isUiDisposed = true;
            }

            removeUiDisposedHandlers();
            removeUiStartUpHandlers();

            // Null for a headless instance and for a startup that aborted before the components
            // were built.
            if (AdChartLayouManager != null)
            {
                AdChartLayouManager.Dispose();
            }

            // Also gives up this instance's share of the static disposal list.
            disposeDisposables();

            lock (ntLifeTimeLock)
            {
                // adIsAlive goes false only after disposal. During disposal,
                // AdDisposeOnTermination already refuses new items because adIsTerminating is set.
                adIsAlive = false;
                AdMainThread = null;
                AdUiThread = null;

                AdEvents = null;
                AdActions = null;
                AdMarketData = null;
                AdToolStripHelper = null;
                AdShortcutKeys = null;

                AdChartLayouManager = null;
                AdChart = null;
                AdStatusMessages = null;

                AdApvs = null;
                AdAuctionVisualizer = null;
                AdSessionProfiles = null;
                AdBarsComponent = null;
                AdCumDeltas = null;
                AdComposites = null;
                AdPriceMarkers = null;
                AdAlerts = null;
                AdDrawObjectManager = null;

                AdPropertyViews = null;

                AdChartLinker = null;
                AdChartControl = null;
                AdChartPanel = null;
                AdChartForm = null;
            }
        }

        /// <summary>
        /// Private method for disposing the AdDisposeOnTermination object or objects.
        /// </summary>
        void disposeDisposables()
        {
            // The list is copied and cleared under the lock, then disposed outside it in
            // registration order. An exception from one Dispose is logged and the rest still run.
            IDisposable[] disposables;
            lock (ntLifeTimeLock)
            {
                // Tags are cleared with the disposables, so AdTag reads return null afterwards.
                adTags.Clear();
                disposables = adDisposeOnTermination.ToArray();
                adDisposeOnTermination.Clear();
            }

            foreach (IDisposable id in disposables)
            {
                try
                {
                    id.Dispose();
                }
                catch (Exception e)
                {
                    AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, e, "AdDisposeOnTermination.Dispose: Caught exception Disposing: ", id.ToString());
                }
            }

            disposables = new IDisposable[0]; //Don't dispose again below.

            // The last owner to leave disposes the static list; otherwise the first remaining
            // owner becomes master and takes the static logging role. Example: with owners A, B,
            // C, when A goes B becomes master; after C and then B go, B finds no owners left and
            // disposes the static items.
            AuctionDashboard masterInstance;
            lock (adStaticDisposeOnTermination)
            {
                adStaticDisposeOnTerminationOwners.Remove(this);
                if (adStaticDisposeOnTerminationOwners.Count == 0)
                {
                    masterInstance = null;
                    disposables = adStaticDisposeOnTermination.ToArray();
                    adStaticDisposeOnTermination.Clear();
                }
                else
                {
                    masterInstance = adStaticDisposeOnTerminationOwners[0];
                }
            }

            if(masterInstance == null) //I am the master instance.
            {
                // Static debugger state is released only by the last instance, while this
                // instance's own debugger is disposed at the end in both cases.
                AdClientDebugger.DisposeStatic();
                AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdStaticDisposeOnTermination will Dispose. Count=", disposables.Length);

                foreach (IDisposable id in disposables)
                {
                    try
                    {
                        id.Dispose();
                    }
                    catch (Exception e)
                    {
                        AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, e, "AdStaticDisposeOnTermination.Dispose: Caught exception Disposing: ", id.ToString());
                    }
                }
            }
            else //Somebody else is the master AuctionDashboard instance now. Set its ClientDebugger to be the static LoggerPrintHandler.
            {
                AdClientDebugger.SetStaticLoggerPrintHandler(masterInstance);
            }

            // Runs for master and non-master alike. Initialize calls
            // AdClientDebugger.Initialize(this) after disposeDisposables, so a repeated Initialize
            // gets a working debugger again.
            AdClientDebugger.Dispose();
        }
        #endregion NinjaTrader Event Handlers

        #region Backtest Mode: OnBarUpdate()
        /// <summary>
        /// AuctionDashboardIndicator update is coming.
        /// </summary>
        protected override void OnBarUpdate() //We do not call MarketDataPump.OnBarUpdate() for historical bars.
        {
            // Both checks are needed: before OnStartUp finishes or once termination begins,
            // AdMarketData may be uninitialized, disposed or null.
            if (AdIsInitialized && !Historical)
            {
                AdMarketData.AdMarketDataPump.OnBarUpdate();
            }
        }
        #endregion Backtest Mode: OnBarUpdate()

        #region Real Time Mode: OnMarketData(MarketDataEventArgs)
        /// <summary>
        /// Tick update is coming.
        /// </summary>
        /// <param name="evt"></param>
        protected override void OnMarketData(MarketDataEventArgs evt)
        {
            // Every tick goes to the market data pump once the instance is initialized. Ticks that
            // arrive earlier are dropped, not queued.
            if (AdIsInitialized)
            {
                AdMarketData.AdMarketDataPump.OnMarketData(evt);
            }
        }
        #endregion Real Time Mode: OnMarketData(MarketDataEventArgs)

        #region Level II Market Data Mode: OnMarketDepth(MarketDepthEventArgs)
        /// <summary>
        /// Market Depth update is coming.
        /// </summary>
        /// <param name="evt"></param>
        protected override void OnMarketDepth(MarketDepthEventArgs evt)
        {
            // Depth updates follow the same rule: dropped until initialization and after
            // termination begins.
            if (AdIsInitialized)
            {
                AdMarketData.AdMarketDataPump.OnMarketDepth(evt);
            }
        }
        #endregion Level II Market Data Mode: OnMarketDepth(MarketDepthEventArgs)

        #region AutoScaler
        /// <summary>
        /// This method is called when the chart is being locked and AutoScale is in effect. It is used to resize the vertical scaling based on the values returned.
        /// </summary>
        /// <param name="chartControl">The context ChartControl.</param>
        /// <param name="min">The minimum value to scale.</param>
        /// <param name="max">The maximum value to scale.</param>
        public override void GetMinMaxValues(ChartControl chartControl, ref double min, ref double max)
        {
            try
            {
                // The incoming min and max are replaced, because both calls assign them as out
                // parameters. If the auto scaler throws, default limits based on TickSize are used
                // and the exception is logged in debug mode only.
                AdChart.AdAutoScaler.GetMinMaxValuesFor(this, out min, out max);
            }
            catch (Exception e)
            {
                AdChart.AdAutoScaler.GetDefaultMinMax(out min, out max, TickSize);
                AdClientDebugger.MarketDataLogger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Warning, e, "AuctionDashboard.GetMinMaxFromBars: caught exception. Returning defaults: min=", min, ", max=", max, ".");
            }
        } 
        #endregion AutoScaler

        #region Plotting
        /// <summary>
        /// Plot
        /// </summary>
        /// <param name="graphics">The graphics object to plot with.</param>
        /// <param name="bounds">The bounds of the graphics object to plot in.</param>
        /// <param name="min">Scale minimum.</param>
        /// <param name="max">Scale maximum.</param>
        public override void Plot(Graphics graphics, System.Drawing.Rectangle bounds, double min, double max)
        {
            // A plot area under 20 pixels in either dimension is skipped: a 300 by 15 area draws
            // nothing, a 20 by 20 area draws.
            if ((bounds.Height < 20) || (bounds.Width < 20)) //Don't draw if window is tiny.
            {
                return;
            }
            
            lock (ntLifeTimeLock)
            {
                if (!adIsInitialized)
                {
                    return;
                }

                // FirstRealTimePlot is raised once per instance, on the first plot after the
                // lifetime reaches RealTime. The flag flips under the lock, so concurrent plots
                // cannot raise it twice, and the event is posted with BeginInvokeOnUi instead of
                // firing inside Plot.
                if(firstRealTimePlot && (LifeTime == LifeTimeStatus.RealTime))
                {
                    firstRealTimePlot = false;

                    AdEvents.BeginInvokeOnUi(() => {AdEvents.InvokeEvent<AdEventArgsState>(this, new AdEventArgs(AdEventArgsState.FirstRealTimePlot));});
                }
            }
            
            // Drawing runs outside ntLifeTimeLock and is delegated entirely to the layout manager.
            AdChartLayouManager.Plot(graphics, bounds, min, max);
        } 
        #endregion Plotting

        #region On-Chart Settings
        /// <summary>
        /// Shown in the indicator's property grid and converted through AdSettingsConverter.
        /// </summary>
        [Category("A. Auction Dashboard™ On-Chart Settings")]
        [Description("If this is set to true, then when this chart loads, Auction Dashboard will reset all settings made on the chart, such as Filter Size, Strategy Settings, etc. --- even if this chart is loaded from a Chart Template or saved Workspace. Otherwise any saved settings will be restored. Default is false.")]
        [TypeConverter(typeof(AdSettingsConverter))]
        [NinjaTrader.Gui.Design.DisplayName("Reset On-Chart Settings To Defaults")]
        public AdSettings SerSettings
        {
            get
            {
                // Returns the live settings object, so whatever is read reflects the current
                // state.
                AdClientDebugger.Logger.Print(ManagedLogger.LogLevel.Debug, "AuctionDashboard.SerSettings.get: AdIsInitialized=", AdIsInitialized, ", AdIsAlive=", AdIsAlive, ", adIsTerminating=", adIsTerminating, ", LifeTime=", LifeTime, ", adProps=", adProps);
                AdSettings ret; 

                lock (ntLifeTimeLock)
                {
                    ret= adProps;
                }

                return ret;
            }
            set
            {
                lock (ntLifeTimeLock)
                {
                    // Once the instance is alive, assignments are only logged and ignored. The
                    // settings object can be replaced only before OnStartUp makes the instance
                    // alive.
                    if (adIsAlive)
                    {
                        AdClientDebugger.Logger.Print(ManagedLogger.LogLevel.Warning, "AuctionDashboard.SerSettings.set: AdIsAlive. AdIsInitialized=", adIsInitialized, ", AdIsAlive=", adIsAlive, ", adIsTerminating=", adIsTerminating, ", LifeTime=", LifeTime, ", value=", value);
                        return;
                    }

                    if (value == null)
                    {
                        AdClientDebugger.Logger.Print(ManagedLogger.LogLevel.Warning, "AuctionDashboard.SerSettings.set: value is not AdSettings. AdIsInitialized=", adIsInitialized, ", AdIsAlive=", adIsAlive, ", adIsTerminating=", adIsTerminating, ", LifeTime=", LifeTime, ", value=", value);
                        return;
                    }

                    AdClientDebugger.Logger.Print(ManagedLogger.LogLevel.Debug, "AuctionDashboard.SerSettings.set: AdIsInitialized=", adIsInitialized, ", AdIsAlive=", adIsAlive, ", adIsTerminating=", adIsTerminating, ", LifeTime=", LifeTime, ", value=", value);
                    if (value.IsDesignTime)  //Cannot change IndicatorBase instance. But can change its copied properties.
                    {
                        // Only the ResetDefaults flag is copied from a design-time object. Any
                        // other object replaces adProps outright, and OnStartUp then swaps it for
                        // defaults if its own ResetDefaults is true.
                        adProps.ResetDefaults = value.ResetDefaults;
                    }
                    else
                    {
                        adProps = value;
                    }
                }
            }
        } 
        #endregion On-Chart Settings

        #region String Methods
        /// <summary>
        /// Serializes this object's persisted readable properties.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string; the diagnostic text comes from GetToString.
            return "";
        }

        /// <summary>
        /// Used to serialize this object's non-persisted readable properties.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string GetToString
        {
            get
            {
                // Falls back to the base Bars when AdBars is null, both for the currency check and
                // for the printed bars.
                return "AuctionDashboard["
                    + "GUID=" + AdGUID
                    + ",Version=" + AdVersionString
                    + ",AdIsHeadlessInstance=" + AdIsHeadlessInstance
                    + (Strategy != null ? ",Strategy=" + Strategy : "")
                    + ",IsCurrency=" + BarsUtil.IsCurrencyInstrumentType(AdBars != null ? AdBars : Bars)
                    + ",Bars=" + (AdBars != null ? AdBars : Bars)
                    + "]";
            }
        }
        #endregion String Methods

        #region Fields
        /// <summary>
        /// Priorities passed to the chart components' constructors in OnStartUp. They ascend from
        /// the draw object manager to help, with the bars component at zero in the middle. The last
        /// two sit just below int.MaxValue: one-click trading is 200 below it and help is 100 below
        /// it.
        /// </summary>
        const int drawObjectManagerPriority = -160000000;
        const int toolStripHelperPriority = -150000000;
        const int actionsPriority = -140000000;
        const int chartPriority = -130000000;
        const int chartLinkerPriority = -120000000;
        const int trueAuctionHistoryPlotterPriority = -110000000;
        const int priceZonesPriority = -100000000;
        const int barsComponentPriority = 0;
        const int cumDeltasPriority = 100000000;
        const int compositesPriority = 110000000;
        const int sessionProfilesPriority = 120000000;
        const int apvsPriority = 130000000;
        const int alertsPriority = 140000000;
        const int priceMarkersPriority = 150000000;
        const int auctionVisualizerPriority = 160000000;
        const int statusMessagesPriority = 170000000;
        const int oneClickChartTradingPriority = 2147483447;
        const int helpPriority = 2147483547;

        bool adIsAlive;
        bool adIsInitialized;
        /// <summary>
        /// adIsTerminating is reset only by Initialize, which is what lets terminationImpl run just
        /// once per startup.
        /// </summary>
        bool adIsTerminating;
        bool isUiDisposed;
        bool isAbortingMultipleInstance;

        /// <summary>
        /// Guards this instance's lifecycle flags, component references, disposal list, tags and
        /// deferred lists.
        /// </summary>
        object ntLifeTimeLock = new object();
        /// <summary>
        /// A field initializer, so each instance draws its id at construction from the shared
        /// static generator.
        /// </summary>
        int adGuid = AdRandom.Next();
        /// <summary>
        /// Cleared by Plot after the first real-time plot and never set back.
        /// </summary>
        bool firstRealTimePlot = true;
        /// <summary>
        /// Disposed in insertion order by disposeDisposables, then cleared.
        /// </summary>
        List<IDisposable> adDisposeOnTermination = new List<IDisposable>();
        Dictionary<object, object> adTags = new Dictionary<object, object>();
        TypedStateTimers adTypedStateTimers = new TypedStateTimers(5);
        AdClientDebugger adClientDebugger = new AdClientDebugger();
        AdSettings adProps = new AdSettings();
        AdPlotElements adPlots = new AdPlotElements();
        /// <summary>
        /// Holds items passed to AddAdIndicator and AddAdStrategy before startup finishes;
        /// OnStartUp empties both lists into the NinjaScript interface.
        /// </summary>
        List<AdIndicator> adIndicators = new List<AdIndicator>(1);
        List<AdStrategy> adStrategies = new List<AdStrategy>(1);

        static readonly string adVersionString = "1.6.0.169";
        static readonly DateTime adVersionDate = new DateTime(2016, 5, 21);
        static readonly Random adRandom = new Random();
        /// <summary>
        /// Process-wide items disposed when the last owner terminates. This list object is also the
        /// lock for both static lists.
        /// </summary>
        static readonly List<IDisposable> adStaticDisposeOnTermination = new List<IDisposable>();
        /// <summary>
        /// Instances that have run OnStartUp and not yet left through disposeDisposables; the first
        /// entry acts as master.
        /// </summary>
        static readonly List<AuctionDashboard> adStaticDisposeOnTerminationOwners = new List<AuctionDashboard>();
        #endregion Fields
    }
}

#region NinjaScript generated code. Neither change nor remove.
// NinjaTrader 7 appends this to "partial class Strategy"; against the stand-in it goes to the project's own Strategy subclass,
// which Add()s the indicator itself. The stand-in calculates an indicator on the strategy's bars, so there is one input to cache for.
namespace Com.AuctionDashboard.NinjaScript
{
    public abstract partial class AdStrategy
    {
        /// <summary>
        /// Holds the single indicator this strategy creates.
        /// </summary>
        private NinjaTrader.Indicator.AuctionDashboard cacheAuctionDashboard = null;

        /// <summary>
        /// The Auction Dashboard™ indicator. See www.chart-addon.example for more.
        /// </summary>
        /// <returns></returns>
        public NinjaTrader.Indicator.AuctionDashboard AuctionDashboard()
        {
            // Every call after the first returns the same instance, so the strategy never builds a
            // second dashboard, and CalculateOnBarClose is copied only when the instance is
            // created.
            if (cacheAuctionDashboard != null)
                return cacheAuctionDashboard;

            NinjaTrader.Indicator.AuctionDashboard indicator = new NinjaTrader.Indicator.AuctionDashboard();
            indicator.CalculateOnBarClose = CalculateOnBarClose;
            cacheAuctionDashboard = indicator;
            return indicator;
        }
    }
}
#endregion
