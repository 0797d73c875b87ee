using System;

// The sequence that 011's string lookup (StringResources) builds its key from. The key material and the
// resource it reads are not in this repository, so the sequence refuses instead of producing a key.

internal static partial class SequenceFactory
{
	internal sealed class TransformedSequence : IStateIterable<int>
	{
		internal int Seed;

		internal TransformedSequence(int state)
		{
		}

		public ICurrentItem<int> GetEnumerator()
		{
			throw new NotSupportedException("The string lookup's key material is not in this build.");
		}

		public IStateHolder CreateStateHolder()
		{
			return GetEnumerator();
		}
	}
}
