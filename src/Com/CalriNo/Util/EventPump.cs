/*
 * Runs one background thread that drains a queue of events and a queue of actions, with actions
 * always taken first. Producers call EnqueueEvent, BeginInvoke or Invoke, and each call pulses
 * ThreadLock to wake the pump. The pump asks CanHandleEvent how many events to take, copies them
 * into a batch for HandleEvent, and after the handler returns it removes from the main queue only
 * the events the handler took out of that batch. Flush and FlushThrough park the caller on a gate
 * tied to one queued event, and the gate opens when that event leaves the head of the queue.
 * Disposal clears both queues and opens every waiting gate.
 */
using System;
using System.Collections.Generic;
using System.Threading;

#region library

namespace Com.CalriNo.Util
{
    /// <summary>
    /// Subclasses supply HandleEvent and may override the hooks, all of which run on the pump
    /// thread; ThreadLock guards every queue and the disposed flag.
    /// </summary>
    internal abstract class EventPump<TEvent> : IDisposable, ManagedLogger.Source
    {
        /// <summary>
        /// Starts as a no-op logger; ExchangeManagedLogger replaces it without taking ThreadLock.
        /// </summary>
        private ManagedLogger logger = ManagedLogger.NoOpLogger;
        /// <summary>
        /// Events being handled stay at the head of this queue until the next pass of the pump, so
        /// counts, flushes and searches include them.
        /// </summary>
        private readonly QueueWithIndex<TEvent> events = new QueueWithIndex<TEvent>();
        private readonly Queue<LockedAction> invokeActions = new Queue<LockedAction>();
        private readonly Queue<FlushGate<TEvent>> flushGates = new Queue<FlushGate<TEvent>>();
        /// <summary>
        /// The batch passed to HandleEvent; whatever the handler leaves in it is treated as
        /// unhandled and stays in the events queue.
        /// </summary>
        private readonly QueueWithIndex<TEvent> handlingEvents = new QueueWithIndex<TEvent>(1);
        private Thread thread;
        private bool disposed;
        /// <summary>
        /// Set to stop both pump loops; the finally block reads it to decide whether to run
        /// OnEventPumpThreadExit.
        /// </summary>
        private bool fallThroughPumpEvents;
        /// <summary>
        /// Size of the current batch as returned by CanHandleEvent; it is 0 while an action runs,
        /// so no events are removed after an action.
        /// </summary>
        private int handlingEventsCount;
        /// <summary>
        /// Non-null while the current pass runs an action instead of events; the exception handler
        /// uses it to tell the two cases apart.
        /// </summary>
        private LockedAction handlingAction;
        protected object ThreadLock = new object();

        protected EventPump()
        {
        }

        //
        // virtual function will be called in thread pump
        //

        protected abstract void HandleEvent(QueueWithIndex<TEvent> evts);

        /// <summary>
        /// Starts the thread at most once; after Dispose the flag blocks any restart, even though
        /// disposeImpl sets thread back to null.
        /// </summary>
        protected void StartPump(string threadName, ThreadPriority threadPriority)
        {
            lock (ThreadLock)
            {
                if (thread == null && !disposed)
                {
                    thread = new Thread(pumpEvents);
                    thread.Name = threadName;
                    thread.IsBackground = true;
                    thread.Priority = threadPriority;
                    thread.Start();
                }
            }
        }

        protected void SetThreadPriority(ThreadPriority threadPriority)
        {
            lock (ThreadLock)
            {
                if (thread != null)
                {
                    thread.Priority = threadPriority;
                }
            }
        }

        /// <summary>
        /// Reports Stopped after disposal and Unstarted before StartPump, instead of asking a
        /// thread object that no longer exists or was never created.
        /// </summary>
        protected ThreadState GetThreadState()
        {
            lock (ThreadLock)
            {
                if (disposed) return ThreadState.Stopped;
                if (thread == null) return ThreadState.Unstarted;
                return thread.ThreadState;
            }
        }

