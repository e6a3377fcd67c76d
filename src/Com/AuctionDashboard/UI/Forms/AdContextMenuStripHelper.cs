using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Math = System.Math;

namespace Com.AuctionDashboard.UI.Forms
{
	/// <summary>
	/// Helper class for <see cref="ContextMenuStrip"/> components.
	/// </summary>
	internal class AdContextMenuStripHelper
	{
		/// <summary>Gets the foreground color of a label created by the
		/// <see cref="InsertHeaderLabel(string, ToolStripItemCollection)"/> method.</summary>
		private static Color HeaderLableForeColor
		{
			get
			{
				// Each ActiveCaption channel is halved with alpha 255, e.g. (100,180,210) gives
				// (50,90,105).
				return System.Drawing.Color.FromArgb(
					(int)Math.Round(0.5 * SystemColors.ActiveCaption.R),
					(int)Math.Round(0.5 * SystemColors.ActiveCaption.G),
					(int)Math.Round(0.5 * SystemColors.ActiveCaption.B));
			}
		}

		/// <summary>Inserts a header label with a separator line in the specified
		/// <see cref="ToolStripItemCollection"/>.</summary>
		/// <param name="text">The text of the header.</param>
		/// <param name="items">The <see cref="ToolStripItemCollection"/> that
		/// represents the items shown in the specified
		/// <see cref="ContextMenuStrip"/>.</param>
		internal static void InsertHeaderLabel(string text,
			ToolStripItemCollection items)
		{
			var label = new ToolStripLabel(text);
			label.ForeColor = HeaderLableForeColor;
			label.Font = new Font(label.Font, label.Font.Style | FontStyle.Bold);
			// Zero bottom spacing here and zero top spacing on the separator keep the header flush
			// against its line.
			label.Margin = new Padding(
				label.Margin.Left, label.Margin.Top, label.Margin.Right, 0);
			label.Padding = new Padding(
				label.Padding.Left, label.Padding.Top, label.Padding.Right, 0);
			label.TextAlign = ContentAlignment.MiddleCenter;
			items.Add(label);

			var separator = new ToolStripSeparator();
			separator.Margin = new Padding(
				separator.Margin.Left, 0,
				separator.Margin.Right, separator.Margin.Bottom);
			separator.Padding = new Padding(
				separator.Padding.Left, 0,
				separator.Padding.Right, separator.Padding.Bottom);
			items.Add(separator);
		}

		/// <summary>Returns a new <see cref="ToolStripLabel"/> which has
		/// the size of the larger of the specified text with the specified
		/// graphics.</summary>
		/// <param name="g">The graphics to be measured.</param>
		/// <param name="lines">The strings to be measured.</param>
		/// <returns>The measured label.</returns>
		internal static ToolStripLabel CreateSizedToolStripLabel(Graphics g,
			params string[] lines)
		{
			var label = new ToolStripLabel(" ");
			var spacing = label.Width - g.MeasureString(" ", label.Font).Width;

			if (lines.Length == 1)
			{
				// A single argument may hold several lines. Mapping the platform newline to "\r"
				// first makes a multi-character newline count as one break rather than leaving an
				// empty line.
				lines = lines[0].Replace(Environment.NewLine, "\r").Split('\r');
			}

			var maxWidth = 0f;
			var sb = new System.Text.StringBuilder();
			for (var i = 0; i < lines.Length; i++)
			{
				maxWidth = Math.Max(maxWidth,
					g.MeasureString(lines[i], label.Font).Width);
				// The last line gets no line break, so the text has no trailing empty line that
				// the height would not cover.
				if (i == lines.Length - 1)
				{
					sb.Append(lines[i]);
				}
				else
				{
					sb.AppendLine(lines[i]);
				}
			}

			label.AutoSize = false;
			label.Width = (int)Math.Ceiling(maxWidth + spacing);
			// One font height per line. With no arguments at all, the height and text are both
			// empty.
			label.Height = label.Font.Height * lines.Length;
			label.Text = sb.ToString();
			label.TextAlign = (label.RightToLeft == RightToLeft.Yes) ?
				ContentAlignment.TopRight :
				ContentAlignment.TopLeft;
			// Update label's text align if label's RightToLeft property changed.
			EventHandler rtlHandler = (sender, e) =>
			{
				var item = (ToolStripItem)label;
				RightToLeft rtl = label.RightToLeft;
				// Climbs owner items until a concrete setting is found. If none is found, the
				// value stays Inherit and TopLeft is used.
				while (rtl == RightToLeft.Inherit)
				{
					item = item.OwnerItem;
					if (item == null) break;
					rtl = item.RightToLeft;
				}
				label.TextAlign = (rtl == RightToLeft.Yes) ?
					ContentAlignment.TopRight :
					ContentAlignment.TopLeft;
			};
			label.RightToLeftChanged += rtlHandler;
			// Set to null first so that the lambda can refer to itself when unsubscribing.
			EventHandler disposedHandler = null;
			disposedHandler = (sender, e) =>
			{
				label.RightToLeftChanged -= rtlHandler;
				label.Disposed -= disposedHandler;
			};
			label.Disposed += disposedHandler;

			return label;
		}

