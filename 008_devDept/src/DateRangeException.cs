using System;

/// <summary>
/// Thrown when a document or font holds a value outside what its format allows (a malformed
/// token, table or date).
/// </summary>
internal class DateRangeException : Exception
{
	public DateRangeException(string message)
		: base(message)
	{
	}
}