        /// <summary>
        /// The outer loop lets the pump re-enter the inner loop after a handled exception; the
        /// inner loop does the actual work, one batch or one action per pass.
        /// </summary>
        private void pumpEvents()
        {
            OnEventPumpThreadStart();
            while (!fallThroughPumpEvents)
            {
                try
                {
                    while (!fallThroughPumpEvents)
                    {
                        lock (ThreadLock)
                        {
                            if (disposed)
                            {
                                fallThroughPumpEvents = true;
                                return;
                            }
                            // Removes the events the last handler consumed. For example, with
                            // queue A,B,C and a batch of 2 of which the handler removed both, the
                            // loop dequeues A and then B, and a gate on B opens just before B is
                            // removed.
                            while (handlingEventsCount > handlingEvents.Count)
                            {
                                // Rotates the gate queue exactly once, opening each gate whose
                                // event is at the head and putting the others back in their
                                // original order.
                                for (int i = flushGates.Count; i > 0; i--)
                                {
                                    FlushGate<TEvent> flushGate = flushGates.Dequeue();
                                    if (ReferenceEquals(events.Peek(), flushGate.Evt)) flushGate.Flush(); else flushGates.Enqueue(flushGate);
                                }
                                events.Dequeue();
                                handlingEventsCount--;
                            }
                            // Events the handler left in the batch are dropped from the batch but
                            // remain queued in events for the next pass.
                            handlingEvents.Clear();
                            handlingAction = null;
                            // Sleeps until an action arrives or CanHandleEvent accepts the queue;
                            // disposal is checked after each wake because disposeImpl pulses
                            // ThreadLock.
                            while (invokeActions.Count == 0)
                            {
                                if (events.Count != 0 && CanHandleEvent(events, out handlingEventsCount)) break;
                                Monitor.Wait(ThreadLock);
                                if (disposed)
                                {
                                    fallThroughPumpEvents = true;
                                    return;
                                }
                            }
                            // Queued actions win over ready events, and handlingEventsCount is
                            // reset so the removal loop skips the next pass.
                            if (invokeActions.Count > 0)
                            {
                                handlingAction = invokeActions.Dequeue();
                                handlingEventsCount = 0;
                            }
                            else
                            {
                                events.PeekRange(handlingEventsCount, handlingEvents);
                            }
                        }
                        // The action or the handler runs outside ThreadLock, so producers can keep
                        // queueing while it works.
                        if (handlingAction != null)
                        {
                            handlingAction.TryInvoke();
                        }
                        else
                        {
                            HandleEvent(handlingEvents);
                        }
                    }
                }
                catch (ThreadAbortException ex)
                {
                    // Disposes the pump, so anyone waiting on a flush or an Invoke is released,
                    // and then runs the abort hook.
                    fallThroughPumpEvents = true;
                    Logger.Log(ManagedLogger.LogLevel.Debug, ex, GetType().Name, ": EventPump falls through a ThreadAbortException. EventPump will not re-enter.");
                    Dispose();
                    OnEventPumpThreadAbort();
                    break;
                }
                catch (Exception ex)
                {
                    // The flag and the thread state are read under the lock so that the log line
                    // and the exit decision agree.
                    bool disposed;
                    ThreadState threadState;
                    lock (ThreadLock)
                    {
                        disposed = this.disposed;
                        threadState = GetThreadState();
                    }
                    Logger.Log(ManagedLogger.LogLevel.Warning, ex, GetType().Name, ": EventPump falls through an ",
                               (handlingAction == null ? ("exception invoking HandleEvent: evts = " + handlingEvents + ".") : ("exception invoking Action: " + handlingAction + ".")),
                               " ThreadState=  ", threadState, ", Disposed=  ", disposed);
                    if (disposed)
                    {
                        fallThroughPumpEvents = true;
                        break;
                    }
                    // If the hook allows it, the outer loop restarts; the events the hook removed
                    // from the batch are then taken off the queue at the top of the next pass.
                    if (OnEventPumpUnhandledException(ex, handlingAction != null, handlingEvents))
                    {
                        Logger.Log(ManagedLogger.LogLevel.Warning, GetType().Name, ": EventPump will re-enter.");
                    }
                    else
                    {
                        Logger.Log(ManagedLogger.LogLevel.Warning, GetType().Name, ": EventPump will not re-enter.");
                        fallThroughPumpEvents = true;
                        Dispose();
                        break;
                    }
                }
                finally
                {
                    // Runs on every way out of the thread, including the return inside the lock
                    // when the pump sees it has been disposed.
                    if (fallThroughPumpEvents) OnEventPumpThreadExit();
                }
            }
        }

