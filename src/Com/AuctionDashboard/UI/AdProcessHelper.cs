/*
 * Defines chart alerts for the Auction Dashboard: each AdAlert keeps its price, message, sound and
 * fired state behind one lock, hands the firing test to a pluggable AdAlertCondition, and hands
 * follow-up work to an optional AdAlertAction. Once a dashboard is attached through
 * SetAuctionDashboard, polling conditions receive batches of LastEvent tick snapshots through
 * CheckAlert and ShouldFire. Event-driven conditions instead subscribe to market data events and
 * fire through NotifyAlertHasFired on the UI thread. Firing sets HasFired, raises a platform alert
 * and runs the action; ReArm clears the flag and lets the condition reset. XML serialization backs
 * both saving and cloning.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NinjaTrader.Indicator;
using static Com.AuctionDashboard.AdClientDebugger;
using Com.CalriNo.Util;
using Com.AuctionDashboard.Resources;

#endregion

namespace Com.AuctionDashboard.UI
{
    using AuctionDashboard = NinjaTrader.Indicator.AuctionDashboard;

    [System.Xml.Serialization.XmlInclude(typeof(AdAlert.AdAlertCondition))]
    [System.Xml.Serialization.XmlInclude(typeof(AdAlert.AdAlertAction))]
	public partial class AdAlert:IDisposable, ICloneable
	{
		#region InternalsDeclarations

        /// <summary>
        /// Dashboard this alert reports to. It stays null until SetAuctionDashboard runs, and the
        /// AlertCondition setter binds a new condition only when it is set. Because it is private,
        /// XmlSerializer neither writes nor restores it.
        /// </summary>
        private AuctionDashboard Ad;
        private double price;
        private string message;
        private string soundPath;
        private bool muted;
        /// <summary>
        /// Gates CheckAlert: once true, later event batches are not tested until ReArm clears it.
        /// It also decides whether MessageWithConditionText appends the condition's text.
        /// </summary>
        private bool hasFired;
        private DateTime firedAtTime;
        /// <summary>
        /// Alerts with a linked price marker are left out by
        /// SerializableContainer.AddSerializedList. Being exposed only through an internal
        /// property, the link is not written by XML serialization either, so a clone made by
        /// cloneImpl has none.
        /// </summary>
        private AdPriceMarker linkedPriceMarker;
        private AdAlertAction alertAction;
        private AdAlertCondition alertCondition;

        /// <summary>
        /// Returns the bare file names, without folder, of the files in the platform install
        /// directory's sounds folder; an empty folder yields an empty array. A caller needing a
        /// full path must combine a name with that folder again.
        /// </summary>
        internal static string[] GetDefaultSounds()
        {
            // GetFiles returns full paths, which the loop below reduces to file names in place.
            string[] sounds = System.IO.Directory.GetFiles(System.IO.Path.Combine(NinjaTrader.Cbi.Core.InstallDir, @"sounds"));
            if (sounds != null && sounds.Length > 0)
            {
                for (int i = 0; i < sounds.Length; i++)
                {
                    sounds[i] = System.IO.Path.GetFileName(sounds[i]);
                }
                return sounds;
            }
            return new string[0];
        }

        /// <summary>
        /// Guards every field above. Accessors copy a reference under this lock and call
        /// conditions, actions or the dashboard after releasing it, so ShouldFire and the condition
        /// hooks, some of which take MarketDataTreeLock, run without this lock held.
        /// </summary>
        private object ThreadLock = new object();
        #endregion

		#region CTORs

		/// <summary>
		/// Parameterless so XmlSerializer can build instances. A new alert has no dashboard,
		/// condition or action until they are assigned.
		/// </summary>
		public AdAlert()
		{
		}
		#endregion

		#region PrivateAcessors

        /// <summary>
        /// Callback from the owning AdAlerts, supplied by SetAuctionDashboard and invoked only by
        /// NotifyAlertHasFired, which is the firing path of event-driven conditions. Alerts fired
        /// through CheckAlert do not call it.
        /// </summary>
        AdAlerts.NotifyAlertHasFired notifyAlertHasFiredDelegate { get; set; }
		#endregion

		#region Internal Methods

		/// <summary>
		/// Stores the dashboard and fired-callback under the lock, then binds the current condition
		/// outside it. Binding lets a condition subscribe to that dashboard's market data or
		/// precompute its price bounds, and conditions read their dashboard inside ShouldFire and
		/// the rearm hooks, so this call is needed before CheckAlert or ReArm. Calling it again
		/// with another dashboard lets event-driven conditions unsubscribe from the old one first.
		/// </summary>
		internal void SetAuctionDashboard(AuctionDashboard ad, AdAlerts.NotifyAlertHasFired notifyAlertHasFiredDelegate)
        {
            AdAlertCondition alertCondition;
            lock (ThreadLock)
            {
                Ad = ad;
                this.notifyAlertHasFiredDelegate = notifyAlertHasFiredDelegate;
                alertCondition = this.alertCondition;
            }
            if (alertCondition != null)
            {
                alertCondition.SetAdAlert(this, ad);
            }
        }

        /// <summary>
        /// Clears the fired flag under the lock, then runs the OnReArm hook and the condition's
        /// OnAlertReArm outside it. Most conditions use that hook to zero FiredVolume and move the
        /// alert price to 0 through Ad.AdAlerts.ChangeAlertPrice. Event-driven ones also reattach
        /// the handler they dropped when they fired.
        /// </summary>
        internal void ReArm()
        {
            AdAlertCondition alertCondition;
            lock (ThreadLock)
            {
                hasFired = false;
                alertCondition = this.alertCondition;
            }
            OnReArm();
            if (alertCondition != null)
            {
                alertCondition.OnAlertReArm();
            }
        }

        /// <summary>
        /// Hook for derived alerts. It runs after hasFired is cleared and before the condition
        /// resets; the base does nothing.
        /// </summary>
        protected virtual void OnReArm()
        {
        }

        /// <summary>
        /// This and the simple properties below share one pattern: read or write the backing field
        /// under ThreadLock so readers on other threads see the latest value. Because they are
        /// public with getters and setters, XmlSerializer writes and restores Price, Message,
        /// SoundPath, Muted, HasFired, FiredAtTime, AlertAction and AlertCondition.
        /// </summary>
        public double Price
        {
            get
            {
                double price;
                lock (ThreadLock)
                {
                    price = this.price;
                }
                return price;
            }
            set
            {
                lock (ThreadLock)
                {
                    price = value;
                }
            }
        }

        public string Message
        {
            get
            {
                string message;
                lock (ThreadLock)
                {
                    message = this.message;
                }
                return message;
            }
            set
            {
                lock (ThreadLock)
                {
                    message = value;
                }
            }
        }
		/// <summary>
		/// Message including the Condition's message, when fired.
		/// </summary>
        internal string MessageWithConditionText
        {
            // Builds the text under the lock. The condition's explanation is appended after a
            // spaced dash only once the alert has fired and only when the condition returns
            // non-empty text. For example, message Level and condition text Vol 500 give Level -
            // Vol 500; before firing, or with no condition, the bare message comes back.
            get
            {
                lock (ThreadLock)
                {
                    if (hasFired)
                    {
                        string conditionExplanation = this.alertCondition != null ? this.alertCondition.GetAlertMessageText() : null;
                        if (!String.IsNullOrEmpty(conditionExplanation))
                        {
                            return this.message + " - " +  conditionExplanation;
                        }
                        return this.message;
                    }
                    return this.message;
                }
            }
        }

        /// <summary>
        /// A null or empty path, or Muted being true, makes updateStateOnFired pass an empty sound
        /// location to the platform alert.
        /// </summary>
        public string SoundPath
        {
            get
            {
                string soundPath;
                lock (ThreadLock)
                {
                    soundPath = this.soundPath;
                }
                return soundPath;
            }
            set
            {
                lock (ThreadLock)
                {
                    this.soundPath = value;
                }
            }
        }

        public bool Muted
        {
            get
            {
                bool muted;
                lock (ThreadLock)
                {
                    muted = this.muted;
                }
                return muted;
            }
            set
            {
                lock (ThreadLock)
                {
                    this.muted = value;
                }
            }
        }

        internal AdPriceMarker LinkedPriceMarker
        {
            get
            {
                AdPriceMarker linkedPriceMarker;
                lock (ThreadLock)
                {
                    linkedPriceMarker = this.linkedPriceMarker;
                }
                return linkedPriceMarker;
            }
            set
            {
                lock (ThreadLock)
                {
                    linkedPriceMarker = value;
                }
            }
        }

        /// <summary>
        /// The public setter writes the flag directly, without the side effects of
        /// updateStateOnFired or ReArm. XML deserialization goes through it, so a copy made by
        /// cloneImpl keeps whatever fired state the source had at that moment.
        /// </summary>
        public bool HasFired
        {
            get
            {
                bool hasFired;
                lock (ThreadLock)
                {
                    hasFired = this.hasFired;
                }
                return hasFired;
            }
            set
            {
                lock (ThreadLock)
                {
                    this.hasFired = value;
                }
            }
        }

        /// <summary>
        /// Local wall-clock time stamped by updateStateOnFired; the mail and message-box actions
        /// print it.
        /// </summary>
        public DateTime FiredAtTime
        {
            get
            {
                DateTime firedAtTime;
                lock (ThreadLock)
                {
                    firedAtTime = this.firedAtTime;
                }
                return firedAtTime;
            }
            set
            {
                lock (ThreadLock)
                {
                    this.firedAtTime = value;
                }
            }
        }

        public AdAlertAction AlertAction
        {
            get
            {
                AdAlertAction alertAction;
                lock (ThreadLock)
                {
                    alertAction = this.alertAction;
                }
                return alertAction;
            }
            // Swaps the action under the lock and disposes the replaced one outside it when it
            // implements IDisposable. The reference check returns early, so assigning the current
            // action again does not dispose the action being kept.
            set
            {
                AdAlertAction old;
                lock (ThreadLock)
                {
                    if (ReferenceEquals(value, this.alertAction))
                    {
                        return;
                    }
                    old = this.alertAction;
                    this.alertAction = value;
                }
                if (old != null && old is IDisposable)
                {
                    ((IDisposable)old).Dispose();
                }
            }
        }

        public AdAlertCondition AlertCondition
        {
            get
            {
                AdAlertCondition alertCondition;
                lock (ThreadLock)
                {
                    alertCondition = this.alertCondition;
                }
                return alertCondition;
            }
            // Same swap-then-dispose as AlertAction; disposing the old condition detaches any
            // market data handlers it holds. The new condition is bound only when a dashboard is
            // already attached. During XML deserialization Ad is null, so binding waits for
            // SetAuctionDashboard.
            set
            {
                AdAlertCondition old;
                lock (ThreadLock)
                {
                    if (ReferenceEquals(value, this.alertCondition))
                    {
                        return;
                    }
                    old = this.alertCondition;
                    this.alertCondition = value;
                }
                if (old != null)
                {
                    old.Dispose();
                }
                if (value != null && Ad != null)
                {
                    value.SetAdAlert(this, Ad);
                }
            }
        }

        /// <summary>
        /// These type tests let callers group alerts by condition kind, and a null condition gives
        /// false for each. DistanceCondition and its subclasses are at-price, and every other
        /// condition here is at-volume. ICanCloneOnFire marks the conditions that can leave a copy
        /// behind each time they fire.
        /// </summary>
        internal bool IsAlertConditionAtPrice()
        {
            lock (ThreadLock)
            {
                return this.alertCondition is AdAlertCondition.IAtPriceCondition;
            }
        }

        internal bool IsAlertConditionAtVolume()
        {
            lock (ThreadLock)
            {
                return this.alertCondition is AdAlertCondition.IAtVolumeCondition;
            }
        }

        internal bool IsAlertConditionCanCloneOnFire()
        {
            lock (ThreadLock)
            {
                return this.alertCondition is AdAlertCondition.ICanCloneOnFire;
            }
        }

        /// <summary>
        /// Tests one batch of tick snapshots. An alert that has already fired returns true without
        /// testing again, and one without a condition returns false. Otherwise the condition's
        /// ShouldFire runs outside the lock; on true, updateStateOnFired stamps the state, raises
        /// the platform alert and runs the action. Event-driven conditions keep the base
        /// ShouldFire, which returns false, so they fire only through their own handlers.
        /// </summary>
        internal virtual bool CheckAlert(System.Collections.Generic.IList<AdAlert.LastEvent> evts)
        {
            AdAlertCondition alertCondition;
            LastEvent lastEvent;
            bool condition;
            lock (ThreadLock)
            {
                if (hasFired
                        || this.alertCondition == null)
                {
                    return hasFired;
                }
                alertCondition = this.alertCondition;
            }
            if (condition = alertCondition.ShouldFire(evts, out lastEvent))
            {
                updateStateOnFired();
            }
            return condition;
        }

        /// <summary>
        /// Marks the alert fired and stamps the time under the lock, capturing the action and sound
        /// in the same step. Needs Ad to be bound.
        /// </summary>
        private void updateStateOnFired()
        {
            AdAlertAction alertAction;
            String soundPath;
            lock (ThreadLock)
            {
                this.hasFired = true;
                this.firedAtTime = DateTime.Now;
                alertAction = this.alertAction;
                soundPath = this.soundPath;
            }
            // The platform alert gets a random id prefixed AdAlert., high priority, and the
            // message read after hasFired is set, so it includes the condition's text. It also
            // gets no sound when muted or when no path is set, plus the dashboard's fired and
            // bright-text colors. The action runs only after this call.
            Ad.Alert("AdAlert." + AuctionDashboard.AdRandom.Next(), NinjaTrader.Cbi.Priority.High, MessageWithConditionText,
                        Muted || String.IsNullOrEmpty(soundPath) ? "" : soundPath, 0,
                        Ad.AdAlerts.HasFiredBrush.Color, Ad.AdPlots.BrightTextBrush.Color);
            if(alertAction != null)
            {
                alertAction.Alert(Ad, this);
            }
        }

        /// <summary>
        /// Firing path for conditions driven by their own events: the same state update as the
        /// CheckAlert path, followed by the owner's callback, which that path does not invoke.
        /// Reached through AdAlertCondition.NotifyAlertHasFired from the UI thread.
        /// </summary>
        private void NotifyAlertHasFired()
        {
            updateStateOnFired();
            notifyAlertHasFiredDelegate.Invoke(this);
        }
        #endregion

		#region ICloneable Methods
        /// <summary>
        /// Returns the deep copy built by cloneImpl.
        /// </summary>
        public object Clone()
        {
            return cloneImpl();
        }

        /// <summary>
        /// Deep-copies this alert by writing it to XML in memory and reading it back, under the
        /// lock so fields do not change mid-write. Only public read/write properties survive, so
        /// the copy has no dashboard, callback or linked marker, and its condition stays unbound
        /// until the copy reaches a dashboard. Condition settings such as AllClonesGuid are copied
        /// too, so every clone of one alert carries the same tag.
        /// </summary>
        private AdAlert cloneImpl()
        {
            AdAlert alert;
            lock (ThreadLock)
            {
                using (var mem = new MemoryStream())
                {
                    // The XmlInclude attributes on AdAlert and its nested types are what let this
                    // serializer write and read the concrete condition and action subclasses.
                    var ser = new System.Xml.Serialization.XmlSerializer(typeof(AdAlert));
                    ser.Serialize(mem, this);
                    // ToArray copies the written bytes into a new read-only stream, so reading
                    // starts at position 0 without rewinding mem.
                    using (var memCopy = new MemoryStream(mem.ToArray(), false))
                    {
                        alert = (AdAlert)ser.Deserialize(memCopy);
                    }
                }
            }
            return alert;
        }
		#endregion

		#region Dispose

		/// <summary>
		/// Release resources.
		/// </summary>
		public void Dispose()
		{
            // Detaches the condition, action and marker under the lock, then disposes the first
            // two outside it, so a condition's OnDispose removes its handlers without ThreadLock
            // held. A second call finds null references and disposes nothing more.
            AdAlertCondition condition;
            AdAlertAction action;
            lock (ThreadLock)
            {
                condition = this.alertCondition;
                action = this.alertAction;
                this.linkedPriceMarker = null;
                this.alertAction = null;
                this.alertCondition = null;
            }
            if (condition != null)
            {
                condition.Dispose();
            }
            if (action != null && action is IDisposable)
            {
                ((IDisposable)action).Dispose();
            }
		}
		#endregion

        /// <summary>
        /// Alert actions are operations that should be preformed when an alert fires (in addition to the
        /// output notification.
        /// </summary>
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertAction.ShowMessageBoxAction))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertAction.SendEmailAction))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertAction.StartProcessAction))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertAction.InvokeNinjaScriptAction))]
        public class AdAlertAction
        {
            /// <summary>
            /// Called when the action should be invoked.
            /// </summary>
            /// <param name="ad">Auction Dashboard that fired the alert</param>
            /// <param name="adAlert">Alert that fired</param>
            internal virtual void Alert(AuctionDashboard ad, AdAlert adAlert)
            {
            }

            /// <summary>
            /// Mails the alert's details through the dashboard's SendMail. The public parameterless
            /// constructor and settable addresses are what XmlSerializer needs to save and restore
            /// it.
            /// </summary>
            public class SendEmailAction : AdAlertAction
            {
                public SendEmailAction() { }

                internal SendEmailAction(String fromEmailAddress, String toEmailAddress)
                {
                    this.FromEmailAddress = fromEmailAddress;
                    this.ToEmailAddress = toEmailAddress;
                }

                public String FromEmailAddress { get; set; }

                public String ToEmailAddress { get; set; }

                /// <summary>
                /// The subject names the instrument; the body gives the message with condition
                /// text, the fired time and the alert price. Any exception is logged as a warning
                /// and swallowed, so a mail failure does not propagate out of updateStateOnFired.
                /// </summary>
                internal override void Alert(AuctionDashboard ad, AdAlert adAlert)
                {
                    try
                    {
                        ad.SendMail(FromEmailAddress, ToEmailAddress, "Auction Dashboard™ Alert On " + ad.Instrument.FullName,
                            "This message was generated from Auction Dashboard™ by an alert on " + ad.Instrument.FullName + ".\r\n\r\n" +
                            "Alert Message: " + adAlert.MessageWithConditionText + "\r\n\r\n" +
                            "Alert Fired At: " + adAlert.FiredAtTime + "\r\n" +
                            "Alert Price: " + adAlert.Price);
                    }
                    catch(Exception ex)
                    {
                        AdClientDebugger.StaticLogger.LogAndPrint(CalriNo.Util.ManagedLogger.LogLevel.Warning,
                            ex,
                            "Caught en exception while trying to send mail from an Alert action: ", ex.Message);
                    }
                }
            }

            /// <summary>
            /// Runs a process when the alert fires: only Path and the dashboard are handed to
            /// AdPlatformHub.AdProcessHelper.Start, with nothing taken from the alert itself.
            /// </summary>
            public class StartProcessAction : AdAlertAction
            {
                public StartProcessAction() { }

                internal StartProcessAction(string path)
                {
                    Path = path;
                }

                public string Path { get; set; }

                internal override void Alert(AuctionDashboard ad, AdAlert adAlert)
                {
                    AdPlatformHub.AdProcessHelper.Start(Path, ad);
                }
            }

            /// <summary>
            /// Signals NinjaScript code by ID. The dashboard's NinjaScript AdAlerts interface is
            /// cast to its concrete type, and BeginInvokeAlertFired is called with ID.
            /// </summary>
            public class InvokeNinjaScriptAction : AdAlertAction
            {
                public InvokeNinjaScriptAction()
                {
                }

                internal InvokeNinjaScriptAction(string id)
                {
                    ID = id;
                }

                public string ID { get; set; }

                internal override void Alert(AuctionDashboard ad, AdAlert adAlert)
                {
                    ((Com.AuctionDashboard.NinjaScript.AdAlerts)ad.AdNinjaScriptInterface.AdAlerts).BeginInvokeAlertFired(ID);
                }
            }

            /// <summary>
            /// Has no settings, so the implicit constructor is all serialization needs.
            /// </summary>
            public class ShowMessageBoxAction : AdAlertAction
            {
                /// <summary>
                /// Queues the box onto the UI thread through BeginInvokeOnUi rather than showing it
                /// on the thread that fired. After the system exclamation sound, a box modal to the
                /// chart form shows the message with condition text, the fired time and the price.
                /// </summary>
                internal override void Alert(AuctionDashboard ad, AdAlert adAlert)
                {
                    ad.AdEvents.BeginInvokeOnUi(() =>
                    {
                        System.Media.SystemSounds.Exclamation.Play();
                        System.Windows.Forms.MessageBox.Show(ad.AdChartForm,
                                "Auction Dashboard™ alert on " + ad.Instrument.FullName + ":\r\n\r\n" +
                                    "Alert Message: " + adAlert.MessageWithConditionText + "\r\n\r\n" +
                                    "Alert Fired At: " + adAlert.FiredAtTime + "\r\n" +
                                    "Alert Price: " + adAlert.Price,
                                "Auction Dashboard™ Alert On " + ad.Instrument.FullName,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Asterisk);
                    });
                }
            }
        }

        /// <summary>
        /// Serializable container encapsulates the needed data for serializing an AdAlert instance to file, and from file.
        /// Normally, this container wont be directly serialized. Its created by the "caller" and passed to the serializer.
        /// </summary>
        [System.Xml.Serialization.XmlInclude(typeof(SerializableContainer.SerializedAdAlertList))]
        public class SerializableContainer
        {
            /// <summary>
            /// Records one price's alerts for saving. Alerts tied to a price marker are dropped,
            /// and a price left with no alerts adds nothing. The filtering works on a copy so that
            /// removals do not disturb the loop over the original list. Each call grows
            /// SerializedAlertLists by copying it into an array one longer, so calls for prices 100
            /// and then 101 leave two entries in that order.
            /// </summary>
            internal void AddSerializedList(double price, System.Collections.Generic.List<AdAlert> alerts)
            {
                var condensedAlerts = new System.Collections.Generic.List<AdAlert>(alerts);
                foreach (AdAlert alert in alerts)
                {
                    if (alert.LinkedPriceMarker != null)
                    {
                        condensedAlerts.Remove(alert);
                    }
                }
                if (condensedAlerts.Count == 0)
                {
                    return;
                }
                var list = new SerializedAdAlertList(price, condensedAlerts.ToArray());
                if (SerializedAlertLists != null && SerializedAlertLists.Length > 0)
                {
                    var copy = new SerializedAdAlertList[SerializedAlertLists.Length + 1];
                    SerializedAlertLists.CopyTo(copy, 0);
                    copy[copy.Length - 1] = list;
                    SerializedAlertLists = copy;
                }
                else
                {
                    SerializedAlertLists = new SerializedAdAlertList[] { list };
                }
            }

            /// <summary>
            /// Public array property so XmlSerializer writes each price's group. It is null until
            /// the first AddSerializedList call that has alerts to keep.
            /// </summary>
            public SerializedAdAlertList[] SerializedAlertLists { get; set; }

            [System.Xml.Serialization.XmlInclude(typeof(AdAlert))]
            public class SerializedAdAlertList
            {
                /// <summary>
                /// Parameterless constructor for XmlSerializer.
                /// </summary>
                public SerializedAdAlertList()
                {
                }

                internal SerializedAdAlertList(double price, AdAlert[] adAlerts)
                {
                    Price = price;
                    AdAlerts = adAlerts;
                }

                public double Price { get; set; }

                public AdAlert[] AdAlerts { get; set; }
            }
        }

        /// <summary>
        /// Snapshot of one aggregated trade taken from the data pump's event, so conditions can
        /// scan a batch without touching the live tick. Volumes are cast to long, and BarId lets
        /// the volume conditions find the bar the trade belongs to.
        /// </summary>
        internal class LastEvent
        {
            internal LastEvent(AdMarketDataPump.MarketDataLastEventArgs evt)
            {
                this.LastPrice = evt.AggregatingTick.Price;
                this.LastVolume = (long)evt.AggregatingTick.Volume;
                
                // Aggregated outer volume. TradeVolumeCondition uses it in place of LastVolume
                // when the dashboard filter aggregates.
                this.LastAggregatingVolumeOuter = (long)evt.AggregatingTick.AggregatingVolumeOuter();
                this.LastTickType = evt.AggregatingTick.TickType;
                this.LastAbsorbedVolume = (long)evt.AggregatingTick.AbsorbedVolume;
                this.BarId = evt.BarId;
            }

            internal double LastPrice { get; private set; }

            internal long LastVolume { get; private set; }

            internal long LastAggregatingVolumeOuter { get; private set; }

            internal CalriNo.MarketData.TickType LastTickType { get; private set; }

            internal long LastAbsorbedVolume { get; private set; }

            internal int BarId { get; private set; }
        }

        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.PriceTouchedCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.PriceCrossedCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.TradeVolumeCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.PriceVolumeCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.BarVolumeCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.SessionVolumeCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.SessionPocShiftCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.LiiHighVolumeChangeCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.IaTrapAlertCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.MvpClosePriceMarkerAddedCondition))]
        [System.Xml.Serialization.XmlInclude(typeof(AdAlertCondition.DistanceCondition))]
        public partial class AdAlertCondition : IDisposable
        {
            /// <summary>
            /// Both fields are set by SetAdAlert and cleared by Dispose. Subclasses read Ad in
            /// ShouldFire, in their hooks and in their handlers, so a condition must be bound
            /// before it is tested or rearmed.
            /// </summary>
            protected AdAlert AdAlert;
            AuctionDashboard Ad;

            /// <summary>
            /// Calls OnSetAdAlert before assigning, so during the override the fields still hold
            /// the previous alert and dashboard, or null on first binding. Event-driven conditions
            /// rely on this to unsubscribe from the old dashboard and subscribe to the new one.
            /// Overrides must therefore read the new values from the arguments, not the fields.
            /// </summary>
            internal void SetAdAlert(AdAlert adAlert, AuctionDashboard ad)
            {
                OnSetAdAlert(adAlert, ad);
                AdAlert = adAlert;
                Ad = ad;
            }

            protected virtual void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
            {
            }

            internal virtual void OnAlertReArm()
            {
            }

            /// <summary>
            /// Hook for when the alert's price moves; DistanceCondition recomputes its cached
            /// bounds here.
            /// </summary>
            internal virtual void OnAlertPriceChanged()
            {
            }

            /// <summary>
            /// Empty text means MessageWithConditionText adds nothing to the alert message.
            /// </summary>
            internal virtual String GetAlertMessageText()
            {
                return "";
            }

            /// <summary>
            /// Polling test over one batch. The base never fires, which is what event-driven
            /// conditions depend on to fire only from their own handlers.
            /// </summary>
            internal virtual bool ShouldFire(IList<LastEvent> evt, out LastEvent firedEvt)
            {
                firedEvt = null;
                return false;
            }

            /// <summary>
            /// Bridge from a condition's event handler into AdAlert's firing path. It does nothing
            /// before binding or after Dispose, since AdAlert is null then.
            /// </summary>
            protected void NotifyAlertHasFired()
            {
                if (AdAlert != null)
                {
                    AdAlert.NotifyAlertHasFired();
                }
            }

            #region Dispose

            /// <summary>
            /// Runs OnDispose while Ad is still set, so overrides can unsubscribe from that
            /// dashboard, then clears both references.
            /// </summary>
            public void Dispose()
            {
                OnDispose();
                AdAlert = null;
                Ad = null;
            }

            protected virtual void OnDispose()
            {
            }
            #endregion

            /// <summary>
            /// Fires when the alert price is crossed, depending in its WaitForCross state, or reached.
            /// </summary>
            public class DistanceCondition : AdAlertCondition, IAtPriceCondition
            {
                /// <summary>
                /// Last traded price seen, or -1 before the first batch after arming or rearming.
                /// The negative sentinel makes ShouldFire set up its reference before anything
                /// else.
                /// </summary>
                private double lastCheckClose = -1;

                public DistanceCondition() { }

                /// <summary>
                /// Uses the arguments because Ad and AdAlert are not assigned yet. It caches the
                /// upper and lower bounds that lie Distance ticks from the alert price.
                /// </summary>
                protected override void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
                {
                    AddTicks = CalriNo.MarketData.PriceUtil.AddTicks(ad.AdBars, adAlert.Price, distance);
                    SubtractTicks = CalriNo.MarketData.PriceUtil.SubtractTicks(ad.AdBars, adAlert.Price, distance);
                }

                /// <summary>
                /// Resetting the sentinel makes the next batch take a fresh reference price and
                /// cross direction.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    lastCheckClose = -1;
                    crossIsDown = false;
                }

                /// <summary>
                /// Assigning Distance to itself reruns its setter, which recomputes AddTicks and
                /// SubtractTicks around the new alert price.
                /// </summary>
                internal override void OnAlertPriceChanged()
                {
                    Distance = Distance;
                }

                internal override string GetAlertMessageText()
                {
                    return String.Format(AdResources.Alerts_DistanceCondition_Text, AdAlert.Price.ToString());
                }

                /// <summary>
                /// When false, the alert fires as soon as a trade lands inside the bounds. When
                /// true, it waits for the price to move through the alert price from the side it
                /// was on when the reference was taken.
                /// </summary>
                public bool WaitForCross { get; set; }

                private int distance;
                /// <summary>
                /// True when the alert price was below the reference trade, so the price must fall
                /// to reach it; false means it must rise.
                /// </summary>
                private bool crossIsDown;
                /// <summary>
                /// Half-width of the band, in ticks. The setter recomputes the cached bounds only
                /// once the condition is bound. During deserialization Ad is null, and OnSetAdAlert
                /// computes the bounds later.
                /// </summary>
                public int Distance
                {
                    get
                    {
                        return distance;
                    }
                    set
                    {
                        distance = value;
                        if (Ad != null)
                        {
                            AddTicks = CalriNo.MarketData.PriceUtil.AddTicks(Ad.AdBars, AdAlert.Price, distance);
                            SubtractTicks = CalriNo.MarketData.PriceUtil.SubtractTicks(Ad.AdBars, AdAlert.Price, distance);
                        }
                    }
                }

                /// <summary>
                /// Computed and cached, so Add/Subtract not done everytime.
                /// </summary>
                public double AddTicks { get; set; }
                /// <summary>
                /// Computed and cached, so Add/Subtract not done everytime.
                /// </summary>
                public double SubtractTicks { get; set; }

                /// <summary>
                /// Touch mode fires on the first trade between SubtractTicks and AddTicks
                /// inclusive; with bounds 99.50 and 100.50, trades at 101.00 then 100.25 fire on
                /// 100.25. Cross mode's first batch only records the last trade as its reference
                /// and never fires. After that, a trade that moved from the previous one in the
                /// expected direction fires once it reaches the bound on the far side. Every trade
                /// checked updates lastCheckClose.
                /// </summary>
                internal override bool ShouldFire(IList<LastEvent> evts, out LastEvent firedEvt)
                {
                    if (lastCheckClose < 0)
                    {
                        if (WaitForCross)
                        {
                            // An empty first batch leaves the sentinel in place, so the next batch
                            // tries again.
                            if (evts.Count > 0)
                            {
                                lastCheckClose = evts[evts.Count - 1].LastPrice;
                                // Compare of alert price against the last trade below zero means
                                // the alert price sits below the trade. Example: with Price 100
                                // and Distance 0 both bounds are 100. A reference trade at 101
                                // sets crossIsDown, and a later fall from 100.25 to 100 fires.
                                crossIsDown = CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, AdAlert.Price, lastCheckClose) < 0;
                            }
                            firedEvt = null;
                            return false;
                        }
                        foreach (var evt in evts)
                        {
                            lastCheckClose = evt.LastPrice;
                            if (CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, lastCheckClose, AddTicks) <= 0
                                    && CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, lastCheckClose, SubtractTicks) >= 0)
                            {
                                firedEvt = evt;
                                return true;
                            }
                        }
                        firedEvt = null;
                        return false;
                    }
                    if (WaitForCross)
                    {
                        foreach (LastEvent evt in evts)
                        {
                            // cmp is the move from the previous trade, and equal prices are
                            // skipped. In down mode only a falling trade can fire, and otherwise
                            // only a rising one.
                            int cmp = CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, evt.LastPrice, lastCheckClose);
                            lastCheckClose = evt.LastPrice;
                            if (cmp != 0)
                            {
                                if (crossIsDown)
                                {
                                    if (cmp < 0 && CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, lastCheckClose, SubtractTicks) <= 0)
                                    {
                                        firedEvt = evt;
                                        return true;
                                    }
                                }
                                else if (cmp > 0 && CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, lastCheckClose, AddTicks) >= 0)
                                {
                                    firedEvt = evt;
                                    return true;
                                }
                            }
                        }
                        firedEvt = null;
                        return false;
                    }
                    // Touch mode after the first batch uses the same band test as above, while
                    // lastCheckClose keeps tracking the latest trade.
                    foreach (var evt in evts)
                    {
                        lastCheckClose = evt.LastPrice;
                        if (CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, lastCheckClose, AddTicks) <= 0
                                && CalriNo.MarketData.PriceUtil.Compare(Ad.AdBars, lastCheckClose, SubtractTicks) >= 0)
                        {
                            firedEvt = evt;
                            return true;
                        }
                    }
                    firedEvt = null;
                    return false;
                }
            }

            /// <summary>
            /// Fires when the alert price is reached.
            /// </summary>
            public class PriceTouchedCondition : DistanceCondition
            {
                /// <summary>
                /// The constructor sets WaitForCross, but the property is public, so a deserialized
                /// value replaces it.
                /// </summary>
                public PriceTouchedCondition()
                {
                    WaitForCross = false;
                }
            }

            /// <summary>
            /// Fires when the alert price is crossed (in either direction).
            /// </summary>
            public class PriceCrossedCondition : DistanceCondition
            {
                /// <summary>
                /// As with PriceTouchedCondition, a deserialized WaitForCross value replaces this
                /// default.
                /// </summary>
                public PriceCrossedCondition()
                {
                    WaitForCross = true;
                }
            }

            /// <summary>
            /// Fires when the filter size at the alert price is reached.
            /// </summary>
            [System.Xml.Serialization.XmlInclude(typeof(TradeVolumeCondition.TradeVolumeLevel))]
            public class TradeVolumeCondition : AdAlertCondition, IAtVolumeCondition, ICanCloneOnFire
            {
                /// <summary>
                /// Tags each new condition with a random TradeVolumeCondition. id. The tag is
                /// serialized, so clones made by cloneImpl carry the same value, marking one family
                /// of clones.
                /// </summary>
                public TradeVolumeCondition()
                {
                    AllClonesGuid = "TradeVolumeCondition." + AuctionDashboard.AdRandom.Next().ToString();
                    TradeLevel = TradeVolumeLevel.FilterSize;
                }

                /// <summary>
                /// Clears the recorded volume and moves the alert price to 0 through the dashboard;
                /// needs Ad to be bound.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    FiredVolume = 0;
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                }

                /// <summary>
                /// Settings from ICanCloneOnFire; of these, only CloneAlertOnEveryFire is read
                /// within this class.
                /// </summary>
                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                internal override String GetAlertMessageText()
                {
                    return String.Format(AdResources.Alerts_TradeVolumeCondition_Text, FiredVolume);
                }

                public enum TradeVolumeLevel
                {
                    FilterSize,
                    FixedLevel
                }

                /// <summary>
                /// 0 accepts every trade, 1 only up ticks, 2 only down ticks.
                /// </summary>
                public int TickType { get; set; }
                public bool TestAbsorption { get; set; }
                public TradeVolumeLevel TradeLevel { get; set; }
                public long FixedLevel { get; set; }
                public long FiredVolume { get; set; }

                /// <summary>
                /// The threshold is the dashboard filter size or FixedLevel, read once per batch.
                /// Each accepted trade is measured as absorbed volume when TestAbsorption is set,
                /// otherwise as aggregated outer volume when the filter aggregates, otherwise as
                /// plain volume. The first trade reaching the threshold fires. Example: with filter
                /// size 50, trades of 20 and then 75 fire on the 75, with FiredVolume set to 75.
                /// </summary>
                internal override bool ShouldFire(IList<LastEvent> evts, out LastEvent firedEvt)
                {
                    long volumeLevel = TradeLevel == TradeVolumeLevel.FilterSize
                                                ? Ad.AdProps.Filter.FilterSize
                                                : FixedLevel;
                    bool aggregate = Ad.AdProps.Filter.UseAggregation;
                    foreach (LastEvent evt in evts)
                    {
                        if (TickType != 0)
                        {   // Up || Down

                            if (!(TickType == 1 && evt.LastTickType == CalriNo.MarketData.TickType.Up
                                    || TickType == 2 && evt.LastTickType == CalriNo.MarketData.TickType.Down))
                            {
                                continue;
                            }
                        }
                        if ((TestAbsorption ? evt.LastAbsorbedVolume : aggregate ? evt.LastAggregatingVolumeOuter : evt.LastVolume) >= volumeLevel)
                        {
                            // The clone is taken before FiredVolume and the price change, so it
                            // keeps the unfired state and stays behind to catch a later trade
                            // while this alert fires.
                            if (CloneAlertOnEveryFire)
                            {
                                Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                            }
                            FiredVolume = TestAbsorption ? evt.LastAbsorbedVolume : aggregate ? evt.LastAggregatingVolumeOuter : evt.LastVolume;
                            // Moves the alert to the firing trade's price, so the alert shows
                            // where the volume hit.
                            Ad.AdAlerts.ChangeAlertPrice(AdAlert, evt.LastPrice);
                            firedEvt = evt;
                            return true;
                        }
                    }
                    firedEvt = null;
                    return false;
                }
            }

            /// <summary>
            /// Fires when the volume at a traded price is reached.
            /// </summary>
            [System.Xml.Serialization.XmlInclude(typeof(PriceVolumeCondition.PriceVolumeLevel))]
            public class PriceVolumeCondition : AdAlertCondition, IAtVolumeCondition, ICanCloneOnFire
            {
                public PriceVolumeCondition()
                {
                    AllClonesGuid = "PriceVolumeCondition." + AuctionDashboard.AdRandom.Next().ToString();
                    PriceLevel = PriceVolumeLevel.APV;
                }
                /// <summary>
                /// Drops the price levels ignored since arming.
                /// </summary>
                protected override void OnDispose()
                {
                    ignorePrices.Clear();
                }

                /// <summary>
                /// Takes the arming snapshot through resetIgnorePrices, using the dashboard
                /// argument because Ad is not yet assigned.
                /// </summary>
                protected override void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
                {
                    resetIgnorePrices(ad);
                }

                internal override void OnAlertReArm()
                {
                    FiredVolume = 0;
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                    resetIgnorePrices(Ad);
                }

                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                internal override String GetAlertMessageText()
                {
                    return String.Format(AdResources.Alerts_PriceVolumeCondition_Text, FiredVolume);
                }

                public enum PriceVolumeLevel
                {
                    APV,
                    FixedLevel
                }

                public int TickType { get; set; }
                public bool TestAbsorption { get; set; }
                public bool UseTab { get; set; }
                public PriceVolumeLevel PriceLevel { get; set; }
                public long FixedLevel { get; set; }
                public long FiredVolume { get; set; }

                /// <summary>
                /// Session's last bar at arming, and its price levels that were already at or over
                /// the threshold then. ShouldFire skips those levels only while trades land in that
                /// same bar, so a level already heavy when armed does not fire at once; in a new
                /// bar they count again.
                /// </summary>
                private int initialBarId = -1;
                private System.Collections.Generic.List<CalriNo.TickUpDownVolume.PriceData> ignorePrices =
                                                        new System.Collections.Generic.List<CalriNo.TickUpDownVolume.PriceData>();

                /// <summary>
                /// Rebuilt under MarketDataTreeLock at binding and at rearming. With no bar yet,
                /// nothing is ignored and initialBarId stays -1. The snapshot uses the threshold at
                /// that moment, so if an APV threshold later drops, levels that were below it at
                /// arming can fire.
                /// </summary>
                private void resetIgnorePrices(AuctionDashboard ad)
                {
                    initialBarId = -1;
                    ignorePrices.Clear();
                    long volumeLevel;
                    lock (ad.AdMarketData.MarketDataTreeLock)
                    {
                        if (ad.AdMarketData.SessionData.LastBarOfSession != null)
                        {
                            initialBarId = ad.AdMarketData.SessionData.LastBarOfSession.BarId;
                            getLevel(ad, out volumeLevel);
                            foreach (CalriNo.TickUpDownVolume.PriceData priceData in ad.AdMarketData.SessionData.LastBarOfSession)
                            {
                                if (getPriceLevel(priceData) >= volumeLevel)
                                {
                                    ignorePrices.Add(priceData);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// For each trade, finds its bar by BarId, reusing the previous trade's bar when
                /// the id matches, and then the price level at the trade's price. The alert fires
                /// on the first level that is not ignored and whose measure reaches the threshold.
                /// Trades whose bar or level is not found are skipped. All reads happen under
                /// MarketDataTreeLock; cloning and moving the price happen after it is released.
                /// </summary>
                internal override bool ShouldFire(IList<LastEvent> evts, out LastEvent firedEvt)
                {
                    firedEvt = null;
                    long volumeLevel;
                    CalriNo.TickUpDownVolume.PriceData pd = null;
                    CalriNo.TickUpDownVolume.BarData bd = null;
                    long fired = -1;
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        getLevel(Ad, out volumeLevel);
                        foreach (LastEvent evt in evts)
                        {
                            // The order of the short-circuit matters. TryGetValue overwrites bd,
                            // with null on a miss, so the cached bar is only looked up again when
                            // the id changes.
                            if ((bd != null && bd.BarId == evt.BarId)
                                    || Ad.AdMarketData.SessionData.BarDataByBar.TryGetValue(evt.BarId, out bd))
                            {
                                pd = bd.GetPriceData(evt.LastPrice);
                                if (pd != null && !(bd.BarId == initialBarId && ignorePrices.Contains(pd))
                                        && getPriceLevel(pd) >= volumeLevel)
                                {
                                    firedEvt = evt;
                                    fired = getPriceLevel(pd);
                                    break;
                                }
                            }
                        }
                    }
                    if (firedEvt == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (CloneAlertOnEveryFire)
                        {
                            Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                        }
                        FiredVolume = fired;
                        Ad.AdAlerts.ChangeAlertPrice(AdAlert, firedEvt.LastPrice);
                        return true;
                    }
                }
                /// <summary>
                /// APV takes the first output of GetRawPriceVolumeAndAuctionDeltaAverages, and the
                /// other two outputs go into a discarded local. FixedLevel uses the setting as
                /// stored.
                /// </summary>
                private void getLevel(AuctionDashboard ad, out long level)
                {
                    if (PriceLevel == PriceVolumeLevel.APV)
                    {
                        long l;
                        ad.AdMarketData.SessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out level, out /*dv*/ l, out l);
                    }
                    else
                    {
                        level = FixedLevel;
                    }
                }
                /// <summary>
                /// Without absorption, TickType 1 and 2 pass through as TickType values 1 and 2 and
                /// anything else maps to 3. UseTab selects Volume; otherwise GetOfVolume is used
                /// with no absorbed-volume policy. With absorption, 1 reads absorbed bids, 2
                /// absorbed offers, and anything else their sum.
                /// </summary>
                private long getPriceLevel(CalriNo.TickUpDownVolume.PriceData priceData)
                {
                    if (!TestAbsorption)
                    {
                        if (!UseTab)
                        {
                            return priceData.GetOfVolume((CalriNo.MarketData.TickType)(TickType == 1 
                                                                                                ? 1 
                                                                                                : TickType == 2 
                                                                                                    ? 2 
                                                                                                    : 3),
                                                           CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.None);
                        }
                        return priceData.Volume((CalriNo.MarketData.TickType)(TickType == 1
                                                                                    ? 1
                                                                                    : TickType == 2
                                                                                        ? 2
                                                                                        : 3));
                    }
                    switch (TickType)
                    {
                        case 1:
                            return priceData.AbsorbedBids;
                        case 2:
                            return priceData.AbsorbedOffers;
                        default:
                            return priceData.AbsorbedBids + priceData.AbsorbedOffers;
                    }
                }
            }

            /// <summary>
            /// Fires when the bar volume at the alert price is reached.
            /// </summary>
            [System.Xml.Serialization.XmlInclude(typeof(BarVolumeCondition.BarVolumeLevel))]
            public class BarVolumeCondition : AdAlertCondition, IAtVolumeCondition, ICanCloneOnFire
            {
                /// <summary>
                /// Bar that had already met the threshold at arming, or -1. Trades in that bar
                /// never fire, so firing waits for a later bar to reach the level.
                /// </summary>
                private int ignoreBarId = -1;

                public BarVolumeCondition()
                {
                    AllClonesGuid = "BarVolumeCondition." + AuctionDashboard.AdRandom.Next().ToString();
                    BarLevel = BarVolumeLevel.ABV;
                }

                protected override void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
                {
                    resetIgnoreBarId(ad);
                }

                internal override void OnAlertReArm()
                {
                    FiredVolume = 0;
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                    resetIgnoreBarId(Ad);
                }

                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                internal override String GetAlertMessageText()
                {
                    return String.Format(AdResources.Alerts_BarVolumeCondition_Text, FiredVolume);
                }

                public enum BarVolumeLevel
                {
                    ABV,
                    FixedLevel
                }

                public int TickType { get; set; }
                public bool TestAbsorption { get; set; }
                public bool UseTab { get; set; }
                public BarVolumeLevel BarLevel { get; set; }
                public long FixedLevel { get; set; }
                public long FiredVolume { get; set; }

                /// <summary>
                /// Under MarketDataTreeLock, marks the session's last bar as ignored only if its
                /// measure is already at or over the current threshold.
                /// </summary>
                private void resetIgnoreBarId(AuctionDashboard ad)
                {
                    ignoreBarId = -1;
                    long volumeLevel;
                    lock (ad.AdMarketData.MarketDataTreeLock)
                    {
                        if (ad.AdMarketData.SessionData.LastBarOfSession != null)
                        {
                            getLevel(ad, out volumeLevel);
                            if (getBarLevel(ad.AdMarketData.SessionData.LastBarOfSession) >= volumeLevel)
                            {
                                ignoreBarId = ad.AdMarketData.SessionData.LastBarOfSession.BarId;
                            }
                        }
                    }
                }

                /// <summary>
                /// Same bar lookup and caching as PriceVolumeCondition, but the whole bar's measure
                /// is tested instead of one price level. Example: with threshold 1000 and a bar
                /// already at 1200 when armed, trades in that bar are skipped, and the first trade
                /// in a later bar whose total reaches 1000 fires.
                /// </summary>
                internal override bool ShouldFire(IList<LastEvent> evts, out LastEvent firedEvt)
                {
                    firedEvt = null;
                    long volumeLevel;
                    CalriNo.TickUpDownVolume.BarData bd = null;
                    long fired = -1;
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        getLevel(Ad, out volumeLevel);
                        foreach (LastEvent evt in evts)
                        {
                            if (evt.BarId != ignoreBarId
                                    && ((bd != null && bd.BarId == evt.BarId)
                                            || Ad.AdMarketData.SessionData.BarDataByBar.TryGetValue(evt.BarId, out bd))
                                    && getBarLevel(bd) >= volumeLevel)
                            {
                                firedEvt = evt;
                                fired = getBarLevel(bd);
                                break;
                            }
                        }
                    }
                    if (firedEvt == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (CloneAlertOnEveryFire)
                        {
                            Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                        }
                        FiredVolume = fired;
                        Ad.AdAlerts.ChangeAlertPrice(AdAlert, firedEvt.LastPrice);
                        return true;
                    }
                }
                /// <summary>
                /// ABV takes the third output of the averages call; the first two go into the
                /// discarded local.
                /// </summary>
                private void getLevel(AuctionDashboard ad, out long level)
                {
                    if (BarLevel == BarVolumeLevel.ABV)
                    {
                        long l;
                        ad.AdMarketData.SessionData.GetRawPriceVolumeAndAuctionDeltaAverages(out /*pv*/ l, out /*dv*/ l, out level);
                    }
                    else
                    {
                        level = FixedLevel;
                    }
                }
                /// <summary>
                /// Applies the same TickType mapping and the same UseTab and TestAbsorption choices
                /// as getPriceLevel, but to bar totals.
                /// </summary>
                private long getBarLevel(CalriNo.TickUpDownVolume.BarData barData)
                {
                    if (!TestAbsorption)
                    {
                        if (!UseTab)
                        {
                            return barData.GetOfVolume((CalriNo.MarketData.TickType)(TickType == 1
                                                                                            ? 1
                                                                                            : TickType == 2
                                                                                                ? 2
                                                                                                : 3),
                                                        CalriNo.TickUpDownVolume.AbsorbedVolumePolicy.None);
                        }
                        return barData.Volume((CalriNo.MarketData.TickType)(TickType == 1
                                                                                    ? 1
                                                                                    : TickType == 2
                                                                                        ? 2
                                                                                        : 3));
                    }
                    switch (TickType)
                    {
                        case 1:
                            return barData.AbsorbedBids;
                        case 2:
                            return barData.AbsorbedOffers;
                        default:
                            return barData.AbsorbedBids + barData.AbsorbedOffers;
                    }
                }
            }

            /// <summary>
            /// Fires when the session volume is reached for the current instrument.
            /// </summary>
            public class SessionVolumeCondition : AdAlertCondition, IAtVolumeCondition
            {
                /// <summary>
                /// Clears the recorded volume and moves the alert price to 0; needs Ad to be bound.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    FiredVolume = 0;
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                }

                internal override String GetAlertMessageText()
                {
                    return String.Format(AdResources.Alerts_SessionVolumeCondition_Text, FiredVolume);
                }

                public long FixedLevel { get; set; }
                public long FiredVolume { get; set; }

                /// <summary>
                /// Reads the session's daily volume under MarketDataTreeLock and fires once it
                /// reaches FixedLevel, taking the batch's last trade as the firing one and moving
                /// the alert to its price. With FixedLevel at 0 the first check fires. Whenever the
                /// level is met, the batch must hold at least one event.
                /// </summary>
                internal override bool ShouldFire(IList<LastEvent> evts, out LastEvent firedEvt)
                {
                    long dailyVolume;
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        dailyVolume = Ad.AdMarketData.SessionData.DailyVolume;
                    }
                    if (dailyVolume >= FixedLevel)
                    {
                        firedEvt = evts[evts.Count - 1];
                        FiredVolume = dailyVolume;
                        Ad.AdAlerts.ChangeAlertPrice(AdAlert, firedEvt.LastPrice);
                        return true;
                    }
                    firedEvt = null;
                    return false;
                }
            }

            /// <summary>
            /// Fires when the session POC shifts to a different price.
            /// </summary>
            public class SessionPocShiftCondition : AdAlertCondition, IAtVolumeCondition, ICanCloneOnFire
            {
                /// <summary>
                /// Random tag shared with clones through serialization, as in the other
                /// clone-capable conditions.
                /// </summary>
                public SessionPocShiftCondition()
                {
                    AllClonesGuid = "SessionPocShiftCondition." + AuctionDashboard.AdRandom.Next().ToString();
                }

                /// <summary>
                /// Forgets the recorded POC so the next check records a new starting point.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    poc = null;
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                }

                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                internal override String GetAlertMessageText()
                {
                    return AdResources.Alerts_SessionPocShiftCondition_Text;
                }

                /// <summary>
                /// Max-volume price level recorded at the first check after arming; null means
                /// nothing is recorded yet.
                /// </summary>
                private CalriNo.TickUpDownVolume.PriceData poc;

                /// <summary>
                /// The first check only records the session bar's max-volume price level and never
                /// fires. Later checks fire when the current max-volume price level differs from
                /// the recorded one by the != operator, taking the batch's last trade as the firing
                /// event. The alert moves to the price of the earlier, recorded level, and poc is
                /// cleared so the next check starts over.
                /// </summary>
                internal override bool ShouldFire(IList<LastEvent> evts, out LastEvent firedEvt)
                {
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        if (poc == null)
                        {
                            poc = Ad.AdMarketData.SessionData.SessionBar.MaxVolumePrice;
                            firedEvt = null;
                        }
                        else if (poc != Ad.AdMarketData.SessionData.SessionBar.MaxVolumePrice)
                        {
                            firedEvt = evts[evts.Count - 1];
                        }
                        else
                        {
                            firedEvt = null;
                        }
                    }
                    if (firedEvt == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (CloneAlertOnEveryFire)
                        {
                            Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                        }
                        Ad.AdAlerts.ChangeAlertPrice(AdAlert, poc.Price);
                        poc = null;
                        return true;
                    }
                }
            }

            /// <summary>
            /// Fires when the high volume change is reached.
            /// </summary>
            [System.Xml.Serialization.XmlInclude(typeof(LiiHighVolumeChangeCondition.LiiVolumeLevel))]
            public class LiiHighVolumeChangeCondition : AdAlertCondition, IDisposable, IAtVolumeCondition, ICanCloneOnFire
            {
                /// <summary>
                /// Whether handleHighVolumeChange is attached, so that rearming reattaches it only
                /// when firing dropped it.
                /// </summary>
                private bool handlerIsSet;

                /// <summary>
                /// Read through Ad each time, so it refers to the currently bound dashboard and
                /// needs Ad to be set.
                /// </summary>
                CalriNo.MarketData.LiiPriceLadder LiiPriceLadder
                {
                    get
                    {
                        return Ad.AdMarketData.LiiPriceLadder;
                    }
                }

                public LiiHighVolumeChangeCondition()
                {
                    AllClonesGuid = "LiiHighVolumeChangeCondition." + AuctionDashboard.AdRandom.Next().ToString();
                    LiiLevel = LiiVolumeLevel.Alert;
                }

                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                public enum LiiVolumeLevel
                {
                    Alert,
                    FixedLevel
                }

                /// <summary>
                /// Unsubscribes from the bound dashboard's ladder; skipped when the condition was
                /// never bound.
                /// </summary>
                protected override void OnDispose()
                {
                    if (Ad != null)
                    {
                        LiiPriceLadder.HighVolumeChange -= handleHighVolumeChange;
                        handlerIsSet = false;
                    }
                }

                /// <summary>
                /// Ad still holds the previous dashboard here, so the handler is removed from that
                /// ladder before being added to the new one. Rebinding to the same dashboard
                /// therefore leaves a single subscription.
                /// </summary>
                protected override void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
                {
                    if (Ad != null)
                    {
                        LiiPriceLadder.HighVolumeChange -= handleHighVolumeChange;
                        handlerIsSet = false;
                    }
                    ad.AdMarketData.LiiPriceLadder.HighVolumeChange += handleHighVolumeChange;
                    handlerIsSet = true;
                }

                /// <summary>
                /// Reattaches the handler that firing dropped and moves the alert price to 0; does
                /// nothing before binding.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    if (Ad == null)
                    {
                        return;
                    }
                    if (!handlerIsSet)
                    {
                        LiiPriceLadder.HighVolumeChange += handleHighVolumeChange;
                        handlerIsSet = true;
                    }
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                }

                /// <summary>
                /// A negative change selects the removed text, and any other value the added text.
                /// The change is formatted with its sign, and the side reads offers for an ask
                /// change and bids otherwise.
                /// </summary>
                internal override String GetAlertMessageText()
                {
                    return String.Format(FiredChange < 0
                                            ? AdResources.Alerts_LiiHighVolumeChangeCondition_Removed_Text
                                            : AdResources.Alerts_LiiHighVolumeChangeCondition_Added_Text,
                                         Ad.AdPlots.FormatPlusMinus(FiredChange, false),
                                         FiredPriceWasAsk ? AdResources.MarketData_Offers_Text : AdResources.MarketData_Bids_Text);
                }

                /// <summary>
                /// Alert accepts every high-volume change the ladder reports, while FixedLevel also
                /// requires the absolute change to reach FixedLevel.
                /// </summary>
                public LiiVolumeLevel LiiLevel { get; set; }
                public long FixedLevel { get; set; }
                public long FiredChange { get; set; }
                public bool FiredPriceWasAsk { get; set; }

                /// <summary>
                /// At FixedLevel 500 a change of -600 passes, because the absolute value is tested.
                /// The handler detaches itself at once, so later events cannot fire again before
                /// rearming. The clone, the recording of change and side, the price move and the
                /// firing then run later on the UI thread.
                /// </summary>
                private void handleHighVolumeChange(object sender, CalriNo.MarketData.LiiPriceLadder.HighVolumeChangeEventArgs e)
                {
                    CalriNo.MarketData.LiiPriceLadder.HighVolumeChangeEventArgs evt = e;
                    if (LiiLevel == LiiVolumeLevel.Alert
                            || (LiiLevel == LiiVolumeLevel.FixedLevel
                                    && Math.Abs(evt.LastVolumeChange) >= FixedLevel))
                    {
                        LiiPriceLadder.HighVolumeChange -= handleHighVolumeChange;
                        handlerIsSet = false;
                        Ad.AdEvents.BeginInvokeOnUi(delegate
                        {
                            if (CloneAlertOnEveryFire)
                            {
                                Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                            }
                            FiredChange = evt.LastVolumeChange;
                            FiredPriceWasAsk = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask;
                            Ad.AdAlerts.ChangeAlertPrice(AdAlert, evt.Price);
                            NotifyAlertHasFired();
                        });
                    }
                }
            }

            /// <summary>
            /// Fires when the delta volume and buy/sell volume for a trap is reached.
            /// </summary>
            [System.Xml.Serialization.XmlInclude(typeof(IaTrapAlertCondition.IaTrapVolumeLevel))]
            public class IaTrapAlertCondition : AdAlertCondition, IDisposable, IAtVolumeCondition, ICanCloneOnFire
            {
                /// <summary>
                /// Whether handleTrappedChanged is attached, so that rearming reattaches it only
                /// when firing dropped it.
                /// </summary>
                private bool handlerIsSet;

                /// <summary>
                /// Read through Ad each time, so it needs a bound dashboard.
                /// </summary>
                CalriNo.MarketData.MarketDataManager MarketDataManager
                {
                    get
                    {
                        return Ad.AdMarketData.MarketDataManager;
                    }
                }

                public IaTrapAlertCondition()
                {
                    AllClonesGuid = "IaTrapAlertCondition." + AuctionDashboard.AdRandom.Next().ToString();
                }
                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                public enum IaTrapVolumeLevel
                {
                    Alert,
                    ScaleLevels
                }

                /// <summary>
                /// Unsubscribes from the bound dashboard's manager; skipped when the condition was
                /// never bound.
                /// </summary>
                protected override void OnDispose()
                {
                    if (Ad != null)
                    {
                        MarketDataManager.TrappedChanged -= handleTrappedChanged;
                        handlerIsSet = false;
                    }
                }

                /// <summary>
                /// Moves the subscription from the previous dashboard, still held in Ad here, to
                /// the new one.
                /// </summary>
                protected override void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
                {
                    if (Ad != null)
                    {
                        MarketDataManager.TrappedChanged -= handleTrappedChanged;
                        handlerIsSet = false;
                    }
                    ad.AdMarketData.MarketDataManager.TrappedChanged += handleTrappedChanged;
                    handlerIsSet = true;
                }

                /// <summary>
                /// Reattaches the handler if firing dropped it and moves the alert price to 0;
                /// requires a bound dashboard.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    if (!handlerIsSet)
                    {
                        MarketDataManager.TrappedChanged += handleTrappedChanged;
                        handlerIsSet = true;
                    }
                    Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                }

                /// <summary>
                /// Names the side of the trap: offer when it was on the ask, bid otherwise.
                /// </summary>
                internal override String GetAlertMessageText()
                {
                    return String.Format(AdResources.Alerts_IaTrapAlertCondition_Text, FiredPriceWasAsk ? AdResources.MarketData_Offer_Text : AdResources.MarketData_Bid_Text);
                }

                public IaTrapVolumeLevel IaTrapLevel { get; set; }
                /// <summary>
                /// Multiplier applied to the event's own alert levels in ScaleLevels mode.
                /// </summary>
                public double Scaler { get; set; }
                public bool FiredPriceWasAsk { get; set; }

                /// <summary>
                /// IsTrapped is called with true for Ask data and false otherwise, and untrapped
                /// events are ignored. Alert mode fires on any trapped event. ScaleLevels needs
                /// both the delta and the buy/sell volume at or over their alert levels times
                /// Scaler; for example, DeltaAlertLevel 200 with Scaler 1.5 needs a delta of 300.
                /// Firing detaches the handler and moves the rest to the UI thread.
                /// </summary>
                private void handleTrappedChanged(object sender, CalriNo.MarketData.MarketDataManager.TrappedChangedEventArgs e)
                {
                    CalriNo.MarketData.MarketDataManager.TrappedChangedEventArgs evt = e;
                    if (!evt.IsTrapped(evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask))
                    {
                        return;
                    }
                    if (IaTrapLevel == IaTrapVolumeLevel.Alert
                                || (IaTrapLevel == IaTrapVolumeLevel.ScaleLevels
                                        && evt.DeltaVolume >= evt.DeltaAlertLevel * Scaler
                                        && evt.BuySellVolume >= evt.BuySellVolumeAlertLevel * Scaler))
                    {
                        MarketDataManager.TrappedChanged -= handleTrappedChanged;
                        handlerIsSet = false;
                        Ad.AdEvents.BeginInvokeOnUi(delegate
                        {
                            if (CloneAlertOnEveryFire)
                            {
                                Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                            }
                            FiredPriceWasAsk = evt.MarketDataType == NinjaTrader.Data.MarketDataType.Ask;
                            Ad.AdAlerts.ChangeAlertPrice(AdAlert, evt.Price);
                            NotifyAlertHasFired();
                        });
                    }
                }
            }

            /// <summary>
            /// Fires when a MarkerPriceData is added to the Session Close price data marker.
            /// </summary>
            public class MvpClosePriceMarkerAddedCondition : AdAlertCondition, IDisposable, IAtVolumeCondition, ICanCloneOnFire
            {
                /// <summary>
                /// Whether handleMvpMarkerAdded is attached, so that rearming reattaches it only
                /// when firing dropped it.
                /// </summary>
                private bool handlerIsSet;

                /// <summary>
                /// Read through Ad each time, so it needs a bound dashboard.
                /// </summary>
                Com.AuctionDashboard.Strategies.MvpPercentPriceMarkerStrategy MvpPercentPriceMarkerStrategy
                {
                    get
                    {
                        return Ad.AdMarketData.MvpPercentPriceMarkerStrategy;
                    }
                }

                public MvpClosePriceMarkerAddedCondition()
                {
                    AllClonesGuid = "MvpClosePriceMarkerAddedCondition." + AuctionDashboard.AdRandom.Next().ToString();
                }

                /// <summary>
                /// Unsubscribes from the bound dashboard's strategy; skipped when the condition was
                /// never bound.
                /// </summary>
                protected override void OnDispose()
                {
                    if (Ad != null)
                    {
                        MvpPercentPriceMarkerStrategy.MvpMarkerAdded -= handleMvpMarkerAdded;
                        handlerIsSet = false;
                    }
                }

                /// <summary>
                /// Moves the subscription from the previous dashboard to the new one, each change
                /// made under that dashboard's MarketDataTreeLock.
                /// </summary>
                protected override void OnSetAdAlert(AdAlert adAlert, AuctionDashboard ad)
                {
                    if (Ad != null)
                    {
                        lock (Ad.AdMarketData.MarketDataTreeLock)
                        {
                            MvpPercentPriceMarkerStrategy.MvpMarkerAdded -= handleMvpMarkerAdded;
                            handlerIsSet = false;
                        }
                    }
                    lock (ad.AdMarketData.MarketDataTreeLock)
                    {
                        ad.AdMarketData.MvpPercentPriceMarkerStrategy.MvpMarkerAdded += handleMvpMarkerAdded;
                        handlerIsSet = true;
                    }
                }

                /// <summary>
                /// Under MarketDataTreeLock, reattaches the handler if firing dropped it and moves
                /// the alert to price 0; needs a bound dashboard.
                /// </summary>
                internal override void OnAlertReArm()
                {
                    lock (Ad.AdMarketData.MarketDataTreeLock)
                    {
                        if (!handlerIsSet)
                        {
                            MvpPercentPriceMarkerStrategy.MvpMarkerAdded += handleMvpMarkerAdded;
                            handlerIsSet = true;
                        }
                        Ad.AdAlerts.ChangeAlertPrice(AdAlert, 0);
                    }
                }

                internal override String GetAlertMessageText()
                {
                    return AdResources.Alerts_MvpClosePriceMarkerAddedCondition_Text;
                }

                public bool CloneAlertOnEveryFire { get; set; }
                public String AllClonesGuid { get; set; }
                public int LingeringFiredClonesLimit { get; set; }
                public bool LimitFiredAlertsToAnyPrice { get; set; }

                /// <summary>
                /// Fires only when the added marker's price data is the session close price by the
                /// == operator. It detaches the handler, then on the UI thread clones if asked,
                /// moves the alert to that price and fires.
                /// </summary>
                private void handleMvpMarkerAdded(object sender, Com.AuctionDashboard.Strategies.MvpPercentPriceMarkerStrategy.MvpMarkerAddedEventArgs e)
                {
                    Com.AuctionDashboard.Strategies.MvpPercentPriceMarkerStrategy.MvpMarkerAddedEventArgs evt = e;
                    if (evt.PriceData == Ad.AdMarketData.SessionData.ClosePrice)
                    {
                        MvpPercentPriceMarkerStrategy.MvpMarkerAdded -= handleMvpMarkerAdded;
                        handlerIsSet = false;
                        Ad.AdEvents.BeginInvokeOnUi(delegate
                        {
                            if (CloneAlertOnEveryFire)
                            {
                                Ad.AdAlerts.AddAlert((AdAlert)AdAlert.cloneImpl());
                            }
                            Ad.AdAlerts.ChangeAlertPrice(AdAlert, evt.PriceData.Price);
                            NotifyAlertHasFired();
                        });
                    }
                }
            }

            /// <summary>
            /// Clone-on-fire settings shared by the conditions that can leave a copy behind;
            /// IsAlertConditionCanCloneOnFire tests for this interface.
            /// </summary>
            public interface ICanCloneOnFire
            {
                bool CloneAlertOnEveryFire { get; set; }
                String AllClonesGuid { get; set; }
                int LingeringFiredClonesLimit { get; set; }
                bool LimitFiredAlertsToAnyPrice { get; set; }
            }

            /// <summary>
            /// Marker tested by IsAlertConditionAtPrice; only DistanceCondition and its subclasses
            /// implement it here.
            /// </summary>
            public interface IAtPriceCondition
            {
            }

            /// <summary>
            /// Marker tested by IsAlertConditionAtVolume; every condition here except the
            /// DistanceCondition family implements it.
            /// </summary>
            public interface IAtVolumeCondition
            {
            }
        }
	}
}
