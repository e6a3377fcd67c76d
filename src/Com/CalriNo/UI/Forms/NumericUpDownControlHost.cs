/*
 * Hosts a NumericUpDown on a tool strip and exposes its settings as read-only properties. The base
 * class calls OnSubscribeControlEvents and OnUnsubscribeControlEvents to attach and detach
 * OnScroll, which re-raises ValueChanged with the host as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Com.CalriNo.UI.Forms {
	internal class NumericUpDownControlHost : ToolStripControlHost {
		private System.ComponentModel.IContainer components;

		internal NumericUpDownControlHost()
			: base(new NumericUpDown()) {
				// This runs after base(...) has created the hosted NumericUpDown, so the property
				// cast is non-null here.
				NumericUpDown.AutoScaleMode = AutoScaleMode.Font;
			InitializeComponent();
		}
        public NumericUpDown NumericUpDown {
			get { return Control as NumericUpDown; }
		}
		/// <summary>
		/// These getters only read the control; to change values, go through the NumericUpDown
		/// property.
		/// </summary>
		public decimal Value { get { return NumericUpDown.Value; } }

		public decimal Minimum { get { return NumericUpDown.Minimum; } }

		public decimal Maximum { get { return NumericUpDown.Maximum; } }

		public decimal Increment { get { return NumericUpDown.Increment; } }

		public int DecimalPlaces { get { return NumericUpDown.DecimalPlaces; } }

		public bool ThousandsSeparator { get { return NumericUpDown.ThousandsSeparator; } }
		public event EventHandler ValueChanged;

		protected override void OnSubscribeControlEvents(Control control) {
			base.OnSubscribeControlEvents(control);

			// Add the event.
			((NumericUpDown)control).ValueChanged += new System.EventHandler(this.OnScroll);
		}

		/// <summary>
		/// Removing with a new delegate works because delegates compare by target and method.
		/// </summary>
		protected override void OnUnsubscribeControlEvents(Control control) {
			// Call the base so the base events are disconnected.
			base.OnUnsubscribeControlEvents(control);

			// Remove the event.
			((NumericUpDown)control).ValueChanged -= new System.EventHandler(this.OnScroll);
		}

		/// <summary>
		/// Handles both typed-in and arrow-button value changes.
		/// </summary>
		private void OnScroll(object sender, EventArgs e) {
			// When the NumericUpDown control raises the ValueChanged event, the
			// host raises its own ValueChanged event.
            if (ValueChanged != null) { ValueChanged(this, e); }
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
	}
}
