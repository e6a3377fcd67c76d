/*
 * Formats and filters diagnostic messages, then hands each finished string to OnLog or OnPrint,
 * which subclasses override to write it out. Log and Print drop Debug and DebugVerbose messages
 * unless the matching flag is set. They build the text in one shared StringBuilder under the lock,
 * then either output it at once or, after SetupTimer, queue it. In queued mode the first message
 * arms a timer whose ticks drain the queue; a tick that finds the queue empty stops the timer.
 * DisposeTimer leaves queued mode and flushes whatever is still waiting, on the calling thread.
 */
namespace Com.CalriNo.Util {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// A managed logger that supports logging and printing. Messages are logged or printed following the format
    /// {PrependAll}{Message}[ [Exception: {Exception}]], where the exception text is appended last when specified.
    /// Printed messages with a LogLevel of Warning or Error are additionally prepended with "[LogLevel] " while
    /// PrependWarningAlertErrorOnPrint is true.
    /// Debug messages are dropped unless the logger is in debug mode, and DebugVerbose messages are dropped unless
    /// the logger is in verbose debug mode.
    /// </summary>
    public abstract class ManagedLogger : IDisposable {
        /// <summary>
        /// True between SetupTimer and DisposeTimer, and decides whether messages are queued or
        /// output at once.
        /// </summary>
        private bool useQueue;
        private int timerInterval;
        private TypedStateTimers.StateRef<object> msgTimer;
        /// <summary>
        /// Tracks whether the timer is armed, so only the first message after an idle spell re-arms
        /// it.
        /// </summary>
        private bool timerIsRunning;
        /// <summary>
        /// Guards the queue, the timer state and the shared StringBuilder. OnLog and OnPrint are
        /// called while it is held, in both modes.
        /// </summary>
        private Object ThreadLock = new Object();

        private bool prependWarningAlertError = true;
        /// <summary>
        /// Reused for every message, so getLogMsg and getPrintMsg must only be called while
        /// ThreadLock is held.
        /// </summary>
        private StringBuilder msg = new StringBuilder();

        private class QueuedMessage {
            internal String Msg;
            internal LogLevel LogLevel;
            internal bool IsLog;
            internal QueuedMessage(String msg, LogLevel logLevel, bool isLog) {
                this.Msg = msg;
                this.LogLevel = logLevel;
                this.IsLog = isLog;
            }
        };
        private Queue<QueuedMessage> msgQueue = new Queue<QueuedMessage>();
        private TypedStateTimers msgTimers = new TypedStateTimers(1);

        /// <summary>
        /// Logger levels.
        /// </summary>
        public enum LogLevel { 
            /// <summary>
            /// Order matters, because getPrintMsg tags any level above Information, which means
            /// Warning and Error.
            /// </summary>
            DebugVerbose, Debug, Information, Warning, Error
        };

        internal ManagedLogger(bool isDebug, bool isDebugVerbose, String prependAll) {
            this.IsDebugVerbose = isDebugVerbose;
            this.IsDebug = isDebug;
            // A null prefix becomes empty, so the formatters can append it unconditionally.
            this.PrependAll = prependAll != null ? prependAll : "";
        }

        /// <summary>
        /// Disposes the message timer, flushing any queued messages.
        /// </summary>
        public virtual void Dispose() { 
            this.DisposeTimer();
        }

        internal void SetupTimer(int timerInterval) {
            lock(this.ThreadLock) {
                // A second call while already queued returns early, so the first interval stays in
                // force.
                if(this.useQueue) { return; }
                this.useQueue = true;
                this.timerInterval = timerInterval;
                if (this.msgTimer != null) { this.msgTimer.Dispose(); }
                this.msgTimer = this.msgTimers.Create<object>(null, this.onTimerTick);
                // Both due time and period are Timeout.Infinite, so the timer is idle until
                // enqueueMsg calls Change on it.
                this.msgTimer.Start(Timeout.Infinite, Timeout.Infinite);
                this.timerIsRunning = false;
            }
        }

        /// <summary>
        /// Disposes the message timer.
        /// </summary>
        public void DisposeTimer() {
            lock(this.ThreadLock) {
                if (!this.useQueue) {
                    return;
                }
                this.useQueue = false;
                this.timerIsRunning = false;
                if (this.msgTimer != null) { this.msgTimer.Dispose(); }
                this.msgTimer = null;
                // Messages still waiting are output here on the caller's thread, so nothing queued
                // is lost when queueing stops.
                this.dequeueMsgs();
            }
        }

        private void enqueueMsg(QueuedMessage msg) {
            this.msgQueue.Enqueue(msg);
            // With an interval of 500, the first tick comes 55 ms after the first queued message
            // and then every 500 ms. Each tick writes everything queued so far.
            if (!this.timerIsRunning) {
                msgTimer.Timer.Change(55, this.timerInterval);
                this.timerIsRunning = true;
            }
        }

        private void onTimerTick(Object state) {
            lock(this.ThreadLock) {
                // A tick that was waiting on the lock while DisposeTimer ran finds the timer null
                // and stops here; DisposeTimer has already flushed the queue.
                if (this.msgTimer == null) { return; }
                if (this.msgQueue.Count == 0) {
                    // An empty tick parks the timer so an idle logger stops waking, and the next
                    // enqueueMsg re-arms it.
                    this.msgTimer.Timer.Change(Timeout.Infinite, Timeout.Infinite);
                    this.timerIsRunning = false;
                } else {
                    this.dequeueMsgs();
                }
            }
        }

