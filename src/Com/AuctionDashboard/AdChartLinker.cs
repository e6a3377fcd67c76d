using System;
using System.Collections.Generic;

using Com.AuctionDashboard.UI;
using NinjaTrader.Cbi;


namespace Com.AuctionDashboard
{
    /// <summary>
    /// Invisible component that keeps the settings of every dashboard sharing a LinkedChartId in
    /// step. Groups live in a static dictionary shared by all instances, and all access goes
    /// through lock(linkedGroups).
    /// </summary>
    internal class AdChartLinker : AbstractAdUiComponent
    {
        internal AdChartLinker(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder)
            : base(ad, plotZOrder)
        {
            // Always must be invisible.
            Visible = false;
        }


        protected override void OnInitialize()
        {
            joinGroup();

            // Subscribed after the first joinGroup so that a later LinkedChartId change re-runs
            // the join.
            AdEvents.ChartEvent += handleAdChartEvent;
        }

        protected override void OnDispose()
        {
            // Unsubscribing before leaving the groups stops this instance from forwarding further
            // changes while it is being removed.
            AdEvents.ChartEvent -= handleAdChartEvent;

            AdProps.PostPropertyChanged -= handlePostPropertyChanged;

            // The keys are copied because removing an empty group while enumerating the dictionary
            // would throw.
            lock (linkedGroups)
                foreach (LinkedChartId key in new List<LinkedChartId>(linkedGroups.Keys))
                    if (linkedGroups[key].Remove(Ad) && linkedGroups[key].Count == 0)
                        linkedGroups.Remove(key);
        }

        private void handleAdChartEvent(object sender, AdChartEventArgs e)
        {
            if (e.State == AdChartEventArgsState.LinkedChartIdChanged)
                joinGroup();
        }

        /// <summary>
        /// This method synchronizes the settings of linked charts. When one instance
        /// of AdProps has one of its property set methods called, a "PostPropertyChanged"
        /// Event is raised. This event is handled here, and the respective property set method
        /// is invoked on every other linked instance.
        /// </summary>
        private void handlePostPropertyChanged(object sender, AdSettings.PostPropertyChangedEventArgs e)
        {
           
            // lock for reading and modifying linkedGroups.
            lock (linkedGroups)
            {
                // Continue only if chart is supposed to link,
                // and if the list of AD links is found.
                if (linkedGroups.ContainsKey(AdProps.Chart.LinkedChartId)
                    && AdProps.Chart.LinkedChartId != LinkedChartId.Unlinked)
                {
                    // Continue only if the raised event AdState represents a property that is not ignored by the chart linker.
                    AdPropertyViewAttribute attr
                        = e.State.GetAdPropertyViewAttribute(sender.GetType());
                    // Settings of the other dashboard are looked up by the sender's concrete type,
                    // so each settings class is synchronized only with its own counterpart.
                    if (attr != null && !attr.IsChartLinkerIgnoreProperty)
                    {
                        // List of AD links successfully found for this AD.
                        // For each AD in this chart's linked group, invoke the port
                        // methods through its AdProps.
                        foreach (NinjaTrader.Indicator.AuctionDashboard ad in linkedGroups[AdProps.Chart.LinkedChartId])
                        {
                            // Skip the AD that invoked the event (no point invoking itself):
                            if (ad != Ad)
                            {
                                // Declared inside the loop, so each queued delegate captures the
                                // settings of its own dashboard.
                                AbstractAdSettings settings;
                                try
                                {
                                    settings = ad.AdProps.GetSettingsObjectOfType(sender.GetType());
                                }
                                catch (Exception exc)
                                {
                                    LogAndPrint(Com.CalriNo.Util.ManagedLogger.LogLevel.Warning, exc, "AdChartLinker.handlePostPropertyChanged: AdProps could not return settings for ", "event sender type: ", sender.GetType());
                                    continue;
                                }
                                // The setter is queued on the target's main thread; the lock
                                // covers only the dispatch, not the property change itself.
                                ad.AdEvents.BeginInvokeOnMainThread(() => e.State.InvokePropertySetter(settings));
                            } // End if. Skip the AD that invoked the event
                        } // End foreach.
                    } // End if the raised event AdState represents a property that is not ignored.
                } // End if chart is supposed to link, and if the list of AD links is found.
            } // End lock
        }

