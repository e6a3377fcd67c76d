using System;
using System.Collections.Generic;
using System.Threading;

namespace Com.CalriNo.Util {

	/// <summary>
	/// Provides a mechanism for merging inputs to an event and calling the event
	/// handler only in specific time intervals or when a set number of 
	/// events are received during the time interval.
	/// A typical uses is when a rapid series of events may come in, but it
	/// has been determined that the processing response to the event is best
	/// done at a maximum rate no more frequent than once per time interval.
	/// This class allows methods required the event to fire to be called
	/// the full allowed number of times but the event handling method
	/// is only called in a time controlled way.
	/// </summary>
	internal class EventMergers : IDisposable {

		#region Private Support
		List<EventMerger> eventMergers;
		bool isInitialized = false;
		bool isDisposed = false;
		/// <summary>
		/// Merger objects take their own locks while this one is held (DisposeAllEventMergers),
		/// never the other way round.
		/// </summary>
		object ThreadLock = new object(); // Protects update and CheckInvokeDelegate; synchronizes all threads
		/// <summary>
		/// Counts timer callbacks currently inside timer_Tick, across all mergers.
		/// </summary>
		int runningThreadCount = 0;
		int runningThreadCountPeak = 0;

		private void ThreadStart() {
			lock (ThreadLock) {
				runningThreadCount++;
				runningThreadCountPeak = Math.Max(runningThreadCountPeak, runningThreadCount);
			}
		}

		private void ThreadExit() {
			lock (ThreadLock) {
				runningThreadCount--;
			}
		}

		private void RemoveEventMerger(EventMerger eventMerger) {
			lock (ThreadLock) {
				eventMergers.Remove(eventMerger);
			}
		}

		/// <summary>
		/// The delegate is read under the lock but called outside it, so user code never runs while
		/// ThreadLock is held.
		/// </summary>
		private bool CheckInvokeEventMerger() {
			CheckInvoke invoker;
			lock (ThreadLock) {
				if (!isInitialized || isDisposed) {
					return false;
				}
				invoker = CheckInvokeDelegate;
			}
			if (invoker != null) {
				bool disposeAll = false;
				// A plain false skips only this firing. With disposeAll set, every merger is
				// disposed, including the one whose tick is calling.
				if (!invoker(ref disposeAll)) {
					if (disposeAll) {
						DisposeAllEventMergers();
					}
					return false;
				}
			}
			return true;
		}

		#endregion

		#region Public interface
		/// <summary>
		/// Create an EventMergers object to be used when creating a new individual IEventMerger.
		/// An unlimited number of IEventMergers may be created using one EventMergers
		/// object; each IEventMerger creates its own Timer object.
		/// </summary>
		/// <param name="initialCapacity">The number of EventMerger objects for which to initialize the list's estimated capacity</param>
		/// <param name="initializeNow">Set true to immediately initiallize and allow creation of EventMerger objects</param>
		internal EventMergers(int initialCapacity, bool initializeNow) {
			eventMergers = new List<EventMerger>(initialCapacity);
			// Until initialized, ticks still reset the pending count but skip the action, so
			// updates arriving before Initialize are lost.
			isInitialized = initializeNow;
		}

		/// <summary>
		/// Used by the EventMergers object to complete its initialization.
		/// Call this method once appropriate order-of-initialization conditions
		/// are met.
		/// </summary>
		internal void Initialize() {
			lock (ThreadLock) {
				isInitialized = true;
			}
		}

		/// <summary>
		/// Returns true if this EventMergers object is initialized; otherwise
		/// returns false if the Initialize method has not yet been called.
		/// </summary>
		internal bool IsInitialized {
			get {
				lock (ThreadLock) {
					return isInitialized;
				}
			}
		}

		/// <summary>
		/// Returns the current number of running threads.
		/// </summary>
		internal int RunningThreadCount {
			get {
				lock (ThreadLock) {
					return runningThreadCount;
				}
			}
		}

		/// <summary>
		/// Returns the peak value of the running thread count.
		/// </summary>
		internal int RunningThreadCountPeak {
			get {
				lock (ThreadLock) {
					return runningThreadCountPeak;
				}
			}
		}

		/// <summary>
		/// Sets the peak running thread count to the current value of the running 
		/// thread count so that the value returned by the RunningThreadCountPeak
		/// property tracks higher values only.
		/// </summary>
		internal void ResetRunningThreadCountPeak() {
			lock (ThreadLock) {
				runningThreadCountPeak = runningThreadCount;
			}
		}