        // 
        // virtual function will be called in thread pump
        // 

        protected virtual void OnEventPumpThreadStart()
        {
        }

        protected virtual void OnEventPumpThreadExit()
        {
        }

        protected virtual void OnEventPumpThreadAbort()
        {
        }

        // 
        // virtual function will be called in thread pump
        // 

        protected virtual bool OnEventPumpUnhandledException(Exception ex, bool invokingAction, QueueWithIndex<TEvent> evts)
        {
            // Clearing the batch marks every event in it as consumed, so the pump drops the events
            // that failed instead of retrying them.
            evts.Clear();
            return true;
        }

        // 
        // virtual function will be called in thread pump
        // 

        protected virtual bool CanHandleEvent(QueueWithIndex<TEvent> events, out int eventsCount)
        {
            // The default takes one event per pass; an override that returns false leaves the pump
            // waiting until something calls Pulse or queues more work.
            eventsCount = 1;
            return true;
        }

        /// <summary>
        /// Checked both by Invoke on the calling thread and by LockedAction.TryInvoke on the pump
        /// thread.
        /// </summary>
        protected virtual bool CanInvokeAction()
        {
            return true;
        }

        /// <summary>
        /// Index 0 is the head of the queue, which can still be an event the handler is working on.
        /// </summary>
        protected bool TryPeek(int index, out TEvent head)
        {
            lock (ThreadLock)
            {
                if (index >= events.Count)
                {
                    head = default(TEvent);
                    return false;
                }
                head = events.PeekAt(index);
                return true;
            }
        }

        /// <summary>
        /// Returns the most recently queued event, the one Flush attaches its gate to.
        /// </summary>
        protected bool TryPoke(out TEvent tail)
        {
            lock (ThreadLock)
            {
                if (events.Count == 0)
                {
                    tail = default(TEvent);
                    return false;
                }
                tail = events.Poke();
                return true;
            }
        }

        /// <summary>
        /// The search runs under ThreadLock; the predicate runs while the lock is held.
        /// </summary>
        protected bool FindFirst(Func<TEvent, int, bool> predicate)
        {
            bool found;
            lock (ThreadLock)
            {
                found = events.FindFirst(predicate);
            }
            return found;
        }

        protected bool FindLast(Func<TEvent, int, bool> predicate)
        {
            bool found;
            lock (ThreadLock)
            {
                found = events.FindLast(predicate);
            }
            return found;
        }

        internal int GetEventsCount()
        {
            lock (ThreadLock) return events.Count;
        }

        internal int GetActionsCount()
        {
            lock (ThreadLock) return invokeActions.Count;
        }

        //
        // You may call this function in overrided functions:
        //  - CanHandleEvent()
        //  - CanInvokeAction()
        //  - TryPeek()
        //
        protected void Pulse()
        {
            lock (ThreadLock)
            {
                // Wakes the pump so it calls CanHandleEvent again after a state change that
                // CanHandleEvent depends on.
                Monitor.Pulse(ThreadLock);
            }
        }

        /// <summary>
        /// enqueue an event for pumping
        /// </summary>
        internal bool EnqueueEvent(TEvent evt)
        {
            // A default value (null for reference types) is rejected, which lets
            // DisposeAndRetrieve treat default entries as empty slots.
            if (EqualityComparer<TEvent>.Default.Equals(evt, default(TEvent))) return false;
            lock (ThreadLock)
            {
                if (disposed) return false;
                events.Enqueue(evt);
                Monitor.Pulse(ThreadLock);
            }
            return true;
        }

