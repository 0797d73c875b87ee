/*
 * Exception raised for parse failures, with a message and an optional inner exception.
 */
using System;

internal sealed class ParseException : Exception
{
	public ParseException(string message) : base(message)
	{
	}

	public ParseException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
