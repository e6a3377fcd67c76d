namespace Com.CalriNo.Util {
	/// <summary>
	/// Coalesces invalidate requests for a control into one Invalidate, marshalled onto its UI
	/// thread through a one-shot timer. tag, nowTag and the cleanup flags choose the interval, and
	/// NotifyRefresh restarts the measuring stopwatch.
	/// </summary>
	internal class InvalidateTimer: System.IDisposable {
		internal delegate int CheckInvalidate( int elapsedInterval, int requestedInterval, int throttle );
		
		internal InvalidateTimer( System.Windows.Forms.Control control, int interval, int cleanupInterval, bool performTwoCleanups, CheckInvalidate checkInvalidate ) {
			if( interval <= 0 ) {
				throw new System.ArgumentOutOfRangeException( "interval", interval, "InvalidateTimer: interval must be > 0." );
			}
			if( cleanupInterval < 0 ) {
				throw new System.ArgumentOutOfRangeException( "cleanupInterval", cleanupInterval, "InvalidateTimer: cleanupInterval must be >= 0." );
			}
			if( control == null ) {
				throw new System.NullReferenceException( "InvalidateTimer: Control must not be null." );
			}
			
			this.control = control;
			this.interval = interval;
			this.cleanupInterval = cleanupInterval;
			// Two cleanups need a non-zero cleanup interval.
			this.performTwoCleanups = performTwoCleanups && cleanupInterval > 0;
			// The default returns requested minus elapsed (tolerance included), which is zero or
			// negative once due, so it never postpones. A positive result is added to throttle and
			// delays the invalidate. For example, requested 50 and elapsed 48 give 51 ≥ 50, so it
			// is due. A result of 20 makes throttle 20, 51 < 70, and the timer is rearmed for
			// 50+20-48 = 22 ms.
			this.checkInvalidate = (
				null != checkInvalidate
					? checkInvalidate
					: ( int p, int r, int t ) => r-p
			);
			timer = new System.Threading.Timer( handleTimerCallback );
			intervalStopwatch = System.Diagnostics.Stopwatch.StartNew();
			invalidateInvoker = onInvalidateInvoker;
		}
		
		private void handleTimerCallback( object timer ) {
			int elapsedInterval, requestedInterval;
			lock( ThreadLock ) {
				if( !syncTimer( out elapsedInterval, out requestedInterval, true ) ) {
					return;
				}
			}
			// Note: checkInvalidate is not under lock, because it may be long blocking.
			int whenShouldInvalidate = checkInvalidate( elapsedInterval + tolerance, requestedInterval, throttle );
			System.Windows.Forms.Control target;
			lock( ThreadLock ) {
				throttle = throttle + whenShouldInvalidate;
				
				// State may have changed while checkInvalidate ran unlocked, so due-ness is tested
				// again with the new throttle.
				if( !syncTimer( true ) ) { // Ensure time throttle.
					return;
				}
				// control is copied under the lock because Dispose sets it to null.
				target = control;
			}
			target.BeginInvoke( invalidateInvoker );
		}
		
		private void onInvalidateInvoker() {
			System.Windows.Forms.Control target;
			lock( ThreadLock ) {
				// Runs on the UI thread. A refresh or Dispose may have happened since BeginInvoke,
				// so it checks again.
				if( !syncTimer( true ) ) {
					return;
				}
				// Tells NotifyRefresh that the refresh came from this timer's own invalidate.
				invalidateWasInvoked = true;
				target = control;
			}
			target.Invalidate();
			// NOTE: The UI control must call NotifyRefresh(); so the last timer can be set
			//       correctly. Consider calling NotifyRefresh() always after calling Invalidate() of TimeInvalidate.
		}
		
		private bool syncTimer( out int elapsedInterval, out int requestedInterval, bool stopIfPassed ) {
			elapsedInterval = (int)intervalStopwatch.ElapsedMilliseconds;
			requestedInterval = getRequestedInterval();
			return syncTimer( elapsedInterval, requestedInterval, stopIfPassed );
		}
		private bool syncTimer( int elapsedInterval, int requestedInterval, bool stopIfPassed ) {
			// disposed is tested first because Dispose sets control to null. Without a handle,
			// nothing is armed.
			if( !disposed && control.IsHandleCreated && !control.IsDisposed ) {
				if( requestedInterval == 0 ) {
					timer.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
					return false;
				}
				if( isRequestedIntervalPassed( elapsedInterval, requestedInterval ) ) {
					if( stopIfPassed ) {
						timer.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
					} else {
						// Not stopping makes the callback run at once, so a request that is
						// already due still goes through checkInvalidate.
						timer.Change( 0, System.Threading.Timeout.Infinite );
					}
					return true;
				}
				// Rearms for the remaining time, e.g. requested 100, throttle 0, elapsed 30 gives
				// 70 ms.
				timer.Change( requestedInterval + throttle - elapsedInterval, System.Threading.Timeout.Infinite );
				return false;
			}
			return false;
		}
		private bool syncTimer( bool stopIfPassed ) {
			return syncTimer( (int)intervalStopwatch.ElapsedMilliseconds, getRequestedInterval(), stopIfPassed );
		}
		
		private bool isRequestedIntervalPassed( int elapsedInterval, int requestedInterval ) {
			// The 3 ms tolerance counts a requested 50 ms as passed at 47 ms.
			return
				requestedInterval != 0
				&&
				elapsedInterval + tolerance >= requestedInterval + throttle;
		}
		private bool isRequestedIntervalPassed() {
			return isRequestedIntervalPassed( (int)intervalStopwatch.ElapsedMilliseconds, getRequestedInterval() );
		}
		
		/// <summary>
		/// tag wins over nowTag, which wins over the cleanup flags. Returns 0 when none is set,
		/// which stops the timer.
		/// </summary>
		private int getRequestedInterval() {
			return (
				tag
				? interval
				: (
					nowTag
					? minimumInvalidateNowInterval
					: (
						(cleanupTag || cleanupTag2)
						? cleanupInterval
						: 0
					)
				)
			);
		}
		
		/// <summary>
		/// Must be called after each refresh of the control. It stops the timer, picks the next
		/// phase and restarts the stopwatch, so every interval counts from the last refresh.
		/// </summary>
		internal void NotifyRefresh() {
			lock( ThreadLock ) {
				if( disposed ) {
					return;
				}
				
				intervalStopwatch.Stop();
				timer.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
				
				// A refresh not caused by this timer and arriving before the interval is due keeps
				// any pending request, rearmed from this refresh.
				if(
					!invalidateWasInvoked
					&& !isRequestedIntervalPassed()
				) {
					if( tag ) {
						timer.Change( interval, System.Threading.Timeout.Infinite ); // Set timer for tag.
					} else if( cleanupTag || cleanupTag2 ) {
						timer.Change( cleanupInterval, System.Threading.Timeout.Infinite ); // Continue with cleanup.
					} else {
						if( nowTag ) {
							if( cleanupTag ) { // Was queued with cleanup.
								timer.Change( cleanupInterval, System.Threading.Timeout.Infinite ); // Set timer for cleanup after nowTag.
							} else { // Was not queued with cleanup; can perform the second just now.
								cleanupTag2 = false;
							}
							nowTag = false;
						} else if( cleanupInterval > 0 ) { // Cleanup is allowed.
							cleanupTag = true;
							cleanupTag2 = performTwoCleanups;
						}
					}
				} else {
					// The timer's invalidate ran or was due, so throttle is cleared and the next
					// cleanup, if any, is scheduled.
					invalidateWasInvoked = false; // reset.
					throttle = 0; // reset.
					
					if( !nowTag && !tag ) { // Setup for second cleanup.
						if( cleanupTag && cleanupTag2 ) {
							timer.Change( cleanupInterval, System.Threading.Timeout.Infinite ); // Nothing is queued; not even cleanup; just after the second cleanup.
							cleanupTag = false;
						} else {
							cleanupTag = false;
							cleanupTag2 = false;
						}
					} else {
						if( cleanupTag ) { // Setup for second cleanup.
							timer.Change( cleanupInterval, System.Threading.Timeout.Infinite ); // We are delayed with invalidate; so it was queued with cleanup.
						} else {
							cleanupTag2 = false;
						}
						nowTag = false; // Timer for now has been set.
						tag = false; // Timer for tag has been set.
					}
				}
				intervalStopwatch.Reset();
				intervalStopwatch.Start();
			}
		}
		internal void InvalidateAsync() {
			lock( ThreadLock ) {
				// Ignored while any request is pending. syncTimer(false) fires at once if the
				// interval has already passed.
				if(
					!tag
					&& !nowTag
					&& !disposed
				) {
					tag = true;
					if( cleanupInterval > 0 ) {
						cleanupTag = true;
						cleanupTag2 = performTwoCleanups;
					} else {
						cleanupTag = false;
						cleanupTag2 = false;
					}
					syncTimer( false );
				}
			}
		}
		internal void InvalidateNowAsync() {
			lock( ThreadLock ) {
				if(
					!nowTag
					&& !disposed
				) {
					// Replaces a pending tag, using MinimumInvalidateNowInterval, which is 55 ms
					// unless changed.
					nowTag = true;
					tag = false;
					if( cleanupInterval > 0 ) {
						cleanupTag = true;
						cleanupTag2 = performTwoCleanups;
					} else {
						cleanupTag = false;
						cleanupTag2 = false;
					}
					syncTimer( false );
				}
			}
		}
		
		internal int Throttle {
			get {
				lock( ThreadLock ) {
					return throttle;
				}
			}
		}
		
		internal int Interval {
			get {
				lock( ThreadLock ) {
					return interval;
				}
			}
			set {
				lock( ThreadLock ) {
					if( value == interval ) {
						return;
					}
					interval = value;
					// Resyncs only while the matching request is pending and its invalidate has
					// not been marshalled yet.
					if( tag && !invalidateWasInvoked ) {
						syncTimer( false );
					}
				}
			}
		}
		
		internal int CleanupInterval {
			get {
				lock( ThreadLock ) {
					return cleanupInterval;
				}
			}
			set {
				lock( ThreadLock ) {
					if( value == cleanupInterval ) {
						return;
					}
					cleanupInterval = value;
					if(
						cleanupTag
						|| cleanupTag2
					) {
						if( cleanupInterval <= 0 ) {
							cleanupTag = false;
							cleanupTag2 = false;
						}
						if( !invalidateWasInvoked ) {
							syncTimer( false );
						}
					}
				}
			}
		}
		
		internal bool PerformTwoCleanups {
			get {
				lock( ThreadLock ) {
					return performTwoCleanups;
				}
			}
			set {
				lock( ThreadLock ) {
					if( value == performTwoCleanups ) { // No change.
						return;
					}
					performTwoCleanups = value;
					if( cleanupTag2 ) {
						if(
							cleanupInterval > 0
							&& performTwoCleanups
							&& !cleanupTag // Not perfom cleanup after invalidate.
						) {
							if( !invalidateWasInvoked ) {
								syncTimer( false ); // Resync timer for time throttle.
							}
						} else if( !performTwoCleanups ) {
							cleanupTag2 = false;
						}
					} else if( cleanupTag || tag || nowTag ) {
						cleanupTag2 = performTwoCleanups;
					}
				}
			}
		}
		
		internal int MinimumInvalidateNowInterval {
			get {
				lock( ThreadLock ) {
					return minimumInvalidateNowInterval;
				}
			}
			set {
				lock( ThreadLock ) {
					if( value == minimumInvalidateNowInterval ) {
						return;
					}
					minimumInvalidateNowInterval = value;
					if( nowTag && !invalidateWasInvoked ) {
						syncTimer( false );
					}
				}
			}
		}
		
		public void Dispose() {
			lock( ThreadLock ) {
				if( disposed ) {
					return;
				}
				timer.Dispose();
				control = null;
				nowTag = false;
				tag = false;
				cleanupTag = false;
				cleanupTag2 = false;
				disposed = true;
			}
		}
		
		public override string ToString() {
			return string.Format(
				"{0}[Interval={1},CleanupInterval={2},PerformTwoCleanups={3},MinimumInvalidateNowInterval={4}]",
				GetType().Name,
				Interval,
				CleanupInterval,
				PerformTwoCleanups,
				MinimumInvalidateNowInterval
			);
		}
		
		private System.Windows.Forms.Control control; // accessible over lockings only
		
		private System.Threading.Timer timer;
		private System.Diagnostics.Stopwatch intervalStopwatch;
		
		private int tolerance = 3; // ms; for rounding of; shall this be a member; otherwise over lockings only
		
		private System.Windows.Forms.MethodInvoker invalidateInvoker;
		
		private int interval; // accessible over lockings only
		private int cleanupInterval; // accessible over lockings only
		
		private bool nowTag; // accessible over lockings only
		private bool tag; // accessible over lockings only
		
		private bool cleanupTag; // accessible over lockings only
		private bool cleanupTag2; // accessible over lockings only
		
		private bool invalidateWasInvoked; // accessible over lockings only
		
		private int throttle; // accessible over lockings only
		
		private bool performTwoCleanups; // accessible over lockings only
		
		private int minimumInvalidateNowInterval = 55; // accessible over lockings only
		
		private bool disposed; // accessible over lockings only
		
		private object ThreadLock = new object();
		
		private CheckInvalidate checkInvalidate; // CheckInvalidate( int elapsedInterval, int requestedInterval, int throttle ) must be thread-safe
	}
}
