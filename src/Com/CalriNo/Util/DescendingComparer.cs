/*
 * Orders items in reverse by negating the default comparer's result for T.
 */
namespace Com.CalriNo.Util {
	internal class DescendingComparer< T >: System.Collections.Generic.IComparer< T > {
		public int Compare( T x, T y ) {
			return -System.Collections.Generic.Comparer<T>.Default.Compare( x, y );
		}
	}
}
