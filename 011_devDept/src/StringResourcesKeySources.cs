using System;

// Declarations that the hidden strings' key set-up (StringResources) names. The key material and the
// resource it reads are not in this repository, so these refuse instead of producing a key.

internal static partial class SequenceFactory
{
    internal sealed class TransformedSequence : IIterable<int>
    {
        internal int Seed;

        internal TransformedSequence(int state)
        {
        }

        public ICurrentItem<int> GetEnumerator()
        {
            throw new NotSupportedException("The hidden strings' key material is not in this build.");
        }

        public IStateHolder CreateStateHolder()
        {
            throw new NotSupportedException("The hidden strings' key material is not in this build.");
        }
    }
}
