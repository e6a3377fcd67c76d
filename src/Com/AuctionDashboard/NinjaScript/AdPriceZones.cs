/*
 * Lets NinjaScript callers draw price zones on the chart and read the current transition zone.
 * Adding a zone asks the dashboard's UI zone layer for an id and wraps it in a PriceZone handle;
 * the handle keeps its own copy of price, bar range, color and style, and each setter that changes
 * a value sends the full state back to the UI under that id. Transition zones are read from the
 * market data under its tree lock and copied into a TransitionZone snapshot.
 */
#region Using declarations
using System.Drawing;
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
using Com.AuctionDashboard.CalriNo.Util;
using Com.AuctionDashboard.Strategies;
using Com.AuctionDashboard.Strategies.MarketSetup;
using Com.AuctionDashboard.UI;
using System.ComponentModel.Design;
using Com.AuctionDashboard.MarketData;
using Com.CalriNo.MarketData.MarketDataManager;
using System.Runtime.CompilerServices;
#endregion
namespace Com.AuctionDashboard.NinjaScript
{
	internal class AdPriceZones : AbstractAdComponent, IAdPriceZones
	{

		#region Private

		/// <summary>
		/// Narrow and Flat map directly; every other value, including NarrowWithDashedOutline and
		/// any unnamed cast value, becomes NarrowWithDashedOutline.
		/// </summary>
		static Com.AuctionDashboard.UI.AdPriceZones.PriceZoneStyle GetAdPriceZoneStyle(PriceZoneStyle priceZoneStyle)
		{
			switch(priceZoneStyle)
			{
				case PriceZoneStyle.Narrow:
					return UI.AdPriceZones.PriceZoneStyle.Narrow;
				case PriceZoneStyle.Flat:
					return UI.AdPriceZones.PriceZoneStyle.Flat;
				default:
					return UI.AdPriceZones.PriceZoneStyle.NarrowWithDashedOutline;
			}
		}

		/// <summary>
		/// Read from the indicator on each access and may be null, which TryAddPriceZone checks
		/// before use.
		/// </summary>
		UI.AdPriceZones AdPZ { get { return Ad.AdPriceZones; } }
		#endregion

		#region constructor, destructor, resetter, accessors
		internal AdPriceZones(NinjaTrader.Indicator.AuctionDashboard ad) :
			base(ad)
		{
		}
		#endregion

		#region Public

		/// <summary>
		/// Returns null for a headless instance or when there is no UI zone layer, so callers must
		/// handle null. Otherwise the id returned by AddPriceZone becomes the handle's GUID.
		/// </summary>
		public IAdPriceZone TryAddPriceZone(double price, int startBarIndex, int endBarIndex, Color color, PriceZoneStyle priceZoneStyle)
		{
			if (!Ad.AdIsHeadlessInstance && AdPZ != null)
			{
				int rectId = AdPZ.AddPriceZone(price, startBarIndex, endBarIndex, color, GetAdPriceZoneStyle(priceZoneStyle), false);
				return new PriceZone(this, rectId, price, startBarIndex, endBarIndex, color, priceZoneStyle);
			}
			return null;
		}

		public IAdTransitionZone GetCurrentTransitionZone()
		{
			TrueAuctionDeltaStrategy.ITransitionZone tz;
			// The lookup and the copy both happen inside the lock, so the zone's prices and
			// predicate are read together; the returned object does not follow later changes.
			lock (Ad.AdMarketData.MarketDataTreeLock)
			{
				tz = Ad.AdMarketData.TrueAuctionDeltaStrategy.GetCurrenTransitionZone(Ad.AdMarketData.SessionData);
				return tz == null ? null : new TransitionZone(tz);
			}
		}

		private class PriceZone : IAdPriceZone
		{
			internal PriceZone(AdPriceZones adPriceZones, int adGuid, double price, int startBarIndex, int endBarIndex, Color color, PriceZoneStyle priceZoneStyle)
			{
				AdPriceZones = adPriceZones;
				this.price = price;
				this.startBarIndex = startBarIndex;
				this.endBarIndex = endBarIndex;
				this.color = color;
				this.priceZoneStyle = priceZoneStyle;
				GUID = adGuid;
			}

