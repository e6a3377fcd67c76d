/*
 * Draws a volume profile for one set of sorted prices. For each price level in the visible range
 * it reads down, neutral, up and total volume from subclass overrides and draws horizontal
 * segments scaled against a shared scale volume, with an optional value-area band and
 * point-of-control highlight. PlotFor stores the price set and calls SetY, which runs
 * SetBoundsCore and recomputes the vertical extent from the highest and lowest prices, so it must
 * run before OnPlot. Settings are copied from AdProps in OnInitialize and refreshed by event
 * handlers, which OnDispose unsubscribes.
 */
namespace Com.AuctionDashboard.UI {
	using System;
	using System.Drawing;
	using System.Diagnostics.Contracts;
	using System.Windows.Forms;

	using Com.CalriNo.TickUpDownVolume;
	using Com.CalriNo.MarketData;


	internal abstract class AdProfileComponent<TSortedPrices, TPrice> : AbstractAdUiComponent where TSortedPrices : ISortedPrices<TPrice> where TPrice : IAtPriceObject {
		protected TPrice PriceData { get; private set; }

		/// <summary>
		/// A single rectangle is reused for every segment. Its Height is set once per plot, and X,
		/// Y and Width are rewritten for each price and segment.
		/// </summary>
		private RectangleF segmentRect = new RectangleF(0, 0, 0, 0);
		protected RectangleF SegmentRect { get { return this.segmentRect; } }


		/// <summary>
		/// The per-price values below are only meaningful inside the OnPlot loop, where they are
		/// set before the segments and OnPriceLoop use them.
		/// </summary>
		protected float PriceCenterY { get; private set; }

		protected float DownVolume { get; private set; }
		protected float NeutralVolume { get; private set; }
		protected float UpVolume { get; private set; }
		protected float TotalVolume { get; private set; }
		protected float PriceScaleVolume { get; private set; }

		protected bool DrawValueAreaHighLow { get; set; }
		protected bool DrawPocPrice  { get; set; }
		protected bool DrawPocBright { get; set; }

		/// <summary>
		/// These are cached per plot. DrawProfileSegment() reads poc, vaHigh and vaLow only when
		/// the matching Draw flag is set, which is when OnPlot fills them.
		/// </summary>
		private bool draw;
		private double poc;
		private double vaHigh;
		private double vaLow;

		/// <summary>
		/// The default reports 0 for both, and OnPlot draws a value area only when both values are
		/// above 0.
		/// </summary>
		protected virtual void GetValueAreaHighLow(out double vaHigh, out double vaLow) {
			vaHigh = vaLow = 0D;
		}

		/// <summary>
		/// The default of 0 makes DrawPoc and OutlinePoc return without drawing.
		/// </summary>
		protected virtual double GetPoc() {
			return 0D;
		}

		protected float CenterX { get; private set; }
		protected float ProfileX { get; private set; }
		protected float ProfileWidth { get; private set; }
		protected float ProfileWidthHalf { get; private set; }
		/// <summary>
		/// The inset applies on each side horizontally and is added above and below the price
		/// extent vertically.
		/// </summary>
		private float profileInset = 2;


		protected abstract PriceMarkers PriceMarkers { get; }
		protected abstract long GetVolume(TickType tickType);
		protected abstract bool PriceDataHasFilteredVolume(TickType tickType);


		internal AdProfileComponent(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder) {
			// Both arrays are indexed 0 for unfiltered and 1 for filtered volume.
			this.PriceScaleVolumes     = new float[2];
			this.PriceScaleDownUpVolumes = new float[2];

			this.DrawProfile = true;

			this.profileInset = 2;

			// With the full double range as defaults, only Args.Min and Args.Max clip the plotted
			// prices.
			this.MinPlotPrice = double.MinValue;
			this.MaxPlotPrice = double.MaxValue;
		}

		protected override void OnInitialize() {
			// Runs SetBoundsCore. If SortedPrices is still unset, Y stays at Bounds.Y and the
			// height becomes 0.
			this.SetY(this.Bounds.Y);

			this.Filtered                  = AdProps.Filter.FilterOn;
			this.DeltaScaleShowPolicy      = AdProps.Deltas.DeltaScaleShowPolicy;
			this.ProfileSegmentsUseBuySellColors = AdProps.Chart.ProfileSegmentsUseBuySellColors;

			this.DrawBarProfilesHollow       = AdProps.Chart.DrawBarProfilesHollow;
			this.DrawBackgroundProfilesHollow = AdProps.Chart.DrawBackgroundProfilesHollow;

			AdEvents.FilterEvent += this.HandleAdFilterEvent;
			AdEvents.DeltasEvent += this.HandleAdDeltasEvent;
			AdEvents.ChartEvent  += this.HandleAdChartEvent;
		}