        /// <summary>
        /// Joins the group corresponding AdChartProps.LinkedChartId enum. Unjoins all previous
        /// groups this AdChartLinker instance had previously joined.
        /// </summary>
        private void joinGroup()
        {
            // First of all unjoin all previous groups this AdChartLinker instance had joined:
            lock (linkedGroups)
            {
                // Unsubscribing first means repeated joins never attach the handler twice.
                AdProps.PostPropertyChanged -= handlePostPropertyChanged;

                if (linkedGroups.Count > 0)
                {
                    // Create a copy of the key collection so to not choke on modifying it
                    // in the "foreach"
                    LinkedChartId[] keys = new LinkedChartId[linkedGroups.Count];
                    linkedGroups.Keys.CopyTo(keys, 0);

                    foreach (LinkedChartId key in keys)
                    {
                        if (linkedGroups[key].Contains(Ad))
                        {
                            // This AD is found joined to this group. Unjoin.
                            linkedGroups[key].Remove(Ad);

                            // Remove the chart linked group if it's now empty.
                            if (linkedGroups[key].Count == 0)
                                linkedGroups.Remove(key);
                        }
                    } // End foreach loop
                } // End if loop to unjoin all previous AD links.

                // Now, join the group corresponding to this chart's LinkedChartId:
                AdSettings masterProps = null;
                // Unlinked dashboards are also grouped under LinkedChartId.Unlinked but never take
                // a master and never subscribe. In a linked group, the member at index 0 is the
                // master whose state newcomers copy.
                if (linkedGroups.ContainsKey(AdProps.Chart.LinkedChartId))
                {
                    // This linked chart group already exists. Add this AdChartProps to the link.
                    if (AdProps.Chart.LinkedChartId != LinkedChartId.Unlinked)
                        masterProps = linkedGroups[AdProps.Chart.LinkedChartId][0].AdProps;
                }
                else
                {
                    // No. Create the linked group first:
                    linkedGroups.Add(AdProps.Chart.LinkedChartId, new List<NinjaTrader.Indicator.AuctionDashboard>(2 /* reserving space for one ad and one ad to link to */));
                } // End if/else checking for the existence of a chart link group
                // Added after the master lookup and after this Ad was removed from every group, so
                // the master at index 0 is never this Ad itself.
                linkedGroups[AdProps.Chart.LinkedChartId].Add(Ad);

                
                // Now set the property changed to this method, so we can port charts to others.
                if (AdProps.Chart.LinkedChartId != LinkedChartId.Unlinked)
                    AdProps.PostPropertyChanged += handlePostPropertyChanged;

                // If a master AdProps was found, then port its properties over to this chart.
                if (masterProps != null)
                    AdEvents.BeginInvokeOnUi(delegate()
                        {
                            // Now create a AdPropertyView from the master props,
                            // and port that over to the main AdProps.
                            AdPropertyView view = new AdPropertyView();
                            // State is captured from the master when this delegate runs on the UI
                            // thread, not at join time, and is then applied to this Ad.
                            view.SetAdChartLinkerIgnoreProperties = false;
                            view.CaptureCurrentStateFrom(masterProps);
                            view.Initialize(Ad);
                            view.InvokeAllProperties();
                        });
            } // End lock mutex and dictionary.
        }

        /// <summary>
        /// Dictionary of linked chart groups, locked on itself. The keys are: LinkedChartId
        /// </summary>
        private static Dictionary<LinkedChartId, List<NinjaTrader.Indicator.AuctionDashboard>> linkedGroups = new Dictionary<LinkedChartId, List<NinjaTrader.Indicator.AuctionDashboard>>(1);

    }
}