		internal delegate bool CheckInvoke(ref bool disposeAll);
		/// <summary>
		/// Used to callback to an external event just before the IEventMerger
		/// calls its EventAction.
		/// If this callback returns false the EventAction will not be called:
		/// the given conditions 
		/// are no longer valid. The callback may also set disposeAll; if true
		/// then all EventMerger objects created by this EventMergers object will be disposed.
		/// This callback will be called on the Timer thread context.
		/// </summary>
		internal CheckInvoke CheckInvokeDelegate {
			get {
				lock (ThreadLock) {
					return checkInvokeDelegate;
				}
			}
			set {
				lock (ThreadLock) {
					checkInvokeDelegate = value;
				}
			}
		}

		/// <summary>
		/// Create a new EventMerger object to be used when controlling the repeat rate of an event.
		/// An unlimited number of IEventMergers may be created using one EventMergers object;
		/// each IEventMerger creates its own Timer object.
		/// </summary>
		/// <param name="maxMergeCount">The maximum number of EventMerger Events to merge into one event firing.</param>
		/// <param name="maxDelayMsecs">The maximum delay time, in milliseconds, before the event will fire.</param>
		/// <param name="eventAction">The event Action that will be called if the EventMerger triggers an event firing.</param>
		internal IEventMerger Create(int maxMergeCount, int maxDelayMsecs, Action eventAction) {
			EventMerger eventMerger = new EventMerger(this, maxMergeCount, maxDelayMsecs, eventAction);
			lock (ThreadLock) {
				eventMergers.Add(eventMerger);
			}
			return eventMerger;
		}



		/// <summary>
		/// Disposes all EventMerger objects created from this EventMergers object and
		/// destroys the timers associated with them.
		/// </summary>
		internal void DisposeAllEventMergers() {
			lock (ThreadLock) {
				// A copy is needed because each Dispose calls RemoveEventMerger on this same list.
				// Re-entering ThreadLock on the same thread is allowed.
				foreach (EventMerger em in eventMergers.ToArray()) {
					em.Dispose();
				}
			}
		}
		/// <summary>See member of IDisposable interface</summary>
		public void Dispose() {
			lock (ThreadLock) {
				// Set first so any tick already running gets false from CheckInvokeEventMerger.
				isDisposed = true;
				DisposeAllEventMergers();
				checkInvokeDelegate = null;
			}
		}

		#endregion
		/// <summary>
		/// IEventMerger provides a mechanism to limit the rate at which an event is fired.
		/// For example, if a property change occurred too frequently to save to disk.
		/// Calls to methods to trigger an event do not actually fire an event until after the 
		/// set delay time has passed. This allows
		/// capturing the net result of a number of successive property changes without the
		/// overhead. The event will fire independent of time if the merge count of events
		/// has been reached. The length of the merge interval is developer specified in
		/// terms of the maximum merge count and the maximum delay time.
		/// 
		/// Each EventMerger creates its own Timer when it is created; the Timer
		/// is destroyed when the EventMerger is disposed.
		/// 
		/// IEventMerger does not create an event and does not take any event arguments; however,
		/// it accepts an event Action to be called when the event firing is triggered.  
		/// </summary>
		internal interface IEventMerger : IDisposable {
			/// <summary>
			/// Gets whether this EventMerger object is in the disposed state
			/// </summary>
			bool IsDisposed { get; }
			/// <summary>
			/// Gets or sets the event Action to be called upon triggering of
			/// the merged event.
			/// </summary>
			Action EventAction { get; set; }
			/// <summary>
			/// Gets or sets the maximum number of EventMerger updates to merge into
			/// one event call.
			/// </summary>
			int MaxMergeCount { get; set; }
			/// <summary>
			/// Gets or sets the maximum delay time, in milliseconds,
			/// before the event is called.
			/// </summary>
			int MaxDelayMsecs { get; set; }
			/// <summary>
			/// Used to request that updates that occur while the EventMerger's 
			/// event action is running be discarded. This behavior prevents 
			/// having to wait for the EventAction to complete before event 
			/// action is triggered, assuming that the time between successive
			/// updates is not fast enough to matter.
			/// If this property is false pending updates will occur immediately upon
			/// completion of the event action.
			/// In either case updates do not cumulate on the EventMerger until after
			/// the EventAction is complete.
			/// </summary>
			bool DiscardUpdatesWhileRunning { get; set; }
			/// <summary>
			/// Increments the MergeCount of pending event calls and starts the delay time
			/// if this is the first pending merge. If the MergeCount reaches
			/// MaxMergeCount the event is triggered without waiting for the
			/// delay time to expire.
			/// </summary>
			void Update();

