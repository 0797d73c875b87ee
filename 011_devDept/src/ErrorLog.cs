using System;

/// <summary>
/// Error handler of the dense and banded linear algebra routines: a routine that finds a bad
/// argument reports its name and the position of that argument here.
/// </summary>
internal sealed class ErrorLog
{
	/// <summary>
	/// Reports that argument number <paramref name="info"/> of routine <paramref name="routineName"/>
	/// had an illegal value. The routine cannot go on, so this always throws.
	/// </summary>
	public void ReportIllegalValue(string routineName, int info)
	{
		throw new ArgumentException(string.Format("On entry to {0} parameter number {1} had an illegal value.", routineName, info));
	}
}
