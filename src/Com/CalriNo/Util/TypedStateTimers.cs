/*
 * Runs typed callbacks on System.Threading.Timer instances, each wrapped in a StateRef that
 * carries the state value, its timer and its flags. create builds the timer callback. UI refs are
 * marshalled to UiControl through BeginInvoke and are disposed when the control has no handle or
 * is disposed. Before any callback runs, CheckInvokeAll, and for UI refs also CheckInvokeUi, can
 * veto it and ask for all refs, or only the UI refs, to be disposed. Start adds a ref to stateRefs
 * and Dispose removes it, so the list holds only started refs that are not yet disposed.
 */
namespace Com.CalriNo.Util {
	internal class TypedStateTimers: System.IDisposable {
		internal TypedStateTimers( int initialCapacity ) {
			stateRefs = new System.Collections.Generic.List<StateRefBase>( initialCapacity );
		}
		
		internal CheckInvokeAll CheckInvokeAllDelegate {
			get {
				lock( ThreadLock ) {
					return checkInvokeAllDelegate;
				}
			}
			set {
				lock( ThreadLock ) {
					checkInvokeAllDelegate = value;
				}
			}
		}
		internal CheckInvokeUi CheckInvokeUiDelegate {
			get {
				lock( ThreadLock ) {
					return checkInvokeUiDelegate;
				}
			}
			set {
				lock( ThreadLock ) {
					checkInvokeUiDelegate = value;
				}
			}
		}
		
		internal System.Windows.Forms.Control UiControl {
			get {
				lock( ThreadLock ) {
					return uiControl;
				}
			}
			set {
				lock( ThreadLock ) {
					uiControl = value;
				}
			}
		}
		
		private void Add( StateRefBase stateRef ) {
			lock( ThreadLock ) {
				stateRefs.Add( stateRef );
			}
		}
		private void Remove( StateRefBase stateRef ) {
			lock( ThreadLock ) {
				stateRefs.Remove( stateRef );
			}
		}
		/// <summary>
		/// The timer's state argument is read while stateRef is still null, so the lambdas ignore s
		/// and use the captured variable. It holds the ref by the time the timer can fire, because
		/// each timer is created with an infinite due time.
		/// </summary>
		private StateRef<T> create< T >( T state, TypedCallback<T> callback, bool isUiInvoke, bool isInvokeAndDispose, int dueTime ) {
			StateRef<T> stateRef = null;
			if( isUiInvoke ) {
				stateRef = new StateRef<T>(
					this,
					state,
					new System.Threading.Timer(
						s => {
							System.Windows.Forms.Control uiControl = UiControl;
							// BeginInvoke needs a created window handle, so the control is checked
							// on the timer thread before marshalling.
							if( uiControl != null && uiControl.IsHandleCreated && !uiControl.IsDisposed ) {
								uiControl.BeginInvoke( (System.Windows.Forms.MethodInvoker)( () => {
									CheckInvokeAll checkInvokeAll = CheckInvokeAllDelegate;
									if( checkInvokeAll != null ) {
										bool disposeAll = false;
										// A false result vetoes this callback. If the delegate
										// also sets disposeAll, every registered ref is disposed,
										// including this one when it was started.
										if( !checkInvokeAll( ref disposeAll ) ) {
											if( disposeAll ) {
												DisposeAll();
											}
											return;
										}
									}
									CheckInvokeUi checkInvokeUi = CheckInvokeUiDelegate;
									if( checkInvokeUi != null ) {
										bool disposeAllUiOnly = false;
										if( !checkInvokeUi( ref disposeAllUiOnly ) ) {
											if( disposeAllUiOnly ) {
												DisposeAllUiOnly();
											}
											return;
										}
									}
									// The ref may be disposed between the timer firing and this
									// delegate running on the UI thread, so the callback is
									// skipped then.
									if( !stateRef.IsDisposed ) {
										callback( stateRef );
									}
									if( stateRef.IsInvokeAndDispose ) {
										stateRef.Dispose();
									}
								}));
								return;
							}
							// With no usable control, the ref is disposed without running its
							// callback.
							stateRef.Dispose();
						},
						stateRef,
						System.Threading.Timeout.Infinite,
						System.Threading.Timeout.Infinite
					),
					isUiInvoke,
					isInvokeAndDispose
				);
			} else {
				stateRef = new StateRef<T>(
					this,
					state,
					new System.Threading.Timer(
						s => {
							CheckInvokeAll checkInvokeAll = CheckInvokeAllDelegate;
							if( checkInvokeAll != null ) {
								bool disposeAll = false;
								if( !checkInvokeAll( ref disposeAll ) ) {
									if( disposeAll ) {
										DisposeAll();
									}
									return;
								}
							}
							if( !stateRef.IsDisposed ) {
								callback( stateRef );
							}
							if( stateRef.IsInvokeAndDispose ) {
								stateRef.Dispose();
							}
						},
						stateRef,
						System.Threading.Timeout.Infinite,
						System.Threading.Timeout.Infinite
					),
					isUiInvoke,
					isInvokeAndDispose
				);
			}
			// Only one-shot refs start here; refs from Create and CreateOnUi stay idle until the
			// caller calls Start.
			if( isInvokeAndDispose ) {
				stateRef.Start( dueTime, System.Threading.Timeout.Infinite );
			}
			return stateRef;
		}
		internal StateRef<T> Create<T>( T state, TypedCallback<T> callback ) {
			return create( state, callback, false, false, System.Threading.Timeout.Infinite );
		}
		internal void InvokeAndDispose<T>( int dueTime, T state, TypedCallback<T> callback ) {
			create( state, callback, false, true, dueTime );
		}
		
