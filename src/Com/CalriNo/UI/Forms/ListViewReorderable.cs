/*
 * Lets the selected rows be dragged onto another row to move them there. A drag starts only when
 * AllowRowReorder is set, and it carries a fixed marker string as text. Enter, over and drop
 * accept only data whose text equals that marker. Dropping on empty space or on a selected row
 * moves nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Com.CalriNo.UI.Forms {
	/// <summary>
	/// A ListView whose rows the user can reorder by dragging them.
	/// </summary>
	internal class ListViewReorderable : ListView {
		private const string ReorderData = "ListViewReorderable.Reorder";

		public bool AllowRowReorder { get; set; }

		protected override void OnItemDrag(ItemDragEventArgs e) {
			base.OnItemDrag(e);
			if (AllowRowReorder)
				DoDragDrop(ReorderData, DragDropEffects.Move);
		}

		protected override void OnDragEnter(DragEventArgs e) {
			base.OnDragEnter(e);
			e.Effect = isReorder(e) ? DragDropEffects.Move : DragDropEffects.None;
		}

		protected override void OnDragOver(DragEventArgs e) {
			base.OnDragOver(e);
			e.Effect = isReorder(e) ? DragDropEffects.Move : DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs e) {
			if (isReorder(e) && SelectedItems.Count > 0) {
				Point p = PointToClient(new Point(e.X, e.Y));
				ListViewItem target = GetItemAt(p.X, p.Y);
				if (target != null && !target.Selected) {
					// below compares the target with the first selected row before anything is
					// removed. Example: rows A B C D with A dropped on C give below true. After
					// removing A, C has index 1, so A is inserted at 2, giving B C A D.
					bool below = target.Index > SelectedItems[0].Index;
					var moved = new List<ListViewItem>();
					foreach (ListViewItem item in SelectedItems)
						moved.Add(item);
					foreach (ListViewItem item in moved)
						Items.Remove(item);
					int index = target.Index + (below ? 1 : 0);
					foreach (ListViewItem item in moved)
						Items.Insert(index++, item);
				}
			}
			base.OnDragDrop(e);
		}

		private bool isReorder(DragEventArgs e) {
			return AllowRowReorder && e.Data.GetDataPresent(DataFormats.Text) && (string)e.Data.GetData(DataFormats.Text) == ReorderData;
		}
	}
}
