/*
 * Wraps a TrackBar so it can sit on a ToolStrip. The properties pass straight through to the
 * hosted TrackBar. The host re-raises the TrackBar's Scroll as its own Scroll, with itself as
 * sender. The base class calls the subscribe and unsubscribe overrides with the hosted control,
 * which keeps that forwarding tied to it.
 */
using System;
using System.Windows.Forms;

namespace Com.CalriNo.UI.Forms {
	internal class TrackBarToolStripControlHost : ToolStripControlHost {
		internal TrackBarToolStripControlHost()
			: base(new TrackBar()) {
		}
		public TrackBar TrackBar {
			get { return Control as TrackBar; }
		}
		/// <summary>
		/// TrackBar throws when Value is set outside Minimum..Maximum, so set the range before the
		/// value.
		/// </summary>
		public int Value { get { return TrackBar.Value; } set { TrackBar.Value = value; } }

		public int Minimum { get { return TrackBar.Minimum; } set { TrackBar.Minimum = value; } }

		public int Maximum { get { return TrackBar.Maximum; } set { TrackBar.Maximum = value; } }

		public int SmallChange { get { return TrackBar.SmallChange; } set { TrackBar.SmallChange = value; } }

		public int LargeChange { get { return TrackBar.LargeChange; } set { TrackBar.LargeChange = value; } }

		public int TickFrequency { get { return TrackBar.TickFrequency; } set { TrackBar.TickFrequency = value; } }

		public TickStyle TickStyle { get { return TrackBar.TickStyle; } set { TrackBar.TickStyle = value; } }

		public Orientation Orientation { get { return TrackBar.Orientation; } set { TrackBar.Orientation = value; } }
		public event EventHandler Scroll;

		protected override void OnSubscribeControlEvents(Control control) {
			base.OnSubscribeControlEvents(control);

			((TrackBar)control).Scroll += new System.EventHandler(this.OnScroll);
		}

		/// <summary>
		/// Removing with a newly built delegate works, because delegates for the same method and
		/// instance compare equal.
		/// </summary>
		protected override void OnUnsubscribeControlEvents(Control control) {
			base.OnUnsubscribeControlEvents(control);

			((TrackBar)control).Scroll -= new System.EventHandler(this.OnScroll);
		}

		private void OnScroll(object sender, EventArgs e) {
			// The host raises its own Scroll event when the TrackBar scrolls.
			if (Scroll != null) { Scroll(this, e); }
		}
	}
}
