/*
 * Shows a back-fill tooltip under the tool strip drop-down button at the first real-time plot, at
 * most three times across sessions. The show count is read from and written to a persisted
 * dictionary. A self-removing event handler waits for the FirstRealTimePlot state before it
 * counts, saves and schedules the tooltip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Com.AuctionDashboard.Resources;
using Com.CalriNo.MarketData;
using Com.CalriNo.Util;
using NinjaTrader.Indicator;

namespace Com.AuctionDashboard.UI.Forms {
	
	internal static class AdGlobalGuide {
		private static readonly String AppDataFileName = "GlobalGuide";
		////////////////////////////////////////////////////////////////////////////////
		////////////////////////////////////////////////////////////////////////////////
		////////////////////////////////////////////////////////////////////////////////
		internal static void OnAdIsInitialized(NinjaTrader.Indicator.AuctionDashboard ad) {
			handleBackFillOnInitialized(ad);
		}
		private static void handleBackFillOnInitialized(NinjaTrader.Indicator.AuctionDashboard ad) {
			////////////////////////////////////////////////////////////////////////////////
			// BackFillToolTip
			int errorCode;
			int bfShowCount = 0;
			string s = AdPlatformHub.ReadPersistedDictionaryValue(AdGlobalGuide.AppDataFileName, "GlobalGuide_BackFill_ToolTip", out errorCode);
			// A failed read, a missing value or unparsable text all leave the count at 0.
			if (errorCode == 0 && s != null && !Int32.TryParse(s, out bfShowCount)) bfShowCount = 0;
			if (bfShowCount < 3) {
				// It is declared as null first so that the lambda can refer to itself and
				// unsubscribe.
				EventHandler<AdEventArgs> firstRTPlotHandler = null;
				firstRTPlotHandler = (sender, e) => {
					if (e.State != AdEventArgsState.FirstRealTimePlot) return;
					// Removing the handler first makes it run once per initialization, and the
					// count is persisted before the tooltip is shown.
					ad.AdEvents.AdEvent -= firstRTPlotHandler;
					bfShowCount++;
					AdPlatformHub.PersistDictionaryValue(AppDataFileName, "GlobalGuide_BackFill_ToolTip", bfShowCount.ToString(), out errorCode);
					// The text depends on the connection: live and connected, live but not
					// connected, replay, or unknown.
					ad.AdEvents.TypedStateTimers.InvokeAndDisposeOnUi<object>(
						3000,
						null,
						f => ad.AdHelp.ShowToolTip(
							new Point(ad.AdToolStripHelper.GetAdToolStripDropDownButton().Bounds.Left + ad.AdToolStripHelper.GetAdToolStripDropDownButton().Bounds.Width / 2, ad.AdToolStripHelper.GetAdToolStripDropDownButton().Bounds.Bottom),
							AdResources.GlobalGuide_BackFill_ToolTip_Title,
							BarsUtil.IsProviderLive(ad.AdBars) ? (BarsUtil.IsConnectionConnected(ad.AdBars) ? AdResources.GlobalGuide_BackFill_ToolTip_LiveConnected_Text : AdResources.GlobalGuide_BackFill_ToolTip_LiveNotConnected_Text) :
								BarsUtil.IsProviderReplay(ad.AdBars) ? AdResources.GlobalGuide_BackFill_ToolTip_Replay_Text :
								AdResources.GlobalGuide_BackFill_ToolTip_UnknownConnection_Text,
							15 * 1000,
							null,
							false
						)
					);
				};
				ad.AdEvents.AdEvent += firstRTPlotHandler;
			}
		}
	}
}
