/*
 * Keeps an indicator's list of saved property views, with one default view at index 0 that is
 * rebuilt on every initialization, and mirrors each change to a "Views" XML file in app data. On
 * initialize it subscribes to cross-chart events, reads the stored list, replaces stored defaults
 * with a fresh one, and saves the result back. Each change saves through ViewStoreManager, which
 * then raises a cross-chart ListSavedEventArgs. Other instances reload the file when they receive
 * it, and all raise "PropertyViews". The list object also serves as its own lock; file access uses
 * a separate static lock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Com.CalriNo.Util;
using Com.AuctionDashboard.UI.Forms;
using Com.AuctionDashboard.Resources;

namespace Com.AuctionDashboard
{
   internal class AdPropertyViews : AbstractAdComponent
   {
      /// <summary>
      /// Besides holding the views, this list is the monitor that every member of this class locks
      /// on; 3 is only the initial capacity.
      /// </summary>
      private List<AdPropertyView> propertyViews = new List<AdPropertyView>(3);

      internal AdPropertyViews(NinjaTrader.Indicator.AuctionDashboard ad)
         : base(ad)
      {
      }

      protected override void OnInitialize()
      {
         // The flag is true here and false in OnDispose, so the registration and its removal form
         // a pair.
         AdEvents.CrossChartEventHandler(handleListSaved, true);
         
         // Gives null when nothing could be read as an AdPropertyView array.
         AdPropertyView[] storedAdPropertyViews = ViewStoreManager.ReadViewsFromStore(this);
         lock (propertyViews)
         {
            if (storedAdPropertyViews != null)
            {
               propertyViews.AddRange(storedAdPropertyViews);
            }
            
            AdPropertyView defaultPropertyView = createDefaultPropertyView();
            
            // Iterates over a copy because defaults are removed from the live list inside the
            // loop.
            foreach (AdPropertyView adPropertyView in propertyViews.ToArray())
            {
               if (adPropertyView.IsDefault)
               {
                  propertyViews.Remove(adPropertyView);
                  // Example: the stored defaults carry Ctrl+1 and then Ctrl+2, and the fresh
                  // default has no keys. The first copy gives it Ctrl+1, and the check then stops
                  // the second copy from overwriting it.
                  if (defaultPropertyView.ShortcutKeys == Keys.None)
                  {
                     defaultPropertyView.ShortcutKeys = adPropertyView.ShortcutKeys;
                  }
               }
               else
               {
                  adPropertyView.Initialize(Ad);
               }
            }
            
            // Whatever was stored, the list now starts with exactly this one default.
            propertyViews.Insert(0, defaultPropertyView);
         }

         // Rewrites the file so the stale defaults are replaced, then notifies other charts.
         ViewStoreManager.SaveViewsToStore(this);

         // Headless instances never subscribe, and OnDispose checks the same flag so it never
         // unsubscribes a handler that was not added.
         if (!Ad.AdIsHeadlessInstance)
         {
            Ad.AdShortcutKeys.PropertyChanged += handleShortcutKeysPropertyChanged;
         }
      }
      
      private AdPropertyView createDefaultPropertyView()
      {
         AdPropertyView defaultPropertyView = new AdPropertyView();
         defaultPropertyView.Name = AdResources.Views_DefaultView_Name;
         defaultPropertyView.IsDefault = true;
         // The default view leaves chart control and chart form settings switched off.
         defaultPropertyView.AdChartControlSettings.Enabled = false;
         defaultPropertyView.AdChartFormSettings.Enabled = false;
         defaultPropertyView.Initialize(Ad);
         // Captures the state of a freshly constructed AdSettings rather than the chart's current
         // settings.
         defaultPropertyView.CaptureCurrentStateFrom(new AdSettings());
          
         return defaultPropertyView;
      }

      protected override void OnDispose()
      {
         AdEvents.CrossChartEventHandler(handleListSaved, false);
         
         if (!Ad.AdIsHeadlessInstance)
         {
            Ad.AdShortcutKeys.PropertyChanged -= handleShortcutKeysPropertyChanged;
         }
         
         lock (propertyViews)
         {
            propertyViews.Clear();
         }
      }

      private void handleListSaved(object sender, EventArgs e)
      {
         if (e is ListSavedEventArgs)
         {
            // The instance that saved already holds the current list. Only the others reload,
            // taking the file as it stands, with whatever default the saver wrote.
            if (sender != this)
            {
               try
               {
                  AdPropertyView[] storedAdPropertyViews = ViewStoreManager.ReadViewsFromStore(this);
                  if (storedAdPropertyViews != null)
                  {
                     lock (propertyViews)
                     {
                        propertyViews.Clear();
                        propertyViews.AddRange(storedAdPropertyViews);
                        foreach (AdPropertyView adPropertyView in propertyViews)
                        {
                           adPropertyView.Initialize(Ad);
                        }
                     }
                  }
               }
               catch (Exception)
               {
               }
            }
            
            // Raised for the saving instance as well, so every listener refreshes after any save.
            OnPropertyChanged("PropertyViews");
         }
      }
      
      private void handleShortcutKeysPropertyChanged(object sender, AdPropertyChangedEventArgs e)
      {
         if (e.State != "ShortcutKeys")
         {
            return;
         }

         // Any event whose State is "ShortcutKeys" is cast directly to this type.
         AdShortcutKeys.ShortcutKeysEventArgs shortcutKeysEventArgs = (AdShortcutKeys.ShortcutKeysEventArgs) e;
         // Only assignments or removals whose owner is a view count as a change to the view list.
         if (shortcutKeysEventArgs.AddedOwner is AdPropertyView || shortcutKeysEventArgs.RemovedOwner is AdPropertyView)
         {
            OnPropertyChanged("PropertyViews");
         }
      }

      internal int Count
      {
         get
         {
            lock (propertyViews)
            {
               return propertyViews.Count;
            }
         }
      }

      internal AdPropertyView[] PropertyViews
      {
         get
         {
            lock (propertyViews)
            {
               // Returns a copy, so callers can enumerate it without holding the lock.
               return propertyViews.ToArray();
            }
         }
         set
         {
            lock (propertyViews)
            {
               // Skips the save and notification when an empty or null list replaces a list that
               // is already empty.
               if ((value == null || value.Length == 0) && propertyViews.Count == 0)
               {
                  return;
               }

               // Replaces the list wholesale. It neither adds a default view nor calls Initialize
               // on the new views.
               propertyViews.Clear();
               if (value != null && value.Length > 0)
               {
                  propertyViews.AddRange(value);
               }
            }

            ViewStoreManager.SaveViewsToStore(this);
         }
      }

      /// <summary>
      /// Adding a view whose name matches an existing one, ignoring case, replaces it. Example:
      /// adding "scalp" while "Scalp" is stored removes "Scalp" and appends "scalp" at the end. A
      /// view named like the default replaces the default the same way.
      /// </summary>
      internal void AddPropertyView(AdPropertyView adPropertyView)
      {
         if (adPropertyView == null)
         {
            throw new NullReferenceException("AdPropertyViews.AddPropertyView: adPropertyView must not be null.");
         }
         
         AdPropertyView existingAdPropertyView = null;
         lock (propertyViews)
         {
            foreach (AdPropertyView storedPropertyView in propertyViews)
            {
               if (storedPropertyView.Name.Equals(adPropertyView.Name, StringComparison.CurrentCultureIgnoreCase))
               {
                  existingAdPropertyView = storedPropertyView;
                  break;
               }
            }
               
            if (existingAdPropertyView != null)
            {
               propertyViews.Remove(existingAdPropertyView);
            }
               
            propertyViews.Add(adPropertyView);
         }

         ViewStoreManager.SaveViewsToStore(this);
      }
      
      /// <summary>
      /// Returns the first view whose name matches, ignoring case under current-culture rules, or
      /// null.
      /// </summary>
      internal AdPropertyView GetPropertyView(string name)
      {
         if (name == null)
         {
            throw new NullReferenceException("AdPropertyViews.GetPropertyView: name must not be null.");
         }
         
         lock (propertyViews)
         {
            foreach (AdPropertyView storedPropertyView in propertyViews)
            {
               if (storedPropertyView.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
               {
                  return storedPropertyView;
               }
            }
         }
         
         return null;
      }
      
      internal void RemovePropertyView(string name)
      {
         if (name == null)
         {
            throw new NullReferenceException("AdPropertyViews.GetPropertyView: name must not be null.");
         }
         
         AdPropertyView existingAdPropertyView = null;
         lock (propertyViews)
         {
            foreach (AdPropertyView storedPropertyView in propertyViews)
            {
               if (storedPropertyView.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
               {
                  existingAdPropertyView = storedPropertyView;
                  break;
               }
            }
               
            if (existingAdPropertyView != null)
            {
               propertyViews.Remove(existingAdPropertyView);
            }
         }
         
         // A name that matches nothing causes no save and no cross-chart event.
         if (existingAdPropertyView != null)
         {
            ViewStoreManager.SaveViewsToStore(this);
         }
      }
      
      /// <summary>
      /// Leaves only a newly built default view and saves it.
      /// </summary>
      internal void RemoveAllUserPropertyViews()
      {
         lock (propertyViews)
         {
            propertyViews.Clear();
            propertyViews.Add(createDefaultPropertyView());
         }
         
         ViewStoreManager.SaveViewsToStore(this);
      }

      private class ListSavedEventArgs : AdEventArgsBase
      {
         internal ListSavedEventArgs()
         {
         }
      }

      private sealed class ViewStoreManager
      {
         /// <summary>
         /// A single static lock for every instance, because they all read and write the same file
         /// name.
         /// </summary>
         private static readonly Object ThreadLock = new Object();
         
         private static string FileName
         {
            get { return "Views"; }
         }

         internal static AdPropertyView[] ReadViewsFromStore(AdPropertyViews adPropertyViews)
         {
            lock (ThreadLock)
            {
               int exceptionType;
               // exceptionType comes back as an out value. Only the value 2 is logged below; the
               // result is returned whatever the value.
               object storedObject = AdPlatformHub.RestoreXmlAppDataPersistedFile(FileName, typeof(AdPropertyView[]), out exceptionType);

               if (exceptionType == 2)
               {
                  adPropertyViews.Log(ManagedLogger.LogLevel.Warning,
                                      "AdPropertyViews.ViewStoreManager.ReadViewsFromStore: exception while reading views.");
               }
               // The as-cast yields null for anything that is not an AdPropertyView array.
               return storedObject as AdPropertyView[];
            }
         }
         
         internal static void SaveViewsToStore(AdPropertyViews eventSender)
         {
            AdPropertyView[] adPropertyViews;
            // The snapshot is taken under the list lock, and the PropertyViews getter locks the
            // same monitor again, which the reentrant Monitor allows. The file is then written
            // under ThreadLock without holding the list lock.
            lock (eventSender.propertyViews)
            {
               adPropertyViews = eventSender.PropertyViews;
            }
            lock (ThreadLock)
            {
               int exceptionType = AdPlatformHub.PersistXmlAppDataFile(FileName, adPropertyViews);

               if (exceptionType == 2)
               {
                  eventSender.LogAndPrint(ManagedLogger.LogLevel.Warning,
                                          "AdPropertyViews.ViewStoreManager.SaveViewsToStore: catching exception while saving views.");
                  // Returning here means other charts get no ListSaved event and keep their
                  // current lists.
                  return;
               }
            }
            
            // Raised outside both locks, so the handlers can lock the list and read the file
            // again.
            eventSender.AdEvents.InvokeCrossChartEvent(eventSender, new ListSavedEventArgs());
         }
      }
   }
}