		protected override void OnDispose() {
			// Detaching here means later events no longer reach a disposed component.
			AdEvents.FilterEvent -= this.HandleAdFilterEvent;
			AdEvents.DeltasEvent -= this.HandleAdDeltasEvent;
			AdEvents.ChartEvent  -= this.HandleAdChartEvent;

			this.SortedPrices = default(TSortedPrices);
			this.PriceData    = default(TPrice);
		}

		protected virtual void HandleAdFilterEvent(object sender, AdFilterEventArgs e) {
			if (e.State == AdFilterEventArgsState.FilterChanged) {
				this.Filtered = AdProps.Filter.FilterOn;
			}
		}

		protected virtual void HandleAdDeltasEvent(object sender, AdDeltasEventArgs e) {
			if (e.State == AdDeltasEventArgsState.DeltaDisplayChanged) {
				this.DeltaScaleShowPolicy = AdProps.Deltas.DeltaScaleShowPolicy;
			}
		}

		protected virtual void HandleAdChartEvent(object sender, AdChartEventArgs e) {
			if (e.State == AdChartEventArgsState.VolumeProfileSettingsChanged) {
				this.ProfileSegmentsUseBuySellColors = AdProps.Chart.ProfileSegmentsUseBuySellColors;

				this.DrawBarProfilesHollow       = AdProps.Chart.DrawBarProfilesHollow;
				this.DrawBackgroundProfilesHollow = AdProps.Chart.DrawBackgroundProfilesHollow;
			}
		}

