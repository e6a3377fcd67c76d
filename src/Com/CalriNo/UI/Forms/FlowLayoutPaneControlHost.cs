/*
 * Wraps a new FlowLayoutPanel in a ToolStripControlHost so a flow layout can sit on a tool strip.
 */
using System.Windows.Forms;

namespace Com.CalriNo.UI.Forms {
	internal class FlowLayoutPaneControlHost : ToolStripControlHost {
		private System.ComponentModel.IContainer components;

		internal FlowLayoutPaneControlHost()
			: base(new FlowLayoutPanel()) {
			InitializeComponent();
		}
        public FlowLayoutPanel FlowLayoutPanel {
			// Returns the panel passed to the base constructor.
			get { return Control as FlowLayoutPanel; }
		}

		/// <summary>
		/// Disposes the designer container, then the hosted panel.
		/// </summary>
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
