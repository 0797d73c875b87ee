using System;

/// <summary>
/// Error handler of the dense and banded linear algebra routines: a routine that finds a bad
/// argument reports its name and the position of that argument here. The routine cannot go on,
/// so every report throws. The routines call it under several names.
/// </summary>
internal sealed class ErrorSink
{
	public void Report(string routineName, int info)
	{
		throw new ArgumentException(string.Format("On entry to {0} parameter number {1} had an illegal value.", routineName, info));
	}

	public void ReportIllegalValue(string routineName, int info)
	{
		Report(routineName, info);
	}

	public void ReportError(string routineName, int info)
	{
		Report(routineName, info);
	}

	public void ReportParameterError(string routineName, int info)
	{
		Report(routineName, info);
	}

	public void ReportInvalidParameter(string routineName, int info)
	{
		Report(routineName, info);
	}

	public void ReportInvalidArgument(string routineName, int info)
	{
		Report(routineName, info);
	}
}