        private void dequeueMsgs() {
            // Messages come out in the order they were queued, with log and print entries
            // interleaved as they were called.
            while (this.msgQueue.Count > 0) {
                QueuedMessage queuedMsg = this.msgQueue.Dequeue();
                if (queuedMsg.IsLog) { this.OnLog(queuedMsg.Msg, queuedMsg.LogLevel); }
                else { this.OnPrint(queuedMsg.Msg, queuedMsg.LogLevel); }
            }
        }

        internal bool TimerIsSetup { get { lock(this.ThreadLock) { return this.useQueue; } } }
        
        internal bool IsDebugVerbose { get; private set; }

        internal bool IsDebug { get; private set; }

        internal String PrependAll { get; private set; }

        /// <summary>
        /// If true and Print is called, all messages with a LogLevel of Warning or Error
        /// will be prepended as follows: [LogLevel] 
        /// This property has no effect on messages that Log().
        /// </summary>
        internal bool PrependWarningAlertErrorOnPrint {
            get { lock(this.ThreadLock) { return this.prependWarningAlertError; } }
            set {
                lock(this.ThreadLock) { this.prependWarningAlertError = value; } 
            }
        }
        
        private String getLogMsg(Exception ex, params object[] message) {
            // With PrependAll "AD: " and message parts "x=", 5, the result is "AD: x=5". An
            // exception appends " [Exception: ", its ToString text and "]".
            this.msg.Remove(0, this.msg.Length).Append(this.PrependAll);
            for(int i = 0; i < message.Length; i++) { this.msg.Append(message[i]);  }
            if (ex != null) { this.msg.Append(" [Exception: ").Append(ex.ToString()).Append("]"); }
            return this.msg.ToString();
        }

        private String getPrintMsg(LogLevel logLevel, Exception ex, params object[] message) {
            this.msg.Remove(0, this.msg.Length).Append(this.PrependAll);
            // With the same prefix, Print(Warning, null, "x=", 5) gives "AD: [Warning] x=5", while
            // Information and lower levels get no tag.
            if(this.prependWarningAlertError && logLevel > LogLevel.Information) { this.msg.Append("[").Append(Enum.GetName(typeof(LogLevel), logLevel)).Append("] "); }
            for(int i = 0; i < message.Length; i++) { this.msg.Append(message[i]);  }
            if (ex != null) { this.msg.Append(" [Exception: ").Append(ex.ToString()).Append("]"); }
            return this.msg.ToString();            
        }

        /// <summary>
        /// Shared logger whose OnLog and OnPrint are the empty base versions, so messages are
        /// formatted but never output.
        /// </summary>
        internal static readonly ManagedLogger NoOpLogger = new NoOpLoggerImpl();

        internal interface Source {
            void ExchangeManagedLogger(ManagedLogger managedLogger);
        }

        internal void Log(LogLevel logLevel, Exception ex, params object[] message) {
            // The two filters are independent, so DebugVerbose passes when IsDebugVerbose is set
            // even if IsDebug is not. Filtering happens before the lock, so dropped messages are
            // never formatted.
            if (logLevel == LogLevel.Debug && !this.IsDebug) { return; }
            if (logLevel == LogLevel.DebugVerbose && !this.IsDebugVerbose) { return; }
            lock(this.ThreadLock) {
                // The text is built at call time, so in queued mode only the OnLog call is
                // deferred to a timer tick.
                if (this.useQueue) this.enqueueMsg(new QueuedMessage(this.getLogMsg(ex, message), logLevel, true));
                else this.OnLog(this.getLogMsg(ex, message), logLevel);
            }
        }

        internal void Log(LogLevel logLevel, params object[] message) {
            this.Log(logLevel, null, message);
        }

        /// <summary>
        /// Does nothing.  Descendants override this to output the log message passed.
        /// </summary>
        protected virtual void OnLog(String message, LogLevel logLevel) { }

        internal void Print(LogLevel logLevel, Exception ex, params object[] message) {
            if (logLevel == LogLevel.Debug && !this.IsDebug) return;
            if (logLevel == LogLevel.DebugVerbose && !this.IsDebugVerbose) return;
            lock(this.ThreadLock) {
                // Because the tag is decided here, changing PrependWarningAlertErrorOnPrint later
                // does not alter messages already queued.
                if (this.useQueue) this.enqueueMsg(new QueuedMessage(this.getPrintMsg(logLevel, ex, message), logLevel, false));
                else this.OnPrint(this.getPrintMsg(logLevel, ex, message), logLevel);
            }
        }

        internal void Print(LogLevel logLevel, params object[] message) {
            this.Print(logLevel, null, message);
        }


        /// <summary>
        /// Does nothing.  Descendants override this to output the print message passed.
        /// </summary>
        protected virtual void OnPrint(String message, LogLevel logLevel) { }

        internal void LogAndPrint(LogLevel logLevel, Exception ex, params object[] message) {
            this.Log(logLevel, ex, message);
            this.Print(logLevel, ex, message);
        }
        internal void LogAndPrint(LogLevel logLevel, params object[] message) {
            this.Log(logLevel, null, message);
            this.Print(logLevel, null, message);
        }
        /// <summary>
        /// The message is logged subject to the level filters, but it is printed only when IsDebug
        /// is set, whatever its level.
        /// </summary>
        internal void LogAndPrintIfDebug(LogLevel logLevel, Exception ex, params object[] message) {
            this.Log(logLevel, ex, message);
            if (!this.IsDebug) {
                return;
            }
            this.Print(logLevel, ex, message);
        }
        internal void LogAndPrintIfDebug(LogLevel logLevel, params object[] message) {
            this.Log(logLevel, null, message);
            if (!this.IsDebug) {
                return;
            }
            this.Print(logLevel, null, message);
        }
        private class NoOpLoggerImpl : ManagedLogger {
            internal NoOpLoggerImpl() : base(false, false, "") { }
        }
    }

    
}
