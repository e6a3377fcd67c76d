/*
 * Builds a hash one value at a time: start with SEED, then pass each result back into Hash as the
 * next seed.
 */
namespace Com.CalriNo.Util
{
    internal static class HashCodeUtil
    {
        internal const int SEED = 17;
        private const int PRIME = 31;

        internal static int Hash<T>(int seed, T value)
        {
            // A null value counts as 0, and unchecked lets the product wrap on overflow instead of
            // throwing; for example, Hash(17, null) gives 17 * 31 + 0 = 527.
            unchecked { return seed * PRIME + (value == null ? 0 : value.GetHashCode()); }
        }
    }
}