			/// <summary>
			/// Does the same as Update but also ensures that the next time
			/// the timer checks pending updates they are processed. This 
			/// prevents delay time overruns but still merges consecutive occurrences
			/// of the expected event.
			/// </summary>
			void UpdateNow();

			/// <summary>
			/// Does the same as UpdateNow if the number of pending updates is 
			/// greater than 0. Does nothing if there are no pending updates.
			/// </summary>
			void Flush();

			/// <summary>
			/// Clears and discards all pending merged events and cancels
			/// the pending event delay timer if it has started.
			/// This will prevent the EventAction from being triggered by
			/// the pending updates.
			/// </summary>
			void Clear();
			/// <summary>
			/// Disables the triggering of the EventAction when the pending
			/// updates timer expires.
			/// Calls to Update, UpdateNow, and Flush will be ignored.
			/// Use Resume to turn the EventMerger back on.
			/// </summary>
			void Pause();
			/// <summary>
			/// Turns back on the pending updates merging mechanism and 
			/// EventAction triggering.
			/// </summary>
			void Resume();
		}

		#region EventMerger

		private class EventMerger : IDisposable, IEventMerger {
			EventMergers parent;
			Timer timer;
			Action eventAction;
			int maxMergeCount;
			int maxDelayMsecs;
			int mergeCount = 0;
			bool isDisposed = false;
			bool actionIsRunning = false;
			bool timerTickedWhileRunning = false;
			bool discardUpdatesWhileRunning = false;
			bool isPaused = false;
			object ThreadLock = new object(); // Protects all members; synchronizes all threads

			internal EventMerger(EventMergers parent, int maxMergeCount, int maxDelayMsecs, Action eventAction) {
				if (parent == null) { throw new ArgumentNullException("parent", "EventMerger(): parent may not be null."); }
				this.parent = parent;
				this.EventAction = eventAction;
				// Here maxMergeCount is still 0, so wasBelow is false and the not-yet-created
				// timer is not touched.
				this.MaxMergeCount = maxMergeCount;
				this.MaxDelayMsecs = maxDelayMsecs;
				// Created stopped; only Update, UpdateNow, Flush or a MaxMergeCount change start
				// it.
				timer = new Timer(timer_Tick, null, Timeout.Infinite, Timeout.Infinite);
			}
			public void Dispose() {
				lock (ThreadLock) {
					if (isDisposed) { return; }
					isDisposed = true;
					timer.Change(Timeout.Infinite, Timeout.Infinite);
					timer.Dispose();
					timer = null;
					eventAction = null;
					// Marking paused turns Update, UpdateNow, Flush and Resume into no-ops, so
					// nothing touches the nulled timer.
					isPaused = true;
				}
				// Called after this lock is released to keep the lock order parent then merger,
				// the same order DisposeAllEventMergers uses.
				parent.RemoveEventMerger(this);
			}

			public bool IsDisposed {
				get {
					lock (ThreadLock) {
						return isDisposed;
					}
				}
			}

			public Action EventAction {
				get {
					lock (ThreadLock) {
						return eventAction;
					}
				}
				set {
					lock (ThreadLock) {
						if (isDisposed) { return; }
						if (value == null) { throw new ArgumentNullException("EventAction", "EventMerger: EventAction may not be null."); }
						eventAction = value;
					}
				}
			}

			public int MaxMergeCount {
				get {
					lock (ThreadLock) {
						return maxMergeCount;
					}
				}
				set {
					lock (ThreadLock) {
						bool wasBelow = mergeCount < maxMergeCount;
						// Values below 2 become 2.
						maxMergeCount = Math.Max(2, value);
						// Lowering the limit to or below the pending count fires at once. For
						// example, 3 pending with the limit lowered from 5 to 3 starts the timer
						// with due time 0.
						if (wasBelow && mergeCount >= maxMergeCount && !isPaused && !isDisposed) {
							timer.Change(0, maxDelayMsecs);
						}
					}
				}
			}