		/// <summary>
		/// Any y and height passed in are replaced by the values from computeHighLow. The Y and
		/// Height flags are added so the base applies them even when the caller set neither.
		/// </summary>
		protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified) {
			this.CenterX = x + width*0.5f;

			this.setProfileCoordinates(x, width);
			this.computeHighLow(out y, out height);

			base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.Y | BoundsSpecified.Height);
		}

		/// <summary>
		/// Example: x=100, width=40, inset 2 give ProfileX 102, ProfileWidth 36 and a half width of
		/// 18. A width of 3 clamps ProfileWidth to 0.
		/// </summary>
		private void setProfileCoordinates(float x, float width) {
			this.ProfileX = x + this.profileInset;
			this.ProfileWidth = Math.Max(0, width - this.profileInset*2);
			this.ProfileWidthHalf = this.ProfileWidth*0.5f;
		}

		/// <summary>
		/// The extent covers half a tick beyond the highest and lowest prices plus the inset.
		/// Example: Y(high)=100, Y(low)=160, PixPerTickHalf=5, inset 2 give y=93 and
		/// height=167-93=74. With no prices, the height is 0.
		/// </summary>
		private void computeHighLow(out float y, out float height) {
			double high;
			double low;

			if (this.GetHighLow(out high, out low)) {
				y = this.AdChartControl.GetYByValue(this.AdBars, high) - this.Args.PixPerTickHalf - this.profileInset;
				height = this.AdChartControl.GetYByValue(this.AdBars, low) + this.Args.PixPerTickHalf + this.profileInset - y;
			} else {
				y = this.Bounds.Y;
				height = 0;
			}
		}

		protected virtual bool GetHighLow(out double high, out double low) {
			// Count, Highest and Lowest are read under the market data tree lock. A null or empty
			// set returns false, with high=MinValue and low=MaxValue.
			lock (this.Ad.AdMarketData.MarketDataTreeLock) {
				if (this.SortedPrices != null && this.SortedPrices.Count > 0) {
					high = this.SortedPrices.Highest.Price;
					low  = this.SortedPrices.Lowest.Price;

					return true;
				}
			}
			high = double.MinValue;
			low  = double.MaxValue;

			return false;
		}

		/// <summary>
		/// Re-applying the current height runs SetBoundsCore, which recomputes the extent from the
		/// current prices.
		/// </summary>
		internal void UpdateHeight() {
			this.SetHeight(this.Bounds.Height);
		}

		internal TSortedPrices SortedPrices { get; private set;	}

		internal float[] PriceScaleVolumes     { get; set; }
		internal float[] PriceScaleDownUpVolumes { get; set; }

		internal float ProfileInset {
			get { return this.profileInset; }
			set {
				// A negative inset throws. A change recomputes only the horizontal profile
				// coordinates; the vertical extent updates on the next SetBoundsCore.
				if (value < 0) throw new System.ArgumentOutOfRangeException("ProfileInset", this.ProfileInset, "AdProfileComponent.ProfileInset: ProfileInset must be >= 0.");

				if (this.profileInset != value) {
					this.profileInset = value;
					this.setProfileCoordinates(this.Bounds.X, this.Bounds.Width);
				}
			}
		}

		internal bool   Filtered              { get; set; }
		internal bool   DrawProfile           { get; set; }
		internal int      ProfileStyle          { get; set; }
		internal bool   ProfileSegmentsUseBuySellColors { get; set; }
		internal bool   ReverseBuySellColors     { get; set; }

		internal bool   DrawBarProfilesHollow       { get; set; }
		internal bool   DrawBackgroundProfilesHollow { get; set; }

		internal bool   UseAlpha { get; set; }


		internal int    DeltaScaleShowPolicy { get; set; }

		internal double MinPlotPrice { get; set; }
		internal double MaxPlotPrice { get; set; }


		// ========================================================================================
		// Plot

		internal virtual void PlotFor(TSortedPrices sortedPrices) {
			// SetY with the unchanged Y still recomputes the bounds for the new price set.
			this.SortedPrices = sortedPrices;

			this.SetY(this.Bounds.Y);
		}

		/// <summary>
		/// Called once per price after its segments, while PriceData, the volumes and PriceCenterY
		/// are current.
		/// </summary>
		protected virtual void OnPriceLoop() {}

		protected override void OnPlot() {
			// With no prices, nothing is drawn, not even the value area or POC.
			if (this.SortedPrices != null && this.SortedPrices.Count != 0) {
				this.segmentRect.Height = this.Args.PriceRectHeight;

				// Style 2 (centered down/up) scales against PriceScaleDownUpVolumes, and the other
				// styles against PriceScaleVolumes. The Filtered flag picks the element.
				this.PriceScaleVolume = this.ProfileStyle == 2 ? this.PriceScaleDownUpVolumes[this.Filtered ? 1 : 0] :this.PriceScaleVolumes[this.Filtered ? 1 : 0];

				// Requiring a positive scale volume keeps the width divisions below from dividing
				// by zero. The loop still runs when draw is false, so OnPriceLoop sees every
				// price.
				this.draw = this.DrawProfile && this.PriceScaleVolume > 0 && this.Bounds.Width >= AdPlots.LimitedTextWidth;

				// Get VA and POC.
				if (this.DrawValueAreaHighLow) {
					this.GetValueAreaHighLow(out this.vaHigh, out this.vaLow);

					// Draw value area.
					if (this.ProfileStyle != 3) {
						// The band runs from half a row above vaHigh to half a row below vaLow,
						// plus 1 pixel. It is skipped for style 3 and when either bound is 0.
						if (this.ProfileWidth >= 1 && this.vaHigh > 0 && this.vaLow > 0) {
							float y = this.AdChartControl.GetYByValue(this.AdBars, this.vaHigh) - this.Args.PriceRectHeightHalf;
							this.DrawValueArea(this.ProfileX, y, this.ProfileWidth, this.AdChartControl.GetYByValue(this.AdBars, this.vaLow) + this.Args.PriceRectHeightHalf - y + 1);
						}
					}
				}

				// Draw POC.
				if (this.DrawPocPrice) {
					this.poc = this.GetPoc();
					// With alpha, the POC fill is drawn before the segments, so they paint over
					// it. Without alpha it is drawn after the loop.
					if (this.UseAlpha && this.ProfileStyle != 3 && (this.DrawPocBright || this.Bounds.Width < AdPlots.MinTextWidth)) {
						this.DrawPoc(this.poc);
					}
				}

				// In style 3 every segment starts at ProfileX, so X is set once here.
				if (this.ProfileStyle == 3) {
					this.segmentRect.X = this.ProfileX;
				}
				// Prices are limited to between max(MinPlotPrice, Args.Min) and min(MaxPlotPrice,
				// Args.Max).
				foreach (var priceData in Com.CalriNo.Util.CollectionsUtil.ToIEnumerable(this.SortedPrices.GetRangeEnumerator(Math.Max(this.MinPlotPrice, this.Args.Min), Math.Min(this.MaxPlotPrice, this.Args.Max)))) {
					this.PriceData = priceData;

					this.DownVolume    = this.GetVolume(TickType.Down);
					this.NeutralVolume = this.GetVolume(TickType.Neutral);
					this.UpVolume      = this.GetVolume(TickType.Up);
					this.TotalVolume   = this.GetVolume(TickType.Total);

					this.PriceCenterY  = this.AdChartControl.GetYByValue(this.AdBars, this.PriceData.Price);
					this.segmentRect.Y = this.PriceCenterY - this.Args.PriceRectHeightHalf;
					if (this.draw) {
						// Styles 0 and 1 stack the segments left to right: down, then neutral,
						// then up. Style 1 with buy/sell colors instead puts the smaller of down
						// and up first and the larger second, colored by side. Example:
						// ProfileWidth 100, scale 50, down 10, up 30 give a first width of 20
						// colored Down and a second of 98*30/50=58.8 colored Up. Swapping the two
						// volumes keeps those widths but colors the first Up and the second Down.
						if (this.ProfileStyle < 2) {
							this.segmentRect.X     = this.ProfileX;

							this.segmentRect.Width = this.ProfileWidth * ((this.ProfileStyle != 1 || !this.ProfileSegmentsUseBuySellColors  ? this.DownVolume : Math.Min(this.DownVolume, this.UpVolume))/this.PriceScaleVolume);
							if (this.segmentRect.Width > 0) {
								this.DrawProfileSegment(0, (this.ProfileStyle != 1 || !this.ProfileSegmentsUseBuySellColors || this.DownVolume <= this.UpVolume) ? TickType.Down : TickType.Up);
							}

							// The next segment starts at the right edge of the previous one, even
							// when its width was 0.
							this.segmentRect.X = this.segmentRect.Right;
							if (this.NeutralVolume > 0) {
								this.segmentRect.Width = (this.ProfileWidth - 2) * (this.NeutralVolume/this.PriceScaleVolume);
								this.DrawProfileSegment(1, TickType.Neutral);

								this.segmentRect.X = this.segmentRect.Right;
							}

							this.segmentRect.Width = (this.ProfileWidth - 2)*((this.ProfileStyle != 1 || !this.ProfileSegmentsUseBuySellColors ? this.UpVolume : Math.Max(this.DownVolume, this.UpVolume))/this.PriceScaleVolume);
							if (this.segmentRect.Width > 0) {
								this.DrawProfileSegment(2, (this.ProfileStyle != 1 || !this.ProfileSegmentsUseBuySellColors || this.DownVolume <= this.UpVolume) ? TickType.Up : TickType.Down);
							}
						} else if (this.ProfileStyle == 2) {
							this.segmentRect.Width = this.ProfileWidthHalf * (this.DownVolume/this.PriceScaleVolume);
							if (this.segmentRect.Width > 0) {
								this.segmentRect.X = this.CenterX - this.segmentRect.Width;
								this.DrawProfileSegment(0, TickType.Down);
							}

							this.segmentRect.Width = this.ProfileWidthHalf*(this.UpVolume/this.PriceScaleVolume);
							if (this.segmentRect.Width > 0) {
								this.segmentRect.X = this.CenterX;
								this.DrawProfileSegment(2, TickType.Up);
							}
						} else {
							// Styles above 2 draw one total-volume bar. DrawProfileSegment() picks
							// its color from the POC and value area.
							this.segmentRect.Width = this.ProfileWidth*(this.TotalVolume/this.PriceScaleVolume);
							this.DrawProfileSegment();
						}
					}

					this.OnPriceLoop();
				}

				// After the loop, the POC outline is drawn on top of all segments.
				if (this.DrawPocPrice && this.ProfileStyle != 3) {
					if (!this.UseAlpha) {
						if (this.DrawPocBright || this.Bounds.Width < AdPlots.MinTextWidth) {
							this.DrawPoc(this.poc);
						}
					}
					this.OutlinePoc(this.poc);
				}
			}
		}

		protected virtual void DrawValueArea(float x, float y, float width, float height) {
			this.FillRect(x, y, width, height, AdPlots.VaBrush);
		}

		/// <summary>
		/// The fill starts half a row above the POC price and is at least MinPocHeight tall.
		/// </summary>
		protected void DrawPoc(double poc) {
			if (poc <= 0) return;

			this.FillGradientRect(this.ProfileX, this.AdChartControl.GetYByValue(this.AdBars, poc) - this.Args.PriceRectHeightHalf, this.ProfileWidth, Math.Max(this.Args.PriceRectHeight, AdPlots.MinPocHeight), AdPlots.PocAlphaLightBrush, AdPlots.PocAlphaXLightBrush);
		}

		protected void OutlinePoc(double poc) {
			if (poc <= 0) return;

			// When rows are thinner than MinPocHeight, the outline uses MinPocHeight centered on
			// the POC's y, with an inner rectangle drawn in PocAlphaPen.
			if (this.Args.PriceRectHeight < AdPlots.MinPocHeight) {
				this.DrawRectInset(this.ProfileX, this.AdChartControl.GetYByValue(this.AdBars, poc) - AdPlots.MinPocHeight*0.5f, this.ProfileWidth, AdPlots.MinPocHeight, AdPlots.PocPen);
				this.DrawRectInset(this.ProfileX + 1, this.AdChartControl.GetYByValue(this.AdBars, poc) - AdPlots.MinPocHeight*0.5f + 1, this.ProfileWidth - 2, AdPlots.MinPocHeight - 2, AdPlots.PocAlphaPen);
			} else {
				this.DrawRectInset(this.ProfileX, this.AdChartControl.GetYByValue(this.AdBars, poc) - this.Args.PriceRectHeightHalf, this.ProfileWidth, this.Args.PriceRectHeight, AdPlots.PocPen);
				this.DrawRectInset(this.ProfileX + 1, this.AdChartControl.GetYByValue(this.AdBars, poc) - this.Args.PriceRectHeightHalf + 1, this.ProfileWidth - 2, this.Args.PriceRectHeight - 2, AdPlots.PocPen);
			}
		}

		protected void DrawProfileSegment(int leftMiddleRight, TickType volumeType) {
			// Up volume is buy-colored and Down volume sell-colored unless ReverseBuySellColors
			// swaps them, and any other type is neutral. Alpha mode uses dimmer translucent colors
			// and can be hollow. Opaque mode is never hollow.
			if (this.ProfileSegmentsUseBuySellColors) {
				if ((this.ReverseBuySellColors ? volumeType == TickType.Down : volumeType == TickType.Up)) {
					if (this.UseAlpha) {
						this.drawSegment(AdPlots.BuyBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), AdPlots.BuyPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium), this.DrawBarProfilesHollow);
					} else {
						this.drawSegment(AdPlots.BuyBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Opaque), AdPlots.BuyPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), false);
					}
				} else if ((this.ReverseBuySellColors ? volumeType == TickType.Up : volumeType == TickType.Down)) {
					if (this.UseAlpha) {
						this.drawSegment(AdPlots.SellBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), AdPlots.SellPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium), this.DrawBarProfilesHollow);
					} else {
						this.drawSegment(AdPlots.SellBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Opaque), AdPlots.SellPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), false);
					}
				} else {
					if (this.UseAlpha) {
						this.drawSegment(AdPlots.NeutralBrush(AdPlotElements.Brightness.Dim, AdPlotElements.Alpha.Medium), AdPlots.NeutralPen(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium), this.DrawBarProfilesHollow);
					} else {
						this.drawSegment(AdPlots.NeutralBrush(AdPlotElements.Brightness.MediumBright, AdPlotElements.Alpha.Opaque), AdPlots.NeutralPen(AdPlotElements.Brightness.Bright, AdPlotElements.Alpha.Opaque), false);
					}
				}
			} else {
				if (this.UseAlpha) {
					this.drawSegment(AdPlots.ProfileBrush, AdPlots.ProfilePen, this.DrawBarProfilesHollow);
				} else {
					this.drawSegment(AdPlots.ProfileBrightBrush, AdPlots.ProfileBrightPen, false);
				}
			}
		}

		protected void DrawProfileSegment() {
			// The POC row takes priority over the value area, and the value-area test includes
			// both bounds.
			if (this.DrawPocPrice && this.PriceData.Price == this.poc) {
				this.drawSegment(this.DrawBackgroundProfilesHollow ? AdPlots.ProfilePocHintAlphaBrush : AdPlots.ProfilePocAlphaBrush, AdPlots.ProfilePocAlphaPen, false);
			} else if (this.DrawValueAreaHighLow && this.PriceData.Price <= this.vaHigh && this.PriceData.Price >= this.vaLow) {
				this.drawSegment(this.DrawBackgroundProfilesHollow ? AdPlots.ProfileBrightHintAlphaBrush : AdPlots.ProfileBrightAlphaBrush, AdPlots.ProfileBrightAlphaPen, false);
			} else {
				this.drawSegment(this.DrawBackgroundProfilesHollow ? AdPlots.ProfileHintAlphaBrush : AdPlots.ProfileAlphaBrush, AdPlots.ProfileAlphaPen, false);
			}
		}

		private void drawSegment(SolidBrush brush, Pen pen, bool drawHollow) {
			// Rows 1 pixel tall or less become a single line along the segment's top edge.
			if (this.segmentRect.Height > 1) {
				if (drawHollow) {
					this.DrawRectInset(this.segmentRect, pen);
				} else {
					this.DrawFilledRectInset(this.segmentRect, brush, pen);
				}
			} else {
				this.Args.G.DrawLine(pen, this.segmentRect.X, this.segmentRect.Y, this.segmentRect.Right, this.segmentRect.Y);
			}
		}
	}
}