        /// <summary>
        /// flush will return false on unsuccessfully flushing all events
        /// before <paramref name="millisecondsTimeout"/>,
        /// which indicates current event pump is too busy to handle events
        /// or the thread dies without flush all events.
        /// </summary>
        internal bool Flush(int millisecondsTimeout)
        {
            return Flush(millisecondsTimeout, 1);
        }

        /// <summary>
        /// The gate sits on the current tail, so because the queue is first in, first out, success
        /// means every event queued before the call has been handled and removed.
        /// </summary>
        internal bool Flush(int millisecondsTimeout, int minimumQueueCount)
        {
            minimumQueueCount = Math.Max(1, minimumQueueCount);
            FlushGate<TEvent> flushGate;
            lock (ThreadLock)
            {
                // Returns true without waiting when the queue is already short. For example,
                // minimumQueueCount 5 with 3 queued events returns true, and any value below 1 is
                // raised to 1.
                if (events.Count < minimumQueueCount || disposed) return true;
                if (millisecondsTimeout == 0) return false;
                // The event is matched by reference when the pump compares it with the head of the
                // queue.
                flushGate = new FlushGate<TEvent>(events.Poke());
                flushGates.Enqueue(flushGate);
                Monitor.Pulse(ThreadLock);
            }
            // Flushed is checked under the gate's lock before waiting, so a gate opened between
            // the two lock blocks still returns true; the gate can also open because of disposal.
            lock (flushGate.Gate)
            {
                if (flushGate.Flushed) return true;
                Monitor.Wait(flushGate.Gate, millisecondsTimeout);
                return flushGate.Flushed;
            }
        }

        internal bool FlushSynchronously()
        {
            return Flush(int.MaxValue);
        }

        /// <summary>
        /// flush through the event at <paramref name="flushEvtIndex"/>
        /// when an event fits the predicate.
        /// </summary>
        internal bool FlushThrough(Func<TEvent, int, bool> predicate, bool findFirst, int millisecondsTimeout, ref int flushEvtIndex)
        {
            FlushGate<TEvent> flushGate;
            lock (ThreadLock)
            {
                if (events.Count == 0 || disposed) return true;
                // Installs a gate only if the predicate matches some event and flushEvtIndex is a
                // valid position, and this method never writes flushEvtIndex; in every other case
                // it returns true at once.
                if ((findFirst ? events.FindFirst(predicate) : events.FindLast(predicate)) && flushEvtIndex >= 0 && flushEvtIndex < events.Count)
                {
                    if (millisecondsTimeout == 0) return false;
                    flushGate = new FlushGate<TEvent>(events.PeekAt(flushEvtIndex));
                    flushGates.Enqueue(flushGate);
                    Monitor.Pulse(ThreadLock);
                }
                else
                {
                    return true;
                }
            }
            lock (flushGate.Gate)
            {
                if (flushGate.Flushed) return true;
                Monitor.Wait(flushGate.Gate, millisecondsTimeout);
                return flushGate.Flushed;
            }
        }

        /// <summary>
        /// Compares against the thread field, so after disposal it returns false even on the pump
        /// thread.
        /// </summary>
        internal bool IsEventPumpThread()
        {
            return Thread.CurrentThread == thread;
        }

        internal bool BeginInvoke(Action action)
        {
            return BeginInvoke(action, null);
        }

        /// <summary>
        /// Does not wait; if CanInvokeAction later returns false, the callback gets the action
        /// instead of the action running.
        /// </summary>
        internal bool BeginInvoke(Action action, BeginInvokeCallback beginInvokeCallback)
        {
            if (action == null) return false;
            lock (ThreadLock)
            {
                if (disposed) return false;
                invokeActions.Enqueue(new LockedAction(this, action, beginInvokeCallback, Thread.CurrentThread.Name));
                Monitor.Pulse(ThreadLock);
            }
            return true;
        }

