/*
 * Holds one sequence of T0 items and one of T1 storage objects behind separate get and set
 * methods; references are kept as given, so each getter returns null until its setter has run.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SequenceHolder<T0, T1> where T0 : IDoubleArraySource where T1 : ArrayStorageBase<T0, T1>, new()
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IEnumerable<T0> primarySequence;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IEnumerable<T1> secondarySequence;

	internal SequenceHolder()
	{
	}

	public IEnumerable<T0> GetPrimarySequence()
	{
		return primarySequence;
	}

	internal void SetPrimarySequence(IEnumerable<T0> sequence)
	{
		primarySequence = sequence;
	}

	public IEnumerable<T1> GetSecondarySequence()
	{
		return secondarySequence;
	}

	internal void SetSecondarySequence(IEnumerable<T1> sequence)
	{
		secondarySequence = sequence;
	}
}
