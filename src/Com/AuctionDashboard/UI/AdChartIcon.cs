namespace Com.AuctionDashboard.UI {
	using System.Drawing;


	internal class AdChartIcon : AbstractAdUiComponent {
		private Image adEnabledIcon;
		private Image adDisabledIcon;
		private Image adHighlightedIcon;

		/// <summary>
		/// When drawing, X and Y are added to the Bounds position and Width and Height to its size,
		/// so negative sizes shrink the icon. The constructor replaces this default with a
		/// one-pixel gap inside the border.
		/// </summary>
		private RectangleF iconInsets = new RectangleF(1, 1, -1, -1);


		protected AdChartIcon(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder, SizeF size) : base(ad, plotZOrder) {
			this.SetSize(size);

			// -2 to add gap between border and icon.
			this.iconInsets = new RectangleF(1, 1, -2, -2);
		}

		internal AdChartIcon(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder, SizeF size, Image enabledIcon, Image disabledIcon, Image highlightedIcon) : this(ad, plotZOrder, size)  {
			this.adEnabledIcon = enabledIcon;
			this.adDisabledIcon = disabledIcon;
			this.adHighlightedIcon = highlightedIcon;

			// The chained constructor has already called SetSize, and the inset calculation reads
			// Bounds.
			this.setIconInsetsFromEnabledIcon();
		}


		protected override void OnDispose() {
			this.adEnabledIcon = null;
			this.adDisabledIcon = null;
			this.adHighlightedIcon = null;
		}

		/// <summary>
		/// Requires a non-null enabled icon. Example: scaled width 20 and icon width 14 give
		/// diffSizeX 4, so X is 3 and Width is -6, leaving 3 on each side. A gap below 2 shifts the
		/// icon by one pixel instead of halving the gap.
		/// </summary>
		private void setIconInsetsFromEnabledIcon() {
			var parentSize = AdPlots.GetNativeScaledSize(this.Bounds.Size);
			var iconSize = (SizeF)this.adEnabledIcon.Size;

			// Horizontal
			float diffSizeX = parentSize.Width - 2 - iconSize.Width;
			if (diffSizeX <= 0) {
				// Icon is too slim. Just fit icon in to border.
				this.iconInsets.X = 1;
				this.iconInsets.Width = -2;
			} else if (diffSizeX >= 2) {
				// Center icon.
				this.iconInsets.X = diffSizeX*0.5f + 1;
				this.iconInsets.Width = -(diffSizeX + 2);
			} else if (diffSizeX >= 1) {
				// Icon is one too big. Show more of the right side (the border's left side).
				this.iconInsets.X = 2;
				this.iconInsets.Width = -(diffSizeX + 2);
			} else {
				// Icon is a bit too big. Show more of the left side (the border's right side).
				this.iconInsets.X = 1;
				this.iconInsets.Width = -(diffSizeX + 2);
			}

			// Vertical
			float diffSizeY = parentSize.Height - 2 - iconSize.Height;
			if (diffSizeY <= 0) {
				// Icon is too short or flat. Just fit icon in to border.
				this.iconInsets.Y = 1;
				this.iconInsets.Height = -2;
			} else if (diffSizeY >= 2) {
				// Center icon.
				this.iconInsets.Y = diffSizeY*0.5f + 1;
				this.iconInsets.Height = -(diffSizeY + 2);
			} else if (diffSizeY >= 1) {
				// Icon is one too big. Show more of the bottom.
				this.iconInsets.Y = 2;
				this.iconInsets.Height = -(diffSizeY + 2);
			} else {
				// Icon is a bit too big. Show more of the top.
				this.iconInsets.Y = 1;
				this.iconInsets.Height = -(diffSizeY + 2);
			}
		}


		internal bool Highlighted { get; set; }

		internal RectangleF IconInsets {
			get { return this.iconInsets; }
			set { this.iconInsets = value; }
		}

		/// <summary>
		/// With setInsets false the old insets stay, even if the new icons differ in size.
		/// </summary>
		internal void SetIcons(Image enabledIcon, Image disabledIcon, Image highlightedIcon, bool setInsets) {
			this.adEnabledIcon = enabledIcon;
			this.adDisabledIcon = disabledIcon;
			this.adHighlightedIcon = highlightedIcon;

			if (setInsets) {
				this.setIconInsetsFromEnabledIcon();
			}
		}

		internal bool DrawOutline { get; set; }
		internal bool DrawBackground { get; set; }


		// ========================================================================================
		// Plot

		protected override void OnPlot() {
			// The frame is painted first so the icon lands on top of it.
			this.DrawOutlineRect();

			// When enabled, the highlighted icon is preferred; when disabled, the disabled one is.
			// Missing images fall back toward the enabled icon, and with none only the frame is
			// drawn.
			if (this.Enabled) {
				if (this.Highlighted && this.adHighlightedIcon != null) {
					this.DrawIcon(this.adHighlightedIcon);
				} else if (this.adEnabledIcon != null) {
					this.DrawIcon(this.adEnabledIcon);
				}
			} else {
				if (this.adDisabledIcon != null) {
					this.DrawIcon(this.adDisabledIcon);
				} else if (this.Highlighted && this.adHighlightedIcon != null) {
					this.DrawIcon(this.adHighlightedIcon);
				} else if (this.adEnabledIcon != null) {
					this.DrawIcon(this.adEnabledIcon);
				}
			}
		}

		protected virtual void DrawOutlineRect() {
			// Disabled controls ignore Highlighted. With both DrawOutline and DrawBackground
			// false, nothing is painted.
			if (this.Enabled) {
				if (this.Highlighted) {
					if (this.DrawOutline) {
						if (this.DrawBackground) {
							this.DrawGradientRectInset(this.Bounds, AdPlots.ButtonHighlightBrush, AdPlots.ButtonHighlightDimBrush, AdPlots.ControlBrightPen);
						} else {
							this.DrawRectInset(this.Bounds, AdPlots.ControlBrightPen);
						}
					} else if (this.DrawBackground) {
						this.FillGradientRect(this.Bounds, AdPlots.ButtonHighlightBrush, AdPlots.ButtonHighlightDimBrush);
					}
				} else {
					if (this.DrawOutline) {
						if (this.DrawBackground) {
							this.DrawFilledRectInset(this.Bounds, AdPlots.ControlBgBrush, AdPlots.ControlPen);
						} else {
							this.DrawRectInset(this.Bounds, AdPlots.ControlPen);
						}
					} else if (this.DrawBackground) {
						this.FillRect(this.Bounds, AdPlots.ControlBgBrush);
					}
				}
			} else {
				if (this.DrawOutline) {
					if (this.DrawBackground) {
						this.DrawFilledRectInset(this.Bounds, AdPlots.ControlBgDimBrush, AdPlots.ControlDimPen);
					} else {
						this.DrawRectInset(this.Bounds, AdPlots.ControlDimPen);
					}
				} else if (this.DrawBackground) {
					this.FillRect(this.Bounds, AdPlots.ControlBgDimBrush);
				}
			}
		}

		protected void DrawIcon(Image icon) {
			// Using + this.IconInsets.Width to make total width = Bounds.Width.
			// Using + this.IconInsets.Height to make total height = Bounds.Height.
			this.Args.G.DrawImage(icon, this.Bounds.X + this.IconInsets.X, this.Bounds.Y + this.IconInsets.Y, this.Bounds.Width + this.IconInsets.Width, this.Bounds.Height + this.IconInsets.Height);
		}
	}
}