			public int MaxDelayMsecs {
				get {
					lock (ThreadLock) {
						return maxDelayMsecs;
					}
				}
				set {
					lock (ThreadLock) {
						// Values below 1 become 1. A new delay takes effect at the next
						// timer.Change, not on a timer already armed.
						maxDelayMsecs = Math.Max(1, value);
					}
				}
			}

			public bool DiscardUpdatesWhileRunning {
				get {
					lock (ThreadLock) {
						return discardUpdatesWhileRunning;
					}
				}
				set {
					lock (ThreadLock) {
						discardUpdatesWhileRunning = value;
					}
				}
			}

			public void Update() {
				lock (ThreadLock) {
					if (isPaused) { return; }
					mergeCount++;
					// Only the first pending update arms the delay; later ones do not push it
					// back.
					if (mergeCount == 1) { timer.Change(maxDelayMsecs, maxDelayMsecs); }
					else if (mergeCount >= maxMergeCount) { timer.Change(0, maxDelayMsecs); }
				}
			}

			public void UpdateNow() {
				lock (ThreadLock) {
					if (isPaused) { return; }
					// Unlike Flush, this fires even when nothing was pending.
					mergeCount = maxMergeCount;
					timer.Change(0, maxDelayMsecs);
				}
			}

			public void Flush() {
				lock (ThreadLock) {
					if (isPaused || mergeCount == 0) { return; }
					mergeCount = maxMergeCount;
					timer.Change(0, maxDelayMsecs);
				}
			}

			public void Clear() {
				lock (ThreadLock) {
					if (isDisposed) { return; }
					timer.Change(Timeout.Infinite, Timeout.Infinite);
					mergeCount = 0;
					timerTickedWhileRunning = false;
				}
			}

			public void Pause() {
				lock (ThreadLock) {
					if (isPaused) { return; }
					// Clear takes ThreadLock again on this thread, which the lock allows.
					Clear();
					isPaused = true;
				}
			}

			public void Resume() {
				lock (ThreadLock) {
					if (!isPaused) { return; }
					Clear();
					// A disposed merger stays paused, so Dispose is permanent.
					if (!isDisposed) { isPaused = false; }
				}
			}

			private void timer_Tick(object state) {
				try	// ensure ThreadExit called even if exceptions occur within this method
				{
					parent.ThreadStart();

					lock (ThreadLock) {
						if (isDisposed) { return; } //shouldn't happen, but just in case
						// Stopped first so the periodic due time cannot start another tick while
						// this one runs. Every later path re-arms explicitly.
						timer.Change(Timeout.Infinite, Timeout.Infinite);
						// Reads as (nothing pending and no missed tick) or paused, because &&
						// binds tighter than ||.
						if (mergeCount == 0 && !timerTickedWhileRunning || isPaused) { return; }
						mergeCount = 0;
						// Another tick is still running the action. The pending updates are folded
						// into the flag for that tick to handle when it finishes.
						if (actionIsRunning) {
							timerTickedWhileRunning = true;
							return;
						}
						timerTickedWhileRunning = false;
						actionIsRunning = true;
					}
					try	//ensure the actionIsRunning flag is cleared even if exceptions occur
					{
						// The check and the action run outside the lock, so Update calls from the
						// action or from other threads do not block.
						if (parent.CheckInvokeEventMerger()) {
							// Read again because Dispose may have cleared it meanwhile.
							Action action = EventAction;
							if (action != null) { action(); }
						}
					} finally {
						lock (ThreadLock)	//ensure the dispose call succeeds
						{
							actionIsRunning = false;
							if (timerTickedWhileRunning) {
								// Clear drops updates that came in during the action. If the
								// merger was disposed during the action, both branches do nothing.
								if (DiscardUpdatesWhileRunning) { Clear(); }
								else {
									mergeCount = 0;
									// Resetting to 0 makes Update count one pending update and arm
									// a full delay, rather than firing at once.
									Update();
								}
							}
						}
					}
				} finally {
					// Runs on every path, including the early returns inside the lock, so
					// RunningThreadCount stays balanced.
					parent.ThreadExit();
				}
			}
		}
		#endregion
		#region Non-public members
		CheckInvoke checkInvokeDelegate;

		#endregion
	}
}
