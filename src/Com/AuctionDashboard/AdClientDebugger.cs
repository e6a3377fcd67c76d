using System;
using System.Collections.Generic;
using System.Text;

using NinjaTrader.Cbi;
using Com.CalriNo.Util;


namespace Com.AuctionDashboard
{
    internal class AdClientDebugger : IDisposable
    {

        internal static readonly string DEBUG = "DEBUG";
        internal static readonly string DEBUG_VERBOSE = "DEBUG_VERBOSE";
        internal static readonly string DEBUG_MARKETDATA = "DEBUG_MARKETDATA";
        internal static readonly string DEBUG_UI = "DEBUG_UI";
        internal static readonly string DEBUG_PERFORMANCE = "DEBUG_PERFORMANCE";
        internal static readonly string DEBUG_TEMPLATE_LOGGERS = "DEBUG_TEMPLATE_LOGGERS";
        internal static readonly string DEBUG_STATIC = "DEBUG_STATIC";

        /// <summary>
        /// Locking object for this instance of AdClientDebugger.
        /// </summary>
        private object ThreadLock = new object();

        internal bool IsInitialized { get; private set; }

        private bool debugVerbose = false;
        private bool debugTemplateLoggers = false;

        /// <summary>
        /// Locking object for static variables of AdClientDebugger. This class has public static properties / methods, which are only rarely called.
        /// To save memory space, all locking is done on this single object, instead of one lock object per static variable.
        /// </summary>
        private static object StaticLock = new object();
        private static AdStaticLogger staticLogger = new AdStaticLogger(false, false);
        /// <summary>
        /// Refers to the ManagedLogger shared by all instances of AdClientDebugger.
        /// </summary>
        internal static ManagedLogger StaticLogger
        {
            // Read under the lock because Initialize can swap the instance.
            get { lock (StaticLock) { return staticLogger; } }
        }
        internal ManagedLogger Logger { get; private set; }
        internal ManagedLogger MarketDataLogger { get; private set; }
        internal ManagedLogger UiLogger { get; private set; }
        internal ManagedLogger PerformanceLogger { get; private set; }
        internal List<string> ServiceOptions
        {
            // Returns a copy, so callers cannot change the list that Initialize rebuilds.
            get { lock (ThreadLock) { return new List<string>(serviceOptions); } }
        }

        internal static void SetStaticLoggerPrintHandler(NinjaTrader.Indicator.AuctionDashboard printHandler)
        {
            lock (StaticLock)
                staticLogger.SetPrintHandler(printHandler);
        }

        internal static ManagedLogger CreateNewLoggerFromTemplate(ManagedLogger logger, string componentPrepend)
        {
            // Also throws for null and for NoOpLogger, so this fails if called before Initialize
            // has installed the AdLogger instances.
            if (! (logger is AdLogger))
                throw new ArgumentException("AdClientDebugger.CreateNewLoggerFromTemplate: the given Logger is not an AdClientDebugger Logger: " + logger, "logger");
            return ((AdLogger)logger).Create(componentPrepend);
        }

        private class AdLogger : ManagedLogger
        {
            internal NinjaTrader.Indicator.AuctionDashboard Ad;
            internal int indent;

