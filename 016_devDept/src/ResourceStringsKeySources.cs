using System;
using System.Collections;
using System.Collections.Generic;

// Declarations that the hidden strings' key set-up names. The key material and the resource it reads are
// not in this repository, so these refuse instead of producing a key.

internal static partial class ResourceStrings
{
    [Flags]
    private enum ResourceFlags
    {
        Initialized = 16,
    }
}

internal static class ju
{
    internal sealed class SeedSequence : IEnumerable<int>
    {
        internal int cbf;

        internal SeedSequence(int state)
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