			#region private
			AdPriceZones AdPriceZones;

			/// <summary>
			/// Sends the whole current state rather than only the changed field, so every setter
			/// goes through here; nothing is sent once the zone is deleted.
			/// </summary>
			private void changePriceZone()
			{
				if (!isDeleted)
					AdPriceZones.AdPZ.ChangePriceZone(GUID, price, startBarIndex, endBarIndex, color, GetAdPriceZoneStyle(priceZoneStyle),false);
			}

			private double price;
			private int startBarIndex;
			private int endBarIndex;
			private Color color;
			private PriceZoneStyle priceZoneStyle;

			#endregion


			#region IAdPriceZone members

			/// <summary>
			/// The flag is set first so later setter calls stop reaching the UI; calling this twice
			/// sends RemovePriceZone twice with the same id.
			/// </summary>
			public void DeleteThisZone()
			{
				isDeleted = true;
				AdPriceZones.AdPZ.RemovePriceZone(GUID);
			}
			bool isDeleted;
			public double Price {
				get { return price; }
				set
				{
					// An unchanged value makes no UI call. After deletion the stored value still
					// changes and the getter returns it, but the chart does not.
					if (price == value)
						return;
					price = value;
					changePriceZone();
				}
			}

			public int StartBarIndex {
				get { return startBarIndex; }
				set
				{
					if (startBarIndex == value)
						return;
					startBarIndex = value;
					changePriceZone();
				}
			}

			public int EndBarIndex {
				get { return endBarIndex; }
				set
				{
					if (endBarIndex == value)
						return;
					endBarIndex = value;
					changePriceZone();
				}
			}

			public Color Color {
				get { return color; }
				set
				{
					if (color == value)
						return;
					color = value;
					changePriceZone();
				}
			}

			public PriceZoneStyle PriceZoneStyle {
				get { return priceZoneStyle; }
				set
				{
					if (priceZoneStyle == value)
						return;
					priceZoneStyle = value;
					changePriceZone();
				}
			}

			/// <summary>
			/// The int id returned by the UI layer's AddPriceZone, used for every change and
			/// removal.
			/// </summary>
			public int GUID { get; private set; }

			#endregion
		}

		#endregion

		#region TransitionZone

		private class TransitionZone : IAdTransitionZone
		{
			internal TransitionZone(TrueAuctionDeltaStrategy.ITransitionZone iTransitionZone)
			{
				StartBarId = iTransitionZone.StartBarId;
				HighPrice = iTransitionZone.HighPrice;
				MidPrice = iTransitionZone.MidPrice;
				LowPrice = iTransitionZone.LowPrice;
				// Any predicate other than Unknown, UserAddedZone or CumDeltaZeroCross is reported
				// as CumVolumeParamExceeded.
				NewTranzitionZonePredicate = iTransitionZone.NewZonePredicate == TrueAuctionDeltaStrategy.NewZonePredicate.Unknown ? NinjaScript.NewTranzitionZonePredicate.Unknown :
					iTransitionZone.NewZonePredicate == TrueAuctionDeltaStrategy.NewZonePredicate.UserAddedZone ? NinjaScript.NewTranzitionZonePredicate.UserAddedZone :
					iTransitionZone.NewZonePredicate == TrueAuctionDeltaStrategy.NewZonePredicate.CumDeltaZeroCross ? NinjaScript.NewTranzitionZonePredicate.CumDeltaZeroCross :
					NinjaScript.NewTranzitionZonePredicate.CumVolumeParamExceeded;
			}

			public int StartBarId { get; private set; }
			public double HighPrice { get; private set; }
			public double MidPrice { get; private set; }
			public double LowPrice { get; private set; }
			public NewTranzitionZonePredicate NewTranzitionZonePredicate { get; private set; }
		}

		#endregion

	}
}