		/// <summary>
		/// Simulates the behavior of not dismissing the specified
		/// <paramref name="item"/> when the left mouse button is clicked.
		/// </summary>
		/// <param name="item">The item to which simulate the behavior.</param>
		/// <param name="popUpContextMenu">The callback to pop up
		/// the context menu again if it was dismissed.</param>
		internal static void SimulateDoNotDismissWhenClicked(
			ToolStripItem item, Action popUpContextMenu)
		{
			EventHandler clickHandler = (sender, e) =>
			{
				var current = sender as ToolStripItem;

				// Get a list of drop-down items to show the context menu again
				// that are going to be dismissed.
				var items = new List<ToolStripDropDownItem>();
				// The context menu is reopened first, then the chain of drop-downs from the
				// outermost inward, because a drop-down can only be shown once its parent is open.
				popUpContextMenu();
				while (current.OwnerItem is ToolStripDropDownItem)
				{
					items.Insert(0, current.OwnerItem as ToolStripDropDownItem);
					current = current.OwnerItem;
				}
				// Show the drop-down items to show the context menu again that
				// are going to be dismissed.
				foreach (ToolStripDropDownItem item2 in items)
				{
					item2.ShowDropDown();
				}
			};

			item.Click += clickHandler;
			EventHandler disposedHandler = null;
			disposedHandler = (sender, e) =>
			{
				item.Click -= clickHandler;
				item.Disposed -= disposedHandler;
			};
			item.Disposed += disposedHandler;
		}

		/// <summary>
		/// Simulates the behavior of not dismissing every item contained
		/// in the specified <see cref="ToolStripItemCollection"/> when the
		/// left mouse button is clicked.
		/// </summary>
		/// <param name="items">The Item collection including
		/// the items to which simulate the behavior.</param>
		/// <param name="popUpContextMenu">The callback to pop up
		/// the context menu again if it was dismissed.</param>
		internal static void SimulateDoNotDismissWhenClickedEveryItem(
			ToolStripItemCollection items, Action popUpContextMenu)
		{
			SimulateDoNotDismissWhenClickedEveryItem(
				items, popUpContextMenu, new ToolStripItem[0]);
		}

		/// <summary>
		/// Simulates the behavior of not dismissing every item contained
		/// in the specified <see cref="ToolStripItemCollection"/> when the
		/// left mouse button is clicked.
		/// </summary>
		/// <param name="items">The Item collection including
		/// the items to which simulate the behavior.</param>
		/// <param name="popUpContextMenu">The callback to pop up
		/// the context menu again if it was dismissed.</param>
		/// <param name="exclude">The items to be excluded from the
		/// operation.</param>
		internal static void SimulateDoNotDismissWhenClickedEveryItem(
			ToolStripItemCollection items, Action popUpContextMenu,
			params ToolStripItem[] exclude)
		{
			foreach (ToolStripItem item in items)
			{
				if (Array.IndexOf(exclude, item) < 0)
				{
					// Items with a non-empty drop-down get no click handler themselves; only their
					// descendants do. An excluded item's descendants are skipped as well.
					if (item is ToolStripDropDownItem &&
						((ToolStripDropDownItem)item).DropDownItems.Count != 0)
					{
						SimulateDoNotDismissWhenClickedEveryItem(
							((ToolStripDropDownItem)item).DropDownItems,
							popUpContextMenu, exclude);
					}
					else
					{
						SimulateDoNotDismissWhenClicked(item, popUpContextMenu);
					}
				}
			}
		}
	}
}
