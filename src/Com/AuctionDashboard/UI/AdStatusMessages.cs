/*
 * Keeps two keyed lists of one-line messages, one drawn at the chart's upper left and one in a
 * shaded box at its center, and shows the component only while either list holds an entry. Callers
 * on any thread add, replace or remove messages by key, and each change is run on the UI thread
 * through AdEvents.InvokeOrBeginInvokeOnUi. Both lists are guarded by the single lock on
 * statusMessages, which OnPlot also takes through tryPoke to read the newest entry of each list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Com.AuctionDashboard.Strategies;

namespace Com.AuctionDashboard.UI
{
	/// <summary>
	/// A general purpose "panel" used to draw short messages on an otherwise blank chart
	/// panel. Components from other threads (i.e. not the UI thread) can use this class
	/// to post 1-liner messages in the upper left corner of the chart, or in the center of
	/// the chart, at the discretion of the thread that controls the message.
	/// </summary>
	internal class AdStatusMessages : AbstractAdUiComponent
	{
		/// <summary>
		/// Key identifies the message's owner; Message is replaced in place when the same key is
		/// enqueued again.
		/// </summary>
		private class StatusMesssage
		{
			internal object Key;
			internal string Message;
		}

		/// <summary>
		/// Both lists, centerStatusMessages included, are locked through this object, so any new
		/// access to either list must take that same lock.
		/// </summary>
		private List<StatusMesssage> statusMessages;
		private List<StatusMesssage> centerStatusMessages;

		internal AdStatusMessages(NinjaTrader.Indicator.AuctionDashboard ad, int plotZOrder) : base(ad, plotZOrder)
		{
			Enabled = false;
			statusMessages = new List<StatusMesssage>(2);
			centerStatusMessages = new List<StatusMesssage>(2);
			// Stays hidden until the first message is enqueued.
			Visible = false;
		}

		protected override void OnDispose()
		{
			// Clears under the same lock the UI-thread lambdas and tryPoke use.
			lock (statusMessages)
			{
				statusMessages.Clear();
				centerStatusMessages.Clear();
			}
		}

		protected override void OnPlot()
		{
			string message;
			// Only the newest entry is drawn; older ones stay queued and reappear once the newer
			// keys are removed.
			if (tryPoke(statusMessages, out message))
			{
				Args.G.DrawString(
					message,
					AdPlots.PlainFont,
					AdPlots.BrightTextBrush,
					Bounds.X + 3,
					Bounds.Y + AdChartLayouManager.TopGutter + AdChartLayouManager.LeftButtonStripHeight + 3);
			} // end if

			if (tryPoke(centerStatusMessages, out message))
			{
				float cX = Bounds.X + (Bounds.Width * 0.5f);
				// The box pads the text by 12 pixels on every side, so 24 is added to the width
				// and height and the text is drawn at offset 12; the box is centered in the
				// bounds.
				float rW = Args.G.MeasureString(message, AdPlots.PlainFont).Width + 24f;
				float rH = AdPlots.PlainFont.Height + 24f;
				RectangleF r = new RectangleF(
					cX - (rW * 0.5f),
					Bounds.Y + (Bounds.Height * 0.5f) - (rH * 0.5f),
					rW, rH);

				DrawGradientRectInset(
					r,
					AdPlots.BuyBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium),
					AdPlots.SellBrush(AdPlotElements.Brightness.Medium, AdPlotElements.Alpha.Medium),
					AdPlots.ControlPen);

				Args.G.DrawString(message, AdPlots.PlainFont, AdPlots.BrightTextBrush, r.X + 12, r.Y + 12);
			} // end if
		}

		/// <summary>
		/// Returns the last entry of list without removing it, and releases the lock before the
		/// caller draws.
		/// </summary>
		private bool tryPoke(List<StatusMesssage> list, out string message)
		{
			lock (statusMessages)
			{
				if (list.Count > 0)
				{
					message = list[list.Count - 1].Message;
					return true;
				} // end if
			} // end lock

			message = null;
			return false;
		}

		internal void EnqueueStatusMessage(object key, string message)
		{
			if (key == null)
			{
				// Null arguments throw here on the caller's thread, before any work is sent to the
				// UI thread.
				throw new NullReferenceException("AdStatusMessages.EnqueueStatusMessage: key must not be null.");
			} // end if
			if (message == null)
			{
				throw new NullReferenceException("AdStatusMessages.EnqueueStatusMessage: message must not be null.");
			} // end if

			enqueueMessage(key, message, statusMessages);
		}

		internal void EnqueueCenterStatusMessage(object key, string message)
		{
			if (key == null)
			{
				throw new NullReferenceException("AdStatusMessages.EnqueueCenterStatusMessage: key must not be null.");
			} // end if
			if (message == null)
			{
				throw new NullReferenceException("AdStatusMessages.EnqueueCenterStatusMessage: message must not be null.");
			} // end if

			enqueueMessage(key, message, centerStatusMessages);
		}

		private void enqueueMessage(object key, string message, List<StatusMesssage> list)
		{
			AdEvents.InvokeOrBeginInvokeOnUi(() =>
				{
					bool visible;

					lock (statusMessages)
					{
						bool isNew = true;
						foreach (StatusMesssage statusMessage in list)
						{
							// Keys are compared by reference, so a caller must pass the same
							// object instance to replace or remove its message; a re-enqueued key
							// keeps its position, so it is drawn only if it is still the last
							// entry.
							if (statusMessage.Key == key)
							{
								isNew = false;
								statusMessage.Message = message;
								break;
							}
						}

						if (isNew)
						{
							StatusMesssage statusMessage = new StatusMesssage();
							statusMessage.Key = key;
							statusMessage.Message = message;
							list.Add(statusMessage);
						}

						// Visibility is computed inside the lock but applied after it is released.
						visible = statusMessages.Count > 0 || centerStatusMessages.Count > 0;
					} // end lock

					Visible = visible;
					Invalidate();
					Ad.AdChart.RefreshNowAsync();
				});
		}

		internal void RemoveStatusMessage(object key)
		{
			removeMessage(key, statusMessages);
		}

		internal void RemoveCenterStatusMessage(object key)
		{
			removeMessage(key, centerStatusMessages);
		}

		private void removeMessage(object key, List<StatusMesssage> list)
		{
			AdEvents.InvokeOrBeginInvokeOnUi(() =>
			{
				var visible = Visible;
				var changed = false;
				
				lock (statusMessages)
				{
					foreach (StatusMesssage statusMessage in list)
					{
						if (statusMessage.Key == key)
						{
							// Breaking right after Remove is required, because continuing the
							// foreach over the modified list would throw.
							list.Remove(statusMessage);
							visible = statusMessages.Count > 0 || centerStatusMessages.Count > 0;
							changed = true;
							break;
						}
					}
				}

				// An unknown key leaves visibility and painting untouched.
				if (!changed)
				{
					return;
				}

				Visible = visible;

				Invalidate();
			});
		}
	}
}
