/*
 * Supplies one shared IntPtr equality comparer that treats two handles as equal when their values
 * match and hashes with the handle's own hash code.
 */
using System;
using System.Collections.Generic;

internal static class IntPtrComparers
{
    public static readonly IEqualityComparer<IntPtr> Default = new IntPtrEqualityComparer();

    internal sealed class IntPtrEqualityComparer : EqualityComparer<IntPtr>
    {
        public override bool Equals(IntPtr x, IntPtr y) => x == y;
        public override int GetHashCode(IntPtr obj) => obj.GetHashCode();
    }
}
