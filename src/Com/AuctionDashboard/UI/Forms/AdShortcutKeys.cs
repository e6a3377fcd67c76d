/*
 * Manages keyboard shortcuts for dashboard actions and property views, and the modifier-key
 * combinations that trigger mouse gestures. Action bindings live in a dictionary from key
 * combination to action type full name. That dictionary is saved to an XML app-data file and
 * broadcast to the other chart instances, which reload it and raise the same change events against
 * their own objects. Property-view bindings are not kept in the dictionary; each view holds its
 * own keys, so lookups search both places. The nested MouseGestures class holds one static,
 * persisted set of Control/Shift/Alt modifiers per gesture, loaded once when that class is first
 * used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using Microsoft.Win32;

using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;

using Com.AuctionDashboard.Resources;
using Com.AuctionDashboard.UI.Forms;
using Com.CalriNo.Util;

namespace Com.AuctionDashboard.UI.Forms
{
	/// <summary>
	/// Each instance is tied to one dashboard and its own action and property-view objects, so
	/// bindings are stored by type name and matched to local instances when they are applied.
	/// </summary>
	internal class AdShortcutKeys: AbstractAdComponent
	{
		/// <summary>Keys with hotkey modifiers (Control, Shift, Alt) or other keys that indicate an illegal shortcut</summary>
		internal static IList<Keys> ModifiersAndIllegalShortcutKeys = new List<Keys>(
			new Keys[] {
				Keys.Alt, Keys.Apps, Keys.Attn, Keys.Back, Keys.BrowserBack, Keys.BrowserFavorites, 
				Keys.BrowserForward, Keys.BrowserHome, Keys.BrowserRefresh, Keys.BrowserSearch, Keys.BrowserStop, 
				Keys.Capital, Keys.CapsLock, Keys.Control, Keys.ControlKey, Keys.Crsel, Keys.EraseEof, Keys.Execute, 
				Keys.Exsel, Keys.FinalMode, Keys.HanguelMode, Keys.HangulMode, Keys.HanjaMode, Keys.Help, 
				Keys.Home, Keys.IMEAccept, Keys.IMEAceept, Keys.IMEConvert, Keys.IMEModeChange, Keys.IMENonconvert, 
				Keys.JunjaMode, Keys.KanaMode, Keys.KanjiMode, Keys.KeyCode, Keys.LaunchApplication1, Keys.LaunchApplication2, 
				Keys.LaunchMail, Keys.LButton, Keys.LControlKey, Keys.LineFeed, Keys.LMenu, Keys.LShiftKey, Keys.LWin, 
				Keys.MButton, Keys.MediaNextTrack, Keys.MediaPlayPause, Keys.MediaPreviousTrack, Keys.MediaStop, 
				Keys.Menu, Keys.Modifiers, Keys.NoName, Keys.None, Keys.NumLock, Keys.Pa1, Keys.Packet, 
				Keys.Play, Keys.Prior, Keys.ProcessKey, Keys.RButton, Keys.RControlKey, Keys.RMenu, Keys.RShiftKey, 
				Keys.RWin, Keys.Scroll, Keys.Select, Keys.SelectMedia, Keys.Separator, Keys.Shift, Keys.ShiftKey, 
				Keys.Sleep, Keys.Snapshot, Keys.VolumeDown, Keys.VolumeMute, Keys.VolumeUp, Keys.XButton1, Keys.XButton2,
				Keys.Zoom });
		
		/// <summary>Returns all shortcut keys without modifiers or other keys that indicate an illegal shortcut</summary>
		internal static List<Keys> ListAllKeysWithoutModifiersAndIllegalShortcutKeys()
		{
			// Keys is a flags enum, so Enum.GetValues also returns the modifier and mask members;
			// the list check is what removes them.
			var allKeys = new List<Keys>();
			foreach (var key in Enum.GetValues(typeof(Keys))) {
				if (!ModifiersAndIllegalShortcutKeys.Contains((Keys)key)) {
					allKeys.Add((Keys)key);
				}
			}
			return allKeys;
		}
		
		/// <summary>
		/// Accepts a key code plus at least one of Control, Alt or Shift, where the key code is not
		/// in the illegal list. For example, Control|F5 passes. Shift alone fails because its key
		/// code bits are 0. Control|ShiftKey fails because ShiftKey is in the list.
		/// </summary>
		internal static bool IsValidShortcut(Keys keys)
		{
			return keys != Keys.None && (keys & Keys.KeyCode) != 0 && (keys & Keys.Modifiers) != 0 &&
				((keys & Keys.Modifiers & Keys.Control) == Keys.Control || 
					(keys & Keys.Modifiers & Keys.Alt) == Keys.Alt || 
					(keys & Keys.Modifiers & Keys.Shift) == Keys.Shift) && 
				!ModifiersAndIllegalShortcutKeys.Contains(keys & Keys.KeyCode);
		}
		/// <summary>
		/// Name under which the action shortcut dictionary is persisted; every chart instance reads
		/// and writes the same entry.
		/// </summary>
		private static readonly string AdPersistedKey = "AdShortcutKeyManager";
		/// <summary>dictionary of shortcutKeys to type FullNames</summary>
		private SerializableDictionary<Keys, string> shortcuts = new SerializableDictionary<Keys,string>();
		
		internal AdShortcutKeys(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad) { }
		
		/// <summary>
		/// Loads the saved bindings before subscribing, so the first cross-chart update always
		/// lands on state that is already initialized.
		/// </summary>
		protected override void OnInitialize() {
			deSerializeShortcuts();
			AdEvents.CrossChartEventHandler(handleShortcutKeysSerialized, true);
			AdEvents.AdEvent += handleAdEvent;
		}
		/// <summary>
		/// Runs once per instance, on the first real-time plot, and then unsubscribes. Touching
		/// MouseGestures here runs its static constructor if it has not run yet.
		/// </summary>
		private void handleAdEvent(object sender, AdEventArgs e) {
			if (e.State != AdEventArgsState.FirstRealTimePlot) { return; }
			
			AdEvents.AdEvent -= handleAdEvent;
			
			// The error flag is static and is cleared when it is read, so only the first instance
			// to ask shows the warning.
			if (AdShortcutKeys.MouseGestures.TryTestWasStaticInitializeError()) {
				AdEvents.BeginInvokeOnUi(() => {
					System.Media.SystemSounds.Exclamation.Play();
					MessageBox.Show(Ad.AdChartForm, 
						AdResources.ShortcutKeysManager_ErrorLoadingGlobalKeys_Dialog_Message, 
						AdResources.ShortcutKeysManager_ErrorLoadingGlobalKeys_Dialog_Caption, 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				});
			}
		}
		
		protected override void OnDispose() {
			AdEvents.CrossChartEventHandler(handleShortcutKeysSerialized, false);
		}
		
		private void deSerializeShortcuts() {
			lock (shortcuts) {
				int errorCode;
				// The error code is not checked; the restored object, or null, is passed on as is.
				var o = AdPlatformHub.RestoreXmlAppDataPersistedFile(AdPersistedKey, 
					typeof(SerializableDictionary<Keys, string>), out errorCode);
				deSerializeShortcutsImpl((SerializableDictionary<Keys, string>)o);
			}
		}
		
		/// <summary>
		/// Replaces all action bindings with newShortcuts. It first unbinds every current action,
		/// then applies each saved entry. A null argument leaves no action bindings. Callers hold
		/// the shortcuts lock.
		/// </summary>
		private void deSerializeShortcutsImpl(Dictionary<Keys, string> newShortcuts)
		{
			/* Remove all actions from the shortcuts dictionary */
			foreach (var pair in new Dictionary<Keys, string>(shortcuts))
			{
				var action = getAdActionInstanceByName(pair.Value);
				action.ShortcutKeys = Keys.None;
				removeActionShortcut(pair.Key, action);
			}
			
			if (newShortcuts != null)
			{
				foreach (var pair in newShortcuts)
				{
					try {
						var action = getAdActionInstanceByName(pair.Value);
						// An entry whose type name does not resolve to an action in this dashboard
						// is skipped, not kept.
						if (action == null) { continue; }

						action.ShortcutKeys = pair.Key;
						addAdActionToShortcuts(action);
					} 
					catch (Exception err) {
						// A failing entry is logged and skipped, so the other saved shortcuts are
						// still restored.
						Log(ManagedLogger.LogLevel.Warning, err, "AdShortcutKeys.deSerializeShortcutsImpl: caught unknown exception restoring saved ", "shortcut: ", err.Message, ".");
					} // try
				} // foreach
			} // if
		} // deSerializeShortcutsImpl

		/// <summary>
		/// Writes the current dictionary to disk. It then broadcasts a copy of the dictionary
		/// together with the change events, so other instances never share this instance's live
		/// dictionary.
		/// </summary>
		private void serializeShortcuts(List<ShortcutKeysEventArgs> events)
		{
			AdPlatformHub.PersistXmlAppDataFile(AdPersistedKey, shortcuts);
			var evt = new ShortcutKeysSerializedEventArgs(
				new Dictionary<Keys, string>(shortcuts), events);
			
			// Raised through the main thread. The receiving handlers switch to the UI thread
			// themselves.
			AdEvents.BeginInvokeOnMainThread(() => {
				AdEvents.InvokeCrossChartEvent(this, evt);
			});
		}
		
		/// <summary>
		/// Applies a broadcast from another instance. It rebuilds the local bindings from the sent
		/// dictionary, then re-raises each change event with its owners replaced by this instance's
		/// matching objects.
		/// </summary>
		private void handleShortcutKeysSerialized(object sender, AdEventArgsBase e)
		{
			// Ignores this instance's own broadcasts, which it has already applied, and any other
			// cross-chart event type.
			if (sender == this || !(e is ShortcutKeysSerializedEventArgs)) { return; }
				
			var serEvt = (ShortcutKeysSerializedEventArgs)e;
			
			AdEvents.InvokeOrBeginInvokeOnUi(() =>
			{
				lock (shortcuts) {
					deSerializeShortcutsImpl(serEvt.State);
				}
				// callback
				foreach (var evt in serEvt.Events)
				{
					var keys = evt.Keys;
					// Actions are matched by type full name and views by name, because the
					// sender's objects belong to another dashboard. A null owner stays null.
					IShortcutKeysTarget removedOwner = evt.RemovedOwner == null ? null :
						evt.RemovedOwner is AdAction ? 
							(IShortcutKeysTarget)getAdActionInstanceByName(evt.RemovedOwner.GetType().FullName) :
							(AdPropertyView)Ad.AdPropertyViews.GetPropertyView(((AdPropertyView)evt.RemovedOwner).Name);
					IShortcutKeysTarget addedOwner = evt.AddedOwner == null ? null :
						evt.AddedOwner is AdAction ? 
							(IShortcutKeysTarget)getAdActionInstanceByName(evt.AddedOwner.GetType().FullName) :
							(AdPropertyView)Ad.AdPropertyViews.GetPropertyView(((AdPropertyView)evt.AddedOwner).Name);
					var ev = new ShortcutKeysEventArgs(keys, removedOwner, addedOwner);
					
					OnPropertyChanged(ev);
				}
			});
		}
		
		/// <summary>
		/// A null type name yields null. Otherwise the local action is looked up by the resolved
		/// Type.
		/// </summary>
		private AdAction getAdActionInstanceByName(string typeFullName) {
			return typeFullName == null ? null : Ad.AdActions.GetAction(Type.GetType(typeFullName));
		}
		
		/// <summary>
		/// Keeps the dictionary and the tool strip item in step. Callers set action.ShortcutKeys
		/// first, because that value is the dictionary key.
		/// </summary>
		private void addAdActionToShortcuts(AdAction action) {
			shortcuts[action.ShortcutKeys] = action.GetType().FullName;
			Ad.AdToolStripHelper.AddAdActionShortcutItem(action);
		}
		private void removeActionShortcut(Keys shortcutKeys, AdAction action)
		{
			shortcuts.Remove(shortcutKeys);
			Ad.AdToolStripHelper.RemoveAdActionShortcutItem(action);
		}
		
		/// <summary>
		/// Binds shortcutKeys to owner, or clears owner's binding when shortcutKeys is Keys.None. A
		/// combination held by another action or view is taken from it. Returns false for a
		/// non-None invalid combination, without changing anything. An owner that is neither
		/// AdAction nor AdPropertyView changes nothing, but the state is still saved and broadcast
		/// and the method returns true.
		/// </summary>
		internal bool SetShortcutKeys(IShortcutKeysTarget owner, Keys shortcutKeys)
		{
			if (owner == null) {
				throw new NullReferenceException("AdShortcutKeys.SetShortcutKeys: owner must not be null. shortcutKeys=" + shortcutKeys);
			}
			else if (shortcutKeys != Keys.None && !IsValidShortcut(shortcutKeys)) {
				return false;
			}
			
			ShortcutKeysEventArgs removedArgs = null;
			ShortcutKeysEventArgs addedArgs = null;
			var shortcutArgs = new List<ShortcutKeysEventArgs>();
			
			lock (shortcuts) 
			{
				if (owner is AdAction) 
				{
					var action = owner as AdAction;
					Keys prevKeys;
					// An action has at most one binding, found by searching the dictionary for its
					// type name, so the old one is removed before the new one is added.
					if (tryGetShortcutKeys(action, out prevKeys)) {
						action.ShortcutKeys = Keys.None;
						removeActionShortcut(prevKeys, action);
						removedArgs = new ShortcutKeysEventArgs(prevKeys, owner, null);
					}
					if (shortcutKeys != Keys.None) {
						string typeName;
						// Actions are checked before views. The event records the displaced owner
						// as removed and this owner as added, so listeners can update both in one
						// step.
						if (shortcuts.TryGetValue(shortcutKeys, out typeName)) {
							var prevDefinedAction = getAdActionInstanceByName(typeName);
							prevDefinedAction.ShortcutKeys = Keys.None;
							removeActionShortcut(shortcutKeys, prevDefinedAction);
							addedArgs = new ShortcutKeysEventArgs(shortcutKeys, prevDefinedAction, owner);
						}
						else {
							var removedView = false;
							foreach (AdPropertyView view in Ad.AdPropertyViews.PropertyViews) {
								if (view.ShortcutKeys == shortcutKeys) {
									view.ShortcutKeys = Keys.None;
									addedArgs = new ShortcutKeysEventArgs(shortcutKeys, view, owner);
									removedView = true;
									break;
								}
							}
							// No one held the combination, so the added event has a null removed
							// owner.
							if (!removedView) {
								addedArgs = new ShortcutKeysEventArgs(shortcutKeys, null, owner);
							}
						}
						action.ShortcutKeys = shortcutKeys;
						addAdActionToShortcuts(action);
					}
					else {
						action.ShortcutKeys = Keys.None;
					}
				}
				else if (owner is AdPropertyView)
				{
					var view = owner as AdPropertyView;
					// A view's binding is held only on the view itself, so clearing it just resets
					// its ShortcutKeys property.
					if (view.ShortcutKeys != Keys.None) {
						removedArgs = new ShortcutKeysEventArgs(view.ShortcutKeys, owner, null);
						view.ShortcutKeys = Keys.None;
					}

					if (shortcutKeys != Keys.None) {
						// The monitor is re-entrant, so taking the same lock again inside the
						// outer lock does not block.
						lock (shortcuts) {
							string typeName;
							if (shortcuts.TryGetValue(shortcutKeys, out typeName)) {
								var prevDefinedAction = getAdActionInstanceByName(typeName);
								prevDefinedAction.ShortcutKeys = Keys.None;
								removeActionShortcut(shortcutKeys, prevDefinedAction);
								addedArgs = new ShortcutKeysEventArgs(shortcutKeys, prevDefinedAction, owner);
							}
							else {
								var removedView = false;
								foreach (AdPropertyView v in Ad.AdPropertyViews.PropertyViews) {
									if (v.ShortcutKeys == shortcutKeys) {
										v.ShortcutKeys = Keys.None;
										addedArgs = new ShortcutKeysEventArgs(shortcutKeys, v, owner);
										removedView = true;
										break;
									}
								}
								if (!removedView) {
									addedArgs = new ShortcutKeysEventArgs(shortcutKeys, null, owner);
								}
							}
						}
						view.ShortcutKeys = shortcutKeys;
					}
					else {
						view.ShortcutKeys = Keys.None;
					}
				}
				// The removal is listed before the addition so receivers replay them in the same
				// order as here. Saving and broadcasting happen while the lock is still held.
				if (removedArgs != null) { shortcutArgs.Add(removedArgs); }
				if (addedArgs != null) { shortcutArgs.Add(addedArgs); }
				serializeShortcuts(shortcutArgs);
			}
			// Local events are raised after the lock is released, so handlers can call back into
			// this class.
			if (removedArgs != null) { OnPropertyChanged(removedArgs); }
			if (addedArgs != null) { OnPropertyChanged(addedArgs); }
			return true;
		}
		
		/// <summary>
		/// Linear search by action type full name. Callers hold the shortcuts lock.
		/// </summary>
		private bool tryGetShortcutKeys(AdAction owner, out Keys shortcutKeys) 
		{
			foreach (var kvp in shortcuts) {
				if (kvp.Value == owner.GetType().FullName) {
					shortcutKeys = kvp.Key;
					return true;
				}
			}
			shortcutKeys = Keys.None;
			return false;
		}
		
		/// <summary>
		/// Action bindings take priority over views. A found action entry can still produce a null
		/// owner if the type name does not resolve locally.
		/// </summary>
		internal bool TryGetOwner(Keys shortcutKeys, out IShortcutKeysTarget owner)
		{
			lock (shortcuts) {
				string typeFullName;
				if (shortcuts.TryGetValue(shortcutKeys, out typeFullName)) {
					owner = getAdActionInstanceByName(typeFullName);
					return true;
				}
				else {
					foreach (AdPropertyView view in Ad.AdPropertyViews.PropertyViews) {
						if (view.ShortcutKeys == shortcutKeys) {
							owner = view;
							return true;
						}
					}
				}
			}
			owner = null;
			return false;
		}
		
		/// <summary>
		/// Same search as TryGetOwner, without resolving the owner.
		/// </summary>
		internal bool ShortcutKeysHasOwner(Keys shortcutKeys) 
		{
			lock (shortcuts) {
				if (shortcuts.ContainsKey(shortcutKeys)) {
					return true;
				}
				else {
					foreach (AdPropertyView view in Ad.AdPropertyViews.PropertyViews) {
						if (view.ShortcutKeys == shortcutKeys) {
							return true;
						}
					}
				}
			}
			return false;	
		}

		#region Public Properties
		
		/// <summary>
		/// Builds a fresh map on each call. Views are added after actions, so a view with the same
		/// keys replaces the action entry in the result.
		/// </summary>
		internal Dictionary<Keys, IShortcutKeysTarget> ShortcutKeys
		{
			get {
				var returnValue = new Dictionary<Keys, IShortcutKeysTarget>();
				
				lock (shortcuts)
				{
					foreach (var pair in shortcuts) {
						returnValue[pair.Key] = getAdActionInstanceByName(pair.Value);
					}
					
					foreach (AdPropertyView view in Ad.AdPropertyViews.PropertyViews) {
						if (view.ShortcutKeys != Keys.None) {
							returnValue[view.ShortcutKeys] = view;
						}
					}
				} // lock
				
				return returnValue;
			} // get
		}
		
		#endregion
		
		/// <summary>
		/// Unbinds every action and view. It then saves and broadcasts once with all removal
		/// events, and raises them locally outside the lock.
		/// </summary>
		internal void RemoveAllShortcuts()
		{
			var removedArgs = new List<ShortcutKeysEventArgs>();
			lock (shortcuts)
			{
				// Copy taken because removeActionShortcut changes shortcuts while the loop runs.
				var shortcutsSnapshot = new Dictionary<Keys, string>(shortcuts);
				foreach (var pair in shortcutsSnapshot) {
					var action = getAdActionInstanceByName(pair.Value);
					removedArgs.Add(new ShortcutKeysEventArgs(pair.Key, action, null));
					action.ShortcutKeys = Keys.None;
					removeActionShortcut(pair.Key, action);
				}
				foreach (AdPropertyView view in Ad.AdPropertyViews.PropertyViews) {
					if (view.ShortcutKeys != Keys.None) {
						removedArgs.Add(new ShortcutKeysEventArgs(view.ShortcutKeys, view, null));
						view.ShortcutKeys = Keys.None;
					}
				}
				
				serializeShortcuts(removedArgs);
			}
			foreach (var evt in removedArgs) {
				OnPropertyChanged(evt);
			}
		}
		
		/* Inner Classes */

		internal interface IShortcutKeysTarget
		{
			Keys ShortcutKeys { get; }
		}

		/// <summary>
		/// Carries the full dictionary as the event state, plus the change events that produced it,
		/// for other instances to replay.
		/// </summary>
		private class ShortcutKeysSerializedEventArgs : AbstractAdEventArgs<Dictionary<Keys, string>>
		{
			internal List<ShortcutKeysEventArgs> Events { get; private set; }
			
			internal ShortcutKeysSerializedEventArgs(Dictionary<Keys, string> shortcuts, List<ShortcutKeysEventArgs> events) : base(shortcuts) { 
				Events = events;
			}
		}

		/// <summary>
		/// Change event for one key combination. Either owner may be null: removed-only when a
		/// binding is cleared, added-only when a free combination is bound.
		/// </summary>
		internal class ShortcutKeysEventArgs : AdPropertyChangedEventArgs
		{
			internal Keys Keys { get; private set; }
			internal IShortcutKeysTarget RemovedOwner { get; private set; }
			internal IShortcutKeysTarget AddedOwner { get; private set; }
			
			internal ShortcutKeysEventArgs(Keys keys, IShortcutKeysTarget removedOwner, IShortcutKeysTarget addedOwner) : base("ShortcutKeys") {
				Keys = keys;
				RemovedOwner = removedOwner;
				AddedOwner = addedOwner;
			}
		}
		
		internal class MouseGestures
		{
			internal enum MouseGesture { 
				PopUpContextMenu,
				AddElementAtPrice, 
				AddCompositeElementAtPrice, 
				MouseWheelTimeZoom, 
				MouseWheelPriceZoom, 
				MouseWheelPriceShift,
				OcctLimitOrder, 
				OcctStopOrder, 
				OcctStopLimitOrder
			}
			
			internal interface IModifierKeys {
				bool Control { get; }
				bool Shift { get; }
				bool Alt { get; }
				Keys Keys { get; }
				bool IsMatch(IModifierKeys modifiers, bool returnIfDisabled);
				bool IsMatch(bool control, bool shift, bool alt, bool returnIfDisabled);
				bool IsMatch(Keys keys, bool returnIfDisabled);
				bool IsMutuallyExclusive(params IModifierKeys[] modifiers);
				bool IsDisabled();
				IModifierKeys Clone();
			}
			
			internal interface IMouseGestureModifiers : IModifierKeys {
				MouseGesture MouseGesture { get; }
			}
			
			/// <summary>
			/// Keys holds only the Control, Shift and Alt bits. All modifiers false gives
			/// Keys.None, which means the gesture is disabled.
			/// </summary>
			internal class ModifierKeys : IModifierKeys
			{
				internal ModifierKeys(bool control, bool shift, bool alt) { 
					Set(control, shift, alt); 
				}
				internal ModifierKeys(Keys keys) { 
					SetFromKeys(keys); 
				}
				
				public bool Control { get; private set; }
				public bool Shift { get; private set; }
				public bool Alt { get; private set; }
				public Keys Keys { get; private set; }

				/// <summary>
				/// Every setter ends here, so Keys always matches the three flags.
				/// </summary>
				protected void setKeysFromBools() {
					Keys = (Control ? Keys.Control : Keys.None) 
						 | (Shift ? Keys.Shift : Keys.None)
						 | (Alt ? Keys.Alt : Keys.None);
				}
				protected void SetFromKeys(Keys keys) {
					Control = (keys & Keys.Control) == Keys.Control;
					Shift = (keys & Keys.Shift) == Keys.Shift;
					Alt = (keys & Keys.Alt) == Keys.Alt;
					setKeysFromBools();
				}
				protected void SetFrom(IModifierKeys modifiers) {
					Set(modifiers.Control, modifiers.Shift, modifiers.Alt);
				}
				protected void Set(bool control, bool shift, bool alt) {
					Control = control;
					Shift = shift;
					Alt = alt;
					setKeysFromBools();
				}
				
				/// <summary>
				/// When both sides are Keys.None, the result is returnIfDisabled instead of true. A
				/// disabled gesture then matches an unmodified click only if the caller asks for
				/// that.
				/// </summary>
				public bool IsMatch(IModifierKeys modifiers, bool returnIfDisabled) {
					if (modifiers.Keys == Keys) {
						return Keys == Keys.None ? returnIfDisabled : true;
					}
					return false;
				}
				public bool IsMatch(bool control, bool shift, bool alt, bool returnIfDisabled) {
					if (control == Control && shift == Shift && alt == Alt) {
						return Keys == Keys.None ? returnIfDisabled : true;
					}
					return false;
				}
				/// <summary>
				/// Compares only the modifier bits, so any key code in keys is ignored. For
				/// example, Control|A matches a Control-only setting.
				/// </summary>
				public bool IsMatch(Keys keys, bool returnIfDisabled) {
					if (keys != Keys) {
						// Parsed as ((keys & Control) == Control) == Control, so each flag in keys
						// is compared with the stored flag.
						if ((keys & Keys.Control) == Keys.Control == Control &&
							(keys & Keys.Shift) == Keys.Shift == Shift &&
							(keys & Keys.Alt) == Keys.Alt == Alt) {
							// normal match
						}
						else {
							return false;
						}
					}
					return Keys == Keys.None ? returnIfDisabled : true;
				}
				/// <summary>
				/// Returns false if this enabled set equals any given set, or if any two enabled
				/// given sets are equal. Disabled sets never conflict.
				/// </summary>
				public bool IsMutuallyExclusive(params IModifierKeys[] modifiers) {
					if (Keys != Keys.None) {
						foreach (var k in modifiers) {
							if (Keys == k.Keys) { return false; }
						}
					}
					for (var i = 0; i < modifiers.Length; i++) {
						if (modifiers[i].Keys != Keys.None) {
							for (var j = i + 1; j < modifiers.Length; j++) {
								if (modifiers[j].Keys != Keys.None && modifiers[i].Keys == modifiers[j].Keys) {
									return false;
								}
							}
						}
					}
					return true;
				}
				
				public bool IsDisabled() {
					return Keys == Keys.None;
				}
				
				public IModifierKeys Clone() { 
					return new ModifierKeys(Control, Shift, Alt);
				}
				internal ModifierKeys CloneAsModifierKeys() { 
					return new ModifierKeys(Control, Shift, Alt);
				}
				
				public override string ToString() {
					var kc = new KeysConverter();
					return kc.ConvertToString(Keys);
				}
			}

			/// <summary>
			/// One gesture's settings: an immutable default and a mutable current value, the
			/// current one saved under PersistedKey.
			/// </summary>
			private class MouseGestureParams
			{
				private readonly string PersistedKey;
				private readonly MouseGesture Gesture;
				private Modifiers Defaults;
				private Modifiers Current;
				
				internal MouseGestureParams(MouseGesture gesture, string persistedKey, bool control, bool shift, bool alt)
				{
					PersistedKey = persistedKey;
					Gesture = gesture;
					Defaults = new Modifiers(true, gesture, control, shift, alt);
					Current = new Modifiers(false, gesture, control, shift, alt);
				}
				
				/// <summary>
				/// Reads the saved modifier bits as an integer string. A missing or unparsable
				/// value falls back to the default and writes it back, and errorCode becomes 3 if
				/// that write fails.
				/// </summary>
				internal void FetchPersisted(out int errorCode)
				{
					var s = AdPlatformHub.ReadPersistedDictionaryValue(persistedFileName, PersistedKey, out errorCode);
					try {
                		int k;
						if (s != null && int.TryParse(s, out k)) {
                			// Only the modifier bits of the saved value are kept by SetFromKeys.
                			Current.SetFromKeys((Keys)k);
						}
						else {
							// set to default
							Current.SetFrom(Defaults);
							if (!persist()) {
								errorCode = 3;
							}
						}
					} 
					catch (Exception err) {
						AdClientDebugger.StaticLogger.Log(ManagedLogger.LogLevel.Warning, err, "MouseGestures caught exception setting ", s == null ? "default" : "fetched", " MouseGesture keys for: ", Gesture, err.Message);
					}
				}
				
				/// <summary>
				/// Saves the current modifiers as the integer value of Keys. Returns true only when
				/// the call reports error code 0 without throwing.
				/// </summary>
				private bool persist()
				{
					int errorCode;
					bool ret;
					try {
						AdPlatformHub.PersistDictionaryValue(persistedFileName, PersistedKey, ((int)Current.Keys).ToString(), out errorCode);
						ret = errorCode == 0;
					} 
					catch (Exception err) {
						AdClientDebugger.StaticLogger.Log(ManagedLogger.LogLevel.Warning, err, "MouseGestures caught exception persisting MouseGesture keys for: ", Gesture, err.Message);
						ret = false;
					}
					return ret;
				}
				
				internal bool IsMatch(bool control, bool shift, bool alt, bool returnIfDisabled) {
					return Current.IsMatch(control, shift, alt, returnIfDisabled);
				}
				internal bool IsMatch(Keys keys, bool returnIfDisabled) {
					return Current.IsMatch(keys, returnIfDisabled);
				}
				internal bool IsDisabled() {
					return Current.IsDisabled();
				}
				/// <summary>
				/// Changes to the current value are written right away. A failed write is logged
				/// but not reported to the caller.
				/// </summary>
				internal void ResetDefaultModifiers() {
					Current.SetFrom(Defaults);
					persist();
				}
				internal void SetModifiers(bool control, bool shift, bool alt) {
					Current.Set(control, shift, alt);
					persist();
				}
				
				internal IMouseGestureModifiers GetImmutableIMouseGestureModifiersView() { return Current.GetImmutableIMouseGestureModifiersView(); }
				internal IMouseGestureModifiers GetDefaultImmutableIMouseGestureModifiersView() { return Defaults.GetImmutableIMouseGestureModifiersView(); }
				
				/// <summary>
				/// The immutable flag turns the setters into no-ops for the default instance. The
				/// hidden methods are reached through the Modifiers-typed fields in
				/// MouseGestureParams.
				/// </summary>
				private class Modifiers : ModifierKeys, IMouseGestureModifiers
				{
					private bool immutable;
					/// <summary>
					/// The base constructor calls the base Set, so even an immutable instance gets
					/// its initial values before the flag is stored.
					/// </summary>
					internal Modifiers(bool immutable, MouseGesture mouseGesture, bool control, bool shift, bool alt) : base (control, shift, alt) {
						this.immutable = immutable;
						MouseGesture = mouseGesture;
					}
					
					public MouseGesture MouseGesture { get; private set; }
					internal new void SetFromKeys(Keys keys) { if (!immutable) { base.SetFromKeys(keys); } }
					internal new void SetFrom(IModifierKeys modifiers) { if (!immutable) { base.SetFrom(modifiers); } }
					internal new void Set(bool control, bool shift, bool alt) { if (!immutable) { base.Set(control, shift, alt); } }
					
					internal IMouseGestureModifiers GetImmutableIMouseGestureModifiersView() { return new MouseGestureModifiersView(this); }
					
					/// <summary>
					/// A live, read-only view. It forwards every call to the instance it wraps, so
					/// it shows later changes, and each call takes StaticLock.
					/// </summary>
					private class MouseGestureModifiersView : IMouseGestureModifiers
					{
						private IMouseGestureModifiers DelegateModifiers;
						internal MouseGestureModifiersView(IMouseGestureModifiers delegateModifiers) { 
							DelegateModifiers = delegateModifiers;
						}
		
						public MouseGesture MouseGesture { get { lock (StaticLock) { return DelegateModifiers.MouseGesture; } } }
						public bool Control { get { lock (StaticLock) { return DelegateModifiers.Control; } } }
						public bool Shift { get { lock (StaticLock) { return DelegateModifiers.Shift; } } }
						public bool Alt { get { lock (StaticLock) { return DelegateModifiers.Alt; } } }
						public Keys Keys { get { lock (StaticLock) { return DelegateModifiers.Keys; } } }
						
						public bool IsMatch(IModifierKeys modifiers, bool returnIfDisabled) { lock (StaticLock) { return DelegateModifiers.IsMatch(modifiers, returnIfDisabled); } }
						public bool IsMatch(bool control, bool shift, bool alt, bool returnIfDisabled) { lock (StaticLock) { return DelegateModifiers.IsMatch(control, shift, alt, returnIfDisabled); } }
						public bool IsMatch(Keys keys, bool returnIfDisabled) { lock (StaticLock) { return DelegateModifiers.IsMatch(keys, returnIfDisabled); } }
						public bool IsMutuallyExclusive(params IModifierKeys[] modifiers) { lock (StaticLock) { return DelegateModifiers.IsMutuallyExclusive(modifiers); } }
						public bool IsDisabled() { lock (StaticLock) { return DelegateModifiers.IsDisabled(); } }
						/// <summary>
						/// Returns another view of the same instance, not a snapshot of the current
						/// values.
						/// </summary>
						public IModifierKeys Clone() { lock (StaticLock) { return new MouseGestureModifiersView(DelegateModifiers); } }
					}
				}
			}
			
			private static readonly Dictionary<MouseGesture, MouseGestureParams> mouseGestureParams;
			/// <summary>
			/// Registers each of the nine gestures with its default modifiers and then loads the
			/// saved values. Any non-zero error code from a fetch sets the static error flag.
			/// </summary>
			static MouseGestures() 
			{
				mouseGestureParams = new Dictionary<MouseGesture, MouseGestureParams>(4);
				
				lock (StaticLock)
				{
					mouseGestureParams.Add(
						MouseGesture.PopUpContextMenu,
						new MouseGestureParams(
							MouseGesture.PopUpContextMenu, 
							"MouseGestureModifiersManager.PopUpContextMenuKeys", true, false, false));
					mouseGestureParams.Add(
						MouseGesture.AddElementAtPrice,
						new MouseGestureParams(
							MouseGesture.AddElementAtPrice,
							"MouseGestureModifiersManager.AddElementAtPriceKeys", false, true, false));
					mouseGestureParams.Add(
						MouseGesture.AddCompositeElementAtPrice,
						new MouseGestureParams(
							MouseGesture.AddCompositeElementAtPrice, 
							"MouseGestureModifiersManager.AddCompositeElementAtPriceKeys", false, false, true));
					mouseGestureParams.Add(
						MouseGesture.MouseWheelTimeZoom,
						new MouseGestureParams(
							MouseGesture.MouseWheelTimeZoom, 
							"MouseGestureModifiersManager.MouseWheelTimeZoomKeys", true, false, false));
					mouseGestureParams.Add(
						MouseGesture.MouseWheelPriceZoom,
						new MouseGestureParams(
							MouseGesture.MouseWheelPriceZoom,
							"MouseGestureModifiersManager.MouseWheelPriceZoomKeys", true, true, false));
					mouseGestureParams.Add(
						MouseGesture.MouseWheelPriceShift,
						new MouseGestureParams(
							MouseGesture.MouseWheelPriceShift, 
							"MouseGestureModifiersManager.MouseWheelPriceShiftKeys", false, true, false));
					mouseGestureParams.Add(
						MouseGesture.OcctLimitOrder,
						new MouseGestureParams(
							MouseGesture.OcctLimitOrder,
							"MouseGestureModifiersManager.OcctLimitOrderKeys", false, false, true));
					mouseGestureParams.Add(
						MouseGesture.OcctStopOrder,
						new MouseGestureParams(
							MouseGesture.OcctStopOrder,
							"MouseGestureModifiersManager.OcctStopOrderKeys", false, true, true));
					mouseGestureParams.Add(
						MouseGesture.OcctStopLimitOrder,
						new MouseGestureParams(
							MouseGesture.OcctStopLimitOrder,
							"MouseGestureModifiersManager.OcctStopLimitOrderKeys", true, true, true));
					
					int errorCode;
					foreach (var p in mouseGestureParams.Values) {
						p.FetchPersisted(out errorCode);
						if (errorCode != 0) {
							wasStaticInitializeError = true;
						}
					}
				}
			}
			/// <summary>
			/// Static field initializers run before the static constructor body, so this name is
			/// set before FetchPersisted uses it.
			/// </summary>
			private static string persistedFileName = "MouseGestures";
			private static readonly object StaticLock = new object();
			private static bool wasStaticInitializeError = false;
			
			/// <summary>
			/// Reports a load error once: the flag is cleared as it is read.
			/// </summary>
			internal static bool TryTestWasStaticInitializeError() 
			{
				lock (StaticLock)
				{
					if (wasStaticInitializeError) {
						wasStaticInitializeError = false;
						return true;
					}
				}
				return false;
			}
			
			/// <summary>
			/// Returns a live read-only view of the current modifiers. Each lookup method throws
			/// NotImplementedException for a gesture that is not registered.
			/// </summary>
			internal static IMouseGestureModifiers GetModifiers(MouseGesture gesture) 
			{
				MouseGestureParams keys;
				IMouseGestureModifiers mg;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out keys)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					mg = keys.GetImmutableIMouseGestureModifiersView();
				}
				return mg;
			}
			
			internal static IMouseGestureModifiers GetDefaultModifiers(MouseGesture gesture) 
			{
				MouseGestureParams keys;
				IMouseGestureModifiers mg;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out keys)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					mg = keys.GetDefaultImmutableIMouseGestureModifiersView();
				}
				return mg;
			}
			
			internal static bool IsGestureEnabled(MouseGesture gesture) 
			{
				MouseGestureParams keys;
				bool ret;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out keys)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					ret = !keys.IsDisabled();
				}
				return ret;
			}
			
			/// <summary>
			/// True when the three flags equal the gesture's current modifiers. A disabled gesture
			/// gives returnIfDisabled instead.
			/// </summary>
			internal static bool IsGestureModifiers(MouseGesture gesture, bool control, bool shift, bool alt, bool returnIfDisabled) 
			{
				MouseGestureParams keys;
				bool ret;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out keys)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					ret = keys.IsMatch(control, shift, alt, returnIfDisabled);
				}
				return ret;
			}
			internal static bool IsGestureModifiers(MouseGesture gesture, Keys keys, bool returnIfDisabled) 
			{
				MouseGestureParams key;
				bool ret;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out key)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					ret = key.IsMatch(keys, returnIfDisabled);
				}
				return ret;
			}
			
			/// <summary>
			/// The reset and save methods also write the value to disk before returning.
			/// </summary>
			internal static void ResetDefaultModifiers(MouseGesture gesture) 
			{
				MouseGestureParams keys;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out keys)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					keys.ResetDefaultModifiers();
				}
			}
			
			internal static void SaveModifiers(MouseGesture gesture, bool control, bool shift, bool alt) 
			{
				MouseGestureParams keys;
				lock (StaticLock)
				{
					if (!mouseGestureParams.TryGetValue(gesture, out keys)) {
						throw new NotImplementedException("Gesture keys not implemented: " + gesture + ".");
					}
					keys.SetModifiers(control, shift, alt);
				}
			}
			
			/// <summary>
			/// Formats the gesture's modifiers with KeysConverter and removes the text for
			/// Keys.None together with the separator before it.
			/// </summary>
			internal static string GetModifierKeysString(MouseGesture gesture) 
			{
				var c = new KeysConverter();
				var none = c.ConvertToString(Keys.None);
				var s = c.ConvertToString(GetModifiers(gesture).Keys);
				var none_idx = s.IndexOf(none);
				if (none_idx > 0) {
					// This equals none_idx - 1, the index of the separator. For example, if s is
					// "Ctrl+None", none_idx is 5, ret becomes "Ctrl", and nothing follows, so
					// "Ctrl" is returned.
					var none_idx_before = s.Length - (s.Length - none_idx + 1);
					var ret = s.Substring(0, none_idx_before);
					// Keeps any text after the removed none-text and its following separator
					// character.
					if (s.Length > ret.Length + none.Length + 1) {
						var none_length_after = s.Length - (none_idx_before + none.Length + 1);
						ret += s.Substring(none_idx_before + none.Length + 1, none_length_after);
					}
					return ret;
				}
				return s; 
			}
		}
	}
}
