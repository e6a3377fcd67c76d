/*
 * Bridges the dashboard's back-fill hub to NinjaScript callers: StartBackFill turns the public
 * back-fill type into the hub's own type and starts a run, and the hub's property-change
 * notifications are watched for the end of a run. When a run ends, the subscribers to
 * BackFillComplete are called on the main thread. The hub subscription lasts from construction
 * until OnDispose.
 */
#region Using declarations
using System;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;
using NinjaTrader.Strategy;
using NinjaTrader.Indicator;
using Com.AuctionDashboard.UI;
using System.ComponentModel.Design;
using Com.AuctionDashboard.MarketData;
using Com.CalriNo.MarketData.MarketDataManager;
using System.Runtime.CompilerServices;
#endregion
namespace Com.AuctionDashboard.NinjaScript
{
	internal class AdBackFill : AbstractAdComponent, IAdBackFill
	{
		#region constructor, destructor, resetter, accessors

		internal AdBackFill(NinjaTrader.Indicator.AuctionDashboard ad) :
			base(ad)
		{
			// this indicator will be re-used for multiple back-fill operations, so need listen to state-change all the time
			AdBackFillHub.PropertyChanged += onBackFillComplete;
		}
		/// <summary>
		/// Unsubscribes from the hub and drops every BackFillComplete subscriber, so no completion
		/// can reach them after disposal even if a run is still in progress.
		/// </summary>
		protected override void OnDispose()
		{
			AdBackFillHub.PropertyChanged -= onBackFillComplete;
			backFillComplete = null;
		}
		Com.AuctionDashboard.MarketData.AdBackFillHub AdBackFillHub
		{
			get { return Ad.AdMarketData.AdBackFillHub; }

		}
		#endregion

		#region IAdBackFill members

		public bool StartBackFill(BackFillType backFillType, int priorSessionsToReconstruct)
		{
			// Any value other than TPO is sent to the hub as Order; the hub's BackFill result is
			// returned unchanged.
			var adHubBfType = backFillType == BackFillType.TPO ? AdBackFillHub.BackFillType.Tpo : AdBackFillHub.BackFillType.Order;
			return AdBackFillHub.BackFill(priorSessionsToReconstruct, adHubBfType);
		}

		private EventHandler<AdBackFillCompleteEventArgs> backFillComplete;

		public event EventHandler<AdBackFillCompleteEventArgs> BackFillComplete
		{
			// Synchronized on an instance accessor locks this object, so adding and removing
			// subscribers cannot interleave.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				backFillComplete += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				backFillComplete -= value;
			}
		}

		#endregion


		private void onBackFillComplete(object sender, AdPropertyChangedEventArgs e)
		{
			// Only the IsBackFilling state name counts, and only once the hub reports it is no
			// longer back-filling, which marks the end of a run; other property changes are
			// ignored.
			if (e.State == "IsBackFilling" && !AdBackFillHub.IsBackFilling)
			{
				// The local copy keeps a concurrent unsubscribe from nulling the delegate between
				// the null check and the posted call; the subscribers captured here are the ones
				// called.
				var evtHandler = backFillComplete;
				if (evtHandler != null)
				{
					// PreviousBackFillType is read inside the lambda, so it is the hub's value
					// when the main thread runs it; Historical is reported as TPO and every other
					// value as Order.
					Ad.AdEvents.BeginInvokeOnMainThread(() => evtHandler(this, new AdBackFillCompleteEventArgs(AdBackFillHub.PreviousBackFillType == MarketData.AdBackFillHub.BackFillType.Historical ? BackFillType.TPO : BackFillType.Order)));
				}
			}
		}

	}
}
