/*
 * Routes dashboard events to typed subscribers and moves work onto the right thread for one
 * AuctionDashboard instance. InvokeEvent and BeginInvokeEvent pick the event field that matches
 * the argument type and pass it to DispatchEvent. DispatchEvent runs the handlers inline, or
 * queues them through BeginInvokeOnMainThread on the mainThreadinvoker control, and then asks the
 * chart to refresh when the event requests it. The helper methods queue actions onto the main
 * control, the chart form's UI thread or the thread pool, and each one drops the action if the
 * dashboard is no longer alive when it runs. Left clicks on the chart panel update modifier click
 * counters, which AdMouseEventArgs exposes to the layout manager, while key and focus listeners
 * reset them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using NinjaTrader.Indicator;
using Com.CalriNo.Util;
using static Com.AuctionDashboard.UI.Forms.AdShortcutKeys;


namespace Com.AuctionDashboard
{
	internal class AdEventManager : AbstractAdComponent
	{
		/// <summary>
		/// Target of every main-thread BeginInvoke. The constructor picks it from the open forms,
		/// OnInitialize replaces it with the chart form when the UI is alive, and OnDispose nulls
		/// it, after which main-thread helpers return false.
		/// </summary>
		private Control mainThreadinvoker;
		/// <summary>
		/// Counters of consecutive left clicks made with Ctrl, Shift or Alt held. A click without
		/// that modifier, releasing the modifier, Escape, or focus leaving the chart form sets a
		/// counter back to zero.
		/// </summary>
		private int controlClickCount;
		private int shiftClickCount;
		private int altClickCount;
		/// <summary>
		/// Guards addMultipleClickListeners so the key and focus handlers are attached only once.
		/// removeMultipleClickListeners sets it back to true when a target is null, so a later call
		/// retries the removal.
		/// </summary>
		private bool isMultipleClickListenersAdded;
	
		/// <summary>
		/// Prefers the form named "ControlCenterForm". Otherwise it uses the second open form when
		/// at least two are open, and the first form when fewer are open.
		/// </summary>
		internal AdEventManager(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
		{
			foreach (Form localForm in Application.OpenForms)
			{
				if (!localForm.Name.Equals("ControlCenterForm"))
				{
					continue;
				}

				mainThreadinvoker = localForm;	
				break;
			}

			if (mainThreadinvoker == null)
			{
				if (Application.OpenForms.Count >= 2)
				{
					mainThreadinvoker = Application.OpenForms[1];
					return;
				}

				mainThreadinvoker = Application.OpenForms[0];
			}
		}

		protected override void OnInitialize ()
		{
			// Without a live UI, the constructor's form stays the main-thread target, and neither
			// the click handler nor the wheel-zoom child is added.
			if (!Ad.AdIsUiAlive)
			{
				return;
			}
	
			// From here on, main-thread actions are posted to the chart form's message loop rather
			// than to the form chosen in the constructor.
			mainThreadinvoker = Ad.AdChartForm;
			addChartPanelHandlers();
			AddChild(new MouseWheelZoom(Ad));
		}

		protected override void OnDispose ()
		{
			if (!IsInitialized)
			{
				return;
			}
			
			// Headless instances never attached panel handlers, so there is nothing to detach.
			if (!Ad.AdIsHeadlessInstance)
			{
				removeAllChartPanelHandlers();
			}

			// Release AuctionDashboard event handlers
			MarketDataEvent = null;
			// Clearing the event fields drops every subscriber, so a later dispatch finds a null
			// handler and returns true without doing anything.
			AvEvent = null;
			FilterEvent = null;
			StrategiesEvent = null;
			DeltasEvent = null;
			BarsEvent = null;
			SessionProfilesEvent = null;
			ChartEvent = null;
			OneClickChartTradingEvent = null;
			ChartControlEvent = null;
			PlotElementsEvent = null;
			AdEvent = null;

			mainThreadinvoker = null;
		}	

		internal event EventHandler<AdMarketDataEventArgs> MarketDataEvent;
		internal event EventHandler<AdAvEventArgs> AvEvent;
		internal event EventHandler<AdFilterEventArgs> FilterEvent;
		internal event EventHandler<AdStrategiesEventArgs> StrategiesEvent;
		internal event EventHandler<AdDeltasEventArgs> DeltasEvent;
		internal event EventHandler<AdBarsEventArgs> BarsEvent;
		internal event EventHandler<AdSessionProfilesEventArgs> SessionProfilesEvent;
		internal event EventHandler<AdChartEventArgs> ChartEvent;
		internal event EventHandler<AdOneClickChartTradingEventArgs> OneClickChartTradingEvent;
		internal event EventHandler<AdChartControlEventArgs> ChartControlEvent;
		internal event EventHandler<AdPlotElementsEventArgs> PlotElementsEvent;
		internal event EventHandler<AdEventArgs> AdEvent;
	
		internal void InvokeEvent<E>(object sender, AbstractAdEventArgs<E> e)
		{
			invokeEventImpl(sender, e, false);
		}
	
		internal void BeginInvokeEvent<E>(object sender, AbstractAdEventArgs<E> e)
		{
			invokeEventImpl(sender, e, true);
		}
	
		/// <summary>
		/// The type tests run in order and the first match wins, so a more specific argument type
		/// must be tested before any type it derives from. Argument types not listed here are
		/// ignored without any error. The casts go through object because E is a generic parameter.
		/// </summary>
		private void invokeEventImpl<E>(object sender, AbstractAdEventArgs<E> evt, bool beginInvoke)
		{
			if ((object) evt is AdMarketDataEventArgs)
			{
				DispatchEvent(sender, (AdMarketDataEventArgs) (object) evt, MarketDataEvent, beginInvoke);
			}
			else if ((object) evt is AdAvEventArgs)
			{
				DispatchEvent(sender, (AdAvEventArgs) (object) evt, AvEvent, beginInvoke);
			}
			else if ((object) evt is AdFilterEventArgs)
			{
				DispatchEvent(sender, (AdFilterEventArgs) (object) evt, FilterEvent, beginInvoke);
			}
			else if ((object) evt is AdStrategiesEventArgs)
			{
				DispatchEvent(sender, (AdStrategiesEventArgs) (object) evt, StrategiesEvent, beginInvoke);
			}
			else if ((object) evt is AdDeltasEventArgs)
			{
				DispatchEvent(sender, (AdDeltasEventArgs) (object) evt, DeltasEvent, beginInvoke);
			}
			else if ((object) evt is AdBarsEventArgs)
			{
				DispatchEvent(sender, (AdBarsEventArgs) (object) evt, BarsEvent, beginInvoke);
			}
			else if ((object) evt is AdSessionProfilesEventArgs)
			{
				DispatchEvent(sender, (AdSessionProfilesEventArgs) (object) evt, SessionProfilesEvent, beginInvoke);
			}
			else if ((object) evt is AdChartEventArgs)
			{
				DispatchEvent(sender, (AdChartEventArgs) (object) evt, ChartEvent, beginInvoke);
			}
			else if ((object) evt is AdOneClickChartTradingEventArgs)
			{
				DispatchEvent(sender, (AdOneClickChartTradingEventArgs) (object) evt, OneClickChartTradingEvent, beginInvoke);
			}
			else if ((object) evt is AdChartControlEventArgs)
			{
				DispatchEvent(sender, (AdChartControlEventArgs) (object) evt, ChartControlEvent, beginInvoke);
			}
			else if ((object) evt is AdPlotElementsEventArgs)
			{
				DispatchEvent(sender, (AdPlotElementsEventArgs) (object) evt, PlotElementsEvent, beginInvoke);
			}
			else if ((object) evt is AdEventArgs)
			{
				DispatchEvent(sender, (AdEventArgs) (object) evt, AdEvent, beginInvoke);
			}
		}

		/// <summary>
		/// Returns true when there are no subscribers or the handlers ran or were queued. Returns
		/// false when the synchronous path finds the dashboard dead, or when the main-thread queue
		/// refuses the action.
		/// </summary>
		internal bool DispatchEvent<E> (object sender, E evt, EventHandler<E> handler, bool beginInvoke) where E: AdEventArgsBase
		{
			EventHandler<E> delegateHandler = handler;
			if (delegateHandler == null)
			{
				return true;
			}
	
			if (Logger.IsDebugVerbose)
			{
				// A sender implementing OverridesToString is logged through its GetToString member
				// instead of the object itself.
				LogAndPrint(ManagedLogger.LogLevel.DebugVerbose, "AdEventManager.DispatchEvent: ", evt, ", sender=", sender is OverridesToString ? ((OverridesToString)sender).GetToString : sender);
			}
	
			if (beginInvoke)
			{
				// On the asynchronous path the refresh happens inside the queued action, after the
				// handlers have run. The method returns at 187, so the refresh below serves only
				// the synchronous path.
				Action localAction = delegate {
					delegateHandler.Invoke(sender, evt);
					// Chart-control events never trigger a refresh, even when they request one.
					if (Ad.AdIsUiAlive && evt.UiRefreshRequested && !(evt is AdChartControlEventArgs))
					{
						Ad.AdChart.RefreshNowAsync();
					}
				};

				return BeginInvokeOnMainThread(localAction);
			}
			else
			{

				// The synchronous path checks liveness but runs the handlers on the caller's
				// thread, without marshalling.
				if (!Ad.AdIsAlive)
				{
					return false;
				}

				delegateHandler.Invoke(sender, evt);
			}

			if (Ad.AdIsUiAlive && evt.UiRefreshRequested && !(evt is AdChartControlEventArgs))
			{
				Ad.AdChart.RefreshNowAsync();
			}

			return true;
		}

		// Add or remove an EventHandler on the CrossChartEvent event
		internal void CrossChartEventHandler(EventHandler<AdEventArgsBase> eventHandler, bool addHandler)
		{
			// The event lives on a static singleton, so a handler added here is shared by every
			// dashboard in the process. It stays referenced until it is removed with the same
			// delegate or CrossChartEventManager.Dispose clears the event.
			CrossChartEventManager.CrossChartEventHandler(eventHandler, addHandler);
		}
	
		// Invoke CrossChartEvent event. Sender is any AbstractAdComponent. Should only be used in OnDispose() or in reaction
		// to another AdChart event. The AdEventArgsBase.Tags list contains a list of parent AuctionDashboards which will also
		// get UI-refreshes, if appropriate.
		internal void InvokeCrossChartEvent(object sender, AdEventArgsBase e)
		{
			// Passes this dashboard so the cross-chart call can check that it is alive and log
			// through it.
			CrossChartEventManager.InvokeCrossChartEvent(Ad, sender, e);
		}
	
		// Are we the parent thread
		internal bool IsMainThread()
		{
			// Compares against the thread recorded on the dashboard; the UI check below works the
			// same way with the UI thread.
			return Thread.CurrentThread == Ad.AdMainThread;
		}
		
		// Are we the UI thread
		internal bool IsUiThread()
		{
			return Thread.CurrentThread == Ad.AdUiThread;
		}

		// Begin an asynchronous invoke on the mainThreadinvoker
		internal bool BeginInvokeOnMainThread(Action action)
		{
	
			// Copying the field first means a concurrent OnDispose that nulls it cannot cause a
			// null dereference between the check and the BeginInvoke.
			Control localControl = mainThreadinvoker;
			if (!Ad.AdIsAlive || localControl == null)
			{
				return false;
			}
	
			// Liveness is checked again when the queued delegate runs, because the dashboard may
			// have died while the call waited in the message queue.
			localControl.BeginInvoke(new MethodInvoker(delegate {
				if (Ad.AdIsAlive)
				{
					action.Invoke();
				}
			}));
	
			return true;
		}
	
		// If we are called from \mainThreadinvoker, invoke the given action synchronously.
		// Otherwise, asynchronously invoke the given action on \mainThreadinvoker.
		internal bool InvokeOrBeginInvokeOnMainThread(Action action)
		{
	
			Control localControl = mainThreadinvoker;
			if (!Ad.AdIsAlive || localControl == null)
			{
				return false;
			}
	
			// When no invoke is required, the action runs inline and its effects are visible as
			// soon as this call returns; otherwise it only runs later.
			if (!localControl.InvokeRequired)
			{
				action.Invoke();
				return true;
			}
	
			return BeginInvokeOnMainThread(action);
		}
	
		// Queue the given action to a thread pool thread.
		internal bool BeginInvokeOnBackgroundThread(Action action)
		{
			if (!Ad.AdIsAlive)
			{
				return false;
			}
	
			// The work item runs on an arbitrary pool thread, so the action must not touch
			// controls directly.
			ThreadPool.QueueUserWorkItem(delegate { 
				if (Ad.AdIsAlive)
				{
					action.Invoke();
				}
			});
	
			return true;
		}
	
		// Invoke the given action on the UI thread
		internal bool BeginInvokeOnUi(Action action)
		{
			if (!Ad.AdIsUiAlive)
			{
				return false;
			}
	
			// Unlike the main-thread helpers, this always targets the chart form and checks UI
			// liveness both when queuing and when running.
			Ad.AdChartForm.BeginInvoke(new MethodInvoker(delegate {
				if (Ad.AdIsUiAlive)
				{
					action.Invoke();
				}
			}));
	
			return true;
		}
	
		// Invoke the given handler asynchronously always on the UI thread. If alwaysBeginInvoke is not set,
		// and if this method is called from the UI thread, invoke handler synchronously.
		internal EventHandler<E> UiHandler<E>(bool alwaysBeginInvoke, EventHandler<E> handler) where E: EventArgs
		{
			// Each call returns a new wrapper delegate, so a subscriber must keep the returned
			// instance to unsubscribe it later. On the queued branch, the liveness check is left
			// to BeginInvokeOnUi, and its result is ignored.
			return delegate(object s, E e) {
				if (!alwaysBeginInvoke && IsUiThread())
				{
					if(Ad.AdIsUiAlive)
					{
						handler.Invoke(s, e);
					}
				}
				else
				{
					BeginInvokeOnUi(delegate {
						handler.Invoke(s, e);
					});
				}
			};
		}
	
		// Invoke the given action on the UI thread; If we are called from the UI thread, invoke the given action synchronously.
		// Otherwise, asynchronously invoke the given action on Ad.AdChartForm.
		internal bool InvokeOrBeginInvokeOnUi(Action action)
		{
			if (IsUiThread())
			{
				// On the UI thread with a dead UI, nothing runs and false is returned instead of
				// queuing.
				if (Ad.AdIsUiAlive)
				{
					action.Invoke();
					return true;
				}
	
				return false;
			}
	
			return BeginInvokeOnUi(action);
		}
	
		// Add the ChartPanel mouse click listener
		private void addChartPanelHandlers()
		{
			// Only the click handler is attached at start-up; the key and focus handlers are added
			// on demand through AdMouseEventArgs.BeginMultipleClickGesture.
			Ad.AdChartPanel.MouseClick += new MouseEventHandler(handleMouseClick);
		}
	
		// Remove the ChartPanel mouse click and multiple click listeners
		private void removeAllChartPanelHandlers()
		{
	
			if (Ad.AdChartPanel != null)
			{
				// Removing a freshly created delegate works because delegate equality compares the
				// target and the method.
				Ad.AdChartPanel.MouseClick -= new MouseEventHandler(handleMouseClick);
			} else {
				LogAndPrint(ManagedLogger.LogLevel.Error, "AdEventManager.removeAllChartPanelHandlers(): AdChartPanel is null: will not remove MouseClick!");
			}
	
			removeMultipleClickListeners();
		}
	
		private void addMultipleClickListeners()
		{
			if (isMultipleClickListenersAdded)
			{
				return;
			}

			// Key handlers go on the panel only, while LostFocus is watched on the panel, the
			// chart control and the chart form.
			Ad.AdChartPanel.KeyUp += new KeyEventHandler(handleKeyUp);
			Ad.AdChartPanel.KeyDown += new KeyEventHandler(handleKeyDown);
			Ad.AdChartPanel.LostFocus += new EventHandler(handleLostFocus);
			Ad.AdChartControl.LostFocus += new EventHandler(handleLostFocus);
			Ad.AdChartForm.LostFocus += new EventHandler(handleLostFocus);
			
			isMultipleClickListenersAdded = true;
		}
	
		private void removeMultipleClickListeners()
		{
			if (!isMultipleClickListenersAdded)
			{
				return;
			}
	
			// The flag is cleared before the removals; any null target sets it back so a later
			// call repeats the removal. Removing a handler that is already gone has no effect.
			isMultipleClickListenersAdded = false;
	
			if (Ad.AdChartPanel != null)
			{
				Ad.AdChartPanel.KeyUp -= new KeyEventHandler(handleKeyUp);
				Ad.AdChartPanel.KeyDown -= new KeyEventHandler(handleKeyDown);
				Ad.AdChartPanel.LostFocus -= new EventHandler(handleLostFocus);
			} else {
				LogAndPrint(ManagedLogger.LogLevel.Warning, "AdEventManager.removeMultipleClickListeners(): AdChartPanel is null: will not remove KeyUp and LostFocus!");
				isMultipleClickListenersAdded = true;
			}
	
			if (Ad.AdChartControl != null)
			{
				Ad.AdChartControl.LostFocus -= new EventHandler(handleLostFocus);
			} else {
				LogAndPrint(ManagedLogger.LogLevel.Warning, "AdEventManager.removeMultipleClickListeners(): AdChartControl is null: will not remove LostFocus!");
				isMultipleClickListenersAdded = true;
			}
	
			if (Ad.AdChartForm != null)
			{
				Ad.AdChartForm.LostFocus -= new EventHandler(handleLostFocus);
			} else {
				LogAndPrint(ManagedLogger.LogLevel.Warning, "AdEventManager.removeMultipleClickListeners(): AdChartForm is null: will not remove LostFocus!");
				isMultipleClickListenersAdded = true;
			}
		}
	
		// Mouse event handlers
	
		private void handleMouseClick(object sender, MouseEventArgs e)
		{
			// A non-left click, or a dead UI, ends any gesture and is not passed to the layout
			// manager.
			if (e.Button != MouseButtons.Left)
			{
				removeMultipleClickListeners();
				return;
			}
	
			if (!Ad.AdIsUiAlive)
			{
				removeMultipleClickListeners();
				return;
			}

			// The counters are independent: a Ctrl+Shift click raises both counters. For example,
			// three Ctrl-clicks give 1, 2, 3, and a following plain click resets all three to 0.
			if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
			{
				controlClickCount = controlClickCount + 1;
			}
			else
			{
				controlClickCount = 0;
			}

			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				shiftClickCount = shiftClickCount + 1;
			}
			else
			{
				shiftClickCount = 0;
			}

			if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
			{
				altClickCount = altClickCount + 1;
			}
			else
			{
				altClickCount = 0;
			}

			// Listeners are dropped when no modifier is held. The layout manager may then call
			// BeginMultipleClickGesture again while handling this same click.
			if (controlClickCount == 0 && shiftClickCount == 0 && altClickCount == 0)
			{
				removeMultipleClickListeners();
			}

			// The args read the counters live from this manager, so the layout manager sees the
			// values just updated above.
			Ad.AdChartLayouManager.TryConsumeClick(new AdMouseEventArgs(this, e));
		}
	
		private void handleKeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				controlClickCount = 0;
				shiftClickCount = 0;
				altClickCount = 0;
				removeMultipleClickListeners();
				return;
			}
	
			// On key-up the flags show the modifiers still held. After two Ctrl-clicks, releasing
			// Ctrl while Shift stays down zeroes only the Ctrl counter.
			if (!e.Control)
			{
				controlClickCount = 0;
			}
	
			if (!e.Shift)
			{
				shiftClickCount = 0;
			}
	
			if (!e.Alt)
			{
				altClickCount = 0;
			}
	
			if (controlClickCount == 0 && shiftClickCount == 0 && altClickCount == 0)
			{
				removeMultipleClickListeners();
			}
		}

		private void handleKeyDown(object sender, KeyEventArgs e)
		{
			// Escape is also handled on key-down, so the reset happens as soon as it is pressed
			// rather than on release.
			if (e.KeyCode == Keys.Escape)
			{
				controlClickCount = 0;
				shiftClickCount = 0;
				altClickCount = 0;
				removeMultipleClickListeners();
			}
		}

		private void handleLostFocus(object sender, EventArgs e)
		{
			// Focus moving between the panel, chart control and chart form stays inside the chart
			// form and is ignored. The counters reset only when focus leaves the form or the UI is
			// dead.
			if (Ad.AdIsUiAlive && Ad.AdChartForm.ContainsFocus)
			{
				return;
			}
	
			controlClickCount = 0;
			shiftClickCount = 0;
			altClickCount = 0;
			removeMultipleClickListeners();
		}

		// Make our CrossChart event inner static singleton class
		private sealed class CrossChartEventManager
		{
			// The CrossChart event
			internal event EventHandler<AdEventArgsBase> CrossChartEvent;
		
			// Singleton instance of the CrossChart static event handler
			private static readonly CrossChartEventManager Instance = new CrossChartEventManager();

			// Release all CrossChart event listeners from this class
			internal static void Dispose()
			{
				Instance.CrossChartEvent = null;
			}

			// Add or remove an EventHandler on the CrossChartEvent event
			internal static void CrossChartEventHandler(EventHandler<AdEventArgsBase> eventHandler, bool addHandler)
			{
				if (addHandler)
				{
					Instance.CrossChartEvent += eventHandler;
				}
				else
				{
					Instance.CrossChartEvent -= eventHandler;
				}
			}
		
			// Invoke CrossChartEvent event. Sender is any AbstractAdComponent. Should only be used in OnDispose() or in reaction
			// to another AdChart event. The AdEventArgsBase.Tags list contains a list of parent AuctionDashboards which will also
			// get UI-refreshes, if appropriate.
			internal static void InvokeCrossChartEvent(NinjaTrader.Indicator.AuctionDashboard ad, object sender, AdEventArgsBase evt)
			{
				// The local copy keeps a concurrent unsubscribe from nulling the event between the
				// null check and the call.
				EventHandler<AdEventArgsBase> localEventHandler = Instance.CrossChartEvent;
				if (localEventHandler != null && ad.AdIsAlive)
				{
					ad.AdClientDebugger.Logger.LogAndPrint(ManagedLogger.LogLevel.Debug, "CrossChartEventManager.InvokeCrossChartEvent: ", evt);
					localEventHandler(sender, evt);
					
					if (evt.UiRefreshRequested)
					{
						foreach (object tag in evt.Tags)
						{
							if (tag is NinjaTrader.Indicator.AuctionDashboard)
							{
								NinjaTrader.Indicator.AuctionDashboard localAd = (NinjaTrader.Indicator.AuctionDashboard)tag;
								if (localAd.AdIsUiAlive)
								{
									localAd.AdChart.RefreshNowAsync();
								}
							}
						}
					}
				}
			}
		}

		// MouseWheel interactions
		private class MouseWheelZoom : AbstractAdComponent
		{
			private MouseGestures.IMouseGestureModifiers timeZoomModifiers;
			private MouseGestures.IMouseGestureModifiers priceZoomModifiers;
			private MouseGestures.IMouseGestureModifiers priceShiftModifiers;

			internal MouseWheelZoom(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
			{
			}

			protected override void OnInitialize ()
			{
				// These variables should not change once set
				timeZoomModifiers = MouseGestures.GetModifiers(MouseGestures.MouseGesture.MouseWheelTimeZoom);
				priceZoomModifiers = MouseGestures.GetModifiers(MouseGestures.MouseGesture.MouseWheelPriceZoom);
				priceShiftModifiers = MouseGestures.GetModifiers(MouseGestures.MouseGesture.MouseWheelPriceShift);
				
				// Subscribing to chart events lets SetEnabled follow display-mode changes made
				// after start-up.
				AdEvents.ChartEvent += handleChartEvent;
				
				SetEnabled();
			}	

			protected override void OnDispose ()
			{
				// Removing the wheel handler is harmless even when SetEnabled never attached it.
				AdEvents.ChartEvent -= handleChartEvent;
				Ad.AdChartPanel.MouseWheel -= handleMouseWheel;
			}

			private void handleChartEvent(object sender, AdChartEventArgs e)
			{
				if (e.State == AdChartEventArgsState.DisplayModeChanged)
				{
					SetEnabled();
				}
			}

			// Enabled for Simple and Composite DisplayModes
			internal void SetEnabled()
			{
				// Removing first ensures that repeated SetEnabled calls never attach the handler
				// twice. It is attached only with a live UI and a display mode other than Profile.
				Ad.AdChartPanel.MouseWheel -= handleMouseWheel;
				
				if (Ad.AdIsUiAlive && Ad.AdProps.Chart.DisplayMode != AdChartDisplayModes.Profile)
				{
					Ad.AdChartPanel.MouseWheel += handleMouseWheel;
				}
			}

			private void handleMouseWheel(object sender, MouseEventArgs e)
			{
				// Only HandledMouseEventArgs can be marked handled, so other wheel args are
				// ignored entirely.
				if (!(e is HandledMouseEventArgs))
				{
					return;
				}

				// The first matching modifier set wins, in the order time zoom, price zoom, price
				// shift. With Delta 120 and 3 scroll lines, time zoom passes 120*3/240f = 1.5 to
				// the DPI scaling, and the int cast truncates that result toward zero.
				if (((MouseGestures.IModifierKeys)timeZoomModifiers).IsMatch(Control.ModifierKeys, false))
				{
					((HandledMouseEventArgs)e).Handled = true;
					Ad.AdChartLayouManager.BarSpace = Ad.AdChartLayouManager.BarSpace + (int) Ad.AdPlots.GetDpiScaledWidth(e.Delta * SystemInformation.MouseWheelScrollLines / 240f);
				}
				else if (((MouseGestures.IModifierKeys)priceZoomModifiers).IsMatch(Control.ModifierKeys, false))
				{
					((HandledMouseEventArgs)e).Handled = true;
					// Price zoom and shift divide by 120, so the same notch passes 120*3/120 =
					// 3.0, and a downward notch (Delta -120) passes -3.0.
					Ad.AdChart.AutoScale.ScalePriceAxis(e.Delta * SystemInformation.MouseWheelScrollLines / 120d);
				}
				else if (((MouseGestures.IModifierKeys)priceShiftModifiers).IsMatch(Control.ModifierKeys, false))
				{
					((HandledMouseEventArgs)e).Handled = true;
					Ad.AdChart.AutoScale.ShiftPriceAxis(e.Delta * SystemInformation.MouseWheelScrollLines / 120d);
				}
			}
		}

		// MouseEventArgs implementation for client mouse actions
		internal class AdMouseEventArgs : EventArgs
		{
			private AdEventManager adEventManager;
	
			private MouseEventArgs mouseEventArgs;
			
			internal AdMouseEventArgs(AdEventManager adEventManager, MouseEventArgs mouseEventArgs)
			{
				this.adEventManager = adEventManager;
				this.mouseEventArgs = mouseEventArgs;
			}
	
			internal void BeginMultipleClickGesture()
			{
				// Attaching the key and focus listeners is what lets later key releases, Escape or
				// focus loss reset the counters.
				adEventManager.addMultipleClickListeners();
			}
	
			internal void EndMultipleClickGesture()
			{
				adEventManager.removeMultipleClickListeners();
			}
	
			internal Point Location
			{
				get { return mouseEventArgs.Location; }
			}
	
			internal bool Control
			{
				// Reads the current keyboard state, so this can differ from the state at click
				// time if it is read later.
				get { return (System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control; }
			}
	
			internal bool Shift
			{
				get { return (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) == Keys.Shift; }
			}
	
			internal bool Alt
			{
				get { return (System.Windows.Forms.Control.ModifierKeys & Keys.Alt) == Keys.Alt; }
			}
	
			internal int ControlClickCount
			{
				get { return adEventManager.controlClickCount; }
			}
	
			internal int ShiftClickCount
			{
				get { return adEventManager.shiftClickCount; }
			}
	
			internal int AltClickCount
			{
				get { return adEventManager.altClickCount; }
			}
	
			public override string ToString()
			{
				// Also reports whether the gesture listeners are currently attached.
				return "AdMouseEventArgs[Location="+Location+", Control="+Control+", Shift="+Shift+", Alt="+Alt+", ControlClickCount="+ControlClickCount+", ShiftClickCount="+ShiftClickCount+", AltClickCount="+AltClickCount+", Is BeginMultipleClickGesture="+adEventManager.isMultipleClickListenersAdded+"]";
			}
		}
	}
}
