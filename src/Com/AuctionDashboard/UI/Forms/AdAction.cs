#region Using declarations
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
#endregion

namespace Com.AuctionDashboard.UI.Forms
{
    /// <summary>
    /// Represents an atomic command that can be invoked by different menu items or buttons on AD
    /// or by shortcut keys. AdActions themselves are invisible in AD.
    /// Derived classes may provide functionality to create menu item, button and shortcut key handlers.
    /// AdActions are also used to manage Tools forms.
    /// Global AdActions must live as long as an instance of Auction Dashboard;
    /// regular AdActions must be disposed (Dispose()) when no longer used.
    /// </summary>
    abstract class AdAction : IDisposable, AdShortcutKeys.IShortcutKeysTarget
    {
        #region Private members

        /// <summary>
        /// Synchronization object.
        /// </summary>
        private object ThreadLock = new object();

        /// <summary>
        /// Label.
        /// </summary>
        private string text;

        /// <summary>
        /// Tool Tip.
        /// </summary>
        private string toolTipText;

        /// <summary>
        /// Combo of keys that invoke this AdAction.
        /// </summary>
        private Keys shortcutKeys;

        /// <summary>
        /// Whether this AdAction is enabled.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// Whether Dispose() was called on this AdAction.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Whether this AdAction should be included in Shortcut Keys processing.
        /// </summary>
        private bool isShortcutKeysTarget = true;

        /// <summary>
        /// Whether action checkbox is checked.
        /// </summary>
        private bool isChecked = false;

        /// <summary>
        /// Whether the ui thread should be enforced on Run.
        /// </summary>
        private bool enforceUiThreadOnRun = false;

        /// <summary>
        /// Form instance bound to this AdAction that should not be shown more than once; null
        /// if no action bound form was set.
        /// </summary>
        private AdActionBoundForm adActionBoundForm = null;

        /// <summary>
        /// Whether ShowDialog (not Show) should be called on the form.
        /// </summary>
        private bool adActionBoundFormShowDialog = false;

        /// <summary>
        /// The sender used to invoke ShowForm() or ShowDialog on the action bound form.
        /// </summary>
        private IDisposable adActionBoundFormInvoker = null;
        #endregion

        #region Protected members
        /// <summary>
        /// Underlying AD.
        /// </summary>
        protected NinjaTrader.Indicator.AuctionDashboard Ad { get; private set; }

        /// <summary>
        /// Settings of the underlying AD.
        /// </summary>
        protected AdSettings AdProps { get { return Ad.AdProps; } }

        /// <summary>
        /// Event manager of the underlying AD.
        /// </summary>
        protected AdEventManager AdEvents { get { return Ad.AdEvents; } }
        #endregion

        #region Internal properties

