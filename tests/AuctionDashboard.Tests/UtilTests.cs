/*
 * Exercises the collection and event helpers. QueueWithIndex is tested for order across ring wrap
 * and growth, range dequeue, indexed search, enumerator invalidation and its fixed-size variant.
 * EventMergers is tested for firing on a merge count and for a check delegate that vetoes the
 * action. The timestamped event queue is tested for replacing, keeping and aging out events.
 */
using System;
using System.Linq;
using System.Threading;
using Com.CalriNo.Util;
using Xunit;

namespace AuctionDashboard.Tests
{
	public class UtilTests
	{
		[Fact]
		public void QueueWithIndexKeepsFifoOrderAcrossWrapAndGrowth()
		{
			var q = new QueueWithIndex<int>(4);
			q.Enqueue(1); q.Enqueue(2); q.Enqueue(3);
			Assert.Equal(1, q.Dequeue());
			Assert.Equal(2, q.Dequeue());
			// The head is at slot 2 with one item. Six more items first wrap into the freed slots
			// and then push past capacity 4, and FIFO order must survive both.
			for (int i = 4; i <= 9; i++)
				q.Enqueue(i);
			Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9 }, q.ToArray());
			Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9 }, q.ToList());
			// PeekAt counts from the head (3, 4, 5 gives 5). Poke returns the tail item, 9.
			Assert.Equal(5, q.PeekAt(2));
			Assert.Equal(9, q.Poke());
		}

		[Fact]
		public void QueueWithIndexDequeueRangeTakesTheHeadAcrossTheWrap()
		{
			var q = new QueueWithIndex<int>(4);
			for (int i = 1; i <= 4; i++)
				q.Enqueue(i);
			q.Dequeue(); q.Dequeue();
			// 5 and 6 take the freed slots 0 and 1, so the head 3, 4 sits at the end of the ring
			// and DequeueRange(3) must cross the wrap.
			q.Enqueue(5); q.Enqueue(6);
			Assert.Equal(new[] { 3, 4, 5 }, q.DequeueRange(3));
			Assert.Equal(new[] { 6 }, q.ToArray());
		}

		[Fact]
		public void QueueWithIndexFindsFromHeadOrTailWithQueueIndex()
		{
			var q = new QueueWithIndex<string>(2);
			foreach (var s in new[] { "a", "x", "b", "x" })
				q.Enqueue(s);
			int first = -1, last = -1;
			// FindFirst stops at the first "x" (index 1). FindLast scans from the tail and stops
			// at index 3.
			Assert.True(q.FindFirst((s, i) => { first = i; return s == "x"; }));
			Assert.True(q.FindLast((s, i) => { last = i; return s == "x"; }));
			Assert.False(q.FindFirst((s, i) => s == "c"));
			Assert.Equal(1, first);
			Assert.Equal(3, last);
		}

		[Fact]
		public void QueueWithIndexEnumeratorFailsAfterTheQueueChanges()
		{
			var q = new QueueWithIndex<int>();
			q.Enqueue(1); q.Enqueue(2);
			var e = q.GetEnumerator();
			Assert.True(e.MoveNext());
			q.Enqueue(3);
			Assert.Throws<InvalidOperationException>(() => e.MoveNext());
		}

		[Fact]
		public void FixedSizeQueueDropsTheOldestBeyondItsSize()
		{
			var q = new QueueWithIndex<int>.FixedSizeQueue(2);
			Assert.Equal(0, q.FixedEnqueue(1));
			Assert.Equal(0, q.FixedEnqueue(2));
			// FixedEnqueue returns how many items it dropped. The third item overflows size 2 and
			// drops 1.
			Assert.Equal(1, q.FixedEnqueue(3));
			Assert.Equal(new[] { 2, 3 }, q.ToArray());
			// Shrinking to size 1 returns the dropped head, 2.
			Assert.Equal(new[] { 2 }, q.SetFixedSize(1));
			Assert.Equal(new[] { 3 }, q.ToArray());
		}

		[Fact]
		public void EventMergerFiresOnceWhenMaxMergeCountIsReachedBeforeTheDelay()
		{
			using (var mergers = new EventMergers(1, true))
			using (var fired = new ManualResetEventSlim())
			{
				int calls = 0;
				// With the delay at int.MaxValue, only reaching 3 updates can fire the action.
				var merger = mergers.Create(3, int.MaxValue, () => { Interlocked.Increment(ref calls); fired.Set(); });
				merger.Update(); merger.Update(); merger.Update();
				Assert.True(fired.Wait(10000));
				// Waits for the merger threads to finish, so a late second call would still be
				// counted.
				waitIdle(mergers);
				Assert.Equal(1, calls);
			}
		}

		[Fact]
		public void EventMergersCheckInvokeCanVetoTheActionAndDisposeAllMergers()
		{
			using (var mergers = new EventMergers(2, true))
			using (var checkedInvoke = new ManualResetEventSlim())
			{
				bool called = false;
				var merger = mergers.Create(2, int.MaxValue, () => called = true);
				var other = mergers.Create(2, int.MaxValue, () => called = true);
				// Returning false vetoes the action. Setting disposeAll disposes both mergers
				// created from this EventMergers.
				mergers.CheckInvokeDelegate = (ref bool disposeAll) => { disposeAll = true; checkedInvoke.Set(); return false; };
				merger.UpdateNow();
				Assert.True(checkedInvoke.Wait(10000));
				waitIdle(mergers);
				Assert.False(called);
				Assert.True(merger.IsDisposed);
				Assert.True(other.IsDisposed);
			}
		}

		/// <summary>
		/// Polls up to 1000 times at 10 ms, about 10 s, before requiring that no threads remain.
		/// </summary>
		private static void waitIdle(EventMergers mergers)
		{
			for (int i = 0; i < 1000 && mergers.RunningThreadCount > 0; i++)
				Thread.Sleep(10);
			Assert.Equal(0, mergers.RunningThreadCount);
		}

		private class Ev : TimeStampedEventArgs
		{
			internal Ev(int key, DateTime createdAt) : base(createdAt) { Key = key; }
			internal int Key;
		}

		[Fact]
		public void TimeStampedQueueSupersedesOrKeepsEventsAndDropsExpiredOnes()
		{
			var now = DateTime.Now;
			// Events older than one hour expire. A new event supersedes a queued one with the same
			// Key.
			var q = new TimeStampedEventArgsQueue<Ev>(TimeSpan.FromHours(1).Ticks) { Supercede = (n, o) => n.Key == o.Key };
			var first = new Ev(1, now);
			q.TryEnqueue(first);
			q.TryEnqueue(new Ev(2, now));
			q.TryEnqueue(new Ev(3, now.AddHours(-2)));
			// The repeated key 1 replaces the first event and moves to the end, so the order
			// becomes 2, 1. The two-hour-old event is gone.
			Assert.True(q.TryEnqueue(new Ev(1, now)));
			Assert.Equal(new[] { 2, 1 }, q.CurrentEvents.Select(e => e.Key));
			Assert.DoesNotContain(first, q.CurrentEvents);

			q.KeepEnqueuedEvents = true;
			// With KeepEnqueuedEvents set, the queued key 2 event stays and the new one is
			// refused.
			Assert.False(q.TryEnqueue(new Ev(2, now)));
			Assert.Equal(new[] { 2, 1 }, q.CurrentEvents.Select(e => e.Key));
		}
	}
}