		internal StateRef<T> CreateOnUi<T>( T state, TypedCallback<T> callback ) {
			return create( state, callback, true, false, System.Threading.Timeout.Infinite );
		}
		internal void InvokeAndDisposeOnUi<T>( int dueTime, T state, TypedCallback<T> callback ) {
			create( state, callback, true, true, dueTime );
		}
		
		internal void DisposeAll() {
			StateRefBase[] refs;
			lock( ThreadLock ) {
				// The snapshot is needed because each Dispose calls Remove, which edits stateRefs,
				// and a foreach over the live list would then fail.
				refs = stateRefs.ToArray();
			}
			foreach( var stateRef in refs ) {
				stateRef.Dispose();
			}
		}
		internal void DisposeAllUiOnly() {
			StateRefBase[] refs;
			lock( ThreadLock ) {
				refs = stateRefs.ToArray();
			}
			foreach( var stateRef in refs ) {
				if( stateRef.IsUiInvoke ) {
					stateRef.Dispose();
				}
			}
		}
		
		/// <summary>
		/// After this, UiControl is null, so any UI timer that still fires disposes its ref instead
		/// of invoking.
		/// </summary>
		public void Dispose() {
			DisposeAll();
			lock( ThreadLock ) {
				uiControl = null;
				checkInvokeAllDelegate = null;
				checkInvokeUiDelegate = null;
			}
		}
		
		internal delegate bool CheckInvokeAll( ref bool disposeAll );
		internal delegate bool CheckInvokeUi( ref bool disposeAllUiOnly );
		internal delegate void TypedCallback< T >( StateRef<T> state );
		
		/// <summary>
		/// Each ref has its own lock, separate from the parent's. Start and Dispose take it before
		/// the parent's lock, and DisposeAll lets go of the parent lock before disposing refs,
		/// which keeps one lock order.
		/// </summary>
		internal class StateRefBase: System.IDisposable {
			internal StateRefBase( TypedStateTimers parent, System.Threading.Timer timer, bool isUiInvoke, bool isInvokeAndDispose ) {
				lock( ThreadLock ) {
					IsUiInvoke = isUiInvoke;
					IsInvokeAndDispose = isInvokeAndDispose;
					Parent = parent;
					Timer = timer;
				}
			}
			
			internal bool IsUiInvoke { get; private set; }
			internal bool IsInvokeAndDispose { get; private set; }
			
			internal TypedStateTimers Parent { get; private set; }
			internal System.Threading.Timer Timer { get; private set; }
			
			internal void Start( int dueTime, int period ) {
				lock( ThreadLock ) {
					// Start takes effect once; later calls and calls after Dispose do nothing. A
					// period other than Infinite makes the timer repeat.
					if( !isDisposed && !hasStarted ) {
						Parent.Add( this );
						Timer.Change( dueTime, period );
						hasStarted = true;
					}
				}
			}
			
			/// <summary>
			/// Repeated calls return early. Parent and Timer are nulled, and the isDisposed flag
			/// stops Start from touching them afterwards.
			/// </summary>
			public virtual void Dispose() {
				lock( ThreadLock ) {
					if( isDisposed ) {
						return;
					}
					isDisposed = true;
					Parent.Remove( this );
					Timer.Dispose();
					Parent = null;
					Timer = null;
				}
			}
			
			internal bool IsDisposed {
				get {
					lock( ThreadLock ) {
						return isDisposed;
					}
				}
			}
			
			private bool hasStarted;
			private bool isDisposed;
			protected object ThreadLock = new object();
		}
		internal class StateRef<T>: StateRefBase {
			internal StateRef( TypedStateTimers parent, T state, System.Threading.Timer timer, bool isUiInvoke, bool isInvokeAndDispose ):
			base( parent, timer, isUiInvoke, isInvokeAndDispose ) {
				lock( ThreadLock ) {
					this.state = state;
				}
			}
			
			internal T State {
				get {
					lock( ThreadLock ) {
						return state;
					}
				}
				set {
					lock( ThreadLock ) {
						state = value;
					}
				}
			}
			
			public override void Dispose() {
				lock( ThreadLock ) {
					// The State setter takes the same lock again, which Monitor allows. Resetting
					// it to default drops the reference to the state object.
					base.Dispose();
					State = default( T );
				}
			}
			
			private T state;
		}
		
		/// <summary>
		/// Holds only refs that were started and not yet disposed.
		/// </summary>
		private System.Collections.Generic.List<StateRefBase> stateRefs;
		
		private TypedStateTimers.CheckInvokeAll checkInvokeAllDelegate;
		private TypedStateTimers.CheckInvokeUi checkInvokeUiDelegate;
		private System.Windows.Forms.Control uiControl;
		private object ThreadLock = new object();
	}
}