        /// <summary>
        /// Whether ui thread should be enforced when Run() is called.
        /// </summary>
        public bool EnforceUiThreadOnRun
        {
            get
            {
                lock (ThreadLock)
                {
                    return enforceUiThreadOnRun;
                }
            }
            set
            {
                // Setters follow one pattern. The field changes under ThreadLock only when the
                // action is not disposed and the value differs, and the event is raised after the
                // lock is released. Handlers therefore never run while ThreadLock is held, and
                // setting an equal value raises nothing.
                bool changed = false;
                lock (ThreadLock)
                {
                    if (!isDisposed && !enforceUiThreadOnRun.Equals(value))
                    {
                        enforceUiThreadOnRun = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("EnforceUiThreadOnRun");
                }
            }
        }

        /// <summary>
        /// Action label.
        /// Raises PropertyChanged event with propertyName="Text".
        /// </summary>
        public String Text
        {
            get
            {
                lock (ThreadLock)
                {
                    return text;
                }
            }

            set
            {
                bool changed = false;
                lock (ThreadLock)
                {
                    // Object.Equals accepts null on either side, so clearing the text to null
                    // counts as a change.
                    if (!isDisposed && !Object.Equals(this.text, value))
                    {
                        this.text = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Tool Tip for this action.
        /// Raises PropertyChanged event with propertyName="ToolTipText".
        /// </summary>
        internal string ToolTipText
        {
            get
            {
                lock (ThreadLock)
                {
                    return toolTipText;
                }
            }

            set
            {
                bool changed = false;
                lock (ThreadLock)
                {
                    if (!isDisposed && !Object.Equals(this.toolTipText, value))
                    {
                        this.toolTipText = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("ToolTipText");
                }
            }
        }

        /// <summary>
        /// Combo of keys that invoke this AdAction.
        /// Raises PropertyChanged event with propertyName="ShortcutKeys".
        /// </summary>
        public Keys ShortcutKeys
        {
            get
            {
                lock (ThreadLock)
                {
                    return shortcutKeys;
                }
            }
            set
            {
                bool changed = false;
                lock (ThreadLock)
                {
                    if (!isDisposed && !shortcutKeys.Equals(value))
                    {
                        shortcutKeys = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("ShortcutKeys");
                }
            }
        }

        /// <summary>
        /// Whether this AdAction should be included in Shortcut Keys processing.
        /// Alse determines if shortcut keys combo is displayed on menu items.
        /// Raises PropertyChanged event with propertyName="IsShortcutKeysTarget".
        /// </summary>
        internal bool IsShortcutKeysTarget
        {
            get
            {
                lock (ThreadLock)
                {
                    return isShortcutKeysTarget;
                }
            }
            set
            {
                bool changed = false;
                lock (ThreadLock)
                {
                    if (!isDisposed && !isShortcutKeysTarget.Equals(value))
                    {
                        isShortcutKeysTarget = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("IsShortcutKeysTarget");
                }
            }
        }

        /// <summary>
        /// Whether this AdAction is enabled.
        /// Affects all UI controls created by this AdAction.
        /// Raises PropertyChanged event with propertyName="Enabled".
        /// </summary>
        internal bool Enabled
        {
            get
            {
                lock (ThreadLock)
                {
                    return isEnabled;
                }
            }
            set
            {
                bool changed = false;
                lock (ThreadLock)
                {
                    if (!isDisposed && !isEnabled.Equals(value))
                    {
                        isEnabled = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("Enabled");
                }
            }
        }

        /// <summary>
        /// Whether this action's checkbox is checked.
        /// Raises PropertyChanged event with propertyName="Checked".
        /// </summary>
        internal bool Checked
        {
            get
            {
                lock (ThreadLock)
                {
                    return isChecked;
                }
            }
            set
            {
                bool changed = false;
                lock (ThreadLock)
                {
                    if (!isDisposed && !isChecked.Equals(value))
                    {
                        isChecked = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    this.OnPropertyChanged("Checked");
                }
            }
        }
        #endregion

        #region Internal/Private methods
        /// <summary>
        /// Calls OnRun potentially forcing the UI thread.
        /// No action is taken if the AdAction is not Enabled or is disposed.
        /// </summary>
        internal void Run()
        {
            AdActionBoundForm adActionBoundFormCopy;
            bool adActionBoundFormShowDialog;
            bool enforceUiThreadOnRun;
            IDisposable adActionBoundFormInvoker;

            // State is copied under the lock and acted on outside it, so OnRun and form showing
            // never run while ThreadLock is held.
            lock (ThreadLock)
            {
                if (isDisposed || !isEnabled)
                {
                    return;
                }
                adActionBoundFormCopy = this.adActionBoundForm;
                adActionBoundFormShowDialog = this.adActionBoundFormShowDialog;
                enforceUiThreadOnRun = this.enforceUiThreadOnRun;
                adActionBoundFormInvoker = this.adActionBoundFormInvoker;
            }

            // OnRun is called only for actions without a bound form. A bound form is shown
            // instead, and EnforceUiThreadOnRun does not apply there because ShowForm and
            // ShowDialog already go through InvokeOrBeginInvokeOnUi.
            if (adActionBoundFormCopy == null)
            {
                if (enforceUiThreadOnRun)
                {
                    AdEvents.InvokeOrBeginInvokeOnUi(OnRun);
                }
                else
                {
                    OnRun();
                }
                return;
            }

            if (adActionBoundFormShowDialog)
            {
                adActionBoundFormCopy.ShowDialog(this, adActionBoundFormInvoker);
                return;
            }
            adActionBoundFormCopy.ShowForm(this, adActionBoundFormInvoker);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes an AdAction to be attached to the given instance of AD.
        /// </summary>
        protected AdAction(NinjaTrader.Indicator.AuctionDashboard ad)
        {
            if (ad == null)
            {
                throw new ArgumentNullException("AdAction(): Ad must not be null.");
            }
            this.Ad = ad;
        }

        /// <summary>
        /// Designates this action as an action bound form. The first action that calls this
        /// will create an instance of the AdActionBoundForm class that will be shared among
        /// all actions that called this and are of the same type or a super or subtype of
        /// this action instance. The form will be created by calling ConstructAdActionBoundForm.
        /// The form will be initialized in NinjaTrader's thread as soon it is created.
        /// </summary>
        /// <param name="showDialog">call ShowDialog instead of Show when form is to be shown.</param>
        protected void SetAdActionBoundForm(bool showDialog)
        {
            AdActionBoundForm adActionBoundForm;
            Dictionary<Type, AdActionBoundForm> adActionBoundFormTypes;

            // don't reset form if it was already set (this may occur while resetting AD)

            lock (ThreadLock)
            {
                // The dialog mode is updated even when a form is already bound; only the shared
                // form instance is kept.
                this.adActionBoundFormShowDialog = showDialog;
                if (this.adActionBoundForm != null)
                {
                    return;
                }
            }

            // static field accessed in lock()
            // find an existing form for this AdAction, or create a new one

            adActionBoundForm = null;

            // A registered type matches when it is this action's type, a base of it or derived
            // from it. So an action of type B derived from A shares the form registered for A. The
            // first match found is used.
            lock (AdActionBoundFormTypes)
            {
                if (AdActionBoundFormTypes.TryGetValue(this.Ad, out adActionBoundFormTypes))
                {
                    // try to find the form
                    foreach (var e in adActionBoundFormTypes)
                    {
                        if (e.Key.IsAssignableFrom(this.GetType())
                            || this.GetType().IsAssignableFrom(e.Key))
                        {
                            // right type (same type, or a derived and/or a base type)
                            adActionBoundForm = e.Value;
                            break;
                        }
                    }
                    if (adActionBoundForm == null)
                    {
                        // type of this action not known; construct an instance of the form
                        adActionBoundForm = new AdActionBoundForm();
                        // The first action of an unrelated type for this AD registers a new shared
                        // form under its own type.
                        adActionBoundFormTypes.Add(this.GetType(), adActionBoundForm);
                    }
                }
                else
                {
                    // AD does not have town this AdAction type; form for this AD not known
                    adActionBoundFormTypes = new Dictionary<Type, AdActionBoundForm>();
                    adActionBoundForm = new AdActionBoundForm();
                    adActionBoundFormTypes.Add(this.GetType(), adActionBoundForm);
                    AdActionBoundFormTypes.Add(this.Ad, adActionBoundFormTypes);
                }
            }

            // Another thread may have bound a form between the two locks; the one already bound
            // wins. The two locks are taken one after the other, never nested.
            lock (ThreadLock)
            {
                if (this.adActionBoundForm == null)
                {
                    this.adActionBoundForm = adActionBoundForm;
                }
                else
                {
                    adActionBoundForm = this.adActionBoundForm;
                }
            }

            // AddAdAction ignores an owner that is already listed, so calling this again for the
            // same action is harmless.
            adActionBoundForm.AddAdAction(this);
        }

        /// <summary>
        /// Called when a form bound to this action is about to be shown to request
        /// creation of the form. The method MUST NOT call ShowForm or ShowDialog
        /// on the created form.
        /// </summary>
        ///  <returns>the created form or null if a form cannot/should not be created.</returns>
        protected virtual Form ConstructAdActionBoundForm(Object showInvoker)
        {
            // Returning null makes showing a bound form do nothing: no form is shown and owners
            // stay enabled.
            return null;
        }

        /// <summary>
        /// Called on this AdAction after ConstructAdActionBoundForm has successfully
        /// created a form bound to this action.
        /// </summary>
        protected virtual void OnAdActionBoundFormConstructed(Form form, Object showInvoker)
        {
        }

        /// <summary>
        /// Called on this AdAction after the form bound to this action was closed.
        /// </summary>
        protected virtual void OnAdActionBoundFormDisposed(Form form, DialogResult showDialogResult)
        {
        }

        /// <summary>
        /// Creates a System.Windows.Forms.ToolStripMenuItem instance capturing the current state of this AdAction.
        /// When the returned menu item is clicked, Run() is called.
        /// When the returned menu item is Disposed, it is cleaned up.
        /// Changes to the state of this AdAction [including Dispose()] are reflected on the menu item.
        /// This method must be called from the main thread.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">if the underlying AD is disposed.</exception>
        internal ToolStripMenuItem CreateToolStripMenuItem()
        {
            // WinForms controls must be created on the UI thread, so this is checked before
            // anything is built.
            if (!AdEvents.IsMainThread())
            {
                throw new InvalidOperationException("AdAction.CreateToolStripMenuItem: the invoking Thread"
                    + " (" + Thread.CurrentThread.ManagedThreadId + " " + Thread.CurrentThread.Name + ")"
                    + " is not the Ui Thread.");
            }

            ToolStripMenuItem menuItem;

            lock (ThreadLock)
            {
                if (isDisposed)
                {
                    throw new InvalidOperationException("AdAction.CreateToolStripMenuItem():"
                        + " AdAction " + this.GetType().Name + " is Disposed.");
                }

                menuItem = new ToolStripMenuItem();
                // The property getters take ThreadLock again; Monitor locks are reentrant on the
                // same thread.
                menuItem.Text = this.Text;
                menuItem.ToolTipText = this.ToolTipText;
                menuItem.Enabled = this.Enabled;
                menuItem.Checked = this.Checked;
                if (this.IsShortcutKeysTarget)
                {
                    menuItem.ShortcutKeys = this.ShortcutKeys;
                }
                else
                {
                    menuItem.ShortcutKeys = Keys.None;
                }
                menuItem.ShowShortcutKeys = (menuItem.ShortcutKeys != Keys.None);

                // The clicked control is recorded as invoker. Disposing the control later closes
                // the bound form only if that control was the last one to open it.
                EventHandler itemClickHandler = delegate(object sender, EventArgs e)
                {
                    lock (ThreadLock)
                    {
                        if (this.adActionBoundForm != null)
                        {
                            this.adActionBoundFormInvoker = menuItem;
                        }
                    }
                    Run();
                };

                // Declared before assignment so the disposed handler can unhook itself and the
                // property handler.
                EventHandler itemDisposedHandler = null;
                EventHandler<AdPropertyChangedEventArgs> actionPropertyHandler = null;
                itemDisposedHandler = delegate(object sender, EventArgs e)
                {
                    AdActionBoundForm adActionBoundForm;
                    bool adIsDisposed;

                    lock (ThreadLock)
                    {
                        menuItem.Click -= itemClickHandler;
                        menuItem.Disposed -= itemDisposedHandler;
                        // mp is changed directly under ThreadLock here, not through the
                        // PropertyChanged accessors.
                        this.mp -= actionPropertyHandler;

                        if (this.adActionBoundForm != null && this.adActionBoundFormInvoker == menuItem)
                        {
                            adActionBoundForm = this.adActionBoundForm;
                        }
                        else
                        {
                            adActionBoundForm = null;
                        }

                        adIsDisposed = this.isDisposed;
                    }

                    if (adActionBoundForm != null)
                    {
                        // Owners are re-enabled only if this action is not disposed by now.
                        adActionBoundForm.DisposeVisibleForm(!adIsDisposed);
                    }
                };

                // Mirrors each property change onto the control. "Disposed" disposes the control,
                // which runs the disposed handler above and unhooks everything.
                actionPropertyHandler = AdEvents.UiHandler<AdPropertyChangedEventArgs>(
                    false, delegate(object sender, AdPropertyChangedEventArgs e)
                {
                    if (e.State.Equals("Text"))
                    {
                        menuItem.Text = this.Text;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("ToolTipText"))
                    {
                        menuItem.ToolTipText = this.ToolTipText;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Enabled"))
                    {
                        menuItem.Enabled = this.Enabled;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Checked"))
                    {
                        menuItem.Checked = this.Checked;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("ShortcutKeys"))
                    {
                        if (this.IsShortcutKeysTarget)
                        {
                            menuItem.ShortcutKeys = this.ShortcutKeys;
                        }
                        else
                        {
                            menuItem.ShortcutKeys = Keys.None;
                        }
                        menuItem.ShowShortcutKeys = (menuItem.ShortcutKeys != Keys.None);
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("IsShortcutKeysTarget"))
                    {
                        if (this.IsShortcutKeysTarget)
                        {
                            menuItem.ShortcutKeys = this.ShortcutKeys;
                        }
                        else
                        {
                            menuItem.ShortcutKeys = Keys.None;
                        }
                        menuItem.ShowShortcutKeys = (menuItem.ShortcutKeys != Keys.None);
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Disposed"))
                    {
                        menuItem.Dispose();
                    }
                });

                menuItem.Click += itemClickHandler;
                menuItem.Disposed += itemDisposedHandler;
                this.mp += actionPropertyHandler;
            }

            OnCreateToolStripMenuItem(menuItem);

            return menuItem;
        }


        /// <summary>
        /// Called on this AdAction after CreateToolStripMenuItem.
        /// </summary>
        /// <param name="menuItem">the newly created menuItem.</param>
        protected virtual void OnCreateToolStripMenuItem(ToolStripMenuItem menuItem)
        {
        }

        /// <summary>
        /// Creates a System.Windows.Forms.ToolStripButton instance capturing the current state of this AdAction.
        /// When the returned button is clicked, Run() is called.
        /// When the returned button is Disposed, it is cleaned up.
        /// Changes to the state of this AdAction [including Dispose()] are reflected on the button.
        /// This method must be called from the main thread.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">if the underlying AD is disposed.</exception>
        internal ToolStripButton CreateToolStripButton()
        {
            if (!AdEvents.IsMainThread())
            {
                throw new InvalidOperationException("AdAction.CreateToolStripButton: the invoking Thread"
                    + " (" + Thread.CurrentThread.ManagedThreadId + " " + Thread.CurrentThread.Name + ")"
                    + " is not the Ui Thread.");
            }

            ToolStripButton button;

            lock (ThreadLock)
            {
                if (isDisposed)
                {
                    throw new InvalidOperationException("AdAction.CreateToolStripButton():"
                        + " AdAction " + this.GetType().Name + " is Disposed.");
                }

                button = new ToolStripButton();
                button.Text = this.Text;
                button.ToolTipText = this.ToolTipText;
                button.Enabled = this.Enabled;
                button.Checked = this.Checked;
                // The checked state follows the action only, never a click on the button.
                button.CheckOnClick = false;

                EventHandler itemClickHandler = delegate(object sender, EventArgs e)
                {
                    lock (ThreadLock)
                    {
                        if (this.adActionBoundForm != null)
                        {
                            this.adActionBoundFormInvoker = button;
                        }
                    }
                    Run();
                };

                EventHandler itemDisposedHandler = null;
                EventHandler<AdPropertyChangedEventArgs> actionPropertyHandler = null;
                itemDisposedHandler = delegate(object sender, EventArgs e)
                {
                    AdActionBoundForm adActionBoundForm;
                    bool adIsDisposed;

                    lock (ThreadLock)
                    {
                        button.Click -= itemClickHandler;
                        button.Disposed -= itemDisposedHandler;
                        this.mp -= actionPropertyHandler;

                        if (this.adActionBoundForm != null && this.adActionBoundFormInvoker == button)
                        {
                            adActionBoundForm = this.adActionBoundForm;
                        }
                        else
                        {
                            adActionBoundForm = null;
                        }

                        adIsDisposed = this.isDisposed;
                    }

                    if (adActionBoundForm != null)
                    {
                        adActionBoundForm.DisposeVisibleForm(!adIsDisposed);
                    }
                };

                // A ToolStripButton gets no shortcut keys, so those property changes are not
                // handled.
                actionPropertyHandler = AdEvents.UiHandler<AdPropertyChangedEventArgs>(
                    false, delegate(object sender, AdPropertyChangedEventArgs e)
                {
                    if (e.State.Equals("Text"))
                    {
                        button.Text = this.Text;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("ToolTipText"))
                    {
                        button.ToolTipText = this.ToolTipText;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Enabled"))
                    {
                        button.Enabled = this.Enabled;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Checked"))
                    {
                        button.Checked = this.Checked;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Disposed"))
                    {
                        button.Dispose();
                    }
                });

                button.Click += itemClickHandler;
                button.Disposed += itemDisposedHandler;
                this.mp += actionPropertyHandler;
            }

            return button;
        }

        /// <summary>
        /// Creates a System.Windows.Forms.MenuItem instance capturing the current state of this AdAction.
        /// When the returned menu item is clicked, Run() is called.
        /// When the returned menu item is Disposed, it is cleaned up.
        /// Changes to the state of this AdAction [including Dispose()] are reflected on the menu item.
        /// This method must be called from the main thread.
        /// </summary>
        /// <exception cref="InvalidOperationException">if the underlying AD is disposed.</exception>
        internal MenuItem CreateMenuItem()
        {
            if (!AdEvents.IsMainThread())
            {
                throw new InvalidOperationException("AdAction.CreateMenuItem: the invoking Thread"
                    + " (" + Thread.CurrentThread.ManagedThreadId + " " + Thread.CurrentThread.Name + ")"
                    + " is not the Ui Thread.");
            }

            MenuItem menuItem;

            lock (ThreadLock)
            {
                if (isDisposed)
                {
                    throw new InvalidOperationException("AdAction.CreateMenuItem():"
                        + " AdAction " + this.GetType().Name + " is Disposed.");
                }

                // The older MenuItem has no tool tip and no shortcut handling here, so only text,
                // enabled and checked are copied.
                menuItem = new MenuItem();
                menuItem.Text = this.Text;
                menuItem.Enabled = this.Enabled;
                menuItem.Checked = this.Checked;

                EventHandler itemClickHandler = delegate(object sender, EventArgs e)
                {
                    lock (ThreadLock)
                    {
                        if (this.adActionBoundForm != null)
                        {
                            this.adActionBoundFormInvoker = menuItem;
                        }
                    }
                    Run();
                };

                EventHandler itemDisposedHandler = null;
                EventHandler<AdPropertyChangedEventArgs> actionPropertyHandler = null;
                itemDisposedHandler = delegate(object sender, EventArgs e)
                {
                    AdActionBoundForm adActionBoundForm;
                    bool adIsDisposed;

                    lock (ThreadLock)
                    {
                        menuItem.Click -= itemClickHandler;
                        menuItem.Disposed -= itemDisposedHandler;
                        this.mp -= actionPropertyHandler;

                        if (this.adActionBoundForm != null && this.adActionBoundFormInvoker == menuItem)
                        {
                            adActionBoundForm = this.adActionBoundForm;
                        }
                        else
                        {
                            adActionBoundForm = null;
                        }

                        adIsDisposed = this.isDisposed;
                    }

                    if (adActionBoundForm != null)
                    {
                        adActionBoundForm.DisposeVisibleForm(!adIsDisposed);
                    }
                };

                actionPropertyHandler = AdEvents.UiHandler<AdPropertyChangedEventArgs>(
                    false, delegate(object sender, AdPropertyChangedEventArgs e)
                {
                    if (e.State.Equals("Text"))
                    {
                        menuItem.Text = this.Text;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Enabled"))
                    {
                        menuItem.Enabled = this.Enabled;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Checked"))
                    {
                        menuItem.Checked = this.Checked;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Disposed"))
                    {
                        menuItem.Dispose();
                    }
                });

                menuItem.Click += itemClickHandler;
                menuItem.Disposed += itemDisposedHandler;
                this.mp += actionPropertyHandler;
            }

            return menuItem;
        }

        /// <summary>
        /// Creates a System.Windows.Forms.Button instance capturing the current state of this AdAction.
        /// When the returned button is clicked, Run() is called.
        /// When the returned button is Disposed, it is cleaned up.
        /// Changes to the state of this AdAction [including Dispose()] are reflected on the button.
        /// This method must be called from the main thread.
        /// </summary>
        /// <exception cref="InvalidOperationException">if the underlying AD is disposed.</exception>
        internal Button CreateButton()
        {
            if (!AdEvents.IsMainThread())
            {
                throw new InvalidOperationException("AdAction.CreateButton: the invoking Thread"
                    + " (" + Thread.CurrentThread.ManagedThreadId + " " + Thread.CurrentThread.Name + ")"
                    + " is not the Ui Thread.");
            }

            Button button;

            lock (ThreadLock)
            {
                if (isDisposed)
                {
                    throw new InvalidOperationException("AdAction.CreateButton():"
                        + " AdAction " + this.GetType().Name + " is Disposed.");
                }

                button = new Button();
                button.Text = this.Text;
                button.Enabled = this.Enabled;

                EventHandler itemClickHandler = delegate(object sender, EventArgs e)
                {
                    lock (ThreadLock)
                    {
                        if (this.adActionBoundForm != null)
                        {
                            this.adActionBoundFormInvoker = button;
                        }
                    }
                    Run();
                };

                EventHandler itemDisposedHandler = null;
                EventHandler<AdPropertyChangedEventArgs> actionPropertyHandler = null;
                itemDisposedHandler = delegate(object sender, EventArgs e)
                {
                    AdActionBoundForm adActionBoundForm;
                    bool adIsDisposed;

                    lock (ThreadLock)
                    {
                        button.Click -= itemClickHandler;
                        button.Disposed -= itemDisposedHandler;
                        this.mp -= actionPropertyHandler;

                        if (this.adActionBoundForm != null && this.adActionBoundFormInvoker == button)
                        {
                            adActionBoundForm = this.adActionBoundForm;
                        }
                        else
                        {
                            adActionBoundForm = null;
                        }

                        adIsDisposed = this.isDisposed;
                    }

                    if (adActionBoundForm != null)
                    {
                        adActionBoundForm.DisposeVisibleForm(!adIsDisposed);
                    }
                };

                // A Button has no checked state, and no tool tip is copied, so only Text, Enabled
                // and Disposed are followed.
                actionPropertyHandler = AdEvents.UiHandler<AdPropertyChangedEventArgs>(
                    false, delegate(object sender, AdPropertyChangedEventArgs e)
                {
                    if (e.State.Equals("Text"))
                    {
                        button.Text = this.Text;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Enabled"))
                    {
                        button.Enabled = this.Enabled;
                        e.RequestUiRefresh();
                    }
                    else if (e.State.Equals("Disposed"))
                    {
                        button.Dispose();
                    }
                });

                button.Click += itemClickHandler;
                button.Disposed += itemDisposedHandler;
                this.mp += actionPropertyHandler;
            }

            return button;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Derived classes override this to react to Run() as requested by the user.
        /// </summary>
        protected virtual void OnRun()
        {
        }

        /// <summary>
        /// Derived classes override this to cleanup things when this AdAction is being Dispose()'d.
        /// This method is called before subscribers to events raised by this AdAction are notified
        /// of the Dispose() event.
        /// The underlying NinjaTrader.Indicator.AuctionDashboard instance may already have been disposed.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
        #endregion

        #region IDispose

        public void Dispose()
        {
            // Only the first call gets past this point. Later property setters and events are
            // ignored, except the "Disposed" event raised here.
            lock (ThreadLock)
            {
                if (isDisposed)
                {
                    return;
                }
                isDisposed = true;
            }
            // OnDispose runs before subscribers hear "Disposed". That event makes the created
            // controls dispose themselves and lets a bound form drop this owner.
            OnDispose();
            this.OnPropertyChanged("Disposed");
        }
        #endregion

        #region Private mechanism for propagation of action state change information

        /// <summary>
        /// Dispatcher for select action events.
        /// </summary>
        private EventHandler<AdPropertyChangedEventArgs> mp;

        /// <summary>
        /// Raised when a property of this AdAction changes or this AdAction is disposed.
        /// </summary>
        internal event EventHandler<AdPropertyChangedEventArgs> PropertyChanged
        {
            // These accessors lock on the instance itself, not on ThreadLock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mp += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mp -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged event on the main thread or on a thread pool thread.
        /// propertyName='Disposed' is exempt from the disposed rule.
        /// </summary>
        /// <param name="propertyName">name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            lock (ThreadLock)
            {
                // After Dispose only "Disposed" goes out.
                if (isDisposed && !"Disposed".Equals(propertyName)) { return; }
            }

            // Delegates are immutable, so the handler list is taken as it is at this call. A
            // handler added afterwards does not receive this event.
            AdEvents.DispatchEvent(this, new AdPropertyChangedEventArgs(propertyName),
                mp, false);
        }
        #endregion
        
        #region ActionBoundForm handling

        /// <summary>
        /// Holds instances of the AdActionBoundForm class keyed down by AuctionDashboard and
        /// the type of the AdAction instance that created (or could be used to create)
        /// a form bound to that AdAction. Do not change the value of the form associated 
        /// with an AD and AdAction type, only add to or remove from this dictionary.
        /// </summary>
        private static readonly Dictionary<NinjaTrader.Indicator.AuctionDashboard,
            Dictionary<Type, AdActionBoundForm>> AdActionBoundFormTypes =
                new Dictionary<NinjaTrader.Indicator.AuctionDashboard, Dictionary<Type, AdActionBoundForm>>();

        /// <summary>
        /// Encapsulates a form instance to be shared among AdActions of the same type or subtype
        /// required to show only at most one instance of this form at a time. The form is created
        /// lazily, as soon as the first such action instance requires.
        /// </summary>
        private class AdActionBoundForm : IDisposable
        {
            /// <summary>
            /// Synchronization object.
            /// </summary>
            private object ThreadLock = new object();

            /// <summary>
            /// The action instances that are/might be bound to this instance of a form.
            /// Use AddAdAction().
            /// </summary>
            private List<AdAction> owners = new List<AdAction>();

            /// <summary>
            /// Instance of a lazily created form; reset to null as soon as the form has been disposed.
            /// </summary>
            private Form visibleForm = null;

            /// <summary>
            /// Whether to re-enable owners when a form is disposed.
            /// </summary>
            private bool reEnableOwnersOnFormDispose = false;

            /// <summary>
            /// Whether owners are currently being disabled while a form is being shown.
            /// </summary>
            private bool isSettingUpShow = false;

            /// <summary>
            /// Last action that called handleShow to create visibleForm.
            /// </summary>
            private AdAction lastShowOwner = null;

            /// <summary>
            /// Result returned by last call to handleShow.
            /// </summary>
            private DialogResult lastShowDialogResult = DialogResult.None;

            /// <summary>
            /// Adds an action to the list of actions that are linked to this shared form.
            /// If owner is null the method does nothing.
            /// </summary>
            /// <param name="owner">action to be added or null</param>
            /// <exception cref="InvalidOperationException">if owner's AD instance is different than that of
            ///  some other AdAction already added to the owners of this AdActionBoundForm.</exception>
            internal void AddAdAction(AdAction owner)
            {
                if (owner == null)
                {
                    return;
                }

                lock (ThreadLock)
                {
                    // All owners of one form must belong to the same AD, because the form is
                    // positioned against and stored under that AD.
                    if (owners.Count > 0 && owners[0].Ad != owner.Ad)
                    {
                        throw new InvalidOperationException("AdActionBoundForm.AddAdAction: trying to add an"
                            + " AdAction instance that is a child of adifferent AuctionDashboard intance.");
                    }
                    if (owners.Contains(owner))
                    {
                        return;
                    }

                    owners.Add(owner);
                    // Listens to the owner's changes so that its disabling or disposal can close
                    // or tear down the form.
                    owner.mp += ownerDisposedOrDisabled;
                }
            }

            /// <summary>
            /// Closes any visible form with re-enabling and detaches every owner. An owner that
            /// later calls SetAdActionBoundForm gets a new form.
            /// </summary>
            public void Dispose()
            {
                lock (ThreadLock)
                {
                    DisposeVisibleForm(true);
                    foreach (var action in owners)
                    {
                        action.mp -= ownerDisposedOrDisabled;
                        action.adActionBoundForm = null;
                    }
                    owners.Clear();
                }

                lock (AdActionBoundFormTypes)
                {
                    // cleanup the global form, types and AD globals
                    NinjaTrader.Indicator.AuctionDashboard adInstance = null;
                    Type adActionType = null;
                    // The registry is keyed by AD and type, not by form, so the entry is found by
                    // scanning the values.
                    foreach (var e in AdActionBoundFormTypes)
                    {
                        foreach (var p in e.Value)
                        {
                            if (p.Value == this)
                            {
                                adInstance = e.Key;
                                adActionType = p.Key;
                                break;
                            }
                        }
                        if (adInstance != null)
                        {
                            break;
                        }
                    }

                    if (adInstance != null)
                    {
                        AdActionBoundFormTypes[adInstance].Remove(adActionType);
                        if (AdActionBoundFormTypes[adInstance].Count == 0)
                        {
                            AdActionBoundFormTypes.Remove(adInstance);
                        }
                    }
                }
            }

            /// <summary>
            /// Disposes the visible form if it was visible.
            /// </summary>
            /// <param name="reEnableOwners">whether to re-enabled owner actions when the form is disposed.</param>
            internal void DisposeVisibleForm(bool reEnableOwners)
            {
                MethodInvoker visibleFormDispose = null;
                Form currentVisibleForm;

                lock (ThreadLock)
                {
                    if (this.visibleForm == null)
                    {
                        return;
                    }

                    currentVisibleForm = this.visibleForm;

                    // A form must be disposed on its own UI thread, so the disposal is queued with
                    // BeginInvoke and this call returns before it runs. The flag is set on that
                    // thread right before Dispose, so formDisposed reads the value meant for this
                    // call.
                    if (currentVisibleForm.InvokeRequired)
                    {
                        Form uiForm = currentVisibleForm;
                        if (visibleFormDispose == null)
                        {
                            visibleFormDispose = delegate
                            {
                                lock (ThreadLock)
                                {
                                    this.reEnableOwnersOnFormDispose = reEnableOwners;
                                }
                                currentVisibleForm.Dispose();
                            };
                        }
                        uiForm.BeginInvoke(visibleFormDispose);
                        return;
                    }

                    this.reEnableOwnersOnFormDispose = reEnableOwners;
                }

                // Form.Dispose raises Disposed synchronously, so formDisposed runs before this
                // returns.
                currentVisibleForm.Dispose();
            }

            internal void ShowForm(AdAction owner, Object showInvoker)
            {
                owner.AdEvents.InvokeOrBeginInvokeOnUi(delegate
                {
                    this.handleShow(owner, showInvoker, false);
                });
            }

            internal void ShowDialog(AdAction owner, Object showInvoker)
            {
                owner.AdEvents.InvokeOrBeginInvokeOnUi(delegate
                {
                    this.handleShow(owner, showInvoker, true);
                });
            }

            private void handleShow(AdAction owner, Object showInvoker, bool showDialog)
            {
                Form newVisibleForm;

                lock (ThreadLock)
                {
                    // Nothing happens if a form is already up or the owner is not registered. A
                    // disabled owner also blocks showing, because owners are disabled while the
                    // form is open.
                    if (this.visibleForm == null && this.owners.Count > 0 && this.owners.Contains(owner))
                    {
                        foreach (AdAction a in this.owners)
                        {
                            if (!a.Enabled)
                            {
                                return;
                            }
                        }

                        newVisibleForm = owner.ConstructAdActionBoundForm(showInvoker);
                        if (newVisibleForm == null)
                        {
                            return;
                        }

                        this.visibleForm = newVisibleForm;
                        // Bounds saved when the form last closed restore its position. Without
                        // saved bounds the form is centered on the chart.
                        object adFormPos = owner.Ad.AdTag(this);
                        if (adFormPos != null)
                        {
                            visibleForm.StartPosition = FormStartPosition.Manual;
                            Rectangle bounds = (Rectangle)adFormPos;
                            visibleForm.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        }
                        else
                        {
                            AdFormHelper.CenterFormToChart(newVisibleForm, owner.Ad);
                        }

                        // Owners are re-enabled on close by default; DisposeVisibleForm may
                        // override this.
                        this.reEnableOwnersOnFormDispose = true;
                        this.visibleForm.Disposed += formDisposed;

                        // The flag tells ownerDisposedOrDisabled that these disables come from
                        // opening the form, not from a request to close it.
                        this.isSettingUpShow = true;
                        foreach (AdAction a in this.owners)
                        {
                            a.Enabled = false;
                        }
                        this.isSettingUpShow = false;

                        this.lastShowOwner = owner;
                        // The Tag carries the owner to formDisposed, which reads it back after the
                        // form is gone.
                        this.visibleForm.Tag = owner;

                        owner.OnAdActionBoundFormConstructed(this.visibleForm, showInvoker);
                    }
                    else
                    {
                        return;
                    }
                }

                if (showDialog)
                {
                    // ShowDialog blocks until the dialog closes. The result is stored before
                    // Dispose so formDisposed can pass it to OnAdActionBoundFormDisposed. A
                    // modeless Show records None.
                    DialogResult d = newVisibleForm.ShowDialog(owner.Ad.AdChartForm);
                    lock (ThreadLock)
                    {
                        this.lastShowDialogResult = d;
                    }
                    newVisibleForm.Dispose();
                }
                else
                {
                    lock (ThreadLock)
                    {
                        this.lastShowDialogResult = DialogResult.None;
                    }
                    newVisibleForm.Show(owner.Ad.AdChartForm);
                }
            }

            /// <summary>
            /// Called when the visible form is disposed.
            /// </summary>
            /// <param name="sender">form instance.</param>
            /// <param name="e">args.</param>
            private void formDisposed(object sender, EventArgs e)
            {
                Form form = (Form)sender;
                AdAction owner = (AdAction)form.Tag;
                AdAction[] ownersCopy;
                bool reEnableOwners;

                lock (ThreadLock)
                {
                    if (owner != null)
                    {
                        // Bounds are stored per bound-form instance under the AD for the next
                        // show.
                        owner.Ad.AdTag(this, form.Bounds);
                        owner.OnAdActionBoundFormDisposed(form, this.lastShowDialogResult);
                    }
                    form.Disposed -= this.formDisposed;
                    form.Tag = null;
                    this.lastShowOwner = null;
                    this.visibleForm = null;
                    ownersCopy = this.owners.ToArray();
                    reEnableOwners = this.reEnableOwnersOnFormDispose;
                }

                // Owners are re-enabled outside the lock because the Enabled setter raises events.
                if (reEnableOwners)
                {
                    foreach (AdAction a in ownersCopy)
                    {
                        a.Enabled = true;
                    }
                }
            }


            /// <summary>
            /// Received when any owner AdAction is disposed or disabled.
            /// </summary>
            /// <param name="sender">owner instance of AdAction</param>
            /// <param name="e">event args</param>
            private void ownerDisposedOrDisabled(object sender, AdPropertyChangedEventArgs e)
            {
                if (e.State.Equals("Disposed"))
                {
                    // disposed
                    AdAction disposedOwner = (AdAction)sender;
                    bool removeThisFormAndFromAdTypes;
                    bool disposeVisibleForm;
                    lock (ThreadLock)
                    {
                        disposedOwner.adActionBoundForm = null;
                        disposedOwner.mp -= ownerDisposedOrDisabled;
                        owners.Remove(disposedOwner);
                        // When the last owner goes, the form and its registry entry are removed.
                        // Dispose also closes any visible form, so that is not done separately
                        // here.
                        if (owners.Count == 0)
                        {
                            removeThisFormAndFromAdTypes = true;
                            disposeVisibleForm = false;
                        }
                        else
                        {
                            removeThisFormAndFromAdTypes = false;
                            // With owners left, the form closes only if the disposed owner was the
                            // one that opened it.
                            disposeVisibleForm = (disposedOwner == this.lastShowOwner);
                        }
                    }
                    if (removeThisFormAndFromAdTypes)
                    {
                        Dispose();
                    }
                    else if (disposeVisibleForm)
                    {
                        DisposeVisibleForm(true);
                    }
                }
                else if (e.State.Equals("Enabled"))
                {
                    // enabled state change
                    AdAction disabledOwner = (AdAction)sender;
                    // Only disabling matters. The form closes when its opener is disabled outside
                    // of opening, for example by the user or by settings; enabling is ignored.
                    if (!disabledOwner.Enabled)
                    {
                        bool disposeVisibleForm;
                        lock (ThreadLock)
                        {
                            disposeVisibleForm = (disabledOwner == this.lastShowOwner && !isSettingUpShow);
                        }
                        if (disposeVisibleForm)
                        {
                            DisposeVisibleForm(true);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
