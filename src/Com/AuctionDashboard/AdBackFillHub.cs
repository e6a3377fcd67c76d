/*
 * Loads earlier trade, quote or TPO data into a separate back-fill session and then merges it into
 * the dashboard's main session. BackFill checks that there is something to load and sets
 * IsBackFilling. It then creates an AdLinearBackFiller, which builds its own SessionData, pump and
 * order-book objects, and attaches an asynchronous or historical worker to it; TryPostEvent and
 * TryPostTpoEvent are the entry points for events. When BackFillIsComplete is called, the filler
 * flushes its pump on a background thread and calls NotifyBackFillComplete. That call merges the
 * back-fill session on the market data pump and then runs cleanupAfterBackFill on the main thread;
 * aborts and disposal reach the same cleanup through NotifyBackFillAborted. The filler's state
 * flags are guarded by its ThreadLock and the main session by MarketDataTreeLock, and status
 * messages are keyed by object so a delayed timer can remove them.
 */
#region Using declarations
using Com.CalriNo.MarketData;
using Com.CalriNo.TickUpDownVolume;
using Com.CalriNo.Util;
using NinjaTrader.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using Windows = System.Windows;
using AuctionBars = NinjaTrader.Data.Bars;
using Com.AuctionDashboard.Resources;
#endregion

namespace Com.AuctionDashboard
{
  /// <summary>
  /// Synchronous or asynchronous Bar data back-filler
  /// </summary>
  internal class AdBackFillHub : AbstractAdComponent
  {
    #region Member vars
    /// <summary>
    /// The most recently added AdLinearBackFiller, kept so Cancel can be called on it outside the
    /// Ad.AdComponents lock; set in OnAddChild, cleared in OnRemoveChild, and read by
    /// CancelBackFill and IsCancelled.
    /// </summary>
    private AdLinearBackFiller backFiller;
    /// <summary>
    /// Restarted by BackFill for each request, named after the BackFillType, and printed at debug
    /// level in cleanupAfterBackFill.
    /// </summary>
    private TimingTicks backFillTimingTicks = new TimingTicks();
    #endregion

    #region Public ctor
    internal AdBackFillHub(NinjaTrader.Indicator.AuctionDashboard ad) : base(ad)
    {
      // Derives a logger from the market data logger template with a "BackFill" suffix; each
      // AdLinearBackFiller then derives its own logger from this one.
      ManagedLogger backFillLogger =
        AdClientDebugger.CreateNewLoggerFromTemplate(this.Ad.AdClientDebugger.MarketDataLogger, "BackFill");
      this.ExchangeManagedLogger(backFillLogger);
    }
    #endregion

    #region Override methods
    // Called from within the Ad.AdComponents lock before this notification goes out to other
    // components (so don't lock on Ad.AdComponents to avoid deadlocks).
    override protected void OnAddChild(AbstractAdComponent child)
    {
      // Keep a reference to it, and call Cancel on the previous.  (We need to keep a reference
      // because we can't call Cancel from within the Ad.AdComponents lock.)
      if (child is AdLinearBackFiller)
      {
        // Only one linear back-filler is tracked at a time; Cancel only sets the previous filler's
        // userCancelled flag under its ThreadLock and does not dispose it.
        if (this.backFiller != null) this.backFiller.Cancel();

        this.backFiller = (AdLinearBackFiller)child;
      }
    }

    // Called from within the Ad.AdComponents lock before this notification goes out to other
    // components (so don't lock on Ad.AdComponents to avoid deadlocks).
    override protected void OnRemoveChild(AbstractAdComponent child)
    {
      // Call Cancel (can't call it from within the Ad.AdComponents lock).
      if (child is AdLinearBackFiller)
      {
        // Cancels the tracked filler, which may be a different object from the child being
        // removed; the removed child itself is cancelled only when no filler is tracked.
        if (this.backFiller != null)
        {
          this.backFiller.Cancel();
          // With the reference cleared, CancelBackFill does nothing and IsCancelled reports false
          // until another filler is added.
          this.backFiller = null;
        }
        else ((AdLinearBackFiller)child).Cancel();
      }
    }
    #endregion

    #region Internal properties
    /// <summary>
    /// Gets a value indicating whether a back-fill is in-progress
    /// </summary>
    internal bool IsBackFilling { get; private set; }
    #endregion

    #region Delegate methods
    /// <summary>
    /// Delegate method called when the back-fill is complete
    /// </summary>
    private void NotifyBackFillComplete(AdLinearBackFiller adLinearBackFiller)
    {
      this.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdBackFillHub.NotifyBackFillComplete() " +
        "AdLinearBackFiller=", adLinearBackFiller, ".");

      // Must start any other background threads on the MarketData thread
      this.Ad.AdMarketData.AdMarketDataPump.BeginInvoke((Action)delegate
      {
        // Re-checked on the pump thread because the hub may have been disposed, or the dashboard
        // uninitialized, between queuing and running; when this check fails, no cleanup is queued
        // from here.
        if (!this.IsDisposed && this.Ad.AdIsInitialized)
        {
          // Only merge when the back-fill session actually holds printed bars.
          if (adLinearBackFiller.SessionData.FirstPrintedBar != null)
          {
            // The merge into the main session runs under MarketDataTreeLock; a failure is logged
            // and shown as a status message but does not skip the cleanup below.
            try
            {
              // Calls the hub's own SetStatusMessage with the filler as key, because the filler's
              // version returns early once isBackFillComplete is set, and it is already set when
              // this runs.
              this.SetStatusMessage(adLinearBackFiller,
                String.Format(AdResources.BackFill_Merging, adLinearBackFiller.GetDataTypeResourceString()));

              // If NinjaTrader is also loading data at the same time we're merging, the graphical
              // output can get quite jumbled.
              lock (this.Ad.AdMarketData.MarketDataTreeLock)
                this.Ad.AdMarketData.SessionData.MergeBackFilledSession(adLinearBackFiller.SessionData);

              // Keyed by the filler, the same key that cleanupAfterBackFill later passes to
              // clearStatusMessageAsync.
              this.SetStatusMessage(adLinearBackFiller,
                String.Format(AdResources.BackFill_BackFillComplete, adLinearBackFiller.GetDataTypeResourceString()));
            }
            catch (Exception e)
            {
              this.LogAndPrint(ManagedLogger.LogLevel.Warning, e,
                "AdBackFillHub.NotifyBackFillComplete: caught exception while merging BackFill data: ", e.Message);

              this.SetStatusMessage(adLinearBackFiller,
                String.Format(AdResources.BackFill_UnexpectedErrorMerging, e.Message));
            }
          }

          // Cleanup, which disposes the filler and resets IsBackFilling, is queued on the main
          // thread even when the back-fill session held no printed bars and nothing was merged.
          AdEvents.BeginInvokeOnMainThread(
            (Action)(() => this.cleanupAfterBackFill(adLinearBackFiller)));
        }
      });
    }

    /// <summary>
    /// Delegate method called when the back-fill is cancelled/aborted
    /// </summary>
    private void NotifyBackFillAborted(AdLinearBackFiller adLinearBackFiller)
    {
      this.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdBackFillHub.NotifyBackFillAborted() " +
        "AdLinearBackFiller=", adLinearBackFiller, ".");

