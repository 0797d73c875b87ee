using System;
using System.Collections;
using System.Collections.Generic;

// Declarations that the hidden strings' key set-up names. The key material and the resource it reads are
// not in this repository, so this refuses instead of producing a key.

internal static class Ranges
{
    internal sealed class RangeBuilder : IEnumerable<int>
    {
        internal int spb;

        internal RangeBuilder(int state)
        {
        }

        public IEnumerator<int> GetEnumerator()
        {
            throw new NotSupportedException("The hidden strings' key material is not in this build.");
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