            internal static AdLogger Create(NinjaTrader.Indicator.AuctionDashboard ad, bool isDebug, bool isDebugVerbose, int indent, string componentPrepend)
            {
                // The prefix is one tab per indent level, then the AD GUID, then the optional
                // component. For example, indent 2 with "Ui" gives "\t\t[AD.<guid>].Ui - ".
                StringBuilder prependAll = new StringBuilder();
                for (int i = 0; i < indent; i++)
                    prependAll.Append("\t");
                prependAll.Append("[AD.").Append(ad.AdGUID).Append("]");
                if (!string.IsNullOrEmpty(componentPrepend))
                    prependAll.Append(".").Append(componentPrepend);
                prependAll.Append(" - ");

                return new AdLogger(ad, isDebug, isDebugVerbose, prependAll.ToString(), indent);
            }
            private AdLogger(NinjaTrader.Indicator.AuctionDashboard ad, bool isDebug, bool isDebugVerbose, string prependAll, int indent)
                : base(isDebug, isDebugVerbose, prependAll)
            {
                Ad = ad;
                this.indent = indent;
            }
            /// <summary>
            /// Derived loggers take their debug level from the debugTemplateLoggers option, not
            /// from this template's own flags. They are verbose only when template loggers are in
            /// debug and DEBUG_VERBOSE is set. They keep the template's indent.
            /// </summary>
            internal AdLogger Create(string componentPrepend)
            {
                // Locked on the owning debugger because this reads its option flags and adds to
                // its shared list.
                lock (Ad.AdClientDebugger.ThreadLock)
                {
                    AdLogger l = Create(Ad, Ad.AdClientDebugger.debugTemplateLoggers,
                        Ad.AdClientDebugger.debugTemplateLoggers && Ad.AdClientDebugger.debugVerbose,
                        indent, componentPrepend);
                    Ad.AdClientDebugger.loggersFromTemplate.Add(l);
                    return l;
                }
            }
            protected override void OnLog(string message, LogLevel logLevel)
            {
                // Any level other than Error or Warning is mapped to Information.
                Ad.Log(message, (logLevel == LogLevel.Error) ? NinjaTrader.Cbi.LogLevel.Error
                    : (logLevel == LogLevel.Warning) ? NinjaTrader.Cbi.LogLevel.Warning : NinjaTrader.Cbi.LogLevel.Information);
            }
            protected override void OnPrint(string message, LogLevel logLevel)
            {
                Ad.Print(message);
            }
        }


        private class AdStaticLogger : ManagedLogger
        {
            /// <summary>
            /// Static, so the handler is shared by every AdStaticLogger. The instance that
            /// Initialize creates keeps the handler set earlier, and DisposeStatic clears it for
            /// all of them.
            /// </summary>
            static NinjaTrader.Indicator.AuctionDashboard PrintHandler;

            internal AdStaticLogger(bool isDebug, bool isDebugVerbose)
                : base(isDebug, isDebugVerbose, "[Ad.Static] - ")
            { }
            internal void SetPrintHandler(NinjaTrader.Indicator.AuctionDashboard printHandler)
            {
                // Although the static logger is used to print messages to the NinjaTrader log,
                // you do not want to use Print() to print to the "Output Tab" window because
                // For one, it refers to a ctx.Bars property. And Print() adds the Date component, increasing log time.
                // So here, I set the Ad object reference to call Ad.Print(message) in OnPrint().

                lock (StaticLock)
                    PrintHandler = printHandler;
            }
            internal bool IsPrintHandlerSet { get { lock (StaticLock) return PrintHandler != null; } }
            protected override void OnLog(string message, LogLevel logLevel)
            {
                LogEventArgs.ProcessEventArgs(new LogEventArgs(message, (logLevel == LogLevel.Error) ? NinjaTrader.Cbi.LogLevel.Error
                    : (logLevel == LogLevel.Warning) ? NinjaTrader.Cbi.LogLevel.Warning : NinjaTrader.Cbi.LogLevel.Information));
            }
            protected override void OnPrint(string message, LogLevel logLevel)
            {
                // Prints are dropped while no handler is set.
                lock (StaticLock)
                    if (PrintHandler != null)
                        PrintHandler.Print(message);
            }
        }

