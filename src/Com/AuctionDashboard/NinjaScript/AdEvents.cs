/*
 * Event argument types that copy values out of market-data events into read-only public
 * properties, so subscribers get values fixed at construction instead of the source events. Each
 * passes a creation time to its base: the source event's CreatedAt, or the local clock for
 * back-fill completion.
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
using Com.AuctionDashboard.CalriNo.Util;
using Com.CalriNo.MarketData.MarketDataManager;
using System.ComponentModel.Design;
using Com.AuctionDashboard.Strategies.MarketSetup;
using Com.CalriNo.MarketData.LiiPriceLadder;
#endregion
namespace Com.AuctionDashboard.NinjaScript
{
	public class AdIaHighDeltaChangedEventArgs : AuctionDashboardEventArgs
	{

		internal AdIaHighDeltaChangedEventArgs(MarketDataManager.TrappedChangedEventArgs evt) :
			base(evt.CreatedAt)
		{
			Price = evt.Price;
			WasBid = evt.MarketDataType == MarketDataType.Bid;
			// IsTrapped receives the negation of WasBid: false for a bid event and true for any
			// other side.
			IsHighDelta = evt.IsTrapped(WasBid ? false : true);
		}
		public double Price { get; private set; }
		public bool WasBid { get; private set; }
		public bool IsHighDelta { get; private set; }

	}

	public class AdLiiLargeAddRemoveEventArgs : AuctionDashboardEventArgs
	{
		internal AdLiiLargeAddRemoveEventArgs(HighVolumeChangeEventArgs evt) :
			base(evt.CreatedAt)
		{
			Price = evt.Price;
			WasBid = evt.MarketDataType == MarketDataType.Bid;
			// Volume(false) and Volume(true) give the unfiltered and the filtered amount; both are
			// kept so subscribers can compare them.
			Volume = evt.Volume(false);
			FilteredVolume = evt.Volume(true);
			LastVolumeChange = evt.LastVolumeChange;
			MaxVolumeSinceLiftLower = evt.MaxVolumeSinceLiftLower;
		}
		public double Price { get; private set; }
		public bool WasBid { get; private set; }
		public long Volume { get; private set; }
		public long FilteredVolume { get; private set; }
		public long LastVolumeChange { get; private set; }
		public long MaxVolumeSinceLiftLower { get; private set; }

	}

	public class AdBackFillCompleteEventArgs : AuctionDashboardEventArgs
	{
		/// <summary>
		/// DateTime.Now is local time when the arguments are built, which for AdBackFill is when
		/// the posted handler runs on the main thread, not when the hub changed state.
		/// </summary>
		internal AdBackFillCompleteEventArgs(BackFillType backFillType) : base(DateTime.Now)
		{
			BackFillType = backFillType;
		}
		public BackFillType BackFillType { get; private set; }
	}
}
