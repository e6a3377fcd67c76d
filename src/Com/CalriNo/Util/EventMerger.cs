using System;
using System.Threading;

namespace Com.CalriNo.Util
{
    /*
     * An EventMerger collects calls to a specified In-Order Single-Instance Action (i.e. there's always either never or exactly one instance of eventAction running at any time) and calls it to handle the events in a collected order.
     * Each call of the Update() method increases a count; the first call starts the internal timer (a System.Threading.Timer) with a delay of MaxDelayMsecs.
     * When the timer ticks it is stopped and the eventAction is called.
     * In this way each Update() call triggers the eventAction once some time after it's been called.
     * To compensate for an overload of events (eventAction takes longer to handle than the average event rate) EventMerger has a second feature.
     * If max count is reached (MaxMergeCount, at least 2) the timer ticks without delay and calls eventAction.
     * Additionally if count is max each following Update() call updates the timer so that it ticks immediatly.
     * If the timer ticks while eventAction is still running, eventAction is called once more right after it has finished.
     * A special feature is triggered by a call of the UpdateNow() method.
     * This call immediatly simulates a reached max count and thus lets the timer tick without delay, thus triggering eventAction.
     */

    /// <summary>
    /// All members of EventMerger are guarded by a lock.
    /// The eventAction is invoked outside of that lock from a timer thread.
    /// </summary>
    internal class EventMerger : IDisposable
    {
        #region ThreadSafe Constructor and Properties
        private System.Threading.Timer timer;
        private Action eventAction;
        private int maxMergeCount;
        private int maxDelayMsecs;
        private int mergeCount;
        private bool isDisposed;
        private bool actionIsRunning;
        private bool timerTickedWhileRunning;
        private object ThreadLock = new Object();

