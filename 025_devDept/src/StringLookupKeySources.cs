using System;

// Declarations that the string lookup's key set-up names. The key material and the resource it reads are
// not in this repository, so these refuse instead of producing a key.

internal static class TimeSource
{
  internal static long fxi()
  {
    throw new NotSupportedException("The string lookup's key material is not in this build.");
  }
}

internal static class SequenceSource
{
  internal sealed class SeedSequence : ams<int>
  {
    internal int zmf;

    internal SeedSequence(int state)
    {
    }

    oe<int> ams<int>.GetEnumerator()
    {
      throw new NotSupportedException("The string lookup's key material is not in this build.");
    }
  }
}

internal interface ams<T>
{
  oe<T> GetEnumerator();
}

internal interface oe<T>
{
  bool __n019d1a1affb2b66275922cd9();

  T __n1e7be75d58863356e4f9bc57();

  void __n6869fe22414a8f1015deea67();
}