        public override string ToString()
        {
            return GetType().Name + " [Logger.IsDebug=" + Logger.IsDebug + ", MarketDataLogger.IsDebug=" + MarketDataLogger.IsDebug
                + ", UiLogger.IsDebug=" + UiLogger.IsDebug + ", PerformanceLogger.IsDebug=" + PerformanceLogger.IsDebug + ", StaticLogger.IsDebug=" + StaticLogger.IsDebug
                + ", IsDebugVerbose=" + debugVerbose + "]";
        }
        internal AdClientDebugger()
        {
            lock (ThreadLock)
            {
                // Loggers start as NoOpLogger, so calls before Initialize or after Dispose do
                // nothing instead of hitting null.
                Logger = ManagedLogger.NoOpLogger;
                MarketDataLogger = ManagedLogger.NoOpLogger;
                UiLogger = ManagedLogger.NoOpLogger;
                PerformanceLogger = ManagedLogger.NoOpLogger;
            }
        }
        internal void Initialize(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            lock (ThreadLock)
            {
                // Dispose of existing instance if already initialized:
                Dispose();

                bool isDebug = false;
                bool isDebugMarketData = false;
                bool isDebugUi = false;
                bool isDebugPerformance = false;
                bool isDebugStatic = false;

                debugTemplateLoggers = false;

                // Look for debug flag in Ninjatrader service options:
                serviceOptions = AdPlatformHub.GetServiceOptions();

                // Turn to uppercase:
                string[] originals = serviceOptions.ToArray();
                serviceOptions.Clear();
                foreach (string option in originals)
                    serviceOptions.Add(option.ToUpperInvariant());

                // Set the debug options based on the service options:
                if (serviceOptions.Contains(DEBUG))
                {
                    isDebug = true;
                    isDebugMarketData = true;
                    isDebugUi = true;
                    isDebugPerformance = true;
                    debugTemplateLoggers = true;
                    isDebugStatic = true;
                }
                // Runs after the DEBUG check, so a "-" option switches its logger off wherever it
                // appears in the list. Without DEBUG every flag is already false and the "-"
                // options change nothing. DEBUG_VERBOSE is matched exactly and sets only the
                // verbose flag, which has an effect only on loggers that are already in debug.
                foreach (string s in serviceOptions)
                {
                    if (s.Equals("-" + DEBUG_MARKETDATA))
                        isDebugMarketData = false;
                    else if (s.Equals("-" + DEBUG_UI))
                        isDebugUi = false;
                    else if (s.Equals("-" + DEBUG_PERFORMANCE))
                        isDebugPerformance = false;
                    else if (s.Equals("-" + DEBUG_TEMPLATE_LOGGERS))
                        debugTemplateLoggers = false;
                    else if (s.Equals("-" + DEBUG_STATIC))
                        isDebugStatic = false;
                    else if (s.Equals(DEBUG_VERBOSE))
                        debugVerbose = true;
                }

                // The indents 0 to 3 offset each component's output by tabs.
                Logger = AdLogger.Create(ad, isDebug, isDebug && debugVerbose, 0, null);
                MarketDataLogger = AdLogger.Create(ad, isDebugMarketData, isDebugMarketData && debugVerbose, 1, "MarketData");
                UiLogger = AdLogger.Create(ad, isDebugUi, isDebugUi && debugVerbose, 2, "Ui");
                PerformanceLogger = AdLogger.Create(ad, isDebugPerformance, isDebugPerformance && debugVerbose, 3, "Performance");
                // The static logger is replaced here but keeps the static print handler. Lock
                // order is ThreadLock, then StaticLock.
                lock (StaticLock)
                    staticLogger = new AdStaticLogger(isDebugStatic, isDebugStatic && debugVerbose);

                // Finally, log which options were set:
                Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Information, "AdClientDebugger.Initialize(). ", ToString());

                // All debugger options initialized and debugger ready to be used.
                IsInitialized = true;
            } // End mutex
        }
        public void Dispose()
        {
            lock (ThreadLock)
            {
                if (IsInitialized == false)
                    return;
                IsInitialized = false;

                Logger.Dispose();
                MarketDataLogger.Dispose();
                UiLogger.Dispose();
                PerformanceLogger.Dispose();

                // Callers that read a logger property after Dispose get NoOpLogger rather than a
                // disposed logger.
                Logger = ManagedLogger.NoOpLogger;
                MarketDataLogger = ManagedLogger.NoOpLogger;
                UiLogger = ManagedLogger.NoOpLogger;
                PerformanceLogger = ManagedLogger.NoOpLogger;
            }
        }

        /// <summary>
        /// Used to dispose of StaticLogger.
        /// </summary>
        public static void DisposeStatic()
        {
            lock (StaticLock)
            {
                staticLogger.Dispose();
                staticLogger.SetPrintHandler(null);
            }
        }

        /// <summary>
        /// <para>List of logger objects that were initialized with a logger from Template.</para>
        /// <para>This is needed in order to force the logging level of all loggers initialized
        /// with the template logger.</para>
        /// </summary>
        private List<AdLogger> loggersFromTemplate = new List<AdLogger>(5);

        /// <summary>
        /// <para>Service options set in Ninjatrader, which also included a list of debug options.
        /// for this Indicator instance.</para>
        /// </summary>
        private List<string> serviceOptions = new List<string>(0);
    }
}