        /// <summary>
        /// Construct a merger with the MaxMergeCount, MaxDelayMsecs and EventAction given.
        /// </summary>
        /// <param name="maxMergeCount">Desired maximum number of merged events. If less than 2 it's set to 2.</param>
        /// <param name="maxDelayMsecs">Maximum delay until merged events are delivered. If less than 1 it's set to 1.</param>
        /// <param name="eventAction">Action previously merged events are delivered to.</param>
        internal EventMerger(int maxMergeCount, int maxDelayMsecs, Action eventAction)
        {
            // Assigned first so a null action throws before a timer is created.
            this.EventAction = eventAction;
            // No timer exists yet. The setter leaves it untouched only because mergeCount and
            // maxMergeCount are both 0 here, which counts as already reached.
            this.MaxMergeCount = maxMergeCount;
            this.MaxDelayMsecs = maxDelayMsecs;
            // Created disarmed; the first Update arms it.
            this.timer = new System.Threading.Timer(timer_Tick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Dispose this EventMerger.
        /// </summary>
        public void Dispose()
        {
            lock (ThreadLock)
            {
                if (isDisposed) return;

                timer.Change(Timeout.Infinite, Timeout.Infinite);
                timer.Dispose();
                timer = null;
                eventAction = null;
                isDisposed = true;
            }
        }

        /// <summary>
        /// Test if this EventMerger is alreadty disposed or not.
        /// </summary>
        private bool IsDisposed
        {
            get
            {
                bool result;
                lock (ThreadLock)
                {
                    result = isDisposed;
                }
                return result;
            }
        }

        /// <summary>
        /// Desired number of merged events until collected events are delivered regardless of timing.
        /// If this is set to less than 2 then it's set to 2.
        /// </summary>
        internal int MaxMergeCount
        {
            get
            {
                int result;
                lock (ThreadLock)
                {
                    result = maxMergeCount;
                }
                return result;
            }
            set
            {
                lock (ThreadLock)
                {
                    bool savedReachedCount = (mergeCount >= maxMergeCount);
                    // At least 2 so the first Update always waits: Update tests mergeCount == 1
                    // before the limit.
                    maxMergeCount = Math.Max(2, value);
                    // Only a change that newly reaches the limit fires at once.
                    if (!savedReachedCount && (mergeCount >= maxMergeCount)) timer.Change(0, maxDelayMsecs);
                }
            }
        }

        /// <summary>
        /// Maximum time this EventMerger spends collecting events (and until this time has elapsed the collected events are delivered).
        /// If this is set to less than 1 is set to 1.
        /// </summary>
        internal int MaxDelayMsecs
        {
            get
            {
                int result;
                lock (ThreadLock)
                {
                    result = maxDelayMsecs;
                }
                return result;
            }
            set
            {
                lock (ThreadLock)
                {
                    maxDelayMsecs = Math.Max(1, value);
                }
            }
        }

        /// <summary>
        /// Action to be called by the merger to deliver the merged events.
        /// </summary>
        internal Action EventAction
        {
            get
            {
                Action result;
                lock (ThreadLock)
                {
                    result = eventAction;
                }
                return result;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("EventAction", "EventMerger: EventAction may not be null.");
                lock (ThreadLock)
                {
                    eventAction = value;
                }
            }
        }
        #endregion ========================================================

        /// <summary>
        /// Account an event, so for the first event the tick timer gets started.
        /// If UpdateCount reaches max the timer gets triggered without delay,
        /// and if UpdateCount is max all later Update() calls update the timer to trigger without delay too..
        /// </summary>
        internal void Update()
        {
            lock (ThreadLock)
            {
                if (isDisposed) return;

                ++mergeCount;
                if (mergeCount == 1)
                {
                    // The period is only a fallback, because every tick disarms the timer first.
                    timer.Change(maxDelayMsecs, maxDelayMsecs);
                }
                else if (mergeCount >= maxMergeCount)
                {
                    timer.Change(0, maxDelayMsecs);
                }
            }
        }

        /// <summary>
        /// Account that the merged event has a high priority.
        /// So the next time the timer times out the eventAction will be called - regardless of the timing.
        /// </summary>
        internal void UpdateNow()
        {
            lock (ThreadLock)
            {
                if (isDisposed) return;

                // The count stays at max, so further Update calls also fire immediately until the
                // next tick resets it.
                mergeCount = maxMergeCount;
                timer.Change(0, maxDelayMsecs);
            }
        }

        /// <summary>
        /// (Only) when some events are merged - so when the event timer is running - stop delaying.
        /// This means trigger the eventAction ASAP.
        /// </summary>
        internal void Flush()
        {
            lock (ThreadLock)
            {
                // Unlike UpdateNow, nothing is scheduled when no event was collected.
                if(!isDisposed && mergeCount != 0)
                {
                    mergeCount = maxMergeCount;
                    timer.Change(0, maxDelayMsecs);
                }
            }
        }

        /// <summary>
        /// Clear outputs pending: the timer is stopped and the merged events are discarded.
        /// </summary>
        internal void Clear()
        {
            lock(ThreadLock)
            {
                if (isDisposed) return;

                timer.Change(Timeout.Infinite, Timeout.Infinite);
                mergeCount = 0;
                // Cleared so a running action does not re-arm the timer when it ends.
                timerTickedWhileRunning = false;
            }
        }

        private void timer_Tick(object state)
        {
            Action action;
            lock (ThreadLock)
            {
                if (isDisposed) return;

                // Disarm first so the periodic signal cannot call in again while the action runs.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
                // A follow-up tick passes even with mergeCount 0, because timerTickedWhileRunning
                // is still set from the deferred tick.
                if ((mergeCount == 0) && !timerTickedWhileRunning) return;
                // Reset before the action starts, so events arriving during it begin a new count
                // and a new delay.
                mergeCount = 0;

                if (actionIsRunning)
                {
                    // System.Threading.Timer may run callbacks on several pool threads at once.
                    // This flag keeps at most one action running and records a single follow-up
                    // call, however many ticks arrive meanwhile.
                    timerTickedWhileRunning = true;
                    return;
                }

                timerTickedWhileRunning = false;
                actionIsRunning = true;
                // Captured under the lock because Dispose sets eventAction to null.
                action = eventAction;
            }

            
            try
            {
                // Called outside the lock so the action can call Update and other members without
                // blocking them.
                action();
            }
            finally
            {
                // Runs even when the action throws, so actionIsRunning is always cleared; the
                // exception itself still propagates on the timer thread.
                lock (ThreadLock)
                {
                    actionIsRunning = false;
                    // Dispose sets timer to null while an action may still be running, hence the
                    // isDisposed check. Due 0 with no period gives exactly one immediate follow-up
                    // tick.
                    if (timerTickedWhileRunning && !isDisposed) timer.Change(0, Timeout.Infinite);
                }
            }
        }

    }
}