        /// <summary>
        /// Runs the action directly when called on the pump thread, because queueing it and waiting
        /// there would block forever.
        /// </summary>
        internal bool Invoke(Action action)
        {
            if (action == null) return false;
            if (!CanInvokeAction()) return false;
            lock (ThreadLock)
            {
                if (disposed) return false;
            }
            // The disposed flag is checked again under the lock before queueing, since disposal
            // may happen between the two lock blocks.
            if (IsEventPumpThread())
            {
                action();
                return true;
            }
            LockedAction lockedAction = new LockedAction(this, action, null, Thread.CurrentThread.Name);
            lock (ThreadLock)
            {
                if (disposed) return false;
                invokeActions.Enqueue(lockedAction);
                Monitor.Pulse(ThreadLock);
            }
            // Waits with no timeout; TryInvoke or disposeImpl always sets Released and pulses, and
            // disposal yields false because WasInvoked stays false.
            lock (lockedAction.Gate)
            {
                if (lockedAction.WasInvoked || lockedAction.Released) return lockedAction.WasInvoked;
                Monitor.Wait(lockedAction.Gate);
                return lockedAction.WasInvoked;
            }
        }

        /// <summary>
        /// On the pump thread this runs the action at once; elsewhere it queues the action and
        /// returns without waiting.
        /// </summary>
        internal bool InvokeOrBeginInvoke(Action action)
        {
            if (IsEventPumpThread()) return Invoke(action);
            return BeginInvoke(action);
        }

        public void ExchangeManagedLogger(ManagedLogger managedLogger)
        {
            logger = managedLogger;
        }

        protected ManagedLogger Logger
        {
            get { return logger; }
        }

        /// <summary>
        /// Returns true when events or actions remain, which callers can use to decide whether a
        /// flush is needed.
        /// </summary>
        internal bool LogAndPrintStatus(ManagedLogger.LogLevel logLevel)
        {
            int eventsCount, invokeActionsCount;
            bool requiresFlush;
            lock (ThreadLock)
            {
                eventsCount = events.Count;
                invokeActionsCount = invokeActions.Count;
                requiresFlush = eventsCount > 0 || invokeActionsCount > 0;
            }
            Logger.LogAndPrint(logLevel, "EventPump Status: Events=", eventsCount, ", InvokeActions=", invokeActionsCount, ".");
            return requiresFlush;
        }

        internal string GetStatus()
        {
            int eventsCount, invokeActionsCount;
            lock (ThreadLock)
            {
                eventsCount = events.Count;
                invokeActionsCount = invokeActions.Count;
            }
            return "EventPump Status: Events=" + eventsCount + ", InvokeActions=" + invokeActionsCount + ".";
        }

        internal bool GetStatus(out int eventsCount, out int invokeActionsCount)
        {
            lock (ThreadLock)
            {
                eventsCount = events.Count;
                invokeActionsCount = invokeActions.Count;
                return eventsCount > 0 || invokeActionsCount > 0;
            }
        }

        internal bool HasPendingEvents(out int eventsCount)
        {
            lock (ThreadLock)
            {
                eventsCount = events.Count;
                return eventsCount > 0;
            }
        }

        internal bool IsDisposed
        {
            get
            {
                lock (ThreadLock)
                {
                    return disposed;
                }
            }
        }

        /// <summary>
        /// return all queued events
        /// and all invokeActions
        /// </summary>
        internal TEvent[] DisposeAndRetrieve(out Action[] invokeActions)
        {
            TEvent[] evts;
            lock (ThreadLock)
            {
                if (disposed)
                {
                    invokeActions = new Action[0];
                    return new TEvent[0];
                }
                // Default entries are skipped, and the array is trimmed to the number copied when
                // any were skipped.
                evts = new TEvent[events.Count];
                int eventsCount = 0;
                foreach (TEvent evt in events)
                {
                    if (!EqualityComparer<TEvent>.Default.Equals(evt, default(TEvent)))
                    {
                        evts[eventsCount++] = evt;
                    }
                }
                if (eventsCount != evts.Length)
                {
                    TEvent[] shortenEvts = new TEvent[eventsCount];
                    Array.Copy(evts, shortenEvts, eventsCount);
                    evts = shortenEvts;
                }
                invokeActions = disposeImpl();
            }
            return evts;
        }

