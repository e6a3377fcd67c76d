using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Com.CalriNo.Util {
	/// <summary>
	/// Provides some unsupported-by-the-framework methods
	/// to be used with collections and enumerators
	/// </summary>
	internal static class CollectionsUtil {

		/// <summary>
		/// Used to convert an IEnumerator object that iterates the members of a collection
		/// to an IENumerable object that iterates the members of a collection.
		/// An IEnumerator object is expected to provide a path to a single iteration.
		/// An IEnumerable object does not provide a path to a single iteration.
		/// The primary use is to obtain IEnumerable objects for the LINQ extension methods.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="ienum"></param>
		/// <returns>An IEnumerable object that provides the current members of the collection.</returns>
		internal static IEnumerable<T> ToIEnumerable<T>(IEnumerator<T> ienum) {
			// The enumerator is not read here; it is drained on the first GetEnumerator call.
			return new ToIEnumerableImpl<T>(ienum);
		}

		/// <summary>Searches a section of a sorted list for a specified element using a binary search algorithm and returns the index of
		/// the element, or the bitwise complement (~) of the index of the first element larger than value. Optionally, a comparer may be used.</summary>
		/// <remarks>This version allows to define a comparer for identical values.
		/// If value is smaller than every element the result is ~0.
		/// If value is larger than every element the result is ~list.Count.</remarks>
		/// <returns>Index number of value (if found) or ~ of the next larger element.</returns>
		internal static int BinarySearchIndexOf<T>(IList<T> list, T value, IComparer<T> comparer) {
			if (comparer == null) { comparer = Comparer<T>.Default; }
			int L = 0;							 //Low
			// For an empty list H is -1, so the loop is skipped and the result is ~0 (-1).
			int H = list.Count - 1;        //High

			while (L <= H) {
				// Written as L + (H - L) / 2 so that L + H cannot overflow for very large lists;
				// e.g. L=2, H=7 gives M=4.
				int M = (L + ((H - L) >> 1));		//Mid
				// A negative result means list[M] sorts before value. The list must already be
				// sorted by this same comparer.
				int c = comparer.Compare(list[M], value);
				if (c == 0) { return M; } //match
				if (c < 0) { L = M + 1; } //too small, discard the lower half
				else { H = M - 1; }       //too big, discard the upper half
			}
			// L is the insertion point. For example, {10,20,30} searched for 25 ends with L=2 and
			// returns ~2 (-3), and ~result gives the index back. Among equal items, any one of
			// them may be the match.
			return ~L;
		}
		/// <summary>Non-generic version</summary>
		internal static int BinarySearchIndexOf(IList list, object value, IComparer comparer) {
			// With no comparer, the items themselves must be comparable to each other.
			if (comparer == null) { comparer = Comparer<object>.Default; }
			int L = 0;							 //Low
			int H = list.Count - 1;        //High

			while (L <= H) {
				int M = (L + ((H - L) >> 1));     //Mid
				int c = comparer.Compare(list[M], value);
				if (c == 0) { return M; } //match
				if (c < 0) { L = M + 1; } //too small, discard the lower half
				else { H = M - 1; }       //too big, discard the upper half
			}
			return ~L;
		}


		/// <summary>
		/// Provides method for creating comparers to be used with arrays and collections
		/// that resolves duplicate items in the collection by inserting each duplicate 
		/// before or after items already in the list.
		/// This comparer should generally be used with arrays and collections that are
		/// candidates for binary search because insertion order is not preserved when
		/// comparing on an object the full contents of the object (but the underlying 
		/// comparer algorithms do not fully define the object's behavior).
		/// </summary> 
		internal static class DuplicateComparer {
			/// <summary>Returns the default comparer but inserts duplicates at at the front of a block of duplicate items.</summary>
			internal static IComparer<T> Ascending<T>() {
				return new AscendingImpl<T>();
			}
			/// <summary>Returns the default comparer but inserts duplicates at at the end of a block of duplicate items.</summary>
			internal static IComparer<T> Descending<T>() {
				return new DescendingImpl<T>();
			}
			/// <summary>Returns the input comparer but inserts duplicates at at the front of a block of duplicate items.</summary>
			internal static IComparer<T> Ascending<T>(IComparer<T> comparer) {
				return new AscendingImpl<T>(comparer);
			}
			/// <summary>Returns the input comparer but inserts duplicates at at the end of a block of duplicate items.</summary>
			internal static IComparer<T> Descending<T>(IComparer<T> comparer) {
				return new DescendingImpl<T>(comparer);
			}
			/// <summary>Returns the default comparer combined with the input comparer for duplicates and inserts duplicates at at the front of a block of duplicate items.</summary>
			internal static IComparer<T> AscendingDuplicate<T>(IComparer<T> duplicateComparer) {
				return new AscendingDuplicateImpl<T>(duplicateComparer);
			}
			/// <summary>Returns the a combination of the two input comparers and inserts duplicates at at the front of a block of duplicate items.</summary>
			internal static IComparer<T> AscendingDuplicate<T>(IComparer<T> comparer, IComparer<T> duplicateComparer) {
				return new AscendingDuplicateImpl<T>(comparer, duplicateComparer);
			}
			/// <summary>Returns the default comparer combined with the input comparer for duplicates and inserts duplicates at at the end of a block of duplicate items.</summary>
			internal static IComparer<T> DescendingDuplicate<T>(IComparer<T> duplicateComparer) {
				return new DescendingDuplicateImpl<T>(duplicateComparer);
			}
			/// <summary>Returns a combination of the two input comparers and inserts duplicates at at the end of a block of duplicate items.</summary>
			internal static IComparer<T> DescendingDuplicate<T>(IComparer<T> comparer, IComparer<T> duplicateComparer) {
				return new DescendingDuplicateImpl<T>(comparer, duplicateComparer);
			}
			#region Implementation
			/// <summary>
			/// Never returns 0: an equal pair reports x as larger. Searching with this comparer
			/// moves left past equal items, so it never finds a match and always returns an
			/// insertion point before the block. For example, {1,2,2,2,3} searched for 2 returns
			/// ~1.
			/// </summary>
			private class AscendingImpl<T> : IComparer<T> {
				private IComparer<T> comparer;
				internal AscendingImpl() {
					this.comparer = Comparer<T>.Default;
				}
				internal AscendingImpl(IComparer<T> comparer) {
					this.comparer = comparer;
				}
				public int Compare(T x, T y) {
					int c = comparer.Compare(x, y);
					if (c != 0) { return c; }
					return 1;
				}
			}
			/// <summary>
			/// Reverses the inner order, and reports an equal pair as x smaller. A search therefore
			/// moves right and returns the insertion point after the block of equal items in a
			/// descending list.
			/// </summary>
			private class DescendingImpl<T> : IComparer<T> {
				private IComparer<T> comparer;
				internal DescendingImpl() {
					this.comparer = Comparer<T>.Default;
				}
				internal DescendingImpl(IComparer<T> comparer) {
					this.comparer = comparer;
				}
				public int Compare(T x, T y) {
					int c = -comparer.Compare(x, y);
					if (c != 0) { return c; }
					return -1;
				}
			}
			/// <summary>
			/// The inner comparer decides first, and dComparer only breaks ties. This can still
			/// return 0 when dComparer does.
			/// </summary>
			private class AscendingDuplicateImpl<T> : IComparer<T> {
				private IComparer<T> comparer;
				private IComparer<T> dComparer;
				internal AscendingDuplicateImpl(IComparer<T> dComparer) {
					this.comparer = Comparer<T>.Default;
					this.dComparer = dComparer;
				}
				internal AscendingDuplicateImpl(IComparer<T> comparer, IComparer<T> dComparer) {
					this.comparer = comparer;
					this.dComparer = dComparer;
				}
				public int Compare(T x, T y) {
					int c = comparer.Compare(x, y);
					if (c != 0) { return c; }
					return dComparer.Compare(x, y);
				}
			}
			/// <summary>
			/// Both the primary order and the tie-break order are reversed.
			/// </summary>
			private class DescendingDuplicateImpl<T> : IComparer<T> {
				private IComparer<T> comparer;
				private IComparer<T> dComparer;
				internal DescendingDuplicateImpl(IComparer<T> dComparer) {
					this.comparer = Comparer<T>.Default;
					this.dComparer = dComparer;
				}
				internal DescendingDuplicateImpl(IComparer<T> comparer, IComparer<T> dComparer) {
					this.comparer = comparer;
					this.dComparer = dComparer;
				}
				public int Compare(T x, T y) {
					int c = -comparer.Compare(x, y);
					if (c != 0) { return c; }
					return -dComparer.Compare(x, y);
				}
			}
			#endregion
		}

		/// <summary>
		/// Used to create IComparer objects that reverse the sort order 
		/// of an input IComparer or, if the sort order is not supplied, 
		/// inverts the sort order of the Comparer<T>.Default object.
		/// </summary>
		internal static class DescendingComparer {
			/// <summary>Returns a comparer object that inverts the sort order of the Comparer<T>.Default object.</summary>
			internal static IComparer<T> Get<T>() {
				return new Impl<T>();
			}
			/// <summary>Returns a comparer object that inverts the sort order of the input comparer.</summary>
			internal static IComparer<T> Get<T>(IComparer<T> comparer) {
				return new Impl<T>(comparer);
			}
			#region Implementation
			private class Impl<T> : IComparer<T> {
				private IComparer<T> comparer;
				internal Impl() {
					this.comparer = Comparer<T>.Default;
				}
				internal Impl(IComparer<T> comparer) {
					this.comparer = comparer;
				}
				public int Compare(T x, T y) {
					// Negation leaves int.MinValue unchanged in unchecked arithmetic. Reversal
					// therefore relies on the inner comparer not returning that value.
					return -comparer.Compare(x, y);
				}
			}
			#endregion
		}

		/// <summary>
		/// Provides methods for creating a comparer for an object using a delegate function
		/// and either a user specified comparer for the data type returned by the delegate 
		/// or the Comparer<DT>.Default comparer for the data type returned by the delegate.
		/// For example, these methods can be used to create a comparer for a user-defined 
		/// struct or class based on a field in the struct or class.
		/// </summary>
		internal static class DelegateComparer {
			/// <summary>Create a comparer using a delegate function and the Comparer<DT>.Default comparer 
			/// for the data type DT returned from the delegate function.</summary>
			internal static IComparer<T> Get<T, DT>(Func<T, DT> delegateFunc) {
				return new Impl<T, DT>(delegateFunc);
			}
			/// <summary>Create a comparer using a delegate function and the comparer of type IComparer<DT> 
			/// supplied for the data type DT returned from the delegate function.</summary>
			internal static IComparer<T> Get<T, DT>(Func<T, DT> delegateFunc, IComparer<DT> comparer) {
				return new Impl<T, DT>(delegateFunc, comparer);
			}
			#region Implementation
			private class Impl<T, DT> : IComparer<T> {
				private Func<T, DT> delegateFunc;
				private IComparer<DT> comparer;
				internal Impl(Func<T, DT> delegateFunc) {
					this.delegateFunc = delegateFunc;
					this.comparer = Comparer<DT>.Default;
				}
				internal Impl(Func<T, DT> delegateFunc, IComparer<DT> comparer) {
					this.delegateFunc = delegateFunc;
					this.comparer = comparer;
				}
				public int Compare(T x, T y) {
					// The key function runs twice per comparison, so a sort calls it on the order
					// of n log n times.
					return comparer.Compare(delegateFunc(x), delegateFunc(y));
				}
			}
			#endregion
		}

		/// <summary>
		/// Provides methods for creating an enumerator of covariant data type from and enumerator of a more derived data type.
		/// For example, this can be used to create an enumerator of objects that are instances of an interface from 
		/// enumerator with a concrete data type.
		/// </summary>
		internal class CovariantEnumerator<T, U> : IEnumerator<T> where U : T {
			#region Private Support
			/// <summary>
			/// This enumerator takes ownership of ienum: Reset and Dispose are passed straight to
			/// it.
			/// </summary>
			private IEnumerator<U> ienum;
			#endregion
			/// <summary>Use to create a covariant enumerator from a more derived enumerator.</summary>
			/// <param name="ienum">An enumerator that provides objects of type U for a collection</param>
			internal CovariantEnumerator(IEnumerator<U> ienum) {
				this.ienum = ienum;
			}
			#region IEnumerator Members
			public bool MoveNext() {
				return ienum.MoveNext();
			}
			public T Current {
				get { return ienum.Current; }
			}
			/// <summary>See member of enumerator interface</summary>
			object IEnumerator.Current {
				get { return Current; }
			}
			public void Reset() {
				ienum.Reset();
			}
			#region IDisposable Members
			public void Dispose() {
				ienum.Dispose();
			}

			#endregion
			#endregion
		}

		/// <summary>Provides method for creating an enumerator of a different data type from and enumerator 
		/// using a delegate function to convert between types.</summary>
		internal class DelegateEnumerator<T, DT> : IEnumerator<T> {
			#region Private Support
			IEnumerator<DT> ienum;
			Func<DT, T> delegateFunc;
			#endregion

			/// <summary>Supply the enumerator for a collection of delegate function is using objects of type DT 
			/// to create objects of type T.</summary>
			internal DelegateEnumerator(IEnumerator<DT> ienum, Func<DT, T> delegateFunc) {
				this.ienum = ienum;
				this.delegateFunc = delegateFunc;
			}
			#region IEnumerator Members
			/// <summary>See member of enumerator interface</summary>
			public bool MoveNext() {
				return ienum.MoveNext();
			}
			/// <summary>See member of enumerator interface</summary>
			public T Current {
				// Conversion is not cached; every read of Current calls delegateFunc again.
				get { return delegateFunc(ienum.Current); }
			}
			/// <summary>See member of enumerator interface</summary>
			object IEnumerator.Current {
				get { return this.Current; }
			}
			/// <summary>See member of enumerator interface</summary>
			public void Reset() {
				ienum.Reset();
			}
			#region IDisposable Members
			/// <summary>See member of enumerator interface</summary>
			public void Dispose() {
				ienum.Dispose();
			}
			#endregion
			#endregion
		}

		/// <summary>Provides an empty enumerator of the requested data type.</summary>
		internal class EmptyEnumerator<T> : IEnumerator<T> {
			#region IEnumerator Members
			/// <summary>See member of enumerator interface</summary>
			public bool MoveNext() {
				return false;
			}
			/// <summary>See member of enumerator interface</summary>
			public T Current {
				// Current never throws here, even outside enumeration; it just yields default(T).
				get { return default(T); }
			}
			/// <summary>See member of enumerator interface</summary>
			object IEnumerator.Current {
				get { return this.Current; }
			}
			/// <summary>See member of enumerator interface</summary>
			public void Reset() {
				//do nothing
			}
			/// <summary>See member of enumerator interface</summary>
			#region IDisposable Members
			public void Dispose() {
				//do nothing
			}
			#endregion
			#endregion
		}

		#region Implementation

		/// <summary>
		/// Turns a one-shot enumerator into a replayable snapshot. Every enumeration after the
		/// first replays the cached list, so changes to the source after that point are not seen.
		/// </summary>
		private class ToIEnumerableImpl<T> : IEnumerable<T> {
			private IEnumerator<T> ienum;
			private List<T> items;
			internal ToIEnumerableImpl(IEnumerator<T> ienum) {
				this.ienum = ienum;
			}
			public IEnumerator<T> GetEnumerator() {
				if (items == null) {
					List<T> list = new List<T>();
					// The source is disposed once drained, so the cached list is the only way to
					// enumerate again.
					using (ienum) {
						while (ienum.MoveNext()) { list.Add(ienum.Current); }
					}
					// items is set only after the drain completes.
					items = list;
				}
				return items.GetEnumerator();
			}
			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}

		#endregion

	}	// End of static class CollectionsUtil

}	//End of nameSpace Com.CalriNo.Util
