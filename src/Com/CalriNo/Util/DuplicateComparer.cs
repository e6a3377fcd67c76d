/*
 * Builds ascending and descending comparers on top of the default comparer for T that never report
 * two items as equal, so equal items still get a definite order.
 */
namespace Com.CalriNo.Util {
	internal class DuplicateComparer {
		private class AscendingImpl< T >: System.Collections.Generic.IComparer< T > {
			public int Compare( T x, T y ) {
				int comparison = System.Collections.Generic.Comparer<T>.Default.Compare( x, y );
				if( comparison != 0 ) {
					return comparison;
				}
				// Equal items compare as greater, so Compare(5, 5) gives 1 and x is placed after
				// y.
				return 1;
			}
		}
		private class DescendingImpl< T >: System.Collections.Generic.IComparer< T > {
			public int Compare( T x, T y ) {
				int comparison = -System.Collections.Generic.Comparer<T>.Default.Compare( x, y );
				if( comparison != 0 ) {
					return comparison;
				}
				return -1;
			}
		}
		
		internal static System.Collections.Generic.IComparer<T> Ascending< T >() {
			return new DuplicateComparer.AscendingImpl<T>();
		}
		internal static System.Collections.Generic.IComparer<T> Descending< T >() {
			return new DuplicateComparer.DescendingImpl<T>();
		}
		
		private DuplicateComparer() {}
	}
}
