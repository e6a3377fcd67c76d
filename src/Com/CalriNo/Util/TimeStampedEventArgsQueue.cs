/*
 * Keeps a list of time-stamped events under one lock and drops entries whose CreatedAt is older
 * than now minus ExpireAfterTicks. TryEnqueue passes the new event and each queued one to the
 * optional Supercede predicate. With KeepEnqueuedEvents set, a match rejects the new event;
 * otherwise the matching old events are removed and the new one is added. Each pass loops over a
 * copy in eventsCache, so the live list can be edited during the loop.
 */
namespace Com.CalriNo.Util {
	internal class TimeStampedEventArgsQueue< T > where T: TimeStampedEventArgs {
		internal TimeStampedEventArgsQueue( long expireAfterTicks ) {
			this.expireAfterTicks = expireAfterTicks;
		}
		
		internal long ExpireAfterTicks {
			get {
				lock( ThreadLock ) {
					return expireAfterTicks;
				}
			}
			set {
				lock( ThreadLock ) {
					expireAfterTicks = value;
				}
			}
		}
		internal bool KeepEnqueuedEvents {
			get {
				lock( ThreadLock ) {
					return keepEnqueuedEvents;
				}
			}
			set {
				lock( ThreadLock ) {
				 keepEnqueuedEvents = value;
				}
			}
		}

		/// <param name="evt">The event, which should be enqueued.</param>
		/// <returns>true, if event evt can be enqueued; otherwise false.</returns>
		internal bool TryEnqueue( T evt ) {
			lock( ThreadLock ) {
				// Without a Supercede predicate, or with an empty queue, nothing is pruned and the
				// event is simply appended.
				if( supercede != null && events.Count > 0 ) { // invoke supercede only if there is any event in the queue to compare with.
					eventsCache.Clear();
					eventsCache.AddRange( events );
					
					var now = System.DateTime.Now;
					// Ticks are 100 ns units, so with ExpireAfterTicks at 10,000,000 an event
					// created more than one second ago falls below this cutoff.
					var expiredTimeTicks = now.Ticks - ExpireAfterTicks;
					
					if( keepEnqueuedEvents ) {
						bool add = true;
						foreach( var e in eventsCache ) {
							// Remove expired events.
							if( e.CreatedAt.Ticks < expiredTimeTicks ) {
								events.Remove( e );
							}
							// Override checking; if returns true; skip adding of new event
							else if( supercede( evt, e ) ) {
								// The loop keeps going after a match, so the remaining expired
								// events are still removed before the new event is rejected.
								add = false;
							}
						}
						if( !add ) {
							return false;
						}
					} else {
						// Override old events.
						// Override checking: if returns true; remove old event
						// Remove expired events.
						foreach( var e in eventsCache ) {
							if(
								e.CreatedAt.Ticks < expiredTimeTicks
								|| supercede( evt, e )
							) {
								events.Remove( e );
							}
						}
					}
				}
				events.Add( evt );
				return true;
			}
		}
		
		internal System.Func<T,T,bool> Supercede {
			get {
				lock( ThreadLock ) {
					return supercede;
				}
			}
			set {
				lock( ThreadLock ) {
					supercede = value;
				}
			}
		}
		
		internal T[] CurrentEvents {
			get {
				lock( ThreadLock ) {
					if( events.Count > 0 ) {
						eventsCache.Clear();
						eventsCache.AddRange( events );
						
						var now = System.DateTime.Now;
						var expiredTimeTicks = now.Ticks - ExpireAfterTicks;
						foreach( var e in eventsCache ) {
							// Remove expired events.
							if( e.CreatedAt.Ticks < expiredTimeTicks ) {
								events.Remove( e );
							}
						}
						
						// A fresh array is returned, so callers can keep it while the queue
						// changes; an empty queue gives a zero-length array.
						var tempEvts = new T[events.Count];
						events.CopyTo( tempEvts );
						return tempEvts;
					}
					return new T[0];
				}
			}
		}
		
		internal void RemoveWhere( System.Func<T, bool> remove ) {
			lock( ThreadLock ) {
				if( events.Count > 0 ) {
					eventsCache.Clear();
					eventsCache.AddRange( events );
					
					var now = System.DateTime.Now;
					var expiredTimeTicks = now.Ticks - ExpireAfterTicks;
					foreach( var e in eventsCache ) {
						// Remove expired events.
						if( e.CreatedAt.Ticks < expiredTimeTicks || remove( e ) ) {
							events.Remove( e );
						}
					}
				}
			}
		}
		
		internal void Clear() {
			lock( ThreadLock ) {
				events.Clear();
			}
		}
		
		private long expireAfterTicks;
		private bool keepEnqueuedEvents;
		
		private System.Func<T,T,bool> supercede;
		private System.Collections.Generic.List<T> events = new System.Collections.Generic.List<T>();
		private System.Collections.Generic.List<T> eventsCache = new System.Collections.Generic.List<T>();
		
		/// <summary>
		/// It is internal rather than private, so code in the assembly can lock it around several
		/// calls.
		/// </summary>
		internal readonly object ThreadLock = new object();
 	}
}