        /// <summary>
        /// Only the first call does anything; later calls return under the lock.
        /// </summary>
        public void Dispose()
        {
            lock (ThreadLock)
            {
                if (disposed) return;
                disposeImpl();
            }
        }

        /// <summary>
        /// Must run with ThreadLock held; it marks the pump disposed first so that every later call
        /// sees the flag.
        /// </summary>
        private Action[] disposeImpl()
        {
            disposed = true;
            events.Clear();
            thread = null;
            // Opening every pending gate makes waiting Flush calls return true even though their
            // events were discarded.
            foreach (FlushGate<TEvent> flushGate in flushGates)
            {
                flushGate.Flush();
            }
            flushGates.Clear();
            {
                Action[] invokeActionList = new Action[invokeActions.Count];
                {
                    int i = 0;
                    // Each waiting Invoke is released with WasInvoked false, and the unrun actions
                    // go back to the caller of DisposeAndRetrieve.
                    foreach (LockedAction invokeAction in invokeActions)
                    {
                        invokeActionList[i++] = invokeAction.Action;
                        lock (invokeAction.Gate)
                        {
                            invokeAction.Released = true;
                            Monitor.Pulse(invokeAction.Gate);
                        }
                    }
                    invokeActions.Clear();
                }
                // Wakes the pump thread so it notices the flag and exits.
                Monitor.Pulse(ThreadLock);
                return invokeActionList;
            }
        }

        /// <summary>
        /// Pairs a queued action with a gate, so that Invoke can block until the pump has either
        /// run the action or refused it.
        /// </summary>
        private class LockedAction
        {
            private EventPump<TEvent> eventPump;
            private string invokingThreadName;
            internal object Gate = new object();
            internal Action Action;
            internal BeginInvokeCallback BeginInvokeCallback;
            internal bool WasInvoked;
            internal bool Released;

            internal LockedAction(EventPump<TEvent> eventPump, Action action, BeginInvokeCallback beginInvokeCallback, string invokingThreadName)
            {
                this.eventPump = eventPump;
                Action = action;
                BeginInvokeCallback = beginInvokeCallback;
                this.invokingThreadName = invokingThreadName;
            }

            internal void TryInvoke()
            {
                bool wasInvoked = false;
                try
                {
                    // The assignment records whether CanInvokeAction allowed the call; if the
                    // action then throws, WasInvoked stays true.
                    if (wasInvoked = eventPump.CanInvokeAction())
                    {
                        Action();
                    }
                    else if (BeginInvokeCallback != null)
                    {
                        BeginInvokeCallback.CannotInvoke(Action);
                    }
                }
                finally
                {
                    // The finally block always releases the waiter, even when the action throws;
                    // the exception then reaches the pump's handler.
                    lock (Gate)
                    {
                        WasInvoked = wasInvoked;
                        Released = true;
                        Monitor.Pulse(Gate);
                    }
                }
            }

            public override string ToString()
            {
                return "LockedAction[InvokingThreadName=" + invokingThreadName + ", WasInvoked=" + WasInvoked + ", BeginInvokeCallback=" + BeginInvokeCallback + "]";
            }
        }

        /// <summary>
        /// A one-time latch: Flush sets Flushed under the gate's lock and pulses, so a waiter that
        /// checks Flushed first never misses the signal.
        /// </summary>
        private class FlushGate<T>
        {
            internal T Evt;
            internal bool Flushed;
            internal object Gate = new object();

            internal FlushGate(T evt)
            {
                Evt = evt;
            }

            internal void Flush()
            {
                lock (Gate)
                {
                    Flushed = true;
                    Monitor.Pulse(Gate);
                }
            }
        }

        /// <summary>
        /// Receives an action that BeginInvoke queued but that CanInvokeAction refused when the
        /// pump came to run it.
        /// </summary>
        internal interface BeginInvokeCallback
        {
            void CannotInvoke(Action action);
        }
    }
}
#endregion