      // An abort skips the merge entirely; whatever the back-fill session held is discarded when
      // cleanupAfterBackFill disposes the filler.
      this.AdEvents.BeginInvokeOnMainThread(
        (Action)(() => this.cleanupAfterBackFill(adLinearBackFiller)));
    }

    /// <summary>
    /// Cleanup after the back-fill from either a NotifyBackFillComplete or a NotifyBackFillAborted
    /// </summary>
    private void cleanupAfterBackFill(AdLinearBackFiller adLinearBackFiller)
    {
      // Prints the timers started in BackFill for this request.
      this.LogAndPrint(ManagedLogger.LogLevel.Debug, TimingTicks.GetString(this.backFillTimingTicks.GetTimers()));

      // Leave the message up there for a while, and then delete it
      this.clearStatusMessageAsync(adLinearBackFiller);

      // By now the filler is marked complete or aborted, so its OnDispose computes isAborting as
      // false and does not call NotifyBackFillAborted again, which would queue this cleanup a
      // second time.
      try // either way, call Dispose
      {
        adLinearBackFiller.Dispose();
      }
      catch (Exception e)
      {
        this.LogAndPrint(ManagedLogger.LogLevel.Debug, e,
          "AdBackFillHub.cleanupAfterBackFill: caught exception while disposing the AdLinearBackFiller:",
          e.Message);
      }

      // We can only be back-filling once at a time
      this.IsBackFilling = false;
      // Resetting the flag and raising the change lets BackFill accept the next request.
      this.OnPropertyChanged("IsBackFilling");
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Potentially back-fill the BarData with Ticks/Quotes
    /// </summary>
    /// <param name="priorSessionsCount">The number of Sessions to load, not counting the current Session.</param>
    /// <param name="backFillType">The BackFillType</param>
    internal void BackFill(
      int priorSessionsCount,
      BackFillType backFillType)
    {
      // A request is dropped without any message while IsBackFilling is true or the hub is
      // disposed.
      if (!this.IsBackFilling && !this.IsDisposed)
      {
        // With no bars there is nothing to load: a fresh key object carries a "no data" message
        // shown at 100 percent, and that message is then scheduled for removal.
        if (this.AdBars.Count <= 0)
        {
          object key1 = new object();

          this.SetFormattedStatusMessage(key1, AdResources.BackFill_NoDataToLoad, 100);

          this.clearStatusMessageAsync(key1);
          return;
        }

        // A historical request is turned away when the main session's first printed bar already
        // has BarId 0, because no earlier bar exists to fill. The main session is read under
        // MarketDataTreeLock because it is shared with live data.
        lock (this.Ad.AdMarketData.MarketDataTreeLock)
        {
          if (backFillType == BackFillType.Historical &&
            this.Ad.AdMarketData.SessionData.FirstPrintedBar != null &&
            this.Ad.AdMarketData.SessionData.FirstPrintedBar.BarId == 0)
          {
            object key2 = new object();

            this.SetFormattedStatusMessage(key2, AdResources.BackFill_NoDataToLoad, 100);

            this.clearStatusMessageAsync(key2);
            return;
          }
        }

        // We can only be back-filling once at a time
        this.IsBackFilling = true;
        // Set before the filler is created; every failure branch below resets it and raises the
        // change again.
        this.OnPropertyChanged("IsBackFilling");

        // Start the timer
        this.backFillTimingTicks.New((Convert.ToString(backFillType)));

        // Synchronous maps to SynchronousBackFill, Asynchronous to AsynchronousBackFill, and any
        // other value, that is Historical, to TpoBackFill. The constructor computes BeginTime and
        // any existing cut-off from the main session.
        AdLinearBackFiller adLinearBackFiller =
          new AdLinearBackFiller(
            this.Ad,
            /* priorSessionsCount */
            priorSessionsCount,
            /* DataType */
            (backFillType ==
             BackFillType.Synchronous) ? DataType.SynchronousBackFill :
             (backFillType ==
              BackFillType.Asynchronous) ? DataType.AsynchronousBackFill : DataType.TpoBackFill);

        // AddChild triggers OnAddChild, which cancels the previous filler and records this one;
        // Initialize then runs OnInitialize, which builds the separate back-fill session and its
        // pump.
        this.AddChild(adLinearBackFiller);
        adLinearBackFiller.Initialize();

        // The Synchronous type starts no worker. Disposing the still-running filler also makes its
        // OnDispose call NotifyBackFillAborted, which later queues cleanupAfterBackFill; the same
        // holds for the failure branches below.
        if (backFillType == BackFillType.Synchronous)
        {
          this.LogAndPrint(ManagedLogger.LogLevel.Error, "AdBackFillHub.BackFill: " +
            "BackFillType.Synchronous is not implemented.", this.Ad.AdGUID,
            ", AdLinearBackFiller.BackFillGuid=", adLinearBackFiller.BackFillGuid);

          try { adLinearBackFiller.Dispose(); }
          catch (Exception) {}

          this.SetStatusMessage(adLinearBackFiller, AdResources.BackFill_UnexpectedErrorStarting);
          this.clearStatusMessageAsync(adLinearBackFiller);

          this.IsBackFilling = false;
          this.OnPropertyChanged("IsBackFilling");
        }
        else
        {
          if (backFillType == BackFillType.Asynchronous)
          {
            // The worker receives the filler and becomes its AdBackFillWorker, so disposing the
            // filler also disposes the worker.
            AdAsyncBackFiller adAsyncBackFiller = null;
            try
            {
              adAsyncBackFiller = new AdAsyncBackFiller(this.Ad, adLinearBackFiller);
              adAsyncBackFiller.ExchangeManagedLogger(this.Logger);
              adLinearBackFiller.AdBackFillWorker = adAsyncBackFiller;
              this.AddChild(adAsyncBackFiller);
              adAsyncBackFiller.Initialize();
            }
            catch (Exception e)
            {
              // If any setup step throws, the worker (if it was created) and the filler are
              // disposed with their exceptions swallowed, and the request ends with an error
              // status.
              this.LogAndPrint(ManagedLogger.LogLevel.Error, e,
                "AdBackFillHub.BackFill: Exception starting AdAsyncBackFiller. AdGUID=", this.Ad.AdGUID,
                ", AdLinearBackFiller.BackFillGuid=", adLinearBackFiller.BackFillGuid);

              if (adAsyncBackFiller != null) try { adAsyncBackFiller.Dispose(); }
              catch (Exception) {}

              try { adLinearBackFiller.Dispose(); }
              catch (Exception) {}

              this.SetStatusMessage(adLinearBackFiller, AdResources.BackFill_UnexpectedErrorStarting);
              this.clearStatusMessageAsync(adLinearBackFiller);

              this.IsBackFilling = false;
              this.OnPropertyChanged("IsBackFilling");
              return;
            }
          }
          else
          {
            // Historical requests use AdHistoricalBackFiller with the same wiring and failure
            // handling as the asynchronous branch.
            AdHistoricalBackFiller adHistoricalBackFiller = null;
            try
            {
              adHistoricalBackFiller = new AdHistoricalBackFiller(this.Ad, adLinearBackFiller);
              adHistoricalBackFiller.ExchangeManagedLogger(this.Logger);
              adLinearBackFiller.AdBackFillWorker = adHistoricalBackFiller;
              this.AddChild(adHistoricalBackFiller);
              adHistoricalBackFiller.Initialize();
            }
            catch (Exception e)
            {
              this.LogAndPrint(ManagedLogger.LogLevel.Error, e,
                "AdBackFillHub.BackFill: Exception starting AdHistoricalBackFiller. AdGUID=", this.Ad.AdGUID,
                ", AdLinearBackFiller.BackFillGuid=", adLinearBackFiller.BackFillGuid);

              if (adHistoricalBackFiller != null) try { adHistoricalBackFiller.Dispose(); }
              catch (Exception) {}

              try { adLinearBackFiller.Dispose(); }
              catch (Exception) {}

              this.SetStatusMessage(adLinearBackFiller, AdResources.BackFill_UnexpectedErrorStarting);
              this.clearStatusMessageAsync(adLinearBackFiller);

              this.IsBackFilling = false;
              this.OnPropertyChanged("IsBackFilling");
              return;
            }
          }

          this.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdBackFillHub.BackFill() priorSessionsCount=",
            priorSessionsCount, ", BackFillType=", backFillType, ", AdLinearBackFiller=",
            adLinearBackFiller, ".");
        }
      }
    }

    /// <summary>
    /// Cancel the back-fill
    /// </summary>
    internal void CancelBackFill()
    {
      // Only flags the tracked filler as cancelled; disposal and the IsBackFilling reset happen
      // through the completion, abort or disposal paths.
      if (this.backFiller != null) this.backFiller.Cancel();
    }

    /// <summary>
    /// Gets a value indicating whether the AdLinearBackFiller has been cancelled.
    /// </summary>
    internal bool IsCancelled
    {
      // False when no filler is tracked, including after OnRemoveChild clears it.
      get { return this.backFiller != null && this.backFiller.IsCancelled; }
    }
    #endregion

    #region Private back-fill methods
    /// <summary>
    /// Set a secondary status message from the back-fill thread.
    /// </summary>
    private void SetStatusMessage(object key, string message)
    {
      // Messages are dropped once the hub is disposed or the dashboard UI is gone; the key
      // identifies the message so that RemoveStatusMessage can take it down later.
      if (!this.IsDisposed && this.Ad.AdIsUiAlive)
        this.Ad.AdStatusMessages.EnqueueStatusMessage(key, message);
    }

    /// <summary>
    /// Set a secondary status message from the back-fill thread.
    /// </summary>
    private void SetFormattedStatusMessage(object key, string message, int progressPercentage)
    {
      // Combines the message and the percentage through the BackFill_ProgressFormat resource, so
      // 100 fills the format's second placeholder.
      if (!this.IsDisposed && this.Ad.AdIsUiAlive)
        this.Ad.AdStatusMessages.EnqueueStatusMessage(key, String.Format(AdResources.BackFill_ProgressFormat, message, progressPercentage));
    }

    /// <summary>
    /// Clear the secondary status message after a timeout.
    /// </summary>
    private void clearStatusMessageAsync(object key)
    {
      // Schedules removal of the keyed message through AdTypedStateTimers, passing 10000 and an
      // empty string as state; the callback ignores that state and only uses the captured key.
      AdTypedStateTimers.InvokeAndDisposeOnUi<string>(10000, "",
        new TypedStateTimers.TypedCallback<string>((TypedStateTimers.StateRef<string> sr) =>
        {
          this.Ad.AdStatusMessages.RemoveStatusMessage(key);
        }));
    }
    #endregion

    #region AdLinearBackFiller class
    /// <summary>
    /// Inner class that does the back-filling work
    /// </summary>
    internal class AdLinearBackFiller : AbstractAdComponent
    {
      #region Member vars
      /// <summary>
      /// Guards the state flags and the cut-off fields. It is also held while the hub is notified,
      /// which works because NotifyBackFillComplete and NotifyBackFillAborted only log and queue
      /// work before returning.
      /// </summary>
      private object ThreadLock = new object();
      /// <summary>
      /// Once isBackFillComplete or isBackFillAborted is set, posting, status messages, merging and
      /// re-initialization all refuse to proceed.
      /// </summary>
      private bool isBackFillComplete = false;
      private bool isBackFillAborted = false;
      /// <summary>
      /// Set inside OnDispose and checked alongside the base IsDisposed by every guard, so a filler
      /// being disposed is treated as finished.
      /// </summary>
      private bool hasDisposed = false;
      /// <summary>
      /// Set by Cancel; within this class only IsCancelled and ToString read it.
      /// </summary>
      private bool userCancelled = false;
      /// <summary>
      /// The hub that receives completion and abort notifications and shows status messages; taken
      /// from Ad.AdMarketData in the constructor.
      /// </summary>
      private AdBackFillHub AdBackFillHub;
      /// <summary>
      /// The main session and its lock, shared with live market data; the back-fill session is
      /// merged into adSessionData.
      /// </summary>
      private object MarketDataTreeLock;
      private SessionData adSessionData;
      #endregion

      #region Private variables
      /// <summary>
      /// Events at or after endTime are refused so back-filled data does not duplicate data the
      /// main session already holds; default(DateTime) means no cut-off yet, with isEndTimeSet
      /// false.
      /// </summary>
      private DateTime endTime = default(DateTime);
      /// <summary>
      /// Stays -1 until FindLastBackFillTick writes it through its out parameter or
      /// MergeSessionDataAndReset sets it.
      /// </summary>
      private int endTimeBarId = -1;
      private bool isEndTimeSet = false;
      #endregion

      #region Synchronous back-fill work
      /// <summary>
      /// Temporary files handed out by CreateNewSynchronousBackFillFile; OnDispose disposes every
      /// one, which deletes it.
      /// </summary>
      private List<SynchronousBackFillFile> synchronousBackFillFiles;

      /// <summary>
      /// A temporary binary file of fixed-size event records, written first and then read back in
      /// order. Each record holds an Int32 event type from 1 to 3, the time as Int64 ticks, a
      /// Double price and an Int64 volume, 28 bytes in all. OpenWrite and OpenRead each close any
      /// open stream first. Dispose deletes the file, and any later open throws.
      /// </summary>
      private class SynchronousBackFillFile : ManagedLogger.Source, ISynchronousBackFillFile
      {
        #region Local constants
        /// <summary>
        /// Buffer size in bytes for the BufferedStream used by both the writer and the reader.
        /// </summary>
        static private int streamBufferSize = 102400;
        /// <summary>
        /// 4 + 8 + 8 + 8 = 28 bytes per record, matching the four writes in WriteEvent and the four
        /// reads in ReadNextEvent.
        /// </summary>
        static private readonly long eventLength = sizeof(Int32) + sizeof(Int64) + sizeof(Double) + sizeof(Int64);
        #endregion

        #region Local vars
        private ManagedLogger Logger;
        private string tempFilename;
        private BinaryWriter tempFileWriter;
        private BinaryReader tempFileReader;
        #endregion

        #region ctor
        /// <summary>
        /// Path.GetTempFileName creates an empty file with a unique name, so the file exists before
        /// OpenWrite or OpenRead is first called.
        /// </summary>
        internal SynchronousBackFillFile()
        {
          // Create a temporary file for storing the data
          this.tempFilename = Path.GetTempFileName();
        }

        public void ExchangeManagedLogger(ManagedLogger managedLogger)
        {
          this.Logger = managedLogger;
        }
        #endregion

        #region ISynchronousBackFillFile implementation
        /// <summary>
        /// At most one of IsOpenWrite and IsOpenRead is true, because both opens call Close first.
        /// </summary>
        public bool IsOpenWrite { get; private set; }
        public bool IsOpenRead { get; private set; }

        /// <summary>
        /// Closes whichever of writer or reader is present, checking the writer first. A failed
        /// flush is logged and the writer is still closed and dropped; both flags end false, and
        /// calling this with nothing open changes nothing.
        /// </summary>
        public void Close()
        {
          if (this.tempFileWriter != null)
          {
            try
            {
              if (this.IsOpenWrite)
                this.tempFileWriter.Flush();
            }
            catch (Exception e)
            {
              this.Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e,
                "AdLinearBackFiller.SynchronousBackFillFile.Close: caught exception closing temp file.");
            }
            finally
            {
              try
              {
                this.tempFileWriter.Close();
              }
              catch (Exception e)
              {
                this.Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e,
                  "AdLinearBackFiller.SynchronousBackFillFile.Close: caught exception closing temp file.");
              }
              finally
              {
                this.tempFileWriter = null;
              }
            }
          }
          else if (this.tempFileReader != null)
          {
            try
            {
              this.tempFileReader.Close();
            }
            catch (Exception e)
            {
              this.Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e,
                "AdLinearBackFiller.SynchronousBackFillFile.Close: caught exception closing temp file.");
            }
            finally
            {
              this.tempFileReader = null;
            }
          }

          this.IsOpenWrite = false;
          this.IsOpenRead = false;
        }

        public void OpenWrite()
        {
          // Close if currently opened
          this.Close();

          if (this.tempFilename == null)
            throw new InvalidOperationException(
              "AdLinearBackFiller.SynchronousBackFillFile.OpenWrite: this instance is Disposed.");

          try
          {
            // FileShare.None keeps the file exclusive while the writer is open; writing starts at
            // the beginning of the file.
            this.tempFileWriter = new BinaryWriter(new BufferedStream(File.Open(this.tempFilename,
              FileMode.OpenOrCreate, FileAccess.Write, FileShare.None), SynchronousBackFillFile.streamBufferSize));
            this.IsOpenWrite = true;
          }
          catch (Exception e)
          {
            // A failed open leaves the instance closed, logs the error and rethrows it to the
            // caller.
            this.Close();
            this.Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e,
              "AdLinearBackFiller.SynchronousBackFillFile.OpenWrite: caught exception opening temp file.");
            throw;
          }
        }

        public void OpenRead()
        {
          // Close if currently opened
          this.Close();

          if (this.tempFilename == null)
            throw new InvalidOperationException(
              "AdLinearBackFiller.SynchronousBackFillFile.OpenRead: this instance is Disposed.");

          try
          {
            // Reading starts at the first record, with the same exclusive share mode as writing.
            this.tempFileReader = new BinaryReader(new BufferedStream(File.Open(this.tempFilename,
              FileMode.OpenOrCreate, FileAccess.Read, FileShare.None), SynchronousBackFillFile.streamBufferSize));
            this.IsOpenRead = true;
          }
          catch (Exception e)
          {
            this.Close();
            this.Logger.LogAndPrintIfDebug(ManagedLogger.LogLevel.Error, e,
              "AdLinearBackFiller.SynchronousBackFillFile.OpenRead: caught exception opening temp file.");
            throw;
          }
        }

        public void WriteEvent(
          int eventType,
          DateTime time,
          double price,
          long volume)
        {
          // Writes one 28-byte record; an eventType outside 1 to 3 is rejected, matching the range
          // that TryPostEvent accepts.
          if (!this.IsOpenWrite)
            throw new InvalidOperationException(
              "AdLinearBackFiller.SynchronousBackFillFile.WriteEvent: this instance is not open for Writing.");
            
          if (eventType < 1 || eventType > 3)
            throw new ArgumentOutOfRangeException("eventType", eventType,
              "AdLinearBackFiller.SynchronousBackFillFile.WriteEvent: invalid eventType.");

          this.tempFileWriter.Write(eventType);
          this.tempFileWriter.Write(time.Ticks);
          this.tempFileWriter.Write(price);
          this.tempFileWriter.Write(volume);
        }

        public bool ReadNextEvent(
          out Int32 eventType,
          out DateTime time,
          out double price,
          out Int64 volume)
        {
          if (!this.IsOpenRead)
            throw new InvalidOperationException(
              "AdLinearBackFiller.SynchronousBackFillFile.ReadNextEvent: this instance is not open for Reading.");

          // Returns false at end of file with every out value zeroed; a truncated last record also
          // ends reading, because any short read throws EndOfStreamException.
          try
          {
            eventType = this.tempFileReader.ReadInt32();
            time = new DateTime(this.tempFileReader.ReadInt64());
            price = this.tempFileReader.ReadDouble();
            volume = this.tempFileReader.ReadInt64();

            return true;
          }
          catch (System.IO.EndOfStreamException)
          {
            eventType = 0;
            time = default(DateTime);
            price = 0;
            volume = 0;
            return false;
          }
        }

        public long EventCount
        {
          get
          {
            if (this.tempFilename != null)
            {
              // Integer division drops a trailing partial record, so 290 bytes gives 10 events.
              // While writing, bytes still in the 102400-byte buffer may not be counted in the
              // file length yet, and a disposed instance reports 0.
              return new FileInfo(this.tempFilename).Length /
                SynchronousBackFillFile.eventLength;
            }
            else return 0;
          }
        }

        public object Tag { get; set; }

        public void Dispose()
        {
          // Closing first releases the handle before the delete; nulling tempFilename afterwards
          // makes OpenWrite and OpenRead throw InvalidOperationException.
          this.Close();

          if (this.tempFilename != null)
            File.Delete(this.tempFilename);
          
          this.tempFilename = null;
          this.Tag = null;
        }
        #endregion
      }

      internal ISynchronousBackFillFile CreateNewSynchronousBackFillFile()
      {
        // Each new file uses this filler's logger and is tracked so that OnDispose can delete it.
        SynchronousBackFillFile synchronousBackFillFile = new SynchronousBackFillFile();
        synchronousBackFillFile.ExchangeManagedLogger(Logger);
        synchronousBackFillFiles.Add(synchronousBackFillFile);
        return synchronousBackFillFile;
      }

      internal ISynchronousBackFillFile[] GetAllSynchronousBackFillFiles()
      {
        // Returns a snapshot array, so callers can iterate over it while more files are added.
        return synchronousBackFillFiles.ToArray();
      }
      #endregion

      #region Internal properties
      /// <summary>
      /// Makes the base class logger reachable from outside this class, for example by
      /// CreateNewSynchronousBackFillFile's files and the hub.
      /// </summary>
      internal ManagedLogger Logger
      {
        get { return base.Logger; }
      }
      internal DataType DataType { get; private set; }
      /// <summary>
      /// Assigned by the hub after construction; OnDispose disposes it unless it is the dashboard
      /// indicator itself.
      /// </summary>
      internal IDisposable AdBackFillWorker { get; set; }
      #endregion

      #region History back-fill work
      /// <summary>
      /// Created by initializeMarketData for the separate back-fill session and replaced by each
      /// MergeSessionDataAndReset. For TpoBackFill, MarketDataManager, LiiPriceLadder and
      /// AdMarketDataPump stay null.
      /// </summary>
      internal object BackFillMarketDataThreadLock { get; private set; }
      internal OfCompositeCollection OfCompositeCollection { get; private set; }
      internal SessionData SessionData { get; private set; }
      internal MarketDataManager MarketDataManager { get; private set; }
      internal AggregatingTick AggregatingTick { get; private set; }
      internal LiiPriceLadder LiiPriceLadder { get; private set; }
      internal AdMarketDataPump AdMarketDataPump { get; private set; }
      #endregion

      #region Internal properties
      /// <summary>
      /// A random number from AdRandom, used in log output and in this filler's logger name.
      /// </summary>
      internal int BackFillGuid { get; private set; }
      /// <summary>
      /// BeginTime and FirstTargetAdBar are fixed in the constructor; events earlier than BeginTime
      /// are skipped by both post methods.
      /// </summary>
      internal DateTime BeginTime { get; private set; }
      internal int PriorSessionsToLoad { get; private set; }
      internal int FirstTargetAdBar { get; private set; }
      internal DateTime EndTime { get { return this.endTime; } }
      internal int EndTimeBarId { get { return this.endTimeBarId; } }
      #endregion

      #region Internal back-fill methods
      /// <summary>
      /// Cancel the back-fill
      /// </summary>
      internal void Cancel()
      {
        // Only records the request; IsCancelled and ToString are its readers here.
        lock (this.ThreadLock) this.userCancelled = true;
      }

      /// <summary>
      /// Gets a value indicating whether the AdLinearBackFiller has been cancelled.
      /// </summary>
      internal bool IsCancelled
      {
        get { lock (this.ThreadLock) return this.userCancelled; }
      }

      /// <summary>
      /// Post an event to the AdMarketData event queue.
      /// </summary>
      internal bool TryPostEvent(
        Int32 eventType,
        DateTime time,
        double price,
        Int64 volume,
        int barId)
      {
        // Should never get called for TpoBackFills
        if (this.DataType == DataType.TpoBackFill)
          throw new InvalidOperationException("AdLinearBackFiller.TryPostEvent: DataType=" + this.DataType);

        // Three phases whose locks are never nested. First, under ThreadLock, decide whether to go
        // on and whether the cut-off still has to be found. Next, under MarketDataTreeLock, look
        // the cut-off up in the main session. Last, under ThreadLock again, refuse the event if it
        // falls at or after the cut-off. False tells the caller to stop; true means continue, even
        // when an event was skipped.
        bool findEndTime;
        lock (this.ThreadLock)
        {
          if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed && this.Ad.AdIsInitialized)
          {
            // Events earlier than BeginTime, or with an event type outside 1 to 3, are dropped but
            // still return true.
            if (time.CompareTo(this.BeginTime) >= 0 && eventType >= 1 && eventType <= 3)
              findEndTime = !isEndTimeSet;
            else
              // Return true to keep the AdLinearBackFiller owner running
              return true;
          }
          else
            // Return false to tell the AdLinearBackFiller owner to abort
            return false;
        }

        if (findEndTime)
        {
          lock (this.MarketDataTreeLock)
          {
            // The cut-off is looked up on each post until one is found, because the main session
            // may have held no back-filled tick when the constructor ran.
            DateTime endTime = this.adSessionData.FindLastBackFillTick(this.DataType, out endTimeBarId);
            if (!endTime.Equals(default(DateTime)))
            {
              this.endTime = endTime;
              isEndTimeSet = true;
            }
          }
        }

        // Check against the end of the back-fill time frame to avoid data duplication with the
        // data already in the MarketData.
        lock (this.ThreadLock)
          if (isEndTimeSet && time.CompareTo(this.endTime) >= 0)
            return false;

        // Type 1 goes to PostLastEvent with its bar id; types 2 and 3 go to PostAskBidEvent with a
        // flag that is true only for 2.
        if (eventType == 1)
          AdMarketDataPump.PostLastEvent(time, price, volume, barId);
        else
          AdMarketDataPump.PostAskBidEvent(eventType == 2, time, price, volume);

        return true;
      }

      /// <summary>
      /// Post a Tpo event directly to the BarsData
      /// </summary>
      internal bool TryPostTpoEvent(
        TickType tickType,
        DateTime time,
        double price,
        Int64 volume,
        int barId)
      {
        // Should never get called for non-TpoBackFills
        if (this.DataType != DataType.TpoBackFill)
          throw new InvalidOperationException("AdLinearBackFiller.TryPostTpoEvent: DataType=" + this.DataType);

        // Same gating and cut-off as TryPostEvent, except that the tick type is not range-checked
        // and the tick goes straight into the back-fill SessionData instead of through a pump.
        bool findEndTime;
        lock (this.ThreadLock)
        {
          if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed && this.Ad.AdIsInitialized)
          {
            // Return true to keep the AdLinearBackFiller owner running
            if (time.CompareTo(this.BeginTime) < 0)
              return true;

            findEndTime = !isEndTimeSet;
          }
          else
            // Return false to tell the AdLinearBackFiller owner to abort
            return false;
        }

        if (findEndTime)
        {
          lock (this.MarketDataTreeLock)
          {
            DateTime endTime = this.adSessionData.FindLastBackFillTick(this.DataType, out endTimeBarId);
            if (!endTime.Equals(default(DateTime)))
            {
              this.endTime = endTime;
              isEndTimeSet = true;
            }
          }
        }

        // Check against the end of the back-fill time frame to avoid data duplication with the
        // data already in the MarketData.
        lock (this.ThreadLock)
          if (isEndTimeSet && time.CompareTo(this.endTime) >= 0)
            return false;

        // No need to pass the data into the AdMarketDataPump because back-filled TpoData is temporary anyway.
        lock (this.BackFillMarketDataThreadLock)
        {
          try
          {
            // BeginEndUpdate(true) and the finally's BeginEndUpdate(false) bracket the update
            // under BackFillMarketDataThreadLock, so the update is closed even if AddTick throws;
            // CaptureAggregation runs only after AddTick succeeds.
            AggregatingTick.BeginEndUpdate(true);
            AggregatingTick.UpdateLast(tickType, time, price, volume, 0);
            SessionData.AddTick(barId, AggregatingTick);
            AggregatingTick.CaptureAggregation();
          }
          finally
          {
            AggregatingTick.BeginEndUpdate(false);
          }
        }

        return true;
      }

      /// <summary>
      /// Declare the back-fill to be done asynchronously.
      /// </summary>
      internal void BackFillIsComplete()
      {
        // Moves the finish onto a background thread. The state is checked here and again inside
        // the queued action, because the filler may be aborted or disposed before the action runs.
        lock (this.ThreadLock)
          if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed)
          {
            AdEventManager adEvents = Ad.AdEvents;

            // Must start any other background threads on the MarketData Thread
            adEvents.BeginInvokeOnBackgroundThread((Action)(() =>
            {
              AdMarketDataPump adMarketDataPump;
              lock (this.ThreadLock)
                if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed &&
                  this.Ad.AdIsInitialized)
                  adMarketDataPump = this.AdMarketDataPump;
                else
                  return;

              // Non-TPO fillers flush their pump synchronously so every posted event has reached
              // the back-fill session before the hub merges it; only a flush that returns true
              // marks completion.
              if (adMarketDataPump != null)
              {
                // Now that we're completely done, make sure the user sees it
                this.SetStatusMessage(
                  String.Format(AdResources.BackFill_Flushing, this.GetDataTypeResourceString()));

                // Flush the AdMarketDataPump before the main thread merges the back-fill session.
                if (adMarketDataPump.FlushSynchronously())
                {
                  lock (this.ThreadLock)
                    if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed &&
                      this.Ad.AdIsInitialized)
                    {
                      this.isBackFillComplete = true;

                      this.AdBackFillHub.NotifyBackFillComplete(this);
                    }
                }
                else
                {
                  // A failed flush turns into an abort, so the hub discards the back-fill session
                  // instead of merging a partial one.
                  this.LogAndPrint(ManagedLogger.LogLevel.Warning,
                    "AdLinearBackFiller.finishBackFill: AdMarketDataPump.FlushSynchronously returned false.");

                  lock (this.ThreadLock)
                    if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed &&
                      this.Ad.AdIsInitialized)
                    {
                      this.SetStatusMessage(
                        String.Format(AdResources.BackFill_UnexpectedErrorMerging,
                          "Thread synchronization failed unexpectedly."));

                      this.isBackFillAborted = true;
                      this.AdBackFillHub.NotifyBackFillAborted(this);
                    }
                }
              }
              else
              {
                // TPO fillers have no pump, since their ticks were added to the session directly,
                // so completion is declared without flushing.
                lock (this.ThreadLock)
                {
                  this.isBackFillComplete = true;

                  this.AdBackFillHub.NotifyBackFillComplete(this);
                }
              }
            }));
          }
      }

      /// <summary>
      /// Declare the back-fill to be aborted.
      /// </summary>
      internal void BackFillIsAborted()
      {
        // Only the first of completion, abort or disposal takes effect; later calls do nothing.
        lock (this.ThreadLock)
          if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed && this.Ad.AdIsInitialized)
          {
            this.isBackFillAborted = true;
            this.AdBackFillHub.NotifyBackFillAborted(this);
          }
      }

      internal bool MergeSessionDataAndReset()
      {
        // Merges the back-fill session gathered so far into the main session, then builds a fresh
        // one with the cut-off moved back so later events cannot overlap what was just merged.
        // Returns false if the filler is finished or disposed, or if flushing or merging throws;
        // otherwise it returns initializeMarketData's result.
        lock (this.ThreadLock)
        {
          if (this.isBackFillComplete || this.isBackFillAborted || IsDisposed || hasDisposed || !this.Ad.AdIsInitialized)
            return false;

          // First, merge what's left of this back-fill session into the main session

          // Flush the AdMarketDataPump.
          try
          {
            if (this.AdMarketDataPump != null)
            {
              this.LogAndPrint(ManagedLogger.LogLevel.Debug,
                "AdBackFillHub.MergeSessionDataAndReset: Flushing AdMarketDataPump: ",
                this.AdMarketDataPump);

              this.SetStatusMessage(
                String.Format(AdResources.BackFill_Flushing, this.GetDataTypeResourceString()));

              // Flushing first makes every posted event reach the back-fill session before it is
              // merged; this step runs while ThreadLock is held.
              this.AdMarketDataPump.FlushSynchronously();
            }
          }
          catch (Exception e)
          {
            this.LogAndPrint(ManagedLogger.LogLevel.Warning, e,
              "AdBackFillHub.MergeSessionDataAndReset: caught exception while merging BackFill data: ", e.Message);

            this.SetStatusMessage(String.Format(AdResources.BackFill_UnexpectedErrorMerging, e.Message));

            return false;
          }
        }

        // Declare oldFirstPrintedBar outside the try{} block so we can use it for resetting the
        // endTime/endTimeBarId variables.
        BarData oldFirstPrintedBar = null;
        try
        {
          this.LogAndPrint(ManagedLogger.LogLevel.Debug,
            "AdBackFillHub.MergeSessionDataAndReset: Merging SessionData: ", this.SessionData);

          this.SetStatusMessage(String.Format(AdResources.BackFill_Merging, this.GetDataTypeResourceString()));

          // If NinjaTrader is also loading data at the same time we're merging, the graphical output can get
          // quite jumbled.
          lock (this.BackFillMarketDataThreadLock)
            lock (this.MarketDataTreeLock)
              if (this.SessionData.FirstPrintedBar != null)
              {

                // Locks are taken back-fill lock first, then MarketDataTreeLock. The first printed
                // bar is remembered so the next cut-off can be derived from it.
                oldFirstPrintedBar = this.SessionData.FirstPrintedBar;
                this.adSessionData.MergeBackFilledSession(this.SessionData);
              }
        }
        catch (Exception e)
        {
          this.LogAndPrint(ManagedLogger.LogLevel.Warning, e,
            "AdBackFillHub.MergeSessionDataAndReset: caught exception while merging BackFill data: ", e.Message);

          this.SetStatusMessage(String.Format(AdResources.BackFill_UnexpectedErrorMerging, e.Message));

          return false;
        }

        lock (this.ThreadLock)
        {
          if (this.isBackFillComplete || this.isBackFillAborted || IsDisposed || hasDisposed || !this.Ad.AdIsInitialized)
            return false;

          // The old pump, ladder and manager are disposed before the SessionData they were built
          // over.
          if (this.AdMarketDataPump != null)
            this.AdMarketDataPump.Dispose();

          if (this.LiiPriceLadder != null)
            this.LiiPriceLadder.Dispose();

          if (this.MarketDataManager != null)
            this.MarketDataManager.Dispose();

          // Calculate the next endTime value here, BEFORE we dispose the SessionData.
          if (oldFirstPrintedBar != null)
          {
            // Example: if the merged session's first printed bar had BarId 120, endTime becomes
            // GetSessionBegin's value for bar 120 and endTimeBarId becomes 119; BarId 0 gives
            // endTimeBarId 0 because of Math.Max.
            this.endTime = SessionLengthUtil.GetSessionBegin(SessionData.Bars, SessionData.SessionLength, oldFirstPrintedBar.BarId);

            this.endTimeBarId = Math.Max(0, oldFirstPrintedBar.BarId - 1);
            isEndTimeSet = true;
          }

          this.SessionData.Dispose();
        }

        // Builds new session objects; the cut-off set above survives because initializeMarketData
        // does not touch the end-time fields.
        return this.initializeMarketData();
      }
      #endregion

      #region ctor, Initialize, Dispose.
      /// <summary>
      /// ctor
      /// </summary>
      internal AdLinearBackFiller(
        NinjaTrader.Indicator.AuctionDashboard ad,
        int priorSessionsToLoad,
        DataType dataType)
        : base(ad)
      {
        // Verify DataType parameter

        if (dataType != DataType.SynchronousBackFill && dataType != DataType.AsynchronousBackFill &&
          dataType != DataType.TpoBackFill)
          throw new ArgumentException("AdLinearBackFiller(): invalid DataType:" + dataType + ".");

        // Obtain Component references

        this.BackFillGuid = NinjaTrader.Indicator.AuctionDashboard.AdRandom.Next();

        // Taken from Ad.AdMarketData, so its AdBackFillHub, lock and SessionData must already
        // exist when a filler is constructed.
        this.AdBackFillHub = this.Ad.AdMarketData.AdBackFillHub;
        this.MarketDataTreeLock = this.Ad.AdMarketData.MarketDataTreeLock;
        this.adSessionData = this.Ad.AdMarketData.SessionData;

        // Assign Logger

        ManagedLogger backFillLogger =
          AdClientDebugger.CreateNewLoggerFromTemplate(this.AdBackFillHub.Logger, "AdLinearBackFiller-" + BackFillGuid);

        this.ExchangeManagedLogger(backFillLogger);

        this.PriorSessionsToLoad = priorSessionsToLoad;
        this.DataType = dataType;

        this.synchronousBackFillFiles = new List<SynchronousBackFillFile>();

        // Set time-frame limits
        if (priorSessionsToLoad >= 0)
        {
          // Counts back priorSessionsToLoad + 1 sessions so the current one is included: 2 prior
          // sessions count back 3. BeginTime is GetSessionBegin's value for that bar; a negative
          // count loads from AdBars.From starting at bar 0.
          this.FirstTargetAdBar = SessionLengthUtil.CountBackSessions(this.AdBars,
            this.Ad.AdMarketData.SessionData.SessionLength, priorSessionsToLoad + 1);
          this.BeginTime = SessionLengthUtil.GetSessionBegin(this.AdBars,
            this.Ad.AdMarketData.SessionData.SessionLength, this.FirstTargetAdBar);
        }
        else
        {
          this.BeginTime = this.AdBars.From;
          this.FirstTargetAdBar = 0;
        }

        // If the main session already holds back-filled data of this DataType, its last tick
        // becomes the cut-off at once; otherwise the post methods keep looking.
        lock (this.MarketDataTreeLock)
          this.endTime = this.adSessionData.FindLastBackFillTick(this.DataType, out endTimeBarId);

        // Set endTimeSet if we already found one.
        if (!this.endTime.Equals(default(DateTime)))
          this.isEndTimeSet = true;

        this.LogAndPrint(ManagedLogger.LogLevel.Debug, "AdLinearBackFiller(): " +
          "AdGUID=", ad.AdGUID, ", BackFillGuid=", BackFillGuid, ", BeginTime=", BeginTime,
          ", PriorSessionsToLoad=", PriorSessionsToLoad, ", DataType=", DataType, ".");
      }

      /// <summary>
      /// Initialize myself: called from AbstractAdComponent.Initialize
      /// </summary>
      override protected void OnInitialize()
      {
        // The result is ignored; a filler that is already finished or disposed simply ends up
        // without session objects.
        this.initializeMarketData();
      }

      /// <summary>
      /// Initialize SessionData and all MarketDataPump time-series event source objects
      /// </summary>
      /// <returns></returns>
      private bool initializeMarketData()
      {
        // Done in three steps so MarketDataTreeLock is never taken while ThreadLock is held. First
        // create the lock object and OfCompositeCollection, then create the back-fill session from
        // the main session, then wire up the session's helpers only if the filler is still live.
        lock (this.ThreadLock)
          if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed &&
            this.Ad.AdIsInitialized)
          {
            // Create the locked look-aside table for the back-fill session
            this.BackFillMarketDataThreadLock = new object();
            this.OfCompositeCollection = new OfCompositeCollection();

            // Allow messages from the OfCompositeCollection and BarsPeriodDatum
            this.OfCompositeCollection.ExchangeManagedLogger(this.Logger);
          }
          else return false;

        // Create a separate session in which to process events from the back-fill process
        SessionData sessionData;
        lock (this.MarketDataTreeLock)
          sessionData = this.adSessionData.CreateBackFillInstance(this.OfCompositeCollection, this.DataType);

        // Assign back-fill variables
        lock (this.ThreadLock)
          if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed &&
            this.Ad.AdIsInitialized)
          {
            this.SessionData = sessionData;

            // Allow messages from SessionData
            this.SessionData.ExchangeManagedLogger(this.Logger);

            if (this.DataType != DataType.TpoBackFill)
            {
              // Only non-TPO types get a MarketDataManager over the same bars, with settings
              // copied from the live dashboard so back-filled data responds like incoming data.
              this.MarketDataManager = new MarketDataManager(this.AdBars, true, 0, 2, true,
                AbsorbedVolumePolicy.None, this.OfCompositeCollection);

              // Allow messages from MarketDataManager 
              this.MarketDataManager.ExchangeManagedLogger(this.Logger);

              // Copy settings from the live main thread MDC to the BackFill MDC, so BackFilled data responds
              // the same way as the incoming data.
              this.MarketDataManager.IaAcceptedDeltasReadjustOnLiftsLowers =
                this.AdProps.Av.IaAcceptedDeltasReadjustOnLiftsLowers;

              this.MarketDataManager.UseUptickDowntick = this.Ad.AdMarketData.UseUptickDowntick;
            }

            this.AggregatingTick = new AggregatingTick();

            // At each new session, trim the aggregating tick and reset the deltas and the book.
            SessionData sd = this.SessionData;
            // Before each new session in the back-fill data, trims the aggregating tick and, for
            // non-TPO types, resets time deltas and clears the book. References are copied under
            // ThreadLock and used outside it, and exceptions are swallowed so session rollover is
            // not interrupted.
            sd.BeforeNewSession +=
              delegate(object sender, SessionData.BeforeNewSessionEventArgs e)
              {
                try
                {
                  AggregatingTick aggregatingTick;
                  MarketDataManager marketDataManager;
                  LiiPriceLadder liiPriceLadder;

                  lock (this.ThreadLock)
                    if (!this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed &&
                      this.Ad.AdIsInitialized && this.AggregatingTick != null)
                    {
                      aggregatingTick = this.AggregatingTick;
                      marketDataManager = this.MarketDataManager;
                      liiPriceLadder = this.LiiPriceLadder;
                    }
                    else return;

                  aggregatingTick.TrimToLast();

                  if (this.DataType != DataType.TpoBackFill)
                  {
                    // Reset the tick deltas
                    if (marketDataManager != null) marketDataManager.ResetAllTimeDeltas();

                    // Clear the book
                    if (liiPriceLadder != null) liiPriceLadder.ClearBook();
                  }
                }
                catch (Exception) {}
              };

            if (this.DataType != DataType.TpoBackFill)
            {
              // Order matters: the ladder needs the manager, OfCompositeCollection is initialized
              // only once SessionData exists, and the pump gets all of them plus the back-fill
              // lock that merging also takes.
              this.LiiPriceLadder = new LiiPriceLadder(this.AdBars, true, this.MarketDataManager,
                this.AdProps.Filter.LiiFilterSize);
              // Allow messages from LiiPriceLadder
              this.LiiPriceLadder.ExchangeManagedLogger(this.Logger);

              // Finally initialize the OfCompositeCollection
              this.OfCompositeCollection.Initialize(this.SessionData);

              this.AdMarketDataPump = new AdMarketDataPump(this.Ad, this.BackFillMarketDataThreadLock,
                this.SessionData, this.MarketDataManager, this.AggregatingTick, this.LiiPriceLadder);

              this.AdMarketDataPump.ExchangeManagedLogger(this.Logger);
              this.AdMarketDataPump.Initialize();
            }
            else
            {
              // Finally initialize the OfCompositeCollection
              this.OfCompositeCollection.Initialize(this.SessionData);
            }

            return true;
          }

        // Reached when the filler finished or was disposed while the session was being created; in
        // that case the new session is not assigned.
        return false;
      }

      /// <summary>
      /// Dispose of the back-fill resources
      /// </summary>
      override protected void OnDispose()
      {
        // Snapshots and clears the references under ThreadLock, then disposes them outside the
        // lock. Disposing a filler that is neither complete nor aborted counts as an abort and
        // notifies the hub, which later queues cleanupAfterBackFill; a second call returns early.
        bool isAborting;
        IDisposable adBackFillWorker;
        AdMarketDataPump adMarketDataPump;
        LiiPriceLadder liiPriceLadder;
        MarketDataManager marketDataManager;
        SessionData sessionData;
        SynchronousBackFillFile[] backfillFiles;
        lock (this.ThreadLock)
        {
          // Cancel takes ThreadLock again, which is allowed because C# lock is re-entrant for the
          // same thread.
          this.Cancel();

          if (!this.IsDisposed && !hasDisposed)
          {
            isAborting = !this.isBackFillComplete && !this.isBackFillAborted;
            if (isAborting)
            {
              this.isBackFillAborted = true;
            }

            this.hasDisposed = true;

            adBackFillWorker = this.AdBackFillWorker;
            adMarketDataPump = this.AdMarketDataPump;
            liiPriceLadder = this.LiiPriceLadder;
            marketDataManager = this.MarketDataManager;
            sessionData = this.SessionData;
            backfillFiles = synchronousBackFillFiles.ToArray();
            synchronousBackFillFiles.Clear();
          }
          else return;
        }

        // The worker is not a component, so it is disposed here unless it is the dashboard
        // indicator itself; its exceptions are logged and do not stop the rest of the disposal.
        try
        {
          // Not a component, so we have to manage it's resources
          if (adBackFillWorker != null &&
            !(adBackFillWorker is NinjaTrader.Indicator.AuctionDashboard)
            ) adBackFillWorker.Dispose();
        }
        catch (Exception e)
        {
          this.LogAndPrint(ManagedLogger.LogLevel.Debug, e,
            "AdLinearBackFiller.OnDispose: caught exception while disposing the AdBackFillWorker:", e.Message);
        }

        // Disposed in reverse creation order, then every temporary record file is deleted.
        if (adMarketDataPump != null) adMarketDataPump.Dispose();
        if (liiPriceLadder != null) liiPriceLadder.Dispose();
        if (marketDataManager != null) marketDataManager.Dispose();
        if (sessionData != null) sessionData.Dispose();

        foreach (SynchronousBackFillFile backfillFile in backfillFiles)
        {
          backfillFile.Dispose();
        }

        // notify our managing AdBackFillHub too
        if (isAborting) this.AdBackFillHub.NotifyBackFillAborted(this);
      }
      #endregion

      #region Private methods
      /// <summary>
      /// Gets a value indicating whether a completion event has occurred.
      /// </summary>
      internal bool IsBackFillCompleteOrAborted
      {
        get
        {
          // Counts the base IsDisposed as finished but, unlike the other guards, does not read
          // hasDisposed or AdIsInitialized.
          lock (this.ThreadLock)
            return this.isBackFillComplete || this.isBackFillAborted || this.IsDisposed;
        }
      }

      /// <summary>
      /// Gets a value indicating whether the back-fill is completed.
      /// </summary>
      internal bool IsBackFillComplete
      {
        get { lock (this.ThreadLock) return this.isBackFillComplete; }
      }

      /// <summary>
      /// Gets a value indicating whether the back-fill is aborted.
      /// </summary>
      internal bool IsBackFillAborted
      {
        get { lock (this.ThreadLock) return this.isBackFillAborted; }
      }

      /// <summary>
      /// Set a secondary status message from the back-fill thread.
      /// </summary>
      internal void SetStatusMessage(string message)
      {
        // Suppressed once the filler is finished or disposed; otherwise uses the filler as key,
        // the same key cleanupAfterBackFill passes to clearStatusMessageAsync.
        lock (this.ThreadLock)
          if (this.isBackFillComplete || this.isBackFillAborted || IsDisposed || hasDisposed || !this.Ad.AdIsInitialized)
            return;

        this.AdBackFillHub.SetStatusMessage(this, message);
      }

      /// <summary>
      /// Set a secondary status message from the back-fill thread.
      /// </summary>
      internal void SetFormattedStatusMessage(string message, int progressPercentage)
      {
        lock (this.ThreadLock)
          if (this.isBackFillComplete || this.isBackFillAborted || IsDisposed || hasDisposed || !this.Ad.AdIsInitialized)
            return;

        this.AdBackFillHub.SetFormattedStatusMessage(this, message, progressPercentage);
      }

      internal string GetDataTypeResourceString()
      {
        // Picks the resource label for the DataType; TpoBackFill, the remaining case, gets
        // BackFill_Tpo.
        return (this.DataType == DataType.SynchronousBackFill) ? AdResources.BackFill_Synchronous :
          (this.DataType == DataType.AsynchronousBackFill) ? AdResources.BackFill_Asynchronous : AdResources.BackFill_Tpo;
      }
      #endregion

      #region Override object methods
      override public string ToString()
      {
        StringBuilder sb = new StringBuilder();

        // A live filler prints its full settings, while a finished, cancelled or disposed one
        // prints only state flags; the property reads inside re-enter ThreadLock on the same
        // thread.
        lock (this.ThreadLock)
          if (
            !this.isBackFillComplete && !this.isBackFillAborted && !IsDisposed && !hasDisposed && !this.userCancelled
            &&
            this.Ad.AdIsInitialized)
          {
            sb.Append("AdLinearBackFiller[AdGUID=").Append(this.Ad.AdGUID);
            sb.Append(", BackFillGuid=").Append(this.BackFillGuid);
            sb.Append(", IsBackFillComplete=").Append(this.IsBackFillComplete);
            sb.Append(", IsBackFillAborted=").Append(this.IsBackFillAborted);
            sb.Append(", IsCancelled=").Append(this.IsCancelled);
            sb.Append(", PriorSessionsToLoad=").Append(this.PriorSessionsToLoad);
            sb.Append(", DataType=").Append(this.DataType);
            sb.Append(", BeginTime=").Append(this.BeginTime);
            sb.Append(", FirstTargetAdBar=").Append(this.FirstTargetAdBar);
            sb.Append(", EndTime=").Append(this.EndTime);
            sb.Append(", EndTimeBarId=").Append(this.EndTimeBarId);
            sb.Append(", AdBackFillWorker=");
            // Uses GetToString when the worker implements OverridesToString, and ToString
            // otherwise.
            sb.Append(this.AdBackFillWorker == null
              ? "null"
              : (this.AdBackFillWorker is OverridesToString)
                  ? ((OverridesToString)this.AdBackFillWorker).GetToString
                  : this.AdBackFillWorker.ToString());
            sb.Append("]");
          }
          else
          {
            sb.Append("AdLinearBackFiller[AdGUID=").Append(this.Ad.AdGUID);
            sb.Append(", BackFillGuid=").Append(this.BackFillGuid);
            sb.Append(", IsBackFillComplete=").Append(this.IsBackFillComplete);
            sb.Append(", IsBackFillAborted=").Append(this.IsBackFillAborted);
            sb.Append(", IsCancelled=").Append(this.IsCancelled);
            sb.Append(", IsDisposed=").Append(this.IsDisposed);
            sb.Append(", Ad.AdIsInitialized=").Append(this.Ad.AdIsInitialized);
          }

        return sb.ToString();
      }
      #endregion
    }

    #endregion

    #region BackFillType enum
    /// <summary>
    /// In BackFill, Historical maps to TpoBackFill and AdHistoricalBackFiller, and Synchronous maps
    /// to SynchronousBackFill but starts no worker.
    /// </summary>
    internal enum BackFillType
    {
      Historical = 0,
      Asynchronous = 1,
      Synchronous = 2,
    }
    #endregion

    #region ISynchronousBackFillFile interface
    /// <summary>
    /// The record-file contract returned by CreateNewSynchronousBackFillFile; Dispose is not part
    /// of it, so the files are released by the filler's OnDispose.
    /// </summary>
    internal interface ISynchronousBackFillFile
    {
      bool IsOpenWrite { get; }
      bool IsOpenRead { get; }
      void Close();
      void OpenWrite();
      void OpenRead();
      void WriteEvent(Int32 eventType, DateTime time, double price, Int64 volume);        
      bool ReadNextEvent(out Int32 eventType, out DateTime time, out double price, out Int64 volume);
      long EventCount { get; }
      object Tag { get; set; }
    }
    #endregion
  }

}
