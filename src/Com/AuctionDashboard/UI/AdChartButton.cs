/*
 * Draws an icon component as a clickable button with an outline and background, and forwards
 * clicks to a delegate supplied by the caller. A click counts as consumed only while a delegate is
 * set and it returns true. Disposal clears the delegate, so later clicks are not consumed. Context
 * menus open in a direction chosen from where the button sits: in the left strip, in the right
 * strip, or elsewhere relative to Args.Bounds.
 */
namespace Com.AuctionDashboard.UI {
	using System.Windows.Forms;
	using System.Drawing;


	internal class AdChartButton : AdChartIcon {
		private TryConsumeClickDelegate tryConsumeClickDelegate;


		/// <summary>
		/// Builds a button with no click delegate and no icons, so OnTryConsumeClick returns false
		/// unless a subclass overrides it.
		/// </summary>
		protected AdChartButton(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder, SizeF size) : base(ad, plotZOrder, size) {
			this.DrawOutline = true;
			this.DrawBackground = true;
		}

		internal AdChartButton(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder, SizeF size, TryConsumeClickDelegate tryConsumeClickDelegate, Image enabledIcon, Image disabledIcon, Image highlightedIcon) : base(ad, plotZOrder, size, enabledIcon, disabledIcon, highlightedIcon)  {
			this.tryConsumeClickDelegate = tryConsumeClickDelegate;

			this.DrawOutline = true;
			this.DrawBackground = true;
		}


		// ========================================================================================
		// Events


		internal delegate bool TryConsumeClickDelegate(AdEventManager.AdMouseEventArgs evt);


		protected override void OnDispose() {
			this.tryConsumeClickDelegate = null;
		}

		protected override bool OnTryConsumeClick(AdEventManager.AdMouseEventArgs evt) {
			return tryConsumeClickDelegate != null && this.tryConsumeClickDelegate(evt);
		}


		// ToolStripDropDownDirection lists which direction to drop the menu

		internal void PopupContextMenuStrip(ContextMenuStrip contextMenuStrip) {
			this.PopupContextMenuStrip(contextMenuStrip, this.getToolStripDropDownDirection());
		}

		internal void PopupContextMenuStrip(ContextMenuStrip contextMenuStrip, Point location) {
			this.PopupContextMenuStrip(contextMenuStrip, location, this.getToolStripDropDownDirection());
		}

		/// <summary>
		/// Left-strip buttons open Right when the strip is vertical and BelowRight otherwise, and
		/// right-strip buttons open Left. Any other button compares Args.Bounds.Y - Bounds.Y with
		/// Bounds.Bottom - Args.Bounds.Bottom, and the X and Right edges the same way; a tie falls
		/// to the Above and Left branches. Example: Args.Bounds Y=0, Bottom=500 and button Y=10,
		/// Bottom=30 give -10 &lt; -470, which is false, so the menu opens Above.
		/// </summary>
		private ToolStripDropDownDirection getToolStripDropDownDirection() {
			if (this.AdChartLayouManager.IsLeftButtonStripButton(this)) {
				if (this.AdChartLayouManager.LeftButtonStripOrientationIsVertical) {
					return ToolStripDropDownDirection.Right;
				} else {
					return ToolStripDropDownDirection.BelowRight;
				}
			} else if (this.AdChartLayouManager.IsRightButtonStripButton(this)) {
				return ToolStripDropDownDirection.Left;
			} else if (this.Args.Bounds.Y - this.Bounds.Y < this.Bounds.Bottom - this.Args.Bounds.Bottom) {
				if (this.Args.Bounds.X - this.Bounds.X < this.Bounds.Right - this.Args.Bounds.Right) {
					return ToolStripDropDownDirection.BelowRight;
				} else {
					return ToolStripDropDownDirection.BelowLeft;
				}
			} else {
				if (this.Args.Bounds.X - this.Bounds.X < this.Bounds.Right - this.Args.Bounds.Right) {
					return ToolStripDropDownDirection.AboveRight;
				} else {
					return ToolStripDropDownDirection.AboveLeft;
				}
			}
		}
	}
}
